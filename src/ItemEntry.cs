/*
 * Data for one item in a category: its draw weight, its prefab, its assigned code and its icon.
 */
using UnityEngine;

public class ItemEntry : MonoBehaviour
{
    public float weight;
    public GameObject prefab;
    public int itemIndex;
    public Sprite icon;
}
