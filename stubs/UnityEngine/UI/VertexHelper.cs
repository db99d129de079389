// Stand-in for UnityEngine.UI.VertexHelper: the vertices of a UI mesh, kept as a triangle stream.
using System.Collections.Generic;

namespace UnityEngine.UI;

public class VertexHelper
{
    readonly List<UIVertex> vertices = new List<UIVertex>();

    public void GetUIVertexStream(List<UIVertex> stream) {
        stream.Clear();
        stream.AddRange(vertices);
    }

    public void Clear() => vertices.Clear();

    public void AddUIVertexTriangleStream(List<UIVertex> verts) => vertices.AddRange(verts);
}
