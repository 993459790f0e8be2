/*
 * On its first collision, a fired shell spawns its optional effect and calls Explode on every
 * Soldier within Radius. It then raises ProjectileExploded with the overlapped colliders and
 * destroys itself.
 */
using UnityEngine;

[RequireComponent(typeof(Rigidbody))]
public class Projectile : MonoBehaviour {
    bool mExploded;

    public float Radius;

    [SerializeField]
    GameObject mExplosionEffect;

    // Use this for initialization
    void Start() {

    }

    void OnCollisionEnter(Collision info) {
        // Destroy takes effect only at frame end, so this flag stops several contacts from
        // detonating the shell twice.
        if (!mExploded) {
            mExploded = true;
            Detonate(info.contacts[0].point);
        }
    }

    void Detonate(Vector3 point) {
        if (mExplosionEffect != null) {

            GameObject effect = (GameObject)Instantiate(mExplosionEffect, transform.position, Quaternion.identity);

        }

        Collider[] affected = Physics.OverlapSphere(transform.position, Radius);
        foreach (var c in affected) {
            var soldier = c.GetComponent<Soldier>();

            if (soldier != null)
                soldier.Explode(point, Radius);
        }

        if (ProjectileExploded != null)
            ProjectileExploded(affected);

        Destroy(gameObject);
    }

    /// <summary>
    /// Cannon subscribes to this event to learn which colliders were hit and to re-enable itself.
    /// </summary>
    public event ExplosionHandler ProjectileExploded;
}
