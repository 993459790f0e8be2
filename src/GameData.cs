/*
 * Legacy save layout, read only by OldSaveImporter through XmlSerializer; its one array holds a
 * state per level, with index 0 for level 1.
 */
using System;
using System.Xml.Serialization;

[Obsolete("N�O UTILIZAR MAIS!")]
public class GameData
{
	/// <summary>
	/// Forty entries, with levels 1 and 21 unlocked with no stars and the rest locked; the
	/// serializer constructs the object first, so these values remain when the file lacks the
	/// element.
	/// </summary>
	[XmlArray, Obsolete("N�O UTILIZAR MAIS!")]
	public Enums.LevelStates[] levelStates = new Enums.LevelStates[]{
		Enums.LevelStates.Unlocked_NoStars,Enums.LevelStates.Locked,Enums.LevelStates.Locked,Enums.LevelStates.Locked,Enums.LevelStates.Locked,Enums.LevelStates.Locked,Enums.LevelStates.Locked,Enums.LevelStates.Locked,Enums.LevelStates.Locked,Enums.LevelStates.Locked,
		Enums.LevelStates.Locked,Enums.LevelStates.Locked,Enums.LevelStates.Locked,Enums.LevelStates.Locked,Enums.LevelStates.Locked,Enums.LevelStates.Locked,Enums.LevelStates.Locked,Enums.LevelStates.Locked,Enums.LevelStates.Locked,Enums.LevelStates.Locked,
		Enums.LevelStates.Unlocked_NoStars,Enums.LevelStates.Locked,Enums.LevelStates.Locked,Enums.LevelStates.Locked,Enums.LevelStates.Locked,Enums.LevelStates.Locked,Enums.LevelStates.Locked,Enums.LevelStates.Locked,Enums.LevelStates.Locked,Enums.LevelStates.Locked,
		Enums.LevelStates.Locked,Enums.LevelStates.Locked,Enums.LevelStates.Locked,Enums.LevelStates.Locked,Enums.LevelStates.Locked,Enums.LevelStates.Locked,Enums.LevelStates.Locked,Enums.LevelStates.Locked,Enums.LevelStates.Locked,Enums.LevelStates.Locked
	};
}
