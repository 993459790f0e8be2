/*
 * One-button popup whose button appears after a delay. Awake hides the button. Activate sets the
 * texts and, when the button text is non-empty, arms Update to add up Time.deltaTime and reveal
 * the button once the delay passes. The button and the back button both close through CloseDialog,
 * which pops the top layer and runs the optional action.
 */
using System;
using UnityEngine;

public class PopUpBehaviour : IInputReceivable
{
    public GameObject ButtonRootObj;
    public GameObject ButtonTextObj;
    public GameObject DescriptionTextObj;

    private tk2dTextMesh mButtonText;
    private tk2dTextMesh mDescriptionText;
    private float mSecondsForButtonToAppear;
    private float mElapsed;
    private bool mMustActivateButton;
    private Action mButtonAction;

    void Awake()
    {
        mButtonText = ButtonTextObj.GetComponent<tk2dTextMesh>();
        mDescriptionText = DescriptionTextObj.GetComponent<tk2dTextMesh>();
        // Hidden from the start; it stays hidden if Activate receives empty button text.
        ButtonRootObj.SetActiveRecursively(false);
    }

    public void Activate(string descriptionText, string buttonText, float secondsForButtonToAppear = 0, Action buttonAction = null)
    {
        mButtonText.text = buttonText;
        mButtonText.Commit();
        mDescriptionText.text = descriptionText;
        mDescriptionText.Commit();
        // Resetting the timer lets a repeated Activate restart the delay.
        mElapsed = 0;
        mSecondsForButtonToAppear = secondsForButtonToAppear;
        mButtonAction = buttonAction;

        // With empty button text no button is armed or registered, though the back button still
        // closes the dialog.
        if (!buttonText.Equals(String.Empty))
        {
            mMustActivateButton = true;

            RegisterButtonAction(ButtonRootObj.name, (gameobject) =>
            {
            }, (gameobject) =>
            {
                CloseDialog();
            });
        }
    }

    private void CloseDialog()
    {
        LayerManager.Instance.RemoveTopLayer();
        // The action is optional, hence the null check.
        if (mButtonAction != null)
            mButtonAction();
    }

    public override bool ExecuteAndBlockBackButtonEvent()
    {
        CloseDialog();
        return true;
    }

    void Update()
    {
        if (mMustActivateButton)
        {
            mElapsed += Time.deltaTime;
            // With a 2-second delay and 0.5-second frames, the button appears on the fourth
            // Update; a delay of 0 shows it on the first.
            if (mElapsed >= mSecondsForButtonToAppear)
            {
                ButtonRootObj.SetActiveRecursively(true);
                mMustActivateButton = false;
            }
        }
    }
}
