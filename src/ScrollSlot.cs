/*
 * A level effect that takes a scroll item to advance a boss-summoning ritual. Start turns prefab
 * references into the index codes the level uses. On HandleItem with a scroll, the slot consumes
 * the item, logs and raises events, replaces itself with the filled-slot effect, and advances the
 * ritual. Progress is read from the level, not stored here: the west statue is activated first,
 * then the east one, and once both are active a scroll sets off earthquakes and schedules the boss
 * event at a nearby tile. Coroutines run on level.animationHelper, so destroying this object at
 * the end of HandleItem does not stop them.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class ScrollSlot : Effect {
    public GameObject scroll;
    public GameObject filledScrollSlot; // When summoning is finished the slot becomes filled and shining.
    public GameObject komaInuA;
    public GameObject komaInuN;
    public GameObject komaInuActivatedA;
    public GameObject komaInuActivatedN;
    public GameObject cellShakePrefab;

    private int scrollIndex;
    private int komaInuAIndex;
    private int komaInuNIndex;
    private int komaInuActivatedAIndex;
    private int komaInuActivatedNIndex;

    void Start() {
        scrollIndex = ItemIndex.GetItemCode(scroll);
        komaInuAIndex = DecorIndex.GetIndex(komaInuA);
        komaInuNIndex = DecorIndex.GetIndex(komaInuN);
        komaInuActivatedAIndex = EffectIndex.GetIndex(komaInuActivatedA);
        komaInuActivatedNIndex = EffectIndex.GetIndex(komaInuActivatedN);
    }

    public override bool HandleItem(Item item) {
        // Check if item is a scroll, which could then be used to complete summoning of a boss.
        if (item.itemIndex == scrollIndex) {
            GameObject.Destroy(item.gameObject);
            // The actor standing on the slot becomes the subject of the log message.
            Actor player = level.ActorAt(transform.position);
            EventManager.TriggerEvent("log", new Dictionary<string, object>() {
                { "message", LocalizationManager.instance.GetLocalizedValue("scroll_slot_effect") },
                { "_subject", player.GetName() },
                { "isPlayer", player.brain.IsPlayer() }
            });
            EventManager.TriggerEventNoArgs("scroll");
            EventManager.TriggerEventNoArgs("item consumed by level");
            // The filled slot is placed on the same tile before this effect removes itself from
            // the level and destroys its object.
            Effect filledSlot = EffectIndex.MakeEffect(filledScrollSlot, transform.position);
            filledSlot.Init(null, level);
            level.AddEffect(filledSlot);

            AdvanceSummoningRitual();
            level.RemoveEffect(this);
            GameObject.Destroy(gameObject);

            return true;
        }
        return false;
    }

    // # -- Summoning -- #
    // Helper functions that handle the logic of summoning.

    private void AdvanceSummoningRitual() {
        // The statues are activated one per scroll, west first. Each call returns after one
        // activation, so the earthquake and boss happen only on the scroll that finds both already
        // active.
        Vector3 position = KomaInuPosition(new Vector3(-1.0f, 0), komaInuAIndex);
        EffectPile pile = level.EffectsAt(position);
        // A tile with no effect pile counts as not yet activated.
        if (pile == null || !pile.Contains(komaInuActivatedAIndex)) {
            // Activate statue to the west.
            Effect activatedDecor = EffectIndex.MakeEffect(komaInuActivatedA, position);
            activatedDecor.Init(null, level);
            level.AddEffect(activatedDecor);
            return;
        }
        position = KomaInuPosition(new Vector3(1.0f, 0), komaInuNIndex);
        pile = level.EffectsAt(position);
        if (pile == null || !pile.Contains(komaInuActivatedNIndex)) {
            Effect activatedDecor = EffectIndex.MakeEffect(komaInuActivatedN, position);
            activatedDecor.Init(null, level);
            level.AddEffect(activatedDecor);
            return;
        }
        EventManager.TriggerEventOneArg("side effect", 2.0f);
        // Timing: quakes start at the west statue at 0.25 s, at the east statue at 0.75 s, and at
        // the boss tile at 1.5 s, the same moment the boss event fires.
        level.animationHelper.StartCoroutine(
            Earthquake(KomaInuPosition(new Vector3(-1.0f, 0), komaInuAIndex), 0.25f));
        level.animationHelper.StartCoroutine(
            Earthquake(KomaInuPosition(new Vector3(1.0f, 0), komaInuNIndex), 0.75f));

        List<Vec2d> space = PathFinder.FindSpace(level, new Vec2d(transform.position),
            (location) => {
                Door door = null;
                if (level.doorsByTile.TryGetValue(location, out door)) {
                    return door.isOpened;
                } else {
                    return !level.stairsByTile.ContainsKey(location);
                }
            });
        // The boss tile is picked from the first six tiles found at most; with 20 found, the index
        // is chosen from 0 to 5.
        int count = Mathf.Min(space.Count, 6);
        Vector3 pos = space[UnityEngine.Random.Range(0, count)].ToVector3();
        level.animationHelper.StartCoroutine(Earthquake(pos, 1.5f));
        level.animationHelper.StartCoroutine(MakeBoss(pos, 1.5f));
    }

    private IEnumerator MakeBoss(Vector3 position, float delay) {
        yield return new WaitForSeconds(delay);
        EventManager.TriggerEventOneArg("boss", position);
    }

    private IEnumerator Earthquake(Vector3 position, float delay) {
        yield return new WaitForSeconds(delay);
        int radius = 2;
        // The casts truncate the position to whole tile coordinates.
        int x = (int) position.x;
        int y = (int) position.y;
        // Rings 1 and 2 around the centre are shaken, raising a "side effect" with 0.25 for ring 1
        // and 0.35 for ring 2.
        for (int r = 1; r <= radius; r++) {
            List<Vector3> cells = level.ValidPositions(FOV.SquareBorder(x, y, r));
            foreach (Vector3 cellPos in cells) {
                ShiftTile(cellPos, r);
                EventManager.TriggerEventOneArg("side effect", 0.25f + (r - 1) * 0.1f);
            }
        }
    }

    private void ShiftTile(Vector3 pos, int tiles) {
        level.animationHelper.StartCoroutine(StartCellShaking(pos, tiles));
    }

    private IEnumerator StartCellShaking(Vector3 pos, int tiles) {
        // Outer rings start later, so ring 2 waits 0.2 s while ring 1 starts at once.
        if (tiles > 1) {
            yield return new WaitForSeconds(0.1f * tiles);
        }

        // The amplitude shrinks with distance, 0.25 for ring 1 and 0.125 for ring 2, and its sign
        // is random.
        float amplitude = 0.25f / tiles;
        if (UnityEngine.Random.value < 0.5f) {
            amplitude = -amplitude;
        }

        GameObject cellShake = Instantiate(cellShakePrefab, pos, Quaternion.identity);
        cellShake.GetComponent<CellShake>().Init(level, amplitude, () => {});
    }

    /// <summary>
    /// Walks from the slot in steps of diff and checks at most three tiles for the statue. If none
    /// holds it, the loop still advances once more and returns the tile four steps away.
    /// </summary>
    private Vector3 KomaInuPosition(Vector3 diff, int komaInuIndex) {
        Vector3 pos = transform.position + diff;
        int iter = 0;
        do {
            DecorPile pile = level.DecorAt(pos);
            if (pile != null && pile.Contains(komaInuIndex)) {
                break;
            }
            pos += diff;
            iter++;
        } while (iter < 3);
        return pos;
    }
}
