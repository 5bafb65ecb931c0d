// Part of the NGUI stand-in: a text widget. Text is measured with a plain metric (a full-width character is
// fontSize wide, any other half that) so that line counts and fitted sizes follow the text.
using System.Collections.Generic;
using System.Text;
using UnityEngine;

public class UILabel : UIWidget
{
	public enum Overflow
	{
		ShrinkContent,
		ClampContent,
		ResizeFreely,
		ResizeHeight,
	}

	[SerializeField] string m_Text = string.Empty;
	[SerializeField] int m_FontSize = 16;
	[SerializeField] int m_SpacingY;
	[SerializeField] int m_MaxLineCount;
	[SerializeField] Overflow m_OverflowMethod = Overflow.ShrinkContent;
	[SerializeField] Color m_EffectColor = Color.black;
	[SerializeField] UIFont m_Font;

	int m_CurrentLineCount;

	public string text
	{
		get { return m_Text; }
		set
		{
			m_Text = value ?? string.Empty;
			UpdateNGUIText();
		}
	}

	public int fontSize
	{
		get { return m_FontSize; }
		set
		{
			m_FontSize = value;
			UpdateNGUIText();
		}
	}

	public int spacingY
	{
		get { return m_SpacingY; }
		set
		{
			m_SpacingY = value;
			UpdateNGUIText();
		}
	}

	public int maxLineCount
	{
		get { return m_MaxLineCount; }
		set
		{
			m_MaxLineCount = value;
			UpdateNGUIText();
		}
	}

	public Overflow overflowMethod
	{
		get { return m_OverflowMethod; }
		set
		{
			m_OverflowMethod = value;
			UpdateNGUIText();
		}
	}

	public Color effectColor
	{
		get { return m_EffectColor; }
		set { m_EffectColor = value; }
	}

	public UIFont bitmapFont
	{
		get { return m_Font; }
		set { m_Font = value; }
	}

	public override int width
	{
		get { return base.width; }
		set
		{
			base.width = value;
			UpdateNGUIText();
		}
	}

	// Lines of the current text after wrapping at the label's width.
	public int currentLineCount
	{
		get { return m_CurrentLineCount; }
	}

	// Lays the text out again: counts its lines and, for the resizing overflows, fits the size to it.
	public void UpdateNGUIText()
	{
		List<string> lines = WrapText(m_Text, m_OverflowMethod != Overflow.ResizeFreely);
		m_CurrentLineCount = lines.Count;
		if (m_OverflowMethod == Overflow.ResizeFreely)
		{
			int widest = 0;
			foreach (string line in lines)
			{
				widest = Mathf.Max(widest, MeasureWidth(line));
			}
			m_Width = Mathf.Max(widest, 2);
			m_Height = Mathf.Max(PrintedHeight(lines.Count), 2);
		}
		else if (m_OverflowMethod == Overflow.ResizeHeight)
		{
			m_Height = Mathf.Max(PrintedHeight(lines.Count), 2);
		}
	}

	// How much taller than the label the given text prints, 0 when it fits.
	public int CalculateOffsetToFit(string value)
	{
		List<string> lines = WrapText(value ?? string.Empty, m_OverflowMethod != Overflow.ResizeFreely);
		return Mathf.Max(PrintedHeight(lines.Count) - height, 0);
	}

	int PrintedHeight(int lineCount)
	{
		if (lineCount == 0) return 0;
		return lineCount * m_FontSize + (lineCount - 1) * m_SpacingY;
	}

	List<string> WrapText(string value, bool wrap)
	{
		var lines = new List<string>();
		if (string.IsNullOrEmpty(value)) return lines;
		foreach (string paragraph in StripEncoding(value).Split('\n'))
		{
			var line = new StringBuilder();
			int lineWidth = 0;
			foreach (char character in paragraph)
			{
				int characterWidth = CharacterWidth(character);
				if (wrap && line.Length > 0 && lineWidth + characterWidth > width)
				{
					lines.Add(line.ToString());
					line.Length = 0;
					lineWidth = 0;
				}
				line.Append(character);
				lineWidth += characterWidth;
			}
			lines.Add(line.ToString());
		}
		if (m_MaxLineCount > 0 && lines.Count > m_MaxLineCount && m_OverflowMethod != Overflow.ResizeFreely && m_OverflowMethod != Overflow.ResizeHeight)
		{
			lines.RemoveRange(m_MaxLineCount, lines.Count - m_MaxLineCount);
		}
		return lines;
	}

	int MeasureWidth(string line)
	{
		int result = 0;
		foreach (char character in line)
		{
			result += CharacterWidth(character);
		}
		return result;
	}

	int CharacterWidth(char character)
	{
		return character > 0x7f ? m_FontSize : (m_FontSize + 1) / 2;
	}

	// Drops the colour and style codes ([ff0000], [-], [b], [/b], ...) that are not printed.
	static string StripEncoding(string value)
	{
		var result = new StringBuilder(value.Length);
		for (int i = 0; i < value.Length; i++)
		{
			if (value[i] == '[')
			{
				int end = value.IndexOf(']', i + 1);
				if (end > i && IsEncoding(value.Substring(i + 1, end - i - 1)))
				{
					i = end;
					continue;
				}
			}
			result.Append(value[i]);
		}
		return result.ToString();
	}

	static bool IsEncoding(string code)
	{
		if (code == "-") return true;
		string name = code.StartsWith("/") ? code.Substring(1) : code;
		if (name == "b" || name == "i" || name == "u" || name == "s" || name == "sub" || name == "sup" || name == "url" || name.StartsWith("url=")) return true;
		if (code.Length != 6 && code.Length != 8) return false;
		foreach (char character in code)
		{
			if (!System.Uri.IsHexDigit(character)) return false;
		}
		return true;
	}
}
