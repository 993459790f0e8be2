/*
 * Moves a Soldier back and forth between two marker x positions on a sine-shaped path, tilting it
 * to follow its heading, and registers it with the shared SoldierProvider. When an explosion hits
 * it, it leaves the provider, falls under Unity physics, and is destroyed after LIFE_SPAN seconds.
 * Collisions work in two steps. The first contact only marks it dead, which stops the wave and the
 * tilt. A later contact detonates it and passes the blast to every Soldier within
 * _explosionRadius.
 */
using UnityEngine;

public class Airplane : Soldier {
    const float DEFAULT_VEL = -4.0f;
    const float DEFAULT_FORCE = 1.0f;
    const float LIFE_SPAN = 2.0f;
    //avião

    tk2dBaseSprite mSprite;

    float mMinPos;
    float mMaxPos;

    [SerializeField]
    float _velocidadeX;
    [SerializeField]
    float _multiplicadorY;
    [SerializeField]
    float _multiplicadorAngulo;

    [SerializeField]
    Transform _posicionadorMin;
    [SerializeField]
    Transform _posicionadorMax;
    [SerializeField]
    GameObject _explosionEffect;

    bool mAlive = true;

    [SerializeField]
    float _explosionRadius = 0.3f;

    void Start() {
        mSprite = GetComponentInChildren<tk2dBaseSprite>();
        // The markers may be placed in either order; Min and Max make mMinPos the left bound
        // either way.
        mMinPos = Mathf.Min(_posicionadorMin.position.x, _posicionadorMax.position.x);
        mMaxPos = Mathf.Max(_posicionadorMin.position.x, _posicionadorMax.position.x);
        ServiceManager.Instance.Get<SoldierProvider>().Add(this);
    }

    void Update() {
        // Each bound is paired with one FlipX state, so the unit turns only when it is past a
        // bound and still facing outward. On the frame after a turn it is still past the bound,
        // but this check does not flip it back.
        if (((transform.position.x > mMaxPos) && mSprite.FlipX) || ((transform.position.x < mMinPos) && !mSprite.FlipX)) {
            mSprite.FlipX = !mSprite.FlipX;
            _velocidadeX *= -1;
            _multiplicadorY *= -1;
        }

        // x advances every frame, even after mAlive is false; being dead only stops the vertical
        // wave and the tilt.
        var x = transform.position.x + (_velocidadeX * Time.deltaTime);
        var y = transform.position.y;
        if (mAlive) {
            // The y step follows sin(x * _multiplicadorAngulo), scaled by _multiplicadorY and
            // frame time, so height oscillates as x advances.
            y = transform.position.y + (Mathf.Sin(x * _multiplicadorAngulo) * _multiplicadorY * Time.deltaTime);

            //Calculo de angulo na relacao entre proximo e atual.
            var angulo = Mathf.Atan2(mSprite.FlipX ? y - transform.position.y : transform.position.y - y, mSprite.FlipX ? x - transform.position.x : transform.position.x - x);
            // The heading angle comes from the step between the current and next point. When FlipX
            // is false, both operands are negated, which adds 180 degrees so the tilt matches the
            // mirrored sprite.
            transform.localEulerAngles = new Vector3(0, 0, angulo * Mathf.Rad2Deg);
        }

        transform.position = new Vector3(x, y, transform.position.z);
    }

    public override void Explode(Vector3 point, float radius) {
        // Exploded is raised while the provider still listens. Remove then detaches the provider's
        // handler and lowers the faction count.
        ItemExploded();
        SoldierProvider sp;
        //Destroi unidade.
        if (ServiceManager.Instance.TryGet<SoldierProvider>(out sp)) {
            sp.Remove(this);
        }

        // A Rigidbody is added when absent so that gravity and the blast force can act.
        // DestroyAirplane then runs after LIFE_SPAN unless a collision destroys the object first.
        if (gameObject.GetComponent<Rigidbody>() == null) {
            gameObject.AddComponent<Rigidbody>();
        }

        gameObject.GetComponent<Rigidbody>().useGravity = true;
        gameObject.GetComponent<Rigidbody>().detectCollisions = true;
        gameObject.GetComponent<Rigidbody>().AddExplosionForce(DEFAULT_FORCE, point, 1.0f, 0.0f, ForceMode.Force);
        AsyncManager.ExecuteAction(this, LIFE_SPAN, DestroyAirplane);
    }

    void OnCollisionEnter(Collision info) {
        // The first contact only sets mAlive to false; a contact that arrives while already dead
        // detonates the plane.
        if (!mAlive) {
            Detonate(info.contacts[0].point);
            DestroyAirplane();
        }

        mAlive = false;
    }

    void Detonate(Vector3 point) {
        GameManager gm = ServiceManager.Instance.Get<GameManager>();

        SoundFxManager.Instance.PlayExplosion();

        if (_explosionEffect != null) {
            GameObject effect = (GameObject)Instantiate(_explosionEffect, transform.position, Quaternion.identity);
        }

        // Each collider in the sphere that carries a Soldier is told to explode, using the contact
        // point and this radius.
        Collider[] affected = Physics.OverlapSphere(transform.position, _explosionRadius);
        foreach (var c in affected) {
            var soldier = c.GetComponent<Soldier>();
            if (soldier != null)
                soldier.Explode(point, _explosionRadius);
        }

        Destroy(gameObject);
    }

    void DestroyAirplane() {
        Destroy(gameObject);
    }
}
