using System;
using System.Windows.Forms;
using SysLicensGeneration;

namespace MailMigrationWizard
{
    /// <summary>
    /// The program's start: checks the licence and runs the wizard's main window.
    /// </summary>
    internal static class Program
    {
        [STAThread]
        internal static void Main()
        {
            Application.EnableVisualStyles();
            log4net.Config.XmlConfigurator.Configure();
            Common.ClassObjects.ResourceStrManager = new Common.ResourceStrManager();
            // The licence beside the program decides the version; any other status is refused by the main window.
            LicenseStatus objStatus = SysLicenseUtil.GetLicenseStatus();
            string strLicType = objStatus == LicenseStatus.DemoVersion ? "DEMO" : objStatus == LicenseStatus.FullVersion ? "FULL" : objStatus.ToString();
            MainForm objMainForm = new MainForm(strLicType, "100");
            if (!objMainForm.IsDisposed)
                Application.Run(objMainForm);
        }
    }
}
