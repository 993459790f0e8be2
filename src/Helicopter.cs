/*
 * Patrols a Soldier between two marker transforms along the x or y axis selected by mDirecao. It
 * reverses speed at each bound, can turn the model around, and registers itself with
 * SoldierProvider. Explode takes it out of the provider, stops the patrol, drops it under gravity
 * and schedules removal after LIFE_SPAN seconds. Collisions work in two steps: the first only
 * clears alive, and a contact while not alive detonates it. Detonating explodes nearby Soldiers
 * and raises HelicopterExploded with the affected colliders.
 */
using System;
using UnityEngine;

public class Helicopter : Soldier {
    const float DEFAULT_VEL = -2.0f;
    const float DEFAULT_FORCE = 1.0f;
    const float LIFE_SPAN = 3.0f;

    [SerializeField]
    Direcao mDirecao;
    [SerializeField]
    bool mInverte = true;
    [SerializeField]
    float mVel = DEFAULT_VEL;

    [SerializeField]
    Transform mPosicionadorMin;
    [SerializeField]
    Transform mPosicionadorMax;
    [SerializeField]
    GameObject mExplosionEffect;

    float IncAng = 0.1f;
    float Ang;
    float MinPos;
    float MaxPos;
    float PosX;
    float PosY;

    bool InverteDirecao;
    bool alive = true;

    public float ExplosionRadius = 0.3f;

    void Start() {
        ServiceManager.Instance.Get<SoldierProvider>().Add(this);
    }

    void Update() {
        if (alive) {
            if (mDirecao == Direcao.Horizontal) {
                // Bounds are recomputed every frame, so markers that move take effect at once, and
                // their order does not matter.
                MinPos = Mathf.Min(mPosicionadorMin.position.x, mPosicionadorMax.position.x);
                MaxPos = Mathf.Max(mPosicionadorMin.position.x, mPosicionadorMax.position.x);

                PosX = transform.position.x + (mVel * Time.deltaTime);

                // An overshoot is clamped to the bound before the turn, so the unit stays in
                // range. Example: MaxPos 5, x 4.99, mVel 2 and dt 0.02 give 5.03. That is clamped
                // to 5, and the speed becomes -2.
                if (PosX > MaxPos) {
                    PosX = MaxPos;
                    InverteDirecao = true;
                } else if (PosX < MinPos) {
                    PosX = MinPos;
                    InverteDirecao = true;
                }

                // A Vector3 built from two arguments sets z to 0, so the current depth is not
                // kept.
                transform.position = new Vector3(PosX, transform.position.y);
            } else if (mDirecao == Direcao.Vertical) {
                MinPos = Mathf.Min(mPosicionadorMin.position.y, mPosicionadorMax.position.y);
                MaxPos = Mathf.Max(mPosicionadorMin.position.y, mPosicionadorMax.position.y);

                PosX = transform.position.x;

                PosY = transform.position.y + (mVel * Time.deltaTime);

                if (PosY > MaxPos) {
                    PosY = MaxPos;
                    InverteDirecao = true;
                } else if (PosY < MinPos) {
                    PosY = MinPos;
                    InverteDirecao = true;
                }

                // As in the horizontal branch, z is reset to 0.
                transform.position = new Vector3(transform.position.x, PosY);
            }

            // The reversal happens here so that one flag serves both axes. When mInverte is set, a
            // 180 degree turn about y mirrors the model.
            if (InverteDirecao) {
                mVel *= -1;
                if (mInverte) {
                    gameObject.transform.Rotate(new Vector3(0, 1, 0), 180);
                }
                InverteDirecao = false;
            }
        }
    }

    /// <summary>
    /// A hit lets the helicopter fall with gravity; it is removed after LIFE_SPAN seconds unless a
    /// collision detonates it first. Disabling the script ends the patrol in Update even when no
    /// collision marked it dead; collisions and the timed removal still reach it.
    /// </summary>
    public override void Explode(Vector3 point, float radius) {
        enabled = false;
        ItemExploded();
        SoldierProvider sp;
        //Destroi unidade.
        if (ServiceManager.Instance.TryGet<SoldierProvider>(out sp)) {
            sp.Remove(this);
        }

        if (gameObject.GetComponent<Rigidbody>() == null) {
            gameObject.AddComponent<Rigidbody>();
        }

        gameObject.GetComponent<Rigidbody>().useGravity = true;
        gameObject.GetComponent<Rigidbody>().detectCollisions = true;
        gameObject.GetComponent<Rigidbody>().AddExplosionForce(DEFAULT_FORCE, point, 1.0f, 0.0f, ForceMode.Force);
        AsyncManager.ExecuteAction(this, LIFE_SPAN, DestroyHelicopter);
    }

    void OnCollisionEnter(Collision info) {
        // The first contact only marks the helicopter not alive, which halts the patrol in Update;
        // a later contact detonates it.
        if (!alive) {
            Detonate(info.contacts[0].point);

            DestroyHelicopter();
        }

        alive = false;
    }

    void Detonate(Vector3 point) {
        GameManager gm = ServiceManager.Instance.Get<GameManager>();

        SoundFxManager.Instance.PlayExplosion();

        if (mExplosionEffect != null) {
            GameObject effect = (GameObject)Instantiate(mExplosionEffect, transform.position, Quaternion.identity);
        }

        Collider[] affected = Physics.OverlapSphere(transform.position, ExplosionRadius);
        foreach (var c in affected) {
            var soldier = c.GetComponent<Soldier>();
            if (soldier != null)
                soldier.Explode(point, ExplosionRadius);
        }

        // The event is raised after nearby Soldiers have exploded, with the same collider list
        // that was hit.
        if (HelicopterExploded != null)
            HelicopterExploded(affected);

        Destroy(gameObject);
    }

    void DestroyHelicopter() {
        Destroy(gameObject);
    }

    //Enum Declaration
    private enum Direcao {
        /// <summary>
        /// With None, Update moves nothing, because it checks only for Horizontal and Vertical.
        /// </summary>
        None,
        Horizontal,
        Vertical
    }

    /// <summary>
    /// Raised only from Detonate, carrying every collider inside ExplosionRadius.
    /// </summary>
    public event HeliExplosionHandler HelicopterExploded;
}
