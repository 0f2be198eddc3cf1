using System;

namespace PrinoVex
{
    /// <summary>
    /// Passes the files found on a host on to whoever shows them.
    /// </summary>
    internal class SearchNotifier
    {
        public delegate void UpdateFile(String HostName, String filename, String filesize, String filepath);

        /// <summary>
        /// Raised for each file found
        /// </summary>
        public event UpdateFile evntUpdateFile;

        /// <summary>
        /// Raises evntUpdateFile for each file of a host's result.
        /// </summary>
        public void AddSearchResult(ref HostSearchResult p_objHostSearchResult)
        {
            if (evntUpdateFile == null || p_objHostSearchResult.fileList == null)
                return;
            foreach (FileDetails objFile in p_objHostSearchResult.fileList)
                evntUpdateFile(p_objHostSearchResult.Hostname, objFile.Filename, objFile.Filesize.ToString(), objFile.FilePath);
        }
    }

    /// <summary>
    /// What one search thread needs: where to look, as whom, for which extension, on which host.
    /// </summary>
    internal class SearchThreadData
    {
        public String m_path;
        public String m_username;
        public String m_passwrd;
        public String m_domainname;
        public String m_extension;
        public String m_currentHost;
        public Int32 ThreadIndex;

        public SearchThreadData(String p_path, String p_username, String p_passwrd, String p_domainname, String p_extension, String p_currentHost)
        {
            m_path = p_path;
            m_username = p_username;
            m_passwrd = p_passwrd;
            m_domainname = p_domainname;
            m_extension = p_extension;
            m_currentHost = p_currentHost;
        }
    }

    /// <summary>
    /// Values of the Windows logon and impersonation calls.
    /// </summary>
    internal static class ConstantParameters
    {
        public const Int32 LOGON32_LOGON_INTERACTIVE = 2;
        public const Int32 LOGON32_PROVIDER_DEFAULT = 0;
        public const Int32 SecurityImpersonation = 2;
    }
}
