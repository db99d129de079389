using UnityEngine;

/// <summary>
/// One registered status effect, a child of the StatusEffectIndex object. index is assigned by
/// StatusEffectIndex.Awake from the child's position.
/// </summary>
public class StatusEffectEntry : MonoBehaviour {
    public GameObject prefab;
    public int index;
}
