/*
 * A button that acts as one member of a ToggleButtonGroup: clicking turns it on, and the group
 * turns off whichever member was on before. The on or off state is shown by swapping the
 * Animator's controller and firing its Normal trigger. SetUpToggled marks a button as on during
 * setup without firing onToggled or feedback.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

public class ToggleButton : MonoBehaviour {

    public bool isOn;
    public ToggleButtonGroup toggleGroup;
    public UnityEvent onToggled;
    public RuntimeAnimatorController controllerOn;
    public RuntimeAnimatorController controllerOff;
    public Animator animator;

    private void Awake() {
        if (animator == null) { animator = GetComponent<Animator>(); }
        // Clicking can only turn the button on; turning it off comes through the group.
        GetComponent<Button>().onClick.AddListener( () => { SetToggled(true); } );
        if ( !isOn )
        {
            animator.runtimeAnimatorController = controllerOff;
            animator.SetTrigger("Normal");
        }
    }

    public void SetUpToggled()
    {
        isOn = true;
        if ( animator == null ) { animator = GetComponent<Animator>(); }
        animator.runtimeAnimatorController = controllerOn;
        animator.SetTrigger("Normal");
        toggleGroup.SetToggledButton( this );
    }

    public void SetToggled( bool on )
    {
        // Group notification, onToggled and feedback happen only on an off-to-on change; clicking
        // a button that is already on just reapplies its on controller.
        if ( on && !isOn )
        {
            toggleGroup.SetToggledButton( this );
            onToggled.Invoke();
            // With default options, SendMessage logs an error if no component on this GameObject
            // has InvokeStaticFeedback.
            SendMessage("InvokeStaticFeedback");
        }
        isOn = on;
        animator.runtimeAnimatorController = isOn ? controllerOn : controllerOff;
        animator.SetTrigger("Normal");
    }
}
