/*
 * Reads one mail file into the shared mail objects. For EML files, MailHeaderPropertiesMapping
 * loads the file with MailBee. If the file has a usable header, CreateSysMailUsingMailBee fills
 * the instance's m_objMail with dates, addresses, bodies, charset, importance and attachments,
 * including parsed messages sent as attachments. Otherwise the file is handed to the Chilkat
 * reader. For MSG files, MailHeaderPropertyMapping_MSG opens the file with Aspose, and
 * setMailProperty fills a caller-supplied mail, recursing into attached MSG files. Attachment
 * bytes pass through files in the temp folder, and IsInlineAttachment and
 * GetAttachmentFileNameOnly decide hiding and temp names.
 */
using System;
using System.IO;
using System.Collections;
using Chilkat;
using MailBee.Mime;
using System.Diagnostics;
using log4net;
using System.Text;
using Aspose.Email.Outlook;
using System.Runtime.CompilerServices;
using TORTEZA.MailExaminerCommon;


namespace TORTEZA.MessagingHelper
{
    /// <summary>
    /// MailManipulator, This class contains methods for extracting the information from Mail(EML) files in the storage
    /// </summary>
    public partial class MailManipulator
    {
        /// <summary>
        /// MAPI property tags that setMailProperty and IsInlineAttachment read from attachments.
        /// Where an A and a W variant exist, the code checks both, so either one present on an
        /// attachment counts.
        /// </summary>
        private const long AttachContentIdW = 0x3712001F;
        private const long AttachContentLocationA = 0x3713001E;
        private const long AttachContentLocationW = 0x3713001F;
        private const long AttachContentDispositionA = 0x3716001E;
        private const long AttachContentDispositionW = 0x3716001F;
        /// <summary>
        /// Attach-method value that IsInlineAttachment compares against PR_ATTACH_METHOD to treat
        /// an attachment of an RTF-bodied message as inline.
        /// </summary>
        private const long AttachMethodOle = 6;

        /// <summary>
        /// This method has responsiblity for Extraction Mail Header and Other Properties of respective Mail Items(EML)
        /// [Which includes Header Properties and Other Properties Such As BCC,CC,To,Attachment Info,Body (Plain,HTml,RTF),Inernete Header etc] Using MailBee Library
        /// </summary>
        /// <param name="p_strEMLFilePath">EML File Path as string</param>
        /// <returns>false if the path is empty, the result of the Chilkat reading if MailBee finds no usable header, otherwise true</returns>
        [MethodImpl(MethodImplOptions.NoInlining)] // For Checkmarks Sonar
        public bool MailHeaderPropertiesMapping(string p_strEMLFilePath, string p_strFolderPath, string p_strTempPath, AttachFilterOptions p_oAttachmentFilter)
        {
            // Kept outside the try so that the block after the catch can dispose whatever was
            // loaded, even when loading or mapping threw partway.
            MailMessage mailMessage = null;    
            // An empty path returns false. A missing file, or an exception caught below, still
            // falls through to return true, so callers cannot tell those cases apart from success
            // by the result.
            if (string.IsNullOrEmpty(p_strEMLFilePath))      
                return false;
            
            if (File.Exists(p_strEMLFilePath))
            {
                try
                {
                    mailMessage = new MailMessage();
                    // The path is stored on m_objMail before mapping, because the charset fallback
                    // in CreateSysMailUsingMailBee re-reads the raw file from m_strEMLFilePath.
                    mailMessage.LoadMessage(p_strEMLFilePath);
                    if (m_objMail != null)
                    {
                        m_objMail.m_strEMLFilePath = p_strEMLFilePath;
                    }

                    // MailBee is used only when the message has a Message-ID or a raw header, and
                    // also has at least one To recipient or a non-empty From. For example, a file
                    // with headers but with neither To nor From goes to Chilkat, and so does a
                    // file with a From but no Message-ID and no raw header.
                    if (! (string.IsNullOrEmpty(mailMessage.MessageID) && string.IsNullOrEmpty(mailMessage.RawHeader)) && !((mailMessage.To == null || mailMessage.To.Count == 0) && (mailMessage.From == null || string.IsNullOrEmpty(mailMessage.From.AsString))))
                    {
                        CreateSysMailUsingMailBee(p_strFolderPath, p_strTempPath, p_oAttachmentFilter, mailMessage);
                    }
                    else
                    {
                        // The Chilkat fallback's result becomes this method's result, and this
                        // return leaves before the dispose step below.
                        return MailHeaderPropertiesMappingUsingChilkat(p_strEMLFilePath, p_strFolderPath, p_strTempPath);
                    }
                }
                catch (Exception objException)
                {
                    // A failure is logged and swallowed, so the method still returns true
                    // afterwards.
                    m_objLogFile.Error(objException.Message + "\n" + objException.StackTrace);
                }

                if(mailMessage!=null)                    
                    mailMessage.Dispose();

                mailMessage = null;
            }
            else
            {
                m_objLogFile.Info("File does not Exists.");
            }
            // Reached after a MailBee mapping, after a caught exception, or when the file is
            // missing.
            return true;
        }
      
       
        /// <summary>
        /// This method reads message file in a .msg format using Aspose library  
        /// </summary>
        /// <param name="p_strMsgFilePath">.msg file path</param>
        /// <param name="p_strFolderPath">path of the folder where .msg exists</param>
        /// <param name="p_strTempPath"></param>
        [MethodImpl(MethodImplOptions.NoInlining)] // For Checkmarks Sonar
        public bool MailHeaderPropertyMapping_MSG(string p_strMsgFilePath, string p_strFolderPath, string p_strTempPath, AttachFilterOptions p_oAttachmentFilter, ref SysMessagingItems.Mail pMail)
        {
            // Stays false unless mapping completes without an exception reaching the outer catch.
            bool returnvalue = false;
            MapiMessage asposeMailObj = null;
            try
            {
                // Paths longer than 259 characters are first copied to a GUID-named file in the
                // temp folder, and that shorter copy is what Aspose opens.
                if(p_strMsgFilePath.Length>259)
                {
                    try
                    {
                        // TrimEnd then adding a backslash gives exactly one separator, whether or
                        // not the temp path ended with one.
                        string strMessageFilePath = p_strTempPath.TrimEnd('\\') + "\\" + Guid.NewGuid().ToString() + ".msg";
                        File.Copy(p_strMsgFilePath, strMessageFilePath);
                        asposeMailObj = MapiMessage.FromFile(strMessageFilePath);
                    }
                    catch (Exception objException)
                    {
                        // If the copy or the load fails, the error is logged here and
                        // asposeMailObj stays null when passed to setMailProperty.
                        m_objLogFile.Error(objException.Message + "\n" + objException.StackTrace);
                    }
                }
                else
                    asposeMailObj = MapiMessage.FromFile(p_strMsgFilePath);                

                // pMail is passed by ref so that setMailProperty can create it when the caller
                // passed null, and the caller sees that new object.
                setMailProperty(asposeMailObj, p_strFolderPath, p_strTempPath, p_oAttachmentFilter, ref pMail);
                // setMailProperty catches its own errors, so reaching this line means only that no
                // exception escaped it.
                returnvalue = true;
            }
            catch (Exception objException)
            {
                m_objLogFile.Error(objException.Message + "\n" + objException.StackTrace);
                returnvalue = false;
            }
            return returnvalue;
        }
        
        /// <summary>
        /// Helper method for MailHeaderPropertyMapping_MSG
        /// </summary>
        /// <param name="p_asposeMailObj">MapiMessage format of the message file</param>
        /// <param name="p_strFolderPath">path of the folder where .msg exists</param>
        /// <param name="p_strTempPath"></param>
        [MethodImpl(MethodImplOptions.NoInlining)] // For Checkmarks Sonar
        private void setMailProperty(MapiMessage p_asposeMailObj, string p_strFolderPath, string p_strTempPath, AttachFilterOptions p_oAttachmentFilter, ref SysMessagingItems.Mail pMail)
        {
            // Declared outside the attachment loop and replaced with a fresh object for each
            // attachment.
            SysMessagingItems.Attachment objAttachment = null;

            try
            {
                // An existing mail object is filled in place. One is created only when the caller
                // passed none, as the recursive call for embedded .msg files does not do.
                if (pMail == null)
                {
                    pMail = new SysMessagingItems.Mail();
                }
                pMail.FolderPath = p_strFolderPath;

                // Each group of properties has its own try, so one unreadable property is logged
                // and does not stop the groups after it.
                try
                {
                 pMail.Subject = p_asposeMailObj.Subject;
                 pMail.ConversationTopic = p_asposeMailObj.ConversationTopic;
                  
                }
                catch (Exception objException)
                {
                    m_objLogFile.Error(" setMailProperty " + objException.Message + "\n" + objException.StackTrace);
                }

               
                try
                { 
                    // A year of 1 means the time was unset. Each date falls back to the other: a
                    // message with only a delivery time gets that time as both SentOn and
                    // ReceivedDateTime.
                    pMail.SentOn = p_asposeMailObj.ClientSubmitTime.ToLocalTime();
                    pMail.ReceivedDateTime = p_asposeMailObj.DeliveryTime.ToLocalTime();
                    //3.0.0.14 start -- added to check if sent date was less or not
                    if (pMail.ReceivedDateTime.Year == 1)
                        pMail.ReceivedDateTime = p_asposeMailObj.ClientSubmitTime.ToLocalTime();
                    // This check runs after ReceivedDateTime may already have been replaced, but
                    // it reads DeliveryTime straight from the message, not the replaced value.
                    if (pMail.SentOn.Year == 1)
                        pMail.SentOn = p_asposeMailObj.DeliveryTime.ToLocalTime();	
                    //3.0.0.14 end
                   
                }
                catch (Exception objException)
                {
                    m_objLogFile.Error(" setMailProperty " + objException.Message + "\n" + objException.StackTrace);
                }
            
                
                try
                {                    
                    // Stores the numeric value of the Aspose body type. Only the one body field
                    // that matches this type is filled below, and the other two are left as they
                    // were.
                    pMail.BodyFormat = Convert.ToInt32(p_asposeMailObj.BodyType);

                    if (p_asposeMailObj.BodyType == BodyContentType.PlainText)
                        pMail.Body = p_asposeMailObj.Body;                   
                    
                    if (p_asposeMailObj.BodyType == BodyContentType.Html)
                        pMail.HTMLBody = p_asposeMailObj.BodyHtml;                    
                    
                    if (p_asposeMailObj.BodyType == BodyContentType.Rtf)
                        pMail.RTFBody = p_asposeMailObj.BodyRtf;
                }
                catch (Exception objException)
                {
                    m_objLogFile.Error(" setMailProperty " + objException.Message + "\n" + objException.StackTrace);
                }

                try
                {
                    // These are the display strings of the recipients, not address lists.
                    pMail.To = p_asposeMailObj.DisplayTo;
                    pMail.CC = p_asposeMailObj.DisplayCc;                    
                    pMail.BCC = p_asposeMailObj.DisplayBcc;                    
                }
                catch (Exception objException)
                {
                    m_objLogFile.Error(" setMailProperty " + objException.Message + "\n" + objException.StackTrace);
                }
                
                try
                {
                    pMail.SenderEmailAddress = p_asposeMailObj.SenderEmailAddress;                    
                    pMail.SenderName = p_asposeMailObj.SenderName;
                    pMail.SenderEmailType = p_asposeMailObj.SenderAddressType;
                }
                catch (Exception objException)
                {
                    m_objLogFile.Error(" setMailProperty " + objException.Message + "\n" + objException.StackTrace);
                }

                // The count is taken from the Aspose collection, so it includes attachments that
                // the loop below fails to add.
                pMail.AttachmentCount = p_asposeMailObj.Attachments.Count;

                if (p_asposeMailObj.Attachments != null)
                {
                    // iIndex increases only after an attachment is added. If the second of three
                    // attachments throws, the two that are kept get IDs 0 and 1.
                    int iIndex = 0;
                    pMail.Attachments = new ArrayList();
                    MapiAttachmentCollection objAttachmentColl = p_asposeMailObj.Attachments;

                    //Instance at higher Level to Closed and Dispose
                    Chilkat.Email emailObject = null;
                    SysMessagingItems.Mail objEmbeddedMail = null;

                    // Each attachment is handled inside its own try, so a failing one is logged
                    // and skipped and the loop goes on.
                    foreach (MapiAttachment item in objAttachmentColl)
                    {
                        try
                        {
                            objAttachment = new SysMessagingItems.Attachment();

                            try
                            {
                                // The long file name is preferred, and the short name is used only
                                // when the long one is empty.
                                if (!string.IsNullOrEmpty(item.LongFileName))
                                    objAttachment.FileName = item.LongFileName;
                                else if (!string.IsNullOrEmpty(item.FileName))
                                    objAttachment.FileName = item.FileName;                                

                                if (!string.IsNullOrEmpty(item.DisplayName))
                                    objAttachment.DisplayName = item.DisplayName;
                            }
                            catch (Exception objException)
                            {
                                m_objLogFile.Error(" setMailProperty " + objException.Message + "\n" + objException.StackTrace);
                            }

                            try
                            {                                
                                // The extension Aspose reports wins. Otherwise it is taken from
                                // the chosen file name, so "report.eml" gives ".eml".
                                if (string.IsNullOrEmpty(item.Extension))
                                {
                                    if (!string.IsNullOrEmpty(objAttachment.FileName))
                                    {
                                        objAttachment.Extension = System.IO.Path.GetExtension(objAttachment.FileName);
                                    }
                                }
                                else
                                {
                                    objAttachment.Extension = item.Extension;
                                }
                            }
                            catch (Exception objException)
                            {
                                m_objLogFile.Error(" setMailProperty " + objException.Message + "\n" + objException.StackTrace);
                            }


                            // The comparison is case-insensitive through ToLower, so ".EML" and
                            // ".Msg" also take the message branch.
                            if (!string.IsNullOrEmpty(objAttachment.Extension) && (objAttachment.Extension.ToLower().Equals(".eml") || objAttachment.Extension.ToLower().Equals(".msg")))
                            {
                                //Email Attachment, Read EML
                                try
                                {
                                    // Attached messages are marked hidden and embedded.
                                    objAttachment.Hidden = true;
                                    objAttachment.IsEmbeded = true;
                                    objAttachment.FileNameLong = item.LongFileName;
                                    // The attachment ID reuses the parent mail's reader, mailbox,
                                    // folder and mail IDs, plus the running index.
                                    objAttachment.Attachment_ID = new SysMessagingItems.AttachmentID(pMail.m_objMail_ID.m_objFolderID.m_objMailboxId.m_strReaderID,
                                                                                                pMail.m_objMail_ID.m_objFolderID.m_objMailboxId.m_strMailboxID,
                                                                                                pMail.m_objMail_ID.m_objFolderID.m_strFolderID,
                                                                                                pMail.m_objMail_ID.m_strMailID,
                                                                                                iIndex.ToString());
                                    // The temp name comes from the short FileName with any
                                    // directory or drive part removed, so the save cannot point
                                    // outside the temp folder.
                                    objAttachment.Attachment_Path = System.IO.Path.Combine(p_strTempPath, GetAttachmentFileNameOnly(item.FileName));
                                    item.Save(objAttachment.Attachment_Path);
                                    // The size is measured from the saved file, so it is known
                                    // even when the embedded message is not parsed.
                                    objAttachment.FileSize = (int)new FileInfo(objAttachment.Attachment_Path).Length;

                                    // With ExcludeAll the attachment is still saved and sized, but
                                    // its embedded message is not read.
                                    if (p_oAttachmentFilter != null && p_oAttachmentFilter.ExcludeAll)
                                    {
                                        objAttachment.EmbeddedMessage = null;
                                    }
                                    else if (objAttachment.Extension.ToLower().Equals(".eml"))
                                    {
                                        emailObject = new Chilkat.Email();
                                        objEmbeddedMail = new SysMessagingItems.Mail();
                                        // The embedded .eml is parsed with Chilkat from the temp
                                        // file saved above.
                                        emailObject.LoadEml(objAttachment.Attachment_Path);
                                        objEmbeddedMail.m_objMailID = new SysMessagingItems.MailID(pMail.m_objMail_ID.m_objFolderID.m_objMailboxId.m_strReaderID,
                                                                                            pMail.m_objMail_ID.m_objFolderID.m_objMailboxId.m_strMailboxID,
                                                                                            pMail.m_objMail_ID.m_objFolderID.m_strFolderID,
                                                                                            Guid.NewGuid().ToString());
                                        // The mail comes back through the out parameter and is
                                        // attached as the embedded message.
                                        GetEmbededMailPropertiesUsingChilkat(emailObject, out objEmbeddedMail, null, p_strFolderPath, p_strTempPath);
                                        objAttachment.EmbeddedMessage = objEmbeddedMail;
                                        // The Chilkat object is disposed right after use and
                                        // nulled, so the next attachment starts clean.
                                        emailObject.Dispose();
                                        emailObject = null;
                                        objEmbeddedMail = null;
                                    }
                                    else if (objAttachment.Extension.ToLower().Equals(".msg"))
                                    {
                                        SysMessagingItems.Mail objMailItem = null;
                                        try
                                        {
                                            objMailItem = new SysMessagingItems.Mail();
                                            objMailItem.m_objMailID = new SysMessagingItems.MailID(pMail.m_objMail_ID.m_objFolderID.m_objMailboxId.m_strReaderID,
                                                                                                pMail.m_objMail_ID.m_objFolderID.m_objMailboxId.m_strMailboxID,
                                                                                                pMail.m_objMail_ID.m_objFolderID.m_strFolderID,
                                                                                                Guid.NewGuid().ToString());
                                            // This recursive call opens the saved .msg from the
                                            // temp folder and fills objMailItem, including its own
                                            // attachments. The recursion goes as deep as the
                                            // messages are nested.
                                            MailHeaderPropertyMapping_MSG(objAttachment.Attachment_Path, p_strFolderPath, p_strTempPath, p_oAttachmentFilter, ref objMailItem);
                                            objAttachment.EmbeddedMessage = objMailItem;
                                        }
                                        catch (Exception objException)
                                        {
                                            m_objLogFile.Error(" setMailProperty " + objException.Message + "\n" + objException.StackTrace);
                                        }
                                    }
                                }
                                catch (Exception objException)
                                {
                                    m_objLogFile.Error(" setMailProperty " + objException.Message + "\n" + objException.StackTrace);
                                }
                            }
                            else
                            {
                                //Normal Attachment, Read Raw Data
                                objAttachment.AsArray = item.BinaryData;
                                // For ordinary attachments the bytes come straight from Aspose.
                                // The file is saved only so that its size can be measured.
                                objAttachment.FileNameLong = item.LongFileName;
                                objAttachment.Attachment_ID = new SysMessagingItems.AttachmentID(pMail.m_objMail_ID.m_objFolderID.m_objMailboxId.m_strReaderID,
                                                                                            pMail.m_objMail_ID.m_objFolderID.m_objMailboxId.m_strMailboxID,
                                                                                            pMail.m_objMail_ID.m_objFolderID.m_strFolderID,
                                                                                            pMail.m_objMail_ID.m_strMailID,
                                                                                            iIndex.ToString());
                                objAttachment.Attachment_Path = System.IO.Path.Combine(p_strTempPath, GetAttachmentFileNameOnly(item.FileName));
                                item.Save(objAttachment.Attachment_Path);
                                
                                // IsInlineAttachment can throw for an unknown body type. That
                                // exception lands in the per-attachment catch, and the attachment
                                // is then not added.
                                if (IsInlineAttachment(item, p_asposeMailObj.BodyType))
                                {
                                    objAttachment.Hidden = true;
                                    // Inline attachments also keep their content ID, read through
                                    // the W tag.
                                    objAttachment.ContentID = item.GetPropertyString(AttachContentIdW);
                                }

                                objAttachment.FileSize = (int)new FileInfo(objAttachment.Attachment_Path).Length;
                            }

                            // Added before the temp file is deleted. Attachment_Path still holds
                            // the temp path after the file itself is gone.
                            pMail.Attachments.Add(objAttachment);
                            iIndex++;

                            // Cleans up the temp copy for both branches, because the needed data
                            // is already held in AsArray, FileSize or EmbeddedMessage.
                            if (File.Exists(objAttachment.Attachment_Path))
                            {
                                File.Delete(objAttachment.Attachment_Path);
                            }
                        }
                        catch (Exception objException)
                        {
                            m_objLogFile.Error(" setMailProperty " + objException.Message + "\n" + objException.StackTrace);
                        }
                    }                    
                }
                                
                try
                {
                    // The message class is set to Standard for every MSG read here.
                    pMail.InternetMessageID = p_asposeMailObj.InternetMessageId;
                    pMail.m_objIPMClassType = SysMessagingItems.IPMClassType.Standard;
                    // When the MSG has no Internet message ID, the Message-ID header is used
                    // instead. Convert.ToString turns a missing header value into an empty string.
                    pMail.TransportMessageHeader = p_asposeMailObj.TransportMessageHeaders;
                    //3.0.0.15: MSG files dont have internetid property hence take it from the headers
                    if (string.IsNullOrEmpty(pMail.InternetMessageID))
                        pMail.InternetMessageID = Convert.ToString(p_asposeMailObj.Headers["Message-ID"]);
                }
                catch (Exception objException)
                {
                    m_objLogFile.Error(" setMailProperty " + objException.Message + "\n" + objException.StackTrace);
                }
            }
            catch (Exception objException)
            {
                m_objLogFile.Error(" setMailProperty " + objException.Message + "\n" + objException.StackTrace);
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)] // For Checkmarks Sonar
        private bool IsInlineAttachment(MapiAttachment att, BodyContentType messageBodyType)
        {
            // Plain-text bodies never have inline attachments. HTML bodies rely on attach flags,
            // content ID, content location and disposition. RTF bodies rely on the attach method.
            // Any other body type throws.
            switch (messageBodyType)
            {
                case BodyContentType.PlainText:
                    return false;
                case BodyContentType.Html:
                    // Only when an attach flag of 4 or of 1 is set does the content ID or location
                    // decide the result directly. For example, flags of 5 with only a W content
                    // location give true, while flags of 2 go on to the disposition check.
                    if (att.Properties.Contains(MapiPropertyTag.PR_ATTACH_FLAGS))
                    {
                        var attPrFlags = att.GetPropertyLong(MapiPropertyTag.PR_ATTACH_FLAGS);
                        if (attPrFlags.HasValue &&
                            ((attPrFlags & 4) == 4 || (attPrFlags & 1) ==1))
                        {
                            if (att.Properties.Contains(MapiPropertyTag.PR_ATTACH_CONTENT_ID) || att.Properties.Contains(MapiPropertyTag.PR_ATTACH_CONTENT_ID_W))
                                return true;

                            if (att.Properties.Contains(MapiPropertyTag.PR_ATTACH_CONTENT_ID) || att.Properties.Contains(MapiPropertyTag.PR_ATTACH_CONTENT_ID_W))
                                return true;

                            // With a qualifying flag but no content ID, the result depends only on
                            // whether either content-location tag exists. The disposition check is
                            // not reached.
                            return att.Properties.Contains(AttachContentLocationA) || att.Properties.Contains(AttachContentLocationW);
                        }
                        // else - fall through to the other checks below.
                    }

                    // The disposition must equal "inline" exactly, case-sensitively, in either the
                    // W or the A tag. "Inline" with a capital letter is not matched.
                    if (att.Properties.Contains(AttachContentDispositionW) && att.GetPropertyString(AttachContentDispositionW) == "inline" ||
                        att.Properties.Contains(AttachContentDispositionA) && att.GetPropertyString(AttachContentDispositionA) == "inline")   
                    {
                        return true;
                    }
                    break;
                case BodyContentType.Rtf:
                    // An RTF attachment without an attach-method property falls to the final
                    // false.
                    if (att.Properties.Contains(MapiPropertyTag.PR_ATTACH_METHOD))
                    {
                        // In RTF bodies inline attachments are stored with the OLE attach method
                        var method = att.GetPropertyLong(MapiPropertyTag.PR_ATTACH_METHOD);
                        return method == AttachMethodOle;
                    }
                    break;
                default:
                    throw new ArgumentOutOfRangeException();
            }

            return false;
        }

        /// <summary>
        /// Cuts the name after its last backslash, slash or colon. For example, "C:\dir\a.txt"
        /// gives "a.txt" and "x:y" gives "y". Null or empty input is returned unchanged.
        /// </summary>
        private static string GetAttachmentFileNameOnly(string p_strFileName)
        {
            if (string.IsNullOrEmpty(p_strFileName))
                return p_strFileName;
            int iSeparator = p_strFileName.LastIndexOfAny(new char[] { '\\', '/', ':' });
            string strName = iSeparator >= 0 ? p_strFileName.Substring(iSeparator + 1) : p_strFileName;
            // A bare "." or "..", such as from "docs\..", becomes empty. Callers treat an empty
            // name as a reason not to save the file.
            return (strName == "." || strName == "..") ? string.Empty : strName;
        }

        /// <summary>
        /// This method reads the Mail Item And Store the Extracted infomation into object  using MailBee Library.
        ///
        /// </summary>
        /// <param name="f_objMail">Mail(EML)  object</param>
        /// <param name="p_strFolderPath">path of the folder where .eml exists</param>
        /// <param name="p_strTempPath"></param>
        [MethodImpl(MethodImplOptions.NoInlining)] // For Checkmarks Sonar
        private void CreateSysMailUsingMailBee(string p_strFolderPath, string p_strTempPath, AttachFilterOptions p_oAttachmentFilter, MailMessage f_objMail)
        {
            // These temporaries are reset before each address block and used only for the Reply-To
            // join.
            string strToReplyAddress = string.Empty;
            string strAddress = string.Empty;
            System.Text.Encoding objCharacterSetEncoding = null;
            
            try
            {
                // Writes into the instance's m_objMail, so the caller must have set it up before
                // this runs.
                m_objMail.m_strFolderPath = p_strFolderPath;
                m_objMail.Size = f_objMail.Size;
                // When the Date header is missing, SentOn falls back to DateSent, then
                // DateReceived, then GetSenderDate. CreationTime and LastModificationTime copy
                // whatever SentOn ends up as.
                if (f_objMail.Date == DateTime.MinValue)
                {
                    if (f_objMail.DateSent != DateTime.MinValue)
                    {
                        m_objMail.SentOn = f_objMail.DateSent;
                    }
                    else if (f_objMail.DateReceived != DateTime.MinValue)
                    {
                        m_objMail.SentOn = f_objMail.DateReceived;
                    }

                    if (m_objMail.SentOn == DateTime.MinValue)
                    {
                        m_objMail.SentOn = GetSenderDate(f_objMail);
                    }

                    m_objMail.CreationTime = m_objMail.SentOn;
                    m_objMail.LastModificationTime = m_objMail.SentOn;
                }
                else
                {
                    m_objMail.CreationTime = f_objMail.Date;
                    m_objMail.SentOn = f_objMail.Date;
                    m_objMail.LastModificationTime = f_objMail.Date;
                }

                // The received time is always the same value as SentOn, because EML files read
                // here give no separate received date.
                m_objMail.ReceivedDateTime = m_objMail.SentOn;

                if (f_objMail.RawHeader != null)
                {
                    m_objMail.TransportMessageHeader = f_objMail.RawHeader;
                }
                if (f_objMail.MessageID != null)
                {
                    m_objMail.InternetMessageID = f_objMail.MessageID;
                }

                strAddress = strToReplyAddress = string.Empty;

                if (f_objMail.To != null)
                {
                    m_objMail.To = f_objMail.To.ToString();
                }
                strAddress = strToReplyAddress = string.Empty;

                if (f_objMail.Cc != null)
                {
                    m_objMail.CC = f_objMail.Cc.ToString();
                }
                strAddress = strToReplyAddress = string.Empty;

                if (f_objMail.Bcc != null)
                {
                    // When the Bcc list renders empty and has no entries, the value is taken from
                    // the header collection as the raw string.
                    if (!string.IsNullOrEmpty(f_objMail.Bcc.ToString()))
                    {
                        m_objMail.BCC = f_objMail.Bcc.ToString();
                    }
                    else
                    {
                        if(f_objMail.Bcc.Count==0)
                            m_objMail.BCC = f_objMail.Headers["Bcc "];
                    }
                }
                strAddress = strToReplyAddress = string.Empty;
                if (f_objMail.ReplyTo != null)
                {

                    // Non-empty addresses are joined, with ", " added after each one that is not
                    // last in the list. For example, "a@x" and "b@y" give "a@x, b@y".
                    for (int i = 0; i < f_objMail.ReplyTo.Count; i++)
                    {
                        strAddress = f_objMail.ReplyTo[i].Email;
                        if (!string.IsNullOrEmpty(strAddress))
                        {
                            strToReplyAddress += strAddress;
                            if (i + 1 < f_objMail.ReplyTo.Count)
                            {
                                strToReplyAddress += ", ";
                            }
                        }
                    }
                    m_objMail.ReplyTo = strToReplyAddress;

                }
                /*===============================================
				 * Part 1
				 ===============================================*/
                m_objMail.Body = f_objMail.BodyPlainText;
                // Both the plain and the HTML body are stored, whichever MailBee provides. The
                // HTML body is also the first place searched for a charset below.
                m_objMail.HTMLBody = f_objMail.BodyHtmlText;

                //Getting character set for current mail message
                if (!string.IsNullOrEmpty(f_objMail.Charset))
                {
                    try
                    {
                        // A charset name .NET does not recognise throws here, which sends control
                        // to the fallback search.
                        objCharacterSetEncoding = System.Text.Encoding.GetEncoding(f_objMail.Charset);
                        m_objMail.InternetCodepage = objCharacterSetEncoding.CodePage;
                    }
                    catch
                    {
                        objCharacterSetEncoding = null;
                        try
                        {
                            // The fallback looks for a charset in the HTML body first, then in the
                            // whole raw EML text, cleaned with removeInvalidChar.
                            string strBodyCharSet = getCharSet(m_objMail.HTMLBody);
                            if (string.IsNullOrEmpty(strBodyCharSet))  
                            {
                                if (File.Exists(m_objMail.m_strEMLFilePath))
                                {
                                    // This below statement does not open the file in exclusive mode if already opened
                                    string strFile = File.ReadAllText(m_objMail.m_strEMLFilePath);
                                    strBodyCharSet = getCharSet(strFile);
                                    strBodyCharSet = removeInvalidChar(strBodyCharSet); 
                                }
                            }

                            // If no charset was found, GetEncoding throws. The catch logs it and
                            // InternetCodepage keeps its earlier value.
                            objCharacterSetEncoding = System.Text.Encoding.GetEncoding(strBodyCharSet);
                            if (objCharacterSetEncoding != null)
                            {
                                m_objMail.InternetCodepage = objCharacterSetEncoding.CodePage;
                            }
                        }
                        catch (Exception objException)
                        {
                            m_objLogFile.Error(objException.Message + "\n" + objException.StackTrace);                   
                        }
                    }
                }

                if (f_objMail.From != null)
                {
                    // The sender's display name and address are stored separately.
                    m_objMail.SenderName = (f_objMail.From.DisplayName);
                    m_objMail.SenderEmailAddress = (f_objMail.From.Email);
                }
                /*===============================================
				 * Part 2
				 ===============================================*/
                m_objMail.Subject = f_objMail.Subject;
                /*===============================================
				 * Part 3: Important
				 ===============================================*/
                try
                {
                    /*
                     * The value of the Importance header may be "Low", "Normal", or "High".
                     */
                    if (f_objMail.Headers != null && !string.IsNullOrEmpty(f_objMail.Headers["Importance"]))
                    {
                        // Only the exact strings "Low", "High" and "Normal" are mapped. Any other
                        // Importance value leaves Importance as it was, and X-Priority is not
                        // consulted then.
                        switch (f_objMail.Headers["Importance"])
                        {
                            case "Low":
                                m_objMail.Importance = (int)MailExaminerCommon.MailImportance.Low; break;
                            case "High":
                                m_objMail.Importance = (int)MailExaminerCommon.MailImportance.High; break;
                            case "Normal":
                                m_objMail.Importance = (int)MailExaminerCommon.MailImportance.Normal; break;
                            default:
                                break;
                        }
                    }
                    else
                    /*
                     The value of the X-Priority header should be a number 
                     starting with 1 (most important) to 5 (least important) 
                     and optionally: 1(Highest),  2(High),  3(Normal),  4(Low),  and 5(Lowest).
                     */
                    {
                        // X-Priority is used only when there is no Importance header.
                        string strPriority = f_objMail.Headers["X-Priority"];
                        if (!string.IsNullOrEmpty(strPriority))
                        {
                            strPriority = strPriority.ToLower();
                            // Lowercasing and removing spaces turns "1 (Highest)" into
                            // "1(highest)", which matches the first case.
                            strPriority = (strPriority.ToLower()).Replace(" ", "");
                            switch (strPriority.ToLower())
                            {
                                case "1(highest)":
                                case "1":
                                case "highest":
                                    // Levels 1 and 2 map to High, 3 to Normal, and 4 and 5 to Low.
                                    // Any other text maps to Normal.
                                    m_objMail.Importance = (int)MailExaminerCommon.MailImportance.High; break;
                                case "2(high)":
                                case "2":
                                case "high":
                                    m_objMail.Importance = (int)MailExaminerCommon.MailImportance.High; break;
                                case "3(normal)":
                                case "3":
                                case "normal":
                                    m_objMail.Importance = (int)MailExaminerCommon.MailImportance.Normal; break;
                                case "4(low)":
                                case "4":
                                case "low":
                                    m_objMail.Importance = (int)MailExaminerCommon.MailImportance.Low; break;
                                case "5(lowest)":
                                case "5":
                                case "lowest":
                                    m_objMail.Importance = (int)MailExaminerCommon.MailImportance.Low; break;
                                default:
                                    m_objMail.Importance = (int)MailExaminerCommon.MailImportance.Normal; break;
                            }
                        }
                    }
                }
                catch (Exception)
                {
                }

                // A failure reading headers here is swallowed, leaving XMailer unset.
                try
                {
                    /*
                     When it's being sent, the X-MSMail-Priority header
                    value should contain a numeric value between 1 and 5 or a text label from the list
                        High 
                        Normal 
                        Low 
                    (unlike the MAPI value, which is always one of 
                    High,  Normal, or Low).
                    */
                    m_objMail.XMailer = f_objMail.Headers["X-Mailer"];
                }
                catch (Exception)
                {
                }

                /*===============================================
				 * Part 4
				 ===============================================*/

                SysMessagingItems.Attachment objAttachment = null;

                //Instance at higher Level to Closed and Dispose
                //Move to Out of Forloop to Used Many Time Instead of Creating Standalone Instance
                ArrayList arAttachment = new ArrayList();

                // Sets whether attachment bytes are read at all. Under ExcludeSpecific it is
                // recomputed for each attachment by extension. Otherwise the first answer holds
                // for every attachment.
                bool bReadAttachmentData = false;

                //Code Optimization : Only area of interest will be execute
                IsReadAttachMentData(null, ref bReadAttachmentData, p_oAttachmentFilter);

                // The loop index cnt is also the attachment number and part of the ID, so IDs
                // follow MailBee's attachment order.
                for (int cnt=0; cnt <f_objMail.Attachments.Count;cnt++)
                {
                    
                    try{                    
                        objAttachment = new SysMessagingItems.Attachment();

                        objAttachment.Attachment_ID = new SysMessagingItems.AttachmentID();
                        objAttachment.Attachment_ID.m_objItemID = this.m_objMail.m_objMailID;
                        objAttachment.Attachment_ID.m_objItemID.m_strGenericID = this.m_objMail.m_objMailID.m_strMailID;
                        // The ID string comes from MakeAttachmentID with the "Attachment" prefix
                        // and the index. Embedded messages use the "EmbededAttachment" prefix,
                        // which keeps the two kinds apart.
                        objAttachment.Attachment_ID.m_strAttachmentID = MakeAttachmentID("Attachment", cnt.ToString());
                    }
                    catch(Exception)
                    {
                    }
                    MailBee.Mime.Attachment anAttachment = f_objMail.Attachments[cnt];
                    if (anAttachment != null)
                    {
                        // if mail is just an attachment or attached as attachment
                        if(!anAttachment.IsMessageInside)
                        {                            
                            objAttachment.AttachmentNo = cnt;
                            objAttachment.FileName = anAttachment.Filename;
                            objAttachment.ContentID = anAttachment.ContentID;
                            // FileSize is MailBee's reported size, so it is set even when the
                            // bytes are not read.
                            objAttachment.FileSize = anAttachment.Size;

                            //This Set Display Name
                            objAttachment.DisplayName = objAttachment.FileName;

                            objAttachment.IsEmbeded = false;

                            // MailBee's inline flag alone decides whether the attachment is
                            // hidden.
                            if (anAttachment.IsInline)
                            {
                                objAttachment.Hidden = true;
                            }

                            //Set File Extension
                            try
                            {
                                if (!string.IsNullOrEmpty(objAttachment.FileName))
                                {
                                    objAttachment.Extension = Path.GetExtension(objAttachment.FileName);
                                }
                                else
                                {
                                    objAttachment.Extension = string.Empty;
                                }
                            }
                            catch (Exception ex)
                            {
                                m_objLogFile.Error(ex.Message + "\n" + ex.StackTrace);
                            }

                            //If Exclude isEnable then only Read attachment data
                            //Code Optimization : Only area of interest will be execute	
                            if (p_oAttachmentFilter != null && p_oAttachmentFilter.ExcludeSpecific)
                            {                                
                                IsReadAttachMentData(objAttachment.Extension, ref bReadAttachmentData, p_oAttachmentFilter);
                            }
                            //Code Optimization : Only area of interest will be execute
                            if (bReadAttachmentData && !string.IsNullOrEmpty(GetAttachmentFileNameOnly(anAttachment.Filename)))
                            {
                                // The attachment passes through a temp file to get its bytes. The
                                // delete after it is best-effort, and a failure is ignored.
                                string strAttachmentPath = p_strTempPath.TrimEnd('\\') + "\\" + GetAttachmentFileNameOnly(anAttachment.Filename);
                                anAttachment.Save(strAttachmentPath, false);
                                objAttachment.AsArray = File.ReadAllBytes(strAttachmentPath);

                                try
                                {
                                    File.Delete(strAttachmentPath);
                                }
                                catch
                                {
                                    //Do nothing
                                }
                            }

                            // Attachment_Path is a logical location under the mail's folder, not
                            // the temp file. Without a file name it is just the folder path.
                            if (string.IsNullOrEmpty(objAttachment.FileName))
                            {
                                objAttachment.Attachment_Path = p_strFolderPath;
                            }
                            else
                            {
                                objAttachment.Attachment_Path = p_strFolderPath + "\\" + objAttachment.FileName;
                            }

                            arAttachment.Add(objAttachment);

                            // The attachment-found callback, when set, is raised once per
                            // attachment, after it has been added to the list.
                            if (m_fnAttachmentFound != null)
                            {
                                m_fnAttachmentFound(objAttachment);  
                            }

                            objAttachment = null;
                        }
                        else
                        {
                            // emailed as attachment
                            string strGeneratedFileName = anAttachment.Filename;
                            string strAttachmentPath = string.Empty;

                            // The generated name is cleaned of invalid file-name characters. The
                            // temp save below uses the raw name, passed through
                            // GetAttachmentFileNameOnly instead.
                            strGeneratedFileName = RemoveInvalidCharsFromFileName(strGeneratedFileName);

                            // The message attachment is saved to temp only when it has a usable
                            // name, so that its raw bytes can be kept later. Without a name,
                            // strAttachmentPath stays empty.
                            if (!string.IsNullOrEmpty(GetAttachmentFileNameOnly(anAttachment.Filename)))
                            {
                                strAttachmentPath = p_strTempPath.TrimEnd('\\') + "\\" + GetAttachmentFileNameOnly(anAttachment.Filename);
                                anAttachment.Save(strAttachmentPath, false);
                            }

                            try
                            {
                                MailBee.Mime.MailMessage objEmbedMail = anAttachment.GetEncapsulatedMessage();
                                
                                // A nameless embedded message is named after its subject plus
                                // ".eml". For example, the subject "Q3 plan" gives "Q3 plan.eml",
                                // then cleaned.
                                if (string.IsNullOrEmpty(strGeneratedFileName) && !string.IsNullOrEmpty(objEmbedMail.Subject))
                                {
                                    strGeneratedFileName = objEmbedMail.Subject + ".eml";
                                    strGeneratedFileName = RemoveInvalidCharsFromFileName(strGeneratedFileName);
                                }
                                SysMessagingItems.Mail objEmbeddedMail = null;

                                //Code Optimization : Only area of interest will be execute
                                if (p_oAttachmentFilter != null && p_oAttachmentFilter.ExcludeSpecific)
                                {
                                    // Embedded messages are filtered as ".eml" whatever their file
                                    // name is.
                                    IsReadAttachMentData(".eml", ref bReadAttachmentData, p_oAttachmentFilter);
                                }
                                
                                // Nothing is added for this attachment unless
                                // GetEmbededMailProperties reports success. It receives the parent
                                // mail ID and the read-data flag.
                                if (GetEmbededMailProperties(objEmbedMail, out objEmbeddedMail,
                                                           MakeAttachmentID("EmbededAttachment", cnt.ToString()),
                                                           p_strFolderPath, p_strTempPath, m_objMail.m_objMailID, bReadAttachmentData))
                                {
                                    try
                                    {
                                        objEmbeddedMail.Size = objEmbedMail.Size;
                                        objEmbeddedMail.Attachment_ID = new SysMessagingItems.AttachmentID();
                                        objEmbeddedMail.Attachment_ID.m_objItemID = this.m_objMail.m_objMailID;
                                        objEmbeddedMail.Attachment_ID.m_objItemID.m_strGenericID = this.m_objMail.m_objMailID.m_strMailID;
                                        objEmbeddedMail.Attachment_ID.m_strAttachmentID = MakeAttachmentID("EmbededAttachment", cnt.ToString());                                       
                                    }
                                    catch (Exception)
                                    {
                                    }
                                    // The attachment record is then built from the embedded mail,
                                    // after its name and ID are set, because
                                    // GetAttachmentInfoFromEmbededMail receives this mail.
                                    objEmbeddedMail.EmbededFileName = strGeneratedFileName;
                                    objAttachment = GetAttachmentInfoFromEmbededMail(ref objEmbeddedMail);

                                    // Raw bytes are attached only when the temp save above
                                    // happened. The temp file is then deleted, and a failed delete
                                    // is ignored.
                                    if (!string.IsNullOrEmpty(strAttachmentPath) && File.Exists(strAttachmentPath))
                                    {
                                        objAttachment.AsArray = File.ReadAllBytes(strAttachmentPath);

                                        try
                                        {
                                            File.Delete(strAttachmentPath);
                                        }
                                        catch
                                        {
                                            //Do Nothing
                                        }
                                    }	
                                    
                                    objAttachment.EmbeddedMessage = objEmbeddedMail;                             

                                    arAttachment.Add(objAttachment);

                                    if (m_fnAttachmentFound != null)
                                    {
                                        m_fnAttachmentFound(objAttachment);  
                                    }
                                }								
                            }
                            catch (Exception objException)
                            {
                                m_objLogFile.Error(objException.Message + "\n" + objException.StackTrace);
                            }
                        }
                    }
                    // The next attachment always starts from a fresh lookup.
                    anAttachment = null;
                }
                 
                // The list is assigned only after the loop, so m_objMail.Attachments never holds a
                // partial list while attachments are still being read.
                m_objMail.Attachments = arAttachment;    //Instance at higher Level to Closed and Dispose

                // The MD5 is computed after every other field and the attachments are set, so it
                // sees the finished mail.
                m_objMail.MD5 = GetMD5Value(m_objMail);
                m_objMail.m_objIPMClassType = SysMessagingItems.IPMClassType.Standard;

                //Instance at higher Level to Closed and Dispose
                if (f_objMail != null)
                {
                    // The MailBee message is disposed here, so callers must not use it after this
                    // method returns.
                    f_objMail.Dispose();                    
                    f_objMail = null;
                    arAttachment = null;
                }
            }
            catch (Exception objException)
            {
                // Any uncaught failure is logged, leaving m_objMail only partly filled.
                m_objLogFile.Error(objException.Message + "\n" + objException.StackTrace);
            }
        }
    }
}
