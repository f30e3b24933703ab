/*
 * Provides helpers for locating, probing, backing up and wiping ".hwb" save files, together with
 * the XML-serializable containers that describe a saved world. Vector3Serializer and
 * QuaternionSerializer flatten Unity types into plain float fields that XmlSerializer can write.
 * StructureSerializationContainer fills its attachments from uLink BitStreams and reuses
 * attachment objects between loads. GameWorldContainer groups the structures and world objects of
 * a save under one root.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Xml;
using System.Xml.Serialization;
using UnityEngine;

namespace HurtworldSerialization
{
	public static class SerializationUtilities
	{
		/// <summary>
		/// Application.dataPath is a Unity API call and Unity APIs are main-thread only, so the
		/// value is cached once in the static constructor and later reads touch only this string.
		/// </summary>
		public static readonly string ThreadSafeDataPath;

		public static string FullGameExecutablePath
		{
			get
			{
				// This drops the last path segment: "/srv/game/Game_Data" becomes "/srv/game".
				// Substring throws if the path contains no '/'.
				return SerializationUtilities.ThreadSafeDataPath.Substring(0, SerializationUtilities.ThreadSafeDataPath.LastIndexOf('/'));
			}
		}

		static SerializationUtilities()
		{
			SerializationUtilities.ThreadSafeDataPath = Application.dataPath;
		}

		/// <summary>
		/// The save "&lt;filename&gt;.hwb" is moved into WipeBackups and the application then
		/// quits, whether or not the save was found. The save path is relative to the working
		/// directory.
		/// </summary>
		public static void DoWipe(string filename)
		{
			string str = filename + ".hwb";
			// Builds dataPath, separator, "..", separator, "WipeBackups", separator, which is the
			// WipeBackups folder beside the data folder.
			string str1 = string.Format("{0}{1}..{1}WipeBackups{1}", Application.dataPath, Path.DirectorySeparatorChar);
			if (!Directory.Exists(str1))
			{
				Directory.CreateDirectory(str1);
			}
			DateTime now = DateTime.Now;
			// The timestamp parts are not zero-padded, and two wipes in the same minute produce
			// the same name; File.Move throws if that destination already exists.
			string str2 = string.Format("{0}-{1}-{2}_{3}-{4}", new object[] { now.Year, now.Month, now.Day, now.Hour, now.Minute });
			if (File.Exists(str))
			{
				File.Move(str, string.Format("{0}{1}_wipeBackup.hwb", str1, str2));
			}
			else
			{
				UnityEngine.Debug.LogError(string.Concat("Failed to find save at ", str));
			}
			UnityEngine.Debug.Log("The server has been wiped. Your old saves are now in /WipeBackups/");
			Application.Quit();
		}

		public static string GetSavePath()
		{
			// A null or empty SavePath falls back to the folder above the data folder, with a
			// trailing slash. A configured path is returned as written.
			string savePath = Singleton<GameManager>.Instance.ServerConfig.SavePath;
			if (string.IsNullOrEmpty(savePath))
			{
				return SerializationUtilities.FullGameExecutablePath + "/";
			}
			return savePath;
		}

		/// <summary>
		/// The method returns false, with the exception in e, if creating, closing or deleting a
		/// probe file in the save directory fails. On success e is null.
		/// </summary>
		public static bool HasWritePermissionOnSaveDir(out Exception e)
		{
			bool flag;
			string savePath = SerializationUtilities.GetSavePath();
			try
			{
				// With the fallback path, which already ends in '/', this produces a doubled
				// slash.
				string str = string.Format("{0}/.writeTemp", savePath);
				FileStream fileStream = File.Open(str, FileMode.OpenOrCreate, FileAccess.ReadWrite);
				fileStream.Close();
				File.Delete(str);
			}
			catch (Exception exception1)
			{
				Exception exception = exception1;
				e = exception;
				flag = false;
				return flag;
			}
			e = null;
			flag = true;
			return flag;
		}

		/// <summary>
		/// Copies the save into an AutosaveBackups folder under the working directory, with a
		/// "_year-month_day-hour-minute" suffix. Any exception is logged, never thrown to the
		/// caller.
		/// </summary>
		public static void Backup(string filename)
		{
			try
			{
				DateTime now = DateTime.Now;
				string str = string.Format("_{0}-{1}_{2}-{3}-{4}", new object[] { now.Year, now.Month, now.Day, now.Hour, now.Minute });
				if (!Directory.Exists("AutosaveBackups"))
				{
					Directory.CreateDirectory("AutosaveBackups");
					// The folder is checked again after creation so that a failure to create it
					// ends the backup with a log message.
					if (!Directory.Exists("AutosaveBackups"))
					{
						UnityEngine.Debug.Log("Couldn't create autosave backup folder, unable to save backup");
						return;
					}
				}
				if (File.Exists(string.Concat(filename, ".hwb")))
				{
					File.Copy(string.Concat(filename, ".hwb"), string.Format("AutosaveBackups{0}{1}{2}.hwb", Path.DirectorySeparatorChar, filename, str));
				}
				else
				{
					UnityEngine.Debug.Log("Couldnt find data save");
				}
			}
			catch (Exception exception)
			{
				UnityEngine.Debug.Log(string.Concat("Saving backup failed ", exception.Message, exception.StackTrace));
			}
		}
	}

	[Serializable]
	[XmlRoot(ElementName="Vector3Serializer")]
	public struct Vector3Serializer
	{
		[XmlElement(ElementName="x")]
		public float x;
		[XmlElement(ElementName="y")]
		public float y;
		[XmlElement(ElementName="z")]
		public float z;
		[XmlIgnore]
		public Vector3 V3
		{
			get
			{
				return new Vector3(this.x, this.y, this.z);
			}
			set
			{
				this.Fill(value);
			}
		}

		/// <summary>
		/// Fill returns a copy of the struct so calls can be chained, as in new
		/// Vector3Serializer().Fill(v). When called through the V3 setter, it updates the stored
		/// struct in place.
		/// </summary>
		public Vector3Serializer Fill(Vector3 v3)
		{
			this.x = v3.x;
			this.y = v3.y;
			this.z = v3.z;
			return this;
		}
	}

	[Serializable]
	[XmlRoot(ElementName="Vector3Serializer")]
	public struct QuaternionSerializer
	{
		[XmlElement(ElementName="x")]
		public float x;
		[XmlElement(ElementName="y")]
		public float y;
		[XmlElement(ElementName="z")]
		public float z;
		[XmlElement(ElementName="w")]
		public float w;
		[XmlIgnore]
		public Quaternion Q
		{
			get
			{
				return new Quaternion(this.x, this.y, this.z, this.w);
			}
			set
			{
				this.Fill(value);
			}
		}

		public QuaternionSerializer Fill(Quaternion q)
		{
			this.x = q.x;
			this.y = q.y;
			this.z = q.z;
			this.w = q.w;
			return this;
		}
	}

	public class StructureAttachment
	{
		[XmlAttribute(AttributeName="LocalAttachmentIndex")]
		public int LocalAttachmentIndex;
		[XmlElement(ElementName="Position")]
		public Vector3Serializer Position;
		[XmlElement(ElementName="Rotation")]
		public QuaternionSerializer Rotation;
		[XmlElement(ElementName="Properties")]
		public AttachmentProperties Properties;
		[XmlElement(ElementName="Identifier")]
		public ConstructionAttachmentIdentifier Identifier;
		[XmlAttribute(AttributeName="Type")]
		public ushort Type;
		public bool IsDirty;

		public StructureAttachment()
		{
		}

		/// <summary>
		/// The fields must be read in this exact order: identifier, ushort type, Vector3,
		/// Quaternion, byte index, then the dirty flag. Whatever writes the stream has to use the
		/// same layout.
		/// </summary>
		public void LoadFromStream(uLink.BitStream loadStream)
		{
			this.Identifier = new ConstructionAttachmentIdentifier(loadStream);
			this.Type = loadStream.ReadUInt16();
			this.Position = (new Vector3Serializer()).Fill(loadStream.ReadVector3());
			this.Rotation = (new QuaternionSerializer()).Fill(loadStream.ReadQuaternion());
			// Because the index is read as a byte, it is limited to 0–255.
			this.LocalAttachmentIndex = loadStream.ReadByte();
			this.IsDirty = loadStream.ReadBoolean();
		}
	}

	public class GameObjectSerializationContainer
	{
		[XmlAttribute(AttributeName="PrefabName")]
		public string PrefabName;
		[XmlElement(ElementName="Position")]
		public Vector3Serializer Position;
		[XmlElement(ElementName="Rotation")]
		public QuaternionSerializer Rotation;
		[XmlArray("ComponentData")]
		public SerializationComponentCustomData[] ComponentData;
	}

	public class SerializationComponentCustomData
	{
		[XmlAttribute(AttributeName="ComponentType")]
		public string ComponentType;
		/// <summary>
		/// XmlSerializer writes a byte[] attribute as base64 text.
		/// </summary>
		[XmlAttribute(AttributeName="Data")]
		public byte[] Data;
	}

	public class StructureSerializationContainer
	{
		[XmlElement(ElementName="Position")]
		public Vector3Serializer Position;
		[XmlElement(ElementName="Rotation")]
		public QuaternionSerializer Rotation;
		[XmlArray("Attachments")]
		public List<StructureAttachment> Attachments;
		/// <summary>
		/// AttachmentCount is the number of live entries at the front of Attachments. Entries
		/// beyond it are kept so later loads can reuse them.
		/// </summary>
		public int AttachmentCount;
		public int LastModified;

		public StructureSerializationContainer()
		{
			this.Attachments = new List<StructureAttachment>();
			this.Position = new Vector3Serializer();
			this.Rotation = new QuaternionSerializer();
		}

		/// <summary>
		/// Reuses the entry at AttachmentCount if one exists and appends a new one otherwise. For
		/// example, with 5 stored entries after Reset, the first five calls overwrite entries 0–4
		/// and the sixth call appends.
		/// </summary>
		public StructureAttachment AddAttachment(uLink.BitStream loadstream)
		{
			StructureAttachment item;
			int attachmentCount = this.AttachmentCount;
			if (attachmentCount >= this.Attachments.Count)
			{
				item = new StructureAttachment();
				this.Attachments.Add(item);
			}
			else
			{
				item = this.Attachments[attachmentCount];
			}
			item.LoadFromStream(loadstream);
			attachmentCount = this.AttachmentCount;
			this.AttachmentCount = attachmentCount + 1;
			return item;
		}

		/// <summary>
		/// Only the counter is cleared; the list keeps its length and its old objects for reuse.
		/// </summary>
		public void Reset()
		{
			this.AttachmentCount = 0;
		}
	}

	public class GameWorldContainer
	{
		[XmlElement(ElementName="CreationTimestamp")]
		public int CreationTimestamp;
		[XmlArray("Structures")]
		public StructureSerializationContainer[] Structures;
		[XmlArray("WorldObjects")]
		public GameObjectSerializationContainer[] WorldObjects;
	}
}
