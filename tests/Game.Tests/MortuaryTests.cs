/*
 * Tests the Mortuary scene and the ranking rules under it. EndRun imitates a run's end: it loads
 * the stats, ranks a new ending into them, sets the Mortuary's static fields that choose the
 * highlighted row, saves the stats and posts the score through Post. Boot builds a fresh harness
 * and then runs the setup, so the setup's saves land in that harness's data folder. Tests then
 * open the Mortuary from the title and read the screen dump and the Ending row objects.
 */
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using Xunit;

// The Mortuary: the run's results, the upload toggle, retry, back and the
// rankings; and the rules they rest on: the endings' ranking and the ranking answer's parsing.
public class MortuaryTests {
  // A run's end as Game.HandlePersistence leaves it: the ending ranked into the stats, the
  // mortuary told about it, and the score posted as Game.Upload posts it.
  static void EndRun(int score, int yokai, string name, bool won = false, int mode = Stats.Ending.NORMAL) {
    // The comment depends on won, and the other fields are fixed so the screen checks can match
    // them.
    var ending = new Stats.Ending(score, yokai, name, 3, won ? "summoned the yokai" : "killed on floor 3", "2024/05/01", mode);
    Stats stats = Persistence.LoadStats();
    int rank = stats.AddEnding(ending);
    // A rank of 0 or more means the ending placed, and that row is highlighted. A rank of -1 keeps
    // the ending as lastEnding, shown as an extra row.
    if (rank >= 0) Mortuary.selectedIndex = rank; else Mortuary.lastEnding = ending;
    Mortuary.hasPlayed = true;
    Mortuary.hasWon = won;
    Persistence.SaveStats(stats);
    Post(yokai, name, score);
  }

  static void Post(int yokai, string name, int score) {
    var form = new WWWForm();
    form.AddField("yid", yokai.ToString());
    // ō is posted as |; the rankings test posts Tar| and expects Tarō back.
    form.AddField("name", name.Replace("ō", "|"));
    form.AddField("score", score.ToString());
    // The post must finish with no error.
    Assert.Null(new WWW(GlobalRanking.ADD_RECORD_URI, form).error);
  }

  // Boots afresh, with no run just played unless the setup ends one.
  static Harness Boot(System.Action setup = null) {
    Mortuary.hasPlayed = Mortuary.hasWon = false;
    Mortuary.lastEnding = null;
    Mortuary.selectedIndex = -1;
    Persistence.uploadScore = 1;
    var h = new Harness();
    // The setup runs after the harness constructor, so its static settings are not wiped by the
    // boot's reset and its files go into the new data folder.
    setup?.Invoke();
    return h;
  }

  static string OpenFromTitle(Harness h) {
    return h.Run("click Mortuary", "wait 0.5", "screen");
  }

  static TitleMenu Title() {
    return (TitleMenu)Object.FindObjectOfType(typeof(TitleMenu));
  }

  static Ending Row(int i) {
    // Rows are named Ending1, Ending2 and so on; First throws if the row does not exist.
    return EngineHost.GameObjects().First(g => g.name == "Ending" + i).GetComponent<Ending>();
  }

  [Fact]
  public void ViewRecordsAfterALostRun() {
    var h = Boot(() => {
      EndRun(500, 8, "Kasa");
      EndRun(900, 2, "Hoshi", mode: Stats.Ending.EASY);
      EndRun(700, 8, "Tarō");
    });
    string screen = OpenFromTitle(h);
    Assert.Contains("scene loaded Mortuary", screen);
    // Best first; the last run (700) is second and highlighted, the easy run tinted.
    Assert.Contains("text Nickname: Hoshi\ntext Comments: 900 points | killed on floor 3\ntext Date: 2024/05/01\n"
      + "text Number: 2\ntext Nickname: Tarō\ntext Comments: 700 points", screen);
    Assert.Contains("text Number: 3\ntext Nickname: Kasa", screen);
    // The run just played and lost is row 2, in lostColor. The EASY run in row 1 uses easyColor,
    // and the others stay white.
    Assert.Equal(Row(2).lostColor, Row(2).nickname.color);
    Assert.Equal(Row(1).easyColor, Row(1).nickname.color);
    Assert.Equal(Color.white, Row(3).nickname.color);
    // Only three endings exist, so row 4 is hidden.
    Assert.False(Row(4).gameObject.activeSelf);
    Assert.Contains("button Retry", screen);
    Assert.Contains("text UploadOn: Score upload: on", screen);
    Assert.Contains("text TotalKills: 0", h.Run("click NumbersTab", "screen"));
  }

  [Fact]
  public void AWonRunIsHighlightedAsWonAndOffersNoRetry() {
    var h = Boot(() => EndRun(300, 8, "Kasa", won: true));
    string screen = OpenFromTitle(h);
    Assert.Equal(Row(1).wonColor, Row(1).nickname.color);
    Assert.DoesNotContain("button Retry", screen);
  }

  [Fact]
  public void FromTheTitleNoRowIsHighlightedAndNoRetryShown() {
    // The stats are saved without setting the Mortuary's run fields, as when the Mortuary is
    // opened with no run just played.
    var h = Boot(() => Persistence.SaveStats(new Stats { endings = { new Stats.Ending(10, 8, "Kasa", 1, "gave up", "2024/05/01", 0) } }));
    string screen = OpenFromTitle(h);
    Assert.Equal(Color.white, Row(1).nickname.color);
    Assert.DoesNotContain("button Retry", screen);
    Assert.DoesNotContain("NoEndings", screen);
  }

  [Fact]
  public void ARunOutsideTheTopTenShowsAsAnEleventhRow() {
    var h = Boot(() => {
      // Ten endings worth 1000 to 1009 fill the list. The 5-point run does not place and appears
      // as row 11 in lostColor, while row 10 stays white.
      for (int i = 0; i < 10; i++) EndRun(1000 + i, 8, "Best" + i);
      EndRun(5, 2, "Last");
    });
    string screen = OpenFromTitle(h);
    Assert.Contains("text Number: 11\ntext Nickname: Last", screen);
    Assert.Equal(Row(11).lostColor, Row(11).nickname.color);
    Assert.Equal(Color.white, Row(10).nickname.color);
  }

  [Fact]
  public void UploadToggleIsSavedOnLeavingAndBackFocusesTheMortuaryButton() {
    var h = Boot();
    OpenFromTitle(h);
    string screen = h.Run("click UploadToggle", "screen");
    Assert.Contains("text UploadOff: Score upload: off", screen);
    Assert.DoesNotContain("UploadOn", screen);
    string settings = Path.Combine(h.dataDir, "settings.dat");
    // The toggle is not written when clicked; settings.dat appears only once Back leaves the
    // scene.
    Assert.False(File.Exists(settings));
    Assert.Contains("scene loaded TitleMenu", h.Run("click Back", "wait 0.5"));
    using (var reader = new BinaryReader(File.OpenRead(settings))) {
      // Skips four ints and a string to reach the upload flag, which must read 0.
      for (int i = 0; i < 4; i++) reader.ReadInt32();
      reader.ReadString();
      Assert.Equal(0, reader.ReadInt32());
    }
    // Back returns focus to the title's Mortuary button.
    Assert.Same(Title().mortuaryButton.gameObject, EventSystem.current.currentSelectedGameObject);
  }

  [Fact]
  public void RetryGoesThroughLoadingToTheGame() {
    var h = Boot(() => EndRun(300, 8, "Kasa"));
    OpenFromTitle(h);
    string output = h.Run("click Retry", "wait 3");
    Assert.Contains("scene loaded Loading", output);
    Assert.Contains("scene loaded InGameScene", output);
  }

  [Fact]
  public void RankingsShowThePostedRecords() {
    var h = Boot(() => {
      Post(8, "Kasa", 120);
      Post(2, "Tar|", 450);
      Post(8, "Hoshi", 300);
      // Unlocked and saved as a capture does; the roster reloads from the save.
      YokaiIndex.yokai[8].state = YokaiEntry.State.Unlocked;
      // Marks yokai 8 as unlocked and played. The save and reload make the roster come from disk.
      YokaiIndex.yokai[8].playedPreviously = true;
      YokaiIndex.SaveYokaiInfo();
      YokaiIndex.ReloadYokaiInfo();
    });
    OpenFromTitle(h);
    string screen = h.Run("click RankingTab", "wait 0.2", "screen");
    // Ranked by points, with the posted Tar| read back as Tarō.
    Assert.Contains("text Place: 1\ntext Name: Tarō\ntext Points: 450 points\n"
      + "text Place: 2\ntext Name: Hoshi\ntext Points: 300 points\n"
      + "text Place: 3\ntext Name: Kasa\ntext Points: 120 points", screen);
    Assert.DoesNotContain("DailyEmpty", screen);
    Assert.Contains("text Place: 3", h.Run("click AllTimeTab", "screen"));
    // The tab keys reach the Yokai tab from the endings, on the last played yokai.
    screen = h.Run("click EndingsTab", "press PreviousTarget", "wait 0.2", "screen");
    Assert.Contains("text Place: 1\ntext Name: Hoshi\ntext Points: 300 points\ntext Place: 2\ntext Name: Kasa", screen);
    Assert.DoesNotContain("Tarō", screen);
  }

  [Fact]
  public void RankingsSayNothingHereWithoutRecords() {
    var h = Boot();
    OpenFromTitle(h);
    string screen = h.Run("click RankingTab", "wait 0.2", "screen");
    Assert.Contains("text DailyEmpty: Nothing here yet.", screen);
    Assert.DoesNotContain("Place", screen);
  }

  [Fact]
  public void AddEndingRanksByScoreTiesAfterAndKeepsTen() {
    var stats = new Stats();
    Stats.Ending Run(int score, string name = "") => new Stats.Ending(score, 8, name, 1, "", "", 0);
    // Trace: 100 "first" at 0; 300 goes before it at 0; the second 100 ties and goes after "first"
    // at 2; 200 lands at 1, giving 300, 200, 100, 100.
    Assert.Equal(0, stats.AddEnding(Run(100, "first")));
    Assert.Equal(0, stats.AddEnding(Run(300)));
    Assert.Equal(2, stats.AddEnding(Run(100, "second")));
    Assert.Equal(1, stats.AddEnding(Run(200)));
    Assert.Equal(new[] { "first", "second" }, stats.endings.Where(e => e.score == 100).Select(e => e.nickname));
    // Six 500s go in ahead of the rest, each after the earlier 500s, filling the list to ten.
    for (int i = 0; i < 6; i++) stats.AddEnding(Run(500));
    Assert.Equal(10, stats.endings.Count);
    // Full: a score no better than the tenth does not place; a better one drops the tenth.
    Assert.Equal(-1, stats.AddEnding(Run(100)));
    // 150 enters at index 8, before the two 100s. The last entry, "second", drops out and leaves
    // "first" tenth.
    Assert.Equal(8, stats.AddEnding(Run(150)));
    Assert.Equal(new[] { 500, 500, 500, 500, 500, 500, 300, 200, 150, 100 }, stats.endings.Select(e => e.score));
    Assert.Equal("first", stats.endings[9].nickname);
  }
}
