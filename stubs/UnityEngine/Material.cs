// Stand-in for UnityEngine.Material: remembers its shader and the values set on it.
using System.Collections.Generic;

namespace UnityEngine;

public class Material : Object
{
    readonly Dictionary<string, int> ints = new Dictionary<string, int>();

    public Material(Shader shader) { this.shader = shader; }

    public Shader shader { get; set; }
    public void SetInt(string name, int value) => ints[name] = value;
}
