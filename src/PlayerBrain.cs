/*
 * Runs the player's actor in a turn-based game. The turn loop asks GetAction for the next move,
 * and that move comes from one of three places: an action queued by SetNextAction, an autopilot
 * finite state machine, or an "uncontrollable" state handler installed by SetFsmState, such as
 * click-to-travel or press-to-rest. Input arrives through EventManager listeners that OnEnable
 * subscribes and OnDisable removes. Moves and item changes rebuild the lists of nearby and ground
 * things sent to the interface. Kills, damage and consumption feed per-turn counters that
 * TurnAction folds into the Stats object from SetUpStats and then resets. Snapshot and Restore
 * carry score, points, name and possession index.
 */
using System;
using System.Collections;
using System.Collections.Generic;


using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using System.Runtime.Serialization;




/// <summary>
/// Implements IBrain for the player and TurnExecutor.ITurnListener. The fields after the public
/// ones are mostly scratch storage that methods overwrite on each call instead of declaring locals.
/// </summary>
public class PlayerBrain : MonoBehaviour, IBrain, TurnExecutor.ITurnListener
{
   /// <summary>
   /// Raised by one per counted kill and per consumed item, and by 25 per OnNextRank call; copied
   /// by Sync, Snapshot and Restore.
   /// </summary>
   public int score;

   /// <summary>
   /// Set by the "player name" event, Sync and Restore; Restore falls back to the yokai entry's
   /// name when the snapshot's name is null or empty.
   /// </summary>
   public string givenName;

   /// <summary>
   /// Incremented by OnNextRank and decremented by each upgrade or unlock; every change is
   /// rebroadcast as "ability points".
   /// </summary>
   public int abilityPoints;

   /// <summary>
   /// When true and no uncontrollable state is active, GetAction takes moves from
   /// GetAutopilotAction, and NeedsInput reports false apart from one level case.
   /// </summary>
   public bool isAutopilotOn;

   /// <summary>
   /// Mirror of autopilot.currentState, refreshed in Awake and at the end of every
   /// GetAutopilotAction.
   /// </summary>
   public string autopilotStateCode;

   [HideInInspector]
   public ActionPool actionPool;

   /// <summary>
   /// Set by UseAbilityListener before it starts an ability, so a repeated request is dropped;
   /// inside this class it returns to false only in Awake and when the chosen ability is missing or
   /// has a negative level.
   /// </summary>
   [HideInInspector]
   public bool ignoringInput;

   /// <summary>
   /// Ending text, built by OnDied or received through the "last comment" event.
   /// </summary>
   [HideInInspector]
   public string comment;




   Actor actor;

   /// <summary>
   /// One-shot move; each read in GetAction or GetAutopilotAction clears it, so a queued move is
   /// used once.
   /// </summary>
   IAction nextAction;

   Inventory inventory;

   /// <summary>
   /// While non-null it overrides both queued input and autopilot. SetFsmState sets it;
   /// CancelUncontrollableState clears it on a kill, when ProcessTurn reports it finished, on
   /// right-click during travel, and on mouse-up during rest.
   /// </summary>
   IStateHandler uncontrollableState;

   Stats stats;

   /// <summary>
   /// Per-turn tallies, reset to zero at the end of TurnAction after their maxima are stored.
   /// </summary>
   int damageDealtThisTurn;

   /// <summary>
   /// Seeded from stats in SetUpStats and written back to stats whenever it grows past the stored
   /// total.
   /// </summary>
   int totalKills;

   int creaturesKilledThisTurn;

   FSM autopilot;

   /// <summary>
   /// Creates a fresh handler per state code. Every state the FSM can reach must have a key here,
   /// or the lookup in GetAutopilotAction throws KeyNotFoundException.
   /// </summary>
   Dictionary<string, Func<IStateHandler>> stateLookup;

   IStateHandler state;

   List<Actor> visibleHostiles = new List<Actor>();

   /// <summary>
   /// Vector3.zero doubles as "nothing pending"; GetAction or GetAutopilotAction hands a non-zero
   /// value to the active handler once and then resets it.
   /// </summary>
   Vector3 regeneratePosition;

   /// <summary>
   /// Set by OnPositionChanged, consumed by the active handler's OnPositionChanged on the next
   /// turn, and cleared by SetFsmState.
   /// </summary>
   bool updatePosition;

   Visibility visibility;

   public MonsterBrain monsterBrain;




   /// <summary>
   /// Refreshed at the start of InteractionUpdateListener; CancelUncontrollableState reads it only
   /// after calling that method.
   /// </summary>
   Level level;

   Transform cachedTransform;

   Vector3 position;

   List<Thing> things;

   Stairs stairs;

   Door door;

   Pile pile;

   EffectPile effectPile;

   List<Item> items;

   Dictionary<string, object> dictionary;

   Vec2d nearbyPosition;

   Vec2d position2d;

   AnimatedAction action;

   /// <summary>
   /// Border cells from FOV.SquareBorder; column 0 holds x and column 1 holds y, so the map is
   /// indexed as mapLayer[y, x].
   /// </summary>
   int[,] area;

   Vector3 cursorPosition;

   Vector3 prevCursorPosition;

   Vec2d clickedPosition;

   int clicks;

   PointerEventData pointerEventData;




   public int Priority
   {
      get { return 500; }
   }

   /// <summary>
   /// GetComponent&lt;Actor&gt; must succeed, because its transform is cached immediately.
   /// </summary>
   void Awake()
   {
      this.actor = GetComponent<Actor>();
      this.cachedTransform = this.actor.transform;
      this.actionPool = GetComponent<ActionPool>();
      this.inventory = GetComponent<Inventory>();
      this.ignoringInput = false;
      this.score = 0;

      // Starts in playerWandering. Spotting a target moves it to attacking, and losing that target
      // leads to searching. From searching, finding the target again returns to attacking and
      // forgetting it returns to wandering. Attacking has no direct edge back to wandering.
      this.autopilot = new FSM("playerWandering", new Dictionary<FSM.StateTransition, string>
      {
         { new FSM.StateTransition("playerWandering", "targetFound"), "attacking" },
         { new FSM.StateTransition("attacking", "targetLost"), "searching" },
         { new FSM.StateTransition("searching", "targetFound"), "attacking" },
         { new FSM.StateTransition("searching", "targetForgotten"), "playerWandering" }
      });

      this.stateLookup = new Dictionary<string, Func<IStateHandler>>
      {
         { "playerWandering", delegate() { return new PlayerWandering(); } },
         { "attacking", delegate() { return new Attacking(); } },
         { "searching", delegate() { return new Searching(); } },
      };

      // Builds the handler for the start state, so state is never null after Awake.
      this.state = this.stateLookup[this.autopilot.currentState].Invoke();
      this.autopilotStateCode = this.autopilot.currentState;

      this.regeneratePosition = Vector3.zero;
      this.updatePosition = false;
      this.visibility = GetComponent<Visibility>();

      this.things = new List<Thing>();
   }

   /// <summary>
   /// Each subscription here has a matching removal in OnDisable; any new one must be added to
   /// both. "mouse up" and "mouse exit" share one handler.
   /// </summary>
   void OnEnable()
   {
      EventManager.StartListeningNoArgs("interactions update", InteractionUpdateListener);
      EventManager.StartListeningNoArgs("inventory update", InventoryUpdateListener);
      EventManager.StartListeningOneArg("use ability", UseAbilityListener);
      EventManager.StartListening("last comment", LastCommentListener);
      EventManager.StartListeningOneArg("ability upgrade", OnAbilityUpgrade);
      EventManager.StartListening("ability unlock", OnAbilityUnlock);
      EventManager.StartListeningNoArgs("show powers", ShowPowers);
      EventManager.StartListeningOneArg("examine", Examine);
      EventManager.StartListening("player name", NameListener);
      EventManager.StartListeningNoArgs("trigger ability update", AbilityUpdateListener);
      EventManager.StartListeningNoArgs("trigger mp update", SpUpdateListener);
      EventManager.StartListeningOneArg("mouse move", MouseMoveListener);
      EventManager.StartListeningOneArg("mouse down", MouseDownListener);
      EventManager.StartListeningOneArg("mouse longpress", MouseLongpressListener);
      EventManager.StartListeningOneArg("mouse up", MouseUpExitListener);
      EventManager.StartListeningOneArg("mouse exit", MouseUpExitListener);
   }

   void OnDisable()
   {
      EventManager.StopListeningNoArgs("interactions update", InteractionUpdateListener);
      EventManager.StopListeningNoArgs("inventory update", InventoryUpdateListener);
      EventManager.StopListeningOneArg("use ability", UseAbilityListener);
      EventManager.StopListening("last comment", LastCommentListener);
      EventManager.StopListeningOneArg("ability upgrade", OnAbilityUpgrade);
      EventManager.StopListening("ability unlock", OnAbilityUnlock);
      EventManager.StopListeningNoArgs("show powers", ShowPowers);
      EventManager.StopListeningOneArg("examine", Examine);
      EventManager.StopListening("player name", NameListener);
      EventManager.StopListeningNoArgs("trigger ability update", AbilityUpdateListener);
      EventManager.StopListeningNoArgs("trigger mp update", SpUpdateListener);
      EventManager.StopListeningOneArg("mouse move", MouseMoveListener);
      EventManager.StopListeningOneArg("mouse down", MouseDownListener);
      EventManager.StopListeningOneArg("mouse longpress", MouseLongpressListener);
      EventManager.StopListeningOneArg("mouse up", MouseUpExitListener);
      EventManager.StopListeningOneArg("mouse exit", MouseUpExitListener);
   }

   /// <summary>
   /// Only victims whose yokai entry has countsAsKill raise counters and score. Any kill, counted
   /// or not, ends an active uncontrollable state and returns control.
   /// </summary>
   public void OnKilled(IAction action, Actor victim)
   {
      if (YokaiIndex.yokai[victim.yokaiIndex].countsAsKill)
      {
         this.creaturesKilledThisTurn++;
         this.totalKills++;
         this.stats.BumpUpCounter(this.stats.creaturesVanquished, victim.yokaiIndex);
         this.score++;
      }

      if (this.uncontrollableState != null)
      {
         this.CancelUncontrollableState();
      }
   }

   /// <summary>
   /// Food, powders and corpses are tallied per item index, while alcohol only raises one total.
   /// Every call adds one to score, whatever the category.
   /// </summary>
   public void OnConsumed(int itemIndex)
   {
      int categoryCode = ItemIndex.CategoryCode(itemIndex);

      if (categoryCode == ItemIndex.FOOD_CATEGORY)
      {
         this.stats.BumpUpCounter(this.stats.foodConsumed, itemIndex);
      }
      else if (categoryCode == ItemIndex.POWDERS_CATEGORY)
      {
         this.stats.BumpUpCounter(this.stats.powdersConsumed, itemIndex);
      }
      else if (categoryCode == ItemIndex.CORPSES_CATEGORY)
      {
         this.stats.BumpUpCounter(this.stats.corpsesConsumed, itemIndex);
      }
      else if (categoryCode == ItemIndex.ALCOHOL_CATEGORY)
      {
         this.stats.sakeEnjoyed++;
      }

      this.score++;
   }

   public bool IsPlayer()
   {
      return true;
   }

   /// <summary>
   /// Refreshes the interaction panels with visibility marked dirty, hides the info panel, and
   /// flags the active handler to re-evaluate the new position on its next turn.
   /// </summary>
   public void OnPositionChanged(Vector3 previousPosition)
   {
      this.InteractionUpdateListener(true);
      EventManager.TriggerEventOneArg("hide info", true);
      this.updatePosition = true;
   }

   public void SetUpStats(Stats stats)
   {
      this.stats = stats;
      this.totalKills = stats.totalKills;
   }

   public void OnDealtDamage(int damage)
   {
      this.damageDealtThisTurn += damage;
   }

   public void OnItemsChanged()
   {
      this.InteractionUpdateListener(true);
   }

   /// <summary>
   /// Parameterless form for EventManager; it always dirties visibility.
   /// </summary>
   void InteractionUpdateListener()
   {
      this.InteractionUpdateListener(true);
   }

   /// <summary>
   /// Sends two events. "interactions update" carries the stairs on the actor's tile, plus doors
   /// and bear traps on tiles offset by SquareGrid.DIRS. "ground update" carries the items on the
   /// actor's tile. Both reuse this.things and one pooled dictionary, so a listener that keeps
   /// either beyond the call will see it cleared and refilled.
   /// </summary>
   void InteractionUpdateListener(bool visibilityUpdate)
   {
      this.level = this.actor.game.level;

      if (visibilityUpdate)
      {
         this.level.DirtyVisibility();
      }

      this.position = this.cachedTransform.localPosition;
      this.position2d.FillWith(this.position);

      this.things.Clear();

      // Stairs count only on the actor's own tile, not on neighbouring ones.
      if (this.level.stairsByTile.TryGetValue(this.position2d, out this.stairs))
      {
         this.things.Add(this.stairs.GetComponent<Thing>());
      }

      foreach (Vec2d dir in SquareGrid.DIRS)
      {
         this.nearbyPosition.x = this.position2d.x + dir.x;
         this.nearbyPosition.y = this.position2d.y + dir.y;

         if (this.level.doorsByTile.TryGetValue(this.nearbyPosition, out this.door))
         {
            this.things.Add(this.door.GetComponent<Thing>());
         }

         this.effectPile = this.level.EffectsAt(this.nearbyPosition);

         if (this.effectPile != null)
         {
            foreach (Effect effect in this.effectPile.GetEffects())
            {
               // Bear traps are the only effects offered. A disarmed trap shows the sprite of the
               // beartrap item on that tile when one exists; an armed one shows the effect's own
               // sprite.
               if (effect.index == EffectIndex.BEARTRAP)
               {
                  Thing thing = effect.GetComponent<Thing>();

                  if (((Beartrap)effect).isDisarmed)
                  {
                     // ItemsAt can return null, as the check later in this method shows. Here the
                     // pile is checked before it is used.
                     this.pile = this.level.ItemsAt(this.nearbyPosition);

                     if (this.pile != null)
                     {
                        foreach (Item item in this.pile.GetItems())
                        {
                           if (item.itemIndex == ItemIndex.BEARTRAP)
                           {
                              thing.spriteRenderer = item.spriteRenderer;
                              break;
                           }
                        }
                     }
                  }
                  else
                  {
                     thing.spriteRenderer = effect.GetComponent<SpriteRenderer>();
                  }

                  this.things.Add(thing);
               }
            }
         }
      }

      // Taken from the pool once and cleared before the second event, so both events share one
      // dictionary object.
      this.dictionary = EventManager.GetPooledDictionary();
      this.dictionary.Add("things", this.things);
      EventManager.TriggerEvent("interactions update", this.dictionary);

      this.things.Clear();
      this.pile = this.level.ItemsAt(this.position);

      if (this.pile != null)
      {
         this.items = this.pile.GetItems();

         // Reversed so the pile's last item is listed first; a pile [a, b, c] becomes [c, b, a].
         for (int i = this.items.Count - 1; i >= 0; i--)
         {
            this.things.Add(this.items[i]);
         }
      }

      this.dictionary.Clear();
      this.dictionary.Add("things", this.things);
      this.dictionary.Add("max things", Pile.SIZE);
      // False while travel or rest is running, which lets the interface tell that input is locked.
      this.dictionary.Add("in control", this.uncontrollableState == null);
      EventManager.TriggerEvent("ground update", this.dictionary);
   }

   /// <summary>
   /// Lists the inventory in reverse, as for the ground; unlike InteractionUpdateListener, it
   /// builds a new dictionary on every call.
   /// </summary>
   void InventoryUpdateListener()
   {
      this.items = this.inventory.GetItems();
      this.things.Clear();

      for (int i = this.items.Count - 1; i >= 0; i--)
      {
         this.things.Add(this.items[i]);
      }

      EventManager.TriggerEvent("show inventory", new Dictionary<string, object>
      {
         { "things", this.things },
         { "max things", this.inventory.size },
         { "in control", this.uncontrollableState == null }
      });
   }

   /// <summary>
   /// The payload must be a boxed int, or the cast throws. The index goes unchanged to GetAction
   /// but is reduced by one for GetAbilities; for example, index 1 reads abilities[0].
   /// </summary>
   void UseAbilityListener(object abilityIndexObject)
   {
      if (this.ignoringInput || !this.actor.status.canSpecial)
      {
         return;
      }

      this.ignoringInput = true;
      int abilityIndex = (int)abilityIndexObject;
      this.action = this.actionPool.GetAction(abilityIndex);
      int level = this.actionPool.GetAbilities()[abilityIndex - 1].level;

      // A missing action or a negative ability level releases the input lock and does nothing.
      if (this.action == null || level < 0)
      {
         this.ignoringInput = false;
         return;
      }

      // The action is initialised without a target and passed as the turn's action through "step
      // game".
      this.action.Init(null);
      EventManager.TriggerEventOneArg("step game", this.action);
   }

   /// <summary>
   /// The "comment" key is required, or the indexer throws. The mere presence of "level" adds the
   /// floor: with currentLevelIndex 2 the floor is 3, so Japanese gives "3"+label+comment and other
   /// languages give comment+" "+label+" 3".
   /// </summary>
   void LastCommentListener(Dictionary<string, object> dict)
   {
      this.comment = (string)dict["comment"];

      if (dict.ContainsKey("level"))
      {
         if (Persistence.language == LocalizationManager.JAPANESE)
         {
            this.comment = this.actor.game.currentLevelIndex + 1 + LocalizationManager.instance.GetLocalizedValue("on_floor_label") + this.comment;
         }
         else
         {
            this.comment += " " + LocalizationManager.instance.GetLocalizedValue("on_floor_label") + " " + (this.actor.game.currentLevelIndex + 1);
         }
      }

      // On "game over", both possession-death components found here are flagged disabled before
      // the actor is marked dead and "Died" is sent to this GameObject.
      if (dict.ContainsKey("game over"))
      {
         this.actor.game.GameOver();

         HitodamaDeath hitodamaDeath = GetComponent<HitodamaDeath>();

         if (hitodamaDeath != null)
         {
            hitodamaDeath.isDisabled = true;
         }

         HooDeath hooDeath = GetComponent<HooDeath>();

         if (hooDeath != null)
         {
            hooDeath.isDisabled = true;
         }

         this.actor.status.isDead = true;
         SendMessage("Died");
      }
   }

   /// <summary>
   /// Null clears the queue. Any other action passes through movement checks. Exact type comparison
   /// is used, so subclasses of WalkAction or TransferAction skip these checks.
   /// </summary>
   public void SetNextAction(IAction action)
   {
      if (action == null)
      {
         this.nextAction = action;
         return;
      }

      Type type = action.GetType();

      // Objects may only rest; any other action is dropped and the previously queued one is kept.
      if (this.actor.status.isObject && type != typeof(RestAction))
      {
         return;
      }

      // A rooted actor may still attack by walking into an occupied tile when it can melee.
      // Walking toward an empty tile, or lacking melee, is logged and turned into a rest; a zero
      // offset passes through.
      if (!this.actor.status.canMove && type == typeof(WalkAction))
      {
         WalkAction walkAction = (WalkAction)action;

         if (walkAction.offset != Vector3.zero)
         {
            Actor target = this.actor.game.level.ActorAt(transform.position + walkAction.offset);

            if (target == null || !this.actor.status.canMelee)
            {
               EventManager.TriggerEvent("log", new Dictionary<string, object>
               {
                  { "message", LocalizationManager.instance.GetLocalizedValue("cannot_move") }
               });

               action = RestAction.defaultRest;
            }
         }
      }

      if (!this.actor.status.canMove && type == typeof(TransferAction))
      {
         EventManager.TriggerEvent("log", new Dictionary<string, object>
         {
            { "message", LocalizationManager.instance.GetLocalizedValue("cannot_move") }
         });

         action = RestAction.defaultRest;
      }

      this.nextAction = action;
   }

   public string GetName()
   {
      return LocalizationManager.instance.GetLocalizedValue("player_name");
   }

   /// <summary>
   /// An uncontrollable state comes first, then autopilot, then the queued move.
   /// </summary>
   public IAction GetAction()
   {
      if (this.uncontrollableState == null)
      {
         if (this.isAutopilotOn)
         {
            return GetAutopilotAction();
         }

         IAction action = this.nextAction;
         this.nextAction = null;

         return action;
      }

      // Pending path and position notices go to the handler before ProcessTurn so that it decides
      // with current data.
      if (this.regeneratePosition != Vector3.zero)
      {
         this.uncontrollableState.OnRegeneratePaths(this.actor, this.regeneratePosition);
         this.regeneratePosition = Vector3.zero;
      }

      if (this.updatePosition)
      {
         this.updatePosition = false;
         this.uncontrollableState.OnPositionChanged(this.actor);
      }

      // True means the handler is finished. After the cancel the state is null, so the recursive
      // call goes one level only and returns the autopilot move; otherwise it returns null,
      // because the cancel cleared nextAction.
      if (this.uncontrollableState.ProcessTurn(this.actor, null))
      {
         CancelUncontrollableState();
         return GetAction();
      }

      // Passed through SetNextAction so that the handler's moves obey the same object and rooted
      // rules as player input.
      SetNextAction(this.uncontrollableState.GetAction(this.actionPool));
      IAction finalAction = this.nextAction;
      this.nextAction = null;

      return finalAction;
   }

   /// <summary>
   /// Refreshes the inventory and ground panels so they report "in control" again. The interaction
   /// refresh does not dirty visibility, so the view is recomputed only when something else has
   /// already dirtied the level.
   /// </summary>
   void CancelUncontrollableState()
   {
      this.uncontrollableState = null;
      this.nextAction = null;
      InventoryUpdateListener();
      InteractionUpdateListener(false);

      if (this.level.IsDirty())
      {
         this.level.RefreshVisibility(actor.fov);
      }
   }

   /// <summary>
   /// Recomputes the field of view and gathers visible hostiles first. A queued move still takes
   /// priority over the state machine, though this step has already run.
   /// </summary>
   IAction GetAutopilotAction()
   {
      this.actor.fov.Calculate(this.actor.game.level.mapLayer);
      this.actor.VisibleHostiles(this.visibleHostiles);

      foreach (Actor hostile in this.visibleHostiles)
      {
         Vector3 pos = hostile.transform.position;
         this.area = FOV.SquareBorder((int)pos.x, (int)pos.y, 1);
         bool isCornered = true;

         for (int i = 0, l = this.area.GetLength(0); i < l; i++)
         {
            // A null map cell counts as open, just like a traversable one. A hostile is marked
            // invisible only when every border cell exists and blocks movement.
            if (this.level.mapLayer[this.area[i, 1], this.area[i, 0]] == null || this.level.mapLayer[this.area[i, 1], this.area[i, 0]].traversable)
            {
               isCornered = false;
               break;
            }
         }

         if (isCornered)
         {
            hostile.visibility.visible = false;
         }
      }

      if (this.nextAction != null)
      {
         IAction action = this.nextAction;
         this.nextAction = null;

         return action;
      }

      if (this.regeneratePosition != Vector3.zero)
      {
         this.state.OnRegeneratePaths(this.actor, this.regeneratePosition);
         this.regeneratePosition = Vector3.zero;
      }

      if (this.updatePosition)
      {
         this.updatePosition = false;
         this.state.OnPositionChanged(this.actor);
      }

      // A true return is treated as a state change. The new handler is built for the FSM's current
      // code, initialised with the previous handler, and processed again. This repeats until one
      // handler settles within this same turn; for example, searching may hand over to attacking,
      // which may hand over again.
      if (this.state.ProcessTurn(this.actor, this.autopilot))
      {
         IStateHandler newState = this.stateLookup[this.autopilot.currentState].Invoke();
         newState.Init(this.actor, this.state);
         this.state = newState;

         while (this.state.ProcessTurn(this.actor, this.autopilot))
         {
            newState = this.stateLookup[this.autopilot.currentState].Invoke();
            newState.Init(this.actor, this.state);
            this.state = newState;
         }

         // OnNewState is sent only when this actor is both visible and inside the field of view.
         if (visibility.visible && visibility.inFov)
         {
            SendMessage("OnNewState", this.autopilot);
         }
      }

      this.autopilotStateCode = autopilot.currentState;

      return state.GetAction(this.actionPool);
   }

   /// <summary>
   /// Waits until the end of the frame, then steps the game with no action.
   /// </summary>
   IEnumerator ThinkOfSomething()
   {
      yield return new WaitForEndOfFrame();
      EventManager.TriggerEventOneArg("step game", null);
   }

   /// <summary>
   /// Stored until the next GetAction or GetAutopilotAction, which gives it to whichever handler is
   /// active; a later call overwrites an earlier one.
   /// </summary>
   public void RegeneratePaths(Vector3 pos)
   {
      this.regeneratePosition = pos;
   }

   /// <summary>
   /// Relies on the public monsterBrain field being assigned.
   /// </summary>
   public IAction GetInFightAction(Actor target)
   {
      return monsterBrain.GetInFightAction(target);
   }

   /// <summary>
   /// Returns a transfer only when the actor stands on stairs with a positive direction; otherwise
   /// it returns null.
   /// </summary>
   public IAction GetWanderingAction()
   {
      this.position2d.FillWith(this.cachedTransform.localPosition);

      if (this.actor.game.level.stairsByTile.ContainsKey(this.position2d))
      {
         Stairs stairs = this.actor.game.level.stairsByTile[this.position2d];

         if (stairs.direction > 0)
         {
            return new TransferAction(stairs.direction);
         }
      }

      return null;
   }

   public IAction GetInSearchAction()
   {
      return null;
   }

   /// <summary>
   /// With autopilot on, input is needed only when the level index is 9 and that level has exactly
   /// two stairs. Manually, input is needed when nothing is queued and no uncontrollable state
   /// runs.
   /// </summary>
   public bool NeedsInput()
   {
      if (this.isAutopilotOn)
      {
         if (this.actor.game.currentLevelIndex == 9 && this.actor.game.level.stairsList.Count == 2)
         {
            return true;
         }

         return false;
      }

      return this.uncontrollableState == null && this.nextAction == null;
   }

   /// <summary>
   /// The team is fixed at 0, and the two setters below ignore their arguments.
   /// </summary>
   public int GetTeam()
   {
      return 0;
   }

   public void SetTeam(int newTeam) { }
   public void SetFsm(FSM fsm) { }

   /// <summary>
   /// With a possession-death component present, it returns without writing an ending or calling
   /// GameOver.
   /// </summary>
   public void OnDied(Actor killer, Attack.DamageSource damageSource)
   {
      if (GetComponent<HitodamaDeath>() != null || GetComponent<HooDeath>() != null)
      {
         return;
      }

      if (killer == null)
      {
         if (damageSource == Attack.DamageSource.HungerDamage)
         {
            this.comment = LocalizationManager.instance.GetLocalizedValue("ending_starved_label");
         }
         else
         {
            this.comment = LocalizationManager.instance.GetLocalizedValue("ending_expired_label");
         }
      }
      else
      {
         string name = killer.GetName();

         if (killer.brain.IsPlayer())
         {
            this.comment = LocalizationManager.instance.GetLocalizedValue("ending_suicide_label");
         }
         else
         {
            // A Russian name is split on '|' and parts 0 and 2 are joined, so "a|b|c" becomes
            // "ac". With fewer than three parts the exception is swallowed and the name is kept.
            if (Persistence.language == LocalizationManager.RUSSIAN)
            {
               string[] nameParts = name.Split('|');

               try
               {
                  name = nameParts[0] + nameParts[2];
               }
               catch
               {
               }

            }

            if (Persistence.language == LocalizationManager.JAPANESE)
            {
               this.comment = name + LocalizationManager.instance.GetLocalizedValue("ending_killed_label");
            }
            else
            {
               this.comment = LocalizationManager.instance.GetLocalizedValue("ending_killed_label") + " " + name;
            }
         }
      }

      // Adds the floor number in the same way as LastCommentListener, before or after the text
      // depending on the language.
      if (Persistence.language == LocalizationManager.JAPANESE)
      {
         this.comment = this.actor.game.currentLevelIndex + 1 + LocalizationManager.instance.GetLocalizedValue("on_floor_label") + this.comment;
      }
      else
      {
         this.comment += " " + LocalizationManager.instance.GetLocalizedValue("on_floor_label") + " " + (this.actor.game.currentLevelIndex + 1);
      }

      this.actor.game.GameOver();
   }

   /// <summary>
   /// An empty rank only logs a message. Under autopilot, abilities are chosen automatically.
   /// Otherwise the game pauses, a point is granted and the powers panel opens. Every call adds 25
   /// to score.
   /// </summary>
   public void OnNextRank(string rank)
   {
      if (rank.Equals(string.Empty) || this.isAutopilotOn)
      {
         if (rank.Equals(string.Empty))
         {
            EventManager.TriggerEvent("log", new Dictionary<string, object>
            {
               { "message", LocalizationManager.instance.GetLocalizedValue("higher_than_12") }
            });
         }
         else
         {
            GetComponent<CharacterProgression>().SelectAbilities(true);
         }
      }
      else
      {
         EventManager.TriggerEvent("pause", null);
         this.abilityPoints++;
         BunchOfButtons.ResetStack();
         ShowPowers();
         EventManager.TriggerEventOneArg("ability points", this.abilityPoints);
      }

      this.score += 25;
   }

   /// <summary>
   /// Focus is reset before the powers panel opens.
   /// </summary>
   void ShowPowers()
   {
      EventManager.TriggerEventNoArgs("reset focus");
      EventManager.TriggerEvent("show powers", new Dictionary<string, object>
      {
         { "actor", this.actor },
         { "points", this.abilityPoints },
         { "inGame", true }
      });
   }

   void Examine(object e) { }

   /// <summary>
   /// Converts the screen point to the nearest tile; for example, world (3.6, -0.4) becomes (4, 0).
   /// Repeats on the same tile are skipped. An out-of-range, missing or undiscovered tile hides the
   /// cursor.
   /// </summary>
   void MouseMoveListener(object mousePositionObject)
   {
      this.cursorPosition = Camera.main.ScreenToWorldPoint((Vector3)mousePositionObject);
      int x = Mathf.RoundToInt(this.cursorPosition.x);
      int y = Mathf.RoundToInt(this.cursorPosition.y);
      this.cursorPosition.x = x;
      this.cursorPosition.y = y;
      this.cursorPosition.z = 0;

      if (this.prevCursorPosition == this.cursorPosition)
      {
         return;
      }

      this.prevCursorPosition = this.cursorPosition;
      Level level = this.actor.game.level;

      if (x < 0 || x >= level.width || y < 0 || y >= level.height ||
         level.mapLayer[y, x] == null || !level.mapLayer[y, x].discovered)
      {
         EventManager.TriggerEventNoArgs("cursor off");
         return;
      }

      EventManager.TriggerEventOneArg("cursor on", this.cursorPosition);
   }

   /// <summary>
   /// Ignored while aiming. A right-click, or a blocked input state, only cancels travel; it never
   /// starts a move.
   /// </summary>
   void MouseDownListener(object eventDataObject)
   {
      if (InputRuler.instance.state == InputRuler.STATE_AIMING)
      {
         return;
      }

      this.pointerEventData = (PointerEventData)eventDataObject;

      if (this.pointerEventData.button == PointerEventData.InputButton.Right || InputRuler.instance.state == InputRuler.STATE_BLOCKED)
      {
         if (this.uncontrollableState != null && this.uncontrollableState.GetType() == typeof(PlayerTraveling))
         {
            CancelUncontrollableState();
         }

         return;
      }

      this.cursorPosition = Camera.main.ScreenToWorldPoint(this.pointerEventData.position);
      int x = Mathf.RoundToInt(this.cursorPosition.x);
      int y = Mathf.RoundToInt(this.cursorPosition.y);
      this.cursorPosition.x = x;
      this.cursorPosition.y = y;
      this.cursorPosition.z = 0;
      Level level = this.actor.game.level;

      // Clicks off the map or on a missing or undiscovered tile do nothing.
      if (x < 0 || x >= level.width || y < 0 || y >= level.height ||
           level.mapLayer[y, x] == null || !level.mapLayer[y, x].discovered)
      {
         return;
      }

      Vec2d destination = new Vec2d(x, y);
      Vec2d source = new Vec2d(this.actor.transform.position);

      if (this.clickedPosition == destination)
      {
         this.clicks++;
      }
      else
      {
         this.clickedPosition = destination;
         this.clicks = 1;
      }

      if (this.clicks == 1)
      {
         this.clicks = 0;
      }
      else
      {
         return;
      }

      // Clicking the actor's own tile, or acting as an object, spends one turn resting.
      if (destination == source)
      {
         EventManager.TriggerEventOneArg("step game", RestAction.defaultRest);
         return;
      }

      if (this.actor.status.isObject)
      {
         EventManager.TriggerEventOneArg("step game", RestAction.defaultRest);
         return;
      }

      Vec2d[] path = PathFinder.FindPathOrGetClose(level, this.actor, source, destination, 50);

      if (path == null)
      {
         return;
      }

      // An empty path means the target cannot be reached by walking. It becomes a single-step path
      // only when the tile blocks movement and holds an actor, or holds harmful effects; otherwise
      // the click is dropped.
      if (path.Length == 0)
      {
         bool canInteract = false;

         if (!level.mapLayer[destination.y, destination.x].traversable && level.ActorAt(destination) != null)
         {
            canInteract = true;
         }
         else
         {
            EffectPile effects = level.EffectsAt(destination);

            if (effects != null && effects.IsHarmful())
            {
               canInteract = true;
            }
         }

         if (canInteract)
         {
            path = new Vec2d[] { destination };
         }
         else
         {
            return;
         }
      }

      // Installs travel as the uncontrollable state, then steps the game with a rest action.
      PlayerTraveling walk = new PlayerTraveling();
      walk.Init(destination, path);
      SetFsmState(walk, null);
      EventManager.TriggerEventOneArg("step game", RestAction.defaultRest);
   }

   /// <summary>
   /// Only a long press on the actor's own tile acts. It starts resting, which lasts until mouse-up
   /// or exit.
   /// </summary>
   void MouseLongpressListener(object eventDataObject)
   {
      if (InputRuler.instance.state == InputRuler.STATE_AIMING)
      {
         return;
      }

      Vector3 pos = Camera.main.ScreenToWorldPoint(((PointerEventData)eventDataObject).position);
      int x = Mathf.RoundToInt(pos.x);
      int y = Mathf.RoundToInt(pos.y);
      Vec2d destination = new Vec2d(x, y);
      Vec2d source = new Vec2d(this.actor.transform.position);

      if (destination == source)
      {
         PlayerResting resting = new PlayerResting();
         resting.Init(null, null);
         SetFsmState(resting, null);
         EventManager.TriggerEventOneArg("step game", RestAction.defaultRest);
      }
   }

   /// <summary>
   /// Ends resting only; travel survives mouse-up.
   /// </summary>
   void MouseUpExitListener(object eventDataObject)
   {
      if (InputRuler.instance.state == InputRuler.STATE_AIMING)
      {
         return;
      }

      if (this.uncontrollableState != null && this.uncontrollableState.GetType() == typeof(PlayerResting))
      {
         CancelUncontrollableState();
      }
   }

   void NameListener(Dictionary<string, object> dict)
   {
      this.givenName = (string)dict["name"];
   }

   void AbilityUpdateListener()
   {
      EventManager.TriggerEventOneArg("ability update", this.actionPool.GetAbilities());
   }

   void SpUpdateListener()
   {
      EventManager.TriggerEventOneArg("mp", this.actor.stats.sp);
   }

   /// <summary>
   /// The index here addresses the ability array directly, without the minus one used by
   /// UseAbilityListener. A negative index skips the upgrade but still rebroadcasts, and sp is
   /// changed by zero.
   /// </summary>
   void OnAbilityUpgrade(object abilityIndexObject)
   {
      int abilityIndex = (int)abilityIndexObject;
      Ability[] abilities = this.actionPool.GetAbilities();

      if (abilityIndex >= 0)
      {
         abilities[abilityIndex].level++;
         this.abilityPoints--;
      }

      EventManager.TriggerEventOneArg("ability update", this.actionPool.GetAbilities());
      EventManager.TriggerEventOneArg("ability points", this.abilityPoints);
      this.actor.stats.sp.Change(0);
   }

   /// <summary>
   /// Spends one point to raise the hidden ability's level and unlock the given ability through its
   /// HiddenAbility component.
   /// </summary>
   void OnAbilityUnlock(Dictionary<string, object> dict)
   {
      int hiddenAbilityIndex = (int)dict["hidden ability index"];
      int abilityIndex = (int)dict["unlocked ability index"];
      Ability[] abilities = this.actionPool.GetAbilities();
      abilities[hiddenAbilityIndex].level++;
      abilities[hiddenAbilityIndex].GetComponent<HiddenAbility>().UnlockAbility(abilityIndex);
      this.abilityPoints--;
      EventManager.TriggerEventOneArg("ability update", this.actionPool.GetAbilities());
      EventManager.TriggerEventOneArg("ability points", this.abilityPoints);
      this.actor.stats.sp.Change(0);
   }

   /// <summary>
   /// The stateCode argument is unused. The handler replaces any current one, the panels are
   /// refreshed with "in control" now false, and pending path and position notices are dropped so
   /// the new handler starts fresh. nextAction is left as it is.
   /// </summary>
   public void SetFsmState(IStateHandler state, string stateCode)
   {
      this.uncontrollableState = state;
      InventoryUpdateListener();
      InteractionUpdateListener(false);
      this.updatePosition = false;
      this.regeneratePosition = Vector3.zero;
   }

   /// <summary>
   /// Copies only score, name and points; kills, stats and states stay as they are.
   /// </summary>
   public void Sync(PlayerBrain other)
   {
      this.score = other.score;
      this.givenName = other.givenName;
      this.abilityPoints = other.abilityPoints;
   }

   public Snapshot TakeSnapshot()
   {
      return new Snapshot(this);
   }

   /// <summary>
   /// A non-negative possession index adds a new HitodamaDeath component carrying that index.
   /// </summary>
   public void Restore(Snapshot snapshot)
   {
      this.score = snapshot.score;
      this.abilityPoints = snapshot.points;

      if (snapshot.givenName != null && snapshot.givenName != string.Empty)
      {
         this.givenName = snapshot.givenName;
      }
      else
      {
         this.givenName = YokaiIndex.yokai[this.actor.yokaiIndex].givenName;
      }

      if (snapshot.youkaiPossessionIndex >= 0)
      {
         gameObject.AddComponent<HitodamaDeath>().hitodamaIndex = snapshot.youkaiPossessionIndex;
      }
   }

   /// <summary>
   /// Interrupts continuous actions while hostiles are in view. The turn's damage and kills update
   /// the stored maxima; for example, hits of 7 and 5 compare 12 against maxDamagePerTurn.
   /// </summary>
   public void TurnAction()
   {
      if (this.actor.CanSeeHostiles())
      {
         EventManager.TriggerEventNoArgs("continuous action interrupt");
      }

      if (stats.maxDamagePerTurn < this.damageDealtThisTurn)
      {
         stats.maxDamagePerTurn = this.damageDealtThisTurn;
      }

      if (stats.maxKillsPerTurn < this.creaturesKilledThisTurn)
      {
         stats.maxKillsPerTurn = this.creaturesKilledThisTurn;
      }

      if (this.totalKills > stats.totalKills)
      {
         stats.totalKills = this.totalKills;
      }

      this.damageDealtThisTurn = 0;
      this.creaturesKilledThisTurn = 0;
   }

   /// <summary>
   /// Serializable save data. OptionalField lets data without givenName still load; the name is
   /// then null, and Restore falls back to the yokai name.
   /// </summary>
   [Serializable]
   public class Snapshot
   {
      public int score;

      /// <summary>
      /// Holds the HitodamaDeath index, or -1 when that component is absent.
      /// </summary>
      public int youkaiPossessionIndex;

      public int points;

      [OptionalField]
      public string givenName;

      public Snapshot(PlayerBrain pb)
      {
         this.score = pb.score;
         this.points = pb.abilityPoints;
         HitodamaDeath hitodamaDeath = pb.GetComponent<HitodamaDeath>();

         if (hitodamaDeath != null)
         {
            this.youkaiPossessionIndex = hitodamaDeath.hitodamaIndex;
         }
         else
         {
            this.youkaiPossessionIndex = -1;
         }

         this.givenName = pb.givenName;
      }
   }
}
