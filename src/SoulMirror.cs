/*
 * Reacts to FSM state changes by replacing an icon parented to the owner. Entering attacking shows
 * the attacking icon and sends an alert sound, unless the previous state was searching. Wandering
 * shows the wandering icon. Any other state leaves no icon. Becoming hidden removes the icon.
 */
using UnityEngine;

public class SoulMirror : MonoBehaviour
{

    public GameObject wanderingImage;
    public GameObject attackingImage;
    public GameObject searchingImage;

    private GameObject currentImage;

    public void OnNewState(FSM fsm)
    {
        if (this.currentImage != null)
        {
            GameObject.Destroy(this.currentImage);
            this.currentImage = null;
        }

        string currentState = fsm.currentState;
        string previousState = fsm.previousState;

        switch (currentState)
        {
            case "attacking":
                // Going from searching to attacking shows no icon and sends no alert.
                if (previousState.Equals("searching"))
                {
                    return;
                }
                this.currentImage = Instantiate(this.attackingImage, Vector3.zero, Quaternion.identity);
                // SendMessage calls OnSoundEvent on every component of this GameObject that
                // defines it.
                this.SendMessage("OnSoundEvent", SoundGenerator.Sounds.Alert);
                break;
            case "wandering":
                this.currentImage = Instantiate(this.wanderingImage, Vector3.zero, Quaternion.identity);
                break;
        }
                

        if (this.currentImage != null)
        {
            // Parenting to the owner makes the icon follow it. It was spawned at the world origin,
            // and with worldPositionStays false that becomes its local position on the owner.
            this.currentImage.transform.SetParent(this.transform, false);
        }
    }

    public void OnVisibilityChanged(bool visible)
    {
        // Becoming visible again does not restore the icon; only the next state change creates a
        // new one.
        if (!visible && this.currentImage != null)
        {
            GameObject.Destroy(this.currentImage);
            this.currentImage = null;
        }
    }
}
