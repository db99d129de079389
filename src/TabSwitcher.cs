/*
 * Cycles through the tabs array in either direction, wrapping at both ends, then toggles the new
 * tab on and gives it UI selection.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class TabSwitcher : MonoBehaviour {

    public ToggleButton[] tabs;

    private int currentTabIndex;

    // Use this for initialization
    void Start ()
    {
        currentTabIndex = 0;
	}

    public void SwitchTabs(float dir)
    {
        // Any dir above zero steps forward, zero or below steps back; with 3 tabs, index 2 forward
        // becomes 0 and index 0 back becomes 2.
        currentTabIndex += (dir > 0) ? 1 : -1;
        if (currentTabIndex == tabs.Length)
        {
            currentTabIndex = 0;
        }
        else if (currentTabIndex < 0)
        {
            currentTabIndex = tabs.Length - 1;
        }
            
        tabs[currentTabIndex].SetToggled(true);
        EventSystem.current.SetSelectedGameObject(tabs[currentTabIndex].gameObject);
    }
}
