/*
 * Exercises the mbox writer end to end. Each test opens a writer through the factory with a
 * destination under a fresh temp directory, adds folders and mails, and checks the files on disk,
 * parsing them back with MimeKit's mbox parser. BoxFolder supplies folders whose m_folderPath
 * decides the directories the writer makes under m_dest. Mails come from Item or are built by hand
 * with an EML file behind them. The writer's success and failure events collect subjects in m_ok
 * and m_failed, so tests can check both the outcome and the order of every item. Each test
 * instance owns its temp directory, which Dispose removes.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using MimeKit;
using TORTEZA.MboxWriter;
using TORTEZA.SysMessagingItems;
using TORTEZA.Writer;
using TORTEZA.Writer.SysWriterCommon;
using Xunit;
using Attachment = TORTEZA.SysMessagingItems.Attachment;

namespace Tests
{
    /// <summary>
    /// The MBOX / Thunderbird writer (MboxWriter) through MboxWriterFactory, with folders shaped as the EML
    /// reader hands them (m_folderPath "\\Box\\Box\Sub\"); the mbox files are read back with MimeKit's mbox parser.
    /// </summary>
    public class MboxWriterTests : IDisposable
    {
        /// <summary>
        /// Bytes used as the content of every image attachment and linked resource in these tests;
        /// the parts built from them are found again by their image/png content type.
        /// </summary>
        private static readonly byte[] Png = Convert.FromBase64String("iVBORw0KGgoAAAANSUhEUgAAAAEAAAABCAYAAAAfFcSJAAAADUlEQVR42mP8z8BQDwAEhQGAhKmMIQAAAABJRU5ErkJggg==");
        /// <summary>
        /// xUnit builds a new instance for each test, so each test gets its own directory and the
        /// lists below start empty.
        /// </summary>
        private readonly string m_tmp = TempDir.Create();
        private readonly string m_dest;
        /// <summary>
        /// Subjects reported by OnExportSuccess, in the order the writer raised the event; tests
        /// compare whole arrays, so order matters.
        /// </summary>
        private readonly List<string> m_ok = new List<string>();
        private readonly List<string> m_failed = new List<string>();

        public MboxWriterTests()
        {
            // Output root under the temp directory; the writer derives its folder tree from the
            // directory of the path given in Open, so every mail folder file appears below here.
            m_dest = Path.Combine(m_tmp, "out");
        }

        public void Dispose()
        {
            // Recursive delete removes every mbox, EML and directory the writer or the test made
            // in this instance's temp directory.
            Directory.Delete(m_tmp, true);
        }

        private IWriter Open(bool p_thunderbird)
        {
            // Append mode is what lets a second writer on the same destination add to an existing
            // mbox (see Release_ClosesTheFiles); the flag chooses between the .mbox-file layout
            // and the extension-less mail folder file.
            IWriter writer = new MboxWriterFactory().CreateInstance(new CreateWriterParams { p_strPath = Path.Combine(m_dest, "Export.mbox"), objMode = Mode.Append, UseMboxWriterForThunderbird = p_thunderbird });
            // Both handlers record only the subject, so tests identify items by subject and give
            // each item a distinct one.
            writer.OnExportSuccess += i => m_ok.Add(i.Subject);
            writer.OnExportFailure += i => m_failed.Add(i.Subject);
            return writer;
        }

        private static Folder BoxFolder(string p_name, string p_path = null)
        {
            // Each call makes a new FolderID from a fresh Guid, so two calls with the same name
            // give different ids but the same path; by default "Inbox" gets the path
            // \\Box\\Box\Inbox\, which the writer turns into m_dest/Box/Box/Inbox.
            return new Folder(new FolderID("reader", "mailbox", Guid.NewGuid().ToString()), "Box", "mailbox", p_name) { m_folderPath = p_path ?? @"\\Box\\Box\" + p_name + @"\" };
        }

        private static CreateParams Item(string p_subject, DateTime p_received, IPMClassType p_type = IPMClassType.IPM_NOTE)
        {
            // The body's second line starts with "From ", so every mail from here also exercises
            // the writer's escaping of body lines that would look like an mbox separator.
            return new CreateParams { objGenericMsgItem = new Mail { m_objIPMClassType = p_type, Subject = p_subject, SenderEmailAddress = "ann@example.com", To = "bob@example.com", Body = "Hello\r\nFrom the team", ReceivedDateTime = p_received, Attachments = new ArrayList() } };
        }

        internal static List<MimeMessage> ReadMbox(string p_path)
        {
            List<MimeMessage> messages = new List<MimeMessage>();
            using (FileStream stream = File.OpenRead(p_path))
            {
                // MimeFormat.Mbox makes the parser treat each From_ line as the start of a new
                // message, so one ParseMessage call returns one stored mail.
                MimeParser parser = new MimeParser(stream, MimeFormat.Mbox);
                while (!parser.IsEndOfStream)
                    messages.Add(parser.ParseMessage());
            }
            return messages;
        }

        private static string[] FromLines(string p_path)
        {
            // Only lines that start exactly with "From " count; an escaped body line begins with a
            // space and is left out, so the result has one entry per stored message.
            return File.ReadAllLines(p_path).Where(l => l.StartsWith("From ")).ToArray();
        }

        private string[] MailFolderFiles()
        {
            // Any path with an Attach directory segment is skipped, so the listings and the
            // Single() calls in the tests see only mail folder files.
            return Directory.GetFiles(m_dest, "*", SearchOption.AllDirectories).Where(f => !f.Contains(Path.DirectorySeparatorChar + "Attach" + Path.DirectorySeparatorChar)).ToArray();
        }

        /// <summary>The factory opens a writer of its own on the folder of the given path; nothing is written yet.</summary>
        [Fact]
        public void CreateInstance_OpensAWriter()
        {
            IWriter writer = Open(false);
            // The second writer must report an ID of its own, so two instances never share one.
            Assert.NotEqual(Guid.Empty, writer.GetWriterID());
            Assert.NotEqual(writer.GetWriterID(), Open(false).GetWriterID());
            // The factory path names a file, yet opening the writer creates nothing; files appear
            // only when AddFolder runs.
            Assert.False(File.Exists(Path.Combine(m_dest, "Export.mbox")));
        }

        /// <summary>AddFolder makes the folder's directory and an empty mbox file named after it; no folder, no file.</summary>
        [Fact]
        public void AddFolder_MakesTheFolderAndItsMboxFile()
        {
            IWriter writer = Open(false);
            Assert.True(writer.AddFolder(BoxFolder("Inbox")));
            // The folder path \\Box\\Box\Inbox\ becomes the nested directories Box, Box and Inbox,
            // and the mbox file takes the folder's name plus .mbox.
            Assert.Equal(new[] { Path.Combine(m_dest, "Box", "Box", "Inbox", "Inbox.mbox") }, MailFolderFiles());
            Assert.Equal(0, new FileInfo(MailFolderFiles()[0]).Length);
            // A null folder is refused with false instead of an exception.
            Assert.False(writer.AddFolder(null));
        }

        /// <summary>A mail from its fields (recipients, HTML body, attachment, inline image) and one from its EML
        /// file (with an attachment and an attached mail) are each one From_ line and MIME that MimeKit reads back.</summary>
        [Fact]
        public void AddItem_WritesMailsFromFieldsAndFromEmlFiles()
        {
            string eml = Path.Combine(m_tmp, "in.eml");
            BodyBuilder body = new BodyBuilder { HtmlBody = "<p>Plan</p><img src=\"cid:logo@x\">" };
            body.LinkedResources.Add("logo.png", Png).ContentId = "logo@x";
            // This file attachment is expected to disappear: the second assertion group lists only
            // the Mail object's attachments, so the EML's own attachments are replaced, not
            // merged.
            body.Attachments.Add("old.txt", Encoding.ASCII.GetBytes("replaced by the mail's attachments"));
            MimeMessage source = new MimeMessage(new[] { new MailboxAddress("Cid", "cid@example.com") }, new[] { new MailboxAddress("", "bob@example.com") }, "Plan from file", body.ToMessageBody());
            // Date and sender of the EML are the only source of the second From_ line, since
            // fromFile sets neither SenderEmailAddress nor ReceivedDateTime.
            source.Date = new DateTimeOffset(new DateTime(2021, 6, 1, 8, 0, 0, DateTimeKind.Local));
            source.WriteTo(eml);

            Mail fields = (Mail)Item("Quarterly figures", new DateTime(2020, 3, 15, 10, 30, 0)).objGenericMsgItem;
            fields.To = "bob@example.com, carol@example.com";
            fields.CC = "dave@example.com";
            fields.HTMLBody = "<p>See the chart:</p><img src=\"chart.png\">";
            fields.Attachments.Add(new Attachment { FileName = "figures.csv", AsArray = Encoding.ASCII.GetBytes("q1,q2") });
            // Hidden, and named as the HTML body's img src, so the writer is expected to serve it
            // inline and rewrite src="chart.png" to a cid: reference instead of listing it as an
            // attachment.
            fields.Attachments.Add(new Attachment { FileName = "chart.png", AsArray = Png, Hidden = true });
            // A full Windows path as the file name; the written attachment must carry only the
            // final segment, plan.txt.
            fields.Attachments.Add(new Attachment { FileName = @"C:\Reports\plan.txt", AsArray = Encoding.ASCII.GetBytes("plan") });
            Mail fromFile = new Mail { m_objIPMClassType = IPMClassType.IPM_NOTE, Subject = "Plan from file", m_strEMLFilePath = eml, Attachments = new ArrayList() };
            fromFile.Attachments.Add(new Attachment { FileName = "notes.txt", AsArray = Encoding.ASCII.GetBytes("notes") });
            // An embedded mail is written as an attached message named after the attachment with
            // .eml added, here Earlier.eml.
            fromFile.Attachments.Add(new Attachment { FileName = "Earlier", IsEmbeded = true, EmbeddedMessage = new Mail { Subject = "Earlier mail", SenderEmailAddress = "cid@example.com", Body = "Agreed." } });
            fromFile.Attachments.Add(new Attachment { FileName = @"C:\Reports\summary.txt", AsArray = Encoding.ASCII.GetBytes("summary") });

            // The writer's own folder for the EML of an attached mail, absent as on a fresh machine.
            string temp = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "BRASATRO", "PrinoVex Exchange Recovery");
            // The directory is removed only when it exists and is empty, so the run starts as on a
            // fresh machine and the writer must create it itself; one with content is left
            // untouched.
            if (Directory.Exists(temp) && !Directory.EnumerateFileSystemEntries(temp).Any()) Directory.Delete(temp);

            IWriter writer = Open(false);
            Folder folder = BoxFolder("Sub");
            writer.AddFolder(folder);
            Assert.True(writer.AddItem(folder, new CreateParams { objGenericMsgItem = fields }));
            Assert.True(writer.AddItem(folder, new CreateParams { objGenericMsgItem = fromFile }));
            // Release comes before any read so the writer has flushed and closed the mbox file.
            writer.Release();

            string mbox = Path.Combine(m_dest, "Box", "Box", "Sub", "Sub.mbox");
            // A From_ line is "From", the sender address, then weekday, month, day, time and year;
            // 15 March 2020 is a Sunday, and 1 June 2021 a Tuesday written with the unpadded day
            // "1".
            Assert.Equal(new[] { "From ann@example.com Sun Mar 15 10:30:00 2020", "From cid@example.com Tue Jun 1 08:00:00 2021" }, FromLines(mbox));
            List<MimeMessage> read = ReadMbox(mbox);
            Assert.Equal(2, read.Count);
            // Both items succeeded, in the order they were added.
            Assert.Equal(new[] { "Quarterly figures", "Plan from file" }, m_ok);
            Assert.Empty(m_failed);

            MimeMessage first = read[0];
            Assert.Equal("ann@example.com", first.From.Mailboxes.Single().Address);
            Assert.Equal(new[] { "bob@example.com", "carol@example.com" }, first.To.Mailboxes.Select(a => a.Address));
            Assert.Equal("dave@example.com", first.Cc.Mailboxes.Single().Address);
            Assert.Equal("Quarterly figures", first.Subject);
            // An attachment named with its folder keeps its file name.
            Assert.Equal(new[] { "figures.csv", "plan.txt" }, first.Attachments.Select(a => a.ContentDisposition.FileName));
            MimePart image = (MimePart)first.BodyParts.Single(p => p.ContentType.MimeType == "image/png");
            // The img tag must point at the Content-ID the writer gave the image part, so the
            // reference and the part stay linked.
            Assert.Contains("<img src=\"cid:" + image.ContentId + "\">", first.HtmlBody);

            MimeMessage second = read[1];
            Assert.Equal("Plan from file", second.Subject);
            // The linked resource from the EML file keeps its original Content-ID, and the HTML
            // still refers to it.
            Assert.Contains("cid:logo@x", second.HtmlBody);
            Assert.Equal("logo@x", second.BodyParts.Single(p => p.ContentType.MimeType == "image/png").ContentId);
            // Order follows fromFile.Attachments: the plain file, the embedded mail as
            // Earlier.eml, then summary.txt stripped of its folder.
            Assert.Equal(new[] { "notes.txt", "Earlier.eml", "summary.txt" }, second.Attachments.Select(a => a.ContentDisposition.FileName));
            Assert.Equal("Earlier mail", ((MessagePart)second.Attachments.ElementAt(1)).Message.Subject);
        }

        /// <summary>AddItem in Thunderbird mode: an EML-file mail whose reader lists its inline image (Hidden) beside a real
        /// attachment keeps the image inline only, once, and the attachment once.</summary>
        [Fact]
        public void Thunderbird_EmlItemWithInlineImage_KeepsTheImageInlineOnly()
        {
            string eml = Path.Combine(m_tmp, "news.eml");
            BodyBuilder body = new BodyBuilder { HtmlBody = "<p>News</p><img src=\"cid:logo@x\">" };
            body.LinkedResources.Add("logo.png", Png).ContentId = "logo@x";
            body.Attachments.Add("report.txt", Encoding.ASCII.GetBytes("report"));
            new MimeMessage(new[] { new MailboxAddress("", "ann@example.com") }, new[] { new MailboxAddress("", "bob@example.com") }, "News", body.ToMessageBody()).WriteTo(eml);
            Mail mail = new Mail { m_objIPMClassType = IPMClassType.IPM_NOTE, Subject = "News", m_strEMLFilePath = eml, Attachments = new ArrayList() };
            // The same image listed twice, once as the EML's linked resource and once as a Hidden
            // attachment with the same ContentID, is the case that could produce a duplicate.
            mail.Attachments.Add(new Attachment { FileName = "logo.png", AsArray = Png, ContentID = "logo@x", Hidden = true });
            mail.Attachments.Add(new Attachment { FileName = "report.txt", AsArray = Encoding.ASCII.GetBytes("report") });

            IWriter writer = Open(true);
            Folder folder = BoxFolder("Sub");
            writer.AddFolder(folder);
            Assert.True(writer.AddItem(folder, new CreateParams { objGenericMsgItem = mail }));
            writer.Release();

            // In this mode the folder's file is named Sub with no extension.
            MimeMessage read = ReadMbox(Path.Combine(m_dest, "Box", "Box", "Sub", "Sub")).Single();
            // Single() fails if the image were written twice, so exactly one image/png part with
            // the original Content-ID is required.
            Assert.Equal("logo@x", read.BodyParts.Single(p => p.ContentType.MimeType == "image/png").ContentId);
            // Only report.txt counts as an attachment: the image is not listed there, and the
            // report is not duplicated from both the file and the Mail object.
            Assert.Equal(new[] { "report.txt" }, read.Attachments.Select(a => a.ContentDisposition.FileName));
        }

        /// <summary>AddFolderItems writes every item in order, mails of the EML reader (EML) and of MailManipulator
        /// (Standard) as well, each From_ line with its own received date and weekday; a body line "From" is escaped.</summary>
        [Fact]
        public void AddFolderItems_WritesEveryItem()
        {
            IWriter writer = Open(false);
            Folder folder = BoxFolder("Sub");
            writer.AddFolder(folder);
            // Three class types, IPM_NOTE, EML and Standard, go through one call and must all be
            // written alike.
            Assert.True(writer.AddFolderItems(folder, new[] { Item("one", new DateTime(2020, 3, 15, 9, 0, 0)), Item("two", new DateTime(2020, 3, 16, 9, 0, 0), IPMClassType.EML), Item("three", new DateTime(2020, 3, 17, 9, 0, 0), IPMClassType.Standard) }));
            writer.Release();

            string mbox = Path.Combine(m_dest, "Box", "Box", "Sub", "Sub.mbox");
            // Each line uses the item's ReceivedDateTime: 15, 16 and 17 March 2020 fall on Sunday,
            // Monday and Tuesday; the escaped body lines add no extra From lines.
            Assert.Equal(new[] { "From ann@example.com Sun Mar 15 09:00:00 2020", "From ann@example.com Mon Mar 16 09:00:00 2020", "From ann@example.com Tue Mar 17 09:00:00 2020" }, FromLines(mbox));
            List<MimeMessage> read = ReadMbox(mbox);
            Assert.Equal(new[] { "one", "two", "three" }, read.Select(m => m.Subject));
            // The body line "From the team" is stored as " From the team"; the parser keeps the
            // leading space, which shows the escape was applied and the line did not split the
            // message.
            Assert.All(read, m => Assert.Equal("Hello\n From the team", m.TextBody.Replace("\r\n", "\n").TrimEnd()));
            Assert.Equal(new[] { "one", "two", "three" }, m_ok);
        }

        /// <summary>After Release the writer holds no file open, and a writer in Append mode adds to the same mbox.</summary>
        [Fact]
        public void Release_ClosesTheFiles()
        {
            IWriter writer = Open(false);
            Folder folder = BoxFolder("Sub");
            writer.AddFolder(folder);
            writer.AddItem(folder, Item("first", new DateTime(2020, 3, 15)));
            writer.Release();
            string mbox = Path.Combine(m_dest, "Box", "Box", "Sub", "Sub.mbox");
            // Opening with FileShare.None throws if any other handle on the file is still open, so
            // this line fails the test unless Release closed the mbox.
            using (File.Open(mbox, FileMode.Open, FileAccess.ReadWrite, FileShare.None)) { }

            IWriter again = Open(false);
            // A new BoxFolder with a new id but the same path; the second writer must reach the
            // same file by path and append, not recreate it.
            again.AddFolder(BoxFolder("Sub"));
            again.AddItem(BoxFolder("Sub"), Item("second", new DateTime(2020, 3, 16)));
            again.Release();
            // Both subjects in order prove the first message survived and the second was appended
            // after it.
            Assert.Equal(new[] { "first", "second" }, ReadMbox(mbox).Select(m => m.Subject));
        }

        /// <summary>Thunderbird mode: the folder becomes one mail folder file without extension, named after it,
        /// that holds every message added by AddItem and AddFolderItems.</summary>
        [Fact]
        public void Thunderbird_FolderBecomesOneMailFolderFileWithEveryMessage()
        {
            IWriter writer = Open(true);
            Folder folder = BoxFolder("Sub");
            Assert.True(writer.AddFolder(folder));
            writer.AddItem(folder, Item("one", new DateTime(2020, 3, 15)));
            writer.AddItem(folder, Item("two", new DateTime(2020, 3, 16), IPMClassType.EML));
            writer.AddFolderItems(folder, new[] { Item("three", new DateTime(2020, 3, 17)), Item("four", new DateTime(2020, 3, 18)) });
            writer.Release();

            // Thunderbird mode puts the mail folder file at Box/Box/Sub/Sub, with no .mbox
            // extension.
            string file = Path.Combine(m_dest, "Box", "Box", "Sub", "Sub");
            Assert.Contains(file, MailFolderFiles());
            // Single-mail and batch calls, mixed with an EML class item, all land in the same file
            // in call order.
            Assert.Equal(new[] { "one", "two", "three", "four" }, ReadMbox(file).Select(m => m.Subject));
            Assert.Equal(new[] { "one", "two", "three", "four" }, m_ok);
            Assert.Empty(m_failed);
        }

        /// <summary>AddFolder makes the very file AddItem writes, also for a folder name that is no file name and a
        /// path too long for Windows (kept under CDTPL), in both modes.</summary>
        [Fact]
        public void AddFolder_MakesTheFileAddItemWrites()
        {
            // The part below m_dest alone is 264 characters long (Box\Box\, two 120-character
            // segments, Long\Long.mbox), which is over the classic 260-character limit.
            string longPath = @"\\Box\\Box\" + new string('a', 120) + @"\" + new string('b', 120) + @"\Long\";
            foreach (bool thunderbird in new[] { false, true })
            {
                // "A/B" contains a path separator character, so the folder name cannot be used as
                // a file name as it stands.
                foreach (Folder folder in new[] { BoxFolder("A/B", @"\\Box\\Box\A/B\"), BoxFolder("Long", longPath) })
                {
                    // Each round starts with no m_dest, so MailFolderFiles lists only the file
                    // this round's AddFolder made and made.Single() works.
                    if (Directory.Exists(m_dest)) Directory.Delete(m_dest, true);
                    IWriter writer = Open(thunderbird);
                    writer.AddFolder(folder);
                    string[] made = MailFolderFiles();
                    writer.AddItem(folder, Item("mail", new DateTime(2020, 3, 15)));
                    writer.Release();
                    // AddItem must add no file beside the one AddFolder made, so both calls
                    // resolve the folder to the same path.
                    Assert.Equal(made, MailFolderFiles());
                    // The one mail written must be readable back from the file AddFolder made.
                    Assert.Equal("mail", ReadMbox(made.Single()).Single().Subject);
                }
            }
        }

        /// <summary>A mail whose EML file cannot be loaded is reported as a failure and nothing is written.</summary>
        [Fact]
        public void AddItem_MissingEmlFile_IsAFailure()
        {
            IWriter writer = Open(false);
            Folder folder = BoxFolder("Sub");
            writer.AddFolder(folder);
            writer.AddItem(folder, new CreateParams { objGenericMsgItem = new Mail { m_objIPMClassType = IPMClassType.IPM_NOTE, Subject = "gone", m_strEMLFilePath = Path.Combine(m_tmp, "gone.eml"), Attachments = new ArrayList() } });
            writer.Release();

            // The failure is reported through OnExportFailure with the mail's subject, and no
            // success event is raised.
            Assert.Equal(new[] { "gone" }, m_failed);
            Assert.Empty(m_ok);
            // The file exists because AddFolder made it, and its length of 0 shows no partial
            // message was appended.
            Assert.Equal(0, new FileInfo(Path.Combine(m_dest, "Box", "Box", "Sub", "Sub.mbox")).Length);
        }
    }
}
