/*
 * Tutorial popup that turns on the background for a tutorial type and removes its own layer on the
 * OK button or the back button.
 */
using UnityEngine;

public class TutorialPopup : IInputReceivable
{
    [SerializeField]
    private GameObject[] _fundosTutorial;

    [SerializeField]
    private GameObject _botaoOk;

    void Awake()
    {
        base.RegisterButtonAction(this._botaoOk.name, delegate(GameObject gameobject) { }, delegate(GameObject gameobject) { this.ClosePopup(); });
    }

    void ClosePopup()
    {
        LayerManager.Instance.RemoveLayer(this.gameObject);
    }

    public override bool ExecuteAndBlockBackButtonEvent()
    {
        this.ClosePopup();

        return true;
    }

    public void SetTipoTutorial(Enums.TipoTutorial tipoTutorial)
    {
        // The index is the enum value minus one, so value 1 maps to the first background and a
        // value of 0 would index −1 and throw; other backgrounds are left as they are.
        this._fundosTutorial[(int)tipoTutorial - 1].SetActive(true);
    }
}
