using System;
using UnityEngine;

// energy = speed when taking a turn
// if you have X speed, you can take an action that takes at most X energy
// once this limit is reached you cannot act until energy is regenerated
// if you have exactly READY_TO_ACT energy you can take a move activity (move or attack)
// more than READY_TO_ACT and less than MIN_SPEED you can take multiple turns
public class Energy : MonoBehaviour
{
    public static int ACTION_COST = 200;

    // these numbers can be set as constants
    const int MIN_SPEED = 0;     // 50% slower
    const int NORMAL_SPEED = 100;
    const int MAX_SPEED = 200;   // 100% faster

    public int energy;

    public void Restore(Snapshot snapshot)
    {
        energy = snapshot.energy;
    }

    public bool CanTakeTurn()
    {
        // energy is equal to speed if the character has just taken an action
        return energy >= ACTION_COST;
    }

    // speed directly translates to energy you get per round 
    // normal speed character regains 100 energy per move
    // and move that takes 200 energy (to achieve ready_to_act) will take 2 moves
    public bool Gain(int speed)
    {
        energy += speed;
        return CanTakeTurn();
    }

    /// <summary>
    /// Energy may go negative, which means the actor is in debt and must wait extra rounds to
    /// recover.
    /// </summary>
    public void Spend(int energy)
    {
        this.energy -= energy;
    }

    public Snapshot TakeSnapshot()
    {
        return new Snapshot(this);
    }

    [Serializable]
    public class Snapshot
    {
        public int energy;

        /// <summary>
        /// Only the energy number is saved.
        /// </summary>
        public Snapshot(Energy energy)
        {
            this.energy = energy.energy;
        }
    }
}
