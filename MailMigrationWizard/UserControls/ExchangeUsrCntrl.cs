/*
 * Lists the selected files in a grid with one row per file, and for each row lets the user type a
 * mailbox account name in the second column. Editing that cell starts a background directory
 * lookup for the name; the row shows a progress image until the lookup finishes, then a success or
 * failure image. The result is stored in m_objAuthorisedMailbox under the row's file name, and the
 * mailbox cell's Tag keeps an address or the typed text. Helper methods check a user in the
 * current domain, read a user's primary SMTP address over LDAP, and test Exchange Web Services
 * access by impersonating that address.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Text;
using System.Windows.Forms;
using TORTEZA.Writer.SysWriterCommon;
using log4net;
using System.Diagnostics.CodeAnalysis;
using System.Security.Cryptography;
using System.DirectoryServices;


namespace MailMigrationWizard.UserControls
{
    public partial class ExchangeUsrCntrl : UserControl
    {
        #region Declarations..

        /// <summary>
        /// Prefix for every log message, so each entry names the class before the method.
        /// </summary>
        private string CLASS_NAME = "ExchangeUsrCntrl";

        /// <summary>
        /// Static, so all instances of the control write to one logger.
        /// </summary>
        public static ILog m_objLogFile = LogManager.GetLogger("ExchangeUsrCntrl");

        /// <summary>
        /// Source of the grid rows: fillGrid reads the FileName column of each record. It is
        /// public, so a caller can replace the table and call fillGrid again.
        /// </summary>
        public DataTable m_objSelNSFDataTable = null;

        /// <summary>
        /// Template for lookups: server address, directory address, admin account and version are
        /// copied from it for each edit, and its SamAccountName is overwritten with the latest
        /// typed name. Only the two credential constructors set it.
        /// </summary>
        TORTEZA.Writer.SysWriterCommon.ExchangeUserCredentials m_objExchUsrCredentials = null;

        bool m_IsExchVersion2003 = false;

        /// <summary>
        /// Lookup result per file name: true when the directory search found the typed account. A
        /// repeat check for the same file overwrites the entry instead of adding a duplicate key.
        /// </summary>
        public Dictionary<string, bool> m_objAuthorisedMailbox= new Dictionary<string,bool>();

        /// <summary>
        /// Set only by the MainForm constructor, which points it at the same table as
        /// m_objSelNSFDataTable.
        /// </summary>
        DataTable m_dtSelectedFiles;

        MainForm m_objMainForm;

        /// <summary>
        /// Forwarded to SearchUser for each background lookup. It stays false unless the
        /// three-argument credential constructor sets it.
        /// </summary>
        bool m_bSearchUserInSubDomain;

        #endregion

        #region Constructor..

        /// <summary>
        /// Contructor
        /// </summary>
        public ExchangeUsrCntrl()
        {
            InitializeComponent();
            // Double buffering draws the control off-screen first, which cuts flicker while the
            // grid repaints.
            this.DoubleBuffered = true;
        }

        /// <summary>
        /// Constructor
        /// </summary>
        public ExchangeUsrCntrl(DataTable p_objSelNSFData, bool p_IsExchVersion2003)
        {
            InitializeComponent();
            this.DoubleBuffered = true;

            m_objSelNSFDataTable = p_objSelNSFData;

            m_IsExchVersion2003 = p_IsExchVersion2003;

            // fillGrid must run after the table is stored, because it reads m_objSelNSFDataTable.
            fillGrid();

            // An image column shows a placeholder image for null cells by default. Setting
            // NullValue to null leaves the Authentication cell blank until a lookup assigns an
            // image.
            foreach (DataGridViewColumn m in MailboxGridView.Columns)
            {
                if (m is DataGridViewImageColumn)
                    (m as DataGridViewImageColumn).DefaultCellStyle.NullValue = null;   
            }
        }

        /// <summary>
        /// Credential constructor; the cell-edit handler reads server and admin details from the
        /// credentials stored here.
        /// </summary>
        public ExchangeUsrCntrl(DataTable p_objSelNSFData, ExchangeUserCredentials p_objExchUserCredentials)
        {
            InitializeComponent();
            this.DoubleBuffered = true;

            m_objSelNSFDataTable = p_objSelNSFData;

            m_objExchUsrCredentials = p_objExchUserCredentials;

            fillGrid();

            foreach (DataGridViewColumn m in MailboxGridView.Columns)
            {
                if (m is DataGridViewImageColumn)
                    (m as DataGridViewImageColumn).DefaultCellStyle.NullValue = null;
            }
        }

        /// <summary>
        /// Same as the credential constructor, plus the flag that widens the user search to
        /// subdomains.
        /// </summary>
        public ExchangeUsrCntrl(DataTable p_objSelNSFData, ExchangeUserCredentials p_objExchUserCredentials, bool p_bSearchUserInSubDomain)
        {
            InitializeComponent();
            this.DoubleBuffered = true;

            m_bSearchUserInSubDomain = p_bSearchUserInSubDomain;

            m_objSelNSFDataTable = p_objSelNSFData;

            m_objExchUsrCredentials = p_objExchUserCredentials;

            fillGrid();

            foreach (DataGridViewColumn m in MailboxGridView.Columns)
            {
                if (m is DataGridViewImageColumn)
                    (m as DataGridViewImageColumn).DefaultCellStyle.NullValue = null;
            }
        }

        /// <summary>
        /// Stores the table in both table fields and keeps the main form. Unlike the other
        /// constructors, it does not turn on double buffering.
        /// </summary>
        public ExchangeUsrCntrl(DataTable p_dtSelectedFiles, MainForm p_objMainForm)
        {
            InitializeComponent();

            this.m_objSelNSFDataTable = this.m_dtSelectedFiles = p_dtSelectedFiles;

            this.m_objMainForm = p_objMainForm;

            fillGrid();

            foreach (DataGridViewColumn m in MailboxGridView.Columns)
            {
                if (m is DataGridViewImageColumn)
                    (m as DataGridViewImageColumn).DefaultCellStyle.NullValue = null;
            }
        }

        #endregion

        #region General Functions..

        /// <summary>
        /// To fill grid with selected NSF file data.
        /// </summary>
        public void fillGrid()
        {
            // Any failure, such as a null table or a missing FileName column, is swallowed, and
            // the grid keeps the rows added before the error.
            try
            {
                //We will clear the Datagridview to make entry in it later.
                MailboxGridView.Rows.Clear();
                foreach (DataRow dr in m_objSelNSFDataTable.Rows)
                {
                    // Each row gets the file name and an empty mailbox cell. The Authentication
                    // cell stays null and shows nothing.
                    MailboxGridView.Rows.Add(dr[Common.Strings.FileName], "");
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Replaces each LDAP filter special character with a backslash and its two-digit hex code,
        /// so a typed name cannot change the filter's structure. Example: a(b)* becomes
        /// a\28b\29\2a. A null input returns null.
        /// </summary>
        private static string EscapeLdapFilterValue(string p_Value)
        {
            if (p_Value == null)
                return null;

            StringBuilder sbEscaped = new StringBuilder();
            foreach (char c in p_Value)
            {
                switch (c)
                {
                    case '\\': sbEscaped.Append("\\5c"); break;
                    case '*': sbEscaped.Append("\\2a"); break;
                    case '(': sbEscaped.Append("\\28"); break;
                    case ')': sbEscaped.Append("\\29"); break;
                    case '\0': sbEscaped.Append("\\00"); break;
                    default: sbEscaped.Append(c); break;
                }
            }
            return sbEscaped.ToString();
        }

        #endregion

        #region Event Functions..

        /// <summary>
        /// Fires when the user leaves an edited cell. Only column 1, the Exchange Mailbox column,
        /// starts a lookup.
        /// </summary>
        private void MailboxGridView_CellEndEdit(object sender, DataGridViewCellEventArgs e)
        {
            try
            {
                if (MailboxGridView.CurrentCell.ColumnIndex == 1)
                {
                    DataGridViewRow r = MailboxGridView.Rows[MailboxGridView.CurrentCell.RowIndex];
                    // A cleared cell holds null, so ToString throws here. The catch below logs it,
                    // and no lookup starts.
                    string strUserName = r.Cells[1].Value.ToString();
                    m_objExchUsrCredentials.SamAccountName  = strUserName;

             
                    if (!string.IsNullOrEmpty(strUserName))
                    {
                        // The progress image stays until f_objBG_RunWorkerCompleted replaces it
                        // for this row.
                        MailboxGridView.Rows[MailboxGridView.CurrentCell.RowIndex].Cells["Authentication"].Value = global::MailMigrationWizard.Properties.Resources.Processing_bar;
                        BackgroundWorker objBG = new BackgroundWorker();
                        objBG.DoWork += new DoWorkEventHandler(f_objBG_DoWork);
                        objBG.RunWorkerCompleted += new RunWorkerCompletedEventHandler(f_objBG_RunWorkerCompleted);
                        // The arguments are positional: [0] the name, [1] the row index, [2] a
                        // credentials copy. f_objBG_DoWork reads indexes 1 and 2, so this order
                        // must hold.
                        List<object> objArgs = new List<object>();
                        objArgs.Add(strUserName);
                        objArgs.Add(MailboxGridView.CurrentCell.RowIndex);
                        // Each lookup gets its own credentials object, so lookups running at once
                        // for different rows do not share a SamAccountName. Only the listed fields
                        // are copied, so UserSMTPAdd starts unset.
                        objArgs.Add(new ExchangeUserCredentials { SamAccountName = strUserName, ExchangeServerIP = m_objExchUsrCredentials.ExchangeServerIP, ExchangeActDirIP = m_objExchUsrCredentials.ExchangeActDirIP, UserAdmin = m_objExchUsrCredentials.UserAdmin, ExchangeVersion = m_objExchUsrCredentials.ExchangeVersion });
                        objBG.RunWorkerAsync(objArgs);
                    }
                }
            }
            catch (Exception err)
            {
                m_objLogFile.Error(CLASS_NAME + "->MailboxGridView_CellEndEdit(): ", err);
            }
        }

        /// <summary>
        /// Runs on the UI thread after f_objBG_DoWork. The result list holds the row index, the
        /// found flag and the credentials object, in that order.
        /// </summary>
        void f_objBG_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            try
            {
                List<object> objResult = e.Result as List<object>;
                int iRowIndex = (int)objResult[0];
                bool bAuthendicate = (bool)objResult[1];
                // The row index was taken when the edit began. If the rows were rebuilt meanwhile,
                // the indexing throws and is logged.
                DataGridViewRow r = MailboxGridView.Rows[iRowIndex];

                if (bAuthendicate == true)
                {
                    MailboxGridView.Rows[iRowIndex].Cells["Authentication"].Value = global::MailMigrationWizard.Properties.Resources.Complete;
                }
                else
                {
                    MailboxGridView.Rows[iRowIndex].Cells["Authentication"].Value = global::MailMigrationWizard.Properties.Resources.cancel1;
                }

                // Entries are keyed by the file name in the NsfFile cell.
                if (m_objAuthorisedMailbox.ContainsKey(r.Cells["NsfFile"].Value.ToString()))
                {
                    m_objAuthorisedMailbox[r.Cells["NsfFile"].Value.ToString()] = bAuthendicate;
                    // On a repeat check, the Tag takes the typed text. On the first check, it
                    // takes UserSMTPAdd from the credentials object the worker returned.
                    r.Cells["ExchangeMailbox"].Tag = r.Cells["ExchangeMailbox"].Value;
                }
                else
                {
                    m_objAuthorisedMailbox.Add(r.Cells["NsfFile"].Value.ToString(), bAuthendicate);
                    r.Cells["ExchangeMailbox"].Tag = ((ExchangeUserCredentials)objResult[2]).UserSMTPAdd;
                }
            }
            catch (Exception err)
            {
                m_objLogFile.Error(CLASS_NAME + "->f_objBG_RunWorkerCompleted(): ", err);
            }
        }

        /// <summary>
        /// Runs on a worker thread. It searches the directory for the copied credentials by
        /// reference, with the subdomain flag. Even on an exception it returns a list of the same
        /// shape, holding the flag reached so far, so the completion handler can still update the
        /// row.
        /// </summary>
        void f_objBG_DoWork(object sender, DoWorkEventArgs e)
        {
            bool bAuthendicate = false;
            try
            {

                TORTEZA.ADExchangeManager.ADOperations objADOperations = new TORTEZA.ADExchangeManager.ADOperations();
                ExchangeUserCredentials objExchUsrCredentials = (ExchangeUserCredentials)((List<object>)e.Argument)[2];
                // The ref argument is the copy made for this lookup, so changes SearchUser makes
                // to it do not reach m_objExchUsrCredentials.
                bAuthendicate = objADOperations.SearchUser(ref objExchUsrCredentials, m_bSearchUserInSubDomain);

                List<object> objArgs = e.Argument as List<object>;
                int iRowIndex = (int)objArgs[1];
                e.Result = new List<object>() { iRowIndex, bAuthendicate, objExchUsrCredentials};
            }
            catch (Exception err)
            {
                m_objLogFile.Error(CLASS_NAME + "->f_objBG_DoWork(): ", err);
                e.Result = new List<object>() { ((List<object>)e.Argument)[1], bAuthendicate, ((List<object>)e.Argument)[2] };
            }
        }

        /// <summary>
        /// Returns true only if the current domain has a user object with the given sAMAccountName,
        /// the stored name matches ignoring case, and homeMDB, the attribute linking a user to an
        /// Exchange mailbox store, is non-empty. Any exception returns false.
        /// </summary>
        private bool CheckUserInActiveDirectory(string p_UserName)
        {
            bool bStatus = false;
            DirectoryEntry m_ADDriectoryEntry = null;
            try
            {
                DirectoryEntry m_RootEntry = null;

                // rootDSE gives the domain's default naming context, which becomes the search
                // root, for example DC=corp,DC=local.
                DirectoryEntry rootDse = new DirectoryEntry("LDAP://rootDSE");
                if (rootDse.Properties["defaultNamingContext"].Value != null)
                {
                    m_RootEntry = new DirectoryEntry("LDAP://" + (string)rootDse.Properties["defaultNamingContext"].Value);
                }

                DirectorySearcher directorySR = new DirectorySearcher(m_RootEntry);

                directorySR.Filter = "(&(objectClass=USER)(sAMAccountName=" + EscapeLdapFilterValue(p_UserName) + "))";

                // The first match is turned into a DirectoryEntry so its attributes can be read.
                if (directorySR != null)
                    if (directorySR.FindOne() != null)
                        m_ADDriectoryEntry = directorySR.FindOne().GetDirectoryEntry();

                if (m_ADDriectoryEntry != null)
                {
                    string m_UserName = null;
                    string m_homeMDB = null;
                    string m_AccoutName = p_UserName;

                    #region User
                    if (m_ADDriectoryEntry.Properties["sAMAccountName"].Value != null)
                        m_UserName = m_ADDriectoryEntry.Properties["sAMAccountName"].Value.ToString();

                    #endregion

                    #region Mailbox
                    if (m_ADDriectoryEntry.Properties["homeMDB"].Value != null)
                        m_homeMDB = m_ADDriectoryEntry.Properties["homeMDB"].Value.ToString();

                    #endregion

                    //Comparing the user name and the sam account name
                    if (m_AccoutName.ToUpper() == m_UserName.ToUpper())
                    {
                        // An account without a mailbox store still fails, even when the names
                        // match.
                        if (!string.IsNullOrEmpty(m_homeMDB))
                            bStatus = true;

                    }


                }


            }
            catch (Exception ex)
            {
                m_objLogFile.Error(CLASS_NAME + "->CheckUserInActiveDirectory(): ", ex);
            }
            return bStatus;
        }

        /// <summary>
        /// Resolves the user's SMTP address, then connects to Exchange Web Services with the admin
        /// credentials while impersonating that address. The user counts as valid only if listing
        /// the folders under the message root succeeds. A missing address, a connection error or a
        /// refused request returns false.
        /// </summary>
        private bool ValidateExchUser(string p_UserName)
        {
            bool bIsUserValid = false;

            string m_strUserEmailAdd = null;
            try 
            {
                // Overwrites the shared SamAccountName, so getUserSMTPAddress searches for this
                // user.
                m_objExchUsrCredentials.SamAccountName = p_UserName;

                // An address already on the credentials is reused, and the directory search is
                // skipped.
                if (m_objExchUsrCredentials.UserSMTPAdd != null)
                    m_strUserEmailAdd = m_objExchUsrCredentials.UserSMTPAdd;
                else
                    m_strUserEmailAdd = getUserSMTPAddress(m_objExchUsrCredentials);

                if (string.IsNullOrEmpty(m_strUserEmailAdd))
                {
                    return bIsUserValid;
                }

                string strAdmin = m_objExchUsrCredentials.UserAdmin.UserName;

                string strPassword = m_objExchUsrCredentials.UserAdmin.Password;

                string strExchOrClsSrvIP = m_objExchUsrCredentials.ExchangeServerIP;

                string strExchVersion = m_objExchUsrCredentials.ExchangeVersion.ToString();

                System.Net.NetworkCredential myCred = new System.Net.NetworkCredential(strAdmin,
                            strPassword);

                string strURL = "https://";

                strURL = strURL + strExchOrClsSrvIP + "/ews/Exchange.asmx";

                try
                {
                    Independentsoft.Exchange.Service service = new Independentsoft.Exchange.Service(strURL, myCred);

                    service.ExchangeImpersonation = new Independentsoft.Exchange.Identity(m_strUserEmailAdd);

                    // Matched against the version enum's name. Any other value leaves the
                    // library's default request version.
                    switch(strExchVersion)
                    {
                        case "Exchange_Server_2007":
                            service.RequestServerVersion = Independentsoft.Exchange.RequestServerVersion.Exchange2007;
                            break;
                        
                        case "Exchange_Server_2010":
                            service.RequestServerVersion = Independentsoft.Exchange.RequestServerVersion.Exchange2010;
                            break;

                        case "Exchange_Server_2013":
                            service.RequestServerVersion = Independentsoft.Exchange.RequestServerVersion.Exchange2013;
                            break;
                    }

                    try
                    {
                        // The response is not inspected; getting past this call without an
                        // exception is what marks the user valid.
                        Independentsoft.Exchange.FindFolderResponse resObj = service.FindFolder(Independentsoft.Exchange.StandardFolder.MsgFolderRoot, Independentsoft.Exchange.FolderQueryTraversal.Shallow);
                        { bIsUserValid = true; }
                    }
                    catch (Exception ex) 
                    {
                        bIsUserValid = false; 
                        m_objLogFile.Error(CLASS_NAME + "->ValidateExchUser(): ", ex);
                    }
                }
                catch (Exception ex)
                {
                    m_objLogFile.Error(CLASS_NAME + "->ValidateExchUser(): ", ex);
                }
            }
            catch (System.Exception) 
            { 
            }

            return bIsUserValid;
        }

        /// <summary>
        /// Searches in two passes. First it binds to ExchangeActDirIP with the admin account, lists
        /// every mail-enabled person, and finds one whose samaccountname matches ignoring case. It
        /// returns the text after the colon of that user's first proxyAddresses entry starting with
        /// uppercase SMTP:. If that pass finds nothing or fails, it searches by escaped
        /// sAMAccountName and returns the mail attribute.
        /// </summary>
        private string getUserSMTPAddress(TORTEZA.Writer.SysWriterCommon.ExchangeUserCredentials p_ExchangeUserCredentials)
        {
            string strEmailID = null;

            //COMMON DS ENTRIES.. and teh username to search the proupper SMTP Email Address..
 
            string strSamAccountName = p_ExchangeUserCredentials.SamAccountName;
            string strUsername = p_ExchangeUserCredentials.UserAdmin.UserName;
            string strPassword = p_ExchangeUserCredentials.UserAdmin.Password;
            string strExchAd= p_ExchangeUserCredentials.ExchangeActDirIP;

            string strPath = "LDAP://";
            strPath += strExchAd;

            try 
            {
                DirectoryEntry domai = new DirectoryEntry(strPath, strUsername, strPassword);

                // The filter mailnickname=* matches every object with a mail alias, so the loop
                // below scans all of them.
                DirectorySearcher dirSearch = new DirectorySearcher("(&(mailnickname=*)(objectCategory=person))");

                dirSearch.SearchRoot = domai;

                dirSearch.SearchScope = System.DirectoryServices.SearchScope.Subtree;
                // We'll get all mail enabled users:

                //We'll walkthe result set and pick out all available properties for thoses users:

                foreach (SearchResult resEnt in dirSearch.FindAll())
                {

                    ResultPropertyCollection
                    resPropColl = resEnt.Properties;
                    ResultPropertyValueCollection
                    commonName = resPropColl["name"];
                    ResultPropertyValueCollection
                    emailAdres = resPropColl["proxyAddresses"];
                    ResultPropertyValueCollection
                    legacyExchDN = resPropColl["legacyExchangeDN"];
                    ResultPropertyValueCollection
                    samattrib = resPropColl["samaccountname"];
                    
                    //We found the property the user wanted to find out:
                    if (String.Compare(strSamAccountName, samattrib[0].ToString(), true) == 0)
                    {
                        for (int propCount = 0; propCount < emailAdres.Count; propCount++)
                        {
                            String emailString = emailAdres[propCount].ToString();
                            // The check is case-sensitive: an uppercase SMTP: prefix marks the
                            // primary address, and lowercase smtp: entries are skipped.
                            if (emailString.StartsWith("SMTP:")) //that it is the 'real' emailaddress
                            {
                                if(emailAdres[propCount].ToString().Contains(":"))
                                {
                                    // Keeps the text after the first colon; for SMTP:x the result
                                    // is x.
                                    strEmailID = emailAdres[propCount].ToString().Substring(emailAdres[propCount].ToString().IndexOf(":") + 1, emailAdres[propCount].ToString().Length - (emailAdres[propCount].ToString().IndexOf(":") + 1));
                                }
                                if (strEmailID != null || strEmailID != "")
                                {
                                    m_objLogFile.Error(CLASS_NAME + "->getUserSMTPAddress(): " + strEmailID);
                                }
                                // Returns on the first primary address found, so the second search
                                // does not run.
                                return strEmailID;
                            }
                        }
                    }
                }
            }
            catch (Exception ex) 
            {
                m_objLogFile.Error(CLASS_NAME + "->getUserSMTPAddress(): ", ex);
            }

            try
            {
                // The second search runs only when the first produced no address.
                if (strEmailID == null || strEmailID == "")
                {
                    m_objLogFile.Error(CLASS_NAME + "->getUserSMTPAddress(): +  second Try ");

                    DirectoryEntry domai = new DirectoryEntry(strPath, strUsername, strPassword);

                    DirectorySearcher dirSearch = new DirectorySearcher(domai, "(&(objectClass=USER)(sAMAccountName=" + EscapeLdapFilterValue(strSamAccountName) + "))", null, SearchScope.Subtree);

                    // If nothing matches, FindOne returns null, the next line throws, the catch
                    // logs it, and the method returns null.
                    SearchResult objSearchResult = dirSearch.FindOne();

                    DirectoryEntry m_ADDriectoryEntry = objSearchResult.GetDirectoryEntry();

                    string strFoundSamAccountName = null;

                    if (m_ADDriectoryEntry.Properties["sAMAccountName"].Value != null)
                        strFoundSamAccountName = m_ADDriectoryEntry.Properties["sAMAccountName"].Value.ToString();

                    // The address is taken only when the found account name equals the requested
                    // one, ignoring case.
                    if (!string.IsNullOrEmpty(strFoundSamAccountName) && strFoundSamAccountName.ToUpper() == strSamAccountName.ToUpper())
                        strEmailID = m_ADDriectoryEntry.Properties["mail"].Value.ToString();
                }
                else
                {
                    m_objLogFile.Error(CLASS_NAME + "->getUserSMTPAddress(): +   User SMTP Found" + strEmailID);
                }
            }
            catch (Exception ex)
            {
                m_objLogFile.Error(CLASS_NAME + "->getUserSMTPAddress(): ", ex);
            }

            return strEmailID;
        }

        #endregion

    }
}
