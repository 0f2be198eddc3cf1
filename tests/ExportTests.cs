/*
 * Drives the migration wizard end to end through its WinForms controls. Each test writes mail
 * sources with MimeKit into a scratch folder and lists them in step 1 through a delegate, then
 * clicks Next to reach step 2. It clicks Export while a Dialogs scope answers the folder picker.
 * Assertions read the written mail folders back through MboxWriterTests.ReadMbox and compare the
 * CSV report found in ReportDir. One test instead calls the MBOX reader factory directly and
 * collects what its events raise during a scan.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using MailMigrationWizard;
using MailMigrationWizard.UserControls;
using MailMigrationWizard.UserControls.AddFileUserControls;
using MimeKit;
using TORTEZA.MailExaminerCommon;
using TORTEZA.MsgEngine;
using TORTEZA.Reader;
using TORTEZA.SysMessagingItems;
using Xunit;
using Folder = TORTEZA.SysMessagingItems.Folder;

namespace Tests
{
    /// <summary>
    /// The wizard's step 2 exports the files chosen in step 1 into Thunderbird mail folders (the MBOX reader
    /// or the EML reader of MsgEngine, into the MBOX writer in Thunderbird mode), with its report. The main
    /// window is shown and only disposed (closing it ends the process).
    /// </summary>
    public class ExportTests : IDisposable
    {
        /// <summary>
        /// Caller key handed to the reader factory in the direct reader test.
        /// </summary>
        private const string KEY = "{01B5D572-D8B6-4ae0-95A2-01AA812F54B4}";
        /// <summary>
        /// Report folder beside the application assembly; Report uses Assert.Single on it, so any
        /// second file there, such as one left by an earlier export, fails the test.
        /// </summary>
        private static readonly string ReportDir = Path.Combine(Path.GetDirectoryName(typeof(MainForm).Assembly.Location), "ExportReport");
        /// <summary>
        /// Temp folder beside the application assembly; the first test asserts it no longer exists
        /// once the export has finished.
        /// </summary>
        private static readonly string TempPath = Path.Combine(Path.GetDirectoryName(typeof(MainForm).Assembly.Location), "Temp");
        /// <summary>
        /// Scratch folder for sources, destination and reader temp files, created per test instance
        /// and removed recursively in Dispose.
        /// </summary>
        private readonly string m_tmp = TempDir.Create();
        /// <summary>
        /// Destination the tests pick in the folder dialog; it lies inside m_tmp so it is deleted
        /// with it.
        /// </summary>
        private readonly string m_dest;
        /// <summary>
        /// Set only by StepTwo, so it stays null in the reader test, which Dispose checks before
        /// disposing.
        /// </summary>
        private MainForm m_form;

        public ExportTests()
        {
            // Created up front so the picker can select it and GetFileSystemEntries can list it
            // even when nothing gets exported, as in the cancel test.
            m_dest = Directory.CreateDirectory(Path.Combine(m_tmp, "Thunderbird")).FullName;
        }

        public void Dispose()
        {
            if (m_form != null) m_form.Dispose();
            // One recursive delete removes the sources, the export destination and the reader's
            // temp folder together.
            Directory.Delete(m_tmp, true);
        }

        /// <summary>
        /// Builds a message with a plain-text body; the flag adds an HTML body and one attachment,
        /// so ToMessageBody yields a multipart body with both.
        /// </summary>
        private static MimeMessage Message(string p_subject, bool p_htmlAndAttachment = false)
        {
            BodyBuilder body = new BodyBuilder { TextBody = "Hello,\r\nthe text of " + p_subject + "\r\n" };
            if (p_htmlAndAttachment)
            {
                body.HtmlBody = "<p>Hello <b>" + p_subject + "</b></p>";
                // Fixed attachment bytes that the first test decodes and compares byte for byte
                // after the export.
                body.Attachments.Add("report.pdf", new byte[] { 37, 80, 68, 70, 1, 2, 3 });
            }
            // A fixed date and fixed sender and recipient make every generated message differ only
            // by subject and body.
            MimeMessage message = new MimeMessage { Subject = p_subject, Body = body.ToMessageBody(), Date = new DateTimeOffset(2024, 3, 5, 10, 0, 0, TimeSpan.Zero) };
            message.From.Add(new MailboxAddress("Ann", "ann@example.com"));
            message.To.Add(new MailboxAddress("Bob", "bob@example.com"));
            return message;
        }

        /// <summary>Writes the messages as an mbox file, each after its "From " line.</summary>
        private string Mbox(string p_name, params MimeMessage[] p_messages)
        {
            // File.Create overwrites any earlier file of the same name in the scratch folder.
            string path = Path.Combine(m_tmp, p_name);
            using (FileStream stream = File.Create(path))
                foreach (MimeMessage message in p_messages)
                {
                    // The mbox format separates messages with lines beginning "From ", so each
                    // message is preceded by the same separator line.
                    byte[] from = System.Text.Encoding.ASCII.GetBytes("From ann@example.com Tue Mar  5 10:00:00 2024\n");
                    stream.Write(from, 0, from.Length);
                    message.WriteTo(stream);
                    // A trailing newline ends each message so the next separator starts on its own
                    // line.
                    stream.WriteByte((byte)'\n');
                }
            return path;
        }

        /// <summary>The main window past the licence gate, shown, with step 1 listing the files, moved on to step 2.</summary>
        private SecondStepUserControl StepTwo(Action<ExchangeImprotExportCtrl> p_addFiles, bool p_eml = false)
        {
            // A new string manager is assigned to the shared static on every call, before the form
            // is constructed.
            Common.ClassObjects.ResourceStrManager = new Common.ResourceStrManager();
            m_form = new MainForm("FULL", "100");
            m_form.Show();
            // Pumps pending window messages so the shown form finishes loading before its controls
            // are driven.
            Application.DoEvents();
            if (p_eml)
                m_form.LaunchApplication(ScanTypeFilter.EML);
            p_addFiles(m_form.m_objExchangeImpExpCtrl);
            // Next moves the wizard to step 2, whose control the form exposes and this method
            // returns.
            m_form.m_objExchangeImpExpCtrl.btnNext.PerformClick();
            return m_form.m_objSecondStepUsrCntrl;
        }

        private static string[] Report()
        {
            return File.ReadAllLines(Assert.Single(Directory.GetFiles(ReportDir)));
        }

        /// <summary>Each MBOX file becomes a Thunderbird mail folder of its name with every message; the report counts them.</summary>
        [Fact]
        public void ExportWritesEachMboxFileAsAThunderbirdMailFolder()
        {
            // Inbox holds three plain messages; Sent holds one with HTML and an attachment, so
            // both bodies and the attachment are checked after export.
            string inbox = Mbox("Inbox.mbox", Message("First"), Message("Second"), Message("Third"));
            string sent = Mbox("Sent.mbox", Message("Quarterly report", true));
            SecondStepUserControl step2 = StepTwo(c => c.AddSingleFileInUI(new[] { inbox, sent }));

            // While the scope is open, the picker that Export opens is answered with m_dest.
            using (new Dialogs(Dialogs.PickFolder(m_dest)))
                step2.BtnExport.PerformClick();

            Assert.Equal(m_dest, step2.m_strDestinationPath);
            // Each source yields one entry named after its file without the extension; sorting
            // removes any dependence on creation order.
            Assert.Equal(new[] { "Inbox", "Sent" }, Directory.GetFileSystemEntries(m_dest).Select(Path.GetFileName).OrderBy(x => x));
            // Subjects come back in the order they were written to the source file.
            Assert.Equal(new[] { "First", "Second", "Third" }, MboxWriterTests.ReadMbox(Path.Combine(m_dest, "Inbox")).Select(m => m.Subject));
            MimeMessage report = Assert.Single(MboxWriterTests.ReadMbox(Path.Combine(m_dest, "Sent")));
            Assert.Equal("Quarterly report", report.Subject);
            Assert.Contains("<b>Quarterly report</b>", report.HtmlBody);
            MimePart pdf = (MimePart)Assert.Single(report.Attachments);
            Assert.Equal("report.pdf", pdf.FileName);
            MemoryStream data = new MemoryStream();
            // Decoding the transfer encoding back to raw bytes shows the attachment content
            // survived unchanged.
            pdf.Content.DecodeTo(data);
            Assert.Equal(new byte[] { 37, 80, 68, 70, 1, 2, 3 }, data.ToArray());

            // The report is a header, one line per source with exported and failed counts, then a
            // total: 3 + 1 gives 4 exported, 0 failed.
            Assert.Equal(new[] { "Source File,Exported,Failed", inbox + ",3,0", sent + ",1,0", "Total,4,0" }, Report());
            Assert.True(m_form.m_IsCompleted);
            // The progress bar ends at its full value of 100 when the export completes.
            Assert.Equal(100, step2.pbExport.Value);
            Assert.False(Directory.Exists(TempPath)); // the mails the readers kept for the export are gone
        }

        /// <summary>With EML sources: a folder of .eml files becomes a Thunderbird mail folder of its name.</summary>
        [Fact]
        public void ExportWritesAFolderOfEmlFilesAsAThunderbirdMailFolder()
        {
            // The folder's name, not the .eml file names, becomes the name of the single exported
            // mail folder.
            string folder = Directory.CreateDirectory(Path.Combine(m_tmp, "Projects")).FullName;
            Message("Plan").WriteTo(Path.Combine(folder, "a.eml"));
            Message("Budget", true).WriteTo(Path.Combine(folder, "b.eml"));
            SecondStepUserControl step2 = StepTwo(c =>
            {
                // In EML mode step 1 takes a whole folder through its Add Folder button, answered
                // by the picker with the folder path.
                using (new Dialogs(Dialogs.PickFolder(folder)))
                    c.btnAddFolder.PerformClick();
            }, true);

            using (new Dialogs(Dialogs.PickFolder(m_dest)))
                step2.BtnExport.PerformClick();

            Assert.Equal(new[] { "Projects" }, Directory.GetFileSystemEntries(m_dest).Select(Path.GetFileName));
            List<MimeMessage> messages = MboxWriterTests.ReadMbox(Path.Combine(m_dest, "Projects"));
            // Sorted because the order in which the folder's files are read is not asserted.
            Assert.Equal(new[] { "Budget", "Plan" }, messages.Select(m => m.Subject).OrderBy(x => x));
            Assert.Equal("report.pdf", Assert.Single(messages.Single(m => m.Subject == "Budget").Attachments).ContentDisposition.FileName);
            // The report line names the source folder: 2 exported, 0 failed, and the same total.
            Assert.Equal(new[] { "Source File,Exported,Failed", folder + ",2,0", "Total,2,0" }, Report());
            Assert.True(m_form.m_IsCompleted);
        }

        /// <summary>Cancelling the destination dialog exports nothing and leaves step 2 as it was.</summary>
        [Fact]
        public void CancellingTheDestinationExportsNothing()
        {
            string inbox = Mbox("Inbox.mbox", Message("First"));
            SecondStepUserControl step2 = StepTwo(c => c.AddSingleFileInUI(new[] { inbox }));

            using (Dialogs dialogs = new Dialogs(Dialogs.Click("Cancel")))
            {
                step2.BtnExport.PerformClick();
                // Exactly one dialog appears, the picker that was cancelled, so no error or report
                // dialog follows.
                Assert.Single(dialogs.Seen);
            }

            Assert.Empty(Directory.GetFileSystemEntries(m_dest));
            // The report folder may not exist at all when nothing has been exported, so a missing
            // folder counts as empty.
            Assert.Empty(Directory.Exists(ReportDir) ? Directory.GetFiles(ReportDir) : new string[0]);
            Assert.False(m_form.m_IsCompleted);
            // Both buttons stay enabled so the user can retry the export or go back.
            Assert.True(step2.BtnExport.Enabled && step2.btnPrevious.Enabled);
        }

        /// <summary>Previous goes back to step 1, where the files chosen are still listed.</summary>
        [Fact]
        public void PreviousReturnsToStepOneWithTheFilesListed()
        {
            string[] files = { Mbox("Inbox.mbox", Message("First")), Mbox("Sent.mbox", Message("Second")) };
            SecondStepUserControl step2 = StepTwo(c => c.AddSingleFileInUI(files));

            step2.btnPrevious.PerformClick();

            // After going back, the main panel holds just the step 1 control.
            ExchangeImprotExportCtrl step1 = Assert.IsType<ExchangeImprotExportCtrl>(Assert.Single(m_form.panel_Main.Controls.Cast<Control>()));
            // The grid's first column still lists the source paths in the order they were added.
            Assert.Equal(files, step1.AddFileGridView.Rows.Cast<DataGridViewRow>().Select(r => (string)r.Cells[0].Value));
            Assert.False(m_form.HomeToolStripBtn.Enabled);
        }

        /// <summary>The MBOX reader: one folder named after the file, each message as a Mail read by the EML reader's parsing,
        /// kept as an .eml file in the temp folder in Mode.CPC; it takes only the caller key.</summary>
        [Fact]
        public void TheMboxReaderGivesOneFolderNamedAfterTheFileWithEachMessage()
        {
            string path = Mbox("Work.mbox", Message("Plan"), Message("Budget", true));
            string temp = Path.Combine(m_tmp, "temp");
            // The factory takes the source path, the folder for extracted .eml files, and the
            // caller key.
            IReader reader = new MBOXFactoryClass().CreateInstance(path, temp, KEY);
            List<Folder> folders = new List<Folder>();
            List<Mail> mails = new List<Mail>();
            // The handlers collect every folder and mail the reader raises during Scan.
            reader.eGetFolder += folders.Add;
            reader.eGetMail += mails.Add;

            // A full scan in Mode.CPC with newly constructed filter options; Scan reports success
            // by returning true.
            Assert.True(reader.Scan(new ScanParams { m_objScanType = ScanType.Full, m_objMode = Mode.CPC, m_objGetParams = new GetParams { ObjectFilter = new ObjectFilterOptions(), AttachFilter = new AttachFilterOptions() } }));

            Folder folder = Assert.Single(folders);
            Assert.Equal("Work", folder.m_strFolderName);
            Assert.Equal(new[] { "Plan", "Budget" }, mails.Select(m => m.Subject));
            // Every mail points back to the single folder's path.
            Assert.All(mails, m => Assert.Equal(folder.m_folderPath, m.m_strFolderPath));
            Assert.All(mails, m => Assert.Equal(IPMClassType.EML, m.m_objIPMClassType));
            Assert.Contains("<b>Budget</b>", mails[1].HTMLBody);
            Assert.Equal("report.pdf", ((TORTEZA.SysMessagingItems.Attachment)Assert.Single(mails[1].Attachments)).FileName);
            // The kept .eml file parses back with MimeKit and sits directly in the temp folder
            // given to the factory.
            Assert.Equal("Budget", MimeMessage.Load(mails[1].m_strEMLFilePath).Subject);
            Assert.Equal(temp, Path.GetDirectoryName(mails[1].m_strEMLFilePath));
            Assert.ThrowsAny<Exception>(() => new MBOXFactoryClass().CreateInstance(path, temp, "{00000000-0000-0000-0000-000000000000}"));
        }
    }
}
