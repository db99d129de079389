/*
 * Upgrades an existing plain spider web at `position` into an enchanted web. The enchanted web's
 * damage comes from the actor's poison-kiss action, and its curse reach comes from the actor's
 * charm action. OnPerform reads the action in slot 2 and slot 3 of the actor's action pool. When
 * those slots hold PoisonKissAnimated and CharmAnimated with a learned ability, it uses their
 * per-level values plus `extension`; otherwise it uses fixed fallbacks. If the player can see the
 * actor, it spawns an animated effect that is handed every value. Otherwise it swaps the web in
 * the level directly. `position` and `stuckFor` must be set beforehand, which
 * EnchantedThreadAnimated.OnTargetSelected does.
 */
using UnityEngine;

public class EnchantedThread : GarravexAction
{
    public Vector2 position;
    public int stuckFor;
    private GameObject webEnchantingEffect;
    private int extension;
    private int durability;

    public EnchantedThread(GameObject webEnchantingEffect,
                            int extension,
                            int durability,
                            float duration)
    {
        this.webEnchantingEffect = webEnchantingEffect;
        this.extension = extension;
        this.durability = durability;
        this.duration = duration;
    }

    public override ActionResult OnPerform()
    {
        Level level = actor.game.level;
        Ability[] abilities = actor.actionPool.GetAbilities();

        // These stay null and 0 when slot 2 holds PoisonKissAnimated but its ability level is
        // below 0 (not learned), and they are passed on as is.
        Dice damage = null;
        int damageSquares = 0;
        if (actor.actionPool.actions[2].GetType() == typeof(PoisonKissAnimated))
        {
            // The ability level indexes PoisonKissAnimated's own per-level arrays. For example,
            // level 1 with count[1] = 3 and extension 2 gives damageSquares 5.
            Ability abPoisonKiss = abilities[1];
            if (abPoisonKiss.level >= 0)
            {
                damage = ((PoisonKissAnimated)actor.actionPool.actions[2]).damage[abPoisonKiss.level];
                damageSquares = ((PoisonKissAnimated)actor.actionPool.actions[2]).count[abPoisonKiss.level] + extension;
            }
        } else
        {
            // Fallback when slot 2 holds some other action: a fixed Dice(2, 2) over 3 squares,
            // with no extension added.
            damage = new Dice(2, 2);
            damageSquares = 3;
        }

        int cursesSquares = 0;
        if (actor.actionPool.actions[3].GetType() == typeof(CharmAnimated))
        {
            Ability abCharm = abilities[2];
            if (abCharm.level >= 0)
            {
                CharmAnimated action = (CharmAnimated)actor.actionPool.actions[3];
                cursesSquares = action.count[abCharm.level] + extension;
            }
        } else
        {
            // Fallback curse reach when slot 3 is not a CharmAnimated; extension is not added here
            // either.
            cursesSquares = 6;
        }
        

        // In the visible branch, the spawned WebBeingEnchanted receives the level and all values;
        // this method does not touch the effect pile itself.
        if (actor.visibility.playerVisible)
        {
            GameObject effectObject = Object.Instantiate(webEnchantingEffect, position, Quaternion.identity);
            WebBeingEnchanted being = effectObject.GetComponent<WebBeingEnchanted>();
            being.Init(actor,
                        durability,
                        stuckFor,
                        damage,
                        damageSquares,
                        cursesSquares,
                        level);
            // The sprite is shown only if the player can see the web's own square, even though the
            // actor is visible.
            being.spriteRenderer.enabled = level.IsPlayerVisible(position);
        } else
        {
            // `position` is still its default Vector2.zero when no web was chosen, so the hidden
            // branch returns without changing the level.
            if (position == Vector2.zero)
            {
                return Succeed();
            }
            EffectPile effectPile = level.EffectsAt(position);
            // The plain web is removed before the enchanted one is added, so the square does not
            // end up holding both.
            effectPile.RemoveEffect(EffectIndex.SPIDERWEB);

            Effect enchantedWeb = EffectIndex.MakeEffect(EffectIndex.ENCHANTED_SPIDERWEB, position);
            EnchantedSpiderWeb being = enchantedWeb.GetComponent<EnchantedSpiderWeb>();
            // EnchantedSpiderWeb.Init takes durability after cursesSquares, unlike
            // WebBeingEnchanted.Init above, so keep the argument orders distinct when editing.
            being.Init(actor,
                        stuckFor,
                        damage,
                        damageSquares,
                        cursesSquares,
                        durability,
                        level);

            level.AddEffect(being);
        }

        
        return Succeed();
    }
}
