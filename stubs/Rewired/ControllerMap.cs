// Stand-in for Rewired.ControllerMap: a player's keyboard map of one map category, enabled or not.
using System.Collections.Generic;
using UnityEngine;

namespace Rewired;

public sealed class ControllerMap
{
    internal readonly ControllerType controllerType = ControllerType.Keyboard;
    internal readonly HashSet<int> actions;                                  // the actions this map passes on
    internal readonly List<ActionElementMap> buttonMaps = new List<ActionElementMap>(); // its key bindings

    internal ControllerMap(int categoryId, HashSet<int> actions) {
        this.categoryId = categoryId;
        this.actions = actions;
    }

    public bool enabled { get; set; } = true;
    public int categoryId { get; }

    /// Binds the action to the key, replacing its former key in this map. The key's name reads as Rewired
    /// names keyboard keys ("1" for Alpha1).
    internal void Bind(int actionId, KeyCode key) {
        buttonMaps.RemoveAll(m => m.actionId == actionId);
        buttonMaps.Add(new ActionElementMap {
            controllerMap = this, actionId = actionId, keyCode = key,
            elementIdentifierName = key.ToString().Replace("Alpha", ""), elementIdentifierId = (int)key
        });
    }
}
