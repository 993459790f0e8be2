/*
 * Labels the loaded scene by dropping its first five characters, so "Level12" reads "LEVEL 12".
 */
using UnityEngine;

[RequireComponent(typeof(tk2dTextMesh))]
public class GetLevel : MonoBehaviour
{
	private tk2dTextMesh textMesh;

	// Use this for initialization
	void Start()
	{
		textMesh = GetComponent<tk2dTextMesh>();
		textMesh.text = "LEVEL " + Application.loadedLevelName.Remove(0, 5);
		textMesh.Commit();
	}
}
