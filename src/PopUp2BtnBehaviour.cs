/*
 * Two-button popup filled at runtime: Activate writes the three texts and binds both buttons.
 * Button 1 pops the top layer, then runs its action. Button 2 and the back button share
 * ClosePopup, which pops the top layer and runs the second action. Activate must be called before
 * any close, since mCloseAction is only set there.
 */
using System;
using UnityEngine;

public class PopUp2BtnBehaviour : IInputReceivable
{
    public GameObject Button1RootObj;
    public GameObject Button1TextObj;
    public GameObject Button2RootObj;
    public GameObject Button2TextObj;
    public GameObject DescriptionTextObj;

    private tk2dTextMesh mButton1Text;
    private tk2dTextMesh mButton2Text;
    private tk2dTextMesh mDescriptionText;
    private float mSecondsForButtonToAppear;
    private Action mCloseAction;

    void Awake()
    {
        // The text meshes are cached in Awake so Activate can write to them.
        mButton1Text = Button1TextObj.GetComponent<tk2dTextMesh>();
        mButton2Text = Button2TextObj.GetComponent<tk2dTextMesh>();
        mDescriptionText = DescriptionTextObj.GetComponent<tk2dTextMesh>();
    }

    public void Activate(string descriptionText, string button1Text, Action button1Action, string button2Text, Action button2Action)
    {
        mButton1Text.text = button1Text;
        // Commit applies the new text to the tk2d mesh.
        mButton1Text.Commit();

        mButton2Text.text = button2Text;
        mButton2Text.Commit();

        mDescriptionText.text = descriptionText;
        mDescriptionText.Commit();

        RegisterButtonAction(Button1RootObj.name, (gameobject) =>
        {
        }, (gameobject) =>
        {
            LayerManager.Instance.RemoveTopLayer();
            button1Action();
        });

        // Stored in a field so the back-button path, outside Activate, can run the same action.
        mCloseAction = button2Action;

        RegisterButtonAction(Button2RootObj.name, (gameobject) =>
        {
        }, (gameobject) =>
        {
            ClosePopup();
        });
    }

    public override bool ExecuteAndBlockBackButtonEvent()
    {
        ClosePopup();
        return true;
    }

    private void ClosePopup()
    {
        LayerManager.Instance.RemoveTopLayer();
        mCloseAction();
    }
}
