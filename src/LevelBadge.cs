/*
 * Shows a level's number and saved progress on a level-select badge. Setting NumeroFase writes the
 * number into the child text mesh and activates the child that matches the level's saved state.
 * Awake must run before NumeroFase is set, because the setter uses the child references found
 * there.
 */
using UnityEngine;

public class LevelBadge : MonoBehaviour {
    private uint _mNumeroFase;
    private tk2dTextMesh mTextMeshLevelNumber;

    private GameObject mLockElement;

    private GameObject mThreeStarsElement;
    private GameObject mTwoStarsElement;
    private GameObject mOneStarElement;
    private GameObject mZeroStarElement;

    private void Awake()
    {
        this.mTextMeshLevelNumber = GetComponentInChildren<tk2dTextMesh>();
        // Child names must match exactly. Find returns null for a missing child, and reading
        // .gameObject from that would throw.
        this.mLockElement = this.transform.Find("Lock").gameObject;

        this.mThreeStarsElement = this.transform.Find("3Stars").gameObject;
        this.mTwoStarsElement = this.transform.Find("2Stars").gameObject;
        this.mOneStarElement = this.transform.Find("1Stars").gameObject;
        this.mZeroStarElement = this.transform.Find("0Stars").gameObject;
    }

    public uint NumeroFase
    {
        get
        {
            return _mNumeroFase;
        }
        set
        {
            _mNumeroFase = value;
            this.mTextMeshLevelNumber.text = value.ToString();
            this.SetStars();
        }
    }

    void SetStars() {
        // The uint level number is cast to int for SaveSystem.
        var levelState = SaveSystem.GetLevelState((int) NumeroFase);

        // Each child is switched on its own, so a state that matches none of the five leaves them
        // all hidden.
        this.mLockElement.SetActive(levelState == Enums.LevelStates.Locked);
        this.mThreeStarsElement.SetActive(levelState == Enums.LevelStates.Unlocked_ThreeStars);
        this.mTwoStarsElement.SetActive(levelState == Enums.LevelStates.Unlocked_TwoStars);
        this.mOneStarElement.SetActive(levelState == Enums.LevelStates.Unlocked_OneStar);
        this.mZeroStarElement.SetActive(levelState == Enums.LevelStates.Unlocked_NoStars);
    }
}
