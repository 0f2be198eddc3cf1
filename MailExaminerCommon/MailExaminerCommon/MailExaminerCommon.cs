namespace TORTEZA.MailExaminerCommon
{
    using System;
    using TORTEZA.SysMessagingItems;

    /// <summary>
    /// What a reader is asked for: the date filter, the attachment filter and the mode.
    /// </summary>
    public class GetParams
    {
        public ObjectFilterOptions ObjectFilter;
        public AttachFilterOptions AttachFilter;
        public Mode EnumMode;
    }

    /// <summary>
    /// Date ranges of the items to keep, per kind; MinValue means no filter.
    /// </summary>
    public class ObjectFilterOptions
    {
        public DateTime ObjDateMailFrom, ObjDateMailTo, ObjDateCalFrom, ObjDateCalTo, ObjDateTaskFrom, ObjDateTaskTo;
    }

    /// <summary>
    /// Which attachments are read.
    /// </summary>
    public class AttachFilterOptions
    {
        public bool ExcludeAll, ExcludeSpecific;
        /// <summary>The extensions (".pdf") whose data ExcludeSpecific leaves unread.</summary>
        public string[] SpecificExtensions;
    }

    /// <summary>
    /// Reader mode: CPC keeps a copy of each mail's EML in the temp folder, CMP removes it once fetched.
    /// </summary>
    public enum Mode { CMP, CPC }

    public enum MailItemType { Note, Appointment, Task, EML }

    /// <summary>
    /// Importance of a mail as the writers store it.
    /// </summary>
    public enum MailImportance { Low = 0, Normal = 1, High = 2 }

    /// <summary>
    /// The item kinds ticked for a scan.
    /// </summary>
    public class CheckItemType
    {
        public bool bChkAll, bCkhMail, bCkhCalendar, bCkhContact, bCkhTask, bCkhJournal, bCkhNote, bCkhDistList;
    }

    /// <summary>
    /// The item kinds a scan reads.
    /// </summary>
    public class scanObject
    {
        public bool m_bMail, m_bCalendar, m_bContact, m_bTask, m_bJournal, m_bNote, m_bDistList;
    }

    /// <summary>
    /// Sent when a reader has listed the items of a folder.
    /// </summary>
    public class ClsFolderCompletion
    {
        public FolderID m_objFolderID;
        public uint m_uiFolderItemsCnt;
    }
}
