/*
 * Keeps the list of source paths in three stores changed together: selectedFiles for duplicate
 * checks, the grid for display and m_DataTableSelectedFiles for the next step. The Add and Remove
 * buttons hand their work to ExchangeImportExportPresenter, which the constructor creates with
 * this control and the main window. Next refuses an empty table and otherwise passes the export
 * type and the presenter's files-and-credentials table on. The grid takes the focus when the
 * control is created and when it is placed in a new parent.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using log4net;
using MailMigrationWizard.Presenter.AddFileUserControlPresenter;
using SysFramework.Tools;

namespace MailMigrationWizard.UserControls.AddFileUserControls
{
    /// <summary>
    /// First step of the wizard: the list of the files to migrate, with Add files, Add folder, Remove,
    /// Search and Next. ExchangeImportExportPresenter does the work of the buttons.
    /// </summary>
    public class ExchangeImprotExportCtrl : UserControl
    {
        /// <summary>
        /// What the user picks: files or a folder
        /// </summary>
        public enum BrowseMode
        {
            FILE,
            FOLDER,
        }

        private string CLASS_NAME = "ExchangeImprotExportCtrl";
        public static ILog m_objLogFile = LogManager.GetLogger("ExchangeImprotExportCtrl");
        private ExchangeImportExportPresenter m_objPresenter = null;
        /// <summary>
        /// Set once in the constructor and passed to the presenter when Next is pressed.
        /// </summary>
        private ExchangeImportExport m_ExportType;

        /// <summary>
        /// Kind of the source files
        /// </summary>
        internal ScanTypeFilter m_ScanFilter = Classes.PropertiesMaintainer.m_AddFileScanFilter;

        /// <summary>
        /// Folder the user added last
        /// </summary>
        internal string m_AddFolderPath = "";

        /// <summary>
        /// Paths in the list
        /// </summary>
        internal List<string> selectedFiles = new List<string>();

        /// <summary>
        /// Paths in the list, one row each in the list's order, handed on to step 2
        /// </summary>
        internal DataTable m_DataTableSelectedFiles = new DataTable();

        internal DataGridView AddFileGridView;
        internal Button sysBtnSearch;
        internal Button btnAddFiles;
        internal Button btnAddFolder;
        internal Button btnRemove;
        internal Button btnNext;
        private Label lblTitle;
        private FlowLayoutPanel pnlButtons;

        public ExchangeImprotExportCtrl(ExchangeImportExport p_ExportType, MainForm p_objMainForm)
        {
            InitializeComponent();
            m_ExportType = p_ExportType;
            m_objPresenter = new ExchangeImportExportPresenter(this, p_objMainForm);
            m_DataTableSelectedFiles.Columns.Add(Common.Strings.FileName);
            // The enum prints by name, so with m_ScanFilter at MBOX the title reads "Add the MBOX
            // files to migrate".
            lblTitle.Text = "Add the " + m_ScanFilter + " files to migrate";
        }

        /// <summary>
        /// Lists the files, each once.
        /// </summary>
        internal void AddSingleFileInUI(string[] p_strFiles)
        {
            foreach (string strFile in p_strFiles)
            {
                // List.Contains compares exactly and case-sensitively, so "C:\a.mbox" and
                // "c:\a.mbox" are both listed.
                if (selectedFiles.Contains(strFile))
                    continue;
                selectedFiles.Add(strFile);
                // The grid row and the table row are added in the same pass, so row i of the grid
                // and row i of the table name the same path.
                AddFileGridView.Rows.Add(strFile);
                m_DataTableSelectedFiles.Rows.Add(strFile);
            }
            // Recomputed after every call, so an empty input array leaves Remove as it was only if
            // rows already existed.
            btnRemove.Enabled = AddFileGridView.Rows.Count > 0;
        }

        /// <summary>
        /// Lists the files of the folder.
        /// </summary>
        internal void AddFilesInUI(string p_strFolder)
        {
            try
            {
                // Only the folder's top level is read, not its subfolders. The sort makes the
                // listed order independent of the file system's order. If reading the folder
                // fails, the error is logged and nothing is added.
                string[] strFiles = Directory.GetFiles(p_strFolder);
                Array.Sort(strFiles);
                AddSingleFileInUI(strFiles);
            }
            catch (Exception ex)
            {
                m_objLogFile.Error(CLASS_NAME + "->AddFilesInUI()", ex);
            }
        }

        /// <summary>
        /// Lists the folder itself (a reader that reads a folder tree takes it whole).
        /// </summary>
        internal void AddFolderInUI(string p_strFolder)
        {
            AddSingleFileInUI(new string[] { p_strFolder });
        }

        internal void btnAddFiles_Click(object sender, EventArgs e)
        {
            m_objPresenter.sysBtnAddFileClick(BrowseMode.FILE);
        }

        internal void btnAddFolder_Click(object sender, EventArgs e)
        {
            m_objPresenter.sysBtnAddFileClick(BrowseMode.FOLDER);
        }

        internal void btnRemove_Click(object sender, EventArgs e)
        {
            m_objPresenter.btnRemoveClicked();
        }

        /// <summary>
        /// Goes on to step 2 with the files listed.
        /// </summary>
        internal void btnNext_Click(object sender, EventArgs e)
        {
            try
            {
                // Checks the table rather than the grid; this is the same test only while both are
                // changed together.
                if (m_DataTableSelectedFiles.Rows.Count == 0)
                    SysUtil.ShowAlert(MessageClass.strAppName, "Please add the files to migrate.", Choice.OK, IconType.Warning);
                else
                    m_objPresenter.NextBtnClicked(m_ExportType, m_objPresenter.m_htFilesAndCredentials);
            }
            catch (Exception ex)
            {
                m_objLogFile.Error(CLASS_NAME + "->btnNext_Click()", ex);
            }
        }

        /// <summary>
        /// The list takes the keyboard when the wizard shows this step: Mono leaves it with the step taken away,
        /// where the shortcut keys no longer reach the main window.
        /// </summary>
        protected override void OnCreateControl()
        {
            base.OnCreateControl();
            AddFileGridView.Focus();
        }

        protected override void OnParentChanged(EventArgs e)
        {
            base.OnParentChanged(e);
            // The first showing is handled in OnCreateControl; this covers a control that already
            // has a handle and is moved to a new parent.
            if (Parent != null && IsHandleCreated)
                AddFileGridView.Focus();
        }

        /// <summary>
        /// Docking is applied in reverse order of adding, so the top label and the bottom panel are
        /// placed first and the grid fills what is left. RightToLeft flow puts Next at the far
        /// right and Search at the far left.
        /// </summary>
        private void InitializeComponent()
        {
            this.lblTitle = new Label();
            this.AddFileGridView = new DataGridView();
            this.pnlButtons = new FlowLayoutPanel();
            this.btnNext = new Button();
            this.btnRemove = new Button();
            this.btnAddFolder = new Button();
            this.btnAddFiles = new Button();
            this.sysBtnSearch = new Button();
            this.SuspendLayout();
            // 
            // lblTitle
            // 
            this.lblTitle.Dock = DockStyle.Top;
            this.lblTitle.Height = 30;
            this.lblTitle.TextAlign = ContentAlignment.MiddleLeft;
            // 
            // AddFileGridView
            // 
            this.AddFileGridView.AllowUserToAddRows = false;
            this.AddFileGridView.AllowUserToDeleteRows = false;
            this.AddFileGridView.AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.Fill;
            this.AddFileGridView.BackgroundColor = Color.White;
            this.AddFileGridView.Columns.Add("FileName", "File Name");
            this.AddFileGridView.Dock = DockStyle.Fill;
            this.AddFileGridView.MultiSelect = true;
            this.AddFileGridView.ReadOnly = true;
            this.AddFileGridView.RowHeadersVisible = false;
            this.AddFileGridView.SelectionMode = DataGridViewSelectionMode.FullRowSelect;
            // 
            // pnlButtons
            // 
            this.pnlButtons.Controls.Add(this.btnNext);
            this.pnlButtons.Controls.Add(this.btnRemove);
            this.pnlButtons.Controls.Add(this.btnAddFolder);
            this.pnlButtons.Controls.Add(this.btnAddFiles);
            this.pnlButtons.Controls.Add(this.sysBtnSearch);
            this.pnlButtons.Dock = DockStyle.Bottom;
            this.pnlButtons.FlowDirection = FlowDirection.RightToLeft;
            this.pnlButtons.Height = 40;
            // 
            // btnNext
            // 
            this.btnNext.Size = new Size(100, 28);
            this.btnNext.Text = "Next >";
            this.btnNext.Click += new EventHandler(this.btnNext_Click);
            // 
            // btnRemove
            // 
            this.btnRemove.Enabled = false;
            this.btnRemove.Size = new Size(100, 28);
            this.btnRemove.Text = "Remove";
            this.btnRemove.Click += new EventHandler(this.btnRemove_Click);
            // 
            // btnAddFolder
            // 
            this.btnAddFolder.Size = new Size(100, 28);
            this.btnAddFolder.Text = "Add Folder";
            this.btnAddFolder.Click += new EventHandler(this.btnAddFolder_Click);
            // 
            // btnAddFiles
            // 
            this.btnAddFiles.Size = new Size(100, 28);
            this.btnAddFiles.Text = "Add Files";
            this.btnAddFiles.Click += new EventHandler(this.btnAddFiles_Click);
            // 
            // sysBtnSearch
            // 
            this.sysBtnSearch.Size = new Size(100, 28);
            this.sysBtnSearch.Text = "Search";
            // 
            // ExchangeImprotExportCtrl
            // 
            this.Controls.Add(this.AddFileGridView);
            this.Controls.Add(this.pnlButtons);
            this.Controls.Add(this.lblTitle);
            this.Padding = new Padding(10);
            this.ResumeLayout(false);
        }
    }
}
