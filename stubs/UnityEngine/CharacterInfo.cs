// Stand-in for UnityEngine.CharacterInfo: a glyph's metrics.
namespace UnityEngine;

public struct CharacterInfo
{
    public int advance;
    public int glyphWidth;
}
