/*
 * On start, loads at once the scene that Constantes.GetSceneToLoad selects.
 */
using UnityEngine;

public class Loading : MonoBehaviour {
    void Start () {
        Application.LoadLevel(Constantes.GetSceneToLoad());
	}
}
