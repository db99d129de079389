/*
 * A summoned tree that turns its cell into an obstacle. Init makes the tile impassable, opaque and
 * unshootable, picks a random sprite and rebuilds nearby paths. OnFinishFinish undoes all of this.
 * The tree finishes when its creator's "died" event arrives.
 */
using UnityEngine;

public class KodamaTree : Effect {
    public Sprite[] treeSkins;

    public KodamaTree() {
    }

    public override void Init(Actor creator, Level level) {
        base.Init(creator, level);
        Vector3 pos = transform.position;
        // Tiles are indexed [y, x], with the position cast to int.
        TileMetaInfo tmi = level.mapLayer[(int) pos.y, (int) pos.x];
        tmi.traversable = false;
        tmi.canShootThrough = false;
        tmi.greenStuff = true;
        // Random.Range with int arguments excludes the upper bound, so any skin can be picked. The
        // array must not be empty.
        spriteRenderer.sprite = treeSkins[Random.Range(0, treeSkins.Length)];
        TileMetaInfo ldtmi = level.mapLayer[(int) transform.position.y, (int) transform.position.x];
        if (ldtmi != null) {
            ldtmi.transparent = false;
        }
        // Regenerate pathfinders. All other pathfinders are in sync with the map level
        level.RegeneratePathsAroundPoint(pos);
    }

    /// <summary>
    /// This writes fixed values. It does not restore what the tile held before Init.
    /// </summary>
    public override void OnFinishFinish() {
        // Revert regen
        Vector3 pos = transform.position;
        TileMetaInfo tmi = level.mapLayer[(int) pos.y, (int) pos.x];
        tmi.traversable = true;
        tmi.canShootThrough = true;
        tmi.greenStuff = false;
        level.RegeneratePathsAroundPoint(pos);
        TileMetaInfo ldtmi = level.mapLayer[(int) transform.position.y, (int) transform.position.x];
        if (ldtmi != null) {
            ldtmi.transparent = true;
        }
        // Visibility is only marked dirty here, because transparency has changed.
        level.DirtyVisibility();
    }

    void OnEnable() {
        EventManager.StartListeningOneArg("died", SummonerDeathListener);
    }

    void OnDisable() {
        EventManager.StopListeningOneArg("died", SummonerDeathListener);
    }

    /// <summary>
    /// The tree finishes when the dead actor's index matches creatorActorIndex.
    /// </summary>
    void SummonerDeathListener(object actorIndex) {
        if (creatorActorIndex == (int)actorIndex) {
            OnFinish();
        }
    }
}
