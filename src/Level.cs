/*
 * Holds one dungeon floor: a tile grid plus the actors, item piles, effect piles, decor, doors,
 * stairs and lanterns placed on it. Each kind of object is kept both in a list, used for
 * iteration, turn order and saving, and in a dictionary keyed by tile, used for lookups. The Add,
 * Remove and Move methods keep each list and dictionary in step and update the tile flags in
 * mapLayer. Snapshot flattens this state for saving, and Restore re-applies it to a Level that has
 * been rebuilt with the same map, doors and stairs. RefreshVisibility uses two dirty flags to
 * choose between a full field-of-view pass and an actor-only pass, and it remembers the last FOV
 * for effects added later and for IsPlayerVisible.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using UnityEngine;

public class Level
{
    public List<TileCell> rooms;
    public List<TileCell> hallways;
    /// <summary>
    /// Indexed [y, x]: GetLength(0) is the height and GetLength(1) is the width. Entries can be
    /// null for positions with no cell, and most code here checks for that before reading a tile.
    /// </summary>
    public TileMetaInfo[,] mapLayer;
    public Transform masterTransform;
    public int width;
    public int height;
    public int levelSeed;
    public List<Stairs> stairsList;
    /// <summary>
    /// Filled by AddLift, which uses Dictionary.Add, so registering a second stair on an already
    /// used tile throws.
    /// </summary>
    public Dictionary<Vec2d, Stairs> stairsByTile;
    /// <summary>
    /// Ticker components on items subscribe to this event when the item joins a pile, and
    /// unsubscribe when it is removed or replaced.
    /// </summary>
    public LevelTickEvent tickEvent;

    /// <summary>
    /// Save form of a level. It holds plain arrays and per-object snapshots rather than scene
    /// objects.
    /// </summary>
    [Serializable]
    public class Snapshot
    {
        public int levelSeed;
        public int levelIndex;
        /// <summary>
        /// Position in the actors list whose turn it is, not an actorIndex id.
        /// </summary>
        public int currentActorIndex;
        /// <summary>
        /// Row-major flattening of mapLayer: entry y * width + x.
        /// </summary>
        public bool[] discoveredTiles;
        public List<Actor.Snapshot> actorSnapshots;
        public List<Pile.Snapshot> pileSnapshots;
        public List<EffectPile.Snapshot> effectSnapshots;
        /// <summary>
        /// One entry per door, in the order of the level's doors list.
        /// </summary>
        public bool[] doorStates;
        public List<string> blueprintsNames;

        /// <summary>
        /// Version-tolerant serialization accepts data that lacks this field and leaves it false.
        /// </summary>
        [OptionalField]
        public bool areStairsDestroyed;

        public Snapshot(Level level)
        {
            levelSeed = level.levelSeed;
            levelIndex = level.levelIndex;
            currentActorIndex = level.currentActorIndex;
            int height = level.height;
            int width = level.width;
            // Row i and column j map to i * width + j. For example, with width 40 the tile at x 3,
            // y 2 is stored at 83. Null tiles are saved as undiscovered.
            discoveredTiles = new bool[height * width];
            for (int i = 0; i < height; i++)
            {
                for (int j = 0; j < width; j++)
                {
                    discoveredTiles[i * width + j] = level.mapLayer[i, j] == null ? false : level.mapLayer[i, j].discovered;
                }
            }
            actorSnapshots = new List<Actor.Snapshot>();
            foreach (Actor actor in level.actors)
            {
                actorSnapshots.Add(actor.TakeSnapshot());
            }
            pileSnapshots = new List<Pile.Snapshot>();
            foreach (Pile pile in level.items)
            {
                pileSnapshots.Add(pile.TakeSnapshot());
            }
            // Stored by position in the doors list only, so Restore gives the states back
            // correctly only if the doors were added in the same order.
            doorStates = new bool[level.doors.Count];
            int k = 0;
            foreach (Door door in level.doors)
            {
                doorStates[k++] = door.isOpened;
            }
            effectSnapshots = new List<EffectPile.Snapshot>();
            foreach (EffectPile effectPile in level.effects)
            {
                EffectPile.Snapshot snapshot = effectPile.TakeSnapshot();
                // Effect piles that hold no effects are not saved.
                if (snapshot.effectSnapshots.Length > 0)
                {
                    effectSnapshots.Add(snapshot);
                }
            }
            // Assigns the same list reference, so the snapshot and the level share one list
            // object.
            blueprintsNames = level.blueprintsNames;
            areStairsDestroyed = level.areStairsDestroyed;
        }
    }

    /// <summary>
    /// Turn order. currentActorIndex points into this list, and RemoveActor and ChangeActorIndex
    /// reorder it.
    /// </summary>
    List<Actor> actors;
    Dictionary<Vec2d, Actor> actorsByTile;
    List<Pile> items;
    Dictionary<Vec2d, Pile> itemsByTile;
    List<EffectPile> effects;
    Dictionary<Vec2d, EffectPile> effectsByTile;
    List<DecorPile> decor;
    public Dictionary<Vec2d, DecorPile> decorByTile;
    List<Door> doors;
    public Dictionary<Vec2d, Door> doorsByTile;
    List<Lantern> lanterns;

    /// <summary>
    /// Index into actors of the actor whose turn it is. AdvanceActor wraps it and RemoveActor
    /// shifts it down.
    /// </summary>
    int currentActorIndex;
    /// <summary>
    /// Set when tile visibility must be recomputed in full. It is cleared by RefreshVisibility.
    /// </summary>
    bool isVisibilityDirty;
    /// <summary>
    /// Set when only actor visibility needs updating. A full refresh clears it too.
    /// </summary>
    bool isUnitVisibilityDirty;

    public Transform boardHolder;
    Transform monstrum;
    Transform itemHolder;
    Transform effectHolder;
    Transform decorHolder;
    int levelIndex;
    /// <summary>
    /// FOV passed to the most recent RefreshVisibility, or null if none yet. AddEffect and
    /// IsPlayerVisible read from it.
    /// </summary>
    FOV lastUsedFov;
    public List<string> blueprintsNames;

    public AnimationHelper animationHelper;

    bool areStairsDestroyed;

    /// <summary>
    /// Builds a scene root named from the index and tagged "Level", with child holders for actors,
    /// items, effects and decor, and moves boardHolder under it. Width and height come from the map
    /// array. levelSeed, blueprintsNames and lastUsedFov are not set here.
    /// </summary>
    public Level(int index, Transform boardHolder, TileMetaInfo[,] mapLayer, List<TileCell> rooms, List<TileCell> hallways)
    {
        levelIndex = index;
        masterTransform = new GameObject("Level" + levelIndex).transform;
        masterTransform.gameObject.tag = "Level";
        animationHelper = masterTransform.gameObject.AddComponent<AnimationHelper>();
        this.boardHolder = boardHolder;
        this.boardHolder.SetParent(masterTransform);
        monstrum = new GameObject("Monstrum").transform;
        monstrum.SetParent(masterTransform);
        itemHolder = new GameObject("Items").transform;
        itemHolder.SetParent(masterTransform);
        effectHolder = new GameObject("Effects").transform;
        effectHolder.SetParent(masterTransform);
        decorHolder = new GameObject("Decor").transform;
        decorHolder.SetParent(masterTransform);

        this.mapLayer = mapLayer;
        this.rooms = rooms;
        this.hallways = hallways;
        height = mapLayer.GetLength(0);
        width = mapLayer.GetLength(1);
        actorsByTile = new Dictionary<Vec2d, Actor>();
        actors = new List<Actor>();
        currentActorIndex = 0;
        items = new List<Pile>();
        itemsByTile = new Dictionary<Vec2d, Pile>();
        isVisibilityDirty = true;
        stairsList = new List<Stairs>();
        effects = new List<EffectPile>();
        effectsByTile = new Dictionary<Vec2d, EffectPile>();
        decor = new List<DecorPile>();
        decorByTile = new Dictionary<Vec2d, DecorPile>();
        stairsByTile = new Dictionary<Vec2d, Stairs>();
        doors = new List<Door>();
        doorsByTile = new Dictionary<Vec2d, Door>();
        tickEvent = new LevelTickEvent();
        lanterns = new List<Lantern>();
    }

    /// <summary>
    /// Applies a snapshot to a freshly built level. Stairs and doors must already be registered,
    /// and doors must be in the saved order, because their states are read by list position.
    /// Discovery flags are only ever set here, never cleared.
    /// </summary>
    public void Restore(Game game, Snapshot snapshot)
    {
        currentActorIndex = snapshot.currentActorIndex;
        bool discovered = false;
        for (int i = 0; i < height; i++)
        {
            for (int j = 0; j < width; j++)
            {
                discovered = snapshot.discoveredTiles[i * width + j];
                if (discovered && mapLayer[i, j] != null)
                {
                    mapLayer[i, j].SetDiscovered();
                }
            }
        }
        areStairsDestroyed = snapshot.areStairsDestroyed;
        foreach (Stairs stairs in stairsList)
        {
            // Stair and door positions are truncated to ints to find their flattened entry in
            // discoveredTiles.
            int x = (int)stairs.transform.position.x;
            int y = (int)stairs.transform.position.y;
            discovered = snapshot.discoveredTiles[y * width + x];
            if (discovered)
            {
                stairs.tileMetaInfo.SetDiscovered();
            }
            // Only stairs with a negative direction are switched to the destroyed sprite and
            // marked destroyed.
            if (areStairsDestroyed && stairs.direction < 0) {
                stairs.tileMetaInfo.spriteRenderer.sprite = stairs.destroyedSprite;
                stairs.areDestroyed = true;
            }
        }
        int index = 0;
        foreach (Door door in doors)
        {
            int x = (int)door.transform.position.x;
            int y = (int)door.transform.position.y;
            discovered = snapshot.discoveredTiles[y * width + x];
            if (discovered)
            {
                door.tileMetaInfo.SetDiscovered();
            }
            // If a saved door is open, set it to be open now
            if (snapshot.doorStates[index++])
            {
                door.isOpened = true;
                door.GetComponent<SpriteRenderer>().sprite = door.openedState;
                // Undoes the blocking flags that AddDoor put on this tile.
                TileMetaInfo meta = mapLayer[y, x];
                meta.transparent = true;
                meta.traversable = true;
                meta.canShootThrough = true;
            }
        }
        foreach (Pile.Snapshot pileSnapshot in snapshot.pileSnapshots)
        {
            // Each saved pile is rebuilt as a new Pile. Its items are parented with
            // worldPositionStays false, so their local positions are kept under itemHolder.
            Pile pile = new Pile(pileSnapshot, this);
            items.Add(pile);
            itemsByTile[new Vec2d(pile.x, pile.y)] = pile;
            List<Item> itemsHere = pile.GetItems();
            foreach (Item item in itemsHere)
            {
                item.transform.SetParent(itemHolder, false);
            }
        }
        // Actors are created in one pass and restored in a second, so every actor already exists
        // before any actor.Restore runs. The second pass finds each actor by actorIndex in the
        // actors list; a snapshot with no matching actor there is skipped.
        foreach (Actor.Snapshot actorSnapshot in snapshot.actorSnapshots)
        {
            Actor actor = YokaiIndex.MakeYokai(actorSnapshot.yokaiIndex);
            actor.actorIndex = actorSnapshot.actorIndex;
            actor.InitOnLevel(game, this, new Vector3(actorSnapshot.x, actorSnapshot.y));
        }
        foreach (Actor.Snapshot actorSnapshot in snapshot.actorSnapshots)
        {
            foreach (Actor actor in actors)
            {
                if (actorSnapshot.actorIndex == actor.actorIndex)
                {
                    actor.Restore(game, actorSnapshot);
                    break;
                }
            }
        }
        foreach (EffectPile.Snapshot effectPileSnapshot in snapshot.effectSnapshots)
        {
            EffectPile effectPile = new EffectPile(effectPileSnapshot, this);
            Vec2d effectPosition = new Vec2d(effectPile.x, effectPile.y);
            EffectPile tempPile;
            // If a pile already sits on this tile, the loaded effects are merged into it and the
            // new pile object is never registered. Either way, the effects are reparented to
            // effectHolder below.
            if (effectsByTile.TryGetValue(effectPosition, out tempPile))
            {
                List<Effect> effectsOnPile = effectPile.GetEffects();
                foreach (Effect effect in effectsOnPile)
                {
                    tempPile.AddEffect(effect);
                }
            }
            else
            {
                effects.Add(effectPile);
                effectsByTile[effectPosition] = effectPile;
            }
            List<Effect> effectsHere = effectPile.GetEffects();
            foreach (Effect effect in effectsHere)
            {
                effect.transform.SetParent(effectHolder, false);
            }
        }
        // For savefile compatibility.
        // Will make sure there is a decor list for levels from older savefiles, otherwise causing errors.
        if (ReferenceEquals(decor, null))
        {
            decor = new List<DecorPile>();
        }
    }

    /// <summary>
    /// Adds decor at its own transform position and parents it under decorHolder.
    /// </summary>
    public void AddDecor(Decor decorItem)
    {
        AddDecor(decorItem, true);
    }

    public void AddDecor(Decor decorItem, bool addToDecorTransform)
    {
        AddDecor(decorItem, decorItem.transform.position, addToDecorTransform);
    }

    /// <summary>
    /// Scratch pile shared by AddDecor, RemoveDecor and DecorAt. Its value is only meaningful until
    /// the next of those calls.
    /// </summary>
    DecorPile pile;
    Vec2d addDecorPos = new Vec2d();
    /// <summary>
    /// Groups the decor into the DecorPile for its tile, creating and registering a pile if none
    /// exists. It then applies the decor's blocking flags to the tile and tracks any Lantern
    /// component for light toggling in ShowLayers.
    /// </summary>
    public void AddDecor(Decor decorItem, Vector3 pos, bool addToDecorTransform)
    {
        addDecorPos.FillWith(pos);
        if (decorByTile.TryGetValue(addDecorPos, out pile))
        {
            pile.Add(decorItem);
        }
        else
        {
            pile = new DecorPile(pos);
            pile.Add(decorItem);
            decor.Add(pile);
            decorByTile[addDecorPos] = pile;
        }

        if (addToDecorTransform)
        {
            decorItem.transform.SetParent(decorHolder);
        }

        // If the decor blocks a single tile, mark this as being untraversable
        if (!decorItem.traversable)
        {
            // A decor item that is not traversable makes the whole tile untraversable, whatever
            // else is on it.
            mapLayer[addDecorPos.y, addDecorPos.x].traversable = false;
        }
        if (!decorItem.canShootThrough)
        {
            mapLayer[addDecorPos.y, addDecorPos.x].canShootThrough = false;
        }
        // Only lanterns listed here get their light toggled in ShowLayers.
        Lantern lantern = decorItem.GetComponent<Lantern>();
        if (lantern != null)
        {
            lanterns.Add(lantern);
        }
    }

    /// <summary>
    /// Takes the decor off the from tile and regroups it at the to tile. Passing false leaves its
    /// current parent as it is.
    /// </summary>
    public void MoveDecor(Decor decor, Vector3 from, Vector3 to)
    {
        RemoveDecor(decor, from);
        AddDecor(decor, to, false);
    }

    Vec2d removeDecorPos = new Vec2d();
    /// <summary>
    /// Does nothing if the tile has no decor pile. Otherwise it removes the item, clears the
    /// blocking flags it implies, drops the pile once it is empty, and stops tracking any lantern
    /// on it.
    /// </summary>
    public void RemoveDecor(Decor decorItem, Vector3 position)
    {
        removeDecorPos.FillWith(position);
        decorByTile.TryGetValue(removeDecorPos, out pile);
        if (pile == null)
        {
            return;
        }
        pile.Remove(decorItem);

        // Free the up the tile this decor was on
        if (!decorItem.traversable)
        {
            mapLayer[removeDecorPos.y, removeDecorPos.x].traversable = true;
        }
        if (!decorItem.canShootThrough)
        {
            mapLayer[removeDecorPos.y, removeDecorPos.x].canShootThrough = true;
        }
        // An empty pile is removed from both the list and the dictionary, so DecorAt returns null
        // for that tile again.
        if (pile.Decor().Count == 0)
        {
            decor.Remove(pile);
            decorByTile.Remove(removeDecorPos);
        }
        Lantern lantern = decorItem.GetComponent<Lantern>();
        if (lantern != null)
        {
            lanterns.Remove(lantern);
        }
    }

    public void RemoveDecor(Decor decorItem)
    {
        RemoveDecor(decorItem, decorItem.transform.position);
    }

    Vec2d decorAtPos = new Vec2d();
    /// <summary>
    /// Returns the decor pile on the tile containing pos, or null.
    /// </summary>
    public DecorPile DecorAt(Vector3 pos)
    {
        decorAtPos.FillWith(pos);
        if (decorByTile.TryGetValue(decorAtPos, out pile))
        {
            return pile;
        }
        return null;
    }

    /// <summary>
    /// Registers a stair in both the list and the tile index. Restore and ShowLayers iterate the
    /// list.
    /// </summary>
    public void AddLift(Stairs lift, Vec2d position)
    {
        stairsList.Add(lift);
        stairsByTile.Add(position, lift);
    }

    /// <summary>
    /// A door starts closed: its tile blocks movement, sight and shots and is flagged as a door.
    /// Restore later sets these flags back for doors saved as open.
    /// </summary>
    public void AddDoor(Door door, Vec2d doorPosition)
    {
        doors.Add(door);
        doorsByTile.Add(doorPosition, door);
        door.transform.SetParent(boardHolder);
        TileMetaInfo meta = mapLayer[doorPosition.y, doorPosition.x];
        meta.traversable = false;
        meta.transparent = false;
        meta.canShootThrough = false;
        meta.door = true;
    }

    EffectPile effectPile;
    Vector3 effectPosition;
    Vec2d addEffectPosition = new Vec2d();
    /// <summary>
    /// Groups the effect into the pile for its tile and sets that pile's visibility at once from
    /// the last FOV. A new effect then appears or hides correctly without waiting for a full
    /// visibility refresh.
    /// </summary>
    public void AddEffect(Effect effect)
    {
        effectPosition = effect.transform.position;
        addEffectPosition.FillWith(effectPosition);
        if (effectsByTile.TryGetValue(addEffectPosition, out effectPile))
        {
            effectPile.AddEffect(effect);
        }
        else
        {
            effectPile = new EffectPile(addEffectPosition);
            effectPile.AddEffect(effect);
            effects.Add(effectPile);
            effectsByTile[addEffectPosition] = effectPile;
        }
        if (lastUsedFov != null)
        {
            // A tile is visible when its fovMap entry equals the id of that FOV calculation.
            effectPile.SetVisible(lastUsedFov.fovMap[effectPile.y, effectPile.x] == lastUsedFov.id);
        }
        effect.transform.SetParent(effectHolder, false);
        // A harmful effect changes which routes are acceptable, so actors that can see this tile
        // are told to recompute their paths.
        if (effect.harmful)
        {
            RegeneratePathsAroundPoint(effectPosition);
        }
    }

    /// <summary>
    /// Reports whether the tile containing position was visible in the last FOV. It returns false
    /// before any RefreshVisibility, and the position must lie inside the map.
    /// </summary>
    public bool IsPlayerVisible(Vector3 position)
    {
        if (lastUsedFov != null)
        {
            return lastUsedFov.fovMap[(int)position.y, (int)position.x] == lastUsedFov.id;
        }
        return false;
    }

    Vec2d removeEffectPosition = new Vec2d();
    /// <summary>
    /// Finds the pile by scanning for the one containing this effect, not by tile lookup. An
    /// emptied pile is dropped from the list and from the dictionary entry at the effect's current
    /// tile.
    /// </summary>
    public void RemoveEffect(Effect effect)
    {
        effectPosition = effect.transform.position;
        removeEffectPosition.FillWith(effectPosition);
        foreach (EffectPile pile in effects)
        {
            if (pile.Contains(effect))
            {
                effectPile = pile;
                break;
            }
        }
        if (effectPile == null)
        {
            return;
        }
        effectPile.RemoveEffect(effect);
        if (effectPile.EffectCount() == 0)
        {
            effects.Remove(effectPile);
            effectsByTile.Remove(removeEffectPosition);
        }
        // Removing a harmful effect opens routes again, so nearby observers recompute their paths.
        if (effect.harmful)
        {
            RegeneratePathsAroundPoint(effectPosition);
        }
    }

    Vec2d applyEffectsPosition = new Vec2d();
    /// <summary>
    /// Runs the effect pile on the actor's current tile, if there is one, against that actor. A
    /// null actor is ignored.
    /// </summary>
    public void ApplyEffects(Actor actor)
    {
        if (actor == null)
        {
            return;
        }
        applyEffectsPosition.FillWith(actor.transform.position);
        if (effectsByTile.TryGetValue(applyEffectsPosition, out effectPile))
        {
            effectPile.OnEffect(actor);
        }
    }

    /// <summary>
    /// Same lookup as the other overload, but passes excludedEffect on to the pile's OnEffect.
    /// </summary>
    public void ApplyEffects(Actor actor, int excludedEffect)
    {
        applyEffectsPosition.FillWith(actor.transform.position);
        if (effectsByTile.TryGetValue(applyEffectsPosition, out effectPile))
        {
            effectPile.OnEffect(actor, excludedEffect);
        }
    }

    public EffectPile EffectsAt(Vector3 pos)
    {
        return EffectsAt(new Vec2d(pos));
    }

    public EffectPile EffectsAt(Vec2d pos)
    {
        if (effectsByTile.TryGetValue(pos, out effectPile))
        {
            return effectPile;
        }
        return null;
    }

    /// <summary>
    /// A tile with no effect pile counts as not harmful.
    /// </summary>
    public bool IsHarmful(Vec2d position)
    {
        effectPile = EffectsAt(position);
        if (effectPile == null)
        {
            return false;
        }
        return effectPile.IsHarmful();
    }

    /// <summary>
    /// Returns the live list, so changes made by the caller affect the level directly.
    /// </summary>
    public List<Pile> GetItems()
    {
        return items;
    }

    Pile itemPile;
    Actor actorInPosition;
    Vec2d addItemPosition = new Vec2d();
    /// <summary>
    /// Adds an item to the pile on its tile, creating the pile if needed. If the existing pile
    /// already holds Pile.SIZE items, the item is handed to AddBunchOfItems instead, which searches
    /// nearby tiles for room. A living actor on the tile is notified with OnItemsChanged.
    /// </summary>
    public void AddItem(Item item)
    {
        Vector3 position = item.transform.position;
        addItemPosition.FillWith(position);
        if (itemsByTile.TryGetValue(addItemPosition, out itemPile))
        {
            if (itemPile.GetItems().Count == Pile.SIZE)
            {
                List<Item> list = new List<Item>();
                list.Add(item);
                AddBunchOfItems(list, addItemPosition);
                return;
            }
        }
        else
        {
            itemPile = new Pile(addItemPosition);
            items.Add(itemPile);
            itemsByTile[addItemPosition] = itemPile;
        }
        AddItemToPile(item, itemPile);
        if (actorsByTile.TryGetValue(addItemPosition, out actorInPosition) && !actorInPosition.status.isDead)
        {
            actorInPosition.SendMessage("OnItemsChanged", SendMessageOptions.DontRequireReceiver);
        }
    }

    /// <summary>
    /// Pile.AddItem returns the item's slot, which becomes its sprite sorting order, so later items
    /// draw above earlier ones. The item is placed at the pile's tile in itemHolder local space,
    /// subscribed to level ticks if it has a Ticker, and sent AddedToLevel.
    /// </summary>
    private void AddItemToPile(Item item, Pile pile)
    {
        int layer = pile.AddItem(item);
        item.transform.SetParent(itemHolder, false);
        item.transform.localPosition = new Vector3(pile.x, pile.y, 0f);
        item.GetComponent<SpriteRenderer>().sortingOrder = layer;
        Ticker ticker = item.GetComponent<Ticker>();
        if (ticker != null)
        {
            tickEvent.AddListener(ticker.ProcessTurnLevel);
        }
        item.SendMessage("AddedToLevel", this, SendMessageOptions.DontRequireReceiver);
    }

    /// <summary>
    /// Swaps one item for another in the same pile slot. If either item is null, or no pile exists
    /// at the old item's tile, the new item is destroyed and nothing else changes.
    /// </summary>
    public void ReplaceItem(Item newItem, Item oldItem)
    {
        if (newItem == null || oldItem == null)
        {
            if (newItem != null)
            {
                GameObject.Destroy(newItem.gameObject);
            }
            return;
        }
        replaceItemPosition.FillWith(oldItem.transform.position);
        itemsByTile.TryGetValue(replaceItemPosition, out itemPile);
        if (itemPile == null)
        {
            GameObject.Destroy(newItem.gameObject);
            return;
        }
        itemPile.RemoveItem(oldItem);
        int layer = oldItem.GetComponent<SpriteRenderer>().sortingOrder;
        // The old slot is clamped to the pile's new size. For example, an old item at layer 4 in a
        // pile that holds 2 items after removal puts the new item at layer 2.
        layer = Mathf.Min(layer, itemPile.ItemCount());
        itemPile.AddItem(newItem, layer);
        // Copies the renderer's enabled state so the new item matches the old one's current
        // visibility.
        newItem.spriteRenderer.enabled = oldItem.spriteRenderer.enabled;
        newItem.transform.SetParent(itemHolder, false);
        newItem.GetComponent<SpriteRenderer>().sortingOrder = layer;
        if (actorsByTile.TryGetValue(replaceItemPosition, out actorInPosition) && !actorInPosition.status.isDead)
        {
            actorInPosition.SendMessage("OnItemsChanged", SendMessageOptions.DontRequireReceiver);
        }
        // Moves the tick subscription from the old item to the new one.
        Ticker ticker = oldItem.GetComponent<Ticker>();
        if (ticker != null)
        {
            tickEvent.RemoveListener(ticker.ProcessTurnLevel);
        }
        Ticker newTicker = newItem.GetComponent<Ticker>();
        if (newTicker != null)
        {
            tickEvent.AddListener(newTicker.ProcessTurnLevel);
        }
    }

    /// <summary>
    /// Per-instance scratch positions that methods refill instead of allocating. Each value is only
    /// valid until the owning method is called again.
    /// </summary>
    Vec2d replaceItemPosition = new Vec2d();
    Vec2d removeItemPosition = new Vec2d();
    Vec2d addActorPosition = new Vec2d();
    Vec2d moveActorPosition = new Vec2d();
    Vec2d extraPosition = new Vec2d();
    Vec2d removeActorPosition = new Vec2d();
    Vec2d actorAtPos = new Vec2d();
    Vec2d itemsAtPosition = new Vec2d();

    public void AddBunchOfItems(List<Item> bunch, Vector3 position)
    {
        AddBunchOfItems(bunch, new Vec2d(position));
    }

    /// <summary>
    /// If the bunch is larger than Pile.SIZE, or larger than the room left in the pile already on
    /// the tile, it finds nearby spaces and fills them in order. Otherwise each item is placed on
    /// the tile through AddItem.
    /// </summary>
    public void AddBunchOfItems(List<Item> bunch, Vec2d position)
    {
        if (bunch.Count > Pile.SIZE || (itemsByTile.TryGetValue(position, out itemPile) && bunch.Count > Pile.SIZE - itemPile.ItemCount()))
        {
            // A tile qualifies as a space unless it holds a closed door or a full pile.
            List<Vec2d> freeSpaces = PathFinder.FindSpace(this, position, delegate (Vec2d location)
            {
                Door door = null;
                if (doorsByTile.TryGetValue(location, out door))
                {
                    return door.isOpened;
                }
                Pile targetPile;
                if (itemsByTile.TryGetValue(location, out targetPile))
                {
                    return !targetPile.IsFull();
                }
                return true;
            });
            foreach (Vec2d space in freeSpaces)
            {
                // AddItems reports how many items from the front of the bunch it placed, and those
                // are cut from the caller's list. For example, 5 items and a space with room for 2
                // leave 3 for the next space. Items still left when the spaces run out stay in
                // bunch unplaced.
                bunch.RemoveRange(0, AddItems(bunch, space));
                if (bunch.Count == 0)
                {
                    break;
                }
            }
        }
        else
        {
            Vector3 vector = position.ToVector3();
            foreach (Item item in bunch)
            {
                // Each item gets layer 0 and the target tile as its local position before AddItem
                // reads its position.
                item.gameObject.layer = 0;
                item.transform.localPosition = vector;
                AddItem(item);
            }
        }
    }

    /// <summary>
    /// Places as many items from the start of the bunch as the pile on this tile can hold:
    /// Pile.SIZE minus its current count, capped by the bunch size. It returns that number and does
    /// not remove the placed items from bunch. A pile is created for the tile if none exists.
    /// </summary>
    public int AddItems(List<Item> bunch, Vec2d position)
    {
        int count = Pile.SIZE;
        if (itemsByTile.TryGetValue(position, out itemPile))
        {
            count -= itemPile.ItemCount();
        }
        else
        {
            itemPile = new Pile(position);
            items.Add(itemPile);
            itemsByTile[position] = itemPile;
        }
        count = Mathf.Min(count, bunch.Count);
        for (int i = 0; i < count; i++)
        {
            AddItemToPile(bunch[i], itemPile);
        }
        // The actor is only notified when at least one item was actually added.
        if (count > 0 && actorsByTile.TryGetValue(position, out actorInPosition) && !actorInPosition.status.isDead)
        {
            actorInPosition.SendMessage("OnItemsChanged", SendMessageOptions.DontRequireReceiver);
        }
        return count;
    }

    /// <summary>
    /// Removes the item from the pile on its tile, drops the pile once it is empty, notifies a
    /// living actor there, unsubscribes its Ticker and sends RemovedFromLevel. It returns the
    /// item's world position, or Vector3.zero if no pile exists on that tile.
    /// </summary>
    public Vector3 RemoveItem(Item item)
    {
        Vector3 position = item.transform.position;
        removeItemPosition.FillWith(position);
        if (!itemsByTile.TryGetValue(removeItemPosition, out itemPile))
        {
            return Vector3.zero;
        }
        itemPile.RemoveItem(item);
        if (itemPile.ItemCount() == 0)
        {
            items.Remove(itemPile);
            itemsByTile.Remove(removeItemPosition);
        }
        Actor actor = null;
        if (actorsByTile.TryGetValue(removeItemPosition, out actor) && !actor.status.isDead)
        {
            actor.SendMessage("OnItemsChanged", SendMessageOptions.DontRequireReceiver);
        }
        Ticker ticker = item.GetComponent<Ticker>();
        if (ticker != null)
        {
            tickEvent.RemoveListener(ticker.ProcessTurnLevel);
        }
        item.SendMessage("RemovedFromLevel", this, SendMessageOptions.DontRequireReceiver);
        return position;
    }

    /// <summary>
    /// Appends the actor to the end of the turn order and indexes it by tile. If the tile is
    /// already taken, the actor is moved to the first space found by
    /// PathFinder.FindUnoccupiedSpace. It is then told to regenerate its paths, and
    /// OnPositionChanged is sent with the original position.
    /// </summary>
    public void AddActor(Actor actor)
    {
        // Reparenting comes first because the tile is read from localPosition under the actor
        // holder.
        actor.transform.SetParent(monstrum);
        actors.Add(actor);
        Vector3 localPosition = actor.transform.localPosition;
        addActorPosition.FillWith(localPosition);
        if (actorsByTile.ContainsKey(addActorPosition))
        {
            List<Vec2d> freeSpaces = PathFinder.FindUnoccupiedSpace(this, actor, addActorPosition);
            addActorPosition = freeSpaces[0];
            Vector3 freePosition = addActorPosition.ToVector3();
            actor.transform.localPosition = freePosition;
            actor.SendMessage("RegeneratePaths", freePosition, SendMessageOptions.DontRequireReceiver);
            actor.SendMessage("OnPositionChanged", localPosition);
        }
        actorsByTile[addActorPosition] = actor;
    }

    public bool HasActor(Actor actor)
    {
        return actors.Contains(actor);
    }

    /// <summary>
    /// Moves the actor to a new position in the turn order. currentActorIndex is not adjusted, so
    /// the actor whose turn it is can change as a result.
    /// </summary>
    public void ChangeActorIndex(Actor actor, int newIndex)
    {
        actors.Remove(actor);
        actors.Insert(newIndex, actor);
    }

    /// <summary>
    /// Throws if the list is empty or currentActorIndex is out of range.
    /// </summary>
    public Actor GetCurrentActor()
    {
        return actors[currentActorIndex];
    }

    public List<Actor> GetActors()
    {
        return actors;
    }

    /// <summary>
    /// Linear search by actorIndex id. It returns null if no actor has that id.
    /// </summary>
    public Actor GetActorByIndex(int actorIndex)
    {
        foreach (Actor actor in actors)
        {
            if (actor.actorIndex == actorIndex)
            {
                return actor;
            }
        }
        return null;
    }

    /// <summary>
    /// Wraps around the turn order. For example, with 3 actors an index of 2 becomes 0. An empty
    /// list leaves the index unchanged.
    /// </summary>
    public void AdvanceActor()
    {
        if (actors.Count > 0)
        {
            currentActorIndex = (currentActorIndex + 1) % actors.Count;
        }
    }

    /// <summary>
    /// Moves whichever actor is indexed at from: it sets the actor's local position to to and
    /// re-keys it. It then removes one other dictionary entry that still points at the same actor,
    /// if any. Nothing happens when no actor is at from.
    /// </summary>
    public void MoveActor(Vector3 from, Vector3 to, bool regeneratePaths)
    {
        moveActorPosition.FillWith(from);
        if (actorsByTile.TryGetValue(moveActorPosition, out actorInPosition))
        {
            actorInPosition.transform.localPosition = to;
            actorsByTile.Remove(moveActorPosition);
            moveActorPosition.FillWith(to);
            actorsByTile[moveActorPosition] = actorInPosition;
            // Vec2d.zero serves as the "none found" value for the scan that follows.
            extraPosition = Vec2d.zero;
            foreach (KeyValuePair<Vec2d, Actor> posAndActor in actorsByTile)
            {
                if (actorInPosition == posAndActor.Value && moveActorPosition != posAndActor.Key)
                {
                    extraPosition = posAndActor.Key;
                    break;
                }
            }
            if (extraPosition != Vec2d.zero)
            {
                actorsByTile.Remove(extraPosition);
            }
            if (regeneratePaths)
            {
                actorInPosition.SendMessage("RegeneratePaths", to, SendMessageOptions.DontRequireReceiver);
            }
        }
    }

    /// <summary>
    /// Swaps the two actors' positions and tile entries. Their turn order is unchanged, and both
    /// are told to regenerate paths from their new tiles.
    /// </summary>
    public void SwitchActors(Actor a, Actor b)
    {
        Vector3 positionA = a.transform.localPosition;
        Vector3 positionB = b.transform.localPosition;
        Vec2d tileA = new Vec2d(positionA);
        Vec2d tileB = new Vec2d(positionB);
        a.transform.localPosition = positionB;
        b.transform.localPosition = positionA;
        actorsByTile.Remove(tileA);
        actorsByTile.Remove(tileB);
        actorsByTile[tileA] = b;
        actorsByTile[tileB] = a;
        a.SendMessage("RegeneratePaths", positionB, SendMessageOptions.DontRequireReceiver);
        b.SendMessage("RegeneratePaths", positionA, SendMessageOptions.DontRequireReceiver);
    }

    /// <summary>
    /// Returns the actor's former position in the turn order, or -1 if it was not listed.
    /// </summary>
    public int RemoveActor(Actor actor)
    {
        int index = actors.IndexOf(actor);
        if (index < 0)
        {
            return -1;
        }
        actors.RemoveAt(index);
        // Keeps the turn pointer consistent. With [A, B, C] and current 2 (C), removing B gives
        // current 1, which is still C. Removing the current actor itself also moves the pointer
        // back, so the next AdvanceActor lands on the actor that followed it. With current 0, the
        // pointer stays at 0.
        if (currentActorIndex > 0 && currentActorIndex >= index)
        {
            currentActorIndex--;
        }
        // The tile entry is found from the actor's current world position.
        removeActorPosition.FillWith(actor.transform.position);
        actorsByTile.Remove(removeActorPosition);
        return index;
    }

    /// <summary>
    /// Removes the first actor whose actorIndex matches. If none matches, RemoveActor receives
    /// null, finds no index and returns -1 without changes.
    /// </summary>
    public void RemoveDuplicateActor(int actorIndex)
    {
        Actor actor = null;
        foreach (Actor monster in actors)
        {
            if (monster.actorIndex == actorIndex)
            {
                actor = monster;
                break;
            }
        }
        RemoveActor(actor);
    }

    public Actor ActorAt(Vec2d pos)
    {
        if (actorsByTile.TryGetValue(pos, out actorInPosition))
        {
            return actorInPosition;
        }
        return null;
    }

    public Actor ActorAt(Vector3 pos)
    {
        actorAtPos.FillWith(pos);
        if (actorsByTile.TryGetValue(actorAtPos, out actorInPosition))
        {
            return actorInPosition;
        }
        return null;
    }

    public Pile ItemsAt(Vec2d pos)
    {
        if (itemsByTile.TryGetValue(pos, out itemPile))
        {
            return itemPile;
        }
        return null;
    }

    public Pile ItemsAt(Vector3 pos)
    {
        itemsAtPosition.FillWith(pos);
        if (itemsByTile.TryGetValue(itemsAtPosition, out itemPile))
        {
            return itemPile;
        }
        return null;
    }

    /// <summary>
    /// Forces a full tile and actor visibility pass on the next RefreshVisibility.
    /// </summary>
    public void DirtyVisibility()
    {
        isVisibilityDirty = true;
    }

    public bool IsDirty()
    {
        return isVisibilityDirty;
    }

    /// <summary>
    /// Requests only the actor visibility pass on the next RefreshVisibility.
    /// </summary>
    public void DirtyUnitVisibility()
    {
        isUnitVisibilityDirty = true;
    }

    /// <summary>
    /// Tells every actor that can see pos, except one standing exactly on it, to regenerate its
    /// paths around that point.
    /// </summary>
    public void RegeneratePathsAroundPoint(Vector3 pos)
    {
        foreach (Actor actor in actors)
        {
            if (actor.transform.localPosition != pos && actor.fov.InFov(pos))
            {
                actor.SendMessage("RegeneratePaths", pos, SendMessageOptions.DontRequireReceiver);
            }
        }
    }

    /// <summary>
    /// A full-dirty refresh recalculates FOV for tiles and objects and then updates actors,
    /// clearing both flags. A unit-only refresh updates actors alone. Either way, the FOV is stored
    /// for later use by AddEffect and IsPlayerVisible.
    /// </summary>
    public void RefreshVisibility(FOV fov)
    {
        if (isVisibilityDirty)
        {
            isVisibilityDirty = false;
            isUnitVisibilityDirty = false;
            ShowLayers(fov);
            ShowTheRest(fov);
        }
        else if (isUnitVisibilityDirty)
        {
            isUnitVisibilityDirty = false;
            ShowTheRest(fov);
        }
        lastUsedFov = fov;
    }

    /// <summary>
    /// Each row of positions is an (x, y) pair. Only pairs inside the map that land on a non-null
    /// tile are kept. For example, on a map at least 4 wide and 5 high with a cell at (3, 4), the
    /// rows {-1, 0} and {3, 4} yield only (3, 4).
    /// </summary>
    public List<Vector3> ValidPositions(int[,] positions)
    {
        List<Vector3> list = new List<Vector3>();
        for (int i = 0, len = positions.GetLength(0); i < len; i++)
        {
            int x = positions[i, 0];
            int y = positions[i, 1];
            if (x >= 0 && x < width && y >= 0 && y < height && mapLayer[y, x] != null)
            {
                list.Add(new Vector3(x, y));
            }
        }
        return list;
    }

    /// <summary>
    /// Gathers the transforms of everything on a tile: the tile itself, then the actor, items,
    /// effects, stairs and decor. An empty list means the position has no cell. The position must
    /// lie inside the map, because it is indexed without a bounds check.
    /// </summary>
    public List<Transform> AllTransformsAt(Vec2d position)
    {
        List<Transform> list = new List<Transform>();
        if (mapLayer[position.y, position.x] == null)
        {
            return list;
        }
        list.Add(mapLayer[position.y, position.x].transform);
        Actor actor = ActorAt(position);
        if (actor != null)
        {
            // Only include the decor part of the actor if it actually has decor. This prevents the zero vector from being displayed in the minimap
            if (actor.decor == null)
            {
                list.Add(actor.puppet.transform);
            }
            else
            {
                list.Add(actor.decor.transform);
            }
        }
        Pile pile = ItemsAt(position);
        if (pile != null)
        {
            foreach (Item item in pile.GetItems())
            {
                if (item != null)
                {
                    list.Add(item.transform);
                }
            }
        }
        EffectPile effectPile = EffectsAt(position);
        if (effectPile != null)
        {
            foreach (Effect effect in effectPile.GetEffects())
            {
                list.Add(effect.transform);
            }
        }
        Stairs stairs = null;
        if (stairsByTile.TryGetValue(position, out stairs))
        {
            list.Add(stairs.transform);
        }
        DecorPile decorPile = null;
        if (decorByTile.TryGetValue(position, out decorPile))
        {
            foreach (Decor decor in decorPile.Decor())
            {
                // Decor flagged actorStuff is skipped here.
                if (!decor.actorStuff)
                {
                    list.Add(decor.transform);
                }
            }
        }
        return list;
    }

    /// <summary>
    /// Recalculates the FOV, then updates tile visibility in a square window of radius 2 * fov.size
    /// around the FOV's position, clipped to the map. For example, size 5 gives a window of 21 by
    /// 21 tiles. Tiles outside the window keep their previous state. Stairs, doors, piles, decor,
    /// lanterns and effects are then checked against fovMap wherever they are.
    /// </summary>
    public void ShowLayers(FOV fov)
    {
        if (fov == null)
        {
            return;
        }
        fov.Calculate(mapLayer);
        int x = (int)fov.transform.position.x;
        int y = (int)fov.transform.position.y;
        int id = fov.id;
        int mapHeight = mapLayer.GetLength(0);
        int mapWidth = mapLayer.GetLength(1);
        int scanRange = fov.size * 2;
        for (int i = -scanRange; i <= scanRange; i++)
        {
            for (int j = -scanRange; j <= scanRange; j++)
            {
                int tileX = i + x;
                int tileY = j + y;
                if (tileX >= 0 && tileX < mapWidth && tileY >= 0 && tileY < mapHeight && mapLayer[tileY, tileX] != null)
                {
                    mapLayer[tileY, tileX].SetVisible(fov.fovMap[tileY, tileX] == id);
                }
            }
        }
        foreach (Stairs stairs in stairsList)
        {
            stairs.tileMetaInfo.SetMinimapVisibility(Visibility.stairscience);
            stairs.tileMetaInfo.SetVisible(fov.fovMap[(int)stairs.tileMetaInfo.transform.position.y, (int)stairs.tileMetaInfo.transform.position.x] == id);
        }
        foreach (Door door in doors)
        {
            door.tileMetaInfo.SetVisible(fov.fovMap[(int)door.tileMetaInfo.transform.position.y, (int)door.tileMetaInfo.transform.position.x] == id);
        }
        foreach (Pile item in items)
        {
            item.SetVisible(fov.fovMap[item.y, item.x] == id);
        }
        foreach (DecorPile dec in decor)
        {
            dec.SetVisible(fov.fovMap[dec.y, dec.x] == id);
        }
        foreach (Lantern lantern in lanterns)
        {
            if (lantern == null)
            {
                continue;
            }
            // A lantern's light stays on when any tile offset from it by one of the
            // SquareGrid.DIRS_8 directions is visible. The lantern's own tile is not checked.
            bool hideLight = true;
            foreach (Vec2d direction in SquareGrid.DIRS_8)
            {
                int lightPosX = (int)(direction.x + lantern.transform.position.x);
                int lightPosY = (int)(direction.y + lantern.transform.position.y);
                if (fov.fovMap[lightPosY, lightPosX] == id)
                {
                    hideLight = false;
                    break;
                }
            }
            lantern.pointLight.enabled = !hideLight;
        }

        foreach (EffectPile effect in effects)
        {
            effect.SetVisible(fov.fovMap[effect.y, effect.x] == id);
        }
    }

    /// <summary>
    /// Tells each actor whether its tile is visible in this FOV. Actors whose position falls
    /// outside fovMap are skipped.
    /// </summary>
    private void ShowTheRest(FOV fov)
    {
        int id = fov.id;
        int mapHeight = fov.fovMap.GetLength(0);
        int mapWidth = fov.fovMap.GetLength(1);
        foreach (Actor actor in actors)
        {
            int x = (int)actor.transform.position.x;
            int y = (int)actor.transform.position.y;
            if (x < 0 || x >= mapWidth || y < 0 || y >= mapHeight)
            {
                continue;
            }
            actor.visibility.OnFovUpdate(fov.fovMap[y, x] == id);
        }
    }

    //Used for saving Discoveries
    public List<EffectPile> GetEffects()
    {
        return effects;
    }

    public int GetIndex()
    {
        return levelIndex;
    }

    /// <summary>
    /// Builds a new Snapshot each time, which in turn snapshots every actor, item pile and effect
    /// pile.
    /// </summary>
    public Snapshot TakeSnapshot()
    {
        return new Snapshot(this);
    }
}
