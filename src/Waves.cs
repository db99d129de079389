/*
 * Post-processes every frame through material and pulses its Hit property: setting hit makes the
 * next frame set Hit to 1, then clears hit, and later frames set it back to 0.
 */
using UnityEngine;

public class Waves : MonoBehaviour {

    public Material material;
    public bool hit;

    private bool processed;

    void OnRenderImage(RenderTexture source, RenderTexture destination)
    {
        // The blit runs before SetInt, so each Hit change takes effect from the following frame's
        // blit.
        Graphics.Blit(source, destination, material);

        if (hit)
        {
            material.SetInt("Hit", processed ? 0 : 1);
            processed = true;
            hit = processed ? false : true;
        }
        else if (processed)
        {
            material.SetInt("Hit", 0);
        }
    }
}
