/*
 * Produces 8-bit indexed bitmaps with transparent palette entries, as GIF output needs, plus
 * helpers for text images and transparency checks. MakeTransparentGifImage re-encodes a
 * non-indexed bitmap through an in-memory GIF to obtain a palette. It then copies that palette
 * with the chosen entries set to alpha 0 and copies the pixel indices into a new indexed bitmap.
 * GetTextImage draws text on a background and, when a transparent color is given, runs the result
 * through that conversion.
 */
using System;
using System.Drawing;
using System.IO;
using System.Drawing.Imaging;
using System.Drawing.Text;
using Se.AlteTec.Drawing;

namespace Se.AlteTec.Drawing
{
	public class GifUtil
	{
		public GifUtil()
		{
		}

		/// <summary>
		/// Makes a transparent gif from Bitmap m_Map and returns as Bitmap
		/// if the color from bitmap is transparent already(alpha = 0)
		/// returns original image.
		/// 
		/// Since Gdi+ doesn't support transparent gifs this is the only way.
		/// 
		/// 1. get transparent color from original
		/// 2. madke palette in a new image from the original palette, but this time
		///	  make a reference of it
		/// 3. change transparent color's alpha to 0
		/// 4. then save image
		/// </summary>
		public static Bitmap MakeTransparentGifImage(Bitmap img)
		{
			return MakeTransparentGifImage(img, Color.Empty);
		}

		public static Bitmap MakeTransparentGifImage(Bitmap img, Color transparentColor)
		{
			MemoryStream ms = null;
			// The GIF encoder yields an indexed image. In both paths the caller's bitmap is
			// disposed, so it must not be used after the call.
			if (img.PixelFormat != PixelFormat.Format8bppIndexed)
			{//convert to indexed color image
				ms = new MemoryStream();
				img.Save(ms, ImageFormat.Gif);
				img.Dispose();
				img = new Bitmap(ms);
			}

			Bitmap indexedImage = new Bitmap(
				img.Width, img.Height, PixelFormat.Format8bppIndexed);

			int index = 0;
			ColorPalette palette = indexedImage.Palette;
			int indexOfTransparent = -1;
			foreach (Color c in img.Palette.Entries)
			{
				int a = 255;
				// With Color.Empty, entries already at alpha 0 stay transparent. With a given
				// color, entries equal in RGB become transparent whatever their own alpha. The
				// first such index is kept for the pixel copy.
				if (transparentColor.Equals(Color.Empty) && c.A == 0)
				{
					a = 0;
					if (indexOfTransparent == -1)
						indexOfTransparent = index;
				}
				else if (!transparentColor.Equals(Color.Empty)
					&& transparentColor.R == c.R
					&& transparentColor.G == c.G
					&& transparentColor.B == c.B
					)
				{
					a = 0;
					if (indexOfTransparent == -1)
						indexOfTransparent = index;
				}
				
				palette.Entries[index++] = Color.FromArgb(a, c);
			}
			indexedImage.Palette = palette;

			BitmapData srcBits = img.LockBits(
				new Rectangle(0, 0, img.Width, img.Height),
				ImageLockMode.ReadOnly,
				img.PixelFormat);

			BitmapData dstBits = indexedImage.LockBits(
				new Rectangle(0, 0, indexedImage.Width, indexedImage.Height),
				ImageLockMode.WriteOnly,
				indexedImage.PixelFormat);

			unsafe
			{
				for (int y = 0; y < img.Height; y++)
				{
					for (int x = 0; x < img.Width; x++)
					{
						// Both bitmaps use one byte per pixel, so Stride * y + x addresses the
						// palette index of pixel (x, y). Stride is used rather than Width because
						// rows can be padded.
						byte* src = (byte*)srcBits.Scan0.ToPointer();
						byte colorIndex = src[srcBits.Stride * y + x];
						// Pixels using any transparent entry are remapped to the first one,
						// leaving a single transparent index in the data. If no entry matched,
						// indexOfTransparent stays -1 and every entry is opaque, so the indices
						// copy unchanged.
						if (colorIndex != indexOfTransparent)
						{
							Color c = palette.Entries[colorIndex];
							if (c.A == 0)
								colorIndex = (byte)indexOfTransparent;
						}
						byte* dst = (byte*)dstBits.Scan0.ToPointer();
						dst[dstBits.Stride * y + x] = colorIndex;
					}
				}
			}

			img.UnlockBits(srcBits);
			indexedImage.UnlockBits(dstBits);
			img.Dispose();
			// the bitmap read from ms needed it until now
			if (ms != null)
				ms.Close();
			return indexedImage;
		}

		public static Bitmap GetTextImage(
			string text,
			Font font,
			Color foregroundColor,
			Color backgroundColor,
			Color transparentColor)
		{
			// A throwaway 10x10 bitmap supplies a Graphics for measuring the text before the real
			// size is known. 7 pixels are then added to each dimension.
			Bitmap img = new Bitmap(10, 10);
			Graphics g = Graphics.FromImage(img);
			SizeF size = g.MeasureString(text, font);
			g.Dispose();
			img.Dispose();

			Brush backBrush;
			Brush brush;
			backBrush = new SolidBrush(backgroundColor);

			brush = new SolidBrush(foregroundColor);
			img = new Bitmap(
				(int)(size.Width + 7),
				(int)(size.Height + 7)
				);
			g = Graphics.FromImage(img);

			g.FillRectangle(
				backBrush,
				0,
				0,
				img.Width,
				img.Height
				);

			g.DrawString(
				text,
				font,
				brush,
				0,
				0
				);

			g.Dispose();
			backBrush.Dispose();
			brush.Dispose();

			img = ImageUtil.RemoveEdge(img, backgroundColor);

			// Without a transparent color, the drawn bitmap is returned as it is, not indexed.
			if (transparentColor != Color.Empty)
				img = GifUtil.MakeTransparentGifImage(img, transparentColor);

			return img;
		}

		/// <summary>
		/// Only palette entries are checked, so per-pixel alpha in a bitmap without palette entries
		/// is not examined.
		/// </summary>
		public static bool IsImageTransparent(Bitmap image)
		{
			Color[] palette = image.Palette.Entries;
			for (int i = 0; i < palette.Length; i++)
			{
				if (palette[i].A == 0)
					return true;
			}
			return false;
		}

		public static Point GetFirstTransparentPoint(Bitmap img)
		{
			return GetFirstTransparentPoint(img, new Rectangle(0, 0, img.Width, img.Height));
		}


		/// <summary>
		/// Scans column by column from the rectangle's top-left, also stopping at the image edges.
		/// It returns the first pixel with alpha 0, or Point.Empty when none is found.
		/// </summary>
		public static Point GetFirstTransparentPoint(Bitmap img, Rectangle rect)
		{
			for (int x = rect.Left; x < img.Width && x < rect.Width; x++)
			{
				for (int y = rect.Top; y < img.Height && y < rect.Height; y++)
				{
					if (img.GetPixel(x, y).A == 0)
					{
						return new Point(x, y);
					}
				}
			}
			return Point.Empty;
		}
	}
}
