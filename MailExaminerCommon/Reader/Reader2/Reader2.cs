/*
 * Declares what a reader that fetches items of every kind must offer. There is one delegate per
 * non-mail item kind, each backing an event of IReader2. Every IReader2 method takes a GetParams,
 * so the date filter, attachment filter and mode are given per call. IReaderFactory2 builds the
 * readers of one source kind: three overloads return an IReader and the CreateParam overload
 * returns an IReader2.
 */
namespace TORTEZA.Reader.Reader2
{
    using TORTEZA.MailExaminerCommon;
    using TORTEZA.SysMessagingItems;

    /// <summary>
    /// Each delegate's type is the item kind it carries, and each matches one event of IReader2.
    /// </summary>
    public delegate void CalendarFound(AppointmentItem p_objItem);
    public delegate void ContactFound(ContactItem p_objItem);
    public delegate void TaskFound(TaskItem p_objItem);
    public delegate void NoteFound(NoteItem p_objItem);
    public delegate void JournalFound(JournalItem p_objItem);
    public delegate void DistributionListFound(DistListItem p_objItem);

    /// <summary>
    /// How a reader is created: from a saved state, or from a source and a destination.
    /// </summary>
    public class CreateParam
    {
        /// <summary>
        /// The fields match DeSerialiseParams, except that the file type is m_strFileType here and
        /// m_strType there.
        /// </summary>
        public string m_strDeSerialiseFilePath, m_strSourcePath, m_strDestinationPath, m_strFileType;
    }

    /// <summary>
    /// A reader that fetches items with a filter, and items of every kind.
    /// </summary>
    public interface IReader2
    {
        event CalendarFound eventCalendarFound;
        event ContactFound eventContactFound;
        event TaskFound eventTaskFound;
        event NoteFound eventNoteFound;
        event JournalFound eventJournalFound;
        event DistributionListFound eventDistListFound;

        /// <summary>
        /// These share names with IReader's GetFolderItems, GetMail and GetMailList but take a
        /// leading GetParams, where IReader receives a GetParams only inside ScanParams for Scan.
        /// </summary>
        uint GetFolderItems(GetParams p_objGetParams, FolderID p_objFolderId);
        Mail GetMail(GetParams p_objGetParams, MailID p_objMailId);
        uint GetMailList(GetParams p_objGetParams, MailID[] p_objMailIds);
        /// <summary>
        /// The list methods take an array of ids and return a uint.
        /// </summary>
        uint GetContactList(GetParams p_objGetParams, ContactID[] p_objContactIDs);
        uint GetDistributionItemsList(GetParams p_objGetParams, DistributionListID[] p_objIds);
        uint GetCalendarList(GetParams p_objGetParams, AppointmentID[] p_objCalendarIDs);
        uint GetNoteList(GetParams p_objGetParams, NoteID[] p_objNotesIDs);
        uint GetTaskList(GetParams p_objGetParams, TaskID[] p_objTaskIDs);
        uint GetJournalList(GetParams p_objGetParams, JournalID[] p_objJournalIDs);
        /// <summary>
        /// From here each getter takes a single id and returns the item itself.
        /// </summary>
        JournalItem GetJournal(GetParams p_objGetParams, JournalID p_objJournalID);
        NoteItem GetNote(GetParams p_objGetParams, NoteID p_objNoteID);
        TaskItem GetTask(GetParams p_objGetParams, TaskID p_objTaskID);
        ContactItem GetContact(GetParams p_objGetParams, ContactID p_objContactID);
        AppointmentItem GetCalendar(GetParams p_objGetParams, AppointmentID p_objCalendarID);
        DistListItem GetDistributionList(GetParams p_objGetParams, DistributionListID p_objDistributionListID);
    }

    /// <summary>
    /// Creates the readers of one kind of source.
    /// </summary>
    public abstract class IReaderFactory2
    {
        /// <summary>
        /// Each overload takes the key string as its last argument.
        /// </summary>
        public abstract IReader CreateInstance(string p_strSourcePath, string p_strDestFolderPath, string p_strFileType, string p_strkey);
        public abstract IReader CreateInstance(string p_strSourcePath, string p_strDestFolderPath, string p_strkey);
        public abstract IReader CreateInstance(DeSerialiseParams p_objDeSerialiseParams, string p_strkey);
        /// <summary>
        /// IReader2 does not extend IReader, so through this return type only IReader2's own
        /// members are reachable.
        /// </summary>
        public abstract IReader2 CreateInstance(CreateParam p_objCreateInstanceParams, string p_strkey);
    }
}
