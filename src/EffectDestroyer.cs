using UnityEngine;

/// <summary>
/// Ends the listed kinds of map effect on the given tiles, e.g. webs cut by a blade or a shot.
/// </summary>
public class EffectDestroyer : MonoBehaviour {
    public GameObject[] destroyedEffects;

    public void DestroyEffects(Vector3[] positions, Level level) {
        foreach (Vector3 position in positions) {
            EffectPile pile = level.EffectsAt(position);
            if (pile == null) {
                continue;
            }
            foreach (GameObject prefab in destroyedEffects) {
                pile.RemoveEffect(EffectIndex.GetIndex(prefab));
            }
        }
    }
}
