// Stand-in for UnityEngine.Shader: a named placeholder.
namespace UnityEngine;

public sealed class Shader : Object { }
