/*
 * Runs one level: turns aim events into cannon rotation and shots, keeps the ally and enemy
 * percentages on a 100-point scale as soldiers explode, and ends the level with a win or a loss.
 * Awake registers this object and a new SoldierProvider as services and puts this object on top of
 * input; a Began touch then hands input to AimAssistant. Each kill starts a 2.5 s check while
 * shots remain, and the last shot starts CheckWin after its explosion. Both lead to EndLevel,
 * which opens the end screen only once. Pausing sets Time.timeScale, which also delays those
 * checks.
 */
using System.Collections;
using UnityEngine;

/// <summary>
/// AimAssistant must be on the same GameObject, since Awake fetches it with GetComponent.
/// </summary>
[RequireComponent(typeof(AimAssistant))]
public class GameManager : IInputReceivable, IServiceProvider
{
    private const float MAX_RAYCAST_DISTANCE = 100f;
    /// <summary>
    /// Projectile radius index passed to Cannon.Shoot; ChangeProjectileRadius sets it.
    /// </summary>
    private int mIndexRadius = 2;

    public event ExplosionHandler ProjectileExploded;
    public event ProgressHandler ProgressChanged;
    public event System.EventHandler<System.EventArgs> LastShotFired;

    [SerializeField]
    private GameObject mHUD;

    [SerializeField]
    private GameObject mEndLevel;

    public float OneStarPercentage
    {
        get
        {
            return this.mOneStarPercentage;
        }
    }

    public float TwoStarsPercentage
    {
        get
        {
            return this.mTwoStarsPercentage;
        }
    }

    public float ThreeStarsPercentage
    {
        get
        {
            return this.mThreeStarsPercentage;
        }
    }

    public float AlliesPercentage
    {
        get
        {
            return this.mAlliesPercentage;
        }
    }

    public int EnemiesKilled
    {
        get;
        private set;
    }

    public int AlliesKilled
    {
        get;
        private set;
    }

    public bool Paused
    {
        get;
        private set;
    }

    public bool Finished
    {
        get;
        private set;
    }

    public bool IsLevelSucessful
    {
        get;
        private set;
    }

    [SerializeField]
    private float mOneStarPercentage;
    [SerializeField]
    private float mTwoStarsPercentage;
    [SerializeField]
    private float mThreeStarsPercentage;

    [SerializeField]
    private Enums.TipoTutorial _tipoTutorial;

    public float mAlliesPercentage;
    public float mEnemiesPercentage;
    /// <summary>
    /// Share of the 100-point scale that one soldier is worth, set once in
    /// CalculateSoldierInitialPercentage.
    /// </summary>
    private float soldierPercentage;

    public float SoldierPercentage
    {
        get
        {
            return soldierPercentage;
        }
    }

    private AimAssistant mAim;
    public Cannon mCurrentCannon;

    void Awake()
    {
        this.mAim = this.GetComponent<AimAssistant>();
        var soldierProvider = new SoldierProvider();
        // Services are added in Awake, which runs before any Start, so AimAssistant's Start can
        // already look up GameManager and read mCurrentCannon.
        ServiceManager.Instance.Add(soldierProvider);
        ServiceManager.Instance.Add(this);
        LayerManager.Instance.RegisterInputReceivableOnTop(this, true);

        LayerManager.Instance.AddLayerOnTop(this.mHUD, false);

        // Shown only when the level has a tutorial type that has not been viewed yet; EndLevel
        // marks it viewed on a win.
        if (this._tipoTutorial != Enums.TipoTutorial.Nenhum && !TutorialActivationManager.IsViewed(this._tipoTutorial))
        {
            GameObject layer = LayerManager.Instance.AddLayerOnTop(LayerManager.Layers.TutorialPopup, true);
            TutorialPopup popup = layer.GetComponent<TutorialPopup>();
            popup.SetTipoTutorial(this._tipoTutorial);
        }
        this.Finished = false;

        soldierProvider.SoldierExploded += new System.EventHandler<System.EventArgs>(this.soldierProvider_SoldierExploded);
    }

    void Start()
    {
        this.mAim.AimChanged += new AimHandler(this.mAim_AimChanged);
        this.mAim.PlacedShot += new ShotHandler(this.mAim_PlacedShot);
        this.mCurrentCannon.CannonShooted += new CannonShot(this.mCurrentCannon_CannonShooted);

        this.CalculateSoldierInitialPercentage();
        SoundManager.Instance.PlayGameMusic();

        // Called once directly so the shot counter label is filled before the first shot.
        this.mCurrentCannon_CannonShooted();
    }

    void mCurrentCannon_CannonShooted()
    {
        // The label is found by name on every call; Commit makes tk2d rebuild the text mesh.
        var label = GameObject.Find("NumBombas").GetComponent<tk2dTextMesh>();
        var numero = this.mCurrentCannon.RemainingShots.ToString();
        label.text = numero;
        label.Commit();
    }

    private void CalculateSoldierInitialPercentage()
    {
        SoldierProvider soldierProvider = ServiceManager.Instance.Get<SoldierProvider>();
        // MAX_RAYCAST_DISTANCE serves here as the 100-point total. With 10 soldiers each is worth
        // 10, so 6 allies and 4 enemies start at 60 and 40.
        this.soldierPercentage = MAX_RAYCAST_DISTANCE / soldierProvider.Count;
        this.mAlliesPercentage = soldierProvider.TotalAllies * this.soldierPercentage;
        this.mEnemiesPercentage = soldierProvider.TotalEnemies * this.soldierPercentage;
        if (this.ProgressChanged != null)
        {
            this.ProgressChanged(this.mAlliesPercentage, this.mEnemiesPercentage);
        }
    }

    private void soldierProvider_SoldierExploded(object sender, System.EventArgs e)
    {
        SoldierProvider soldierProvider = ServiceManager.Instance.Get<SoldierProvider>();

        Soldier target = (Soldier)sender;

        if (target.Type == Soldier.Faction.Enemy)
        {
            this.EnemiesKilled++;
            // Percentages are recomputed only while ProgressChanged has a listener. Without
            // listeners they keep their starting values, and WaitToCheckEndLevel and CheckWin
            // still compare those values against the star thresholds.
            if (this.ProgressChanged != null)
            {
                // An enemy kill moves one share to the allies' side. With TotalAllies 6 and
                // TotalEnemies 4 as reported, the first enemy kill gives allies 10 × 7 = 70 and
                // enemies 10 × (4 + 0 − 1) = 30.
                this.mAlliesPercentage = this.soldierPercentage * (soldierProvider.TotalAllies + this.EnemiesKilled);
                this.mEnemiesPercentage = this.soldierPercentage * (soldierProvider.TotalEnemies + this.AlliesKilled - 1);
            }
            // Every kill starts its own delayed check, so kills close together queue several
            // checks.
            AsyncManager.Execute(this, this.WaitToCheckEndLevel);
        }
        else
        {
            this.AlliesKilled++;
            if (this.ProgressChanged != null)
            {
                // An ally kill moves one share the other way.
                this.mAlliesPercentage = this.soldierPercentage * (soldierProvider.TotalAllies + this.EnemiesKilled - 1);
                this.mEnemiesPercentage = this.soldierPercentage * (soldierProvider.TotalEnemies + this.AlliesKilled);
            }
            AsyncManager.Execute(this, this.WaitToCheckEndLevel);
        }
        if (this.ProgressChanged != null)
        {
            this.ProgressChanged(this.mAlliesPercentage, this.mEnemiesPercentage);
        }
    }

    IEnumerator WaitToCheckEndLevel()
    {
        yield return new WaitForSeconds(2.5f);

        var sProvider = ServiceManager.Instance.Get<SoldierProvider>();
        // These checks run only while shots remain; after the last shot, CheckWin decides the
        // outcome.
        if (this.mCurrentCannon.RemainingShots != 0)
        {
            if (sProvider.TotalAllies == 0)
            {
                // If both counts are zero, both calls run; Finished lets only the first one open
                // the end screen.
                EndLevel(false);
            }

            // With every enemy down the level is won only at one star or more.
            if (sProvider.TotalEnemies == 0)
            {
                EndLevel(this.mAlliesPercentage >= this.OneStarPercentage);
            }
        }
    }

    void mAim_AimChanged(Vector3 direction)
    {
        // Negative y is clamped to zero, so the cannon never points below the horizontal.
        if (direction.y < 0)
        {
            direction.y = 0;
        }
        // The cannon's up axis follows the first segment of the drawn parabola.
        this.mCurrentCannon.transform.up = direction;
    }

    void mAim_PlacedShot(float impulse)
    {
        // Shots are dropped while the cannon is disabled or has no shots left.
        if (this.mCurrentCannon.Enabled == true && this.mCurrentCannon.RemainingShots > 0)
        {
            // The callback forwards the affected colliders to ProjectileExploded.
            this.mCurrentCannon.Shoot(impulse, delegate (Collider[] affected)
            {
                if (this.ProjectileExploded != null)
                {
                    this.ProjectileExploded(affected);
                }
                
                // Checked inside the callback, so LastShotFired and CheckWin start only after the
                // last shot's callback runs.
                if (this.mCurrentCannon.RemainingShots == 0)
                {
                    if (this.LastShotFired != null)
                    {
                        this.LastShotFired(this, System.EventArgs.Empty);
                    }

                    AsyncManager.Execute(this, this.CheckWin);
                }
            }, this.mIndexRadius);
        }
    }

    private void EndLevel(bool success)
    {
        // Set on every call, so a later call overwrites an earlier outcome.
        IsLevelSucessful = success;
        if (success && _tipoTutorial != Enums.TipoTutorial.Nenhum)
        {
            TutorialActivationManager.View(_tipoTutorial);
        }
        // Only the first call shows the end screen, and only a win plays the victory sound, so it
        // does not cut off the defeat sound CheckWin plays.
        if (this.Finished == false)
        {
            this.Finished = true;
            LayerManager.Instance.AddLayerOnTop(this.mEndLevel, true);
            if (success) SoundFxManager.Instance.PlayVitoria();
        }

    }

    private IEnumerator CheckWin()
    {
        // WaitForSeconds uses scaled time, so this wait stops while the game is paused.
        yield return new WaitForSeconds(2.5f);

        var sProvider = ServiceManager.Instance.Get<SoldierProvider>();
        // Every star branch ends the same way; below one star the level is lost.
        if (sProvider.TotalEnemies == 0)
        {
            if (this.mAlliesPercentage >= this.ThreeStarsPercentage)
            {
                EndLevel(true);
            }
            else if (this.mAlliesPercentage >= this.TwoStarsPercentage)
            {
                EndLevel(true);
            }
            else if (this.mAlliesPercentage >= this.OneStarPercentage)
            {
                EndLevel(true);
            }
            else
            {
                SoundFxManager.Instance.PlayDerrota();
                EndLevel(false);
            }
        }
        else
        {
            SoundFxManager.Instance.PlayDerrota();
            EndLevel(false);
        }
    }

    public override bool OnTouch(Vector3 screenPosition, InputManager.TouchPhases touchPhase)
    {
        // A Began touch puts AimAssistant on top of input and passes it this first touch so aiming
        // starts at once; AimAssistant then handles Moved and Ended and unregisters itself on
        // Ended.
        if (touchPhase == InputManager.TouchPhases.Began)
        {
            LayerManager.Instance.RegisterInputReceivableOnTop(this.mAim, true);
            this.mAim.OnTouch(screenPosition, touchPhase);
        }

        return true;
    }

    public void Pause(bool paused)
    {
        if (paused == true)
        {
            // A time scale of 0 freezes physics and time-scaled waits, including the 2.5 s
            // end-of-level checks.
            Time.timeScale = 0;
        }
        else
        {
            Time.timeScale = 1;
        }

        this.Paused = paused;
    }

    /// <summary>
    /// Unity calls this when the app goes to the background or returns, so leaving pauses the game
    /// and returning resumes it.
    /// </summary>
    void OnApplicationPause(bool paused)
    {
        this.Pause(paused);
    }

    void OnDestroy()
    {
        // Restores normal time so a scene loaded after a paused level is not frozen.
        this.Pause(false);

        var soldierProvider = ServiceManager.Instance.Get<SoldierProvider>();
        soldierProvider.SoldierExploded -= new System.EventHandler<System.EventArgs>(this.soldierProvider_SoldierExploded);
        ServiceManager.Instance.Remove(soldierProvider);
        ServiceManager.Instance.Remove(this);
    }

    // when the selected projectile radius changes, we must save this selection to be used when the cannon shoot
    public void ChangeProjectileRadius(int projectileIndex)
    {
        // Only stored here for the next Shoot call; the analytics event carries just the scene
        // name.
        this.mIndexRadius = projectileIndex;
        FlurryMultiplatformWrapper.LogEventWithParameters(
            "ChangedProjectileRadius",
            new System.Collections.Generic.Dictionary<string, string>{
                { "Scene", Application.loadedLevelName }
            },
            false
        );
    }

    public void SaveProgress(int stars)
    {
        int faseAtual = Util.GetNumeroFase();
        // The star count is cast straight to Enums.LevelStates, so its numbers must line up with
        // that enum's star states.
        SaveSystem.SetLevelState(faseAtual, (Enums.LevelStates)stars);

        // Levels are numbered 1 to TOTAL_LEVEL_QUANTITY; the last level unlocks nothing after it.
        if (faseAtual + 1 <= Constantes.TOTAL_LEVEL_QUANTITY)
        {
            SaveSystem.SetLevelState(faseAtual + 1, Enums.LevelStates.Unlocked_NoStars);
        }
    }
}
