/*
 * Fills the endings screen, with its recent-run list, totals and per-item grids, all from
 * Persistence.LoadStats. Static fields carry state from the scene that opened it: lastEnding is
 * the finished run to append and highlight, hasPlayed and hasWon decide the retry button, and
 * selectedIndex marks the highlighted row. lastEnding and hasWon are cleared during setup and
 * hasPlayed when the screen is left. HandleButton leaves the scene, first saving settings if the
 * upload toggle was changed.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class Mortuary : MonoBehaviour {
    public Transform endingContentRoot;
    public ToggleButton endingsToggle;
    public GameObject endingPrefab;
    public GameObject endingsEmptyPaneMessage;
    public ScrollViewExtension endingsScrollViewExtension;

    public Transform numbersContentRoot;
    public ToggleButton numbersToggle;
    public GameObject numbersSectionPrefab;
    public GameObject gridItemPrefab;

    public Material lockedItemMaterial;
    public Color lockedItemColor;
    public Text maxFloorReached;
    public Text maxDamagePerTurnText;
    public Text maxKillsPerTurnText;
    public Text totalKillsText;
    public Text corpsesBuriedText;
    public Text sakeEnjoyedText;
    public GameObject creaturesVanquishedGrid;
    public GameObject foodConsumedGrid;
    public GameObject corpsesConsumedGrid;
    public GameObject powdersConsumedGrid;
    public GameObject amuletsCollectedGrid;

    public GameObject retryButton;
    public GameObject uploadOnText;
    public GameObject uploadOffText;

    /// <summary>
    /// Set before this scene loads; FillEndings appends it after the stored endings and clears it
    /// so it is shown once.
    /// </summary>
    public static Stats.Ending lastEnding;
    public static bool hasPlayed;
    public static bool hasWon;

    /// <summary>
    /// -1 means no highlighted row; FillEndings sets it to the appended run's position and resets
    /// it after scrolling.
    /// </summary>
    public static int selectedIndex = -1;

    StringFormatter stringFormatter;
    bool settingsNeedSaving = false;
    /// <summary>
    /// Becomes true on the first HandleButton call and is never cleared here, so further presses
    /// while the next scene loads are ignored.
    /// </summary>
    bool handledButton = false;

    void Start () {
        stringFormatter = new StringFormatter ();

        Stats stats = Persistence.LoadStats ();

        maxFloorReached.text = stats.maxFloorReached.ToString ();
        maxDamagePerTurnText.text = stats.maxDamagePerTurn.ToString ();
        maxKillsPerTurnText.text = stats.maxKillsPerTurn.ToString ();
        totalKillsText.text = stats.totalKills.ToString ();

        // A started coroutine runs synchronously until its first yield, and FillEndings yields
        // only at its end, so it reads hasWon before the reset below.
        StartCoroutine (FillEndings (stats.endings));
        if (hasPlayed) {
            // Retry appears only after a lost run; when reached without playing, the button keeps
            // its scene default.
            retryButton.gameObject.SetActive (!hasWon);
        }
        hasWon = false;

        endingsToggle.SetUpToggled ();

        FillNumbers (stats);

        // uploadScore 1 hides the off text and anything else hides the on text; HandleUploadToggle
        // keeps them in step afterwards.
        if (Persistence.uploadScore == 1) {
            uploadOffText.SetActive (false);
        } else {
            uploadOnText.SetActive (false);
        }
    }

    IEnumerator FillEndings (List<Stats.Ending> endings) {
        int index = 1;

        // set the maximum record count
        if (endings.Count > Stats.MAX_ENDINGS)
        {
            // Drops entries past Stats.MAX_ENDINGS from the end of the list, since start equals
            // the maximum; with 12 entries and a maximum of 10, the last 2 go.
            int hideCount = endings.Count - Stats.MAX_ENDINGS;
            int start = endings.Count - hideCount;
            endings.RemoveRange(start, hideCount);
        }

        // Counted before lastEnding is appended, so the scrollbar step below uses only the stored
        // endings, e.g. 6 stored endings give a step of 0.5.
        int endingsCount = endings.Count;
        if (lastEnding != null) {
            selectedIndex = endings.Count;
            endings.Add (lastEnding);

            lastEnding = null;
        }

        string pointsLabel = LocalizationManager.instance.GetLocalizedValue ("points_label");

        // Needs at least 11 prebuilt rows under endingContentRoot; rows past the list are hidden
        // and the rest are reused rather than instantiated.
        for (int i = 0; i < 11; i++) {
            if (i >= endings.Count) {
                endingContentRoot.transform.GetChild (i).gameObject.SetActive (false);
            } else {
                Stats.Ending ending = endings [i];
                Ending thisEnding = endingContentRoot.transform.GetChild (i).GetComponent<Ending> ();
                thisEnding.gameObject.SetActive (true);

                thisEnding.number.text = "" + index++;

                YokaiEntry yokai = YokaiIndex.yokai [ending.yokaiIndex];
                thisEnding.icon.sprite = yokai.icon;

                thisEnding.nickname.text = ending.nickname;
                if (Persistence.language == LocalizationManager.RUSSIAN) {
                    // Comments hold the score with its points label, then a newline and the result
                    // text.
                    thisEnding.comments.text = ending.score + " " + RussianHorror.GetPlural(ending.score, pointsLabel) + "\n";
                } else {
                    thisEnding.comments.text = ending.score + " " + pointsLabel + "\n";
                }
                thisEnding.comments.text += ending.result;
                thisEnding.date.text = ending.date;

                // index was post-incremented above, so here it equals i + 2 and index - 2 is the
                // row position; row 0 gives 2 - 2 = 0, matched against selectedIndex.
                if ((index - 2) == selectedIndex) {
                    thisEnding.SetSelected (hasWon);
                } else {
                    thisEnding.SetColored (ending.difficultyMode);
                }
            }
        }

        if (endings.Count == 0) {
            endingsEmptyPaneMessage.SetActive (true);

        } else {
            // update scrollbar step value
            endingsScrollViewExtension.GetComponentInChildren<OneThingScrollbar> (true).stepsIncrement = 3f / endingsCount;

            // set scroll position
            if (selectedIndex >= 0) {
                // Scrolls to the highlighted row once, then clears selectedIndex so a later visit
                // starts with nothing selected.
                endingsScrollViewExtension.ScrollToItem (selectedIndex);
                selectedIndex = -1;
            }
        }

        WaitForEndOfFrame wait = new WaitForEndOfFrame ();
        yield return wait;
    }

    /// <summary>
    /// Rebuilds each grid from scratch: pair.x is the yokai or item index and pair.y its count,
    /// shown through NumberToKs, and a count of 0 draws the icon with the locked material and
    /// colour. Only yokai with countsAsKill get a cell in the creatures grid.
    /// </summary>
    void FillNumbers (Stats stats) {
        RemoveChildren (creaturesVanquishedGrid.transform);
        foreach (var pair in stats.creaturesVanquished) {
            YokaiEntry yokai = YokaiIndex.yokai [pair.x];
            if (!yokai.countsAsKill) {
                continue;

            } else {
                GridItem thisItem = Instantiate (gridItemPrefab, Vector3.zero, Quaternion.identity).GetComponent<GridItem> ();
                thisItem.transform.SetParent (creaturesVanquishedGrid.transform, false);
                thisItem.icon.sprite = yokai.icon;
                thisItem.number.text = stringFormatter.NumberToKs (pair.y);

                if (pair.y == 0) {
                    thisItem.icon.material = lockedItemMaterial;
                    thisItem.icon.color = lockedItemColor;
                }
            }
        }

        RemoveChildren (foodConsumedGrid.transform);
        // Item grids take their icons from ItemIndex.GetEntry and, unlike the creatures grid, list
        // every pair.
        foreach (Vector2is pair in stats.foodConsumed) {
            GridItem thisItem = Instantiate (gridItemPrefab, Vector3.zero, Quaternion.identity).GetComponent<GridItem> ();
            thisItem.transform.SetParent (foodConsumedGrid.transform, false);
            ItemEntry item = ItemIndex.GetEntry (pair.x);
            thisItem.icon.sprite = item.icon;
            thisItem.number.text = stringFormatter.NumberToKs (pair.y);

            if (pair.y == 0) {
                thisItem.icon.material = lockedItemMaterial;
                thisItem.icon.color = lockedItemColor;
            }
        }
        RemoveChildren (corpsesConsumedGrid.transform);
        foreach (Vector2is pair in stats.corpsesConsumed) {
            GridItem thisItem = Instantiate (gridItemPrefab, Vector3.zero, Quaternion.identity).GetComponent<GridItem> ();
            thisItem.transform.SetParent (corpsesConsumedGrid.transform, false);
            ItemEntry item = ItemIndex.GetEntry (pair.x);
            thisItem.icon.sprite = item.icon;
            thisItem.number.text = stringFormatter.NumberToKs (pair.y);

            if (pair.y == 0) {
                thisItem.icon.material = lockedItemMaterial;
                thisItem.icon.color = lockedItemColor;
            }
        }

        corpsesBuriedText.text = stats.corpsesBuried.ToString ();

        RemoveChildren (powdersConsumedGrid.transform);
        foreach (Vector2is pair in stats.powdersConsumed) {
            GridItem thisItem = Instantiate (gridItemPrefab, Vector3.zero, Quaternion.identity).GetComponent<GridItem> ();
            thisItem.transform.SetParent (powdersConsumedGrid.transform, false);
            ItemEntry item = ItemIndex.GetEntry (pair.x);
            thisItem.icon.sprite = item.icon;
            thisItem.number.text = stringFormatter.NumberToKs (pair.y);

            if (pair.y == 0) {
                thisItem.icon.material = lockedItemMaterial;
                thisItem.icon.color = lockedItemColor;
            }
        }

        sakeEnjoyedText.text = stats.sakeEnjoyed.ToString ();

        RemoveChildren (amuletsCollectedGrid.transform);
        foreach (Vector2is pair in stats.amuletsCollected) {
            GridItem thisItem = Instantiate (gridItemPrefab, Vector3.zero, Quaternion.identity).GetComponent<GridItem> ();
            thisItem.transform.SetParent (amuletsCollectedGrid.transform, false);
            ItemEntry item = ItemIndex.GetEntry (pair.x);
            thisItem.icon.sprite = item.icon;
            thisItem.number.text = stringFormatter.NumberToKs (pair.y);

            if (pair.y == 0) {
                thisItem.icon.material = lockedItemMaterial;
                thisItem.icon.color = lockedItemColor;
            }
        }
    }

    /// <summary>
    /// DetachChildren empties the transform at once, since Destroy runs only at the end of the
    /// frame, so cells added right after are not mixed with the ones being removed.
    /// </summary>
    void RemoveChildren (Transform paneTransform) {
        if (paneTransform.childCount > 0) {
            for (int i = paneTransform.childCount - 1; i >= 0; i--) {
                Destroy (paneTransform.GetChild (i).gameObject);
            }
            paneTransform.DetachChildren ();
        }
    }

    // for debugging
    List<Stats.Ending> GenerateFakeRecords (int count) {
        List<Stats.Ending> result = new List<Stats.Ending> ();

        string[] deaths = new string[] { "summoned yokai", "killed on level 7", "starved on level 3", "gave up on level 1" };
        string endName = "Chochin Obake";

        for (int i = 0; i < count; i++) {
            result.Add (new Stats.Ending (UnityEngine.Random.Range (100, 10000),
                UnityEngine.Random.Range (0, 22),
                endName.Substring (0, UnityEngine.Random.Range (0, endName.Length + 1)),
                UnityEngine.Random.Range (1, 12),
                deaths [UnityEngine.Random.Range (0, deaths.Length)],
                RandomDay ().ToString ("yyyy/MM/dd"),
                Stats.Ending.NORMAL
            ));
        }

        return result;
    }

    DateTime RandomDay () {
        DateTime start = new DateTime (1995, 1, 1);
        int range = (DateTime.Today - start).Days;
        return start.AddDays (UnityEngine.Random.Range (0, range));
    }

    /// <summary>
    /// back sets TitleMenu.fromMortuary when the screen was opened without a finished run; both
    /// actions clear hasPlayed and save settings only if the upload toggle was used.
    /// </summary>
    public void HandleButton (string action) {
        if (handledButton) {
            return;
        }
        handledButton = true;

        switch (action) {
            case "back":
                TitleMenu.fromMortuary = !hasPlayed;
                hasPlayed = false;
                if (settingsNeedSaving) {
                    Persistence.SaveSettings ();
                }
                SceneManager.LoadSceneAsync ("TitleMenu");
                break;

            case "retry":
                hasPlayed = false;
                if (settingsNeedSaving) {
                    Persistence.SaveSettings ();
                }
		        LoadingScreen.LoadLevel ("InGameScene");
                break;
        }
    }

    /// <summary>
    /// 1 - x flips the stored flag between 0 and 1, e.g. 0 becomes 1; saving waits until the screen
    /// is left through HandleButton.
    /// </summary>
    public void HandleUploadToggle () {
        settingsNeedSaving = true;

        Persistence.uploadScore = 1 - Persistence.uploadScore;
        uploadOffText.SetActive (Persistence.uploadScore != 1);
        uploadOnText.SetActive (Persistence.uploadScore == 1);
    }
}
