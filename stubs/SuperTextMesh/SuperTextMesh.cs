// Stand-in for Super Text Mesh: a text component that keeps its text, colour and size; nothing is drawn, and its preferred width is measured with a fixed average glyph width.
using UnityEngine;

public class SuperTextMesh : MonoBehaviour
{
	// average advance of a glyph, as a share of the font size
	const float GlyphWidth = 0.55f;

	string _text = string.Empty;
	public float size = 1f;
	public Color color = Color.white;

	public string text
	{
		get { return _text; }
		set { _text = value ?? string.Empty; }
	}

	// the width of the longest line at the current size
	public float preferredWidth
	{
		get
		{
			int longest = 0;
			foreach (string line in _text.Split('\n'))
				if (line.Length > longest)
					longest = line.Length;
			return longest * size * GlyphWidth;
		}
	}
}
