/*
 * Locates Exchange objects in Active Directory through LDAP searches run under admin credentials
 * supplied by the caller. GetRootDSEProperty reads one RootDSE attribute. GetExchangeServerPaths
 * uses that attribute to root a subtree search for Exchange server objects in the configuration
 * partition. The storage group and private store searches instead use an entry handed in by the
 * caller as their root. Every search passes an array of attribute=value conditions to the array
 * overload of FindDirectoryEntries, which joins them into an AND filter through CreateFilterAND
 * and CreateFilter and then runs the string overload. Each method catches its own exceptions, logs
 * them through the shared logger and returns null (or the filter '(&)') instead of throwing, so
 * callers must check results for null.
 */
using System;
using System.DirectoryServices;
using System.Security.Principal;
using System.Security.AccessControl;
using Independentsoft.Exchange;
using TORTEZA.ADExchangeManager;
using Logger;

namespace TORTEZA.ADExchangeManager
{
    public partial class CreateExchangeMailBox
    {
        #region Methods

        /// <summary>
        /// For getting the value of any property from RootDSE (For e.g. root naming context, configuration naming context etc.)
        /// </summary>
        /// <param name="AdminUserName">Needed to access active directory objects such as RootDSE and user objects.</param>
        /// <param name="AdminPassword">Needed to access active directory objects such as RootDSE and user objects.</param>
        /// <param name="DomainName">The domain name.</param>
        /// <param name="propertyName">Name of the property such as rootNamingContext, configurationNamingContext etc.</param>
        private string GetRootDSEProperty(string AdminUserName, string AdminPassword, string DomainName, string propertyName)
        {
            // Stays null when validation or the directory read fails, so null is the only failure
            // signal the caller gets.
            string propertyValue = null;

            try
            {   /// This function is parameterized because it is called any number of times with different domain
                /// controllers (which are accessed using the same credentials). It also allows to call function any number of times
                /// with different values of the required property.
                if (String.IsNullOrEmpty(DomainName))
                {
                    throw new Exception("Domain name is empty.");
                }
                else if (!DomainName.Contains("."))
                {
                    // A name with no dot, such as a bare single-label name, is rejected here. Each
                    // of these throws lands in the catch, so the caller sees null rather than an
                    // exception.
                    throw new Exception("Please provide domain extension in domain name.");
                }
                else if (String.IsNullOrEmpty(propertyName))
                {
                    throw new Exception("Property name is empty.");
                }
                // Constructing the entry and setting its path and credentials does not contact the
                // server; the bind happens when Properties is first read, so a bad credential or
                // an unreachable domain surfaces as an exception at that read.
                DirectoryEntry rootDSE = new DirectoryEntry();
                rootDSE.Path = "LDAP://" + DomainName + "/RootDSE";
                rootDSE.Username = AdminUserName;
                rootDSE.Password = AdminPassword;
                // Only the first value is returned. An absent attribute makes the [0] index throw,
                // which is logged and yields null.
                propertyValue = rootDSE.Properties[propertyName][0].ToString();
            }
            catch (Exception objException)
            {
                m_objLogFile.LogError(CLASS_NAME, "GetRootDSEProperty", "DomainName:'" + DomainName + "' PropertyName:'" + propertyName + "'", objException);
            }
            return propertyValue;
        }

        /// <summary>
        /// Gets all MSExchange servers from configurationNamingContext.
        /// </summary>
        private SearchResultCollection GetExchangeServerPaths(string AdminUserName, string AdminPassword, string DomainName)
        {
            string exchServersDirEntryPath = null;
            string[] conditions = null;
            DirectoryEntry exchServersDirectoryEntry = null;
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
                // If the RootDSE read fails, the null concatenates as an empty string and the path
                // ends at the slash with no naming context appended.
                exchServersDirEntryPath = "LDAP://" + DomainName + "/" + GetRootDSEProperty(AdminUserName, AdminPassword, DomainName, "configurationNamingContext");
                exchServersDirectoryEntry = new DirectoryEntry(exchServersDirEntryPath);
                exchServersDirectoryEntry.Username = AdminUserName;
                exchServersDirectoryEntry.Password = AdminPassword;
                // Produces the filter '(&(objectCategory=msExchExchangeServer))'. If validation
                // threw first, conditions and the entry both stay null.
                conditions = new string[1] { "objectCategory=msExchExchangeServer" };
            }
            catch (Exception objException)
            {
                m_objLogFile.LogError(CLASS_NAME, "GetExchangeServerPaths", objException);
            }
            // The search runs even after a failure above; with a null entry the string overload
            // logs the problem and returns null.
            return FindDirectoryEntries(conditions, SearchScope.Subtree, exchServersDirectoryEntry);
        }

        /// <summary>
        /// Searches the whole subtree under the given server entry, so storage groups at any depth
        /// beneath it are found. The search binds with whatever credentials the caller set on that
        /// entry.
        /// </summary>
        private SearchResultCollection RetrieveStorageGroupsForExchangeServer(DirectoryEntry ExchangeServerDirectoryEntry)
        {
            string[] conditions = null;
            try
            {
                conditions = new string[1] { "objectCategory=msExchStorageGroup" };
            }
            catch (Exception objException)
            {
                m_objLogFile.LogError(CLASS_NAME, "RetrieveStorageGroupsForExchangeServer", objException);
            }
            return FindDirectoryEntries(conditions, SearchScope.Subtree, ExchangeServerDirectoryEntry);
        }

        /// <summary>
        /// Matches private mailbox stores in the subtree of the entry passed in. The caller passes
        /// a storage group entry, so only the stores under that group come back.
        /// </summary>
        private SearchResultCollection RetrieveStoresOfExchangeServer(DirectoryEntry ExchangeStorageGroupDirEntry)
        {
            string[] conditions = null;
            try
            {
                conditions = new string[1] { "objectCategory=msExchPrivateMDB" };
            }
            catch (Exception objException)
            {
                m_objLogFile.LogError(CLASS_NAME, "RetrieveStoresOfExchangeServer", objException);
            }
            return FindDirectoryEntries(conditions, SearchScope.Subtree, ExchangeStorageGroupDirEntry);
        }

        /// <summary>
        /// Turns the conditions into a filter and hands it to the string overload. For example,
        /// {'a=1','b=2'} gives '(&amp;(a=1)(b=2))'. With null or empty conditions the filter comes
        /// back as '(&amp;)', which is not empty and so is passed on to the search.
        /// </summary>
        private SearchResultCollection FindDirectoryEntries(string[] Conditions, SearchScope Scope, DirectoryEntry FromDirectoryEntry)
        {
            string filter = null;

            try
            {
                filter = CreateFilterAND(Conditions, "");
            }
            catch (Exception objException)
            {
                m_objLogFile.LogError(CLASS_NAME, "FindDirectoryEntries", objException);
            }
            return FindDirectoryEntries(filter, Scope, FromDirectoryEntry);
        }

        /// <summary>
        /// Returns every match under FromDirectoryEntry within Scope. It logs and returns null when
        /// the filter is empty, when the root is null or when FindAll throws.
        /// </summary>
        private SearchResultCollection FindDirectoryEntries(string Filter, SearchScope Scope, DirectoryEntry FromDirectoryEntry)
        {
            DirectorySearcher objDirSearcher = new DirectorySearcher();
            SearchResultCollection objSearchResultCollection = null;
            int PageSize = 0;

            try
            {
                if (String.IsNullOrEmpty(Filter))
                {
                    throw new Exception("Filter is empty.");
                }
                else if (FromDirectoryEntry == null)
                {
                    throw new Exception("From directory entry is null.");
                }
                // The searcher binds through the root entry, which is why callers set Username and
                // Password on that entry before searching.
                objDirSearcher.SearchRoot = FromDirectoryEntry;
                objDirSearcher.Filter = Filter;
                objDirSearcher.SearchScope = Scope;

                if (PageSize > 0)
                {
                    objDirSearcher.PageSize = PageSize;
                }
                objSearchResultCollection = objDirSearcher.FindAll();
            }
            catch (Exception objException)
            {
                m_objLogFile.LogError(CLASS_NAME, "FindDirectoryEntries", objException);
            }
            return objSearchResultCollection;
        }

        /// <summary>
        /// Wraps the joined conditions in an AND clause. If CreateFilter fails it returns null,
        /// which concatenates as empty and yields '(&amp;)'.
        /// </summary>
        private string CreateFilterAND(string[] Conditions, string StringPreFilter)
        {
            string filter = "(&";
            try
            {
                filter = filter + CreateFilter(Conditions, StringPreFilter);
                filter = filter + ")";
            }
            catch (Exception objException)
            {
                m_objLogFile.LogError(CLASS_NAME, "CreateFilterAND", objException);
            }
            return filter;
        }

        /// <summary>
        /// Wraps each condition in parentheses and appends StringPreFilter verbatim after them, so
        /// {'objectCategory=x'} with '' becomes '(objectCategory=x)'. Conditions are not escaped,
        /// so callers must pass well-formed filter text. A null or empty array is logged and gives
        /// null.
        /// </summary>
        private string CreateFilter(string[] Conditions, string StringPreFilter)
        {
            string Filter = null;
            try
            {
                if (Conditions != null && Conditions.Length > 0)
                {
                    foreach (string Condition in Conditions)
                    {
                        // Filter starts as null, and concatenating null with a string treats it as
                        // empty, so the first condition needs no special case.
                        Filter = Filter + "(" + Condition + ")";
                    }

                    Filter += StringPreFilter;
                }
                else
                {
                    throw new Exception("condition is empty.");
                }
            }
            catch (Exception objException)
            {
                m_objLogFile.LogError(CLASS_NAME, "CreateFilter", objException);
            }
            return Filter;
        }
        #endregion
    }
}
