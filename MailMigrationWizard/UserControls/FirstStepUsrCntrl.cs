using System.Windows.Forms;

namespace MailMigrationWizard.UserControls
{
    /// <summary>
    /// First step of the wizard for the kinds of migration that do not start with the file list.
    /// </summary>
    public class FirstStepUsrCntrl : UserControl
    {
        private MainForm m_objMainForm = null;
        private bool m_IsDemoVersion = false;

        public FirstStepUsrCntrl(MainForm p_objMainForm, bool p_IsDemoVersion)
        {
            m_objMainForm = p_objMainForm;
            m_IsDemoVersion = p_IsDemoVersion;
        }
    }
}
