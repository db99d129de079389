/*
 * Wraps an ability action that is chosen at run time and runs it through a transformation of the
 * actor's puppet. UnlockAbility copies the chosen ability's sprite and stats onto this object. It
 * also instantiates that ability's animated action as a hidden child and sets status or
 * traversability flags on the owning actor according to the action's exact type. Perform is a
 * three-step state machine: when the actor is in view it fires the transformation trigger and
 * blocks for the clip's length, then runs the wrapped action with the puppet's animator controller
 * swapped, and finally restores the original controller. Init, Bind, Perform and GetHiddenAction
 * all use the wrapped action, so UnlockAbility (called directly, through Copy or through Load) has
 * to run before them.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class HiddenAbility : AbilityAction {
    public Ability[] abilities;
    public RuntimeAnimatorController[] animationControllers;

    /// <summary>
    /// Perform moves through these states in order, 0 then 1 then 2, and Init puts it back to 0.
    /// </summary>
    private const int   STATE_SHAPESHIFTING       = 0;
    private const int   STATE_PERFORMING_ACTION   = 1;
    private const int   STATE_SHAPESHIFTING_BACK  = 2;

    /// <summary>
    /// TRIGGER starts the transformation on the puppet, and the length of the clip named CLIP_NAME
    /// sets how long that step blocks.
    /// </summary>
    private const string TRIGGER   = "Ability1";
    private const string CLIP_NAME = "Bakeru";

    private AbilityAction           abilityAction;
    private int                     state;
    private ActionResult            savedResult;
    private Puppet                  puppet;
    private Animator                puppetAnimator;
    private RuntimeAnimatorController  originalAnimatorController;
    private RuntimeAnimatorController  unlockedAnimatorController;
    /// <summary>
    /// Static, so it is shared by all instances: the first Start that finds the clip sets it, and
    /// it stays 0 if no clip has that name.
    /// </summary>
    private static float            bakeruDuration;

    /// <summary>
    /// A value of -1 means nothing is unlocked; IsUnlocked and Load both test for an index of at
    /// least 0.
    /// </summary>
    private int unlockedAbilityIndex = -1;

    private void Start() {
        puppet = transform.parent.GetComponentInChildren<Puppet>();
        puppetAnimator = puppet.GetComponent<Animator>();

        // Only runs while the shared duration is still 0. For example, a 0.6 s clip gives 0.65 s
        // of blocking.
        if (bakeruDuration == 0) {
            AnimationClip[] animationClips = puppetAnimator.runtimeAnimatorController.animationClips; 
            foreach (AnimationClip clip in animationClips) {
                if (clip.name.Equals(CLIP_NAME)) {
                    bakeruDuration = clip.length + 0.05f;
                    break;
                }
            }
        }

        // Stored so the third state can put the puppet back after state 1 swaps in the unlocked
        // controller.
        originalAnimatorController = puppetAnimator.runtimeAnimatorController;
    }

    public override void Init(params object[] args) {
        // Init is delegated to the wrapped action, and this object then takes over that action's
        // action object, so abilityAction must already exist.
        abilityAction.Init(args);
        action = abilityAction.action;
        state = STATE_SHAPESHIFTING;
    }

    public AbilityAction GetHiddenAction() {
        return abilityAction;
    }

    public override ActionResult Perform(List<IAction> actions, GameResult gameResult) {
        if (state == STATE_SHAPESHIFTING) {
            // CanPerform is checked before any animation starts, so a failure never plays the
            // transformation.
            if (!abilityAction.CanPerform(action.actor)) {
                return ActionResult.FAILURE;
            }
            // When the actor is out of view, the transformation and the controller swap are
            // skipped: the wrapped result is returned directly and the state stays at 0.
            if (action.actor.visibility.inFov) {
                if (puppet == null) {
                    puppet = transform.parent.GetComponentInChildren<Puppet>();
                }
                puppet.SetTrigger(TRIGGER);
                // Blocks for the clip length so the transformation can play out. The NOT_DONE
                // result means the next call enters state 1.
                gameResult.blockingTime = bakeruDuration;
                state = STATE_PERFORMING_ACTION;
                return ActionResult.NOT_DONE;
            }
            else {
                return abilityAction.Perform(actions, gameResult);
            }
        }
        else if (state == STATE_PERFORMING_ACTION) {
            if (puppetAnimator == null) {
                return ActionResult.FAILURE;
            }
            // The puppet animates with the unlocked controller while the wrapped action runs.
            puppetAnimator.runtimeAnimatorController = unlockedAnimatorController;
            savedResult = abilityAction.Perform(actions, gameResult);
            // A finished result is held in savedResult and returned only after state 2 restores
            // the controller. An unfinished result is passed straight back and the state stays at
            // 1.
            if (savedResult.done) {
                state = STATE_SHAPESHIFTING_BACK;
                return ActionResult.NOT_DONE;
            }
            else {
                return savedResult;
            }
        }
        else {
            // If the animator is missing, nothing is restored and no blocking time is set, but the
            // saved result is still returned.
            if (puppetAnimator != null) {
                puppetAnimator.runtimeAnimatorController = originalAnimatorController;
                gameResult.blockingTime = 0.1f;
            }
            return savedResult;
        }
    }

    public override void Bind(Actor actor) {
        abilityAction.Bind(actor);  
    }

    /// <summary>
    /// Draws random indices and rejects repeats until three distinct ones are collected, so it
    /// needs at least three entries in abilities to finish; the result keeps the order in which
    /// they were drawn.
    /// </summary>
    public int[] RandomIndices() {
        List<int> indices = new List<int>();
        while(indices.Count < 3) {
            int randomIndex = UnityEngine.Random.Range(0, abilities.Length);
            if (!indices.Contains(randomIndex)) {
                indices.Add(randomIndex);
            }
        }
        return indices.ToArray();
    }

    public void UnlockAbility(int index) {
        unlockedAbilityIndex = index;
        AbilityIndex.AbilityInfo abilityInfo = AbilityIndex.GetAbilityInfo(index);
        Ability ability = abilityInfo.animatedAction.GetComponent<Ability>();
        GetComponent<SpriteRenderer>().sprite = ability.GetComponent<SpriteRenderer>().sprite;
        
        // Copy overwrites the Ability fields, so level and activeCooldown are read before it and
        // written back after it.
        Ability thisAbility = GetComponent<Ability>();
        int level = thisAbility.level;
        int cooldown = thisAbility.activeCooldown;
        thisAbility.Copy(ability);
        thisAbility.level = level;
        thisAbility.activeCooldown = cooldown;

        abilityAction = GameObject.Instantiate<AnimatedAction>(abilityInfo.animatedAction, Vector3.zero, Quaternion.identity).GetComponent<AbilityAction>();
        abilityAction.transform.SetParent(transform);
        abilityAction.actionIndex = actionIndex;
        // Keeps the last decimal digit of index: index 23 gives 23 - 20 = 3, so the trigger
        // becomes "Ability3".
        int abilityNumber = index - (index/10) * 10;
        abilityAction.SetTrigger("Ability" + abilityNumber);
        // The wrapped action is pointed at this object's Ability and action pool, so it runs with
        // the copied stats.
        abilityAction.ability = thisAbility;
        abilityAction.actionPool = actionPool;

        // The wrapped object gets the unlocked controller on a disabled Animator and its sprite
        // renderer is turned off, so only the puppet shows anything.
        unlockedAnimatorController = abilityInfo.yokaiPrefab.GetComponentInChildren<Animator>().runtimeAnimatorController;
        Animator animator = abilityAction.gameObject.AddComponent<Animator>();
        animator.enabled = false;
        animator.runtimeAnimatorController = unlockedAnimatorController;
        abilityAction.GetComponent<SpriteRenderer>().enabled = false;

        // Matches exact types only, so subclasses do not count. The flags go on the actor that
        // owns actionPool and are only ever set here, never cleared.
        Type abilityType = abilityAction.GetType();
        if (abilityType == typeof(SpinWebAnimated) || abilityType == typeof(EnchantedThreadAnimated)) {
            actionPool.GetComponent<Actor>().status.isImmuneToSpiderWeb = true;
        }
        else if (abilityType == typeof(EmesisAnimated)) {
            actionPool.GetComponent<Actor>().status.isImmuneToAcid = true;
        }
        else if (abilityType == typeof(WinterAnimated) || abilityType == typeof(VaporizeAnimated)) {
            actionPool.GetComponent<Actor>().status.isImmuneToSnow = true;
        }
        else if (abilityType == typeof(SoftGrassAnimated)) {
            ActorStatus status = actionPool.GetComponent<Actor>().status;
            status.hasGrassAffinity = true;
            status.isGreenFingered = true;
        }
        else if (abilityType == typeof(SpikyShrubsAnimated)) {
            ActorStatus status = actionPool.GetComponent<Actor>().status;
            status.hasShrubsAffinity = true;
            status.isGreenFingered = true;
        }
        else if (abilityType == typeof(MitosisAnimated)) {
            ActorStatus status = actionPool.GetComponent<Actor>().status;
            status.hasShrubsAffinity = true;
        }
        else if (abilityType == typeof(ToweringTreesAnimated)) {
            actionPool.GetComponent<Actor>().traversability.greenStuff = true;
        }
        else if (abilityType == typeof(BurrowAnimated)) {
            actionPool.GetComponent<Actor>().status.isGraveDigger = true;
        }
    }

    public bool IsUnlocked() {
        return unlockedAbilityIndex >= 0;
    }

    public int GetAbilityIndex() {
        return unlockedAbilityIndex;
    }

    /// <summary>
    /// The level is copied first, and the unlock happens only when that level is at least 0; other
    /// must be a HiddenAbility because of the cast.
    /// </summary>
    public override void Copy(AbilityAction other) {
        ability.level = other.ability.level;
        if (ability.level >= 0) {
            UnlockAbility(((HiddenAbility)other).unlockedAbilityIndex);
        }
    }

    public override void Save(Dictionary<string, object> dict) {
        base.Save(dict);
        // The key is built from animationTrigger, so Load finds it only when the trigger matches.
        // Dictionary.Add throws if the key is already present.
        dict.Add(animationTrigger + "_unlockedIndex", unlockedAbilityIndex);
    }

    public override void Load(Dictionary<string, object> dict) {
        base.Load(dict);
        // The key must be present and must hold a boxed int; a negative value leaves the ability
        // locked.
        int abilityIndex = (int)dict[animationTrigger + "_unlockedIndex"];
        if (abilityIndex >= 0) {
            UnlockAbility(abilityIndex);
        }
    }
}
