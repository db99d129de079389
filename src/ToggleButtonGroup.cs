/*
 * Tracks the single button that is on and turns the previous one off when another registers.
 */
using UnityEngine;

public class ToggleButtonGroup : MonoBehaviour {

    private ToggleButton activeButton;

    public void SetToggledButton( ToggleButton button )
    {
        if ( activeButton != null && activeButton != button )
        {
            activeButton.SetToggled( false );
        }
        activeButton = button;
    }
}
