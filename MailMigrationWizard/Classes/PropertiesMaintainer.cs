namespace MailMigrationWizard.Classes
{
    /// <summary>
    /// This static class will maintain/avail all properties to all forms.
    /// </summary>
    static class PropertiesMaintainer
    {
        //Scanfilter for adding file
        internal static ScanTypeFilter m_AddFileScanFilter;

        //Export or import
        internal static ExchangeImportExport m_ExchangeImportExportType;

        //ExchangeServer Settings panel
        internal static bool ExchangeServerConnectionVisibility;

        //Access to File System
        internal static bool m_AccessToFileSystem;

        //check for framework 3.5
        internal static bool m_FrameWork35;

        internal static bool m_LotusNotes;

        internal static bool m_NLSXBE;

        internal static bool m_Novell;

        internal static bool m_Office;

        internal static bool m_OfficeUpgrade;

        internal static bool m_Outlook;

        internal static bool m_OutlookConfigured;

        internal static bool m_Redemption;

        internal static bool m_Dsoframer;

        internal static bool m_AdobeReader;
    }
}
