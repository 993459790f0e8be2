/*
 * Copies level progress from the old XML save into SaveSystem once. NeedsToImport checks that the
 * file exists and that a PlayerPrefs flag is unset, and Import copies each stored state and then
 * sets the flag. SaveSystem.Load must run first, because Import writes through
 * SaveSystem.SetLevelState.
 */
using System.IO;
using System.Xml;
using System.Xml.Serialization;
using UnityEngine;

public static class OldSaveImporter
{
	private const string OLD_SAVE_SYSTEM_FLAG_KEY = "AlreadyImportedFromOldSystem";
	
	private const string OLD_SAVE_SYSTEM_PLAYER_PREFS_KEY = "SerializadorFile";
	
	private static string OLD_SAVE_SYSTEM_FILE_NAME = "ToyWarsData2.xml";

	public static bool NeedsToImport
	{
		get
		{
			if (File.Exists(GetOldSaveFilePath()) == true)
			{
				// The flag reads 0 until an import runs, and a missing key also reads 0, so this
				// is true only before the first import.
				return GetValueOfFlagInPlayerPrefs();
			}

			return false;
		}
	}

	public static void Import()
	{
		try
		{
		XmlSerializer serializer = new XmlSerializer(typeof(GameData));
		using TextReader textReader = File.OpenText(GetOldSaveFilePath());
		// A null resolver stops the reader from fetching external resources that the file refers
		// to.
		XmlReader xmlReader = XmlReader.Create(textReader, new XmlReaderSettings { XmlResolver = null });
		GameData gameData = (GameData)serializer.Deserialize(xmlReader);

		for (int i = 0; i < gameData.levelStates.Length; i++)
		{
			// Array index 0 maps to level 1; SetLevelState keeps a state unless the new one is
			// greater or the current one is Locked, so imported data can't replace greater saved
			// progress.
			SaveSystem.SetLevelState(i + 1, gameData.levelStates[i]);
		}
		}
		finally
		{
			// The flag is set even when deserialization throws, so a broken file is attempted only
			// once; the exception still propagates to the caller.
			MarkAlreadyImported();
		}
	}

	private static bool GetValueOfFlagInPlayerPrefs()
	{
		return PlayerPrefs.GetInt(OLD_SAVE_SYSTEM_FLAG_KEY, 0) == 0;
	}

	private static void MarkAlreadyImported()
	{
		PlayerPrefs.SetInt(OLD_SAVE_SYSTEM_FLAG_KEY, 1);
	}

	private static string GetOldSaveFilePath()
	{
		return Path.Combine(Application.persistentDataPath, OLD_SAVE_SYSTEM_FILE_NAME);
	}
}
