/*
 * Main menu screen. Play swaps the top layer for the selection screen. Start also asks
 * NotificationManager for permission and wires the restore-purchases button, and the back key
 * opens a quit confirmation popup.
 */
using UnityEngine;

public class MenuHUD : IInputReceivable {
	private const string BUTTON_PLAY = "ButtonPlay";
	
	public GameObject RestorePurchasesObj;
	[SerializeField]
	private GameObject _telaSelecaoPacote = null;

	// Use this for initialization
	void Start() {
		RegisterButtonAction(BUTTON_PLAY, (gameobject) => {}, (gameobject) => {
			SoundFxManager.Instance.PlayBotao();
			LayerManager.Instance.RemoveTopLayer();
			LayerManager.Instance.AddLayerOnTop(_telaSelecaoPacote, true);
		});

		NotificationManager.RequestPermission();

		RegisterButtonAction(RestorePurchasesObj.name, (gameobject) => {}, (gameobject) => {
			Debug.Log("BOTAO DE RESTORE PURCHASES APERTADO !!!!!!!!!!");
			PurchaseManager.Instance.RestorePurchases();
			
		});
	}

	public override bool ExecuteAndBlockBackButtonEvent() {		
		GameObject popUpGameObj = LayerManager.Instance.AddLayerOnTop(LayerManager.Layers.PopUp2Btn, true);
		var behaviour = popUpGameObj.GetComponent<PopUp2BtnBehaviour>();
		
		// YES quits the application, and NO passes an empty action.
		behaviour.Activate("ARE YOU SURE YOU\nWANT TO QUIT THE GAME?", "YES", () => Application.Quit(), "NO", () => {});

		return true;
	}
}
