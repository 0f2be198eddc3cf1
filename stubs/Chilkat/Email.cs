// Stands in for Chilkat's Email class (Chilkat .NET, commercial; its mixed-mode assembly would not load under Mono):
// the members that EMLReader, MboxWriterExecution and MailManipulator call, the MIME work done by MimeKit.
using System;
using System.IO;
using System.Linq;
using System.Text;
using log4net;
using MimeKit;
using MimeKit.Utils;
using Stubs;

namespace Chilkat
{
    /// <summary>
    /// One e-mail: loaded from MIME or built up, read through counts and indexes, written as MIME or EML.
    /// Attachments are the parts with a file name outside multipart/related, related items the other parts of a
    /// multipart/related, attached messages the message/rfc822 parts.
    /// </summary>
    public class Email : IDisposable
    {
        private const string CLASS_NAME = "Email";
        private static readonly ILog m_objLogFile = LogManager.GetLogger(typeof(Email));
        private MimeMessage m_objMessage;
        private string m_strCharset = "utf-8";
        private string m_strLastErrorText = string.Empty;

        /// <summary>
        /// A new, empty e-mail dated now.
        /// </summary>
        public Email()
        {
            m_objMessage = new MimeMessage();
        }

        private Email(MimeMessage p_objMessage)
        {
            m_objMessage = p_objMessage;
        }

        #region Loading

        /// <summary>
        /// Loads an EML file.
        /// </summary>
        /// <param name="p_strPath">I - path of the file</param>
        /// <returns>false (with LastErrorText) when it cannot be read as a message</returns>
        public bool LoadEml(string p_strPath)
        {
            return Load(() => MimeMessage.Load(p_strPath), "LoadEml");
        }

        /// <summary>
        /// Loads the message from its MIME text.
        /// </summary>
        public bool SetFromMimeText(string p_strMime)
        {
            return Load(() => MimeMessage.Load(new MemoryStream(Encoding.UTF8.GetBytes(p_strMime))), "SetFromMimeText");
        }

        /// <summary>
        /// Loads the message from its MIME bytes.
        /// </summary>
        public bool SetFromMimeBytes(byte[] p_bytMime)
        {
            return Load(() => MimeMessage.Load(new MemoryStream(p_bytMime)), "SetFromMimeBytes");
        }

        private bool Load(Func<MimeMessage> p_fnLoad, string p_strMethod)
        {
            try
            {
                MimeMessage objMessage = p_fnLoad();
                m_objMessage.Dispose();
                m_objMessage = objMessage;
                return true;
            }
            catch (Exception ex)
            {
                m_strLastErrorText = ex.Message;
                m_objLogFile.Error(CLASS_NAME + "." + p_strMethod + ": " + ex.Message);
                return false;
            }
        }

        /// <summary>
        /// The text of the last error.
        /// </summary>
        public string LastErrorText
        {
            get { return m_strLastErrorText; }
        }

        #endregion

        #region Header fields

        /// <summary>
        /// The header lines of the message.
        /// </summary>
        public string Header
        {
            get { return MimeParts.HeaderText(m_objMessage.Headers); }
        }

        /// <summary>
        /// The value of a header field, empty when it is missing.
        /// </summary>
        public string GetHeaderField(string p_strName)
        {
            return m_objMessage.Headers[p_strName] ?? string.Empty;
        }

        /// <summary>
        /// Adds a header field. To, CC and BCC add their addresses (separated by commas or semicolons) to the recipients;
        /// a field a message holds once replaces the one there; Content-* fields are left out.
        /// </summary>
        public void AddHeaderField(string p_strName, string p_strValue)
        {
            InternetAddressList objList = null;
            switch (p_strName.Trim().ToLowerInvariant())
            {
                case "to": objList = m_objMessage.To; break;
                case "cc": objList = m_objMessage.Cc; break;
                case "bcc": objList = m_objMessage.Bcc; break;
            }
            if (objList != null)
                objList.AddRange(MimeParts.ParseList(p_strValue));
            else
                MimeParts.AddField(m_objMessage.Headers, p_strName, p_strValue);
        }

        /// <summary>
        /// The subject.
        /// </summary>
        public string Subject
        {
            get { return m_objMessage.Subject; }
            set { m_objMessage.Subject = value; }
        }

        /// <summary>
        /// The date of the message in local time.
        /// </summary>
        public DateTime LocalDate
        {
            get { return m_objMessage.Date == DateTimeOffset.MinValue ? DateTime.MinValue : m_objMessage.Date.LocalDateTime; }
            set { m_objMessage.Date = new DateTimeOffset(value); }
        }

        /// <summary>
        /// Sets the date of the message.
        /// </summary>
        public DateTime EmailDate
        {
            set { m_objMessage.Date = new DateTimeOffset(value); }
        }

        /// <summary>
        /// The size of the message's MIME in bytes.
        /// </summary>
        public int Size
        {
            get { return MimeParts.ToBytes(m_objMessage, false).Length; }
        }

        /// <summary>
        /// The charset of the text bodies (set: re-encodes the bodies already there).
        /// </summary>
        public string Charset
        {
            get { return m_strCharset; }
            set
            {
                m_strCharset = value;
                foreach (string strSubtype in new string[] { "plain", "html" })
                {
                    TextPart objPart = MimeParts.FindBody(m_objMessage.Body, strSubtype);
                    if (objPart != null)
                        objPart.SetText(MimeParts.GetEncoding(value), objPart.Text);
                }
            }
        }

        #endregion

        #region Sender and recipients

        private MailboxAddress Sender
        {
            get { return m_objMessage.From.Mailboxes.FirstOrDefault(); }
        }

        private void SetSender(MailboxAddress p_objAddress)
        {
            m_objMessage.From.Clear();
            m_objMessage.From.Add(p_objAddress);
        }

        /// <summary>
        /// The sender as "Name &lt;address&gt;" (set: parsed; text that is no address becomes the name).
        /// </summary>
        public string From
        {
            get { return Sender == null ? string.Empty : MimeParts.Format(Sender); }
            set
            {
                MailboxAddress objAddress;
                if (!MailboxAddress.TryParse(value ?? string.Empty, out objAddress))
                    objAddress = new MailboxAddress(value, string.Empty);
                SetSender(objAddress);
            }
        }

        /// <summary>
        /// The sender's address.
        /// </summary>
        public string FromAddress
        {
            get { return Sender == null ? string.Empty : Sender.Address; }
            set { SetSender(new MailboxAddress(Sender == null ? null : Sender.Name, value ?? string.Empty)); }
        }

        /// <summary>
        /// The sender's name.
        /// </summary>
        public string FromName
        {
            get { return Sender == null ? string.Empty : Sender.Name; }
            set { SetSender(new MailboxAddress(value, Sender == null ? string.Empty : Sender.Address)); }
        }

        /// <summary>
        /// The Reply-To addresses, comma separated.
        /// </summary>
        public string ReplyTo
        {
            get { return string.Join(", ", m_objMessage.ReplyTo.Mailboxes.Select(MimeParts.Format)); }
        }

        /// <summary>Number of To recipients.</summary>
        public int NumTo { get { return m_objMessage.To.Mailboxes.Count(); } }
        /// <summary>Number of CC recipients.</summary>
        public int NumCC { get { return m_objMessage.Cc.Mailboxes.Count(); } }
        /// <summary>Number of Bcc recipients.</summary>
        public int NumBcc { get { return m_objMessage.Bcc.Mailboxes.Count(); } }

        /// <summary>The To recipient at an index, as "Name &lt;address&gt;".</summary>
        public string GetTo(int p_iIndex) { return MimeParts.Format(m_objMessage.To.Mailboxes.ElementAt(p_iIndex)); }
        /// <summary>The CC recipient at an index, as "Name &lt;address&gt;".</summary>
        public string GetCC(int p_iIndex) { return MimeParts.Format(m_objMessage.Cc.Mailboxes.ElementAt(p_iIndex)); }
        /// <summary>The Bcc recipient at an index, as "Name &lt;address&gt;".</summary>
        public string GetBcc(int p_iIndex) { return MimeParts.Format(m_objMessage.Bcc.Mailboxes.ElementAt(p_iIndex)); }

        /// <summary>Adds a To recipient.</summary>
        public bool AddTo(string p_strName, string p_strAddress) { return AddAddress(m_objMessage.To, p_strName, p_strAddress); }
        /// <summary>Adds a CC recipient.</summary>
        public bool AddCC(string p_strName, string p_strAddress) { return AddAddress(m_objMessage.Cc, p_strName, p_strAddress); }
        /// <summary>Adds a Bcc recipient.</summary>
        public bool AddBcc(string p_strName, string p_strAddress) { return AddAddress(m_objMessage.Bcc, p_strName, p_strAddress); }

        /// <summary>Adds To recipients from a list separated by commas or semicolons.</summary>
        public bool AddMultipleTo(string p_strList) { return AddList(m_objMessage.To, p_strList); }
        /// <summary>Adds CC recipients from a list separated by commas or semicolons.</summary>
        public bool AddMultipleCC(string p_strList) { return AddList(m_objMessage.Cc, p_strList); }
        /// <summary>Adds Bcc recipients from a list separated by commas or semicolons.</summary>
        public bool AddMultipleBcc(string p_strList) { return AddList(m_objMessage.Bcc, p_strList); }

        private bool AddAddress(InternetAddressList p_objList, string p_strName, string p_strAddress)
        {
            try
            {
                p_objList.Add(new MailboxAddress(p_strName, (p_strAddress ?? string.Empty).Trim().TrimEnd(';', ',').Trim()));
                return true;
            }
            catch (Exception ex)
            {
                m_strLastErrorText = ex.Message;
                m_objLogFile.Error(CLASS_NAME + ".AddAddress: " + p_strAddress + ": " + ex.Message);
                return false;
            }
        }

        private bool AddList(InternetAddressList p_objList, string p_strList)
        {
            var lstAddresses = MimeParts.ParseList(p_strList);
            p_objList.AddRange(lstAddresses);
            return lstAddresses.Count > 0;
        }

        #endregion

        #region Bodies

        /// <summary>True when the message has an HTML body.</summary>
        public bool HasHtmlBody() { return m_objMessage.HtmlBody != null; }
        /// <summary>The HTML body, or null.</summary>
        public string GetHtmlBody() { return m_objMessage.HtmlBody; }
        /// <summary>True when the message has a plain-text body.</summary>
        public bool HasPlainTextBody() { return m_objMessage.TextBody != null; }
        /// <summary>The plain-text body, or null.</summary>
        public string GetPlainTextBody() { return m_objMessage.TextBody; }

        /// <summary>
        /// The plain-text body (empty when there is none).
        /// </summary>
        public string Body
        {
            get { return m_objMessage.TextBody ?? string.Empty; }
            set { SetBody("plain", value); }
        }

        /// <summary>
        /// Sets the HTML body.
        /// </summary>
        public void SetHtmlBody(string p_strHtml)
        {
            SetBody("html", p_strHtml);
        }

        /// <summary>
        /// Adds the HTML body, as the alternative to a plain-text body when there is one.
        /// </summary>
        public bool AddHtmlAlternativeBody(string p_strHtml)
        {
            SetBody("html", p_strHtml);
            return true;
        }

        private void SetBody(string p_strSubtype, string p_strText)
        {
            TextPart objPart = MimeParts.FindBody(m_objMessage.Body, p_strSubtype);
            if (objPart == null)
            {
                objPart = new TextPart(p_strSubtype);
                TextPart objOther = MimeParts.FindBody(m_objMessage.Body, p_strSubtype == "html" ? "plain" : "html");
                if (objOther != null)
                    AddAlternative(objOther, objPart);
                else
                    InsertBody(objPart);
            }
            objPart.SetText(MimeParts.GetEncoding(m_strCharset), p_strText ?? string.Empty);
        }

        // Puts a second body beside the first in a multipart/alternative, the plain text first.
        private void AddAlternative(TextPart p_objOther, TextPart p_objPart)
        {
            Multipart objParent = MimeParts.FindParent(m_objMessage.Body, p_objOther);
            if (objParent is MultipartAlternative)
            {
                objParent.Insert(p_objPart.IsHtml ? objParent.Count : 0, p_objPart);
                return;
            }
            MultipartAlternative objAlternative = new MultipartAlternative();
            objAlternative.Add(p_objPart.IsHtml ? p_objOther : p_objPart);
            objAlternative.Add(p_objPart.IsHtml ? p_objPart : p_objOther);
            if (objParent == null)
                m_objMessage.Body = objAlternative;
            else
                objParent[objParent.IndexOf(p_objOther)] = objAlternative;
        }

        // Puts the first body where the main content goes: the root of the related part, else the first part.
        private void InsertBody(MimeEntity p_objPart)
        {
            MimeEntity objBody = m_objMessage.Body;
            Multipart objMixed = IsMixed(objBody) ? (Multipart)objBody : null;
            if (objBody == null)
                m_objMessage.Body = p_objPart;
            else if (objBody is MultipartRelated)
                ((Multipart)objBody).Insert(0, p_objPart);
            else if (objMixed != null && objMixed.Count > 0 && objMixed[0] is MultipartRelated)
                ((Multipart)objMixed[0]).Insert(0, p_objPart);
            else if (objMixed != null)
                objMixed.Insert(0, p_objPart);
            else
                m_objMessage.Body = new Multipart("mixed") { p_objPart, objBody };
        }

        private static bool IsMixed(MimeEntity p_objEntity)
        {
            return p_objEntity is Multipart && p_objEntity.ContentType.IsMimeType("multipart", "mixed");
        }

        #endregion

        #region Attachments, related items and attached messages

        /// <summary>Number of attachments.</summary>
        public int NumAttachments { get { return new MimeParts(m_objMessage).m_lstAttachments.Count; } }
        /// <summary>File name of the attachment at an index.</summary>
        public string GetAttachmentFilename(int p_iIndex) { return MimeParts.FileName(new MimeParts(m_objMessage).m_lstAttachments[p_iIndex]); }
        /// <summary>Decoded content of the attachment at an index.</summary>
        public byte[] GetAttachmentData(int p_iIndex) { return MimeParts.Data(new MimeParts(m_objMessage).m_lstAttachments[p_iIndex]); }
        /// <summary>Content-ID of the attachment at an index, or null.</summary>
        public string GetAttachmentContentID(int p_iIndex) { return new MimeParts(m_objMessage).m_lstAttachments[p_iIndex].ContentId; }

        /// <summary>Number of related items.</summary>
        public int NumRelatedItems { get { return new MimeParts(m_objMessage).m_lstRelated.Count; } }
        /// <summary>File name of the related item at an index, or null.</summary>
        public string GetRelatedFilename(int p_iIndex) { return MimeParts.FileName(new MimeParts(m_objMessage).m_lstRelated[p_iIndex]); }
        /// <summary>Decoded content of the related item at an index.</summary>
        public byte[] GetRelatedData(int p_iIndex) { return MimeParts.Data(new MimeParts(m_objMessage).m_lstRelated[p_iIndex]); }
        /// <summary>Content-ID of the related item at an index, or null.</summary>
        public string GetRelatedContentID(int p_iIndex) { return new MimeParts(m_objMessage).m_lstRelated[p_iIndex].ContentId; }

        /// <summary>Number of attached messages.</summary>
        public int NumAttachedMessages { get { return new MimeParts(m_objMessage).m_lstMessages.Count; } }
        /// <summary>File name of the attached message at an index, or null.</summary>
        public string GetAttachedMessageFilename(int p_iIndex) { return MimeParts.FileName(new MimeParts(m_objMessage).m_lstMessages[p_iIndex]); }
        /// <summary>The attached message at an index (a copy: disposing it leaves this message whole).</summary>
        public Email GetAttachedMessage(int p_iIndex)
        {
            return new Email(MimeMessage.Load(new MemoryStream(MimeParts.Data(new MimeParts(m_objMessage).m_lstMessages[p_iIndex]))));
        }

        /// <summary>
        /// Removes the attachments and attached messages; related items stay.
        /// </summary>
        public void DropAttachments()
        {
            MimeParts objParts = new MimeParts(m_objMessage);
            foreach (MimeEntity objEntity in objParts.m_lstAttachments.Concat(objParts.m_lstMessages).Distinct().ToList())
            {
                Multipart objParent = MimeParts.FindParent(m_objMessage.Body, objEntity);
                if (objParent != null)
                    objParent.Remove(objEntity);
                else if (m_objMessage.Body == objEntity)
                    m_objMessage.Body = null;
            }
        }

        /// <summary>
        /// Attaches a file (an .eml file as an attached message).
        /// </summary>
        /// <returns>the content type given to it, or null when the file cannot be read</returns>
        public string AddFileAttachment(string p_strPath)
        {
            try
            {
                MimeEntity objEntity = new AttachmentCollection().Add(MimeParts.FileNameOf(p_strPath), File.ReadAllBytes(p_strPath));
                AddAttachment(objEntity);
                return objEntity.ContentType.MimeType;
            }
            catch (Exception ex)
            {
                m_strLastErrorText = ex.Message;
                m_objLogFile.Error(CLASS_NAME + ".AddFileAttachment: " + ex.Message);
                return null;
            }
        }

        /// <summary>
        /// Attaches data under a file name.
        /// </summary>
        public bool AddDataAttachment(string p_strName, byte[] p_bytData)
        {
            try
            {
                AddAttachment(new AttachmentCollection().Add(p_strName, p_bytData));
                return true;
            }
            catch (Exception ex)
            {
                m_strLastErrorText = ex.Message;
                m_objLogFile.Error(CLASS_NAME + ".AddDataAttachment: " + ex.Message);
                return false;
            }
        }

        /// <summary>
        /// Adds a file as a related (inline) item.
        /// </summary>
        /// <returns>its Content-ID, or null when the file cannot be read</returns>
        public string AddRelatedFile(string p_strPath)
        {
            try
            {
                return AddRelatedData(MimeParts.FileNameOf(p_strPath), File.ReadAllBytes(p_strPath));
            }
            catch (Exception ex)
            {
                m_strLastErrorText = ex.Message;
                m_objLogFile.Error(CLASS_NAME + ".AddRelatedFile: " + ex.Message);
                return null;
            }
        }

        /// <summary>
        /// Adds data under a file name as a related (inline) item.
        /// </summary>
        /// <returns>its Content-ID</returns>
        public string AddRelatedData(string p_strName, byte[] p_bytData)
        {
            MimeEntity objEntity = new AttachmentCollection(true).Add(p_strName, p_bytData);
            objEntity.ContentId = MimeUtils.GenerateMessageId();
            MultipartRelated objRelated = FindRelated(m_objMessage.Body);
            if (objRelated == null)
            {
                objRelated = new MultipartRelated();
                MimeEntity objBody = m_objMessage.Body;
                if (IsMixed(objBody))
                {
                    Multipart objMixed = (Multipart)objBody;
                    bool bHasContent = objMixed.Count > 0 && MimeParts.FileName(objMixed[0]) == null && !(objMixed[0] is MessagePart);
                    if (bHasContent)
                    {
                        objRelated.Add(objMixed[0]);
                        objMixed[0] = objRelated;
                    }
                    else
                        objMixed.Insert(0, objRelated);
                }
                else
                {
                    if (objBody != null)
                        objRelated.Add(objBody);
                    m_objMessage.Body = objRelated;
                }
            }
            objRelated.Add(objEntity);
            return objEntity.ContentId;
        }

        private static MultipartRelated FindRelated(MimeEntity p_objEntity)
        {
            if (p_objEntity is MultipartRelated)
                return (MultipartRelated)p_objEntity;
            if (p_objEntity is Multipart)
            {
                foreach (MimeEntity objChild in (Multipart)p_objEntity)
                {
                    MultipartRelated objFound = FindRelated(objChild);
                    if (objFound != null)
                        return objFound;
                }
            }
            return null;
        }

        // Puts an attachment into the multipart/mixed of the message, making one around the content when needed.
        private void AddAttachment(MimeEntity p_objEntity)
        {
            MimeEntity objBody = m_objMessage.Body;
            if (IsMixed(objBody))
            {
                ((Multipart)objBody).Add(p_objEntity);
                return;
            }
            Multipart objMixed = new Multipart("mixed");
            if (objBody != null)
                objMixed.Add(objBody);
            objMixed.Add(p_objEntity);
            m_objMessage.Body = objMixed;
        }

        #endregion

        #region Writing

        /// <summary>
        /// The whole message as MIME text.
        /// </summary>
        public string GetMime()
        {
            return Encoding.UTF8.GetString(MimeParts.ToBytes(m_objMessage, false));
        }

        /// <summary>
        /// Saves the message as an EML file. As Chilkat does, the Bcc header is left out.
        /// </summary>
        public bool SaveEml(string p_strPath)
        {
            try
            {
                File.WriteAllBytes(p_strPath, MimeParts.ToBytes(m_objMessage, true));
                return true;
            }
            catch (Exception ex)
            {
                m_strLastErrorText = ex.Message;
                m_objLogFile.Error(CLASS_NAME + ".SaveEml: " + ex.Message);
                return false;
            }
        }

        /// <summary>
        /// Releases the message.
        /// </summary>
        public void Dispose()
        {
            m_objMessage.Dispose();
        }

        #endregion
    }
}
