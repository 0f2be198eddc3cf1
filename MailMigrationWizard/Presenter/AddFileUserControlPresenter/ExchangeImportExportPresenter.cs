/*
 * Presenter behind the add-file step: it opens a file or folder picker, pushes the chosen paths
 * into the control's grid, removes selected rows, and moves the wizard to the second step. Paths
 * picked by folder browsing are remembered in m_AddFolderPath and later handed to the second-step
 * control, so a folder browse must happen on the same instance before Next for that path to be
 * set. The grid rows, the control's data table and its selectedFiles collection are kept in step
 * by row index during removal. Moving to the next step needs the constructor that takes the main
 * form.
 */
using System;
using System.Collections;
using System.Windows.Forms;
using log4net;
using Microsoft.Win32;
using System.Management;
using System.Collections.Generic;
using Common;

namespace MailMigrationWizard.Presenter.AddFileUserControlPresenter
{
    public class ExchangeImportExportPresenter
    {

        internal UserControls.AddFileUserControls.ExchangeImprotExportCtrl m_objExchangeImpExpCtrl = null;
        /// <summary>
        /// Created only in NextBtnClicked, replacing any earlier instance.
        /// </summary>
        internal UserControls.SecondStepUserControl m_objSecondStepUserControl = null;
        public string m_AddFilePath = "";
        /// <summary>
        /// Set by BrowseFolder to the picked folder or the view's root folder, and passed to the
        /// second step as its selected folder path.
        /// </summary>
        public string m_AddFolderPath = "";
        /// <summary>
        /// Static, so every presenter instance writes through the same logger.
        /// </summary>
        public static log4net.ILog m_objLogFile = LogManager.GetLogger("ExchangeImportExportPresenter");
        #region Constructors

        private string CLASS_NAME = "ExchangeImportExportPresenter";
        private MainForm m_objMainForm;
        /// <summary>
        /// Replaced in NextBtnClicked by the caller's table, so both refer to the same Hashtable
        /// object.
        /// </summary>
        internal Hashtable m_htFilesAndCredentials = new Hashtable();
        /// <summary>
        /// Leaves m_objMainForm null, so an instance built here cannot complete NextBtnClicked for
        /// Thunderbird; the null dereference is rethrown there.
        /// </summary>
        public ExchangeImportExportPresenter(UserControls.AddFileUserControls.ExchangeImprotExportCtrl exchangeImprotExportCtrl)
        {
            m_objExchangeImpExpCtrl = exchangeImprotExportCtrl;
        }
        public ExchangeImportExportPresenter(UserControls.AddFileUserControls.ExchangeImprotExportCtrl exchangeImprotExportCtrl, MainForm p_objMainForm)
        {
            m_objExchangeImpExpCtrl = exchangeImprotExportCtrl;
            this.m_objMainForm = p_objMainForm;
        }
        #endregion


        /// <summary>
        /// Add button in ExchangeImport export control
        /// </summary>
        /// <param name="p_BrowseMode"></param>
        internal void sysBtnAddFileClick(UserControls.AddFileUserControls.ExchangeImprotExportCtrl.BrowseMode p_BrowseMode)
        {
            string METHOD_NAME = "sysBtnAddFileClick";
            // BrowseFile has no handler of its own, so its failures are logged here; BrowseFolder
            // catches its own exceptions and never reaches this log.
            try
            {
                //If file
                if (p_BrowseMode == UserControls.AddFileUserControls.ExchangeImprotExportCtrl.BrowseMode.FILE)
                    BrowseFile();
                //else folder
                else
                    BrowseFolder();
            }
            catch (System.Exception ex)
            {
                m_objLogFile.Error(CLASS_NAME + " -> " + METHOD_NAME, ex);
            }
        }

        /// <summary>
        /// Method to open the FolderBrowserDialog to browse the folder
        /// </summary>
        private void BrowseFolder()
        {
            // Both this try and the inner one catch and discard every exception without logging.
            try
            {

                // Instantiate my view of a standard folder browser dialog.
                LogicNP.FolderViewControl.FolderBrowserDialog folderBrowserDialog = new LogicNP.FolderViewControl.FolderBrowserDialog();
                // Called before Description and the icon are set; that call also resets
                // SelectedPath and the root settings on the dialog.
                SetFolderBrowserDialogProperties(folderBrowserDialog);
                // The scan filter's enum name forms the prompt, e.g. PST gives "Select folder that
                // contains PST Files".
                folderBrowserDialog.Description = "Select folder that contains " + m_objExchangeImpExpCtrl.m_ScanFilter.ToString() + " Files";
                folderBrowserDialog.FolderBrowserDialogForm.Icon = MailMigrationWizard.Properties.Resources.prinovex;

                // Show the folder browser dialog.
                try
                {
                    // Get the result of the dialog.
                    if (DialogResult.OK == folderBrowserDialog.FolderBrowserDialogForm.ShowDialog())
                    {
                        //folder scanning
                        if (Common.Strings.ReaderName == "EML")
                        {
                            // For the EML reader the folder itself is added through AddFolderInUI;
                            // other readers pass it to AddFilesInUI instead.
                            if (!String.IsNullOrEmpty(folderBrowserDialog.SelectedPath))
                            {
                                m_objExchangeImpExpCtrl.AddFolderInUI(folderBrowserDialog.SelectedPath);
                                m_objExchangeImpExpCtrl.m_AddFolderPath = folderBrowserDialog.SelectedPath;
                                m_AddFolderPath = folderBrowserDialog.SelectedPath;

                            }
                            else
                            {
                                // With no selected path, the folder view's root folder is used as
                                // the chosen folder.
                                m_objExchangeImpExpCtrl.AddFolderInUI(folderBrowserDialog.FolderView.RootFolder);
                                m_objExchangeImpExpCtrl.m_AddFolderPath = folderBrowserDialog.FolderView.RootFolder;
                                m_AddFolderPath = folderBrowserDialog.FolderView.RootFolder;

                            }
                        }
                        else
                        {
                            if (!String.IsNullOrEmpty(folderBrowserDialog.SelectedPath))
                            {
                                m_objExchangeImpExpCtrl.AddFilesInUI(folderBrowserDialog.SelectedPath);
                                m_objExchangeImpExpCtrl.m_AddFolderPath = folderBrowserDialog.SelectedPath;
                                m_AddFolderPath = folderBrowserDialog.SelectedPath;
                            }
                            else
                            {
                                m_objExchangeImpExpCtrl.AddFilesInUI(folderBrowserDialog.FolderView.RootFolder);
                                m_objExchangeImpExpCtrl.m_AddFolderPath = folderBrowserDialog.FolderView.RootFolder;
                                m_AddFolderPath = folderBrowserDialog.FolderView.RootFolder;

                            }
                        }
                        

                    }
                    folderBrowserDialog.Dispose();

                }
                catch (Exception ex)
                {
                }
            }
            catch (Exception ex)
            {
            }
        }

        /// <summary>
        /// set properties of a folder browser dialog.
        /// </summary>
        /// <param name="p_folderBrowserDialog"></param>
        private void SetFolderBrowserDialogProperties(LogicNP.FolderViewControl.FolderBrowserDialog p_folderBrowserDialog)
        {
            // A failure part way is logged and the dialog is still shown with whatever properties
            // were applied before it.
            try
            {
                //Add branding to icon
                p_folderBrowserDialog.FolderView.AddCustomIcon(MailMigrationWizard.Properties.Resources.prinovex);

                //do not allow drag/drop in the tree
                p_folderBrowserDialog.FolderView.AllowDragDrop = false;

                //do not allow editing node name
                p_folderBrowserDialog.FolderView.AllowNodeRenaming = false;

                //ADD FOLDERS expanded by default
                p_folderBrowserDialog.FolderView.ExpandSelectedNode = true;

                p_folderBrowserDialog.FolderView.Location = new System.Drawing.Point(0, 0);

                p_folderBrowserDialog.FolderView.Name = "m_folderView";

                //Add tooltips
                p_folderBrowserDialog.FolderView.ShowInfoTips = true;

                p_folderBrowserDialog.FolderView.TabIndex = 4;

                // RootFolder is set here and RootFolderPath and RootFolderPIDL are set to null
                // just below.
                p_folderBrowserDialog.RootFolder = System.Environment.SpecialFolder.Recent;

                //choose rootfolder
                p_folderBrowserDialog.RootFolderPath = null;

                p_folderBrowserDialog.RootFolderPIDL = null;

                p_folderBrowserDialog.SelectedPath = null;

                //need to disable it
                p_folderBrowserDialog.ShowNewFolderButton = false;

                p_folderBrowserDialog.FolderBrowserDialogForm.StartPosition = FormStartPosition.CenterScreen;

                p_folderBrowserDialog.FolderBrowserDialogForm.ShowIcon = true;

                //do not allow drag/drop in the tree
                p_folderBrowserDialog.FolderView.AllowDragDrop = false;

                //show the files/ folders that have hidden attribute
                p_folderBrowserDialog.FolderView.ShowHiddenObjects = true;

                //show special folders
                p_folderBrowserDialog.FolderView.ShowSpecialFolders = true;

            }
            catch (Exception ex)
            {
                m_objLogFile.Error(CLASS_NAME + " -> " + "SetFolderBrowserDialogProperties", ex);
            }
        }
        /// <summary>
        /// Method to open the OpenFileDialog to browse the files
        /// </summary>
        private void BrowseFile()
        {
            // The using block disposes the dialog even if ShowDialog or a UI call throws.
            using (System.Windows.Forms.OpenFileDialog objOpenFileDialog = new System.Windows.Forms.OpenFileDialog())
            {
                // Several files can be picked; all of them are passed on through FileNames.
                objOpenFileDialog.Multiselect = true;
                // PST, OST, EDB and DMG use filter strings from resources; MBOX and every other
                // scan type get an empty filter string.
                if(m_objExchangeImpExpCtrl.m_ScanFilter == ScanTypeFilter.PST)
                    objOpenFileDialog.Filter = (Properties.Resources.PSTFilter);
                else if(m_objExchangeImpExpCtrl.m_ScanFilter == ScanTypeFilter.OST)
                    objOpenFileDialog.Filter = (Properties.Resources.OSTFilter);
                else if(m_objExchangeImpExpCtrl.m_ScanFilter == ScanTypeFilter.EDB)
                    objOpenFileDialog.Filter = (Properties.Resources.EDBFilter);
                else if (m_objExchangeImpExpCtrl.m_ScanFilter == ScanTypeFilter.DMG)
                    objOpenFileDialog.Filter = (Properties.Resources.DMGFilter);

                else if (m_objExchangeImpExpCtrl.m_ScanFilter == ScanTypeFilter.MBOX)
                    objOpenFileDialog.Filter = "";
                else
                    objOpenFileDialog.Filter = "";
                
                if (DialogResult.OK == objOpenFileDialog.ShowDialog())
                {
                    // Only when a file name is present are the picked names handed to the control.
                    if (objOpenFileDialog.FileName != string.Empty)
                    {
                        m_objExchangeImpExpCtrl.AddSingleFileInUI(objOpenFileDialog.FileNames);
                    }
                }
            }
        }

        /// <summary>
        /// Called when Remove button is clicked.
        /// </summary>
        internal void btnRemoveClicked()
        {
            try
            {
                // Indices are collected first because removing rows changes both the selection and
                // the row positions.
                ArrayList removingIndex = new ArrayList();
                DataGridViewSelectedRowCollection selectedrows = m_objExchangeImpExpCtrl.AddFileGridView.SelectedRows;
                for (int i = 0; i < selectedrows.Count; i++)
                {
                    removingIndex.Add(selectedrows[i].Index);
                }

                // Walks from the last row down so RemoveAt never shifts a row still to be checked;
                // e.g. removing rows 1 and 3 of 5, row 3 goes first and row 1 keeps its index.
                for (int i = m_objExchangeImpExpCtrl.AddFileGridView.Rows.Count - 1; i >= 0; --i)
                {
                    DataGridViewRow row = m_objExchangeImpExpCtrl.AddFileGridView.Rows[i];
                    if (removingIndex.Contains(i))
                    {
                        // The first cell holds the file name, which is the key removed from
                        // selectedFiles.
                        String fileName = row.Cells[0].Value as String;
                        m_objExchangeImpExpCtrl.selectedFiles.Remove(fileName); 
                        m_objExchangeImpExpCtrl.AddFileGridView.Rows.RemoveAt(i);
                        // Removes the data table row at the same index, so grid rows and table
                        // rows must stay aligned one to one in the same order.
                        m_objExchangeImpExpCtrl.m_DataTableSelectedFiles.Rows.RemoveAt(i);
                        m_objExchangeImpExpCtrl.AddFileGridView.Refresh();
                    }
                }

                m_objExchangeImpExpCtrl.AddFileGridView.Refresh();
                // Remove is disabled once the grid is empty; it is not re-enabled here.
                if (m_objExchangeImpExpCtrl.AddFileGridView.Rows.Count == 0)
                {
                    m_objExchangeImpExpCtrl.btnRemove.Enabled = false;
                }

            }
            catch (Exception ex)
            {
                m_objLogFile.Error(CLASS_NAME + "-> btnRemove_Click()", ex);

            }
        }

        /// <summary>
        /// Called when Next button is clicked.
        /// </summary>
        internal void NextBtnClicked(ExchangeImportExport Export_Type, Hashtable p_htFilesAndCredentials)
        {
            // Stored before the try, so the caller's table is kept even if the step change fails.
            this.m_htFilesAndCredentials = p_htFilesAndCredentials;
            try
            {


                // Only Thunderbird changes the screen; every other export type leaves the current
                // step shown.
                if (Export_Type == ExchangeImportExport.Thunderbird)
                {


                    m_objMainForm.panel_Step.BackgroundImage = MailMigrationWizard.Properties.Resources.Step_Mbox2;
                    // The second step gets the export type, the control's table of selected files,
                    // the main form and the credentials table.
                    m_objSecondStepUserControl = new UserControls.SecondStepUserControl(Export_Type, m_objExchangeImpExpCtrl.m_DataTableSelectedFiles, m_objMainForm, m_htFilesAndCredentials);
                    // Empty string unless a folder browse on this presenter set it.
                    m_objSecondStepUserControl.m_selectedFolderPath = m_AddFolderPath;
                    m_objSecondStepUserControl.Dock = DockStyle.Fill;
                    // The panel is cleared first so the second step is the only control shown.
                    m_objMainForm.panel_Main.Controls.Clear();
                    m_objMainForm.panel_Main.Controls.Add(m_objSecondStepUserControl);
                    // The main form keeps its own reference to the new second-step control.
                    m_objMainForm.m_objSecondStepUsrCntrl = m_objSecondStepUserControl;
                    m_objMainForm.HomeToolStripBtn.Enabled = true;
                }

            }
            catch (Exception)
            {
                // Rethrown unchanged, unlike the other handlers here, which log and carry on.
                throw;
            }
        }
    }
}
