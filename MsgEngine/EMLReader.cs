/*
 * Reads loose mail files from disk, either a single file or a directory tree, and presents them to
 * a caller as one mailbox with folders, mails and attachments delivered through events. Scan picks
 * the single-file path (FileScan) or the tree path (FolderScan, which runs FindAllFolders and then
 * ScanFolderMails and ScanMails for each folder), and on the tree path records folders and mail
 * files in m_ScannedFolders under unique folder and mail IDs. Later calls such as GetFolderItems,
 * GetMail and GetAttachment look up those keys and re-read the recorded file. Each file is parsed
 * with Chilkat, and MailBee is used when the Chilkat parse throws. Serialize and DeSerialize
 * persist the reader GUID, the paths, that index and the mailbox, so a later instance can answer
 * the same requests without rescanning. Cancellation is a shared flag that the scanning loops poll
 * between items, and temporary copies go to the static MessageClass.TempMailPath that the
 * constructors set.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Configuration;
using System.Data;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using TORTEZA.MailExaminerCommon;
using TORTEZA.MessagingHelper;
using TORTEZA.Reader.Reader2;
using TORTEZA.Reader;
using TORTEZA.SysMessagingItems;
using TORTEZA.MsgEngine;
using TORTEZA.SysReader2Helper;
using Logger;

namespace TORTEZA.MsgEngine
{
    /// <summary>
    /// Implements both reader interfaces over one set of shared state: the folder and mail index,
    /// the view type, the scan and get parameters, and the stop flag. The contact, calendar, task,
    /// note, journal and distribution-list members throw NotSupportedException, so only mailbox,
    /// folder, mail and attachment requests return data. m_objLock is held only around file reads
    /// in the seven-argument getMailObj and around MailList additions in ScanMails.
    /// </summary>
    class EMLReader : IReader2, IReader
    {
        #region Declarations


        /// <summary>
        /// Stop request polled by the long-running loops. StopProcess and SetProcessFlag set it and
        /// Reset clears it. FindAllFolders, FolderScan, ScanFolderMails, ScanMails, ReadEmlFile and
        /// ReadMaildirFile check it between items and break out, after which Scan and FileScan
        /// report false. Serialize refuses to write while it is set.
        /// </summary>
        private bool m_bStopProcess = false;
        private string strSrcFilePath = string.Empty;

        /// <summary>
        /// Exposes strSrcFilePath. The constructors keep it equal to the source path, but the
        /// scanning code reads m_strEMLFolderPathForEML directly.
        /// </summary>
        public string m_strSrcFilePath
        {
            get { return strSrcFilePath; }
            set { strSrcFilePath = value; }
        }
        private string strDestFolderPath = string.Empty;

        /// <summary>
        /// The constructors reset this to empty. Copy paths are built from m_DestFolderPath and
        /// MessageClass.TempMailPath, not from this property.
        /// </summary>
        public string m_strDestFolderPath
        {
            get { return strDestFolderPath; }
            set { strDestFolderPath = value; }
        }

        /// <summary>
        /// Running total of mails added by ScanFolderItems across all folders. Only the
        /// constructors reset it, unlike the per-folder count emlFound kept inside that method.
        /// </summary>
        private int m_iEmlFound = 0;
        // copy destination for files will be set by caller code
        private string m_DestFolderPath = string.Empty;

        /// <summary>
        /// Attachment record table shared by the SetMailProperty overloads and
        /// SetEmbededMsgProperty. Each row holds the mail ID at position 0, the attachment ID at 1,
        /// the mail file path at 2, the AttachmentType name at 3, and two indexes at 4 and 5, which
        /// the Select filters call Index1 and Index2. Top-level attachments store -1 as Index2. The
        /// constructors leave the table null, so it has to be assigned before those methods run.
        /// </summary>
        private DataTable m_attachmentDTObj = null;

        /// <summary>
        /// Folder whose items GetFolderItem is currently producing. ReadEmlFile compares it with
        /// its own folder on every file and stops when a newer GetFolderItem call has replaced it.
        /// </summary>
        private string m_strCurrentFolderID = null;

        /// <summary>
        /// Gates the copy in SetMailProperty(ref Mail, FolderID, string), which needs both this
        /// flag and m_bIsEml to be true. Each of the three constructors sets it to false.
        /// </summary>
        private bool m_bCreateMsg = false;

        private ExceptionLogger m_objLogger = null;

        /// <summary>
        /// Source path given to the reader, which may be a file or a directory. Scan tests its
        /// attributes to choose FileScan or FolderScan, and Serialize stores it as the second
        /// value.
        /// </summary>
        private string m_strEMLFolderPathForEML = string.Empty;

        /// <summary>
        /// String form of the reader GUID. FindAllFolders and setMailProperty use it as the reader
        /// part of new IDs, and DeSerialize recomputes it from the restored GUID.
        /// </summary>
        private string m_ReaderID = string.Empty;

        /// <summary>
        /// Backed by m_readerId. The path constructor assigns a new GUID and DeSerialize restores
        /// the stored one, so IDs built after a restore keep the reader part they were scanned
        /// with.
        /// </summary>
        public Guid m_ReaderGuid
        {
            get { return m_readerId; }
            set { m_readerId = value; }
        }

        public MailboxID M_MailBoxId
        {
            get { return m_mailBoxId; }
            set { m_mailBoxId = value; }
        }

        /// <summary>
        /// Mailbox ID whose reader and mailbox parts go into folder, mail and attachment IDs. The
        /// path constructor builds it from the reader ID and a fresh GUID. DeSerialize takes it
        /// from the restored mailbox when that mailbox is not null.
        /// </summary>
        private MailboxID m_mailBoxId;

        /// <summary>
        /// View type passed in by the caller. The value "Folder Explorer" changes several paths:
        /// GetFolderItems runs on the calling thread, the seven-argument getMailObj always makes a
        /// temporary copy, the three-argument getMailObj records each mail in MailList, and
        /// setMailPropertyByChilkatMail builds IDs from the mail's folder ID or from m_objFolderId.
        /// </summary>
        private string m_strViewType = string.Empty;

        /// <summary>
        /// Last folder passed to GetFolderItem or GetFolderItems(GetParams, FolderID). In Folder
        /// Explorer view, setMailPropertyByChilkatMail uses its mailbox and folder parts when a
        /// mail arrives without a folder ID.
        /// </summary>
        private FolderID m_objFolderId;

        /// <summary>
        /// Per-folder table of mail ID and file path pairs, keyed by the plain folder ID and filled
        /// by ScanFolderItems. Because Dictionary.Add is used, each folder can be stored only once.
        /// </summary>
        private Dictionary<string, DataTable> m_FolderId_DTMailId_MailPath;

        /// <summary>
        /// Single-column table of unique folder IDs, with that column as the primary key. Its row
        /// order matches m_FolderObj, and GetFolderObject relies on this to map a found row to a
        /// Folder. FindAllFolders appends to both collections together.
        /// </summary>
        protected DataTable m_dTblFolders;

        #endregion
        #region Events and Delegates

        /// <summary>
        /// Events raised during Scan and item requests: eGetMailbox for the mailbox, eGetFolder for
        /// each folder, eGetMail for each mail, eGetPercentage with progress values, and
        /// eFolderItemsCompletion with the item count when a folder request ends. Each raise first
        /// checks for a null handler.
        /// </summary>
        public event MailboxFound eGetMailbox;
        public event FolderFound eGetFolder;
        public event MailFound eGetMail;
        public event AttachmentFound eGetAttachment;
        public event UpdatePercentage eGetPercentage;
        public event FolderItemsCompletion eFolderItemsCompletion;

        #endregion

        /// <summary>
        /// When set, GetFolderItems(GetParams, FolderID) clears it and returns 0 without reading
        /// anything. GetFolderItem only clears it and then continues.
        /// </summary>
        protected bool m_StopFlag;
        private Guid m_readerId;
        /// <summary>
        /// Folder objects in the same order as the rows of m_dTblFolders. An entry added without
        /// its row, or a row without its entry, would shift every later lookup in GetFolderObject.
        /// </summary>
        protected ArrayList m_FolderObj;
        /// <summary>
        /// Central index of the scan. The key is the unique folder ID. The value is a FolderEntry
        /// holding the folder object, its directory on disk (FolderPath), its virtual path
        /// (folderEntryPath) and MailList, which maps unique mail IDs to mail file paths.
        /// ScanMails, GetFolderItem and the Folder Explorer branch of getMailObj add to it;
        /// ProcessMail, GetAttachment, GetScannedFolderItems and GetAllFolders read it; Serialize
        /// stores it.
        /// </summary>
        private Dictionary<string, FolderEntry> m_ScannedFolders = null;
        private Mailbox m_Mailbox = null;
        /// <summary>
        /// Scan parameters from the last Scan call. ScanMails reads their filter, FolderScan their
        /// scan type, the seven-argument getMailObj their mode, and the attachment loops their
        /// ExcludeAll setting. The field is null until Scan runs.
        /// </summary>
        private ScanParams m_ScamParams = null;
        /// <summary>
        /// Lock taken around file reads in the seven-argument getMailObj and around MailList
        /// additions in ScanMails.
        /// </summary>
        private Object m_objLock = new Object();
        /// <summary>
        /// Get parameters from the last GetFolderItems(GetParams, FolderID) call. The
        /// three-argument getMailObj applies their object filter and, in Mode.CMP, deletes the
        /// temporary copy.
        /// </summary>
        private GetParams m_objGetParams = null;

        /// <summary>
        /// File search patterns used to pick mail files in a folder. ReadExtensionList puts "*.eml"
        /// in first and then adds lower-cased patterns from the ScanFileExt setting.
        /// ScanFolderMails and ReadEmlFile make one Directory.GetFiles call per entry.
        /// </summary>
        private List<string> ExtensionList = new List<string>();
        /// <summary>
        /// True while items are served through GetFolderItems(GetParams, FolderID) and false after
        /// GetFolderItem. In the three-argument getMailObj it turns on the temporary copy and
        /// allows a mail outside the filter to be dropped.
        /// </summary>
        private bool m_bIsEml = false;
        /// <summary>
        /// Scan type from the last Scan. MetadataOnly defers each folder's mail listing to
        /// GetFolderItems(GetParams, FolderID).
        /// </summary>
        private ScanType m_ObjScanType;


        #region Constructor

        /// <summary>
        /// Builds an empty reader with no source path, view type or mailbox ID. init is not called,
        /// so m_dTblFolders, m_FolderObj and m_ScannedFolders stay null.
        /// </summary>
        public EMLReader()
        {
            m_strSrcFilePath = string.Empty;
            m_strDestFolderPath = string.Empty;
            m_iEmlFound = 0;
            m_DestFolderPath = string.Empty;
            m_attachmentDTObj = null;
            m_strCurrentFolderID = null;
            m_bCreateMsg = false;
            m_objLogger = null;
            m_strEMLFolderPathForEML = string.Empty;
            m_ReaderID = string.Empty;
            m_strViewType = string.Empty;
            m_ScannedFolders = null;
            m_Mailbox = null;
            m_ScamParams = null;


            m_Folders = new Dictionary<string, SysMessagingItems.Folder>();
            m_FolderId_DTMailId_MailPath = new Dictionary<string, DataTable>();
            m_objLogger = new ExceptionLogger("EMLReader");
        }

        /// <summary>
        /// To de serialise a machine from a serialised file.
        /// This will init the class.
        /// </summary>
        /// <param name="p_objDeSerialiseParams">I - deserialisation parameters</param>
        /// <param name="p_strkey">I - always {01B5D572-D8B6-4ae0-95A2-01AA812F54B4}</param>
        public EMLReader(DeSerialiseParams p_objDeSerialiseParams, string p_strkey)
        {
            // Rebuilds a reader from a state file written by Serialize, so the restored scan index
            // can answer GetFolderItems, GetMail and GetAttachment without a new Scan. A failed
            // restore is only logged: the constructor still completes, keeping the parameters'
            // source path and having no scan index.
            m_strSrcFilePath = string.Empty;
            m_strDestFolderPath = string.Empty;
            m_iEmlFound = 0;
            m_DestFolderPath = string.Empty;
            m_attachmentDTObj = null;
            m_strCurrentFolderID = null;
            m_bCreateMsg = false;
            m_objLogger = null;
            m_strEMLFolderPathForEML = string.Empty;
            m_ReaderID = string.Empty;
            m_strViewType = string.Empty;
            m_ScannedFolders = null;
            m_Mailbox = null;
            m_ScamParams = null;

            m_Folders = new Dictionary<string, SysMessagingItems.Folder>();
            m_FolderId_DTMailId_MailPath = new Dictionary<string, DataTable>();
            m_objLogger = new ExceptionLogger("EMLReader");
            // The key is checked before anything else is read, so a missing or different key
            // throws and no state file is opened.
            if (string.IsNullOrEmpty(p_strkey)) throw new ArgumentNullException(p_strkey);
            if (!p_strkey.Equals("{01B5D572-D8B6-4ae0-95A2-01AA812F54B4}")) throw new Exception();
            // The source path and view type come from the parameters first, and a successful
            // DeSerialize then overwrites m_strEMLFolderPathForEML with the stored path.
            // m_DestFolderPath is still empty at this point, so DeSerialize always adopts the
            // stored destination.
            m_strEMLFolderPathForEML = p_objDeSerialiseParams.m_strSourcePath;
            m_strViewType = p_objDeSerialiseParams.m_strType;

            // de serialise 
            DeSerialize(p_objDeSerialiseParams.m_strDeserialiseFilePath);

            // MessageClass.TempMailPath is reached through the type, so every reader in the
            // process shares it, and the last constructor to run decides where temporary copies
            // go. The restored paths are also written back into the caller's parameter object.
            MessageClass.TempMailPath = m_DestFolderPath;
            p_objDeSerialiseParams.m_strDestinationPath = m_DestFolderPath;
            p_objDeSerialiseParams.m_strSourcePath = m_strEMLFolderPathForEML;
            m_strSrcFilePath = m_strEMLFolderPathForEML;
            // The folder table and folder list start empty after a restore, and DeSerialize does
            // not refill them, so GetFolderObject finds nothing until FindAllFolders runs again.
            // m_ScannedFolders, by contrast, comes from the stored state.
            m_dTblFolders = new DataTable();
            m_FolderObj = new ArrayList();
            if (!m_dTblFolders.Columns.Contains("Folder ID")) m_dTblFolders.Columns.Add("Folder ID", typeof(string));
            m_dTblFolders.PrimaryKey = new DataColumn[] { m_dTblFolders.Columns["Folder ID"] };

        }

        /// <summary>
        /// To initialise the reader for searching the EML file or EML folder from the
        /// IPM folder of the DRIVE of PST parser
        /// </summary>
        /// <param name="p_strFolderPathForEML">I - Folder path for the EMl/EMLx files</param>
        /// <param name="p_strViewType">I - view type of the caller</param>
        /// <param name="p_strDestFolderPath">I - destination path for the reader</param>
        /// <param name="p_strParentReaderGuid">I - this parent reader guid {01B5D572-D8B6-4ae0-95A2-01AA812F54B4}</param>
        public EMLReader(string p_strFolderPathForEML, string p_strViewType, string p_strDestFolderPath, string p_strParentReaderGuid)
        {
            // Sets up a reader for a file or directory path, with fresh reader and mailbox GUIDs,
            // the caller's view type and the temporary copy folder. Requests that use the scan
            // index find nothing until Scan runs.
            m_strSrcFilePath = string.Empty;
            m_strDestFolderPath = string.Empty;
            m_iEmlFound = 0;
            m_DestFolderPath = string.Empty;
            m_attachmentDTObj = null;
            m_strCurrentFolderID = null;
            m_bCreateMsg = false;
            m_objLogger = null;
            m_strEMLFolderPathForEML = string.Empty;
            m_ReaderID = string.Empty;
            m_strViewType = string.Empty;
            m_ScannedFolders = null;
            m_Mailbox = null;
            m_ScamParams = null;


            m_Folders = new Dictionary<string, SysMessagingItems.Folder>();
            m_FolderId_DTMailId_MailPath = new Dictionary<string, DataTable>();
            m_objLogger = new ExceptionLogger("EMLReader");
            // Same fixed-key check as the deserialising constructor, run before any path is
            // stored.
            if (string.IsNullOrEmpty(p_strParentReaderGuid)) throw new ArgumentNullException(p_strParentReaderGuid);
            if (!p_strParentReaderGuid.Equals("{01B5D572-D8B6-4ae0-95A2-01AA812F54B4}")) throw new Exception();
            m_strEMLFolderPathForEML = p_strFolderPathForEML;
            m_DestFolderPath = p_strDestFolderPath;
            m_strSrcFilePath = m_strEMLFolderPathForEML;

            // initialise the member variables for EML reader
            m_ReaderGuid = System.Guid.NewGuid();

            m_ReaderID = m_ReaderGuid.ToString();
            m_strViewType = p_strViewType;
            m_mailBoxId = new MailboxID(m_ReaderID, Guid.NewGuid().ToString());
            MessageClass.TempMailPath = p_strDestFolderPath;
            m_DestFolderPath = p_strDestFolderPath;
            init();
        }

        /// <summary>
        /// Creates the folder table with its primary key, the parallel folder list and an empty
        /// scan index. FindAllFolders depends on the table and the list existing.
        /// </summary>
        private void init()
        {
            m_dTblFolders = new DataTable();
            if (!m_dTblFolders.Columns.Contains("Folder ID")) m_dTblFolders.Columns.Add("Folder ID", typeof(string));
            m_dTblFolders.PrimaryKey = new DataColumn[] { m_dTblFolders.Columns["Folder ID"] };
            m_FolderObj = new ArrayList();
            m_ScannedFolders = new Dictionary<string, FolderEntry>();

        }

        #endregion
        #region Events and Delegates

        public event CalendarFound eventCalendarFound;
        public event ContactFound eventContactFound;
        public event TaskFound eventTaskFound;
        public event NoteFound eventNoteFound;
        public event JournalFound eventJournalFound;
        public event DistributionListFound eventDistListFound;


        /// <summary>
        /// A second set of delegates and events. MailFound and eFolderItemCompletion are raised by
        /// ScanFolderItems, while Scan and the folder reads use the eGetMail family declared above.
        /// </summary>
        public delegate void OnMailboxFound(Mailbox p_objMailbox);

        public delegate void OnFolderFound(Folder p_objFolder);

        public delegate void OnMailFound(Mail p_objMail);

        public delegate void OnAttachmentFound(Attachment p_objAttachment);

        public delegate void PercentageUpdate(int p_iPercent);

        public delegate void OnFolderItemCompletion(TORTEZA.MailExaminerCommon.ClsFolderCompletion p_objClsFldrComp);

        public event OnMailboxFound MailboxFound;
        public event OnFolderFound FolderFound;
        public event OnMailFound MailFound;
        public event OnAttachmentFound AttachmentFound;
        public event PercentageUpdate eUpdatePercentage;
        public event OnFolderItemCompletion eFolderItemCompletion;

        #endregion

        // to hold folders and corresponding paths
        private Dictionary<string, SysMessagingItems.Folder> m_Folders;

        /// <summary>
        /// Kinds of attachment records. Their names, not their numbers, are stored in column 3 of
        /// m_attachmentDTObj and matched as text by the Select filters in SetMailProperty and
        /// SetEmbededMsgProperty.
        /// </summary>
        private enum AttachmentType
        {
            NORMAL = 0,
            INLINE = 1,
            EMBEBED = 2,
            EMBEBED_NORMAL = 3,
            EMBEBED_INLINE = 4
        }

        /// <summary>
        /// To reset the process flag
        /// </summary>
        public void Reset()
        {
            // reset all the flags
            m_bStopProcess = false;
        }

        /// <summary>
        /// to scan the folders in the path
        /// </summary>
        /// <param name="p_objScanParams">I - scan parameters</param>
        public bool Scan(ScanParams p_objScanParams)
        {
            // Chooses the scan path from the source path's attributes. A plain file becomes a
            // one-mail mailbox handled by FileScan; a directory becomes a mailbox of folders
            // handled by FolderScan. Any exception, including File.GetAttributes on a missing
            // path, is logged and gives false. True means the chosen path finished without a stop
            // request.
            string strMethodName = "Scan";
            m_objLogger.LogInformation("In Scan method.");
            bool bFlag = false;
            string strMailboxName = null;
            DirectoryInfo dInfo = null;
            SysMessagingItems.Folder tempFolder = null;
            FolderID folderID = null;
            string strSafeFolderPath = null;
            string strParent = null;
            try
            {
                // The parameters are kept because ScanMails, FolderScan and the attachment loops
                // read them in deeper calls. ReadExtensionList has to run before any folder is
                // listed, so that ExtensionList holds at least "*.eml".
                m_ScamParams = p_objScanParams;
                ReadExtensionList();
                m_ObjScanType = p_objScanParams.m_objScanType;
                FileAttributes attr = System.IO.File.GetAttributes(m_strEMLFolderPathForEML);
                if ((attr & FileAttributes.Directory) != System.IO.FileAttributes.Directory)
                {
                    strMailboxName = Path.GetFileName(m_strEMLFolderPathForEML);
                    m_Mailbox = new Mailbox(m_mailBoxId, strMailboxName);
                    if (eGetMailbox != null) eGetMailbox(m_Mailbox);
                    // A stop requested from inside the mailbox event handler takes effect before
                    // any folder is announced.
                    if (m_bStopProcess) return bFlag;
                    strParent = Path.GetDirectoryName(m_strEMLFolderPathForEML);
                    folderID = new FolderID(m_Mailbox.m_objMailboxID.m_strReaderID,
                                            m_Mailbox.m_objMailboxID.m_strMailboxID,
                                            Guid.NewGuid().ToString());
                    tempFolder = new SysMessagingItems.Folder(folderID, m_Mailbox.m_strMailboxName,
                                            m_Mailbox.m_objMailboxID.m_strMailboxID, strParent);
                    tempFolder.m_FolderType = FolderType.RootMailBoxDirNode;
                    // For a source file C:\Mail\a.eml, the mailbox is named a.eml and strParent is
                    // C:\Mail. RemoveInvalidChar turns that into C_\Mail, and the folder path
                    // becomes \\a.eml\C_\Mail\.
                    strSafeFolderPath = strParent;
                    strSafeFolderPath = RemoveInvalidChar(strSafeFolderPath);
                    tempFolder.m_folderPath = @"\\" + m_Mailbox.m_strMailboxName + "\\" + strSafeFolderPath +"\\";
                    if (eGetFolder != null)
                    {
                        eGetFolder(tempFolder);
                    }
                    string folderpath = tempFolder.m_folderPath;
                    string folderids = folderID.m_strFolderID;
                    bool p_filterapply=false;
                    // The date filter counts only when both bounds are later than
                    // DateTime.MinValue. If either bound is unset, the single mail is passed on
                    // unfiltered.
                    if (p_objScanParams.m_objGetParams.ObjectFilter.ObjDateMailFrom > DateTime.MinValue &&
                        p_objScanParams.m_objGetParams.ObjectFilter.ObjDateMailTo > DateTime.MinValue)
                    {
                        p_filterapply = true;
                    }
                    bFlag = FileScan(folderpath, folderids, 
                        p_objScanParams.m_objGetParams.ObjectFilter.ObjDateMailFrom, 
                        p_objScanParams.m_objGetParams.ObjectFilter.ObjDateMailTo,
                        p_filterapply);
                }
                else
                {
                    // If the directory is gone between the attribute check and here, the method
                    // returns false without raising any event.
                    if (!Directory.Exists(m_strEMLFolderPathForEML)) return bFlag;
                    dInfo = new DirectoryInfo(m_strEMLFolderPathForEML);
                    strMailboxName = dInfo.Name;
                    m_Mailbox = new Mailbox(m_mailBoxId, strMailboxName);
                    if (eGetMailbox != null) eGetMailbox(m_Mailbox);
                    if (m_bStopProcess) return bFlag;
                    bFlag = FolderScan();
                }
            }
            catch (Exception exc)
            {

                m_objLogger.LogError("EMLReader", strMethodName, exc.Message);
            }

            m_objLogger.LogInformation("Out Scan method.");
            return bFlag;
        }
        /// <summary>
        /// Adds "*.eml" and then the comma-separated patterns of the ScanFileExt app setting to
        /// ExtensionList, lower-cased, leaving out a piece equal to ".emlx" in any case. Every
        /// ReadEmlFile calls it again, and the comma branch checks the lower-cased piece against
        /// the list before adding it. Example: "*.msg,*.TXT,,.EMLX" adds "*.msg" and "*.txt" and
        /// skips the empty piece and the .EMLX piece.
        /// </summary>
        private void ReadExtensionList()
        {
            try
            {
                if (!ExtensionList.Contains("*.eml")) ExtensionList.Add("*.eml");
                string[] strExtList = null;
                string extension = String.Empty;
                if (ConfigurationManager.AppSettings["ScanFileExt"] != null)
                    extension = ConfigurationManager.AppSettings["ScanFileExt"].ToString();
                if (extension != null && !String.IsNullOrEmpty(extension))
                {
                    if (extension.Contains(","))
                    {
                        strExtList = extension.Split(new char[] { ',' });
                        foreach (string Extension in strExtList)
                        {
                            if (!String.IsNullOrEmpty(Extension))
                            {
                                if (!ExtensionList.Contains(Extension.ToLower())&& Extension.ToLower()!= ".emlx")
                                {
                                    ExtensionList.Add(Extension.ToLower());
                                }
                            }
                        }
                    }
                    else
                    {
                        if (!ExtensionList.Contains(extension) && extension.ToLower() != ".emlx")
                        {
                            ExtensionList.Add(extension.ToLower());
                        }
                    }
                }
               

            }

            catch (Exception ex)
            {
                m_objLogger.LogError("EMLReader", " ReadExtensionList ", ex.Message);
            }
        }

        /// <summary>
        /// This function will scan the files
        /// </summary>
        private bool FileScan(string folderpath,string folderID, DateTime from, DateTime to,bool p_filterapply)
        {
            // Produces the single mail of a one-file source. The file is parsed by the
            // seven-argument getMailObj, which raises no event, so this method raises eGetMail
            // itself. With p_filterapply set, only a mail strictly between from and to is raised;
            // without it, any parsed mail is raised. It finishes by reporting 100 percent and
            // returns true unless a stop was requested.
            Boolean flag = false;
            string filepath = "*.eml";
            bool isExtensionPresent = false;
            try
            {
                try
                {
                    // ReadExtensionList has put "*.eml" first, so the fixed pattern matches on the
                    // first entry and the scan continues. An empty list would make the method
                    // return false.
                    for (int iExt = 0; iExt < ExtensionList.Count; iExt++)
                    {
                        try
                        {
                            if (filepath.StartsWith(ExtensionList[iExt]))
                            {
                                isExtensionPresent = true;
                                break;
                            }
                        }
                        catch(Exception ex)
                        {
                            m_objLogger.LogError("EMLReader", " FileScan ", ex.Message);
                        }
                    }
                    if (!isExtensionPresent)
                        return false;
                }
                catch (Exception ex)
                {
                    m_objLogger.LogError("EMLReader", " FileScan ", ex.Message);
                }

                MailID mailId = new MailID(m_Mailbox.m_objMailboxID.m_strReaderID, m_Mailbox.m_objMailboxID.m_strMailboxID,
                       folderID, System.Guid.NewGuid().ToString());
                Mail tempMsg = getMailObj(mailId, folderpath, m_strEMLFolderPathForEML, true, true, false, 0);
                // Both comparisons are strict, so a mail received exactly at from or exactly at to
                // is not raised.
                if (p_filterapply && tempMsg.ReceivedDateTime < to && tempMsg.ReceivedDateTime > from)
                {
                    if (this.eGetMail != null && tempMsg != null)
                    {
                        this.eGetMail(tempMsg);
                    }
                }
                   
                    // Without a filter, a null result, meaning the file could not be read, is only
                    // logged.
                    if (!p_filterapply)
                    {
                        if (this.eGetMail != null && tempMsg != null)
                        {
                            this.eGetMail(tempMsg);
                        }
                        else
                        {
                            m_objLogger.LogError("EMLReader", "EML FILE => ", m_strEMLFolderPathForEML + " is not valid file");
                        }
                    }
               
                if (this.eGetPercentage != null) this.eGetPercentage(100);
                if (m_bStopProcess) flag = false; else flag = true;
            }
            catch (Exception exc)
            {
                m_objLogger.LogError("EMLReader", " FileScan ", exc.Message);
            }
            return flag;
        }

        /// <summary>
        /// To scan the specified directory
        /// </summary>
        private bool FolderScan()
        {
            // Runs the tree scan in two phases. First FindAllFolders walks the directory tree and
            // fills m_ScannedFolders. Then each recorded folder has its mail files listed by
            // ScanFolderMails. Progress is reported as 20 after the walk, plus an equal integer
            // share of the remaining 80 for each folder.
            string strMethodName = "FolderScan";
            bool bFlag = false;
            string folderpath = null;
            int iProgress = 0;
            int iFolderMult = 0;
            try
            {
                // The root call passes no parent ID and a null parent path, which FindAllFolders
                // treats as the top of the tree.
                FindAllFolders(m_strEMLFolderPathForEML, null, folderpath);
                iProgress = 20;
                if (this.eGetPercentage != null) this.eGetPercentage(iProgress);
                // An empty index, such as after an exception during the walk, jumps straight to
                // 100 and counts as success.
                if (m_ScannedFolders.Count == 0)
                {
                    iProgress = iProgress + 80;
                    if (this.eGetPercentage != null) this.eGetPercentage(iProgress);
                    return true;
                }
                // This is integer division. With 3 folders each adds 26, so progress ends at 98,
                // not 100. With more than 80 folders the share is 0 and progress stays at 20.
                iFolderMult = 80 / m_ScannedFolders.Count;
                foreach (string strFolderID in m_ScannedFolders.Keys)
                {
                    if (m_bStopProcess)
                    {
                        break;
                    }
                    // With ScanType.MetadataOnly only the folders are announced here. Their mails
                    // are listed later, when GetFolderItems(GetParams, FolderID) asks for a
                    // folder.
                    if(!this.m_ScamParams.m_objScanType.Equals(ScanType.MetadataOnly))
                        ScanFolderMails(strFolderID, m_ScannedFolders[strFolderID], ExtensionList);
                    iProgress += iFolderMult;
                    if (this.eGetPercentage != null) this.eGetPercentage(iProgress);
                }
                if (m_bStopProcess) bFlag = false; else bFlag = true;
            }
            catch (Exception exc)
            {
                m_objLogger.LogError("EMLReader", strMethodName, exc.Message);
            }
            m_objLogger.LogInformation("Out Scan method.");
            return bFlag;
        }
        // remove invalid characters from the names to be used for folders
        private string RemoveInvalidChar(String strString)
        {
            // Replaces each character the platform rejects in file names with '_', but keeps
            // backslashes so a path keeps its separators; for example, C:\Mail becomes C_\Mail. On
            // an exception the string is returned as replaced so far, which is null for null
            // input.
            char[] invalidchar = null;
            string sbFolderName = null;
            try
            {
                sbFolderName = strString;
                invalidchar = System.IO.Path.GetInvalidFileNameChars();
                foreach (char cInvalid in invalidchar)
                {
                    if (cInvalid == '\\')
                    {
                        continue;
                    }
                    sbFolderName = sbFolderName.Replace(cInvalid, '_');
                }
            }
            catch(Exception ex)
            {
                m_objLogger.LogError("EMLReader", " RemoveInvalidChar ", ex.Message);
            }
            invalidchar = null;
            return sbFolderName;
        }
        /// <summary>
        /// To scan the mails in the folders
        /// </summary>
        /// <param name="p_strUniqueFolderID">I - Folder id for reference</param>
        /// <param name="p_objFolderEntry">I - Folder path of the folder</param>
        private void ScanFolderMails(String p_strUniqueFolderID, FolderEntry p_objFolderEntry, List<string> pExtensionList)
        {
            // Lists the mail files of one recorded folder with one Directory.GetFiles call per
            // pattern in pExtensionList. Only the folder itself is searched, not its subfolders,
            // and each batch goes to ScanMails. Subfolders get their own entries from
            // FindAllFolders, so searching only the top directory keeps files from being listed
            // under two folders. A missing directory makes the first GetFiles call throw, and the
            // error is logged.
            m_objLogger.LogInformation("In ScanFolderMails method.");
            String[] f_MsgFiles = null;
            try
            {
                if (m_bStopProcess) return;
                String[] files = Directory.GetFiles(p_objFolderEntry.FolderPath, "*", SearchOption.AllDirectories);
                if (Directory.Exists(p_objFolderEntry.FolderPath))
                {
                    for (int iExt = 0; iExt < pExtensionList.Count; iExt++)
                    {
                        f_MsgFiles = Directory.GetFiles(p_objFolderEntry.FolderPath, pExtensionList[iExt], SearchOption.TopDirectoryOnly);
                        ScanMails(p_strUniqueFolderID, p_objFolderEntry, f_MsgFiles);
                    }
                }
            }
            catch (Exception exc)
            {
                m_objLogger.LogError("EMLReader", " ScanFolderMails ", exc.Message);
            }
            f_MsgFiles = null;
            m_objLogger.LogInformation("Out ScanFolderMails method.");
        }
        /// <summary>
        /// For each file: builds a new MailID from the mailbox, the folder and a fresh GUID; parses
        /// the file; applies the scan filter; records the unique mail ID and file path in the
        /// folder's MailList; and raises eGetMail. A failure on one file is logged and the loop
        /// moves on to the next file.
        /// </summary>
        private void ScanMails(String p_strUniqueFolderID, FolderEntry p_objFolderEntry, String[] f_MsgFiles)
        {
            m_objLogger.LogInformation("In ScanFolderMails method.");
            FolderID folderId = null;

            string msgId = null;
            string strUniqueid = null;
            try
            {
                if (m_bStopProcess) return;
                if (Directory.Exists(p_objFolderEntry.FolderPath))
                {
                    folderId = FolderID.GetFolderObject(p_strUniqueFolderID);


                    for (int jCnt = 0; jCnt < f_MsgFiles.Length; jCnt++)
                    {
                        

                        if (m_bStopProcess)
                        {
                            break;
                        }
                        try
                        {
                            // Each file gets a new GUID on every scan, so rescanning the same
                            // folder gives every mail a different ID. The ID stays stable only
                            // through MailList and Serialize.
                            msgId = Guid.NewGuid().ToString();
                            MailID mailId = new MailID(m_Mailbox.m_objMailboxID.m_strReaderID, m_Mailbox.m_objMailboxID.m_strMailboxID,
                               folderId.m_strFolderID, msgId);
                            strUniqueid = mailId.GetUniqueID();
                            Mail tempMsg = getMailObj(mailId, p_objFolderEntry.folderEntryPath, f_MsgFiles[jCnt], true, true, false, 0);
                            bool bInRange = true;
                            // bInRange starts true, and applyFilter runs only when the mail parsed
                            // and a filter exists. A null mail therefore stays in range, is
                            // recorded below and is then logged as not valid.
                            if (tempMsg != null && m_ScamParams.m_objGetParams != null && m_ScamParams.m_objGetParams.ObjectFilter != null) new SysReader2CommanMethods().applyFilter(ref bInRange, m_ScamParams.m_objGetParams, tempMsg, MailItemType.EML);
                            if (!bInRange) continue;
                            // This lock pairs with the lock around file reads in the
                            // seven-argument getMailObj. The dictionary key is the mail's unique
                            // ID, which ProcessMail and GetAttachment later compute with
                            // GetUniqueID from the MailID they receive.
                            lock (m_objLock)
                            {
                                m_ScannedFolders[p_strUniqueFolderID].MailList.Add(strUniqueid, f_MsgFiles[jCnt]);
                            }

                            if (this.eGetMail != null && tempMsg != null)
                            {
                                this.eGetMail(tempMsg);
                            }
                            else
                            {
                                m_objLogger.LogError("EMLReader", "EML FILE => ", f_MsgFiles[jCnt] + " is not valid file");
                            }

                        }
                        catch (Exception ex)
                        {
                            m_objLogger.LogError("EMLReader", " ScanFolderMails ", ex.Message);
                        }
                    }
                }

            }
            catch (Exception ex)
            {
                m_objLogger.LogError("EMLReader", " ScanFolderMails ", ex.Message);
            }
            folderId = null;
            msgId = null;
            strUniqueid = null;
            f_MsgFiles = null;
            m_objLogger.LogInformation("Out ScanFolderMails method.");
        }

        /// <summary>
        /// to get list of subfolders
        /// </summary>
        /// <param name="FolderPath">I - folder path of the processing folder</param>
        /// <param name="ParentFolderId">I - folder id of the parent folder</param>
        /// <param name="pParentFolderPath">I - folder path of the parent folder</param>
        private void FindAllFolders(String FolderPath, FolderID ParentFolderId, string pParentFolderPath)
        {
            // Recursively registers FolderPath and all its subdirectories, depth first, parent
            // before children. Each directory gets a fresh folder ID, a FolderEntry in
            // m_ScannedFolders, an entry in m_Folders keyed by its virtual path, a row in
            // m_dTblFolders with a matching Folder in m_FolderObj, and an eGetFolder event. An
            // exception in one directory, such as access denied, is logged and skips the rest of
            // that directory's subtree, while its siblings continue.
            m_objLogger.LogInformation("In GetAllFolders method.");
            DirectoryInfo dInfo = null;
            DirectoryInfo[] dirChilds = null;
            SysMessagingItems.Folder tempFolder = null;
            FolderID folderID = null;
            FolderEntry FolderEntry = null;
            string strUniqueFolderID = null;
            string strSafeFolderPath = null;
            try
            {
                if (m_bStopProcess) return;
                dInfo = new DirectoryInfo(FolderPath);
                folderID = new FolderID(m_ReaderID, m_mailBoxId.m_strMailboxID, Guid.NewGuid().ToString());
                // The top directory is parented to the mailbox ID. Every deeper directory is
                // parented to the folder ID of the directory that recursed into it.
                if (ParentFolderId == null)
                    tempFolder = new SysMessagingItems.Folder(folderID, m_Mailbox.m_strMailboxName,
                                            m_Mailbox.m_objMailboxID.m_strMailboxID, dInfo.Name);
                else
                    tempFolder = new SysMessagingItems.Folder(folderID, m_Mailbox.m_strMailboxName,
                                            ParentFolderId.m_strFolderID, dInfo.Name);

                tempFolder.m_FolderType = FolderType.RootMailBoxDirNode;
                // The virtual path builds up directory names from the top. For a root named Box in
                // mailbox Box, null + "\" + "Box" gives \Box and m_folderPath becomes \\Box\\Box\.
                // A child named Inbox then gives \Box\Inbox and \\Box\\Box\Inbox\.
                strSafeFolderPath = pParentFolderPath + "\\" + dInfo.Name;
                strSafeFolderPath = RemoveInvalidChar(strSafeFolderPath);
                tempFolder.m_folderPath = @"\\" + m_Mailbox.m_strMailboxName + "\\" + strSafeFolderPath + "\\";
                strUniqueFolderID = folderID.GetUniqueFolderID();
                FolderEntry = new FolderEntry();
                FolderEntry.folder = tempFolder;
                FolderEntry.FolderPath = dInfo.FullName;
                FolderEntry.folderEntryPath = tempFolder.m_folderPath;
                if (m_ScannedFolders == null)
                    m_ScannedFolders = new Dictionary<string, FolderEntry>();

                if (!m_ScannedFolders.ContainsKey(strUniqueFolderID))
                    m_ScannedFolders.Add(strUniqueFolderID, FolderEntry);

                if (eGetFolder != null)
                {
                    eGetFolder(tempFolder);
                }

                // Unlike m_ScannedFolders, m_Folders is keyed by virtual path.
                // GetFolderItems(GetParams, FolderID) searches its values by folder ID.
                if (!m_Folders.ContainsKey(tempFolder.m_folderPath))
                    m_Folders.Add(tempFolder.m_folderPath, tempFolder);
                // The row and the Folder are appended together, so index i of the table and index
                // i of m_FolderObj describe the same directory. The row's primary key would reject
                // a repeated ID.
                m_dTblFolders.Rows.Add(strUniqueFolderID);
                m_FolderObj.Add(new Folder() { Name = dInfo.Name });

                dirChilds = dInfo.GetDirectories();
                dInfo = null;

                // Children are visited only after this folder's event and entries exist, so
                // handlers see a parent before its subfolders.
                if (dirChilds == null || dirChilds.Length == 0) return;


                for (int iChild = 0; iChild < dirChilds.Length; iChild++)
                {

                    if (m_bStopProcess)
                    {
                        break;
                    }
                    FindAllFolders(dirChilds[iChild].FullName, folderID, strSafeFolderPath);
                }
            }
            catch (Exception exc)
            {
                m_objLogger.LogError("EMLReader", "GetAllFolders", exc.Message);
            }
            dInfo = null;
            dirChilds = null;
            folderID = null;
            tempFolder = null;
            m_objLogger.LogInformation("Out GetAllFolders method.");
        }

        /// <summary>
        /// To get the unified guid
        /// </summary>
        /// <returns>guid</returns>
        public Guid GetReaderGuid()
        {
            return m_ReaderGuid;
        }

        /// <summary>
        /// To set stop process flag
        /// </summary>
        /// <param name="p_bStopProcess">I - bool true or false</param>
        public void SetProcessFlag(bool p_bStopProcess)
        {
            // Sets or clears the stop request directly, unlike StopProcess, which only sets it.
            m_bStopProcess = p_bStopProcess;
        }

        /// <summary>
        /// To stop the process
        /// </summary>
        /// <returns>bool</returns>
        public bool StopProcess()
        {
            // Returns false when a stop was already requested and true when this call set the
            // flag. Loops notice the flag at their next check, not immediately.
            try
            {
                if (m_bStopProcess) return false;
                m_bStopProcess = true;
            }
            catch (Exception)
            {
                return true;
            }
            return true;
        }

        #region process the mail item
        /// <summary>
        /// To process the mail
        /// </summary>
        /// <param name="p_objMailId">I - mail id</param>
        /// <param name="p_oGetParam">I - filter</param>
        /// <returns>Mail</returns>
        private Mail ProcessMail(MailID p_objMailId, GetParams p_oGetParam)
        {
            // Finds the mail's file through the scan index and parses it. If MailList has an entry
            // for the mail's unique ID, it re-reads that recorded file through the seven-argument
            // getMailObj. Otherwise it treats m_strMailID as a file name in the folder's directory
            // and uses the three-argument overload without raising an event. An unknown folder, or
            // any other exception, gives null. Filtering happens in GetMail(GetParams, MailID).
            Mail f_objMail = null;
            FolderEntry FolderInfo = null;
            string strFolderId = null;
            string strMailDbId = null;
            try
            {
                string strRootPath = "";
                strFolderId = p_objMailId.m_objFolderID.GetUniqueFolderID();
                strMailDbId = p_objMailId.GetUniqueID();
                if (m_ScannedFolders.TryGetValue(strFolderId, out FolderInfo))
                {
                    if (FolderInfo != null && !string.IsNullOrEmpty(FolderInfo.FolderPath))
                    {
                        if (FolderInfo.MailList.ContainsKey(strMailDbId))
                            f_objMail = getMailObj(p_objMailId, FolderInfo.folderEntryPath, FolderInfo.MailList[strMailDbId], false, false, false, 0);
                        else
                            f_objMail = getMailObj(Path.Combine(FolderInfo.FolderPath, p_objMailId.m_strMailID), p_objMailId.m_objFolderID.m_strFolderID, false);
                    }
                    else if (m_ScannedFolders.TryGetValue(p_objMailId.m_objFolderID.m_strFolderID, out FolderInfo))
                    {
                        // Reached when the entry found under the unique folder ID is null or has
                        // no directory. The index is then searched again by the plain folder ID.
                        f_objMail = getMailObj(Path.Combine(FolderInfo.FolderPath, p_objMailId.m_strMailID), p_objMailId.m_objFolderID.m_strFolderID, false);
                    }
                }
                else
                {
                    throw new Exception("Folder id not found.");
                }
                FolderInfo = null;
            }
            catch (Exception)
            {
            }
            return f_objMail;
        }
        #endregion

        /// <summary>
        /// this will get the mail object
        /// </summary>
        /// <param name="p_objMailId">I - mail id</param>
        /// <returns>mail</returns>
        public Mail GetMail(MailID p_objMailId)
        {
            // Unfiltered lookup. The mail is returned as read from disk, or null when its folder
            // or file cannot be found.
            return ProcessMail(p_objMailId, null);
        }

        /// <summary>
        /// To get the attachment
        /// </summary>
        /// <param name="p_objAttachmentId">I - attachment id</param>
        /// <returns>attachment</returns>
        public Attachment GetAttachment(AttachmentID p_objAttachmentId)
        {
            // Returns one attachment by its position. The attachment ID string is the index
            // assigned by setMailPropertyByChilkatMail, counting normal, then inline, then
            // attached-message attachments from 0. For a mail with two normal attachments and one
            // attached message, ID "2" is the message. When the mail is in MailList, only that
            // attachment is read in full. Any failure, including a non-numeric ID, is logged and
            // gives null.
            Mail f_objMail = null;
            Attachment f_ObjAttachment = null;
            FolderEntry FolderInfo = null;
            string strFolderId = null;
            string strMailDbId = null;
            try
            {
                string strRootPath = "";
                strFolderId = p_objAttachmentId.m_objItemID.m_objFolderID.GetUniqueFolderID();
                strMailDbId = ((MailID)p_objAttachmentId.m_objItemID).GetUniqueID();
                // short.Parse throws for an ID that is not numeric or lies outside -32768 to
                // 32767, and the catch then returns null.
                int intAttachmentCount = short.Parse(p_objAttachmentId.m_strAttachmentID);

                if (m_ScannedFolders.ContainsKey(strFolderId)
                    && m_ScannedFolders.TryGetValue(strFolderId, out FolderInfo))
                {
                    if (FolderInfo != null && !string.IsNullOrEmpty(FolderInfo.FolderPath))
                    {                        
                        if (m_ScannedFolders[strFolderId].MailList != null && m_ScannedFolders[strFolderId].MailList.ContainsKey(strMailDbId))
                        {
                            // Passing pIsGetAttachment with the index makes
                            // setMailPropertyByChilkatMail fill only that position and leave
                            // placeholders at the others, so Attachments[intAttachmentCount] below
                            // is the full attachment.
                            f_objMail = getMailObj((MailID)p_objAttachmentId.m_objItemID, FolderInfo.folderEntryPath, FolderInfo.MailList[strMailDbId], false, false, true, intAttachmentCount);
                        }
                        else
                            f_objMail = getMailObj(Path.Combine(FolderInfo.FolderPath, p_objAttachmentId.m_objItemID.m_strGenericID), p_objAttachmentId.m_objItemID.m_objFolderID.m_strFolderID, false);
                    }
                    else if (m_ScannedFolders.TryGetValue(p_objAttachmentId.m_objItemID.m_objFolderID.m_strFolderID, out FolderInfo))
                    {
                        f_objMail = getMailObj(Path.Combine(strRootPath, p_objAttachmentId.m_objItemID.m_strGenericID), p_objAttachmentId.m_objItemID.m_objFolderID.m_strFolderID, false);
                    }
                }
                else
                {
                    throw new Exception("Folder id not found.");
                }
                // A null mail or an index past the end of the list throws here. The error is
                // logged and the method returns null.
                f_ObjAttachment = (Attachment)f_objMail.Attachments[intAttachmentCount];
            }
            catch (System.Exception ex)
            {
                m_objLogger.LogError("EMLReader", "GetAttachment", ex.Message);
                m_objLogger.LogError("EMLReader", "GetAttachment", ex.StackTrace);
            }
            f_objMail = null;
            return f_ObjAttachment;
        }

        /// <summary>
        /// To get the mails
        /// </summary>
        /// <param name="p_objMailIds">I - Array of mail ids</param>
        /// <returns>folder id</returns>
        public uint GetMailList(MailID[] p_objMailIds)
        {
            throw new NotSupportedException("Method not implemented");
        }

        /// <summary>
        /// To get the folder items
        /// </summary>
        /// <param name="p_objFolderId">I - folder id</param>
        /// <returns>folder id</returns>
        public uint GetFolderItems(FolderID p_objFolderId)
        {
            // Starts producing one folder's items. In Folder Explorer view the work runs on the
            // calling thread; otherwise it is queued on the thread pool and this method returns
            // before any mail is raised. The return value is always 0, and results arrive through
            // eGetMail and eFolderItemsCompletion.
            try
            {
                if (m_strViewType != null && m_strViewType.Equals("Folder Explorer"))
                {
                    GetFolderItem(p_objFolderId);
                }
                else
                {
                    // Queued work shares the reader's fields, such as m_strCurrentFolderID and
                    // m_objFolderId, with any other queued request. A newer request overwrites
                    // them while an older one may still be running.
                    ThreadPool.QueueUserWorkItem(new WaitCallback(GetFolderItem), p_objFolderId);
                }
            }
            catch (Exception exc)
            {
                m_objLogger.LogError("EMLReader", "GetFolderItems", "Error while starting the tread due to :- " + exc.Message);
                m_objLogger.LogError("", "", exc.StackTrace);
            }

            return 0;
        }
        /// <summary>
        /// To read the items present in the folder
        /// </summary>
        /// <param name="p_objFolderID">I - folder id</param>
        public void GetFolderItem(object p_objFolderID)
        {
            // Entry point for reading one folder, possibly on a thread-pool thread. A MessageId
            // carries a directory path, which is read file by file through ReadMaildirFile, with
            // events raised as mails parse. Any other FolderID is served from the scan index by
            // GetScannedFolderItems. In both cases eFolderItemsCompletion reports the folder and
            // the number of mails produced. An argument that is not a FolderID fails the cast
            // outside the try block, and the exception reaches the caller.
            FolderID p_objFolderId = (FolderID)p_objFolderID;
            Folder folder = null;
            Mail f_objMail = null;
            FolderEntry scannedFolder = null;
            Boolean flag = true;
            // Setting m_bIsEml to false turns off temporary copies and filter dropping in the
            // three-argument getMailObj for this request. m_strCurrentFolderID lets an older
            // ReadEmlFile run detect that it has been superseded.
            m_bIsEml = false;
            m_objFolderId = p_objFolderId;
            m_strCurrentFolderID = p_objFolderId.m_strFolderID;
            // to stop the transaction
            if (m_StopFlag)
            {
                m_StopFlag = false;
            }
            UInt32 iCnt = 0;
            try
            {
                if (p_objFolderId is MessageId)
                {
                    string folderpath = null;
                    MessageId mailFolderId = p_objFolderId as MessageId;
                    string strUniqueid = p_objFolderId.GetUniqueFolderID();
                    // A path-based folder not seen before gets an index entry pointing at its
                    // directory. In Folder Explorer view it also gets a Folder object and a
                    // virtual path.
                    if (m_ScannedFolders != null && !m_ScannedFolders.ContainsKey(strUniqueid))
                    {
                        scannedFolder = new FolderEntry();
                        scannedFolder.FolderPath = mailFolderId.m_strFolderPath;
                        if (m_strViewType != null && m_strViewType.Equals("Folder Explorer"))
                        {
                            SysMessagingItems.Folder temp = new SysMessagingItems.Folder(p_objFolderId, p_objFolderId.m_objMailboxId.m_strMailboxID, p_objFolderId.m_objMailboxId.m_strMailboxID, mailFolderId.m_strFolderPath);
                            scannedFolder.folder = temp;
                            scannedFolder.folderEntryPath = temp.m_folderPath;
                        }
                        if (!m_ScannedFolders.ContainsKey(strUniqueid))
                            m_ScannedFolders.Add(strUniqueid, scannedFolder);
                    }
                    folderpath = mailFolderId.m_strFolderPath;
                    string[] strMsgFiles = null;
                    if (Directory.Exists(folderpath))
                    {
                        if (flag)
                        {
                            ReadMaildirFile(ref f_objMail, ref iCnt, mailFolderId, folderpath, ref strMsgFiles);
                        }
                        else
                        {
                            ReadEmlFile(ref f_objMail, ref iCnt, mailFolderId, folderpath, ref strMsgFiles);
                        }

                    }
                    // Raised even when the directory does not exist, with a count of 0.
                    if (this.eFolderItemsCompletion != null)
                    {
                        ClsFolderCompletion objClsFldrComp = new ClsFolderCompletion();
                        objClsFldrComp.m_objFolderID = p_objFolderId;
                        objClsFldrComp.m_uiFolderItemsCnt = iCnt;
                        this.eFolderItemsCompletion(objClsFldrComp);
                    }
                }
                else
                {
                    // A folder from Scan has its recorded mails replayed from MailList instead of
                    // listing the directory again, so files added since the scan are not seen.
                    int items = GetScannedFolderItems(p_objFolderId);

                    if (this.eFolderItemsCompletion != null)
                    {
                        ClsFolderCompletion objClsFldrComp = new ClsFolderCompletion();
                        objClsFldrComp.m_objFolderID = p_objFolderId;
                        objClsFldrComp.m_uiFolderItemsCnt = (uint)items;
                        this.eFolderItemsCompletion(objClsFldrComp);
                    }
                }

            }
            catch (Exception exc)
            {
                m_objLogger.LogError("EMLReader", "GetFolderItems", exc.Message);
                m_objLogger.LogError("EMLReader", "GetFolderItems", exc.StackTrace);
            }
            finally
            {
                if (folder != null) folder = null;
                if (p_objFolderId != null) p_objFolderId = null;
                if (f_objMail != null) f_objMail = null;
                GC.Collect();
            }
        }

        /// <summary>
        /// To read the eml files of the folder
        /// </summary>
        /// <param name="f_objMail">mail object</param>
        /// <param name="f_iFolderCount">count of mails read</param>
        /// <param name="f_MessageId">folder id</param>
        /// <param name="f_strFolderPath">folder path</param>
        /// <param name="f_MsgFiles">files of the folder</param>
        private void ReadEmlFile(ref Mail f_objMail, ref uint f_iFolderCount, MessageId f_MessageId, string f_strFolderPath, ref String[] f_MsgFiles)
        {
            // Reads the folder's files one extension pattern at a time through the three-argument
            // getMailObj, which raises eGetMail for each, and counts non-null results in
            // f_iFolderCount. ExtensionList is refreshed first so the patterns are present even
            // when Scan has not run. If another GetFolderItem call changes m_strCurrentFolderID
            // meanwhile, the count is reset to 0 and the current pattern is abandoned, but the
            // next pattern still runs.
            string strMethodName = "ReadEmlFile";
            ReadExtensionList();
            for (int iExt = 0; iExt < ExtensionList.Count; iExt++)
            {
                f_MsgFiles = Directory.GetFiles(f_strFolderPath, ExtensionList[iExt]);
                for (int i = 0; i < f_MsgFiles.Length; i++)
                {
                    try
                    {
                        if (m_bStopProcess)
                        {
                            break;
                        }
                        f_objMail = getMailObj(f_MsgFiles[i], f_MessageId.m_strFolderID, true);

                        if (!m_strCurrentFolderID.Equals(f_MessageId.m_strFolderID.ToString()))
                        {
                            f_iFolderCount = 0;
                            break;
                        }
                        if (f_objMail != null) f_iFolderCount++;
                    }
                    catch (Exception exc)
                    {
                        m_objLogger.LogError("EMLReader", strMethodName + "=> Foreach", exc.Message);
                        m_objLogger.LogError("EMLReader", strMethodName, exc.StackTrace);
                    }
                    finally
                    {
                        if (f_objMail != null) f_objMail = null;
                    }
                }

            }
        }

        /// <summary>
        /// Reads every file in the directory whatever its extension and keeps those that look like
        /// single messages. The first 15 bytes must start with one of IsMailDirMarkerFound's byte
        /// sequences, the extension must not be one of the excluded ones, and the file must be
        /// under 50 MiB. Each kept file goes through the three-argument getMailObj, which raises
        /// eGetMail, and non-null results are counted.
        /// </summary>
        private void ReadMaildirFile(ref Mail f_objMail, ref uint f_iFolderCount, MessageId f_MessageId, string f_strFolderPath, ref String[] f_MsgFiles)
        {
            string strMethodName = "ReadMaildirFile";
            try
            {

                Boolean isValidMail = false;
                string strExteion = null;
                f_MsgFiles = Directory.GetFiles(f_strFolderPath);

                for (int i = 0; i < f_MsgFiles.Length; i++)
                {


                    #region Extra clauses to reflate the mbox files
                    isValidMail = false;
                    // An error opening or reading a file is caught only by the outer handler, so
                    // the files after it in this directory are not read. BinaryReader.Close also
                    // closes the FileStream. A file shorter than 15 bytes gives a shorter array.
                    FileStream fs = new FileStream(f_MsgFiles[i], FileMode.Open, FileAccess.Read);
                    BinaryReader br = new BinaryReader(fs);
                    Byte[] mailData = br.ReadBytes(15);
                    br.Close();
                    int index = 0;
                    isValidMail = IsMailDirMarkerFound(ref mailData, ref index);
                    strExteion = Path.GetExtension(f_MsgFiles[i]);
                    // string.Equals is case-sensitive here, so a.eml is rejected while a.EML is
                    // kept if its header matches. Files without an extension pass this test.
                    string[] strOtherExtensions = new[] { ".eml", ".msg", ".exe", ".mbox", ".txt", ".emlx", ".pfc", ".mbx",".cs",".dll",".cache"};
                    foreach (String temp in strOtherExtensions)
                    {
                        if (temp.Equals(strExteion))
                        {
                            isValidMail = false;
                        }
                    }
                    if (isValidMail )
                    {
                        string data = null;
                        int matchCnt = 0;
                        int matchCnt1 = 0;
                        int matchCnt2 = 0;
                        FileInfo f = new FileInfo(f_MsgFiles[i]);
                        // Size in whole MiB by integer division: 52,428,799 bytes gives 49 and the
                        // file is read, while 52,428,800 bytes gives 50 and the file is skipped.
                        long size = f.Length / 1048576;
                        if (size < 50)
                        {
                            data = File.ReadAllText(f_MsgFiles[i]);
                            matchCnt = System.Text.RegularExpressions.Regex.Matches(data, "Message-Id").Count;
                            matchCnt1 = System.Text.RegularExpressions.Regex.Matches(data, "Message-ID").Count;
                            matchCnt2 = System.Text.RegularExpressions.Regex.Matches(data, " X-Mozilla-Status").Count;
                          
                        }
                        else
                            isValidMail = false;
                    }
                    #endregion
                    if (isValidMail)
                    {
                        try
                        {
                            // A stop request ends the loop, but the count reached so far is kept
                            // and reported by the caller.
                            if (m_bStopProcess)
                            {
                                break;
                            }
                            f_objMail = getMailObj(f_MsgFiles[i], f_MessageId.m_strFolderID, true);
                            if (f_objMail != null) f_iFolderCount++;
                        }
                        catch (Exception exc)
                        {
                            m_objLogger.LogError("EMLReader", strMethodName, exc.Message);
                            m_objLogger.LogError("EMLReader", strMethodName, exc.StackTrace);
                        }
                        finally
                        {
                            if (f_objMail != null) f_objMail = null;
                        }
                    }

                }

            }
            catch (Exception exc)
            {
                m_objLogger.LogError(strMethodName, "EMLReader", exc);
            }
        }
        /// <summary>
        /// Tests whether the bytes starting at p_iIndex begin with one of a fixed set of byte
        /// sequences. It returns true at the first match and false when none matches. Callers pass
        /// the first 15 bytes of a file and index 0, and the longest tests read up to p_iIndex +
        /// 13. If a buffer is too short for a test that has matched so far, an
        /// IndexOutOfRangeException is thrown, logged and turned into false, so the later tests are
        /// not tried.
        /// </summary>
        public bool IsMailDirMarkerFound(ref Byte[] p_bytMailData, ref int p_iIndex)
        {
            string strMethodName = "IsMailDirMarkerFound";
            try
            {
                // Each test chains && comparisons, so a byte further into the buffer is read only
                // after every earlier byte of that test matched.
                if (p_bytMailData[p_iIndex].Equals(0x46) &&
                        p_bytMailData[p_iIndex + 1].Equals(0x72) &&
                        p_bytMailData[p_iIndex + 2].Equals(0x6F) &&
                        p_bytMailData[p_iIndex + 3].Equals(0x6D) &&
                        p_bytMailData[p_iIndex + 4].Equals(0x20) &&
                        p_bytMailData[p_iIndex + 5].Equals(0x2D)) return true;
                if (p_bytMailData[p_iIndex].Equals(0x44) &&
                    p_bytMailData[p_iIndex + 1].Equals(0x61) &&
                    p_bytMailData[p_iIndex + 2].Equals(0x74) &&
                    p_bytMailData[p_iIndex + 3].Equals(0x65) &&
                    p_bytMailData[p_iIndex + 4].Equals(0x3A) &&
                    p_bytMailData[p_iIndex + 5].Equals(0x20)) return true;
                if (p_bytMailData[p_iIndex].Equals(0x46) &&
                    p_bytMailData[p_iIndex + 1].Equals(0x72) &&
                    p_bytMailData[p_iIndex + 2].Equals(0x6F) &&
                    p_bytMailData[p_iIndex + 3].Equals(0x6D) &&
                    p_bytMailData[p_iIndex + 4].Equals(0x3A) &&
                    p_bytMailData[p_iIndex + 5].Equals(0x20)) return true;
                if (p_bytMailData[p_iIndex].Equals(0x52) &&
                    p_bytMailData[p_iIndex + 1].Equals(0x65) &&
                    p_bytMailData[p_iIndex + 2].Equals(0x74) &&
                    p_bytMailData[p_iIndex + 3].Equals(0x75) &&
                    p_bytMailData[p_iIndex + 4].Equals(0x72) &&
                    p_bytMailData[p_iIndex + 5].Equals(0x6E) &&
                    p_bytMailData[p_iIndex + 6].Equals(0x2D) &&
                    p_bytMailData[p_iIndex + 7].Equals(0x50) ||
                    p_bytMailData[p_iIndex + 7].Equals(0x70) &&
                    p_bytMailData[p_iIndex + 8].Equals(0x61) &&
                    p_bytMailData[p_iIndex + 9].Equals(0x74) &&
                    p_bytMailData[p_iIndex + 10].Equals(0x68) &&
                    p_bytMailData[p_iIndex + 11].Equals(0x3A) &&
                    p_bytMailData[p_iIndex + 12].Equals(0x20) &&
                    p_bytMailData[p_iIndex + 13].Equals(0x3C)
                    ) return true;
                if (p_bytMailData[p_iIndex].Equals(0x52) &&
                    p_bytMailData[p_iIndex + 1].Equals(0x65) &&
                    p_bytMailData[p_iIndex + 2].Equals(0x74) &&
                    p_bytMailData[p_iIndex + 3].Equals(0x75) &&
                    p_bytMailData[p_iIndex + 4].Equals(0x72) &&
                    p_bytMailData[p_iIndex + 5].Equals(0x6E) &&
                    p_bytMailData[p_iIndex + 6].Equals(0x2D) &&
                    p_bytMailData[p_iIndex + 7].Equals(0x50) &&
                    p_bytMailData[p_iIndex + 7].Equals(0x61) &&
                    p_bytMailData[p_iIndex + 9].Equals(0x74) &&
                    p_bytMailData[p_iIndex + 10].Equals(0x68) &&
                    p_bytMailData[p_iIndex + 11].Equals(0x3A) &&
                    p_bytMailData[p_iIndex + 12].Equals(0x20) &&
                    p_bytMailData[p_iIndex + 13].Equals(0x3C)
                    ) return true;
                if (p_bytMailData[p_iIndex].Equals(0x43) &&
                    p_bytMailData[p_iIndex + 1].Equals(0x6F) &&
                    p_bytMailData[p_iIndex + 2].Equals(0x6E) &&
                    p_bytMailData[p_iIndex + 3].Equals(0x74) &&
                    p_bytMailData[p_iIndex + 4].Equals(0x65) &&
                    p_bytMailData[p_iIndex + 5].Equals(0x6E) &&
                    p_bytMailData[p_iIndex + 6].Equals(0x74) &&
                    p_bytMailData[p_iIndex + 7].Equals(0x2D) &&
                    p_bytMailData[p_iIndex + 8].Equals(0x54) &&
                    p_bytMailData[p_iIndex + 9].Equals(0x79) &&
                    p_bytMailData[p_iIndex + 10].Equals(0x70) &&
                    p_bytMailData[p_iIndex + 11].Equals(0x65) &&
                    p_bytMailData[p_iIndex + 12].Equals(0x3A) &&
                    p_bytMailData[p_iIndex + 13].Equals(0x20)
                    ) return true;
                if (p_bytMailData[p_iIndex].Equals(0x52) &&
                    p_bytMailData[p_iIndex + 1].Equals(0x65) &&
                    p_bytMailData[p_iIndex + 2].Equals(0x63) &&
                    p_bytMailData[p_iIndex + 3].Equals(0x65) &&
                    p_bytMailData[p_iIndex + 4].Equals(0x69) &&
                    p_bytMailData[p_iIndex + 5].Equals(0x76) &&
                    p_bytMailData[p_iIndex + 6].Equals(0x65) &&
                    p_bytMailData[p_iIndex + 7].Equals(0x64) &&
                    p_bytMailData[p_iIndex + 8].Equals(0x3A) &&
                    p_bytMailData[p_iIndex + 9].Equals(0x20) &&
                    p_bytMailData[p_iIndex + 10].Equals(0x66) &&
                    p_bytMailData[p_iIndex + 11].Equals(0x72) &&
                    p_bytMailData[p_iIndex + 12].Equals(0x6F) &&
                    p_bytMailData[p_iIndex + 13].Equals(0x6D)
                    ) return true;
                if (p_bytMailData[p_iIndex].Equals(0x52) &&
                    p_bytMailData[p_iIndex + 1].Equals(0x65) &&
                    p_bytMailData[p_iIndex + 2].Equals(0x63) &&
                    p_bytMailData[p_iIndex + 3].Equals(0x65) &&
                    p_bytMailData[p_iIndex + 4].Equals(0x69) &&
                    p_bytMailData[p_iIndex + 5].Equals(0x76) &&
                    p_bytMailData[p_iIndex + 6].Equals(0x65) &&
                    p_bytMailData[p_iIndex + 7].Equals(0x64) &&
                    p_bytMailData[p_iIndex + 8].Equals(0x3A)
                    ) return true;
                if (p_bytMailData[p_iIndex].Equals(0x52) &&
                    p_bytMailData[p_iIndex + 1].Equals(0x65) &&
                    p_bytMailData[p_iIndex + 2].Equals(0x70) &&
                    p_bytMailData[p_iIndex + 3].Equals(0x6C) &&
                    p_bytMailData[p_iIndex + 4].Equals(0x79) &&
                    p_bytMailData[p_iIndex + 5].Equals(0x2D) &&
                    p_bytMailData[p_iIndex + 6].Equals(0x54) &&
                    p_bytMailData[p_iIndex + 7].Equals(0x6F) &&
                    p_bytMailData[p_iIndex + 8].Equals(0x3A)) return true;
                if (p_bytMailData[p_iIndex].Equals(0x52) &&
                    p_bytMailData[p_iIndex + 1].Equals(0x65) &&
                    p_bytMailData[p_iIndex + 2].Equals(0x70) &&
                    p_bytMailData[p_iIndex + 3].Equals(0x6C) &&
                    p_bytMailData[p_iIndex + 4].Equals(0x79) &&
                    p_bytMailData[p_iIndex + 5].Equals(0x2D) &&
                    p_bytMailData[p_iIndex + 6].Equals(0x54) &&
                    p_bytMailData[p_iIndex + 7].Equals(0x6F) &&
                    p_bytMailData[p_iIndex + 8].Equals(0x3A) &&
                    p_bytMailData[p_iIndex + 9].Equals(0x20) &&
                    p_bytMailData[p_iIndex + 10].Equals(0x3C) &&
                    p_bytMailData[p_iIndex + 11].Equals(0x6D) &&
                    p_bytMailData[p_iIndex + 12].Equals(0x6B) &&
                    p_bytMailData[p_iIndex + 13].Equals(0x65)
                    ) return true;
                if (p_bytMailData[p_iIndex].Equals(0x52) &&
                    p_bytMailData[p_iIndex + 1].Equals(0x65) &&
                    p_bytMailData[p_iIndex + 2].Equals(0x74) &&
                    p_bytMailData[p_iIndex + 3].Equals(0x75) &&
                    p_bytMailData[p_iIndex + 4].Equals(0x72) &&
                    p_bytMailData[p_iIndex + 5].Equals(0x6E) &&
                    p_bytMailData[p_iIndex + 6].Equals(0x2D) &&
                    p_bytMailData[p_iIndex + 7].Equals(0x52) &&
                    p_bytMailData[p_iIndex + 8].Equals(0x65) &&
                    p_bytMailData[p_iIndex + 9].Equals(0x63) &&
                    p_bytMailData[p_iIndex + 10].Equals(0x65) &&
                    p_bytMailData[p_iIndex + 11].Equals(0x69) &&
                    p_bytMailData[p_iIndex + 12].Equals(0x70) &&
                    p_bytMailData[p_iIndex + 13].Equals(0x74)
                    ) return true;
                if (p_bytMailData[p_iIndex].Equals(0x44) &&
                    p_bytMailData[p_iIndex + 1].Equals(0x65) &&
                    p_bytMailData[p_iIndex + 2].Equals(0x6C) &&
                    p_bytMailData[p_iIndex + 3].Equals(0x69) &&
                    p_bytMailData[p_iIndex + 4].Equals(0x76) &&
                    p_bytMailData[p_iIndex + 5].Equals(0x65) &&
                    p_bytMailData[p_iIndex + 6].Equals(0x72) &&
                    p_bytMailData[p_iIndex + 7].Equals(0x65) &&
                    p_bytMailData[p_iIndex + 8].Equals(0x64) &&
                    p_bytMailData[p_iIndex + 9].Equals(0x2D) &&
                    p_bytMailData[p_iIndex + 10].Equals(0x54) &&
                    p_bytMailData[p_iIndex + 11].Equals(0x6F) &&
                    p_bytMailData[p_iIndex + 12].Equals(0x3A)
                    ) return true;
                if (p_bytMailData[p_iIndex].Equals(0x4D) &&
                    p_bytMailData[p_iIndex + 1].Equals(0x49) &&
                    p_bytMailData[p_iIndex + 2].Equals(0x4D) &&
                    p_bytMailData[p_iIndex + 3].Equals(0x45) &&
                    p_bytMailData[p_iIndex + 4].Equals(0x2D) &&
                    p_bytMailData[p_iIndex + 5].Equals(0x56) &&
                    p_bytMailData[p_iIndex + 6].Equals(0x65) &&
                    p_bytMailData[p_iIndex + 7].Equals(0x72) &&
                    p_bytMailData[p_iIndex + 8].Equals(0x73) &&
                    p_bytMailData[p_iIndex + 9].Equals(0x69) &&
                    p_bytMailData[p_iIndex + 10].Equals(0x6F) &&
                    p_bytMailData[p_iIndex + 11].Equals(0x6E) &&
                    p_bytMailData[p_iIndex + 12].Equals(0x3A)
                    ) return true;
            }
            catch (Exception exc)
            {
                m_objLogger.LogError(strMethodName, "EMLReader", exc);
            }
            return false;
        }
        /// <summary>
        /// Runs three of IsMailDirMarkerFound's tests, the first, second and fourth, with the same
        /// exception handling. It logs under the name IsMailDirMarkerFound.
        /// </summary>
        public bool IsMailDirMarkerFoundOLD(ref Byte[] p_bytMailData, ref int p_iIndex)
        {
            string strMethodName = "IsMailDirMarkerFound";
            try
            {
                if (p_bytMailData[p_iIndex].Equals(0x46) &&
                        p_bytMailData[p_iIndex + 1].Equals(0x72) &&
                        p_bytMailData[p_iIndex + 2].Equals(0x6F) &&
                        p_bytMailData[p_iIndex + 3].Equals(0x6D) &&
                        p_bytMailData[p_iIndex + 4].Equals(0x20) &&
                        p_bytMailData[p_iIndex + 5].Equals(0x2D)) return true;
                if (p_bytMailData[p_iIndex].Equals(0x44) &&
                    p_bytMailData[p_iIndex + 1].Equals(0x61) &&
                    p_bytMailData[p_iIndex + 2].Equals(0x74) &&
                    p_bytMailData[p_iIndex + 3].Equals(0x65) &&
                    p_bytMailData[p_iIndex + 4].Equals(0x3A) &&
                    p_bytMailData[p_iIndex + 5].Equals(0x20)) return true;
                if (p_bytMailData[p_iIndex].Equals(0x52) &&
                    p_bytMailData[p_iIndex + 1].Equals(0x65) &&
                    p_bytMailData[p_iIndex + 2].Equals(0x74) &&
                    p_bytMailData[p_iIndex + 3].Equals(0x75) &&
                    p_bytMailData[p_iIndex + 4].Equals(0x72) &&
                    p_bytMailData[p_iIndex + 5].Equals(0x6E) &&
                    p_bytMailData[p_iIndex + 6].Equals(0x2D) &&
                    p_bytMailData[p_iIndex + 7].Equals(0x50) ||
                    p_bytMailData[p_iIndex + 7].Equals(0x70) &&
                    p_bytMailData[p_iIndex + 8].Equals(0x61) &&
                    p_bytMailData[p_iIndex + 9].Equals(0x74) &&
                    p_bytMailData[p_iIndex + 10].Equals(0x68) &&
                    p_bytMailData[p_iIndex + 11].Equals(0x3A) &&
                    p_bytMailData[p_iIndex + 12].Equals(0x20) &&
                    p_bytMailData[p_iIndex + 13].Equals(0x3C)
                    ) return true;
            }
            catch (Exception exc)
            {
                m_objLogger.LogError(strMethodName, "EMLReader", exc);
            }
            return false;
        }

        /// <summary>
        /// To get the array of the mails
        /// </summary>
        /// <param name="p_objFolderId">Folder id</param>
        /// <returns>count of mails</returns>
        private int GetScannedFolderItems(FolderID p_objFolderId)
        {
            // Replays the mails recorded for a scanned folder. Each MailList key goes to
            // MailID.GetMailIDObject, the recorded file is parsed again, and eGetMail is raised
            // for each mail that parses. The returned count includes every key, even files that no
            // longer parse. An unknown folder throws KeyNotFoundException, which is logged, and 0
            // is returned.
            m_objLogger.LogInformation("In GetScannedFolderItems methods");
            string strUniqueFolderId = null;
            MailID mailId = null;
            int iItemCount = 0;
            try
            {
                strUniqueFolderId = p_objFolderId.GetUniqueFolderID();
                foreach (string str in m_ScannedFolders[strUniqueFolderId].MailList.Keys)
                {
                    mailId = MailID.GetMailIDObject(str);
                    // p_IsApplyAttachmentFilter is true, so ExcludeAll from the scan parameters
                    // strips attachment data here too.
                    Mail tempMsg = getMailObj(mailId, m_ScannedFolders[strUniqueFolderId].folderEntryPath, m_ScannedFolders[strUniqueFolderId].MailList[str], true, false, false, 0);
                    if (this.eGetMail != null && tempMsg != null) this.eGetMail(tempMsg);
                    iItemCount++;
                }
            }
            catch (Exception exc)
            {
                m_objLogger.LogError("EMLReader", "GetScannedFolderItems", exc);
            }
            m_objLogger.LogInformation("Out GetScannedFolderItems methods");
            return iItemCount;
        }

        #region message class code
        /// <summary>
        /// This will create the mail obj for the .eml file
        /// </summary>
        /// <param name="p_strMsgFilePath">I - Path of the .eml file to be created</param>
        /// <returns>
        /// returns the mail obj for the .eml file
        /// </returns>
        public Mail getMailObj(string p_strMsgFilePath, string p_folderId, bool p_raiseMailFound)
        {
            // Parses one mail file given only its path and folder ID, for folder reads that do not
            // go through the scan index. The file name becomes the mail part of the ID, and the
            // content is decoded as UTF-8 and parsed by Chilkat, with MailBee used when that parse
            // throws. It then sets the size, makes a temporary copy when m_bIsEml is set, records
            // the file in MailList in Folder Explorer view, applies the filter from
            // m_objGetParams, and raises eGetMail when asked. It returns null when the file cannot
            // be read, or when m_bIsEml is set and the filter rejects the mail.
            Mail f_objMail = null;
            Chilkat.Email chilkatMail = null;
            byte[] temp = null;
            string str = null;
            bool applyfilter = true;
            SysReader2CommanMethods objSysReader2CommanMethods = null;
            try
            {
                try
                {
                    temp = File.ReadAllBytes(p_strMsgFilePath);
                    if (temp != null)
                    {
                        // This overload decodes the bytes as UTF-8 and gives Chilkat text, while
                        // the seven-argument overload gives Chilkat the raw bytes. Bytes that are
                        // not valid UTF-8 become replacement characters here.
                        str = Encoding.UTF8.GetString(temp);
                        chilkatMail = new Chilkat.Email();
                        f_objMail = new Mail();
                        f_objMail.m_strFolderPath = p_folderId;
                        f_objMail.m_objMailID = new MailID();
                        // Outside Folder Explorer, the folder ID is built from the reader's
                        // mailbox. In Folder Explorer it is not set here, and
                        // setMailPropertyByChilkatMail then takes the folder from m_objFolderId.
                        if (!(m_strViewType != null && m_strViewType.Equals("Folder Explorer"))) f_objMail.m_objMailID.m_objFolderID = new FolderID(m_mailBoxId.m_strReaderID, m_mailBoxId.m_strMailboxID, p_folderId);
                        f_objMail.m_objMailID.m_strMailID = Path.GetFileName(p_strMsgFilePath);
                        f_objMail.SourceFilePath = (Path.GetDirectoryName(p_strMsgFilePath));
                        try
                        {
                            // setMailPropertyByChilkatMail replaces f_objMail with a new object,
                            // so the folder and path fields set above do not survive it, and
                            // FolderPath is set after the parse. If SetFromMimeText returns false,
                            // the bare object keeps only those fields.
                            if (chilkatMail.SetFromMimeText(str))
                            {
                                setMailPropertyByChilkatMail(ref f_objMail, chilkatMail,false,false,0);
                            }
                        }
                        catch (Exception)
                        {
                            try
                            {
                                // The MailBee fallback fills the existing object. If the file is
                                // missing, or MailBee throws before the message loads, f_objMail
                                // becomes null; a load that only reports failure leaves it
                                // unchanged.
                                if (!setMailPropertyByMailbee(p_strMsgFilePath, ref f_objMail, false))
                                    m_objLogger.LogError("EMLReader", "getMailObj", "Can't Load Eml File :" + p_strMsgFilePath);
                            }
                            catch
                            {
                                m_objLogger.LogError("EMLReader", "getMailObj", "Can't Load Eml File :" + p_strMsgFilePath);
                            }
                        }
                        f_objMail.FolderPath = Path.GetDirectoryName(p_strMsgFilePath);
                    }
                }
                catch (Exception exc)
                {
                    m_objLogger.LogError("EMLReader", "getMailObj", exc.Message);
                    m_objLogger.LogError("EMLReader", "getMailObj", exc.StackTrace);
                }
            }
            finally
            {
                if (chilkatMail != null) chilkatMail.Dispose();
                chilkatMail = null;
                temp = null;
                str = null;
            }

            if (f_objMail != null)
            {

                FileInfo fieInfo = null;
                try
                {
                    fieInfo = new FileInfo(p_strMsgFilePath);
                    f_objMail.Size = (int)fieInfo.Length;
                    if (!Directory.Exists(MessageClass.TempMailPath))
                        Directory.CreateDirectory(MessageClass.TempMailPath);
                    // The copy path gets a new GUID file name on every call, even when no copy is
                    // made, so reading the same mail twice gives two different paths.
                    f_objMail.m_strEMLFilePath = MessageClass.TempMailPath + "\\" + Guid.NewGuid().ToString() + ".eml";
                    try
                    {
                        // The copy is made only when items are requested through
                        // GetFolderItems(GetParams, FolderID). If File.Copy throws,
                        // MailManipulator writes the EML from the parsed mail instead.
                        if(m_bIsEml)
                        File.Copy(p_strMsgFilePath, f_objMail.m_strEMLFilePath);
                    }
                    catch(Exception )
                    {
                        new MailManipulator().convertEmailItemToEml(ref f_objMail, f_objMail.m_strEMLFilePath, MessageClass.TempMailPath);
                    }
                }
                catch (Exception exc)
                {
                    m_objLogger.LogError("EMLReader", "getMailObj", exc.Message);
                    m_objLogger.LogError("EMLReader", "getMailObj", exc.StackTrace);
                }
                finally
                {
                    fieInfo = null;
                }
            }

            // In Folder Explorer view the file is recorded in its folder's MailList the first time
            // it is read, so a later GetMail or GetAttachment for this ID can find the file.
            if (f_objMail != null && m_strViewType != null && m_strViewType.Equals("Folder Explorer"))
            {
                string dumTempMailID = f_objMail.m_objMail_ID.GetUniqueID();
                if (m_ScannedFolders.ContainsKey(f_objMail.m_objMailID.m_objFolderID.GetUniqueFolderID()))
                {
                    if (!m_ScannedFolders[f_objMail.m_objMailID.m_objFolderID.GetUniqueFolderID()].MailList.ContainsKey(dumTempMailID))
                        m_ScannedFolders[f_objMail.m_objMailID.m_objFolderID.GetUniqueFolderID()].MailList.Add(dumTempMailID, p_strMsgFilePath);
                }
            }

            if (f_objMail != null && m_objGetParams != null && m_objGetParams.ObjectFilter != null)
            {
                try
                {
                    // In Mode.CMP the temporary copy is deleted before filtering, so in that mode
                    // the returned mail has no copy on disk.
                    if (m_objGetParams.EnumMode.Equals(Mode.CMP))
                    {
                        if (File.Exists(f_objMail.m_strEMLFilePath)) File.Delete(f_objMail.m_strEMLFilePath);
                    }
                    objSysReader2CommanMethods = new SysReader2CommanMethods();
                    objSysReader2CommanMethods.applyFilter(ref applyfilter, m_objGetParams, f_objMail, MailItemType.EML);
                    // Only requests through GetFolderItems(GetParams, FolderID) drop a mail the
                    // filter rejects. Under GetFolderItem the mail is still returned and raised.
                    if (m_bIsEml)
                    {
                        if (!applyfilter) return null;
                    }
                }
                catch (Exception exc)
                {
                    m_objLogger.LogError("EMLReader", "getMailObj", exc.Message);
                }
            }


            // The non-short-circuit & evaluates both sides and gives the same result as && here.
            // The handler receives f_objMail even when it is null because the file could not be
            // read.
            if (this.eGetMail != null & p_raiseMailFound)
            {
                this.eGetMail(f_objMail);
            }
            return f_objMail;
        }
        #endregion

        /// <summary>
        /// This will create the mail obj for the .eml file
        /// </summary>
        /// <param name="mailId">I - id of the mail</param>
        /// <param name="FolderPath">I - folder path of the mail</param>
        /// <param name="EMLFilePath">I - Path of the .eml file</param>
        /// <returns>
        /// returns the mail obj for the .eml file
        /// </returns>
        public Mail getMailObj(MailID mailId, string FolderPath, string EMLFilePath, bool p_raiseMailFound, bool p_IsApplyAttachmentFilter,bool pIsGetAttachment, int p_AttachmentIndex)
        {
            // Parses a mail file whose ID is already known, as recorded during Scan. The file is
            // read under m_objLock and parsed from its raw bytes by Chilkat, with MailBee as the
            // fallback when that throws. Unless only an attachment is wanted, it sets the size,
            // may copy the file to the temporary folder, restores the caller's folder path and ID,
            // and computes an MD5 value. No event is raised here; callers raise eGetMail
            // themselves.
            Mail f_objMail = null;
            Chilkat.Email chilkatMail = null;
            byte[] temp = null;
            string str = null;
            try
            {
                temp = null;
                try
                {
                    lock (m_objLock)
                    {
                        // read the message file
                        temp = File.ReadAllBytes(EMLFilePath);
                    }
                    if (temp != null)
                    {
                        chilkatMail = new Chilkat.Email();
                        f_objMail = new Mail();
                        f_objMail.m_strFolderPath = FolderPath;
                        f_objMail.m_objMailID = mailId;
                        f_objMail.SourceFilePath = Path.GetDirectoryName(EMLFilePath);

                        #region For Chilkat
                        try
                        {
                            // With pIsGetAttachment set, setMailPropertyByChilkatMail skips
                            // headers and bodies and fills only the attachment at
                            // p_AttachmentIndex.
                            if (chilkatMail.SetFromMimeBytes(temp))
                            {
                                setMailPropertyByChilkatMail(ref f_objMail, chilkatMail, p_IsApplyAttachmentFilter, pIsGetAttachment,p_AttachmentIndex);
                            }
                        }
                        catch (Exception)
                        {
                            try
                            {
                                if (!setMailPropertyByMailbee(EMLFilePath, ref f_objMail, p_IsApplyAttachmentFilter))
                                    m_objLogger.LogError("EMLReader", "getMailObj", "Can't Load Eml File :" + EMLFilePath);
                            }
                            catch
                            {
                                m_objLogger.LogError("EMLReader", "getMailObj", "Can't Load Eml File :" + EMLFilePath);
                            }
                        }
                        #endregion
                    }
                }
                catch (Exception exc)
                {
                    m_objLogger.LogError("EMLReader", "getMailObj", exc.Message);
                    m_objLogger.LogError("EMLReader", "getMailObj", exc.StackTrace);
                }
            }
            finally
            {
                if (chilkatMail != null) chilkatMail.Dispose();
                chilkatMail = null;
                temp = null;
                str = null;
            }

            if (f_objMail != null)
            {

                FileInfo fieInfo = null;
                try
                {
                    // AbsoluteFilePath is set after the parse because setMailPropertyByChilkatMail
                    // replaces the Mail object.
                    f_objMail.AbsoluteFilePath = EMLFilePath;
                    if (!pIsGetAttachment)
                    {
                        fieInfo = new FileInfo(EMLFilePath);
                        f_objMail.Size = (int)fieInfo.Length;
                        // A temporary copy is made when the scan ran in Mode.CPC or the view is
                        // Folder Explorer. Otherwise m_strEMLFilePath stays as the parse left it.
                        if (( m_ScamParams != null && m_ScamParams.m_objMode.Equals(Mode.CPC)) ||
                           ( m_strViewType != null && m_strViewType.Equals("Folder Explorer")))
                        {
                            if (!Directory.Exists(MessageClass.TempMailPath))
                                Directory.CreateDirectory(MessageClass.TempMailPath);
                            f_objMail.m_strEMLFilePath = MessageClass.TempMailPath + "\\" + Guid.NewGuid().ToString() + ".eml";
                            try
                            {
                                File.Copy(EMLFilePath, f_objMail.m_strEMLFilePath);
                            }
                            catch (Exception)
                            {
                                new MailManipulator().convertEmailItemToEml(ref f_objMail, f_objMail.m_strEMLFilePath, MessageClass.TempMailPath);
                            }
                        }
                    }
                }
                catch (Exception exc)
                {
                    m_objLogger.LogError("EMLReader", "getMailObj", exc.Message);
                    m_objLogger.LogError("EMLReader", "getMailObj", exc.StackTrace);
                }
                finally
                {

                    fieInfo = null;
                }
            }

            // The caller's folder path and MailID replace the ones built inside
            // setMailPropertyByChilkatMail, so the mail carries exactly the ID the caller looked
            // up. The MD5 is computed after that.
            if (!pIsGetAttachment && f_objMail != null)
            {
                MailManipulator mail = new MailManipulator();
                f_objMail.m_strFolderPath = FolderPath;
                f_objMail.m_objMailID = mailId;
                f_objMail.MD5 = mail.GetMD5Value(f_objMail);
                mail = null;
            }
            return f_objMail;
        }

        /// <summary>
        /// Cleans one address returned by Chilkat. Null or empty input comes back unchanged, a lone
        /// "&lt;" becomes null, and every "&lt;&lt;&gt;" is removed, so "name&lt;&lt;&gt;" becomes
        /// "name". Any other value is returned as given.
        /// </summary>
        private string GetValidAddress(string Email_Address)
        {
            try
            {
                
                if (string.IsNullOrEmpty(Email_Address))
                    return Email_Address;
                if (Email_Address.Equals("<"))
                    return null;
                if (Email_Address.Contains("<<>"))
                {
                    Email_Address = Email_Address.Replace("<<>", "");
                    return Email_Address;
                }
            }
            catch(Exception ex)
            {
                m_objLogger.LogError("EMLReader", " isValidAddress ", ex);                 
            }
            return Email_Address;
        }
        #region set mail property

        // MAPI property tags used to detect inline attachments
        private const long TAG_ATTACH_CONTENT_ID_W = 0x3712001F;
        private const long TAG_ATTACH_CONTENT_LOCATION = 0x3713001E;
        private const long TAG_ATTACH_CONTENT_LOCATION_W = 0x3713001F;
        private const long TAG_ATTACH_FLAGS = 0x37140003;
        private const long TAG_ATTACH_CONTENT_DISPOSITION = 0x3716001E;
        private const long TAG_ATTACH_CONTENT_DISPOSITION_W = 0x3716001F;

        /// <summary>
        /// this will set the mail obj with the details of the message
        /// </summary>
        /// <param name="p_MailObj">I - mail obj</param>
        /// <param name="p_asposeMailObj">I - Aspose mail obj</param>
        private void setMailProperty(ref Mail p_MailObj, Aspose.Email.Mapi.MapiMessage p_asposeMailObj)
        {
            // Builds a new Mail from an Aspose MapiMessage and returns it through p_MailObj. Sent
            // and received times are converted to local time. Each attachment is saved under
            // MessageClass.TempMailPath by its file name, numbered from 0 in list order, and
            // marked hidden with its content ID when IsInlineAttachment says so. A failing
            // attachment is logged and skipped without using up a number. On any other exception
            // the partly filled Mail is still returned.
            Mail f_objMail = null;
            Attachment f_objAttachment = null;
            try
            {
                if (f_objMail == null)
                {
                    f_objMail = new Mail();
                }
                // The folder part of the new ID is p_MailObj.m_strFolderPath, so the caller must
                // have set it. Only the mail part of the old ID is kept.
                f_objMail.m_objMailID = new MailID(m_ReaderID, m_mailBoxId.m_strMailboxID,
                    p_MailObj.m_strFolderPath, p_MailObj.m_objMailID.m_strMailID);
                f_objMail.m_objIPMClassType = IPMClassType.EML;
                f_objMail.Subject = p_asposeMailObj.Subject;
                f_objMail.ConversationTopic = p_asposeMailObj.ConversationTopic;
                f_objMail.SentOn = p_asposeMailObj.ClientSubmitTime.ToLocalTime();
                f_objMail.ReceivedDateTime = p_asposeMailObj.DeliveryTime.ToLocalTime();
                f_objMail.HTMLBody = p_asposeMailObj.BodyHtml;
                f_objMail.RTFBody = p_asposeMailObj.BodyRtf;
                f_objMail.Body = p_asposeMailObj.Body;
                f_objMail.BodyFormat = Convert.ToInt32(p_asposeMailObj.BodyType);
                f_objMail.To = p_asposeMailObj.DisplayTo;
                f_objMail.CC = p_asposeMailObj.DisplayCc;
                f_objMail.BCC = p_asposeMailObj.DisplayBcc;
                f_objMail.SenderEmailAddress = p_asposeMailObj.SenderEmailAddress;
                f_objMail.SenderName = p_asposeMailObj.SenderName;
                f_objMail.SenderEmailType = p_asposeMailObj.SenderAddressType;

                f_objMail.AttachmentCount = p_asposeMailObj.Attachments.Count;
                if (p_asposeMailObj.Attachments != null)
                {
                    int attachmentid = 0;
                    f_objMail.Attachments = new ArrayList();
                    foreach (Aspose.Email.Mapi.MapiAttachment mapiAttachObj in p_asposeMailObj.Attachments)
                    {
                        try
                        {
                            f_objAttachment = new Attachment();
                            f_objAttachment.FileName = mapiAttachObj.FileName;
                            f_objAttachment.DisplayName = mapiAttachObj.DisplayName;
                            f_objAttachment.AsArray = mapiAttachObj.BinaryData;
                            #region will check the long file name
                            f_objAttachment.FileNameLong = mapiAttachObj.LongFileName;
                            #endregion

                            #region to set the extension of the attachment
                            if (string.IsNullOrEmpty(mapiAttachObj.Extension))
                            {
                                if (string.IsNullOrEmpty(mapiAttachObj.FileName))
                                {
                                    if (!string.IsNullOrEmpty(mapiAttachObj.LongFileName))
                                        f_objAttachment.Extension = Path.GetExtension(mapiAttachObj.LongFileName);
                                }
                                else
                                    f_objAttachment.Extension = Path.GetExtension(mapiAttachObj.FileName);
                            }
                            else
                                f_objAttachment.Extension = mapiAttachObj.Extension;
                            #endregion

                            f_objAttachment.Attachment_ID = new AttachmentID(
                                m_readerId.ToString(),
                                m_mailBoxId.m_strMailboxID,
                                f_objMail.m_objMail_ID.m_objFolderID.m_strFolderID,
                                f_objMail.m_objMail_ID.m_strMailID,
                                attachmentid.ToString());
                            f_objAttachment.Attachment_Path = Path.Combine(MessageClass.TempMailPath, mapiAttachObj.FileName);
                            mapiAttachObj.Save(f_objAttachment.Attachment_Path);
                            #region checking inline attachment
                            if (IsInlineAttachment(mapiAttachObj, p_asposeMailObj.BodyType))
                            {
                                f_objAttachment.Hidden = true;
                                f_objAttachment.ContentID = mapiAttachObj.GetPropertyString(TAG_ATTACH_CONTENT_ID_W);
                            }
                            #endregion

                            // FileSize is measured from the saved file, so it reflects what Save
                            // wrote, not the in-memory data.
                            f_objAttachment.FileSize = (int)new FileInfo(f_objAttachment.Attachment_Path).Length;

                            f_objMail.Attachments.Add(f_objAttachment);
                            attachmentid = attachmentid + 1;
                        }
                        catch (Exception exc)
                        {
                            m_objLogger.LogError("EMLReader", "getMailObj", exc.Message);
                            m_objLogger.LogError("EMLReader", "getMailObj", exc.StackTrace);
                        }
                    }
                }
            }
            catch (Exception exc)
            {
                m_objLogger.LogError("EMLReader", "getMailObj", exc.Message);
                m_objLogger.LogError("EMLReader", "getMailObj", exc.StackTrace);
            }
            p_MailObj = f_objMail;
        }
        /// <summary>
        /// method to check if mail contains inline attachment
        /// </summary>
        /// <param name="att">attachment object</param>
        /// <param name="messageBodyType">mail body type</param>
        /// <returns>true if attachment is inline else false</returns>
        private bool IsInlineAttachment(Aspose.Email.Mapi.MapiAttachment att, Aspose.Email.Mapi.BodyContentType messageBodyType)
        {

            // Decides whether an attachment is inline from the body type. Plain text: never
            // inline. HTML: if the attach flags are present and have the 4 or the 1 bit set, the
            // attachment is inline only when it also has a content ID or content location; if the
            // flags are absent, or present with neither bit set, a content disposition of "inline"
            // decides. RTF: inline when the attach method property equals 6. Any other body type
            // throws ArgumentOutOfRangeException, which setMailProperty catches per attachment, so
            // that attachment is dropped.
            switch (messageBodyType)
            {
                case Aspose.Email.Mapi.BodyContentType.PlainText:
                    return false;
                case Aspose.Email.Mapi.BodyContentType.Html:

                    // check pr_attach_flags = 4 || pr_attach_flags = 1
                    if (att.Properties.ContainsKey(TAG_ATTACH_FLAGS))
                    {
                        long? attachFlags = att.GetPropertyLong(TAG_ATTACH_FLAGS);
                        // Example: flags 5 gives 5 & 4 = 4, so the attachment is flagged. Flags 2
                        // gives 0 for both masks and falls through to the disposition test.
                        bool isFlagged = attachFlags.HasValue &&
                                         ((attachFlags.Value & 4) == 4 || (attachFlags.Value & 1) == 1);
                        if (isFlagged)
                        {
                            if (att.Properties.ContainsKey(Aspose.Email.Mapi.MapiPropertyTag.PR_ATTACH_CONTENT_ID) || att.Properties.ContainsKey(Aspose.Email.Mapi.MapiPropertyTag.PR_ATTACH_CONTENT_ID_W))
                            {
                                return true;
                            }
                            if (att.Properties.ContainsKey(Aspose.Email.Mapi.MapiPropertyTag.PR_ATTACH_CONTENT_ID) || att.Properties.ContainsKey(Aspose.Email.Mapi.MapiPropertyTag.PR_ATTACH_CONTENT_ID_W))
                            {
                                return true;
                            }
                            if (att.Properties.ContainsKey(TAG_ATTACH_CONTENT_LOCATION) || att.Properties.ContainsKey(TAG_ATTACH_CONTENT_LOCATION_W))
                            {
                                return true;
                            }
                        }
                        // chk pr_content_disposition = "inline" for TNEF messages.
                        else if (
                                (att.Properties.ContainsKey(TAG_ATTACH_CONTENT_DISPOSITION_W) &&
                                 att.GetPropertyString(TAG_ATTACH_CONTENT_DISPOSITION_W) == "inline")
                                ||
                                (att.Properties.ContainsKey(TAG_ATTACH_CONTENT_DISPOSITION) &&
                                 att.GetPropertyString(TAG_ATTACH_CONTENT_DISPOSITION) == "inline")
                                )
                        {
                            return true;
                        }
                    }
                    else if (
                                (att.Properties.ContainsKey(TAG_ATTACH_CONTENT_DISPOSITION_W) &&
                                    att.GetPropertyString(TAG_ATTACH_CONTENT_DISPOSITION_W) == "inline")
                                    ||
                                (att.Properties.ContainsKey(TAG_ATTACH_CONTENT_DISPOSITION) &&
                                    att.GetPropertyString(TAG_ATTACH_CONTENT_DISPOSITION) == "inline")
                            )
                    {
                        return true;
                    }
                    return false;
                case Aspose.Email.Mapi.BodyContentType.Rtf:
                    if (att.Properties.ContainsKey(Aspose.Email.Mapi.MapiPropertyTag.PR_ATTACH_METHOD))
                    {
                        return att.GetPropertyLong(Aspose.Email.Mapi.MapiPropertyTag.PR_ATTACH_METHOD) == 6;
                    }
                    return false;
                default:
                    throw new ArgumentOutOfRangeException();
            }
        }
        /// <summary>
        /// Converts a parsed Chilkat email into a new Mail and returns it through p_MailObj,
        /// keeping only the ID parts of the old object. Headers, body, subject, addresses, message
        /// ID, dates and importance are copied unless pIsGetAttachment is set. Attachments are then
        /// collected in a fixed order: normal first, inline next, attached messages last. One
        /// running index covers all three kinds and becomes the attachment ID. Attached messages
        /// are converted by recursion, so nested messages inside them are followed as well.
        /// </summary>
        private void setMailPropertyByChilkatMail(ref Mail p_MailObj, Chilkat.Email p_chilkatMailObj, bool p_IsApplyAttachmentFilter,bool pIsGetAttachment,int p_AttachmentIndex)
        {
            Mail f_objMail = null;
            Attachment f_objAttachment = null;
            byte[] bytAttachement = null;
            string f_strAttachementName = null;
            Chilkat.Email f_objEmbChilkatObj = null;
            Mail f_objEmbMailObj = null;
            bool f_bDuplicateAttachment = false;
            try
            {
                f_objMail = new Mail();
                f_objMail.m_objIPMClassType = IPMClassType.EML;

                // There are three ID cases. Folder Explorer with no folder ID uses m_objFolderId's
                // mailbox and the old mail's m_strFolderPath. Folder Explorer with a folder ID
                // keeps that folder and its mailbox. Any other view uses the reader's mailbox with
                // the old folder ID.
                if ((m_strViewType != null && m_strViewType.Equals("Folder Explorer")) && (p_MailObj.m_objMailID.m_objFolderID == null))
                {
                    f_objMail.m_objMailID = new MailID(m_mailBoxId.m_strReaderID, m_objFolderId.m_objMailboxId.m_strMailboxID,
                      p_MailObj.m_strFolderPath, p_MailObj.m_objMailID.m_strMailID);
                }
                else if (m_strViewType != null && m_strViewType.Equals("Folder Explorer") && !string.IsNullOrEmpty(p_MailObj.m_objMailID.m_objFolderID.m_strFolderID))
                {
                    f_objMail.m_objMailID = new MailID(m_mailBoxId.m_strReaderID,
                       p_MailObj.m_objMailID.m_objFolderID.m_objMailboxId.m_strMailboxID,
                      p_MailObj.m_objMailID.m_objFolderID.m_strFolderID, p_MailObj.m_objMailID.m_strMailID);
                }
                else
                {
                    f_objMail.m_objMailID = new MailID(m_mailBoxId.m_strReaderID, m_mailBoxId.m_strMailboxID,
                        p_MailObj.m_objMailID.m_objFolderID.m_strFolderID, p_MailObj.m_objMailID.m_strMailID);
                }

                // iAttachmentIndex starts at -1 and is incremented before each attachment is
                // examined, so the first attachment is index 0. When a single attachment is
                // wanted, this index is compared with p_AttachmentIndex.
                int iAttCnt = 0;
                int iAttachmentIndex = -1;
                if (!pIsGetAttachment)
                {
                    f_objMail.TransportMessageHeader = p_chilkatMailObj.Header;

                    try
                    {
                        // Only one body is kept: the HTML body when present, otherwise the plain
                        // text body.
                        if (p_chilkatMailObj.HasHtmlBody())
                            f_objMail.HTMLBody = p_chilkatMailObj.GetHtmlBody();
                        else if (p_chilkatMailObj.HasPlainTextBody())
                            f_objMail.Body = p_chilkatMailObj.GetPlainTextBody();
                    }

                    catch (Exception exc)
                    {
                        m_objLogger.LogError("EMLReader", "setMailPropertyByChilkatMail", "Error while raeding or setting Html or plain body due to :-" + exc.Message);
                        m_objLogger.LogError("EMLReader", "setMailPropertyByChilkatMail", exc.StackTrace);
                    }

                    try
                    {
                        if (p_chilkatMailObj.Subject != null)
                        {
                            f_objMail.Subject = p_chilkatMailObj.Subject;
                            f_objMail.ConversationTopic = p_chilkatMailObj.Subject;
                        }
                        else
                        {
                            f_objMail.Subject = "";
                            f_objMail.ConversationTopic = "";
                        }
                    }
                    catch (Exception exc)
                    {
                        m_objLogger.LogError("EMLReader", "setMailPropertyByChilkatMail", "Error while Subject and Conversion Topic due to :-" + exc.Message + Environment.NewLine + exc.StackTrace);
                    }

                    try
                    {
                        f_objMail.SenderEmailAddress = GetValidAddress(p_chilkatMailObj.FromAddress);
                        f_objMail.SenderName = p_chilkatMailObj.FromName;
                    }
                    catch (Exception exc)
                    {
                        m_objLogger.LogError("EMLReader", "setMailPropertyByChilkatMail", "Error while setting form value due to :- " + exc.Message + Environment.NewLine + exc.StackTrace);
                    }

                    try
                    {
                        // Addresses are joined with "; " and the trailing separator is trimmed.
                        // Example: A, an empty entry and B give "A; " and then "A; B; ". Trim(' ')
                        // gives "A; B;", and TrimEnd(';') gives "A; B".
                        if (p_chilkatMailObj.NumTo > 0)
                        {
                            string strSendto = "";
                            for (int i = 0; i < p_chilkatMailObj.NumTo; i++)
                            {
                                string strTemp = GetValidAddress(p_chilkatMailObj.GetTo(i));
                                if (!string.IsNullOrEmpty(strTemp))
                                    strSendto = strSendto + strTemp + "; ";
                                strTemp = null;
                            }
                            strSendto = strSendto.Trim(new char[] { ' ' });
                            strSendto = strSendto.TrimEnd(new char[] { ';' });
                            f_objMail.To = strSendto;
                        }
                    }
                    catch (Exception exc)
                    {
                        m_objLogger.LogError("EMLReader", "setMailPropertyByChilkatMail", "Error while setting To property due to :- " + exc.Message + Environment.NewLine + exc.StackTrace);
                    }
                    try
                    {
                        if (p_chilkatMailObj.NumCC > 0)
                        {
                            string strCC = "";
                            for (int i = 0; i < p_chilkatMailObj.NumCC; i++)
                            {
                                string strTemp = GetValidAddress(p_chilkatMailObj.GetCC(i));
                                if (!string.IsNullOrEmpty(strTemp))
                                    strCC = strCC + strTemp + "; ";
                                strTemp = null;
                            }
                            strCC = strCC.Trim(new char[] { ' ' });
                            strCC = strCC.TrimEnd(new char[] { ';' });
                            f_objMail.CC = strCC;
                        }
                    }
                    catch (Exception exc)
                    {
                        m_objLogger.LogError("EMLReader", "setMailPropertyByChilkatMail", "Error while setting the cc value due to:- " + exc.Message);
                        m_objLogger.LogError("EMLReader", "setMailPropertyByChilkatMail", exc.StackTrace);
                    }
                    try
                    {
                        if (p_chilkatMailObj.NumBcc > 0)
                        {
                            string strBcc = "";
                            for (int i = 0; i < p_chilkatMailObj.NumBcc; i++)
                            {
                                string strTemp = GetValidAddress(p_chilkatMailObj.GetBcc(i));
                                if (!string.IsNullOrEmpty(strTemp))
                                    strBcc = strBcc + strTemp + "; ";
                                strTemp = null;
                            }
                            strBcc = strBcc.Trim(new char[] { ' ' });
                            strBcc = strBcc.TrimEnd(new char[] { ';' });
                            f_objMail.BCC = strBcc;
                        }
                    }
                    catch (Exception exc)
                    {
                        m_objLogger.LogError("EMLReader", "setMailPropertyByChilkatMail", "Error while setting bcc due to :- " + exc.Message);
                        m_objLogger.LogError("EMLReader", "setMailPropertyByChilkatMail", exc.StackTrace);
                    }

                    try
                    {
                        f_objMail.InternetMessageID = p_chilkatMailObj.GetHeaderField("Message-ID");
                    }
                    catch (Exception exc)
                    {
                        m_objLogger.LogError("EMLReader", "setMailPropertyByChilkatMail", "Error while reading messageId due to " + exc.Message);
                        m_objLogger.LogError("EMLReader", "setMailPropertyByChilkatMail", exc.StackTrace);
                    }

                    try
                    {
                        f_objMail.ReplyTo = p_chilkatMailObj.ReplyTo;
                    }
                    catch (Exception exc)
                    {
                        m_objLogger.LogError("EMLReader", "setMailPropertyByChilkatMail", "Error while setting ReplyTo property due to :- " + exc.Message);
                    }

                    try
                    {
                        // The mail's date is used for creation, sent and received time alike, so
                        // date filters compare against that one value.
                        f_objMail.CreationTime = p_chilkatMailObj.LocalDate;
                        f_objMail.SentOn = p_chilkatMailObj.LocalDate;
                        f_objMail.ReceivedDateTime = p_chilkatMailObj.LocalDate;
                    }
                    catch (Exception exc)
                    {
                        m_objLogger.LogError("EMLReader", "setMailPropertyByChilkatMail", "Error while setting date due to :- " + exc.Message);
                    }

                    // X-Priority is lower-cased and its spaces are removed, so "1 (Highest)"
                    // becomes "1(highest)". Values 1 and 2 map to High, 3 to Normal, 4 and 5 to
                    // Low, and anything else to Normal. Without the header, Importance keeps its
                    // default.
                    string strImportance = p_chilkatMailObj.GetHeaderField("X-Priority");
                    if (!string.IsNullOrEmpty(strImportance))
                    {
                        strImportance = strImportance.ToLower();
                        strImportance = strImportance.ToLower().Replace(" ", "");
                        switch (strImportance.ToLower())
                        {
                            case "1(highest)":
                            case "1":
                            case "highest":
                                f_objMail.Importance = (int)MailImportance.High;
                                break;
                            case "2(high)":
                            case "2":
                            case "high":
                                f_objMail.Importance = (int)MailImportance.High;
                                break;
                            case "3(normal)":
                            case "3":
                            case "normal":
                                f_objMail.Importance = (int)MailImportance.Normal;
                                break;
                            case "4(low)":
                            case "4":
                            case "low":
                                f_objMail.Importance = (int)MailImportance.Low;
                                break;
                            case "5(lowest)":
                            case "5":
                            case "lowest":
                                f_objMail.Importance = (int)MailImportance.Low;
                                break;
                            default:
                                f_objMail.Importance = (int)MailImportance.Normal;
                                break;
                        }
                    }
                }
                // Attachments are collected even when pIsGetAttachment is set; only the fields
                // above are skipped.
                f_objMail.Attachments = new ArrayList();
                iAttCnt = 0;
                iAttachmentIndex = -1;
                #region read NORMAL attachment
                if (p_chilkatMailObj.NumAttachments > 0)
                {
                    f_objAttachment = null;
                    bytAttachement = null;
                    f_strAttachementName = null;
                    for (int i = 0; i < p_chilkatMailObj.NumAttachments; i++)
                    {
                        f_strAttachementName = p_chilkatMailObj.GetAttachmentFilename(i);
                        string strAttExt = Path.GetExtension(f_strAttachementName);
                        bool flag = false;
                        // A normal attachment named *.eml whose name equals an attached message's
                        // file name is skipped here, because the attached-message loop below lists
                        // it. It also takes no index, so the IDs agree between a full read and a
                        // single-attachment read.
                        if (strAttExt.ToLower().Equals(".eml"))
                        {
                            if (p_chilkatMailObj.NumAttachedMessages > 0)
                            {
                                for (int j = 0; j < p_chilkatMailObj.NumAttachedMessages; j++)
                                {
                                    string strAttachedMsg = p_chilkatMailObj.GetAttachedMessageFilename(j);
                                    if (!flag && f_strAttachementName.Equals(strAttachedMsg))
                                    {
                                        flag = true;
                                    }
                                }
                                if (flag)
                                    continue;
                            }
                        }
                        try
                        {
                            f_objAttachment = new Attachment();
                            iAttachmentIndex++;
                            // When one attachment is wanted, every other position gets an empty
                            // Attachment so the list keeps its positions, and iAttCnt still
                            // advances.
                            if (pIsGetAttachment && !(p_AttachmentIndex == iAttachmentIndex))
                            {
                                iAttCnt++;
                                f_objMail.Attachments.Add(f_objAttachment);
                                continue;
                            }
                            f_strAttachementName = p_chilkatMailObj.GetAttachmentFilename(i);
                            bytAttachement = p_chilkatMailObj.GetAttachmentData(i);

                            f_objAttachment.FileName = f_strAttachementName;
                            f_objAttachment.Extension = Path.GetExtension(f_strAttachementName);
                            // With ExcludeAll in the scan's attachment filter and
                            // p_IsApplyAttachmentFilter set, the data is dropped, but name, size
                            // and content ID are still recorded. The single & evaluates both sides
                            // and gives the same result as &&.
                            if ((this.m_ScamParams != null && this.m_ScamParams.m_objGetParams != null && this.m_ScamParams.m_objGetParams.AttachFilter != null && m_ScamParams.m_objGetParams.AttachFilter.ExcludeAll)
                                & p_IsApplyAttachmentFilter)
                                f_objAttachment.AsArray = null;
                            else
                                f_objAttachment.AsArray = bytAttachement;

                            f_objAttachment.FileSize = bytAttachement.Length;
                            f_objAttachment.DisplayName = f_strAttachementName;
                            f_objAttachment.ContentID = p_chilkatMailObj.GetAttachmentContentID(i);
                            f_objAttachment.Hidden = false;

                            // The attachment ID follows the same three cases used for the mail ID,
                            // with iAttCnt as its last part. iAttCnt advances at every position,
                            // placeholders included.
                            if ((m_strViewType != null && m_strViewType.Equals("Folder Explorer")) && (p_MailObj.m_objMailID.m_objFolderID == null))
                            {
                                f_objAttachment.Attachment_ID = new AttachmentID(m_mailBoxId.m_strReaderID,
                                    m_objFolderId.m_objMailboxId.m_strMailboxID, m_objFolderId.m_strFolderID,
                                    p_MailObj.m_objMailID.m_strMailID, iAttCnt.ToString());
                            }
                            else if (m_strViewType != null && m_strViewType.Equals("Folder Explorer") &&
                                !string.IsNullOrEmpty(p_MailObj.m_objMailID.m_objFolderID.m_strFolderID))
                            {
                                f_objAttachment.Attachment_ID = new AttachmentID(m_mailBoxId.m_strReaderID, p_MailObj.m_objMailID.m_objFolderID.m_objMailboxId.m_strMailboxID,
                                     p_MailObj.m_objMailID.m_objFolderID.m_strFolderID,
                                     p_MailObj.m_objMailID.m_strMailID, iAttCnt.ToString());
                            }
                            else
                            {
                                f_objAttachment.Attachment_ID = new AttachmentID(m_readerId.ToString(), m_mailBoxId.m_strMailboxID,
                                   p_MailObj.m_objMailID.m_objFolderID.m_strFolderID, f_objMail.m_objMail_ID.m_strMailID, iAttCnt.ToString());
                            }
                            f_objAttachment.Attachment_ID.m_objItemType = IPMClassType.EML;
                            f_objMail.Attachments.Add(f_objAttachment);
                            iAttCnt++;
                        }
                        catch (Exception exc)
                        {
                            m_objLogger.LogError("EMLReader", "setMailPropertyByChilkatMail", " Error while reading normal attachment due to :- " + exc.Message);
                        }
                        finally
                        {
                            f_objAttachment = null;
                            bytAttachement = null;
                            f_strAttachementName = null;
                        }
                    }
                }
                #endregion
                #region read INLINE attachment
                // Related items are marked Hidden and use the same index and ID scheme as normal
                // attachments.
                if (p_chilkatMailObj.NumRelatedItems > 0)
                {
                    f_objAttachment = null;
                    bytAttachement = null;
                    f_strAttachementName = null;
                    for (int i = 0; i < p_chilkatMailObj.NumRelatedItems; i++)
                    {
                        try
                        {
                            iAttachmentIndex++;
                            if (pIsGetAttachment && !(p_AttachmentIndex == iAttachmentIndex))
                            {
                                iAttCnt++;
                                // Placeholders in this loop and in the attached-message loop are
                                // null entries, not empty Attachments, because f_objAttachment is
                                // null at this point.
                                f_objMail.Attachments.Add(f_objAttachment);
                                continue;
                            }

                            f_strAttachementName = p_chilkatMailObj.GetRelatedFilename(i);
                            bytAttachement = p_chilkatMailObj.GetRelatedData(i);

                            f_objAttachment = new Attachment();
                            f_objAttachment.FileName = f_strAttachementName;
                            f_objAttachment.Extension = Path.GetExtension(f_strAttachementName);
                            if ((this.m_ScamParams != null && this.m_ScamParams.m_objGetParams != null && this.m_ScamParams.m_objGetParams.AttachFilter != null && m_ScamParams.m_objGetParams.AttachFilter.ExcludeAll)
                                & p_IsApplyAttachmentFilter)
                                f_objAttachment.AsArray = null;
                            else
                                f_objAttachment.AsArray = bytAttachement;
                            f_objAttachment.FileSize = bytAttachement.Length;
                            f_objAttachment.DisplayName = f_strAttachementName;
                            f_objAttachment.ContentID = p_chilkatMailObj.GetRelatedContentID(i);
                            f_objAttachment.Hidden = true;

                            if (m_strViewType != null && m_strViewType.Equals("Folder Explorer") && (p_MailObj.m_objMailID.m_objFolderID == null))
                            {
                                f_objAttachment.Attachment_ID = new AttachmentID(m_mailBoxId.m_strReaderID, m_objFolderId.m_objMailboxId.m_strMailboxID,
                                     m_objFolderId.m_strFolderID, p_MailObj.m_objMailID.m_strMailID,
                                    iAttCnt.ToString());
                            }
                            else if (m_strViewType != null && m_strViewType.Equals("Folder Explorer") &&
                                !string.IsNullOrEmpty(p_MailObj.m_objMailID.m_objFolderID.m_strFolderID))
                            {
                                f_objAttachment.Attachment_ID = new AttachmentID(m_mailBoxId.m_strReaderID, p_MailObj.m_objMailID.m_objFolderID.m_objMailboxId.m_strMailboxID,
                                     p_MailObj.m_objMailID.m_objFolderID.m_strFolderID,
                                     p_MailObj.m_objMailID.m_strMailID, iAttCnt.ToString());
                            }
                            else
                            {
                                f_objAttachment.Attachment_ID = new AttachmentID(m_readerId.ToString(), m_mailBoxId.m_strMailboxID,
                                   p_MailObj.m_objMailID.m_objFolderID.m_strFolderID, f_objMail.m_objMail_ID.m_strMailID, iAttCnt.ToString());
                            }
                            f_objAttachment.Attachment_ID.m_objItemType = IPMClassType.EML;

                            // An inline item whose file name equals that of an attachment already
                            // in the list is not added, but iAttCnt still advances, so later IDs
                            // keep their positions. The null check skips placeholders.
                            foreach (Attachment attachement in f_objMail.Attachments)
                            {
                                if (attachement != null && f_objAttachment.FileName.Equals(attachement.FileName))
                                {
                                    f_bDuplicateAttachment = true;
                                }
                            }
                            if (!f_bDuplicateAttachment)
                            {
                                f_objMail.Attachments.Add(f_objAttachment);
                            }
                            f_bDuplicateAttachment = false;
                            iAttCnt++;
                        }
                        catch (Exception exc)
                        {
                            m_objLogger.LogError("EMLReader", "setMailPropertyByChilkatMail", " Error while reading Inline attachment due to :- " + exc.Message);
                        }
                        finally
                        {
                            f_objAttachment = null;
                            bytAttachement = null;
                            f_strAttachementName = null;
                        }
                    }
                }
                #endregion
                #region Read embeded/Attached message
                if (p_chilkatMailObj.NumAttachedMessages > 0)
                {
                    f_objEmbChilkatObj = null;
                    f_objEmbMailObj = null;
                    f_objAttachment = null;
                    for (int i = 0; i < p_chilkatMailObj.NumAttachedMessages; i++)
                    {
                        try
                        {
                            iAttachmentIndex++;
                            if (pIsGetAttachment && !(p_AttachmentIndex == iAttachmentIndex))
                            {
                                iAttCnt++;
                                f_objMail.Attachments.Add(f_objAttachment);
                                continue;
                            }

                            // Each attached message becomes its own Mail through a recursive call
                            // with pIsGetAttachment false, so its headers and attachments are read
                            // in full.
                            f_objEmbChilkatObj = p_chilkatMailObj.GetAttachedMessage(i);
                            if (f_objEmbChilkatObj != null)
                            {

                                int Size = 0;
                                string subject = null;
                                Size = f_objEmbChilkatObj.Size;
                                subject = f_objEmbChilkatObj.Subject;
                                f_objEmbMailObj = new Mail();
                                f_objEmbMailObj.m_objIPMClassType = IPMClassType.EML;
                                if ((m_strViewType != null && m_strViewType.Equals("Folder Explorer")) && (p_MailObj.m_objMailID.m_objFolderID == null))
                                {
                                    f_objEmbMailObj.m_objMailID = new MailID(m_mailBoxId.m_strReaderID, m_objFolderId.m_objMailboxId.m_strMailboxID,
                                      m_objFolderId.m_strFolderID, p_MailObj.m_objMailID.m_strMailID);
                                }
                                else if (m_strViewType != null && m_strViewType.Equals("Folder Explorer") && !string.IsNullOrEmpty(p_MailObj.m_objMailID.m_objFolderID.m_strFolderID))
                                {
                                    f_objEmbMailObj.m_objMailID = new MailID(m_mailBoxId.m_strReaderID,
                                       p_MailObj.m_objMailID.m_objFolderID.m_objMailboxId.m_strMailboxID,
                                      p_MailObj.m_objMailID.m_objFolderID.m_strFolderID, p_MailObj.m_objMailID.m_strMailID);
                                }
                                else
                                {
                                    f_objEmbMailObj.m_objMailID = new MailID(m_readerId.ToString(), m_mailBoxId.m_strMailboxID,
                                      p_MailObj.m_objMailID.m_objFolderID.m_strFolderID, f_objMail.m_objMail_ID.m_strMailID);
                                }
                                // In Folder Explorer view, nested messages keep their attachment
                                // data regardless of the filter. In other views the caller's
                                // p_IsApplyAttachmentFilter is passed down.
                                if ((m_strViewType != null && m_strViewType.Equals("Folder Explorer")))
                                {
                                    setMailPropertyByChilkatMail(ref f_objEmbMailObj, f_objEmbChilkatObj, false, false, 0);
                                }
                                else
                                {
                                    setMailPropertyByChilkatMail(ref f_objEmbMailObj, f_objEmbChilkatObj, p_IsApplyAttachmentFilter, false, 0);
                                }
                                // The nested mail's FolderPath is taken from the passed-in mail's
                                // SourceFilePath when that is set.
                                if (f_objEmbMailObj != null && !string.IsNullOrEmpty(p_MailObj.SourceFilePath))
                                {
                                    f_objEmbMailObj.FolderPath = p_MailObj.SourceFilePath;
                                }
                                if (!string.IsNullOrEmpty(subject))
                                {
                                    f_objEmbMailObj.EmbededFileName = subject;
                                }
                                f_objAttachment = new Attachment();
                                // Under ExcludeAll with filtering on, the attachment entry stays
                                // but its EmbeddedMessage is null.
                                if ((this.m_ScamParams != null && this.m_ScamParams.m_objGetParams != null && this.m_ScamParams.m_objGetParams.AttachFilter != null && m_ScamParams.m_objGetParams.AttachFilter.ExcludeAll)
                               & p_IsApplyAttachmentFilter)
                                    f_objAttachment.EmbeddedMessage = null;
                                else
                                    f_objAttachment.EmbeddedMessage = f_objEmbMailObj;
                                f_objAttachment.IsEmbeded = true;

                                if ((m_strViewType != null && m_strViewType.Equals("Folder Explorer")) && (p_MailObj.m_objMailID.m_objFolderID == null))
                                {
                                    f_objAttachment.Attachment_ID = new AttachmentID(m_mailBoxId.m_strReaderID,
                                        m_objFolderId.m_objMailboxId.m_strMailboxID, m_objFolderId.m_strFolderID,
                                        p_MailObj.m_objMailID.m_strMailID, iAttCnt.ToString());
                                }
                                else if (m_strViewType != null && m_strViewType.Equals("Folder Explorer") &&
                                       !string.IsNullOrEmpty(p_MailObj.m_objMailID.m_objFolderID.m_strFolderID))
                                {
                                    f_objAttachment.Attachment_ID = new AttachmentID(m_mailBoxId.m_strReaderID, p_MailObj.m_objMailID.m_objFolderID.m_objMailboxId.m_strMailboxID,
                                         p_MailObj.m_objMailID.m_objFolderID.m_strFolderID,
                                         p_MailObj.m_objMailID.m_strMailID,
                                        iAttCnt.ToString());
                                }
                                else
                                {
                                    f_objAttachment.Attachment_ID = new AttachmentID(m_readerId.ToString(), m_mailBoxId.m_strMailboxID,
                                       p_MailObj.m_objMailID.m_objFolderID.m_strFolderID, f_objMail.m_objMail_ID.m_strMailID, iAttCnt.ToString());
                                }
                                f_objAttachment.Attachment_ID.m_objItemType = IPMClassType.EML;
                                
                                // Add attachment name start
                                if (!string.IsNullOrEmpty(subject) && subject.EndsWith(".eml"))
                                    subject = subject.Replace(".eml", "");
                                // The subject serves as both file name and display name, with
                                // ".eml" removed when the subject ends with it, so "Report.eml"
                                // becomes "Report". The extension is always recorded as .eml.
                                f_objAttachment.FileName = subject;
                                f_objAttachment.DisplayName = subject;
                                f_objAttachment.FileSize = Size;
                                f_objAttachment.Extension = ".eml";
                                // Add attachment name end
                                f_objMail.Attachments.Add(f_objAttachment);
                                iAttCnt++;
                            }
                        }
                        catch (Exception exc)
                        {
                            m_objLogger.LogError("EMLReader", "setMailPropertyByChilkatMail", " Error while reading Embeded attachment due to :- " + exc.Message);
                        }
                        finally
                        {
                            // The nested Chilkat object is disposed after each message, whether or
                            // not conversion succeeded. p_chilkatMailObj belongs to the caller and
                            // is not disposed here.
                            if (f_objEmbChilkatObj != null) f_objEmbChilkatObj.Dispose();
                        }
                        f_objEmbChilkatObj = null;
                        f_objEmbMailObj = null;
                        f_objAttachment = null;
                    }
                }
                #endregion
            }
            catch (Exception exc)
            {
                m_objLogger.LogError("EMLReader", "setMailPropertyByChilkatMail", exc);
            }
            finally
            {
                // p_MailObj receives the new Mail even after an exception, so callers get whatever
                // was filled in before the failure.
                p_MailObj = f_objMail;
                if (f_objMail != null) f_objMail = null;
                if (p_chilkatMailObj != null)
                {
                    p_chilkatMailObj = null;
                }
            }
        }
        #endregion

        /// <summary>
        /// method to validate email address       
        /// </summary>
        /// <param name="p_emailAddress">e-mail address string</param>
        /// <returns>valid e-mail address string</returns>
        private string ValidateEmailAddress(string p_emailAddress)
        {
            // Normalises a recipient string. It splits on ';' if present, otherwise on ',';
            // removes double quotes, single quotes and spaces from each piece; drops empty pieces
            // and lone angle brackets; closes a '<' that has no '>'; and joins the pieces with ";
            // ", keeping a trailing separator. Example: "\"Ann\" <A>; B" gives "Ann<A>; B; ". Null
            // or empty input gives null. Input with neither separator, like any input that raises
            // an exception, comes back unchanged through the catch.
            string strFinalRecipent = string.Empty;
            string[] strRecipentList = null;
            try
            {
                if (string.IsNullOrEmpty(p_emailAddress))
                {
                    return null;
                }
                else if (p_emailAddress.Contains(";"))
                {
                    strRecipentList = p_emailAddress.Split(new char[] { ';' });
                }
                else if (p_emailAddress.Contains(","))
                {
                    strRecipentList = p_emailAddress.Split(new char[] { ',' });
                }
                else
                    strFinalRecipent = p_emailAddress;
                foreach (string strTo in strRecipentList)
                {

                    string strToRep = strTo;
                    strToRep = strToRep.Replace("\"", "");
                    strToRep = strToRep.Replace("'", "");
                    strToRep = strToRep.Replace(" ", string.Empty);
                    if (!string.IsNullOrEmpty(strToRep) && strToRep != ">" && strToRep != "<")
                    {
                        // A piece such as "Ann<A" gets the missing '>' appended and becomes
                        // "Ann<A>; ".
                        if (strToRep.Contains("<") && !strToRep.Contains(">"))
                        {
                            strFinalRecipent += strToRep + ">; ";
                        }
                        else
                        {
                            strFinalRecipent += strToRep + "; ";
                        }
                    }
                }
            }
            catch (Exception exc)
            {
                m_objLogger.LogError("EMLReader", "ValidateEmailAddress", exc.Message);
                m_objLogger.LogError("EMLReader", "ValidateEmailAddress", exc.StackTrace);
                strFinalRecipent = p_emailAddress;
            }
            return strFinalRecipent;

        }    

        #region fun to get folder

        /// <summary>
        /// This function will return the folder supplied with folder id
        /// </summary>
        /// <param name="p_FolderObj">O - folder found</param>
        /// <param name="p_strFolderID">I - folder id</param>
        /// <returns>
        /// </returns>
        public bool GetFolderObject(out Folder p_FolderObj, string p_strFolderID)
        {
            // Looks up a folder ID in m_dTblFolders by primary key. If found, it scans the rows
            // for the ID's position and returns the Folder at the same position in m_FolderObj.
            // That position is valid only because FindAllFolders appends to both collections
            // together. Returns false when the ID is absent or the table is empty.
            p_FolderObj = null;
            try
            {
                if (m_dTblFolders != null && m_dTblFolders.Rows.Count > 0)
                {
                    //we need to add that conditions to avoid folder going missing
                    if (m_dTblFolders.Rows.Contains(p_strFolderID))
                    {
                        for (int i = 0; i < m_dTblFolders.Rows.Count; i++)
                        {
                            if ((m_dTblFolders.Rows[i]["Folder ID"] != System.DBNull.Value) && ((string)m_dTblFolders.Rows[i]["Folder ID"] == p_strFolderID))
                            {
                                p_FolderObj = (Folder)m_FolderObj[i];
                                return true;
                            }
                        }
                    }
                }
                else
                {
                    DataRow row = m_dTblFolders.NewRow();
                    m_dTblFolders.Rows.Add(row);
                }
            }
            catch (Exception ex)
            {
                m_objLogger.LogError("EMLReader", "GetFolderObject", ex.Message);
                m_objLogger.LogError("EMLReader", "GetFolderObject", ex.StackTrace);
            }

            return false;
        }
        #endregion

        /// <summary>
        /// this will set the mailobj with the properties of the .eml file
        /// </summary>
        /// <param name="p_objMail">I - mail obj</param>
        /// <param name="p_strMailPath">I - path of the .eml file</param>
        private void SetMailProperty(ref Mail p_objMail, string p_strMailPath)
        {
            // Fills an existing Mail from an EML file loaded by Chilkat, taking attachment IDs
            // from m_attachmentDTObj rather than creating them. Each attachment is looked up by
            // mail ID, AttachmentType name and index, matching the rows that SetMailProperty(ref
            // Mail, FolderID, string) writes, so both must use the same type names and index
            // order. Attached messages are converted by SetEmbededMsgProperty without adding rows.
            // A failed load sets p_objMail to null; an exception leaves it partly filled.
            Mail f_objMail = null;
            string strCopyTo = "";
            Chilkat.Email chilkatMail = null;
            try
            {
                chilkatMail = new Chilkat.Email();
                bool success = chilkatMail.LoadEml(p_strMailPath);
                if (success)
                {
                    f_objMail = p_objMail;
                    f_objMail.m_objIPMClassType = IPMClassType.EML;
                    // m_strEMLFilePath points to a new GUID-named file under m_DestFolderPath, but
                    // this method makes no copy.
                    strCopyTo = m_DestFolderPath + "\\" + Guid.NewGuid().ToString() + ".eml";
                    f_objMail.m_strEMLFilePath = strCopyTo;
                    f_objMail.Size = chilkatMail.Size;
                    if (chilkatMail.HasHtmlBody())
                        f_objMail.HTMLBody = chilkatMail.GetHtmlBody();
                    if (chilkatMail.HasPlainTextBody())
                        f_objMail.Body = chilkatMail.GetPlainTextBody();
                    if (chilkatMail.Subject != null)
                        f_objMail.Subject = chilkatMail.Subject;
                    else
                        f_objMail.Subject = "";
                    // Here the raw From value is used, not FromAddress passed through
                    // GetValidAddress as in setMailPropertyByChilkatMail. Recipients are joined
                    // with ";" and no space, so A and B give "A;B".
                    f_objMail.SenderEmailAddress = chilkatMail.From;
                    f_objMail.SenderName = chilkatMail.FromName;

                    if (chilkatMail.NumTo > 0)
                    {
                        string strSendto = "";
                        for (int i = 0; i < chilkatMail.NumTo; i++)
                            strSendto = strSendto + chilkatMail.GetTo(i) + ";";
                        strSendto = strSendto.TrimEnd(new char[] { ';' });
                        f_objMail.To = strSendto;
                    }
                    if (chilkatMail.NumCC > 0)
                    {
                        string strCC = "";
                        for (int i = 0; i < chilkatMail.NumCC; i++)
                            strCC = strCC + chilkatMail.GetCC(i) + ";";
                        strCC = strCC.TrimEnd(new char[] { ';' });
                        f_objMail.CC = strCC;
                    }
                    if (chilkatMail.NumBcc > 0)
                    {
                        string strBcc = "";
                        for (int i = 0; i < chilkatMail.NumBcc; i++)
                            strBcc = strBcc + chilkatMail.GetBcc(i) + ";";
                        strBcc = strBcc.TrimEnd(new char[] { ';' });
                        f_objMail.BCC = strBcc;
                    }
                    f_objMail.CreationTime = chilkatMail.LocalDate;
                    f_objMail.SentOn = chilkatMail.LocalDate;
                    f_objMail.ReceivedDateTime = chilkatMail.LocalDate;

                    #region set attachments details
                    f_objMail.Attachments = new ArrayList();
                    // Single quotes are doubled for the DataTable filter syntax, so a mail ID x'y
                    // is written as x''y inside the quoted literal.
                    string strFilterMailId = f_objMail.m_objMailID.m_strMailID.Replace("'", "''");
                    if (chilkatMail.NumAttachments > 0)
                    {
                        Attachment f_objAttachment = null;
                        AttachmentID f_objAttachmentID = null;

                        for (int i = 0; i < chilkatMail.NumAttachments; i++)
                        {
                            string strAttachementName = chilkatMail.GetAttachmentFilename(i);
                            byte[] bytAttachement = chilkatMail.GetAttachmentData(i);

                            f_objAttachment = new Attachment();
                            f_objAttachment.FileName = strAttachementName;
                            f_objAttachment.Extension = Path.GetExtension(strAttachementName);
                            f_objAttachment.AsArray = bytAttachement;
                            f_objAttachment.FileSize = bytAttachement.Length;
                            f_objAttachment.DisplayName = strAttachementName;
                            f_objAttachment.ContentID = chilkatMail.GetAttachmentContentID(i);
                            f_objAttachment.Hidden = false;
                            f_objAttachmentID = new AttachmentID();
                            DataRow[] f_dtAttachmentObj =
                                m_attachmentDTObj.Select("MailId = '" + strFilterMailId +
                                                         "' AND AttachmentType ='" +
                                                         AttachmentType.NORMAL.ToString() +
                                                         "' AND Index1=" + i.ToString());
                            // With no matching row the attachment ID string stays unset. Otherwise
                            // column 1 of the first matching row supplies it.
                            if (f_dtAttachmentObj.Length != 0)
                                f_objAttachmentID.m_strAttachmentID = (string)f_dtAttachmentObj[0][1];
                            f_objAttachmentID.m_objItemType = IPMClassType.EML;
                            f_objAttachmentID.m_objItemID = f_objMail.m_objMailID;
                            f_objAttachment.Attachment_ID = f_objAttachmentID;
                            f_objMail.Attachments.Add(f_objAttachment);
                        }
                    }

                    // For related items (such as inline images embedded in HTML
                    if (chilkatMail.NumRelatedItems > 0)
                    {
                        Attachment f_objAttachment = null;
                        AttachmentID f_objAttachmentID = null;

                        for (int i = 0; i < chilkatMail.NumRelatedItems; i++)
                        {
                            string strAttachementName = chilkatMail.GetRelatedFilename(i);
                            byte[] bytAttachement = chilkatMail.GetRelatedData(i);

                            f_objAttachment = new Attachment();
                            f_objAttachment.FileName = strAttachementName;
                            f_objAttachment.Extension = Path.GetExtension(strAttachementName);
                            f_objAttachment.AsArray = bytAttachement;
                            f_objAttachment.FileSize = bytAttachement.Length;
                            f_objAttachment.DisplayName = strAttachementName;
                            f_objAttachment.ContentID = chilkatMail.GetRelatedContentID(i);
                            f_objAttachment.Hidden = true;
                            f_objAttachmentID = new AttachmentID();
                            DataRow[] f_dtAttachmentObj =
                                m_attachmentDTObj.Select("MailId = '" + strFilterMailId +
                                                         "' AND AttachmentType ='" +
                                                         AttachmentType.INLINE.ToString() +
                                                         "' AND Index1=" + i.ToString());
                            if (f_dtAttachmentObj.Length != 0)
                                f_objAttachmentID.m_strAttachmentID = (string)f_dtAttachmentObj[0][1];
                            f_objAttachmentID.m_objItemType = IPMClassType.EML;
                            f_objAttachmentID.m_objItemID = f_objMail.m_objMailID;
                            f_objAttachment.Attachment_ID = f_objAttachmentID;
                            f_objMail.Attachments.Add(f_objAttachment);
                        }
                    }

                    // For embedded messages.
                    if (chilkatMail.NumAttachedMessages > 0)
                    {
                        Mail f_objEmbedMessageMailObj = null;
                        MailID f_objEmbedMessageMailID = null;
                        Attachment f_objAttachment = null;
                        AttachmentID f_objAttachmentID = null;
                        Chilkat.Email f_objEmbdChilkatMail = null;
                        for (int i = 0; i < chilkatMail.NumAttachedMessages; i++)
                        {
                            try
                            {
                                f_objEmbdChilkatMail = chilkatMail.GetAttachedMessage(i);
                                if (f_objEmbdChilkatMail != null)
                                {
                                    f_objEmbedMessageMailObj = new Mail();
                                    f_objEmbedMessageMailID = new MailID();
                                    // The nested message gets a new GUID as its mail ID and
                                    // generic ID, and the outer mail's folder ID.
                                    f_objEmbedMessageMailID.m_objFolderID = p_objMail.m_objMailID.m_objFolderID;
                                    f_objEmbedMessageMailID.m_strMailID = Guid.NewGuid().ToString();
                                    f_objEmbedMessageMailID.m_strGenericID = f_objEmbedMessageMailID.m_strMailID;
                                    f_objEmbedMessageMailObj.m_objMailID = f_objEmbedMessageMailID;

                                    // false: on-demand reads look up rows but never add them. Rows
                                    // are written only at scan time, by the FolderID overload.
                                    SetEmbededMsgProperty(ref f_objEmbedMessageMailObj, f_objEmbdChilkatMail,
                                        f_objMail.m_objMailID.m_strMailID, p_strMailPath, i, false);

                                    f_objAttachment = new Attachment();
                                    f_objAttachment.EmbeddedMessage = f_objEmbedMessageMailObj;
                                    f_objAttachment.IsEmbeded = true;
                                    f_objAttachmentID = new AttachmentID();
                                    DataRow[] f_dtAttachmentObj =
                                        m_attachmentDTObj.Select("MailId = '" + strFilterMailId +
                                                                 "' AND AttachmentType ='" +
                                                                 AttachmentType.EMBEBED.ToString() +
                                                                 "' AND Index1=" + i.ToString());
                                    if (f_dtAttachmentObj.Length != 0)
                                        f_objAttachmentID.m_strAttachmentID = (string)f_dtAttachmentObj[0][1];
                                    f_objAttachmentID.m_objItemType = IPMClassType.EML;
                                    f_objAttachmentID.m_objItemID = f_objMail.m_objMailID;
                                    f_objAttachment.Attachment_ID = f_objAttachmentID;
                                    f_objMail.Attachments.Add(f_objAttachment);
                                }

                            }
                            catch (Exception exc)
                            {
                                m_objLogger.LogError("EMLReader", "SetMailPropertyOnDemand", exc);
                            }
                        }
                    }
                    #endregion

                }
                p_objMail = f_objMail;
            }
            catch (Exception exc)
            {
                m_objLogger.LogError("EMLReader", "SetMailPropertyOnDemand", exc);
            }

        }

        /// <summary>
        /// This method will get the attachment associated with the AttachmentIds passed
        /// and will raise the AttachmentFound event.
        /// </summary>
        /// <param name="p_objAttachmentIds">I-Use this memeber variable</param>
        ///<returns>
        ///</returns>		
        public uint GetAttachmentsFromAttachmentIds(AttachmentID[] p_objAttachmentIds)
        {
            throw new System.NotSupportedException("Method not implemented");
        }

        /// <summary>
        /// This method gets all the mailbox
        /// </summary>
        /// <returns>
        /// </returns>
        public uint GetAllMailBoxes()
        {
            // Raises eGetMailbox again for the mailbox found by Scan or restored by DeSerialize
            // and returns 1. It returns 0 without raising when there is no mailbox or no handler.
            if (m_Mailbox != null)
            {
                if (eGetMailbox != null)
                {
                    eGetMailbox(m_Mailbox);
                    return 1;
                }
            }
            return 0;
        }

        /// <summary>
        /// This method gets all the folders associated with the mailbox
        /// </summary>
        /// <param name="p_objMailBoxId">I-Use this member variable</param>
        /// <returns>
        /// </returns>		
        public uint GetAllFolders(MailboxID p_objMailBoxId)
        {
            // Raises eGetFolder again for every folder in the scan index and returns the number of
            // folders in the index. The mailbox ID only needs non-empty mailbox and reader parts;
            // it is not compared with this reader's mailbox. Folders arrive in the order the
            // dictionary enumerates them.
            m_objLogger.LogInformation("In GetAllFolders Method.");
            uint folderCount = 0;
            SysMessagingItems.Folder temp = null;
            try
            {
                if (p_objMailBoxId == null) return 0;
                if (string.IsNullOrEmpty(p_objMailBoxId.m_strMailboxID)) return 0;
                if (string.IsNullOrEmpty(p_objMailBoxId.m_strReaderID)) return 0;
                if (this.m_ScannedFolders == null || m_ScannedFolders.Count == 0) return 0;


                foreach (string temp2 in m_ScannedFolders.Keys)
                {
                    temp = m_ScannedFolders[temp2].folder;
                    if (eGetFolder != null) eGetFolder(temp);
                    folderCount++;
                }
            }
            catch (Exception exc)
            {
                m_objLogger.LogError("EMLReader", "GetAllFolders", exc);
            }
            m_objLogger.LogInformation("In GetAllFolders Method.");
            temp = null;
            return folderCount;
        }

        /// <summary>
        /// This method gets the reader sub type used.
        /// </summary>
        /// <returns>
        /// </returns>
        public string GetReaderSubType()
        {
            return string.Empty;
        }

        /// <summary>
        /// Restores state written by Serialize, reading five values in the order they were written:
        /// reader GUID, source path, destination path, scan index and mailbox. The stored
        /// destination is used only when m_DestFolderPath is empty. A missing file or any read
        /// error returns false, and fields read before the error keep their new values.
        /// </summary>
        public bool DeSerialize(string p_strDeSerialiseFilePath)
        {
            string strMethodName = "DeSerialize";
            FileStream f_osFileStream = null;
            BinaryFormatter binaryFormatter = null;
            string strMessageFileLocation = null;
            try
            {
                m_objLogger.LogInformation("In DeSerialize Method.");
                binaryFormatter = new BinaryFormatter();
                if (!File.Exists(p_strDeSerialiseFilePath)) return false;
                f_osFileStream = File.Open(p_strDeSerialiseFilePath, FileMode.Open);
                m_ReaderGuid = (Guid)(binaryFormatter.Deserialize(f_osFileStream));
                m_strEMLFolderPathForEML = (string)(binaryFormatter.Deserialize(f_osFileStream));
                strMessageFileLocation = (string)(binaryFormatter.Deserialize(f_osFileStream));
                m_ScannedFolders = (Dictionary<string, FolderEntry>)(binaryFormatter.Deserialize(f_osFileStream));
                m_Mailbox = (Mailbox)(binaryFormatter.Deserialize(f_osFileStream));
                if (m_Mailbox != null) m_mailBoxId = m_Mailbox.m_objMailboxID;
                m_ReaderID = m_ReaderGuid.ToString();
                if (String.IsNullOrEmpty(m_DestFolderPath)) m_DestFolderPath = strMessageFileLocation;
                return true;
            }
            catch (Exception exc)
            {
                m_objLogger.LogError("EMLReader", strMethodName, exc);
                return false;
            }
            finally
            {
                if (f_osFileStream != null) f_osFileStream.Close();
                f_osFileStream = null;
                binaryFormatter = null;
                strMessageFileLocation = null;
            }
        }


        /// <summary>
        /// Writes the reader GUID, source path, destination path, scan index and mailbox in the
        /// order DeSerialize reads them; changing one side without the other would misread every
        /// later value. A pending stop request returns false without touching the file, and
        /// FileMode.Create replaces an existing file. BinaryFormatter needs every object in the
        /// index and the mailbox to be serializable; otherwise the write throws, false is returned,
        /// and the file may be left partly written.
        /// </summary>
        public bool Serialize(string p_strSerialiseFilePath)
        {
            bool f_bRetVal = false;
            Stream f_osFileStream = null;
            BinaryFormatter binaryFormatter = null;
            try
            {
                if (m_bStopProcess)
                {
                    return false;
                }
                binaryFormatter = new BinaryFormatter();
                f_osFileStream = File.Open(p_strSerialiseFilePath, FileMode.Create);
                binaryFormatter.Serialize(f_osFileStream, m_ReaderGuid);

                binaryFormatter.Serialize(f_osFileStream, m_strEMLFolderPathForEML);
                binaryFormatter.Serialize(f_osFileStream, m_DestFolderPath);
                binaryFormatter.Serialize(f_osFileStream, m_ScannedFolders);
                binaryFormatter.Serialize(f_osFileStream, m_Mailbox);
                f_bRetVal = true;
            }
            catch (Exception exc)
            {
                m_objLogger.LogError("EMLReader", "Serialize", exc);
            }
            finally
            {
                if (f_osFileStream != null) f_osFileStream.Close();
            }
            return f_bRetVal;
        }

        public uint GetContactList(GetParams p_objGetParams, ContactID[] p_objContactIDs)
        {
            throw new NotSupportedException();
        }

        public uint GetDistributionItemsList(GetParams p_objGetParams, DistributionListID[] p_objMailId)
        {
            throw new NotSupportedException();
        }

        public uint GetCalendarList(GetParams p_objGetParams, AppointmentID[] p_objCalendarIDs)
        {
            throw new NotSupportedException();
        }

        public uint GetNoteList(GetParams p_objGetParams, NoteID[] p_objNotesIDs)
        {
            throw new NotSupportedException();
        }

        public uint GetTaskList(GetParams p_objGetParams, TaskID[] p_objTaskIDs)
        {
            throw new NotSupportedException();
        }

        public uint GetJournalList(GetParams p_objGetParams, JournalID[] p_objJournalIDs)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Fetches each requested mail through the filtering GetMail, raises eGetMail for each one
        /// found, and returns how many were found. Missing or filtered mails are skipped silently.
        /// </summary>
        public uint GetMailList(GetParams p_objGetParams, MailID[] p_objMailId)
        {
            uint rtnCnt = 0;
            Mail f_objMail = null;
            foreach (MailID tmp in p_objMailId)
            {
                f_objMail = GetMail(p_objGetParams, tmp);
                if (f_objMail != null && eGetMail != null) eGetMail(f_objMail);
                if (f_objMail != null) rtnCnt++;
            }
            return rtnCnt;
        }

        /// <summary>
        /// Filtered folder read that runs on the calling thread. m_bIsEml and m_objGetParams are
        /// set first because the three-argument getMailObj reads both. A MessageId folder is read
        /// through ReadMaildirFile. A folder from Scan returns its MailList count, and its
        /// directory is listed first when the scan was MetadataOnly; otherwise no mail events are
        /// raised for it here. eFolderItemsCompletion reports the count, which is also returned.
        /// </summary>
        public uint GetFolderItems(GetParams p_objGetParams, FolderID p_objFolderId)
        {
            Folder folder = null;
            Mail f_objMail = null;
            Boolean flag = true;
            string[] strMsgFiles = null;
            m_bIsEml = true;
            m_objGetParams = p_objGetParams;
            m_objFolderId = p_objFolderId;
            if (m_StopFlag)
            {
                m_StopFlag = false;
                return 0;
            }
            uint folderCount = 0;

            try
            {
                if (p_objFolderId is MessageId)
                {

                    MessageId mailFolderId = p_objFolderId as MessageId;
                    string folderpath = mailFolderId.m_strFolderPath;
                    if (Directory.Exists(folderpath))
                    {
                        if (flag)
                        {
                            ReadMaildirFile(ref f_objMail, ref folderCount, mailFolderId, folderpath, ref strMsgFiles);
                        }
                        else
                        {
                            ReadEmlFile(ref f_objMail, ref folderCount, mailFolderId, folderpath, ref strMsgFiles);
                        }

                    }


                }
                else
                {
                    if (m_ObjScanType == ScanType.MetadataOnly)
                    {
                        string path = null;
                        FolderEntry tempFolder = new FolderEntry();
                        foreach (string temp in m_Folders.Keys)
                        {
                            SysMessagingItems.Folder f = null;
                            m_Folders.TryGetValue(temp, out f);
                            if (f.m_objFolderID == p_objFolderId)
                            {
                                path = temp;
                                break;
                            }
                        }
                        // Listing here adds new entries with new GUIDs to the folder's MailList,
                        // so calling this again for the same folder lists the files again.
                        ScanFolderMails(p_objFolderId.GetUniqueFolderID(), m_ScannedFolders[p_objFolderId.GetUniqueFolderID()], ExtensionList);
                    }
                    // The count includes only mails that passed the scan filter, because ScanMails
                    // skips the others before recording them.
                    folderCount = (uint)m_ScannedFolders[p_objFolderId.GetUniqueFolderID()].MailList.Count;
                }
                    if (this.eFolderItemsCompletion != null)
                    {
                        ClsFolderCompletion objClsFldrComp = new ClsFolderCompletion();
                        objClsFldrComp.m_objFolderID = p_objFolderId;
                        objClsFldrComp.m_uiFolderItemsCnt = folderCount;
                        this.eFolderItemsCompletion(objClsFldrComp);
                    }

            }
            catch (Exception exc)
            {
                m_objLogger.LogError("EMLReader", "GetFolderItems", exc.Message);
                m_objLogger.LogError("EMLReader", "GetFolderItems", exc.StackTrace);
            }
            finally
            {
                if (folder != null) folder = null;
                if (f_objMail != null) f_objMail = null;
            }
            return folderCount;
        }

        public JournalItem GetJournal(GetParams p_objGetParams, JournalID p_objJournalID)
        {
            throw new NotSupportedException();
        }

        public NoteItem GetNote(GetParams p_objGetParams, NoteID p_objNoteID)
        {
            throw new NotSupportedException();
        }

        public TaskItem GetTask(GetParams p_objGetParams, TaskID p_objTaskID)
        {
            throw new NotSupportedException();
        }

        public ContactItem GetContact(GetParams p_objGetParams, ContactID p_objContactID)
        {
            throw new NotSupportedException();
        }

        public AppointmentItem GetCalendar(GetParams p_objGetParams, AppointmentID p_objCalendarID)
        {
            throw new NotSupportedException();
        }

        public DistListItem GetDistributionList(GetParams p_objGetParams, DistributionListID p_objDistributionListID)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Works like GetMail(MailID) and then applies the object filter. In Mode.CMP the temporary
        /// copy is deleted first, and a mail the filter rejects gives null. Errors while filtering
        /// are swallowed, and the mail is returned as read.
        /// </summary>
        public Mail GetMail(GetParams p_objGetParams, MailID p_objMailId)
        {
            SysReader2CommanMethods objSysReader2CommanMethods = null;

            Mail f_objMail = ProcessMail(p_objMailId, p_objGetParams);
            if (f_objMail != null && p_objGetParams != null && p_objGetParams.ObjectFilter != null)
            {
                try
                {
                    if (p_objGetParams.EnumMode.Equals(Mode.CMP))
                    {
                        if (File.Exists(f_objMail.m_strEMLFilePath)) File.Delete(f_objMail.m_strEMLFilePath);
                    }
                    objSysReader2CommanMethods = new SysReader2CommanMethods();
                    bool applyFilter = true;
                    objSysReader2CommanMethods.applyFilter(ref applyFilter, p_objGetParams, f_objMail, MailItemType.EML);
                    if (!applyFilter) return null;
                }
                catch (Exception)
                {
                }

            }
            return f_objMail;

        }

        #region To store mail on the fly while scanning
        /// <summary>
        /// To scan the mails in the folders
        /// </summary>
        /// <param name="p_strFolderPath">I - Folder path of the folder</param>
        /// <param name="p_objFolderId">I - Folder id for reference</param>
        private void ScanFolderItems(string p_strFolderPath, FolderID p_objFolderId)
        {
            // Scans one directory for *.eml files, ignoring ExtensionList. Each file is converted
            // with SetMailProperty(ref Mail, FolderID, string), and its mail ID and path are
            // recorded in a per-folder table. MailFound is raised for each mail and
            // eFolderItemCompletion with the count. All errors are swallowed. If the folder ID is
            // already in m_FolderId_DTMailId_MailPath, Add throws and no completion event is
            // raised.
            DataTable objIDataTable = null;
            ClsFolderCompletion objClsFldrComp = null;
            uint emlFound = 0;
            try
            {
                // mail and attachment details
                objIDataTable = new DataTable();
                objIDataTable.Columns.Add("MailId", typeof(string));
                objIDataTable.Columns.Add("MailPath", typeof(string));
                String[] f_Files = Directory.GetFiles(p_strFolderPath, "*.eml");
                if (f_Files != null && f_Files.Length != 0)
                {
                    foreach (String strMailPath in f_Files)
                    {
                        try
                        {
                            Mail objMail = null;
                            // Mails that fail to load come back null and are not counted.
                            SetMailProperty(ref objMail, p_objFolderId, strMailPath);
                            if (objMail != null)
                            {
                                DataRow dRow = objIDataTable.NewRow();
                                dRow[0] = objMail.m_objMailID.m_strMailID;
                                dRow[1] = strMailPath;
                                objIDataTable.Rows.Add(dRow);
                                if (MailFound != null) MailFound(objMail);
                                emlFound++;
                                m_iEmlFound++;
                            }
                        }
                        catch (Exception)
                        {
                        }
                    }
                }
                m_FolderId_DTMailId_MailPath.Add(p_objFolderId.m_strFolderID, objIDataTable);
                if (eFolderItemCompletion != null)
                {
                    objClsFldrComp = new ClsFolderCompletion();
                    objClsFldrComp.m_objFolderID = p_objFolderId;
                    objClsFldrComp.m_uiFolderItemsCnt = emlFound;
                    eFolderItemCompletion(objClsFldrComp);
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// This will create the mail obj for the .eml file
        /// </summary>
        /// <param name="p_objMail">I - mail obj of the .eml file to be created</param>
        /// <param name="p_objFolderId">I - folder id of the mail</param>
        /// <param name="p_strMailPath">I - mail file path</param>
        private void SetMailProperty(ref Mail p_objMail, FolderID p_objFolderId, String p_strMailPath)
        {
            // Scan-time conversion of one EML file. It creates a Mail with a new GUID mail ID in
            // the given folder, copies the usual fields, and gives every attachment a new GUID ID.
            // Each attachment is also recorded as a row in m_attachmentDTObj: mail ID, attachment
            // ID, file path, type name, index and -1. Nested messages are converted with
            // p_isAddToDT true. A failed load sets p_objMail to null.
            Mail f_objMail = null;
            string sDestFilePath = "";
            Chilkat.Email _oChilkatMail = null;
            try
            {
                _oChilkatMail = new Chilkat.Email();
                bool success = _oChilkatMail.LoadEml(p_strMailPath);
                if (success)
                {
                    f_objMail = new Mail();
                    f_objMail.m_objIPMClassType = IPMClassType.EML;
                    MailID mailID = new MailID();
                    mailID.m_objFolderID = p_objFolderId;
                    mailID.m_strMailID = Guid.NewGuid().ToString();
                    mailID.m_strGenericID = mailID.m_strMailID;
                    f_objMail.m_objMailID = mailID;

                    sDestFilePath = m_DestFolderPath + "\\" + Guid.NewGuid().ToString() + ".eml";
                    f_objMail.m_strEMLFilePath = sDestFilePath;
                    // The copy needs both m_bCreateMsg and m_bIsEml; otherwise m_strEMLFilePath
                    // names a file that this method does not create.
                    if (m_bCreateMsg)
                    {
                        if (m_bIsEml)
                            File.Copy(p_strMailPath, sDestFilePath);
                    }
                    f_objMail.Size = _oChilkatMail.Size;
                    if (_oChilkatMail.HasHtmlBody())
                        f_objMail.HTMLBody = _oChilkatMail.GetHtmlBody();
                    if (_oChilkatMail.HasPlainTextBody())
                        f_objMail.Body = _oChilkatMail.GetPlainTextBody();
                    if (_oChilkatMail.Subject != null)
                    {
                        f_objMail.Subject = _oChilkatMail.Subject;
                        f_objMail.ConversationTopic = _oChilkatMail.Subject;
                    }
                    else
                    {
                        f_objMail.Subject = "";
                        f_objMail.ConversationTopic = "";
                    }
                    f_objMail.SenderEmailAddress = _oChilkatMail.From;
                    f_objMail.SenderName = _oChilkatMail.FromName;

                    if (_oChilkatMail.NumTo > 0)
                    {
                        string strSendto = "";
                        for (int i = 0; i < _oChilkatMail.NumTo; i++)
                            strSendto = strSendto + _oChilkatMail.GetTo(i) + "; ";
                        strSendto = strSendto.Trim(new char[] { ' ' });
                        strSendto = strSendto.TrimEnd(new char[] { ';' });
                        f_objMail.To = strSendto;
                    }
                    if (_oChilkatMail.NumCC > 0)
                    {
                        string strCC = "";
                        for (int i = 0; i < _oChilkatMail.NumCC; i++)
                            strCC = strCC + _oChilkatMail.GetCC(i) + "; ";
                        strCC = strCC.Trim(new char[] { ' ' });
                        strCC = strCC.TrimEnd(new char[] { ';' });
                        f_objMail.CC = strCC;
                    }
                    if (_oChilkatMail.NumBcc > 0)
                    {
                        string strBcc = "";
                        for (int i = 0; i < _oChilkatMail.NumBcc; i++)
                            strBcc = strBcc + _oChilkatMail.GetBcc(i) + "; ";
                        strBcc = strBcc.Trim(new char[] { ' ' });
                        strBcc = strBcc.TrimEnd(new char[] { ';' });
                        f_objMail.BCC = strBcc;
                    }

                    f_objMail.ReplyTo = _oChilkatMail.ReplyTo;
                    f_objMail.CreationTime = _oChilkatMail.LocalDate;
                    f_objMail.SentOn = _oChilkatMail.LocalDate;
                    f_objMail.ReceivedDateTime = _oChilkatMail.LocalDate;

                    #region set attachments details
                    f_objMail.Attachments = new ArrayList();
                    if (_oChilkatMail.NumAttachments > 0)
                    {
                        Attachment f_objAttachment = null;
                        AttachmentID f_objAttachmentID = null;

                        for (int i = 0; i < _oChilkatMail.NumAttachments; i++)
                        {
                            string strAttachementName = _oChilkatMail.GetAttachmentFilename(i);
                            byte[] bytAttachement = _oChilkatMail.GetAttachmentData(i);

                            f_objAttachment = new Attachment();
                            f_objAttachment.FileName = strAttachementName;
                            f_objAttachment.Extension = Path.GetExtension(strAttachementName);
                            f_objAttachment.AsArray = bytAttachement;
                            f_objAttachment.FileSize = bytAttachement.Length;
                            f_objAttachment.DisplayName = strAttachementName;
                            f_objAttachment.ContentID = _oChilkatMail.GetAttachmentContentID(i);
                            f_objAttachment.Hidden = false;
                            f_objAttachmentID = new AttachmentID();
                            // Attachment IDs here are fresh GUIDs, unlike the position numbers
                            // used by setMailPropertyByChilkatMail. The row written below lets
                            // SetMailProperty(ref Mail, string) find the same ID again.
                            f_objAttachmentID.m_strAttachmentID = Guid.NewGuid().ToString(); ;
                            f_objAttachmentID.m_objItemType = IPMClassType.EML;
                            f_objAttachmentID.m_objItemID = f_objMail.m_objMailID;
                            f_objAttachment.Attachment_ID = f_objAttachmentID;
                            f_objMail.Attachments.Add(f_objAttachment);

                            #region add attachment details in table
                            // Index1 is the attachment's position within its own kind, not across
                            // kinds: normal, inline and nested indexes each start at 0.
                            DataRow f_rowAttachment = m_attachmentDTObj.NewRow();
                            f_rowAttachment[0] = f_objMail.m_objMailID.m_strMailID;
                            f_rowAttachment[1] = f_objAttachment.Attachment_ID.m_strAttachmentID;
                            f_rowAttachment[2] = p_strMailPath;
                            f_rowAttachment[3] = AttachmentType.NORMAL.ToString();
                            f_rowAttachment[4] = i;
                            f_rowAttachment[5] = -1;
                            m_attachmentDTObj.Rows.Add(f_rowAttachment);
                            #endregion
                        }
                    }

                    // For related items (such as inline images embedded in HTML
                    if (_oChilkatMail.NumRelatedItems > 0)
                    {
                        Attachment f_objAttachment = null;
                        AttachmentID f_objAttachmentID = null;

                        for (int i = 0; i < _oChilkatMail.NumRelatedItems; i++)
                        {
                            string strAttachementName = _oChilkatMail.GetRelatedFilename(i);
                            byte[] bytAttachement = _oChilkatMail.GetRelatedData(i);

                            f_objAttachment = new Attachment();
                            f_objAttachment.FileName = strAttachementName;
                            f_objAttachment.Extension = Path.GetExtension(strAttachementName);
                            f_objAttachment.AsArray = bytAttachement;
                            f_objAttachment.FileSize = bytAttachement.Length;
                            f_objAttachment.DisplayName = strAttachementName;
                            f_objAttachment.ContentID = _oChilkatMail.GetRelatedContentID(i);
                            f_objAttachment.Hidden = true;
                            f_objAttachmentID = new AttachmentID();
                            f_objAttachmentID.m_strAttachmentID = Guid.NewGuid().ToString(); ;
                            f_objAttachmentID.m_objItemType = IPMClassType.EML;
                            f_objAttachmentID.m_objItemID = f_objMail.m_objMailID;
                            f_objAttachment.Attachment_ID = f_objAttachmentID;
                            f_objMail.Attachments.Add(f_objAttachment);
                            #region add attachment details in table
                            DataRow f_rowAttachment = m_attachmentDTObj.NewRow();
                            f_rowAttachment[0] = f_objMail.m_objMailID.m_strMailID;
                            f_rowAttachment[1] = f_objAttachment.Attachment_ID.m_strAttachmentID;
                            f_rowAttachment[2] = p_strMailPath;
                            f_rowAttachment[3] = AttachmentType.INLINE.ToString();
                            f_rowAttachment[4] = i;
                            f_rowAttachment[5] = -1;
                            m_attachmentDTObj.Rows.Add(f_rowAttachment);
                            #endregion
                        }
                    }

                    // For embedded messages.
                    if (_oChilkatMail.NumAttachedMessages > 0)
                    {
                        Mail f_objEmbedMessageMailObj = null;
                        MailID f_objEmbedMessageMailID = null;
                        Attachment f_objAttachment = null;
                        AttachmentID f_objAttachmentID = null;
                        Chilkat.Email f_objEmbdChilkatMail = null;
                        for (int i = 0; i < _oChilkatMail.NumAttachedMessages; i++)
                        {
                            try
                            {
                                f_objEmbdChilkatMail = _oChilkatMail.GetAttachedMessage(i);
                                if (f_objEmbdChilkatMail != null)
                                {
                                    f_objEmbedMessageMailObj = new Mail();
                                    f_objEmbedMessageMailID = new MailID();
                                    f_objEmbedMessageMailID.m_objFolderID = p_objFolderId;
                                    f_objEmbedMessageMailID.m_strMailID = Guid.NewGuid().ToString();
                                    f_objEmbedMessageMailID.m_strGenericID = f_objEmbedMessageMailID.m_strMailID;
                                    f_objEmbedMessageMailObj.m_objMailID = f_objEmbedMessageMailID;

                                    // true: nested attachments are recorded under the outer mail's
                                    // ID, with this message's position as Index1 and their own
                                    // position as Index2.
                                    SetEmbededMsgProperty(ref f_objEmbedMessageMailObj, f_objEmbdChilkatMail,
                                        f_objMail.m_objMailID.m_strMailID, p_strMailPath, i, true);

                                    f_objAttachment = new Attachment();
                                    f_objAttachment.EmbeddedMessage = f_objEmbedMessageMailObj;
                                    f_objAttachment.IsEmbeded = true;
                                    f_objAttachmentID = new AttachmentID();
                                    f_objAttachmentID.m_strAttachmentID = Guid.NewGuid().ToString(); ;
                                    f_objAttachmentID.m_objItemType = IPMClassType.EML;
                                    f_objAttachmentID.m_objItemID = f_objMail.m_objMailID;
                                    f_objAttachment.Attachment_ID = f_objAttachmentID;
                                    f_objMail.Attachments.Add(f_objAttachment);
                                    #region add attachment details in table
                                    DataRow f_rowAttachment = m_attachmentDTObj.NewRow();
                                    f_rowAttachment[0] = f_objMail.m_objMailID.m_strMailID;
                                    f_rowAttachment[1] = f_objAttachment.Attachment_ID.m_strAttachmentID;
                                    f_rowAttachment[2] = p_strMailPath;
                                    f_rowAttachment[3] = AttachmentType.EMBEBED.ToString();
                                    f_rowAttachment[4] = i;
                                    f_rowAttachment[5] = -1;
                                    m_attachmentDTObj.Rows.Add(f_rowAttachment);
                                    #endregion
                                }

                            }
                            catch (Exception exc)
                            {
                                m_objLogger.LogError("EMLReader", "SetMailProperty", exc);
                            }
                        }
                    }
                    #endregion

                }
                p_objMail = f_objMail;
            }
            catch (Exception exc)
            {
                m_objLogger.LogError("EMLReader", "SetMailProperty", exc);
            }

        }

        /// <summary>
        /// Fills a nested message's Mail from its Chilkat object: body, subject, sender, recipients
        /// joined with "; ", dates and attachments. Attachment IDs are looked up in
        /// m_attachmentDTObj under the outer mail ID, p_iAttachIndex and each attachment's own
        /// index. With p_isAddToDT set, a row is also written for each attachment. This method does
        /// not convert the message's own attached messages. Failures are logged per attachment; any
        /// other failure ends the method with the mail partly filled.
        /// </summary>
        private void SetEmbededMsgProperty(ref Mail p_objMail, Chilkat.Email p_objChilkatMail, string p_strParentmailId,
                string p_strMailPath, int p_iAttachIndex, bool p_isAddToDT)
        {
            try
            {
                p_objMail.Size = p_objChilkatMail.Size;
                if (p_objChilkatMail.HasHtmlBody())
                    p_objMail.HTMLBody = p_objChilkatMail.GetHtmlBody();
                if (p_objChilkatMail.HasPlainTextBody())
                    p_objMail.Body = p_objChilkatMail.GetPlainTextBody();
                if (p_objChilkatMail.Subject != null)
                {
                    p_objMail.Subject = p_objChilkatMail.Subject;
                    p_objMail.ConversationTopic = p_objChilkatMail.Subject;
                }
                else
                {
                    p_objMail.Subject = "";
                    p_objMail.ConversationTopic = "";
                }
                p_objMail.SenderEmailAddress = p_objChilkatMail.From;
                p_objMail.SenderName = p_objChilkatMail.FromName;

                if (p_objChilkatMail.NumTo > 0)
                {
                    string strSendto = "";
                    for (int i = 0; i < p_objChilkatMail.NumTo; i++)
                        strSendto = strSendto + p_objChilkatMail.GetTo(i) + "; ";
                    strSendto = strSendto.Trim(new char[] { ' ' });
                    strSendto = strSendto.TrimEnd(new char[] { ';' });
                    p_objMail.To = strSendto;
                }
                if (p_objChilkatMail.NumCC > 0)
                {
                    string strCC = "";
                    for (int i = 0; i < p_objChilkatMail.NumCC; i++)
                        strCC = strCC + p_objChilkatMail.GetCC(i) + "; ";
                    strCC = strCC.Trim(new char[] { ' ' });
                    strCC = strCC.TrimEnd(new char[] { ';' });
                    p_objMail.CC = strCC;
                }
                if (p_objChilkatMail.NumBcc > 0)
                {
                    string strBcc = "";
                    for (int i = 0; i < p_objChilkatMail.NumBcc; i++)
                        strBcc = strBcc + p_objChilkatMail.GetBcc(i) + "; ";
                    strBcc = strBcc.Trim(new char[] { ' ' });
                    strBcc = strBcc.TrimEnd(new char[] { ';' });
                    p_objMail.BCC = strBcc;
                }

                p_objMail.ReplyTo = p_objChilkatMail.ReplyTo;
                p_objMail.CreationTime = p_objChilkatMail.LocalDate;
                p_objMail.SentOn = p_objChilkatMail.LocalDate;
                p_objMail.ReceivedDateTime = p_objChilkatMail.LocalDate;

                #region set attachments details
                p_objMail.Attachments = new ArrayList();
                // A null parent ID stays null here, and string concatenation then puts an empty
                // quoted ID into the filter.
                string strFilterParentId = p_strParentmailId == null ? null : p_strParentmailId.Replace("'", "''");
                if (p_objChilkatMail.NumAttachments > 0)
                {
                    Attachment f_objAttachment = null;
                    AttachmentID f_objAttachmentID = null;

                    for (int i = 0; i < p_objChilkatMail.NumAttachments; i++)
                    {
                        try
                        {
                            string strAttachementName = p_objChilkatMail.GetAttachmentFilename(i);
                            byte[] bytAttachement = p_objChilkatMail.GetAttachmentData(i);

                            f_objAttachment = new Attachment();
                            f_objAttachment.FileName = strAttachementName;
                            f_objAttachment.Extension = Path.GetExtension(strAttachementName);
                            f_objAttachment.AsArray = bytAttachement;

                            f_objAttachment.FileSize = bytAttachement.Length;
                            f_objAttachment.DisplayName = strAttachementName;
                            f_objAttachment.ContentID = p_objChilkatMail.GetAttachmentContentID(i);
                            f_objAttachment.Hidden = false;

                            f_objAttachmentID = new AttachmentID();

                            DataRow[] f_dtAttachmentObj =
                                m_attachmentDTObj.Select("MailId = '" + strFilterParentId +
                                                         "' AND AttachmentType ='" +
                                                         AttachmentType.EMBEBED_NORMAL.ToString() +
                                                         "' AND Index1=" + p_iAttachIndex.ToString() + "AND Index2 =" +
                                                         i);
                            if (f_dtAttachmentObj.Length != 0)
                                f_objAttachmentID.m_strAttachmentID = (string)f_dtAttachmentObj[0][1];

                            f_objAttachmentID.m_objItemType = IPMClassType.EML;
                            f_objAttachmentID.m_objItemID = p_objMail.m_objMailID;
                            f_objAttachment.Attachment_ID = f_objAttachmentID;
                            p_objMail.Attachments.Add(f_objAttachment);
                            if (p_isAddToDT)
                            {
                                #region add attachment details in table
                                DataRow f_rowAttachment = m_attachmentDTObj.NewRow();
                                f_rowAttachment[0] = p_strParentmailId;
                                f_rowAttachment[1] = f_objAttachment.Attachment_ID.m_strAttachmentID;
                                f_rowAttachment[2] = p_strMailPath;
                                f_rowAttachment[3] = AttachmentType.EMBEBED_NORMAL.ToString();
                                f_rowAttachment[4] = p_iAttachIndex;
                                f_rowAttachment[5] = i;
                                m_attachmentDTObj.Rows.Add(f_rowAttachment);
                                #endregion
                            }
                        }
                        catch (Exception exc)
                        {
                            m_objLogger.LogError("EMLReader", "SetEmbededMsgProperty", exc);
                        }
                    }
                }
                // For related items (such as inline images embedded in HTML
                if (p_objChilkatMail.NumRelatedItems > 0)
                {
                    Attachment f_objAttachment = null;
                    AttachmentID f_objAttachmentID = null;

                    for (int i = 0; i < p_objChilkatMail.NumRelatedItems; i++)
                    {
                        try
                        {
                            string strAttachementName = p_objChilkatMail.GetRelatedFilename(i);
                            byte[] bytAttachement = p_objChilkatMail.GetRelatedData(i);

                            f_objAttachment = new Attachment();
                            f_objAttachment.FileName = strAttachementName;
                            f_objAttachment.Extension = Path.GetExtension(strAttachementName);
                            f_objAttachment.AsArray = bytAttachement;
                            f_objAttachment.FileSize = bytAttachement.Length;
                            f_objAttachment.DisplayName = strAttachementName;
                            f_objAttachment.ContentID = p_objChilkatMail.GetRelatedContentID(i);
                            f_objAttachment.Hidden = true;
                            f_objAttachmentID = new AttachmentID();
                            DataRow[] f_dtAttachmentObj =
                                m_attachmentDTObj.Select("MailId = '" + strFilterParentId +
                                                         "' AND AttachmentType ='" +
                                                         AttachmentType.EMBEBED_INLINE.ToString() +
                                                         "' AND Index1=" + p_iAttachIndex.ToString() + "AND Index2 =" +
                                                         i);
                            if (f_dtAttachmentObj.Length != 0)
                                f_objAttachmentID.m_strAttachmentID = (string)f_dtAttachmentObj[0][1];
                            f_objAttachmentID.m_objItemType = IPMClassType.EML;
                            f_objAttachmentID.m_objItemID = p_objMail.m_objMailID;
                            f_objAttachment.Attachment_ID = f_objAttachmentID;
                            p_objMail.Attachments.Add(f_objAttachment);
                            if (p_isAddToDT)
                            {
                                #region add attachment details in table
                                DataRow f_rowAttachment = m_attachmentDTObj.NewRow();
                                f_rowAttachment[0] = p_strParentmailId;
                                f_rowAttachment[1] = f_objAttachment.Attachment_ID.m_strAttachmentID;
                                f_rowAttachment[2] = p_strMailPath;
                                f_rowAttachment[3] = AttachmentType.EMBEBED_INLINE.ToString();
                                f_rowAttachment[4] = p_iAttachIndex;
                                f_rowAttachment[5] = i;
                                m_attachmentDTObj.Rows.Add(f_rowAttachment);
                                #endregion
                            }
                        }
                        catch (Exception exc)
                        {
                            m_objLogger.LogError("EMLReader", "SetEmbededMsgProperty", exc);
                        }
                    }
                }
                #endregion
            }
            catch (Exception exc)
            {
                m_objLogger.LogError("EMLReader", "SetEmbededMsgProperty", exc);
            }
        }
        #endregion  

        #region set mail property by mail bee

        /// <summary>
        /// Fallback parser that loads the EML file with MailBee and fills the passed Mail in place.
        /// Recipients are joined with ", " from their address parts. Missing dates are filled from
        /// each other. Attachments that contain a message are left out. An empty path, or a load
        /// that MailBee reports as failed, returns false and leaves p_sysMail unchanged. A missing
        /// file, or an exception before the load, sets p_sysMail to null and returns false.
        /// </summary>
        public bool setMailPropertyByMailbee(string p_strEMLFilePath, ref Mail p_sysMail, bool p_IsApplyAttachmentFilter)
        {
            string strRecipentList = string.Empty;
            string strRecipent = string.Empty;
            System.Text.Encoding encoder = null;
            MailBee.Mime.MailMessage _objMailBeeMsg = null;
            ArrayList _oTempCol = null;
            Mail f_objMail = null;
            if (string.IsNullOrEmpty(p_strEMLFilePath)) return false;
            if (File.Exists(p_strEMLFilePath))
            {

                try
                {
                    _objMailBeeMsg = new MailBee.Mime.MailMessage();
                    bool success = _objMailBeeMsg.LoadMessage(p_strEMLFilePath);
                    if (!success)
                    {
                        return false;
                    }
                    // From here the caller's object is changed directly, so an exception after
                    // this point still returns true with a partly filled mail.
                    f_objMail = p_sysMail;
                    f_objMail.Size = _objMailBeeMsg.Size;
                    f_objMail.CreationTime = _objMailBeeMsg.Date;
                    f_objMail.SentOn = _objMailBeeMsg.Date;
                    f_objMail.LastModificationTime = _objMailBeeMsg.Date;
                    if (_objMailBeeMsg.RawHeader != null)
                        f_objMail.TransportMessageHeader = _objMailBeeMsg.RawHeader;
                    if (_objMailBeeMsg.MessageID != null)
                        f_objMail.InternetMessageID = _objMailBeeMsg.MessageID;

                    try
                    {
                        // Importance is taken from the text form of MailBee's value. If that text
                        // does not convert to an integer, Importance is left unchanged.
                        f_objMail.Importance = Convert.ToInt32(_objMailBeeMsg.Importance.ToString());
                    }
                    catch (Exception)
                    {
                    }
                    strRecipentList = string.Empty;
                    strRecipent = string.Empty;
                    if (_objMailBeeMsg.To != null)
                    {
                        // Empty addresses are skipped, and ", " is added only when more entries
                        // follow: A and B give "A, B".
                        for (int i = 0; i < _objMailBeeMsg.To.Count; i++)
                        {
                            strRecipent = _objMailBeeMsg.To[i].Email;
                            if (!string.IsNullOrEmpty(strRecipent))
                            {
                                strRecipentList += strRecipent;
                                if (i + 1 < _objMailBeeMsg.To.Count)
                                    strRecipentList += ", ";
                            }
                        }
                        f_objMail.To = strRecipentList;
                    }
                    strRecipentList = string.Empty;
                    strRecipent = string.Empty;
                    if (_objMailBeeMsg.Cc != null)
                    {
                        for (int i = 0; i < _objMailBeeMsg.Cc.Count; i++)
                        {
                            strRecipent = _objMailBeeMsg.Cc[i].Email;
                            // Only CC falls back to the display name when an entry has no address.
                            if (string.IsNullOrEmpty(strRecipent))
                                strRecipent = _objMailBeeMsg.Cc[i].DisplayName;
                            if (!string.IsNullOrEmpty(strRecipent))
                            {
                                strRecipentList += strRecipent;
                                if (i + 1 < _objMailBeeMsg.Cc.Count)
                                    strRecipentList += ", ";
                            }
                        }
                        f_objMail.CC = strRecipentList;
                    }
                    strRecipentList = string.Empty;
                    strRecipent = string.Empty;
                    if (_objMailBeeMsg.Bcc != null)
                    {
                        for (int i = 0; i < _objMailBeeMsg.Bcc.Count; i++)
                        {
                            strRecipent = _objMailBeeMsg.Bcc[i].Email;
                            if (!string.IsNullOrEmpty(strRecipent))
                            {
                                strRecipentList += strRecipent;
                                if (i + 1 < _objMailBeeMsg.Bcc.Count)
                                    strRecipentList += ", ";
                            }
                        }
                        f_objMail.BCC = strRecipentList;
                    }

                    strRecipentList = string.Empty;
                    strRecipent = string.Empty;
                    if (_objMailBeeMsg.ReplyTo != null)
                    {
                        for (int i = 0; i < _objMailBeeMsg.ReplyTo.Count; i++)
                        {
                            strRecipent = _objMailBeeMsg.ReplyTo[i].Email;
                            if (!string.IsNullOrEmpty(strRecipent))
                            {
                                strRecipentList += strRecipent;
                                if (i + 1 < _objMailBeeMsg.ReplyTo.Count)
                                    strRecipentList += ", ";
                            }

                        }
                        f_objMail.ReplyTo = strRecipentList;
                    }
                    f_objMail.Body = _objMailBeeMsg.BodyPlainText;
                    f_objMail.HTMLBody = _objMailBeeMsg.BodyHtmlText;
                    // An unknown charset name makes GetEncoding throw. The error is logged and
                    // InternetCodepage keeps its current value.
                    if (!string.IsNullOrEmpty(_objMailBeeMsg.Charset))
                    {
                        try
                        {
                            encoder = System.Text.Encoding.GetEncoding(_objMailBeeMsg.Charset);
                            f_objMail.InternetCodepage = encoder.CodePage;
                        }
                        catch (Exception exc)
                        {
                            encoder = null;
                            m_objLogger.LogError("EMLReader", "setMailPropertyByMailbee", exc);
                        }
                    }
                    if (_objMailBeeMsg.From != null)
                    {
                        f_objMail.SenderName = _objMailBeeMsg.From.DisplayName;
                        f_objMail.SenderEmailAddress = _objMailBeeMsg.From.Email;
                    }

                    f_objMail.Subject = _objMailBeeMsg.Subject;
                    // Each missing date is filled from the other. When both are DateTime.MinValue,
                    // the message's Date value is used for both. Example: no received date but
                    // sent date S gives S for both.
                    f_objMail.ReceivedDateTime = _objMailBeeMsg.DateReceived;
                    f_objMail.SentOn = _objMailBeeMsg.DateSent;
                    if (f_objMail.ReceivedDateTime.Equals(DateTime.MinValue))
                        f_objMail.ReceivedDateTime = f_objMail.SentOn;
                    if (f_objMail.SentOn.Equals(DateTime.MinValue))
                        f_objMail.SentOn = f_objMail.ReceivedDateTime;
                    if (f_objMail.ReceivedDateTime.Equals(DateTime.MinValue) && f_objMail.SentOn.Equals(DateTime.MinValue))
                    {
                        f_objMail.ReceivedDateTime = _objMailBeeMsg.Date;
                        f_objMail.SentOn = _objMailBeeMsg.Date;
                    }

                    #region Collect the attachment details
                    MailBee.Mime.Attachment f_objAttachement = null;
                    Attachment objAttachment = null;
                    _oTempCol = new ArrayList();
                    bool f_bDuplicateAttachment = false;
                    // Attachment IDs here are new GUIDs. AttachmentNo keeps the MailBee index,
                    // including the positions of skipped message attachments, so the numbering can
                    // have gaps.
                    for (int i = 0; i < _objMailBeeMsg.Attachments.Count; i++)
                    {
                        objAttachment = new Attachment();
                        objAttachment.Attachment_ID = new AttachmentID();
                        // m_objItemID refers to the mail's own MailID object, so setting
                        // m_strGenericID here also sets it on the mail.
                        objAttachment.Attachment_ID.m_objItemID = f_objMail.m_objMailID;
                        objAttachment.Attachment_ID.m_objItemID.m_strGenericID = f_objMail.m_objMailID.m_strMailID;
                        objAttachment.Attachment_ID.m_strAttachmentID = Guid.NewGuid().ToString();
                        objAttachment.Attachment_ID.m_objItemType = IPMClassType.EML;
                        f_objAttachement = _objMailBeeMsg.Attachments[i];
                        if (f_objAttachement != null)
                        {
                            if (!f_objAttachement.IsMessageInside)
                            {
                                objAttachment.AttachmentNo = i;
                                objAttachment.FileName = f_objAttachement.Filename;
                                objAttachment.ContentID = f_objAttachement.ContentID;
                                // An attachment with a content ID is marked Hidden; one without a
                                // content ID is visible.
                                if (string.IsNullOrEmpty(objAttachment.ContentID))
                                    objAttachment.Hidden = false;
                                else
                                    objAttachment.Hidden = true;


                                objAttachment.FileSize = f_objAttachement.Size;
                                objAttachment.DisplayName = objAttachment.FileName;
                                objAttachment.IsEmbeded = false;
                                try
                                {
                                    if (!string.IsNullOrEmpty(objAttachment.FileName))
                                        objAttachment.Extension = Path.GetExtension(objAttachment.FileName);
                                    else objAttachment.Extension = string.Empty;
                                }
                                catch (Exception)
                                {
                                }
                                // Same ExcludeAll rule as the Chilkat path: when data is excluded,
                                // GetData is not called.
                                if ((this.m_ScamParams != null && this.m_ScamParams.m_objGetParams != null && this.m_ScamParams.m_objGetParams.AttachFilter != null && m_ScamParams.m_objGetParams.AttachFilter.ExcludeAll)
                               & p_IsApplyAttachmentFilter)
                                    objAttachment.AsArray = null;
                                else
                                    objAttachment.AsArray = f_objAttachement.GetData();
                                _oTempCol.Add(objAttachment);
                                objAttachment = null;
                            }

                        }
                        f_objAttachement = null;
                    }
                    f_objMail.Attachments = _oTempCol;
                    #endregion

                }
                catch (Exception exc)
                {
                    m_objLogger.LogError("EMLReader", "setMailPropertyByMailbee", exc);
                }
                finally
                {
                    if (_objMailBeeMsg != null)
                    {
                        _objMailBeeMsg.Dispose();
                        _objMailBeeMsg = null;
                        _oTempCol = null;
                    }
                }
            }
            p_sysMail = f_objMail;

            if (f_objMail != null)
            {
                f_objMail = null;
            }
            return p_sysMail != null;

        }
        #endregion
    }
}
