// Stand-in for UnityEngine.UI.ToggleGroup: keeps at most one of its toggles on.
using System.Collections.Generic;
using UnityEngine.EventSystems;

namespace UnityEngine.UI;

public class ToggleGroup : UIBehaviour
{
    readonly List<Toggle> m_Toggles = new List<Toggle>();

    internal void RegisterToggle(Toggle toggle) {
        if (!m_Toggles.Contains(toggle)) m_Toggles.Add(toggle);
    }

    internal void UnregisterToggle(Toggle toggle) => m_Toggles.Remove(toggle);

    internal bool AnyTogglesOn() => m_Toggles.Exists(t => t.isOn);

    /// <summary>
    /// Unity refuses a toggle that is not in the group; this stub does not.
    /// </summary>
    internal void NotifyToggleOn(Toggle toggle) {
        foreach (Toggle other in m_Toggles.ToArray())
            if (other != toggle) other.isOn = false;
    }
}
