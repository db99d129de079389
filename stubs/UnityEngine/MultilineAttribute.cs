// Stand-in for UnityEngine.MultilineAttribute.
using System;

namespace UnityEngine;

/// <summary>
/// Unlike Unity's, this takes no line count and derives from Attribute, not PropertyAttribute.
/// </summary>
[AttributeUsage(AttributeTargets.Field)]
public sealed class MultilineAttribute : Attribute { }
