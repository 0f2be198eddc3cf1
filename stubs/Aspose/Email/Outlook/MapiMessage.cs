// Stands in for Aspose.Email's Aspose.Email.Outlook.MapiMessage, BodyContentType, MapiMessageFlags and
// MapiConversionOptions (commercial; the layout MailManipulator names): the members that MailManipulator calls.
// A .msg is read by MsgReader and written by MsgKit; an RTF body is turned into HTML by RtfPipe.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using MimeKit;
using MsgKit;
using MsgKit.Enums;
using MsgReader.Outlook;
using Aspose.Email.Mail;

namespace Aspose.Email.Outlook
{
    /// <summary>
    /// The kind of a message body.
    /// </summary>
    public enum BodyContentType
    {
        /// <summary>Plain text.</summary>
        PlainText,
        /// <summary>HTML.</summary>
        Html,
        /// <summary>RTF.</summary>
        Rtf
    }

    /// <summary>
    /// Message flags (PR_MESSAGE_FLAGS).
    /// </summary>
    [Flags]
    public enum MapiMessageFlags
    {
        /// <summary>Not sent yet: written as a draft.</summary>
        MSGFLAG_UNSENT = 0x8
    }

    /// <summary>
    /// How a MailMessage becomes a MapiMessage.
    /// </summary>
    public enum MapiConversionOptions
    {
        /// <summary>Unicode strings.</summary>
        UnicodeFormat
    }

    /// <summary>
    /// One Outlook message: read from a .msg, made from a MailMessage or from a body, saved as a .msg.
    /// </summary>
    public class MapiMessage : IDisposable
    {
        private const string TAG_MESSAGE_FLAGS = "0E07";
        private const string TAG_SENDER_ADDRTYPE = "0C1E";
        private const string TAG_INTERNET_MESSAGE_ID = "1035";
        private readonly List<MailAddress> m_lstTo = new List<MailAddress>();
        private readonly List<MailAddress> m_lstCc = new List<MailAddress>();
        private readonly List<MailAddress> m_lstBcc = new List<MailAddress>();
        private string m_strBody;
        private string m_strBodyHtml;
        private string m_strBodyRtf;
        private string m_strTransportMessageHeaders;
        private BodyContentType m_enmBodyType = BodyContentType.PlainText;
        private MapiMessageFlags m_enmFlags;
        private MailPriority m_enmPriority = MailPriority.Normal;

        /// <summary>The subject.</summary>
        public string Subject { get; set; }
        /// <summary>The conversation topic.</summary>
        public string ConversationTopic { get; set; }
        /// <summary>The sender's address.</summary>
        public string SenderEmailAddress { get; set; }
        /// <summary>The sender's name.</summary>
        public string SenderName { get; set; }
        /// <summary>The sender's address type ("SMTP", "EX").</summary>
        public string SenderAddressType { get; set; }
        /// <summary>The Internet Message-ID.</summary>
        public string InternetMessageId { get; set; }
        /// <summary>When it was sent (DateTime.MinValue when unknown).</summary>
        public DateTime ClientSubmitTime { get; set; }
        /// <summary>When it was delivered (DateTime.MinValue when unknown).</summary>
        public DateTime DeliveryTime { get; set; }
        /// <summary>The attachments.</summary>
        public MapiAttachmentCollection Attachments { get; } = new MapiAttachmentCollection();

        /// <summary>The plain-text body.</summary>
        public string Body { get { return m_strBody; } }
        /// <summary>The HTML body (for an RTF body, its HTML form).</summary>
        public string BodyHtml { get { return m_strBodyHtml; } }
        /// <summary>The RTF body.</summary>
        public string BodyRtf { get { return m_strBodyRtf; } }
        /// <summary>Which body the message has.</summary>
        public BodyContentType BodyType { get { return m_enmBodyType; } }
        /// <summary>The message flags.</summary>
        public MapiMessageFlags Flags { get { return m_enmFlags; } }
        /// <summary>The Internet header lines.</summary>
        public string TransportMessageHeaders { get { return m_strTransportMessageHeaders; } }
        /// <summary>The Internet header fields by name.</summary>
        public HeaderCollection Headers
        {
            get { return new HeaderCollection(HeaderList.Load(new MemoryStream(System.Text.Encoding.UTF8.GetBytes((m_strTransportMessageHeaders ?? string.Empty) + "\r\n")))); }
        }
        /// <summary>The display names (else addresses) of the To recipients, "; " separated.</summary>
        public string DisplayTo { get { return Display(m_lstTo); } }
        /// <summary>The display names (else addresses) of the CC recipients, "; " separated.</summary>
        public string DisplayCc { get { return Display(m_lstCc); } }
        /// <summary>The display names (else addresses) of the Bcc recipients, "; " separated.</summary>
        public string DisplayBcc { get { return Display(m_lstBcc); } }

        private static string Display(List<MailAddress> p_lstAddresses)
        {
            return string.Join("; ", p_lstAddresses.Select(objAddress => string.IsNullOrEmpty(objAddress.DisplayName) ? objAddress.Address : objAddress.DisplayName));
        }

        /// <summary>
        /// Sets the body; an RTF body also gives its HTML form.
        /// </summary>
        public void SetBodyContent(string p_strBody, BodyContentType p_enmType)
        {
            m_enmBodyType = p_enmType;
            if (p_enmType == BodyContentType.PlainText)
                m_strBody = p_strBody;
            else if (p_enmType == BodyContentType.Html)
                m_strBodyHtml = p_strBody;
            else
            {
                m_strBodyRtf = p_strBody;
                m_strBodyHtml = RtfPipe.Rtf.ToHtml(p_strBody);
            }
        }

        /// <summary>
        /// Sets the message flags.
        /// </summary>
        public void SetMessageFlags(MapiMessageFlags p_enmFlags)
        {
            m_enmFlags = p_enmFlags;
        }

        /// <summary>
        /// Reads an Outlook .msg file.
        /// </summary>
        public static MapiMessage FromFile(string p_strPath)
        {
            using (Storage.Message objMsg = new Storage.Message(p_strPath))
            {
                MapiMessage objMessage = new MapiMessage();
                objMessage.Subject = objMsg.Subject;
                objMessage.ConversationTopic = objMsg.ConversationTopic;
                objMessage.m_strBody = objMsg.BodyText;
                objMessage.m_strBodyHtml = objMsg.BodyHtml;
                objMessage.m_strBodyRtf = objMsg.BodyRtf;
                objMessage.m_enmBodyType = !string.IsNullOrEmpty(objMsg.BodyHtml) ? BodyContentType.Html
                    : !string.IsNullOrEmpty(objMsg.BodyRtf) ? BodyContentType.Rtf : BodyContentType.PlainText;
                if (objMsg.Sender != null)
                {
                    objMessage.SenderEmailAddress = objMsg.Sender.Email;
                    objMessage.SenderName = objMsg.Sender.DisplayName;
                }
                objMessage.SenderAddressType = Convert.ToString(objMsg.GetMapiProperty(TAG_SENDER_ADDRTYPE));
                objMessage.InternetMessageId = Convert.ToString(objMsg.GetMapiProperty(TAG_INTERNET_MESSAGE_ID));
                objMessage.ClientSubmitTime = objMsg.SentOn.HasValue ? objMsg.SentOn.Value.LocalDateTime : DateTime.MinValue;
                objMessage.DeliveryTime = objMsg.ReceivedOn.HasValue ? objMsg.ReceivedOn.Value.LocalDateTime : DateTime.MinValue;
                objMessage.m_strTransportMessageHeaders = objMsg.TransportMessageHeaders;
                objMessage.m_enmFlags = (MapiMessageFlags)Convert.ToInt32(objMsg.GetMapiProperty(TAG_MESSAGE_FLAGS) ?? 0);
                foreach (Storage.Recipient objRecipient in objMsg.Recipients)
                {
                    List<MailAddress> lstAddresses = objRecipient.Type == MsgReader.Outlook.RecipientType.Cc ? objMessage.m_lstCc
                        : objRecipient.Type == MsgReader.Outlook.RecipientType.Bcc ? objMessage.m_lstBcc : objMessage.m_lstTo;
                    lstAddresses.Add(new MailAddress(objRecipient.Email, objRecipient.DisplayName, true));
                }
                foreach (object objAttachment in objMsg.Attachments)
                {
                    if (objAttachment is Storage.Attachment)
                        objMessage.Attachments.Add(new MapiAttachment((Storage.Attachment)objAttachment));
                    else if (objAttachment is Storage.Message)
                        objMessage.Attachments.Add(new MapiAttachment((Storage.Message)objAttachment));
                }
                return objMessage;
            }
        }

        /// <summary>
        /// Makes an unsent Outlook message from a MailMessage.
        /// </summary>
        public static MapiMessage FromMailMessage(Aspose.Email.Mail.MailMessage p_objMail, MapiConversionOptions p_enmOptions)
        {
            MapiMessage objMessage = new MapiMessage();
            objMessage.Subject = p_objMail.Subject;
            objMessage.ConversationTopic = p_objMail.Subject;
            if (p_objMail.From != null)
            {
                objMessage.SenderEmailAddress = p_objMail.From.Address;
                objMessage.SenderName = p_objMail.From.DisplayName;
                objMessage.SenderAddressType = "SMTP";
            }
            objMessage.m_lstTo.AddRange(p_objMail.To);
            objMessage.m_lstCc.AddRange(p_objMail.CC);
            objMessage.m_lstBcc.AddRange(p_objMail.Bcc);
            if (p_objMail.IsBodyHtml)
                objMessage.SetBodyContent(p_objMail.HtmlBody, BodyContentType.Html);
            else
                objMessage.SetBodyContent(p_objMail.Body, BodyContentType.PlainText);
            objMessage.ClientSubmitTime = p_objMail.Date;
            objMessage.DeliveryTime = p_objMail.Date;
            objMessage.m_enmPriority = p_objMail.Priority;
            objMessage.InternetMessageId = p_objMail.MessageId;
            objMessage.m_strTransportMessageHeaders = p_objMail.Headers.ToString();
            objMessage.m_enmFlags = MapiMessageFlags.MSGFLAG_UNSENT;
            foreach (Aspose.Email.Mail.Attachment objAttachment in p_objMail.Attachments)
                objMessage.Attachments.Add(new MapiAttachment(objAttachment));
            return objMessage;
        }

        /// <summary>
        /// Writes the message as an Outlook .msg file (a draft while MSGFLAG_UNSENT is set).
        /// </summary>
        public void Save(string p_strPath)
        {
            Sender objSender = new Sender(SenderEmailAddress ?? string.Empty, string.IsNullOrEmpty(SenderName) ? SenderEmailAddress ?? string.Empty : SenderName);
            using (MsgKit.Email objEmail = new MsgKit.Email(objSender, Subject ?? string.Empty, (m_enmFlags & MapiMessageFlags.MSGFLAG_UNSENT) != 0))
            {
                foreach (MailAddress objAddress in m_lstTo)
                    objEmail.Recipients.AddTo(objAddress.Address, objAddress.DisplayName ?? objAddress.Address);
                foreach (MailAddress objAddress in m_lstCc)
                    objEmail.Recipients.AddCc(objAddress.Address, objAddress.DisplayName ?? objAddress.Address);
                foreach (MailAddress objAddress in m_lstBcc)
                    objEmail.Recipients.AddBcc(objAddress.Address, objAddress.DisplayName ?? objAddress.Address);
                objEmail.BodyText = m_strBody;
                objEmail.BodyHtml = m_strBodyHtml;
                objEmail.BodyRtf = m_strBodyRtf;
                if (ClientSubmitTime != DateTime.MinValue)
                    objEmail.SentOn = ClientSubmitTime;
                if (DeliveryTime != DateTime.MinValue)
                    objEmail.ReceivedOn = DeliveryTime;
                objEmail.Importance = (MsgKit.Enums.MessageImportance)m_enmPriority;
                objEmail.InternetMessageId = InternetMessageId;
                objEmail.TransportMessageHeadersText = m_strTransportMessageHeaders;
                foreach (MapiAttachment objAttachment in Attachments)
                    objEmail.Attachments.Add(new MemoryStream(objAttachment.BinaryData), objAttachment.FileName, -1, objAttachment.IsInline, objAttachment.GetPropertyString(MapiPropertyTag.PR_ATTACH_CONTENT_ID_W) ?? string.Empty);
                objEmail.Save(p_strPath);
            }
        }

        /// <summary>
        /// Releases the message.
        /// </summary>
        public void Dispose()
        {
        }
    }
}
