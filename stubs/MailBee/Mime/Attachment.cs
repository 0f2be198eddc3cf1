// Stands in for MailBee.NET's MailBee.Mime.Attachment, AttachmentCollection, HeaderCollection, NewAttachmentOptions
// and MailTransferEncoding (commercial): the members that EMLReader and MailManipulator call; the parts are MimeKit's.
using System;
using System.Collections.Generic;
using System.IO;
using log4net;
using MimeKit;
using Stubs;

namespace MailBee.Mime
{
    /// <summary>
    /// Options for a new attachment.
    /// </summary>
    public enum NewAttachmentOptions
    {
        /// <summary>No options.</summary>
        None
    }

    /// <summary>
    /// Transfer encoding of a new attachment.
    /// </summary>
    public enum MailTransferEncoding
    {
        /// <summary>Base64.</summary>
        Base64
    }

    /// <summary>
    /// One part of a message that is not a body text: an attachment, an inline part or an attached message.
    /// </summary>
    public class Attachment
    {
        private const string CLASS_NAME = "Attachment";
        private static readonly ILog m_objLogFile = LogManager.GetLogger(typeof(Attachment));
        internal readonly MimeEntity m_objEntity;
        private readonly bool m_bRelated;

        internal Attachment(MimeEntity p_objEntity, bool p_bRelated)
        {
            m_objEntity = p_objEntity;
            m_bRelated = p_bRelated;
        }

        /// <summary>The file name, or null.</summary>
        public string Filename { get { return MimeParts.FileName(m_objEntity); } }

        /// <summary>The Content-ID, or null.</summary>
        public string ContentID { get { return m_objEntity.ContentId; } }

        /// <summary>The decoded size in bytes.</summary>
        public int Size { get { return GetData().Length; } }

        /// <summary>True for a part of a multipart/related or one whose disposition is inline.</summary>
        public bool IsInline
        {
            get { return m_bRelated || (m_objEntity.ContentDisposition != null && !m_objEntity.ContentDisposition.IsAttachment); }
        }

        /// <summary>True for an attached message (message/rfc822).</summary>
        public bool IsMessageInside { get { return m_objEntity is MessagePart; } }

        /// <summary>The decoded content.</summary>
        public byte[] GetData()
        {
            return MimeParts.Data(m_objEntity);
        }

        /// <summary>
        /// Writes the decoded content to a file.
        /// </summary>
        /// <param name="p_strPath">I - path of the file</param>
        /// <param name="p_bOverwrite">I - false to leave an existing file alone (and return false)</param>
        public bool Save(string p_strPath, bool p_bOverwrite)
        {
            try
            {
                if (!p_bOverwrite && File.Exists(p_strPath))
                    return false;
                File.WriteAllBytes(p_strPath, GetData());
                return true;
            }
            catch (Exception ex)
            {
                m_objLogFile.Error(CLASS_NAME + ".Save: " + p_strPath + ": " + ex.Message);
                return false;
            }
        }

        /// <summary>
        /// The attached message, or null when the part is not one.
        /// </summary>
        public MailMessage GetEncapsulatedMessage()
        {
            return IsMessageInside ? new MailMessage(((MessagePart)m_objEntity).Message) : null;
        }
    }

    /// <summary>
    /// The attachments of a message.
    /// </summary>
    public class AttachmentCollection
    {
        internal readonly List<Attachment> m_lstAttachments = new List<Attachment>();

        internal AttachmentCollection()
        {
        }

        internal AttachmentCollection(MimeParts p_objParts)
        {
            foreach (MimeEntity objEntity in p_objParts.m_lstAll)
                m_lstAttachments.Add(new Attachment(objEntity, p_objParts.m_lstRelated.Contains(objEntity)));
        }

        /// <summary>Number of attachments.</summary>
        public int Count { get { return m_lstAttachments.Count; } }

        /// <summary>The attachment at an index.</summary>
        public Attachment this[int p_iIndex] { get { return m_lstAttachments[p_iIndex]; } }

        /// <summary>
        /// Attaches a file (an .eml file as an attached message).
        /// </summary>
        public void Add(string p_strPath)
        {
            m_lstAttachments.Add(new Attachment(new MimeKit.AttachmentCollection().Add(MimeParts.FileNameOf(p_strPath), File.ReadAllBytes(p_strPath)), false));
        }

        /// <summary>
        /// Attaches data; with a Content-ID it becomes an inline part.
        /// </summary>
        /// <param name="p_bytData">I - the content</param>
        /// <param name="p_strFileName">I - file name</param>
        /// <param name="p_strContentID">I - Content-ID, or null/empty</param>
        /// <param name="p_strContentType">I - content type, or null to take it from the file name</param>
        /// <param name="p_objHeaders">I - more header fields for the part, or null</param>
        /// <param name="p_enmOptions">I - options</param>
        /// <param name="p_enmEncoding">I - transfer encoding</param>
        public void Add(byte[] p_bytData, string p_strFileName, string p_strContentID, string p_strContentType, HeaderCollection p_objHeaders, NewAttachmentOptions p_enmOptions, MailTransferEncoding p_enmEncoding)
        {
            bool bInline = !string.IsNullOrEmpty(p_strContentID);
            MimeKit.AttachmentCollection objParts = new MimeKit.AttachmentCollection(bInline);
            MimeEntity objEntity = string.IsNullOrEmpty(p_strContentType) ? objParts.Add(p_strFileName, p_bytData) : objParts.Add(p_strFileName, p_bytData, ContentType.Parse(p_strContentType));
            if (bInline)
                objEntity.ContentId = p_strContentID;
            if (objEntity is MimePart && p_enmEncoding == MailTransferEncoding.Base64)
                ((MimePart)objEntity).ContentTransferEncoding = ContentEncoding.Base64;
            if (p_objHeaders != null)
                foreach (Header objHeader in p_objHeaders.m_objHeaders)
                    objEntity.Headers.Add(objHeader.Field, objHeader.Value);
            m_lstAttachments.Add(new Attachment(objEntity, false));
        }
    }

    /// <summary>
    /// The header fields of a message.
    /// </summary>
    public class HeaderCollection
    {
        internal readonly HeaderList m_objHeaders;

        internal HeaderCollection(HeaderList p_objHeaders)
        {
            m_objHeaders = p_objHeaders;
        }

        /// <summary>The value of a header field (the name is trimmed), or null.</summary>
        public string this[string p_strName] { get { return m_objHeaders[p_strName.Trim()]; } }

        /// <summary>
        /// Adds a header field (a field a message holds once replaces the one there; Content-* fields are left out),
        /// or replaces every field of that name when asked.
        /// </summary>
        public void Add(string p_strName, string p_strValue, bool p_bReplaceIfExists)
        {
            if (p_bReplaceIfExists)
                m_objHeaders.RemoveAll(p_strName.Trim());
            MimeParts.AddField(m_objHeaders, p_strName, p_strValue);
        }
    }
}
