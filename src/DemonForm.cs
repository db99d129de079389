using UnityEngine;
using System.Collections.Generic;
using WelneTro.Locale;

public class DemonForm : GarravexAction
{
    private int turns;

    public DemonForm(int turns, float duration)
    {
        this.turns = turns;
        this.duration = duration;
    }

    public override ActionResult OnPerform()
    {
        // isDead is set briefly so the items stay in place instead of being dropped while the body
        // is swapped.
        actor.status.isDead = true; // Para manter os itens em pé, durante a troca de corpo.
        List<Item> items = actor.GetComponent<Inventory>().RemoveAllItems();
        actor.status.isDead = false;
        Shapeshifted shapeshifted = (Shapeshifted) StatusEffectIndex.MakeStatusEffect(StatusEffectIndex.DEMON_FORM);
        shapeshifted.Init(actor, turns);
        // The old slot index is kept so the demon can take over the same place in the turn order.
        int index = game.level.RemoveActor(actor);
        Actor demonForm = YokaiIndex.MakeYokai(YokaiIndex.NEKOMATA_DEMON, actor.transform.position);
        // The demon keeps the caster's character level and facing direction.
        demonForm.characterProgression.SetLevel(actor.characterProgression.level);
        if(!actor.facingRight)
            demonForm.OnFacingDirectionChanged(-1f);
        demonForm.status.isDead = true; // Enquanto os itens não são jogados no chão.
        demonForm.GetComponent<Inventory>().AddBunchOfItems(items);
        demonForm.status.isDead = false;
        if(actor.brain.IsPlayer())
        {
            // Player control must move before InitOnLevel, and brain syncing happens after it.
            game.MakeMonsterIntoPlayer(demonForm);
        }
        demonForm.InitOnLevel(game, game.level, actor.transform.position);
        if(actor.brain.IsPlayer())
        {
            PlayerBrain oldBrain = (PlayerBrain) actor.brain;
            PlayerBrain newBrain = (PlayerBrain) demonForm.brain;
            newBrain.Sync(oldBrain);
            newBrain.OnPositionChanged(Vector3.zero);
        }
        else
        {
            // A monster demon drops the same experience as the creature it replaced.
            demonForm.GetComponent<Death>().dropExp = actor.GetComponent<Death>().dropExp;
        }
        game.level.ChangeActorIndex(demonForm, index); // Mantendo a posição no level.actors.
        // Advances the turn past the demon so it does not act again this turn.
        game.level.AdvanceActor(); // Movendo a posição de level.actors para o próximo ator.
        shapeshifted.whatWereYou = YokaiIndex.yokai[actor.yokaiIndex].yokaiNameKey;
        shapeshifted.whatAreYou = YokaiIndex.yokai[demonForm.yokaiIndex].yokaiNameKey;
        demonForm.GetComponent<ActiveEffects>().AddStatusEffect(shapeshifted);
        game.level.RegeneratePathsAroundPoint(actor.transform.position);
        // The old actor is marked dead before visibility is refreshed and it is destroyed.
        actor.status.isDead = true; // Isso é para o ator ser removido mas ainda persistir quando passar para uma nova sala.
        game.level.DirtyVisibility();
        game.level.RefreshVisibility(game.playerMonster.fov);
        GameObject.Destroy(actor.gameObject);
        return Succeed();
    }
}
