using System.Windows.Forms;

namespace MailMigrationWizard.UserControls
{
    /// <summary>
    /// Until ExchangeUsrCntrl (MigrationSetupWizard/Control) joins the build with the Active Directory
    /// library, this empty part gives MainForm's field its type.
    /// </summary>
    public partial class ExchangeUsrCntrl : UserControl
    {
    }
}
