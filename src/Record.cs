/*
 * References to one records row's text and image fields, which the records list fills after
 * instantiating the prefab.
 */
using UnityEngine;
using UnityEngine.UI;

public class Record : MonoBehaviour {

    public Text number;
    public Image icon;
    public Text yokai;
    public Text score;
}
