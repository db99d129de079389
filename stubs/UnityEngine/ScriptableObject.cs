// Stand-in for UnityEngine.ScriptableObject: a data asset (the input plug-in's stand-in derives from it).
namespace UnityEngine;

public class ScriptableObject : Object { }
