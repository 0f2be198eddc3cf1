// Stands in for Aspose.Email's Aspose.Email.Mail.Attachment (commercial; the layout MailManipulator names):
// the members that MailManipulator calls. The disposition is the framework's System.Net.Mime.ContentDisposition.
using System;
using System.IO;
using System.Net.Mime;
using Stubs;

namespace Aspose.Email.Mail
{
    /// <summary>
    /// One attachment of a MailMessage, its content read when it is made.
    /// </summary>
    public class Attachment : IDisposable
    {
        internal byte[] m_bytData;

        /// <summary>
        /// An attachment with the content of a file, named after it.
        /// </summary>
        public Attachment(string p_strPath)
        {
            m_bytData = File.ReadAllBytes(p_strPath);
            Name = MimeParts.FileNameOf(p_strPath);
            ContentDisposition = new ContentDisposition();
            ContentDisposition.FileName = Name;
        }

        internal Attachment(string p_strName, byte[] p_bytData, string p_strContentId, bool p_bInline)
        {
            m_bytData = p_bytData;
            Name = p_strName;
            ContentId = p_strContentId;
            ContentDisposition = new ContentDisposition();
            ContentDisposition.Inline = p_bInline;
        }

        /// <summary>The file name the attachment shows.</summary>
        public string Name { get; set; }

        /// <summary>The Content-ID, for an inline part.</summary>
        public string ContentId { get; set; }

        /// <summary>The disposition: file name, inline, dates and size.</summary>
        public ContentDisposition ContentDisposition { get; private set; }

        /// <summary>
        /// Releases the content.
        /// </summary>
        public void Dispose()
        {
            m_bytData = null;
        }
    }
}
