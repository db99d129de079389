// Stand-in for ControllerGlyphs (the pad button pictures): there are no pads here, so it knows no glyph.
using System;
using UnityEngine;

namespace Rewired;

public static class ControllerGlyphs
{
    public class GlyphEntry
    {
        public Sprite glyph;
        public Sprite background;
        public Sprite frame;

        public Sprite GetGlyph(AxisRange axisRange) => glyph;
    }

    public static GlyphEntry GetGlyphEntry(Guid joystickGuid, int elementIdentifierId) => null;
}
