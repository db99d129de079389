// Stand-in for UnityEngine.RectTransform: a UI transform; anchoredPosition is the local x/y.
namespace UnityEngine;

public sealed class RectTransform : Transform
{
    public Vector2 sizeDelta { get; set; } = new Vector2(100, 100);
    public Vector2 pivot { get; set; } = new Vector2(0.5f, 0.5f);
    public Vector2 anchorMin { get; set; } = new Vector2(0.5f, 0.5f);
    public Vector2 anchorMax { get; set; } = new Vector2(0.5f, 0.5f);

    public Vector2 anchoredPosition {
        get => localPos;
        set => localPos = new Vector3(value.x, value.y, localPos.z);
    }

    // Unity's size: sizeDelta plus the anchors' share of the parent's size.
    public Rect rect {
        get {
            Vector2 parentSize = parentTransform is RectTransform p ? p.rect.size : Vector2.zero;
            float w = sizeDelta.x + (anchorMax.x - anchorMin.x) * parentSize.x;
            float h = sizeDelta.y + (anchorMax.y - anchorMin.y) * parentSize.y;
            return new Rect(-pivot.x * w, -pivot.y * h, w, h);
        }
    }
}
