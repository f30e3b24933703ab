/*
 * Holds the shared UI containers and prefabs plus a name-to-object table, and returns components
 * from that table by name. Lookups scan Mappings in order, so when names are duplicated the first
 * entry wins. Click plays a randomly chosen UI click sound.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class UIReferenceTracker : Singleton<UIReferenceTracker>
{
	[Serializable]
	public struct StringGameobjectPair
	{
		public string String;
		public GameObject GameObject;
	}

	public RectTransform LeftColumnContainer;
	public RectTransform RightColumnContainer;
	public RectTransform FloatingWindowContainer;

	public GameObject ItemSlotPrefab;
	public List<StringGameobjectPair> Mappings;

	private AudioSource _soundSource;
	public List<string> UIClickSounds;
	
	public Font BoldFont;

	/// <summary>
	/// Runs the Singleton base's Awake before caching the AudioSource that Click plays through.
	/// </summary>
	public override void Awake()
	{
		base.Awake();

		_soundSource = GetComponent<AudioSource>();
	}

	public T GetUiComponent<T>( string s ) where T : Component
	{
		for( int i = 0; i < Mappings.Count; i++ )
		{
			StringGameobjectPair map = Mappings[i];

			if( map.String == s )
			{
				return map.GameObject.GetComponent<T>();
			}
		}

		// A missing name is logged and returns null. A found object that lacks the component also
		// returns null, but nothing is logged.
		Debug.LogError( string.Format( "Could not find object of string {0}", s ) );
		return null;
	}

	/// <summary>
	/// Does the same lookup as GetUiComponent but is constrained only to reference types, so an
	/// interface type can be requested.
	/// </summary>
	public T1 GetUiComponentByInterface<T1>(string s) where T1 : class
	{
		for (int i = 0; i < Mappings.Count; i++)
		{
			StringGameobjectPair map = Mappings[i];

			if (map.String == s)
			{
				return map.GameObject.GetComponent<T1>();
			}
		}

		Debug.LogError(string.Format("Could not find object of string {0}", s));
		return null;
	}

	public void Click()
	{
		if (UIClickSounds.Count == 0)
		{
			return;
		}

		// PlayOneShot lets rapid clicks overlap instead of cutting each other off.
		_soundSource.PlayOneShot(Singleton<AudioClipResourceLoader>.Instance.GetClip(UIClickSounds.Random()));
	}
}
