/*
 * Makes its actor attack the actor at defenderIndex and, when the actor is in the field of view,
 * sends a hit or miss sound event chosen from the returned Info.
 */
using UnityEngine;

public class AttackAction : GarravexAction
{
    public int defenderIndex;

    public AttackAction(int defenderIndex)
    {
        this.defenderIndex = defenderIndex;
    }

    public override ActionResult OnPerform()
    {
        Attack.Info info = actor.AttackAnother(this, defenderIndex);

        if (actor.visibility.inFov)
        {
            actor.SendMessage("OnSoundEvent",
                info.hit ? SoundGenerator.Sounds.Hit : SoundGenerator.Sounds.Miss,
                SendMessageOptions.DontRequireReceiver);
        }

        return Succeed();
    }
}
