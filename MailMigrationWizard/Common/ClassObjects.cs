using System.Collections.Generic;
using System.Windows.Forms;

namespace Common
{
    /// <summary>
    /// Objects that the start hands to the wizard's windows.
    /// </summary>
    public static class ClassObjects
    {
        /// <summary>
        /// The wizard's keyboard shortcuts (null: none)
        /// </summary>
        public static ResourceStrManager ResourceStrManager = null;
    }

    /// <summary>
    /// The wizard's keyboard shortcuts: each key (with its modifiers) and the command it runs.
    /// </summary>
    public class ResourceStrManager
    {
        /// <summary>
        /// (int)Keys -> command name, as MainForm.ProcessCmdKey knows them
        /// </summary>
        public Dictionary<int, string> m_dictShortcutKeys = new Dictionary<int, string>();

        public ResourceStrManager()
        {
            m_dictShortcutKeys.Add((int)(Keys.Alt | Keys.A), "addfile");
            m_dictShortcutKeys.Add((int)(Keys.Alt | Keys.D), "addfolder");
            m_dictShortcutKeys.Add((int)(Keys.Alt | Keys.R), "remove");
            m_dictShortcutKeys.Add((int)(Keys.Alt | Keys.N), "next");
            m_dictShortcutKeys.Add((int)(Keys.Alt | Keys.V), "previous");
            m_dictShortcutKeys.Add((int)(Keys.Alt | Keys.E), "export");
            m_dictShortcutKeys.Add((int)(Keys.Alt | Keys.M), "home");
            m_dictShortcutKeys.Add((int)(Keys.Alt | Keys.B), "buy");
            m_dictShortcutKeys.Add((int)(Keys.Alt | Keys.P), "prerequisite");
            m_dictShortcutKeys.Add((int)Keys.F1, "help");
            m_dictShortcutKeys.Add((int)(Keys.Alt | Keys.U), "aboutus");
        }
    }
}
