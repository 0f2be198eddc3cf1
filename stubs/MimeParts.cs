// Shared by the stand-ins for Chilkat.Email, MailBee.Mime and Aspose.Email (commercial mail libraries that cannot
// be had here): sorts a MimeKit message into the parts their callers count, and reads, writes and parses through MimeKit.
using System.Collections.Generic;
using System.IO;
using System.Text;
using MimeKit;

namespace Stubs
{
    /// <summary>
    /// The parts of one MimeKit message as the mail libraries' callers count them: attachments are the parts with a
    /// file name outside a multipart/related, related items the parts of a multipart/related other than its root,
    /// attached messages the message/rfc822 parts.
    /// </summary>
    internal class MimeParts
    {
        /// <summary>Parts with a file name outside multipart/related (named attached messages among them).</summary>
        public readonly List<MimeEntity> m_lstAttachments = new List<MimeEntity>();
        /// <summary>Parts of a multipart/related other than its root.</summary>
        public readonly List<MimeEntity> m_lstRelated = new List<MimeEntity>();
        /// <summary>The message/rfc822 parts.</summary>
        public readonly List<MessagePart> m_lstMessages = new List<MessagePart>();
        /// <summary>Every part that is not a body text, in the order of the message.</summary>
        public readonly List<MimeEntity> m_lstAll = new List<MimeEntity>();

        /// <summary>
        /// Sorts the parts of a message (attached messages are not entered).
        /// </summary>
        /// <param name="p_objMessage">I - the message</param>
        public MimeParts(MimeMessage p_objMessage)
        {
            Walk(p_objMessage.Body, false);
        }

        private void Walk(MimeEntity p_objEntity, bool p_bRelated)
        {
            if (p_objEntity == null)
                return;
            MultipartRelated objRelated = p_objEntity as MultipartRelated;
            if (p_objEntity is Multipart)
            {
                MimeEntity objRoot = objRelated != null ? objRelated.Root : null;
                foreach (MimeEntity objChild in (Multipart)p_objEntity)
                    Walk(objChild, objRelated != null ? objChild != objRoot : p_bRelated);
                return;
            }
            bool bNamed = FileName(p_objEntity) != null;
            if (p_objEntity is MessagePart)
                m_lstMessages.Add((MessagePart)p_objEntity);
            if (p_bRelated)
                m_lstRelated.Add(p_objEntity);
            else if (bNamed)
                m_lstAttachments.Add(p_objEntity);
            TextPart objText = p_objEntity as TextPart;
            if (p_bRelated || bNamed || objText == null || objText.IsAttachment)
                m_lstAll.Add(p_objEntity);
        }

        /// <summary>
        /// The file name of a part (Content-Disposition filename, else Content-Type name), or null.
        /// </summary>
        public static string FileName(MimeEntity p_objEntity)
        {
            string strName = p_objEntity.ContentDisposition != null ? p_objEntity.ContentDisposition.FileName : null;
            return strName ?? p_objEntity.ContentType.Name;
        }

        /// <summary>
        /// The name of a file from its path, split at either kind of slash (the callers join paths with '\').
        /// </summary>
        public static string FileNameOf(string p_strPath)
        {
            return p_strPath.Substring(p_strPath.LastIndexOfAny(new char[] { '\\', '/' }) + 1);
        }

        /// <summary>
        /// The decoded content of a part; for an attached message, its MIME.
        /// </summary>
        public static byte[] Data(MimeEntity p_objEntity)
        {
            using (MemoryStream objStream = new MemoryStream())
            {
                if (p_objEntity is MessagePart)
                    ((MessagePart)p_objEntity).Message.WriteTo(objStream);
                else if (((MimePart)p_objEntity).Content != null)
                    ((MimePart)p_objEntity).Content.DecodeTo(objStream);
                return objStream.ToArray();
            }
        }

        /// <summary>
        /// The body text part of the given subtype ("plain" or "html"), outside attached messages, or null.
        /// </summary>
        public static TextPart FindBody(MimeEntity p_objEntity, string p_strSubtype)
        {
            TextPart objText = p_objEntity as TextPart;
            if (objText != null)
                return objText.ContentType.IsMimeType("text", p_strSubtype) && !objText.IsAttachment ? objText : null;
            if (p_objEntity is Multipart)
            {
                foreach (MimeEntity objChild in (Multipart)p_objEntity)
                {
                    TextPart objFound = FindBody(objChild, p_strSubtype);
                    if (objFound != null)
                        return objFound;
                }
            }
            return null;
        }

        /// <summary>
        /// The multipart that holds a part, or null when the part is the root (attached messages are not entered).
        /// </summary>
        public static Multipart FindParent(MimeEntity p_objRoot, MimeEntity p_objChild)
        {
            Multipart objMultipart = p_objRoot as Multipart;
            if (objMultipart == null)
                return null;
            foreach (MimeEntity objEntity in objMultipart)
            {
                if (objEntity == p_objChild)
                    return objMultipart;
                Multipart objFound = FindParent(objEntity, p_objChild);
                if (objFound != null)
                    return objFound;
            }
            return null;
        }

        /// <summary>
        /// Writes a message as MIME with CRLF line ends, its parts encoded for 7 bits.
        /// </summary>
        /// <param name="p_objMessage">I - the message</param>
        /// <param name="p_bLeaveOutBcc">I - true to leave the Bcc header out</param>
        public static byte[] ToBytes(MimeMessage p_objMessage, bool p_bLeaveOutBcc)
        {
            p_objMessage.Prepare(EncodingConstraint.SevenBit);
            FormatOptions objOptions = FormatOptions.Default.Clone();
            objOptions.NewLineFormat = NewLineFormat.Dos;
            if (p_bLeaveOutBcc)
                objOptions.HiddenHeaders.Add(HeaderId.Bcc);
            using (MemoryStream objStream = new MemoryStream())
            {
                p_objMessage.WriteTo(objOptions, objStream);
                return objStream.ToArray();
            }
        }

        // Fields a message holds once.
        private static readonly HashSet<string> SINGLE_FIELDS = new HashSet<string>(System.StringComparer.OrdinalIgnoreCase) { "Date", "Message-ID", "MIME-Version", "In-Reply-To", "References", "Reply-To", "Sender" };

        /// <summary>
        /// Adds a header field to a message's header: a field the message holds once replaces the one there, and
        /// Content-* fields are left out (they describe the body, which is built from its parts).
        /// </summary>
        public static void AddField(HeaderList p_objHeaders, string p_strName, string p_strValue)
        {
            if (SINGLE_FIELDS.Contains(p_strName.Trim()))
                p_objHeaders[p_strName.Trim()] = p_strValue;
            else if (!p_strName.Trim().StartsWith("Content-", System.StringComparison.OrdinalIgnoreCase))
                p_objHeaders.Add(p_strName, p_strValue);
        }

        /// <summary>
        /// The header lines as text, CRLF ended.
        /// </summary>
        public static string HeaderText(HeaderList p_objHeaders)
        {
            StringBuilder objText = new StringBuilder();
            foreach (Header objHeader in p_objHeaders)
                objText.Append(objHeader.Field).Append(": ").Append(objHeader.Value).Append("\r\n");
            return objText.ToString();
        }

        /// <summary>
        /// "Name &lt;address&gt;", or the address alone when there is no name.
        /// </summary>
        public static string Format(MailboxAddress p_objAddress)
        {
            return string.IsNullOrEmpty(p_objAddress.Name) ? p_objAddress.Address : p_objAddress.Name + " <" + p_objAddress.Address + ">";
        }

        /// <summary>
        /// The mailboxes of a list separated by commas or semicolons (outside quotes and angle brackets);
        /// entries that are not addresses are left out.
        /// </summary>
        public static List<MailboxAddress> ParseList(string p_strList)
        {
            List<MailboxAddress> lstAddresses = new List<MailboxAddress>();
            StringBuilder objEntry = new StringBuilder();
            bool bQuoted = false;
            int iAngle = 0;
            foreach (char chr in (p_strList ?? string.Empty) + ",")
            {
                if (chr == '"')
                    bQuoted = !bQuoted;
                else if (!bQuoted && chr == '<')
                    iAngle++;
                else if (!bQuoted && chr == '>' && iAngle > 0)
                    iAngle--;
                else if (!bQuoted && iAngle == 0 && (chr == ',' || chr == ';'))
                {
                    MailboxAddress objAddress;
                    if (MailboxAddress.TryParse(objEntry.ToString().Trim(), out objAddress))
                        lstAddresses.Add(objAddress);
                    objEntry.Clear();
                    continue;
                }
                objEntry.Append(chr);
            }
            return lstAddresses;
        }

        /// <summary>
        /// The encoding of a charset name; UTF-8 when the name is empty or unknown.
        /// </summary>
        public static Encoding GetEncoding(string p_strCharset)
        {
            try
            {
                return string.IsNullOrEmpty(p_strCharset) ? Encoding.UTF8 : Encoding.GetEncoding(p_strCharset.Trim());
            }
            catch (System.ArgumentException)
            {
                return Encoding.UTF8;
            }
        }
    }
}
