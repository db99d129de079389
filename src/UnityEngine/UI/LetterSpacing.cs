/*
 * UI mesh effect that spreads the characters of a Text component on the same object apart
 * horizontally. ModifyMesh copies the generated vertex stream, ModifyVertices shifts each
 * character's six vertices by an offset based on its place in its line, and the stream is written
 * back. Changing spacing marks the graphic's vertices dirty so the mesh is rebuilt.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

namespace UnityEngine.UI{
	[AddComponentMenu("UI/Effects/Letter Spacing", 14)]
	public class LetterSpacing : BaseMeshEffect{
		[SerializeField] private float m_spacing = 0f;
		protected LetterSpacing(){}

		public float spacing{
			get { return m_spacing; }
			set{
				// An unchanged value returns early, skipping a mesh rebuild.
				if(m_spacing == value)
				    return;
				m_spacing = value;
				if(graphic != null)
				    graphic.SetVerticesDirty();
			}
		}

		public override void ModifyMesh(VertexHelper vh){
			if(!IsActive()){
				return;
			}

			var verts = new List<UIVertex>();
			vh.GetUIVertexStream(verts);
			ModifyVertices(verts);

			vh.Clear();
			vh.AddUIVertexTriangleStream(verts);
		}

		public void ModifyVertices(List<UIVertex> verts) {
			if(!IsActive()){
				return;
			}

			// Without a Text on the same object it logs a warning and leaves the vertices
			// unchanged.
			Text text = GetComponent<Text>();
			if (text == null){
				Debug.LogWarning("LetterSpacing: Missing Text component");
				return;
			}

			string[] lines = text.text.Split(new char[]{'\n'});

		    Vector3 letterOffset;
		    // Spacing is in hundredths of the font size: spacing 10 at font size 30 gives 3 units
		    // between characters.
		    float adjustedSpacing = spacing * text.fontSize / 100.0f;
		    float alignmentFactor = 0;
		    int glyphIdx = 0;

		    // The alignment factor pulls each line back by part of its added width, so centred and
		    // right-aligned lines keep their anchor.
		    switch(text.alignment){
		        case TextAnchor.LowerLeft:
		        case TextAnchor.MiddleLeft:
		        case TextAnchor.UpperLeft:
		            alignmentFactor = 0.0f;
		            break;
		        case TextAnchor.LowerCenter:
		        case TextAnchor.MiddleCenter:
		        case TextAnchor.UpperCenter:
		            alignmentFactor = 0.5f;
		            break;
		        case TextAnchor.LowerRight:
		        case TextAnchor.MiddleRight:
		        case TextAnchor.UpperRight:
		            alignmentFactor = 1f;
		            break;
		    }

		    for (int lineIdx = 0; lineIdx < lines.Length; lineIdx++){
		        string line = lines[lineIdx];
		        // Example: 5 characters, adjusted spacing 3, centred: the offset is 6, so the
		        // characters move by -6, -3, 0, 3 and 6.
		        float alignmentOffset = (line.Length - 1) * adjustedSpacing * alignmentFactor;

		        for (int charIdx = 0; charIdx < line.Length; charIdx++){
		            // Each character is taken to own six consecutive vertices in the stream, in
		            // text order.
		            int idx1 = glyphIdx * 6;
		            int idx2 = glyphIdx * 6 + 1;
		            int idx3 = glyphIdx * 6 + 2;
		            int idx4 = glyphIdx * 6 + 3;
		            int idx5 = glyphIdx * 6 + 4;
		            int idx6 = glyphIdx * 6 + 5;
		            
		            // Stops once the stream has fewer vertices than the remaining characters need.
		            if (idx6 > verts.Count - 1) return;

		            UIVertex char1 = verts[idx1];
		            UIVertex char2 = verts[idx2];
		            UIVertex char3 = verts[idx3];
		            UIVertex char4 = verts[idx4];
		            UIVertex char5 = verts[idx5];
		            UIVertex char6 = verts[idx6];

		            letterOffset = Vector3.right * (adjustedSpacing * charIdx - alignmentOffset);
		            char1.position += letterOffset;
		            char2.position += letterOffset;
		            char3.position += letterOffset;
		            char4.position += letterOffset;
		            char5.position += letterOffset;
		            char6.position += letterOffset;

		            verts[idx1] = char1;
		            verts[idx2] = char2;
		            verts[idx3] = char3;
		            verts[idx4] = char4;
		            verts[idx5] = char5;
		            verts[idx6] = char6;
		            
		            glyphIdx++;
		        }
		        // The index also advances after each line, so a newline counts as one six-vertex
		        // glyph.
		        glyphIdx++;
		    }
		}
	}
}
