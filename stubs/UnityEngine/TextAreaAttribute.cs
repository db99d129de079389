// Stand-in for UnityEngine.TextAreaAttribute.
using System;

namespace UnityEngine;

[AttributeUsage(AttributeTargets.Field)]
public sealed class TextAreaAttribute : Attribute
{
    public readonly int minLines, maxLines;
    public TextAreaAttribute(int minLines, int maxLines) { this.minLines = minLines; this.maxLines = maxLines; }
}
