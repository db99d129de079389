// Stand-in for Rewired.ControllerMap: a player's keyboard map of one map category, enabled or not.
using System.Collections.Generic;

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
}
