/*
 * Hosts the wizard's main window, which checks the license arguments, reads product settings from
 * the protected appSettings section and shows the step control that matches the scan type set on
 * the form. The constructor fills static shared state first: PropertiesMaintainer, the shortcut
 * map and m_keyValueCollection. It then routes through LaunchApplication to
 * LoadAddFileAndFolderCtrl, which docks an ExchangeImprotExportCtrl into panel_Main. The Home
 * button later swaps that control, or a FirstStepUsrCntrl, back into panel_Main. ProcessCmdKey
 * turns mapped keystrokes into clicks on the current step controls. FormClosing asks for
 * confirmation, deletes temporary folders, stops the service host processes and then kills the
 * form's own process.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Configuration;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using Logger;
using MailMigrationWizard.UserControls;
using MailMigrationWizard.UserControls.AddFileUserControls;
using System.Xml.Serialization;
using log4net;
using SysFramework.Tools;


namespace MailMigrationWizard
{
    public class MainForm : Common.UserDefineProperties
    {
        #region Local Variable
        /// <summary>
        /// Local Variables
        /// </summary>				
        string CLASS_NAME = "MainForm";
        static ExceptionLogger m_LogObj = new ExceptionLogger("MainForm");
        /// <summary>
        /// The log4net logger that every method here writes to, including informational lines,
        /// which also go through Error.
        /// </summary>
        public static ILog m_objLogFile = LogManager.GetLogger("MainForm");
        private System.ComponentModel.IContainer components;
        /// <summary>
        /// Set only by the constructor from the license type; MainForm_Load uses it to pick the
        /// title suffix and to enable or disable the Buy items.
        /// </summary>
        public bool m_IsDemoVersion = false;
        public FirstStepUsrCntrl m_objFirstStepUsrCntrl = null;
        internal ExchangeImprotExportCtrl m_objExchangeImportExportCtrl = null;
        internal ExchangeImprotExportCtrl m_objExchangeImpExpCtrl = null;
        internal ExchangeUsrCntrl m_objExchangeUserCtrl = null;
        /// <summary>
        /// Remains null until another part of the wizard assigns it; ProcessCmdKey and
        /// ExitToolStripBtn_Click test for null before using it.
        /// </summary>
        public SecondStepUserControl m_objSecondStepUsrCntrl = null;
        /// <summary>
        /// Read by MainForm_FormClosing: when true, the close goes ahead without the confirmation
        /// prompt.
        /// </summary>
        public bool m_IsCompleted = false;
        /// <summary>
        /// Checked before m_IsCompleted in MainForm_FormClosing; when true it also skips the prompt
        /// and goes straight to cleanup.
        /// </summary>
        public bool m_bIsCancel = false;
        string m_strLNVersion = "";
        /// <summary>
        /// Maps an integer key code, including modifier bits, to an action name such as "next" that
        /// ProcessCmdKey switches on.
        /// </summary>
        internal Dictionary<int, string> m_dictShortcutKeys = new Dictionary<int, string>();
        /// <summary>
        /// Key Value Collection contains all configuration entries from the 
        /// Configuration 
        /// </summary>
        public static System.Configuration.KeyValueConfigurationCollection m_keyValueCollection = null;
        internal ScanTypeFilter scanFilter;
        #endregion
        #region User Defined Methods

        /// <summary>
        /// This Constructor intialize the Form Components at Run time, validates
        /// the license type and activation code and then launches the wizard
        /// for the configured scan type.
        /// </summary>
        public MainForm(string p_LicType, string p_actCode)
        {
            // InitializeComponent has to run first, because the designer code sets
            // Scan_Type_Filter to MBOX, Export_Type to Thunderbird and AccessToFileSystem to true,
            // and SetPropertiesMaintainer copies those values.
            InitializeComponent();
            SetPropertiesMaintainer();
            #region Electronic License System
            // A fresh empty collection makes GetSettingValue return null until
            // decryptConfigSection replaces it with the real settings.
            m_keyValueCollection = new KeyValueConfigurationCollection();
            // The shortcut map is replaced only when the resource manager exists; otherwise it
            // stays empty, and every key falls through to the base handler in ProcessCmdKey.
            if (Common.ClassObjects.ResourceStrManager != null)
            {
                m_dictShortcutKeys = Common.ClassObjects.ResourceStrManager.m_dictShortcutKeys;
            }
            // The decrypt step has to come before readAppSettings, because it loads
            // m_keyValueCollection, which GetSettingValue reads to build MessageClass.strAppName.
            decryptConfigSection("appSettings"); readAppSettings();
            // The comparison ignores case, so "demo" and "Demo" both match. A null license type
            // throws from the constructor, because nothing here catches it.
            if (p_LicType.ToUpper() == "DEMO")
            {
                //this license type is "DEMO"
                m_IsDemoVersion = true;
                // A demo license launches silently on either code 100 or 101; any other code
                // closes the form.
                if (p_actCode == "100" || p_actCode == "101")
                {
                    LaunchApplication(this.Scan_Type_Filter);
                }
                else
                {
                    //Close the main form.
                    this.Close();
                }
            }
            else if (p_LicType.ToUpper() == "FULL")
            {
                //this license type is "FULL"
                m_IsDemoVersion = false;
                // For a full license, 101 shows the activation alert before launching, 100
                // launches with no alert, and any other code closes the form.
                if (p_actCode == "101")
                {
                    SysUtil.ShowAlert(MessageClass.strAppName, "License activated successfully.");
                    LaunchApplication(this.Scan_Type_Filter);
                }
                else if (p_actCode == "100")
                {
                    LaunchApplication(this.Scan_Type_Filter);
                }
                else
                {
                    //Close the main form.
                    this.Close();
                }
            }
            else
            {
                // Any license type other than DEMO or FULL, such as "TRIAL", ends up here.
                SysUtil.ShowAlert(MessageClass.strAppName, "Error occurs while license validation.", Choice.OK, IconType.Error);
                this.Close();
            }
            #endregion
        }
        private void SetPropertiesMaintainer()
        {
            // Publishes the form's designer-set properties to the static PropertiesMaintainer so
            // other controls can read them without a MainForm reference; any failure is ignored
            // silently.
            try
            {
                Classes.PropertiesMaintainer.ExchangeServerConnectionVisibility = ExchangeServerConnectionUIVisibility;
                Classes.PropertiesMaintainer.m_AddFileScanFilter = this.Scan_Type_Filter;
                Classes.PropertiesMaintainer.m_AccessToFileSystem = this.AccessToFileSystem;
                Classes.PropertiesMaintainer.m_AdobeReader = this.AdobeReader;
                Classes.PropertiesMaintainer.m_Outlook = this.Outlook;
                Classes.PropertiesMaintainer.m_Redemption = this.Redemption;
                Classes.PropertiesMaintainer.m_NLSXBE = this.NLSXBE;
                Classes.PropertiesMaintainer.m_LotusNotes = this.LotusNotes;
            }
            catch (Exception)
            {
            }
        }
        /// <summary>
        /// This method creates the first step user control, runs the prerequisite
        /// check on the first run, loads the Domino interop assembly and removes
        /// the saved step data files.
        /// </summary>
        public void LaunchApplication()
        {
            try
            {
                #region FirstStepUsrCntrl
                //Create a FirstStepUsrCntrl object
                this.m_objFirstStepUsrCntrl = new FirstStepUsrCntrl(this, m_IsDemoVersion);
                //Set its position in the master usercontrol
                this.m_objFirstStepUsrCntrl.Dock = DockStyle.Fill;
                // InitializeComponent runs again only when the designer panels do not exist yet;
                // the constructor has already called it once.
                if (this.panel_Main == null)
                    InitializeComponent();
                this.DoubleBuffered = true;
                // Loads the log4net settings from the application's configuration file before the
                // logging calls below.
                log4net.Config.XmlConfigurator.Configure();
                // A missing IsFirstRun key makes ToUpper throw on null; the catch block logs that,
                // and the rest of the launch, including LoadDominoDll, is skipped.
                string strFirstTime = System.Configuration.ConfigurationManager.AppSettings["IsFirstRun"].ToUpper();
                if (strFirstTime.ToUpper() == "TRUE".ToUpper())
                {
                    // The prerequisite check runs automatically only on the first run; after that
                    // it runs only from the menu item or its shortcut.
                    checkPrerequisite(false);
                    #region Updating the same in config file
                    // Writes "false" back to the exe configuration file on disk. RefreshSection
                    // makes later ConfigurationManager.AppSettings reads see the new value instead
                    // of the cached one.
                    Configuration objConfig = System.Configuration.ConfigurationManager.OpenExeConfiguration(ConfigurationUserLevel.None);
                    objConfig.AppSettings.Settings["IsFirstRun"].Value = "false";
                    objConfig.Save(ConfigurationSaveMode.Modified);
                    ConfigurationManager.RefreshSection("appSettings");

                    #endregion
                }
                // The interop DLL is copied on every launch, not only on the first run.
                LoadDominoDll();
                // Deletes the saved step data files from the startup folder, so every launch
                // starts with no state kept from an earlier session.
                if (File.Exists(Path.Combine(Application.StartupPath, "MaintainSecondStepData.lnf")))
                {
                    File.Delete(Path.Combine(Application.StartupPath, "MaintainSecondStepData.lnf"));
                }
                if (File.Exists(Path.Combine(Application.StartupPath, "MaintainFirstStepData.lnf")))
                {
                    File.Delete(Path.Combine(Application.StartupPath, "MaintainFirstStepData.lnf"));
                }
                #endregion
            }
            catch (Exception ex)
            {
                m_objLogFile.Error(CLASS_NAME + "->LaunchApplication()", ex);
            }
        }

        /// <summary>
        /// Chooses the reader name and the step control from the scan type. Any value not listed,
        /// such as an undefined enum value, falls back to the parameterless overload.
        /// </summary>
        public void LaunchApplication(ScanTypeFilter p_scanTypeFilter)
        {
            try
            {
                switch (p_scanTypeFilter)
                {
                    case ScanTypeFilter.PST:
                        Common.Strings.ReaderName = "Microsoft Outlook";
                        LoadAddFileAndFolderCtrl();
                        break;
                    case ScanTypeFilter.OST:
                        Common.Strings.ReaderName = "Exchange Offline Storage";
                        LoadAddFileAndFolderCtrl();
                        break;
                    // MSG and DXL set no reader name and load no control, so panel_Main stays
                    // empty for these types.
                    case ScanTypeFilter.MSG:
                        break;
                    case ScanTypeFilter.MBOX:
                        Common.Strings.ReaderName = "MBOX";
                        LoadAddFileAndFolderCtrl();
                        break;
                    case ScanTypeFilter.LiveExchange:
                        Common.Strings.ReaderName = "MBOX";
                        LoadAddFileAndFolderCtrl();
                        break;
                    case ScanTypeFilter.EML:
                        Common.Strings.ReaderName = "EML";
                        LoadAddFileAndFolderCtrl();
                        break;
                    case ScanTypeFilter.EDB:
                        Common.Strings.ReaderName = "Microsoft Exchange Server";
                        LoadAddFileAndFolderCtrl();
                        break;
                    case ScanTypeFilter.DXL:
                        break;
                    default:
                        // Only this fallback path creates a FirstStepUsrCntrl, runs the first-run
                        // prerequisite check and copies the interop DLL.
                        LaunchApplication();
                        break;
                }
            }
            catch (Exception ex)
            {
                m_objLogFile.Error(CLASS_NAME + "->LaunchApplication()", ex);
            }
        }

        /// <summary>
        /// Builds the file and folder step. Without this call, panel_Main has no child control for
        /// the listed scan types.
        /// </summary>
        private void LoadAddFileAndFolderCtrl()
        {
            try
            {
                panel_Step.BackgroundImage = global::MailMigrationWizard.Properties.Resources.step_Mbox1;
                m_objLogFile.Error(MessageClass.strAppName + " Start Migration" + System.DateTime.Now.ToString());
                // The export type decides how the control is built. For Thunderbird, the search
                // button is hidden before the control is added. Any exception here is swallowed
                // without logging.
                m_objExchangeImpExpCtrl = new ExchangeImprotExportCtrl(this.Export_Type, this);
                if (this.Export_Type == ExchangeImportExport.Thunderbird) m_objExchangeImpExpCtrl.sysBtnSearch.Visible = false;
                m_objExchangeImpExpCtrl.Dock = DockStyle.Fill;
                // The control is kept in m_objExchangeImpExpCtrl, so HomeToolStripBtn_Click and
                // ProcessCmdKey can reach the same instance later.
                panel_Main.Controls.Add(m_objExchangeImpExpCtrl);
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Picks a version-specific Interop.Domino.dll from the Assembly subfolders and copies it
        /// into the startup folder. Any failure is ignored silently.
        /// </summary>
        private void LoadDominoDll()
        {
            string strCurrentDirectoryPath = "";
            string strLNDll = "";
            try
            {
                strCurrentDirectoryPath = Application.StartupPath;
                // ReadRegistry returns an empty string when the registry key is absent; that value
                // falls to the default case below.
                string strNotesVersion = ReadRegistry();
                m_objLogFile.Error(CLASS_NAME + "->LN Version: " + strNotesVersion);

                // Exact string match: "Lotus.NotesSession.7.0" maps to
                // Assembly\7.0\Interop.Domino.dll. An empty string, or an unlisted value such as
                // "Lotus.NotesSession.8.5", maps to Assembly\Default.
                switch (strNotesVersion)
                {
                    case "Lotus.NotesSession.6.5":
                        {
                            strLNDll = Path.Combine(strCurrentDirectoryPath, @"Assembly\6.5\Interop.Domino.dll");
                            break;
                        }
                    case "Lotus.NotesSession.6.53":
                        {
                            strLNDll = Path.Combine(strCurrentDirectoryPath, @"Assembly\6.53\Interop.Domino.dll");
                            break;
                        }
                    case "Lotus.NotesSession.7.0":
                        {
                            strLNDll = Path.Combine(strCurrentDirectoryPath, @"Assembly\7.0\Interop.Domino.dll");
                            break;
                        }
                    default:
                        {
                            strLNDll = Path.Combine(strCurrentDirectoryPath, @"Assembly\Default\Interop.Domino.dll");
                            break;
                        }
                }
                // Nothing is copied when the chosen source file is missing, and any existing copy
                // in the startup folder is left in place.
                if (File.Exists(strLNDll))
                {
                    try {
                        // The old copy is deleted first because File.Copy without the overwrite
                        // flag throws if the target exists. If the delete fails, the Copy below
                        // throws and the outer catch swallows it.
                        if (File.Exists(Path.Combine(strCurrentDirectoryPath, "Interop.Domino.dll"))) File.Delete(Path.Combine(strCurrentDirectoryPath, "Interop.Domino.dll"));
                    } catch (Exception) { }
                    File.Copy(strLNDll, Path.Combine(strCurrentDirectoryPath, "Interop.Domino.dll"));
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Shows the splash form and blocks the calling thread for 5000 ms with Thread.Sleep, then
        /// closes it.
        /// </summary>
        private void DisplaySplashScreen()
        {
            // Displaying Splash screen
            try
            {
                Splash oSplash = new Splash();
                oSplash.Show();
                Thread.Sleep(5000);
                oSplash.Close();
            }
            catch (Exception ex)
            {
                m_objLogFile.Error("MainForm->DisplaySplashScreen(): " + ex.Message);
                m_objLogFile.Error("MainForm->DisplaySplashScreen(): " + ex.StackTrace);
            }
        }

        /// <summary>
        /// Copies four support files from the startup folder into the given folder, overwriting
        /// them, then registers the copied PrinoVexInternal.dll silently with regsvr32.
        /// </summary>
        private bool RegisterLNCOM(string p_strLotusNotesPath)
        {
            bool isRegSuccess = false;
            string strCurrentDirectoryPath = "";
            try
            {
                strCurrentDirectoryPath = Application.StartupPath;

                // Each file is copied only if it exists in the startup folder, so a missing file
                // is skipped without an error.
                if (File.Exists(Path.Combine(strCurrentDirectoryPath, "ChilkatRelDll.lib"))) File.Copy(Path.Combine(strCurrentDirectoryPath, "ChilkatRelDll.lib"), Path.Combine(p_strLotusNotesPath, "ChilkatRelDll.lib"), true);
                if (File.Exists(Path.Combine(strCurrentDirectoryPath, "CkBaseRelDll.lib"))) File.Copy(Path.Combine(strCurrentDirectoryPath, "CkBaseRelDll.lib"), Path.Combine(p_strLotusNotesPath, "CkBaseRelDll.lib"), true);
                if (File.Exists(Path.Combine(strCurrentDirectoryPath, "lcppn.dll"))) File.Copy(Path.Combine(strCurrentDirectoryPath, "lcppn.dll"), Path.Combine(p_strLotusNotesPath, "lcppn.dll"), true);
                if (File.Exists(Path.Combine(strCurrentDirectoryPath, "PrinoVexInternal.dll"))) File.Copy(Path.Combine(strCurrentDirectoryPath, "PrinoVexInternal.dll"), Path.Combine(p_strLotusNotesPath, "PrinoVexInternal.dll"), true);
                try
                {
                    string strFilePath = Path.Combine(p_strLotusNotesPath, "PrinoVexInternal.dll");

                    // The /s switch suppresses regsvr32's dialogs. The path is quoted so that
                    // folders with spaces pass as one argument.
                    string strCmd = "/s \"" + strFilePath + "\"";
                    Process _Process = new Process();
                    _Process.StartInfo.FileName = "regsvr32.exe";
                    _Process.StartInfo.Arguments = strCmd;
                    _Process.StartInfo.UseShellExecute = false;
                    _Process.StartInfo.CreateNoWindow = true;
                    _Process.StartInfo.RedirectStandardOutput = true;
                    _Process.Start();
                    // Waits for regsvr32 to finish. The method returns true once the process has
                    // exited, because the exit code is not read.
                    _Process.WaitForExit();
                    _Process.Close();
                    isRegSuccess = true;
                    m_objLogFile.Error(CLASS_NAME + "->RegisterLNCOM(): \"PrinoVexInternal.dll\" registered successfully.");
                }
                catch (Exception)
                {
                }
            }
            catch (Exception ex)
            {
                // Errors thrown while copying land here and are logged; errors from the inner
                // registration block are swallowed without logging.
                m_objLogFile.Error(CLASS_NAME + "->RegisterLNCOM()", ex);
            }
            return isRegSuccess;
        }

        private void MainForm_Load(object sender, EventArgs e)
        {
            // Encrypting first saves the section to disk in protected form if it is plain.
            // Decrypting afterwards unprotects only the in-memory copy, without saving, and
            // reloads m_keyValueCollection from it.
            MainForm.encryptConfigSection("appSettings");
            MainForm.decryptConfigSection("appSettings");
            // The settings are read a second time here, after the reload, so the title below uses
            // the current company, product and version values.
            readAppSettings();
            deleteTempLocationFiles();
            // The title ends in " - Demo Version" or " - Full Version", for example "<Company>
            // <Product> <Version> - Full Version". A full license also disables both Buy entries.
            if (m_IsDemoVersion)
            {
                this.Text = MessageClass.strAppName + " " + MessageClass.strAppVersion + " - Demo Version";
            }
            else
            {
                this.Text = MessageClass.strAppName + " " + MessageClass.strAppVersion + " - Full Version";
                BuyToolStripBtn.Enabled = false;
                BuyToolStripMenuItem.Enabled = false;
            }
            FormBorderStyle = FormBorderStyle.Sizable;
            WindowState = FormWindowState.Maximized;
            // Sizes the window to the primary screen's working area, which excludes the taskbar,
            // after switching it to sizable and maximized.
            Bounds = Screen.PrimaryScreen.WorkingArea;
            MaximizeBox = true;
            // Home starts disabled, so the "home" shortcut in ProcessCmdKey does nothing until
            // something enables the button.
            HomeToolStripBtn.Enabled = false;
        }

        private void readAppSettings()
        {
            try
            {
                MessageClass.CompanyName = GetSettingValue("Company");
                MessageClass.strAppTitle = GetSettingValue("Product");
                // strAppName joins company and product with one space. If both lookups return
                // null, it becomes a single space.
                MessageClass.strAppName = MessageClass.CompanyName + " " + MessageClass.strAppTitle;
                MessageClass.strAppVersion = GetSettingValue("Version");
            }
            catch (Exception ex)
            {
                m_objLogFile.Error(CLASS_NAME + "->readAppSettings(): ", ex);
            }
        }
        /// <summary>
        /// This method is decrypting the config file of appSettings
        /// </summary>
        /// <returns>bool</returns>
        public static bool decryptConfigSection(string p_strSectName)
        {
            try
            {
                // Opens the configuration file of the running executable. If the section name is
                // not found, GetSection returns null, the next line throws, and the method returns
                // false.
                System.Configuration.Configuration objConfig = ConfigurationManager.OpenExeConfiguration(Application.ExecutablePath);
                ConfigurationSection objSection = objConfig.GetSection(p_strSectName);
                if (objSection.SectionInformation.IsProtected)
                    objSection.SectionInformation.UnprotectSection();
                // Whatever section name is passed, the collection kept is always the appSettings
                // settings of the freshly opened configuration.
                m_keyValueCollection = objConfig.AppSettings.Settings;
            }
            catch (Exception objException)
            {
                return false;
            }
            return true;
        }
        /// <summary>
        /// This method is encrypting the config file of appSettings
        /// </summary>
        public static bool encryptConfigSection(string p_strSectName)
        {
            try
            {
                // The section is protected with the DPAPI provider and saved only when it is not
                // already protected, so repeated calls leave an encrypted file unchanged.
                System.Configuration.Configuration objConfig = ConfigurationManager.OpenExeConfiguration(Application.ExecutablePath);
                ConfigurationSection objSection = objConfig.GetSection(p_strSectName);
                if (!objSection.SectionInformation.IsProtected)
                {
                    objSection.SectionInformation.ProtectSection(
                        "DataProtectionConfigurationProvider");
                    objConfig.Save();
                }
            }
            catch (Exception objException)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Gets the setting value from the configuratin file
        /// </summary>
        /// <param name="keyName">keyname to look into the keyValueCollection</param>
        public static string GetSettingValue(string keyName)
        {
            // Returns null when m_keyValueCollection is null or empty, or when the key is missing:
            // the indexer then yields null, .Value throws, and the empty catch block keeps the
            // null.
            string result = null;
            try
            {
                Configuration objConfiguration = ConfigurationManager.OpenExeConfiguration(Application.ExecutablePath);
                ConfigurationSection objSection = objConfiguration.GetSection("appSettings");

                if (m_keyValueCollection.Count != 0)
                {
                    if (objSection.SectionInformation.IsProtected)
                        objSection.SectionInformation.UnprotectSection();
                    // The value comes from the static collection loaded by decryptConfigSection,
                    // not from the configuration object opened above.
                    result = m_keyValueCollection[keyName].Value;
                }
            }
            catch (Exception objException)
            {
            }
            finally
            {
            }
            return result;
        }
        
        /// <summary>
        /// Returns the data of the first value under HKEY_CLASSES_ROOT\Lotus.NotesSession\CurVer,
        /// for example "Lotus.NotesSession.7.0". It returns an empty string when the key is absent
        /// or has no values.
        /// </summary>
        public string ReadRegistry()
        {
            string strLNVerion = string.Empty;
            String Key = "Lotus.NotesSession\\CurVer";
            try
            {
                //Open registry table specified by Key
                Microsoft.Win32.RegistryKey _RegKey = Microsoft.Win32.Registry.ClassesRoot.OpenSubKey(Key);
                if (_RegKey == null)
                {
                    //There is no such a registry table
                    return strLNVerion;
                }
                string[] values = _RegKey.GetValueNames();

                // Only the first value name is read; the loop breaks right after its data is
                // taken.
                foreach (string value in values)
                {
                    strLNVerion = _RegKey.GetValue(value).ToString();
                    break;
                    //This Registry table stores only one value
                }
            }
            catch (Exception ex)
            {
                m_objLogFile.Error(CLASS_NAME + "->ReadRegistry()", ex);
            }
            return strLNVerion;
        }
        /// <summary>
        /// Uses the same version-to-folder mapping as LoadDominoDll, but copies only when
        /// Interop.Domino.dll is not yet in the startup folder, so an existing copy is never
        /// replaced.
        /// </summary>
        public void LoadDominoAssembly(string p_strNotesVersion)
        {
            string strCurrentDirectoryPath = "";
            string strLNDll = "";
            try
            {
                m_objLogFile.Error(CLASS_NAME + "-> Lotus Notes Version : " + p_strNotesVersion);
                strCurrentDirectoryPath = Application.StartupPath;
                switch (p_strNotesVersion)
                {
                    case "Lotus.NotesSession.6.5":
                        {
                            strLNDll = Path.Combine(strCurrentDirectoryPath, @"Assembly\6.5\Interop.Domino.dll");
                            break;
                        }
                    case "Lotus.NotesSession.6.53":
                        {
                            strLNDll = Path.Combine(strCurrentDirectoryPath, @"Assembly\6.53\Interop.Domino.dll");
                            break;
                        }
                    case "Lotus.NotesSession.7.0":
                        {
                            strLNDll = Path.Combine(strCurrentDirectoryPath, @"Assembly\7.0\Interop.Domino.dll");
                            break;
                        }
                    default:
                        {
                            strLNDll = Path.Combine(strCurrentDirectoryPath, @"Assembly\Default\Interop.Domino.dll");
                            break;
                        }
                }
                // The source file's existence is not checked here. If it is missing, File.Copy
                // throws, and the catch block below logs the error.
                if (!File.Exists(Path.Combine(strCurrentDirectoryPath, "Interop.Domino.dll")))
                    File.Copy(strLNDll, Path.Combine(strCurrentDirectoryPath, "Interop.Domino.dll"));

            }
            catch (Exception ex)
            {
                m_objLogFile.Error(CLASS_NAME + "->LoadDominoAssembly()", ex);
            }

        }

        protected override CreateParams CreateParams
        {
            get
            {
                // Each read of this property ORs two extended window style bits into the base
                // creation parameters.
                CreateParams cp = base.CreateParams;
                cp.ExStyle |= 0x02000000;
                cp.ExStyle |= 0x00080000;
                return cp;
            }
        }

        private void MainForm_FormClosing(object sender, FormClosingEventArgs e)
        {
            try
            {
                // A cancel flag or a completed run skips the prompt. Otherwise, any answer other
                // than Yes, including Cancel and No, sets e.Cancel and stops the close before any
                // cleanup.
                if (m_bIsCancel)
                {
                }
                else if (!m_IsCompleted)
                {
                    if (SysUtil.ShowAlert(MessageClass.strAppName, "Are you sure you want to close the application?", Choice.YesNoCancel, IconType.Question) != DialogResult.Yes)
                    {
                        e.Cancel = true;
                        return;
                    }
                }
                deleteTempLocationFiles(); 
                // Kills every process named MailMigrationWCFServiceHost, not only those started by
                // this wizard.
                Process[] procServiceHosts = System.Diagnostics.Process.GetProcessesByName("MailMigrationWCFServiceHost");
                foreach (Process proc in procServiceHosts)
                {
                    if (proc.ProcessName == "MailMigrationWCFServiceHost")
                    {
                        proc.Kill();
                    }
                }
                try
                {
                    // Both folders sit next to the executing assembly and are deleted recursively.
                    // Each deletion has its own catch, so a locked file in one folder does not
                    // stop the other.
                    string strFolderPath = System.IO.Path.Combine(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location), "EncryptFolderName");
                    if (Directory.Exists(strFolderPath)) Directory.Delete(strFolderPath, true);
                }
                catch (Exception)
                {
                }
                try
                {
                    string strFolderPath = System.IO.Path.Combine(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location), "Temp");
                    if (Directory.Exists(strFolderPath)) Directory.Delete(strFolderPath, true);
                }
                catch (Exception)
                {
                }
                // Only the process whose Id matches the current one is killed. This ends the
                // application at once, so nothing that would normally run after FormClosing runs.
                Process[] procWizards = System.Diagnostics.Process.GetProcessesByName("MailMigrationWizard");
                foreach (Process proc in procWizards)
                {
                    if (proc.ProcessName == "MailMigrationWizard" && proc.Id == Process.GetCurrentProcess().Id)
                    {
                        proc.Kill();
                    }
                }
            }
            catch (Exception ex)
            {
                m_objLogFile.Error(CLASS_NAME + "->MainForm_FormClosing(): ", ex);
            }
        }

		/// <summary>
		/// This method is used to delete the Export Report Files and empty the temp folder
		/// after closing MailMigrationWizard
		/// </summary>

		internal void deleteTempLocationFiles()
		{
			try
			{
				// If the ExportReport folder does not exist, GetFiles throws
				// DirectoryNotFoundException, which is logged below.
				string strReportPath = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location) + "\\ExportReport";

					string[] strFiles = Directory.GetFiles(strReportPath);
					foreach (string strFile in strFiles)
					{
						// Each delete is wrapped separately, so a locked file is skipped and the
						// remaining files are still deleted.
						try
						{
							File.Delete(strFile);
						}
						catch (Exception)
						{
						}
					}
			}
			catch (Exception ex)
			{
				m_objLogFile.Error(CLASS_NAME + "->deleteTempLocationFiles()", ex);
			}
		}

        #endregion

        #region Form Event Methods
        private void CheckPreReqToolStripMenuItem_Click(object sender, EventArgs e)
        {
            checkPrerequisite(false);
        }
        /// <summary>
        /// Copies the form's prerequisite flags into a Requisite object and passes it with
        /// CheckOnce to SysUtil. Both callers in this class pass false.
        /// </summary>
        private void checkPrerequisite(Boolean CheckOnce)
        {
            try
            {
                Requisite m_SystemPrerequisite = new Requisite();
                m_SystemPrerequisite.AccessToFileSystem = this.AccessToFileSystem;
                m_SystemPrerequisite.LotusNotes = this.LotusNotes;
                m_SystemPrerequisite.NLSXBE = this.NLSXBE;
                m_SystemPrerequisite.Outlook = this.Outlook;
                m_SystemPrerequisite.Redemption = this.Redemption;
                SysFramework.Tools.SysUtil.CheckPrerequisite(m_SystemPrerequisite, CheckOnce);
                // DoEvents processes pending window messages before control returns to the caller.
                Application.DoEvents();
            }
            catch (Exception ex)
            {
                m_objLogFile.Error(CLASS_NAME + " -> checkPrerequisite() " + ex.Message);
                m_objLogFile.Error("Stack Strace :: " + ex.StackTrace);
            }
        }

        private void BuyToolStripMenuItem_Click(object sender, EventArgs e)
        {
            try
            {
                // Opens the BuyLink configuration value through the shell. A missing key or a
                // failed start is logged, not shown.
                System.Diagnostics.Process.Start(System.Configuration.ConfigurationManager.AppSettings["BuyLink"]);
            }
            catch (Exception ex)
            {
                m_objLogFile.Error(CLASS_NAME + "->BuyToolStripMenuItem_Click(): ", ex);
            }
        }

        private void AboutUSToolStripMenuItem_Click(object sender, EventArgs e)
        {
            try
            {
                // The product link passed to the About box comes from the ProductUrl setting; any
                // failure is ignored silently.
                SysUtil.ShowAboutUs(MessageClass.CompanyName, MessageClass.strAppName, MessageClass.strAppVersion, System.Configuration.ConfigurationManager.AppSettings["ProductUrl"]);
            }
            catch (Exception)
            {
            }
        }
        private void HelpContentsToolStripMenuItem_Click(object sender, EventArgs e)
        {
            try
            {
                System.Diagnostics.Process.Start(System.Configuration.ConfigurationManager.AppSettings["HelpLink"]);
            }
            catch (Exception ex)
            {
                m_objLogFile.Error(CLASS_NAME + "->HelpContentsToolStripMenuItem_Click(): ", ex);
            }
        }
        private void ExitToolStripMenuItem_Click(object sender, EventArgs e)
        {
            this.Close();
        }
        private void HomeToolStripBtn_Click(object sender, EventArgs e)
        {
            try
            {
                // Controls.Clear removes the current step control without disposing it, which is
                // what lets a cached control instance be added back below.
                panel_Main.Controls.Clear();
                panel_Step.BackgroundImage =  global::MailMigrationWizard.Properties.Resources.FirstStep;
                HomeToolStripBtn.Enabled = false;
                // Exchange_Import and Thunderbird return to the cached import/export control,
                // creating it on first use. Every other export type returns to the first-step
                // control.
                if (this.Export_Type == ExchangeImportExport.Exchange_Import || this.Export_Type == ExchangeImportExport.Thunderbird)
                {
                    if (m_objExchangeImpExpCtrl != null)
                    {
                        panel_Main.Controls.Add(m_objExchangeImpExpCtrl);
                    }
                    else
                    {
                        m_objExchangeImpExpCtrl = new ExchangeImprotExportCtrl(this.Export_Type, this);
                        m_objExchangeImpExpCtrl.Dock = DockStyle.Fill;
                        if (this.Export_Type == ExchangeImportExport.Thunderbird) m_objExchangeImpExpCtrl.sysBtnSearch.Visible = false;
                        panel_Main.Controls.Add(m_objExchangeImpExpCtrl);
                    }
                }
                else
                {
                    if (m_objFirstStepUsrCntrl != null)
                    {
                        panel_Main.Controls.Add(m_objFirstStepUsrCntrl);
                    }
                    else
                    {
                        m_objFirstStepUsrCntrl = new FirstStepUsrCntrl(this, m_IsDemoVersion);
                        m_objFirstStepUsrCntrl.Dock = DockStyle.Fill;
                        panel_Main.Controls.Add(m_objFirstStepUsrCntrl);
                    }
                }
            }
            catch (Exception ex)
            {
                m_objLogFile.Error(CLASS_NAME + "->HomeToolStripBtn_Click(): ", ex);
            }
        }
        private void ExportToolStripBtn_Click(object sender, EventArgs e)
        {

        }

        private void SupportToolStripBtn_Click(object sender, EventArgs e)
        {

        }

        private void BuyToolStripBtn_Click(object sender, EventArgs e)
        {
            try
            {
                System.Diagnostics.Process.Start(System.Configuration.ConfigurationManager.AppSettings["BuyLink"]);
            }
            catch (Exception ex)
            {
                m_objLogFile.Error(CLASS_NAME + "->BuyToolStripBtn_Click(): ", ex);
            }
        }

        private void HelpToolStripBtn_Click(object sender, EventArgs e)
        {
            try
            {
                System.Diagnostics.Process.Start(System.Configuration.ConfigurationManager.AppSettings["HelpLink"]);
            }
            catch (Exception ex)
            {
                m_objLogFile.Error(CLASS_NAME + "->HelpToolStripBtn_Click(): ", ex);
            }
        }
        private void ExitToolStripBtn_Click(object sender, EventArgs e)
        {
            // The second step's temporary files are removed before Close, which then runs
            // MainForm_FormClosing and its prompt.
            if (m_objSecondStepUsrCntrl != null)
                m_objSecondStepUsrCntrl.deleteTempLocationFiles();
            this.Close();
        }
        #endregion
        private void pictureBox2_Click(object sender, EventArgs e)
        {

        }
        protected override bool ProcessCmdKey(ref Message msg, Keys keyData)
        {
            string keyPress = "";
            // The lookup key is the full keyData value, modifiers included, so Alt+F and F are
            // separate entries. An unmapped key leaves keyPress empty and reaches the default
            // branch.
            if (m_dictShortcutKeys.ContainsKey((int)keyData))
            {
                m_dictShortcutKeys.TryGetValue((int)keyData, out keyPress);
            }
            // Action names are matched in lower case, so a map entry of "Next" or "NEXT" both
            // trigger the next-step action.
            switch (keyPress.ToLower())
            {
                case "addfolder":
                    {
                        if (m_objExchangeImpExpCtrl != null)
                        {
                            m_objExchangeImpExpCtrl.btnAddFolder_Click(m_objExchangeImpExpCtrl.btnAddFolder, new EventArgs());
                        }
                    }
                    break;
                case "remove":
                    {
                        if (m_objExchangeImpExpCtrl != null)
                        {
                            m_objExchangeImpExpCtrl.btnRemove_Click(m_objExchangeImpExpCtrl.btnRemove, new EventArgs());
                        }
                    }
                    break;
                case "next":
                    {
                        if (m_objExchangeImpExpCtrl != null)
                        {
                            m_objExchangeImpExpCtrl.btnNext_Click(m_objExchangeImpExpCtrl.btnNext, new EventArgs());
                        }
                    }
                    break;
                case "home":
                    {
                        // Home and Buy run only while their buttons are enabled, so a full
                        // license, which disables Buy, ignores the "buy" shortcut.
                        if (HomeToolStripBtn.Enabled)
                        {
                            HomeToolStripBtn_Click(HomeToolStripBtn, new EventArgs());
                        }
                    }
                    break;
                case "buy":
                    {
                        if (BuyToolStripBtn.Enabled)
                        {
                            BuyToolStripBtn_Click(BuyToolStripBtn, new EventArgs());
                        }
                    }
                    break;
                case "previous":
                    {
                        if (m_objSecondStepUsrCntrl != null)
                        {
                            m_objSecondStepUsrCntrl.btnPrevious_Click(m_objSecondStepUsrCntrl.btnPrevious, new EventArgs());
                        }
                    }
                    break;
                case "export":
                    {
                        if (m_objSecondStepUsrCntrl != null)
                        {
                            m_objSecondStepUsrCntrl.BtnExport_Click(m_objSecondStepUsrCntrl.BtnExport, new EventArgs());
                        }
                    }
                    break;
                case "prerequisite":
                    {
                        // Prerequisite, help and about run without any null check, because they
                        // use only this form's own items.
                        CheckPreReqToolStripMenuItem_Click(CheckPreReqToolStripMenuItem, new EventArgs());
                    }
                    break;
                case "help":
                    {
                        HelpContentsToolStripMenuItem_Click(HelpToolStripBtn, new EventArgs());
                    }
                    break;
                case "aboutus":
                    {
                        AboutUSToolStripMenuItem_Click(AboutUSToolStripMenuItem, new EventArgs());
                    }
                    break;
                case "addfile":
                    {
                        if (m_objExchangeImpExpCtrl != null)
                        {
                            m_objExchangeImpExpCtrl.btnAddFiles_Click(m_objExchangeImpExpCtrl.btnAddFiles, new EventArgs());
                        }
                    }
                    break;
                default:
                    // The base handler's result is discarded, and the method returns false below
                    // in every case, including after a mapped action has run.
                    base.ProcessCmdKey(ref msg, keyData);
                    break;

            }

            return false;
        }
        #region Designer Generated Code		
        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            // Only components held in the designer container are disposed here; the cached step
            // controls are released only through panel_Main's control collection.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private System.Windows.Forms.Panel panel1;
        private System.Windows.Forms.TableLayoutPanel tableLayoutPanel_Main;
        private System.Windows.Forms.Panel panel_Top;
        private System.Windows.Forms.TableLayoutPanel tableLayoutPanel_Top;
        private System.Windows.Forms.Panel panel_MenuBar;
        private System.Windows.Forms.MenuStrip menuStrip1;
        private System.Windows.Forms.ToolStripMenuItem FileToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem HelpToolStripMenuItem;
        private System.Windows.Forms.Panel panel_Views;
        private System.Windows.Forms.ToolStrip toolStrip_ViewBar;
        public System.Windows.Forms.ToolStripButton HomeToolStripBtn;
        private System.Windows.Forms.Panel panel_Bottom;
        public System.Windows.Forms.TableLayoutPanel tableLayoutPanel1;
        /// <summary>
        /// This right-hand cell hosts the current step control; LoadAddFileAndFolderCtrl and
        /// HomeToolStripBtn_Click add their controls here.
        /// </summary>
        public System.Windows.Forms.Panel panel_Main;
        private System.Windows.Forms.ToolStripButton HelpToolStripBtn;
        private System.Windows.Forms.ToolStripButton ExitToolStripBtn;
        private System.Windows.Forms.ToolStripMenuItem ExitToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem HelpContentsToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem AboutUSToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem BuyToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem CheckPreReqToolStripMenuItem;
        private System.Windows.Forms.ToolStripButton BuyToolStripBtn;
        /// <summary>
        /// The left-hand cell whose background image shows the current step;
        /// LoadAddFileAndFolderCtrl and HomeToolStripBtn_Click replace the image.
        /// </summary>
        internal System.Windows.Forms.Panel panel_Step;

        #region Windows Form Designer generated code
        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(MainForm));
            this.panel1 = new System.Windows.Forms.Panel();
            this.tableLayoutPanel_Main = new System.Windows.Forms.TableLayoutPanel();
            this.panel_Top = new System.Windows.Forms.Panel();
            this.tableLayoutPanel_Top = new System.Windows.Forms.TableLayoutPanel();
            this.panel_MenuBar = new System.Windows.Forms.Panel();
            this.menuStrip1 = new System.Windows.Forms.MenuStrip();
            this.FileToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.ExitToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.HelpToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.HelpContentsToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.AboutUSToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.BuyToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.CheckPreReqToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.panel_Views = new System.Windows.Forms.Panel();
            this.toolStrip_ViewBar = new System.Windows.Forms.ToolStrip();
            this.HomeToolStripBtn = new System.Windows.Forms.ToolStripButton();
            this.BuyToolStripBtn = new System.Windows.Forms.ToolStripButton();
            this.HelpToolStripBtn = new System.Windows.Forms.ToolStripButton();
            this.ExitToolStripBtn = new System.Windows.Forms.ToolStripButton();
            this.panel_Bottom = new System.Windows.Forms.Panel();
            this.tableLayoutPanel1 = new System.Windows.Forms.TableLayoutPanel();
            this.panel_Step = new System.Windows.Forms.Panel();
            this.panel_Main = new System.Windows.Forms.Panel();
            this.panel1.SuspendLayout();
            this.tableLayoutPanel_Main.SuspendLayout();
            this.panel_Top.SuspendLayout();
            this.tableLayoutPanel_Top.SuspendLayout();
            this.panel_MenuBar.SuspendLayout();
            this.menuStrip1.SuspendLayout();
            this.panel_Views.SuspendLayout();
            this.toolStrip_ViewBar.SuspendLayout();
            this.tableLayoutPanel1.SuspendLayout();
            this.SuspendLayout();
            // 
            // panel1
            // 
            this.panel1.Controls.Add(this.tableLayoutPanel_Main);
            this.panel1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.panel1.Location = new System.Drawing.Point(0, 0);
            this.panel1.Margin = new System.Windows.Forms.Padding(0);
            this.panel1.Name = "panel1";
            this.panel1.Size = new System.Drawing.Size(1191, 712);
            this.panel1.TabIndex = 0;
            // 
            // tableLayoutPanel_Main
            // 
            this.tableLayoutPanel_Main.CellBorderStyle = System.Windows.Forms.TableLayoutPanelCellBorderStyle.Single;
            this.tableLayoutPanel_Main.ColumnCount = 1;
            this.tableLayoutPanel_Main.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tableLayoutPanel_Main.Controls.Add(this.panel_Top, 0, 0);
            this.tableLayoutPanel_Main.Controls.Add(this.panel_Bottom, 0, 2);
            this.tableLayoutPanel_Main.Controls.Add(this.tableLayoutPanel1, 0, 1);
            this.tableLayoutPanel_Main.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tableLayoutPanel_Main.Location = new System.Drawing.Point(0, 0);
            this.tableLayoutPanel_Main.Margin = new System.Windows.Forms.Padding(0);
            this.tableLayoutPanel_Main.Name = "tableLayoutPanel_Main";
            this.tableLayoutPanel_Main.RowCount = 3;
            this.tableLayoutPanel_Main.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 70F));
            this.tableLayoutPanel_Main.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tableLayoutPanel_Main.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 30F));
            this.tableLayoutPanel_Main.Size = new System.Drawing.Size(1191, 712);
            this.tableLayoutPanel_Main.TabIndex = 0;
            // 
            // panel_Top
            // 
            this.panel_Top.Controls.Add(this.tableLayoutPanel_Top);
            this.panel_Top.Dock = System.Windows.Forms.DockStyle.Fill;
            this.panel_Top.Location = new System.Drawing.Point(1, 1);
            this.panel_Top.Margin = new System.Windows.Forms.Padding(0);
            this.panel_Top.Name = "panel_Top";
            this.panel_Top.Size = new System.Drawing.Size(1189, 70);
            this.panel_Top.TabIndex = 0;
            // 
            // tableLayoutPanel_Top
            // 
            this.tableLayoutPanel_Top.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(191)))), ((int)(((byte)(219)))), ((int)(((byte)(255)))));
            this.tableLayoutPanel_Top.CellBorderStyle = System.Windows.Forms.TableLayoutPanelCellBorderStyle.Single;
            this.tableLayoutPanel_Top.ColumnCount = 1;
            this.tableLayoutPanel_Top.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tableLayoutPanel_Top.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 23F));
            this.tableLayoutPanel_Top.Controls.Add(this.panel_MenuBar, 0, 0);
            this.tableLayoutPanel_Top.Controls.Add(this.panel_Views, 0, 1);
            this.tableLayoutPanel_Top.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tableLayoutPanel_Top.Location = new System.Drawing.Point(0, 0);
            this.tableLayoutPanel_Top.Margin = new System.Windows.Forms.Padding(0);
            this.tableLayoutPanel_Top.Name = "tableLayoutPanel_Top";
            this.tableLayoutPanel_Top.RowCount = 2;
            this.tableLayoutPanel_Top.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 50F));
            this.tableLayoutPanel_Top.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 50F));
            this.tableLayoutPanel_Top.Size = new System.Drawing.Size(1189, 70);
            this.tableLayoutPanel_Top.TabIndex = 0;
            // 
            // panel_MenuBar
            // 
            this.panel_MenuBar.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(191)))), ((int)(((byte)(219)))), ((int)(((byte)(255)))));
            this.panel_MenuBar.Controls.Add(this.menuStrip1);
            this.panel_MenuBar.Dock = System.Windows.Forms.DockStyle.Fill;
            this.panel_MenuBar.Location = new System.Drawing.Point(1, 1);
            this.panel_MenuBar.Margin = new System.Windows.Forms.Padding(0);
            this.panel_MenuBar.Name = "panel_MenuBar";
            this.panel_MenuBar.Size = new System.Drawing.Size(1187, 33);
            this.panel_MenuBar.TabIndex = 0;
            // 
            // menuStrip1
            // 
            this.menuStrip1.BackColor = System.Drawing.Color.Transparent;
            this.menuStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.FileToolStripMenuItem,
            this.HelpToolStripMenuItem});
            this.menuStrip1.Location = new System.Drawing.Point(0, 0);
            this.menuStrip1.Name = "menuStrip1";
            this.menuStrip1.Size = new System.Drawing.Size(1187, 24);
            this.menuStrip1.TabIndex = 0;
            this.menuStrip1.Text = "menuStrip1";
            // 
            // FileToolStripMenuItem
            // 
            this.FileToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.ExitToolStripMenuItem});
            this.FileToolStripMenuItem.Name = "FileToolStripMenuItem";
            this.FileToolStripMenuItem.ShortcutKeyDisplayString = "Alt+F";
            this.FileToolStripMenuItem.ShortcutKeys = ((System.Windows.Forms.Keys)((System.Windows.Forms.Keys.F | System.Windows.Forms.Keys.Alt)));
            this.FileToolStripMenuItem.Size = new System.Drawing.Size(37, 20);
            this.FileToolStripMenuItem.Text = "File";
            // 
            // ExitToolStripMenuItem
            // 
            this.ExitToolStripMenuItem.Image = global::MailMigrationWizard.Properties.Resources.m_exit;
            this.ExitToolStripMenuItem.Name = "ExitToolStripMenuItem";
            this.ExitToolStripMenuItem.ShortcutKeyDisplayString = "Alt+F4";
            this.ExitToolStripMenuItem.ShortcutKeys = ((System.Windows.Forms.Keys)((System.Windows.Forms.Keys.F4 | System.Windows.Forms.Keys.Alt)));
            this.ExitToolStripMenuItem.Size = new System.Drawing.Size(135, 22);
            this.ExitToolStripMenuItem.Text = "Exit";
            this.ExitToolStripMenuItem.Click += new System.EventHandler(this.ExitToolStripMenuItem_Click);
            // 
            // HelpToolStripMenuItem
            // 
            this.HelpToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.AboutUSToolStripMenuItem,
            this.BuyToolStripMenuItem,
            this.HelpContentsToolStripMenuItem,
            this.CheckPreReqToolStripMenuItem});
            this.HelpToolStripMenuItem.Name = "HelpToolStripMenuItem";
            this.HelpToolStripMenuItem.ShortcutKeyDisplayString = "Alt+H";
            this.HelpToolStripMenuItem.ShortcutKeys = ((System.Windows.Forms.Keys)((System.Windows.Forms.Keys.H | System.Windows.Forms.Keys.Alt)));
            this.HelpToolStripMenuItem.Size = new System.Drawing.Size(44, 20);
            this.HelpToolStripMenuItem.Text = "Help";
            // 
            // HelpContentsToolStripMenuItem
            // 
            this.HelpContentsToolStripMenuItem.Image = global::MailMigrationWizard.Properties.Resources.helpp;
            this.HelpContentsToolStripMenuItem.Name = "HelpContentsToolStripMenuItem";
            this.HelpContentsToolStripMenuItem.ShortcutKeyDisplayString = "(F1)";
            this.HelpContentsToolStripMenuItem.ShortcutKeys = System.Windows.Forms.Keys.F1;
            this.HelpContentsToolStripMenuItem.Size = new System.Drawing.Size(222, 22);
            this.HelpContentsToolStripMenuItem.Text = "Help Contents";
            this.HelpContentsToolStripMenuItem.Click += new System.EventHandler(this.HelpContentsToolStripMenuItem_Click);
            // 
            // AboutUSToolStripMenuItem
            // 
            this.AboutUSToolStripMenuItem.Image = global::MailMigrationWizard.Properties.Resources.About;
            this.AboutUSToolStripMenuItem.Name = "AboutUSToolStripMenuItem";
            this.AboutUSToolStripMenuItem.ShortcutKeyDisplayString = "(Alt+U)";
            this.AboutUSToolStripMenuItem.ShortcutKeys = ((System.Windows.Forms.Keys)((System.Windows.Forms.Keys.U | System.Windows.Forms.Keys.Alt)));
            this.AboutUSToolStripMenuItem.Size = new System.Drawing.Size(222, 22);
            this.AboutUSToolStripMenuItem.Text = "About Us";
            this.AboutUSToolStripMenuItem.Click += new System.EventHandler(this.AboutUSToolStripMenuItem_Click);
            // 
            // BuyToolStripMenuItem
            // 
            this.BuyToolStripMenuItem.Image = global::MailMigrationWizard.Properties.Resources.buy;
            this.BuyToolStripMenuItem.Name = "BuyToolStripMenuItem";
            this.BuyToolStripMenuItem.ShortcutKeyDisplayString = "(Alt+B)";
            this.BuyToolStripMenuItem.Size = new System.Drawing.Size(222, 22);
            this.BuyToolStripMenuItem.Text = "Buy";
            this.BuyToolStripMenuItem.Click += new System.EventHandler(this.BuyToolStripMenuItem_Click);
            // 
            // CheckPreReqToolStripMenuItem
            // 
            this.CheckPreReqToolStripMenuItem.Image = global::MailMigrationWizard.Properties.Resources.alert32;
            this.CheckPreReqToolStripMenuItem.Name = "CheckPreReqToolStripMenuItem";
            this.CheckPreReqToolStripMenuItem.ShortcutKeyDisplayString = "(Alt+P)";
            this.CheckPreReqToolStripMenuItem.ShortcutKeys = ((System.Windows.Forms.Keys)((System.Windows.Forms.Keys.P | System.Windows.Forms.Keys.Alt)));
            this.CheckPreReqToolStripMenuItem.Size = new System.Drawing.Size(222, 22);
            this.CheckPreReqToolStripMenuItem.Text = "Check Pre-requisite";
            this.CheckPreReqToolStripMenuItem.Click += new System.EventHandler(this.CheckPreReqToolStripMenuItem_Click);
            // 
            // panel_Views
            // 
            this.panel_Views.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(191)))), ((int)(((byte)(219)))), ((int)(((byte)(255)))));
            this.panel_Views.Controls.Add(this.toolStrip_ViewBar);
            this.panel_Views.Dock = System.Windows.Forms.DockStyle.Fill;
            this.panel_Views.Location = new System.Drawing.Point(4, 38);
            this.panel_Views.Name = "panel_Views";
            this.panel_Views.Size = new System.Drawing.Size(1181, 28);
            this.panel_Views.TabIndex = 1;
            // 
            // toolStrip_ViewBar
            // 
            this.toolStrip_ViewBar.BackColor = System.Drawing.Color.Transparent;
            this.toolStrip_ViewBar.Dock = System.Windows.Forms.DockStyle.Fill;
            this.toolStrip_ViewBar.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.HomeToolStripBtn,
            this.BuyToolStripBtn,
            this.HelpToolStripBtn,
            this.ExitToolStripBtn});
            this.toolStrip_ViewBar.Location = new System.Drawing.Point(0, 0);
            this.toolStrip_ViewBar.Name = "toolStrip_ViewBar";
            this.toolStrip_ViewBar.Size = new System.Drawing.Size(1181, 28);
            this.toolStrip_ViewBar.TabIndex = 0;
            this.toolStrip_ViewBar.Text = "toolStrip1";
            // 
            // HomeToolStripBtn
            // 
            this.HomeToolStripBtn.Image = global::MailMigrationWizard.Properties.Resources.m_home;
            this.HomeToolStripBtn.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.HomeToolStripBtn.Name = "HomeToolStripBtn";
            this.HomeToolStripBtn.Size = new System.Drawing.Size(60, 25);
            this.HomeToolStripBtn.Text = "Home";
            this.HomeToolStripBtn.Click += new System.EventHandler(this.HomeToolStripBtn_Click);
            // 
            // BuyToolStripBtn
            // 
            this.BuyToolStripBtn.Image = global::MailMigrationWizard.Properties.Resources.buy;
            this.BuyToolStripBtn.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.BuyToolStripBtn.Name = "BuyToolStripBtn";
            this.BuyToolStripBtn.Size = new System.Drawing.Size(47, 25);
            this.BuyToolStripBtn.Text = "Buy";
            this.BuyToolStripBtn.Click += new System.EventHandler(this.BuyToolStripBtn_Click);
            // 
            // HelpToolStripBtn
            // 
            this.HelpToolStripBtn.Image = global::MailMigrationWizard.Properties.Resources.helpp;
            this.HelpToolStripBtn.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.HelpToolStripBtn.Name = "HelpToolStripBtn";
            this.HelpToolStripBtn.Size = new System.Drawing.Size(52, 25);
            this.HelpToolStripBtn.Text = "Help";
            this.HelpToolStripBtn.Click += new System.EventHandler(this.HelpToolStripBtn_Click);
            // 
            // ExitToolStripBtn
            // 
            this.ExitToolStripBtn.Image = global::MailMigrationWizard.Properties.Resources.m_exit;
            this.ExitToolStripBtn.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.ExitToolStripBtn.Name = "ExitToolStripBtn";
            this.ExitToolStripBtn.Size = new System.Drawing.Size(46, 25);
            this.ExitToolStripBtn.Text = "Exit";
            this.ExitToolStripBtn.Click += new System.EventHandler(this.ExitToolStripBtn_Click);
            // 
            // panel_Bottom
            // 
            this.panel_Bottom.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
                        | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.panel_Bottom.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(191)))), ((int)(((byte)(219)))), ((int)(((byte)(255)))));
            this.panel_Bottom.Location = new System.Drawing.Point(1, 681);
            this.panel_Bottom.Margin = new System.Windows.Forms.Padding(0);
            this.panel_Bottom.Name = "panel_Bottom";
            this.panel_Bottom.Size = new System.Drawing.Size(1189, 30);
            this.panel_Bottom.TabIndex = 1;
            // 
            // tableLayoutPanel1
            // 
            this.tableLayoutPanel1.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Stretch;
            this.tableLayoutPanel1.CellBorderStyle = System.Windows.Forms.TableLayoutPanelCellBorderStyle.InsetDouble;
            this.tableLayoutPanel1.ColumnCount = 2;
            this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 15F));
            this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 85F));
            this.tableLayoutPanel1.Controls.Add(this.panel_Step, 0, 0);
            this.tableLayoutPanel1.Controls.Add(this.panel_Main, 1, 0);
            this.tableLayoutPanel1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tableLayoutPanel1.Location = new System.Drawing.Point(1, 72);
            this.tableLayoutPanel1.Margin = new System.Windows.Forms.Padding(0);
            this.tableLayoutPanel1.Name = "tableLayoutPanel1";
            this.tableLayoutPanel1.RowCount = 1;
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tableLayoutPanel1.Size = new System.Drawing.Size(1189, 608);
            this.tableLayoutPanel1.TabIndex = 2;
            // 
            // panel_Step
            // 
            this.panel_Step.BackColor = System.Drawing.Color.White;
            this.panel_Step.BackgroundImage = global::MailMigrationWizard.Properties.Resources.Step_PST1;
            this.panel_Step.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Zoom;
            this.panel_Step.Dock = System.Windows.Forms.DockStyle.Fill;
            this.panel_Step.Location = new System.Drawing.Point(3, 3);
            this.panel_Step.Margin = new System.Windows.Forms.Padding(0);
            this.panel_Step.Name = "panel_Step";
            this.panel_Step.Size = new System.Drawing.Size(177, 602);
            this.panel_Step.TabIndex = 0;
            // 
            // panel_Main
            // 
            this.panel_Main.BackColor = System.Drawing.Color.Transparent;
            this.panel_Main.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Stretch;
            this.panel_Main.Dock = System.Windows.Forms.DockStyle.Fill;
            this.panel_Main.Location = new System.Drawing.Point(183, 3);
            this.panel_Main.Margin = new System.Windows.Forms.Padding(0);
            this.panel_Main.Name = "panel_Main";
            this.panel_Main.Size = new System.Drawing.Size(1003, 602);
            this.panel_Main.TabIndex = 1;
            // 
            // MainForm
            // 
            this.AccessToFileSystem = true;
            this.AutoScaleDimensions = new System.Drawing.SizeF(7F, 15F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.AutoSize = true;
            this.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.ClientSize = new System.Drawing.Size(1191, 712);
            this.Controls.Add(this.panel1);
            this.DoubleBuffered = true;
            this.Export_Type = ExchangeImportExport.Thunderbird;
            this.Font = new System.Drawing.Font("Segoe UI", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.MainMenuStrip = this.menuStrip1;
            this.MaximizeBox = false;
            this.Name = "MainForm";
            this.Scan_Type_Filter = Common.ScanTypeFilter.MBOX;
            this.Text = "Mail Migration Wizard";
            this.WindowState = System.Windows.Forms.FormWindowState.Maximized;
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.MainForm_FormClosing);
            this.Load += new System.EventHandler(this.MainForm_Load);
            this.panel1.ResumeLayout(false);
            this.tableLayoutPanel_Main.ResumeLayout(false);
            this.panel_Top.ResumeLayout(false);
            this.tableLayoutPanel_Top.ResumeLayout(false);
            this.panel_MenuBar.ResumeLayout(false);
            this.panel_MenuBar.PerformLayout();
            this.menuStrip1.ResumeLayout(false);
            this.menuStrip1.PerformLayout();
            this.panel_Views.ResumeLayout(false);
            this.panel_Views.PerformLayout();
            this.toolStrip_ViewBar.ResumeLayout(false);
            this.toolStrip_ViewBar.PerformLayout();
            this.tableLayoutPanel1.ResumeLayout(false);
            this.ResumeLayout(false);

        }
        #endregion
        #endregion
    }
}
