/*
 * Runs a scripted tutorial level. Init fills the level with decor, effects, items, monsters and
 * ScriptHook triggers, and each trigger's event posts localized "log" messages through
 * EventManager. A chain of one-shot listeners steps demoState through log, pick-up, open, tap,
 * cancel, drop and close gestures. At each step ShowDemo restarts a looping touch-icon animation
 * and limits which drawer buttons and flicks work. UpdateDpadCoroutine picks the left- or
 * right-hand panels from Persistence.dpad and fills the inventory, ground and info panel fields
 * that ShowDemo and the listeners rely on, so it has to run before any of them.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.Events;
using System.Text.RegularExpressions;
using Rewired;
using Rewired.Demos;
using Rewired.Dev;
using System;
using System.Reflection;

public class Tutorial : MonoBehaviour {

	public GameObject ui;
	public Button menuButton;
	public MessageLog messageLog;

	// Dpad
	public GameObject dpadOptionGroup;
	public GameObject directionalPadLeft;
	public GameObject directionalPadRight;
	/// <summary>
	/// One flag per dpad button, matched by child order in UpdateDpadCoroutine and indexed by
	/// Directional values; all start false, so every dpad button is disabled at first.
	/// </summary>
	bool[] dpadState = new bool[5];
	
	// Flick
	public GameObject touchIconPrefab;
	public Collapser inventoryLeft;
	public Collapser groundLeft;
	public InfoPanel infoPanelLeft;
	public Collapser inventoryRight;
	public Collapser groundRight;
	public InfoPanel infoPanelRight;
	public float flickFadeInOutTime;
	public AnimationCurve flickFadeInOutCurve;
	public float flickAnimationTime;
	public float flickAnimationRest;
	public AnimationCurve flickAnimationCurve;
	
	// Demo
	public GameObject tutorialOmamori;

	Inventory playerInventory;
	/// <summary>
	/// The animation coroutine now running; ShowDemo stops it before starting the next one, and it
	/// stays null while no demo is shown.
	/// </summary>
	IEnumerator demoEnumerator;
	AnimationHelper animationHelper;
	TouchIcon touchIcon;
	/// <summary>
	/// Set only by UpdateDpadCoroutine, which picks the panels on the side opposite the dpad; null
	/// until that coroutine has run once.
	/// </summary>
	Collapser inventory;
	Collapser ground;
	InfoPanel infoPanel;
	Game game;
	string playerName;
	CollapsibleDrawer inventoryDrawer;
	CollapsibleDrawer groundDrawer;
	FlickSubscriber inventoryFlickSubscriber;
	FlickSubscriber groundFlickSubscriber;
	/// <summary>
	/// Inventory size when Init runs; PickUpItemsListener counts new items from this baseline.
	/// </summary>
	int playerItemsCount;

	int savedDpad;
	int savedDpadOn;
	int savedInputHint;
	Player player;

	/// <summary>
	/// Tutorial steps in the order the listener chain walks through them; NOTHING and FINISHED show
	/// no animation and lift every input restriction.
	/// </summary>
	enum DemoState {
		NOTHING = 0,
		DOUBLE_TAP,
		PICK_UP_FLICK,
		OPEN_FLICK,
		TAP_ITEM,
		TAP_CANCEL,
		DROP_DOWN_FLICK,
		CLOSE_FLICK,
		FINISHED
	}
	DemoState demoState;
	/// <summary>
	/// Counts "new satiation level" events for HungerListener.
	/// </summary>
	int counter = 0;

	/// <summary>
	/// The touch icon is created once, inactive, under the UI root; ShowDemo later moves and shows
	/// it.
	/// </summary>
	void Awake() {
		animationHelper = GetComponent<AnimationHelper>();
		touchIcon = Instantiate(touchIconPrefab, ui.transform, false).GetComponent<TouchIcon>();
		touchIcon.gameObject.SetActive(false);
		dpadOptionGroup.SetActive(false);
	}

	/// <summary>
	/// Must run after Awake, because it calls ShowDemo indirectly and uses animationHelper.
	/// </summary>
	public void Init(Game game) {
		this.game = game;
		playerName = YokaiIndex.yokai[game.playerMonster.yokaiIndex].givenName;

		// disable log buttons
		messageLog.GetComponent<DoubleClick>().blocked = true;
		messageLog.GetComponent<KeyButton>().enabled = false;
		// Opening the log is the first tutorial step; OpenedLog removes this listener once it
		// fires.
		messageLog.unfoldedEvent.AddListener(OpenedLog);
		EventManager.TriggerEventNoArgs("tutorial menu");
		
		// gimmick
		game.level.AddDecor(DecorIndex.MakeDecor(3, new Vector3(11,1))); // laundry
		// Decor, gimmick effects and items are placed at fixed tile coordinates of the tutorial
		// map.
		game.level.AddDecor(DecorIndex.MakeDecor(7, new Vector3(4,25)));
		game.level.AddDecor(DecorIndex.MakeDecor(7, new Vector3(3,25)));
		game.level.AddDecor(DecorIndex.MakeDecor(7, new Vector3(2,25)));
		game.level.AddDecor(DecorIndex.MakeDecor(11, new Vector3(17,39)));
		game.level.AddDecor(DecorIndex.MakeDecor(11, new Vector3(17,36)));
		game.level.AddDecor(DecorIndex.MakeDecor(12, new Vector3(22,36)));
		game.level.AddDecor(DecorIndex.MakeDecor(12, new Vector3(22,39)));

		// Parallel to gimmickVectors: entry ii is the effect index spawned at the ii-th position,
		// so both arrays must stay the same length.
		int[] templateGimmickSpawns = new int[5] {8,8,6,8,8};
		Vector3[] gimmickVectors = new Vector3[5] {
			new Vector3(2, 24), new Vector3(3, 24), new Vector3(4, 24),
			new Vector3(22, 37), new Vector3(17, 37)
		};
		int ii = 0;
		foreach (Vector3 v in gimmickVectors) {
			Effect e = EffectIndex.MakeEffect(templateGimmickSpawns[ii++], v);
			e.Init(null, game.level);
			game.level.AddEffect(e);
		}

		Vector3[] itemVectors = new Vector3[4] {
			new Vector3(20, 38), new Vector3(19, 38), new Vector3(20, 37), new Vector3(19, 37)
		};
		foreach (Vector3 v in itemVectors) {
			Item i = ItemIndex.MakeItem(ItemIndex.PILE_OF_BONES, v);
			game.level.AddItem(i);
		}

		// tutorial scripted key item pickup
		game.playerMonster.GetComponent<Hunger>().ModifyCalories(-350);

		// Hook and item positions in the starting room are offsets from the player's spawn tile,
		// so they move with it.
		Vector3 southWest = game.playerMonster.transform.position;
		// The three items and the item hook all share this tile.
		Vector3 threeRight = southWest + new Vector3(3, 0, 0);

		// The three items stacked here produce the three inventory updates that
		// PickUpItemsListener waits for.
		Item item = ItemIndex.MakeItem(101, threeRight); // key
		game.level.AddItem(item);
		Item item2 = ItemIndex.MakeItem(ItemIndex.PILE_OF_BONES, threeRight); // buscuit
		game.level.AddItem(item2);
		Item item3 = ItemIndex.MakeItem(200, threeRight); // pillow
		game.level.AddItem(item3);
		
		// Effects made with index 14 are cast to ScriptHook; each hook's event calls the listener
		// attached below when it fires.
		ScriptHook e1 = (ScriptHook)EffectIndex.MakeEffect(14, threeRight);
		e1.Init(null, game.level);
		game.level.AddEffect(e1);
		e1.hook.AddListener(ReachedItem);
		
		// hey dummy you took the wrong route here so follow this
		Vector3 twoUp = southWest + new Vector3(0, 2, 0);
		// Placed on the other route out of the start, this hook leads to ReachedDoor, which ends
		// the gesture demo early.
		ScriptHook e4 = (ScriptHook)EffectIndex.MakeEffect(14, twoUp);
		e4.Init(null, game.level);
		game.level.AddEffect(e4);
		e4.hook.AddListener(ReachedDoor);
		
		Vector3 sixUp = twoUp + new Vector3(0, 4, 0);
		ScriptHook e5 = (ScriptHook)EffectIndex.MakeEffect(14, sixUp);
		e5.Init(null, game.level);
		game.level.AddEffect(e5);
		e5.hook.AddListener(WalkedSome);
		
		// spiderweb speech
		Vector3 beforeSpiderWeb = new Vector3(14, 23);
		ScriptHook e2 = (ScriptHook)EffectIndex.MakeEffect(14, beforeSpiderWeb);
		e2.Init(null, game.level);
		game.level.AddEffect(e2);
		e2.hook.AddListener(BeforeSpiderWeb);

		// spider webs
		Vector3[] webVectors = new Vector3[6] {
			new Vector3(14, 24), new Vector3(15, 24), new Vector3(14, 25), new Vector3(15, 25),
			new Vector3(5, 27), new Vector3(6, 27)
		};
		foreach (Vector3 v in webVectors) {
			SpiderWeb e = (SpiderWeb)EffectIndex.MakeEffect(EffectIndex.SPIDERWEB, v);
			e.Init(null, game.level);
			game.level.AddEffect(e);
		}

		Vector3 beforeHitodama = new Vector3(6, 25);
		ScriptHook e3 = (ScriptHook)EffectIndex.MakeEffect(14, beforeHitodama);
		e3.Init(null, game.level);
		game.level.AddEffect(e3);
		e3.hook.AddListener(SeenHitodama);

		World worldScript = GameObject.Find("World").GetComponent<World>();
		Vector3 hitodamaVector = new Vector3(6, 22);
		// The monster's wasKilled event drives the KilledHitodama message.
		Actor hitodama = worldScript.PlaceMonsterDebug(game, game.level, 5, hitodamaVector);
		hitodama.GetComponent<HitodamaBrain>().wasKilled.AddListener(KilledHitodama);

		// enemy 2/2
		Vector3[] enemy2Vectors = new Vector3[2] { new Vector3(22, 38, 0), new Vector3(22, 37, 0)};
		// Each monster is put straight into an Ambush FSM state named "ambushing".
		foreach (Vector3 v in enemy2Vectors) {
			Actor actor = worldScript.PlaceMonsterDebug(game, game.level, 20, v);
			Ambush ambush = new Ambush();
			ambush.Init(actor, null);
			actor.brain.SetFsmState(ambush, "ambushing");
		}

		// Moves the player to the last index of the actor list, which now includes the monsters
		// added above, and then advances the current actor.
		game.level.ChangeActorIndex(game.playerMonster, game.level.GetActors().Count - 1);
		game.level.AdvanceActor();

		// left hitodama room
		Vector3 beforeMinimap = new Vector3(4, 28);
		ScriptHook e6 = (ScriptHook)EffectIndex.MakeEffect(14, beforeMinimap);
		e6.Init(null, game.level);
		game.level.AddEffect(e6);
		e6.hook.AddListener(LeftHitodamaRoom);

		// second room, basic
		Vector3 beforeNopperabou = new Vector3(4, 38);
		ScriptHook e7 = (ScriptHook)EffectIndex.MakeEffect(14, beforeNopperabou);
		e7.Init(null, game.level);
		game.level.AddEffect(e7);
		e7.hook.AddListener(ExplainMinimap);
		
		// nopperabou
		Vector3 beforeTsuchikorobi = new Vector3(15, 38);
		ScriptHook e8 = (ScriptHook)EffectIndex.MakeEffect(14, beforeTsuchikorobi);
		e8.Init(null, game.level);
		game.level.AddEffect(e8);
		e8.hook.AddListener(SeenNopperabou);
		
		// stair speech
		Vector3 beforeStairs = new Vector3(23, 38, 0);
		ScriptHook e9 = (ScriptHook)EffectIndex.MakeEffect(14, beforeStairs);
		e9.Init(null, game.level);
		game.level.AddEffect(e9);
		e9.hook.AddListener(PastNopperabou);

		// congratulations! have dis!
		Vector3 charity = new Vector3(35, 33);
		ScriptHook e10 = (ScriptHook)EffectIndex.MakeEffect(14, charity);
		e10.Init(null, game.level);
		game.level.AddEffect(e10);
		e10.hook.AddListener(Amulet);
		
		Item omamori = ItemIndex.MakeItem(tutorialOmamori, charity);
		game.level.AddItem(omamori);

		// inventoryUpdated drives the pick-up step; the baseline count is taken after the listener
		// is added.
		playerInventory = game.playerMonster.GetComponent<Inventory>();
		playerInventory.inventoryUpdated.AddListener(PickUpItemsListener);
		playerItemsCount = playerInventory.GetItems().Count;

		EventManager.TriggerEvent("log", new Dictionary<string, System.Object>() { 
			{ "message", LocalizationManager.instance.GetLocalizedValue("tutorial_welcome")}
		});

		// trigger demo after a while
		StartCoroutine(animationHelper.DelayedAction(1.5f, () => {
			// Runs 1.5 s after Init; only then is the log made usable again and the double-tap
			// demo started.
			EventManager.TriggerEvent("log", new Dictionary<string, System.Object>() { 
				{ "message", InsertKeys(LocalizationManager.instance.GetLocalizedValue(PlatformDependentKey("tutorial_tap_to_begin")))}
			});

			// Undoes the blocking done at the top of Init.
			messageLog.GetComponent<DoubleClick>().blocked = false;
			messageLog.GetComponent<KeyButton>().enabled = true;
			demoState = DemoState.DOUBLE_TAP;
			menuButton.interactable = true;
			// read the bottom of the log - double tap
			ShowDemo();
		}));

		// disable elements we don't want player to press until the demo instructs them
		demoState = DemoState.NOTHING;
		// The menu button stays locked until the delayed action above enables it; UpdateDpad
		// applies the all-false dpadState.
		menuButton.interactable = false;
		UpdateDpad();

		// InsertKeys reads key bindings through this player, so messages that contain action
		// tokens need it to be set.
		player = ReInput.players.GetPlayer(0);
	}

	/// <summary>
	/// Called through the "finish tutorial" event. It saves stats and enables the keyboard map
	/// category that matches the saved dpad side before loading CharacterCreation.
	/// </summary>
	public void FinishTutorial() {
		// save 
		Persistence.SaveStats(game.stats);
		// Enables only the map category for the current side: DEFAULT_MAP_DPAD_RIGHT when
		// Persistence.dpad is RIGHT, otherwise DEFAULT_MAP_DPAD_LEFT.
		ReInput.players.GetPlayer(0).controllers.maps.SetMapsEnabled(true, Persistence.dpad == (int)Directional.RIGHT ? RewiredConsts.Category.DEFAULT_MAP_DPAD_RIGHT : RewiredConsts.Category.DEFAULT_MAP_DPAD_LEFT);
		ControllerMapSwitch.Reset();

		LoadingScreen.LoadLevel("CharacterCreation", false);
	}
	
	/// <summary>
	/// Returns the key unchanged, so every platform uses the same localization key.
	/// </summary>
	string PlatformDependentKey(string key) {
		return key;
	}
	
	/// <summary>
	/// Swaps each "_action…" token in a localized string for the bound keyboard key name. For
	/// example, "_actionMenu" looks up the friendly name "actionMenu", and the token becomes the
	/// key name in corner brackets, or "Unassigned".
	/// </summary>
	string InsertKeys(string text) {
		// parse/find action keys
		var matches = Regex.Matches(text, @"_action[\w]+");
		// Matches come from the original text. Because a token contains only word characters,
		// using it as a Regex.Replace pattern matches it literally and replaces every copy at
		// once.
		foreach (Match m in matches) {
			// Substring(1) drops the leading underscore, because friendly names start at "action".
			int actionId = GetActionIdByFriendlyName(m.Value.Substring(1));
			text = Regex.Replace(text, m.Value, GetKeyForAction(actionId));
		}
		return text;
	}

	/// <summary>
	/// Uses reflection over RewiredConsts.Action. It keeps only const fields and returns the value
	/// of the first one whose ActionIdFieldInfoAttribute friendlyName matches exactly, case
	/// included.
	/// </summary>
	int GetActionIdByFriendlyName(string friendlyName) {
		FieldInfo[] fields = typeof(RewiredConsts.Action).GetFields();
		foreach (FieldInfo field in fields) {
			// IsLiteral without IsInitOnly selects compile-time constants; static readonly fields
			// are skipped.
			if (!field.IsLiteral || field.IsInitOnly) continue;
			foreach (var attribute in field.GetCustomAttributes(true)) {
				ActionIdFieldInfoAttribute customAttribute = attribute as ActionIdFieldInfoAttribute;
				if (customAttribute == null) continue;
				if (!customAttribute.friendlyName.Equals(friendlyName)) continue;
					return (int)field.GetValue(null);
			}
		}
		
		// When no name matches, the result is 0, and GetKeyForAction then searches maps for action
		// id 0.
		return 0;
	}

	/// <summary>
	/// Returns the first keyboard button map for the action that passes all three filters. The
	/// opposite-dpad category and elements with KeyCode.None are skipped.
	/// </summary>
	string GetKeyForAction(int actionId) {
		foreach (var map in player.controllers.maps.ButtonMapsWithAction(ControllerType.Keyboard, actionId, true)) {
			// only this dpad // sanity check
			if (Persistence.dpad == (int)Directional.RIGHT && map.controllerMap.categoryId == RewiredConsts.Category.DEFAULT_MAP_DPAD_LEFT ||
				Persistence.dpad == (int)Directional.LEFT && map.controllerMap.categoryId == RewiredConsts.Category.DEFAULT_MAP_DPAD_RIGHT) {
					// Skips bindings from the other dpad side's category, so the hint names the
					// key the player will actually use.
					continue;
				}

			// only do assigned actions // sanity check
			InputAction action = ReInput.mapping.GetAction(map.actionId);
			if (action == null) continue;

			// exclude phone buttons // sanity check
			if (map.keyCode == KeyCode.None) continue;
			
			// Wraps the element name in corner-bracket characters.
			return "「" + map.elementIdentifierName + "」";
		}
		
		// Shown in the message text when no keyboard binding passes the filters.
		return "Unassigned";
	}

	/// <summary>
	/// Fires once, when the log first unfolds, and posts three messages in order.
	/// </summary>
	void OpenedLog() {
		EventManager.TriggerEvent("log", new Dictionary<string, System.Object>() { 
			{ "message", InsertKeys(LocalizationManager.instance.GetLocalizedValue(PlatformDependentKey("tutorial_tap_to_close_log")))}
		});
		EventManager.TriggerEvent("log", new Dictionary<string, System.Object>() { 
			{ "message", LocalizationManager.instance.GetLocalizedValue("tutorial_consult_it_often")}
		});
		
		EventManager.TriggerEvent("log", new Dictionary<string, System.Object>() { 
			{ "message", LocalizationManager.instance.GetLocalizedValue("tutorial_this_is_log")}
		});
		
		// Removing all unfold listeners makes this message one-shot.
		messageLog.unfoldedEvent.RemoveAllListeners();
		// ClosedLog is chained only while the demo is still running, so closing the log after the
		// demo has ended does not reset demoState to NOTHING.
		if (demoState != DemoState.FINISHED) messageLog.foldedEvent.AddListener(ClosedLog);
	}
	
	/// <summary>
	/// Enables only the RIGHT dpad button and hides the touch icon. UpdateDpad ends with ShowDemo,
	/// which sees NOTHING and lifts drawer restrictions.
	/// </summary>
	void ClosedLog() {
		EventManager.TriggerEvent("log", new Dictionary<string, System.Object>() { 
			{ "message", LocalizationManager.instance.GetLocalizedValue("tutorial_proceed_to_your_right")}
		});
		
		messageLog.foldedEvent.RemoveAllListeners();

		dpadState[(int)Directional.RIGHT] = true;
		demoState = DemoState.NOTHING;
		UpdateDpad();
	}

	/// <summary>
	/// Fired by the hook on the item tile; starts the pick-up flick demo.
	/// </summary>
	void ReachedItem() {
		EventManager.TriggerEvent("log", new Dictionary<string, System.Object>() { 
			{ "message", InsertKeys(LocalizationManager.instance.GetLocalizedValue(PlatformDependentKey("tutorial_flick_across_an_item")))}
		});
		
		EventManager.TriggerEvent("log", new Dictionary<string, System.Object>() { 
			{ "message", LocalizationManager.instance.GetLocalizedValue("tutorial_dotted_box_shows")}
		});
		
		demoState = DemoState.PICK_UP_FLICK;
		ShowDemo();
	}

	void PickUpItemsListener(List<Item> items) {
		// Counts are relative to the inventory size captured in Init. For example, starting with 2
		// items, the three hints fire at 3, 4 and 5 items, which are the three items placed on the
		// threeRight tile.
		if (items.Count == (1 + playerItemsCount)) {
			// The tests use exact equality, so a count that skips a value in one update shows no
			// hint for it. The listener stays attached until the third extra item arrives.
			EventManager.TriggerEvent("log", new Dictionary<string, System.Object>() { 
				{ "message", InsertKeys(LocalizationManager.instance.GetLocalizedValue(PlatformDependentKey("tutorial_box_with_a_lid")))}
			});
		} else if (items.Count == (2 + playerItemsCount)) {
			EventManager.TriggerEvent("log", new Dictionary<string, System.Object>() { 
				{ "message", LocalizationManager.instance.GetLocalizedValue("tutorial_notice_how_numbers")}
			});
		} else if (items.Count == (3 + playerItemsCount)) {
			EventManager.TriggerEvent("log", new Dictionary<string, System.Object>() { 
				{ "message", InsertKeys(LocalizationManager.instance.GetLocalizedValue(PlatformDependentKey("tutorial_flick_upwards_to_see")))}
			});

			// Hands over to the inventory-open step: the pick-up listener is detached before the
			// unfold listener is attached.
			playerInventory.inventoryUpdated.RemoveListener(PickUpItemsListener);
			inventory.unfolded.AddListener(InventoryOpenedListener);

			demoState = DemoState.OPEN_FLICK;
			ShowDemo();
		}
	}

	/// <summary>
	/// Uses the inventory chosen by UpdateDpadCoroutine; the listener is detached at once so a
	/// later unfold does not repeat the step.
	/// </summary>
	void InventoryOpenedListener() {
		EventManager.TriggerEvent("log", new Dictionary<string, System.Object>() { 
			{ "message", InsertKeys(LocalizationManager.instance.GetLocalizedValue(PlatformDependentKey("tutorial_tap_any_item")))}
		});

		inventory.unfolded.RemoveListener(InventoryOpenedListener);
		infoPanel.showedInfo.AddListener(TappedItemListener);

		demoState = DemoState.TAP_ITEM;
		ShowDemo();
	}

	/// <summary>
	/// Fires when an item's info is shown and moves the demo to tapping cancel.
	/// </summary>
	void TappedItemListener() {
		infoPanel.showedInfo.RemoveListener(TappedItemListener);

		// The next step waits for the info panel to be hidden.
		infoPanel.hidInfo.AddListener(ClosedItemInfo);

		EventManager.TriggerEvent("log", new Dictionary<string, System.Object>() { 
			{ "message", InsertKeys(LocalizationManager.instance.GetLocalizedValue(PlatformDependentKey("tutorial_tap_cancel")))}
		});
		// "_entity" carries the title of the item being shown, for use in this message.
		EventManager.TriggerEvent("log", new Dictionary<string, System.Object>() { 
			{ "message", LocalizationManager.instance.GetLocalizedValue("tutorial_what_a_wonderful")},
			{ "_entity", infoPanel.title.text},
		});
		
		demoState = DemoState.TAP_CANCEL;
		ShowDemo();
	}
	
	/// <summary>
	/// After the info closes, the next inventory change is taken as the drop, whatever that change
	/// is.
	/// </summary>
	void ClosedItemInfo() {
		infoPanel.hidInfo.RemoveListener(ClosedItemInfo);
		playerInventory.inventoryUpdated.AddListener(DroppedItemListener);
		EventManager.TriggerEvent("log", new Dictionary<string, System.Object>() { 
			{ "message", InsertKeys(LocalizationManager.instance.GetLocalizedValue(PlatformDependentKey("tutorial_flick_across_to_drop")))}
		});
		
		demoState = DemoState.DROP_DOWN_FLICK;
		ShowDemo();
	}

	/// <summary>
	/// Detaches itself at once, so only the first inventory update after ClosedItemInfo counts.
	/// </summary>
	void DroppedItemListener(List<Item> items) {
		playerInventory.inventoryUpdated.RemoveListener(DroppedItemListener);
		EventManager.TriggerEvent("log", new Dictionary<string, System.Object>() { 
			{ "message", InsertKeys(LocalizationManager.instance.GetLocalizedValue(PlatformDependentKey("tutorial_finally_flick_downwards")))}
		});
		inventory.collapsed.AddListener(ClosedInventoryListener);

		demoState = DemoState.CLOSE_FLICK;
		ShowDemo();
	}

	/// <summary>
	/// Last step of the gesture chain: the demo ends and all five dpad buttons are enabled.
	/// </summary>
	void ClosedInventoryListener() {
		inventory.collapsed.RemoveListener(ClosedInventoryListener);
		
		EventManager.TriggerEvent("log", new Dictionary<string, System.Object>() { 
			{ "message", LocalizationManager.instance.GetLocalizedValue("tutorial_head_for_the_door")}
		});
		EventManager.TriggerEvent("log", new Dictionary<string, System.Object>() { 
			{ "message", LocalizationManager.instance.GetLocalizedValue("tutorial_and_thats_it")}
		});

		demoState = DemoState.FINISHED;

		// Replaces the array; it keeps five entries to match the index use in UpdateDpadCoroutine.
		dpadState = new bool[] { true, true, true, true, true };
		UpdateDpad();
	}
	
	/// <summary>
	/// Posts its message every time the hook fires. If the demo is still running, it also ends it
	/// here and detaches any pending step listener.
	/// </summary>
	void ReachedDoor() {
		EventManager.TriggerEvent("log", new Dictionary<string, System.Object>() { 
			{ "message", InsertKeys(LocalizationManager.instance.GetLocalizedValue(PlatformDependentKey("tutorial_simply_walk_into_the_door")))}
		});
		
		if (demoState != DemoState.FINISHED) {
			// RemoveAllListeners also drops PickUpItemsListener and DroppedItemListener, whichever
			// is attached.
			playerInventory.inventoryUpdated.RemoveAllListeners();
			inventory.unfolded.RemoveListener(InventoryOpenedListener);
			infoPanel.showedInfo.RemoveListener(TappedItemListener);
			infoPanel.hidInfo.RemoveListener(ClosedItemInfo);
			inventory.collapsed.RemoveListener(ClosedInventoryListener);
			
			demoState = DemoState.FINISHED;
			dpadState = new bool[] { true, true, true, true, true };
			UpdateDpad();
		}
	}
	
	/// <summary>
	/// Posted each time its hook tile fires.
	/// </summary>
	void WalkedSome() {
		EventManager.TriggerEvent("log", new Dictionary<string, System.Object>() { 
			{ "message", InsertKeys(LocalizationManager.instance.GetLocalizedValue(PlatformDependentKey("tutorial_did_you_know_you_could_walk")))}
		});
	}

	void BeforeSpiderWeb() {
		// Chooses between two messages by yokaiIndex, either 5 or 7, as written.
		if (game.playerMonster.yokaiIndex == 5 || game.playerMonster.yokaiIndex == 7) {
			EventManager.TriggerEvent("log", new Dictionary<string, System.Object>() { 
				{ "message", LocalizationManager.instance.GetLocalizedValue("tutorial_spiderweb_immune")}
			});
		} else {
			EventManager.TriggerEvent("log", new Dictionary<string, System.Object>() { 
				{ "message", LocalizationManager.instance.GetLocalizedValue("tutorial_spiderweb")}
			});
		}
	}

	/// <summary>
	/// Always posts two messages; only the first depends on yokaiIndex being 5.
	/// </summary>
	void SeenHitodama() {
		if (game.playerMonster.yokaiIndex == 5) {
			EventManager.TriggerEvent("log", new Dictionary<string, System.Object>() { 
				{ "message", LocalizationManager.instance.GetLocalizedValue("tutorial_hitodama_are_harmless_useless")}
			});
		} else {
			EventManager.TriggerEvent("log", new Dictionary<string, System.Object>() { 
				{ "message", LocalizationManager.instance.GetLocalizedValue("tutorial_hitodama_are_harmless")}
			});
		}
		// "_playerName" passes the given name resolved in Init.
		EventManager.TriggerEvent("log", new Dictionary<string, System.Object>() { 
			{ "message", LocalizationManager.instance.GetLocalizedValue("tutorial_has_spotted_an_enemy")},
			{ "_playerName", playerName}
		});
	}

	/// <summary>
	/// DelayedAction posts the message 0.1 s later rather than inside the wasKilled callback.
	/// </summary>
	void KilledHitodama() {
		StartCoroutine(animationHelper.DelayedAction(0.1f, () => {
			EventManager.TriggerEvent("log", new Dictionary<string, System.Object>() { 
				{ "message", LocalizationManager.instance.GetLocalizedValue("tutorial_feel_the_power")}
			});
		}));
	}

	void LeftHitodamaRoom() {
		StartCoroutine(animationHelper.DelayedAction(0.1f, () => {
			EventManager.TriggerEvent("log", new Dictionary<string, System.Object>() { 
				{ "message", LocalizationManager.instance.GetLocalizedValue("tutorial_longpress_ability_items")}
			});
		}));
	}
	
	void ExplainMinimap() {
		StartCoroutine(animationHelper.DelayedAction(0.1f, () => {
			EventManager.TriggerEvent("log", new Dictionary<string, System.Object>() { 
				{ "message", InsertKeys(LocalizationManager.instance.GetLocalizedValue(PlatformDependentKey("tutorial_minimap")))}
			});
		}));
	}
	
	void SeenNopperabou() {
		EventManager.TriggerEvent("log", new Dictionary<string, System.Object>() { 
			{ "message", LocalizationManager.instance.GetLocalizedValue("tutorial_dont_forget_items")}
		});
		EventManager.TriggerEvent("log", new Dictionary<string, System.Object>() { 
			{ "message", InsertKeys(LocalizationManager.instance.GetLocalizedValue(PlatformDependentKey("tutorial_lure_them_in")))}
		});
	}
	
	/// <summary>
	/// Picks one of three messages. Full HP and SP wins first; otherwise yokaiIndex 20 or 14 gets
	/// its own text; any other case gets the default.
	/// </summary>
	void PastNopperabou() {
		Attributes s = game.playerMonster.stats;
		// Both resources must sit at their maximum; being full in only one falls through to the
		// other branches.
		if (s.hp.currentValue == s.hp.maximumValue && s.sp.currentValue == s.sp.maximumValue) {
			EventManager.TriggerEvent("log", new Dictionary<string, System.Object>() { 
				{ "message", LocalizationManager.instance.GetLocalizedValue("tutorial_won_full_hp_sp")},
				{ "_playerName", playerName}
			});
		} else if (game.playerMonster.yokaiIndex == 20 || game.playerMonster.yokaiIndex == 14) {
			// Both non-full branches pass their localized text through InsertKeys.
			EventManager.TriggerEvent("log", new Dictionary<string, System.Object>() { 
				{ "message", InsertKeys(LocalizationManager.instance.GetLocalizedValue(PlatformDependentKey("tutorial_won_needs_rest_but_nope")))},
				{ "_playerName", playerName}
			});
		} else {
			EventManager.TriggerEvent("log", new Dictionary<string, System.Object>() { 
				{ "message", InsertKeys(LocalizationManager.instance.GetLocalizedValue(PlatformDependentKey("tutorial_won_needs_rest")))},
				{ "_playerName", playerName}
			});
		}
	}
	
	/// <summary>
	/// Fired by the hook placed on the same tile as the tutorial omamori item.
	/// </summary>
	void Amulet() {
		EventManager.TriggerEvent("log", new Dictionary<string, System.Object>() { 
			{ "message", LocalizationManager.instance.GetLocalizedValue("tutorial_congratulations")}
		});
	}
	
	/// <summary>
	/// Posts the hunger message only on the second satiation event after enable; the counter keeps
	/// rising, so it never fires again.
	/// </summary>
	void HungerListener(Dictionary<string, object> dict) {
		if (++counter != 2) {
			return;
		}
		
		EventManager.TriggerEvent("log", new Dictionary<string, System.Object>() { 
			{ "message", LocalizationManager.instance.GetLocalizedValue("tutorial_hunger")}
		});
	}
	
	/// <summary>
	/// Applies demoState: it stops the old animation, sets up the icon's anchors and a new looping
	/// coroutine, and sets drawer buttons and flick restrictions. It reads inventory,
	/// inventoryDrawer and the flick subscribers, so UpdateDpadCoroutine must already have filled
	/// them.
	/// </summary>
	void ShowDemo() {
		if (demoEnumerator != null) {
			StopCoroutine(demoEnumerator);
			demoEnumerator = null;
		}
		
		Vector3 start = Vector3.zero;
		Vector3 finish = Vector3.zero;
		
		// Most gesture positions are offsets from the inventory panel's anchoredPosition, in that
		// panel's anchor space.
		RectTransform t = inventory.GetComponent<RectTransform>();
		switch (demoState) {
			case DemoState.DOUBLE_TAP:
				// Moves the icon under the log's parent and copies the log's pivot and anchors, so
				// the offsets below are in the log's coordinates.
				RectTransform r = messageLog.GetComponent<RectTransform>();
				touchIcon.transform.SetParent(messageLog.transform.parent, false);
				touchIcon.rectTransform.pivot = r.pivot;
				touchIcon.rectTransform.anchorMin = r.anchorMin;
				touchIcon.rectTransform.anchorMax = r.anchorMax;

				// Taps 200 units right of and 5 units below the log's anchored position.
				demoEnumerator = DoubleTap(r.anchoredPosition.x + 200f, r.anchoredPosition.y - 5f);
				inventoryDrawer.SetAllButtonsInteractive(false);
				groundDrawer.SetAllButtonsInteractive(false);
				inventoryFlickSubscriber.RestrictFlicks(true, true, true, true);
				groundFlickSubscriber.RestrictFlicks(true, true, true, true);
				break;
				
			case DemoState.PICK_UP_FLICK:
				// Flick path across the inventory panel. For example, with t at (100, 40): left
				// dpad gives (40,40)→(110,40), and right dpad mirrors it to (160,40)→(90,40).
				start = new Vector3(t.anchoredPosition.x - 60f, t.anchoredPosition.y);
				finish = new Vector3(t.anchoredPosition.x + 10f, t.anchoredPosition.y);
				if (Persistence.dpad == (int)Directional.RIGHT) {
					start = new Vector3(t.anchoredPosition.x + 60f, t.anchoredPosition.y);
					finish = new Vector3(t.anchoredPosition.x - 10f, t.anchoredPosition.y);
				}
				touchIcon.rectTransform.pivot = t.pivot;
				touchIcon.rectTransform.anchorMin = t.anchorMin;
				touchIcon.rectTransform.anchorMax = t.anchorMax;
				
				demoEnumerator = Flick(start, finish);
				inventoryDrawer.SetAllButtonsInteractive(false);
				groundDrawer.SetAllButtonsInteractive(false);
				inventoryFlickSubscriber.RestrictFlicks(true, true, true, true);
				// The ground drawer has one restriction flag cleared, which one depending on the
				// dpad side; all inventory flags stay set.
				if (Persistence.dpad == (int)Directional.RIGHT) groundFlickSubscriber.RestrictFlicks(false, true, true, true);
				else groundFlickSubscriber.RestrictFlicks(true, true, false, true);
				break;
				
			// A vertical flick 55 units up from the panel origin; only the fourth inventory flag
			// is cleared.
			case DemoState.OPEN_FLICK:
				start = new Vector3(t.anchoredPosition.x, t.anchoredPosition.y);
				finish = new Vector3(t.anchoredPosition.x, t.anchoredPosition.y + 55f);
				
				demoEnumerator = Flick(start, finish);
				inventoryDrawer.SetAllButtonsInteractive(false);
				groundDrawer.SetAllButtonsInteractive(false);
				inventoryFlickSubscriber.RestrictFlicks(true, true, true, false);
				groundFlickSubscriber.RestrictFlicks(true, true, true, true);
				break;
				
			case DemoState.TAP_ITEM:
				// Taps 65 units above the panel origin; only inventory buttons are made
				// interactive for this step.
				demoEnumerator = EndlessTap(t.anchoredPosition.x, t.anchoredPosition.y + 65f);
				inventoryDrawer.SetAllButtonsInteractive(true);
				groundDrawer.SetAllButtonsInteractive(false);
				inventoryFlickSubscriber.RestrictFlicks(true, true, true, true);
				groundFlickSubscriber.RestrictFlicks(true, true, true, true);
				break;
				
			case DemoState.TAP_CANCEL:
				// Tap position is 70 units to one side, mirrored by dpad side, and 4 units down.
				float tx = -70f;
				if (Persistence.dpad == (int)Directional.RIGHT) tx = 70f; 
				demoEnumerator = EndlessTap(t.anchoredPosition.x + tx, t.anchoredPosition.y - 4f);
				inventoryDrawer.SetAllButtonsInteractive(false);
				groundDrawer.SetAllButtonsInteractive(false);
				inventoryFlickSubscriber.RestrictFlicks(true, true, true, true);
				groundFlickSubscriber.RestrictFlicks(true, true, true, true);
				break;
				
			case DemoState.DROP_DOWN_FLICK:
				// The reverse of the pick-up flick, 32 units higher, with the cleared flag now on
				// the inventory drawer and mirrored by side.
				start = new Vector3(t.anchoredPosition.x + 10f, t.anchoredPosition.y + 32f);
				finish = new Vector3(t.anchoredPosition.x - 60f, t.anchoredPosition.y + 32f);
				if (Persistence.dpad == (int)Directional.RIGHT) {
					start = new Vector3(t.anchoredPosition.x - 10f, t.anchoredPosition.y + 32f);
					finish = new Vector3(t.anchoredPosition.x + 60f, t.anchoredPosition.y + 32f);
				}
				
				demoEnumerator = Flick(start, finish);
				inventoryDrawer.SetAllButtonsInteractive(false);
				groundDrawer.SetAllButtonsInteractive(false);
				groundFlickSubscriber.RestrictFlicks(true, true, true, true);
				if (Persistence.dpad == (int)Directional.RIGHT) inventoryFlickSubscriber.RestrictFlicks(true, true, false, true);
				else inventoryFlickSubscriber.RestrictFlicks(false, true, true, true);
				break;
				
			// Flicks from 60 units above back down to the panel origin; only the second inventory
			// flag is cleared.
			case DemoState.CLOSE_FLICK:
				start = new Vector3(t.anchoredPosition.x, t.anchoredPosition.y + 60f);
				finish = new Vector3(t.anchoredPosition.x, t.anchoredPosition.y);
				
				demoEnumerator = Flick(start, finish);
				inventoryDrawer.SetAllButtonsInteractive(false);
				groundDrawer.SetAllButtonsInteractive(false);
				inventoryFlickSubscriber.RestrictFlicks(true, false, true, true);
				groundFlickSubscriber.RestrictFlicks(true, true, true, true);
				break;
		}
		
		// NOTHING and FINISHED have no switch case, so demoEnumerator stays null; the icon is
		// hidden and every restriction is lifted instead.
		if (demoState == DemoState.NOTHING || demoState == DemoState.FINISHED) {
			touchIcon.gameObject.SetActive(false);
			inventoryDrawer.SetAllButtonsInteractive(true);
			groundDrawer.SetAllButtonsInteractive(true);
			inventoryFlickSubscriber.RestrictFlicks(false, false, false, false);
			groundFlickSubscriber.RestrictFlicks(false, false, false, false);
		} else {
			// Every gesture case has just assigned demoEnumerator, so the coroutine is not null
			// here.
			touchIcon.gameObject.SetActive(true);
			StartCoroutine(demoEnumerator);
		}
	}

	/// <summary>
	/// One tap lasts 0.2 s between Press and Release.
	/// </summary>
	IEnumerator Tap(float x, float y) {
		touchIcon.rectTransform.anchoredPosition = new Vector3(x, y, 0f);
		touchIcon.Press();
		yield return new WaitForSeconds(0.2f);
		touchIcon.Release();
	}

	IEnumerator EndlessTap(float x, float y) {
		while (true) {
			// Yielding the IEnumerator runs Tap nested, so each loop lasts 0.9 s: a 0.2 s tap plus
			// 0.7 s rest.
			yield return Tap(x, y);
			yield return new WaitForSeconds(0.7f);
		}
	}
	
	/// <summary>
	/// Each loop lasts 1.3 s: tap 0.2, gap 0.2, tap 0.2, rest 0.7.
	/// </summary>
	IEnumerator DoubleTap(float x, float y) {
		while (true) {
			yield return StartCoroutine(Tap(x, y));
			yield return new WaitForSeconds(0.2f);
			yield return StartCoroutine(Tap(x, y));
			yield return new WaitForSeconds(0.7f);
		}
	}

	/// <summary>
	/// Each loop jumps to start and presses, waits 0.1 s, moves to finish over flickAnimationTime
	/// along flickAnimationCurve, releases, then rests flickAnimationRest.
	/// </summary>
	IEnumerator Flick(Vector3 start, Vector3 finish) {
		while (true) {
			touchIcon.rectTransform.anchoredPosition = start;
			touchIcon.Press();
			yield return new WaitForSeconds(0.1f);
			yield return StartCoroutine(animationHelper.MoveFromTo(touchIcon.rectTransform, start, finish, flickAnimationTime, flickAnimationCurve));
			touchIcon.Release();
			yield return new WaitForSeconds(flickAnimationRest);
		}
	}

	/// <summary>
	/// These subscriptions mirror OnDisable, so each handler is attached only while the component
	/// is enabled.
	/// </summary>
	void OnEnable() {
		EventManager.StartListeningNoArgs("ui change", UpdateDpad);
		EventManager.StartListeningNoArgs("menu on", HideTouchIcon);
		EventManager.StartListeningNoArgs("menu off", ShowTouchIcon);
		EventManager.StartListening("new satiation level", HungerListener);
		EventManager.StartListeningNoArgs("finish tutorial", FinishTutorial);
	}

	void OnDisable() {
		EventManager.StopListeningNoArgs("ui change", UpdateDpad);
		EventManager.StopListeningNoArgs("menu on", HideTouchIcon);
		EventManager.StopListeningNoArgs("menu off", ShowTouchIcon);
		EventManager.StopListening("new satiation level", HungerListener);
		EventManager.StopListeningNoArgs("finish tutorial", FinishTutorial);
	}
	
	/// <summary>
	/// Through the "ui change" event this reruns on every UI change, which re-picks the panels and
	/// restarts the demo for the new side.
	/// </summary>
	void UpdateDpad() {
		StartCoroutine(UpdateDpadCoroutine());
	}

	/// <summary>
	/// Waiting for the end of the frame lets the triggering change settle before panels and dpad
	/// buttons are read.
	/// </summary>
	IEnumerator UpdateDpadCoroutine() {
		// i don't trust that persistence has been set properly when this event is triggered
		// and i don't trust that ui has necessarily updated yet either... hence the yield...
		yield return new WaitForEndOfFrame();
		
		GameObject dpad;
		// A right-hand dpad puts the inventory, ground and info panels on the left, and the other
		// way round.
		if (Persistence.dpad == (int)Directional.RIGHT) {
			dpad = directionalPadRight;
			infoPanel = infoPanelLeft;
			inventory = inventoryLeft;
			ground = groundLeft;
		} else {
			dpad = directionalPadLeft;
			infoPanel = infoPanelRight;
			inventory = inventoryRight;
			ground = groundRight;
		}
		
		inventoryDrawer = inventory.GetComponent<CollapsibleDrawer>();
		groundDrawer = ground.GetComponent<CollapsibleDrawer>();
		inventoryFlickSubscriber = inventory.GetComponent<FlickSubscriber>();
		groundFlickSubscriber = ground.GetComponent<FlickSubscriber>();
		
		int index = 0;
		// Buttons take their dpadState flag in GetComponentsInChildren order, so the child order
		// must match the Directional indices.
		foreach (Button b in dpad.GetComponentsInChildren<Button>()) {
			b.interactable = dpadState[index++];
		}
		
		// Reruns the current step on the panels just chosen.
		ShowDemo();
	}

	/// <summary>
	/// The step saved while a menu is open; ShowTouchIcon restores it.
	/// </summary>
	DemoState savedState;
	/// <summary>
	/// On "menu off" the saved step is restored, except once the demo has finished.
	/// </summary>
	void ShowTouchIcon() {
		if (demoState != DemoState.FINISHED) {
			demoState = savedState;
			ShowDemo();
		}
	}

	/// <summary>
	/// On "menu on" the step is stored and replaced with NOTHING, so the icon hides and drawers are
	/// unrestricted while the menu is up.
	/// </summary>
	void HideTouchIcon() {
		savedState = demoState;
		demoState = DemoState.NOTHING;
		ShowDemo();
	}
}
