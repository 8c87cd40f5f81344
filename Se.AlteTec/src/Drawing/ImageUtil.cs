using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Globalization;
using System.Text.RegularExpressions;
using System.IO;

namespace Se.AlteTec.Drawing {
	/// <summary>
	/// ImageUtil provides utility functions for image manipulation, resizing... 
	/// </summary>
	public class ImageUtil {
		/// <summary>
		/// Created on first use and cached; the invariant separators keep pen sizes like "1.5"
		/// parsing the same on every machine culture.
		/// </summary>
		private static NumberFormatInfo _simpleNumberFormatInfo;
		private static NumberFormatInfo SimpleNumberFormatInfo {
			get {
				if (_simpleNumberFormatInfo == null) {
					_simpleNumberFormatInfo = new NumberFormatInfo();
					_simpleNumberFormatInfo.NumberDecimalSeparator = ".";
					_simpleNumberFormatInfo.NumberGroupSeparator = " ";
				}
				return _simpleNumberFormatInfo;
			}
		}

		/// <summary>
		/// No meaning to instanciate this class
		/// </summary>
		private ImageUtil() {
		}

		/// <summary>
		/// Resize an image file
		/// </summary>
		/// <param name="srcFile">Image file to resize as a FileInfo</param>
		/// <param name="dstFile">Image destination file as a FileInfo</param>
		/// <param name="width">Image destination width</param>
		/// <param name="height">Image destination height</param>
		/// <param name="restrainProportions">Set to true to keep image's proportions</param>
		/// <returns>True if the operation is a success</returns>
		public static bool ResizeImage(FileInfo srcFile, FileInfo dstFile, int width, int height, bool restrainProportions) {
			return ResizeImage(srcFile.FullName, dstFile.FullName, width, height, restrainProportions);
		}

		/// <summary>
		/// Resize an image file
		/// </summary>
		/// <param name="srcFile">Image file to resize</param>
		/// <param name="dstFile">Image destination file</param>
		/// <param name="width">Image destination width</param>
		/// <param name="height">Image destination height</param>
		/// <param name="restrainProportions">Set to true to keep image's proportions</param>
		/// <returns>True if the operation is a success</returns>
		public static bool ResizeImage(string srcFile, string dstFile, int width, int height, bool restrainProportions) {
			// Any failure in loading, resizing or saving is swallowed and reported only as a false
			// return.
			Image srcImg = null;
			Image dstImg = null;
			try {
				srcImg = Image.FromFile(srcFile);
				dstImg = ResizeImage(srcImg, width, height, restrainProportions);
				// Saves in the source file's format. When the size already matches, dstImg is the
				// very same object as srcImg.
				dstImg.Save(dstFile, srcImg.RawFormat);
				return true;
			} catch (Exception) {
			} finally {
				if (dstImg != null && dstImg != srcImg) {
					dstImg.Dispose();
				}
				if (srcImg != null) {
					srcImg.Dispose();
				}
			}

			return false;
		}


		/// <summary>
		/// Resize an image file
		/// </summary>
		/// <param name="img">Image to resize</param>
		/// <param name="width">Image destination width</param>
		/// <param name="height">Image destination height</param>
		/// <param name="restrainProportions">Set to true to keep image's proportions</param>
		/// <returns>The resized image</returns>
		public static Image ResizeImage(Image img, int width, int height, bool restrainProportions) {
			// Zero or negative width or height means "keep the source dimension".
			if (width <= 0) {
				width = img.Width;
			}
			if (height <= 0) {
				height = img.Height;
			}

			// Nothing to do, so the input image itself comes back, not a copy; a caller that
			// disposes both would dispose it twice.
			if (width == img.Width && height == img.Height) {
				return img;
			}

			// The box is shrunk on one axis so the image fits inside width x height. Example:
			// 400x200 into 100x100 gives ideal 2.0 > 1.0, so height = 100/400*200 = 50 and the
			// result is 100x50.
			if (restrainProportions) {
				double srcW = img.Width;
				double srcH = img.Height;
				double idealRatio = srcW / srcH;
				double newRatio = width / (double)height;
				if (idealRatio > newRatio) {
					// Truncates toward zero, but keeps at least one pixel, as Bitmap rejects 0.
					height = Math.Max(1, (int)((width / srcW) * srcH));
				} else {
					width = Math.Max(1, (int)((height / srcH) * srcW));
				}
			}


			Bitmap dstImg = new Bitmap(width, height);
			Graphics g = Graphics.FromImage(dstImg);
			g.DrawImage(img, 0, 0, width, height);
			g.Dispose();

			return dstImg;
		}

		/// <summary>
		/// Get an image's size - sorry, but Image.Size doesn't do the trick
		/// because image first needs to bel loaded in memory
		/// </summary>
		/// <param name="srcFile">Image file name</param>
		/// <returns>Image size</returns>
		public static Size GetImageSize(string srcFile) {
			// Loads the full image just to read its size; the finally block frees it even on the
			// early return.
			Image srcImg = null;
			try {
				srcImg = Image.FromFile(srcFile);
				return srcImg.Size;
			} catch {
			} finally {
				if (srcImg != null) {
					srcImg.Dispose();
				}
			}
			// A missing or unreadable file gives Size.Empty rather than an exception.
			return Size.Empty;
		}


		/// <summary>
		/// Crop an image
		/// </summary>
		public static Bitmap CropImage(Bitmap img, Rectangle region) {
			// The region is not clipped to the source; parts outside it stay transparent in the
			// result.
			Bitmap dstImg = new Bitmap(region.Width, region.Height);
			Graphics g = Graphics.FromImage(dstImg);
			g.DrawImage(img, 0, 0, region, GraphicsUnit.Pixel);
			g.Dispose();
			// Takes ownership of the input: the source bitmap is disposed, so callers must use
			// only the returned one.
			img.Dispose();

			return dstImg;
		}

		/// <summary>
		/// Remove the edge of an image until (and including) a given color
		/// </summary>
		public static Bitmap RemoveEdge(Bitmap img, Color edgeColor) {
			// Starts as the whole image; each scan narrows one side to the first pixel that
			// differs from edgeColor.
			Rectangle cropRegion = new Rectangle(0, 0, img.Width, img.Height);

			bool cropped = false;

			int edgeCode = edgeColor.ToArgb();

			int edge;

			// Find left part
			edge = -1;
			// Scans columns left to right; the loop conditions stop at the first column holding a
			// non-edge pixel.
			for (int i=0; edge == -1 && i<img.Width; i++) {
				for (int j=0; edge == -1 && j<img.Height; j++) {
					if (img.GetPixel(i, j).ToArgb() != edgeCode) {
						edge = i;
						if (edge != cropRegion.X) {
							cropped = true;
							cropRegion.X = edge;
						}
					}
				}
			}

			// Find top
			edge = -1;
			for (int i=0; edge == -1 && i<img.Height; i++) {
				for (int j=0; edge == -1 && j<img.Width; j++) {
					if (img.GetPixel(j, i).ToArgb() != edgeCode) {
						edge = i;
						if (edge != cropRegion.Y) {
							cropRegion.Y = edge;
							cropped = true;
						}
					}
				}
			}

			// Find right
			edge = -1;
			// Right is exclusive, hence i + 1, and the width is measured from the left found
			// above, so the left scan must run first.
			for (int i=img.Width - 1; edge == -1 && i>=0; i--) {
				for (int j=0; edge == -1 && j<img.Height; j++) {
					if (img.GetPixel(i, j).ToArgb() != edgeCode) {
						edge = i + 1;
						if (edge - cropRegion.X != cropRegion.Width) {
							cropRegion.Width = edge - cropRegion.X;
							cropped = true;
						}
					}
				}
			}

			// Find bottom
			edge = -1;
			// Same as the right scan, using the top found earlier; top must come before bottom.
			for (int i=img.Height - 1; edge == -1 && i>=0; i--) {
				for (int j=0; edge == -1 && j < img.Width; j++) {
					if (img.GetPixel(j, i).ToArgb() != edgeCode) {
						edge = i + 1;
						if (edge - cropRegion.Y != cropRegion.Height) {
							cropRegion.Height = edge - cropRegion.Y;
							cropped = true;
						}
					}
				}
			}

			// An image that is entirely edge colour leaves cropRegion unchanged and is returned as
			// is, not cropped to nothing.
			if (cropped) {
				// CropImage disposes the passed bitmap, so after a crop the caller's original
				// reference is no longer usable.
				img = CropImage(img, cropRegion);
			}

			return img;
		}

		/// <summary>
		/// Convert System.Drawing.Color to HTML representation of a color
		/// </summary>
		public static string ColorToRgbString(Color col) {
			// Color.Empty maps to null so that ParseColor(null) round-trips back to Empty.
			if (col.Equals(Color.Empty)) {
				return null;
			} else {
				return "RGB(" + col.R + "," + col.G + "," + col.B + ")";
			}
		}

		/// <summary>
		/// Convert HTML representation of a color to a System.Drawing.Color
		/// </summary>
		public static Color ParseColor(string col) {
			if (col == null) {
				return Color.Empty;
			}

			try {
				// Try style #RRGGBB
				Match m = Regex.Match(col, @"#([0-9a-f]{2})([0-9a-f]{2})([0-9a-f]{2})", RegexOptions.IgnoreCase);
				if (m.Success) {
					int r = Int32.Parse(m.Groups[1].Value, NumberStyles.HexNumber);
					int g = Int32.Parse(m.Groups[2].Value, NumberStyles.HexNumber);
					int b = Int32.Parse(m.Groups[3].Value, NumberStyles.HexNumber);
					return Color.FromArgb(r, g, b);
				}

				// Try style RGB(r,g,b)
				m = Regex.Match(col, @"RGB\s*\(\s*(\d{1,3})\s*,\s*(\d{1,3})\s*,\s*(\d{1,3})\s*\)", RegexOptions.IgnoreCase);
				if (m.Success) {
					int r = Int32.Parse(m.Groups[1].Value);
					int g = Int32.Parse(m.Groups[2].Value);
					int b = Int32.Parse(m.Groups[3].Value);
					return Color.FromArgb(r, g, b);
				}

				// Try Named Color; an unknown name is no colour
				Color named = Color.FromName(col);
				if (named.IsKnownColor) {
					return named;
				}
			} catch (Exception) {
			}

			return Color.Empty;
		}

		/// <summary>
		/// Convert a string to a System.Drawing.Pen
		/// </summary>
		/// <param name="data">Formatted pen string representation</param>
		/// <returns>The pen representation of data</returns>
		public static Pen ParsePen(string data) {
			return ParsePen(ref data);
		}

		/// <summary>
		/// Convert a string to a System.Drawing.Pen. Data's leading arguments that are part of the pen specification
		/// are removed from the string. For example: if row data is "1 Solid color(87, 212, 81) there, returned pen will
		/// have a size of 1, a Solid DashStyle and a color of 87, 212, 81. 
		/// </summary>
		/// <param name="data">Formatted pen string representation, remaining string after leading arguments used in the pen specification</param>
		/// <returns>The pen representation of data</returns>
		[CLSCompliant(false)]
		public static Pen ParsePen(ref string data) {
			if (data == null) {
				return null;
			}

			float size = 1;
			DashStyle style = DashStyle.Solid;
			string datapost = null;

			// Tokens are taken in any order: numbers set the width, style words set the dash, and
			// the rest is handed to ParseBrush. A later token overrides an earlier one.
			foreach (string arg in data.Split(' ')) {
				string a = arg.Trim();
				if (a.Length == 0) {
					continue;
				}
				// This also matches "." alone, on which Single.Parse throws.
				if (Regex.IsMatch(a, @"^\d*\.?\d*$")) {
					size = Single.Parse(a, SimpleNumberFormatInfo);
				} else if (Regex.IsMatch(a, @"^(solid|dash|dot|dashdot|dashdotdot)$", RegexOptions.IgnoreCase)) {
					style = ParseDashStyle(a);
				} else {
					if (datapost != null) {
						datapost += " ";
					}
					datapost += a;
				}
			}

			// With no colour token the pen, like the brush, is built from Color.Empty.
			Brush b = ParseBrush(ref datapost) ?? new SolidBrush(Color.Empty);
			// On return, data holds only the words that neither the pen nor the brush used, or
			// null if all were used.
			data = datapost;

			Pen p = new Pen(b, size);
			p.DashStyle = style;
			return p;
		}

		/// <summary>
		/// Convert a string to a System.Drawing.Brush
		/// </summary>
		/// <param name="data">Formatted brush string representation</param>
		/// <returns>The brush representation of data</returns>
		public static Brush ParseBrush(string data) {
			return ParseBrush(ref data);
		}

		/// <summary>
		/// Convert a string to a System.Drawing.Brush.  Data's leading arguments that are part of the brush specification
		/// are removed from the string. For example: if row data is "Solid color(87, 212, 81) there, returned pen will have a color of 87, 212, 81.
		/// </summary>
		/// <param name="data">Formatted brush string representation, remaining string after leading arguments used in the brush specification</param>
		/// <returns>The brush representation of data</returns>
		[CLSCompliant(false)]
		public static Brush ParseBrush(ref string data) {
			if (data == null) {
				return null;
			}

			Color col = Color.Empty;
			string datapost = null;

			// Each space-separated word is tried as a colour on its own, so "RGB(1, 2, 3)" written
			// with spaces is not read as one colour.
			foreach (string arg in data.Split(' ')) {
				string a = arg.Trim();
				if (a.Length == 0) {
					continue;
				}
				Color c = ParseColor(a);
				if (c == Color.Empty) {
					if (datapost != null) {
						datapost += " ";
					}
					datapost += a;
				} else {
					col = c;
				}
			}
			data = datapost;

			// With no colour token the brush is built from Color.Empty.
			return new SolidBrush(col);
		}

		public static DashStyle ParseDashStyle(string val) {
			if (val == null) {
				return DashStyle.Solid;
			}
			// Case-insensitive; unknown text falls back to Solid.
			switch (val.ToLower()) {
				case "solid":
					return DashStyle.Solid;
				case "dash":
					return DashStyle.Dash;
				case "dot":
					return DashStyle.Dot;
				case "dashdot":
					return DashStyle.DashDot;
				case "dashdotdot":
					return DashStyle.DashDotDot;
				case "custom":
					return DashStyle.Custom;
			}
			return DashStyle.Solid;
		}

		public static Color[] ParseColors(string strColors) {
			if (strColors == null || strColors.Trim().Length == 0) {
				return null;
			}
			// The parentheses are grouped so that commas inside RGB(r,g,b) do not split one colour
			// into three.
			Text.StringTokenizer tok = new Se.AlteTec.Text.StringTokenizer(strColors, new string[]{","});
			tok.GroupingTokens.Add("(", ")");
			tok.IncludeWhiteSpaceInDelimiters = true;
			return ParseColors(tok.Split());
		}

		public static Color[] ParseColors(string[] strColors) {
			Color[] col = new Color[strColors.Length];
			for (int i = 0; i < col.Length; ++i) {
				// Entries that fail to parse become Color.Empty, so the result has the same length
				// as the input.
				col[i] = ParseColor(strColors[i]);

			}
			return col;
		}

		/// <summary>
		/// An empty or null array gives null. Each point adds "x,y" joined by commas, so
		/// [(1,2),(3,4)] becomes "1,2,3,4".
		/// </summary>
		public static string PointToString(PointF[] points) {
			string pts = "";
			if (points == null || points.Length == 0) {
				return null;
			}
			foreach (PointF p in points) {
				if (pts.Length > 0) {
					pts += ",";
				}
				pts += PointToString(p);
			}
			return pts;
		}

		public static string PointToString(PointF point) {
			// Decimals are written with a point, so they never clash with the comma separator.
			return point.X.ToString(SimpleNumberFormatInfo) + "," + point.Y.ToString(SimpleNumberFormatInfo);
		}

		public static PointF Offset(PointF src, PointF offset) {
			src.X += offset.X;
			src.Y += offset.Y;
			return src;
		}

		/// <summary>
		/// Calculate the size the image should be scaled to, to fit in a given size.
		/// </summary>
		/// <param name="size">The size to be scaled</param>
		/// <param name="sizeToFit">The bounds to fit the image in</param>
		/// <param name="keepProportions">True to keep the image proportions</param>
		/// <returns>the scaled size</returns>
		public static SizeF ScaleToFit(SizeF size, SizeF sizeToFit, bool keepProportions) {
			// A zero source dimension gives an infinite scale; no guard is applied.
			float scaleX = sizeToFit.Width / size.Width;
			float scaleY = sizeToFit.Height / size.Height;
			if (keepProportions) {
				// The smaller factor makes both axes fit. Example: 200x100 into 100x100 gives
				// scales 0.5 and 1, so the result is 100x50.
				scaleY = scaleX = Math.Min(scaleX, scaleY);
			}

			return new SizeF(size.Width * scaleX, size.Height * scaleY);
		}


		public static RectangleF Combine(RectangleF a, RectangleF b) {
			float left = Math.Min(a.X, b.X);
			float top = Math.Min(a.Y, b.Y);
			float width = Math.Max(a.Right, b.Right) - left;
			float height = Math.Max(a.Bottom, b.Bottom) - top;
			return new RectangleF(left, top, width, height);
		}

	}
}
