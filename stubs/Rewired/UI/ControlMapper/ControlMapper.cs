// Stand-in for Rewired.UI.ControlMapper.ControlMapper: the bindings screen, changing player 0's keyboard keys.
using System;
using UnityEngine;

namespace Rewired.UI.ControlMapper;

public class ControlMapper : MonoBehaviour
{
    public LanguageData language;
    public bool showMouse;

    public event Action ScreenClosedEvent;
    public event Action ScreenOpenedEvent;

    int mapCategoryId;

    public void Open() => ScreenOpenedEvent?.Invoke();
    public void Close() => ScreenClosedEvent?.Invoke();
    public void SelectMapCategory(int mapCategoryId) => this.mapCategoryId = mapCategoryId;

    /// Binds the action to the key in the selected map category, replacing its former key there.
    public void Bind(int actionId, KeyCode key) {
        foreach (ControllerMap map in ReInput.players.GetPlayer(0).controllers.maps.GetAllMapsInCategory(mapCategoryId)) {
            map.buttonMaps.RemoveAll(m => m.actionId == actionId);
            map.buttonMaps.Add(new ActionElementMap {
                controllerMap = map, actionId = actionId, keyCode = key,
                elementIdentifierName = key.ToString(), elementIdentifierId = (int)key
            });
        }
    }
}
