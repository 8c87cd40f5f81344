using System;
using System.Text;

namespace EmailEncoder.Core
{
    /// <summary>
    /// <para>The mode that EmailEncoderModule will use for encoding emails and links.</para>
    /// 
    /// <para><see cref="EmailEncoderModuleConfiguration.EmailEncoderMode" /> holds the
    /// configured mode.</para>
    /// </summary>
    [Flags]
    public enum EmailEncodeModes
    {
        /// <summary>
        /// An image is used to encode content.
        /// </summary>
        Image = 1,

        /// <summary>
        /// Text is used to encode content.
        /// </summary>
        Text = 2,

        /// <summary>
        /// Combination of <see cref="EmailEncodeModes.Image" /> and <see cref="EmailEncodeModes.Text" />.
        /// </summary>
        TextAndImage = Text | Image,

        /// <summary>
        /// Encoding will not be applied to found emailaddresses
        /// </summary>
        None = 0,

        /// <summary>
        /// Default configurations - must not be referenced directly
        /// </summary>
        NotDefined = 4,

        /// <summary>
        /// Default configurations does not alter original string - must not be referenced directly
        /// </summary>
        PartOfOrignal = 8
    }

    /// <summary>
    /// Segment type in the HtmlSplitter
    /// </summary>
    public enum HtmlSegmentType
    {
        /// <summary>
        /// Segment is a script, comment or CDATA section
        /// </summary>
        Ignored,
        /// <summary>
        /// Segment is a tag
        /// </summary>
        Tag,
        /// <summary>
        /// Segment is text content
        /// </summary>
        Content
    }

    /// <summary>
    /// Link types requiring encoding
    /// </summary>
    public enum LinkType
    {
        /// <summary>
        /// Mailto link (mailto:...)
        /// </summary>
        Mailto,
        /// <summary>
        /// Callto link (callto:...)
        /// </summary>
        Callto,
        /// <summary>
        /// Any other link (unmodified...)
        /// </summary>
        Normal,

        /// <summary>
        /// No link (internal use...)
        /// </summary>
        Unknown

    }

}
