namespace TORTEZA.SysMessagingItems
{
    using System;
    using System.Collections;
    using System.Collections.Generic;

    /// <summary>
    /// Identifies a mailbox of one reader.
    /// </summary>
    [Serializable]
    public class MailboxID
    {
        public string m_strReaderID;
        public string m_strMailboxID;

        public MailboxID(string p_strReaderID, string p_strMailboxID)
        {
            m_strReaderID = p_strReaderID;
            m_strMailboxID = p_strMailboxID;
        }
    }

    /// <summary>
    /// A mailbox found by a reader.
    /// </summary>
    [Serializable]
    public class Mailbox
    {
        public MailboxID m_objMailboxID;
        public string m_strMailboxName;

        public Mailbox(MailboxID p_objMailboxID, string p_strMailboxName)
        {
            m_objMailboxID = p_objMailboxID;
            m_strMailboxName = p_strMailboxName;
        }
    }

    /// <summary>
    /// Identifies a folder of a mailbox; its unique id is "reader|mailbox|folder".
    /// </summary>
    [Serializable]
    public class FolderID
    {
        public string m_strFolderID;
        public MailboxID m_objMailboxId;

        public FolderID(string p_strReaderID, string p_strMailboxID, string p_strFolderID)
        {
            m_objMailboxId = new MailboxID(p_strReaderID, p_strMailboxID);
            m_strFolderID = p_strFolderID;
        }

        /// <summary>
        /// Returns the id of the folder that is unique over readers and mailboxes.
        /// </summary>
        public string GetUniqueFolderID()
        {
            return m_objMailboxId.m_strReaderID + "|" + m_objMailboxId.m_strMailboxID + "|" + m_strFolderID;
        }

        /// <summary>
        /// Makes the folder id back from its unique id (GetUniqueFolderID).
        /// </summary>
        public static FolderID GetFolderObject(string p_strUniqueFolderID)
        {
            string[] l_arrParts = p_strUniqueFolderID.Split(new char[] { '|' }, 3);
            return new FolderID(l_arrParts[0], l_arrParts[1], l_arrParts[2]);
        }
    }

    /// <summary>
    /// A folder id that names a directory on disk (the "Folder Explorer" view).
    /// </summary>
    [Serializable]
    public class MessageId : FolderID
    {
        public string m_strFolderPath;

        public MessageId(string p_strReaderID, string p_strMailboxID, string p_strFolderID)
            : base(p_strReaderID, p_strMailboxID, p_strFolderID)
        {
        }
    }

    /// <summary>
    /// Identifies an item of a folder.
    /// </summary>
    public class GenericItemID
    {
        public string m_strGenericID;
        public FolderID m_objFolderID;
    }

    /// <summary>
    /// Identifies a mail; its unique id is "reader|mailbox|folder|mail".
    /// </summary>
    public class MailID : GenericItemID
    {
        public MailID()
        {
        }

        public MailID(string p_strReaderID, string p_strMailboxID, string p_strFolderID, string p_strMailID)
        {
            m_objFolderID = new FolderID(p_strReaderID, p_strMailboxID, p_strFolderID);
            m_strGenericID = p_strMailID;
        }

        /// <summary>
        /// The id of the mail within its folder (the item's generic id).
        /// </summary>
        public string m_strMailID
        {
            get { return m_strGenericID; }
            set { m_strGenericID = value; }
        }

        /// <summary>
        /// Returns the id of the mail that is unique over readers, mailboxes and folders.
        /// </summary>
        public string GetUniqueID()
        {
            return m_objFolderID.GetUniqueFolderID() + "|" + m_strGenericID;
        }

        /// <summary>
        /// Makes the mail id back from its unique id (GetUniqueID).
        /// </summary>
        public static MailID GetMailIDObject(string p_strUniqueID)
        {
            string[] l_arrParts = p_strUniqueID.Split(new char[] { '|' }, 4);
            return new MailID(l_arrParts[0], l_arrParts[1], l_arrParts[2], l_arrParts[3]);
        }
    }

    public class ContactID : GenericItemID { }
    public class DistributionListID : GenericItemID { }
    public class AppointmentID : GenericItemID { }
    public class NoteID : GenericItemID { }
    public class TaskID : GenericItemID { }
    public class JournalID : GenericItemID { }

    /// <summary>
    /// Identifies an attachment of an item.
    /// </summary>
    public class AttachmentID
    {
        public string m_strAttachmentID;
        public IPMClassType m_objItemType;
        public GenericItemID m_objItemID;

        public AttachmentID()
        {
        }

        public AttachmentID(string p_strReaderID, string p_strMailboxID, string p_strFolderID, string p_strMailID, string p_strAttachmentID)
        {
            m_objItemID = new MailID(p_strReaderID, p_strMailboxID, p_strFolderID, p_strMailID);
            m_strAttachmentID = p_strAttachmentID;
        }
    }

    /// <summary>
    /// A folder found by a reader.
    /// </summary>
    [Serializable]
    public class Folder
    {
        public FolderID m_objFolderID;
        public string m_strMailboxName;
        public string m_strParentFolderID;
        public string m_strFolderName;
        public string m_folderPath;
        public FolderType m_FolderType;

        public Folder(FolderID p_objFolderID, string p_strMailboxName, string p_strParentFolderID, string p_strFolderName)
        {
            m_objFolderID = p_objFolderID;
            m_strMailboxName = p_strMailboxName;
            m_strParentFolderID = p_strParentFolderID;
            m_strFolderName = p_strFolderName;
        }
    }

    /// <summary>
    /// Base of every item a reader finds and a writer writes.
    /// </summary>
    public class GenericMessageItem
    {
        public IPMClassType m_objIPMClassType;
        public string Subject;
        public ArrayList Attachments;

        /// <summary>
        /// The item holds managed data only: nothing to release.
        /// </summary>
        public void Dispose()
        {
        }
    }

    /// <summary>
    /// A mail message.
    /// </summary>
    public class Mail : GenericMessageItem
    {
        public MailID m_objMailID;
        public AttachmentID Attachment_ID;
        public string m_strEMLFilePath, m_strFolderPath, AbsoluteFilePath, SourceFilePath, FolderPath, EmbededFileName, MD5;
        public string ConversationTopic, Body, HTMLBody, RTFBody, BodyPrefix, To, CC, BCC, ReplyTo;
        public string SenderEmailAddress, SenderName, SenderEmailType, InternetMessageID, TransportMessageHeader, XMailer;
        public int AttachmentCount, BodyFormat, Importance, Size;
        public int InternetCodepage = -1;
        public byte[] ByteArrHtmlBody;
        public DateTime CreationTime, SentOn, ReceivedDateTime, LastModificationTime;
        public Dictionary<string, ArrayList> m_dictInternetHeaderProps;

        /// <summary>
        /// The same id as m_objMailID.
        /// </summary>
        public MailID m_objMail_ID
        {
            get { return m_objMailID; }
            set { m_objMailID = value; }
        }
    }

    /// <summary>
    /// An attachment of an item; an attached mail is held in EmbeddedMessage.
    /// </summary>
    public class Attachment
    {
        public AttachmentID Attachment_ID;
        public int AttachmentNo, FileSize;
        public byte[] AsArray;
        public string Attachment_Path, ContentID, DisplayName, Extension, FileName, FileNameLong;
        public object EmbeddedMessage;
        public bool Hidden, IsEmbeded;
        public DateTime CreationTime;
    }

    /// <summary>
    /// A calendar item; RecurrenceState is the hex-encoded MS-OXOCAL recurrence blob.
    /// </summary>
    public class AppointmentItem : GenericMessageItem
    {
        public string ICSPath, TimeZone, StartTimeZone, EndTimeZone, StartTimeZoneOffset, EndTimeZoneOffset;
        public string RecurrenceState, RecurrenceString;
        public DateTime Start, End, ReceivedTime, SentOn, ClipStart, ClipEnd;
        public int Duration, RecurrenceType;
        public bool IsRecurring;
        public Recurrence RecurrenceObject;
    }

    /// <summary>
    /// A task; RecurrenceState is the hex-encoded MS-OXOCAL recurrence blob.
    /// </summary>
    public class TaskItem : GenericMessageItem
    {
        public DateTime ReceivedTime, SentOn, DueDate, EndDate;
        public string RecurrenceState;
        public int RecurrenceType;
        public Recurrence ObjectRecurrence;
    }

    public class ContactItem : GenericMessageItem { }
    public class NoteItem : GenericMessageItem { }
    public class JournalItem : GenericMessageItem { }
    public class DistListItem : GenericMessageItem { }

    /// <summary>
    /// The recurrence of an appointment or a task, with the pattern that applies.
    /// </summary>
    public class Recurrence
    {
        public int Duration;
        public string RecurreneType;
        public DateTime RecurrenceStartDate, RecurrenceEndDate;
        public RecType RecurrencePattern;
        public Daily DailyRecurrence;
        public Weekly WeeklyRecurrence;
        public Monthly MonthlyRecurrence;
        public Yearly YearlyRecurrence;
    }

    /// <summary>
    /// What every recurrence pattern holds: its interval and how it ends.
    /// </summary>
    public class RecurrenceRange
    {
        public int Interval, Occurrence;
        public bool NoEndDate, EndAfter, EndBy, RegenerateNewTask;
    }

    public class Daily : RecurrenceRange
    {
        public int WeekDaysInNumber;
        public bool EveryWeekDay;
    }

    public class Weekly : RecurrenceRange
    {
        public int WeekDaysInNumber;
        /// <summary>Days as ';'-separated bit indices, 0 = Sunday.</summary>
        public string WeekDays;
    }

    public class Monthly : RecurrenceRange
    {
        public RecSubType RecSubType;
        public string DayOfMonth, Week_Day, RepeatforUnit;
        public int Week, WeekDaysInNumber;
    }

    public class Yearly : RecurrenceRange
    {
        public RecSubType RecSubType;
        public string DayOfMonth, RepeatforUnit;
        public Months MonthOfYearEnum;
        public Weeks WeekEnum;
        public WeekDays WeekDaysEnum;
    }

    public enum IPMClassType { Standard, IPM_NOTE, EML }

    public enum FolderType { RootMailBoxDirNode }

    /// <summary>
    /// Recurrence types, valued as PidLidRecurrenceType.
    /// </summary>
    public enum RecType { Daily = 1, Weekly = 2, Monthly = 3, Yearly = 4 }

    public enum RecSubType { DayOfMonth = 0, WeekDay = 1 }

    public enum WeekDays { Sunday, Monday, Tuesday, Wednesday, Thursday, Friday, Saturday, Week_Days, Weekend_Days, Day }

    public enum Weeks { First, Second, Third, Fourth, Last }

    public enum Months { January = 1, February, March, April, May, June, July, August, September, October, November, December }
}
