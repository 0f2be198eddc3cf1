/*
 * Tests the EML reader that EMLFactoryClass makes. MimeKit writes .eml files into a temporary
 * directory for each test, readers are created with the caller key, and every event a reader
 * raises is recorded through the Events class. Each test builds its input with Message and the
 * helpers Plain, Html, WithAttachment, WithMessage or Tree. It then runs Scan or a folder, mail or
 * attachment fetch and checks the collected mailboxes, folders, mails, percentages and
 * completions. Fetches by id, folder listings and Serialize come after a Scan, because the ids
 * they use are taken from what that scan raised.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using MimeKit;
using TORTEZA.MailExaminerCommon;
using TORTEZA.MsgEngine;
using TORTEZA.Reader;
using TORTEZA.Reader.Reader2;
using TORTEZA.SysMessagingItems;
using Xunit;
using SysFolder = TORTEZA.SysMessagingItems.Folder;

namespace Tests
{
    /// <summary>
    /// The EML reader (MsgEngine), made by EMLFactoryClass with the caller key, on .eml files the tests write.
    /// </summary>
    public class EmlReaderTests : IDisposable
    {
        /// <summary>
        /// The caller key that every CreateInstance call passes; a different key makes the factory
        /// throw, as the first test checks.
        /// </summary>
        private const string KEY = "{01B5D572-D8B6-4ae0-95A2-01AA812F54B4}";
        /// <summary>
        /// Base sent date in UTC; each message helper adds whole days to it, so Plain is 6 May,
        /// Html 7, With attachment 8 and Forward 9 May, which the date-filter test relies on.
        /// </summary>
        private static readonly DateTimeOffset s_date = new DateTimeOffset(2020, 5, 6, 7, 8, 9, TimeSpan.Zero);
        /// <summary>
        /// Every input file and the output directory live under this directory, so Dispose removes
        /// them all in one call.
        /// </summary>
        private readonly string m_tmp = TempDir.Create();
        /// <summary>
        /// Destination path handed to every reader, created in the constructor as the out
        /// subdirectory of m_tmp.
        /// </summary>
        private readonly string m_dest;
        private readonly EMLFactoryClass m_factory = new EMLFactoryClass();

        public EmlReaderTests()
        {
            m_dest = Directory.CreateDirectory(Path.Combine(m_tmp, "out")).FullName;
        }

        public void Dispose()
        {
            // The recursive delete also removes any state.bin written by the serialize tests.
            Directory.Delete(m_tmp, true);
        }

        #region input files

        /// <summary>
        /// Gives every test mail the same headers: one named sender, two To addresses (one named,
        /// one bare), one Cc, a date p_days after s_date and a Message-Id built from the subject.
        /// </summary>
        private static MimeMessage Message(string p_subject, int p_days)
        {
            MimeMessage msg = new MimeMessage();
            msg.From.Add(new MailboxAddress("Ann Sender", "ann@example.org"));
            msg.To.Add(new MailboxAddress("Bob", "bob@example.org"));
            msg.To.Add(new MailboxAddress("", "carl@example.org"));
            msg.Cc.Add(new MailboxAddress("", "dee@example.org"));
            msg.Subject = p_subject;
            msg.Date = s_date.AddDays(p_days);
            msg.MessageId = p_subject.Replace(" ", "") + "@example.org";
            // X-Priority 1 is the header from which the scan test expects Importance 2.
            msg.Headers.Add("X-Priority", "1");
            return msg;
        }

        private static string Write(string p_path, MimeMessage p_msg)
        {
            // Missing parent directories are created first, so helpers can write straight into
            // nested paths such as Box/Sub/Deep.
            Directory.CreateDirectory(Path.GetDirectoryName(p_path));
            p_msg.WriteTo(p_path);
            return p_path;
        }

        /// <summary>A plain-text mail of 6 May 2020.</summary>
        private static string Plain(string p_path)
        {
            MimeMessage msg = Message("Plain", 0);
            msg.Body = new TextPart("plain") { Text = "Hello plain" };
            return Write(p_path, msg);
        }

        /// <summary>An HTML mail of 7 May with three inline images, the first two both named pic.png.</summary>
        private static string Html(string p_path)
        {
            MimeMessage msg = Message("Html", 1);
            // The HTML body references only pic1@x; the other two linked resources have no
            // reference in the body.
            BodyBuilder body = new BodyBuilder { HtmlBody = "<p>Hi <img src=\"cid:pic1@x\"></p>" };
            body.LinkedResources.Add("pic.png", new byte[] { 1, 2, 3, 4 }).ContentId = "pic1@x";
            // A second resource with the same file name; the tests expect the names pic.png and
            // other.png only, so one of the two pic.png images is not among the mail's
            // attachments.
            body.LinkedResources.Add("pic.png", new byte[] { 5, 6 }).ContentId = "pic2@x";
            body.LinkedResources.Add("other.png", new byte[] { 7 }).ContentId = "pic3@x";
            msg.Body = body.ToMessageBody();
            return Write(p_path, msg);
        }

        /// <summary>A mail of 8 May with the attachment doc.pdf.</summary>
        private static string WithAttachment(string p_path)
        {
            MimeMessage msg = Message("With attachment", 2);
            BodyBuilder body = new BodyBuilder { TextBody = "see attached" };
            // These three bytes are later compared byte for byte with the reader's attachment
            // AsArray.
            body.Attachments.Add("doc.pdf", new byte[] { 9, 8, 7 });
            msg.Body = body.ToMessageBody();
            return Write(p_path, msg);
        }

        /// <summary>A mail of 9 May with an attached message "Inner mail".</summary>
        private static string WithMessage(string p_path)
        {
            // The inner message is dated 6 May while the outer Forward is 9 May; only the outer
            // date matters to the date filter.
            MimeMessage inner = Message("Inner mail", 0);
            inner.Body = new TextPart("plain") { Text = "inner body" };
            MimeMessage msg = Message("Forward", 3);
            BodyBuilder body = new BodyBuilder { TextBody = "fwd body" };
            // MessagePart carries a whole message as an attachment, which the reader is expected
            // to turn into an embedded Mail.
            body.Attachments.Add(new MessagePart { Message = inner });
            msg.Body = body.ToMessageBody();
            return Write(p_path, msg);
        }

        /// <summary>Box/a.eml (plain), Box/Sub/b.eml (attachment), Box/Sub/h.eml (HTML), Box/Sub/notes.txt, Box/Sub/Deep/c.eml (attached message).</summary>
        private string Tree()
        {
            // Three directories (Box, Sub, Deep) and four .eml files, so a full scan raises three
            // folders and four mails; notes.txt checks that other files are skipped.
            string box = Path.Combine(m_tmp, "Box");
            Plain(Path.Combine(box, "a.eml"));
            WithAttachment(Path.Combine(box, "Sub", "b.eml"));
            Html(Path.Combine(box, "Sub", "h.eml"));
            File.WriteAllText(Path.Combine(box, "Sub", "notes.txt"), "not a mail");
            WithMessage(Path.Combine(box, "Sub", "Deep", "c.eml"));
            return box;
        }

        #endregion

        /// <summary>What a reader raises.</summary>
        private sealed class Events
        {
            /// <summary>
            /// Filled by the reader's event handlers; tests inspect them once a call has returned.
            /// </summary>
            public readonly List<Mailbox> Mailboxes = new List<Mailbox>();
            public readonly List<SysFolder> Folders = new List<SysFolder>();
            public readonly List<Mail> Mails = new List<Mail>();
            public readonly List<int> Percentages = new List<int>();
            public readonly List<ClsFolderCompletion> Completions = new List<ClsFolderCompletion>();
            /// <summary>
            /// Set by the folder completion event so a test can wait when GetFolderItems completes
            /// on another thread.
            /// </summary>
            public readonly ManualResetEventSlim Completed = new ManualResetEventSlim();

            public Events(IReader p_reader)
            {
                p_reader.eGetMailbox += Mailboxes.Add;
                p_reader.eGetFolder += Folders.Add;
                // Mails may be raised from a worker thread, so this handler locks its list; the
                // other handlers add without a lock.
                p_reader.eGetMail += m => { lock (Mails) Mails.Add(m); };
                p_reader.eGetPercentage += Percentages.Add;
                p_reader.eFolderItemsCompletion += c => { Completions.Add(c); Completed.Set(); };
            }

            public Mail Mail(string p_subject)
            {
                // Single throws on zero or several matches, so each lookup also proves the mail
                // was raised exactly once.
                return Mails.Single(m => m.Subject == p_subject);
            }

            public void Clear()
            {
                // Completed is reset too, so a later Wait waits for the next completion rather
                // than passing on an earlier one.
                Mailboxes.Clear(); Folders.Clear(); Mails.Clear(); Percentages.Clear(); Completions.Clear(); Completed.Reset();
            }
        }

        /// <summary>
        /// With from and to left at their defaults no mail is dropped, as the full folder scan
        /// returning all four mails shows.
        /// </summary>
        private static ScanParams Scan(ScanType p_type = ScanType.Full, DateTime p_from = default(DateTime), DateTime p_to = default(DateTime))
        {
            return new ScanParams
            {
                m_objScanType = p_type,
                m_objGetParams = new GetParams { ObjectFilter = new ObjectFilterOptions { ObjDateMailFrom = p_from, ObjDateMailTo = p_to }, AttachFilter = new AttachFilterOptions() }
            };
        }

        /// <summary>
        /// The IReader2 overloads always get both an object filter and an attachment filter, here
        /// empty.
        /// </summary>
        private static GetParams NoFilter()
        {
            return new GetParams { ObjectFilter = new ObjectFilterOptions(), AttachFilter = new AttachFilterOptions() };
        }

        private static string[] Names(Mail p_mail)
        {
            // Attachments is a non-generic collection, hence Cast before reading FileName.
            return p_mail.Attachments.Cast<TORTEZA.SysMessagingItems.Attachment>().Select(a => a.FileName).ToArray();
        }

        /// <summary>The four overloads make readers; the CreateParam one returns null without a source; a wrong key throws.</summary>
        [Fact]
        public void CreateInstance_FourOverloadsWithTheCallerKey()
        {
            string box = Tree();

            Assert.NotNull(m_factory.CreateInstance(box, m_dest, "EML", KEY));
            Assert.NotNull(m_factory.CreateInstance(box, m_dest, KEY));
            // The state file named here does not exist, yet a reader is still expected.
            Assert.NotNull(m_factory.CreateInstance(new DeSerialiseParams { m_strDeserialiseFilePath = Path.Combine(m_tmp, "none.bin"), m_strSourcePath = box }, KEY));
            Assert.NotNull(m_factory.CreateInstance(new CreateParam { m_strSourcePath = box, m_strDestinationPath = m_dest, m_strFileType = "EML" }, KEY));
            // Without a source path the EML type yields null, while Folder Explorer on the next
            // line still makes a reader, since it gets its folder per call.
            Assert.Null(m_factory.CreateInstance(new CreateParam { m_strDestinationPath = m_dest, m_strFileType = "EML" }, KEY));
            Assert.NotNull(m_factory.CreateInstance(new CreateParam { m_strDestinationPath = m_dest, m_strFileType = "Folder Explorer" }, KEY));
            // Same arguments as the first call but a different key; any exception type passes.
            Assert.ThrowsAny<Exception>(() => m_factory.CreateInstance(box, m_dest, "EML", "{00000000-0000-0000-0000-000000000000}"));
        }

        /// <summary>A file scan raises its mailbox, its folder and the mail with subject, addresses, body and every
        /// inline image (one named like an earlier one among them).</summary>
        [Fact]
        public void ScanOfOneFile_RaisesMailboxFolderAndMail()
        {
            // A single file as source: the reader names the mailbox after the file.
            string file = Html(Path.Combine(m_tmp, "in", "html.eml"));
            IReader reader = m_factory.CreateInstance(file, m_dest, "EML", KEY);
            Events ev = new Events(reader);

            Assert.True(reader.Scan(Scan()));

            Assert.Equal("html.eml", ev.Mailboxes.Single().m_strMailboxName);
            Assert.Single(ev.Folders);
            Mail mail = ev.Mails.Single();
            Assert.Equal("Html", mail.Subject);
            Assert.Equal("ann@example.org", mail.SenderEmailAddress);
            Assert.Equal("Ann Sender", mail.SenderName);
            // Named addresses appear as "Name <address>", bare ones alone, joined with "; ".
            Assert.Equal("Bob <bob@example.org>; carl@example.org", mail.To);
            Assert.Equal("dee@example.org", mail.CC);
            Assert.Equal(2, mail.Importance);
            // SentOn is compared in local time: s_date is UTC, plus one day for Html.
            Assert.Equal(s_date.AddDays(1).LocalDateTime, mail.SentOn);
            Assert.Contains("cid:pic1@x", mail.HTMLBody);
            Assert.Equal(IPMClassType.EML, mail.m_objIPMClassType);
            // Of three linked resources, two named pic.png, the mail carries two attachment names
            // in this order.
            Assert.Equal(new[] { "pic.png", "other.png" }, Names(mail));
            TORTEZA.SysMessagingItems.Attachment other = (TORTEZA.SysMessagingItems.Attachment)mail.Attachments[1];
            // other.png, at index 1, keeps its Content-Id and exact bytes and is marked Hidden as
            // an inline image.
            Assert.True(other.Hidden);
            Assert.Equal("pic3@x", other.ContentID);
            Assert.Equal(new byte[] { 7 }, other.AsArray);
            // The last progress value raised by a finished scan is 100.
            Assert.Equal(100, ev.Percentages.Last());
        }

        /// <summary>A folder scan raises one folder per directory and each .eml once, in its own folder (not
        /// the .txt file); an attachment and an attached message (as a nested Mail) come with their mails.</summary>
        [Fact]
        public void ScanOfAFolderTree_RaisesEachFolderAndEachMailOnce()
        {
            IReader reader = m_factory.CreateInstance(Tree(), m_dest, "EML", KEY);
            Events ev = new Events(reader);

            Assert.True(reader.Scan(Scan()));

            Assert.Equal("Box", ev.Mailboxes.Single().m_strMailboxName);
            // Folders are raised from the root downward: Box, then Sub, then Deep.
            Assert.Equal(new[] { "Box", "Sub", "Deep" }, ev.Folders.Select(f => f.m_strFolderName).ToArray());
            // Subjects are sorted before comparing, so the order the reader raises mails in does
            // not matter.
            Assert.Equal(new[] { "Forward", "Html", "Plain", "With attachment" }, ev.Mails.Select(m => m.Subject).OrderBy(s => s).ToArray());
            // Folders[2] is Deep; the Forward mail's folder id must equal it, which shows each
            // mail sits in its own directory.
            Assert.Equal(ev.Folders[2].m_objFolderID.GetUniqueFolderID(), ev.Mail("Forward").m_objMailID.m_objFolderID.GetUniqueFolderID());
            // TrimEnd drops the trailing line ending written after the text part.
            Assert.Equal("Hello plain", ev.Mail("Plain").Body.TrimEnd());
            TORTEZA.SysMessagingItems.Attachment pdf = (TORTEZA.SysMessagingItems.Attachment)ev.Mail("With attachment").Attachments[0];
            // A regular attachment: not hidden, with its name and bytes intact.
            Assert.Equal(new object[] { "doc.pdf", false, new byte[] { 9, 8, 7 } }, new object[] { pdf.FileName, pdf.Hidden, pdf.AsArray });
            TORTEZA.SysMessagingItems.Attachment att = (TORTEZA.SysMessagingItems.Attachment)ev.Mail("Forward").Attachments[0];
            Assert.True(att.IsEmbeded);
            // The attached message arrives as a nested Mail through EmbeddedMessage.
            Mail inner = (Mail)att.EmbeddedMessage;
            Assert.Equal("Inner mail", inner.Subject);
            Assert.Equal("inner body", inner.Body.TrimEnd());
        }

        /// <summary>The date filter of the scan's GetParams drops the mails outside its range, from a file and from a folder.</summary>
        [Fact]
        public void Scan_DateFilterDropsMailsOutsideItsRange()
        {
            // From is 6 May 19:08:09 UTC and to is 8 May 19:08:09 UTC, both converted to local
            // time.
            DateTime from = s_date.AddDays(0.5).LocalDateTime, to = s_date.AddDays(2.5).LocalDateTime;
            string file = Plain(Path.Combine(m_tmp, "in", "plain.eml"));
            IReader reader = m_factory.CreateInstance(file, m_dest, "EML", KEY);
            Events ev = new Events(reader);
            // Plain is dated 6 May 07:08:09, before from, so nothing is raised.
            reader.Scan(Scan(ScanType.Full, from, to));
            Assert.Empty(ev.Mails);
            // From moved back to 5 May takes in Plain; ev keeps accumulating, so Single also
            // proves the first scan raised nothing.
            reader.Scan(Scan(ScanType.Full, s_date.AddDays(-1).LocalDateTime, to));
            Assert.Single(ev.Mails);

            reader = m_factory.CreateInstance(Tree(), m_dest, "EML", KEY);
            ev = new Events(reader);
            // Html (7 May) and With attachment (8 May 07:08) fall inside the range; Plain (6 May)
            // and Forward (9 May) do not.
            reader.Scan(Scan(ScanType.Full, from, to));
            Assert.Equal(new[] { "Html", "With attachment" }, ev.Mails.Select(m => m.Subject).OrderBy(s => s).ToArray());
        }

        /// <summary>After a scan the mailbox and the folders are raised again, and a folder's mails with their count.</summary>
        [Fact]
        public void AfterAScan_ListsMailboxFoldersAndFolderItemsAgain()
        {
            IReader reader = m_factory.CreateInstance(Tree(), m_dest, "EML", KEY);
            Events ev = new Events(reader);
            reader.Scan(Scan());
            // Folder ids and the mailbox are kept to compare with what the listing methods raise
            // after Clear.
            string[] folderIds = ev.Folders.Select(f => f.m_objFolderID.GetUniqueFolderID()).ToArray();
            Mailbox mailbox = ev.Mailboxes.Single();
            ev.Clear();

            // The listing methods return counts: one mailbox, then three folders.
            Assert.Equal(1u, reader.GetAllMailBoxes());
            // The same Mailbox instance is raised again, not a new one.
            Assert.Same(mailbox, ev.Mailboxes.Single());
            Assert.Equal(3u, reader.GetAllFolders(reader.M_MailBoxId));
            Assert.Equal(folderIds, ev.Folders.Select(f => f.m_objFolderID.GetUniqueFolderID()).ToArray());

            // Folders[1] is Sub, which holds b.eml and h.eml; notes.txt is not counted.
            reader.GetFolderItems(ev.Folders[1].m_objFolderID);
            // Waits up to 20 seconds, since the items may be read off the calling thread.
            Assert.True(ev.Completed.Wait(20000));
            Assert.Equal(new[] { "Html", "With attachment" }, ev.Mails.Select(m => m.Subject).OrderBy(s => s).ToArray());
            Assert.Equal(2u, ev.Completions.Single().m_uiFolderItemsCnt);
        }

        /// <summary>After a metadata-only scan (folders, no mails), GetFolderItems with GetParams reads a folder's mails and counts them.</summary>
        [Fact]
        public void MetadataOnlyScan_ThenFolderItemsReadsTheFolder()
        {
            IReader reader = m_factory.CreateInstance(Tree(), m_dest, "EML", KEY);
            Events ev = new Events(reader);
            // MetadataOnly raises the three folders but no mails.
            reader.Scan(Scan(ScanType.MetadataOnly));
            Assert.Equal(3, ev.Folders.Count);
            Assert.Empty(ev.Mails);

            // The IReader2 overload returns the count directly, 2 for Sub.
            Assert.Equal(2u, ((IReader2)reader).GetFolderItems(NoFilter(), ev.Folders[1].m_objFolderID));

            Assert.Equal(new[] { "Html", "With attachment" }, ev.Mails.Select(m => m.Subject).OrderBy(s => s).ToArray());
            Assert.Equal(2u, ev.Completions.Single().m_uiFolderItemsCnt);
        }

        /// <summary>Folder Explorer reads the maildir-style files of a directory (no .eml, no file without a mail header) with either overload.</summary>
        [Fact]
        public void FolderExplorer_ReadsMaildirFilesOfADirectory()
        {
            string dir = Path.Combine(m_tmp, "maildir");
            // A file with no extension and one ending in .mail are read; the .eml file and the
            // headerless readme are expected to be skipped.
            Plain(Path.Combine(dir, "1001"));
            WithAttachment(Path.Combine(dir, "1002.mail"));
            Html(Path.Combine(dir, "1003.eml"));
            File.WriteAllText(Path.Combine(dir, "readme"), "not a mail");
            // No source path is given; the directory comes with the folder id on each call.
            IReader2 reader = m_factory.CreateInstance(new CreateParam { m_strDestinationPath = m_dest, m_strFileType = "Folder Explorer" }, KEY);
            Events ev = new Events((IReader)reader);
            // A caller's folder id with its own reader, mailbox and folder strings, plus the
            // directory as its folder path.
            MessageId folder = new MessageId("host", "hostbox", "f1") { m_strFolderPath = dir };

            ((IReader)reader).GetFolderItems(folder);
            Assert.Equal(new[] { "Plain", "With attachment" }, ev.Mails.Select(m => m.Subject).OrderBy(s => s).ToArray());
            Assert.Equal(2u, ev.Completions.Single().m_uiFolderItemsCnt);
            // Cleared between the two overloads so their counts are not added together.
            ev.Clear();

            Assert.Equal(2u, reader.GetFolderItems(NoFilter(), folder));
            Assert.Equal(2, ev.Mails.Count);
            Assert.Equal(2u, ev.Completions.Single().m_uiFolderItemsCnt);
        }

        /// <summary>After a scan a mail and each kind of attachment are fetched by id (the inline image after one of the
        /// same name too), and GetMailList raises and counts the mails asked for.</summary>
        [Fact]
        public void AfterAScan_FetchesMailAttachmentAndList()
        {
            IReader reader = m_factory.CreateInstance(Tree(), m_dest, "EML", KEY);
            Events ev = new Events(reader);
            reader.Scan(Scan());
            // The scanned mails are copied before Clear empties the list, for GetMailList later.
            Mail[] scanned = ev.Mails.ToArray();

            Assert.Equal("Forward", reader.GetMail(ev.Mail("Forward").m_objMailID).Subject);
            Assert.Equal("Html", ((IReader2)reader).GetMail(NoFilter(), ev.Mail("Html").m_objMailID).Subject);
            TORTEZA.SysMessagingItems.Attachment[] atts = new[] { ev.Mail("With attachment"), ev.Mail("Html"), ev.Mail("Forward") }
                .SelectMany(m => m.Attachments.Cast<TORTEZA.SysMessagingItems.Attachment>()).ToArray();
            // Order follows the mails listed (With attachment, Html, Forward); the attached
            // message's name is its subject.
            Assert.Equal(new[] { "doc.pdf", "pic.png", "other.png", "Inner mail" }, atts.Select(a => a.FileName).ToArray());
            foreach (TORTEZA.SysMessagingItems.Attachment att in atts)
            {
                TORTEZA.SysMessagingItems.Attachment got = reader.GetAttachment(att.Attachment_ID);
                // Each attachment fetched by id matches name, size, embedded flag and bytes,
                // including other.png after the same-named pic.png.
                Assert.Equal(new object[] { att.FileName, att.FileSize, att.IsEmbeded }, new object[] { got.FileName, got.FileSize, got.IsEmbeded });
                Assert.Equal(att.AsArray, got.AsArray);
            }
            // Fetched by id again, the attached message still carries the inner Mail.
            Mail inner = (Mail)reader.GetAttachment(atts[3].Attachment_ID).EmbeddedMessage;
            Assert.Equal(new[] { "Inner mail", "inner body" }, new[] { inner.Subject, inner.Body.Trim() });
            ev.Clear();

            // All four mails are asked for by id; each is raised again in the order asked.
            Assert.Equal(4u, ((IReader2)reader).GetMailList(NoFilter(), scanned.Select(m => m.m_objMailID).ToArray()));
            Assert.Equal(scanned.Select(m => m.Subject), ev.Mails.Select(m => m.Subject));
        }

        /// <summary>A reader restored from Serialize's file (through the CreateParam overload) has the same reader,
        /// mailbox and folders and fetches the same mail.</summary>
        [Fact]
        public void SerializeThenRestore_ListsTheSameFoldersAndFetchesTheSameMail()
        {
            string box = Tree(), state = Path.Combine(m_tmp, "state.bin");
            IReader reader = m_factory.CreateInstance(box, m_dest, "EML", KEY);
            Events ev = new Events(reader);
            reader.Scan(Scan());
            // The state is written after the scan, so it holds the folders and mails the scan
            // found.
            Assert.True(reader.Serialize(state));

            // Restoring is given only the state path and the file type.
            IReader restored = (IReader)m_factory.CreateInstance(new CreateParam { m_strDeSerialiseFilePath = state, m_strFileType = "EML" }, KEY);
            Events ev2 = new Events(restored);

            Assert.Equal(reader.GetReaderGuid(), restored.GetReaderGuid());
            Assert.Equal(reader.M_MailBoxId.m_strMailboxID, restored.M_MailBoxId.m_strMailboxID);
            Assert.Equal(3u, restored.GetAllFolders(restored.M_MailBoxId));
            Assert.Equal(ev.Folders.Select(f => f.m_objFolderID.GetUniqueFolderID()), ev2.Folders.Select(f => f.m_objFolderID.GetUniqueFolderID()));
            // Equal MD5 values show the restored reader fetched the same mail content.
            Assert.Equal(ev.Mail("Forward").MD5, restored.GetMail(ev.Mail("Forward").m_objMailID).MD5);
        }

        /// <summary>A restored reader keeps its view type (a Folder Explorer one names the caller's mailbox in its mail ids)
        /// and scans again under its own reader and mailbox ids.</summary>
        [Fact]
        public void RestoredReader_KeepsViewTypeAndScansAgain()
        {
            string box = Tree(), state = Path.Combine(m_tmp, "state.bin"), dir = Path.Combine(m_tmp, "maildir");
            Plain(Path.Combine(dir, "1001"));
            // A Folder Explorer reader given a source path can also scan the tree.
            IReader reader = (IReader)m_factory.CreateInstance(new CreateParam { m_strSourcePath = box, m_strDestinationPath = m_dest, m_strFileType = "Folder Explorer" }, KEY);
            reader.Scan(Scan(ScanType.MetadataOnly));
            reader.Serialize(state);

            IReader restored = (IReader)m_factory.CreateInstance(new CreateParam { m_strDeSerialiseFilePath = state, m_strFileType = "Folder Explorer" }, KEY);
            Events ev = new Events(restored);
            ((IReader2)restored).GetFolderItems(NoFilter(), new MessageId("host", "hostbox", "f1") { m_strFolderPath = dir });
            Assert.Equal("hostbox", ev.Mails.Single().m_objMailID.m_objFolderID.m_objMailboxId.m_strMailboxID);

            ev.Clear();
            restored.Scan(Scan(ScanType.MetadataOnly));
            Assert.Equal(3, ev.Folders.Count);
            // Each folder id starts with the first reader's guid and mailbox id joined by "|", so
            // the restored reader scans under the same ids.
            Assert.All(ev.Folders, f => Assert.StartsWith(reader.GetReaderGuid() + "|" + reader.M_MailBoxId.m_strMailboxID + "|", f.m_objFolderID.GetUniqueFolderID()));
        }

        /// <summary>StopProcess stops the next scan (once), Reset and SetProcessFlag(false) let it run, SetProcessFlag(true) stops it.</summary>
        [Fact]
        public void StopProcessSetProcessFlagAndReset()
        {
            IReader reader = m_factory.CreateInstance(Tree(), m_dest, "EML", KEY);
            Events ev = new Events(reader);
            Assert.NotEqual(Guid.Empty, reader.GetReaderGuid());
            Assert.Equal("", reader.GetReaderSubType());

            // StopProcess returns true the first time and false while a stop is already pending.
            Assert.True(reader.StopProcess());
            Assert.False(reader.StopProcess());
            // The pending stop makes this scan return false before any folder is raised.
            Assert.False(reader.Scan(Scan()));
            Assert.Empty(ev.Folders);

            // Reset clears the pending stop so the next scan runs.
            reader.Reset();
            Assert.True(reader.Scan(Scan(ScanType.MetadataOnly)));
            reader.SetProcessFlag(true);
            Assert.False(reader.Scan(Scan(ScanType.MetadataOnly)));
            reader.SetProcessFlag(false);
            Assert.True(reader.Scan(Scan(ScanType.MetadataOnly)));
        }

        /// <summary>GetMailObj parses one file into a Mail, on a reader made without a view type.</summary>
        [Fact]
        public void GetMailObj_ParsesOneFileIntoAMail()
        {
            string file = Html(Path.Combine(m_tmp, "in", "html.eml"));
            // The overload without a file type.
            IReader reader = m_factory.CreateInstance(file, m_dest, KEY);

            // "f1" becomes the folder part of the mail id built below.
            Mail mail = ((EMLReader)reader).getMailObj(file, "f1", false);

            Assert.Equal("Html", mail.Subject);
            Assert.Equal("Bob <bob@example.org>; carl@example.org", mail.To);
            Assert.Contains("cid:pic1@x", mail.HTMLBody);
            Assert.Equal(new[] { "pic.png", "other.png" }, Names(mail));
            // The unique id joins reader guid, mailbox id, folder id and file name with "|".
            Assert.Equal(reader.GetReaderGuid() + "|" + reader.M_MailBoxId.m_strMailboxID + "|f1|html.eml", mail.m_objMailID.GetUniqueID());
        }

        /// <summary>The MailBee path reads a file into the mail it is given, and reports a missing file.</summary>
        [Fact]
        public void SetMailPropertyByMailbee_FillsTheMailOrReportsAMissingFile()
        {
            string file = WithAttachment(Path.Combine(m_tmp, "in", "att.eml"));
            EMLReader reader = (EMLReader)m_factory.CreateInstance(file, m_dest, "EML", KEY);
            // The mail already has an id; the method fills its other properties through ref.
            Mail mail = new Mail { m_objMailID = new MailID("r", "m", "f", "1") };

            Assert.True(reader.setMailPropertyByMailbee(file, ref mail, false));
            // Unlike the scan's "; " format with display names, To here is joined with ", " and
            // holds bare addresses.
            Assert.Equal(new object[] { "With attachment", "ann@example.org", "bob@example.org, carl@example.org" }, new object[] { mail.Subject, mail.SenderEmailAddress, mail.To });
            Assert.Equal(new[] { "doc.pdf" }, Names(mail));

            Mail none = new Mail();
            // A missing file gives false rather than an exception.
            Assert.False(reader.setMailPropertyByMailbee(Path.Combine(m_tmp, "missing.eml"), ref none, false));
        }

        /// <summary>GetFolderObject finds a scanned folder by its id; an unknown id is not found.</summary>
        [Fact]
        public void GetFolderObject_FindsAScannedFolder()
        {
            IReader reader = m_factory.CreateInstance(Tree(), m_dest, "EML", KEY);
            Events ev = new Events(reader);
            reader.Scan(Scan(ScanType.MetadataOnly));
            TORTEZA.MsgEngine.Folder folder;

            // The id is the unique folder id of Sub; the MsgEngine folder found carries its name.
            Assert.True(((EMLReader)reader).GetFolderObject(out folder, ev.Folders[1].m_objFolderID.GetUniqueFolderID()));
            Assert.Equal("Sub", folder.Name);
            // An id that matches no scanned folder returns false.
            Assert.False(((EMLReader)reader).GetFolderObject(out folder, "no|such|folder"));
        }
    }
}
