/*
 * On death, makes a fresh yokai from hitodamaIndex and turns it into the player on the same tile.
 * It inherits the inventory, hunger state and player-brain state. Nothing happens when isDisabled
 * is set or a HooDeath component is present.
 */
using UnityEngine;

public class HitodamaDeath : MonoBehaviour {

    public int hitodamaIndex;
    public bool isDisabled;

    public void Died()
    {
        if (this.isDisabled || this.GetComponent<HooDeath>() != null)
        {
            return;
        }
        Actor dyingHitodama = this.GetComponent<Actor>();
        Level level = dyingHitodama.game.level;
        Actor newHitodama = YokaiIndex.MakeYokai(hitodamaIndex);
        newHitodama.status.isDead = true;
        newHitodama.GetComponent<Inventory>().AddBunchOfItems(dyingHitodama.GetComponent<Inventory>().RemoveAllItems());
        newHitodama.GetComponent<Hunger>().Sync(dyingHitodama.GetComponent<Hunger>());
        newHitodama.status.isDead = false;
        dyingHitodama.game.MakeMonsterIntoPlayer(newHitodama);
        // The new player starts with exactly one action's worth of energy.
        newHitodama.energy.energy = Energy.ACTION_COST;
        newHitodama.InitOnLevel(dyingHitodama.game, level, dyingHitodama.transform.position);
        PlayerBrain playerBrain = (PlayerBrain)newHitodama.brain;
        // The brain is told about a position change before its state is synced from the dying
        // brain.
        playerBrain.OnPositionChanged(Vector3.zero);
        playerBrain.Sync((PlayerBrain)dyingHitodama.brain);
        EventManager.TriggerEventOneArg("ability points", 0);
    }
}
