/*
 * Describes a text image (its text, colors, font, padding and minimum size) and converts it to and
 * from an embed URL whose query values are encrypted by the configured protector. ToString
 * encrypts each set value under one salt and may record the text encoding. Parse reverses this: it
 * first decrypts the encoding entry in UTF-8, then parses again in that encoding before decrypting
 * the rest. Both sides must use the same protector type and start from the same encoding, or Parse
 * reads different values. Unset values are left out of the URL and stay at their defaults after
 * parsing.
 */
using System.Drawing;
using System.Drawing.Text;
using System.Text;
using System.Text.RegularExpressions;
using System.Web;
using System.Windows.Forms;
using EmailEncoder.Core.EmailProtector;
using Se.AlteTec;
using Se.AlteTec.Drawing;

namespace EmailEncoder.Core
{
    public class ImageUrlBuilder
    {
        /// <summary>
        /// UTF-8 without a byte order mark. Parse and the null-protector ToString both start the
        /// protector in this encoding, so the encoding entry written by one can be read by the
        /// other.
        /// </summary>
        private static readonly Encoding DefaultEncoding = new UTF8Encoding(false);
        public const string ParameterImageColor = "ic";
        public const string ParameterImageBackgroundColor = "ibc";
        public const string ParameterImageFont = "if";
        public const string ParameterImageText = "it";
        public const string ParameterImageSalt = "is";
        public const string ParameterImageTextEncoding = "ite";
        public const string ParameterImageMinSize = "ims";
        public const string ParameterImagePadding = "ip";

        public string Text { get; set; }

        /// <summary>
        /// Color.Empty means not set: ToString leaves it out, and Parse keeps it when the key is
        /// missing.
        /// </summary>
        private Color _color = Color.Empty;
        public Color Color
        {
            get { return _color; }
            set { _color = value; }
        }


        private Color _backgroundColor = Color.Empty;
        public Color BackgroundColor
        {
            get { return _backgroundColor; }
            set { _backgroundColor = value; }
        }

        public Font Font { get; set; }

        public ImageUrlBuilder(string text)
        {
            Text = text;
        }

        public ImageUrlBuilder()
        {
        }

        public static ImageUrlBuilder Parse(string parameterstring)
        {
            return Parse(parameterstring, DefaultEncoding);
        }

        public static ImageUrlBuilder Parse(string parameterstring, Encoding encoding)
        {
            // Parsing starts in DefaultEncoding, matching the encoding that ToString writes the
            // encoding entry in when it uses its own protector.
            var p = new ParameterString {Encoding = DefaultEncoding};
            // ToString escapes ampersands as &amp;, so they are turned back before parsing.
            p.Parse(parameterstring.Replace("&amp;", "&"));

            var protector = EmailEncoderModule.Config.CreateProtector();
            protector.Encoding = DefaultEncoding; // If none of the encoded values have any special character, issues with decoder will be avoided... :)

            var salt = p[ParameterImageSalt];
            var builder = new ImageUrlBuilder();

            // If the encoding entry is present, its decrypted name (for example iso-8859-1)
            // switches the builder, protector and parser to that encoding. The whole string is
            // then parsed again so the text values are decoded with it.
            if(!string.IsNullOrEmpty(p[ParameterImageTextEncoding]))
            {
                builder.Encoding = Encoding.GetEncoding(protector.Decrypt(salt, p[ParameterImageTextEncoding]));
                protector.Encoding = builder.Encoding; // Use the correct encoding when decrypting
                p.Encoding = builder.Encoding;
                p.Parse(parameterstring.Replace("&amp;", "&")); // Reparse the string using the correct encoding possibly fixing the image text
            }
            
            if(!string.IsNullOrEmpty(p[ParameterImageText]))
            {
                builder.Text = protector.Decrypt(salt, p[ParameterImageText]);
            }

            if (!string.IsNullOrEmpty(p[ParameterImageColor]))
            {
                var col = protector.Decrypt(salt, p[ParameterImageColor]);
                builder.Color = ImageUtil.ParseColor(col);
            }

            if (!string.IsNullOrEmpty(p[ParameterImageBackgroundColor]))
            {
                var col = protector.Decrypt(salt, p[ParameterImageBackgroundColor]);
                builder.BackgroundColor = ImageUtil.ParseColor(col);
            }

            if (!string.IsNullOrEmpty(p[ParameterImageFont]))
            {
                var fontStr = protector.Decrypt(salt, p[ParameterImageFont]);
                builder.Font = FontUtil.ParseFont(fontStr);
            }

            if(!string.IsNullOrEmpty(p[ParameterImagePadding]))
            {
                var padding = protector.Decrypt(salt, p[ParameterImagePadding]);
                // The regex is not anchored and takes the first four comma-separated digit runs.
                // For example, "10,5,10,3" gives left 10, top 5, right 10 and bottom 3. A value
                // that does not match, or a number too large for int, leaves Padding empty.
                var match = Regex.Match(padding, @"(\d+),(\d+),(\d+),(\d+)");
                int left, top, right, bottom;
                if(match.Success && int.TryParse(match.Groups[1].Value, out left) && int.TryParse(match.Groups[2].Value, out top) && int.TryParse(match.Groups[3].Value, out right) && int.TryParse(match.Groups[4].Value, out bottom))
                {
                    builder.Padding = new Padding(left,top,right,bottom);
                }
            }

            if (!string.IsNullOrEmpty(p[ParameterImageMinSize]))
            {
                var minSize = protector.Decrypt(salt, p[ParameterImageMinSize]);
                // Same rule for the minimum size: "60,25" gives width 60 and height 25, and
                // anything else leaves MinSize empty.
                var match = Regex.Match(minSize, @"(\d+),(\d+)");
                int width, height;
                if (match.Success && int.TryParse(match.Groups[1].Value, out width) && int.TryParse(match.Groups[2].Value, out height))
                {
                    builder.MinSize = new Size(width, height);
                }
            }

            return builder;
        }

        private Encoding _encoding = DefaultEncoding;
        public Encoding Encoding
        {
            get { return _encoding; }
            set { _encoding = value; }
        }

        private Padding _padding = Padding.Empty;
        public Padding Padding
        {
            get { return _padding; }
            set { _padding = value; }
        }

        private Size _minSize = Size.Empty;
        public Size MinSize
        {
            get { return _minSize; }
            set { _minSize = value; }
        }

        /// <summary>
        /// Joins the plain values with no separators, in the same order ToString writes them.
        /// Nothing here is encrypted or salted.
        /// </summary>
        public string ToUniqueString()
        {
            var sb = new StringBuilder();
            sb.Append(Text);
            sb.Append(ImageUtil.ColorToRgbString(Color));
            sb.Append(ImageUtil.ColorToRgbString(BackgroundColor));
            if (Font != null)
                sb.Append(FontUtil.ParseFont(Font));
            if (Padding != Padding.Empty)
            {
                sb.AppendFormat("{0},{1},{2},{3}", Padding.Left, Padding.Top, Padding.Right, Padding.Bottom);
            }
            if (MinSize != Size.Empty)
            {
                sb.AppendFormat("{0},{1}", MinSize.Width, MinSize.Height);
            }
            return sb.ToString();
        }
        public override string ToString()
        {
            return ToString(null);
        }

        public string ToString(IEmailProtector protector)
        {
            // With no protector given, a new one starts in DefaultEncoding, the same state Parse
            // starts from.
            if (protector == null) 
            {
                protector = EmailEncoderModule.Config.CreateProtector();
                protector.Encoding = DefaultEncoding; // Set default encoding like when parsing so protector can decrypt items
            }
            var salt = protector.GenerateSalt();
            var parameters = new ParameterString();
            // The encoding entry is encrypted before the protector switches encoding, so it is
            // written in the protector's starting encoding. A protector passed in is left switched
            // to this builder's Encoding afterwards.
            if(Encoding != null && Encoding.BodyName != protector.Encoding.BodyName)
            {
                parameters.Add(ParameterImageTextEncoding, protector.Encrypt(salt, Encoding.BodyName));
                protector.Encoding = Encoding; // Use the correct encoding when encrypting
            }

            // Text is always written, unlike the optional values below.
            parameters.Add(ParameterImageText, protector.Encrypt(salt, Text));
            // Protectors without salt, such as DefaultProtector returning null, add no salt key.
            if (salt != null)
            {
                parameters.Add(ParameterImageSalt, salt);
            }
            if (Color != Color.Empty)
            {
                parameters.Add(ParameterImageColor, protector.Encrypt(salt, ImageUtil.ColorToRgbString(Color)));
            }
            if (BackgroundColor != Color.Empty)
            {
                parameters.Add(ParameterImageBackgroundColor, protector.Encrypt(salt, ImageUtil.ColorToRgbString(BackgroundColor)));
            }
            if (Font != null)
            {
                parameters.Add(ParameterImageFont, protector.Encrypt(salt, FontUtil.ParseFont(Font)));
            }

            if(Padding != Padding.Empty)
            {
                parameters.Add(ParameterImagePadding, protector.Encrypt(salt, string.Format("{0},{1},{2},{3}", Padding.Left, Padding.Top, Padding.Right, Padding.Bottom)));
            }
            if(MinSize != Size.Empty)
            {
                parameters.Add(ParameterImageMinSize, protector.Encrypt(salt, string.Format("{0},{1}", MinSize.Width, MinSize.Height)));
            }
            // Ampersands become &amp; so the URL can sit inside HTML attributes; Parse turns them
            // back before reading.
            return EmailEncoderModule.Config.EmbedPath + "?" + parameters.ToString().Replace("&", "&amp;");
        }

    }
}
