/*
 * Fires the projectile prefab chosen by index from the Hole child and counts the shots. The
 * projectile takes its velocity from AimParabolaComponent. The cannon is disabled from a shot
 * until that projectile reports its explosion. At that point the stored callback receives the
 * affected colliders and is cleared. Start must run before Shoot, because Shoot reads the Hole
 * transform.
 */
using UnityEngine;

[RequireComponent(typeof(AudioSource))]
public class Cannon : MonoBehaviour {
    const string HOLE_NAME = "Hole";

    [SerializeField]
    public GameObject[] mProjectiles;
    [SerializeField]
    GameObject mFireEffect;
    [SerializeField]
    public int mNumberOfShots = 4;

    public int mShotsFired = 0;
    int mCurrentProjectile = 0;

    bool mEnabled = true;

    ExplosionHandler mExplosionCallback;

    public event CannonShot CannonShooted;

    Transform mHole;

    public bool Enabled {
        get {
            return mEnabled;
        }

        private set {
            mEnabled = value;
        }
    }

    /// <summary>
    /// Example: mNumberOfShots 4 after 3 shots gives 1. Shoot itself does not consult this count.
    /// </summary>
    public int RemainingShots {
        get {
            return mNumberOfShots - mShotsFired;
        }
    }

    // Use this for initialization
    void Start() {
        mHole = transform.FindChild(HOLE_NAME);
    }

    public void Shoot(float impulse, ExplosionHandler explosionCallback, int projectileIndex) {
        Vector3 dir = transform.up;
        if (mFireEffect != null) {
            GameObject fire = (GameObject)Instantiate(mFireEffect, mHole.position, transform.rotation);
        }

        GameObject proj = (GameObject)Instantiate(mProjectiles[projectileIndex], mHole.position, Quaternion.identity);

        // Only one callback is held, so a second shot before the first projectile explodes
        // replaces it.
        mExplosionCallback = explosionCallback;
        proj.GetComponent<Projectile>().ProjectileExploded += new ExplosionHandler(Cannon_ProjectileExploded);

        // The velocity comes from AimParabolaComponent's VX and VYi, not from the cannon's
        // rotation.
        proj.GetComponent<Rigidbody>().velocity = new Vector3(AimParabolaComponent.VX, AimParabolaComponent.VYi, 0);

        SoundFxManager.Instance.PlayTiro();

        Enabled = false;
        ++mShotsFired;

        if (CannonShooted != null)
            CannonShooted();
    }

    /// <summary>
    /// Runs from the projectile's event. It calls the stored callback before re-enabling the
    /// cannon.
    /// </summary>
    void Cannon_ProjectileExploded(Collider[] affected) {
        mExplosionCallback(affected);
        mExplosionCallback = null;
        SoundFxManager.Instance.PlayExplosion();
        Enabled = true;
    }
}
