/*
 * Holds the registered Soldiers as a collection service and counts enemies and allies as they are
 * added or removed. It relays each member's Exploded event as SoldierExploded. Add subscribes to a
 * soldier's event, while Remove and Clear unsubscribe.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class SoldierProvider : IServiceProvider, ICollection<Soldier> {
    List<Soldier> mSoldiers = new List<Soldier>();

    public event EventHandler<EventArgs> SoldierExploded;

    System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() {
        return mSoldiers.GetEnumerator();
    }

    public int TotalEnemies {
        get;private set;
    }

    public int TotalAllies {
        get;private set;
    }

    protected void item_Exploded(object sender, EventArgs e) {
        if (SoldierExploded != null)
            SoldierExploded(sender, e);
    }
    #region ICollection

    public void Add(Soldier item) {
        mSoldiers.Add(item);

        // Every faction other than Enemy, including None, counts as an ally. Remove uses the same
        // split, so the two counts stay matched.
        if (item.Type == Soldier.Faction.Enemy)
            ++TotalEnemies;
        else
            ++TotalAllies;

        // Adding the same soldier twice stores it twice and subscribes twice.
        item.Exploded += new EventHandler<EventArgs>(item_Exploded);
    }

    public void Clear() {
        foreach (var s in mSoldiers) {
            // A new delegate for the same method on the same instance compares equal, so this
            // detaches the handler that Add attached.
            s.Exploded -= new EventHandler<EventArgs>(item_Exploded);
        }
        TotalAllies = TotalEnemies = 0;
        mSoldiers.Clear();
    }

    public bool Contains(Soldier item) {
        return mSoldiers.Contains(item);
    }

    public void CopyTo(Soldier[] array, int arrayIndex) {
        mSoldiers.CopyTo(array, arrayIndex);
    }

    public int Count {
        get { return mSoldiers.Count; }
    }

    public bool IsReadOnly {
        get { return false; }
    }

    public bool Remove(Soldier item) {
        // Unsubscribing before the membership check has no effect for a soldier that was never
        // added. With duplicates, one Remove drops one entry and one handler.
        item.Exploded -= new EventHandler<EventArgs>(item_Exploded);

        if (mSoldiers.Remove(item)) {
            if (item.Type == Soldier.Faction.Enemy)
                --TotalEnemies;
            else
                --TotalAllies;

            return true;
        }

        return false;
    }

    #endregion ICollection

    public IEnumerator<Soldier> GetEnumerator() {
        return mSoldiers.GetEnumerator();
    }
}
