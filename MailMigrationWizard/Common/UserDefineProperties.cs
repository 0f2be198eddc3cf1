using System.Windows.Forms;

namespace Common
{
    /// <summary>
    /// Base form of the wizard: the properties its designer sets, which fix the kind of sources read,
    /// the kind of migration and the prerequisites checked.
    /// </summary>
    public class UserDefineProperties : Form
    {
        /// <summary>
        /// The wizard's window fills the screen and does not size itself to its content: as on Windows, where
        /// the window is maximized (Mono leaves the docked panels out of the size and shrinks it to nothing).
        /// </summary>
        public override bool AutoSize
        {
            get { return false; }
            set { }
        }

        /// <summary>
        /// Kind of the source files
        /// </summary>
        public MailMigrationWizard.ScanTypeFilter Scan_Type_Filter { get; set; }

        /// <summary>
        /// Kind of the migration
        /// </summary>
        public MailMigrationWizard.ExchangeImportExport Export_Type { get; set; }

        /// <summary>
        /// Whether the Exchange server connection settings are shown
        /// </summary>
        public bool ExchangeServerConnectionUIVisibility { get; set; }

        /// <summary>
        /// Prerequisites: access to the file system, Adobe Reader, Outlook, Redemption, the Lotus Notes
        /// back-end classes, Lotus Notes
        /// </summary>
        public bool AccessToFileSystem { get; set; }

        public bool AdobeReader { get; set; }

        public bool Outlook { get; set; }

        public bool Redemption { get; set; }

        public bool NLSXBE { get; set; }

        public bool LotusNotes { get; set; }
    }

    /// <summary>
    /// The kinds of source files under the name the designer uses.
    /// </summary>
    public static class ScanTypeFilter
    {
        public const MailMigrationWizard.ScanTypeFilter MBOX = MailMigrationWizard.ScanTypeFilter.MBOX;
    }
}
