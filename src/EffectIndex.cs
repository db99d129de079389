using UnityEngine;

/// <summary>
/// Registry of map effect prefabs. An effect's index is its position in the effects array, and
/// saved levels store effects by that index, so the order must not change. The code hard-codes
/// 6 grass, 7 shrubs, 13 spider web, 14 script hook, 17 ice and 18 beartrap.
/// </summary>
public class EffectIndex : MonoBehaviour {
    public const int SMOKE_CLOUD = 0;
    public const int FIRE_CLOUD = 1;
    public const int SLIMY_POOL = 2;
    public const int SNOWPATCH = 3;
    public const int HOLE = 4;
    public const int ENCHANTED_SPIDERWEB = 5;
    public const int KODAMA_GRASS = 6;
    public const int KODAMA_SHRUB = 7;
    public const int KODAMA_TREE = 8;
    public const int SPIDERWEB = 13;
    public const int BEARTRAP = 18;

    public GameObject[] effects;

    static GameObject[] prefabs;

    /// <summary>
    /// The registry is static, so the last index object to wake replaces it.
    /// </summary>
    void Awake() {
        prefabs = effects;
    }

    public static Effect MakeEffect(int index, Vector3 position) {
        return MakeEffect(prefabs[index], position);
    }

    public static Effect MakeEffect(GameObject prefab, Vector3 position) {
        GameObject effectObject = (GameObject) Instantiate(prefab, position, Quaternion.identity);
        Effect effect = effectObject.GetComponent<Effect>();
        effect.index = GetIndex(prefab);
        return effect;
    }

    /// <summary>
    /// Matches by object reference, and returns -1 for a prefab that is not registered.
    /// </summary>
    public static int GetIndex(GameObject prefab) {
        for (int i = 0; i < prefabs.Length; i++) {
            if (prefabs[i] == prefab) {
                return i;
            }
        }
        return -1;
    }
}
