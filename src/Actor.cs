using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using UnityEngine;

/// <summary>
/// Component hub for one monster: caches sibling components in Awake and routes turns, vision,
/// hostile memory, damage and death through them.
/// </summary>
public class Actor : MonoBehaviour
{
    public enum CaseType { Damned = 2, Unlucky = 3, Self = 4 } // grammatical case of the name, see RussianHorror
    // indices
    public int yokaiIndex;
    public int actorIndex;
    public string attackedClipName;
    public Vector3 previousPosition;
    public int Team { get { return brain.GetTeam(); } }

    // components
    [HideInInspector]
    public Game game;
    [HideInInspector]
    public FOV fov;
    [HideInInspector]
    public Energy energy;
    [HideInInspector]
    public Attributes stats;
    [HideInInspector]
    public ActionPool actionPool;
    [HideInInspector]
    public AnimatedAction animatedAction;
    [HideInInspector]
    public bool facingRight;
    [HideInInspector]
    public Visibility visibility;
    [HideInInspector]
    public ActorStatus status;
    [HideInInspector]
    public IBrain brain;
    [HideInInspector]
    public Puppet puppet;
    [HideInInspector]
    public Decor decor;
    [HideInInspector]
    public Traversability traversability;
    [HideInInspector]
    public TurnExecutor turnExecutor;
    [HideInInspector]
    public CharacterProgression characterProgression;

    // temp variables
    private AnimatedAction savedAnimatedAction;
    private IAction savedAction;
    private int savedDamage;
    protected Actor savedAttacker;
    private Attack.DamageSource savedDamageSource;
    private float attackedAnimationDuration;
    /// <summary>
    /// Keyed by actorIndex; the value is the hostile's position when this actor last saw it.
    /// </summary>
    private Dictionary<int, Vector3> enemiesInMemory; // position being last known position of this actor
    private List<Actor> actorsInFov;
    private Transform cachedTransform;
    /// <summary>
    /// Kept in a field so the sort comparison in VisibleHostiles reads one fixed origin for every
    /// pair.
    /// </summary>
    private Vector3 visibleHostilesPosition;
    /// <summary>
    /// Set once death is handled so repeated damage callbacks at zero HP do not run Die a second
    /// time.
    /// </summary>
    private bool handledDeath;

    /// <summary>
    /// Every field other components read (stats, brain, fov, puppet) is filled here, so none of
    /// them is valid before Awake has run.
    /// </summary>
    void Awake()
    {
        stats = GetComponent<Attributes>();
        brain = GetComponent<IBrain>();
        fov = GetComponent<FOV>();
        energy = GetComponent<Energy>();
        actionPool = GetComponent<ActionPool>();
        animatedAction = GetComponent<AnimatedAction>();
        facingRight = true;
        visibility = GetComponent<Visibility>();
        status = GetComponent<ActorStatus>();
        puppet = GetComponentInChildren<Puppet>();
        traversability = GetComponent<Traversability>();
        enemiesInMemory = new Dictionary<int, Vector3>();
        turnExecutor = GetComponent<TurnExecutor>();
        characterProgression = GetComponent<CharacterProgression>();
        previousPosition = Vector3.zero;
        actorsInFov = new List<Actor>();
        cachedTransform = transform;
    }

    /// <summary>
    /// Runs after Awake so the puppet's animator is ready; if no clip matches attackedClipName the
    /// duration stays 0.
    /// </summary>
    void Start()
    {
        // find out attacking animation duration
        attackedAnimationDuration = 0f;
        AnimationClip[] clips = puppet.animator.runtimeAnimatorController.animationClips;
        foreach (AnimationClip clip in clips)
        {
            if (clip.name.Equals(attackedClipName))
            {
                attackedAnimationDuration = clip.length;
                break;
            }
        }
    }

    /// <summary>
    /// Restores state from a save; game must be set first because later steps and components read
    /// it.
    /// </summary>
    public void Restore(Game game, Snapshot snapshot)
    {
        this.game = game;
        actorIndex = snapshot.actorIndex;
        energy.Restore(snapshot.energy);
        stats.Restore(snapshot.stats);
        facingRight = snapshot.facingRight;
        if (!facingRight)
        {
            // The puppet scale starts at (1,1,1), so only a left-facing restore needs the flip.
            puppet.transform.localScale = new Vector3(-1, 1, 1);
        }

        Dictionary<string, object> dictionary = snapshot.dictionary;
        IPersistent[] components = GetComponentsInChildren<IPersistent>();

        // if game restarts basic attributes must be back to the beginning
        if (cachedTransform.localPosition == Vector3.zero)
        {
            cachedTransform.localPosition = new Vector3(snapshot.x, snapshot.y, 0);
        }

        foreach (IPersistent component in components)
        {
            component.LoadFromDictionary(dictionary);
        }

        // The z value defaults to 0 because only x and y were saved.
        previousPosition = new Vector3(snapshot.prevX, snapshot.prevY);
    }

    // mostly called in level init routine, e.g. by LevelLoader
    // position serves as a flag if Actor is a part of deserialized level, if so then local position was already set
    public virtual void InitOnLevel(Game game, Level level, Vector3 position)
    {
        this.game = game;

        // The position must be set before AddActor and the visibility check, which both read it.
        cachedTransform.localPosition = position;
        fov.SetMap(level.mapLayer);
        level.AddActor(this);

        // set visible or invisible immediately if the player's monster is present on this level
        if (game.playerMonster != null && level.HasActor(game.playerMonster))
        {
            // The float position is cast to int to index the FOV grid, which is stored as [y, x].
            var x = (int)position.x;
            var y = (int)position.y;
            // A tile is in view when its fovMap value equals that FOV's own id, so the grid never
            // needs clearing between updates.
            visibility.OnFovUpdate(game.playerMonster.fov.fovMap[y, x] == game.playerMonster.fov.id);
        }
    }

    public string GetName()
    {
        return brain.GetName();
    }

    public IAction GetAction()
    {
        IAction action = brain.GetAction();
        if (action != null)
        {
            action.Bind(this);
        }

        return action;
    }

    // if the position is within map boundary, and the position is not a wall, an empty space, or a water
    // then this actor can occupy this position with the help of its traversability bonuses, e.g. greenStuff 
    public bool CanOccupy(Vector2 pos)
    {
        if (pos.x < 0)
        {
            return false;
        }

        if (pos.x >= game.level.width)
        {
            return false;
        }

        if (pos.y < 0)
        {
            return false;
        }

        if (pos.y >= game.level.height)
        {
            return false;
        }

        var tileMeta = game.level.mapLayer[(int)pos.y, (int)pos.x];
        if (tileMeta == null)
        {
            return false;
        }

        // A plain traversable tile always counts; greenStuff and wall tiles count only when the
        // actor has the matching traversability flag.
        return tileMeta.traversable || (tileMeta.greenStuff && traversability.greenStuff) || (tileMeta.wall && traversability.outerWalls);
    }

    public void SetPosition(Vector3 newPosition, bool regeneratePaths)
    {
        if (cachedTransform == null)
        {
            return;
        }

        // previousPosition must be read before MoveActor, because the level moves the actor away
        // from that old position.
        previousPosition = cachedTransform.localPosition;

        game.level.MoveActor(previousPosition, newPosition, regeneratePaths);

        // Receivers of OnPositionChanged are handed the old position, not the new one.
        SendMessage("OnPositionChanged", previousPosition);
    }

    /// <summary>
    /// A dx of zero changes nothing, so a purely vertical move keeps the current facing.
    /// </summary>
    public void OnFacingDirectionChanged(float dx)
    {
        if (dx > 0f && !facingRight)
        {
            facingRight = true;
            puppet.transform.localScale = new Vector3(1, 1, 1);
        }
        else if (dx < 0f && facingRight)
        {
            facingRight = false;
            puppet.transform.localScale = new Vector3(-1, 1, 1);
        }
    }

    /// <summary>
    /// Reuses one list on every call; callers get that same list back and it is cleared on the next
    /// call.
    /// </summary>
    public List<Actor> ActorsInFov()
    {
        actorsInFov.Clear();

        List<Actor> actors = game.level.GetActors();
        foreach (Actor actor in actors)
        {
            if (this == actor)
            {
                continue;
            }

            var x = (int)actor.transform.localPosition.x;
            var y = (int)actor.transform.localPosition.y;
            // The same id test as in InitOnLevel: only actors standing on tiles this actor can see
            // are added.
            if (fov.fovMap[y, x] == fov.id)
            {
                actorsInFov.Add(actor);
            }
        }

        return actorsInFov;
    }

    public bool CanSeeEffect(int effectIndex)
    {
        foreach (EffectPile pile in game.level.GetEffects())
        {
            if (fov.fovMap[pile.y, pile.x] == fov.id && pile.Contains(effectIndex))
            {
                return true;
            }
        }

        return false;
    }

    public List<Pile> ItemsInFov()
    {
        List<Pile> result = new List<Pile>();

        List<Pile> piles = game.level.GetItems();
        foreach (Pile pile in piles)
        {
            if (fov.fovMap[pile.y, pile.x] == fov.id)
            {
                result.Add(pile);
            }
        }

        return result;
    }

    /// <summary>
    /// Returns true when a visible hostile is in view, recording its position. Otherwise a
    /// non-player also counts hostiles it still remembers after the memory is pruned.
    /// </summary>
    public bool CanSeeHostiles()
    {
        bool result = false;

        foreach (Actor actor in ActorsInFov())
        {
            // A relation value of 0 is treated as hostile here and in VisibleHostiles.
            if (actor.visibility.visible && Constants.FACTIONS_RELATIONS[Team, actor.Team] == 0) // hostile
            {
                result = true;
                enemiesInMemory[actor.actorIndex] = actor.transform.localPosition;
            }
        }

        if (!result && !brain.IsPlayer() && enemiesInMemory.Count > 0)
        {
            // Relies on actorsInFov, which was just filled by ActorsInFov() in the loop above.
            UpdateMemorizedHostiles(actorsInFov);
            result = enemiesInMemory.Count > 0;
        }

        return result;
    }

    public void ClearMemory()
    {
        enemiesInMemory.Clear();
    }

    /// <summary>
    /// Drops a remembered index when that actor is out of view or now has relation 2 with this
    /// team. A second pass drops entries whose remembered tile now holds no actor.
    /// </summary>
    private void UpdateMemorizedHostiles(List<Actor> actorsInFov)
    {
        // check current memory
        // if a monster previously recorded position is already reached and that monster is not present on this map
        // or the monster is now considered to be on the same team, remove it from memory
        List<int> toRemove = new List<int>();
        Actor a;
        foreach (int enemy in enemiesInMemory.Keys)
        {
            a = game.level.GetActorByIndex(enemy);
            if (!actorsInFov.Contains(a) || Constants.FACTIONS_RELATIONS[Team, a.Team] == Constants.ALLIANCE)
            {
                toRemove.Add(enemy);
            }
        }

        foreach (KeyValuePair<int, Vector3> kvPair in enemiesInMemory)
        {
            if (!toRemove.Contains(kvPair.Key) && game.level.ActorAt(kvPair.Value) == null)
            {
                toRemove.Add(kvPair.Key);
            }
        }

        foreach (int key in toRemove)
        {
            enemiesInMemory.Remove(key);
        }
    }

    /// <summary>
    /// Fills the caller's list with visible hostiles, or with every remembered hostile if none are
    /// visible, then sorts it nearest first.
    /// </summary>
    public void VisibleHostiles(List<Actor> visibleHostiles)
    {
        visibleHostiles.Clear();

        foreach (Actor actor in ActorsInFov())
        {
            if (actor.visibility.visible && Constants.FACTIONS_RELATIONS[Team, actor.Team] == 0)
            {
                visibleHostiles.Add(actor);
                enemiesInMemory[actor.actorIndex] = actor.transform.localPosition;
            }
        }

        if (visibleHostiles.Count == 0 && !brain.IsPlayer() && enemiesInMemory.Count > 0)
        {
            UpdateMemorizedHostiles(actorsInFov);

            foreach (int enemy in enemiesInMemory.Keys)
            {
                visibleHostiles.Add(game.level.GetActorByIndex(enemy));
            }
        }

        // sort actors - the nearest to the farthest
        visibleHostilesPosition = cachedTransform.localPosition;
        visibleHostiles.Sort((Actor a, Actor b) => 
        {
            // Example: from (0,0), a hostile at (3,4) is 5 away and one at (1,1) about 1.41, so
            // (1,1) comes first.
            return Vector3.Distance(visibleHostilesPosition, a.transform.localPosition).CompareTo(
                Vector3.Distance(visibleHostilesPosition, b.transform.localPosition));
        });
    }

    public Attack.Info AttackAnother(IAction attackAction, int defenderIndex)
    {
        // Damage is rolled once per attack, bonus included, then multiplied; for example a roll of
        // 4 plus bonus 1 with multiplier 2 gives 10.
        Attack attackInfo = new Attack(stats.Damage() * stats.damageMultiplier, stats.ToHit());
        return attackInfo.Perform(attackAction, this, game.level.GetActorByIndex(defenderIndex));
    }

    // wait for the animation to end
    public void SaveAction(AnimatedAction action, string trigger)
    {
        BroadcastMessage("OnSaveAction", SendMessageOptions.DontRequireReceiver);
        savedAnimatedAction = action;
        puppet.SetTrigger(trigger);
    }

    public void PerformSavedAction()
    {
        savedAnimatedAction.OnDelayedPerform();
    }

    public Attack Defend(Attack attack, Actor attacker)
    {
        attack.evasion = stats.Evasion();
        if (attacker != null)
        {
            // Each tile of distance past the first adds one evasion: at distance 3 the bonus is
            // +2, and an adjacent attacker (distance 1) adds nothing.
            attack.evasion += Mathf.FloorToInt(Vector3.Distance(attacker.transform.localPosition, cachedTransform.localPosition)) - 1;
        }

        attack.armour = stats.Armour();
        // Components may change evasion or armour on the same Attack object before it is returned.
        BroadcastMessage("OnDefend", attack, SendMessageOptions.DontRequireReceiver); // OnDefend defined in components
        return attack;
    }

    public void TakeDamage(IAction action, Actor attacker, int damage, Attack.DamageType damageType, Attack.DamageSource damageSource)
    {
        var attack = Attack.Info.Hit(damage, damageType, damageSource);
        TakeDamage(action, attacker, attack);
    }

    public void TakeDamage(IAction action, Actor attacker, int damage, Attack.DamageType damageType)
    {
        var attack = Attack.Info.Hit(damage, damageType, Attack.DamageSource.EnemyDamage);
        TakeDamage(action, attacker, attack);
    }

    public void TakeDamage(IAction action, Actor attacker, int damage)
    {
        var attack = Attack.Info.Hit(damage, Attack.DamageType.Physical, Attack.DamageSource.EnemyDamage);
        TakeDamage(action, attacker, attack);
    }

    // entry from Attack class, only this function performs damage animation
    // after Attack.Perform damage output can be modified by abilities, e.g., PowerDamage, Leech
    public void TakeDamage(IAction action, Actor attacker, Attack.Info attackInfo)
    {
        // make a temporary copy of damage, because it may get cleared before passed to an event
        var attackDamage = attackInfo.damage;

        // last modifications before taking damage
        BroadcastMessage("OnBeforeTakeDamage", new Dictionary<string, object>
        {
            {"attacker", attacker},
            {"attackInfo", attackInfo}
        },
        SendMessageOptions.DontRequireReceiver);

        // this actor damaged another
        // e.g., prevent damage
        if (attacker != null)
        {
            attacker.BroadcastMessage("OnDealtDamage", attackDamage, SendMessageOptions.DontRequireReceiver);
        }

        // temp buffer to pass to an animation event handler
        savedAction = action;
        savedAttacker = attacker;
        // Added rather than assigned so hits that arrive before OnAttackedAnimation are not lost.
        savedDamage += attackInfo.damage;
        savedDamageSource = attackInfo.damageSource;

        // only visible animations will playing so queue up the next
        // if this actor is on the same map as the player, trigger the shoot animation
        // else a time while animation on this actor executes will still advance the game
        // for example, if the player is killing monsters on a different laver at high speed (cast 5 spell per move)
        // then all these enemies killed will be dead at the same time, in one move
        if (visibility.playerVisible)
        {
            puppet.SetTrigger("Attacked");
            EventManager.TriggerEventOneArg("side effect", attackedAnimationDuration);
        }
        else
        {
            // When the player cannot see this actor, the damage is applied at once rather than
            // waiting for an animation.
            OnAttackedAnimation();
        }

        // monsters with a limited amount of time remaining to live:
        // summoned, with a Hitodama attached (use of soul orb), or with a Hoo attached (use of Troublesome sprout)
        // check against savedDamage because it may take a little time before all components aggregate damage, and then this snapshot is taken
        if (status.canDie && stats.hp.currentValue - savedDamage <= 0)
        {
            // A player with a HitodamaDeath or HooDeath component is not flagged dead here.
            if (!brain.IsPlayer() || GetComponent<HitodamaDeath>() == null && GetComponent<HooDeath>() == null)
            {
                status.isDead = true;
            }
        }
    }

    /// <summary>
    /// Applies the accumulated damage, then resets the buffer so the next batch starts from zero.
    /// </summary>
    public virtual void OnAttackedAnimation()
    {
        OnDamaged(savedAction, savedAttacker, savedDamage);
        savedDamage = 0;
    }

    public void OnDamaged(IAction action, Actor attacker, int damage)
    {
        // HP is clamped at 0 by Stat.Change, so overkill never goes negative.
        int hp = stats.hp.Change(-damage);

        if (hp > 0)
        {
            // A survivor forgets its attacker so a later attacker-less death is not credited to
            // it.
            savedAttacker = null;
            return;
        }

        // avoid multiple execution BroadcastMessage
        if (status.canDie)
        {
            if (handledDeath)
            {
                return;
            }

            handledDeath = true;
            Die(savedAttacker);

            if (savedAttacker != null)
            {
                savedAttacker.brain.OnKilled(savedAction, this);
            }
        }
        else
        {
            // restore health if this character not meant to die (NPC, or a dying animation is trigerred)
            // reset current HP to 1
            stats.hp.Change(1);
        }
    }

    public void Die()
    {
        Die(null);
    }

    /// <summary>
    /// The order matters: the brain's drop handlers run while the actor is still on the level, and
    /// the paths are rebuilt after it has been removed.
    /// </summary>
    public void Die(Actor killer)
    {
        status.isDead = true;

        // call the methods on components like ItemDropper, ExpDropper, etc.
        brain.OnDied(killer, savedDamageSource);

        // remove itself from the active list
        game.level.RemoveActor(this);
        
        // redo shortest paths since this actor is now out of the way
        game.level.RegeneratePathsAroundPoint(cachedTransform.localPosition);

        // to remove effects like speed
        SendMessage("Died");

        EventManager.TriggerEventOneArg("died", actorIndex);
    }

    /// <summary>
    /// The old brain is destroyed before the new one is assigned, and the turn executor rescans so
    /// it picks up the new brain's components.
    /// </summary>
    public void SwitchBrains(IBrain newBrain)
    {
        Destroy((MonoBehaviour)brain);
        brain = newBrain;
        turnExecutor.ScanComponents();
    }

    // either look for another action or 
    // call post action events (attacks, eating, etc.)
    // call status effect, e.g. paralisys, sleeping, poisoning
    public bool FinishTurn(IAction action)
    {
        // A destroyed actor reports its turn as finished.
        if (cachedTransform == null)
        {
            return true;
        }

        // In the original game when a character has acted it gets its energy set to 0.
        // It is fine in roguelikes that just iterate over all the actors and let them take one turn.
        // However, in this game due to implementaion constrains (an action may take an unknown amount of time)
        // an Actor may take several turns in a row. Therefore every post action should check if an actor has
        // enough energy to take the action, not simply equal to 0 as in the original game.
        // Another problem was when the only actors present were non human playable monsters and the player one.
        // It was easier just to let the player take more than one turn if its speed is greater by some factor.
        var finished = true;
        energy.Spend(action.Cost());
        if (energy.CanTakeTurn())
        {
            finished = false;
        }
        else if (!status.isDead) //  if a actor is dead its lights must not be changed
        {
            // End-of-turn effects from the level run only once this actor's energy has run out.
            game.level.ApplyEffects(this);

            // could just have died from poison
            if (status.isDead && stats.hp.currentValue > 0)
            {
                status.isDead = false;
            }

            if (!status.isDead)
            {
                turnExecutor.ExecuteTurn(this);
            }
        }

        return finished;
    }

    public Decor AddDecor(GameObject decorPrefab)
    {
        // The decor is parented to the puppet, so it moves, flips and is destroyed along with the
        // actor.
        decor = DecorIndex.MakeDecor(decorPrefab, cachedTransform.position);
        decor.actorStuff = true;
        game.level.AddDecor(decor, false); // actor decor always has zero delayTime
        
        // The new decor copies the current facing here; later flips of the puppet's scale carry
        // over to it through the parenting.
        if (!facingRight) // fix sprite direction
        {
            decor.transform.localScale = new Vector3(-1, 1, 1);
        }

        // set parent to puppet, so that destory actor affect decor as well
        decor.transform.SetParent(puppet.transform);

        if (status.isInvisible)
        {
            // An invisible player's decor is tinted, while an invisible non-player's decor is
            // hidden completely.
            if (brain.IsPlayer())
            {
                decor.spriteRenderer.color = Invisible.INVISIBLE_COLOR;
            }
            else
            {
                decor.spriteRenderer.enabled = false;
            }
        }

        return decor;
    }

    public Snapshot TakeSnapshot()
    {
        return new Snapshot(this);
    }

    /// <summary>
    /// Serializable save record of the actor; components add their own state through IPersistent
    /// into the dictionary.
    /// </summary>
    [Serializable]
    public class Snapshot
    {
        public int actorIndex;
        public int yokaiIndex;

        // do not deserialize a Vector3
        public float x;
        public float y;

        public Energy.Snapshot energy;
        public Attributes.Snapshot stats;
        public bool facingRight;
        public Dictionary<string, object> dictionary;

        // ignore if not present
        [OptionalField]
        public float prevX;

        [OptionalField]
        public float prevY;

        public Snapshot(Actor actor)
        {
            actorIndex = actor.actorIndex;
            yokaiIndex = actor.yokaiIndex;
            x = actor.cachedTransform.localPosition.x;
            y = actor.cachedTransform.localPosition.y;
            stats = actor.stats.TakeSnapshot();
            energy = actor.energy.TakeSnapshot();
            facingRight = actor.facingRight;
            dictionary = new Dictionary<string, object>();

            var components = actor.GetComponentsInChildren<IPersistent>();
            foreach (IPersistent component in components)
            {
                component.SaveToDictionary(dictionary);
            }

            prevX = actor.previousPosition.x;
            prevY = actor.previousPosition.y;
        }
    }
}
