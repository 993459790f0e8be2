/*
 * In-game overlay. It listens to GameManager progress to move the allied and enemy bars and toggle
 * star renderers, and wires the pause, restart and three projectile-size buttons. Restart
 * increments EndLevel's static loss counters before reloading the scene, feeding its
 * purchase-layer threshold. Pausing pushes the pause layer and pauses GameManager only when not
 * already paused.
 */
using UnityEngine;

public class HUD : IInputReceivable
{
    private const string BUTTON_PAUSE = "ButtonPause";
    private const string BUTTON_RESTART = "ButtonRestart";
    private const string BUTTON_SIZE_1 = "ButtonSize1";
    private const string BUTTON_SIZE_2 = "ButtonSize2";
    private const string BUTTON_SIZE_3 = "ButtonSize3";

    [SerializeField]
    private GameObject mPause;

    void Awake()
    {
        // Subscribed in Awake, so the handler is attached before this object's Start registers the
        // buttons.
        ServiceManager.Instance.Get<GameManager>().ProgressChanged += new ProgressHandler(gameManager_ProgressChanged);
    }

    void Start()
    {
        GameManager gameManager = ServiceManager.Instance.Get<GameManager>();

        RegisterButtonAction(BUTTON_PAUSE, (gameobject) =>
        {
        }, (gameobject) =>
        {
                PauseGame();
        });

        RegisterButtonAction(BUTTON_RESTART, (gameobject) =>
        {
        }, (gameobject) =>
        {
            // A restart counts as a loss for both the session and the level counters, unless
            // CompleteProjectileTrajectory is active.
            if (!CompleteProjectileTrajectory.Active)
            {
                EndLevel.mSessionLossesCurrentValue++;
                EndLevel.mLevelLossesCurrentValue++;
            }

            Util.LoadScene(Application.loadedLevelName);
        });

        // The three BlankButton children are indexed in GetComponentsInChildren order. The
        // selected size's renderer is turned off and the other two are turned on.
        BlankButton[] blankButtons = GetComponentsInChildren<BlankButton>();
        RegisterButtonAction(BUTTON_SIZE_1, (gameobject) =>
        {
        }, (gameobject) =>
        {
            blankButtons[0].GetComponent<Renderer>().enabled = false;
            blankButtons[1].GetComponent<Renderer>().enabled = true;
            blankButtons[2].GetComponent<Renderer>().enabled = true;

            // Size buttons map to radius indices 0, 1 and 2.
            gameManager.ChangeProjectileRadius(0);
        });

        RegisterButtonAction(BUTTON_SIZE_2, (gameobject) =>
        {
        }, (gameobject) =>
        {
            blankButtons[0].GetComponent<Renderer>().enabled = true;
            blankButtons[1].GetComponent<Renderer>().enabled = false;
            blankButtons[2].GetComponent<Renderer>().enabled = true;

            gameManager.ChangeProjectileRadius(1);
        });

        RegisterButtonAction(BUTTON_SIZE_3, (gameobject) =>
        {
        }, (gameobject) =>
        {
            // Queries the children again on each click, relying on the same order as blankButtons.
            GetComponentsInChildren<BlankButton>()[0].GetComponent<Renderer>().enabled = true;
            GetComponentsInChildren<BlankButton>()[1].GetComponent<Renderer>().enabled = true;
            GetComponentsInChildren<BlankButton>()[2].GetComponent<Renderer>().enabled = false;

            gameManager.ChangeProjectileRadius(2);
        });

        Star[] stars = GetComponentsInChildren<Star>();

        // The initial visuals mark the third size as selected, but ChangeProjectileRadius is not
        // called here.
        blankButtons[0].GetComponent<Renderer>().enabled = true;
        blankButtons[1].GetComponent<Renderer>().enabled = true;
        blankButtons[2].GetComponent<Renderer>().enabled = false;
    }

    public override bool ExecuteAndBlockBackButtonEvent()
    {
        PauseGame();
        return true;
    }

    private void PauseGame()
    {
        // The guard stops a second pause layer being stacked on a repeated press or back event.
        if (!ServiceManager.Instance.Get<GameManager>().Paused)
        {
            LayerManager.Instance.AddLayerOnTop(mPause, true);
            ServiceManager.Instance.Get<GameManager>().Pause(true);
        }
    }

    /// <summary>
    /// Each star renderer is turned off once allies reach its threshold and back on below it. With
    /// thresholds 30/60/90 and 65%, Star1 and Star2 are off and Star3 is on.
    /// </summary>
    public void SetPercentage(float alliesPercent, float enemiesPercent)
    {
        Debug.Log("Allies %: " + alliesPercent + ", Enemies %: " + enemiesPercent);
        transform.FindChild("BarraVerde").GetComponent<SquadBar>().ChangeProportion(alliesPercent);
        transform.FindChild("BarraVermelha").GetComponent<SquadBar>().ChangeProportion(enemiesPercent);

        GameManager gameManager = ServiceManager.Instance.Get<GameManager>();
        transform.FindChild("Star1").GetComponent<Renderer>().enabled = !(alliesPercent >= gameManager.OneStarPercentage);
        transform.FindChild("Star2").GetComponent<Renderer>().enabled = !(alliesPercent >= gameManager.TwoStarsPercentage);
        transform.FindChild("Star3").GetComponent<Renderer>().enabled = !(alliesPercent >= gameManager.ThreeStarsPercentage);
    }

    /// <summary>
    /// Handles ProgressChanged with the same bar and star update as SetPercentage, without logging.
    /// </summary>
    private void gameManager_ProgressChanged(float alliesPercent, float enemiesPercent)
    {
        transform.FindChild("BarraVermelha").GetComponent<SquadBar>().ChangeProportion(enemiesPercent);
        transform.FindChild("BarraVerde").GetComponent<SquadBar>().ChangeProportion(alliesPercent);

        GameManager gameManager = ServiceManager.Instance.Get<GameManager>();
        transform.FindChild("Star1").GetComponent<Renderer>().enabled = !(alliesPercent >= gameManager.OneStarPercentage);
        transform.FindChild("Star2").GetComponent<Renderer>().enabled = !(alliesPercent >= gameManager.TwoStarsPercentage);
        transform.FindChild("Star3").GetComponent<Renderer>().enabled = !(alliesPercent >= gameManager.ThreeStarsPercentage);
    }
}
