/*
 * Holds the icon and number text one statistics grid cell displays.
 */
using UnityEngine;
using UnityEngine.UI;

public class GridItem : MonoBehaviour {
    public Image icon;
    public Text number;
}
