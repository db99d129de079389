/*
 * Post-processes the rendered image: when intensity is non-zero each frame is drawn through a
 * material built from shader in Awake, otherwise it is copied unchanged.
 */
using UnityEngine;

public class InvertedColours : MonoBehaviour {

    public Shader shader;
    public float intensity;

    private Material material;

    void Awake()
    {
        material = new Material(shader);
    }

    // Postprocess the image
    void OnRenderImage(RenderTexture source, RenderTexture destination)
    {
        if (intensity == 0)
        {
            Graphics.Blit(source, destination);
            return;
        }
        Graphics.Blit(source, destination, material);
    }
}
