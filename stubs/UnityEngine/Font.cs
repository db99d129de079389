// Stand-in for UnityEngine.Font: every glyph is half the font size wide.
namespace UnityEngine;

public sealed class Font : Object
{
    public bool GetCharacterInfo(char ch, out CharacterInfo info, int size, FontStyle style) {
        info = new CharacterInfo { advance = size / 2, glyphWidth = size / 2 };
        return true;
    }

    public void RequestCharactersInTexture(string characters, int size, FontStyle style) { }
}
