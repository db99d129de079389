/*
 * Reference-counts requests to switch off groups of input maps. Passing false to a Turn method
 * adds a request and true removes one, floored at zero. A group is enabled only when its count is
 * back to zero, while default maps only set InputRuler's state. The static counters are shared by
 * every instance.
 */
using UnityEngine;
using Rewired;

public class ControllerMapSwitch : MonoBehaviour {

  const int systemMapCategoryId = 2;
  const int aimingMapCategoryId = 3;

  Player player;
  static int defaultCounter;
  static int systemCounter;
  static int aimingCounter;

  static ControllerMapSwitch() {
    Reset();
  }

  public static void Reset() {
    defaultCounter = 0;
    systemCounter = 0;
    aimingCounter = 0;
  }

  void Start() {
    player = ReInput.players.GetPlayer(0);
  }

  public void TurnDefaultMaps(bool on) {
    defaultCounter = ChangeCounter(defaultCounter, on);
    if(defaultCounter == 0) {
      InputRuler.instance.state = InputRuler.STATE_DEFAULT;
    } else {
      InputRuler.instance.state = InputRuler.STATE_MENUS;
    }
  }

  public void TurnSystemMaps(bool on) {
    systemCounter = ChangeCounter(systemCounter, on);
    player.controllers.maps.SetMapsEnabled(systemCounter == 0, systemMapCategoryId);
  }

  public void TurnAimingMaps(bool on) {
    aimingCounter = ChangeCounter(aimingCounter, on);
    player.controllers.maps.SetMapsEnabled(aimingCounter == 0, aimingMapCategoryId);
  }

  int ChangeCounter(int presentValue, bool decrease) {
    // Example: two false calls give 2 and one true call gives 1, so the system maps stay disabled.
    int retVal = decrease ? presentValue - 1 : presentValue + 1;
    if(retVal < 0) {
      retVal = 0;
    }
    return retVal;
  }

}
