/*
 * Shows a fraction as a horizontal fill that stays left-aligned, and shows the bar only while the
 * value is below 1.
 */
using UnityEngine;

public class MiniHealthBar : MonoBehaviour {

    // Turn renderers off on awake
    public SpriteRenderer background;
    public SpriteRenderer fill;

    void Awake()
    {
        this.background.enabled = this.fill.enabled = false;    
    }

    public void SetValue(float value)
    {
        // The floor of 0.1 keeps a sliver visible. Example: 0.5 gives scale 0.5 and x -0.25, so
        // the left edge stays where a full, centred bar's left edge would be.
        value = Mathf.Max(0.1f, value);
        this.fill.transform.localScale = new Vector3(value, 1f, 1f);
        this.fill.transform.localPosition = new Vector3(-(1f - value) / 2, 0f, 0f);

        this.background.enabled = this.fill.enabled = value < 1f;
    }

}
