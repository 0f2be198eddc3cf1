using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Text.RegularExpressions;
using log4net;
using Itenso.Rtf;
using Itenso.Rtf.Converter.Html;
using Itenso.Rtf.Converter.Image;
using Itenso.Rtf.Interpreter;
using Itenso.Rtf.Parser;
using TORTEZA.MailExaminerCommon;
using TORTEZA.SysMessagingItems;

// The global namespace that MailManipulator.EmlConversion.cs imports.
namespace MailExaminerCommon { }

namespace TORTEZA.MessagingHelper
{
    /// <summary>
    /// MailManipulator: the fields and helpers its conversions and readers share.
    /// </summary>
    public partial class MailManipulator
    {
        private const string CLASS_NAME = "MailManipulator";
        private ILog m_objLogFile = LogManager.GetLogger(CLASS_NAME);

        /// <summary>The mail MailHeaderPropertiesMapping fills; set it (with its m_objMailID) before the call.</summary>
        public Mail m_objMail;

        /// <summary>Called with each attachment MailHeaderPropertiesMapping finds.</summary>
        public Action<SysMessagingItems.Attachment> m_fnAttachmentFound;

        /// <summary>Files written for embedded mails and attachments, deleted when the outermost conversion ends.</summary>
        private List<string> m_tempPathAttachment = new List<string>();

        /// <summary>True once the Aspose component's licence is set.</summary>
        private bool IsValidated;

        /// <summary>
        /// Sets the Aspose component's own licence: the stand-in for Aspose.Email has none to set.
        /// </summary>
        private void ValidatePSTAspose()
        {
        }

        /// <summary>
        /// Splits the header lines of a mail into field name -> values (folded lines joined).
        /// </summary>
        /// <param name="p_strHeader">header lines</param>
        /// <param name="p_dictHeaderProps">field name (any case) -> its values</param>
        /// <param name="p_bAddContentType">false to leave Content-Type out</param>
        private void getInternetHeaderProps(string p_strHeader, out Dictionary<string, ArrayList> p_dictHeaderProps, bool p_bAddContentType)
        {
            p_dictHeaderProps = new Dictionary<string, ArrayList>(StringComparer.OrdinalIgnoreCase);
            string l_strName = null;
            try
            {
                foreach (string l_strLine in p_strHeader.Replace("\r\n", "\n").Split('\n'))
                {
                    if (l_strLine.Trim().Length == 0)
                        break;
                    if (char.IsWhiteSpace(l_strLine[0]))
                    {
                        if (l_strName != null)
                        {
                            ArrayList l_arrValues = p_dictHeaderProps[l_strName];
                            l_arrValues[l_arrValues.Count - 1] = (string)l_arrValues[l_arrValues.Count - 1] + " " + l_strLine.Trim();
                        }
                        continue;
                    }
                    int l_iColon = l_strLine.IndexOf(':');
                    l_strName = l_iColon > 0 ? l_strLine.Substring(0, l_iColon).Trim() : null;
                    if (l_strName == null || (!p_bAddContentType && l_strName.Equals("Content-Type", StringComparison.OrdinalIgnoreCase)))
                    {
                        l_strName = null;
                        continue;
                    }
                    if (!p_dictHeaderProps.ContainsKey(l_strName))
                        p_dictHeaderProps.Add(l_strName, new ArrayList());
                    p_dictHeaderProps[l_strName].Add(l_strLine.Substring(l_iColon + 1).Trim());
                }
            }
            catch (Exception ex)
            {
                m_objLogFile.Error(CLASS_NAME + " ===> getInternetHeaderProps ", ex);
            }
        }

        /// <summary>
        /// Adds header fields to an EML, but not the addresses and subject it sets itself, nor Content-Type unless asked.
        /// </summary>
        /// <returns>true when a field was added</returns>
        private bool addDictValuesToEmlHeader(Dictionary<string, ArrayList> p_dictInternetHeadProps, ref Chilkat.Email p_objEmail, bool p_bAddContenTypeToHeader = false)
        {
            bool l_bResult = false;
            try
            {
                foreach (KeyValuePair<string, ArrayList> l_objItem in p_dictInternetHeadProps)
                {
                    string l_strKey = l_objItem.Key.ToLower();
                    if (l_strKey == "to" || l_strKey == "from" || l_strKey == "cc" || l_strKey == "bcc" || l_strKey == "subject" || (!p_bAddContenTypeToHeader && l_strKey == "content-type"))
                        continue;
                    foreach (string l_strValue in l_objItem.Value)
                    {
                        if (!string.IsNullOrEmpty(l_strValue))
                        {
                            p_objEmail.AddHeaderField(l_objItem.Key, l_strValue);
                            l_bResult = true;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                m_objLogFile.Error(CLASS_NAME + " ===> addDictValuesToEmlHeader ", ex);
            }
            return l_bResult;
        }

        /// <summary>
        /// The charset an HTML text or a MIME text names (meta tag or Content-Type), in lower case; empty when none.
        /// </summary>
        private string getCharSet(string p_strText)
        {
            Match l_objMatch = Regex.Match(p_strText ?? string.Empty, "charset\\s*=\\s*[\"']?([^\"'\\s;>/]+)", RegexOptions.IgnoreCase);
            return l_objMatch.Success ? l_objMatch.Groups[1].Value.ToLower() : string.Empty;
        }

        /// <summary>
        /// Parses an RTF text; null (logged) when it is not one balanced RTF group.
        /// </summary>
        private IRtfGroup ParseRtf(string p_strRtf)
        {
            IRtfGroup l_objGroup = null;
            try
            {
                l_objGroup = new RtfGroup(p_strRtf);
            }
            catch (Exception ex)
            {
                m_objLogFile.Error(CLASS_NAME + " ===> ParseRtf ", ex);
            }
            return l_objGroup;
        }

        /// <summary>
        /// The document of a parsed RTF group, its pictures written by the adapter; null (logged) without a group.
        /// </summary>
        private IRtfDocument InterpretRtf(IRtfGroup p_objGroup, RtfVisualImageAdapter p_objImageAdapter)
        {
            IRtfDocument l_objDocument = null;
            try
            {
                l_objDocument = new RtfDocument(p_objGroup, p_objImageAdapter);
            }
            catch (Exception ex)
            {
                m_objLogFile.Error(CLASS_NAME + " ===> InterpretRtf ", ex);
            }
            return l_objDocument;
        }

        /// <summary>
        /// The HTML of an RTF document; null (logged) when there is none.
        /// </summary>
        private string ConvertHtml(IRtfDocument p_objDocument, RtfVisualImageAdapter p_objImageAdapter)
        {
            string l_strHtml = null;
            try
            {
                l_strHtml = new RtfHtmlConverter(p_objDocument, p_objImageAdapter).Convert();
            }
            catch (Exception ex)
            {
                m_objLogFile.Error(CLASS_NAME + " ===> ConvertHtml ", ex);
            }
            return l_strHtml;
        }

        /// <summary>
        /// Reads an EML file into m_objMail with Chilkat (when MailBee finds no usable header); m_objMail keeps its id.
        /// </summary>
        /// <returns>true when the file was read</returns>
        private bool MailHeaderPropertiesMappingUsingChilkat(string p_strEMLFilePath, string p_strFolderPath, string p_strTempPath)
        {
            bool l_bResult = false;
            Chilkat.Email l_objEmail = new Chilkat.Email();
            try
            {
                Mail l_objMail;
                if (l_objEmail.LoadEml(p_strEMLFilePath) && GetEmbededMailPropertiesUsingChilkat(l_objEmail, out l_objMail, null, p_strFolderPath, p_strTempPath))
                {
                    l_objMail.m_objMailID = m_objMail.m_objMailID;
                    l_objMail.m_strEMLFilePath = p_strEMLFilePath;
                    m_objMail = l_objMail;
                    foreach (SysMessagingItems.Attachment l_objAttachment in m_objMail.Attachments)
                        if (m_fnAttachmentFound != null)
                            m_fnAttachmentFound(l_objAttachment);
                    l_bResult = true;
                }
            }
            catch (Exception ex)
            {
                m_objLogFile.Error(CLASS_NAME + " ===> MailHeaderPropertiesMappingUsingChilkat ", ex);
            }
            l_objEmail.Dispose();
            return l_bResult;
        }

        /// <summary>
        /// Makes a Mail of a Chilkat message: header, bodies, addresses, dates, importance, attachments, inline parts
        /// and attached messages (each read the same way).
        /// </summary>
        /// <param name="p_strAttachmentID">the mail id of the new Mail (the attachment it came from), or null</param>
        private bool GetEmbededMailPropertiesUsingChilkat(Chilkat.Email p_objEmail, out Mail p_objMail, string p_strAttachmentID, string p_strFolderPath, string p_strTempPath)
        {
            p_objMail = null;
            try
            {
                Mail l_objMail = new Mail();
                l_objMail.m_objMailID = new MailID();
                l_objMail.m_objMailID.m_strMailID = p_strAttachmentID;
                l_objMail.m_objIPMClassType = IPMClassType.Standard;
                l_objMail.m_strFolderPath = p_strFolderPath;
                l_objMail.TransportMessageHeader = p_objEmail.Header;
                l_objMail.HTMLBody = p_objEmail.GetHtmlBody();
                l_objMail.Body = p_objEmail.GetPlainTextBody();
                l_objMail.Subject = l_objMail.ConversationTopic = p_objEmail.Subject ?? string.Empty;
                l_objMail.SenderEmailAddress = p_objEmail.FromAddress;
                l_objMail.SenderName = p_objEmail.FromName;
                l_objMail.To = string.Join("; ", Enumerable.Range(0, p_objEmail.NumTo).Select(p_objEmail.GetTo));
                l_objMail.CC = string.Join("; ", Enumerable.Range(0, p_objEmail.NumCC).Select(p_objEmail.GetCC));
                l_objMail.BCC = string.Join("; ", Enumerable.Range(0, p_objEmail.NumBcc).Select(p_objEmail.GetBcc));
                l_objMail.InternetMessageID = p_objEmail.GetHeaderField("Message-ID");
                l_objMail.ReplyTo = p_objEmail.ReplyTo;
                l_objMail.CreationTime = l_objMail.SentOn = l_objMail.ReceivedDateTime = l_objMail.LastModificationTime = p_objEmail.LocalDate;
                l_objMail.Size = p_objEmail.Size;

                // X-Priority: 1 (highest) to 5 (lowest), or a word
                string l_strPriority = p_objEmail.GetHeaderField("X-Priority").Replace(" ", "").ToLower();
                if (l_strPriority.StartsWith("1") || l_strPriority.StartsWith("2") || l_strPriority.Contains("high"))
                    l_objMail.Importance = (int)MailImportance.High;
                else if (l_strPriority.StartsWith("4") || l_strPriority.StartsWith("5") || l_strPriority.Contains("low"))
                    l_objMail.Importance = (int)MailImportance.Low;
                else
                    l_objMail.Importance = (int)MailImportance.Normal;

                l_objMail.Attachments = new ArrayList();
                List<string> l_lstMessageNames = Enumerable.Range(0, p_objEmail.NumAttachedMessages).Select(p_objEmail.GetAttachedMessageFilename).ToList();
                for (int i = 0; i < p_objEmail.NumAttachments; i++)
                {
                    if (!l_lstMessageNames.Contains(p_objEmail.GetAttachmentFilename(i)))
                        l_objMail.Attachments.Add(CreateAttachment(p_objEmail.GetAttachmentFilename(i), p_objEmail.GetAttachmentData(i), p_objEmail.GetAttachmentContentID(i), false, l_objMail.Attachments.Count));
                }
                for (int i = 0; i < p_objEmail.NumRelatedItems; i++)
                {
                    l_objMail.Attachments.Add(CreateAttachment(p_objEmail.GetRelatedFilename(i), p_objEmail.GetRelatedData(i), p_objEmail.GetRelatedContentID(i), true, l_objMail.Attachments.Count));
                }
                for (int i = 0; i < p_objEmail.NumAttachedMessages; i++)
                {
                    Chilkat.Email l_objEmbedded = p_objEmail.GetAttachedMessage(i);
                    Mail l_objEmbeddedMail;
                    if (GetEmbededMailPropertiesUsingChilkat(l_objEmbedded, out l_objEmbeddedMail, MakeAttachmentID("EmbededAttachment", i.ToString()), p_strFolderPath, p_strTempPath))
                    {
                        l_objEmbeddedMail.EmbededFileName = l_lstMessageNames[i] ?? RemoveInvalidCharsFromFileName(l_objEmbeddedMail.Subject + ".eml");
                        SysMessagingItems.Attachment l_objAttachment = GetAttachmentInfoFromEmbededMail(ref l_objEmbeddedMail);
                        l_objAttachment.AttachmentNo = l_objMail.Attachments.Count;
                        l_objAttachment.EmbeddedMessage = l_objEmbeddedMail;
                        l_objMail.Attachments.Add(l_objAttachment);
                    }
                    l_objEmbedded.Dispose();
                }
                l_objMail.MD5 = GetMD5Value(l_objMail);
                p_objMail = l_objMail;
            }
            catch (Exception ex)
            {
                m_objLogFile.Error(CLASS_NAME + " ===> GetEmbededMailPropertiesUsingChilkat ", ex);
            }
            return p_objMail != null;
        }

        /// <summary>
        /// An attachment with its data, named after its file.
        /// </summary>
        private SysMessagingItems.Attachment CreateAttachment(string p_strFileName, byte[] p_bytData, string p_strContentID, bool p_bHidden, int p_iIndex)
        {
            SysMessagingItems.Attachment l_objAttachment = new SysMessagingItems.Attachment();
            l_objAttachment.AttachmentNo = p_iIndex;
            l_objAttachment.FileName = l_objAttachment.DisplayName = p_strFileName;
            l_objAttachment.Extension = Path.GetExtension(p_strFileName ?? string.Empty);
            l_objAttachment.AsArray = p_bytData;
            l_objAttachment.FileSize = p_bytData.Length;
            l_objAttachment.ContentID = p_strContentID;
            l_objAttachment.Hidden = p_bHidden;
            l_objAttachment.Attachment_ID = new AttachmentID();
            l_objAttachment.Attachment_ID.m_strAttachmentID = MakeAttachmentID("Attachment", p_iIndex.ToString());
            return l_objAttachment;
        }

        /// <summary>
        /// Makes a Mail of a message attached to the mail being read (MailBee), in the folder of its parent.
        /// </summary>
        /// <param name="p_strAttachmentID">the mail id of the new Mail (the attachment it came from)</param>
        /// <param name="p_bReadData">false to leave the data of its attachments unread</param>
        private bool GetEmbededMailProperties(MailBee.Mime.MailMessage p_objEmbedMail, out Mail p_objMail, string p_strAttachmentID, string p_strFolderPath, string p_strTempPath, MailID p_objParentMailID, bool p_bReadData)
        {
            p_objMail = null;
            Mail l_objParentMail = m_objMail;
            Action<SysMessagingItems.Attachment> l_fnFound = m_fnAttachmentFound;
            try
            {
                m_fnAttachmentFound = null; // the attachments of the embedded mail are not the parent's
                m_objMail = new Mail();
                m_objMail.m_objMailID = new MailID();
                m_objMail.m_objMailID.m_objFolderID = p_objParentMailID == null ? null : p_objParentMailID.m_objFolderID;
                m_objMail.m_objMailID.m_strMailID = p_strAttachmentID;
                AttachFilterOptions l_oAttachmentFilter = new AttachFilterOptions();
                l_oAttachmentFilter.ExcludeAll = !p_bReadData;
                CreateSysMailUsingMailBee(p_strFolderPath, p_strTempPath, l_oAttachmentFilter, p_objEmbedMail);
                p_objMail = m_objMail;
            }
            catch (Exception ex)
            {
                m_objLogFile.Error(CLASS_NAME + " ===> GetEmbededMailProperties ", ex);
            }
            finally
            {
                m_objMail = l_objParentMail;
                m_fnAttachmentFound = l_fnFound;
            }
            return p_objMail != null;
        }

        /// <summary>
        /// The attachment that carries an embedded mail: its id, file name and size.
        /// </summary>
        private SysMessagingItems.Attachment GetAttachmentInfoFromEmbededMail(ref Mail p_objMail)
        {
            SysMessagingItems.Attachment l_objAttachment = new SysMessagingItems.Attachment();
            l_objAttachment.Attachment_ID = p_objMail.Attachment_ID;
            l_objAttachment.FileName = l_objAttachment.DisplayName = p_objMail.EmbededFileName;
            l_objAttachment.Extension = Path.GetExtension(p_objMail.EmbededFileName ?? string.Empty);
            l_objAttachment.FileSize = p_objMail.Size;
            l_objAttachment.CreationTime = p_objMail.CreationTime;
            l_objAttachment.IsEmbeded = true;
            return l_objAttachment;
        }

        /// <summary>
        /// The id of an attachment from a kind and its number.
        /// </summary>
        private string MakeAttachmentID(string p_strPrefix, string p_strIndex)
        {
            return p_strPrefix + "_" + p_strIndex;
        }

        /// <summary>
        /// Whether the data of an attachment is read: not when the filter excludes all, nor when it excludes specific
        /// extensions and names this one.
        /// </summary>
        /// <param name="p_strExtension">extension of the attachment (".pdf"), or null</param>
        private void IsReadAttachMentData(string p_strExtension, ref bool p_bReadData, AttachFilterOptions p_oAttachmentFilter)
        {
            p_bReadData = true;
            if (p_oAttachmentFilter == null)
                return;
            if (p_oAttachmentFilter.ExcludeAll)
                p_bReadData = false;
            else if (p_oAttachmentFilter.ExcludeSpecific && !string.IsNullOrEmpty(p_strExtension) && p_oAttachmentFilter.SpecificExtensions != null)
                p_bReadData = !p_oAttachmentFilter.SpecificExtensions.Any(p_strExt => p_strExt.TrimStart('.').Equals(p_strExtension.TrimStart('.'), StringComparison.OrdinalIgnoreCase));
        }

        /// <summary>
        /// The date of a message that has neither Date nor Received: from Resent-Date, Delivery-Date or
        /// X-OriginalArrivalTime; DateTime.MinValue when none can be read.
        /// </summary>
        private DateTime GetSenderDate(MailBee.Mime.MailMessage p_objMail)
        {
            DateTime l_dtSent = DateTime.MinValue;
            try
            {
                foreach (string l_strHeader in new string[] { "Resent-Date", "Delivery-Date", "X-OriginalArrivalTime" })
                {
                    string l_strDate = p_objMail.Headers[l_strHeader];
                    if (!string.IsNullOrEmpty(l_strDate) && DateTime.TryParse(l_strDate.Split('(')[0].Trim(), CultureInfo.InvariantCulture, DateTimeStyles.None, out l_dtSent))
                        break;
                }
            }
            catch (Exception ex)
            {
                m_objLogFile.Error(CLASS_NAME + " ===> GetSenderDate ", ex);
            }
            return l_dtSent;
        }

        /// <summary>
        /// Replaces the characters a file name may not hold (and spaces) with '_'; null when the text is null.
        /// </summary>
        public static string removeInvalidChar(string strString)
        {
            try
            {
                if (strString.Contains("/"))
                {
                    strString = strString.Replace("/", "_");
                }
                if (strString.Contains("//"))
                {
                    strString = strString.Replace("//", "_");
                }
                if (strString.Contains("*"))
                {
                    strString = strString.Replace("*", "_");
                }
                if (strString.Contains("?"))
                {
                    strString = strString.Replace("?", "_");
                }
                if (strString.Contains("\""))
                {
                    strString = strString.Replace("\"", "_");
                }
                if (strString.Contains("<"))
                {
                    strString = strString.Replace("<", "_");
                }
                if (strString.Contains(">"))
                {
                    strString = strString.Replace(">", "_");
                }
                if (strString.Contains("|"))
                {
                    strString = strString.Replace("|", "_");
                }
                if (strString.Contains(" "))
                {
                    strString = strString.Replace(" ", "_");
                }
                return strString;
            }
            catch (Exception ex)
            {
                LogManager.GetLogger(CLASS_NAME).Error(CLASS_NAME + " ===> removeInvalidChar ", ex);
            }
            return null;
        }

        /// <summary>
        /// Replaces the characters the file system refuses in a file name with '_' and cuts it to 240 characters.
        /// </summary>
        public static String RemoveInvalidCharsFromFileName(String filename)
        {
            string sanitisedNamePart = filename;
            foreach (char invalidFileNameChar in Path.GetInvalidFileNameChars())
            {
                sanitisedNamePart = sanitisedNamePart.Replace(invalidFileNameChar, '_');
            }
            if (sanitisedNamePart.Length > 240)
            {
                sanitisedNamePart = sanitisedNamePart.Substring(0, 240);
            }
            return sanitisedNamePart;
        }

        /// <summary>
        /// The MD5 (hex) of the fields that identify a mail: Message-ID, subject, sender, To, CC, sent time and the
        /// number of attachments.
        /// </summary>
        public string GetMD5Value(Mail p_objMail)
        {
            StringBuilder l_objHash = new StringBuilder();
            try
            {
                string l_strKey = string.Join("|", p_objMail.InternetMessageID, p_objMail.Subject, p_objMail.SenderEmailAddress, p_objMail.To, p_objMail.CC,
                    p_objMail.SentOn.ToString("yyyyMMddHHmmss"), p_objMail.Attachments == null ? 0 : p_objMail.Attachments.Count);
                using (MD5 l_objMD5 = MD5.Create())
                {
                    foreach (byte l_byte in l_objMD5.ComputeHash(Encoding.UTF8.GetBytes(l_strKey)))
                        l_objHash.Append(l_byte.ToString("x2"));
                }
            }
            catch (Exception ex)
            {
                m_objLogFile.Error(CLASS_NAME + " ===> GetMD5Value ", ex);
            }
            return l_objHash.ToString();
        }
    }

    /// <summary>
    /// How the pictures of an RTF body are written when it is turned into HTML.
    /// </summary>
    public class ProgramSettings
    {
        /// <summary>Pattern of image file names: {0} number, {1} extension.</summary>
        public string ImageFileNamePattern = "image{0}{1}";

        /// <summary>Format the pictures are written in.</summary>
        public System.Drawing.Imaging.ImageFormat ImageFormat = System.Drawing.Imaging.ImageFormat.Png;
    }
}
