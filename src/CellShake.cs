using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Wobbles everything on its tile sideways for a moment, puts it back, calls onFinished and removes
/// itself.
/// </summary>
public class CellShake : MonoBehaviour {
    public float duration = 0.25f;

    public void Init(Level level, float amplitude, System.Action onFinished) {
        List<Transform> shaken = level.AllTransformsAt(new Vec2d(transform.position));
        StartCoroutine(Shake(shaken, amplitude, onFinished));
    }

    /// <summary>
    /// Each frame moves the tile's objects by the amplitude and back again the next, flipping the
    /// side, so they end where they started.
    /// </summary>
    IEnumerator Shake(List<Transform> shaken, float amplitude, System.Action onFinished) {
        Vector3 offset = new Vector3(amplitude, 0, 0);
        float time = 0;
        while (time < duration) {
            foreach (Transform t in shaken) {
                t.position += offset;
            }
            yield return null;
            foreach (Transform t in shaken) {
                t.position -= offset;
            }
            offset = -offset;
            time += Time.deltaTime;
        }
        onFinished();
        Destroy(gameObject);
    }
}
