/*
 * Serializes a Mail item into an .eml file using one of two mail libraries, and converts an
 * existing .eml file into a .msg file. The Chilkat path sets the message date, the parsed
 * transport headers and a Message-ID. It then picks a body from raw HTML bytes, an HTML string or
 * RTF, adds the attachments, and finally sets recipients, sender, subject and priority before
 * saving. Embedded Mail attachments are converted recursively into sibling files, and their paths
 * are collected in the shared m_tempPathAttachment list. Only the outermost call, with isRecursive
 * 0, deletes those files. The bool overload either hands the work to the Chilkat path or builds
 * the message with MailBee in a similar order, and after either save a Bcc line is written into
 * the file by hand when the item has BCC recipients.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.Text;
using System.Runtime;
using System.Runtime.CompilerServices;
using System.IO;
using System.Runtime.InteropServices;
using System.Security.Cryptography;
using MailExaminerCommon;
using TORTEZA.SysMessagingItems;
using log4net;
using System.Windows.Forms;



namespace TORTEZA.MessagingHelper
{
    public partial class MailManipulator
    {
        /// <summary>
        /// Converts Email item to EML
        /// </summary>
        /// <param name="p_emailItem">Email Item to be converted</param>
        /// <param name="p_emlFilePath">Target EML file path</param>
        /// <param name="p_tempFolderPath">Temporary folder path for Messaging Objects</param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool convertEmailItemToEml(ref Mail p_emailItem, string p_emlFilePath, string p_tempFolderPath, int isRecursive = 0)
        {
            // Builds a Chilkat email from p_emailItem and saves it to p_emlFilePath, returning
            // true only when SaveEml succeeds; any exception is logged and gives false.
            // isRecursive is nonzero only for the nested calls this method makes for embedded
            // mails, so those calls leave the temporary files to the outermost call. The item
            // itself is changed along the way: its header dictionary, its HTMLBody (when built
            // from RTF), attachment file names and its BCC string may all be rewritten.
            bool isConvertionSuccessful = false;


            string msgBody = null;
            string sCodePage = string.Empty;
            string rtfBodyText = "";
            try
            {
                Chilkat.Email eml = new Chilkat.Email();

                //Set Email Time;
                if (p_emailItem.SentOn != DateTime.MinValue)
                {
                    // SpecifyKind only relabels the value as local time without shifting its clock
                    // value. SentOn wins over ReceivedDateTime, and when both are MinValue no date
                    // is set here.
                    eml.LocalDate = DateTime.SpecifyKind(p_emailItem.SentOn, DateTimeKind.Local);
                }
                else if (p_emailItem.ReceivedDateTime != DateTime.MinValue)
                {
                    eml.LocalDate = DateTime.SpecifyKind(p_emailItem.ReceivedDateTime, DateTimeKind.Local);
                }

                #region Transport Message Header Adding

                if (!string.IsNullOrEmpty(p_emailItem.TransportMessageHeader))
                {
                    //Copying Header over to the Internet Header Property
                    bool isWebEmail = false;
                    // The out parameter replaces the item's existing header dictionary with the
                    // freshly parsed transport header, so earlier entries are discarded before the
                    // values are copied into the EML.
                    getInternetHeaderProps(p_emailItem.TransportMessageHeader, out p_emailItem.m_dictInternetHeaderProps, isWebEmail);

                    addDictValuesToEmlHeader(p_emailItem.m_dictInternetHeaderProps, ref eml, isWebEmail);

                }
                else if (p_emailItem.m_dictInternetHeaderProps != null && p_emailItem.m_dictInternetHeaderProps.Count > 0)
                {
                    // Without a raw transport header, previously collected header properties are
                    // copied instead, using the default web-email setting of
                    // addDictValuesToEmlHeader.
                    addDictValuesToEmlHeader(p_emailItem.m_dictInternetHeaderProps, ref eml);
                }
                #endregion  Mail Headers Adding

                // Created empty so that the Message-ID lookup below and the later Add never work
                // on a null dictionary.
                if (p_emailItem.m_dictInternetHeaderProps == null)
                {
                    p_emailItem.m_dictInternetHeaderProps = new Dictionary<string, ArrayList>();
                }

                string messageID = "Message-ID";

                // A Message-ID header is always written here, holding the item's InternetMessageID
                // or an empty value when it has none. The same list is also stored in the item's
                // dictionary, so the header counts as present for any later conversion of this
                // item.
                if (!p_emailItem.m_dictInternetHeaderProps.ContainsKey(messageID))
                {
                    Dictionary<string, ArrayList> dictInetHeadersTemp;
                    dictInetHeadersTemp = new Dictionary<string, ArrayList>();
                    ArrayList arrList = new ArrayList();

                    if (!string.IsNullOrEmpty(p_emailItem.InternetMessageID))
                    {
                        arrList.Add(p_emailItem.InternetMessageID);
                    }
                    else
                    {
                        arrList.Add("");
                    }
                    dictInetHeadersTemp.Add(messageID, arrList);

                    addDictValuesToEmlHeader(dictInetHeadersTemp, ref eml);

                    p_emailItem.m_dictInternetHeaderProps.Add(messageID, arrList);
                }

                #region ADDING BODY

                //Set HTML Body Message

                if (p_emailItem.ByteArrHtmlBody != null && p_emailItem.ByteArrHtmlBody.Length > 0)
                {
                    // The bytes are first decoded as UTF-8 only to search the markup for a
                    // declared charset through getCharSet; the real decoding happens once the
                    // encoding is chosen below.
                    UTF8Encoding uniEncoding = new UTF8Encoding();
                    string tempString = uniEncoding.GetString(p_emailItem.ByteArrHtmlBody);
                    sCodePage = getCharSet(tempString);

                    Encoding tempEnco = null;
                    // An explicit InternetCodepage (anything but -1) wins, and its BodyName
                    // becomes the charset; for example 65001 gives "utf-8". Otherwise a declared
                    // charset containing "utf-8" or "unicode", or none at all, decodes as UTF-8.
                    // Any other declared name is used both for decoding and as the EML charset. A
                    // name GetEncoding does not know makes it throw, which reaches the outer catch
                    // and fails the whole conversion.
                    if (p_emailItem.InternetCodepage != -1)
                    {
                        tempEnco = Encoding.GetEncoding(p_emailItem.InternetCodepage);
                        sCodePage = tempEnco.BodyName;
                    }
                    else if (sCodePage.Contains("utf-8") || sCodePage.Contains("unicode") || sCodePage.Trim() == "")
                    {
                        tempEnco = Encoding.GetEncoding("utf-8");
                    }
                    else
                    {
                        tempEnco = Encoding.GetEncoding(sCodePage);
                        eml.Charset = sCodePage;
                    }

                    msgBody = tempEnco.GetString(p_emailItem.ByteArrHtmlBody);
                }
                else if (!string.IsNullOrEmpty(p_emailItem.HTMLBody))
                {
                    // An HTML string is used unchanged; only its declared charset is kept so it
                    // can be applied to the EML later.
                    sCodePage = getCharSet(p_emailItem.HTMLBody);
                    msgBody = p_emailItem.HTMLBody;
                }
                else if (!string.IsNullOrEmpty(p_emailItem.RTFBody))
                {
                    // RTF is first converted to HTML with the Itenso parser and HTML converter,
                    // and then with Aspose if that yields nothing. Any exception here is swallowed
                    // so the plain-text fallback below still runs.
                    try
                    {
                        ProgramSettings programSettings = new ProgramSettings();
                        Itenso.Rtf.Converter.Image.RtfVisualImageAdapter imageAdapter = new Itenso.Rtf.Converter.Image.RtfVisualImageAdapter(programSettings.ImageFileNamePattern, programSettings.ImageFormat);


                        Itenso.Rtf.IRtfGroup rtfGroup = null;
                        if (!string.IsNullOrEmpty(p_emailItem.RTFBody))
                        {
                            rtfGroup = ParseRtf(p_emailItem.RTFBody);
                        }

                        Itenso.Rtf.IRtfDocument rtfDoc = InterpretRtf(rtfGroup, imageAdapter);

                        rtfBodyText = ConvertHtml(rtfDoc, imageAdapter);

                        if (!string.IsNullOrEmpty(rtfBodyText))
                        {
                            // The converted HTML is written back into the item, so any later code
                            // reading HTMLBody sees the converted text.
                            p_emailItem.HTMLBody = rtfBodyText;
                        }
                        else
                        {
                            // Second attempt: Aspose turns the RTF body into HTML, the result also
                            // replaces HTMLBody, and the temporary message is disposed right after
                            // it is read.
                            Aspose.Email.Outlook.MapiMessage message = new Aspose.Email.Outlook.MapiMessage();
                            message.SetBodyContent(p_emailItem.RTFBody, Aspose.Email.Outlook.BodyContentType.Rtf);
                            p_emailItem.HTMLBody = rtfBodyText = message.BodyHtml;
                            message.Dispose();

                        }

                    }
                    catch (Exception ex)
                    {
                    }
                    // When neither converter produced HTML, RichTextBox extracts plain text into
                    // rtfBodyText only. msgBody then stays null, so this text is used later only
                    // as a plain body, and only when the item's Body is empty. When HTML was
                    // produced, it becomes msgBody.
                    if (!string.IsNullOrEmpty(p_emailItem.RTFBody) && string.IsNullOrEmpty(rtfBodyText))
                    {
                        using (RichTextBox richText = new RichTextBox())
                        {
                            richText.Rtf = p_emailItem.RTFBody;
                            if (!string.IsNullOrEmpty(richText.Text))
                            {
                                rtfBodyText = richText.Text;
                            }
                        }
                    }
                    else
                    {
                        msgBody = rtfBodyText;
                    }
                }

                #endregion ADDING BODY
                #region Attachments

                // Attachments are processed before the body is added to the EML because inline
                // images rewrite content IDs inside msgBody. A failure on a single attachment is
                // logged and skipped, so it does not stop the conversion.
                if (p_emailItem.Attachments != null && p_emailItem.Attachments.Count > 0)
                {
                    string fileName = string.Empty;
                    string fileFormat = string.Empty;
                    string mailPathAttachment = string.Empty;
                    int InvalidCnt = 0;
                    int InlineAttachmentCount = 0;
                    int AttachmentCount = 0;

                    // This instance field is shared with the nested calls for embedded mails. Each
                    // saved embedded file path is appended to it so the outermost call can delete
                    // them all in its finally block.
                    if (m_tempPathAttachment == null)
                        m_tempPathAttachment = new List<string>();


                    m_objLogFile.Debug("Total Attachment Count =>" + p_emailItem.Attachments.Count);
                    // Null entries in the attachment list are passed over without being counted as
                    // invalid.
                    foreach (TORTEZA.SysMessagingItems.Attachment itm in p_emailItem.Attachments)
                    {

                        if (itm != null)
                        {
                            try
                            {
                                fileFormat = itm.Extension;

                                // Setting FileName
                                try
                                {
                                    // The base name for embedded files comes from FileName, or
                                    // DisplayName when FileName is empty. It is cleaned by
                                    // removeInvalidChar and cut at the last dot, so
                                    // "Minutes.v2.eml" gives "Minutes.v2". If cleaning throws, a
                                    // second attempt cuts the raw FileName instead.
                                    string attch_FileName = itm.FileName;
                                    if (string.IsNullOrEmpty(attch_FileName))
                                        attch_FileName = itm.DisplayName;

                                    attch_FileName = removeInvalidChar(attch_FileName);

                                    if (attch_FileName.Contains("."))
                                        fileName = attch_FileName.Substring(0, attch_FileName.LastIndexOf("."));
                                    else
                                        fileName = attch_FileName;
                                }
                                catch (Exception ex)
                                {
                                    try
                                    {
                                        fileName = itm.FileName.Substring(0, itm.FileName.LastIndexOf('.'));
                                    }
                                    catch (Exception)
                                    {

                                    }
                                }


                                if (itm.IsEmbeded == true)
                                {
                                    // Only an object whose lower-cased full type name is the Mail
                                    // type is converted to a file; other embedded objects go to
                                    // the byte-array or file-path handling in the else branch.
                                    if (itm.EmbeddedMessage != null && itm.EmbeddedMessage.GetType().ToString().ToLower().Equals("torteza.sysmessagingitems.mail"))
                                    {
                                        int embedIterator = 1;
                                        string embedPath = Path.GetDirectoryName(p_emlFilePath);

                                        // When the item lacks them, the extension falls back to
                                        // ".eml" and the base name to "Untitled".
                                        if (string.IsNullOrEmpty(fileFormat))
                                            fileFormat = ".eml";
                                        if (string.IsNullOrEmpty(fileName))
                                            fileName = "Untitled";

                                        // A numeric suffix avoids overwriting files in the target
                                        // folder. If "Untitled.eml" exists, the loop tries
                                        // "Untitled1.eml", then "Untitled2.eml", and so on until a
                                        // free name is found. The path always uses a backslash
                                        // separator.
                                        mailPathAttachment = embedPath + @"\" + fileName + fileFormat;
                                        while (File.Exists(mailPathAttachment))
                                        {
                                            mailPathAttachment = embedPath + @"\" + fileName + (embedIterator++) + fileFormat;
                                        }

                                        Mail embMail = (Mail)itm.EmbeddedMessage;

                                        bool success = false;
                                        // The attachment's own extension decides the nested
                                        // format: ".msg" goes through convertEmailItemToMsg and
                                        // anything else through this method. Both calls pass 1 as
                                        // the recursion flag, so the nested call does not delete
                                        // the shared temporary files.
                                        if (fileFormat == ".msg")
                                        {

                                            success = convertEmailItemToMsg(ref embMail, mailPathAttachment, p_tempFolderPath, 1);
                                        }
                                        else
                                        {
                                            success = convertEmailItemToEml(ref embMail, mailPathAttachment, p_tempFolderPath, 1);
                                        }

                                        // A nested file is attached and queued for deletion only
                                        // when its conversion succeeded; a failed one is neither
                                        // attached nor tracked.
                                        if (success)
                                        {
                                            eml.AddFileAttachment(mailPathAttachment);
                                            m_tempPathAttachment.Add(mailPathAttachment);
                                            AttachmentCount++;
                                        }
                                    }
                                    else
                                    {
                                        try
                                        {
                                            // In-memory bytes take precedence over a file on disk.
                                            // When the cleaned name has no extension, ".eml" is
                                            // appended to the item's FileName itself, so the
                                            // change stays on the attachment object.
                                            if (itm.AsArray != null)
                                            {
                                                string strAttachmentExt = GetFileExtension(removeInvalidChar(itm.FileName));
                                                if (string.IsNullOrEmpty(strAttachmentExt))
                                                {
                                                    strAttachmentExt = ".eml"; //Set default file extension
                                                    itm.FileName += strAttachmentExt;
                                                }
                                                eml.AddDataAttachment(removeInvalidChar(itm.FileName), itm.AsArray);
                                            }
                                            else if (System.IO.File.Exists(itm.Attachment_Path))
                                            {
                                                // Data read from Attachment_Path is attached under
                                                // the cleaned FileName, adding itm.Extension only
                                                // when that name has none; for example "report" with
                                                // Extension ".pdf" becomes "report.pdf".
                                                string fileExtension = Path.GetExtension(removeInvalidChar(itm.FileName));
                                                if (string.IsNullOrEmpty(fileExtension))
                                                {
                                                    eml.AddDataAttachment(removeInvalidChar(itm.FileName) + itm.Extension, System.IO.File.ReadAllBytes(itm.Attachment_Path));
                                                }
                                                else
                                                {
                                                    eml.AddDataAttachment(removeInvalidChar(itm.FileName), System.IO.File.ReadAllBytes(itm.Attachment_Path));
                                                }

                                                AttachmentCount++;
                                            }
                                            else
                                            {
                                                // Neither bytes nor an existing file is available,
                                                // so the item is logged with whatever names it has
                                                // and counted as not added.
                                                m_objLogFile.Debug(@"################### Attachment Object Got Skipped in EML");
                                                if (!string.IsNullOrEmpty(itm.FileName))
                                                {
                                                    m_objLogFile.Debug("File Name =>" + itm.FileName);
                                                }
                                                else
                                                {
                                                    m_objLogFile.Debug("File Name Not Present !!!!!!!!!!!");
                                                }

                                                if (!string.IsNullOrEmpty(itm.DisplayName))
                                                {
                                                    m_objLogFile.Debug("Display Name =>" + itm.DisplayName);
                                                }
                                                else
                                                {
                                                    m_objLogFile.Debug("Display Name Not Present !!!!!!!!!!!");
                                                }

                                                if (itm.EmbeddedMessage != null && !string.IsNullOrEmpty(itm.EmbeddedMessage.GetType().ToString()))
                                                {
                                                    m_objLogFile.Debug("This item is currently not supported for Export");
                                                    m_objLogFile.Debug("Item type =>" + itm.EmbeddedMessage.GetType().ToString());
                                                }

                                                InvalidCnt++;
                                            }
                                        }
                                        catch (Exception ex)
                                        {
                                            m_objLogFile.Error(ex.Message + "\n" + ex.StackTrace);
                                        }
                                    }
                                }
                                else if (itm.Hidden)
                                {
                                    // Hidden attachments become related parts, and AddRelatedData
                                    // returns the content ID given to the part. Every occurrence
                                    // of the item's original ContentID in the HTML body is
                                    // replaced with that ID so cid references still point at the
                                    // image. This needs msgBody to be filled already, which the
                                    // body section above ensures.
                                    string Content_Id = eml.AddRelatedData(removeInvalidChar(itm.FileName), itm.AsArray);

                                    if (!string.IsNullOrEmpty(msgBody) && !string.IsNullOrEmpty(itm.ContentID))
                                    {
                                        msgBody = msgBody.Replace(itm.ContentID, Content_Id);
                                    }
                                    InlineAttachmentCount++;
                                }
                                else
                                {
                                    // Ordinary attachments test the raw FileName for an extension
                                    // but attach under the cleaned name, appending itm.Extension
                                    // when no extension is present.
                                    string FileExtension = System.IO.Path.GetExtension(itm.FileName);
                                    if (string.IsNullOrEmpty(FileExtension))
                                    {
                                        eml.AddDataAttachment(removeInvalidChar(itm.FileName) + itm.Extension, itm.AsArray);
                                        AttachmentCount++;
                                    }
                                    else
                                    {
                                        eml.AddDataAttachment(removeInvalidChar(itm.FileName), itm.AsArray);
                                        AttachmentCount++;
                                    }
                                }

                            }
                            catch (Exception ex)
                            {
                                m_objLogFile.Error(ex.Message + "\n" + ex.StackTrace);
                            }
                        }

                    }
                    // The log summary: InvalidCnt counts items that had neither bytes nor a file,
                    // and InlineAttachmentCount counts hidden related parts.
                    m_objLogFile.Debug("XXXXXX Attachment in Eml NOT added XXXXXXX  => " + InvalidCnt);
                    m_objLogFile.Debug("!!!!!!!! Attachment in Eml ADDED !!!!!!!!!  =>  " + AttachmentCount);
                    m_objLogFile.Debug("###########Inline body Image attachment   =>  " + InlineAttachmentCount.ToString());
                }

                #endregion
                #region Setting Body to EML

                // HTML goes in as an alternative body. Otherwise the first non-empty value among
                // the plain Body, the RichTextBox text from RTF and BodyPrefix becomes the plain
                // body; when all three are empty, no body is set.
                if (!string.IsNullOrEmpty(msgBody))
                {
                    eml.AddHtmlAlternativeBody(msgBody);
                }
                else
                {

                    if (!string.IsNullOrEmpty(p_emailItem.Body))
                    {
                        eml.Body = p_emailItem.Body;
                    }
                    else if (!string.IsNullOrEmpty(rtfBodyText))
                    {
                        eml.Body = rtfBodyText;
                    }
                    else if (!string.IsNullOrEmpty(p_emailItem.BodyPrefix))
                    {
                        eml.Body = p_emailItem.BodyPrefix;
                    }
                }

                // The charset found while reading the body is applied last, so it replaces any
                // charset set during byte decoding.
                if (!string.IsNullOrEmpty(sCodePage))
                {
                    eml.Charset = sCodePage;
                }
                #endregion  Setting body to EML

                #region receipints Adding to eml

                // All three recipient fields follow the same rules. A value containing "CN=" is
                // split on commas if it has any, otherwise on semicolons; each non-empty piece has
                // its quotes removed, gets ";" appended, and is passed as both name and address.
                // For example, "CN=A,CN=B" adds "CN=A;" and "CN=B;". Any other value holding ";"
                // or "," is written raw as one header, and a single address goes through
                // AddMultipleBcc.
                if (!string.IsNullOrEmpty(p_emailItem.BCC))
                {
                    if (p_emailItem.BCC.Contains("CN="))
                    {
                        if (p_emailItem.BCC.Contains(","))
                        {
                            string[] receipientBCC = p_emailItem.BCC.ToString().Split(',');
                            foreach (string item in receipientBCC)
                            {
                                if (!string.IsNullOrEmpty(item))
                                {
                                    string newBCCItem = item.Replace("\"", "") + ";";
                                    eml.AddBcc(newBCCItem, newBCCItem);
                                }
                            }
                        }
                        else
                        {
                            string[] receipientBCC = p_emailItem.BCC.ToString().Split(';');
                            foreach (string item in receipientBCC)
                            {
                                if (!string.IsNullOrEmpty(item))
                                {
                                    string newBCCItem = item.Replace("\"", "") + ";";
                                    eml.AddBcc(newBCCItem, newBCCItem);
                                }
                            }
                        }
                    }
                    else
                    {
                        if (p_emailItem.BCC.Contains(";") || p_emailItem.BCC.Contains(","))
                        {
                            eml.AddHeaderField("BCC", p_emailItem.BCC);
                        }
                        else
                        {
                            eml.AddMultipleBcc(p_emailItem.BCC);
                        }
                    }
                }

                // CC follows the same rules as BCC above, adding pieces through AddCC and writing
                // a raw "CC" header for plain multi-address values.
                if (!string.IsNullOrEmpty(p_emailItem.CC))
                {
                    if (p_emailItem.CC.Contains("CN="))
                    {
                        if (p_emailItem.CC.Contains(","))
                        {
                            string[] receipientBCC = p_emailItem.CC.ToString().Split(',');
                            foreach (string item in receipientBCC)
                            {
                                if (!string.IsNullOrEmpty(item))
                                {
                                    string newBCCItem = item.Replace("\"", "") + ";";
                                    eml.AddCC(newBCCItem, newBCCItem);
                                }
                            }
                        }
                        else
                        {
                            string[] receipientBCC = p_emailItem.CC.ToString().Split(';');
                            foreach (string item in receipientBCC)
                            {
                                if (!string.IsNullOrEmpty(item))
                                {
                                    string newBCCItem = item.Replace("\"", "") + ";";
                                    eml.AddCC(newBCCItem, newBCCItem);
                                }
                            }
                        }
                    }
                    else
                    {
                        if (p_emailItem.CC.Contains(";") || p_emailItem.CC.Contains(","))
                        {
                            eml.AddHeaderField("CC", p_emailItem.CC);
                        }
                        else
                        {
                            eml.AddMultipleCC(p_emailItem.CC);
                        }
                    }
                }

                // To follows the same rules, adding pieces through AddTo and writing a raw "TO"
                // header for plain multi-address values.
                if (!string.IsNullOrEmpty(p_emailItem.To))
                {
                    if (p_emailItem.To.Contains("CN="))
                    {
                        if (p_emailItem.To.Contains(","))
                        {
                            string[] receipientBCC = p_emailItem.To.ToString().Split(',');
                            foreach (string item in receipientBCC)
                            {
                                if (!string.IsNullOrEmpty(item))
                                {
                                    string newBCCItem = item.Replace("\"", "") + ";";
                                    eml.AddTo(newBCCItem, newBCCItem);
                                }
                            }
                        }
                        else
                        {
                            string[] receipientBCC = p_emailItem.To.ToString().Split(';');
                            foreach (string item in receipientBCC)
                            {
                                if (!string.IsNullOrEmpty(item))
                                {
                                    string newBCCItem = item.Replace("\"", "") + ";";
                                    eml.AddTo(newBCCItem, newBCCItem);
                                }
                            }
                        }
                    }
                    else
                    {
                        if (p_emailItem.To.Contains(";") || p_emailItem.To.Contains(","))
                        {
                            eml.AddHeaderField("TO", p_emailItem.To);
                        }
                        else
                        {
                            eml.AddMultipleTo(p_emailItem.To);
                        }


                    }
                }

                // Without an email address, the sender's display name is used for both the From
                // address and the From name.
                if (!string.IsNullOrEmpty(p_emailItem.SenderEmailAddress))
                {
                    eml.From = p_emailItem.SenderEmailAddress;
                    eml.FromName = p_emailItem.SenderName;
                }
                else
                {
                    eml.From = p_emailItem.SenderName;
                    eml.FromName = p_emailItem.SenderName;
                }

                //Set Subject
                if (!string.IsNullOrEmpty(p_emailItem.Subject))
                {
                    eml.Subject = p_emailItem.Subject;
                }
                try
                {
                    // Importance maps to a textual X-Priority header; any value other than Low,
                    // Normal or High adds no header.
                    switch (p_emailItem.Importance)
                    {
                        case (int)MailExaminerCommon.MailImportance.Low: //olImportanceLow;
                            eml.AddHeaderField("X-Priority", "Low");
                            break;
                        case (int)MailExaminerCommon.MailImportance.Normal: //olImportanceNormal;
                            eml.AddHeaderField("X-Priority", "Normal");
                            break;
                        case (int)MailExaminerCommon.MailImportance.High: //olImportanceHigh;
                            eml.AddHeaderField("X-Priority", "High");
                            break;
                    }
                }
                catch
                {

                }
                #endregion receipints Adding to eml
                //save the data to the respective EML file

                #region Save file and Dispose

                if (eml.SaveEml(p_emlFilePath))
                {
                    // After a successful save, the file is rewritten with a "Bcc : ..." line
                    // placed before its first line. Spaces are stripped from the BCC string first,
                    // which also changes p_emailItem.BCC for the caller.
                    if (!string.IsNullOrEmpty(p_emailItem.BCC))
                    {
                        //BCC doesnot add in headder so to added manually (Chilkat bug)
                        string[] emlLines = System.IO.File.ReadAllLines(p_emlFilePath);
                        p_emailItem.BCC = p_emailItem.BCC.Replace(" ", "");
                        emlLines[0] = "Bcc : " + p_emailItem.BCC.Trim() + Environment.NewLine + emlLines[0];


                        System.IO.File.WriteAllLines(p_emlFilePath, emlLines);

                    }

                    // Set to true only after SaveEml reported success; a failed save leaves it
                    // false.
                    isConvertionSuccessful = true;
                }
                else
                {
                    isConvertionSuccessful = false;
                }

                if (eml != null)
                {
                    eml.Dispose();
                    eml = null;
                }
                #endregion
            }
            catch (Exception ex)
            {
                m_objLogFile.Error(ex.Message + "\n" + ex.StackTrace);
            }
            finally
            {
                // Only the outermost call deletes the embedded-mail files collected in the shared
                // list. Deletion errors are ignored so that one locked file does not stop the
                // rest, and the list itself is not emptied here.
                if (isRecursive == 0 && m_tempPathAttachment != null)
                {
                    foreach (String item in m_tempPathAttachment)
                    {
                        try
                        {
                            System.IO.File.Delete(item);
                        }
                        catch (Exception ex)
                        {

                        }
                    }
                }
            }

            return isConvertionSuccessful;
        }


        /// <summary>
        /// Converts an existing EML file into a Unicode MSG file through Aspose. The Aspose
        /// validation runs at most once per instance, guarded by IsValidated, which is set only if
        /// ValidatePSTAspose returns without throwing. Errors are logged but not reported to the
        /// caller, so a missing MSG file is the only sign of failure. The loaded message is
        /// disposed in every case.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void convertEmlFileToMsg(string MSGFileName, string EMLFileName)
        {
            Aspose.Email.Mail.MailMessage message = null;
            try
            {
                if (!IsValidated)
                {
                    ValidatePSTAspose();
                    IsValidated = true;
                }
                message = Aspose.Email.Mail.MailMessage.Load(EMLFileName, new Aspose.Email.Mail.EmlLoadOptions());
                message.Save(MSGFileName, Aspose.Email.Mail.SaveOptions.DefaultMsgUnicode);
            }
            catch (Exception ex)
            {
                m_objLogFile.Error(ex.Message + "\n" + ex.StackTrace);
            }
            finally
            {
                if (message != null)
                {
                    message.Dispose();
                }
            }


        }

        /// <summary>
        /// Returns the extension of the cleaned name, dot included, taken from the last dot;
        /// "a.b.pdf" gives ".pdf" and "report." gives ".". It returns null for a null or empty
        /// name, for a name without a dot, or when cleaning throws.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private string GetFileExtension(string pFile)
        {
            string fileExtension = null;
            int pos = 0;
            try
            {
                if (string.IsNullOrEmpty(pFile))
                {
                    return fileExtension;
                }

                pFile = removeInvalidChar(pFile);

                if (pFile.Contains("."))
                {
                    pos = pFile.LastIndexOf('.');
                    fileExtension = pFile.Substring(pos);
                }
            }
            catch (Exception ex)
            {
                m_objLogFile.Error(ex.Message + "\n" + ex.StackTrace);
            }

            return fileExtension;
        }

        /// <summary>
        /// Chooses the library. Passing true hands the work to the Chilkat version with isRecursive
        /// 0, so that call also removes its own temporary files; passing false builds the message
        /// with MailBee. The result is true only when SaveMessage succeeds, and exceptions are
        /// logged and give false.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool convertEmailItemToEml(ref TORTEZA.SysMessagingItems.Mail p_emailItem, string p_emlFilePath, string p_tempFolderPath, bool p_bUsingChilkat)
        {
            if (p_bUsingChilkat)
            {
                return convertEmailItemToEml(ref p_emailItem, p_emlFilePath, p_tempFolderPath);
            }
            bool bResult = false;
            MailBee.Mime.MailMessage eml = new MailBee.Mime.MailMessage();

            string rtfBodyText = null;
            String strEmailBody = string.Empty;
            string sCodePage = "";
            try
            {

                // Without a target path, a GUID-named file in the temporary folder is used and
                // remembered on the item. The folder path is joined by plain concatenation, so it
                // must end with a separator.
                if (string.IsNullOrEmpty(p_emlFilePath))
                {
                    p_emlFilePath = p_tempFolderPath + Guid.NewGuid().ToString() + ".eml";
                    p_emailItem.m_strEMLFilePath = p_emlFilePath;
                }

                #region Transport Message Header Adding

                // Parsing replaces the item's header dictionary; unlike the Chilkat path, nothing
                // is written to the message yet, because the loop below does the copying.
                if (!string.IsNullOrEmpty(p_emailItem.TransportMessageHeader))
                {
                    //Copying Header over to the Internet Header Property
                    bool isWebEmail = false;
                    getInternetHeaderProps(p_emailItem.TransportMessageHeader, out p_emailItem.m_dictInternetHeaderProps, isWebEmail);
                }
                #endregion  Mail Headers Adding
                if (p_emailItem.m_dictInternetHeaderProps == null)
                {
                    p_emailItem.m_dictInternetHeaderProps = new Dictionary<string, ArrayList>();
                }

                string messageID = "Message-ID";

                // Here a Message-ID entry is added only when InternetMessageID is non-empty;
                // otherwise the dictionary supplies no Message-ID to copy.
                if (!p_emailItem.m_dictInternetHeaderProps.ContainsKey(messageID))
                {
                    if (!string.IsNullOrEmpty(p_emailItem.InternetMessageID))
                    {
                        Dictionary<string, ArrayList> dictInetHeadersTemp;
                        dictInetHeadersTemp = new Dictionary<string, ArrayList>();
                        ArrayList arrList = new ArrayList();
                        arrList.Add(p_emailItem.InternetMessageID);
                        dictInetHeadersTemp.Add(messageID, arrList);
                        p_emailItem.m_dictInternetHeaderProps.Add(messageID, arrList);
                    }
                }

                // Copies every header except To, From, Cc, Bcc, Subject and Content-Type, compared
                // case-insensitively through ToLower. The address and subject fields are set from
                // the item's properties further down. A key with several values adds one header
                // per non-empty value.
                foreach (KeyValuePair<string, ArrayList> headerProp in p_emailItem.m_dictInternetHeaderProps)
                {
                    string headerKey = headerProp.Key.ToLower();
                    if (headerKey == "to" || headerKey == "from" || headerKey == "cc" || headerKey == "bcc" || headerKey == "subject" || headerKey == "content-type")
                        continue;
                    foreach (string headerValue in headerProp.Value)
                    {
                        if (!string.IsNullOrEmpty(headerValue))
                            eml.Headers.Add(headerProp.Key, headerValue, false);
                    }
                }

                #region ADDING Body

                //Set HTML Body Message

                if (p_emailItem.ByteArrHtmlBody != null && p_emailItem.ByteArrHtmlBody.Length > 0)
                {
                    // Uses the same encoding choice as the Chilkat path: an explicit
                    // InternetCodepage first, then UTF-8 for a utf-8, unicode or missing declared
                    // charset, and otherwise the declared charset.
                    UTF8Encoding uniEncoding = new UTF8Encoding();
                    string tempString = uniEncoding.GetString(p_emailItem.ByteArrHtmlBody);
                    sCodePage = getCharSet(tempString);

                    Encoding tempEnco = null;
                    if (p_emailItem.InternetCodepage != -1)
                    {
                        tempEnco = Encoding.GetEncoding(p_emailItem.InternetCodepage);
                        sCodePage = tempEnco.BodyName;
                    }
                    else if (sCodePage.Contains("utf-8") || sCodePage.Contains("unicode") || sCodePage.Trim() == "")
                    {
                        tempEnco = Encoding.GetEncoding("utf-8");
                    }
                    else
                    {
                        tempEnco = Encoding.GetEncoding(sCodePage);
                        eml.Charset = sCodePage;
                    }

                    strEmailBody = tempEnco.GetString(p_emailItem.ByteArrHtmlBody);
                }
                else if (!string.IsNullOrEmpty(p_emailItem.HTMLBody))
                {
                    sCodePage = getCharSet(p_emailItem.HTMLBody);
                    strEmailBody = p_emailItem.HTMLBody;
                }
                else if (!string.IsNullOrEmpty(p_emailItem.RTFBody))
                {
                    // Only the Itenso converter is tried here. Its HTML becomes the body directly
                    // and is not written back to the item, and a failure falls through to the
                    // RichTextBox plain-text extraction below.
                    try
                    {
                        ProgramSettings programSettings = new ProgramSettings();
                        Itenso.Rtf.Converter.Image.RtfVisualImageAdapter imageAdapter = new Itenso.Rtf.Converter.Image.RtfVisualImageAdapter(programSettings.ImageFileNamePattern, programSettings.ImageFormat);


                        Itenso.Rtf.IRtfGroup rtfGroup = null;
                        if (!string.IsNullOrEmpty(p_emailItem.RTFBody))
                        {
                            rtfGroup = ParseRtf(p_emailItem.RTFBody);
                        }

                        Itenso.Rtf.IRtfDocument rtfDoc = InterpretRtf(rtfGroup, imageAdapter);

                        strEmailBody = rtfBodyText = ConvertHtml(rtfDoc, imageAdapter);

                    }
                    catch (Exception ex)
                    {
                    }
                    if (!string.IsNullOrEmpty(p_emailItem.RTFBody) && string.IsNullOrEmpty(rtfBodyText))
                    {
                        using (RichTextBox richText = new RichTextBox())
                        {
                            richText.Rtf = p_emailItem.RTFBody;
                            if (!string.IsNullOrEmpty(richText.Text))
                            {
                                rtfBodyText = richText.Text;
                            }
                        }
                    }
                }

                #endregion ADDING Body

                // Unlike the Chilkat path, the body is set before the attachments, because hidden
                // images keep their original ContentID and no cid rewriting is done.
                if (!string.IsNullOrEmpty(strEmailBody))
                {
                    eml.BodyHtmlText = strEmailBody;
                }
                else
                {
                    if (!string.IsNullOrEmpty(p_emailItem.Body))
                    {
                        eml.BodyPlainText = p_emailItem.Body;
                    }
                    else if (!string.IsNullOrEmpty(rtfBodyText))
                    {
                        eml.BodyPlainText = rtfBodyText;
                    }
                    else if (!string.IsNullOrEmpty(p_emailItem.BodyPrefix))
                    {
                        eml.BodyPlainText = p_emailItem.BodyPrefix;
                    }
                }

                #region Attachments

                if (p_emailItem.Attachments != null && p_emailItem.Attachments.Count > 0)
                {
                    string fileName = string.Empty;
                    string mailPathAttachment = string.Empty;


                    foreach (TORTEZA.SysMessagingItems.Attachment itm in p_emailItem.Attachments)
                    {

                        if (itm != null)
                        {

                            try
                            {
                                // Embedded Mail objects are always written as ".eml" next to the
                                // target file, named from the cleaned FileName or "Untitled", with
                                // the same numeric suffix loop as the Chilkat path. Embedded items
                                // of any other type are not attached on this path.
                                if (itm.IsEmbeded == true)
                                {
                                    if (itm.EmbeddedMessage != null && itm.EmbeddedMessage.GetType().ToString().ToLower().Equals("torteza.sysmessagingitems.mail"))
                                    {
                                        int embedIterator = 1;
                                        string embedPath = Path.GetDirectoryName(p_emlFilePath);
                                        fileName = itm.FileName;
                                        fileName = removeInvalidChar(fileName);
                                        if (string.IsNullOrEmpty(fileName))
                                            fileName = "Untitled";


                                        mailPathAttachment = embedPath + @"\" + fileName + ".eml";
                                        while (File.Exists(mailPathAttachment))
                                        {
                                            mailPathAttachment = embedPath + @"\" + fileName + (embedIterator++) + ".eml";
                                        }

                                        Mail embMail = (Mail)itm.EmbeddedMessage;
                                        // This three-argument call binds to the Chilkat overload
                                        // with isRecursive defaulting to 0, so the nested mail is
                                        // built by Chilkat and that call deletes the files in the
                                        // shared temporary list itself. The nested file is
                                        // attached only on success and deleted afterwards either
                                        // way; a deletion error is only logged.
                                        if (convertEmailItemToEml(ref embMail, mailPathAttachment, p_tempFolderPath))
                                        {
                                            eml.Attachments.Add(mailPathAttachment);
                                        }

                                        try
                                        {
                                            File.Delete(mailPathAttachment);
                                        }
                                        catch (Exception ex)
                                        {

                                            m_objLogFile.Error(ex.Message + "\n" + ex.StackTrace);
                                        }
                                    }
                                }
                                else if (itm.Hidden == true)
                                {
                                    // Hidden and ordinary attachments are added the same way: raw
                                    // bytes, the original FileName, the item's ContentID, and
                                    // Base64 transfer encoding.
                                    eml.Attachments.Add(itm.AsArray, itm.FileName, itm.ContentID, null, null, MailBee.Mime.NewAttachmentOptions.None, MailBee.Mime.MailTransferEncoding.Base64);
                                }
                                else
                                {
                                    eml.Attachments.Add(itm.AsArray, itm.FileName, itm.ContentID, null, null, MailBee.Mime.NewAttachmentOptions.None, MailBee.Mime.MailTransferEncoding.Base64);
                                }
                            }
                            catch (Exception ex)
                            {

                                m_objLogFile.Error(ex.Message + "\n" + ex.StackTrace);
                            }
                        }
                    }
                }
                #endregion
                // The charset found while reading the body replaces any value set earlier during
                // byte decoding.
                if (!string.IsNullOrEmpty(sCodePage))
                {
                    eml.Charset = sCodePage;
                }

                #region receipints Adding to eml
                MailBee.Mime.EmailAddressCollection eAddressCol = null;
                if (!string.IsNullOrEmpty(p_emailItem.BCC))
                {
                    String[] bcc_address_list = (p_emailItem.BCC).Split(',', ';');
                    eAddressCol = new MailBee.Mime.EmailAddressCollection();
                    for (int count = 0; count < bcc_address_list.Length; count++)
                        eAddressCol.Add(bcc_address_list[count]);
                    eml.Bcc = eAddressCol;
                }
                eAddressCol = null;
                if (!string.IsNullOrEmpty(p_emailItem.CC))
                {
                    String[] cc_address_list = (p_emailItem.CC).Split(',', ';');
                    eAddressCol = new MailBee.Mime.EmailAddressCollection();
                    for (int count = 0; count < cc_address_list.Length; count++)
                        eAddressCol.Add(cc_address_list[count]);
                    eml.Cc = eAddressCol;
                }
                eAddressCol = null;
                // To is split on semicolons only, so a comma-separated To value is added as one
                // entry.
                if (!string.IsNullOrEmpty(p_emailItem.To))
                {
                    String[] to_address_list = (p_emailItem.To).Split(';');
                    eAddressCol = new MailBee.Mime.EmailAddressCollection();
                    for (int count = 0; count < to_address_list.Length; count++)
                        eAddressCol.Add(to_address_list[count]);
                    eml.To = eAddressCol;
                }


                MailBee.Mime.EmailAddress from_name = null;


                from_name = new MailBee.Mime.EmailAddress();

                // With an address available, both AsString and Email are filled; otherwise only
                // the display name is set and no address is given.
                if (!string.IsNullOrEmpty(p_emailItem.SenderEmailAddress))
                {
                    from_name.AsString = p_emailItem.SenderEmailAddress;
                    from_name.Email = p_emailItem.SenderEmailAddress;
                    eml.From = from_name;
                }
                else
                {
                    from_name.DisplayName = p_emailItem.SenderName;
                    eml.From = from_name;
                }


                // Uses the same date rule as the Chilkat path, but the DateTime is passed on
                // without changing its Kind.
                if (p_emailItem.SentOn != DateTime.MinValue)
                {
                    eml.Date = p_emailItem.SentOn;
                }
                else if (p_emailItem.ReceivedDateTime != DateTime.MinValue)
                {
                    eml.Date = p_emailItem.ReceivedDateTime;
                }

                //Set Subject
                if (!string.IsNullOrEmpty(p_emailItem.Subject))
                {
                    eml.Subject = p_emailItem.Subject;
                }
                #endregion receipints Adding to eml

                //save the data to the respective EML file
                if (eml.SaveMessage(p_emlFilePath))
                {
                    // As in the Chilkat path, a "Bcc : ..." line is placed before the saved file's
                    // first line, here with the BCC string left unchanged.
                    if (!string.IsNullOrEmpty(p_emailItem.BCC))
                    {
                        //BCC doesnot add in headder so to added manually (Chilkat bug)
                        string[] emlLines = System.IO.File.ReadAllLines(p_emlFilePath);
                        emlLines[0] = "Bcc : " + p_emailItem.BCC + Environment.NewLine + emlLines[0];
                        System.IO.File.WriteAllLines(p_emlFilePath, emlLines);
                    }


                    bResult = true;
                }
                else
                {
                    bResult = false;
                }

            }
            catch (Exception ex)
            {
                // Errors are only logged; bResult keeps its initial false.
                m_objLogFile.Error(ex.Message + "\n" + ex.StackTrace);
            }
            return bResult;
        }

    }
}
