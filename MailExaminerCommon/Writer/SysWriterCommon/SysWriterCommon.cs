namespace TORTEZA.Writer.SysWriterCommon
{
    using System.Net;
    using TORTEZA.SysMessagingItems;

    public delegate void ExportStatus(ItemInfo p_objItemInfo);
    public delegate void ExportDriveFull();

    /// <summary>
    /// Overwrite or append to an existing destination file.
    /// </summary>
    public enum Mode { Overwrite, Append }

    public enum ItemType { MessageItem }

    /// <summary>
    /// How a writer is created: p_strPath is a file path in the destination folder.
    /// </summary>
    public class CreateWriterParams
    {
        public string p_strPath;
        public Mode objMode;
        public long SizeLimit;
        public bool IsHtml, UseMboxWriterForThunderbird;
    }

    /// <summary>
    /// One item handed to a writer.
    /// </summary>
    public class CreateParams
    {
        public GenericMessageItem objGenericMsgItem;
    }

    /// <summary>
    /// The item an export event reports.
    /// </summary>
    public class ItemInfo
    {
        public string FolderPath, ReaderID, Subject;
        public ItemType Type;
    }

    public enum ExchangeVer { Exchange_Server_2013, Exchange_Server_2010, Exchange_Server_2007, Exchange_Server_2003 }

    /// <summary>
    /// A user to look up in Active Directory / Exchange, with the admin account and the servers to ask.
    /// </summary>
    public class ExchangeUserCredentials
    {
        public string SamAccountName, UserSMTPAdd, ExchangeServerIP, ExchangeActDirIP;
        public NetworkCredential UserAdmin;
        public ExchangeVer ExchangeVersion;
    }

    /// <summary>
    /// An Active Directory user to create, with its mailbox.
    /// </summary>
    public class CreateExchUserAndMailbox : ExchangeUserCredentials
    {
        public User UserObj;
    }

    /// <summary>
    /// An Active Directory user: OUPath is the DN of its organisational unit.
    /// </summary>
    public class User
    {
        public string SamAccountName, OUPath, FirstName, LastName, domainName, passWord;
    }
}
