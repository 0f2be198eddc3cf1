/*
 * Writes mail items into mbox files under the directory of the path passed to the constructor,
 * with one file per folder. AddFolder and AddItem turn a folder path into a directory and file
 * name, open that file with createMboxFile, and then close it again. For each mail, AddItem picks
 * addEMLFromPath when the mail has an EML file path and addEMLFromMIME when it does not. Each of
 * those writes a "From " separator line, the message MIME and a blank line through
 * MboxBinaryWriter. The shared oMBoxFile and MboxBinaryWriter fields hold the open target, so a
 * file must be opened before any write and closed before the next folder is opened.
 */
using TORTEZA.Writer;
using TORTEZA.SysMessagingItems;
using System;
using System.Collections;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.IO;
using Logger;
using Chilkat;
using TORTEZA.MessagingHelper;
using Microsoft.Win32.SafeHandles;
using System.Runtime.InteropServices;
using TORTEZA.Writer.SysWriterCommon;

namespace TORTEZA.MboxWriter
{
    /// <summary>
    /// Mbox writer that keeps at most one open mbox file at a time in its instance fields. It is
    /// not built for use from several threads at once, because every call replaces those shared
    /// fields.
    /// </summary>
    internal class MboxWriterExecution : MboxWriter
    {
        /// <summary>
        /// Root directory for all output: the directory part of the path given to the constructor,
        /// not the file itself.
        /// </summary>
        private string m_DestinationFolder;      
        /// <summary>
        /// Size limit copied from the create parameters; none of the methods shown here read it.
        /// </summary>
        private long m_Size;
        private bool m_IsHTML;
        private ExceptionLogger m_LogFileObj;
        /// <summary>
        /// Hashtable created in the constructor; none of the methods shown here read it.
        /// </summary>
        private Hashtable m_CreatedFolders;
        private Guid m_guid;
        /// <summary>
        /// Chooses in createMboxFile(string) whether a new file is truncated (Overwrite) or
        /// appended to (Append).
        /// </summary>
        private Writer.SysWriterCommon.Mode m_Mode;

        /// <summary>
        /// The currently open mbox stream; SaveMBox and AddItem's finally block close it and set it
        /// to null.
        /// </summary>
        internal FileStream oMBoxFile;
        internal BinaryWriter MboxBinaryWriter;
        /// <summary>
        /// Set by checkIfMinimumSpaceAvailableAtDestination when free space is too small; AddItem
        /// reads it right after the check and clears it after each mail.
        /// </summary>
        public bool m_ExportFaildDueToDriveFullError { get; set; }
        /// <summary>
        /// When true, mbox files are named after the folder with no ".mbox" extension.
        /// </summary>
        private bool m_blMboxWriterAsThunderbird;
        
        #region constructor

        /// <summary>
        /// Any exception while reading the parameters is logged and not rethrown. In that case the
        /// later assignments are skipped: for example, an invalid path leaves m_Mode at its default
        /// and m_guid at Guid.Empty.
        /// </summary>
        public MboxWriterExecution (CreateWriterParams p_objCreateParam)
        {
            m_DestinationFolder = String.Empty;
            m_Size = 0;
            m_IsHTML = false;
            m_LogFileObj = new ExceptionLogger("SysFolderHierarchyView");
            m_CreatedFolders = new Hashtable();
            m_blMboxWriterAsThunderbird = false;

            try
            {
                //Input paramerter p_objCreateParam.p_strPath is the path of MBox file
                m_DestinationFolder = Path.GetDirectoryName(p_objCreateParam.p_strPath);
                m_Mode = p_objCreateParam.objMode;
                m_Size = p_objCreateParam.SizeLimit;
                m_IsHTML = p_objCreateParam.IsHtml;
                // A fresh identifier for each writer instance, returned by GetWriterID.
                m_guid = Guid.NewGuid();
                m_blMboxWriterAsThunderbird = p_objCreateParam.UseMboxWriterForThunderbird;
            }
            catch (Exception ex) 
            {
                m_LogFileObj.LogError("SysFolderHierarchyView", "MboxWriter (constructor)", ex.Message);
            }
        }
          
        #endregion constructor

        #region miscellaneous functions

        /// <summary>
        /// Opens p_FilePath as the current mbox target and sets oMBoxFile and MboxBinaryWriter. If
        /// the normal open throws, it falls back to a long-path Win32 handle. If that also fails,
        /// the error is logged and the fields keep their earlier values.
        /// </summary>
        private void createMboxFile(string p_FilePath)
        {
            // Overwrite uses FileMode.Create, which truncates an existing file. Append opens at
            // the end and creates the file if it is missing. For any other mode oMBoxFile keeps
            // its previous value.
            try
            {
                //Mode.Overwrite
                if (m_Mode == Writer.SysWriterCommon.Mode.Overwrite) oMBoxFile = new FileStream(p_FilePath, FileMode.Create);
                if (m_Mode == Writer.SysWriterCommon.Mode.Append) oMBoxFile = new FileStream(p_FilePath, FileMode.Append, FileAccess.Write);
                MboxBinaryWriter = new BinaryWriter(oMBoxFile);
            }
            catch (Exception Ex)
            {
                try
                {
                    // The \\?\ prefix lets the Win32 CreateFile call accept paths longer than the
                    // normal path limit.
                    string longPath = String.Concat(@"\\?\", p_FilePath);
                    // Opens for write with no sharing and CreateAlways, so in this fallback an
                    // existing file is truncated whichever mode is set.
                    SafeFileHandle fileHandle = FilePathCreation.CreateFile(longPath, FilePathCreation.EFileAccess.GenericWrite, FilePathCreation.EFileShare.None,IntPtr.Zero,FilePathCreation.ECreationDisposition.CreateAlways, 0, IntPtr.Zero);
                    int err = Marshal.GetLastWin32Error();
                    // An invalid handle is only logged; no stream is built, and callers that write
                    // afterwards work with whatever writer was there before.
                    if (fileHandle.IsInvalid)
                    {
                        m_LogFileObj.LogError("SysFolderHierarchyView", "createMboxFile", "File handle is invalid.");
                    }
                    else
                    {
                        //Mode.Overwrite
                        if (m_Mode == Writer.SysWriterCommon.Mode.Overwrite) oMBoxFile = new FileStream(fileHandle, FileAccess.Write);
                        if (m_Mode == Writer.SysWriterCommon.Mode.Append) oMBoxFile = new FileStream(fileHandle, FileAccess.Write); 
                        MboxBinaryWriter = new BinaryWriter(oMBoxFile);
                    }
                }
                catch (Exception e)
                {
                    m_LogFileObj.LogError("SysFolderHierarchyView", "createMboxFile", e.Message);
                }
            }
        }
        #endregion miscellaneous functions
        
        #region Methods    implementation
        
        /// <summary>
        /// Makes sure the directory and the mbox file for a folder exist, then closes the file
        /// again. It returns true once that sequence runs, even if creating the directory failed
        /// and was logged, and false for a null folder or an exception.
        /// </summary>
        public override bool AddFolder(Folder p_objFolder)
        {
            bool retVal = false;            
            string fileName = String.Empty;            

            try
            {
                if (p_objFolder != null)
                {

                    // The folder name is changed in place on the caller's Folder object, so later
                    // AddItem calls see the cleaned or shortened name.
                    if (! string.IsNullOrEmpty(p_objFolder.m_strFolderName))
                        p_objFolder.m_strFolderName = MailManipulator.RemoveInvalidCharsFromFileName(p_objFolder.m_strFolderName);
                    else
                        p_objFolder.m_strFolderName = "LongPathMailStore";
                    // The folder's own path under the destination keeps the source hierarchy.
                    // RemoveInvalidChar strips empty segments and invalid characters first.
                    string path = m_DestinationFolder + Path.DirectorySeparatorChar + RemoveInvalidChar(p_objFolder.m_folderPath);
                    // 248 is the directory-length limit of the legacy Windows path APIs. Longer
                    // paths are flattened into a fixed subfolder named after the folder.
                    if (path.Length > 248)
                    {
                        if (!string.IsNullOrEmpty (p_objFolder.m_strFolderName)) 
                        {
                            // Keeps at most the first 20 characters: a 35-character name becomes
                            // 20 characters, and a 12-character name stays as it is.
                            p_objFolder.m_strFolderName = p_objFolder.m_strFolderName.Substring(0, Math.Min(20, p_objFolder.m_strFolderName.Length));
                            path = m_DestinationFolder + @"\CDTPL" + @"\" + p_objFolder.m_strFolderName;
                        } else 
                            path = m_DestinationFolder + @"\LongPathMailsFolder" + @"\LongPathMailStore";
                    }
                    try
                    {
                        if (!Directory.Exists(path))
                            Directory.CreateDirectory(path);
                    }
                    catch (Exception Ex)
                    {
                        m_LogFileObj.LogError("SysFolderHierarchyView", "AddFolder", Ex.Message);
                    }

                    // Only reached with more than 64 characters when the path was short enough
                    // that the 20-character cut above did not run. A 70-character name becomes its
                    // first 20 characters plus "LongPathFile", 32 characters in all.
                    if (p_objFolder.m_strFolderName.Length > 64)
                    {
                        p_objFolder.m_strFolderName = p_objFolder.m_strFolderName.Substring(0, 20) + "LongPathFile";
                    }
                    fileName = string.Empty;
                    // The same name rules appear in AddItem, so both methods must build the same
                    // file name for a folder's items to land in the file AddFolder created.
                    if (m_blMboxWriterAsThunderbird)
                    {
                        fileName = path.TrimEnd('\\') + Path.DirectorySeparatorChar + p_objFolder.m_strFolderName;

                    }
                    else
                        fileName = path.TrimEnd('\\') + @"\" + p_objFolder.m_strFolderName + ".mbox";                    
                    // A new file is opened by m_Mode, while an existing one is always opened for
                    // appending by the two-argument overload.
                    if (!File.Exists(fileName))
                        createMboxFile(fileName);
                    else
                        createMboxFile(fileName, true);
                    // Closes the stream right away, so AddFolder leaves behind an empty or
                    // unchanged file on disk and no open handle.
                    SaveMBox();
                    MboxBinaryWriter = null;
                    retVal = true;
                }
                else
                    retVal = false;
            }
            catch (Exception Ex) 
            {
                m_LogFileObj.LogError("SysFolderHierarchyView", "AddFolder", Ex.Message);
            }

            return retVal;
        }
        
        /// <summary>
        /// Creates the folder's mbox file if it is missing, then writes each item through AddItem.
        /// The return value reflects only the last item; an empty array returns false.
        /// </summary>
        public override bool AddFolderItems(Folder p_objFolder, CreateParams [] p_objCreateParamsItem)
        {
            bool retVal = false;
            try
            {
                if (p_objFolder != null)
                {
                    // This name is built straight under the destination from m_strFolderName,
                    // without the hierarchy, length or extension rules that AddFolder and AddItem
                    // apply.
                    string fileName = m_DestinationFolder + Path.DirectorySeparatorChar + p_objFolder.m_strFolderName + ".mbox";
                    if (!File.Exists(fileName)) 
                    {
                        createMboxFile(fileName);
                        SaveMBox();
                        MboxBinaryWriter = null;
                    }
                }
                // A null p_objCreateParamsItem makes foreach throw; the exception is logged and
                // false is returned.
                foreach (CreateParams item in p_objCreateParamsItem)
                {                    
                    retVal = AddItem(p_objFolder, item);
                }
            }
            catch (Exception ex) 
            {
                m_LogFileObj.LogError("SysFolderHierarchyView", "AddFolderItems", ex.Message);
            }
            return retVal;
        }

        /// <summary>
        /// Compares the free space on the drive holding DestinationFolderPath with f_SizeOfOBJ
        /// bytes. When space is short it raises the drive-full event and sets
        /// m_ExportFaildDueToDriveFullError.
        /// </summary>
        public void checkIfMinimumSpaceAvailableAtDestination(string DestinationFolderPath, int f_SizeOfOBJ)
        {
            try
            {
                string _destinationDriveRoot = null;


                if (!String.IsNullOrEmpty(DestinationFolderPath))
                {
                    _destinationDriveRoot = Path.GetPathRoot(DestinationFolderPath);                    
                }

                // For a null or empty path _destinationDriveRoot stays null, DriveInfo throws, and
                // the exception is only logged, so the flag stays unset.
                System.IO.DriveInfo destinationDrive = new System.IO.DriveInfo(_destinationDriveRoot);
                // AvailableFreeSpace counts only the bytes available to the current user, which
                // can be less than the drive's total free space.
                if (destinationDrive.AvailableFreeSpace < f_SizeOfOBJ)
                {
                    RaiseOnExportDriveFull();
                    m_ExportFaildDueToDriveFullError = true;
                }
            }
            catch (Exception ex) 
            {
                m_LogFileObj.LogError("SysFolderHierarchyView", "checkIfMinimumSpaceAvailableAtDestination", ex.Message);
            }
        }

        /// <summary>
        /// Writes one item into its folder's mbox file. It opens the file, appends the mail, raises
        /// a success or failure event and always closes the file in finally. It returns true when
        /// no exception escapes, including for item types that are not written and for mails whose
        /// write failed.
        /// </summary>
        public override bool AddItem(Folder p_objFolder, CreateParams p_objItems)
        {
            bool isExportSuccess = false;
            Chilkat.Email oChilkatEmail = null;
            ItemInfo iteminfo = new ItemInfo();            
            GenericMessageItem f_objGnrcItem = p_objItems.objGenericMsgItem;
            string fileName = String.Empty;            
            try
            {
                //create folder if null to write Export File                
                if (p_objFolder != null)
                {
                    // Unlike AddFolder, leading backslashes are trimmed before joining, so the
                    // separator after m_DestinationFolder is not doubled.
                    string path = m_DestinationFolder + @"\" + RemoveInvalidChar(p_objFolder.m_folderPath).TrimStart('\\');

                    if (!String.IsNullOrEmpty(p_objFolder.m_strFolderName))
                        p_objFolder.m_strFolderName = MailManipulator.RemoveInvalidCharsFromFileName(p_objFolder.m_strFolderName);
                    else
                        p_objFolder.m_strFolderName = "LongPathMailStore";
                    // The same 248-character fallback as AddFolder, but the empty-name branch here
                    // also places the file under the CDTPL subfolder.
                    if (path.Length > 248)
                    {
                        if (!string.IsNullOrEmpty (p_objFolder.m_strFolderName))
                        {
                            p_objFolder.m_strFolderName = p_objFolder.m_strFolderName.Substring(0, Math.Min(20, p_objFolder.m_strFolderName.Length));
                            path = m_DestinationFolder + @"\CDTPL" + @"\" + p_objFolder.m_strFolderName;
                        } else 
                            path = m_DestinationFolder + @"\CDTPL" + @"\LongPathMailStore";
                    }
                    try
                    {
                        if (!Directory.Exists(path))
                            Directory.CreateDirectory(path);
                    }
                    catch (Exception) { }

                    // Same 64-character rule as AddFolder: the first 20 characters plus
                    // "LongPathFile".
                    if (p_objFolder.m_strFolderName.Length > 64)
                    {
                        p_objFolder.m_strFolderName = p_objFolder.m_strFolderName.Substring(0, 20) + "LongPathFile";
                    }
                    fileName = string.Empty;
                    if (m_blMboxWriterAsThunderbird)
                    {
                        fileName = path.TrimEnd('\\') + Path.DirectorySeparatorChar + p_objFolder.m_strFolderName;

                    }
                    else
                        fileName = path.TrimEnd('\\') + Path.DirectorySeparatorChar + p_objFolder.m_strFolderName + ".mbox";                    
                    // An existing file is appended to, so repeated AddItem calls add one message
                    // after another to the same file.
                    if (!File.Exists(fileName))
                        createMboxFile(fileName);
                    else
                    {
                        createMboxFile(fileName, true);
                    }
                }

                // p_objFolder is dereferenced from here on, so a null folder ends in the catch
                // block and a false return.
                isExportSuccess = false;
                oChilkatEmail = null;
                iteminfo = new ItemInfo();
                // ItemInfo carries the folder path and reader ID to the success and failure
                // events.
                iteminfo.FolderPath = p_objFolder.m_folderPath;
                iteminfo.ReaderID = p_objFolder.m_objFolderID.m_objMailboxId.m_strReaderID.ToString();

                if (f_objGnrcItem != null)
                {
                    switch(f_objGnrcItem.m_objIPMClassType)
                    {
                        case IPMClassType.IPM_NOTE:
                        case IPMClassType.EML:
                        case IPMClassType.Standard:

                            // The mail's Size is checked against free space before anything is
                            // written. When space is short, nothing is written, isExportSuccess
                            // stays false and the failure event fires.
                            checkIfMinimumSpaceAvailableAtDestination(m_DestinationFolder, ((Mail)p_objItems.objGenericMsgItem).Size);
                            if (!m_ExportFaildDueToDriveFullError)
                            {
                                Mail p_objMail = (Mail)f_objGnrcItem;
                                if (string.IsNullOrEmpty(p_objMail.m_strEMLFilePath))
                                    isExportSuccess = addEMLFromMIME(p_objMail);
                                else
                                    isExportSuccess = addEMLFromPath(p_objMail.m_strEMLFilePath, p_objMail);
                                iteminfo.Subject = p_objMail.Subject;
                                iteminfo.Type = ItemType.MessageItem;
                            }
                            // Cleared after each mail so one drive-full result does not block the
                            // next item; a later check sets it again if space is still short.
                            m_ExportFaildDueToDriveFullError = false;
                            // The events fire for every mail of these three class types, with
                            // Subject and Type filled in only when the write was attempted.
                            if (isExportSuccess)
                                RaiseOnExportSuccess(iteminfo);
                            else
                                RaiseOnExportFailure(iteminfo);
                            break;
                    }
                }                
                // Items of any other class type take no branch of the switch and still return
                // true, with no event raised.
                return true;
            }
            catch (Exception ex) 
            {
                m_LogFileObj.LogError("SysFolderHierarchyView", "AddItem", ex.Message);
                return false;
            }
            finally
            {
                // Flushing and closing the writer also closes the underlying stream; oMBoxFile is
                // then closed and disposed again and set to null, so the next call starts clean.
                if (MboxBinaryWriter != null)
                {
                    MboxBinaryWriter.Flush();
                }
                if (MboxBinaryWriter != null)
                {
                    MboxBinaryWriter.Close();
                    MboxBinaryWriter = null;
                }
                if (oMBoxFile != null)
                {
                    oMBoxFile.Close();
                    oMBoxFile.Dispose();
                    oMBoxFile = null;
                }
            }
        }

        /// <summary>
        /// Cleans each backslash-separated segment of a path for the file system. For example
        /// "\Inbox\a:b\" becomes "Inbox\a_b". A null input throws inside the try and returns an
        /// empty string.
        /// </summary>
        public static string RemoveInvalidChar(string strString)
        {
            string FucntionName = "RemoveInvalidChar";
            string returnString = "";
            try
            {
                // Splitting on backslash only means forward slashes are treated as invalid file
                // name characters within a segment and turned into '_'.
                string[] stringArray = strString.Split('\\');
                for (int i = 0; i < stringArray.Length; i++)
                {
                    // Empty segments, from leading, trailing or doubled backslashes, are dropped,
                    // so "\\A\\\\B" gives "A\B".
                    if (!string.IsNullOrEmpty(stringArray[i]))
                    {
                        foreach (char invalidFileNameChar in Path.GetInvalidFileNameChars())
                        {
                            stringArray[i] = stringArray[i].Replace(invalidFileNameChar, '_');
                        }
                        returnString = returnString + @"\" + stringArray[i];
                    }
                }
            }
            catch (Exception) { }
            // Each kept segment was added with a leading backslash, so the first one is trimmed
            // here.
            return returnString.TrimStart('\\');
        }

        /// <summary>
        /// Always opens for appending, creating the file if needed, whatever m_Mode says;
        /// p_AlreadyExistFlag only selects this overload. On failure the error is logged and the
        /// fields are left unchanged.
        /// </summary>
        private void createMboxFile(string p_FilePath,bool p_AlreadyExistFlag)
        {            
            try
            {                
                oMBoxFile = new FileStream(p_FilePath, FileMode.Append, FileAccess.Write);
                MboxBinaryWriter = new BinaryWriter(oMBoxFile);
            }
            catch (Exception ex)
            {
                m_LogFileObj.LogError("SysFolderHierarchyView", "createMboxFile", ex.Message + ex.StackTrace);
            }
        }

        /// <summary>
        /// Loads the mail from the EML file at sEMLPath, rebuilds its attachments from p_objMail,
        /// escapes "From" body lines and appends the result as one mbox message. The return value
        /// is the result of LoadEml, so it is true when loading worked even if a later step was
        /// logged. The exception is the MIME-failure path, which returns false after writing the
        /// raw file.
        /// </summary>
        public bool addEMLFromPath(string sEMLPath, Mail p_objMail)
        {
            Chilkat.Email oChilkat = null;
            string sEMLData = "";
            string s = null;
            bool retVal = false;
            string foldername = "BRASATRO";
            // Per-user application data folder that holds temporary EML files for embedded
            // messages.
            string folderPath = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData) + "\\" + foldername + "\\PrinoVex Exchange Recovery";

            MailManipulator msgHelper = new MailManipulator();
            Mail embeddedMail = null;
            string tempLocation = null;


            //Saving message as temp EML and then using this EML path to reads the content 
            String emlPath = null;
            // Temp eml location for embedded msgs.
            string destPath = null;
            try
            {
                oChilkat = new Chilkat.Email();

                try
                {
                    // If LoadEml throws, the same call is tried once more. A second exception goes
                    // to the outer catch, and the method returns false.
                    retVal = oChilkat.LoadEml(sEMLPath);
                }
                catch (Exception Ex)
                {
                    // A failed load, whether it throws or returns false, never reaches the write
                    // step, so nothing is appended for that mail.
                    retVal = oChilkat.LoadEml(sEMLPath);
                }
                if (retVal == false)
                {
                    throw new Exception(oChilkat.LastErrorText);
                }            


                // The mbox separator line reads "From", the sender, a three-letter weekday, a
                // three-letter month name from the current culture, the day with no padding, the
                // time of day and the year. Any failure while building it is ignored and leaves a
                // partial line.
                StringBuilder sEML = new StringBuilder("From ");
                String senderAddress = formatSenderEmailAddress(oChilkat.FromAddress);
                try
                {
                    // The separator line uses the raw FromAddress, not the formatted senderAddress
                    // computed above.
                    sEML = sEML.Append(oChilkat.FromAddress).Append(" ").Append(oChilkat.LocalDate.DayOfWeek.ToString().Substring(0, 3)).Append(" ");
                    sEML = sEML.Append(oChilkat.LocalDate.ToString("MMMM").Substring(0, 3)).Append(" ").Append(oChilkat.LocalDate.Day).Append(" ").Append(oChilkat.LocalDate.TimeOfDay.ToString()).Append(" ").Append(oChilkat.LocalDate.Year);
                }
                catch (Exception) { }

                // All attachments loaded from the file are removed and then rebuilt from
                // p_objMail.Attachments, so the output holds the Mail object's attachments and not
                // the file's.
                oChilkat.DropAttachments();

                try
                {
                    String sAttachPath = null;
                    // Each attachment is written as a file under the destination's Attach folder,
                    // attached from there and then deleted. Failures affect only that attachment
                    // and are logged.
                    if (p_objMail.Attachments != null)
                    {
                        for (int iAttachCount = 0; iAttachCount < p_objMail.Attachments.Count; iAttachCount++)
                        {
                            try
                            {

                                Attachment mailAttach = (Attachment)p_objMail.Attachments[iAttachCount];
                                // Inline parts stay in the mail's related part after DropAttachments.
                                if (mailAttach.Hidden) continue;
                                sAttachPath = m_DestinationFolder;
                                sAttachPath = sAttachPath + Path.DirectorySeparatorChar + "Attach";
                                if (!Directory.Exists(sAttachPath))
                                {
                                    Directory.CreateDirectory(sAttachPath);
                                }
                                mailAttach.FileName = Path.GetFileName(MailManipulator.RemoveInvalidCharsFromFileName(mailAttach.FileName));
                                // Names of 200 characters or more are cut to their first 100
                                // characters; shorter names are kept as they are.
                                if (mailAttach.FileName.Length >= 200)
                                {
                                    mailAttach.FileName = mailAttach.FileName.Substring(0, 100);
                                }
                                sAttachPath = sAttachPath + Path.DirectorySeparatorChar + mailAttach.FileName;


                                // An embedded message with no bytes is converted to a temporary
                                // EML file, and that file's bytes become the attachment content,
                                // saved under the attachment name plus ".eml".
                                if (mailAttach.AsArray == null)
                                {
                                    if (mailAttach.IsEmbeded)
                                    {
                                        if (mailAttach.EmbeddedMessage != null)
                                        {
                                            msgHelper = new MailManipulator();
                                            embeddedMail = (Mail)mailAttach.EmbeddedMessage;

                                            // A new GUID for each embedded message keeps temporary
                                            // EML names from clashing inside the shared
                                            // application data folder.
                                            emlPath = Guid.NewGuid().ToString();
                                            destPath = folderPath;
                                            tempLocation = destPath + @"\" + emlPath + ".eml";
                                            Directory.CreateDirectory(destPath);
                                            msgHelper.convertEmailItemToEml(ref embeddedMail, tempLocation, destPath);

                                            mailAttach.AsArray = System.IO.File.ReadAllBytes(tempLocation);

                                            // The ".eml" suffix is added only for converted
                                            // embedded messages; other attachments keep their
                                            // cleaned names.
                                            sAttachPath = sAttachPath + ".eml";

                                        }
                                    }
                                }
                                byte[] data = mailAttach.AsArray;
                                try
                                {
                                    System.IO.File.WriteAllBytes(sAttachPath, data);
                                    oChilkat.AddFileAttachment(sAttachPath);
                                }
                                catch (Exception ex)
                                {
                                    m_LogFileObj.LogError("SysFolderHierarchyView", "test3", ex.Message);
                                }

                                // The attachment file is deleted right after AddFileAttachment.
                                // The temporary EML of an embedded message is removed as well if
                                // one was made for this attachment.
                                System.IO.File.Delete(sAttachPath);

                                if (System.IO.File.Exists(tempLocation)) System.IO.File.Delete(tempLocation);

                            }
                            catch (Exception ex)
                            {
                                m_LogFileObj.LogError("SysFolderHierarchyView", "test2", ex.Message);
                                m_LogFileObj.LogError("SysFolderHierarchyView", "addEMLFromPath", ex.Message);
                            }

                        }
                    }
                    // Removes the whole Attach folder once all attachments are done; this throws
                    // when no attachment created it, and that exception is ignored.
                    sAttachPath = m_DestinationFolder + Path.DirectorySeparatorChar + "Attach";
                    Directory.Delete(sAttachPath, true);
                }
                catch (Exception) { }
                
                try
                {
                    if (oChilkat.HasHtmlBody())
                    {
                        // In mbox a line starting with "From" begins a new message. Adding a space
                        // after each newline before "From" or "from" keeps body lines from being
                        // read as separators.
                        string body = oChilkat.GetHtmlBody().Replace("\nFrom", "\n From").Replace("\nfrom", "\n from");
                        oChilkat.SetHtmlBody(body);
                    }
                    else
                    {
                        // Only one body is escaped: the HTML body when present, otherwise the
                        // plain Body.
                        oChilkat.Body = oChilkat.Body.Replace("\nFrom", "\n From").Replace("\nfrom", "\n from");
                    }

                    try
                    {
                        sEMLData = null;

                        // GetMime renders the whole mail, with headers, escaped body and rebuilt
                        // attachments, as the text that follows the separator line.
                        sEMLData = oChilkat.GetMime();
                        try
                        {
                            // For the two listed status header values, both that status line and
                            // the all-zero second status line are replaced by a fixed marker
                            // string.
                            if (sEMLData.Contains("X-Mozilla-Status: 0008"))
                            {
                                //We are replacing the status for all those mails which were received by SMTP
                                sEMLData = sEMLData.Replace("X-Mozilla-Status: 0008", "prinovexosrx");
                                sEMLData = sEMLData.Replace("X-Mozilla-Status2: 00000000", "prinovexosrx");
                            }
                            if (sEMLData.Contains("X-Mozilla-Status: 0809"))
                            {
                               // We are replacing the status for all those mails which were draft SMTP which were never sent.
                               
                                sEMLData = sEMLData.Replace("X-Mozilla-Status: 0809", "prinovexosrx");
                                sEMLData = sEMLData.Replace("X-Mozilla-Status2: 00000000", "prinovexosrx");
                            }
                        }
                        catch (Exception) { }
                    }
                    catch (Exception Ex)
                    {
                        try
                        {
                            WriteBinary(sEMLPath, sEML);
                            return false;
                        }
                        catch (Exception ex)
                        {
                            m_LogFileObj.LogError("SysFolderHierarchyView", "addEMLFromPath", Ex.Message);
                        }
                    }
                }
                catch (Exception Ex)
                {
                    m_LogFileObj.LogError("SysFolderHierarchyView", "addEMLFromPath", Ex.Message);
                }

                try
                {
                    // Drops one trailing CRLF so the message ends with exactly one line break plus
                    // one blank line. If sEMLData is null or shorter than two characters,
                    // Substring throws and the catch writes the raw file through WriteBinary.
                    if (sEMLData.Substring(sEMLData.Length - 2, 2) == "\r\n")
                    {
                        sEMLData = sEMLData.Substring(0, sEMLData.Length - 2);
                    }

                    // For example, MIME text "H\r\n\r\nB\r\n" is written as the separator line,
                    // CRLF, "H\r\n\r\nB" and then "\r\n\r\n", all encoded as UTF-8.
                    s = sEML.ToString() + "\r\n" + sEMLData + "\r\n\r\n";
                    MboxBinaryWriter.Write(System.Text.Encoding.UTF8.GetBytes(s));
                }
                catch (Exception Ex)
                {
                    try
                    {
                        WriteBinary(sEMLPath, sEML);
                    }
                    catch (Exception ex)
                    {
                        m_LogFileObj.LogError("SysFolderHierarchyView", "addEMLFromPath", ex.Message);
                    }
                }
            }
            catch (Exception Ex)
            {
                m_LogFileObj.LogError("SysFolderHierarchyView", "addEMLFromPath", Ex.Message);
            }
            finally
            {
                // Disposes the Chilkat object and any embedded Mail on every path, including the
                // early return false. It then forces a garbage collection after each message.
                if (oChilkat != null)
                {
                    oChilkat.Dispose();
                    oChilkat = null;
                }
                if( embeddedMail != null)
                {
                    embeddedMail.Dispose();
                    embeddedMail = null;
                }
                if (msgHelper != null)
                {                   
                    msgHelper = null;
                }
                sEMLData = null;
                s = null;
                System.GC.Collect();
            }
            return retVal;
        }

        /// <summary>
        /// Fallback writer that copies the source EML file as the message body. It writes the
        /// separator line, then each source line ended with CRLF whatever its original line ending,
        /// then a blank line, with no "From" escaping. It needs MboxBinaryWriter to be open.
        /// </summary>
        private void WriteBinary(string sEMLPath, StringBuilder sEML)
        {
            try
            {
                StringBuilder sbSourceEML = new StringBuilder();
                // sbSourceEML is created but not used by the writes that follow.
                MboxBinaryWriter.Write(System.Text.Encoding.UTF8.GetBytes(sEML.ToString()));
                MboxBinaryWriter.Write(System.Text.Encoding.UTF8.GetBytes("\r\n"));
                string sLine;
                StreamReader objStreamReaderFile = new StreamReader(sEMLPath);
                // StreamReader's default UTF-8 decoding is used, and each line is encoded back as
                // UTF-8.
                while ((sLine = objStreamReaderFile.ReadLine()) != null)
                {
                    MboxBinaryWriter.Write(System.Text.Encoding.UTF8.GetBytes(sLine + "\r\n"));
                }
                objStreamReaderFile.Close();
                objStreamReaderFile.Dispose();
                MboxBinaryWriter.Write(System.Text.Encoding.UTF8.GetBytes("\r\n\r\n"));
            }
            catch (Exception ex)
            {
                m_LogFileObj.LogError("SysFolderHierarchyView", "WriteBinary", ex.Message);
            }
            finally
            {
                System.GC.Collect();
            }
        }

        /// <summary>
        /// Builds a Chilkat email from the fields of a Mail that has no EML file and appends it as
        /// one mbox message. It returns false only when an exception reaches the outer catch;
        /// attachment errors are logged and skipped.
        /// </summary>
        private bool addEMLFromMIME(Mail p_objMail)
        {
            string sEMLData = string.Empty;
            string s = string.Empty;
            string fromAddress = string.Empty;
            Chilkat.Email oEmail = null;

            try
            {
                oEmail = new Chilkat.Email();
                // Add/extract values to oEmail and add it to mbox file
                if (!String.IsNullOrEmpty(p_objMail.To)) oEmail.AddMultipleTo(p_objMail.To);
                if (!String.IsNullOrEmpty(p_objMail.CC)) oEmail.AddMultipleCC(p_objMail.CC);
                if (!String.IsNullOrEmpty(p_objMail.BCC)) oEmail.AddMultipleBcc(p_objMail.BCC);
                if (!String.IsNullOrEmpty(p_objMail.Subject)) oEmail.Subject = p_objMail.Subject;
                // The From header goes through formatSenderEmailAddress, so it is never empty and
                // always contains "@".
                oEmail.FromAddress = formatSenderEmailAddress(p_objMail.SenderEmailAddress);

                // Same separator format as addEMLFromPath, but based on the raw SenderEmailAddress
                // and ReceivedDateTime.
                StringBuilder sEML = new StringBuilder("From ");
                sEML = sEML.Append(p_objMail.SenderEmailAddress).Append(" ").Append(p_objMail.ReceivedDateTime.DayOfWeek.ToString().Substring(0, 3)).Append(" ");
                sEML = sEML.Append(p_objMail.ReceivedDateTime.ToString("MMMM").Substring(0, 3)).Append(" ").Append(p_objMail.ReceivedDateTime.Day).Append(" ").Append(p_objMail.ReceivedDateTime.TimeOfDay.ToString()).Append(" ").Append(p_objMail.ReceivedDateTime.Year);                

                // The HTML body is preferred; when both bodies are empty, sEMLData stays empty and
                // formatBody sets no body.
                if (!string.IsNullOrEmpty(p_objMail.HTMLBody))
                {
                    sEMLData = p_objMail.HTMLBody;
                }
                else if (!string.IsNullOrEmpty(p_objMail.Body))
                {
                    sEMLData = p_objMail.Body;
                }
                oEmail.EmailDate = p_objMail.ReceivedDateTime;
                oEmail.LocalDate = p_objMail.ReceivedDateTime;
                
                // Attachment files are written under the Attach folder, and this method does not
                // delete them.
                if (p_objMail.Attachments != null)
                {
                    for (int iAttachCount = 0; iAttachCount < p_objMail.Attachments.Count; iAttachCount++)
                    {
                        try
                        {
                            Attachment mailAttach = (Attachment)p_objMail.Attachments[iAttachCount];
                            String sAttachPath = m_DestinationFolder;
                            sAttachPath = sAttachPath + Path.DirectorySeparatorChar + "Attach";
                            if (!Directory.Exists(sAttachPath))
                            {
                                Directory.CreateDirectory(sAttachPath);
                            }
                            sAttachPath = sAttachPath + Path.DirectorySeparatorChar + Path.GetFileName(MailManipulator.RemoveInvalidCharsFromFileName(mailAttach.FileName));
                            byte[] data = mailAttach.AsArray;
                            // Hidden attachments are treated as inline images and linked into the
                            // HTML through a Content-ID. Embedded messages are left out, and all
                            // others become normal attachments.
                            if (mailAttach.Hidden)
                            {
                                sEMLData = processingInlineImages(sEMLData, oEmail, mailAttach, sAttachPath, data);
                            }
                            else if (mailAttach.IsEmbeded)
                            {
                                // Embedded messages are not written
                            }
                            else
                            {
                                try
                                {
                                    System.IO.File.WriteAllBytes(sAttachPath, data);
                                    oEmail.AddFileAttachment(sAttachPath);
                                }
                                catch (Exception ex)
                                {
                                    m_LogFileObj.LogError("SysFolderHierarchyView", "test3", ex.Message);
                                }
                            }
                        }
                        catch (Exception ex)
                        {
                            m_LogFileObj.LogError("SysFolderHierarchyView", "test2", ex.Message);
                            m_LogFileObj.LogError("SysFolderHierarchyView", "addEMLFromMIME", ex.Message);
                        }
                    }
                }
                
                // Escaping happens after inline-image replacement, so the body set on oEmail
                // already holds the cid: references.
                sEMLData = formatBody(p_objMail, sEMLData, oEmail);

                s = null;
                s = oEmail.GetMime();
                // Same trailing-CRLF trim as addEMLFromPath, so each message ends with a single
                // blank line before the next separator.
                if (s.Substring(s.Length - 2, 2) == "\r\n")
                {
                    s = s.Substring(0, s.Length - 2);
                }
                // Separator line, CRLF, MIME text and a closing blank line, written as UTF-8 bytes
                // to the current mbox file.
                s = sEML.ToString() + "\r\n" + s + "\r\n\r\n";
                MboxBinaryWriter.Write(System.Text.Encoding.UTF8.GetBytes(s));
            }
            catch (Exception ex)
            {
                m_LogFileObj.LogError("SysFolderHierarchyView", "addEMLFromMIME", ex.Message);
                return false;
            }
            finally
            {
                if(oEmail != null)
                {
                    oEmail.Dispose();
                    oEmail = null;
                }
                System.GC.Collect();
            }
            return true;
        }

        /// <summary>
        /// Returns a new array holding a1, a2 and a3 in that order; for lengths 2, 0 and 3 the
        /// result has 5 bytes. A null argument throws.
        /// </summary>
        private byte[] Combine(byte[] a1, byte[] a2, byte[] a3)
        {
            byte[] ret = new byte[a1.Length + a2.Length + a3.Length];
            Array.Copy(a1, 0, ret, 0, a1.Length);
            Array.Copy(a2, 0, ret, a1.Length, a2.Length);
            Array.Copy(a3, 0, ret, a1.Length + a2.Length, a3.Length);
            return ret;
        }

        /// <summary>
        /// Null, empty or "@"-less input yields the fixed literal; any other input is returned
        /// unchanged. The catch returns an empty string.
        /// </summary>
        private String formatSenderEmailAddress(String p_SenderEmailAddress)
        {
            try
            {
                String emailAddress = p_SenderEmailAddress;
                if (string.IsNullOrEmpty(p_SenderEmailAddress))
                    emailAddress = "???@???.com";
                else if (!p_SenderEmailAddress.Contains("@"))
                    emailAddress = "???@???.com";

                return emailAddress;
            }
            catch (Exception ex)
            {
                m_LogFileObj.LogError("SysFolderHierarchyView", "formatSenderEmailAddress", ex.Message);
                return "";
            }

        }
        /// <summary>
        /// Escapes newline-"From" and newline-"from" in f_Body and sets it on oEmail, as HTML when
        /// p_objMail.HTMLBody is non-empty, else as plain Body when p_objMail.Body is non-empty. It
        /// returns the escaped text, or the input unchanged when neither is set.
        /// </summary>
        private String formatBody(Mail p_objMail, String f_Body, Chilkat.Email oEmail)
        {
            try
            {
                if (!String.IsNullOrEmpty(p_objMail.HTMLBody))
                {
                    f_Body = f_Body.Replace("\nFrom", "\n From").Replace("\nfrom", "\n from");
                    oEmail.SetHtmlBody(f_Body);
                }
                else if (!String.IsNullOrEmpty(p_objMail.Body))
                {
                    //To resolve multiple From messages to appear in the Mbox File
                    f_Body = f_Body.Replace("\nFrom", "\n From").Replace("\nfrom", "\n from");
                    oEmail.Body = f_Body;
                }
            }
            catch (Exception ex)
            {
                m_LogFileObj.LogError("SysFolderHierarchyView", "formatBody", ex.Message);
            }
            return f_Body;
        }

        /// <summary>
        /// Adds an inline image to oEmail and rewrites matching src values in f_Body to "cid:" plus
        /// the Content-ID. A failed file write is ignored, and the file is still passed to
        /// AddRelatedFile.
        /// </summary>
        private String processingInlineImages(String f_Body, Chilkat.Email oEmail, Attachment p_Attachmnt, String AttachPath, Byte[] f_Data)
        {
            String Content_Id;
            try
            {
                System.IO.File.WriteAllBytes(AttachPath, f_Data);
            }
            catch (Exception) { }
            // AddRelatedFile reads the file written just above and returns the Content-ID used in
            // the cid: reference.
            Content_Id = oEmail.AddRelatedFile(AttachPath);

            // Find each src= in the body and replace the source that names the attachment with its Content-Id
            Regex srcRegex = new Regex("src=");
            MatchCollection Matches = srcRegex.Matches(f_Body);
            // The matches are found once in the body as it was passed in, before any replacement
            // is made.
            if (Matches.Count > 0)
            {
                foreach (Match currentMatch in Matches)
                {
                    try
                    {
                        // Get the index of the occurance of src= 
                        int SrcStart = currentMatch.Index;
                        // Now, find the index of the next instance of Quote (") after src="
                        int SrcTail = f_Body.IndexOf("\"", SrcStart + 5);
                        // The value is read as starting after a double quote following src=. For
                        // "<img src="a.png">" with src= at index 5, SrcTail is 15, ImGSrcEnd is 13
                        // and SrcLength is 4, so Substring(10, 5) is "a.png". Unquoted or
                        // single-quoted values do not follow this layout.
                        int ImGSrcEnd = SrcTail - 2;
                        int SrcLength = ImGSrcEnd - (SrcStart + 4);

                        // Extract the Value of SRC from the HTML Body
                        string newString = f_Body.Substring(SrcStart + 5, SrcLength + 1);

                        //Check whether the source contains the Attachment FileName.
                        if (newString.Contains(p_Attachmnt.FileName))
                        {
                            // Replace changes every occurrence of that src value in the body, not
                            // just the matched one.
                            f_Body = f_Body.Replace(newString, "cid:" + Content_Id);
                        }

                    }
                    catch (Exception ex)
                    {
                        m_LogFileObj.LogError("SysFolderHierarchyView", "processingInlineImages", ex.Message);
                    }
                }
            }
            return f_Body;
        }

        #endregion Methods implementation

        /// <summary>
        /// Returns the GUID made in the constructor, or Guid.Empty if the constructor failed before
        /// that point.
        /// </summary>
        public override Guid GetWriterID()
        {
            return m_guid;
        }
       
        /// <summary>
        /// Closes and clears oMBoxFile only; MboxBinaryWriter is left to the caller to clear or
        /// close.
        /// </summary>
        public void SaveMBox()
        {
            try
            {
                if (oMBoxFile != null)
                {
                    oMBoxFile.Close();
                    oMBoxFile = null;
                }
            }
            catch (Exception ex)
            {
                m_LogFileObj.LogError("SysFolderHierarchyView", "SaveMBox", ex.Message);
            }
        }
        
        /// <summary>
        /// Releasing the writer only closes any mbox stream still open.
        /// </summary>
        public override void Release()
        {
            SaveMBox();
        }
    }
}
