/*
 * Holds references to one drawer slot's button, icon, transfer, flick and long-press parts.
 */
using UnityEngine;
using UnityEngine.UI;

public class StackableButton : MonoBehaviour {

    public Button button;
    public Image icon;
    public ItemTransfer transfer;
    public FlickSubscriber flickSubscriber;
    public LongPress longPress;
    public Thing thing;
}
