/*
 * Provisions Exchange mailboxes by writing mailbox attributes straight onto an Active Directory
 * user object, and discovers which servers and mail stores can host them.
 * GetExchangeServerPathsAndMailsStorePaths walks the directory, using this class's search helpers,
 * and builds a map from each server's legacyExchangeDN to the LDAP paths of its stores. It picks
 * storage-group traversal or a back-link attribute according to the label that
 * GetExchangeServerVersionFromDirectoryEntry returns. GetShortAndFullExchServPathAndMailStorePath
 * turns that map into shorter keys, and the two lookup methods map chosen short keys back to a
 * full legacyExchangeDN and a store LDAP path, the forms that CreateMailBoxForUser reads from
 * MSExchangeServerPath and pathOfMailStore. Most errors are logged and reported as null, empty or
 * partial results instead of being thrown; the version lookup swallows its errors without logging.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.DirectoryServices;
using Logger;

namespace TORTEZA.ADExchangeManager
{
    public partial class CreateExchangeMailBox
    {
        /// <summary>
        /// Tag passed with every log entry written from both parts of this partial class.
        /// </summary>
        public const string CLASS_NAME = "CreateExchangeMailBox";
        /// <summary>
        /// Static, so all instances share one logger.
        /// </summary>
        public static ExceptionLogger m_objLogFile = new ExceptionLogger(CLASS_NAME);

        /// <summary>
        /// Creates a mailbox for the user
        /// </summary>
        public string CreateMailBoxForUser(string AdminUserName, string AdminPassword, string UserLDAPPath, string MailNickName, string MailID, string pathOfMailStore, string MSExchangeServerPath, out bool Status)
        {
            // Returns null on success and, on failure, a message naming the inputs and the cause,
            // while Status reports true or false. Status starts true and is cleared only in the
            // catch, so every failure, validation included, must throw to be reported.
            string TORTEZAResponse = null;
            Status = true;
            DirectoryEntry User = null, MailStore = null;
            try
            {
                if (String.IsNullOrEmpty(MailID))
                {
                    throw new Exception("MailID is empty.");
                }
                else if (!MailID.Contains(".") || !MailID.Contains("@"))
                {
                    throw new Exception("MailID is not proper");
                }
                else if (String.IsNullOrEmpty(UserLDAPPath))
                {
                    throw new Exception("User LDAPPath is empty.");
                }
                else if (String.IsNullOrEmpty(pathOfMailStore))
                {
                    throw new Exception("Path of mail store is empty.");
                }
                else if (String.IsNullOrEmpty(MSExchangeServerPath))
                {
                    throw new Exception("MSExchange server path is null.");
                }
                // Constructing the entry does not contact the directory, which is why the nickname
                // check can come after it; the first real bind is the sAMAccountName read.
                User = new DirectoryEntry(UserLDAPPath);
                User.Username = AdminUserName;
                User.Password = AdminPassword;

                if (String.IsNullOrEmpty(MailNickName))
                {
                    throw new Exception("Mail nickname is empty.");
                }

                // Reading the first value binds with the admin credentials. A missing
                // sAMAccountName makes the index throw, and the call fails.
                string sAMAccountName = (string)User.Properties["sAMAccountName"][0];

                // An existing msExchMailboxGuid means a mailbox is already attached, so the method
                // throws instead of overwriting it.
                if (!User.Properties.Contains("msExchMailboxGuid"))
                {
                    // displayName is filled from sAMAccountName only when it is absent or null, so
                    // an existing display name is kept.
                    if (!User.Properties.Contains("displayName"))
                    {
                        User.Properties["displayName"].Add(sAMAccountName);
                    }
                    else if (User.Properties["displayName"].Value == null)
                    {
                        User.Properties["displayName"].Value = sAMAccountName;
                    }

                    MailStore = new DirectoryEntry(pathOfMailStore);
                    MailStore.Username = AdminUserName;
                    MailStore.Password = AdminPassword;
                    // homeMDB needs the store's distinguished name, not its LDAP URL, so the DN is
                    // read from the store object, binding a second time against pathOfMailStore.
                    string storeDN = (string)MailStore.Properties["distinguishedName"][0];
                    string server = MSExchangeServerPath;
                    // The user's legacyExchangeDN is the server path up to its first lowercase
                    // 'cn=', followed by the recipients container and the account name. For
                    // example, '/o=Org/ou=Grp/cn=Configuration/cn=Servers/cn=SRV1' with account
                    // 'user1' gives '/o=Org/ou=Grp/cn=Recipients/cn=user1'. Without a lowercase
                    // 'cn=', IndexOf returns -1, Substring throws and the call fails.
                    string legacyExchDN = server.Substring(0, server.IndexOf("cn=")) + "cn=Recipients/cn=" + sAMAccountName;

                    User.Properties["homeMDB"].Value = storeDN;
                    // Assigning Value replaces the whole multi-valued list, leaving MailID as the
                    // only proxy address.
                    User.Properties["proxyAddresses"].Value = "SMTP:" + MailID;
                    User.Properties["msExchHomeServerName"].Value = server;
                    User.Properties["mailNickName"].Value = MailNickName;
                    User.Properties["legacyExchangeDN"].Value = legacyExchDN;
                    User.Properties["mail"].Value = MailID;
                    User.Properties["mDBUseDefaults"].Value = true;

                    // A fresh GUID is stored as its 16-byte array. Its presence is what the
                    // existence check looks for on later calls for the same user.
                    Guid mailBoxGUID = Guid.NewGuid();
                    User.Properties["msExchMailboxGuid"].Add(mailBoxGUID.ToByteArray());

                    // Nothing above reaches the directory until this commit, because the earlier
                    // assignments only change the entry's local property cache.
                    User.CommitChanges();
                }
                else
                {
                    throw new Exception("Mailbox already exists.");
                }
            }
            catch (Exception ObjException)
            {
                Status = false;
                m_objLogFile.LogError(CLASS_NAME, "CreateMailBoxForUser", "MailID:'" + MailID + "' UserLDAPPath:'" + UserLDAPPath + "' MSExchangeServerPath:'" + MSExchangeServerPath + "' PathOfMailStore:'" + pathOfMailStore + "'", ObjException);
                // The message repeats the inputs so the caller can tell which request failed
                // without reading the log.
                TORTEZAResponse = "Error in CreateMailBoxForUser:: MailID:'" + MailID + "' UserLDAPPath:'" + UserLDAPPath + "' MSExchangeServerPath:'" + MSExchangeServerPath + "' PathOfMailStore:'" + pathOfMailStore + "' Due To:'" + ObjException.Message + "'";
            }
            finally
            {
                // Runs on success and on failure alike, closing both entries. MailStore is still
                // null if the method failed before the store was opened.
                if (MailStore != null)
                {
                    MailStore.Close();
                    MailStore = null;
                }

                if (User != null)
                {
                    User.Close();
                    User = null;
                }
            }

            return TORTEZAResponse;
        }

        /// <summary>
        /// This function gets complete hierarchy of Mail_Store:Storage_Groups:Exchange_Server
        /// </summary>
        public Dictionary<string, ArrayList> GetExchangeServerPathsAndMailsStorePaths(string AdminUserName, string AdminPassword, string DomainName)
        {
            // Maps each Exchange server's legacyExchangeDN to the LDAP paths of its mail stores.
            // Servers are found under the configuration naming context. For each one, the store
            // list comes either from storage group and private store searches or from the
            // msExchHostServerBL values, depending on the version label. Any exception not caught
            // inside the loops ends the whole scan, and the dictionary filled so far is returned,
            // possibly empty.
            Dictionary<string, ArrayList> Store_StorageGroup_ExchServer_Path = new Dictionary<string, ArrayList>();
            string legacyExchangeDN = null;
            ArrayList StoresPathArrayList = null;
            int MailStoreCount = 0;
            try
            {
                if (String.IsNullOrEmpty(DomainName))
                {
                    throw new Exception("Domain name is empty.");
                }
                else if (!DomainName.Contains("."))
                {
                    throw new Exception("Please provide domain extension in domain name.");
                }
                SearchResultCollection serachResultColl = GetExchangeServerPaths(AdminUserName, AdminPassword, DomainName);
                // A null or empty server search is thrown into the catch, so the caller gets an
                // empty dictionary.
                if (serachResultColl != null && serachResultColl.Count > 0)
                {
                    IEnumerator Enumerator = serachResultColl.GetEnumerator();
                    while (Enumerator.MoveNext())
                    {
                        object Current = Enumerator.Current;
                        if (Current == null)
                        {
                            //Null search result object in Exchange server path search result collection.
                            m_objLogFile.LogError(CLASS_NAME, "GetExchangeServerPathsAndMailsStorePaths", "Current exchange path object is null.");
                            continue;
                        }
                        SearchResult CurrentExchangeServerPath = (SearchResult)Current;
                        DirectoryEntry CurrentExchangeServerDirectoryEntry = CurrentExchangeServerPath.GetDirectoryEntry();
                        if (CurrentExchangeServerDirectoryEntry == null)
                        {
                            //Current exchange directory entry is null.
                            m_objLogFile.LogError(CLASS_NAME, "GetExchangeServerPathsAndMailsStorePaths", "Exchange server directory entry is null.");
                            continue;
                        }
                        // Credentials are set on each entry taken from a search result, so later
                        // reads and searches rooted at that entry bind as the admin user.
                        CurrentExchangeServerDirectoryEntry.Username = AdminUserName;
                        CurrentExchangeServerDirectoryEntry.Password = AdminPassword;

                        // This DN becomes the dictionary key. Two servers with the same value
                        // would make Add throw, which ends the scan.
                        legacyExchangeDN = CurrentExchangeServerDirectoryEntry.Properties["legacyExchangeDN"].Value.ToString();

                        if (String.IsNullOrEmpty(legacyExchangeDN))
                        {
                            //Its possible that there is an mailbox that does not belong to exchange server at all.
                            m_objLogFile.LogError(CLASS_NAME, "GetExchangeServerPathsAndMailsStorePaths", "legacyExchangeDN is null for ExchangeServer:'" + CurrentExchangeServerDirectoryEntry.Path + "'");
                            continue;
                        }
                        string strExchangeServerVersion = GetExchangeServerVersionFromDirectoryEntry(CurrentExchangeServerDirectoryEntry);
                        // Any label other than the exact string compared here takes the
                        // storage-group branch, including null when the version cannot be read.
                        if (strExchangeServerVersion != "Exchange 2010")
                        {
                            //retrieve storage groups of exchange 2007 and 2003 servers

                            SearchResultCollection StorageGroupSearchResultColl = RetrieveStorageGroupsForExchangeServer(CurrentExchangeServerDirectoryEntry);
                            if (StorageGroupSearchResultColl != null && StorageGroupSearchResultColl.Count > 0)
                            {
                                IEnumerator SrGroupEnumerator = StorageGroupSearchResultColl.GetEnumerator();
                                // One list per server gathers the stores of all its storage
                                // groups, so the group level is flattened out of the result.
                                StoresPathArrayList = new ArrayList();
                                MailStoreCount = 0;
                                while (SrGroupEnumerator.MoveNext())
                                {
                                    object SrGroupCurrent = SrGroupEnumerator.Current;
                                    if (SrGroupCurrent == null)
                                    {
                                        //Null search result object in Storage group search result collection.
                                        m_objLogFile.LogError(CLASS_NAME, "GetExchangeServerPathsAndMailsStorePaths", "Current storage group object is null.");
                                        continue;
                                    }
                                    SearchResult CurrentStorageGroup = (SearchResult)SrGroupCurrent;
                                    DirectoryEntry CurrentStorageGroupDirectoryEntry = CurrentStorageGroup.GetDirectoryEntry();
                                    if (CurrentStorageGroupDirectoryEntry == null)
                                    {
                                        m_objLogFile.LogError(CLASS_NAME, "GetExchangeServerPathsAndMailsStorePaths", "Current storage group directory entry is null.");
                                        continue;
                                    }
                                    CurrentStorageGroupDirectoryEntry.Username = AdminUserName;
                                    CurrentStorageGroupDirectoryEntry.Password = AdminPassword;
                                    // The store search is rooted at the storage group entry, so
                                    // each search returns only the stores under that group.
                                    SearchResultCollection MailStoresSearchResultColl = RetrieveStoresOfExchangeServer(CurrentStorageGroupDirectoryEntry);
                                    if (MailStoresSearchResultColl != null && MailStoresSearchResultColl.Count > 0)
                                    {
                                        IEnumerator StoreEnumerator = MailStoresSearchResultColl.GetEnumerator();
                                        while (StoreEnumerator.MoveNext())
                                        {
                                            object StoreCurrent = StoreEnumerator.Current;
                                            if (StoreCurrent == null)
                                            {
                                                //Null search result object in Storage group search result collection.
                                                m_objLogFile.LogError(CLASS_NAME, "GetExchangeServerPathsAndMailsStorePaths", "Current store object is null.");
                                                continue;
                                            }
                                            SearchResult CurrentStore = (SearchResult)StoreCurrent;
                                            DirectoryEntry CurrentStoreDirectoryEntry = CurrentStore.GetDirectoryEntry();
                                            if (CurrentStoreDirectoryEntry == null)
                                            {
                                                m_objLogFile.LogError(CLASS_NAME, "GetExchangeServerPathsAndMailsStorePaths", "Current store directory entry is null.");
                                                continue;
                                            }
                                            CurrentStoreDirectoryEntry.Username = AdminUserName;
                                            CurrentStoreDirectoryEntry.Password = AdminPassword;
                                            StoresPathArrayList.Add(CurrentStoreDirectoryEntry.Path);
                                            ++MailStoreCount;
                                        }
                                    }
                                    else
                                    {
                                        m_objLogFile.LogError(CLASS_NAME, "GetExchangeServerPathsAndMailsStorePaths", "unable to retrieve mailstore path for ExchangeServer:'" + CurrentStorageGroupDirectoryEntry.Path + "'");
                                    }
                                }
                                // The server is added after all its groups are processed, even if
                                // no store was found, in which case its list is empty.
                                Store_StorageGroup_ExchServer_Path.Add(legacyExchangeDN, StoresPathArrayList);
                            }
                            else
                            {
                                m_objLogFile.LogError(CLASS_NAME, "GetExchangeServerPathsAndMailsStorePaths", "unable to get mailstore path for ExchangeServer:'" + CurrentExchangeServerDirectoryEntry.Properties["legacyExchangeDN"].Value.ToString());
                            }
                        }
                        else
                        {
                            //retrieve mail stores directly for exchange 2010
                            object MailStoreObjs = CurrentExchangeServerDirectoryEntry.Properties["msExchHostServerBL"].Value;
                            // Value is null when the attribute is absent, and the server then gets
                            // no entry. Otherwise each value is read as a distinguished name.
                            if (MailStoreObjs != null)
                            {
                                int MailStoreCounter = CurrentExchangeServerDirectoryEntry.Properties["msExchHostServerBL"].Count;
                                if (MailStoreCounter > 0)
                                {
                                    StoresPathArrayList = new ArrayList();
                                    for (int MailStoreIndexer = 0; MailStoreIndexer < MailStoreCounter; ++MailStoreIndexer)
                                    {
                                        object MailStoreObj = CurrentExchangeServerDirectoryEntry.Properties["msExchHostServerBL"][MailStoreIndexer];
                                        if (MailStoreObj != null)
                                        {
                                            string MailStoreFullPath = MailStoreObj.ToString();
                                            // Drops the first RDN to reach the parent, so
                                            // 'CN=A,CN=B,DC=x,DC=y' becomes 'CN=B,DC=x,DC=y'. With
                                            // no comma, IndexOf gives -1, the start index becomes
                                            // 0 and the whole string is kept.
                                            MailStoreFullPath = MailStoreFullPath.Substring(MailStoreFullPath.IndexOf(',') + 1);
                                            MailStoreFullPath = "LDAP://" + DomainName + "/" + MailStoreFullPath;
                                            StoresPathArrayList.Add(MailStoreFullPath);
                                        }
                                    }

                                    // Unlike the storage-group branch, the server is added only
                                    // when the attribute had at least one value.
                                    Store_StorageGroup_ExchServer_Path.Add(legacyExchangeDN, StoresPathArrayList);
                                }
                            }
                            else
                            {
                                m_objLogFile.LogError(CLASS_NAME, "GetExchangeServerPathsAndMailsStorePaths", "unable to retrieve mailstore paths for Exchange 2010:: DomainName:'" + DomainName + "' ExchangeServer:'" + CurrentExchangeServerDirectoryEntry.Path + "'");
                            }
                        }


                    }
                }
                else
                {
                    throw new Exception("unable to get exchange server paths");
                }
            }
            catch (Exception objException)
            {
                m_objLogFile.LogError(CLASS_NAME, "GetExchangeServerPathsAndMailsStorePaths", "DomainName:'" + DomainName + "'", objException);
            }
            // Returned even after a failure, so an empty dictionary can mean either no servers or
            // an error; only the log tells them apart.
            return Store_StorageGroup_ExchServer_Path;
        }

        /// <summary>
        /// This function gets Exchange Server Version from a DirectoryEntry
        /// </summary>
        public string GetExchangeServerVersionFromDirectoryEntry(DirectoryEntry ExchangeServerDirEntry)
        {
            // Maps the entry's SerialNumber text to a version label. It returns null when the
            // entry is null, the attribute is missing, the text has no '.', or no known digits
            // match. Every exception, including the one thrown for a null entry, is swallowed
            // without logging.
            string strObjVersion = null;
            try
            {
                if (ExchangeServerDirEntry != null)
                {
                    object serialNumbers = ExchangeServerDirEntry.Properties["SerialNumber"].Value;
                    if (serialNumbers != null)
                    {
                        string serNumForExchServerVer = serialNumbers.ToString();
                        // Keeps the text before the first '.', so 'V 8.3' becomes 'V 8'. A value
                        // with no '.' makes IndexOf return -1 and Substring throw, and the empty
                        // catch turns that into null.
                        serNumForExchServerVer = serNumForExchServerVer.Substring(0, serNumForExchServerVer.IndexOf('.'));
                        if (!String.IsNullOrEmpty(serNumForExchServerVer))
                        {
                            // Matching is by substring and in this order, so '14' is tried before
                            // '8' and '6'. A prefix containing both '14' and '8' gets the first
                            // label, and one containing both '8' and '6' gets the second.
                            if (serNumForExchServerVer.Contains("14"))
                            {
                                strObjVersion = "Exchange 2010";
                            }
                            else if (serNumForExchServerVer.Contains("8"))
                            {
                                strObjVersion = "Exchange 2007";
                            }
                            else if (serNumForExchServerVer.Contains("6"))
                            {
                                strObjVersion = "Exchange 2003";
                            }
                            else
                            {
                                strObjVersion = null;
                            }
                        }
                    }
                }
                else
                {
                    throw new Exception("Exchange server directory entry is null.");
                }
            }
            catch (Exception)
            {
            }
            return strObjVersion;
        }

        /// <summary>
        /// Gets the full and short exchange server path for retrieveing mail store path.
        /// </summary>
        public void GetShortAndFullExchServPathAndMailStorePath(Dictionary<string, ArrayList> ExchangeServerPathsAndMailsStorePaths, string DomainName, out Dictionary<string, string> ShortAndFullExchServerPath, out Dictionary<string, Dictionary<string, string>> ExchServFullPathAndMailStoreShortAndFullPath)
        {
            // Both outputs are created before any work, so callers always receive non-null
            // dictionaries, which are empty if the input is null. The first maps a short server
            // key to the full legacyExchangeDN. The second maps that full legacyExchangeDN to a
            // map from short store keys ('group/store') to full store paths. Failures are caught
            // per server and per store, so one bad entry skips only itself.
            ShortAndFullExchServerPath = new Dictionary<string, string>();
            ExchServFullPathAndMailStoreShortAndFullPath = new Dictionary<string, Dictionary<string, string>>();
            Dictionary<string, string> MailStoreShortPathAndFullPath = null;
            try
            {
                foreach (KeyValuePair<string, ArrayList> ServerNameAndMailStorePaths in ExchangeServerPathsAndMailsStorePaths)
                {
                    try
                    {
                        string fullExchServerPath = ServerNameAndMailStorePaths.Key;
                        string strTemp = fullExchServerPath;
                        // Trace: '/o=Org/ou=Grp/cn=Configuration/cn=Servers/cn=SRV1' loses
                        // everything up to and including '/o=', giving
                        // 'Org/ou=Grp/cn=Configuration/cn=Servers/cn=SRV1', and each '/ou=' then
                        // becomes '/'.
                        strTemp = strTemp.Substring(strTemp.IndexOf("/o=") + 3);
                        strTemp = strTemp.Replace("/ou=", "/");
                        string firstGroup = strTemp.Substring(0, strTemp.IndexOf('/'));
                        string secondGroup = strTemp.Substring(strTemp.IndexOf('/') + 1);
                        secondGroup = secondGroup.Substring(0, secondGroup.IndexOf('/'));
                        string remainingPart = strTemp.Substring(strTemp.LastIndexOf('/'));
                        // The first two segments plus the last give 'Org/Grp/cn=SRV1', and the
                        // middle containers are dropped. A value with fewer than three
                        // '/'-separated segments makes a Substring throw, and that server is
                        // skipped.
                        strTemp = firstGroup + "/" + secondGroup + remainingPart;
                        // Two servers that shorten to the same key make Add throw. The per-server
                        // catch then skips that server's stores as well, because they are
                        // processed after this point.
                        ShortAndFullExchServerPath.Add(strTemp, ServerNameAndMailStorePaths.Key);

                        ArrayList mailStorePaths = ServerNameAndMailStorePaths.Value;
                        // A server with no stores gets an entry only in the first output.
                        if (mailStorePaths.Count > 0)
                        {
                            MailStoreShortPathAndFullPath = new Dictionary<string, string>();
                            for (int MailStoreIndexer = 0; MailStoreIndexer < mailStorePaths.Count; ++MailStoreIndexer)
                            {
                                try
                                {

                                    if (mailStorePaths[MailStoreIndexer] != null)
                                    {
                                        string tempMailStorePath = Convert.ToString(mailStorePaths[MailStoreIndexer]);
                                        tempMailStorePath = tempMailStorePath.Replace("LDAP://" + DomainName + "/", "");
                                        tempMailStorePath = tempMailStorePath.Replace("CN=", "");
                                        string storageGroup = tempMailStorePath.Substring(tempMailStorePath.IndexOf(',') + 1);
                                        storageGroup = storageGroup.Substring(0, storageGroup.IndexOf(','));
                                        string mailStore = tempMailStorePath.Substring(0, tempMailStorePath.IndexOf(','));
                                        // The second and first fields give the short key
                                        // 'SG1/Store1'. A path with fewer than three
                                        // comma-separated parts throws, and only that store is
                                        // skipped; a duplicate key under the same server is
                                        // skipped the same way.
                                        string mailStoreShortPath = storageGroup + "/" + mailStore;
                                        MailStoreShortPathAndFullPath.Add(mailStoreShortPath, Convert.ToString(mailStorePaths[MailStoreIndexer]));
                                        // The same inner dictionary is re-assigned on every store.
                                        // As a result, a server appears in the second output only
                                        // once at least one of its stores has parsed.
                                        ExchServFullPathAndMailStoreShortAndFullPath[ServerNameAndMailStorePaths.Key] = MailStoreShortPathAndFullPath;
                                    }
                                }
                                catch (Exception objException)
                                {
                                    m_objLogFile.LogError(CLASS_NAME, "GetShortAndFullExchServPathAndMailStorePath", "for->ExchangeServerPathsAndMailsStorePaths", objException);
                                }
                            }
                        }
                    }
                    catch (Exception objException)
                    {
                        m_objLogFile.LogError(CLASS_NAME, "GetShortAndFullExchServPathAndMailStorePath", "foreach->ServerNameAndMailStorePaths", objException);
                    }
                }
            }
            catch (Exception objException)
            {
                m_objLogFile.LogError(CLASS_NAME, "GetShortAndFullExchServPathAndMailStorePath", objException);
            }
        }

        public string GetFullExchServerPathFromShortExchServerPath(Dictionary<string, string> ShortAndFullExchServPath, string ShortExchServerPath)
        {
            // Looks up the full legacyExchangeDN for a short key such as 'Org/Grp/cn=SRV1'. An
            // empty key, a null or empty map, or a key not in the map is logged and gives null;
            // the missing-key case comes from the indexer throwing.
            string tempFullExchServerPath = null;
            try
            {
                if (String.IsNullOrEmpty(ShortExchServerPath))
                {
                    throw new Exception("ShortExchServerPath is empty.");
                }
                else if (ShortAndFullExchServPath != null && ShortAndFullExchServPath.Count > 0)
                {
                    tempFullExchServerPath = ShortAndFullExchServPath[ShortExchServerPath];
                }
                else
                {
                    throw new Exception("ShortAndFullExchServPath is null or empty.");
                }
            }
            catch (Exception objException)
            {
                m_objLogFile.LogError(CLASS_NAME, "GetFullExchServerPathFromShortExchServerPath", objException);
            }
            return tempFullExchServerPath;
        }

        /// <summary>
        /// This function gets Full mail store path fromm shorter mail store path
        /// </summary>
        public string GetFullMailStorePathFromShortMailStorePath(Dictionary<string, Dictionary<string, string>> ExchServFullPathAndMailStoreShortAndFullPath, string ShortMailStorePath, string FullExchServerPath)
        {
            // Resolves a short store key such as 'SG1/Store1' to its full LDAP path, using the
            // inner map stored under the full server path. Empty arguments, a null or empty outer
            // map, an empty inner map or a missing store key are logged and give null.
            string fullMailStorePath = null;
            try
            {
                if (String.IsNullOrEmpty(FullExchServerPath))
                {
                    throw new Exception("FullExchServerPath is empty.");
                }
                else if (String.IsNullOrEmpty(ShortMailStorePath))
                {
                    throw new Exception("ShortMailStorePath is empty.");
                }
                else if (ExchServFullPathAndMailStoreShortAndFullPath != null && ExchServFullPathAndMailStoreShortAndFullPath.Count > 0)
                {
                    // When the server is not in the map nothing throws, so null is returned with
                    // no log entry. The return value alone does not tell this case apart from a
                    // logged failure.
                    if (ExchServFullPathAndMailStoreShortAndFullPath.ContainsKey(FullExchServerPath))
                    {
                        Dictionary<string, string> MailStoreShortPathAndFullPath = ExchServFullPathAndMailStoreShortAndFullPath[FullExchServerPath];
                        if (MailStoreShortPathAndFullPath != null && MailStoreShortPathAndFullPath.Count > 0)
                        {
                            if (MailStoreShortPathAndFullPath.ContainsKey(ShortMailStorePath))
                            {
                                fullMailStorePath = MailStoreShortPathAndFullPath[ShortMailStorePath];
                            }
                            else
                            {
                                throw new Exception("ShortMailStorePath not found in MailStoreShortPathAndFullPath.");
                            }
                        }
                        else
                        {
                            throw new Exception("MailStoreShortPathAndFullPath is null or empty.");
                        }
                    }
                }
                else
                {
                    throw new Exception("ExchServFullPathAndMailStoreShortAndFullPath is null or empty.");
                }
            }
            catch (Exception objException)
            {
                m_objLogFile.LogError(CLASS_NAME, "GetFullMailStorePathFromShortMailStorePath", "FullExchServerPath:'" + FullExchServerPath + "'ShortMailStorePath:'" + ShortMailStorePath + "'", objException);
            }
            return fullMailStorePath;
        }
    }
}
