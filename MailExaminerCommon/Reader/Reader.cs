namespace TORTEZA.Reader
{
    using System;
    using TORTEZA.MailExaminerCommon;
    using TORTEZA.SysMessagingItems;

    public delegate void MailboxFound(Mailbox p_objMailbox);
    public delegate void FolderFound(SysMessagingItems.Folder p_objFolder);
    public delegate void MailFound(Mail p_objMail);
    public delegate void AttachmentFound(Attachment p_objAttachment);
    public delegate void UpdatePercentage(int p_iPercent);
    public delegate void FolderItemsCompletion(ClsFolderCompletion p_objClsFldrComp);

    /// <summary>
    /// MetadataOnly lists the folders only; Full also reads their items.
    /// </summary>
    public enum ScanType { Full, MetadataOnly }

    /// <summary>
    /// Parameters of a scan.
    /// </summary>
    public class ScanParams
    {
        public ScanType m_objScanType;
        public GetParams m_objGetParams;
        public Mode m_objMode;
    }

    /// <summary>
    /// Where a reader restores its scan state from.
    /// </summary>
    public class DeSerialiseParams
    {
        public string m_strDeserialiseFilePath, m_strSourcePath, m_strDestinationPath, m_strType;
    }

    /// <summary>
    /// A reader of a mail source: scans it and hands on its mailboxes, folders, mails and attachments through events.
    /// </summary>
    public interface IReader
    {
        event MailboxFound eGetMailbox;
        event FolderFound eGetFolder;
        event MailFound eGetMail;
        event AttachmentFound eGetAttachment;
        event UpdatePercentage eGetPercentage;
        event FolderItemsCompletion eFolderItemsCompletion;

        Guid m_ReaderGuid { get; set; }
        MailboxID M_MailBoxId { get; set; }
        string m_strSrcFilePath { get; set; }
        string m_strDestFolderPath { get; set; }

        bool Scan(ScanParams p_objScanParams);
        uint GetAllMailBoxes();
        uint GetAllFolders(MailboxID p_objMailBoxId);
        uint GetFolderItems(FolderID p_objFolderId);
        Mail GetMail(MailID p_objMailId);
        Attachment GetAttachment(AttachmentID p_objAttachmentId);
        uint GetMailList(MailID[] p_objMailIds);
        uint GetAttachmentsFromAttachmentIds(AttachmentID[] p_objAttachmentIds);
        bool Serialize(string p_strSerialiseFilePath);
        bool DeSerialize(string p_strDeSerialiseFilePath);
        bool StopProcess();
        void SetProcessFlag(bool p_bStopProcess);
        void Reset();
        Guid GetReaderGuid();
        string GetReaderSubType();
    }
}
