// Stands in for Itenso's RTF library (Itenso.Rtf: parser, interpreter, image adapter and HTML converter; not served on
// NuGet): the types that MailManipulator names for its RTF -> HTML helpers. The RTF is read and turned into HTML
// by RtfPipe; pictures go into the HTML as data URIs in the image format asked for.
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using Itenso.Rtf.Converter.Image;

namespace Itenso.Rtf
{
    /// <summary>
    /// The outermost group of an RTF text, parsed.
    /// </summary>
    public interface IRtfGroup
    {
        /// <summary>The RTF text of the group.</summary>
        string Rtf { get; }
    }

    /// <summary>
    /// An RTF document ready to be converted: its group and the adapter for its pictures.
    /// </summary>
    public interface IRtfDocument
    {
        /// <summary>The outermost group.</summary>
        IRtfGroup Group { get; }

        /// <summary>How the pictures are written.</summary>
        RtfVisualImageAdapter ImageAdapter { get; }
    }
}

namespace Itenso.Rtf.Parser
{
    /// <summary>
    /// An RTF text read by RtfPipe's tokenizer: it must be one balanced group that opens with \rtf.
    /// </summary>
    public class RtfGroup : IRtfGroup
    {
        /// <summary>
        /// Parses an RTF text; FormatException when it is not one balanced \rtf group (cut off, or text after it).
        /// </summary>
        public RtfGroup(string p_strRtf)
        {
            int iDepth = 0;
            foreach (RtfPipe.IToken objToken in new RtfPipe.Parser(p_strRtf).Tokens())
            {
                if (objToken is RtfPipe.Group)
                    iDepth++;
                else if (objToken is RtfPipe.GroupEnd)
                    iDepth--;
            }
            if (iDepth != 0 || !p_strRtf.TrimStart().StartsWith("{\\rtf"))
                throw new FormatException("Not a balanced RTF group (" + iDepth + " left open)");
            Rtf = p_strRtf;
        }

        /// <summary>The RTF text of the group.</summary>
        public string Rtf { get; private set; }
    }
}

namespace Itenso.Rtf.Interpreter
{
    /// <summary>
    /// A parsed RTF group with the adapter for its pictures.
    /// </summary>
    public class RtfDocument : IRtfDocument
    {
        /// <summary>
        /// The document of a parsed group; ArgumentNullException without one.
        /// </summary>
        public RtfDocument(IRtfGroup p_objGroup, RtfVisualImageAdapter p_objImageAdapter)
        {
            if (p_objGroup == null)
                throw new ArgumentNullException("p_objGroup");
            Group = p_objGroup;
            ImageAdapter = p_objImageAdapter;
        }

        /// <summary>The outermost group.</summary>
        public IRtfGroup Group { get; private set; }

        /// <summary>How the pictures are written.</summary>
        public RtfVisualImageAdapter ImageAdapter { get; private set; }
    }
}

namespace Itenso.Rtf.Converter.Image
{
    /// <summary>
    /// Writes the pictures of an RTF document in one image format.
    /// </summary>
    public class RtfVisualImageAdapter
    {
        /// <summary>
        /// An adapter for an image format; the file name pattern ({0} number, {1} extension) names no file here,
        /// as the HTML carries its pictures inside.
        /// </summary>
        public RtfVisualImageAdapter(string p_strImageFileNamePattern, ImageFormat p_objImageFormat)
        {
            ImageFileNamePattern = p_strImageFileNamePattern;
            ImageFormat = p_objImageFormat;
        }

        /// <summary>The pattern of image file names.</summary>
        public string ImageFileNamePattern { get; private set; }

        /// <summary>The format pictures are written in.</summary>
        public ImageFormat ImageFormat { get; private set; }

        /// <summary>
        /// A picture as a data URI in the adapter's format; one that cannot be drawn keeps its own format.
        /// </summary>
        internal string GetImageUri(RtfPipe.Picture p_objPicture)
        {
            byte[] bytImage = p_objPicture.Bytes;
            string strMimeType = p_objPicture.MimeType();
            try
            {
                using (System.Drawing.Image objImage = System.Drawing.Image.FromStream(new MemoryStream(bytImage)))
                using (MemoryStream objStream = new MemoryStream())
                {
                    objImage.Save(objStream, ImageFormat);
                    bytImage = objStream.ToArray();
                    strMimeType = ImageCodecInfo.GetImageEncoders().First(objCodec => objCodec.FormatID == ImageFormat.Guid).MimeType;
                }
            }
            catch (Exception)
            {
                bytImage = p_objPicture.Bytes;
                strMimeType = p_objPicture.MimeType();
            }
            return "data:" + strMimeType + ";base64," + Convert.ToBase64String(bytImage);
        }
    }
}

namespace Itenso.Rtf.Converter.Html
{
    /// <summary>
    /// Turns an RTF document into HTML (RtfPipe).
    /// </summary>
    public class RtfHtmlConverter
    {
        private readonly IRtfDocument m_objDocument;
        private readonly RtfVisualImageAdapter m_objImageAdapter;

        /// <summary>
        /// A converter for a document, its pictures written by the adapter (or by the document's own when null).
        /// </summary>
        public RtfHtmlConverter(IRtfDocument p_objDocument, RtfVisualImageAdapter p_objImageAdapter)
        {
            m_objDocument = p_objDocument;
            m_objImageAdapter = p_objImageAdapter ?? p_objDocument.ImageAdapter;
        }

        /// <summary>
        /// The HTML of the document.
        /// </summary>
        public string Convert()
        {
            RtfPipe.RtfHtmlSettings objSettings = new RtfPipe.RtfHtmlSettings();
            if (m_objImageAdapter != null)
                objSettings.ImageUriGetter = m_objImageAdapter.GetImageUri;
            return RtfPipe.Rtf.ToHtml(m_objDocument.Group.Rtf, objSettings);
        }
    }
}

namespace Itenso.Rtf.Support
{
    /// <summary>
    /// Keeps the namespace in being (MailManipulator imports it and uses nothing from it); a namespace from another assembly is
    /// known only through a type in it.
    /// </summary>
    internal static class NamespaceMarker
    {
    }
}
