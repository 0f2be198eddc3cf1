/*
 * Builds an Outlook .msg file from an in-house mail item. It first fills an Aspose MailMessage
 * with the date, headers, body, attachments, recipients, sender, subject, encoding and priority,
 * then converts that message to a MapiMessage and saves it. Header dictionaries are copied through
 * addDictValuesToMsgHeader, which skips To, Cc, Bcc, From and Subject because those are set from
 * the item's own fields. Attachment bytes and converted embedded mails are written as helper files
 * beside the output, and recursive calls with isRecursive 1 handle embedded mails. The helper
 * paths collect in the shared m_tempPathAttachment list, which only the outermost call
 * (isRecursive 0) walks in its finally block to delete the files.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.IO;
using System.Runtime.CompilerServices;
using System.Text;
using System.Windows.Forms;
using Aspose.Email;
using Aspose.Email.Mail;
using Aspose.Email.Outlook;
using Itenso.Rtf;
using Itenso.Rtf.Converter.Html;
using Itenso.Rtf.Converter.Image;
using Itenso.Rtf.Interpreter;
using Itenso.Rtf.Parser;
using Itenso.Rtf.Support;

namespace TORTEZA.MessagingHelper
{
    public partial class MailManipulator
    {
        /// <summary>
        /// This method converts TORTEZA EmailItem to Msg File
        /// </summary>
        /// <param name="p_emailItem">TORTEZA EmailItem</param>
        /// <param name="p_msgFilePath">Extracted Msg Filepath</param>
        /// <param name="p_tempFolderPath">Temporary Folder Path where plain files while be copied</param>
        /// <returns> bool </returns>
        [MethodImplAttribute(MethodImplOptions.NoInlining)]
        public bool convertEmailItemToMsg(ref TORTEZA.SysMessagingItems.Mail p_emailItem, string p_msgFilePath, string p_tempFolderPath, int isRecursive = 0)
        {
            // Stays false unless the MapiMessage is saved. Any exception in the main block is
            // logged, and the method still returns false.
            bool res = false;
            string html = null;
            string originalCharset = string.Empty;
            // Holds the RTF body converted to HTML. When that conversion yields nothing, it holds
            // the plain text a RichTextBox extracts instead. The body selection below looks at it
            // only after html and the plain Body.
            string rtfToHtml = "";

            MailMessage to_emailMesaage = null;
            MapiMessage to_msgMessage = null;
            // Reassigned for every attachment built in the loop, so at the end it refers only to
            // the most recent one.
            Aspose.Email.Mail.Attachment attachment = null;
            MailAddress msgsender = null;

            try
            {
                // The MailMessage is the working model. It is converted to MAPI only after every
                // field is filled, since FromMailMessage reads the finished message.
                to_emailMesaage = new MailMessage();

                // Date
                if (p_emailItem.SentOn != System.DateTime.MinValue)
                {
                    // SpecifyKind only relabels the value as local time and does not shift it.
                    // SentOn wins over ReceivedDateTime, and MinValue marks a missing date, which
                    // leaves the Date unset.
                    to_emailMesaage.Date = DateTime.SpecifyKind(p_emailItem.SentOn, DateTimeKind.Local);
                }
                else if (p_emailItem.ReceivedDateTime != System.DateTime.MinValue)
                {
                    to_emailMesaage.Date = DateTime.SpecifyKind(p_emailItem.ReceivedDateTime, DateTimeKind.Local);
                }

                // When raw transport headers exist, they are parsed into a dictionary that
                // replaces the item's own through the out argument. That dictionary is copied with
                // Content-Type excluded. Otherwise a dictionary already on the item is copied as
                // it is.
                if (!string.IsNullOrEmpty(p_emailItem.TransportMessageHeader))
                {
                    bool contenTypeToHeader = false;
                    // The flag is passed both to the parser and to the copy step, so both see the
                    // same Content-Type choice.
                    getInternetHeaderProps(p_emailItem.TransportMessageHeader, out p_emailItem.m_dictInternetHeaderProps, contenTypeToHeader);

                    addDictValuesToMsgHeader(p_emailItem.m_dictInternetHeaderProps, ref to_emailMesaage, contenTypeToHeader);
                }
                else if (p_emailItem.m_dictInternetHeaderProps != null && p_emailItem.m_dictInternetHeaderProps.Count > 0)
                {
                    addDictValuesToMsgHeader(p_emailItem.m_dictInternetHeaderProps, ref to_emailMesaage, false);
                }

                // The dictionary must exist before the Message-ID check. Because p_emailItem is
                // passed by ref, the entry added below stays on the caller's item.
                if (p_emailItem.m_dictInternetHeaderProps == null)
                {
                    p_emailItem.m_dictInternetHeaderProps = new Dictionary<string, ArrayList>();
                }
                // A Message-ID built from InternetMessageID is supplied only when the headers had
                // none. An empty value is still passed on, and addDictValuesToMsgHeader then
                // assigns it to MessageId instead of adding a header. The same list is then stored
                // under Message-ID in the item's dictionary.
                if (!p_emailItem.m_dictInternetHeaderProps.ContainsKey("Message-ID"))
                {
                    Dictionary<string, ArrayList> tempdict = new Dictionary<string, ArrayList>();
                    ArrayList interimData = new ArrayList();
                    if (!string.IsNullOrEmpty(p_emailItem.InternetMessageID))
                    {
                        interimData.Add(p_emailItem.InternetMessageID);
                    }
                    else
                    {
                        interimData.Add("");
                    }
                    tempdict.Add("Message-ID", interimData);

                    addDictValuesToMsgHeader(tempdict, ref to_emailMesaage, false);
                    p_emailItem.m_dictInternetHeaderProps.Add("Message-ID", interimData);
                }


                // Sources are tried in this order: the HTML string, then the HTML bytes, then RTF.
                // The plain Body is considered only later, and only if html is still empty.
                if (!string.IsNullOrEmpty(p_emailItem.HTMLBody))  // for html message
                {
                    // originalCharset taken here later drives BodyEncoding. An unknown name only
                    // fails inside the guarded encoding block further down.
                    originalCharset = getCharSet(p_emailItem.HTMLBody);
                    html = p_emailItem.HTMLBody;
                }
                else if (p_emailItem.ByteArrHtmlBody != null && p_emailItem.ByteArrHtmlBody.Length > 0)
                {
                    // The bytes are decoded as UTF-8 only so getCharSet can look for a declared
                    // charset. The real decoding below uses the encoding chosen from the codepage
                    // or the charset.
                    string s = Encoding.UTF8.GetString(p_emailItem.ByteArrHtmlBody);
                    originalCharset = getCharSet(s);
                    System.Text.Encoding encoding = null;
                    // Any Internet codepage other than -1 overrides the sniffed charset, and its
                    // BodyName becomes the charset used for BodyEncoding later. For example,
                    // codepage 65001 gives UTF-8 with the BodyName "utf-8".
                    if (p_emailItem.InternetCodepage != -1)
                    {
                        encoding = System.Text.Encoding.GetEncoding(p_emailItem.InternetCodepage);
                        originalCharset = encoding.BodyName;
                    }
                    else if (originalCharset.Contains("unicode") || originalCharset.Trim() == "")
                    {
                        encoding = System.Text.Encoding.GetEncoding("utf-8");
                    }
                    else
                    {
                        // An unrecognized charset name makes GetEncoding throw. That exception
                        // reaches the outer catch, so the whole conversion is logged and returns
                        // false.
                        encoding = System.Text.Encoding.GetEncoding(originalCharset);
                        to_emailMesaage.BodyEncoding = encoding;
                    }
                    // The same byte array is decoded again with the chosen encoding. Only this
                    // result becomes the HTML body.
                    html = encoding.GetString(p_emailItem.ByteArrHtmlBody); // byte array to html
                }
                else if (!string.IsNullOrEmpty(p_emailItem.RTFBody))  // Convert RTF to html
                {
                    try
                    {
                        // Parsing, interpreting and HTML conversion run in that order through the
                        // class's Itenso-based helpers. The visual image adapter, built from the
                        // settings' file-name pattern and image format, is shared by the interpret
                        // and convert steps. Any failure is swallowed and leaves rtfToHtml empty.
                        ProgramSettings programSettings = new ProgramSettings();

                        RtfVisualImageAdapter visualImageAdapter = new RtfVisualImageAdapter(programSettings.ImageFileNamePattern, programSettings.ImageFormat);

                        IRtfGroup rtfGroup = null;
                        if (!string.IsNullOrEmpty(p_emailItem.RTFBody))
                        {
                            rtfGroup = ParseRtf(p_emailItem.RTFBody);
                        }
                        IRtfDocument rtfDocument = InterpretRtf(rtfGroup, visualImageAdapter);

                        // get HTML back
                        rtfToHtml = ConvertHtml(rtfDocument, visualImageAdapter);
                    }
                    catch (Exception)
                    {
                    }


                    // The RTF body is known to be non-empty here, so this test really depends on
                    // the conversion result. An empty result falls back to the RichTextBox plain
                    // text, stored only in rtfToHtml. A non-empty result becomes the HTML body.
                    if (!string.IsNullOrEmpty(p_emailItem.RTFBody) && string.IsNullOrEmpty(rtfToHtml))
                    {
                        // The using block disposes the RichTextBox. Assigning Rtf loads the
                        // markup, and Text returns the content without formatting.
                        using (RichTextBox rtBox = new RichTextBox())
                        {
                            rtBox.Rtf = p_emailItem.RTFBody;
                            if (!string.IsNullOrEmpty(rtBox.Text))
                                rtfToHtml = rtBox.Text;
                        }
                    }
                    else
                    {
                        // Converted HTML takes the same path as a native HTML body, so IsBodyHtml
                        // is set for it below.
                        html = rtfToHtml;
                    }
                }


                // Handling Attachment
                try
                {
                    // Errors are caught per item and again around the whole loop. One bad
                    // attachment is logged and skipped, and a failure here does not stop the rest
                    // of the conversion.
                    if (p_emailItem.Attachments != null && p_emailItem.Attachments.Count > 0)
                    {
                        string fileName = string.Empty;
                        string tempFileExt = string.Empty;
                        string tempFilePath = string.Empty;
                        string tempattachmentPath = string.Empty;
                        // Declared outside the loop, so it keeps the result of the last embedded
                        // mail converted. Each embedded mail reassigns it before it is read.
                        bool isConverted = false;


                        foreach (TORTEZA.SysMessagingItems.Attachment item in p_emailItem.Attachments)
                        {
                            if (item != null)
                            {
                                // tempFileExt starts as the item's Extension, falling back to the
                                // attachment path's extension. It is the extension given to the
                                // helper file written below.
                                tempFileExt = item.Extension;
                                try
                                {
                                    try
                                    {
                                        string uniqueFileName = string.Empty;
                                        if (string.IsNullOrEmpty(tempFileExt) && !string.IsNullOrEmpty(item.Attachment_Path))
                                        {
                                            tempFileExt = Path.GetExtension(item.Attachment_Path);
                                        }

                                        // The unique name is a new GUID plus the first extension
                                        // found in Extension, FileName or DisplayName. Only the
                                        // GUID part ends up in fileName. For example, a GUID g
                                        // with Extension ".pdf" gives "g.pdf", and fileName
                                        // becomes "g".
                                        if (!string.IsNullOrEmpty(item.Extension))
                                        {
                                            uniqueFileName = Guid.NewGuid() + item.Extension;
                                        }
                                        else if (!string.IsNullOrEmpty(Path.GetExtension(item.FileName)))
                                        {
                                            uniqueFileName = Guid.NewGuid() + Path.GetExtension(item.FileName);
                                        }

                                        // Reached only when neither Extension nor FileName yields
                                        // an extension, so in effect DisplayName's extension is
                                        // the remaining source. With no extension anywhere, the
                                        // name stays empty.
                                        if (string.IsNullOrEmpty(uniqueFileName))
                                        {
                                            if (!string.IsNullOrEmpty(item.Extension))
                                            {
                                                uniqueFileName = Guid.NewGuid() + item.Extension;
                                            }
                                            else if (!string.IsNullOrEmpty(Path.GetExtension(item.DisplayName)))
                                            {
                                                uniqueFileName = Guid.NewGuid() + Path.GetExtension(item.DisplayName);
                                            }
                                        }

                                        // Characters are cleaned before the base name is cut, so
                                        // the cut works on the cleaned string.
                                        uniqueFileName = removeInvalidChar(uniqueFileName);

                                        // The cut is made at the last dot, so dots inside the base
                                        // name are kept. A name without a dot is used whole.
                                        if (uniqueFileName.Contains("."))
                                        {
                                            fileName = uniqueFileName.Substring(0, uniqueFileName.LastIndexOf("."));
                                        }
                                        else
                                        {
                                            fileName = uniqueFileName;
                                        }
                                    }
                                    catch (Exception)
                                    {
                                        // If building the unique name throws, the original
                                        // FileName without its extension is used instead. A
                                        // FileName that is null or has no dot throws again, and
                                        // fileName keeps its value from the previous item.
                                        try
                                        {
                                            fileName = item.FileName.Substring(0, item.FileName.LastIndexOf('.'));
                                        }
                                        catch (Exception)
                                        {
                                        }
                                    }


                                    // Handling embedded message, generating msg file from embedded message and attaching it to mapi message
                                    if (item.IsEmbeded == true)
                                    {
                                        // The embedded object is recognized by its runtime type
                                        // name, compared in lower case, so only Mail items take
                                        // the recursive path. Any other embedded content goes to
                                        // the raw-bytes branch.
                                        if (item.EmbeddedMessage != null && item.EmbeddedMessage.GetType().ToString().ToLower().Equals("torteza.sysmessagingitems.mail"))
                                        {
                                            int n = 1;
                                            // Helper files go in the output file's folder, not
                                            // p_tempFolderPath. That path is only passed on to the
                                            // recursive call.
                                            string tempFldrPath = Path.GetDirectoryName(p_msgFilePath);
                                            // An empty extension defaults to .eml. An embedded
                                            // mail is converted to .msg only when its extension is
                                            // exactly ".msg", with case mattering.
                                            if (tempFileExt == "")
                                                tempFileExt = ".eml";
                                            if (string.IsNullOrEmpty(fileName))
                                                fileName = "Untitled";
                                            tempFilePath = tempFldrPath + "\\" + fileName + tempFileExt;
                                            // On a name collision, an increasing counter is
                                            // inserted before the extension. For example, if
                                            // "Untitled.eml" and "Untitled1.eml" both exist, the
                                            // loop tries "Untitled1.eml" and then settles on
                                            // "Untitled2.eml".
                                            while (System.IO.File.Exists(tempFilePath))
                                                tempFilePath = tempFldrPath + "\\" + fileName + (n++) + tempFileExt;

                                            // The cast is sound here because the type-name check
                                            // above has confirmed Mail. The local is needed
                                            // because the recursive call takes it by ref.
                                            TORTEZA.SysMessagingItems.Mail msg = (TORTEZA.SysMessagingItems.Mail)item.EmbeddedMessage;

                                            // With isRecursive 1, the nested call adds its own
                                            // output to m_tempPathAttachment and skips the
                                            // deletion step. Cleanup is left to this outermost
                                            // call, after the file has been attached.
                                            if (tempFileExt == ".msg")
                                            {
                                                isConverted = convertEmailItemToMsg(ref msg, tempFilePath, p_tempFolderPath, 1);
                                            }

                                            else
                                            {
                                                isConverted = convertEmailItemToEml(ref msg, tempFilePath, p_tempFolderPath, 1);
                                            }

                                            if (isConverted == true)
                                            {
                                                // A hidden item with a ContentID becomes an inline
                                                // attachment carrying that ID; a null ContentID also
                                                // passes this test. All other items become regular
                                                // attachments. Both branches build the same name, as
                                                // the next lines show.
                                                if (item.Hidden == true && item.ContentID != "")
                                                {
                                                    attachment = new Aspose.Email.Mail.Attachment(tempFilePath);
                                                    if (!string.IsNullOrEmpty(item.FileName))
                                                    {
                                                        if (string.IsNullOrEmpty(Path.GetExtension(item.FileName)))
                                                        {
                                                            // The display name is FileName, with tempFileExt
                                                            // added when FileName has no extension. Without a
                                                            // FileName, it is DisplayName plus tempFileExt. For
                                                            // example, FileName "report" with ".msg" gives
                                                            // "report.msg".
                                                            attachment.Name = item.FileName + tempFileExt;
                                                        }
                                                        else
                                                        {
                                                            attachment.Name = item.FileName;
                                                        }
                                                    }
                                                    else
                                                    {
                                                        attachment.Name = item.DisplayName + tempFileExt;
                                                    }

                                                    attachment.ContentId = item.ContentID; //Hidden Attachment, useful for cid in html
                                                    // The disposition records the helper file's full
                                                    // path, and it copies the item's creation time and
                                                    // size rather than reading them from the file.
                                                    attachment.ContentDisposition.FileName = tempFilePath;
                                                    attachment.ContentDisposition.Inline = true;
                                                    attachment.ContentDisposition.CreationDate = item.CreationTime;
                                                    attachment.ContentDisposition.Size = item.FileSize;
                                                    to_emailMesaage.Attachments.Add(attachment);
                                                    // The helper file is listed so the outermost call
                                                    // can delete it after saving.
                                                    m_tempPathAttachment.Add(tempFilePath);
                                                }
                                                else
                                                {
                                                    // Regular attachments get the same name and
                                                    // disposition fields as inline ones, but without a
                                                    // ContentId and with Inline set to false.
                                                    attachment = new Aspose.Email.Mail.Attachment(tempFilePath);
                                                    if (!string.IsNullOrEmpty(item.FileName))
                                                    {
                                                        if (string.IsNullOrEmpty(Path.GetExtension(item.FileName)))
                                                        {
                                                            attachment.Name = item.FileName + tempFileExt;
                                                        }
                                                        else
                                                        {
                                                            attachment.Name = item.FileName;
                                                        }
                                                    }
                                                    else
                                                    {
                                                        attachment.Name = item.DisplayName + tempFileExt;
                                                    }
                                                    attachment.ContentDisposition.FileName = tempFilePath;
                                                    attachment.ContentDisposition.Inline = false;
                                                    attachment.ContentDisposition.CreationDate = item.CreationTime;
                                                    attachment.ContentDisposition.Size = item.FileSize;
                                                    to_emailMesaage.Attachments.Add(attachment);
                                                    m_tempPathAttachment.Add(tempFilePath);
                                                }
                                            }
                                        }
                                        else
                                        {
                                            try
                                            {
                                                // Non-mail embedded content is written from its raw
                                                // bytes. An item with no bytes is skipped without a
                                                // log entry.
                                                if (item.AsArray != null)
                                                {
                                                    int n = 1;
                                                    string tempFldrPath = Path.GetDirectoryName(p_msgFilePath);
                                                    if (tempFileExt == "")
                                                        tempFileExt = ".eml";

                                                    // Unlike in the mail branch, the base name is
                                                    // cleaned again here before the path is built.
                                                    fileName = removeInvalidChar(fileName);

                                                    if (string.IsNullOrEmpty(fileName))
                                                        fileName = "Untitled";

                                                    tempFilePath = tempFldrPath + "\\" + fileName + tempFileExt;

                                                    while (System.IO.File.Exists(tempFilePath))
                                                        tempFilePath = tempFldrPath + "\\" + fileName + (n++) + tempFileExt;

                                                    tempattachmentPath = tempFilePath;
                                                    // The bytes are written before the attachment is
                                                    // created because the Attachment is built from the
                                                    // file path. The collision loop above ensures no
                                                    // existing file is overwritten.
                                                    System.IO.File.WriteAllBytes(tempattachmentPath, item.AsArray);

                                                    if (item.Hidden == true && item.ContentID != "")
                                                    {
                                                        // Same inline-versus-regular split and naming rules
                                                        // as for converted embedded mails.
                                                        attachment = new Aspose.Email.Mail.Attachment(tempattachmentPath);
                                                        if (!string.IsNullOrEmpty(item.FileName))
                                                        {
                                                            if (string.IsNullOrEmpty(Path.GetExtension(item.FileName)))
                                                            {
                                                                attachment.Name = item.FileName + tempFileExt;
                                                            }
                                                            else
                                                            {
                                                                attachment.Name = item.FileName;
                                                            }
                                                        }
                                                        else
                                                        {
                                                            attachment.Name = item.DisplayName + tempFileExt;
                                                        }
                                                        attachment.ContentId = item.ContentID; //Hidden Attachment, useful for cid in html
                                                        attachment.ContentDisposition.FileName = tempattachmentPath;
                                                        attachment.ContentDisposition.Inline = true;
                                                        attachment.ContentDisposition.CreationDate = item.CreationTime;
                                                        attachment.ContentDisposition.Size = item.FileSize;
                                                        to_emailMesaage.Attachments.Add(attachment);
                                                        m_tempPathAttachment.Add(tempattachmentPath);
                                                    }
                                                    else
                                                    {
                                                        attachment = new Aspose.Email.Mail.Attachment(tempattachmentPath);
                                                        if (!string.IsNullOrEmpty(item.FileName))
                                                        {
                                                            if (string.IsNullOrEmpty(Path.GetExtension(item.FileName)))
                                                            {
                                                                attachment.Name = item.FileName + tempFileExt;
                                                            }
                                                            else
                                                            {
                                                                attachment.Name = item.FileName;
                                                            }
                                                        }
                                                        else
                                                        {
                                                            attachment.Name = item.DisplayName + tempFileExt;
                                                        }
                                                        attachment.ContentDisposition.FileName = tempattachmentPath;
                                                        attachment.ContentDisposition.Inline = false;
                                                        attachment.ContentDisposition.CreationDate = item.CreationTime;
                                                        attachment.ContentDisposition.Size = item.FileSize;
                                                        to_emailMesaage.Attachments.Add(attachment);
                                                        m_tempPathAttachment.Add(tempattachmentPath);
                                                    }
                                                }
                                            }
                                            catch (Exception eEFile)
                                            {
                                                // Logged failures cover the file write and the
                                                // attachment creation for this item only, so the
                                                // loop moves on to the next item.
                                                this.m_objLogFile.Error(eEFile.Message + "\n" + eEFile.StackTrace);
                                            }
                                        }
                                    }
                                    else
                                    {
                                        try
                                        {
                                            // Ordinary attachments follow the same
                                            // write-then-attach steps. They keep tempFileExt as
                                            // found, with no .eml default, so the helper file may
                                            // have no extension.
                                            if (item.AsArray != null)
                                            {
                                                int n = 1;
                                                string tempFldrPath = Path.GetDirectoryName(p_msgFilePath);

                                                fileName = removeInvalidChar(fileName);

                                                if (string.IsNullOrEmpty(fileName))
                                                    fileName = "Untitled";

                                                tempFilePath = tempFldrPath + "\\" + fileName + tempFileExt;

                                                while (System.IO.File.Exists(tempFilePath))
                                                    tempFilePath = tempFldrPath + "\\" + fileName + (n++) + tempFileExt;

                                                tempattachmentPath = tempFilePath;
                                                System.IO.File.WriteAllBytes(tempattachmentPath, item.AsArray);

                                                if (item.Hidden == true && item.ContentID != "")
                                                {
                                                    // Inline attachments keep their ContentID so the
                                                    // HTML body can refer to them.
                                                    attachment = new Aspose.Email.Mail.Attachment(tempattachmentPath);
                                                    if (!string.IsNullOrEmpty(item.FileName))
                                                    {
                                                        if (string.IsNullOrEmpty(Path.GetExtension(item.FileName)))
                                                        {
                                                            attachment.Name = item.FileName + tempFileExt;
                                                        }
                                                        else
                                                        {
                                                            attachment.Name = item.FileName;
                                                        }
                                                    }
                                                    else
                                                    {
                                                        attachment.Name = item.DisplayName + tempFileExt;
                                                    }

                                                    attachment.ContentId = item.ContentID; //Hidden Attachment, useful for cid in html
                                                    attachment.ContentDisposition.FileName = tempattachmentPath;
                                                    attachment.ContentDisposition.Inline = true;
                                                    attachment.ContentDisposition.CreationDate = item.CreationTime;
                                                    attachment.ContentDisposition.Size = item.FileSize;
                                                    to_emailMesaage.Attachments.Add(attachment);
                                                    m_tempPathAttachment.Add(tempattachmentPath);
                                                }
                                                else
                                                {
                                                    attachment = new Aspose.Email.Mail.Attachment(tempattachmentPath);
                                                    if (!string.IsNullOrEmpty(item.FileName))
                                                    {
                                                        if (string.IsNullOrEmpty(Path.GetExtension(item.FileName)))
                                                        {
                                                            attachment.Name = item.FileName + tempFileExt;
                                                        }
                                                        else
                                                        {
                                                            attachment.Name = item.FileName;
                                                        }
                                                    }
                                                    else
                                                    {
                                                        attachment.Name = item.DisplayName + tempFileExt;
                                                    }
                                                    attachment.ContentDisposition.FileName = tempattachmentPath;
                                                    attachment.ContentDisposition.Inline = false;
                                                    attachment.ContentDisposition.CreationDate = item.CreationTime;
                                                    attachment.ContentDisposition.Size = item.FileSize;
                                                    to_emailMesaage.Attachments.Add(attachment);
                                                    m_tempPathAttachment.Add(tempattachmentPath);
                                                }
                                            }
                                        }
                                        catch (Exception eEFile)
                                        {
                                            this.m_objLogFile.Error(eEFile.Message + "\n" + eEFile.StackTrace);
                                        }
                                    }
                                }
                                catch (Exception eItem)
                                {
                                    // Catches errors that escape the inner handlers, such as in
                                    // the mail branch, and keeps the loop going.
                                    this.m_objLogFile.Error(eItem.Message + "\n" + eItem.StackTrace);
                                }
                            }

                        }
                    }
                }
                catch (Exception eAttachments)
                {
                    this.m_objLogFile.Error(eAttachments.Message + "\n" + eAttachments.StackTrace);
                }

                // Bcc
                MailAddress memberBCCRecipient = null;
                // BCC, CC and To are parsed the same way. A list is split on ';' when any ';' is
                // present, otherwise on ','. A value with neither separator is added whole as a
                // string.
                if (!string.IsNullOrEmpty(p_emailItem.BCC))
                {
                    if (p_emailItem.BCC.Contains(";") || p_emailItem.BCC.Contains(","))
                    {
                        string[] stringSplitter = null;
                        List<string> list = new List<string>();
                        if (p_emailItem.BCC.Contains(";"))
                        {
                            stringSplitter = p_emailItem.BCC.Trim().Split(new char[] { ';' });
                        }
                        else if (p_emailItem.BCC.Contains(","))
                        {
                            stringSplitter = p_emailItem.BCC.Trim().Split(new char[] { ',' });
                        }
                        if (stringSplitter != null && stringSplitter.Length > 0)
                        {
                            foreach (var item in stringSplitter)
                            {
                                // Entries are tested for emptiness after trimming but stored
                                // untrimmed, so a leading space after a separator is kept.
                                if (!string.IsNullOrEmpty(item.Trim()))
                                    list.Add(item);
                            }
                        }

                        foreach (var item in list)
                        {
                            if (!string.IsNullOrEmpty(item))
                            {
                                if (item.Contains("@"))
                                {
                                    if (item.Contains("<") && item.Contains(">"))
                                    {
                                        try
                                        {
                                            to_emailMesaage.Bcc.Add(item);
                                            // continue skips the MailAddress construction below
                                            // once the string form has been accepted.
                                            continue;
                                        }
                                        catch (Exception)
                                        {

                                        }
                                    }
                                    memberBCCRecipient = new MailAddress(item, item, true);
                                }
                                else
                                {
                                    // An entry without "@" is passed with an empty first argument
                                    // and the entry itself as the second.
                                    memberBCCRecipient = new MailAddress("", item, true);
                                }
                                to_emailMesaage.Bcc.Add(memberBCCRecipient);
                            }
                        }

                    }
                    else
                        to_emailMesaage.Bcc.Add(p_emailItem.BCC.ToString());

                    memberBCCRecipient = null;
                }


                // CC
                MailAddress memberCCRecipient = null;
                // Same splitting and fallback rules as for BCC, applied to the CC list.
                if (!string.IsNullOrEmpty(p_emailItem.CC))
                {
                    if (p_emailItem.CC.Contains(";") || p_emailItem.CC.Contains(","))
                    {
                        string[] stringSplitter = null;
                        List<string> list = new List<string>();
                        if (p_emailItem.CC.Contains(";"))
                        {
                            stringSplitter = p_emailItem.CC.Trim().Split(new char[] { ';' });
                        }
                        else if (p_emailItem.CC.Contains(","))
                        {
                            stringSplitter = p_emailItem.CC.Trim().Split(new char[] { ',' });
                        }
                        if (stringSplitter != null && stringSplitter.Length > 0)
                        {
                            foreach (var item in stringSplitter)
                            {
                                if (!string.IsNullOrEmpty(item.Trim()))
                                    list.Add(item);
                            }
                        }

                        foreach (var item in list)
                        {
                            if (!string.IsNullOrEmpty(item))
                            {
                                if (item.Contains("@"))
                                {
                                    if (item.Contains("<") && item.Contains(">"))
                                    {
                                        try
                                        {
                                            to_emailMesaage.CC.Add(item);
                                            continue;
                                        }
                                        catch (Exception)
                                        {

                                        }
                                    }
                                    memberCCRecipient = new MailAddress(item, item, true);
                                }
                                else
                                {
                                    memberCCRecipient = new MailAddress("", item, true);
                                }
                                to_emailMesaage.CC.Add(memberCCRecipient);
                            }
                        }
                    }
                    else
                        to_emailMesaage.CC.Add(p_emailItem.CC.ToString());

                    memberCCRecipient = null;
                }

                // To
                MailAddress memberToRecipient = null;
                // Same splitting and fallback rules as for BCC, applied to the To list.
                if (!string.IsNullOrEmpty(p_emailItem.To))
                {
                    if (p_emailItem.To.Contains(";") || p_emailItem.To.Contains(","))
                    {
                        string[] stringSplitter = null;
                        List<string> list = new List<string>();
                        if (p_emailItem.To.Contains(";"))
                        {
                            stringSplitter = p_emailItem.To.Trim().Split(new char[] { ';' });
                        }
                        else if (p_emailItem.To.Contains(","))
                        {
                            stringSplitter = p_emailItem.To.Trim().Split(new char[] { ',' });
                        }
                        if (stringSplitter != null && stringSplitter.Length > 0)
                        {
                            foreach (var item in stringSplitter)
                            {
                                if (!string.IsNullOrEmpty(item.Trim()))
                                    list.Add(item);
                            }
                        }

                        foreach (var item in list)
                        {
                            if (!string.IsNullOrEmpty(item))
                            {
                                if (item.Contains("@"))
                                {
                                    if (item.Contains("<") && item.Contains(">"))
                                    {
                                        try
                                        {
                                            to_emailMesaage.To.Add(item);
                                            continue;
                                        }
                                        catch (Exception)
                                        {

                                        }
                                    }
                                    memberToRecipient = new MailAddress(item, item, true);
                                }
                                else
                                {
                                    memberToRecipient = new MailAddress("", item, true);
                                }
                                to_emailMesaage.To.Add(memberToRecipient);
                            }
                        }
                    }
                    else
                        to_emailMesaage.To.Add(p_emailItem.To.ToString());

                    memberToRecipient = null;
                }

                // From
                if (!string.IsNullOrEmpty(p_emailItem.SenderEmailAddress) && p_emailItem.SenderEmailAddress.Contains("@"))
                {
                    if (p_emailItem.SenderName != "" && p_emailItem.SenderEmailAddress != "")
                        msgsender = new MailAddress(p_emailItem.SenderEmailAddress, p_emailItem.SenderName);
                    else
                        msgsender = new MailAddress(p_emailItem.SenderEmailAddress);
                }
                else
                {
                    if (p_emailItem.SenderName != null)
                        msgsender = new MailAddress(p_emailItem.SenderName, true);
                }
                if (msgsender != null)
                {
                    to_emailMesaage.From = msgsender;
                }

                // Subject
                if (!string.IsNullOrEmpty(p_emailItem.Subject))
                {
                    // An empty subject is not assigned, so the MailMessage keeps its default.
                    to_emailMesaage.Subject = p_emailItem.Subject;
                }

                // Body
                if (!string.IsNullOrEmpty(html))
                {
                    to_emailMesaage.HtmlBody = html;
                    to_emailMesaage.IsBodyHtml = true;
                }
                else if (!string.IsNullOrEmpty(p_emailItem.Body))
                {
                    to_emailMesaage.Body = p_emailItem.Body;
                }
                else if (!string.IsNullOrEmpty(rtfToHtml))
                    to_emailMesaage.Body = rtfToHtml;

                else if (!string.IsNullOrEmpty(p_emailItem.BodyPrefix))
                {
                    to_emailMesaage.Body = p_emailItem.BodyPrefix;
                }

                //Handling of Non English Character
                try
                {
                    // BodyEncoding is set from the charset name, and nothing is set for an empty
                    // charset. If the name is unknown, the codepage encoding is looked up only to
                    // refresh originalCharset. Both failures are swallowed.
                    if (originalCharset != "")
                    {
                        Encoding encoding = System.Text.Encoding.GetEncoding(originalCharset);
                        to_emailMesaage.BodyEncoding = encoding;
                    }
                }
                catch (Exception)
                {
                    try
                    {
                        Encoding encoding = System.Text.Encoding.GetEncoding(p_emailItem.InternetCodepage);
                        originalCharset = encoding.BodyName;
                    }
                    catch (Exception)
                    {

                    }
                }

                // Conversion to msg may throw for Importance, hence using try catch block
                try
                {
                    // Importance values other than Low, Normal and High leave the MailMessage's
                    // default priority.
                    switch (p_emailItem.Importance)
                    {
                        case (int)MailExaminerCommon.MailImportance.Low: to_emailMesaage.Priority = MailPriority.Low;
                            break;
                        case (int)MailExaminerCommon.MailImportance.Normal: to_emailMesaage.Priority = MailPriority.Normal;
                            break;
                        case (int)MailExaminerCommon.MailImportance.High: to_emailMesaage.Priority = MailPriority.High;
                            break;
                        default: break;
                    }
                }
                catch (Exception)
                {
                }
                // UnicodeFormat asks Aspose for a Unicode MAPI message. A failure here reaches the
                // outer catch, and nothing is saved.
                to_msgMessage = MapiMessage.FromMailMessage(to_emailMesaage, MapiConversionOptions.UnicodeFormat); // Convert to MapiMessage

                // The MAPI delivery and submit times use the same preference as the Date header,
                // but take the unrelabeled SentOn or ReceivedDateTime values.
                if (p_emailItem.SentOn != System.DateTime.MinValue)
                {
                    to_msgMessage.DeliveryTime = p_emailItem.SentOn;
                    to_msgMessage.ClientSubmitTime = p_emailItem.SentOn;
                }
                else if (p_emailItem.ReceivedDateTime != System.DateTime.MinValue)
                {
                    to_msgMessage.DeliveryTime = p_emailItem.ReceivedDateTime;
                    to_msgMessage.ClientSubmitTime = p_emailItem.ReceivedDateTime;
                }

                if (to_msgMessage != null)
                {
                    // Clearing MSGFLAG_UNSENT makes Outlook show the file as a sent or received
                    // item rather than a draft. All other flags are kept.
                    to_msgMessage.SetMessageFlags(to_msgMessage.Flags & ~MapiMessageFlags.MSGFLAG_UNSENT);
                    to_msgMessage.Save(p_msgFilePath);

                    // A nested call lists its own output so the outermost call deletes it once it
                    // has been embedded.
                    if (isRecursive != 0)
                    {
                        m_tempPathAttachment.Add(p_msgFilePath);
                    }

                    res = true;
                }
                else
                    res = false;


                // These disposals run only when no exception occurred earlier in the try block.
                if (to_emailMesaage != null)
                {
                    to_emailMesaage.Dispose();
                    to_emailMesaage = null;
                }
                if (to_msgMessage != null)
                {
                    to_msgMessage.Dispose();
                    to_msgMessage = null;
                }
                if (attachment != null)
                {
                    attachment.Dispose();
                    attachment = null;
                }
            }

            catch (System.Exception ex)
            {
                // The error is logged and not rethrown, so callers see only the false result. The
                // finally block still runs.
                m_objLogFile.Error(ex.Message + "\n" + ex.StackTrace);
            }

            finally
            {
                // Only the outermost call deletes the helper files, including those listed by
                // nested calls. A failed delete, for example of a file still held open, is
                // ignored, so it does not change the result.
                if (isRecursive == 0 && m_tempPathAttachment != null)
                {
                    foreach (var item in m_tempPathAttachment)
                    {
                        try
                        {
                            System.IO.File.Delete(item);
                        }
                        catch (System.Exception)
                        {
                        }
                    }
                }
            }

            // True only when the MAPI message reached Save without throwing.
            return res;
        }

        [MethodImplAttribute(MethodImplOptions.NoInlining)]
        public bool addDictValuesToMsgHeader(Dictionary<string, ArrayList> p_dictInternetHeadProps, ref Aspose.Email.Mail.MailMessage f_createMSG, bool p_bAddContenTypeToHeader)
        {
            // Returns false without copying when there is no message or its header collection
            // prints as empty.
            if (f_createMSG == null || string.IsNullOrEmpty(f_createMSG.Headers.ToString()))
            {
                return false;
            }
            bool res = false;
            // Keys are matched against this list with case mattering, so variants such as "CC" or
            // "Bcc" pass it. The lower-case check further down still drops to, cc and bcc in any
            // case.
            ArrayList blacklist = new ArrayList();
            blacklist.Add("To");
            blacklist.Add("From");
            blacklist.Add("Cc");
            blacklist.Add("Subject");
            blacklist.Add("BCc");

            try
            {
                // This string is not used again after the guard above, which already checked it.
                string headers = f_createMSG.Headers.ToString();

                if (p_dictInternetHeadProps != null && p_dictInternetHeadProps.Count > 0)
                {
                    foreach (var item in p_dictInternetHeadProps)
                    {
                        // Content-Type is copied only when the caller asks for it.
                        // convertEmailItemToMsg always passes false.
                        if (p_bAddContenTypeToHeader == false)
                        {
                            if (item.Key.CompareTo("Content-Type") == 0)
                            {
                                continue;
                            }
                        }
                        if (!blacklist.Contains(item.Key) && item.Value != null && item.Value.Count > 0)
                        {
                            // A header whose first value is empty is not added, except that for
                            // Message-ID that value is assigned to MessageId. Each non-empty list
                            // is added value by value in order, so repeated headers such as
                            // Received keep every occurrence.
                            if (!string.IsNullOrEmpty((string)item.Value[0]))
                            {
                                try
                                {
                                    // Address headers are skipped here in any case because the
                                    // recipient fields are filled from the item itself.
                                    if (item.Key.ToLower() == "to" || item.Key.ToLower() == "cc" || item.Key.ToLower() == "bcc")
                                    {
                                        continue;
                                    }
                                    // Add_ is called once per value, so a key with three values
                                    // gives three header lines of the same name.
                                    f_createMSG.Headers.Add_(item.Key, (string)item.Value[0]);
                                    if (item.Value.Count > 1)
                                    {
                                        for (var i = 1; i < item.Value.Count; i++)
                                        {
                                            f_createMSG.Headers.Add_(item.Key, (string)item.Value[i]);
                                        }
                                    }
                                }
                                catch (Exception)
                                {
                                }
                            }
                            else if (item.Key == "Message-ID")
                            {
                                f_createMSG.MessageId = (string)item.Value[0];
                            }
                            // res becomes true for any key that passes the blacklist with a value
                            // list, even when adding it threw. Keys dropped by the lower-case
                            // address check do not set it.
                            res = true;
                        }
                    }
                }
            }
            catch (Exception)
            {
            }

            // False also covers an empty or null dictionary, or one containing only blacklisted or
            // skipped keys.
            return res;
        }


        [MethodImplAttribute(MethodImplOptions.NoInlining)]
        public bool convertEmailItemToEml(ref TORTEZA.SysMessagingItems.Mail p_emailItem, string p_emlFilePath, string p_tempFolderPath)
        {
            // Forwards with isRecursive 0, so the EML conversion runs as an outermost call rather
            // than a nested one.
            return convertEmailItemToEml(ref p_emailItem, p_emlFilePath, p_tempFolderPath, 0);
        }

    }
}
