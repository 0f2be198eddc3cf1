/*
 * Searches a list of hosts for files with one extension under a drive path by running WMI queries
 * against CIM_DataFile, and passes each host's findings to a notifier whose file events are
 * re-raised as UI events. The constructor stores the settings and starts a parent thread. That
 * thread queues one thread-pool work item per host and waits until a shared busy counter reaches
 * zero. It then shows alerts for hosts that refused the credentials or failed over RPC, and raises
 * the status event. A static manual-reset event lets a cancel request stop queued and running work
 * items at several checkpoints; the file also holds small result holders, a token-based
 * impersonation helper and a network share check.
 */
using System;
using System.Security.Principal;
using System.Runtime.InteropServices;
using System.ComponentModel;
using System.Management;
using System.Windows.Forms;
using System.Threading;
using System.Collections;
using System.Data;
using PrinoVex;
using SysFramework.Tools;
using log4net;

namespace PrinoVex
{
    /// <summary>
    /// One file found on a host: its name, full path and size in bytes as read from the WMI
    /// FileSize property.
    /// </summary>
    internal class FileDetails
    {
        public String Filename = null;
        public String FilePath = null;
        public Int64 Filesize = 0;
        public FileDetails(String fileName, String filePath, Int64 filesize)
        {
            this.Filename = fileName;
            this.FilePath = filePath;
            this.Filesize = filesize;
        }
        public void DetailsOfFile()
        {

        }
    }

    /// <summary>
    /// Groups the files found on one host; SearchJob sets Hostname and fileList directly rather
    /// than through DetailsOfHost.
    /// </summary>
    internal class HostSearchResult
    {
        public System.Collections.ArrayList fileList = null;
        public String Hostname = null;
        /// <summary>
        /// Stores the given list reference itself, so later changes to that ArrayList show through
        /// fileList.
        /// </summary>
        public void DetailsOfHost(String p_Hostname, System.Collections.ArrayList p_Arrayfiles)
        {
            fileList = p_Arrayfiles;
            Hostname = p_Hostname;
        }
    }

    /// <summary>
    /// Pairs a start and end position with a status string.
    /// </summary>
    internal class HostStatus
    {
        public Int32 m_StartPoss = 0;
        public Int32 m_EndPoss = 0;
        public String m_Status = null;
        public HostStatus(Int32 p_srtposs, Int32 p_endposs, String p_status)
        {
            m_StartPoss = p_srtposs;
            m_EndPoss = p_endposs;
            m_Status = p_status;
        }
    }

    /// <summary>
    /// Makes the calling thread run as another Windows account while the object lives; wrap it in a
    /// using block so Dispose reverts the thread to its own identity.
    /// </summary>
    public class Impersonator : IDisposable
    {
        /// <summary>
        /// Both handles are kept so UndoImpersonation can close them after the impersonation
        /// context is undone.
        /// </summary>
        private IntPtr m_token = IntPtr.Zero;
        private IntPtr m_tokenDuplicate = IntPtr.Zero;
        private WindowsImpersonationContext impersonationContext = null;
        /// <summary>
        /// Returns nonzero on success; SetLastError lets a failure be read through
        /// Marshal.GetLastWin32Error.
        /// </summary>
        [DllImport("advapi32.dll", ExactSpelling = false, SetLastError = true)]
        private extern static Int32 LogonUser(String lpszUserName, String lpszDomain, String lpszPassword, Int32 dwLogonType, Int32 dwLogonProvider, ref IntPtr phToken);

        /// <summary>
        /// Makes an impersonation-level copy of the logon token, which WindowsIdentity then uses.
        /// </summary>
        [DllImport("advapi32.dll", ExactSpelling = false, SetLastError = true, CharSet = CharSet.Auto)]
        private extern static Int32 DuplicateToken(IntPtr hToken, Int32 impersonationLevel, ref IntPtr hNewToken);

        [DllImport("advapi32.dll", ExactSpelling = false, SetLastError = true, CharSet = CharSet.Auto)]
        private extern static bool RevertToSelf();

        [DllImport("kernel32.dll", CharSet = CharSet.Auto)]
        private extern static bool CloseHandle(IntPtr handle);

        /// <summary>
        /// If any step fails, Win32Exception leaves the constructor, so the caller never gets an
        /// instance to dispose.
        /// </summary>
        public Impersonator(String userName, String domainName, String password)
        {
            ImpersonateValidUser(userName, domainName, password);
        }

        public void Dispose()
        {
            UndoImpersonation();
        }

        /// <summary>
        /// Steps run in a fixed order: drop any current impersonation, log on, duplicate the token,
        /// then impersonate with the duplicate. Each failure throws with the last Win32 error code.
        /// </summary>
        private void ImpersonateValidUser(String userName, String domain, String password)
        {
            WindowsIdentity tempWindowsIdentity = null;
            IntPtr token = IntPtr.Zero;
            IntPtr tokenDuplicate = IntPtr.Zero;
            try
            {
                if (RevertToSelf())
                {
                    if (LogonUser(userName, domain, password, ConstantParameters.LOGON32_LOGON_INTERACTIVE, ConstantParameters.LOGON32_PROVIDER_DEFAULT, ref token) != 0)
                    {
                        if (DuplicateToken(token, ConstantParameters.SecurityImpersonation, ref tokenDuplicate) != 0)
                        {
                            m_token = token;
                            m_tokenDuplicate = tokenDuplicate;
                            tempWindowsIdentity = new WindowsIdentity(tokenDuplicate);
                            impersonationContext = tempWindowsIdentity.Impersonate();
                            // Zeroing the locals moves ownership of both handles to the fields, so
                            // the finally block below leaves them open for UndoImpersonation to
                            // close.
                            token = tokenDuplicate = IntPtr.Zero;
                        }
                        else
                        {
                            throw new Win32Exception(Marshal.GetLastWin32Error());
                        }
                    }
                    else
                    {
                        throw new Win32Exception(Marshal.GetLastWin32Error());
                    }
                }
                else
                {
                    throw new Win32Exception(Marshal.GetLastWin32Error());
                }
            }
            finally
            {
                // On a failure path the locals still hold whatever handles were opened, and they
                // are closed here.
                if (token != IntPtr.Zero)
                {
                    CloseHandle(token);
                }
                if (tokenDuplicate != IntPtr.Zero)
                {
                    CloseHandle(tokenDuplicate);
                }
            }
        }

        public void UndoImpersonation()
        {
            // Clearing impersonationContext right after Undo makes a second call, such as Dispose
            // after an explicit undo, do nothing, so each handle is closed once.
            if (impersonationContext != null)
            {
                impersonationContext.Undo();
                impersonationContext = null;
                if (m_token != IntPtr.Zero)
                {
                    CloseHandle(m_token);
                }
                if (m_tokenDuplicate != IntPtr.Zero)
                {
                    CloseHandle(m_tokenDuplicate);
                }
            }
        }
    }
    
    /// <summary>
    /// Queries a share on a server through the Netapi32 share-information call at level 2.
    /// </summary>
    class NetShare
    {
		/// <summary>
		/// STYPE_SPECIAL is a flag bit that can be combined with the other type values.
		/// </summary>
		public enum SHARE_TYPE : ulong
		{
			STYPE_DISKTREE = 0,
			STYPE_PRINTQ = 1,
			STYPE_DEVICE = 2,
			STYPE_IPC = 3,
			STYPE_SPECIAL = 0x80000000
		}


		/// <summary>
		/// The field order matches the level 2 share record, so Marshal.PtrToStructure can read the
		/// buffer NetShareGetInfo returns.
		/// </summary>
		[StructLayout(LayoutKind.Sequential, CharSet = CharSet.Auto)]
		private struct SHARE_INFO_2
		{

			[MarshalAs(UnmanagedType.LPWStr)]
			public string shi2_netname;

            /// unsigned int->UINT
			public uint shi2_type;

            /// LPWSTR->WCHAR*
            [MarshalAs(UnmanagedType.LPWStr)]
			public string shi2_remark;

            /// unsigned int->UINT
            public uint shi2_permissions;

            /// unsigned int->UINT
            public uint shi2_max_uses;

            /// unsigned int->UINT
            public uint shi2_current_uses;

            /// LPWSTR->WCHAR*
            [MarshalAs(UnmanagedType.LPWStr)]
			public string shi2_path;

            /// LPWSTR->WCHAR*
            [MarshalAs(UnmanagedType.LPWStr)]
			public string shi2_passwd;
		}

		[DllImport("Netapi32", CharSet = CharSet.Auto)]
		private static extern int NetApiBufferFree(IntPtr Buffer);

        /// <summary>
        /// Returns 0 on success and writes a pointer to a newly allocated buffer into bufptr; that
        /// buffer must be released with NetApiBufferFree.
        /// </summary>
        [DllImport("Netapi32", CharSet = CharSet.Auto)]
        private static extern int NetShareGetInfo([MarshalAs(UnmanagedType.LPWStr)]
                                                        string servername, [MarshalAs(UnmanagedType.LPWStr)]
                                                        string netname, int level, ref IntPtr bufptr);

        /// <summary>
        /// Maps a few share API error codes to text; any other code gives null.
        /// </summary>
        private static string FormatMessage(int errCode)
        {
            switch (errCode)
            {
                case 5: //ERROR_ACCESS_DENIED
                    return "The user does not have access to the requested information.";
                case 124: //ERROR_INVALID_LEVEL
                    return "The value specified for the level parameter is invalid.";
                case 87: //ERROR_INVALID_PARAMETER
                    return "The specified parameter is invalid.";
                case 234: //ERROR_MORE_DATA
                    return "More entries are available. Specify a large enough buffer to receive all entries.";
                case 8: //ERROR_NOT_ENOUGH_MEMORY
                    return "Insufficient memory is available.";
                case 2123: //NERR_BufTooSmall
                    return "The supplied buffer is too small.";
                case 2310: //NERR_NetNameNotFound
                    return "The share name does not exist.";

            }
            return null;
        }

		/// <summary>
		/// Returns true only when the call succeeds, the share type has the special flag set and
		/// max uses is nonzero. For example, an existing plain disk share with type 0 gives false,
		/// and any error code also gives false.
		/// </summary>
		public bool IsShareOnline(string serverName, string netName)
		{
			bool bResult = false;
            IntPtr bufPtr = IntPtr.Zero;
            
			int errCode = NetShareGetInfo(serverName, netName, 2, ref bufPtr);

            if (errCode == 0)
			{
                SHARE_INFO_2 shareInfo = (SHARE_INFO_2)Marshal.PtrToStructure(bufPtr, typeof(SHARE_INFO_2));

				// The uint type is widened to ulong so it can be masked with the enum value
				// 0x80000000.
				if (((shareInfo.shi2_type & (ulong)SHARE_TYPE.STYPE_SPECIAL) != 0) && (shareInfo.shi2_max_uses != 0))
					bResult = true;
				else
					bResult = false;

                // Only the success path holds a buffer, so only that path frees it.
                NetApiBufferFree(bufPtr);
			}
			else
				bResult = false;

            return bResult;
		}

        public NetShare()
        {

        }
    }

    /// <summary>
    /// Class for running search on host.
    /// </summary>
    public class SearchManager
    {
        /// <summary>
        /// Hosts to search; the ToString() of each entry becomes one work item.
        /// </summary>
        public System.Collections.ArrayList m_ArrayHosts = null;

        public String m_path = null;
        public String m_username = null;
        public String m_passwrd = null;
        public String m_domainname = null;
        private String m_extension = null;
        /// <summary>
        /// Number of work items not yet finished. It is set to the host count before queuing and
        /// decremented atomically by each item; the item that brings it to zero sets doneEvent.
        /// </summary>
        private Int32 m_siNumBusy = 0;

        public delegate void UpdateFileUI(String HostName, String filename, String filesize, String filepath);
        public delegate void UpdateStatus();

        /// <summary>
        /// Signalled by the last finishing work item; the parent thread blocks on it.
        /// </summary>
        private System.Threading.ManualResetEvent doneEvent;

        public event UpdateFileUI evntUpdateFileUI;
        public event UpdateStatus evntUpdateStatus;
        /// <summary>
        /// Static, so one cancel affects every SearchManager instance. CancelSearch only sets it,
        /// so once set, later work items return at their first check until something resets it.
        /// </summary>
        public static ManualResetEvent searchCancelEvt = new ManualResetEvent(false); 
        /// <summary>
        /// Receives each host's result; its file events are forwarded through evntUpdateFileUI.
        /// </summary>
        private SearchNotifier m_objNotifier;

        public delegate void ChangeCursor();
        public event ChangeCursor evntChangeCursor;

        /// <summary>
        /// These flags and the host lists below are written by worker threads when a host fails,
        /// and read by the parent thread after all items finish.
        /// </summary>
        private Boolean m_isUnAuthorizedUser = false;
        private Boolean m_isRPCServicesNotEnabled = false;

        private System.Collections.ArrayList m_listHostUnAuthorizedUser = new ArrayList();
        private System.Collections.ArrayList m_listHostRPCServicesNotEnabled = new ArrayList();

        public static log4net.ILog m_objLogFile = log4net.LogManager.GetLogger("SearchManager");

        public SearchManager()
        {

        }

        /// <summary>
        /// The search starts here: the parent thread runs before the constructor returns, so events
        /// can fire at once and handlers attached later can miss early results.
        /// </summary>
        public SearchManager(System.Collections.ArrayList p_arrHosts, String p_path, String p_username, String p_passwrd,
                             String p_Domainname, String p_extension)
        {
            m_ArrayHosts = p_arrHosts;
            m_path = p_path;
            m_username = p_username;
            m_passwrd = p_passwrd;
            m_domainname = p_Domainname;
            m_extension = p_extension;
            m_objNotifier = new SearchNotifier();
            m_objNotifier.evntUpdateFile += new SearchNotifier.UpdateFile(m_objNotifier_evntUpdateFile);
            Thread threadParent = new Thread(this.parentThread);
            threadParent.Start();
        }

        /// <summary>
        /// The argument is not used; any call sets the shared cancel event.
        /// </summary>
        public void CancelSearch(Boolean value)
        {
            SearchManager.searchCancelEvt.Set();
        }

        /// <summary>
        /// Runs on whichever thread the notifier raises its event on and passes the four strings
        /// through unchanged; with no UI handler attached the update is dropped.
        /// </summary>
        private void m_objNotifier_evntUpdateFile(String HostName, String filename, String filesize, String filepath)
        {
            if (evntUpdateFileUI != null)
            {
                evntUpdateFileUI(HostName, filename, filesize, filepath);
            }
        }

        private void parentThread()
        {
            try
            {
                m_objLogFile.Info("------------Creation of threads------------------------");
                int noOfProcessor = System.Environment.ProcessorCount;
                noOfProcessor *= 2;
                m_objLogFile.Info("Thread count" + noOfProcessor);
                // Caps the process-wide pool at twice the processor count for both worker and
                // completion-port threads; for example, 4 processors give 8 and 8.
                System.Threading.ThreadPool.SetMaxThreads(noOfProcessor, noOfProcessor);
                int index = 0;
                // The counter must hold the full count before the first item is queued, or a fast
                // item could reach zero early.
                m_siNumBusy = m_ArrayHosts.Count;
                for (int i = 0; i < m_ArrayHosts.Count; i++)
                {
                    String m_currentHost = m_ArrayHosts[i].ToString();
                    SearchThreadData objSearchThreadData = new SearchThreadData(m_path, m_username, m_passwrd, m_domainname, m_extension, m_currentHost);
                    objSearchThreadData.ThreadIndex = index;
                    // A new event is made on each pass, and the last one is what the items set and
                    // what WaitOne waits on. With an empty host list none is made, so WaitOne
                    // throws and the catch only logs it, skipping the alerts and the status event.
                    doneEvent = new ManualResetEvent(false);
                    System.Threading.ThreadPool.QueueUserWorkItem(new WaitCallback(threadCall), objSearchThreadData);
                    index++;
                }
                // Cancelled or failed items still decrement in their finally block, so this wait
                // also ends after a cancel.
                doneEvent.WaitOne();

                if (m_isUnAuthorizedUser)
                {
                    String strHostUnAuthorizedUser = null;
                    
                    if (m_listHostUnAuthorizedUser != null)
                        strHostUnAuthorizedUser = convertArrayListToCommaSeparatedString(m_listHostUnAuthorizedUser);
                    
                    if (strHostUnAuthorizedUser != null)
                    {
                         // Alerts are shown from this background thread, after all work items have
                         // finished.
                         SysUtil.ShowAlert(MailMigrationWizard.MessageClass.CompanyName, MailMigrationWizard.MessageClass.strAppTitle, "Incorrect username or password for machine(s) " + strHostUnAuthorizedUser + ".", Choice.OK, IconType.Warning);
                    }
                }

                if (m_isRPCServicesNotEnabled)
                {
                    String strHostRPCServicesNotEnabled = null;

                    if (m_listHostRPCServicesNotEnabled != null)
                        strHostRPCServicesNotEnabled = convertArrayListToCommaSeparatedString(m_listHostRPCServicesNotEnabled);

                    if (strHostRPCServicesNotEnabled != null)
                    {
                        SysUtil.ShowAlert(MailMigrationWizard.MessageClass.CompanyName, MailMigrationWizard.MessageClass.strAppTitle, "Firewall enabled on machine(s) " + strHostRPCServicesNotEnabled + ".", Choice.OK, IconType.Warning);
                    }
                }

                // Raised last, after both alert checks, on the parent thread.
                if (evntUpdateStatus != null)
                    evntUpdateStatus();
                Application.DoEvents();
            }
            catch (Exception exx)
            {
                m_objLogFile.Error("SearchManager -> parentThread", exx);
            }
        }

        /// <summary>
        /// Joins entries with ", " and then trims the trailing space and comma; for example,
        /// ["A","B"] builds "A, B, " and returns "A, B". An empty list returns null, so the caller
        /// shows no alert. A non-string entry makes the foreach cast throw, which is logged, and
        /// the text built so far is returned untrimmed.
        /// </summary>
        private String convertArrayListToCommaSeparatedString(System.Collections.ArrayList list)
        {
            String commaSeperatedList = null;
            try
            {
                if (list != null)
                {
                    foreach (String strHost in list)
                        commaSeperatedList = commaSeperatedList + strHost + ", ";
                }

                if (commaSeperatedList != null)
                {
                    commaSeperatedList = commaSeperatedList.TrimEnd(' ');
                    commaSeperatedList = commaSeperatedList.TrimEnd(',');
                }
            }
            catch (Exception exx)
            {
                m_objLogFile.Error("SearchManager -> convertArrayListToCommaSeparatedString", exx);
            }

            return commaSeperatedList;
        }
        
        private bool is_job_cancelled()
        {
            // A zero timeout polls without blocking; true means a cancel was requested.
            return SearchManager.searchCancelEvt.WaitOne(0, true); 
        }
        
        /// <summary>
        /// Work-item body: two cancel checks, then SearchJob. The finally block runs after a
        /// return, a cancel or an exception, so every item decrements the counter exactly once.
        /// </summary>
        private void threadCall(Object p_objThreadData)
        {
            try
            {
                if (searchCancelEvt.WaitOne(0))
                    return;

                SearchThreadData objThreadData = (SearchThreadData)p_objThreadData;
                if (is_job_cancelled())
                    return;

                SearchJob(objThreadData.m_path, objThreadData.m_username, objThreadData.m_passwrd, objThreadData.m_domainname, objThreadData.m_extension, objThreadData.m_currentHost);
            }
            catch (Exception exx)
            {
                m_objLogFile.Error("SearchManager -> threadCall", exx);
            }
            finally
            {
                if (Interlocked.Decrement(ref m_siNumBusy) == 0)
                {
                    // signal caller all threads have completed
                    doneEvent.Set();
                }
            }
        }

        private static String EscapeWqlValue(String value)
        {
            if (value == null)
                return value;
            // Backslashes are doubled before quotes are escaped, so the backslash added for a
            // quote is not doubled again; for example, O'Neil becomes O\'Neil.
            return value.Replace("\\", "\\\\").Replace("'", "\\'");
        }

        /// <summary>
        /// Splits the path into drive and directory, connects to the host's WMI namespace, queries
        /// files by extension, collects FileDetails and hands the result to the notifier.
        /// UnauthorizedAccessException and COMException from the query skip the inner filter and
        /// reach the outer handlers that record the host.
        /// </summary>
        private void SearchJob(String p_path, String p_username, String p_passwrd, String p_domainname, String p_extension, String p_currentHost)
        {
            try
            {
                String[] aPath = null;

                if (searchCancelEvt.WaitOne(0))
                    return;

                // For example, "C:\Mail\Archive" gives "C" and "\Mail\Archive". A path without a
                // colon gives one element, so aPath[1] throws into the outer catch and is logged.
                aPath = GetDrive(p_path);
                String m_folderpath = aPath[0] + ":";
                String m_dirpath = aPath[1];
                // WMI Path values begin and end with a backslash, and backslashes must be doubled
                // inside a WQL string. For example, "\Mail\Archive" becomes "\Mail\Archive\" and
                // then "\\Mail\\Archive\\". "C:" or "C:\" both end as two backslashes.
                m_dirpath = m_dirpath.TrimEnd('\\') + "\\";
                m_dirpath = m_dirpath.Replace("\\", "\\\\");

                HostSearchResult objHostSearchResult = new HostSearchResult();

                ManagementScope objScope = null;                
                
                // The host name comparison ignores case. Credentials are attached only for remote
                // hosts; the local machine connects as the current account.
                if (System.Environment.MachineName.ToUpper() != p_currentHost.ToUpper())
                {
                    ConnectionOptions connObject = new ConnectionOptions();
                    connObject.EnablePrivileges = true;
                    //Add username
                    connObject.Username = p_domainname + "\\" + p_username;
                    //Add password
                    connObject.Password = p_passwrd;
                    connObject.Impersonation = ImpersonationLevel.Impersonate;
                    connObject.EnablePrivileges = true;
                    connObject.Authentication = AuthenticationLevel.Default;

                    objScope = new ManagementScope("\\\\" + p_currentHost + "\\root\\Cimv2", connObject);
                    if (searchCancelEvt.WaitOne(0))
                        return;
                    
		            try
                    {
                        // A Connect failure is swallowed here; the searcher's Get below connects
                        // again, and its exception reaches the handlers.
                        objScope.Connect();
                    }
                    catch (Exception)
                    {
                    }
                }

                else
                    objScope = new ManagementScope("\\\\" + p_currentHost + "\\root\\Cimv2");


                try
                {
                    long l_filesize = 0;
                    ObjectQuery query = null;
                    

                    // Two backslashes means the drive root, so the Path condition is dropped and
                    // the whole drive is searched.
                    if ((m_dirpath == "\\\\") || (m_dirpath == null))
                    {
                        query = new ObjectQuery("Select * From CIM_DataFile WHERE Drive = '" + EscapeWqlValue(m_folderpath) + "' AND Extension = '" + EscapeWqlValue(p_extension.ToUpper()) + "' ");
                    }
                    else
                    {
                        // The directory is already doubled above, so only its quotes are escaped
                        // here, not its backslashes.
                        query = new ObjectQuery("Select * From CIM_DataFile WHERE Drive = '" + EscapeWqlValue(m_folderpath) + "' AND Extension = '" + EscapeWqlValue(p_extension.ToUpper()) + "' And Path = '" + m_dirpath.Replace("'", "\\'") + "'");
                    }

                    ManagementObjectSearcher objSearcher = new ManagementObjectSearcher(objScope, query);
                    
                    if (searchCancelEvt.WaitOne(0))
                        return;
                    
                    // The query runs on the host here; access and COM errors raised here pass the
                    // filter below and reach the outer catches.
                    ManagementObjectCollection queryCollection = objSearcher.Get();
                    
                    if (searchCancelEvt.WaitOne(0))
                        return;
                    
                    objHostSearchResult.Hostname = p_currentHost;
                    objHostSearchResult.fileList = new ArrayList();

                    foreach (ManagementObject mo in queryCollection)
                    {
                        try
                        {
                            if (searchCancelEvt.WaitOne(0))
                                return;

                            l_filesize = 0;
                            // A zero size is kept as 0 without conversion. A missing property
                            // makes ToString throw; that one file is logged and skipped while the
                            // loop goes on.
                            if (mo["FileSize"].ToString() != "0")
                            {
                                l_filesize = Convert.ToInt64(mo["FileSize"]);
                            }
                            String m_filename = System.IO.Path.GetFileName(mo["Name"].ToString());
                            String m_filepath = System.IO.Path.GetFullPath(mo["Name"].ToString());
                            FileDetails fileDetails = new FileDetails(m_filename, m_filepath, l_filesize);
                            objHostSearchResult.fileList.Add(fileDetails);
                        }
                        catch (Exception exx)
                        {
                            m_objLogFile.Error("SearchManager -> SearchJob", exx);
                        }
                    }
                }
                catch (Exception exx) when (!(exx is UnauthorizedAccessException) && !(exx is System.Runtime.InteropServices.COMException))
                {
                    m_objLogFile.Error("SearchManager -> SearchJob", exx);
                }

                //The job has been cancelled by the user.
                if (searchCancelEvt.WaitOne(0))
                    return;
                
                // Reached only when not cancelled and when no access or COM error escaped the
                // query.
                m_objNotifier.AddSearchResult(ref objHostSearchResult);
            }
            catch (UnauthorizedAccessException exx)
            {
                try
                {
                    // Records the host once, so the parent thread can list it in the credentials
                    // alert.
                    m_isUnAuthorizedUser = true;

                    if (!m_listHostUnAuthorizedUser.Contains(p_currentHost))
                        m_listHostUnAuthorizedUser.Add(p_currentHost);

                    m_objLogFile.Error("SearchManager -> SearchJob", exx);
                }
                catch
                { }
            }
            catch (System.Runtime.InteropServices.COMException exx)
            {
                try
                {
                    // Only COM errors whose message contains "RPC" mark the host for the firewall
                    // alert; other COM errors are only logged.
                    if (exx.Message.Contains("RPC"))
                    {
                        m_isRPCServicesNotEnabled = true;

                        if (!m_listHostRPCServicesNotEnabled.Contains(p_currentHost))
                            m_listHostRPCServicesNotEnabled.Add(p_currentHost);

                        m_objLogFile.Error("SearchManager -> SearchJob", exx);
                    }
                }
                catch
                { }

                m_objLogFile.Error("SearchManager -> SearchJob", exx);
            }
            catch (Exception exx)
            {
                m_objLogFile.Error("SearchManager -> SearchJob", exx);
            }
        }

        /// <summary>
        /// Splits on every colon and returns all the parts. A null path makes Split throw, which is
        /// logged, and null is returned, so the caller's aPath[0] throws into SearchJob's outer
        /// catch.
        /// </summary>
        public String[] GetDrive(String p_path)
        {
            String[] aPath = null;
            try
            {
                aPath = p_path.Split(':');

            }
            catch (Exception exx)
            {
                m_objLogFile.Error("SearchManager -> GetDrive", exx);
            }

            return aPath;
        }
    }// End of SearchManager class.
}
