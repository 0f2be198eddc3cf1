// Stands in for Independentsoft.Exchange and Independentsoft.Exchange.Autodiscover (a commercial client of
// Exchange Web Services and Autodiscover), which the Active Directory library (ADOperations) and the
// wizard's ExchangeUsrCntrl call. There is no Exchange server or Office 365 here: the services are
// built as the code asks, and each call that would reach one fails as an unreachable service does
// (WebException, ConnectFailure). Only the members the code calls; no type named User (the model has one).
namespace Independentsoft.Exchange
{
    using System.Net;

    /// <summary>The Exchange versions a request may name.</summary>
    public enum RequestServerVersion { Exchange2007, Exchange2010, Exchange2013 }

    /// <summary>The well-known folders of a mailbox.</summary>
    public enum StandardFolder { Inbox, MsgFolderRoot }

    /// <summary>How deep a folder search goes.</summary>
    public enum FolderQueryTraversal { Shallow }

    /// <summary>The mailbox a service call acts for (impersonation), by its SMTP address.</summary>
    public class Identity
    {
        public Identity(string p_strSmtpAddress)
        {
        }
    }

    /// <summary>The answer of a folder search.</summary>
    public class FindFolderResponse
    {
    }

    /// <summary>
    /// An Exchange Web Services endpoint reached with a user's credentials.
    /// </summary>
    public class Service
    {
        private string m_strUrl;

        /// <summary>Builds the service; nothing is sent until a call is made.</summary>
        public Service(string p_strUrl, NetworkCredential p_objCredential)
        {
            m_strUrl = p_strUrl;
        }

        /// <summary>The mailbox the calls act for</summary>
        public Identity ExchangeImpersonation { get; set; }

        /// <summary>The Exchange version the requests name</summary>
        public RequestServerVersion RequestServerVersion { get; set; }

        /// <summary>Searches the folders under a well-known folder: no Exchange service can be reached here.</summary>
        public FindFolderResponse FindFolder(StandardFolder p_enumFolder)
        {
            throw Unreachable(m_strUrl);
        }

        /// <summary>Searches the folders under a well-known folder: no Exchange service can be reached here.</summary>
        public FindFolderResponse FindFolder(StandardFolder p_enumFolder, FolderQueryTraversal p_enumTraversal)
        {
            throw Unreachable(m_strUrl);
        }

        /// <summary>The error of a call to a service that cannot be reached.</summary>
        internal static WebException Unreachable(string p_strUrl)
        {
            return new WebException("Unable to connect to the remote server " + p_strUrl + ": there is no Exchange / Office 365 service here.", WebExceptionStatus.ConnectFailure);
        }
    }
}

namespace Independentsoft.Exchange.Autodiscover
{
    using System.Collections.Generic;
    using System.Net;

    /// <summary>The settings Autodiscover can tell about a user.</summary>
    public enum UserSettingName { InternalEwsUrl }

    /// <summary>One setting of a user.</summary>
    public class UserSetting
    {
    }

    /// <summary>A user's settings by name; a setting not given is null.</summary>
    public class UserSettingCollection
    {
        private Dictionary<UserSettingName, UserSetting> m_dictSettings = new Dictionary<UserSettingName, UserSetting>();

        public UserSetting this[UserSettingName p_enumName]
        {
            get
            {
                UserSetting objSetting;
                m_dictSettings.TryGetValue(p_enumName, out objSetting);
                return objSetting;
            }
        }
    }

    /// <summary>The settings found for one user.</summary>
    public class UserResponse
    {
        public UserSettingCollection UserSettings { get; } = new UserSettingCollection();
    }

    /// <summary>The answer of a user settings request: one response per user asked.</summary>
    public class GetUserSettingsResponse
    {
        public IList<UserResponse> UserResponses { get; } = new List<UserResponse>();
    }

    /// <summary>
    /// An Autodiscover endpoint reached with a user's credentials.
    /// </summary>
    public class AutodiscoverService
    {
        private string m_strUrl;

        /// <summary>Builds the service; nothing is sent until a call is made.</summary>
        public AutodiscoverService(string p_strUrl, NetworkCredential p_objCredential)
        {
            m_strUrl = p_strUrl;
        }

        /// <summary>Asks for a user's settings: no Autodiscover service can be reached here.</summary>
        public GetUserSettingsResponse GetUserSettings(string p_strEmailAddress, IList<UserSettingName> p_listNames)
        {
            throw Independentsoft.Exchange.Service.Unreachable(m_strUrl);
        }
    }
}
