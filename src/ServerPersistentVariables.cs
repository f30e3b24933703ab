/*
 * Saves this object as indented UTF-16 XML in serverVariables.txt beside the data folder and loads
 * it back. As shown, the class declares no fields, so the file holds only the root element. Load
 * returns a new empty instance when the file is missing or reading it fails.
 */
using System;
using System.IO;
using System.Text;
using System.Xml;
using System.Xml.Serialization;
using UnityEngine;

public class ServerPersistentVariables
{
	private static string Path
	{
		get
		{
			return string.Format("{0}/../serverVariables.txt", Application.dataPath);
		}
	}

	private ServerPersistentVariables()
	{
	}

	public static ServerPersistentVariables Load()
	{
		object obj;
		try
		{
			string path = ServerPersistentVariables.Path;
			if (File.Exists(path))
			{
				using (FileStream fileStream = new FileStream(path, FileMode.Open))
				using (XmlReader xmlReader = XmlReader.Create(fileStream, new XmlReaderSettings { XmlResolver = null }))
				{
					XmlSerializer xmlSerializer = new XmlSerializer(typeof(ServerPersistentVariables));
					obj = xmlSerializer.Deserialize(xmlReader) as ServerPersistentVariables;
					return (ServerPersistentVariables)obj;
				}
			}
		}
		catch (Exception exception)
		{
			Debug.LogError("Failed to load Server Persistent Variables");
		}
		// This is reached when the file does not exist or an exception was caught, so callers
		// always get a non-null instance.
		return new ServerPersistentVariables();
	}

	public void Save()
	{
		try
		{
			// FileMode.Create truncates any existing file, and closing the XML writer also closes
			// this stream.
			Stream stream = File.Open(ServerPersistentVariables.Path, FileMode.Create);
			XmlTextWriter xmlTextWriter = new XmlTextWriter(stream, new UnicodeEncoding());
			xmlTextWriter.Formatting = Formatting.Indented;
			(new XmlSerializer(typeof(ServerPersistentVariables))).Serialize(xmlTextWriter, this);
			xmlTextWriter.Close();
		}
		catch (Exception exception)
		{
			Debug.LogError("Failed to save Server Persistent Variables");
		}
	}
}
