/*
 * Registers the tutorial as the top input receiver and binds the play button so that its second
 * callback plays a click and loads Level1.
 */
using UnityEngine;

public class Tutorial : IInputReceivable
{
	private const string BUTTON_PLAY = "ButtonPlay";

	private void Start()
	{
		LayerManager.Instance.RegisterInputReceivableOnTop(this, true);
		RegisterButtonAction(BUTTON_PLAY, gameobject =>
		{
		}, gameobject =>
		{
			SoundFxManager.Instance.PlayBotao();
			Util.LoadScene("Level1");
		});
	}
}
