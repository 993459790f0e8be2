/*
 * Keeps one shared Preferences object that is loaded lazily from an XML file in the user's
 * Personal folder and written back with the same XmlSerializer. GetInstance reads the file on
 * first use, or builds defaults and saves them at once so later launches find a file; Save writes
 * only after GetInstance has built the instance.
 */
using System;
using UnityEngine;
using System.Xml.Serialization;
using System.IO;

[Serializable]
public sealed class Preferences
{
    const bool DEFAULT_LETTER_K_1 = false;
    const bool DEFAULT_LETTER_I_2 = false;
    const bool DEFAULT_LETTER_C_3 = false;
    const bool DEFAULT_LETTER_K_4 = false;
    const bool DEFAULT_LETTER_MAIS_5 = false;
    const bool DEFAULT_LETTER_M_6 = false;
    const bool DEFAULT_LETTER_I_7 = false;
    const bool DEFAULT_LETTER_X_8 = false;
    const bool DEFAULT_SOUND_ACTIVATE = true;

    const string PREFERENCES_FILENAME = "Preferences.xml";


    public bool SoundActivate;


	static string GetFilePath()
	{
		// Logs the path the file is read from and written to, under Personal.
		string path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), PREFERENCES_FILENAME);
		Debug.Log ("Path= " + path);
		return path;
	}

    static Preferences CreateFromFile()
    {
		using (TextReader reader = File.OpenText(GetFilePath()))
		{
			return (Preferences)serializer.Deserialize(reader);
		}			
    }

	private static Preferences instance = null;
	private static XmlSerializer serializer = new XmlSerializer(typeof(Preferences));
	
	public static Preferences GetInstance()
	{		
		if( instance == null )
		{
           if (File.Exists(GetFilePath()))
            {
                instance = CreateFromFile();

            }
            else
            {
				instance = new Preferences();
                // Save must come after the assignment above, since it writes nothing while
                // instance is null.
                Save();
			}

		 }

        return instance; 
    }

    /// <summary>
    /// XmlSerializer needs this public parameterless constructor and runs it before reading fields,
    /// so a file lacking SoundActivate still loads with true.
    /// </summary>
    public Preferences()
    {
        SoundActivate = true;
    }


	
	public static void Save()
	{
        if (instance != null)
        {
			using (FileStream fs = File.Open(GetFilePath(), FileMode.Create, FileAccess.Write, FileShare.None))
			{
				serializer.Serialize(fs, instance);
				Debug.Log("Preferences::Save");
			}
			
        }
    }
	
	
}
