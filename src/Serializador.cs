/*
 * Loads and stores GameData as XML under Application.persistentDataPath. Each load call reads the
 * file anew and returns a new object, with no caching; when the file is missing, a default
 * GameData is written out first so later loads read it back.
 */
using System.Xml.Serialization;
using System.IO;
using UnityEngine;

public class Serializador
{
	
	static string FILE_NAME = "ToyWarsData2.xml";

	
	/// <summary>
    /// Responsible for serializing.
    /// </summary>
    public static XmlSerializer serializer = new XmlSerializer(typeof(GameData));
   
	public static GameData DeserializeGameDataFromXML()
    {
        GameData loaded_data;

        if (File.Exists(GetFilePath()))
        {
            loaded_data = CreateFromFile();

        }
        else
        {
            loaded_data = new GameData();
            SerializeGameDataToXML(loaded_data);
        }

        return loaded_data;
    }

    public static void SerializeGameDataToXML(GameData gameData)
    {
        // FileMode.Create truncates an existing file, so a shorter document leaves no stale
        // trailing XML.
        using (FileStream fs = File.Open(GetFilePath(), FileMode.Create, FileAccess.Write, FileShare.None))
        {
            serializer.Serialize(fs, gameData);
        }
    }

	#region Private Methods

    private static string GetFilePath()
    {
        return Path.Combine(Application.persistentDataPath, FILE_NAME);
    }

    private static GameData CreateFromFile()
    {
        using (TextReader reader = File.OpenText(GetFilePath()))
        {

            GameData data = (GameData)serializer.Deserialize(reader);
            return data;
        }
    }

    #endregion
}
