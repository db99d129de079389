/*
 * Drives the title scenes through Harness command strings (click, type, press, wait, screen,
 * sprites) and checks the screen text, the files in a per-test data folder, and static game state.
 * Boot seeds that folder with empty files so the title finds a run or a roster on disk. ToCreation
 * marks chosen roster entries as caught, saves and reloads the roster, and clicks Continue to
 * reach character creation. The tests cover new game and continue, overwriting a run, renaming,
 * the powers and lore views, game-mode limits, the random slot, options, and the in-dungeon pad.
 */
using System.IO;
using System.Linq;
using Xunit;

/// The title menu, the story intro, character creation and the loading screen, driven by the start's commands.
public class TitleTests {
  /// A fresh data folder holding the named (empty) files: "game.dat" is a run in progress, "yokai.dat" a roster.
  static Harness Boot(params string[] files) {
    // The files are left empty, since the tests only need them to be present.
    string dir = Harness.NewDataDir();
    Directory.CreateDirectory(dir);
    foreach (string file in files) File.WriteAllBytes(Path.Combine(dir, file), new byte[0]);
    return new Harness(dir);
  }

  /// Saves and reloads a roster with these yokai caught, as a returning player has it, then continues into
  /// character creation.
  static void ToCreation(Harness game, params int[] unlocked) {
    foreach (int i in unlocked) {
      // Each caught entry takes its localized species name as its given name, the same value the
      // rename test expects after an empty name.
      YokaiIndex.yokai[i].state = YokaiEntry.State.Unlocked;
      YokaiIndex.yokai[i].givenName = LocalizationManager.instance.GetLocalizedValue(YokaiIndex.yokai[i].yokaiNameKey);
    }
    // Saving and then reloading puts the roster through its file, as for a returning player,
    // before Continue is clicked.
    YokaiIndex.SaveYokaiInfo();
    YokaiIndex.ReloadYokaiInfo();
    game.Run("click Continue", "wait 0.2");
  }

  [Fact]
  public void NewGameTellsTheStoryThenCapturesTheStartingYokai() {
    Harness game = Boot();
    Assert.Contains("button NewGame", game.Screen());
    Assert.DoesNotContain("button Continue", game.Screen());
    string intro = game.Run("click NewGame", "wait 2", "screen");
    Assert.Contains("scene Intro", intro);
    Assert.Contains("text IntroText1: ", intro);
    string creation = game.Run("click Skip", "wait 1", "screen");
    Assert.Contains("scene CharacterCreation", creation);
    Assert.Contains("text InitOperationLabel", creation);
    Assert.False(File.Exists(Path.Combine(game.dataDir, "yokai.dat")));
    // The roster file is absent until the starting capture ends, and this wait covers it; entry 8
    // must then be one of the three caught.
    game.Run("wait 25");
    Assert.Equal(3 + 1, YokaiIndex.UnlockedYokaiCount()); // and the random slot, always open
    Assert.Equal(YokaiEntry.State.Unlocked, YokaiIndex.yokai[8].state);
    Assert.True(File.Exists(Path.Combine(game.dataDir, "yokai.dat")));
    Assert.Contains("text YokaiName: ", game.Screen());
  }

  [Fact]
  public void ContinueWithARunGoesThroughTheLoadingScreen() {
    // With both files present, Continue opens the loading screen, and the hint must be resolved
    // text, not the raw "loading_hint" key.
    Harness game = Boot("yokai.dat", "game.dat");
    string output = game.Run("click Continue", "wait 0.5", "screen");
    Assert.Contains("scene Loading", output);
    Assert.Contains("text Hint: ", output);
    Assert.DoesNotContain("text Hint: loading_hint", output);
  }

  [Fact]
  public void NewGameOverARunAsksFirstAndErasesItOnlyWhenConfirmed() {
    Harness game = Boot("yokai.dat", "game.dat");
    // With a run on disk, NewGame stays on the title with a confirm button; cancelling keeps
    // game.dat, while confirming deletes it and opens the intro.
    string asked = game.Run("click NewGame", "wait 0.2", "screen");
    Assert.Contains("scene TitleMenu", asked);
    Assert.Contains("button ConfirmNewGame", asked);
    game.Run("click CancelNewGame", "wait 0.2");
    Assert.True(File.Exists(Path.Combine(game.dataDir, "game.dat")));
    string output = game.Run("click NewGame", "click ConfirmNewGame", "wait 0.2", "screen");
    Assert.False(File.Exists(Path.Combine(game.dataDir, "game.dat")));
    Assert.Contains("scene Intro", output);
  }

  [Fact]
  public void RenamingStripsBarsAndAnEmptyNameFallsBackToTheSpecies() {
    Harness game = Boot("yokai.dat");
    ToCreation(game, 8, 2, 15);
    string species = YokaiIndex.yokai[8].yokaiName;
    // The bar typed in "Ki|ppy" is removed, giving "Kippy", and the species then shows in brackets
    // under the new name.
    game.Run("click Cell8", "click Rename", "wait 0.2", "type NameField Ki|ppy", "click NameOk", "wait 0.2");
    Assert.Equal("Kippy", YokaiIndex.yokai[8].givenName);
    Assert.Contains("text YokaiSpecies: (" + species + ")", game.Screen());
    // An empty name falls back to the species, and the bracketed species line then leaves the
    // screen.
    game.Run("click Rename", "wait 0.2", "type NameField ", "click NameOk", "wait 0.2");
    Assert.Equal(species, YokaiIndex.yokai[8].givenName);
    Assert.DoesNotContain("YokaiSpecies", game.Screen());
  }

  [Fact]
  public void ExitQuitsTheProgram() {
    Harness game = Boot();
    game.Run("click Exit", "wait 0.5");
    // Quitting is checked through the host's QuitRequested flag rather than by the process ending.
    Assert.True(UnityEngine.EngineHost.QuitRequested);
  }

  [Fact]
  public void PowersPreviewAYokaisStatsAndEachLevelOfItsAbility() {
    Harness game = Boot("yokai.dat");
    ToCreation(game, 8, 2, 15);
    string powers = game.Run("click Cell8", "click Powers", "wait 0.5", "screen");
    Assert.Contains("text PowersName: " + YokaiIndex.yokai[8].givenName, powers);
    // Entry 8's preview shows 10 hp; picking level index 2 must put " +2" on the ability line and
    // give a screen different from level index 0.
    Assert.Contains("text HpText: 10 hp", powers);
    string first = game.Run("click Level0", "wait 0.2", "screen");
    string third = game.Run("click Level2", "wait 0.2", "screen");
    Assert.Contains(" +2", third.Split('\n').First(l => l.StartsWith("text AbilityName")));
    Assert.NotEqual(first, third);
  }

  [Fact]
  public void LoreShowsTheArtThenTheTranscript() {
    Harness game = Boot("yokai.dat");
    ToCreation(game, 8, 2, 15);
    string art = game.Run("click Cell8", "click Lore", "wait 0.5", "screen");
    // The lore view opens on the art; ShowTranscript swaps it for the localized lore1Key text, and
    // ShowArt becomes the button.
    Assert.Contains("button ShowTranscript", art);
    Assert.DoesNotContain("text Transcript:", art);
    string transcript = game.Run("click ShowTranscript", "wait 0.2", "screen");
    Assert.Contains("text Transcript: " + LocalizationManager.instance.GetLocalizedValue(YokaiIndex.yokai[8].lore1Key), transcript);
    Assert.Contains("button ShowArt", transcript);
  }

  [Fact]
  public void AHuntIsRefusedWhenEveryYokaiIsCaught() {
    Harness game = Boot("yokai.dat");
    ToCreation(game, 8, 2, 15);
    string modes = game.Run("click Cell8", "click Select", "wait 0.2", "click Hunt", "screen");
    // With three caught, a hunt can be confirmed; with every playable entry caught, Hunt is still
    // shown but has no OK button, and clicking OK anyway loads nothing.
    Assert.Contains("button GameModeOk", modes);

    game = Boot("yokai.dat");
    var all = new System.Collections.Generic.List<int>();
    foreach (YokaiEntry entry in YokaiIndex.yokai) if (entry.playable) all.Add(entry.yokaiIndex);
    ToCreation(game, all.ToArray());
    string refused = game.Run("click Cell8", "click Select", "wait 0.2", "click Hunt", "screen");
    Assert.Contains("text GameModeName: Yokai Hunt", refused);
    Assert.DoesNotContain("button GameModeOk", refused);
    Assert.DoesNotContain("scene loaded Loading", game.Run("click GameModeOk", "wait 0.5"));
    // Endless stays open, loads the Loading scene and sets the game manager's mode to ENDLESS.
    string endless = game.Run("click Endless", "click GameModeOk", "wait 0.5");
    Assert.Contains("scene loaded Loading", endless);
    Assert.Equal(GameMode.ENDLESS, UnityEngine.GameObject.Find("GameManager").GetComponent<GameManager>().gameMode.mode);
  }

  [Fact]
  public void TheRandomSlotSpinsTheRouletteOntoAnUnlockedYokai() {
    Harness game = Boot("yokai.dat");
    ToCreation(game, 8, 2, 15, YokaiIndex.RANDOM_YOKAI_ID);
    // After Endless is confirmed, character creation stays up for about a second while the
    // roulette spins; the picked index must be one of the three caught and is marked as played.
    string output = game.Run("click Cell27", "click Select", "wait 0.2", "click Endless", "click GameModeOk", "wait 1", "screen");
    Assert.Contains("scene CharacterCreation", output);
    int pick = UnityEngine.GameObject.Find("GameManager").GetComponent<GameManager>().playerIndex;
    Assert.Contains(pick, new[] { 8, 2, 15 });
    Assert.True(YokaiIndex.yokai[pick].playedPreviously);
    // Four more seconds reach the Loading scene but not the dungeon scene.
    string loading = game.Run("wait 4");
    Assert.Contains("scene loaded Loading", loading);
    Assert.DoesNotContain("scene loaded InGameScene", loading);
    // A roster with no playable yokai caught is told as not loaded; the random slot has none to spin to.
    game = Boot("yokai.dat");
    ToCreation(game);
    Assert.Contains("text FailedToLoadData", game.Screen());
  }

  [Fact]
  public void OptionsSwitchTheLanguageAndSaveOnClose() {
    Harness game = Boot();
    // The finally block restores English and the right-hand pad, so later tests find those
    // settings even when an assert here fails.
    try {
      string japanese = game.Run("click Options", "click Japanese", "click DpadLeft", "screen");
      Assert.Contains("text NewGameLabel: ニューゲーム", japanese);
      // DpadLeft changes Persistence.dpad at once, but settings.dat is written only when the
      // options close.
      Assert.Equal(0, Persistence.dpad);
      Assert.False(File.Exists(Path.Combine(game.dataDir, "settings.dat")));
      game.Run("click CloseOptions");
      Assert.True(File.Exists(Path.Combine(game.dataDir, "settings.dat")));
      Assert.DoesNotContain("button DpadLeft", game.Screen());
    } finally {
      game.Run("click Options", "click English", "click DpadRight", "click CloseOptions");
    }
    Assert.Contains("text NewGameLabel: New Game", game.Screen());
  }

  [Fact]
  public void ResetDataLeavesOnlyNewGameAndTheControlMapperHandsFocusBack() {
    Harness game = Boot("yokai.dat", "game.dat");
    // The controls view hides ResetData, and ControlsDone must hand focus back to the Controls
    // button.
    game.Run("click Options", "click Controls");
    Assert.Contains("button ControlsDone", game.Screen());
    Assert.DoesNotContain("button ResetData", game.Screen());
    game.Run("click ControlsDone");
    Assert.Equal("Controls", UnityEngine.EventSystems.EventSystem.current.currentSelectedGameObject.name);
    // ResetData deletes both the roster and the run, leaving the title with NewGame and no
    // Continue.
    string output = game.Run("click ResetData", "click CloseOptions", "screen");
    Assert.False(File.Exists(Path.Combine(game.dataDir, "yokai.dat")));
    Assert.False(File.Exists(Path.Combine(game.dataDir, "game.dat")));
    Assert.Contains("button NewGame", output);
    Assert.DoesNotContain("button Continue", output);
  }

  [Fact]
  public void OptionsSlidersSetTheVolumesAndTheDpadAndKeepThemAfterARestart() {
    Harness game = Boot();
    string shown = game.Run("click Options", "screen");
    Assert.Contains("slider BgmSlider: 10", shown); // 0 dB
    Assert.Contains("slider DpadSizeSlider: 6", shown);
    // Slider 10 reads as 0 dB, 5 as -20 dB and 0 as -80 dB.
    game.Run("type BgmSlider 5", "type SfxSlider 0", "type DpadSizeSlider 10", "type DpadSpacingSlider 5");
    Assert.Equal(-20f, SoundManager.instance.BgmVolume);
    Assert.Equal(-80f, SoundManager.instance.SfxVolume); // the bottom mutes
    game.Run("click CloseOptions");

    // A new Harness on the same folder acts as the restart, so the volumes and slider positions
    // must come back from settings.dat.
    game = new Harness(game.dataDir);
    game.Run("wait 0.2");
    Assert.Equal(-20f, SoundManager.instance.BgmVolume);
    string reopened = game.Run("click Options", "screen");
    Assert.Contains("slider BgmSlider: 5", reopened);
    Assert.Contains("slider SfxSlider: 0", reopened);
    Assert.Contains("slider DpadSpacingSlider: 5", reopened);
    // In the dungeon the pad is 1.2 times its size and its buttons 30 units off centre.
    UnityEngine.GameObject.Find("GameManager").GetComponent<GameManager>().playerIndex = 8;
    UnityEngine.SceneManagement.SceneManager.LoadScene("InGameScene");
    // Thirty units times 1.2 gives the -36 offset that the pattern expects for UpLeft and UpRight.
    Assert.Matches(@"Up(Left|Right) 0,-36\b", game.Run("wait 1", "sprites Up"));
  }

  [Fact]
  public void TheDpadTurnedOffInTheOptionsIsHiddenInARun() {
    Harness game = Boot();
    // DpadOff is saved on close; in the dungeon no pad button named Up, Down, Left, Right or Wait
    // plus Left or Right is shown, even after the map toggle, while ToggleMap stays.
    game.Run("click Options", "click DpadOff", "click CloseOptions");
    UnityEngine.GameObject.Find("GameManager").GetComponent<GameManager>().playerIndex = 8;
    UnityEngine.SceneManagement.SceneManager.LoadScene("InGameScene");
    string screen = game.Run("wait 1", "click ToggleMap", "wait 0.2", "screen");
    Assert.Contains("button ToggleMap", screen);
    Assert.DoesNotMatch("button (Up|Down|Left|Right|Wait)(Left|Right)", screen);
  }

  /// A click on an unlocked cell hands focus to Select and the back key back; a locked cell keeps focus.
  [Fact]
  public void TheBackKeyAfterClickingAYokaiCellReturnsToTheTitle() {
    Harness game = Boot("yokai.dat");
    ToCreation(game, 8, 2, 15);
    // Entry 10 is not among the caught 8, 2 and 15, so the back key leaves character creation up,
    // while after a click on caught entry 2 it returns to the title.
    Assert.Contains("scene CharacterCreation", game.Run("click Cell10", "wait 0.2", "press UICancel", "wait 0.5", "screen"));
    Assert.Contains("scene TitleMenu", game.Run("click Cell2", "wait 0.2", "press UICancel", "wait 0.5", "screen"));
  }
}
