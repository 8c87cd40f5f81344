/*
 * Converts between text descriptions and GDI+ font and text-layout objects. Two forms are parsed
 * into a Font: a compact "name, size, attributes" string and a style table with CSS-like keys such
 * as font-family, font-size, font-weight, font-style and text-decoration. Both forms can also be
 * written back from a Font. Alignment words become StringFormat alignments, and one helper
 * shortens a string until it measures within a pixel width.
 */
using System;
using System.Text.RegularExpressions;
using System.Drawing;
using System.Drawing.Text;
using System.Windows.Forms;

using Se.AlteTec.Text;

namespace Se.AlteTec.Drawing
{
	public class FontUtil
	{
		public FontUtil()
		{
		}

		public static Font ParseFont(string fontDescription)
		{
			// Example: "Arial, 12, Bold, Italic" gives name "Arial", size "12" and attribute text
			// " Bold, Italic". The attribute text is then split on commas, trimmed and lowercased.
			// Without a size the font is 11, and unknown attribute words are ignored.
			Match m = Regex.Match(
				fontDescription,
				@"([^,]+)\s*(?:,\s*(\d+))?\s*(?:,?(.*))"
				);
			if (m.Success)
			{
				string fontName = m.Groups[1].Value;
				float fontEmSize = 11;
				if (m.Groups.Count > 2)
				{
					string fontSize = m.Groups[2].Value;
					if (fontSize.Length > 0)
					{
						fontEmSize = float.Parse(fontSize);
					}
				}
				FontStyle style = FontStyle.Regular;
				if (m.Groups.Count > 3)
				{
					//attributes
					string[] attributes = m.Groups[3].Value.Split(',');
					foreach (string att in attributes)
					{
						switch (att.Trim().ToLower())
						{
							case "bold":
								style |= FontStyle.Bold;
								break;
							case "italic":
								style |= FontStyle.Italic;
								break;
							case "strikeout":
								style |= FontStyle.Strikeout;
								break;
							case "underline":
								style |= FontStyle.Underline;
								break;
						}
					}
				}
				// A Font constructor failure, like a description the pattern cannot match, yields
				// null instead of an exception.
				try
				{
					return new Font(fontName, fontEmSize, style);
				}
				catch
				{ }
			}
			return null;
		}

		/// <summary>
		/// Writes the name, the size and the set style words separated by commas, in the order
		/// Bold, Italic, Underline, Strikeout.
		/// </summary>
		public static string ParseFont(Font font)
		{
			string result = font.Name + "," + font.Size;
			if (font.Bold)
				result += ",Bold";
			if (font.Italic)
				result += ",Italic";
			if (font.Underline)
				result += ",Underline";
			if (font.Strikeout)
				result += ",Strikeout";
			return result;
		}

		/// <summary>
		/// A single word sets both alignments, so "center" centers both ways, while "right,center"
		/// gives Alignment Far and LineAlignment Center. Null or blank input returns null.
		/// </summary>
		public static StringFormat ParseStringFormat(string stringFormatDescription)
		{
			if (stringFormatDescription != null
				&& stringFormatDescription.Trim().Length > 0
				)
			{
				string[] aligns = stringFormatDescription.Split(',');
				string horAlign = aligns[0];
				string verAlign = horAlign;
				if (aligns.Length > 1)
					verAlign = aligns[1];
				StringFormat format = new StringFormat();
				format.Alignment = ParseStringAlignment(horAlign);
				format.LineAlignment = ParseStringAlignment(verAlign);
				return format;
			}
			return null;
		}

		/// <summary>
		/// Unrecognized words fall to Near. "far" and "right" both mean Far, which for a line
		/// alignment is the bottom.
		/// </summary>
		public static StringAlignment ParseStringAlignment(string alignment)
		{
			switch (alignment.Trim().ToLower())
			{
				case "center":
					return StringAlignment.Center;
				case "far":
				case "right":
					return StringAlignment.Far;
				case "left":
				default:		//Near Default
					return StringAlignment.Near;
			}
		}

		/// <summary>
		/// Creates drawable string which is within pixelWidth.
		/// </summary>
		public static string CreateFittingTextString(
			string text, 
			Font font, 
			Graphics g,
			int maxLength, 
			string appendix
			)
		{
			// Drops one trailing character per pass until the measured string fits maxLength.
			// Example with "Hello" and appendix "...": "Hello" is tried first, then "Hell...",
			// "Hel..." and so on. The result is the full text, a prefix with the appendix, the
			// first character alone, or "".
			bool isTruncated = false;
			string drawString;
			string originalString = text;
			do
			{
				drawString = text;
				// Once every character is gone, the first character alone is tried. The string
				// is measured as it is drawn, appendix included.
				if (drawString.Length == 0 && originalString.Length > 0) 
					drawString = "" + originalString[0];
				else if (isTruncated)
					drawString += appendix;
				if (g.MeasureString(drawString, font).Width <= maxLength)
					break;
				if (text.Length == 0)
				{
					drawString = "";
					break;
				}
				isTruncated = true;
				text = text.Substring(0, text.Length - 1);
			} while (true);
			return drawString;
		}


		/// <summary>
		/// Uses the Windows Forms default control font for every value the table does not set.
		/// </summary>
		public static Font ParseFont(HashtableString styles)
		{
			return ParseFont(styles, Control.DefaultFont);
		}
		public static Font ParseFont(HashtableString styles, Font defaultFont)
		{
			string fontFamilyString = styles["font-family"];
			FontFamily fontFamily = null;

			// The three generic CSS family names map to the GDI+ generic families. Any other name
			// that FontFamily rejects leaves the default font's family.
			switch (fontFamilyString)
			{
				case "serif":
					fontFamily = FontFamily.GenericSerif;
					break;
				case "sans-serif":
					fontFamily = FontFamily.GenericSansSerif;
					break;
				case "monospace":
					fontFamily = FontFamily.GenericMonospace;
					break;
				default:
					try
					{
						fontFamily = new FontFamily(fontFamilyString);
					}
					catch { }
					break;
			}
			if (fontFamily == null)
				fontFamily = defaultFont.FontFamily;

			string fontSizeString = styles["font-size"];
			float fontSize = StringUtil.ToFloat(fontSizeString, defaultFont.Size);

			FontStyle style = FontStyle.Regular;
			string fontStyleString = styles["font-weight", ""].ToLower();
			// "bold" forces Bold and "normal" clears it. Any other value, including an empty one,
			// keeps the default font's Bold, and font-style below follows the same rule for
			// Italic.
			style |= fontStyleString == "bold"
				|| (fontStyleString != "normal" && defaultFont.Bold) ?
				FontStyle.Bold : FontStyle.Regular;

			fontStyleString = styles["font-style", ""].ToLower();
			style |= fontStyleString == "italic"
				|| (fontStyleString != "normal" && defaultFont.Italic) ?
				FontStyle.Italic : FontStyle.Regular;

			string textDecoration = styles["text-decoration"];
			StringTokenizer textDecorationTokens = new StringTokenizer(
				textDecoration, new string[] { ",", " " }
				);

			// Underline and strikeout start from the default font. Decoration tokens then apply in
			// order, so "none underline" clears both and sets only Underline.
			style |= defaultFont.Underline ? FontStyle.Underline : FontStyle.Regular;
			style |= defaultFont.Strikeout ? FontStyle.Strikeout : FontStyle.Regular;
			foreach (string decoration in textDecorationTokens)
			{
				switch (decoration.ToLower())
				{
					case "none":
						style &= ~(FontStyle.Underline);
						style &= ~(FontStyle.Strikeout);
						break;
					case "underline":
						style |= FontStyle.Underline;
						break;
					case "line-through":
						style |= FontStyle.Strikeout;
						break;
				}
			}

			string wordSpacing = styles["word-spacing"];
			string letterSpacing = styles["letter-spacing"];
			return new Font(fontFamily, fontSize, style);
		}

		/// <summary>
		/// Removes every key the table reader uses before writing, so a null font leaves none of
		/// them behind. Decorations are written separated by a comma and space, matching the
		/// reader's tokenizer separators, and "none" marks a font with neither.
		/// </summary>
		public static void SaveFontToStyles(HashtableString styles, Font font)
		{
			styles.Remove("font-family");
			styles.Remove("font-size");
			styles.Remove("font-weight");
			styles.Remove("font-style");
			styles.Remove("text-decoration");
			styles.Remove("word-spacing");
			styles.Remove("letter-spacing");
			if (font != null)
			{
				styles["font-family"] = font.FontFamily.Name;
				styles["font-size"] = "" + font.Size;
				styles["font-weight"] = font.Bold ? "bold" : "normal";
				styles["font-style"] = font.Italic ? "italic" : "normal";
				string decorations = "";
				if (font.Strikeout) decorations += "line-through";
				if (font.Underline)
				{
					if (decorations.Length > 0)
						decorations += ", ";
					decorations += "underline";
				}
				if (decorations.Length == 0) decorations = "none";
				styles["text-decoration"] = decorations;
			}
		}
	}
}
