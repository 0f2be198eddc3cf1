// Stands in for LogicNP.FolderViewControl (FolderBrowserDialog, FolderView), a commercial folder-browser
// control for the Windows shell. It hands the dialog on to the Windows Forms FolderBrowserDialog. The
// options of the LogicNP tree view that the Windows Forms dialog does not have (custom icons, drag and drop,
// renaming, hidden objects, special folders, info tips) are kept but change nothing.
namespace LogicNP.FolderViewControl
{
    using System;
    using System.Drawing;
    using System.Windows.Forms;

    /// <summary>
    /// Dialog in which the user picks a folder.
    /// </summary>
    public class FolderBrowserDialog : IDisposable
    {
        /// <summary>
        /// The Windows Forms dialog that is shown
        /// </summary>
        internal System.Windows.Forms.FolderBrowserDialog m_objDialog = new System.Windows.Forms.FolderBrowserDialog();

        /// <summary>
        /// Root folder given as a path, if any
        /// </summary>
        internal string m_strRootFolderPath = null;

        private FolderBrowserDialogForm m_objForm;

        private FolderView m_objFolderView;

        public FolderBrowserDialog()
        {
            m_objForm = new FolderBrowserDialogForm(this);
            m_objFolderView = new FolderView(this);
        }

        /// <summary>
        /// Text shown above the folder tree
        /// </summary>
        public string Description
        {
            set { m_objDialog.Description = value; }
        }

        /// <summary>
        /// The dialog's window: ShowDialog shows the folder browser
        /// </summary>
        public FolderBrowserDialogForm FolderBrowserDialogForm
        {
            get { return m_objForm; }
        }

        /// <summary>
        /// The folder tree of the dialog
        /// </summary>
        public FolderView FolderView
        {
            get { return m_objFolderView; }
        }

        /// <summary>
        /// Folder picked by the user (empty if none)
        /// </summary>
        public string SelectedPath
        {
            get { return m_objDialog.SelectedPath; }
            set { m_objDialog.SelectedPath = value; }
        }

        /// <summary>
        /// Special folder at the root of the tree; one that this machine does not have leaves the default root.
        /// </summary>
        public Environment.SpecialFolder RootFolder
        {
            set
            {
                if (Environment.GetFolderPath(value) != "")
                    m_objDialog.RootFolder = value;
            }
        }

        /// <summary>
        /// Folder at the root of the tree, as a path (null: the special folder's)
        /// </summary>
        public string RootFolderPath
        {
            set { m_strRootFolderPath = value; }
        }

        /// <summary>
        /// Root of the tree as a Windows shell item id list (null: none)
        /// </summary>
        public object RootFolderPIDL { get; set; }

        /// <summary>
        /// Whether the dialog offers to make a new folder
        /// </summary>
        public bool ShowNewFolderButton
        {
            set { m_objDialog.ShowNewFolderButton = value; }
        }

        public void Dispose()
        {
            m_objDialog.Dispose();
            m_objFolderView.Dispose();
            m_objForm.Dispose();
        }
    }

    /// <summary>
    /// Window of the folder browser dialog.
    /// </summary>
    public class FolderBrowserDialogForm : Form
    {
        private FolderBrowserDialog m_objOwner;

        internal FolderBrowserDialogForm(FolderBrowserDialog p_objOwner)
        {
            m_objOwner = p_objOwner;
        }

        /// <summary>
        /// Shows the folder browser and tells how the user closed it.
        /// </summary>
        public new DialogResult ShowDialog()
        {
            return m_objOwner.m_objDialog.ShowDialog();
        }
    }

    /// <summary>
    /// Folder tree of the dialog.
    /// </summary>
    public class FolderView : Control
    {
        private FolderBrowserDialog m_objOwner;

        internal FolderView(FolderBrowserDialog p_objOwner)
        {
            m_objOwner = p_objOwner;
        }

        /// <summary>
        /// Path of the folder at the root of the tree
        /// </summary>
        public string RootFolder
        {
            get { return m_objOwner.m_strRootFolderPath ?? Environment.GetFolderPath(m_objOwner.m_objDialog.RootFolder); }
        }

        public bool AllowDragDrop { get; set; }

        public bool AllowNodeRenaming { get; set; }

        public bool ExpandSelectedNode { get; set; }

        public bool ShowInfoTips { get; set; }

        public bool ShowHiddenObjects { get; set; }

        public bool ShowSpecialFolders { get; set; }

        /// <summary>
        /// Adds an icon for the tree's nodes (the Windows Forms dialog draws its own).
        /// </summary>
        public void AddCustomIcon(Icon p_objIcon)
        {
        }
    }
}
