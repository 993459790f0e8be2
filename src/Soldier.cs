/*
 * Base for every unit that can be hit. It registers with SoldierProvider on Start and reports its
 * Type. On Explode it raises Exploded, leaves the provider, scatters the children of its Root
 * child as physics pieces, and destroys itself after 3.5 seconds. Subclasses override Explode and
 * reuse ItemExploded and DestroyAllChildren for the same steps.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class Soldier : MonoBehaviour {
    [SerializeField]
    Faction mType;

    public Faction Type {
        get { return mType; }
    }

    void Start() {
        ServiceManager.Instance.Get<SoldierProvider>().Add(this);
    }

    public virtual void Explode(Vector3 point, float radius) {
        // The whole breakup sits inside this check, so a soldier with no Exploded subscriber is
        // left as it is.
        if (Exploded != null) {
            Exploded(this, EventArgs.Empty);
            // A disabled collider is not found by later overlap checks, so further blasts do not
            // reach the wreck.
            GetComponent<Collider>().enabled = false;
            SoldierProvider sp;
            //Destroi unidade.
            if (ServiceManager.Instance.TryGet<SoldierProvider>(out sp)) {
                sp.Remove(this);
            }

            //Destroi todos os filhos, adicionando Physics.
            Transform root = transform.FindChild("Root");

            foreach (Transform child in root) {
                child.gameObject.AddComponent<Rigidbody>();
                child.gameObject.GetComponent<Rigidbody>().useGravity = true;
                child.gameObject.GetComponent<Rigidbody>().mass = 0.5f;
                // This uses the integer overload of Range, so the torque runs from -50 to 49.
                child.gameObject.GetComponent<Rigidbody>().AddTorque(0, 0, UnityEngine.Random.Range(-50, 50));
                // Example: radius 0.3 gives a speed change between 1.2 and 2.4, an explosion
                // radius of 9.7 and an upward modifier of 0.4.
                child.GetComponent<Rigidbody>().AddExplosionForce(UnityEngine.Random.Range(1.2f, 1.2f+4*radius), point, 10-radius, (0.1f+radius), ForceMode.VelocityChange);
            }

            AsyncManager.ExecuteAction(this, 3.5f, DestroyAllChildren);
        }
    }

    protected void DestroyAllChildren() {
        Destroy(gameObject);
    }

    protected void ItemExploded() {
        if (Exploded != null)
            Exploded(this, EventArgs.Empty);
    }

    public event EventHandler<EventArgs> Exploded;

    public enum Faction {
        None,
        Ally,
        Enemy
    }
}
