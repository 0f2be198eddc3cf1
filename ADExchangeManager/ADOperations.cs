/*
 * Queries and updates Active Directory through System.DirectoryServices, and checks Exchange
 * Online logins through the Independentsoft Exchange and Autodiscover client. Most lookups first
 * read the default naming context from a serverless rootDSE bind and search there. They then fall
 * back to an explicit server with admin credentials, taken either from arguments or from the
 * appSettings keys Administrator, AdminPassword and ActiveDirectory. Users are matched either by
 * LDAP filters built with EscapeLdapFilterValue or by scanning every returned user, where a
 * proxyAddresses entry beginning with upper-case "SMTP:" gives the address. AddUser calls
 * SetUserPassword, which calls the three-argument SearchUser. Most failures are caught and many
 * are logged through the shared static logger, so callers get null, empty or false instead of
 * exceptions.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Text;
using System.DirectoryServices;
using Logger;
using System.Configuration;
using TORTEZA.Writer.SysWriterCommon;
using Independentsoft.Exchange;
using Independentsoft.Exchange.Autodiscover;

namespace TORTEZA.ADExchangeManager
{
    /// <summary>
    /// One instance holds its own user cache and OU event subscribers, while the logger is shared
    /// by every instance, so separate instances do not see each other's cached users.
    /// </summary>
    public class ADOperations
    {
        /// <summary>
        /// Handler shape for eGetOU. The argument is typed object, so subscribers must cast it to
        /// the DirectoryEntry that getOU passes.
        /// </summary>
        public delegate void OUFound(object p_obj);
        /// <summary>
        /// Raised synchronously by getOU once for each organizational unit it finds. With no
        /// subscriber, getOU still runs the search but reports nothing.
        /// </summary>
        public event OUFound eGetOU;

        /// <summary>
        /// Static and created once by the static constructor, so all instances and threads write to
        /// the same logger. Informational messages also go through LogError.
        /// </summary>
        public static ExceptionLogger m_objLogFile;
        /// <summary>
        /// Written by the three-argument SearchUser just before its search, and read only there.
        /// Because it is an instance field, concurrent calls on one instance overwrite each other's
        /// filter.
        /// </summary>
        string searchFilter = null;
        /// <summary>
        /// Cache filled by the reference-based SearchUser, keyed by userPrincipalName or primary
        /// SMTP address, with the directory "name" attribute as the value. Entries are only ever
        /// added, so it grows for the life of the instance.
        /// </summary>
        private Dictionary<string, string> m_dictUsersInAd = null;

        /// <summary>
        /// Gives each new instance an empty user cache, so the ContainsKey and Add calls in
        /// SearchUser never meet a null dictionary.
        /// </summary>
        public ADOperations()
        {
            if (m_dictUsersInAd == null)
                m_dictUsersInAd = new Dictionary<string, string>();
        }

        /// <summary>
        /// Runs once before first use of the type, so m_objLogFile exists before any instance or
        /// static path logs.
        /// </summary>
        static ADOperations()
        {
            m_objLogFile = new ExceptionLogger("");
        }

        /// <summary>
        /// Makes user input safe to splice into an LDAP filter by replacing each filter
        /// metacharacter with a backslash and its two-digit hex code. For example "ab(c)*" becomes
        /// "ab\28c\29\2a". Null and empty input come back unchanged. Every other character,
        /// non-ASCII included, passes through as is.
        /// </summary>
        private static string EscapeLdapFilterValue(string p_value)
        {
            if (string.IsNullOrEmpty(p_value))
                return p_value;

            StringBuilder escaped = new StringBuilder();
            foreach (char c in p_value)
            {
                switch (c)
                {
                    // The backslash must be encoded too, or an input backslash would be read as
                    // the start of an escape sequence.
                    case '\\': escaped.Append("\\5c"); break;
                    case '*': escaped.Append("\\2a"); break;
                    case '(': escaped.Append("\\28"); break;
                    case ')': escaped.Append("\\29"); break;
                    case '\0': escaped.Append("\\00"); break;
                    default: escaped.Append(c); break;
                }
            }
            return escaped.ToString();
        }

        /// <summary>
        /// Finds one person-category user by sAMAccountName under the domain of the rootDSE bind,
        /// and returns its DirectoryEntry. It returns null when the name is empty, when nothing
        /// matches or when any step throws, with the error logged. The rootDSE and container
        /// entries are closed in finally, but the returned entry stays open and the caller owns it.
        /// SetUserPassword closes it, and AuthenticateAdmin reads its Parent.
        /// </summary>
        public DirectoryEntry SearchUser(string SamAccountName, string AdminUserName, string AdminPassword)
        {
            DirectoryEntry userEntry = null;
            DirectoryEntry rootDSE = null;
            DirectoryEntry Conainer = null;
            try
            {
                // The thrown exception goes straight to the catch below, so an empty name ends in
                // a logged message and a null return.
                if (string.IsNullOrEmpty(SamAccountName))
                {
                    throw new Exception("SamAccountName is null.");
                }

                if (!(string.IsNullOrEmpty(SamAccountName)))
                {
                    // -----Complex Query-------------
                    searchFilter = "(&(&(objectclass=user)(objectCategory=Person))(|(samaccountname=" + EscapeLdapFilterValue(SamAccountName) + ")))";
                    // Serverless bind: the domain comes from the machine or logon context.
                    // Username and Password are set on the next lines, before Properties makes the
                    // first real bind.
                    rootDSE = new DirectoryEntry("LDAP://rootDSE");
                    rootDSE.Username = AdminUserName;
                    rootDSE.Password = AdminPassword;
                    if (rootDSE != null)
                    {
                        if (rootDSE.Properties["defaultNamingContext"].Value != null)
                        {
                            Conainer = new DirectoryEntry("LDAP://" + rootDSE.Properties["defaultNamingContext"].Value, AdminUserName, AdminPassword);
                            if (Conainer != null)
                            {
                                DirectorySearcher search = new DirectorySearcher(Conainer);
                                if (search != null)
                                {
                                    search.Filter = searchFilter;
                                    // When no user matches, FindOne gives null. The
                                    // GetDirectoryEntry call on it then throws, the catch logs the
                                    // error and the method returns null.
                                    SearchResult result = search.FindOne();
                                    userEntry = result.GetDirectoryEntry();
                                }
                            }

                        }
                    }
                }
            }
            catch (Exception Ex)
            {
                m_objLogFile.LogError("ADOperations", "SearchUser", Ex.Message);
                m_objLogFile.LogError("ADOperations", "SearchUser", Ex.StackTrace);
            }
            finally
            {
                if (Conainer != null)
                {
                    Conainer.Close();
                    Conainer = null;
                }
                if (rootDSE != null)
                {
                    rootDSE.Close();
                    rootDSE = null;
                }

            }
            return userEntry;
        }

        /// <summary>
        /// Reports whether a user with the given sAMAccountName has a primary SMTP proxy address in
        /// the directory at p_ServerName. The admin account is bound by its SMTP address: a name
        /// that already contains "@" is used as is, and otherwise getUserSMTPAddress looks up the
        /// admin's own address first, using the plain admin name.
        /// </summary>
        public bool SearchUser(string p_samAccountName, string p_AdminName, string p_AdminPass, string p_ServerName)
        {
            bool f_UserFoundInAD = false;
            string f_AdminName = null;
            if (p_AdminName.Contains("@"))
                f_AdminName = p_AdminName;
            else
                f_AdminName = getUserSMTPAddress(null, p_AdminName, p_AdminPass, p_ServerName);
            m_objLogFile.LogError("ADOperations", "SearchUser", "Admin SMTP  1 : " + f_AdminName);

            try
            {
                string f_pathName = string.Format("LDAP://{0}", p_ServerName);
                DirectoryEntry entry = new DirectoryEntry(f_pathName, f_AdminName, p_AdminPass);

                // Returns every user object. The match on sAMAccountName happens client-side in
                // getSMTPAddress, so the whole user set is enumerated each call.
                DirectorySearcher search = new DirectorySearcher(string.Format("(&(objectCategory=*)(objectClass=user))"));
                search.SearchRoot = entry;
                search.SearchScope = System.DirectoryServices.SearchScope.Subtree;

                // Null or empty means the account is missing, has no upper-case "SMTP:" entry, or
                // the scan hit an exception. getSMTPAddress swallows exceptions, so all three
                // cases look the same here.
                string f_UserSMTPAdd = getSMTPAddress(search, p_samAccountName);
                if (!string.IsNullOrEmpty(f_UserSMTPAdd))
                {
                    m_objLogFile.LogError("ADOperations", "SearchUser", "User's SMTP is : " + f_UserSMTPAdd);
                    return f_UserFoundInAD = true;
                }
                else
                    f_UserFoundInAD = false;


            }
            catch (Exception Ex)
            {
                m_objLogFile.LogError("ADOperations", "SearchUser", Ex.Message);
                m_objLogFile.LogError("ADOperations", "SearchUser", Ex.StackTrace);
            }

            return f_UserFoundInAD;
        }

        public bool SearchUser(ref ExchangeUserCredentials p_objExchangeUserCredentials , bool p_bSearchInSubDomain)
        {
            bool bSearchSuccess = false;
            string strPrefix = "";
            string f_sAMAccountName = p_objExchangeUserCredentials.SamAccountName;

            string f_AdminName = p_objExchangeUserCredentials.UserAdmin.UserName;
            string f_AdminPassword = p_objExchangeUserCredentials.UserAdmin.Password;
            string f_ServerName = p_objExchangeUserCredentials.ExchangeActDirIP;
            // Cleared first, so an address from an earlier call never survives into this result.
            // Callers read UserSMTPAdd through the ref argument after the call.
            p_objExchangeUserCredentials.UserSMTPAdd = null;
            if (p_bSearchInSubDomain)
            {
                strPrefix = "GC://";

            }
            else
                strPrefix = "LDAP://";

            string f_pathName = strPrefix + f_ServerName;

            try
            {
                if (!string.IsNullOrEmpty(f_sAMAccountName))
                {
                    f_sAMAccountName = f_sAMAccountName.Trim();
                    // The trimmed name is written back, so the caller's object holds the same
                    // value that is compared below.
                    p_objExchangeUserCredentials.SamAccountName = f_sAMAccountName;
                }

                // Checks the cache against its values, which are display names, not its UPN or
                // SMTP keys. A hit skips the whole directory walk, and the method returns with
                // bSearchSuccess still false.
                if (!GetUserFromDictionary(f_sAMAccountName))
                {
                    DirectoryEntry root = new DirectoryEntry(f_pathName, f_AdminName, f_AdminPassword);
                    // The first search lists domain objects under the bind root, so that each
                    // domain can be searched separately in the loop below.
                    DirectorySearcher searchDomain = new DirectorySearcher("(&(objectCategory=Domain)(objectClass=*))");
                    searchDomain.SearchRoot = root;
                    searchDomain.SearchScope = SearchScope.Subtree;

                    SearchResultCollection resultDomainCol = searchDomain.FindAll();
                    foreach (SearchResult domainResult in resultDomainCol)
                    {
                        try
                        {
                            // Reading index 0 throws when a domain result has no dc value. The
                            // per-domain catch then logs the error and moves on to the next
                            // domain.
                            ResultPropertyValueCollection valueCollectionDomain = domainResult.Properties["dc"];
                            Console.WriteLine("Server name : " + valueCollectionDomain[0].ToString());

                            // Each domain's own path becomes the search root, with the admin
                            // credentials attached before FindAll makes the bind.
                            DirectoryEntry userEntry = new DirectoryEntry();
                            userEntry.Path = domainResult.Path;
                            userEntry.Username = f_AdminName;
                            userEntry.Password = f_AdminPassword;
                            DirectorySearcher companyDomainSearcher = new DirectorySearcher("(&(objectCategory=*)(objectClass=user))");


                            companyDomainSearcher.SearchRoot = userEntry; // Just for my purpose
                            companyDomainSearcher.SearchScope = SearchScope.Subtree;
                            // Referral chasing is off, so each user search stays inside the domain
                            // being walked rather than following referrals into other domains,
                            // which get their own pass of the outer loop.
                            companyDomainSearcher.ReferralChasing = ReferralChasingOption.None;
                            SearchResultCollection resultColl = companyDomainSearcher.FindAll();
                            foreach (var o in resultColl)
                            {
                                SearchResult sr = (SearchResult)o;
                                try
                                {
                                    ResultPropertyValueCollection valueCollection = sr.Properties["name"];
                                    ResultPropertyValueCollection upnValueCollection = sr.Properties["userprincipalname"];
                                    // Every user seen is cached, whether or not it matches, with
                                    // duplicates skipped through ContainsKey. A missing "name"
                                    // value throws here, and the inner catch logs the error and
                                    // moves to the next user.
                                    if (upnValueCollection.Count > 0)
                                        if(!m_dictUsersInAd.ContainsKey(upnValueCollection[0].ToString()))
                                        m_dictUsersInAd.Add(upnValueCollection[0].ToString(), valueCollection[0].ToString());


                                    if (upnValueCollection[0].ToString().ToLower().Trim() == f_sAMAccountName.ToLower())
                                    {
                                        ResultPropertyValueCollection mailValueCollection = sr.Properties["proxyaddresses"];
                                        // Only the upper-case "SMTP:" prefix passes, because
                                        // StartsWith is case-sensitive here, and that prefix marks
                                        // the primary address. The loop does not stop at the first
                                        // one, so if several entries qualify, the last one wins.
                                        for (int i = 0; i < mailValueCollection.Count; i++)
                                        {
                                            string temp = mailValueCollection[i].ToString();
                                            if (temp.StartsWith("SMTP:"))
                                            {
                                                if (mailValueCollection[i].ToString().Contains(":"))
                                                {
                                                    // Keeps the text after the first colon. For
                                                    // "SMTP:abc", IndexOf(":") is 4, so the start is 5
                                                    // and the length is 8 - 5 = 3, giving "abc".
                                                    p_objExchangeUserCredentials.UserSMTPAdd = mailValueCollection[i].ToString().Substring(mailValueCollection[i].ToString().IndexOf(":") + 1, mailValueCollection[i].ToString().Length - (mailValueCollection[i].ToString().IndexOf(":") + 1));
                                                }
                                            }
                                        }
                                        // A UPN match counts as success even when no primary SMTP
                                        // entry was found, in which case UserSMTPAdd stays null.
                                        bSearchSuccess = true;
                                        break;
                                    }

                                }
                                catch (Exception Ex)
                                {
                                    m_objLogFile.LogError("ADOperations", "SearchUser", Ex.Message);
                                    m_objLogFile.LogError("ADOperations", "SearchUser", Ex.StackTrace);
                                }
                            }
                            if (bSearchSuccess)
                            {
                                break;
                            }
                            // The address fallback runs only for input that looks like an email
                            // address. Any other input returns false as soon as one domain has no
                            // UPN match, without looking at the remaining domains.
                            if (!f_sAMAccountName.Contains("@"))
                                return false;
                            else
                            {
                                // Second pass over the same domain's users, this time matching the
                                // input against each primary SMTP address. This finds users whose
                                // address differs from their UPN.
                                foreach (var o in resultColl)
                                {
                                    SearchResult sr = (SearchResult)o;
                                    ResultPropertyValueCollection valueCollection = sr.Properties["name"];
                                    ResultPropertyValueCollection upnValueCollection = sr.Properties["userprincipalname"];
                                    ResultPropertyValueCollection mailValueCollection = sr.Properties["proxyaddresses"];
                                    if (mailValueCollection == null) continue; // Mono: no collection for a user without the attribute
                                    for (int i = 0; i < mailValueCollection.Count; i++)
                                    {
                                        string temp = mailValueCollection[i].ToString();
                                        if (temp.StartsWith("SMTP:"))
                                        {
                                            if (mailValueCollection[i].ToString().Contains(":"))
                                            {
                                                string smtpAddress = mailValueCollection[i].ToString();
                                                smtpAddress = smtpAddress.Substring(smtpAddress.IndexOf(":") + 1, smtpAddress.Length - smtpAddress.IndexOf(":") - 1);
                                                // A case-insensitive whole-address comparison:
                                                // "ABC@X" matches a stored "SMTP:abc@x" once the
                                                // prefix is stripped.
                                                if (f_sAMAccountName.ToLower() == smtpAddress.ToLower())
                                                {
                                                    p_objExchangeUserCredentials.UserSMTPAdd = mailValueCollection[i].ToString().Substring(mailValueCollection[i].ToString().IndexOf(":") + 1, mailValueCollection[i].ToString().Length - (mailValueCollection[i].ToString().IndexOf(":") + 1));
                                                    // The found address becomes a cache key with the
                                                    // user's name as its value, next to the UPN keys
                                                    // added in the first pass.
                                                    if (!m_dictUsersInAd.ContainsKey(p_objExchangeUserCredentials.UserSMTPAdd))
                                                    m_dictUsersInAd.Add(p_objExchangeUserCredentials.UserSMTPAdd, valueCollection[0].ToString());
                                                    bSearchSuccess = true;
                                                    break;
                                                }

                                            }
                                        }
                                    }
                                    if (bSearchSuccess)
                                    {
                                        break;
                                    }
                                }

                            }

                        }
                        catch (Exception Ex)
                        {
                            m_objLogFile.LogError("ADOperations", "SearchUser", Ex.Message);
                            m_objLogFile.LogError("ADOperations", "SearchUser", Ex.StackTrace);
                        }
                    }
                }
                
            }
            catch (Exception Ex)
            {
                m_objLogFile.LogError("ADOperations", "SearchUser", Ex.Message);
                m_objLogFile.LogError("ADOperations", "SearchUser", Ex.StackTrace);
            }
            return bSearchSuccess;
        }

        /// <summary>
        /// Returns true when any cached value equals p_UserPrincipalName exactly, case included.
        /// Because the values are "name" attributes, the argument is in effect compared with
        /// display names, not with the keys.
        /// </summary>
        private bool GetUserFromDictionary(string p_UserPrincipalName)
        {
            bool bRetVal = false;

            string strUserValue = null;
            try
            {
                if (m_dictUsersInAd != null)
                {
                    // ContainsValue already answers the question. The loop below repeats the same
                    // comparison key by key, so the result is the same either way.
                    if (m_dictUsersInAd.ContainsValue(p_UserPrincipalName))
                    {
                        foreach (var key in m_dictUsersInAd.Keys)
                        {
                            m_dictUsersInAd.TryGetValue(key, out strUserValue);
                            if (p_UserPrincipalName == strUserValue)
                            {
                                bRetVal = true;
                                break;
                            }
                        }


                    }
                }
            }
            catch (Exception eEx)
            {
                m_objLogFile.LogError("ADOperations", "GetUserFromDictionary", eEx.Message);
                m_objLogFile.LogError("ADOperations", "GetUserFromDictionary", eEx.StackTrace);
            }
            return bRetVal;
        }

        /// <summary>
        /// Checks whether a sAMAccountName exists, using the configured admin credentials and
        /// server. The first stage searches the default naming context with the process's own
        /// credentials. Only if that finds nothing does a second stage search the configured server
        /// with the admin credentials, limited to mail-enabled persons. Both stages log and swallow
        /// their errors, so the result is true only on a positive match.
        /// </summary>
        public bool SearchUser(string p_samAccountName)
        {
            bool f_UserFoundInAD = false;
            string f_domainName = string.Empty;

            string f_AdminName = ConfigurationSettings.AppSettings["Administrator"];
            string f_AdminPassword = ConfigurationSettings.AppSettings["AdminPassword"];
            string f_ServerName = ConfigurationSettings.AppSettings["ActiveDirectory"];

            string f_serviceURL = "https://";
            f_serviceURL = f_serviceURL + f_ServerName + "/ews/Exchange.asmx";

            try
            {
                System.Net.NetworkCredential nc = new System.Net.NetworkCredential(f_AdminName, f_AdminPassword);
                // Built from the configured server name and credentials. Creating the service
                // object here makes no request by itself.
                Independentsoft.Exchange.Service exchService = new Independentsoft.Exchange.Service(f_serviceURL,nc);

                DirectoryEntry rootDSE = null;
                DirectorySearcher rootDSESearch = null;
                
                try
                {
                    // No credentials are set on this bind, so it runs as the process identity,
                    // unlike the second stage, which passes the configured admin account.
                    rootDSE = new DirectoryEntry("LDAP://rootDSE");

                    if (rootDSE != null)
                    {
                        if (rootDSE.Properties["defaultNamingContext"].Value != null)
                        {
                            f_domainName = rootDSE.Properties["defaultNamingContext"].Value.ToString();
                            if (!string.IsNullOrEmpty(f_domainName))
                            {
                                rootDSE = new DirectoryEntry("LDAP://" + f_domainName);
                                if (rootDSE != null)
                                {
                                    rootDSESearch = new DirectorySearcher(rootDSE, "(&(objectClass=USER)(sAMAccountName=" + EscapeLdapFilterValue(p_samAccountName) + "))", null, SearchScope.Subtree);
                                    if (rootDSESearch != null)
                                    {
                                        try
                                        {
                                            SearchResult searchResult = rootDSESearch.FindOne();
                                            // A null result is logged, and then searchResult.Path
                                            // throws into the catch below. That leaves the flag
                                            // false, so the second stage runs.
                                            if (searchResult == null)
                                                m_objLogFile.LogError("ADOperations", "SearchUser", "Search Null");
                                            m_objLogFile.LogError("ADOperations", "SearchUser", "String5");
                                            m_objLogFile.LogError("ADOperations", "SearchUser", searchResult.Path);
                                            DirectoryEntry userEntry = searchResult.GetDirectoryEntry();
                                            if (userEntry != null)
                                                f_UserFoundInAD = true;
                                            m_objLogFile.LogError("ADOperations", "SearchUser", "String6");
                                        }
                                        catch (Exception Ex)
                                        {
                                            m_objLogFile.LogError("ADOperations", "SearchUser", Ex.Message);
                                            m_objLogFile.LogError("ADOperations", "SearchUser", Ex.StackTrace);
                                        }
                                    }
                                }
                            }

                        }
                    }
                }
                catch (Exception Ex)
                {
                    m_objLogFile.LogError("ADOperations", "SearchUser", Ex.Message);
                    m_objLogFile.LogError("ADOperations", "SearchUser", Ex.StackTrace);
                }

                try
                {
                    // Runs when the first stage found nothing or threw. The search covers the
                    // whole subtree of the configured server.
                    if (!f_UserFoundInAD)
                    {
                        // 2- SearchRoot is (LDAP://Domain), replace SearchRoot method also in under active user search
                        string f_pathName = string.Format("LDAP://{0}", f_ServerName);
                        DirectoryEntry entry = new DirectoryEntry(f_pathName, f_AdminName, f_AdminPassword);

                        // mailnickname=* keeps only mail-enabled person objects, so a user without
                        // an Exchange alias is never found in this stage.
                        DirectorySearcher search = new DirectorySearcher(string.Format("(&(mailnickname=*)(objectCategory=person))"));
                        search.SearchRoot = entry;
                        search.SearchScope = SearchScope.Subtree;

                        foreach (SearchResult result in search.FindAll())
                        {
                            ResultPropertyCollection resultProps = result.Properties;
                            ResultPropertyValueCollection valueCollection = resultProps["name"];
                            ResultPropertyValueCollection mailValueCollection = resultProps["proxyAddresses"];
                            ResultPropertyValueCollection valueColLegacyExchangeDN = resultProps["legacyExchangeDN"];
                            ResultPropertyValueCollection samValueCollection = resultProps["samaccountname"];

                            for (int i = 0; i < mailValueCollection.Count; i++)
                            {
                                string temp = mailValueCollection[i].ToString();
                                if (temp.StartsWith("SMTP:"))
                                {
                                    string samName = samValueCollection[0].ToString();
                                    // The comparison is ordinal and case-sensitive, unlike the
                                    // LDAP filter in the first stage. The loop also keeps scanning
                                    // after a match, so every result is visited.
                                    if (samName == p_samAccountName)
                                    {
                                        f_UserFoundInAD = true;
                                    }
                                }
                            }
                        }

                    }
                }
                catch (Exception Ex)
                {
                    m_objLogFile.LogError("ADOperations", "SearchUser", Ex.Message);
                    m_objLogFile.LogError("ADOperations", "SearchUser", Ex.StackTrace);
                }


                
            }
            catch (Exception Ex)
            {
                m_objLogFile.LogError("ADOperations", "SearchUser", Ex.Message);
                m_objLogFile.LogError("ADOperations", "SearchUser", Ex.StackTrace);
            }
            return f_UserFoundInAD;
        }

        /// <summary>
        /// Sets a user's password through the admin account and returns true only after the change
        /// is committed. An empty password or an unknown user is turned into an exception, which is
        /// logged, so the method returns false. The entry returned by SearchUser is closed in
        /// finally, whatever happens.
        /// </summary>
        public bool SetUserPassword(string AdminUserName, string AdminPassword, string SamAccountName, string Password)
        {
            bool res = false;
            DirectoryEntry userEntry = null;
            try
            {
                if (string.IsNullOrEmpty(Password))
                {
                    throw new Exception("Password is null.");
                }

                userEntry = SearchUser(SamAccountName, AdminUserName, AdminPassword);
                if (userEntry == null)
                {
                    throw new Exception("user '" + SamAccountName + "' not found.");
                }
                // The credentials are set again on the found entry, so the invoke below binds as
                // the admin and not with whatever the entry carried from the search.
                userEntry.Username = AdminUserName;
                userEntry.Password = AdminPassword;

                // Calls the ADSI SetPassword method on the user object. This sets the password
                // outright instead of changing it, so the old password is not needed.
                userEntry.Invoke("SetPassword", new object[] { Password });
                userEntry.CommitChanges();
                res = true;
            }
            catch (Exception Ex)
            {
                res = false;
                m_objLogFile.LogError("ADOperations", "SetUserPassword", Ex.Message);
                m_objLogFile.LogError("ADOperations", "SetUserPassword", Ex.StackTrace);
            }
            finally
            {
                if (userEntry != null)
                {
                    userEntry.Close();
                    userEntry = null;
                }
            }
            return res;
        }

        /// <summary>
        /// Creates a user object in the container at UserObj.OUPath, enables it and sets its
        /// password, and returns the password step's result. The CN, sAMAccountName and
        /// userPrincipalName all take the bare SamAccountName, while mail becomes SamAccountName +
        /// "@" + domainName. An "object already exists" failure counts as success. Any other
        /// failure returns false without logging, and newUserEntry may then hold a half-built
        /// entry.
        /// </summary>
        public bool AddUser(CreateExchUserAndMailbox p_exchUserCredentials, out DirectoryEntry newUserEntry)
        {
            bool bUserCreated = false;
            newUserEntry = null;
            string f_SamName = null;

            DirectoryEntry domentry = null;

            User objUserBK = p_exchUserCredentials.UserObj;

            try
            {
                if (objUserBK != null)
                {
                    f_SamName = objUserBK.SamAccountName;
                    if (string.IsNullOrEmpty(objUserBK.OUPath))
                    {
                        throw new Exception("OUPath Path is empty.");
                    }
                    string path = "LDAP://" + objUserBK.OUPath;
                    if (string.IsNullOrEmpty(objUserBK.FirstName))
                    {
                        throw new Exception("FirstName is null.");
                    }
                    if (string.IsNullOrEmpty(objUserBK.LastName))
                    {
                        throw new Exception("LastName is null.");
                    }


                    domentry = new DirectoryEntry(path, p_exchUserCredentials.UserAdmin.UserName, p_exchUserCredentials.UserAdmin.Password);

                    // The new entry exists only in memory until CommitChanges. The CN comes from
                    // the account name, so a second user with the same name in this container
                    // fails with "object already exists".
                    newUserEntry = domentry.Children.Add("CN=" + objUserBK.SamAccountName, "user");

                    newUserEntry.Properties["sAMAccountName"].Value = objUserBK.SamAccountName;

                    newUserEntry.Properties["sAMAccountName"].Value = objUserBK.SamAccountName;
                    newUserEntry.Properties["userPrincipalName"].Value = objUserBK.SamAccountName;
                    newUserEntry.Properties["userPrincipalName"].Value = objUserBK.SamAccountName;
                    newUserEntry.Properties["mail"].Value = f_SamName + "@" + objUserBK.domainName;

                    // The first commit creates the object, so that the userAccountControl value
                    // the directory assigns on creation can be read on the next line.
                    newUserEntry.CommitChanges();

                    //enable user
                    int val = (int)newUserEntry.Properties["userAccountControl"].Value;
                    // Only bit 0x2 is cleared and all other flags are kept. For example 514
                    // (0x202) becomes 512 (0x200).
                    newUserEntry.Properties["userAccountControl"].Value = val & ~0x2;
                    //ADS_UF_ACCOUNTDISABLE

                    newUserEntry.CommitChanges();

                    // SetUserPassword finds the new account again through the three-argument
                    // SearchUser, so the directory must already return it by sAMAccountName at
                    // this point.
                    bUserCreated = SetUserPassword(p_exchUserCredentials.UserAdmin.UserName, p_exchUserCredentials.UserAdmin.Password, objUserBK.SamAccountName, p_exchUserCredentials.UserObj.passWord);
                }
                else
                {
                    throw new Exception("User object is null");
                }
            }
            catch (Exception Ex)
            {
                // The message is upper-cased before the check, so the test does not depend on the
                // case the directory uses in its error text.
                if (Ex.Message.ToUpperInvariant().Contains("OBJECT ALREADY EXISTS"))
                {
                    bUserCreated = true;
                }
            }
            finally
            {
                if (domentry != null)
                {
                    domentry.Close();
                    domentry = null;
                }
            }

            return bUserCreated;
        }

        /// <summary>
        /// Turns the default naming context into a dotted, upper-case domain name, or returns an
        /// empty string on failure. For example "DC=corp,DC=local" splits on "DC=" into "corp," and
        /// "local", joins to "corp,.local", loses the comma to give "corp.local", and ends as
        /// "CORP.LOCAL".
        /// </summary>
        public string getDomainName()
        {
            string domainName = string.Empty;
            try
            {
                DirectoryEntry rootDSE = new DirectoryEntry("LDAP://rootDSE");
                if (rootDSE.Properties["defaultNamingContext"].Value != null)
                {
                    string defaultNamingContext = rootDSE.Properties["defaultNamingContext"].Value as string;
                    domainName = String.Join(".", defaultNamingContext.Split(new string[] { "DC=" }, StringSplitOptions.RemoveEmptyEntries)).Replace(",", string.Empty).ToUpper();
                }
            }
            catch (Exception ex)
            {
                m_objLogFile.LogError("ADOperations", "getDomainName", ex.Message);
                m_objLogFile.LogError("ADOperations", "getDomainName", ex.StackTrace);
            }
            return domainName;

        }

        /// <summary>
        /// Returns the name of a user's Exchange home server, taken from the last "CN=" part of
        /// msExchHomeServerName. It tries the default naming context through the process's own bind
        /// first. Only when that leaves the result null does it search the configured server with
        /// the admin credentials. The result may be null, empty or a server name.
        /// </summary>
        public string getExchServerName(string p_samAccountName)
        {
            string f_exchServerName = null;
            string f_domainName = null;

            string f_AdminName = ConfigurationSettings.AppSettings["Administrator"];
            string f_AdminPassword = ConfigurationSettings.AppSettings["AdminPassword"];
            string f_ServerName = ConfigurationSettings.AppSettings["ActiveDirectory"];

            try
            {
                DirectoryEntry rootDSE = new DirectoryEntry("LDAP://rootDSE");
                if (rootDSE != null)
                {
                    if (rootDSE.Properties["defaultNamingContext"].Value != null)
                    {
                        f_domainName = rootDSE.Properties["defaultNamingContext"].Value.ToString();
                        if (!string.IsNullOrEmpty(f_domainName))
                        {
                            rootDSE = new DirectoryEntry("LDAP://" + f_domainName);
                            if (rootDSE != null)
                            {
                                DirectorySearcher rootDSESearch = new DirectorySearcher(rootDSE, "(&(objectClass=USER)(sAMAccountName=" + EscapeLdapFilterValue(p_samAccountName) + "))", null, SearchScope.Subtree);
                                try
                                {
                                    var result = rootDSESearch.FindOne();
                                    // When nothing matches, result is null and this call throws,
                                    // which the catch below logs.
                                    DirectoryEntry directoryEntry = result.GetDirectoryEntry();


                                    if (directoryEntry != null)
                                    {
                                        //user found
                                        try
                                        {
                                            if (directoryEntry.Properties["msExchHomeServerName"].Value != null)
                                                f_exchServerName = directoryEntry.Properties["msExchHomeServerName"].Value.ToString();

                                            if (!string.IsNullOrEmpty(f_exchServerName))
                                                if (f_exchServerName.ToUpper().LastIndexOf("CN=") > 0)
                                                {
                                                    f_exchServerName = f_exchServerName.Substring(f_exchServerName.ToUpper().LastIndexOf("CN="));
                                                    f_exchServerName = f_exchServerName.ToUpper().Replace("CN=", "");
                                                }
                                        }
                                        catch (Exception)
                                        {

                                            // An empty string here is not null, so it also skips
                                            // the fallback search below.
                                            f_exchServerName = string.Empty;
                                        }
                                    }
                                    else
                                    {
                                        m_objLogFile.LogError("ADOperations", "getExchServerName", "Could not find the user " + p_samAccountName);
                                    }

                                }
                                catch (Exception Ex)
                                {
                                    m_objLogFile.LogError("ADOperations", "getExchServerName", Ex.Message);
                                    m_objLogFile.LogError("ADOperations", "getExchServerName", Ex.StackTrace);
                                }
                            }
                        }

                    }
                }
            }
            catch (Exception Ex)
            {
                m_objLogFile.LogError("ADOperations", "getExchServerName", Ex.Message);
                m_objLogFile.LogError("ADOperations", "getExchServerName", Ex.StackTrace);
            }

            // Only null triggers the fallback, so an empty or unparsed name from the first stage
            // is returned as it is.
            if (f_exchServerName == null)
            {
                try
                {
                    //search next user from different AD
                    string f_pathName = string.Format("LDAP://{0}", f_ServerName);
                    DirectoryEntry entry = new DirectoryEntry(f_pathName, f_AdminName, f_AdminPassword);

                    DirectorySearcher search = new DirectorySearcher(string.Format("(&(mailnickname=*)(objectCategory=person)(sAMAccountName={0}))", EscapeLdapFilterValue(p_samAccountName)));
                    search.SearchRoot = entry;
                    search.SearchScope = SearchScope.Subtree;

                    // FindOne returning null, or a user without msExchHomeServerName, throws here,
                    // and the catch logs it and leaves the value null.
                    f_exchServerName = search.FindOne().Properties["msExchHomeServerName"][0].ToString();
                    // Keeps the text after the last "CN=", so ".../cn=SRV1" gives "SRV1", already
                    // upper-cased.
                    f_exchServerName = f_exchServerName.Substring(f_exchServerName.ToUpper().LastIndexOf("CN=") + 3).ToUpper();

                }
                catch (Exception Ex)
                {
                    m_objLogFile.LogError("ADOperations", "getExchServerName", Ex.Message);
                    m_objLogFile.LogError("ADOperations", "getExchServerName", Ex.StackTrace);
                }

            }


            return f_exchServerName;

        }

        /// <summary>
        /// Returns the primary SMTP address of the user whose sAMAccountName equals f_adminName,
        /// ignoring case, by scanning every user under p_serverName. Returns null when there is no
        /// match or on any exception, which is swallowed without logging.
        /// </summary>
        public string getAdminSMTPAddress(string f_adminName, string p_adminPass, string p_serverName)
        {
            string f_adminSMTPAdd = null;
            try
            {

                string f_pathName = string.Format("LDAP://{0}", p_serverName);
                DirectoryEntry entry = new DirectoryEntry(f_pathName, f_adminName, p_adminPass);

                DirectorySearcher search = new DirectorySearcher(string.Format("(&(objectCategory=*)(objectClass=user))"));
                search.SearchRoot = entry;
                search.SearchScope = SearchScope.Subtree;

                foreach (SearchResult result in search.FindAll())
                {
                    ResultPropertyCollection resultProps = result.Properties;
                    ResultPropertyValueCollection valueCollection = resultProps["name"];
                    ResultPropertyValueCollection mailValueCollection = resultProps["proxyAddresses"];
                    ResultPropertyValueCollection valueColLegacyExchangeDN = resultProps["legacyExchangeDN"];
                    ResultPropertyValueCollection samValueCollection = resultProps["samaccountname"];

                    for (int i = 0; i < mailValueCollection.Count; i++)
                    {
                        string temp = mailValueCollection[i].ToString();
                        if (temp.StartsWith("SMTP:"))
                        {
                            string samName = samValueCollection[0].ToString().ToLower();
                            // The lower-casing above has no effect on the result, because
                            // OrdinalIgnoreCase already ignores case.
                            if (string.Equals(samName, f_adminName, StringComparison.OrdinalIgnoreCase))
                            {
                                f_adminSMTPAdd = mailValueCollection[i].ToString().Substring(mailValueCollection[i].ToString().IndexOf(":") + 1, mailValueCollection[i].ToString().Length - (mailValueCollection[i].ToString().IndexOf(":") + 1));

                                return f_adminSMTPAdd;
                            }
                        }
                    }
                }

            }
            catch (Exception)
            {

            }
            return f_adminSMTPAdd;
        }

        /// <summary>
        /// Returns true when Autodiscover, queried with the admin's address and credentials,
        /// reports an InternalEwsUrl setting for that address. No mailbox call is made, so the
        /// admin password itself is tested only as far as Autodiscover checks it. The impersonation
        /// identity set for p_samAccountName does not feed into the result.
        /// </summary>
        public bool ValidateOffice365EmailID(string p_samAccountName, string p_AdminEmailID, string p_AdminCredentials)
        {
            Service exchService = null;

            IList<UserSettingName> userSettingNameCol = new List<UserSettingName>() { Independentsoft.Exchange.Autodiscover.UserSettingName.InternalEwsUrl };


            GetUserSettingsResponse response = null;
            System.Net.NetworkCredential cred = new System.Net.NetworkCredential(p_AdminEmailID, p_AdminCredentials);

            AutodiscoverService discoveryService =
                    new AutodiscoverService("https://autodiscover-s.outlook.com/Autodiscover/Autodiscover.xml", cred);
            bool isValidID = false;
            try
            {
                response = discoveryService.GetUserSettings(p_AdminEmailID, userSettingNameCol);

                // Only the first user response is read, since exactly one address was requested.
                if (response.UserResponses.Count > 0)
                {
                    UserResponse userResponse = response.UserResponses[0];

                    var userSetting = userResponse.UserSettings[Independentsoft.Exchange.Autodiscover.UserSettingName.InternalEwsUrl];

                    if (userSetting != null)
                    {
                        exchService = new Service("https://outlook.office365.com/EWS/Exchange.asmx", cred);

                        exchService.ExchangeImpersonation = new Identity(p_samAccountName);
                        isValidID = true;
                    }
                }

            }
            catch (Exception Ex)
            {
                m_objLogFile.LogError("ADOperations", "ValidateOffice365EmailID", Ex.Message);
            }
            finally
            {
                exchService = null;
                response = null;
                cred = null;
            }
            return isValidID;

        }

        /// <summary>
        /// Same Autodiscover check as the shorter overload, followed by a real login probe. It
        /// lists the Inbox folder over EWS, optionally impersonating p_samAccountName, and returns
        /// true only if that call succeeds. A failed probe is logged under "Login Fail" and returns
        /// false.
        /// </summary>
        public bool ValidateOffice365EmailID(string p_samAccountName, string p_AdminEmailID, string p_AdminCredentials,bool f_useImpersonation)
        {
            Service exchService = null;

            IList<UserSettingName> userSettingNameCol = new List<UserSettingName>() { Independentsoft.Exchange.Autodiscover.UserSettingName.InternalEwsUrl };


            GetUserSettingsResponse response = null;
            System.Net.NetworkCredential cred = new System.Net.NetworkCredential(p_AdminEmailID, p_AdminCredentials);

            AutodiscoverService discoveryService =
                    new AutodiscoverService("https://autodiscover-s.outlook.com/Autodiscover/Autodiscover.xml", cred);
            bool isValidID = false;
            try
            {
                response = discoveryService.GetUserSettings(p_AdminEmailID, userSettingNameCol);

                if (response.UserResponses.Count > 0)
                {
                    UserResponse userResponse = response.UserResponses[0];

                    var userSetting = userResponse.UserSettings[Independentsoft.Exchange.Autodiscover.UserSettingName.InternalEwsUrl];

                    if (userSetting != null)
                    {
                        exchService = new Service("https://outlook.office365.com/EWS/Exchange.asmx", cred);
                        // With impersonation on, the probe reads the impersonated user's Inbox, so
                        // success also shows that the admin account is allowed to impersonate that
                        // user.
                        if(f_useImpersonation)
                            exchService.ExchangeImpersonation = new Identity(p_samAccountName);
                        try
                        {
                            // The response is not used; only whether the call throws matters.
                            FindFolderResponse response1 = exchService.FindFolder(StandardFolder.Inbox);
                            isValidID = true;
                        }
                        catch (Exception ex)
                        {
                            m_objLogFile.LogError("Login Fail", "ValidateOffice365EmailID", ex.Message);
                            isValidID = false;
                        }

                        
                    }
                }
            }
            catch (Exception Ex)
            {
                m_objLogFile.LogError("ADOperations", "ValidateOffice365EmailID", Ex.Message);
                isValidID = false;
            }
            finally
            {
                exchService = null;
                response = null;
                cred = null;
            }
            return isValidID;

        }

        /// <summary>
        /// Looks up the primary SMTP address of p_UserName, or of the admin itself when p_UserName
        /// is null or empty, by binding to p_ServerName with the admin credentials and scanning
        /// users in getSMTPAddress. Returns null on failure. Errors from the bind and search setup
        /// are logged, while errors inside the scan are swallowed by getSMTPAddress.
        /// </summary>
        public string getUserSMTPAddress(string p_UserName, string p_AdminName, string p_AdminPass, string p_ServerName)
        {
            string f_userSMTPAdd = null;
            string f_UserName = null;
            try
            {
                if (!string.IsNullOrEmpty(p_UserName))
                    f_UserName = p_UserName;
                else
                    f_UserName = p_AdminName;


                string f_pathName = string.Format("LDAP://{0}", p_ServerName);
                DirectoryEntry entry = new DirectoryEntry(f_pathName, p_AdminName, p_AdminPass);

                DirectorySearcher search = new DirectorySearcher(string.Format("(&(objectCategory=*)(objectClass=user))"));
                search.SearchRoot = entry;
                search.SearchScope = SearchScope.Subtree;

                m_objLogFile.LogError("ADOperations", "getUserSMTPAddress", "Finding Users with Admin Credentials");

                f_userSMTPAdd = getSMTPAddress(search, f_UserName);

                m_objLogFile.LogError("ADOperations", "getUserSMTPAddress", "User SMTP Found :" + f_userSMTPAdd);
            }
            catch (Exception Ex)
            {
                m_objLogFile.LogError("ADOperations", "getUserSMTPAddress", Ex.Message);
            }

            return f_userSMTPAdd;
        }

        /// <summary>
        /// Enumerates every result of the given searcher and returns the first upper-case "SMTP:"
        /// address of the first user whose sAMAccountName matches SamAccountName, ignoring case.
        /// Any exception, such as a result with no samaccountname value, ends the whole scan
        /// silently and returns null, even when a later user would have matched.
        /// </summary>
        private string getSMTPAddress(DirectorySearcher searcher, string SamAccountName)
        {
            string f_UserSMTPAdd = null;
            try
            {
                foreach (SearchResult result in searcher.FindAll())
                {
                    ResultPropertyCollection resultProps = result.Properties;
                    ResultPropertyValueCollection valueCollection = resultProps["name"];
                    ResultPropertyValueCollection mailValueCollection = resultProps["proxyAddresses"];
                    ResultPropertyValueCollection valueColLegacyExchangeDN = resultProps["legacyExchangeDN"];
                    ResultPropertyValueCollection samValueCollection = resultProps["samaccountname"];

                    // The third argument true makes the comparison ignore case, so "ADMIN" matches
                    // "admin".
                    if (string.Compare(SamAccountName, samValueCollection[0].ToString(), true) == 0)
                    {
                        for (int i = 0; i < mailValueCollection.Count; i++)
                        {
                            string temp = mailValueCollection[i].ToString();
                            if (temp.StartsWith("SMTP:"))
                            {

                                // Strips everything up to and including the first colon, so
                                // "SMTP:abc" returns "abc".
                                f_UserSMTPAdd = mailValueCollection[i].ToString().Substring(mailValueCollection[i].ToString().IndexOf(":") + 1, mailValueCollection[i].ToString().Length - (mailValueCollection[i].ToString().IndexOf(":") + 1));

                                m_objLogFile.LogError("ADOperations", "getSMTPAddress", "f_UserSMTPAddress :" + f_UserSMTPAdd);
                                return f_UserSMTPAdd;
                            }
                        }
                    }

                }
            }
            catch (Exception)
            {

            }
            return f_UserSMTPAdd;
        }

        /// <summary>
        /// Returns a user's address, first from the "mail" attribute found through the process's
        /// own bind to the default naming context. If that yields nothing, it scans mail-enabled
        /// persons on the configured server with the admin credentials. The fallback swallows its
        /// errors and returns null when nothing matches.
        /// </summary>
        public string getUserSMTPAddress(string p_SamAcuntName)
        {
            string f_userSMTPAdd = null;
            string f_domainName = null;

            string f_AdminName = ConfigurationSettings.AppSettings["Administrator"];
            string f_AdminPassword = ConfigurationSettings.AppSettings["AdminPassword"];
            string f_ServerName = ConfigurationSettings.AppSettings["ActiveDirectory"];

            try
            {
                DirectoryEntry rootDSE = new DirectoryEntry("LDAP://rootDSE");
                if (rootDSE != null)
                {
                    if (rootDSE.Properties["defaultNamingContext"].Value != null)
                    {
                        f_domainName = rootDSE.Properties["defaultNamingContext"].Value.ToString();
                        if (!string.IsNullOrEmpty(f_domainName))
                        {
                            rootDSE = new DirectoryEntry("LDAP://" + f_domainName);
                            if (rootDSE != null)
                            {
                                DirectorySearcher rootDSESearch = new DirectorySearcher(rootDSE, "(&(objectClass=USER)(sAMAccountName=" + EscapeLdapFilterValue(p_SamAcuntName) + "))", null, SearchScope.Subtree);

                                SearchResult result = rootDSESearch.FindOne();
                                // A missing user makes result null, and an empty mail attribute
                                // makes Value null. Either one throws into the catch below, which
                                // leaves the address null so the fallback runs.
                                DirectoryEntry directoryEntry = result.GetDirectoryEntry();
                                f_userSMTPAdd = directoryEntry.Properties["mail"].Value.ToString();
                            }
                        }
                    }
                }
            }
            catch (Exception Ex)
            {
                m_objLogFile.LogError("ADOperations", "getUserSMTPAddress", Ex.Message);
                m_objLogFile.LogError("ADOperations", "getUserSMTPAddress", Ex.StackTrace);
            }

            if (f_userSMTPAdd == null)
            {
                try
                {
                    //search next user from different AD
                    string f_pathName = string.Format("LDAP://{0}", f_ServerName);
                    DirectoryEntry entry = new DirectoryEntry(f_pathName, f_AdminName, f_AdminPassword);

                    DirectorySearcher search = new DirectorySearcher(string.Format("(&(mailnickname=*)(objectCategory=person))"));
                    search.SearchRoot = entry;
                    search.SearchScope = SearchScope.Subtree;

                    foreach (SearchResult result in search.FindAll())
                    {
                        ResultPropertyCollection resultProps = result.Properties;
                        ResultPropertyValueCollection valueCollection = resultProps["name"];
                        ResultPropertyValueCollection mailValueCollection = resultProps["proxyAddresses"];
                        ResultPropertyValueCollection valueColLegacyExchangeDN = resultProps["legacyExchangeDN"];
                        ResultPropertyValueCollection samValueCollection = resultProps["samaccountname"];

                        for (int i = 0; i < mailValueCollection.Count; i++)
                        {
                            string temp = mailValueCollection[i].ToString();
                            if (temp.StartsWith("SMTP:"))
                            {
                                string samName = samValueCollection[0].ToString();
                                // The match is case-sensitive, and the loops do not stop, so if
                                // several entries match, the last primary address found wins.
                                if (samName == p_SamAcuntName)
                                {
                                    f_userSMTPAdd = mailValueCollection[i].ToString().Substring(mailValueCollection[i].ToString().IndexOf(":") + 1, mailValueCollection[i].ToString().Length - (mailValueCollection[i].ToString().IndexOf(":") + 1));
                                }
                            }
                        }
                    }

                }
                catch (Exception)
                {

                }

            }
            return f_userSMTPAdd;
        }

        /// <summary>
        /// Walks every organizational unit under the default naming context, bound with the
        /// process's own credentials, and hands each one to eGetOU subscribers as a DirectoryEntry.
        /// Nothing is returned, and errors are only logged. An exception thrown by a subscriber
        /// ends the walk through the inner catch, and the OUs after it are not reported.
        /// </summary>
        public void getOU()
        {
            string f_domainName = null;
            DirectoryEntry rootDSE = null;
            DirectorySearcher rootDSESearch = null;

            try
            {
                rootDSE = new DirectoryEntry("LDAP://rootDSE");

                if (rootDSE != null)
                {
                    if (rootDSE.Properties["defaultNamingContext"].Value != null)
                    {
                        f_domainName = rootDSE.Properties["defaultNamingContext"].Value.ToString();
                        if (!string.IsNullOrEmpty(f_domainName))
                        {
                            rootDSE = new DirectoryEntry("LDAP://" + f_domainName);
                            if (rootDSE != null)
                            {
                                rootDSESearch = new DirectorySearcher(rootDSE, "(objectClass=organizationalUnit)", null, SearchScope.Subtree);
                                try
                                {
                                    SearchResultCollection resultSet = rootDSESearch.FindAll();
                                    foreach (SearchResult result in resultSet)
                                    {

                                        DirectoryEntry Entry = result.GetDirectoryEntry();
                                        // Checking for null before invoking avoids a
                                        // NullReferenceException when no handler is attached. The
                                        // handler runs on this thread before the next OU is read.
                                        if (eGetOU != null && Entry != null)
                                            eGetOU.Invoke(Entry);


                                    }
                                }
                                catch (Exception Ex)
                                {
                                    m_objLogFile.LogError("ADOperations", "getOU", Ex.Message);
                                    m_objLogFile.LogError("ADOperations", "getOU", Ex.StackTrace);
                                }

                            }
                        }

                    }
                }
            }
            catch (Exception Ex)
            {
                m_objLogFile.LogError("ADOperations", "getOU", Ex.Message);
                m_objLogFile.LogError("ADOperations", "getOU", Ex.StackTrace);
            }

        }



        /// <summary>
        /// Returns true when the credentials bind to DomainName and a create attempt in the admin's
        /// own container either succeeds or fails with "already exists". A failed bind returns
        /// false at once. Note that the create step really adds a "CN=" + UserName object when no
        /// object of that name exists yet in the container.
        /// </summary>
        public bool AuthenticateAdmin(string UserName, string Password, string DomainName)
        {
            bool bRetVal = false;
            try
            {
                DirectoryEntry objDireEntry;
                object obj;
                try
                {
                    objDireEntry = new DirectoryEntry("LDAP://" + DomainName,
                    UserName, Password);
                    // DirectoryEntry binds lazily, so reading NativeObject forces the bind now and
                    // turns bad credentials into an exception here.
                    obj = objDireEntry.NativeObject;

                }
                catch { return false; }
                // The admin's own sAMAccountName and credentials are used to find its entry, whose
                // Parent is the container the create is tried in. A null result makes Parent
                // throw, and that message leads to false below.
                DirectoryEntry objAdminCtrlEntry = SearchUser(UserName, UserName, Password);
                DirectoryEntry newUserEntry;

                DirectoryEntry parent = objAdminCtrlEntry.Parent;
                newUserEntry = parent.Children.Add("CN=" + UserName, "user");

                newUserEntry.CommitChanges();
                bRetVal = true;
            }
            catch (Exception Ex)
            {
                // Only an "already exists" message without "access is denied" gives true. For
                // example "The object already exists." gives true, while "Access is denied." or a
                // NullReferenceException message gives false.
                if (Ex.Message.ToUpperInvariant().Contains("ACCESS IS DENIED") || !Ex.Message.ToUpperInvariant().Contains("ALREADY EXISTS"))
                {
                    bRetVal = false;
                }
                else
                    bRetVal = true;

                m_objLogFile.LogError("ADOperations", "AuthenticateAdmin", Ex);

            }
            return bRetVal;
        }


    }
}
