using UnityEngine;

public class ClearData : MonoBehaviour
{
	// Use this for initialization
	void Start ()
	{
		// Every saved preference is wiped, then play restarts from StartScene.
		PlayerPrefs.DeleteAll();

		Debug.Log("Data Cleared!");

		Application.LoadLevel("StartScene");
	}
}
