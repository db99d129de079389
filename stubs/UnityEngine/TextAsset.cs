// Stand-in for UnityEngine.TextAsset: a text file's contents.
namespace UnityEngine;

public sealed class TextAsset : Object
{
    public TextAsset(string text) { this.text = text; }

    public string text { get; }
}
