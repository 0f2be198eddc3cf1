// Stands in for Aspose.Email's Aspose.Email.Outlook.MapiAttachment, MapiAttachmentCollection, MapiPropertyTag and the
// attachment property collection (commercial; the layout MailManipulator names): the members that MailManipulator calls
// (and ContainsKey, which the EML reader calls). Attachments of a .msg are read by MsgReader.
using System;
using System.Collections.Generic;
using System.IO;
using MsgReader.Outlook;

namespace Aspose.Email.Outlook
{
    /// <summary>
    /// MAPI property tags of attachments.
    /// </summary>
    public class MapiPropertyTag
    {
        /// <summary>Content-ID (8-bit string).</summary>
        public const long PR_ATTACH_CONTENT_ID = 0x3712001E;
        /// <summary>Content-ID (Unicode string).</summary>
        public const long PR_ATTACH_CONTENT_ID_W = 0x3712001F;
        /// <summary>Attachment flags.</summary>
        public const long PR_ATTACH_FLAGS = 0x37140003;
        /// <summary>Attachment method (1 by value, 5 embedded message, 6 OLE).</summary>
        public const long PR_ATTACH_METHOD = 0x37050003;
    }

    /// <summary>
    /// The MAPI properties of an attachment by tag.
    /// </summary>
    public class MapiPropertyCollection : Dictionary<long, object>
    {
        /// <summary>True when the attachment has the property.</summary>
        public bool Contains(long p_lTag)
        {
            return ContainsKey(p_lTag);
        }
    }

    /// <summary>
    /// The attachments of a MapiMessage.
    /// </summary>
    public class MapiAttachmentCollection : List<MapiAttachment>
    {
    }

    /// <summary>
    /// One attachment of an Outlook message.
    /// </summary>
    public class MapiAttachment
    {
        private const long TAG_ATTACH_CONTENT_DISPOSITION_W = 0x3716001F;
        // The attachment properties read from a .msg: Content-ID, Content-Location, flags, disposition and method.
        private static readonly long[] READ_TAGS = { MapiPropertyTag.PR_ATTACH_CONTENT_ID, MapiPropertyTag.PR_ATTACH_CONTENT_ID_W, 0x3713001E, 0x3713001F, MapiPropertyTag.PR_ATTACH_FLAGS, 0x3716001E, TAG_ATTACH_CONTENT_DISPOSITION_W, MapiPropertyTag.PR_ATTACH_METHOD };

        /// <summary>The content.</summary>
        public byte[] BinaryData { get; private set; }
        /// <summary>The display name.</summary>
        public string DisplayName { get; private set; }
        /// <summary>The extension, with its dot.</summary>
        public string Extension { get; private set; }
        /// <summary>The file name.</summary>
        public string FileName { get; private set; }
        /// <summary>The long file name.</summary>
        public string LongFileName { get; private set; }
        /// <summary>The MAPI properties by tag.</summary>
        public MapiPropertyCollection Properties { get; } = new MapiPropertyCollection();

        internal MapiAttachment()
        {
        }

        // An attachment of a .msg read by MsgReader.
        internal MapiAttachment(Storage.Attachment p_objAttachment)
        {
            SetFile(p_objAttachment.FileName, p_objAttachment.Data);
            DisplayName = Convert.ToString(p_objAttachment.GetMapiProperty("3001")) is string strDisplay && strDisplay.Length > 0 ? strDisplay : FileName;
            foreach (long lTag in READ_TAGS)
            {
                object objValue = p_objAttachment.GetMapiProperty(((lTag >> 16) & 0xFFFF).ToString("X4"));
                if (objValue != null)
                    Properties[lTag] = objValue;
            }
        }

        // A message attached to a .msg, as a .msg of its own.
        internal MapiAttachment(Storage.Message p_objMessage)
        {
            using (MemoryStream objStream = new MemoryStream())
            {
                p_objMessage.Save(objStream);
                SetFile(p_objMessage.FileName ?? (p_objMessage.Subject + ".msg"), objStream.ToArray());
            }
            Properties[MapiPropertyTag.PR_ATTACH_METHOD] = 5;
        }

        // An attachment of a MailMessage.
        internal MapiAttachment(Aspose.Email.Mail.Attachment p_objAttachment)
        {
            SetFile(p_objAttachment.Name, p_objAttachment.m_bytData);
            if (!string.IsNullOrEmpty(p_objAttachment.ContentId))
                Properties[MapiPropertyTag.PR_ATTACH_CONTENT_ID_W] = p_objAttachment.ContentId;
            if (p_objAttachment.ContentDisposition.Inline)
                Properties[TAG_ATTACH_CONTENT_DISPOSITION_W] = "inline";
        }

        private void SetFile(string p_strFileName, byte[] p_bytData)
        {
            FileName = p_strFileName;
            LongFileName = p_strFileName;
            DisplayName = p_strFileName;
            Extension = string.IsNullOrEmpty(p_strFileName) ? string.Empty : Path.GetExtension(p_strFileName);
            BinaryData = p_bytData ?? new byte[0];
        }

        /// <summary>True for an inline part (disposition inline, or a Content-ID).</summary>
        internal bool IsInline
        {
            get { return "inline".Equals(GetPropertyString(TAG_ATTACH_CONTENT_DISPOSITION_W)) || Properties.Contains(MapiPropertyTag.PR_ATTACH_CONTENT_ID_W); }
        }

        /// <summary>
        /// Writes the content to a file.
        /// </summary>
        public void Save(string p_strPath)
        {
            File.WriteAllBytes(p_strPath, BinaryData);
        }

        /// <summary>The value of a property as a string, or null.</summary>
        public string GetPropertyString(long p_lTag)
        {
            object objValue;
            return Properties.TryGetValue(p_lTag, out objValue) ? Convert.ToString(objValue) : null;
        }

        /// <summary>The value of a property as a number, or null.</summary>
        public long? GetPropertyLong(long p_lTag)
        {
            object objValue;
            return Properties.TryGetValue(p_lTag, out objValue) ? Convert.ToInt64(objValue) : (long?)null;
        }
    }
}
