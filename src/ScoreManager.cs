/*
 * Keeps the player's score, adding points each time GameManager reports a projectile explosion.
 * ScoreChanged is raised only when the total actually changes.
 */
using System;
using UnityEngine;

public class ScoreManager : MonoBehaviour {
    [SerializeField]
    int mPointsPerEnemy;
    [SerializeField]
    int mCleanShotMultiplier;

    public event EventHandler<EventArgs> ScoreChanged;

    int mScore;
    public int Score {
        get { return mScore; }
        private set {
            // A change of zero, such as an explosion that hits nothing, raises no event.
            if (value != mScore) {
                mScore = value;
                if (ScoreChanged != null)
                    ScoreChanged(this, EventArgs.Empty);
            }
        }
    }

    int CalculateScore(int enemiesKilled, int alliesKilled) {
        // Enemies count double and allies subtract; with no allies hit, the result is multiplied.
        // Example: 3 enemies, 0 allies, 100 points and multiplier 2 give (6-0)*100*2 = 1200. 3
        // enemies and 1 ally give (6-1)*100 = 500.
        int score = (2 * enemiesKilled - alliesKilled) * mPointsPerEnemy;
        return (alliesKilled == 0) ? mCleanShotMultiplier * score : score;
    }

    void Start() {
        var gm = ServiceManager.Instance.Get<GameManager>();
        gm.ProjectileExploded += new ExplosionHandler(gm_ProjectileExploded);
    }

    void gm_ProjectileExploded(Collider[] affected) {
        int enemies = 0;
        int allies = 0;
        foreach (var c in affected) {
            var soldier = c.GetComponent<Soldier>();
            if (soldier != null) {
                // Any faction other than Enemy, including None, counts as an ally.
                if (soldier.Type == Soldier.Faction.Enemy)
                    ++enemies;
                else
                    ++allies;
            }
        }
        Score += CalculateScore(enemies, allies);
    }

    void sp_SoldierExploded(object sender, EventArgs e) {
        Soldier s = (Soldier)sender;
    }
}
