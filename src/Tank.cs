/*
 * A Soldier that takes two hits. The first hit only swaps the cannon and base sprites for damaged
 * ones chosen by faction. The second spawns the explosion effect, raises Exploded, disables the
 * collider and leaves SoldierProvider. It then hides the base and scatters the other children of
 * Root as physics pieces, and the tank is destroyed 3.5 seconds later.
 */
using UnityEngine;

public class Tank : Soldier {
    private const int ID_SPRITE_VERDE_CANHAO_RUIM = 36;
    private const int ID_SPRITE_AMARELA_CANHAO_RUIM = 40;
    private const int ID_SPRITE_VERDE_BASE_RUIM = 45;
    private const int ID_SPRITE_AMARELA_BASE_RUIM = 44;
	
	/// <summary>
	/// Explode only compares this with zero, so any call after the first takes the destroy path.
	/// </summary>
	private uint mNumberOfHits;

    [SerializeField]
    tk2dBaseSprite _torre;
    [SerializeField]
    tk2dBaseSprite _canhao;
    [SerializeField]
    tk2dBaseSprite _base;
    [SerializeField]
    GameObject _explosionEffect;

    private void Awake()
    {
    }

    void Start() {
        ServiceManager.Instance.Get<SoldierProvider>().Add(this);
    }

    public override void Explode(Vector3 point, float radius)
    {
        if (this.mNumberOfHits == 0)
        {
            ++this.mNumberOfHits;
            // Ally picks the VERDE ids and any other faction the AMARELA ones; the turret sprite
            // is not changed.
            this._canhao.SetSprite(this.Type == Faction.Ally ? Tank.ID_SPRITE_VERDE_CANHAO_RUIM : Tank.ID_SPRITE_AMARELA_CANHAO_RUIM);
            this._base.SetSprite(this.Type == Faction.Ally ? Tank.ID_SPRITE_VERDE_BASE_RUIM : Tank.ID_SPRITE_AMARELA_BASE_RUIM);
            return;
        }

        GameObject effect = (GameObject)Instantiate(_explosionEffect, transform.position, Quaternion.identity);
        ItemExploded();

        GetComponent<Collider>().enabled = false;
        
        SoldierProvider sp;
        //Destroi unidade.
        if (ServiceManager.Instance.TryGet<SoldierProvider>(out sp))
        {
            sp.Remove(this);
        }

        // The base is hidden rather than thrown, and the loop below skips it, so it gets no
        // Rigidbody.
        this._base.gameObject.SetActive(false);

        //Destroi todos os filhos, adicionando Physics.
        Transform root = transform.FindChild("Root");

        foreach (Transform child in root)
        {
            if (child != this._base.transform)
            {
                child.gameObject.AddComponent<Rigidbody>();
                child.gameObject.GetComponent<Rigidbody>().useGravity = true;
                child.gameObject.GetComponent<Rigidbody>().mass = 0.5f;
                child.gameObject.GetComponent<Rigidbody>().AddTorque(0, 0, UnityEngine.Random.Range(-50, 50));
                // Example: radius 0.3 gives a speed change between 1.2 and 2.4, an explosion
                // radius of 9.7 and an upward modifier of 0.4.
                child.GetComponent<Rigidbody>().AddExplosionForce(UnityEngine.Random.Range(1.2f, 1.2f + 4 * radius), point, 10 - radius, (0.1f + radius), ForceMode.VelocityChange);
            }
        }

        AsyncManager.ExecuteAction(this, 3.5f, DestroyAllChildren);
    }
}
