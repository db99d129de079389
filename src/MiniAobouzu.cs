/*
 * When EffectSomething runs, every actor other than the creator in the cells returned by
 * FOV.SquareBorder at radius 1 around this effect is attacked.
 */
using UnityEngine;
using UnityEngine.UI;

public class MiniAobouzu : Effect {
    Dice damage;

    public MiniAobouzu() {
    }

    public void Init(Actor creator, Dice damage, Level level) {
        base.Init(creator, level);
        this.damage = damage;
    }

    protected override void EffectSomething() {
        // Each row of area is one (x, y) cell. GetLength(0) is the number of rows.
        int[,] area = FOV.SquareBorder((int) transform.position.x, (int) transform.position.y, 1);
        
        int len = area.GetLength(0);
        for (int i = 0; i < len; ++i) {
            Actor enemy = level.ActorAt(new Vector3(area[i, 0], area[i, 1], 0));
            if (enemy != null && enemy != creator) {
                // The damage is rolled again for each target, and the to-hit value is
                // Attack.MAX_TO_HIT.
                Attack attack = new Attack(damage.Roll(), Attack.MAX_TO_HIT);
                attack.Perform(null, creator, enemy);
            }
        }
    }
}
