/*
 * Saves and restores a GameObject. GetContainer records position, rotation, the prefab name with
 * "(Clone)" removed, and a byte blob for each IComponentSerializable component, keyed by its type
 * name. LoadFromContainer applies the transform, then passes each blob to the component it finds
 * by that name. Old type names are mapped to current ones through an alias table first.
 */
using System;
using System.Collections.Generic;

using UnityEngine;

using uLink;

using HurtworldSerialization;

using BitStream = uLink.BitStream;
using Object = UnityEngine.Object;

public class GameObjectSerializer : RefTrackedBehavior<GameObjectSerializer>
{
	public bool SerializeObject;

	/// <summary>
	/// Maps saved type names to current component names; for example, data saved as
	/// "OwnershipStake" loads into OwnershipStakeServer.
	/// </summary>
	private Dictionary<string, string> _classAliases;

	public GameObjectSerializer()
	{
		this.SerializeObject = true;
		Dictionary<string, string> dictionary = new Dictionary<string, string>();
		dictionary.Add("OwnershipStake", "OwnershipStakeServer");
		this._classAliases = dictionary;
	}

	/// <summary>
	/// Returns null when SerializeObject is false, so callers must handle null. Each component
	/// writes to its own new stream.
	/// </summary>
	public virtual GameObjectSerializationContainer GetContainer()
	{
		if (!this.SerializeObject)
		{
			return null;
		}
		IComponentSerializable[] componentsByInterface = base.gameObject.GetComponentsByInterface<IComponentSerializable>();
		SerializationComponentCustomData[] array = new SerializationComponentCustomData[componentsByInterface.Length];
		for (int i = 0; i < componentsByInterface.Length; i++)
		{
			BitStream bitStream = new BitStream(false);
			SerializationComponentCustomData serializationComponentCustomData = new SerializationComponentCustomData();
			IComponentSerializable componentSerializable = componentsByInterface[i];
			serializationComponentCustomData.ComponentType = componentSerializable.GetType().Name;
			componentSerializable.Serialize(bitStream);
			serializationComponentCustomData.Data = bitStream._data;
			array[i] = serializationComponentCustomData;
		}
		return new GameObjectSerializationContainer
		{
			Position = new Vector3Serializer
			{
				V3 = base.transform.position
			},
			Rotation = new QuaternionSerializer
			{
				Q = base.transform.rotation
			},
			PrefabName = base.name.Replace("(Clone)", string.Empty),
			ComponentData = array
		};
	}

	/// <summary>
	/// Sets SerializeObject to true so the object will be saved again. A missing component is
	/// logged and skipped. An exception stops the whole loop.
	/// </summary>
	public virtual void LoadFromContainer(GameObjectSerializationContainer container)
	{
		this.SerializeObject = true;
		base.transform.position = container.Position.V3;
		base.transform.rotation = container.Rotation.Q;
		SerializationComponentCustomData[] componentData = container.ComponentData;
		for (int i = 0; i < componentData.Length; i++)
		{
			SerializationComponentCustomData serializationComponentCustomData = componentData[i];
			try
			{
				string text;
				string text2 = serializationComponentCustomData.ComponentType;
				if (this._classAliases.TryGetValue(text2, out text))
				{
					text2 = text;
				}
				Component component = base.GetComponent(text2);
				if (component == null)
				{
					Debug.Log("Failed to find custom component for data deserialization " + text2, this);
				}
				else
				{
					IComponentSerializable componentSerializable = (IComponentSerializable)((object)component);
					BitStream bitStream = new BitStream(serializationComponentCustomData.Data, false);
					// The original saved type name is passed, not the alias, so a component can
					// tell which name the data came from.
					componentSerializable.DeSerialize(bitStream, serializationComponentCustomData.ComponentType);
				}
			}
			catch (Exception ex)
			{
				Debug.Log(string.Concat(new object[]
				{
					"Deserializing container failed, possibly old savegame file ",
					this.gameObject.name,
					" ",
					base.name,
					" ",
					ex.Message,
					" ",
					ex.InnerException
				}));
				// Entries after the failing one are not applied, and their components keep
				// whatever state they had.
				break;
			}
		}
	}
}
