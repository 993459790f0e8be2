/*
 * Pause layer with buttons that go to the menu, resume, or mute music and sound effects together;
 * the back button resumes. Resuming unpauses GameManager and pops the top layer, so it expects
 * this layer to be on top, as HUD pushes it.
 */
using UnityEngine;

public class Pause : IInputReceivable
{
    private const string BUTTON_HUD = "ButtonHud";
    private const string BUTTON_PLAY = "ButtonPlay";
    private const string BUTTON_SOUND = "ButtonSound";
    void Start()
    {
        RegisterButtonAction(BUTTON_HUD, (gameobject) =>
        {
        }, (gameobject) =>
        {
            Util.LoadScene("Menu");
        });

        RegisterButtonAction(BUTTON_PLAY, (gameobject) =>
        {
        }, (gameobject) =>
        {
            Unpause();
        });

        RegisterButtonAction(BUTTON_SOUND, (gameobject) =>
        {
        }, (gameobject) =>
        {
            // Both managers are flipped in the same click so music and effects toggle together.
            SoundManager.Instance.Muted = !SoundManager.Instance.Muted;
            SoundFxManager.Instance.Muted = !SoundFxManager.Instance.Muted;
        });
    }

    public override bool ExecuteAndBlockBackButtonEvent()
    {
        Unpause();
        return true;
    }
        
    private void Unpause()
    {
        ServiceManager.Instance.Get<GameManager>().Pause(false);
        LayerManager.Instance.RemoveTopLayer();
    }
}
