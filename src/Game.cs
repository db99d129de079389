/*
 * Runs a turn-based dungeon game in Unity. It builds or restores levels, turns one actor into the
 * player, and advances turns by pulling GameResult values from one long-lived iterator inside the
 * StepGame coroutine. Player input arrives as "step game" events, which hand the chosen action to
 * the PlayerBrain and start stepping. The iterator yields whenever an action needs time to animate
 * or the player must choose, and StepGame waits out those times before pulling again. Level
 * changes store the current floor in levelSnapshots, indexed through levelIndexDiff, and rebuild
 * the destination from its snapshot or generate it fresh. Death, a boss kill, or save & quit write
 * stats or a save through Persistence and then load another scene.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System;
using UnityEngine.Events;
using System.Runtime.Serialization;

using Rewired;
using Facepunch.Steamworks;

public class Game : MonoBehaviour {

  public GameObject gameOverMessage;
  public MessageLog messageLog;
  /// <summary>
  /// Used only when no saved game exists. If it is above zero, null snapshots are inserted for the
  /// skipped floors so that snapshot positions still line up with floor numbers.
  /// </summary>
  public int startingLevelIndex;

  public AudioClip playerDeathSfx;
  public AudioClip dungeonBgm;
  public AudioClip lastLevelBgm;

  public Tutorial tutorial;
  /// <summary>
  /// Actor index of the boss spawned by BossListener, or -1 on a fresh run. ActorDiedListener
  /// compares each "died" index with it to detect the win.
  /// </summary>
  public int bossActorIndex;

  /// <summary>
  /// Invoked together with level.tickEvent, and only after the player's own turn has finished and
  /// the turn order has advanced.
  /// </summary>
  public LevelTickEvent levelTickEvent;

  public DisablerHat savingScreen;
  public DisablerHat uploadingScreen;
  public DisablerHat uploadingSuccess;
  public DisablerHat uploadingFailure;

  public GameObject fadeScreen;

  public bool showDebugInfo;

  [HideInInspector]
  public Level level;
  [HideInInspector]
  public int currentLevelIndex;

  [HideInInspector]
  public Actor playerMonster;

  [HideInInspector]
  public int safeguard;

  [HideInInspector]
  public List<int> collectedAmulets;

  [HideInInspector]
  public Stats stats;

  /// <summary>
  /// Actor whose turn the iterator is processing; set when the iterator picks the next actor that
  /// has no action.
  /// </summary>
  private Actor currentActor;
  private PlayerBrain player;
  private World world;
  /// <summary>
  /// Created once by ProcessGame and kept across StepGame calls, so the iterator's local state,
  /// including a half-finished action, survives between player inputs.
  /// </summary>
  private IEnumerator<GameResult> iterator;
  private List<IAction> actions;
  private IAction currentAction;
  /// <summary>
  /// One snapshot per kept floor, ordered by floor; position = floor number + levelIndexDiff.
  /// Entries can be null for floors skipped by startingLevelIndex.
  /// </summary>
  private List<Level.Snapshot> levelSnapshots;

  private UnityAction<Dictionary<string, object>> pauseListener;

  private UnityAction<Dictionary<string, object>> resumeListener;

  private GameManager gameManager;

  private bool ignoringInput;

  private GameMode gameMode;
  private bool isGameFinished;

  /// <summary>
  /// The same object the iterator yields every time, so setting infiniteBlock here (pause, resume,
  /// level change) is seen directly by both StepGame and the iterator.
  /// </summary>
  private GameResult gameResult;

  private bool startingTheGame;

  private Player reInputPlayer;

  private WaitForEndOfFrame waitForEndOfFrame;

  /// <summary>
  /// Offset from floor number to snapshot position. It starts at 0 and drops by one each time
  /// BreakStairs removes the oldest snapshot.
  /// </summary>
  private int levelIndexDiff;

  private Stats.Ending savedEnding;

  /// <summary>
  /// Cap on kept snapshots. PlayBgm also uses it to pick the last-level track every tenth floor,
  /// and it is the safeguard threshold.
  /// </summary>
  private const int MAX_SAVED_LEVELS = 10;

  /// <summary>
  /// Makes GameOverContinue act only once, even if it is called several times.
  /// </summary>
  private bool isGameOverContinueListenerHandled;

  /// <summary>
  /// Largest delay requested by "side effect" events since StepGame last consumed it. The iterator
  /// also treats a non-zero value as a reason to yield.
  /// </summary>
  private float sideEffectsBlockingTime;

  /// <summary>
  /// Makes ToTheNextScreen act only once.
  /// </summary>
  private bool toTheNextScreenHandled;

  void OnEnable() {
    // Pause holds StepGame in its end-of-frame wait loop by setting infiniteBlock, and resume
    // releases it. Both do nothing before the first step has produced a result.
    pauseListener = delegate (Dictionary<string, object> args) {
      if (gameResult != null) {
        gameResult.infiniteBlock = true;
      }
    };

    resumeListener = delegate (Dictionary<string, object> args) {
      if (gameResult != null) {
        gameResult.infiniteBlock = false;
      }
    };

    EventManager.StartListening("pause", pauseListener);
    EventManager.StartListening("resume", resumeListener);
    EventManager.StartListeningOneArg("step game", StepGameListener);
    EventManager.StartListening("step game", StepGameListener);
    EventManager.StartListeningNoArgs("save & quit", SaveAndQuit);
    EventManager.StartListeningNoArgs("block input", BlockInputListener);
    EventManager.StartListeningOneArg("unblock input", UnBlockInputListener);
    EventManager.StartListeningOneArg("side effect", SideEffectListener);
    EventManager.StartListeningOneArg("boss", BossListener);
    EventManager.StartListeningOneArg("died", ActorDiedListener);
  }

  void OnDisable() {
    EventManager.StopListening("pause", pauseListener);
    EventManager.StopListening("resume", resumeListener);
    EventManager.StopListeningOneArg("step game", StepGameListener);
    EventManager.StopListeningNoArgs("save & quit", SaveAndQuit);
    EventManager.StopListeningNoArgs("block input", BlockInputListener);
    EventManager.StopListeningOneArg("unblock input", UnBlockInputListener);
    EventManager.StopListeningOneArg("side effect", SideEffectListener);
    EventManager.StopListeningOneArg("boss", BossListener);
    EventManager.StopListeningOneArg("died", ActorDiedListener);
  }

  public void ChangeLevel(Stairs stairs, int direction) {
    StartCoroutine(ChangeLevelCoroutine(stairs, direction));
  }

  /// <summary>
  /// Conceals the UI and moves the turn order past the player, then removes the player so the
  /// stored snapshot of the old floor holds no player. The old floor's tiles are shrunk to zero
  /// ring by ring, one ring every 0.01 seconds, before its root object is destroyed.
  /// </summary>
  private IEnumerator ChangeLevelCoroutine(Stairs stairs, int direction) {
    EventManager.TriggerEventNoArgs("ui conceal");
    level.AdvanceActor();
    level.RemoveActor(playerMonster);
    // Stored at the mapped position, so returning later restores the floor as it was left.
    levelSnapshots[CurrentIndexToLevelIndex(currentLevelIndex)] = level.TakeSnapshot();
    var oldLevelTileCircles = TileCircles();
    foreach (var tileCircle in oldLevelTileCircles) {
      foreach (var tileObj in tileCircle) {
        if (tileObj == null) {
          break;
        }
        tileObj.localScale = Vector3.zero;
      }
      yield return new WaitForSeconds(0.01f);
    }
    DestroyObject(level.masterTransform.gameObject);
    currentLevelIndex = stairs.destination;
    TransferAction.Log(direction, stairs.destination);
    // A mapped position inside the list means the floor was visited before and is rebuilt from its
    // snapshot. Otherwise the floor is new and is generated.
    if (CurrentIndexToLevelIndex(currentLevelIndex) < levelSnapshots.Count) {
      var levelSnapshot = levelSnapshots[CurrentIndexToLevelIndex(currentLevelIndex)];
      world.MakeLevel(this, gameMode, currentLevelIndex, levelSnapshot);
      // Drops the player's own actor entry from the stored snapshot before Restore, so the player
      // actor is not created a second time on the restored floor.
      for (int i = 0; i < levelSnapshot.actorSnapshots.Count; i++) {
        if (levelSnapshot.actorSnapshots[i].actorIndex == playerMonster.actorIndex) {
          levelSnapshot.actorSnapshots.RemoveAt(i);
          break;
        }
      }
      // The player appears on the stairs whose index the used stairs name as destinationStairs.
      var targetPos = level.stairsList[stairs.destinationStairs].transform.position;
      PlacePlayer(targetPos);
      level.Restore(this, levelSnapshot);
      level.RefreshVisibility(playerMonster.fov);
    } else {
      // New floor: the player gets an extra action's worth of energy, its first snapshot is
      // appended, and BreakStairs may trim the oldest one. The score rises by 100, and
      // maxFloorReached stores a one-based floor, so entering floor index 4 makes it at least 5.
      world.MakeLevel(this, gameMode, currentLevelIndex, null);
      PlacePlayer(level.stairsList[stairs.destinationStairs].transform.position);
      level.RefreshVisibility(playerMonster.fov);
      playerMonster.energy.energy += Energy.ACTION_COST;
      levelSnapshots.Add(level.TakeSnapshot());
      BreakStairs();
      stats.maxFloorReached = Mathf.Max(currentLevelIndex + 1, stats.maxFloorReached);
      player.score += 100;
    }

    // Runs for both branches: effects on the landing tile apply, the player's turn executor runs,
    // and visibility is rebuilt from scratch.
    level.ApplyEffects(playerMonster);
    playerMonster.turnExecutor.ExecuteTurn(playerMonster);
    level.DirtyVisibility();
    level.RefreshVisibility(playerMonster.fov);

    // Rings are gathered around the new position and hidden first, then grown back to full size
    // ring by ring, mirroring the shrink of the old floor.
    var newLevelTileCircles = TileCircles();
    foreach (var tileCircle in newLevelTileCircles) {
      foreach (var tileObj in tileCircle) {
        tileObj.localScale = Vector3.zero;
      }
    }

    EventManager.TriggerEvent("init minimap", new Dictionary<string, object>() {
      { "width", level.width },
      { "height", level.height },
      { "levelIndex", currentLevelIndex }
    });

    EventManager.TriggerEventNoArgs("ui reveal");

    Vector3 scale = new Vector3(1f, 1f, 1f);
    foreach (var tileCircle in newLevelTileCircles) {
      foreach (var tileObj in tileCircle) {
        tileObj.localScale = scale;
      }
      yield return new WaitForSeconds(0.01f);
    }

    PlayBgm();

    // Releases StepGame from its infiniteBlock wait so turn processing goes on in the new level.
    gameResult.infiniteBlock = false;
  }

  /// <summary>
  /// Once more than 10 snapshots exist, the oldest is dropped and the new oldest is marked as
  /// having destroyed stairs. The offset drops by one so the remaining floors still map correctly.
  /// </summary>
  private void BreakStairs() {
    if (levelSnapshots.Count > MAX_SAVED_LEVELS) {
      levelSnapshots.RemoveAt(0);
      levelSnapshots[0].areStairsDestroyed = true;
      levelIndexDiff--;
    }
  }

  /// <summary>
  /// Example: with 11 snapshots for floors 0 to 10, BreakStairs sets the offset to -1. Floor 10
  /// then maps to position 9, the last of the 10 left.
  /// </summary>
  private int CurrentIndexToLevelIndex(int currentIndex) {
    return currentIndex + levelIndexDiff;
  }

  /// <summary>
  /// Builds 19 rings for radii 1 to 19 from the coordinates FOV.SquareBorder returns around the
  /// player's truncated position; the player's own tile is not in any ring. In-bounds map tiles,
  /// with their stairs and doors, are always added. Actors, items, effects and decor are added only
  /// on tiles the player can currently see. A ring can be empty.
  /// </summary>
  private List<List<Transform>> TileCircles() {
    List<List<Transform>> result = new List<List<Transform>>();

    int xx = (int) playerMonster.transform.position.x;
    int yy = (int) playerMonster.transform.position.y;

    for (int r = 1; r < 20; r++) {
      int[,] circle = FOV.SquareBorder(xx, yy, r);
      List<Transform> ring = new List<Transform>();
      for (int i = 0, height = circle.GetLength(0); i < height; i++) {
        int x = circle[i, 0];
        int y = circle[i, 1];
        Vector3 pos = new Vector3(x, y);
        Vec2d posVec = new Vec2d(x, y);
        if (x >= 0 && x < level.width && y >= 0 && y < level.height) {
          if (level.mapLayer[y, x] != null) {
            ring.Add(level.mapLayer[y, x].transform);
            Stairs stair;
            if (level.stairsByTile.TryGetValue(posVec, out stair)) {
              ring.Add(stair.transform);
            }
            Door door;
            if (level.doorsByTile.TryGetValue(posVec, out door)) {
              ring.Add(door.transform);
            }
            // A tile counts as visible when its fovMap entry equals the player's fov.id. The same
            // test is used by SeenByThePlayer.
            if (playerMonster.fov.fovMap[y, x] == playerMonster.fov.id) {
              Actor actor = level.ActorAt(pos);
              if (actor != null) {
                ring.Add(actor.transform);
              }
              Pile items = level.ItemsAt(pos);
              if (items != null) {
                foreach (Item item in items.GetItems()) {
                  if (item != null) {
                    ring.Add(item.transform); 
                  }
                }
              }
              EffectPile effects = level.EffectsAt(pos);
              if (effects != null) {
                foreach (Effect effect in effects.GetEffects()) {
                  ring.Add(effect.transform);
                }
              }
              DecorPile decorPile;
              if (level.decorByTile.TryGetValue(posVec, out decorPile)) {
                foreach (var decor in decorPile.Decor()) {
                  if (decor != null) {
                    ring.Add(decor.transform);
                  }
                }
              }
            }
          }
        }
      }
      result.Add(ring);
    }

    return result;
  }

	private void Awake () {
    // Looks up the object named "GameManager" in the scene; game mode, player index and name are
    // read from it later.
    gameManager = GameObject.Find("GameManager").GetComponent<GameManager>();
    ignoringInput = false;
	}

  /// <summary>
  /// Enables the d-pad map that matches the saved d-pad setting plus the System map. Level setup
  /// waits in a coroutine until localization is ready, because the welcome log and boss texts need
  /// localized strings.
  /// </summary>
  private void Start() {
    PlatformInit();
    waitForEndOfFrame = new WaitForEndOfFrame();

    StartCoroutine(WaitForLanguageToLoad());

    reInputPlayer = ReInput.players.GetPlayer(0);
    ControllerMapSwitch.Reset();
    reInputPlayer.controllers.maps.SetMapsEnabled(true, Persistence.dpad == (int)Directional.RIGHT ? RewiredConsts.Category.DEFAULT_MAP_DPAD_RIGHT : RewiredConsts.Category.DEFAULT_MAP_DPAD_LEFT);
    reInputPlayer.controllers.maps.SetMapsEnabled(true, RewiredConsts.Category.System);
    InputRuler.instance.state = InputRuler.STATE_DEFAULT;
  }

  private void PlatformInit() {
  }

  private IEnumerator WaitForLanguageToLoad() {
    // Polls once per frame; setup never runs if localization never becomes ready.
    while (!LocalizationManager.instance.GetIsReady()) {
      yield return null;
    }

    StartAfterLanguageLoaded();
  }

  private void StartAfterLanguageLoaded() {
    if (showDebugInfo) {
      Debug.Log("started!");
    }

    // Resets game-wide flags and the snapshot list before deciding between restoring a save and
    // starting fresh.
    gameMode = gameManager.gameMode;
    isGameFinished = false;
    Visibility.omniscience = false;
    Visibility.stairscience = false;
    levelSnapshots = new List<Level.Snapshot>();
    world = GameObject.Find("World").GetComponent<World>();
    stats = Persistence.LoadStats();

    EventManager.TriggerEventNoArgs("ui change");
    // A stored current game takes priority over startingLevelIndex and tutorial setup.
    if (Persistence.IsCurrentGamePresent()) {
      RestoreFromSnapshot(Persistence.LoadCurrentGame());
    } else {
      startingTheGame = true;
      currentLevelIndex = startingLevelIndex;
      bossActorIndex = -1;
      // Manually insert null snapshots if we start with a non-zero level
      if (currentLevelIndex > 0) {
        // Example: starting at floor 3 adds three nulls, so the first real snapshot lands at
        // position 3, matching CurrentIndexToLevelIndex(3) with offset 0.
        for (int i = 0; i < currentLevelIndex; i++) {
          levelSnapshots.Add(null);
        }
      }

      if (gameMode.mode == GameMode.TUTORIAL) {
        tutorial.gameObject.SetActive(true);
        world.MakeTutorialLevel(this, gameMode, currentLevelIndex, null);
        // The tutorial player starts at the center of the third room, so the tutorial level needs
        // at least three rooms.
        var pos = level.rooms[2];
        Vector3 position = new Vector3(pos.cell.centerX, pos.cell.centerY, 0);
        PlacePlayer(position);
        tutorial.Init(this);
      } else {
        // Each entry v becomes v-1 or v, since the integer Random.Range excludes its upper bound;
        // 5 becomes 4 or 5. Only new runs do this; restored runs keep their saved values.
        for (int i = 0; i < world.scrollLevels.Length; i++) {
          int level = world.scrollLevels[i] - 1;
          int lowerBound = level;
          int upperBound = level + 2;
          world.scrollLevels[i] = UnityEngine.Random.Range(lowerBound, upperBound);
        }

        world.MakeLevel(this, gameMode, currentLevelIndex, null);
        PlacePlayerInRandomRoom();
        EventManager.TriggerEvent(
            "log", new Dictionary<string, object>() {
                {
                    "message", LocalizationManager.instance.GetLocalizedValue("welcome_message")
                }
            });
      }
      level.RefreshVisibility(playerMonster.fov);
      // A new run gives the player one action's worth of energy before the first snapshot is
      // taken.
      playerMonster.energy.energy = Energy.ACTION_COST;
      levelSnapshots.Add(level.TakeSnapshot());
      collectedAmulets = new List<int>();
    }

    EventManager.TriggerEvent("init minimap", new Dictionary<string, object>() {
      { "width", level.width },
      { "height", level.height },
      { "levelIndex", currentLevelIndex }
    });

    actions = new List<IAction>();
    EventManager.TriggerEventNoArgs("ui reveal");
    EventManager.TriggerEvent("player name", new Dictionary<string, object>() {
      { "name", gameManager.playerName }
    });
    Persistence.LoadSoundSettings();
    PlayBgm();
  }

  private void PlacePlayerInRandomRoom() {
    TileCell selectedRoom = null;
    // Takes the first room in level.rooms that did not come from a blueprint.
    foreach (TileCell room in level.rooms) {
      if (!room.cell.isBlueprint) {  // Exclude rooms from blueprints
        selectedRoom = room;
        break;
      }
    }

    // Find a position that is a portal of the room or can reach one.
    Vector3 pos = Vector3.zero;
    Vec2d exit = new Vec2d();
    bool exitFound = false;
    // Samples positions in the room until one lies on a portal or has a non-empty path to any
    // portal. There is no attempt limit.
    while (!exitFound) {
      exit = world.InRoomPosition(level, selectedRoom.cell);
      pos = exit.ToVector3();
      foreach (Vector3 portal in selectedRoom.portals) {
        if (pos == portal) {
          exitFound = true;
          break;
        }
        // Make sure we can get to that portal to avoid getting stuck.
        var path = PathFinder.FindPath(
            level, null, exit, new Vec2d(portal));
        if (path.Length > 0) {
          exitFound = true;
          break;
        }
      }
    }

    PlacePlayer(pos);
  }

  private void PlayBgm() {
    // Adds one to get a one-based floor: world index 9 gives 10, and 10 % 10 == 0 plays
    // lastLevelBgm.
    if ((world.currentLevelIndex + 1) % MAX_SAVED_LEVELS == 0) {
      SoundManager.instance.PlayBgm(lastLevelBgm);
    } else {
      SoundManager.instance.PlayBgm(dungeonBgm);
    }
  }

  /// <summary>
  /// Order matters here. The snapshot list and levelIndexDiff must be restored before the current
  /// floor is looked up, and the level must be built and restored before the player actor can be
  /// found by its saved actor index.
  /// </summary>
  private void RestoreFromSnapshot(Snapshot snapshot) {
    currentLevelIndex = snapshot.currentLevelIndex;
    YokaiIndex.actorIndex = snapshot.actorIndex;
    gameMode = snapshot.gameMode;
    gameManager.gameMode = gameMode;


    foreach (var levelSnapshot in snapshot.levelSnapshots) {
      levelSnapshots.Add(levelSnapshot);
    }
    world.usedBlueprints = snapshot.usedBlueprints;
    if (snapshot.scrollLevels != null && snapshot.scrollLevels.Length > 0) {
      world.scrollLevels = snapshot.scrollLevels;
    }
    ItemIndex.instance.placedAmulets = snapshot.placedAmulets;

    levelIndexDiff = snapshot.levelIndexDiff;

    Level.Snapshot currentLevelSnapshot = levelSnapshots[CurrentIndexToLevelIndex(currentLevelIndex)];
    world.MakeLevel(this, gameMode, currentLevelIndex, currentLevelSnapshot);
    level.Restore(this, currentLevelSnapshot);
    // playerIndex in the save is an actor index within the level, not a yokai index.
    MakeMonsterIntoPlayer(level.GetActorByIndex(snapshot.playerIndex));
    player.Restore(snapshot.player);
    player.OnPositionChanged(Vector3.zero);
    level.DirtyUnitVisibility();
    level.RefreshVisibility(playerMonster.fov);
    messageLog.log = snapshot.log;
    messageLog.log.Restore();
    messageLog.ShowLog();
    // -1 comes from OnDeserializing when the save lacks originalYokaiIndex. The player actor's own
    // yokaiIndex is then used instead.
    if (snapshot.originalYokaiIndex == -1) {
      gameManager.playerIndex = playerMonster.yokaiIndex;
    } else {
      gameManager.playerIndex = snapshot.originalYokaiIndex;
    }
    gameManager.playerName = player.givenName;
    collectedAmulets = snapshot.collectedAmulets;
    bossActorIndex = snapshot.bossActorIndex;
  }

  /// <summary>
  /// Adds a PlayerBrain and swaps it in, points the camera at the actor, and links hp, sp, ability
  /// and status-effect changes to global UI events. Each link is fired once right away (Change(0),
  /// Invoke) so the UI shows current values. The per-actor overhead drawers are removed from the
  /// player.
  /// </summary>
  public void MakeMonsterIntoPlayer(Actor monster) {
    playerMonster = monster;
    player = monster.gameObject.AddComponent<PlayerBrain>();
    player.SetUpStats(stats);
    playerMonster.SwitchBrains(player);

    playerMonster.visibility.UpdateMinimapSymbolColor();

    playerMonster.ClearMemory();
    Camera.main.GetComponent<FollowPlayer>().player = playerMonster.transform;

    playerMonster.stats.hp.changedEvent.AddListener((Stat hp) => {
      EventManager.TriggerEventOneArg("hp", hp);
    });
    playerMonster.stats.hp.Change(0);

    playerMonster.stats.sp.changedEvent.AddListener((Stat mp) => {
      EventManager.TriggerEventOneArg("mp", mp);
    });
    playerMonster.stats.sp.Change(0);

    EventManager.TriggerEventOneArg("ability update", playerMonster.actionPool.GetAbilities());
    playerMonster.actionPool.onActionsUpdated.AddListener(() => {
      EventManager.TriggerEventOneArg("ability update", playerMonster.actionPool.GetAbilities());
    });

    playerMonster.GetComponent<ActiveEffects>().ReApplyEffects();
    GameObject.Destroy(playerMonster.GetComponent<ActiveEffectsDrawer>());
    GameObject.Destroy(playerMonster.GetComponent<MiniHealthBarComponent>());

    playerMonster.turnExecutor.ScanComponents();

    ActiveEffects component = playerMonster.GetComponent<ActiveEffects>();
    component.changedEvent.AddListener((List<StatusEffect> effects) => {
      EventManager.TriggerEventOneArg("active effects updated", effects);
    });
    component.changedEvent.Invoke(component.GetStatusEffects());
    playerMonster.GetComponent<Hunger>().ShowHungerLevel();

    // The starting bonus applies only to the first player made in a new run, never to a restored
    // one.
    if (startingTheGame) {
      startingTheGame = false;
      // A player with yokaiIndex 9 starts with a random amulet, drawn again until its code is not
      // among the placed amulets. The amulet is counted as collected and placed, and the score
      // rises by 50.
      if (playerMonster.yokaiIndex == 9) {
        int itemCode = ItemIndex.ProcureRandomItemCode(
            ItemIndex.AMULETS_CATEGORY, 0);
        while (ItemIndex.instance.placedAmulets.Contains(itemCode)) {
          itemCode = ItemIndex.ProcureRandomItemCode(
              ItemIndex.AMULETS_CATEGORY, 0);
        }

        Item item = ItemIndex.MakeItem(itemCode, playerMonster.transform.position);
        // isDead is raised only around AddItem and cleared right after.
        playerMonster.status.isDead = true;
        playerMonster.GetComponent<Inventory>().AddItem(item);
        playerMonster.status.isDead = false;
        ItemIndex.instance.placedAmulets.Add(item.itemIndex);
        collectedAmulets.Add(item.itemIndex);
        stats.BumpUpCounter(stats.amuletsCollected, item.itemIndex);
        player.score += 50;
      }
    }
    EventManager.TriggerEventNoArgs("inventory update");
  }

  /// <summary>
  /// The first call creates the player from gameManager.playerIndex; later calls move the existing
  /// actor onto the current level.
  /// </summary>
  private void PlacePlayer(Vector3 pos) {
    if (playerMonster == null) {
      MakeMonsterIntoPlayer(YokaiIndex.MakeYokai(gameManager.playerIndex));
    }
    playerMonster.InitOnLevel(this, level, pos);
    player.OnPositionChanged(Vector3.zero);
  }

  private void StepGameListener(object actionObject) {
    // Drops input while a step is running or after the game ended. ignoringInput is set before the
    // coroutine starts so events arriving during it are ignored until StepGame clears it.
    if (ignoringInput || isGameFinished) {
      return;
    }
    ignoringInput = true;
    player.SetNextAction((IAction)actionObject);
    StartCoroutine(StepGame());
  }

  private void BossListener(object positionObject) {
    Vector3 targetPos = (Vector3)positionObject;
    Actor boss = YokaiIndex.MakeYokai(world.boss, targetPos);
    // The boss is set to level 12, or 8 in easy mode, and its actor index is recorded for
    // ActorDiedListener.
    int bossLevel = 12;
    if (gameMode.easyModeOn) {
      bossLevel = 8;
    }
    boss.characterProgression.SetLevel(bossLevel);
    boss.InitOnLevel(this, level, targetPos);
    bossActorIndex = boss.actorIndex;
  }

  private void ActorDiedListener(object actorIndexObject) {
    if (bossActorIndex == (int)actorIndexObject) {
      isGameFinished = true;
      EventManager.TriggerEvent(
          "last comment", new Dictionary<string, object>() {
              {
                  "comment", LocalizationManager.instance.GetLocalizedValue("won_label")
              }
          });
      Mortuary.hasWon = true;
      StartCoroutine(WinGameSummonedYokai());
      SoundManager.instance.StopBgm();
    }
  }

  private IEnumerator WinGameSummonedYokai() {
    // Waits until the end of the frame before marking the player dead, concealing the UI and
    // showing the summon screen, then records the ending.
    yield return waitForEndOfFrame;
    playerMonster.status.isDead = true;
    EventManager.TriggerEventNoArgs("ui conceal");
    gameManager.capturedYokai = gameMode.yokaiIndex;
    EventManager.TriggerEventNoArgs("show summon");
    HandlePersistence();
  }

  public void GameOverContinue() {
    if (isGameOverContinueListenerHandled) {
      return;
    }
    isGameOverContinueListenerHandled = true;
    // Both branches restore the normal input maps that GameOver turned off; the tutorial returns
    // to character creation and other modes go to the Mortuary.
    if (gameMode.mode == GameMode.TUTORIAL) {
      reInputPlayer.controllers.maps.SetMapsEnabled(true, Persistence.dpad == (int)Directional.RIGHT ? RewiredConsts.Category.DEFAULT_MAP_DPAD_RIGHT : RewiredConsts.Category.DEFAULT_MAP_DPAD_LEFT);
      reInputPlayer.controllers.maps.SetMapsEnabled(true, RewiredConsts.Category.System);
      ControllerMapSwitch.Reset();
      LoadingScreen.LoadLevel("CharacterCreation", true);
    } else {
      reInputPlayer.controllers.maps.SetMapsEnabled(true, Persistence.dpad == (int)Directional.RIGHT ? RewiredConsts.Category.DEFAULT_MAP_DPAD_RIGHT : RewiredConsts.Category.DEFAULT_MAP_DPAD_LEFT);
      reInputPlayer.controllers.maps.SetMapsEnabled(true, RewiredConsts.Category.System);
      ControllerMapSwitch.Reset();
      LoadingScreen.LoadLevel("Mortuary", false);
    }
  }

  private void BlockInputListener() {
    ignoringInput = true;
  }

  /// <summary>
  /// Unblocking with an action passes it straight to StepGameListener, so an action queued while
  /// blocked still runs.
  /// </summary>
  private void UnBlockInputListener(object action) {
    ignoringInput = false;
    if (action != null) {
      StepGameListener(action);
    }
  }

  /// <summary>
  /// Each pass pulls one result, waits its blockingTime, then waits out side-effect delays,
  /// draining in a loop because new "side effect" events may arrive during a wait. It then holds
  /// while infiniteBlock is set. Stepping stops when the iterator asks for input (shouldResume
  /// false) or the game ends, and input is then re-enabled.
  /// </summary>
  private IEnumerator StepGame() {
    safeguard = 0;
    do {
      gameResult = ProcessGame();
      yield return new WaitForSeconds(gameResult.blockingTime);
      while (sideEffectsBlockingTime != 0) {
        float temp = sideEffectsBlockingTime;
        sideEffectsBlockingTime = 0;
        yield return new WaitForSeconds(temp);
      }
      while (gameResult.infiniteBlock) {
        yield return waitForEndOfFrame;
      }
    } while (gameResult.shouldResume && !isGameFinished);
    ignoringInput = false;
    player.ignoringInput = false;
  }

  /// <summary>
  /// Keeps only the longest requested delay; events of 0.3 and 0.5 give a single 0.5-second wait.
  /// </summary>
  private void SideEffectListener(object timeObject) {
    float time = (float)timeObject;
    if (sideEffectsBlockingTime < time) {
      sideEffectsBlockingTime = time;
    }
  }

  public GameResult ProcessGame() {
    // Each call resumes the iterator to its next yield and returns the shared GameResult.
    if (iterator == null) {
      iterator = CreateProcessIterator().GetEnumerator();
    }
    iterator.MoveNext();
    return iterator.Current;
  }

  /// <summary>
  /// Endless loop over turns. It performs the current action with its chain of alternatives, yields
  /// whenever there is something to wait for, and picks actors in turn until one has an action. One
  /// GameResult object is reused for every yield.
  /// </summary>
  private IEnumerable<GameResult> CreateProcessIterator() {
    var gameResult = new GameResult();
    while (true) {
      // More than 10 failures by non-player actors in a step force a rest for the current actor,
      // so the loop cannot keep retrying a failing action.
      while (safeguard > MAX_SAVED_LEVELS) {
        currentAction = RestAction.defaultRest;
        currentAction.Bind(currentActor);
        safeguard = 0;
      }
      while (currentAction != null) {
        var result = currentAction.Perform(actions, gameResult);
        // An action may hand over to an alternative. Each alternative becomes the current action
        // and is performed in turn until none is returned.
        while (result.alternative != null) {
          currentAction = result.alternative;
          result = currentAction.Perform(actions, gameResult);
        }
        level.RefreshVisibility(playerMonster.fov);
        // Yields with shouldResume true so StepGame waits and then resumes here. Input stays
        // blocked until the iterator continues.
        if (gameResult.blockingTime > 0 || gameResult.infiniteBlock || sideEffectsBlockingTime > 0) {
          InputRuler.instance.state = InputRuler.STATE_BLOCKED;
          gameResult.shouldResume = true;
          yield return gameResult;
          InputRuler.instance.state = InputRuler.STATE_DEFAULT;
        }
        // Cleared after the wait so the next action starts from zero blocking time.
        gameResult.blockingTime = 0;
        if (result.done) {
          if (result.succeeded) {
            // FinishTurn decides whether the turn order moves on. Tick events fire only when the
            // finished turn was the player's.
            bool shouldAdvanceActor = currentAction.GetActor().FinishTurn(currentAction);
            if (shouldAdvanceActor) {
              level.AdvanceActor();
              if (currentActor == playerMonster) {
                level.tickEvent.Invoke(level);
                levelTickEvent.Invoke(level);
              }
            }
          } else {
            if (currentActor != playerMonster) {
              safeguard++;
            }
          }
          // Checked after any wait above has ended. If infiniteBlock is still set, the action
          // stays current and is performed again.
          if (!gameResult.infiniteBlock) {
            currentAction = null;
          }
        }
      }
      while (currentAction == null) {
        // If the actor can act but needs input, the iterator yields with shouldResume false, which
        // ends StepGame. The next step event resumes right here.
        currentActor = level.GetCurrentActor();
        if (currentActor.energy.CanTakeTurn() &&
            currentActor.brain.NeedsInput()) {
          gameResult.shouldResume = false;
          yield return gameResult;
        }
        // Actors that cannot act even after gaining energy equal to their speed are skipped by
        // advancing the turn order.
        if (currentActor.energy.CanTakeTurn() ||
            currentActor.energy.Gain(currentActor.stats.Speed())) {
          if (currentActor.brain.NeedsInput()) {
            if (level.IsDirty()) {
              level.RefreshVisibility(playerMonster.fov);
            }
            gameResult.shouldResume = false;
            yield return gameResult;
          }
          currentAction = currentActor.GetAction();
        } else {
          level.AdvanceActor();
        }
      }
    }
  }

  /// <summary>
  /// Records the ending first, then blocks input and turns off the System map. The game over screen
  /// and sound follow after 0.75 seconds.
  /// </summary>
  public void GameOver() {
    ignoringInput = true;
    isGameFinished = true;
    HandlePersistence();
    InputRuler.instance.state = InputRuler.STATE_BLOCKED;
    reInputPlayer.controllers.maps.SetMapsEnabled(false, RewiredConsts.Category.System);
    StartCoroutine(ShowGameOverScreen(0.75f));
  }
  
  private IEnumerator ShowGameOverScreen(float delay) {
    yield return new WaitForSeconds(delay);
    SoundManager.instance.StopBgm();
    EventManager.TriggerEventOneArg("play sfx", playerDeathSfx);
    gameOverMessage.SetActive(true);
  }
  
  /// <summary>
  /// Starts the given coroutine after the delay, using this component's coroutine runner.
  /// </summary>
  public void PerformDelayedAction(IEnumerator coroutine, float delay) {
    StartCoroutine(_PerformDelayedAction(coroutine, delay));
  }
  
  /// <summary>
  /// True if any point of the trajectory is on a visible tile. Coordinates are truncated and used
  /// as [y, x].
  /// </summary>
  public bool SeenByThePlayer(Vector2[] trajectory) {
    foreach (var t in trajectory) {
      if (playerMonster.fov.fovMap[(int)t.y, (int)t.x] ==
          playerMonster.fov.id) {
        return true;
      }
    }
    return false;
  }

  public bool SeenByThePlayer(Vector2 pos) {
    return (playerMonster.fov.fovMap[(int)pos.y, (int)pos.x] ==
        playerMonster.fov.id);
  }

  private IEnumerator _PerformDelayedAction(IEnumerator coroutine, float delay) {
    yield return new WaitForSeconds(delay);
    StartCoroutine(coroutine);
  }

  /// <summary>
  /// Deletes the saved run first, so a finished run cannot be continued; the tutorial records
  /// nothing more. Easy mode keeps 70% of the score: 1000 becomes 700.
  /// </summary>
  private void HandlePersistence() {
    Persistence.DeleteCurrentGame();
    if (gameMode.mode == GameMode.TUTORIAL) {
      return;
    }
    int score = player.score;
    if (gameMode.easyModeOn) {
      score = (int)(score * 0.7f);
    }
    Stats.Ending ending = new Stats.Ending(
        score,
        gameManager.playerIndex,
        gameManager.playerName,
        playerMonster.characterProgression.level + 1,
        player.comment,
        DateTime.Now.ToString("yyyy/MM/dd"),
        gameMode.easyModeOn ? Stats.Ending.EASY : Stats.Ending.NORMAL);
    int endingRank = stats.AddEnding(ending);
    // A non-negative rank from AddEnding is the index the Mortuary selects; otherwise the ending
    // is passed to it directly.
    if (endingRank >= 0) {
      Mortuary.selectedIndex = endingRank;
    } else {
      Mortuary.lastEnding = ending;
    }
    Mortuary.hasPlayed = true;
    Persistence.SaveStats(stats);
    Persistence.SaveSettings();
    // Only positive scores are uploaded.
    if (score > 0) {
      StartCoroutine(Upload(ending));
    }
  }

  private void SaveAndQuit() {
    ignoringInput = true;
    isGameFinished = true;
    ControllerMapSwitch.Reset();
    // The Snapshot is built from the live state, including a fresh snapshot of the current floor,
    // before the title scene loads.
    Persistence.Save(new Snapshot(this));
    Persistence.SaveStats(stats);
    Persistence.SaveSettings();
    LoadingScreen.LoadLevel("TitleMenu", false);
  }

  /// <summary>
  /// keepScoreUpload false clears Persistence.uploadScore and saves settings before the Mortuary
  /// loads.
  /// </summary>
  public void ToTheNextScreen(bool keepScoreUpload) {
    if (toTheNextScreenHandled) {
      return;
    }
    toTheNextScreenHandled = true;

    fadeScreen.SetActive(true);

    if (!keepScoreUpload) {
      Persistence.uploadScore = 0;
      Persistence.SaveSettings();
    }

    reInputPlayer.controllers.maps.SetMapsEnabled(true, Persistence.dpad == (int)Directional.RIGHT ? RewiredConsts.Category.DEFAULT_MAP_DPAD_RIGHT : RewiredConsts.Category.DEFAULT_MAP_DPAD_LEFT);
    reInputPlayer.controllers.maps.SetMapsEnabled(true, RewiredConsts.Category.System);
    ControllerMapSwitch.Reset();
    LoadingScreen.LoadLevel("Mortuary", false);
  }

  private IEnumerator WaitAndQuit() {
    yield return new WaitForSeconds(1.5f);
    LoadingScreen.LoadLevel("TitleMenu", false);
  }

  /// <summary>
  /// Posts the yokai index, nickname and score as form fields, with each "ō" in the nickname
  /// replaced by "|". Failure is only logged.
  /// </summary>
  private IEnumerator Upload(Stats.Ending ending) {
    WWWForm form = new WWWForm();
    form.AddField("yid", ending.yokaiIndex.ToString());
    form.AddField("name", ending.nickname.Replace("ō", "|"));
    form.AddField("score", ending.score.ToString());

    WWW www = new WWW("https://scores.example/app/content/APP_ID/add_record.php", form);
    yield return www;
    if (!string.IsNullOrEmpty(www.error)) {
      Debug.Log(www.error);
    } else {
      Debug.Log("Score upload complete!");
    }
  }

  /// <summary>
  /// Debug console command handler. Arguments are split on spaces, and x/y values are offsets from
  /// the player's tile. For example, "mon 3 1 0 5" spawns template 3 one tile to the right at level
  /// 5. Any parse or lookup error is caught, logged, and reported in the message log.
  /// </summary>
  public void ProcessCommand(string command) {
    if (playerMonster == null) {
      return;
    }
    string[] args = command.Split(' ');
    Vector3 pos = playerMonster.transform.position;
    try {
      switch (args[0]) {
        case "hp":
          playerMonster.stats.hp.Set(Int32.Parse(args[1]));
          break;
        case "mhp":
          playerMonster.stats.hp.SetMax(Int32.Parse(args[1]));
          break;
        case "sp":
          playerMonster.stats.sp.Set(Int32.Parse(args[1]));
          break;
        case "msp":
          playerMonster.stats.sp.SetMax(Int32.Parse(args[1]));
          break;
        case "abi": {
          int abilityIndex = Int32.Parse(args[1]);
          int abilityLevel = Int32.Parse(args[2]);
          var abilities = player.actionPool.GetAbilities();
          abilities[abilityIndex].level = abilityLevel;
          EventManager.TriggerEventOneArg("ability update", abilities);
          break;
        }
        case "mon": {
          int monTemplate = Int32.Parse(args[1]);
          int x = Int32.Parse(args[2]);
          int y = Int32.Parse(args[3]);
          // The spawn is skipped if an actor already stands on the target tile.
          Actor actor = level.ActorAt(new Vector3(pos.x + x, pos.y + y, 0));
          if (actor != null) {
            return;
          }
          var spawnLocation = new Vector3(pos.x + x, pos.y + y);
          Actor mon;
          mon = world.PlaceMonsterDebug(this, level, monTemplate, spawnLocation);
          // For the tanuki template, the fifth argument picks the sub-brain (default 1) and the
          // sixth the level. Other templates use the fifth argument as the level.
          if (monTemplate == YokaiIndex.TANUKI_ID) {
            if (args.Length >= 5) {
              TanukiBrain tanukiBrain = (TanukiBrain) mon.brain;
              tanukiBrain.SetSubBrain(Int32.Parse(args[4]), restored: false);
              if (args.Length >= 6) {
                mon.characterProgression.SetLevel(Int32.Parse(args[5]));
              }
            } else {
              TanukiBrain tanukiBrain = (TanukiBrain) mon.brain;
              tanukiBrain.SetSubBrain(1, restored: false);
            }
          } else if (args.Length >= 5) {
            int monLvl = Int32.Parse(args[4]);
            mon.characterProgression.SetLevel(monLvl);
          }

          break;
        }
        case "dec": {
          int decTemplate = Int32.Parse(args[1]);
          int x = Int32.Parse(args[2]);
          int y = Int32.Parse(args[3]);
          var spawnLocation = new Vector3(pos.x + x, pos.y + y);
          level.AddDecor(DecorIndex.MakeDecor(decTemplate, spawnLocation));
          break;
        }
        case "itm": {
          int itmTemplate = Int32.Parse(args[1]);
          int x = Int32.Parse(args[2]);
          int y = Int32.Parse(args[3]);
          var spawnLocation = new Vector3(pos.x + x, pos.y + y);
          level.AddItem(ItemIndex.MakeItem(itmTemplate, spawnLocation));
          break;
        }
        case "sef": {
          int x = Int32.Parse(args[1]);
          int y = Int32.Parse(args[2]);
          int sefIndex = Int32.Parse(args[3]);
          int duration = Int32.Parse(args[4]);
          var actor = level.ActorAt(new Vector3(pos.x + x, pos.y + y));
          var sef = StatusEffectIndex.MakeStatusEffect(sefIndex);
          sef.Init(actor, duration);
          actor.GetComponent<ActiveEffects>().AddStatusEffect(sef);
          break;
        }
        case "bestow": {
          int x = Int32.Parse(args[1]);
          int y = Int32.Parse(args[2]);
          var actor = level.ActorAt(new Vector3(pos.x + x, pos.y + y));
          int abilityIndex = Int32.Parse(args[3]);
          int abilityLevel = Int32.Parse(args[4]);
          var abilities = actor.actionPool.GetAbilities();
          abilities[abilityIndex].level = abilityLevel;
          break;
        }
        case "seed":
          EventManager.TriggerEvent("log", new Dictionary<string, object>() {
            {
              "message",
              "" + world.lastUsedSeed + " " + world.UsedBlueprintsIndicies()
            }
          });
          break;
        case "lock": {
          int yokaiIndex = Int32.Parse(args[1]);
          int lockState = Int32.Parse(args[2]);
          // A negative index applies the lock state to every playable yokai; lock state 0 locks
          // and any other value unlocks.
          if (yokaiIndex < 0) {
            foreach (YokaiEntry entry in YokaiIndex.yokai) {
              if (entry.playable) {
                entry.state = (lockState == 0)? YokaiEntry.State.Locked :
                    YokaiEntry.State.Unlocked;
                entry.givenName = RussianHorror.GetCase(LocalizationManager.instance.GetLocalizedValue(
                    entry.yokaiNameKey));
              }
            }
            EventManager.TriggerEvent(
                "log", new Dictionary<string, object>() {
                    {
                        "message", "all yokai " + ((lockState == 0) ? "locked" : "unlocked")
                    }
                });
          } else {
            YokaiIndex.yokai[yokaiIndex].state = (lockState == 0)?
                YokaiEntry.State.Locked : YokaiEntry.State.Unlocked;
            EventManager.TriggerEvent(
                "log", new Dictionary<string, object>() {
                    {
                        "message",
                        YokaiIndex.yokai[yokaiIndex].yokaiName + " " + ((lockState == 0) ? "locked" : "unlocked")
                    }
                });
          }
          YokaiIndex.SaveYokaiInfo();
          break;
        }
        case "god": {
          int option = Int32.Parse(args[1]);
          // Option 0 lets the player die again; any other value turns dying off.
          playerMonster.status.canDie = (option == 0);
          EventManager.TriggerEvent(
              "log", new Dictionary<string, object>() {
                  {
                    "message", "god mode " + ((option == 0)? "disabled" : "enabled")
                  }
              });
          break;
        }
        case "eff": {
          int effectIndex = Int32.Parse(args[1]);
          int x = Int32.Parse(args[2]);
          int y = Int32.Parse(args[3]);
          var spawnLocation = new Vector3(pos.x + x, pos.y + y);
          Effect effect = EffectIndex.MakeEffect(effectIndex, spawnLocation);
          effect.Init(null, level);
          level.AddEffect(effect);
          break;
        }
        case "testSefLogs": {
          int x = Int32.Parse(args[1]);
          int y = Int32.Parse(args[2]);
          var actor = level.ActorAt(new Vector3(pos.x + x, pos.y + y));
          StatusEffectIndex.TestLogMessages(actor);
          break;
        }
        case "tabi": {
          int slot = Int32.Parse(args[1]);
          int unlockedAbilityIndex = Int32.Parse(args[2]);
          var abilities = player.actionPool.GetAbilities();
          var hidden = abilities[slot].GetComponent<HiddenAbility>();
          hidden.ability.level = 0;
          hidden.UnlockAbility(unlockedAbilityIndex);
          EventManager.TriggerEventOneArg("ability update", abilities);
          break;
        }
      }
    } catch (Exception e) {
      Debug.Log(e.Message);
      Debug.Log(e.StackTrace);
      EventManager.TriggerEvent("log", new Dictionary<string, object>() {
          {
            "message", "command aborted: incorrent arguments"
          }
      });
    }
  }

  [Serializable]
  public class Snapshot {
    public PlayerBrain.Snapshot player;
    public int playerIndex;
    public List<Level.Snapshot> levelSnapshots;
    public int currentLevelIndex;
    public Log log;
    public int actorIndex;
    public List<string> usedBlueprints;
    public List<int> placedAmulets;
    public GameMode gameMode;
    public List<int> collectedAmulets;

    [OptionalField]
    public int bossActorIndex;

    [OptionalField]
    public int[] scrollLevels;

    [OptionalField]
    public int originalYokaiIndex;

    [OptionalField]
    public int levelIndexDiff;

    public Snapshot(Game game) {
      player = game.player.TakeSnapshot();
      // Saves the player's actor index, which RestoreFromSnapshot uses to find the actor in the
      // restored level.
      playerIndex = game.playerMonster.actorIndex;
      levelSnapshots = new List<Level.Snapshot>();
      currentLevelIndex = game.currentLevelIndex;
      // Copies into a new list, so only the copy's entry for the current floor is replaced by a
      // fresh snapshot, while the game's own list keeps the state from when the floor was entered.
      foreach (var levelSnapshot in game.levelSnapshots) {
        levelSnapshots.Add(levelSnapshot);
      }
      levelSnapshots[game.CurrentIndexToLevelIndex(currentLevelIndex)] = game.level.TakeSnapshot();
      log = game.messageLog.log;
      actorIndex = YokaiIndex.actorIndex;
      usedBlueprints = game.world.usedBlueprints;
      placedAmulets = ItemIndex.instance.placedAmulets;
      gameMode = game.gameMode;
      collectedAmulets = game.collectedAmulets;
      bossActorIndex = game.bossActorIndex;
      scrollLevels = game.world.scrollLevels;
      originalYokaiIndex = game.gameManager.playerIndex;
      levelIndexDiff = game.levelIndexDiff;
    }

    /// <summary>
    /// Runs before field data is read, so originalYokaiIndex stays -1 only when the save has no
    /// value for it.
    /// </summary>
    [OnDeserializing]
    private void OnDeserializing(StreamingContext context) {
      // Old save files do not have this index.
      originalYokaiIndex = -1;
    }
  }
}
