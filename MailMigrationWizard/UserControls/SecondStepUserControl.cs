/*
 * Shows the files picked in the previous wizard step and exports them to Thunderbird mail folders.
 * The export runs on the UI thread. One MBOX writer serves the whole run, and for each file a
 * reader is created whose folder, mail and percentage events feed that writer, the status label
 * and the progress bar, with Application.DoEvents keeping the window painted. The writer's success
 * and failure events update counters shared by all files, and per-file and total counts from them
 * go into a CSV report. Previous puts the main form's step-one control back into its main panel.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.IO;
using System.Reflection;
using System.Text;
using System.Windows.Forms;
using log4net;
using TORTEZA.MailExaminerCommon;
using TORTEZA.Reader;
using TORTEZA.Reader.Reader2;
using TORTEZA.SysMessagingItems;
using TORTEZA.Writer;
using TORTEZA.Writer.SysWriterCommon;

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

        /// <summary>
        /// Folder the export writes the Thunderbird mail folders to
        /// </summary>
        public string m_strDestinationPath = "";

        /// <summary>
        /// Folder where the readers keep the mails they read during the export
        /// </summary>
        private string m_strTempPath = Path.Combine(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location), "Temp");
        /// <summary>
        /// Running totals over every file of one export, raised by the writer's events and reset to
        /// zero when an export starts; per-file numbers are differences from a snapshot taken
        /// before each file.
        /// </summary>
        private int m_iExportedCount = 0;
        private int m_iFailedCount = 0;

        internal Button btnPrevious;
        internal Button BtnExport;
        private Label lblSelectedFiles;
        private DataGridView dgvSelectedFiles;
        private FlowLayoutPanel pnlButtons;
        internal ProgressBar pbExport;
        internal Label lblStatus;

        public SecondStepUserControl(ExchangeImportExport p_ExportType, DataTable p_dtSelectedFiles, MainForm p_objMainForm, Hashtable p_htFilesAndCredentials)
        {
            InitializeComponent();
            m_ExportType = p_ExportType;
            m_dtSelectedFiles = p_dtSelectedFiles;
            m_objMainForm = p_objMainForm;
            m_htFilesAndCredentials = p_htFilesAndCredentials;
            // The grid is bound to the same table the export walks row by row, so the files it
            // lists are the files that get exported.
            dgvSelectedFiles.DataSource = m_dtSelectedFiles;
        }

        /// <summary>
        /// Goes back to step 1, where the files chosen are still listed.
        /// </summary>
        internal void btnPrevious_Click(object sender, EventArgs e)
        {
            try
            {
                // The step-one control instance held by the main form is put back, so whatever it
                // showed before is still there.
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
        /// Asks for the destination, then exports each file chosen into a Thunderbird mail folder there: the reader
        /// that Common.Strings.ReaderName names hands each folder and mail it finds to the Thunderbird writer.
        /// Counts the items written and failed, and writes the export report.
        /// </summary>
        internal void BtnExport_Click(object sender, EventArgs e)
        {
            try
            {
                using (LogicNP.FolderViewControl.FolderBrowserDialog folderBrowserDialog = new LogicNP.FolderViewControl.FolderBrowserDialog())
                {
                    folderBrowserDialog.Description = "Select the folder to export the Thunderbird mail folders to";
                    folderBrowserDialog.FolderBrowserDialogForm.Icon = Properties.Resources.prinovex;
                    // Cancelling the dialog ends the click here with nothing changed; the finally
                    // block still runs and leaves both buttons enabled.
                    if (DialogResult.OK != folderBrowserDialog.FolderBrowserDialogForm.ShowDialog())
                        return;
                    // An empty selection falls back to the folder view's root folder.
                    m_strDestinationPath = String.IsNullOrEmpty(folderBrowserDialog.SelectedPath) ? folderBrowserDialog.FolderView.RootFolder : folderBrowserDialog.SelectedPath;
                }
                // Both buttons stay disabled during the scan, because the DoEvents calls in the
                // reader callbacks would otherwise let a second click start another export or
                // leave the step mid-run; the finally block turns them back on.
                BtnExport.Enabled = btnPrevious.Enabled = false;
                m_objMainForm.panel_Step.BackgroundImage = Properties.Resources.Step_Mbox3;
                m_iExportedCount = m_iFailedCount = 0;
                StringBuilder sbReport = new StringBuilder("Source File,Exported,Failed" + Environment.NewLine);
                // One reader kind is chosen for all files: EML when Common.Strings.ReaderName is
                // "EML", MBOX for any other value.
                IReaderFactory2 objReaderFactory = Common.Strings.ReaderName == "EML" ? (IReaderFactory2)new TORTEZA.MsgEngine.EMLFactoryClass() : new TORTEZA.MsgEngine.MBOXFactoryClass();
                // A single writer, rooted at the Thunderbird subfolder of the destination,
                // receives the folders and mails of every file and is released only after the last
                // one.
                IWriter objWriter = new TORTEZA.MboxWriter.MboxWriterFactory().CreateInstance(new CreateWriterParams { p_strPath = Path.Combine(m_strDestinationPath, "Thunderbird"), UseMboxWriterForThunderbird = true });
                objWriter.OnExportSuccess += delegate(ItemInfo p_objItemInfo) { m_iExportedCount++; };
                objWriter.OnExportFailure += delegate(ItemInfo p_objItemInfo) { m_iFailedCount++; };
                for (int iFile = 0; iFile < m_dtSelectedFiles.Rows.Count; iFile++)
                {
                    string strFile = m_dtSelectedFiles.Rows[iFile][Common.Strings.FileName].ToString();
                    // Snapshot of the running totals before this file; e.g. totals of 40 and 2
                    // before and 55 and 3 after give this file 15 exported and 1 failed.
                    int iExported = m_iExportedCount, iFailed = m_iFailedCount;
                    // Maps each folder path the reader reports to the copy handed to the writer;
                    // mails are routed by their folder path, so the reader must raise a folder
                    // before its mails, as MBOXReader does.
                    Dictionary<string, Folder> dictFolders = new Dictionary<string, Folder>();
                    // The reader writes the messages it splits out into m_strTempPath, which is
                    // removed only once all files are done.
                    IReader objReader = objReaderFactory.CreateInstance(strFile, m_strTempPath, "{01B5D572-D8B6-4ae0-95A2-01AA812F54B4}");
                    // each folder the reader finds becomes a Thunderbird mail folder of its name at the destination
                    objReader.eGetFolder += delegate(Folder p_objFolder)
                    {
                        // The copy keeps the folder's ID, mailbox, parent and name but has an
                        // empty path, and this same object is passed to AddFolder and later to
                        // AddItem.
                        dictFolders[p_objFolder.m_folderPath] = new Folder(p_objFolder.m_objFolderID, p_objFolder.m_strMailboxName, p_objFolder.m_strParentFolderID, p_objFolder.m_strFolderName) { m_folderPath = "" };
                        objWriter.AddFolder(dictFolders[p_objFolder.m_folderPath]);
                    };
                    objReader.eGetMail += delegate(Mail p_objMail)
                    {
                        objWriter.AddItem(dictFolders[p_objMail.m_strFolderPath], new TORTEZA.Writer.SysWriterCommon.CreateParams { objGenericMsgItem = p_objMail });
                        lblStatus.Text = "Exporting " + strFile + ": " + (m_iExportedCount - iExported) + " items exported, " + (m_iFailedCount - iFailed) + " failed";
                        Application.DoEvents();
                    };
                    objReader.eGetPercentage += delegate(int p_iPercent)
                    {
                        // Overall progress spreads each file over an equal share; e.g. with 4
                        // files, file index 1 at 50% gives (100 + 50) / 4 = 37.
                        pbExport.Value = Math.Min(100, (iFile * 100 + p_iPercent) / m_dtSelectedFiles.Rows.Count);
                        Application.DoEvents();
                    };
                    // Scan is synchronous: every event for this file fires before it returns, so
                    // the report line that follows sees the file's final counts.
                    objReader.Scan(new ScanParams { m_objScanType = ScanType.Full, m_objMode = TORTEZA.MailExaminerCommon.Mode.CPC, m_objGetParams = new GetParams { ObjectFilter = new ObjectFilterOptions(), AttachFilter = new AttachFilterOptions() } });
                    sbReport.AppendLine(strFile + "," + (m_iExportedCount - iExported) + "," + (m_iFailedCount - iFailed));
                }
                objWriter.Release();
                sbReport.AppendLine("Total," + m_iExportedCount + "," + m_iFailedCount);
                string strReportPath = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location) + "\\ExportReport";
                Directory.CreateDirectory(strReportPath);
                // The report goes to an ExportReport folder beside the executable, named by the
                // time of writing; CreateDirectory does nothing if the folder already exists.
                File.WriteAllText(Path.Combine(strReportPath, "ExportReport_" + DateTime.Now.ToString("yyyyMMdd_HHmmss") + ".csv"), sbReport.ToString());
                deleteTempLocationFiles();
                pbExport.Value = 100;
                lblStatus.Text = "Export completed: " + m_iExportedCount + " items exported, " + m_iFailedCount + " failed, to " + m_strDestinationPath;
                // Reached only when no exception was thrown along the way.
                m_objMainForm.m_IsCompleted = true;
            }
            catch (Exception ex)
            {
                // Any exception ends the whole export: it is logged, the remaining files are
                // skipped, and no report is written.
                m_objLogFile.Error(CLASS_NAME + "->BtnExport_Click()", ex);
            }
            finally
            {
                BtnExport.Enabled = btnPrevious.Enabled = true;
            }
        }

        /// <summary>
        /// Removes what the export left in its temp folder.
        /// </summary>
        internal void deleteTempLocationFiles()
        {
            try
            {
                // The whole temp folder is deleted recursively; failures are logged, not thrown,
                // so a locked file leaves the export result standing.
                if (Directory.Exists(m_strTempPath)) Directory.Delete(m_strTempPath, true);
            }
            catch (Exception ex)
            {
                m_objLogFile.Error(CLASS_NAME + "->deleteTempLocationFiles()", ex);
            }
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

        /// <summary>
        /// OnCreateControl runs only once, when the handle is first made; when the wizard puts this
        /// same control back into a panel later, this moves focus to the list again. Before the
        /// handle exists the focus call is skipped.
        /// </summary>
        protected override void OnParentChanged(EventArgs e)
        {
            base.OnParentChanged(e);
            if (Parent != null && IsHandleCreated)
                dgvSelectedFiles.Focus();
        }

        /// <summary>
        /// Docking is laid out from the last control added to the first: the title label takes the
        /// top, the button panel the bottom edge with the status label and progress bar stacked
        /// above it, and the grid fills what remains. The right-to-left flow puts Export at the
        /// right with Previous to its left.
        /// </summary>
        private void InitializeComponent()
        {
            this.lblSelectedFiles = new Label();
            this.dgvSelectedFiles = new DataGridView();
            this.pnlButtons = new FlowLayoutPanel();
            this.btnPrevious = new Button();
            this.BtnExport = new Button();
            this.pbExport = new ProgressBar();
            this.lblStatus = new Label();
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
            // pbExport
            // 
            this.pbExport.Dock = DockStyle.Bottom;
            this.pbExport.Height = 20;
            // 
            // lblStatus
            // 
            this.lblStatus.Dock = DockStyle.Bottom;
            this.lblStatus.Height = 30;
            this.lblStatus.TextAlign = ContentAlignment.MiddleLeft;
            // 
            // SecondStepUserControl
            // 
            this.Controls.Add(this.dgvSelectedFiles);
            this.Controls.Add(this.pbExport);
            this.Controls.Add(this.lblStatus);
            this.Controls.Add(this.pnlButtons);
            this.Controls.Add(this.lblSelectedFiles);
            this.Padding = new Padding(10);
            this.ResumeLayout(false);
        }
    }
}
