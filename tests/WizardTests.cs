/*
 * Drives the program's start and its main window through the controls a user would use, with no
 * one at the keyboard. RunMain runs Program.Main and hands its first visible window to a callback.
 * Show builds a window directly from a licence type and activation code. The Dialogs class answers
 * every modal dialog the code opens. Both rely on Windows Forms timers, which tick only while a
 * message loop runs: Main's own loop, a modal dialog's loop, or DoEvents. Dispose deletes any
 * licence files a test wrote beside the licence library, so each test starts unlicensed.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Data;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using log4net;
using log4net.Appender;
using log4net.Repository.Hierarchy;
using MailMigrationWizard;
using MailMigrationWizard.UserControls;
using MailMigrationWizard.UserControls.AddFileUserControls;
using Xunit;

namespace Tests
{
    /// <summary>
    /// The program's start and the wizard's window (MailMigrationWizard). The start reads the licence beside the
    /// licence library, so these tests share the licence tests' collection. No test closes the main window:
    /// closing it ends the process (FormClosing), so the windows are only disposed.
    /// </summary>
    [Collection("Licence")]
    public class WizardTests : IDisposable
    {
        /// <summary>
        /// The window titles and dialog captions the tests expect are built from these settings:
        /// company and product joined by one space.
        /// </summary>
        private static readonly string AppName = ConfigurationManager.AppSettings["Company"] + " " + ConfigurationManager.AppSettings["Product"];
        private static readonly string AppVersion = ConfigurationManager.AppSettings["Version"];
        /// <summary>
        /// Every window a test shows is kept in m_forms so that Dispose can dispose it, even when
        /// the test fails part-way.
        /// </summary>
        private readonly string m_tmp = TempDir.Create();
        private readonly List<Form> m_forms = new List<Form>();

        public void Dispose()
        {
            foreach (Form f in m_forms) f.Dispose();
            // Removes demo licences written by MakeDemoLicence, because
            // WithoutALicenceTheStartShowsTheLicenceErrorAndEnds requires the folder to hold none.
            foreach (string f in Directory.GetFiles(LicenceTests.LibDir, "*.Lic")) File.Delete(f);
            Directory.Delete(m_tmp, true);
        }

        /// <summary>Runs the program's start; when its main window shows, hands it over, then disposes it.</summary>
        private static bool RunMain(Action<MainForm> p_onShown)
        {
            // Stays false when Main returns without ever showing a visible MainForm, as happens
            // when the licence check fails.
            bool bShown = false;
            // A Windows Forms timer ticks on the UI thread, so it fires inside the message loop
            // that Main starts. It polls every 100 ms until the main window is visible.
            using (Timer objTimer = new Timer { Interval = 100 })
            {
                objTimer.Tick += (s, e) =>
                {
                    MainForm f = Application.OpenForms.OfType<MainForm>().FirstOrDefault(x => x.Visible);
                    if (f == null) return;
                    // Stops the timer before the callback runs, so a second tick cannot hand over
                    // the same window again.
                    objTimer.Stop();
                    bShown = true;
                    p_onShown(f);
                    // The window is disposed rather than closed, because closing it ends the
                    // process through FormClosing.
                    f.Dispose();
                };
                objTimer.Start();
                Program.Main();
            }
            return bShown;
        }

        /// <summary>The main window past the licence gate, shown.</summary>
        private MainForm Show(MainForm p_objForm)
        {
            m_forms.Add(p_objForm);
            // Adds the window to the list before showing it, so Dispose still cleans it up if Show
            // throws. DoEvents then handles the pending messages, so layout and focus are settled
            // before the assertions run.
            p_objForm.Show();
            Application.DoEvents();
            return p_objForm;
        }

        private MainForm Show(string p_strLicType, string p_strActCode = "100")
        {
            // A new resource string manager is installed before the window is constructed. The
            // default code "100" is the one the tests use without expecting an activation message;
            // "101" is used where one is expected.
            Common.ClassObjects.ResourceStrManager = new Common.ResourceStrManager();
            return Show(new MainForm(p_strLicType, p_strActCode));
        }

        private string[] MakeFiles(string p_strFolder, params string[] p_strNames)
        {
            Directory.CreateDirectory(p_strFolder);
            // Each file holds one line that begins with "From ", the mbox message separator. The
            // full paths come back in the order the names were given.
            return p_strNames.Select(n => { string p = Path.Combine(p_strFolder, n); File.WriteAllText(p, "From a@b\n"); return p; }).ToArray();
        }

        private static string[] GridFiles(ExchangeImprotExportCtrl p_objCtrl)
        {
            // The first cell of each grid row. TableFiles reads the first column of the backing
            // DataTable, so tests that compare both check that the grid and the table agree.
            return p_objCtrl.AddFileGridView.Rows.Cast<DataGridViewRow>().Select(r => (string)r.Cells[0].Value).ToArray();
        }

        private static string[] TableFiles(ExchangeImprotExportCtrl p_objCtrl)
        {
            return p_objCtrl.m_DataTableSelectedFiles.Rows.Cast<DataRow>().Select(r => (string)r[0]).ToArray();
        }

        private static Control Step(MainForm p_objForm)
        {
            // The main panel must hold exactly one control, which is the current wizard step;
            // Assert.Single fails otherwise.
            return Assert.Single(p_objForm.panel_Main.Controls.Cast<Control>());
        }

        private static ToolStripItem ToolItem(MainForm p_objForm, string p_strText)
        {
            // MenuStrip derives from ToolStrip, so it is excluded here; "Buy" and "Help" then
            // resolve to toolbar buttons, not menu items. First throws if no item has that text.
            return Dialogs.All(p_objForm).OfType<ToolStrip>().Where(t => !(t is MenuStrip))
                .SelectMany(t => t.Items.Cast<ToolStripItem>()).First(i => i.Text == p_strText);
        }

        private static ToolStripItem MenuItem(MainForm p_objForm, string p_strMenu, string p_strItem)
        {
            // Finds the top-level menu by its text, then the entry in its drop-down, for example
            // Help then Buy.
            ToolStripMenuItem objMenu = p_objForm.MainMenuStrip.Items.OfType<ToolStripMenuItem>().First(i => i.Text == p_strMenu);
            return objMenu.DropDownItems.Cast<ToolStripItem>().First(i => i.Text == p_strItem);
        }

        [Fact]
        public void WithoutALicenceTheStartShowsTheLicenceErrorAndEnds()
        {
            Assert.Empty(Directory.GetFiles(LicenceTests.LibDir, "*.Lic"));
            using (Dialogs objDialogs = new Dialogs(Dialogs.Click("OK")))
            {
                // The callback is never called: the single licence error is answered with OK and
                // Main returns without showing a window.
                Assert.False(RunMain(f => { }));
                Assert.Equal(new[] { AppName + "|Error occurs while license validation." }, objDialogs.Seen);
            }
        }

        [Fact]
        public void WithADemoLicenceTheStartShowsTheDemoVersion()
        {
            // Writes a demo licence beside the licence library, where the start reads it; Dispose
            // deletes it afterwards.
            LicenceTests.MakeDemoLicence("MailMigrationWizard", "30", LicenceTests.LibDir);
            string strTitle = null;
            bool bBuy = false;
            Rectangle objWindow = Rectangle.Empty, objMenu = Rectangle.Empty, objStep = Rectangle.Empty;
            Assert.True(RunMain(f =>
            {
                strTitle = f.Text;
                bBuy = ToolItem(f, "Buy").Enabled;
                objWindow = f.ClientRectangle;
                // The menu and panel bounds are mapped through screen coordinates into the form's
                // client coordinates, so they can be compared with ClientRectangle. They are read
                // inside the callback because RunMain disposes the form right after it.
                objMenu = f.RectangleToClient(f.MainMenuStrip.RectangleToScreen(f.MainMenuStrip.ClientRectangle));
                objStep = f.RectangleToClient(f.panel_Main.RectangleToScreen(f.panel_Main.ClientRectangle));
            }));
            Assert.Equal(AppName + " " + AppVersion + " - Demo Version", strTitle);
            Assert.True(bBuy);
            // the menu and the step fill the window's width
            Assert.True(objWindow.Contains(objMenu) && objMenu.Width > objWindow.Width / 2, objMenu + " in " + objWindow);
            Assert.True(objWindow.Contains(objStep) && objStep.Width > objWindow.Width / 2, objStep + " in " + objWindow);
        }

        [Fact]
        public void TheFullVersionDisablesBuy()
        {
            MainForm f = Show("FULL");
            Assert.Equal(AppName + " " + AppVersion + " - Full Version", f.Text);
            Assert.False(ToolItem(f, "Buy").Enabled);
            Assert.False(MenuItem(f, "Help", "Buy").Enabled);
        }

        [Fact]
        public void TheActivationMessageNamesTheProgram()
        {
            // Clears the static name, so the caption checked below must be set during this start
            // and cannot be left over from an earlier test.
            MessageClass.strAppName = null;
            using (Dialogs objDialogs = new Dialogs(Dialogs.Click("OK")))
            {
                Show("FULL", "101");
                Assert.Equal(new[] { AppName + "|License activated successfully." }, objDialogs.Seen);
            }
        }

        [Fact]
        public void AddFilesListsTheFilesChosen()
        {
            ExchangeImprotExportCtrl ctrl = Show("DEMO").m_objExchangeImpExpCtrl;
            string[] files = MakeFiles(m_tmp, "Inbox.mbox", "Sent.mbox");
            // PerformClick blocks in the file dialog's modal loop; the Dialogs timer fills in the
            // names and presses Open while that loop runs.
            using (new Dialogs(Dialogs.OpenFiles(files)))
                ctrl.btnAddFiles.PerformClick();
            Assert.Equal(files, GridFiles(ctrl));
            Assert.Equal(files, TableFiles(ctrl));
            Assert.True(ctrl.btnRemove.Enabled);
        }

        [Fact]
        public void AddFolderListsTheFolderFiles()
        {
            ExchangeImprotExportCtrl ctrl = Show("DEMO").m_objExchangeImpExpCtrl;
            string dir = Path.Combine(m_tmp, "Mailboxes");
            string[] files = MakeFiles(dir, "Trash", "Archive", "Drafts");
            using (new Dialogs(Dialogs.PickFolder(dir)))
                ctrl.btnAddFolder.PerformClick();
            // The files were created as Trash, Archive, Drafts, but the grid is expected in name
            // order: Archive, Drafts, Trash.
            Assert.Equal(files.OrderBy(x => x), GridFiles(ctrl));
            Assert.Equal(dir, ctrl.m_AddFolderPath);
        }

        [Fact]
        public void RemoveTakesOnlyTheSelectedRows()
        {
            ExchangeImprotExportCtrl ctrl = Show("DEMO").m_objExchangeImpExpCtrl;
            string[] files = MakeFiles(m_tmp, "a", "b", "c");
            ctrl.AddSingleFileInUI(files);

            // With no row selected, Remove leaves all three files in place.
            ctrl.AddFileGridView.ClearSelection();
            ctrl.btnRemove.PerformClick();
            Assert.Equal(files, GridFiles(ctrl));

            ctrl.AddFileGridView.ClearSelection();
            // Only the middle row is selected. The grid, the DataTable and selectedFiles must each
            // drop just that file.
            ctrl.AddFileGridView.Rows[1].Selected = true;
            ctrl.btnRemove.PerformClick();
            Assert.Equal(new[] { files[0], files[2] }, GridFiles(ctrl));
            Assert.Equal(new[] { files[0], files[2] }, TableFiles(ctrl));
            Assert.Equal(new[] { files[0], files[2] }, ctrl.selectedFiles);

            ctrl.AddFileGridView.SelectAll();
            ctrl.btnRemove.PerformClick();
            Assert.Empty(GridFiles(ctrl));
            // Once the list is empty, Remove is disabled.
            Assert.False(ctrl.btnRemove.Enabled);
        }

        [Fact]
        public void NextShowsStepTwoWithTheFiles()
        {
            MainForm f = Show("DEMO");
            ExchangeImprotExportCtrl ctrl = f.m_objExchangeImpExpCtrl;
            using (Dialogs objDialogs = new Dialogs(Dialogs.Click("OK")))
            {
                // With no files listed, Next shows one message, answered with OK, and the wizard
                // stays on step one.
                ctrl.btnNext.PerformClick();
                Assert.Single(objDialogs.Seen);
            }
            Assert.Same(ctrl, Step(f));

            ctrl.AddSingleFileInUI(MakeFiles(m_tmp, "Inbox.mbox", "Sent.mbox"));
            ctrl.btnNext.PerformClick();
            SecondStepUserControl step2 = Assert.IsType<SecondStepUserControl>(Step(f));
            Assert.Same(step2, f.m_objSecondStepUsrCntrl);
            Assert.True(f.HomeToolStripBtn.Enabled);
            // Focus has to move into the new step along with the visible control, or its shortcut
            // keys would not reach it.
            Assert.True(step2.ContainsFocus); // the keyboard (and so the shortcut keys) goes on with the step
        }

        [Fact]
        public void HomeReturnsToStepOneWithTheListKept()
        {
            MainForm f = Show("DEMO");
            ExchangeImprotExportCtrl ctrl = f.m_objExchangeImpExpCtrl;
            string[] files = MakeFiles(m_tmp, "Inbox.mbox", "Sent.mbox");
            ctrl.AddSingleFileInUI(files);
            ctrl.btnNext.PerformClick();
            f.HomeToolStripBtn.PerformClick();
            Assert.Same(ctrl, Step(f));
            Assert.Equal(files, GridFiles(ctrl));
            Assert.False(f.HomeToolStripBtn.Enabled);
            Assert.True(ctrl.ContainsFocus);
        }

        [Fact]
        public void AboutShowsTheProductAndItsPage()
        {
            MainForm f = Show("FULL");
            using (Dialogs objDialogs = new Dialogs(Dialogs.Click("OK")))
            {
                MenuItem(f, "Help", "About Us").PerformClick();
                string strSeen = Assert.Single(objDialogs.Seen);
                Assert.StartsWith("About " + AppName + "|" + AppName, strSeen);
                Assert.Contains("Version " + AppVersion, strSeen);
                Assert.Contains(ConfigurationManager.AppSettings["ProductUrl"], strSeen);
            }
        }

        [Fact]
        public void CheckPrerequisitesFindsTheFileSystem()
        {
            MainForm f = Show("FULL");
            using (Dialogs objDialogs = new Dialogs(Dialogs.Click("OK")))
            {
                MenuItem(f, "Help", "Check Pre-requisite").PerformClick();
                Assert.Equal(new[] { "Check Pre-requisite|Access to the file system: found" + Environment.NewLine }, objDialogs.Seen);
            }
        }

        [Fact]
        public void HelpAndBuyWithoutABrowserAreLogged()
        {
            MainForm f = Show("DEMO");
            // Attaches an in-memory appender to the root logger and marks the repository
            // configured, so the handlers' log calls are recorded. The finally block detaches it
            // so that later tests do not feed it.
            Hierarchy objHierarchy = (Hierarchy)LogManager.GetRepository();
            MemoryAppender objLog = new MemoryAppender();
            objHierarchy.Root.AddAppender(objLog);
            objHierarchy.Configured = true;
            try
            {
                ToolItem(f, "Help").PerformClick();
                ToolItem(f, "Buy").PerformClick();
            }
            finally
            {
                objHierarchy.Root.RemoveAppender(objLog);
            }
            // the configured link reached Process.Start (a missing one would throw ArgumentNullException)
            Assert.Equal(new[] { "MainForm->HelpToolStripBtn_Click(): Win32Exception", "MainForm->BuyToolStripBtn_Click(): Win32Exception" },
                objLog.GetEvents().Where(e => e.LoggerName == "MainForm").Select(e => e.RenderedMessage + e.ExceptionObject.GetType().Name));
        }

        [Fact]
        public void ExitAsksAndNoOrCancelKeepsTheWindow()
        {
            MainForm f = Show("FULL");
            // Answers are used in order: No for the toolbar Exit, then Cancel for the menu Exit.
            // Both must leave the window open.
            using (Dialogs objDialogs = new Dialogs(Dialogs.Click("No"), Dialogs.Click("Cancel")))
            {
                ToolItem(f, "Exit").PerformClick();
                MenuItem(f, "File", "Exit").PerformClick();
                Assert.Equal(Enumerable.Repeat(AppName + "|Are you sure you want to close the application?", 2), objDialogs.Seen);
            }
            Assert.True(f.Visible);
        }

        [Fact]
        public void ShortcutKeysReachTheSameHandlers()
        {
            // KeyedMainForm calls the base constructor directly, so the resource manager
            // Show(string) would install has to be set here first.
            Common.ClassObjects.ResourceStrManager = new Common.ResourceStrManager();
            KeyedMainForm f = (KeyedMainForm)Show(new KeyedMainForm());
            ExchangeImprotExportCtrl ctrl = f.m_objExchangeImpExpCtrl;
            string[] files = MakeFiles(m_tmp, "Inbox.mbox", "Sent.mbox");
            // The queue holds only the file dialog for Alt+A and the About box for Alt+U; Alt+N
            // and Alt+V open no dialog once files are listed, which is why the About box is
            // Seen[1].
            using (Dialogs objDialogs = new Dialogs(Dialogs.OpenFiles(files), Dialogs.Click("OK")))
            {
                f.Press(Keys.Alt | Keys.A);
                Assert.Equal(files, GridFiles(ctrl));
                f.Press(Keys.Alt | Keys.N);
                Assert.IsType<SecondStepUserControl>(Step(f));
                f.Press(Keys.Alt | Keys.V);
                Assert.Same(ctrl, Step(f));
                f.Press(Keys.Alt | Keys.U);
                Assert.StartsWith("About ", objDialogs.Seen[1]);
            }
        }

        /// <summary>The main window, with a way to press a key as the window receives it.</summary>
        private class KeyedMainForm : MainForm
        {
            public KeyedMainForm() : base("FULL", "100")
            {
            }

            public void Press(Keys p_keys)
            {
                // An empty Message is enough because only the key data is used: ProcessCmdKey
                // receives the keys exactly as the window would when they are pressed.
                Message msg = new Message();
                ProcessCmdKey(ref msg, p_keys);
            }
        }
    }

    /// <summary>
    /// Answers the modal dialogs the code shows, in turn, as a user would (pressing a button, typing file names,
    /// picking a folder), and records each one as "title|message".
    /// </summary>
    internal class Dialogs : IDisposable
    {
        /// <summary>
        /// Each dialog is recorded once as its caption, a bar, then the value of its non-public
        /// msgbox_text field, or nothing when that field is absent.
        /// </summary>
        internal readonly List<string> Seen = new List<string>();
        private readonly Queue<Action<Form>> m_answers;
        private readonly Timer m_timer = new Timer { Interval = 50 };
        /// <summary>
        /// m_last is the dialog already answered. It is skipped while that dialog closes, so one
        /// dialog never uses up two answers.
        /// </summary>
        private Form m_last;

        internal Dialogs(params Action<Form>[] p_answers)
        {
            m_answers = new Queue<Action<Form>>(p_answers);
            m_timer.Tick += (s, e) =>
            {
                // Polls every 50 ms for the last visible modal form in Application.OpenForms,
                // which is the innermost dialog open at the time.
                Form f = Application.OpenForms.Cast<Form>().LastOrDefault(x => x.Modal && x.Visible && x != m_last);
                if (f == null) return;
                m_last = f;
                FieldInfo objText = f.GetType().GetField("msgbox_text", BindingFlags.NonPublic | BindingFlags.Instance);
                Seen.Add(f.Text + "|" + (objText == null ? "" : objText.GetValue(f)));
                try
                {
                    // Dequeue throws once the answers run out, and Click throws when no button has
                    // the text. Either way the catch closes the dialog instead of letting the test
                    // hang.
                    m_answers.Dequeue()(f);
                }
                catch (Exception)
                {
                    f.DialogResult = DialogResult.Cancel; // a dialog not expected, or not answerable: closed
                }
            };
            m_timer.Start();
        }

        public void Dispose()
        {
            // Stops the polling; any answers still queued are dropped.
            m_timer.Dispose();
        }

        /// <summary>
        /// Yields every descendant depth-first, each parent before its children; the control passed
        /// in is not yielded itself.
        /// </summary>
        internal static IEnumerable<Control> All(Control p_objControl)
        {
            foreach (Control c in p_objControl.Controls)
            {
                yield return c;
                foreach (Control d in All(c)) yield return d;
            }
        }

        internal static Action<Form> Click(string p_strButton)
        {
            return f => All(f).OfType<Button>().First(b => b.Text == p_strButton).PerformClick();
        }

        /// <summary>Types the files' names into the file dialog and presses Open.</summary>
        internal static Action<Form> OpenFiles(params string[] p_strFiles)
        {
            return f =>
            {
                // The editable combo box is the file-name field. The paths are quoted and
                // separated by spaces, the form in which a multi-select dialog accepts several
                // names.
                All(f).OfType<ComboBox>().First(c => c.DropDownStyle == ComboBoxStyle.DropDown).Text = string.Join(" ", p_strFiles.Select(x => "\"" + x + "\""));
                Click("Open")(f);
            };
        }

        /// <summary>Picks the folder in the folder dialog (the dialog its window belongs to) and presses OK.</summary>
        internal static Action<Form> PickFolder(string p_strFolder)
        {
            return f =>
            {
                // Reads the window's non-public owner field to reach the FolderBrowserDialog it
                // belongs to, and sets the path on that dialog before pressing OK.
                FolderBrowserDialog objDialog = (FolderBrowserDialog)f.GetType().GetField("owner", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(f);
                objDialog.SelectedPath = p_strFolder;
                Click("OK")(f);
            };
        }
    }
}
