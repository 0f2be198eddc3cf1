// Stands in for Aspose.Email's Aspose.Email.Mail.MailMessage, HeaderCollection, MailPriority, EmlLoadOptions and
// SaveOptions (commercial; the layout MailManipulator names): the members that MailManipulator calls. The message and its
// header lines are MimeKit's; a .msg is written through the Aspose.Email.Outlook.MapiMessage stand-in (MsgKit).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using MimeKit;
using Stubs;
using Aspose.Email.Outlook;

namespace Aspose.Email.Mail
{
    /// <summary>
    /// Priority of a message.
    /// </summary>
    public enum MailPriority
    {
        /// <summary>Low.</summary>
        Low,
        /// <summary>Normal.</summary>
        Normal,
        /// <summary>High.</summary>
        High
    }

    /// <summary>
    /// Options for loading an EML file (none are needed).
    /// </summary>
    public class EmlLoadOptions
    {
    }

    /// <summary>
    /// The format MailMessage.Save writes.
    /// </summary>
    public class SaveOptions
    {
        /// <summary>An Outlook .msg file in Unicode.</summary>
        public static readonly SaveOptions DefaultMsgUnicode = new SaveOptions();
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

        /// <summary>The value of a header field, or null.</summary>
        public string this[string p_strName] { get { return m_objHeaders[p_strName]; } }

        /// <summary>
        /// Adds a header field (a field a message holds once replaces the one there; Content-* fields are left out).
        /// </summary>
        public void Add_(string p_strName, string p_strValue)
        {
            MimeParts.AddField(m_objHeaders, p_strName, p_strValue);
        }

        /// <summary>
        /// The header lines as text.
        /// </summary>
        public override string ToString()
        {
            return MimeParts.HeaderText(m_objHeaders);
        }
    }

    /// <summary>
    /// One e-mail message to be turned into a .msg.
    /// </summary>
    public class MailMessage : IDisposable
    {
        private MimeMessage m_objMessage = new MimeMessage();
        private string m_strMessageId;
        private MailAddress m_objFrom;

        /// <summary>The date in local time.</summary>
        public DateTime Date
        {
            get { return m_objMessage.Date.LocalDateTime; }
            set { m_objMessage.Date = new DateTimeOffset(value); }
        }

        /// <summary>The subject.</summary>
        public string Subject
        {
            get { return m_objMessage.Subject; }
            set { m_objMessage.Subject = value; }
        }

        /// <summary>The Message-ID (as set, else the one in the header lines).</summary>
        public string MessageId
        {
            get { return string.IsNullOrEmpty(m_strMessageId) ? m_objMessage.Headers[HeaderId.MessageId] : m_strMessageId; }
            set { m_strMessageId = value; }
        }

        /// <summary>The sender.</summary>
        public MailAddress From
        {
            get { return m_objFrom; }
            set
            {
                m_objFrom = value;
                m_objMessage.From.Clear();
                if (value != null)
                    m_objMessage.From.Add(value.ToMailbox());
            }
        }

        /// <summary>The To recipients.</summary>
        public MailAddressCollection To { get; } = new MailAddressCollection();
        /// <summary>The CC recipients.</summary>
        public MailAddressCollection CC { get; } = new MailAddressCollection();
        /// <summary>The Bcc recipients.</summary>
        public MailAddressCollection Bcc { get; } = new MailAddressCollection();
        /// <summary>The attachments.</summary>
        public List<Attachment> Attachments { get; } = new List<Attachment>();
        /// <summary>The plain-text body.</summary>
        public string Body { get; set; }
        /// <summary>The HTML body.</summary>
        public string HtmlBody { get; set; }
        /// <summary>True when HtmlBody is the body.</summary>
        public bool IsBodyHtml { get; set; }
        /// <summary>The encoding of the body text (a Unicode .msg keeps the text as it is).</summary>
        public Encoding BodyEncoding { get; set; }
        /// <summary>The priority.</summary>
        public MailPriority Priority { get; set; } = MailPriority.Normal;

        /// <summary>The header lines (date, subject, sender and message id among them, and those added).</summary>
        public HeaderCollection Headers
        {
            get { return new HeaderCollection(m_objMessage.Headers); }
        }

        /// <summary>
        /// Loads an EML file.
        /// </summary>
        public static MailMessage Load(string p_strPath, EmlLoadOptions p_objOptions)
        {
            MailMessage objMail = new MailMessage();
            objMail.m_objMessage = MimeMessage.Load(p_strPath);
            MailboxAddress objSender = objMail.m_objMessage.From.Mailboxes.FirstOrDefault();
            if (objSender != null)
                objMail.m_objFrom = new MailAddress(objSender.Address, objSender.Name, true);
            objMail.To.AddRange(objMail.m_objMessage.To.Mailboxes.Select(objAddress => new MailAddress(objAddress.Address, objAddress.Name, true)));
            objMail.CC.AddRange(objMail.m_objMessage.Cc.Mailboxes.Select(objAddress => new MailAddress(objAddress.Address, objAddress.Name, true)));
            objMail.Bcc.AddRange(objMail.m_objMessage.Bcc.Mailboxes.Select(objAddress => new MailAddress(objAddress.Address, objAddress.Name, true)));
            objMail.Body = objMail.m_objMessage.TextBody;
            objMail.HtmlBody = objMail.m_objMessage.HtmlBody;
            objMail.IsBodyHtml = objMail.HtmlBody != null;
            objMail.Priority = (MailPriority)objMail.m_objMessage.Importance;
            MimeParts objParts = new MimeParts(objMail.m_objMessage);
            foreach (MimeEntity objEntity in objParts.m_lstAll)
                objMail.Attachments.Add(new Attachment(MimeParts.FileName(objEntity), MimeParts.Data(objEntity), objEntity.ContentId, objParts.m_lstRelated.Contains(objEntity)));
            return objMail;
        }

        /// <summary>
        /// Saves the message as an Outlook .msg file.
        /// </summary>
        public void Save(string p_strPath, SaveOptions p_objOptions)
        {
            using (MapiMessage objMessage = MapiMessage.FromMailMessage(this, MapiConversionOptions.UnicodeFormat))
                objMessage.Save(p_strPath);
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
