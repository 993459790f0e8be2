using UnityEngine;

public class DataLoader : MonoBehaviour {

	/// <summary>
	/// Use this for initialization
	/// </summary>
	void Awake () {
		// Runs in Awake so data is loaded before any Start reads it.
		Serializador.DeserializeGameDataFromXML ();
	}
}
