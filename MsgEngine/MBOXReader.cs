using System;
using System.IO;
using MimeKit;
using TORTEZA.MailExaminerCommon;
using TORTEZA.Reader;
using TORTEZA.SysMessagingItems;
using Logger;

namespace TORTEZA.MsgEngine
{
    /// <summary>
    /// Reader of an MBOX file: one folder, named after the file, holding each of its messages. Each message is
    /// split out of the file into the temp folder and read by the EML reader's own parsing.
    /// </summary>
    class MBOXReader : IReader
    {
        private ExceptionLogger m_objLogger = new ExceptionLogger("MBOXReader");

        /// <summary>
        /// The EML reader whose parsing reads each message
        /// </summary>
        private EMLReader m_objEMLReader = null;

        public event MailboxFound eGetMailbox;
        public event FolderFound eGetFolder;
        public event MailFound eGetMail;
        public event AttachmentFound eGetAttachment;
        public event UpdatePercentage eGetPercentage;
        public event FolderItemsCompletion eFolderItemsCompletion;

        public Guid m_ReaderGuid { get; set; }
        public MailboxID M_MailBoxId { get; set; }
        public string m_strSrcFilePath { get; set; }
        public string m_strDestFolderPath { get; set; }

        /// <summary>
        /// To initialise the reader for an MBOX file
        /// </summary>
        /// <param name="p_strMBOXFilePath">I - path of the MBOX file</param>
        /// <param name="p_strDestFolderPath">I - temp folder that gets each message as an .eml file</param>
        /// <param name="p_strParentReaderGuid">I - always {01B5D572-D8B6-4ae0-95A2-01AA812F54B4}</param>
        public MBOXReader(string p_strMBOXFilePath, string p_strDestFolderPath, string p_strParentReaderGuid)
        {
            m_objEMLReader = new EMLReader(p_strMBOXFilePath, null, p_strDestFolderPath, p_strParentReaderGuid);
            m_ReaderGuid = m_objEMLReader.m_ReaderGuid;
            M_MailBoxId = m_objEMLReader.M_MailBoxId;
            m_strSrcFilePath = p_strMBOXFilePath;
            m_strDestFolderPath = p_strDestFolderPath;
        }

        /// <summary>
        /// To scan the MBOX file: raises its mailbox, its folder and each of its mails
        /// </summary>
        /// <param name="p_objScanParams">I - scan parameters (in Mode.CPC each mail keeps its .eml file)</param>
        public bool Scan(ScanParams p_objScanParams)
        {
            bool bFlag = false;
            try
            {
                Mailbox objMailbox = new Mailbox(M_MailBoxId, Path.GetFileName(m_strSrcFilePath));
                if (eGetMailbox != null) eGetMailbox(objMailbox);
                string strFolderName = Path.GetFileNameWithoutExtension(m_strSrcFilePath);
                SysMessagingItems.Folder objFolder = new SysMessagingItems.Folder(new FolderID(M_MailBoxId.m_strReaderID, M_MailBoxId.m_strMailboxID, Guid.NewGuid().ToString()),
                                                                objMailbox.m_strMailboxName, M_MailBoxId.m_strMailboxID, strFolderName);
                objFolder.m_FolderType = FolderType.RootMailBoxDirNode;
                objFolder.m_folderPath = @"\\" + objMailbox.m_strMailboxName + "\\" + strFolderName + "\\";
                if (eGetFolder != null) eGetFolder(objFolder);
                Directory.CreateDirectory(m_strDestFolderPath);
                using (FileStream objStream = File.OpenRead(m_strSrcFilePath))
                {
                    MimeParser objParser = new MimeParser(objStream, MimeFormat.Mbox);
                    while (!objParser.IsEndOfStream)
                    {
                        string strEMLFilePath = Path.Combine(m_strDestFolderPath, Guid.NewGuid().ToString() + ".eml");
                        objParser.ParseMessage().WriteTo(strEMLFilePath);
                        MailID objMailID = new MailID(M_MailBoxId.m_strReaderID, M_MailBoxId.m_strMailboxID, objFolder.m_objFolderID.m_strFolderID, Guid.NewGuid().ToString());
                        Mail objMail = m_objEMLReader.getMailObj(objMailID, objFolder.m_folderPath, strEMLFilePath, true, true, false, 0);
                        if (objMail != null && p_objScanParams.m_objMode == Mode.CPC) objMail.m_strEMLFilePath = strEMLFilePath;
                        if (eGetMail != null && objMail != null) eGetMail(objMail);
                        if (eGetPercentage != null) eGetPercentage((int)(objStream.Position * 100 / Math.Max(1, objStream.Length)));
                    }
                }
                bFlag = true;
            }
            catch (Exception exc)
            {
                m_objLogger.LogError("MBOXReader", "Scan", exc.Message);
            }
            return bFlag;
        }

        // the export reads an MBOX file by its scan only
        public uint GetAllMailBoxes() { throw new NotSupportedException(); }
        public uint GetAllFolders(MailboxID p_objMailBoxId) { throw new NotSupportedException(); }
        public uint GetFolderItems(FolderID p_objFolderId) { throw new NotSupportedException(); }
        public Mail GetMail(MailID p_objMailId) { throw new NotSupportedException(); }
        public Attachment GetAttachment(AttachmentID p_objAttachmentId) { throw new NotSupportedException(); }
        public uint GetMailList(MailID[] p_objMailIds) { throw new NotSupportedException(); }
        public uint GetAttachmentsFromAttachmentIds(AttachmentID[] p_objAttachmentIds) { throw new NotSupportedException(); }
        public bool Serialize(string p_strSerialiseFilePath) { throw new NotSupportedException(); }
        public bool DeSerialize(string p_strDeSerialiseFilePath) { throw new NotSupportedException(); }
        public bool StopProcess() { throw new NotSupportedException(); }
        public void SetProcessFlag(bool p_bStopProcess) { throw new NotSupportedException(); }
        public void Reset() { throw new NotSupportedException(); }
        public Guid GetReaderGuid() { throw new NotSupportedException(); }
        public string GetReaderSubType() { throw new NotSupportedException(); }
    }
}
