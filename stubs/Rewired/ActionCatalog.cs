// Part of the Rewired stand-in: the game's actions and map categories, read by reflection from its RewiredConsts.
using System;
using System.Collections.Generic;
using System.Reflection;
using Rewired.Dev;

namespace Rewired;

internal static class ActionCatalog
{
    internal static readonly Dictionary<int, InputAction> actions = new Dictionary<int, InputAction>();
    // Map category id -> the actions its maps pass on.
    internal static readonly Dictionary<int, HashSet<int>> categories = new Dictionary<int, HashSet<int>>();

    /// A map category holds the actions whose category name is its name or starts with it ("UI related
    /// actions" is in UI). Reversed, the mirrored keyboard layout, holds the Default actions. An action
    /// that no map category holds is never held back.
    static ActionCatalog() {
        var categoryIds = new Dictionary<string, int>();
        foreach (FieldInfo f in Constants("RewiredConsts.Category")) {
            categoryIds[f.Name] = (int)f.GetValue(null);
            categories.TryAdd((int)f.GetValue(null), new HashSet<int>());
        }
        foreach (FieldInfo f in Constants("RewiredConsts.Action")) {
            int id = (int)f.GetValue(null);
            var info = f.GetCustomAttribute<ActionIdFieldInfoAttribute>();
            if (info != null || !actions.ContainsKey(id)) actions[id] = new InputAction(id, f.Name);
            if (info == null || info.categoryName == null) continue;
            foreach (var c in categoryIds) {
                string name = c.Key == "Reversed" ? "Default" : c.Key;
                if (info.categoryName == name || info.categoryName.StartsWith(name + " ")) categories[c.Value].Add(id);
            }
        }
    }

    static IEnumerable<FieldInfo> Constants(string typeName) {
        foreach (Assembly assembly in AppDomain.CurrentDomain.GetAssemblies()) {
            Type type = assembly.GetType(typeName);
            if (type == null) continue;
            foreach (FieldInfo f in type.GetFields(BindingFlags.Public | BindingFlags.Static))
                if (f.IsLiteral && f.FieldType == typeof(int)) yield return f;
            yield break;
        }
    }
}
