// Stands in for MailBee.NET's MailBee.Mime.MailMessage (commercial): the members that EMLReader and
// MailManipulator call, to read and write EML files; the MIME work is MimeKit's.
using System;
using System.IO;
using System.Linq;
using log4net;
using MimeKit;
using MimeKit.Utils;
using Stubs;

namespace MailBee.Mime
{
    /// <summary>
    /// One e-mail message, loaded from an EML file or built up and saved as one.
    /// </summary>
    public class MailMessage : IDisposable
    {
        private const string CLASS_NAME = "MailMessage";
        private static readonly ILog m_objLogFile = LogManager.GetLogger(typeof(MailMessage));
        private MimeMessage m_objMessage = new MimeMessage();
        private int m_iSize;
        private EmailAddress m_objFrom = new EmailAddress();
        private EmailAddressCollection m_objTo = new EmailAddressCollection();
        private EmailAddressCollection m_objCc = new EmailAddressCollection();
        private EmailAddressCollection m_objBcc = new EmailAddressCollection();
        private EmailAddressCollection m_objReplyTo = new EmailAddressCollection();
        private AttachmentCollection m_objAttachments = new AttachmentCollection();
        private string m_strBodyPlainText;
        private string m_strBodyHtmlText;
        private string m_strCharset;

        /// <summary>
        /// A new, empty message.
        /// </summary>
        public MailMessage()
        {
        }

        internal MailMessage(MimeMessage p_objMessage)
        {
            Read(p_objMessage, MimeParts.ToBytes(p_objMessage, false).Length);
        }

        /// <summary>
        /// Loads an EML file.
        /// </summary>
        /// <param name="p_strPath">I - path of the file</param>
        /// <returns>false when it cannot be read as a message</returns>
        public bool LoadMessage(string p_strPath)
        {
            try
            {
                Read(MimeMessage.Load(p_strPath), (int)new FileInfo(p_strPath).Length);
                return true;
            }
            catch (Exception ex)
            {
                m_objLogFile.Error(CLASS_NAME + ".LoadMessage: " + p_strPath + ": " + ex.Message);
                return false;
            }
        }

        private void Read(MimeMessage p_objMessage, int p_iSize)
        {
            m_objMessage = p_objMessage;
            m_iSize = p_iSize;
            MailboxAddress objSender = p_objMessage.From.Mailboxes.FirstOrDefault();
            m_objFrom = objSender == null ? new EmailAddress() : new EmailAddress(objSender);
            m_objTo = new EmailAddressCollection(p_objMessage.To);
            m_objCc = new EmailAddressCollection(p_objMessage.Cc);
            m_objBcc = new EmailAddressCollection(p_objMessage.Bcc);
            m_objReplyTo = new EmailAddressCollection(p_objMessage.ReplyTo);
            m_strBodyPlainText = p_objMessage.TextBody;
            m_strBodyHtmlText = p_objMessage.HtmlBody;
            TextPart objBody = MimeParts.FindBody(p_objMessage.Body, "html") ?? MimeParts.FindBody(p_objMessage.Body, "plain");
            m_strCharset = objBody == null ? null : objBody.ContentType.Charset;
            m_objAttachments = new AttachmentCollection(new MimeParts(p_objMessage));
        }

        /// <summary>
        /// Saves the message as an EML file. The Bcc header is left out (the callers add it themselves).
        /// </summary>
        public bool SaveMessage(string p_strPath)
        {
            try
            {
                BodyBuilder objBuilder = new BodyBuilder();
                objBuilder.TextBody = m_strBodyPlainText;
                objBuilder.HtmlBody = m_strBodyHtmlText;
                foreach (Attachment objAttachment in m_objAttachments.m_lstAttachments)
                {
                    bool bLinked = objAttachment.IsInline && !string.IsNullOrEmpty(objAttachment.ContentID);
                    (bLinked ? objBuilder.LinkedResources : objBuilder.Attachments).Add(objAttachment.m_objEntity);
                }
                m_objMessage.Body = objBuilder.ToMessageBody();
                foreach (string strSubtype in new string[] { "plain", "html" })
                {
                    TextPart objPart = MimeParts.FindBody(m_objMessage.Body, strSubtype);
                    if (objPart != null)
                        objPart.SetText(MimeParts.GetEncoding(m_strCharset), objPart.Text);
                }
                m_objTo.CopyTo(m_objMessage.To);
                m_objCc.CopyTo(m_objMessage.Cc);
                m_objBcc.CopyTo(m_objMessage.Bcc);
                m_objMessage.From.Clear();
                if (m_objFrom.ToMailbox() != null)
                    m_objMessage.From.Add(m_objFrom.ToMailbox());
                File.WriteAllBytes(p_strPath, MimeParts.ToBytes(m_objMessage, true));
                return true;
            }
            catch (Exception ex)
            {
                m_objLogFile.Error(CLASS_NAME + ".SaveMessage: " + p_strPath + ": " + ex.Message);
                return false;
            }
        }

        /// <summary>The size of the message in bytes.</summary>
        public int Size { get { return m_iSize; } }

        /// <summary>The Message-ID header as written (with its angle brackets), or null.</summary>
        public string MessageID { get { return m_objMessage.Headers[HeaderId.MessageId]; } }

        /// <summary>The header lines of the message.</summary>
        public string RawHeader { get { return MimeParts.HeaderText(m_objMessage.Headers); } }

        /// <summary>The header fields by name (the name is trimmed).</summary>
        public HeaderCollection Headers { get { return new HeaderCollection(m_objMessage.Headers); } }

        /// <summary>The subject.</summary>
        public string Subject
        {
            get { return m_objMessage.Subject; }
            set { m_objMessage.Subject = value; }
        }

        /// <summary>The charset of the body text.</summary>
        public string Charset
        {
            get { return m_strCharset; }
            set { m_strCharset = value; }
        }

        /// <summary>The plain-text body.</summary>
        public string BodyPlainText
        {
            get { return m_strBodyPlainText; }
            set { m_strBodyPlainText = value; }
        }

        /// <summary>The HTML body.</summary>
        public string BodyHtmlText
        {
            get { return m_strBodyHtmlText; }
            set { m_strBodyHtmlText = value; }
        }

        /// <summary>The date of the message in local time; DateTime.MinValue when it has none.</summary>
        public DateTime Date
        {
            get { return DateSent; }
            set { m_objMessage.Date = new DateTimeOffset(value); }
        }

        /// <summary>The Date header in local time; DateTime.MinValue when there is none.</summary>
        public DateTime DateSent
        {
            get { return m_objMessage.Date == DateTimeOffset.MinValue ? DateTime.MinValue : m_objMessage.Date.LocalDateTime; }
        }

        /// <summary>The date of the latest Received header in local time; DateTime.MinValue when there is none.</summary>
        public DateTime DateReceived
        {
            get
            {
                string strReceived = m_objMessage.Headers[HeaderId.Received];
                DateTimeOffset dtReceived;
                if (strReceived != null && strReceived.Contains(";") && DateUtils.TryParse(strReceived.Substring(strReceived.LastIndexOf(';') + 1), out dtReceived))
                    return dtReceived.LocalDateTime;
                return DateTime.MinValue;
            }
        }

        /// <summary>
        /// The importance as a number: 0 low, 1 normal, 2 high, from the Importance header or else X-Priority
        /// (1-2 or "high" high, 4-5 or "low" low).
        /// </summary>
        public int Importance
        {
            get
            {
                if (m_objMessage.Headers.Contains(HeaderId.Importance))
                    return (int)m_objMessage.Importance;
                string strPriority = (m_objMessage.Headers[HeaderId.XPriority] ?? string.Empty).Trim().ToLowerInvariant();
                if (strPriority.StartsWith("1") || strPriority.StartsWith("2") || strPriority.Contains("high"))
                    return 2;
                if (strPriority.StartsWith("4") || strPriority.StartsWith("5") || strPriority.Contains("low"))
                    return 0;
                return 1;
            }
        }

        /// <summary>The sender.</summary>
        public EmailAddress From
        {
            get { return m_objFrom; }
            set { m_objFrom = value ?? new EmailAddress(); }
        }

        /// <summary>The To recipients.</summary>
        public EmailAddressCollection To
        {
            get { return m_objTo; }
            set { m_objTo = value ?? new EmailAddressCollection(); }
        }

        /// <summary>The CC recipients.</summary>
        public EmailAddressCollection Cc
        {
            get { return m_objCc; }
            set { m_objCc = value ?? new EmailAddressCollection(); }
        }

        /// <summary>The Bcc recipients.</summary>
        public EmailAddressCollection Bcc
        {
            get { return m_objBcc; }
            set { m_objBcc = value ?? new EmailAddressCollection(); }
        }

        /// <summary>The Reply-To addresses.</summary>
        public EmailAddressCollection ReplyTo
        {
            get { return m_objReplyTo; }
        }

        /// <summary>The attachments: every part that is not a body text (inline parts and attached messages among them).</summary>
        public AttachmentCollection Attachments
        {
            get { return m_objAttachments; }
        }

        /// <summary>
        /// Releases the message.
        /// </summary>
        public void Dispose()
        {
            m_objMessage.Dispose();
        }
    }
}
