// Stand-in for UnityEngine.Camera: an orthographic camera that renders nothing.
namespace UnityEngine;

public sealed class Camera : Behaviour
{
    public float orthographicSize { get; set; } = 5f;
    public RenderTexture targetTexture { get; set; }

    // The first enabled camera tagged "MainCamera" on an active object.
    public static Camera main {
        get {
            foreach (GameObject go in Engine.SceneObjects())
                if (go.tag == "MainCamera" && go.activeInHierarchy)
                    foreach (Component c in go.components)
                        if (c is Camera cam && cam.isEnabled) return cam;
            return null;
        }
    }

    // Screen pixels to world units: the screen's centre is the camera's position, its height 2 * orthographicSize.
    public Vector3 ScreenToWorldPoint(Vector3 position) {
        float unit = 2f * orthographicSize / Screen.height;
        Vector3 p = transform.position;
        return new Vector3(p.x + (position.x - Screen.width / 2f) * unit, p.y + (position.y - Screen.height / 2f) * unit, p.z + position.z);
    }
}
