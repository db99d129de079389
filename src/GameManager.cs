/*
 * Holds the persistent game manager along with two data types: GameResult, which defaults to no
 * blocking, and GameMode, a serializable mode id, yokai index and three scroll slots. The first
 * GameManager survives scene loads and fits the orthographic camera to the screen's aspect ratio.
 * Any later copy fits the camera and then destroys itself.
 */
using UnityEngine;
using System.Collections.Generic;

public class GameResult {

  public float blockingTime;
  public bool infiniteBlock;
  public bool shouldResume;

  public GameResult() {
    blockingTime = -1.0f;
    shouldResume = false;
    infiniteBlock = false;
  }

}

[System.Serializable]
public class GameMode {

  public static int HUNT = 0;
  public static int ENDLESS = 1;
  public static int TUTORIAL = 2;

  public int mode;
  public int yokaiIndex;
  public int[] placedScrolls;
  public int slottedScrolls;
  /// <summary>
  /// Optional for .NET serialization, so data saved without this field can still be read.
  /// </summary>
  [System.Runtime.Serialization.OptionalField]
  public bool easyModeOn;

  public GameMode(int mode, int yokaiIndex) {
    this.mode = mode;
    this.yokaiIndex = yokaiIndex;
    placedScrolls = new int[3];
    slottedScrolls = 0;
    easyModeOn = false;
  }

}

public class GameManager : MonoBehaviour {

  public int playerIndex;
  public string playerName;
  public bool showDebugInfo;
  public int capturedYokai;
  public GameMode gameMode;

  private static GameManager instance;

  private void Awake() {
    if(instance == null) {
      instance = this;
      Application.targetFrameRate = 60;
      AdjustResolution(new Vector2(Screen.width, Screen.height));
    } else {
      AdjustResolution(new Vector2(Screen.width, Screen.height));
      DestroyObject(gameObject);
      return;
    }
    Screen.sleepTimeout = SleepTimeout.NeverSleep;
    DontDestroyOnLoad(gameObject);
    DeviceChange.OnResolutionChange += AdjustResolution;
  }

  public void AdjustResolution(Vector2 resolition) {
    if(showDebugInfo) {
      Debug.Log("AdjustResolution " + resolition);
    }
    float ratio = resolition.x / resolition.y;
    float deviation = Mathf.Abs(ratio - (5.0f / 3.0f));
    // A screen narrower than 5:3 widens the view to keep the width. At 4:3, 15 × 1.25 / 2 gives
    // 9.375, while 5:3 or wider uses 7.5.
    if(deviation > Mathf.Epsilon && ratio < (5.0f / 3.0f)) {
      Camera.main.orthographicSize = 15f * ((5.0f / 3.0f) / ratio) / 2f;
    } else {
      Camera.main.orthographicSize = 7.5f;
    }
    EventManager.TriggerEvent("init minimap", null);
  }

  public List<int> CapturedYokai() {
    List<int> list;
    // -1 means nothing was captured, so three starting yokai are chosen. Otherwise that yokai is
    // unlocked and named, then returned on its own.
    if(capturedYokai == -1) {
      list = YokaiIndex.SelectStartingYokai(3);
    } else {
      YokaiIndex.yokai[capturedYokai].state = YokaiEntry.State.Unlocked;
      YokaiIndex.yokai[capturedYokai].givenName = RussianHorror.GetCase(LocalizationManager.instance.GetLocalizedValue(YokaiIndex.yokai[capturedYokai].yokaiNameKey));
      list = new List<int>();
      list.Add(capturedYokai);
    }
    return list;
  }

}
