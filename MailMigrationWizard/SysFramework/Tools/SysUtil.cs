using System;
using System.IO;
using System.Text;
using System.Windows.Forms;
using log4net;
using Microsoft.Win32;

namespace SysFramework.Tools
{
    /// <summary>
    /// Buttons of an alert.
    /// </summary>
    public enum Choice
    {
        OK = MessageBoxButtons.OK,
        YesNoCancel = MessageBoxButtons.YesNoCancel,
    }

    /// <summary>
    /// Icon of an alert.
    /// </summary>
    public enum IconType
    {
        Error = MessageBoxIcon.Error,
        Question = MessageBoxIcon.Question,
        Warning = MessageBoxIcon.Warning,
    }

    /// <summary>
    /// The prerequisites a program needs.
    /// </summary>
    public class Requisite
    {
        public bool AccessToFileSystem;
        public bool LotusNotes;
        public bool NLSXBE;
        public bool Outlook;
        public bool Redemption;
    }

    /// <summary>
    /// The messages a program shows to its user.
    /// </summary>
    public static class SysUtil
    {
        private static string CLASS_NAME = "SysUtil";
        public static ILog m_objLogFile = LogManager.GetLogger("SysUtil");

        /// <summary>
        /// Shows a message with an OK button.
        /// </summary>
        public static DialogResult ShowAlert(string p_strTitle, string p_strMessage)
        {
            return MessageBox.Show(p_strMessage, p_strTitle);
        }

        /// <summary>
        /// Shows a message with the given buttons and icon, and tells which button was pressed.
        /// </summary>
        public static DialogResult ShowAlert(string p_strTitle, string p_strMessage, Choice p_objChoice, IconType p_objIconType)
        {
            return MessageBox.Show(p_strMessage, p_strTitle, (MessageBoxButtons)p_objChoice, (MessageBoxIcon)p_objIconType);
        }

        /// <summary>
        /// Shows a message titled with the company and the product.
        /// </summary>
        public static DialogResult ShowAlert(string p_strCompany, string p_strTitle, string p_strMessage, Choice p_objChoice, IconType p_objIconType)
        {
            return ShowAlert(p_strCompany + " " + p_strTitle, p_strMessage, p_objChoice, p_objIconType);
        }

        /// <summary>
        /// Shows the program's name, version, maker and web page.
        /// </summary>
        public static void ShowAboutUs(string p_strCompany, string p_strAppName, string p_strVersion, string p_strProductUrl)
        {
            MessageBox.Show(p_strAppName + Environment.NewLine + "Version " + p_strVersion + Environment.NewLine + Environment.NewLine
                + "(c) " + p_strCompany + Environment.NewLine + p_strProductUrl, "About " + p_strAppName, MessageBoxButtons.OK, MessageBoxIcon.Information);
        }

        /// <summary>
        /// Checks the prerequisites asked for and shows which are found and which are missing.
        /// </summary>
        /// <param name="p_bCheckOnce">true: say nothing when all are found</param>
        public static void CheckPrerequisite(Requisite p_objRequisite, bool p_bCheckOnce)
        {
            StringBuilder objReport = new StringBuilder();
            bool bAllFound = true;
            try
            {
                if (p_objRequisite.AccessToFileSystem) Report(objReport, "Access to the file system", CanWrite(Application.StartupPath), ref bAllFound);
                if (p_objRequisite.LotusNotes) Report(objReport, "Lotus Notes", IsRegistered("Notes.NotesSession"), ref bAllFound);
                if (p_objRequisite.NLSXBE) Report(objReport, "Lotus Notes back-end classes (NLSXBE)", IsRegistered("Lotus.NotesSession"), ref bAllFound);
                if (p_objRequisite.Outlook) Report(objReport, "Microsoft Outlook", IsRegistered("Outlook.Application"), ref bAllFound);
                if (p_objRequisite.Redemption) Report(objReport, "Redemption", IsRegistered("Redemption.RDOSession"), ref bAllFound);
            }
            catch (Exception ex)
            {
                m_objLogFile.Error(CLASS_NAME + "->CheckPrerequisite()", ex);
            }
            if (p_bCheckOnce && bAllFound)
                return;
            MessageBox.Show(objReport.ToString(), "Check Pre-requisite", MessageBoxButtons.OK, bAllFound ? MessageBoxIcon.Information : MessageBoxIcon.Warning);
        }

        private static void Report(StringBuilder p_objReport, string p_strName, bool p_bFound, ref bool p_bAllFound)
        {
            p_objReport.AppendLine(p_strName + ": " + (p_bFound ? "found" : "missing"));
            p_bAllFound &= p_bFound;
        }

        /// <summary>
        /// Whether a file can be written in the folder.
        /// </summary>
        private static bool CanWrite(string p_strFolder)
        {
            try
            {
                string strFile = Path.Combine(p_strFolder, Path.GetRandomFileName());
                File.WriteAllText(strFile, "");
                File.Delete(strFile);
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Whether a COM class is registered under the program id.
        /// </summary>
        private static bool IsRegistered(string p_strProgId)
        {
            using (RegistryKey objKey = Registry.ClassesRoot.OpenSubKey(p_strProgId))
            {
                return objKey != null;
            }
        }
    }
}
