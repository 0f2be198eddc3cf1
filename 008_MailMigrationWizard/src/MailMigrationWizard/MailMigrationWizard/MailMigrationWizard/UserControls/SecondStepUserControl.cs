using System;
using System.Collections;
using System.Data;
using System.Drawing;
using System.Windows.Forms;
using log4net;

namespace MailMigrationWizard.UserControls
{
    /// <summary>
    /// Second step of the wizard: the files chosen in step 1, Export and Previous.
    /// </summary>
    public class SecondStepUserControl : UserControl
    {
        private string CLASS_NAME = "SecondStepUserControl";
        public static ILog m_objLogFile = LogManager.GetLogger("SecondStepUserControl");
        private ExchangeImportExport m_ExportType;
        private DataTable m_dtSelectedFiles = null;
        private MainForm m_objMainForm = null;
        private Hashtable m_htFilesAndCredentials = null;

        /// <summary>
        /// Folder the user added in step 1
        /// </summary>
        public string m_selectedFolderPath = "";

        internal Button btnPrevious;
        internal Button BtnExport;
        private Label lblSelectedFiles;
        private DataGridView dgvSelectedFiles;
        private FlowLayoutPanel pnlButtons;

        public SecondStepUserControl(ExchangeImportExport p_ExportType, DataTable p_dtSelectedFiles, MainForm p_objMainForm, Hashtable p_htFilesAndCredentials)
        {
            InitializeComponent();
            m_ExportType = p_ExportType;
            m_dtSelectedFiles = p_dtSelectedFiles;
            m_objMainForm = p_objMainForm;
            m_htFilesAndCredentials = p_htFilesAndCredentials;
            dgvSelectedFiles.DataSource = m_dtSelectedFiles;
        }

        /// <summary>
        /// Goes back to step 1, where the files chosen are still listed.
        /// </summary>
        internal void btnPrevious_Click(object sender, EventArgs e)
        {
            try
            {
                m_objMainForm.panel_Main.Controls.Clear();
                m_objMainForm.panel_Step.BackgroundImage = Properties.Resources.step_Mbox1;
                m_objMainForm.panel_Main.Controls.Add(m_objMainForm.m_objExchangeImpExpCtrl);
                m_objMainForm.HomeToolStripBtn.Enabled = false;
            }
            catch (Exception ex)
            {
                m_objLogFile.Error(CLASS_NAME + "->btnPrevious_Click()", ex);
            }
        }

        /// <summary>
        /// Exports the files chosen (the export comes with its own issue).
        /// </summary>
        internal void BtnExport_Click(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// Removes what the export left in its temp folder (the export comes with its own issue).
        /// </summary>
        internal void deleteTempLocationFiles()
        {
        }

        /// <summary>
        /// The list takes the keyboard when the wizard shows this step: Mono leaves it with the step taken away,
        /// where the shortcut keys no longer reach the main window.
        /// </summary>
        protected override void OnCreateControl()
        {
            base.OnCreateControl();
            dgvSelectedFiles.Focus();
        }

        protected override void OnParentChanged(EventArgs e)
        {
            base.OnParentChanged(e);
            if (Parent != null && IsHandleCreated)
                dgvSelectedFiles.Focus();
        }

        private void InitializeComponent()
        {
            this.lblSelectedFiles = new Label();
            this.dgvSelectedFiles = new DataGridView();
            this.pnlButtons = new FlowLayoutPanel();
            this.btnPrevious = new Button();
            this.BtnExport = new Button();
            this.SuspendLayout();
            // 
            // lblSelectedFiles
            // 
            this.lblSelectedFiles.Dock = DockStyle.Top;
            this.lblSelectedFiles.Height = 30;
            this.lblSelectedFiles.Text = "Files to migrate";
            this.lblSelectedFiles.TextAlign = ContentAlignment.MiddleLeft;
            // 
            // dgvSelectedFiles
            // 
            this.dgvSelectedFiles.AllowUserToAddRows = false;
            this.dgvSelectedFiles.AllowUserToDeleteRows = false;
            this.dgvSelectedFiles.AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.Fill;
            this.dgvSelectedFiles.BackgroundColor = Color.White;
            this.dgvSelectedFiles.Dock = DockStyle.Fill;
            this.dgvSelectedFiles.ReadOnly = true;
            this.dgvSelectedFiles.RowHeadersVisible = false;
            // 
            // pnlButtons
            // 
            this.pnlButtons.Controls.Add(this.BtnExport);
            this.pnlButtons.Controls.Add(this.btnPrevious);
            this.pnlButtons.Dock = DockStyle.Bottom;
            this.pnlButtons.FlowDirection = FlowDirection.RightToLeft;
            this.pnlButtons.Height = 40;
            // 
            // btnPrevious
            // 
            this.btnPrevious.Size = new Size(100, 28);
            this.btnPrevious.Text = "< Previous";
            this.btnPrevious.Click += new EventHandler(this.btnPrevious_Click);
            // 
            // BtnExport
            // 
            this.BtnExport.Size = new Size(100, 28);
            this.BtnExport.Text = "Export";
            this.BtnExport.Click += new EventHandler(this.BtnExport_Click);
            // 
            // SecondStepUserControl
            // 
            this.Controls.Add(this.dgvSelectedFiles);
            this.Controls.Add(this.pnlButtons);
            this.Controls.Add(this.lblSelectedFiles);
            this.Padding = new Padding(10);
            this.ResumeLayout(false);
        }
    }
}
