/*
 * When it finishes, creates a spider web with the stored stuckFor on the same tile, adds it to the
 * level and calls its OnEffect at once.
 */
using UnityEngine;

public class SpinningWeb : Effect {
    public GameObject spiderWeb;
    private int stuckFor;

    public void Init(int stuckFor, Level level) {
        Init(null, level);
        this.stuckFor = stuckFor;
    }

    public override void OnFinishFinish() {
        SpiderWeb web = EffectIndex.MakeEffect(spiderWeb, transform.position).GetComponent<SpiderWeb>();
        web.Init(stuckFor, level);
        level.AddEffect(web);
        web.OnEffect();
    }
}
