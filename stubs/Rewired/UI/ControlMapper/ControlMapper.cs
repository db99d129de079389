// Stand-in for Rewired.UI.ControlMapper.ControlMapper: the bindings screen, changing player 0's keyboard keys.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

namespace Rewired.UI.ControlMapper;

public class ControlMapper : MonoBehaviour
{
    public LanguageData language;
    public bool showMouse;

    public event Action ScreenClosedEvent;
    public event Action ScreenOpenedEvent;

    int mapCategoryId;
    int chosenAction = -1;
    GameObject screen;
    readonly Dictionary<int, Text> keyLabels = new Dictionary<int, Text>();

    /// Shows the screen: a button named after each action the selected map category binds, with a label
    /// ("<action>Key") naming its key, and the field "KeyField", where a KeyCode name rebinds the action last
    /// clicked.
    public void Open() {
        ScreenOpenedEvent?.Invoke();
        screen = new GameObject("Bindings");
        screen.AddComponent<RectTransform>();
        screen.transform.SetParent(transform, false);
        keyLabels.Clear();
        chosenAction = -1;
        ControllerMap map = Player.controllers.maps.GetAllMapsInCategory(mapCategoryId).First();
        foreach (ActionElementMap binding in map.buttonMaps.ToArray()) {
            int actionId = binding.actionId;
            Button button = Make<Button>(ReInput.mapping.GetAction(actionId).name, screen.transform);
            button.onClick.AddListener(() => chosenAction = actionId);
            keyLabels[actionId] = Make<Text>(button.name + "Key", button.transform);
            keyLabels[actionId].text = binding.elementIdentifierName;
        }
        Make<InputField>("KeyField", screen.transform).onEndEdit.AddListener(text => {
            if (chosenAction < 0 || !Enum.TryParse(text, true, out KeyCode key)) return;
            Bind(chosenAction, key);
            keyLabels[chosenAction].text = map.buttonMaps.Find(m => m.actionId == chosenAction).elementIdentifierName;
        });
    }

    /// Saves the bindings, as the plug-in's data store does when the screen closes.
    public void Close() {
        UserDataStore.Save(Player);
        if (screen != null) Destroy(screen);
        ScreenClosedEvent?.Invoke();
    }

    public void SelectMapCategory(int mapCategoryId) => this.mapCategoryId = mapCategoryId;

    /// Binds the action to the key in the selected map category, replacing its former key there.
    void Bind(int actionId, KeyCode key) {
        foreach (ControllerMap map in Player.controllers.maps.GetAllMapsInCategory(mapCategoryId)) map.Bind(actionId, key);
    }

    static Player Player => ReInput.players.GetPlayer(0);

    static T Make<T>(string name, Transform parent) where T : Component {
        GameObject go = new GameObject(name);
        go.AddComponent<RectTransform>();
        go.transform.SetParent(parent, false);
        return go.AddComponent<T>();
    }
}
