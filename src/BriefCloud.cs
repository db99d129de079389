using System.Collections;
using UnityEngine;

/// <summary>
/// A flare of fire shown on a tile for lifespan seconds. It is never added to the level.
/// </summary>
public class BriefCloud : Effect {
    public float lifespan;

    public override void Init(Actor creator, Level level) {
        base.Init(creator, level);
        StartCoroutine(FinishAfter(lifespan));
    }

    IEnumerator FinishAfter(float seconds) {
        yield return new WaitForSeconds(seconds);
        OnFinish();
    }
}
