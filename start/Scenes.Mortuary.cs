// The Mortuary scene: the last run's place among the endings, lifetime numbers, the score-upload
// toggle, retry and back, the global ranking and each yokai's records.
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Start {
  public static partial class Scenes {
    /// <summary>
    /// The scene has four pages under one canvas, and only one page is visible at a time. Tabs
    /// switch between them, by click or by the next and previous target actions. The ranking and
    /// the per-yokai records reuse one record prefab, and the locked look is shared between the
    /// records and the mortuary.
    /// </summary>
    static void Mortuary() {
      Basics();
      Sound();
      Prefabs.ItemIndex();

      Transform canvas = Make.Ui("Canvas", null).transform;
      global::Mortuary mortuary = canvas.gameObject.AddComponent<global::Mortuary>();
      GameObject endingsPage = Make.Ui("EndingsPage", canvas);
      GameObject numbersPage = Make.Ui("NumbersPage", canvas);
      GameObject rankingPage = Make.Ui("RankingPage", canvas);
      GameObject yokaiPage = Make.Ui("YokaiPage", canvas);
      GameObject[] pages = { endingsPage, numbersPage, rankingPage, yokaiPage };
      // Show builds an action instead of running one: calling it activates the given page and
      // deactivates the other three. It is called at once on the next line, so the endings page is
      // what shows first.
      UnityAction Show(GameObject page) => () => { foreach (GameObject p in pages) p.SetActive(p == page); };
      Show(endingsPage)();

      // Tabs: the endings page is on from the start (Mortuary.Start sets its tab up).
      Transform tabs = Make.Ui("Tabs", canvas).transform;
      ToggleButtonGroup tabGroup = tabs.gameObject.AddComponent<ToggleButtonGroup>();
      // The ranking and records components are created before the tabs, because the tab actions
      // capture them.
      GlobalRanking ranking = rankingPage.AddComponent<GlobalRanking>();
      GameObject yokaiGrid = Make.Ui("YokaiGrid", yokaiPage.transform);
      PerYokaiRecords records = yokaiGrid.AddComponent<PerYokaiRecords>();
      TabSwitcher switcher = tabs.gameObject.AddComponent<TabSwitcher>();
      // The endings tab is stored on the mortuary inside the array initializer, so it is both
      // mortuary.endingsToggle and the first of the switcher's four tabs, which follow the page
      // order.
      switcher.tabs = new[] {
        mortuary.endingsToggle = Tab("EndingsTab", tabs, tabGroup, Show(endingsPage)),
        Tab("NumbersTab", tabs, tabGroup, Show(numbersPage)),
        Tab("RankingTab", tabs, tabGroup, () => { Show(rankingPage)(); ranking.GetRecords(); }),
        // The grid fills in its Start, so its first record request waits a frame.
        Tab("YokaiTab", tabs, tabGroup, () => { Show(yokaiPage)(); records.Invoke("ShowInfo", 0f); })
      };
      KeyButton next = Make.Add<KeyButton>("NextTab", tabs);
      next.action = RewiredConsts.Action.NextTarget;
      // Each key button gets its own UnityEvent from the local Event helper; next passes 1 and
      // previous passes -1 to SwitchTabs.
      next.onKey = Event(() => switcher.SwitchTabs(1f));
      KeyButton previous = Make.Add<KeyButton>("PreviousTab", tabs);
      previous.action = RewiredConsts.Action.PreviousTarget;
      previous.onKey = Event(() => switcher.SwitchTabs(-1f));

      // Endings: 11 rows (10 stored runs and the last one) in a scroll view.
      ScrollViewExtension endings = Make.Ui("Endings", endingsPage.transform).AddComponent<ScrollViewExtension>();
      endings.content = Make.Ui("EndingRows", endings.transform).GetComponent<RectTransform>();
      endings.scrollCurve = AnimationCurve.Linear(0f, 0f, 1f, 1f);
      endings.scrollTime = 0.3f;
      Make.Ui("Scrollbar", endings.transform).AddComponent<OneThingScrollbar>().direction = Scrollbar.Direction.BottomToTop;
      // Row i is placed 100 units lower than the row before it: Ending1 sits at y 0 and Ending11
      // at y -1000.
      for (int i = 0; i < 11; i++) {
        Ending row = Make.Ui("Ending" + (i + 1), endings.content).AddComponent<Ending>();
        row.GetComponent<RectTransform>().anchoredPosition = new Vector2(0f, -100f * i);
        row.number = Make.Text("Number", row.transform);
        row.icon = Make.Ui("Icon", row.transform).AddComponent<Image>();
        row.nickname = Make.Text("Nickname", row.transform);
        row.comments = Make.Text("Comments", row.transform);
        row.date = Make.Text("Date", row.transform);
        row.lostColor = new Color(0.8f, 0.2f, 0.2f, 1f);
        row.wonColor = new Color(1f, 0.85f, 0.2f, 1f);
        row.easyColor = new Color(0.6f, 0.8f, 1f, 1f);
        row.iconScale = 1.2f;
        // Over its keys at 0, 0.5 and 1, the curve rises from 0 to 1 and falls back to 0.
        row.iconScaleCurve = new AnimationCurve(new Keyframe(0f, 0f), new Keyframe(0.5f, 1f), new Keyframe(1f, 0f));
        row.iconScaleTime = 0.5f;
        row.iconScaleRest = 1f;
      }
      // The content height of 1100 is 11 rows times 100 units, which matches the row spacing
      // above.
      endings.content.sizeDelta = new Vector2(100f, 1100f);
      mortuary.endingContentRoot = endings.content;
      mortuary.endingsScrollViewExtension = endings;
      mortuary.endingsEmptyPaneMessage = Label("NoEndings", endingsPage.transform, "nothing_here_label").gameObject;
      // The empty-list message starts hidden.
      mortuary.endingsEmptyPaneMessage.SetActive(false);

      // Numbers and the five icon grids.
      Transform numbers = numbersPage.transform;
      mortuary.maxFloorReached = Make.Text("MaxFloor", numbers);
      mortuary.maxDamagePerTurnText = Make.Text("MaxDamagePerTurn", numbers);
      mortuary.maxKillsPerTurnText = Make.Text("MaxKillsPerTurn", numbers);
      mortuary.totalKillsText = Make.Text("TotalKills", numbers);
      mortuary.corpsesBuriedText = Make.Text("CorpsesBuried", numbers);
      mortuary.sakeEnjoyedText = Make.Text("SakeEnjoyed", numbers);
      mortuary.creaturesVanquishedGrid = Make.Ui("CreaturesVanquished", numbers);
      mortuary.foodConsumedGrid = Make.Ui("FoodConsumed", numbers);
      mortuary.corpsesConsumedGrid = Make.Ui("CorpsesConsumed", numbers);
      mortuary.powdersConsumedGrid = Make.Ui("PowdersConsumed", numbers);
      mortuary.amuletsCollectedGrid = Make.Ui("AmuletsCollected", numbers);
      // A single cell prefab, an icon with a count, is given to the mortuary for every one of the
      // five grids.
      GameObject gridItem = EngineHost.NewPrefab("GridItem");
      GridItem cell = gridItem.AddComponent<GridItem>();
      cell.icon = Make.Ui("Icon", gridItem.transform).AddComponent<Image>();
      cell.number = Make.Text("Count", gridItem.transform);
      mortuary.gridItemPrefab = gridItem;
      // This material and colour are also handed to the per-yokai records further down, so locked
      // cells look the same on both pages.
      mortuary.lockedItemMaterial = new Material(new Shader());
      mortuary.lockedItemColor = new Color(0.3f, 0.3f, 0.3f, 1f);

      // Upload toggle, retry (shown only after a lost run) and back.
      Button upload = Make.Button("UploadToggle", canvas, mortuary.HandleUploadToggle);
      mortuary.uploadOnText = Label("UploadOn", upload.transform, "mortuary_upload_on").gameObject;
      mortuary.uploadOffText = Label("UploadOff", upload.transform, "mortuary_upload_off").gameObject;
      mortuary.retryButton = Make.Button("Retry", canvas, () => mortuary.HandleButton("retry")).gameObject;
      // The retry button starts hidden.
      mortuary.retryButton.SetActive(false);
      Make.Button("Back", canvas, () => mortuary.HandleButton("back")).gameObject.AddComponent<BackKey>().inFocus = true;

      // Global ranking: daily, weekly and all-time lists, one shown at a time.
      GameObject record = RecordPrefab();
      ranking.recordPrefab = record;
      Transform periods = Make.Ui("Periods", rankingPage.transform).transform;
      ToggleButtonGroup periodGroup = periods.gameObject.AddComponent<ToggleButtonGroup>();
      GameObject daily = Make.Ui("Daily", rankingPage.transform);
      GameObject weekly = Make.Ui("Weekly", rankingPage.transform);
      GameObject allTime = Make.Ui("AllTime", rankingPage.transform);
      GameObject[] lists = { daily, weekly, allTime };
      // List follows the same pattern as Show, but for the three period lists, and the daily list
      // is shown first.
      UnityAction List(GameObject list) => () => { foreach (GameObject l in lists) l.SetActive(l == list); };
      List(daily)();
      // Only the daily tab is stored on the ranking; the weekly and all-time tabs are kept only by
      // their group.
      ranking.dailyToggle = Tab("DailyTab", periods, periodGroup, List(daily));
      Tab("WeeklyTab", periods, periodGroup, List(weekly));
      Tab("AllTimeTab", periods, periodGroup, List(allTime));
      ranking.dailyRecordsRoot = Make.Ui("DailyRecords", daily.transform).transform;
      ranking.dailyTabEmpty = Make.Text("DailyEmpty", daily.transform);
      ranking.weeklyRecordsRoot = Make.Ui("WeeklyRecords", weekly.transform).transform;
      ranking.weeklyTabEmpty = Make.Text("WeeklyEmpty", weekly.transform);
      ranking.allTimeRecordsRoot = Make.Ui("AllTimeRecords", allTime.transform).transform;
      ranking.allTimeTabEmpty = Make.Text("AllTimeEmpty", allTime.transform);

      // Per-yokai records: a cell for every playable yokai but the random slot, in index order.
      foreach (YokaiEntry yokai in YokaiIndex.yokai) {
        // A cell is made only for playable entries other than the random slot. Each cell is named
        // by its index, for example Yokai3, and follows the order of YokaiIndex.yokai.
        if (yokai.playable && yokai.yokaiIndex != YokaiIndex.RANDOM_YOKAI_ID) YokaiCell(Make.Ui("Yokai" + yokai.yokaiIndex, yokaiGrid.transform));
      }
      // listItem is a separate prefab cell made with the same components, not one of the grid
      // cells above.
      records.listItem = YokaiCell(EngineHost.NewPrefab("YokaiCell"));
      records.inactiveColour = new Color(0.6f, 0.6f, 0.6f, 1f);
      records.activeColour = Color.white;
      records.lockedMaterial = mortuary.lockedItemMaterial;
      records.lockedColor = mortuary.lockedItemColor;
      records.lockedText = "???";
      records.yokaiName = Make.Text("YokaiName", yokaiPage.transform);
      records.recordPrefab = record;
      records.recordsRoot = Make.Ui("YokaiRecords", yokaiPage.transform).transform;
      records.emptyMessage = Make.Text("YokaiEmpty", yokaiPage.transform);
      records.scrollbar = Make.Ui("YokaiScrollbar", yokaiPage.transform);
      records.scrollbar.AddComponent<OneThingScrollbar>();

      // As a local function, this can be called above its declaration. Each tab is a button with
      // an animator and a click sound, joined to the group, whose onToggled event runs the one
      // given action.
      ToggleButton Tab(string name, Transform parent, ToggleButtonGroup group, UnityAction onToggled) {
        GameObject go = Make.Button(name, parent).gameObject;
        go.AddComponent<Animator>();
        go.AddComponent<AudioFeedback>();
        ToggleButton tab = go.AddComponent<ToggleButton>();
        tab.toggleGroup = group;
        tab.onToggled = Event(onToggled);
        return tab;
      }

      // Wraps a single action in a new UnityEvent, for the fields that take an event instead of an
      // action.
      UnityEvent Event(UnityAction action) {
        UnityEvent e = new UnityEvent();
        e.AddListener(action);
        return e;
      }

      // Adds the cell's components to whatever object it is given and returns that object, so the
      // same setup serves both the grid children and the listItem prefab.
      GameObject YokaiCell(GameObject go) {
        go.AddComponent<Image>();
        go.AddComponent<Button>();
        go.AddComponent<EventTrigger>();
        go.AddComponent<Animator>();
        return go;
      }

      // A ranking row: place, yokai icon, name and points.
      GameObject RecordPrefab() {
        GameObject prefab = EngineHost.NewPrefab("Record");
        Record row = prefab.AddComponent<Record>();
        row.number = Make.Text("Place", prefab.transform);
        row.icon = Make.Ui("Icon", prefab.transform).AddComponent<Image>();
        row.yokai = Make.Text("Name", prefab.transform);
        row.score = Make.Text("Points", prefab.transform);
        return prefab;
      }
    }
  }
}
