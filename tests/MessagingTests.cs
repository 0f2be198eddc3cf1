/*
 * Checks the mail conversion helper in both directions. Mail objects built in code are written to
 * EML along two library paths and to MSG, then loaded back with MimeKit or MsgReader; EML and MSG
 * files are also read into a Mail target. NewMail supplies one sample whose contents AssertWritten
 * expects in any EML written from it. NewTarget supplies the Mail, carrying a MailID, that the
 * reading calls fill in. Further tests cover the recurrence text, the MD5 fingerprint, RTF-only
 * bodies and attachment filtering, each in its own temp directory that Dispose deletes.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using MimeKit;
using TORTEZA.MailExaminerCommon;
using TORTEZA.MessagingHelper;
using TORTEZA.SysMessagingItems;
using Xunit;
using Attachment = TORTEZA.SysMessagingItems.Attachment;

namespace Tests
{
    /// <summary>
    /// The messaging helper (MailManipulator) through its public calls, on mails the tests build in a
    /// temp folder; EML output is read back with MimeKit.
    /// </summary>
    public class MessagingTests : IDisposable
    {
        /// <summary>
        /// Bytes of the inline logo attachment in NewMail; AssertWritten finds the resulting part
        /// by its image media type, not by its content.
        /// </summary>
        private static readonly byte[] Png = Convert.FromBase64String("iVBORw0KGgoAAAANSUhEUgAAAAEAAAABCAYAAAAfFcSJAAAADUlEQVR42mNkYPhfDwAChwGA60e6kgAAAABJRU5ErkJggg==");
        /// <summary>
        /// RTF whose group is never closed; the RTF test uses it to check that conversion still
        /// yields the text "Hello truncated".
        /// </summary>
        private const string CutOffRtf = @"{\rtf1\ansi Hello truncated";
        /// <summary>
        /// Each test instance gets a new directory, so the checks on which files are left in it
        /// start from an empty folder.
        /// </summary>
        private readonly string m_tmp = TempDir.Create();

        public void Dispose()
        {
            // Recursive delete also removes any output or scratch files a conversion left in the
            // directory.
            Directory.Delete(m_tmp, true);
        }

        /// <summary>A mail with sender, To/CC, an HTML body showing an inline image, an attachment and an embedded mail.</summary>
        private static Mail NewMail(string p_subject)
        {
            // The mail embedded as an attachment; its subject "Inner note" is what the EML and MSG
            // checks look for in the attached message.
            Mail inner = new Mail { Subject = "Inner note", SenderName = "Erin", SenderEmailAddress = "erin@example.com", To = "bob@example.com", Body = "inner text", SentOn = new DateTime(2024, 3, 1, 9, 0, 0) };
            // To mixes a display-name form and a bare address, separated by ";", so the writers
            // must parse both; the header text carries the Message-ID and X-Mailer the EML tests
            // expect to see again.
            return new Mail
            {
                Subject = p_subject, SenderName = "Alice", SenderEmailAddress = "alice@example.com",
                To = "Bob <bob@example.com>; carol@example.com", CC = "dave@example.com",
                HTMLBody = "<html><body><p>Hello Bob</p><img src=\"cid:logo1\"></body></html>",
                SentOn = new DateTime(2024, 3, 4, 10, 30, 0), InternetMessageID = "<m1@example.com>",
                TransportMessageHeader = "Received: from mx.example.com by mail.example.com;\r\n Mon, 4 Mar 2024 10:30:05 +0000\r\nMessage-ID: <m1@example.com>\r\nX-Mailer: Outlook 16\r\n",
                Attachments = new ArrayList
                {
                    new Attachment { FileName = "report.txt", Extension = ".txt", AsArray = Encoding.ASCII.GetBytes("numbers") },
                    new Attachment { FileName = "logo.png", Extension = ".png", AsArray = Png, Hidden = true, ContentID = "logo1" },
                    new Attachment { FileName = "inner.eml", Extension = ".eml", IsEmbeded = true, EmbeddedMessage = inner },
                },
            };
        }

        private static Mail RtfMail(string p_rtf)
        {
            // No plain or HTML body is set, so any body in the output must come from converting
            // p_rtf.
            return new Mail { Subject = "RTF only", SenderEmailAddress = "alice@example.com", To = "bob@example.com", RTFBody = p_rtf };
        }

        private static Mail NewTarget()
        {
            // Target for the reading calls; the tests check that reading keeps this MailID and
            // fills the other fields.
            return new Mail { m_objMailID = new MailID("R", "box", "folder", "1") };
        }

        private static string Text(MimeEntity p_part)
        {
            // Content.Open gives the decoded content, so an attachment's text can be compared
            // directly whatever transfer encoding the writer chose.
            return new StreamReader(((MimePart)p_part).Content.Open()).ReadToEnd();
        }

        /// <summary>What both EML writers (Chilkat and MailBee) promise of the EML written from NewMail.</summary>
        private static void AssertWritten(string p_eml)
        {
            MimeMessage msg = MimeMessage.Load(p_eml);
            Assert.Equal("Quarterly report", msg.Subject);
            Assert.Equal("alice@example.com", msg.From.Mailboxes.Single().Address);
            // Only addresses are compared, so display names, such as Bob's, may be written in any
            // form.
            Assert.Equal(new[] { "bob@example.com", "carol@example.com" }, msg.To.Mailboxes.Select(a => a.Address));
            Assert.Equal("dave@example.com", msg.Cc.Mailboxes.Single().Address);
            Assert.Contains("Hello Bob", msg.HtmlBody);
            // The attachment is matched by the Content-Type name or the Content-Disposition file
            // name, so the check holds whichever header the writer uses.
            Assert.Equal("numbers", Text(msg.Attachments.Single(p => p.ContentType.Name == "report.txt" || p.ContentDisposition.FileName == "report.txt")));
            // Exactly one image part must exist; its Content-ID, whatever the writer made it, must
            // be the one the HTML refers to.
            MimeEntity logo = msg.BodyParts.Single(p => p.ContentType.MediaType == "image");
            Assert.Contains("cid:" + logo.ContentId, msg.HtmlBody);
            // The embedded mail must be written as a message part, not as an opaque file.
            Assert.Equal("Inner note", msg.BodyParts.OfType<MessagePart>().Single().Message.Subject);
        }

        private Mail ReadMsg(string p_msg)
        {
            Mail mail = NewTarget();
            // Reads the MSG with m_tmp as both working directories and no attachment filter; the
            // call fills the target passed by ref.
            Assert.True(new MailManipulator().MailHeaderPropertyMapping_MSG(p_msg, m_tmp, m_tmp, null, ref mail));
            return mail;
        }

        /// <summary>Mail -> EML through Chilkat (the three-argument call the EML reader and the MBOX writer make).</summary>
        [Fact]
        public void ConvertEmailItemToEml_Chilkat_WritesTheMail()
        {
            Mail mail = NewMail("Quarterly report");
            string eml = Path.Combine(m_tmp, "chilkat.eml");
            Assert.True(new MailManipulator().convertEmailItemToEml(ref mail, eml, m_tmp));
            AssertWritten(eml);
            MimeMessage msg = MimeMessage.Load(eml);
            // The Message-ID comes from the mail's transport header or InternetMessageID; MimeKit
            // reports it without angle brackets.
            Assert.Equal("m1@example.com", msg.MessageId);
            Assert.Equal("Outlook 16", msg.Headers["X-Mailer"]);
            // Only the written EML remains in m_tmp, so the conversion left no scratch files in
            // the directory it was given.
            Assert.Equal(new[] { "chilkat.eml" }, Directory.GetFiles(m_tmp).Select(Path.GetFileName));

            // A single directory-style (X.500) recipient in To and in CC is kept.
            Mail x500 = new Mail { Subject = "X500", SenderEmailAddress = "alice@example.com", To = "/O=CORP/OU=EXCHANGE/CN=RECIPIENTS/CN=JSMITH", CC = "/O=CORP/OU=EXCHANGE/CN=RECIPIENTS/CN=MJONES", Body = "hi" };
            // Reuses the same path, so the file is overwritten by this mail.
            Assert.True(new MailManipulator().convertEmailItemToEml(ref x500, eml, m_tmp));
            msg = MimeMessage.Load(eml);
            // X.500 strings are not mailbox addresses, so the check reads the raw header text
            // instead of the parsed address list.
            Assert.Contains("CN=JSMITH", msg.Headers["To"]);
            Assert.Contains("CN=MJONES", msg.Headers["Cc"]);
        }

        /// <summary>Mail -> EML through MailBee (the overload ending in false).</summary>
        [Fact]
        public void ConvertEmailItemToEml_MailBee_WritesTheMail()
        {
            Mail mail = NewMail("Quarterly report");
            string eml = Path.Combine(m_tmp, "mailbee.eml");
            // The extra false argument selects the second writer path; the same AssertWritten
            // checks apply to it.
            Assert.True(new MailManipulator().convertEmailItemToEml(ref mail, eml, m_tmp, false));
            AssertWritten(eml);
            MimeMessage msg = MimeMessage.Load(eml);
            Assert.Equal("m1@example.com", msg.MessageId);
            Assert.Equal("Outlook 16", msg.Headers["X-Mailer"]);
        }

        /// <summary>Mail -> MSG, read with MsgReader.</summary>
        [Fact]
        public void ConvertEmailItemToMsg_WritesAnOutlookMessage()
        {
            Mail mail = NewMail("Quarterly report");
            string msg = Path.Combine(m_tmp, "mail.msg");
            Assert.True(new MailManipulator().convertEmailItemToMsg(ref mail, msg, m_tmp));
            using (MsgReader.Outlook.Storage.Message read = new MsgReader.Outlook.Storage.Message(msg))
            {
                Assert.Equal("Quarterly report", read.Subject);
                Assert.Equal("alice@example.com", read.Sender.Email);
                // MSG recipients hold To and CC together, in that order: bob, carol, then dave.
                Assert.Equal(new[] { "bob@example.com", "carol@example.com", "dave@example.com" }, read.Recipients.Select(r => r.Email));
                Assert.Contains("Hello Bob", read.BodyHtml);
                // Names are sorted first, so only the set of attachments is checked, not their
                // order in the MSG.
                Assert.Equal(new[] { "inner.eml", "logo.png", "report.txt" }, read.Attachments.OfType<MsgReader.Outlook.Storage.Attachment>().Select(a => a.FileName).OrderBy(n => n));
            }
            // As with the EML writer, only the output file may remain in m_tmp.
            Assert.Equal(new[] { "mail.msg" }, Directory.GetFiles(m_tmp).Select(Path.GetFileName));
        }

        /// <summary>An EML read into m_objMail (MailBee), attachments reported through m_fnAttachmentFound.</summary>
        [Fact]
        public void MailHeaderPropertiesMapping_ReadsTheEml()
        {
            MimeMessage msg = new MimeMessage();
            msg.From.Add(new MailboxAddress("Alice", "alice@example.com"));
            msg.To.Add(new MailboxAddress("Bob", "bob@example.com"));
            msg.Cc.Add(new MailboxAddress("", "dave@example.com"));
            msg.Subject = "Minutes";
            msg.MessageId = "m4@example.com";
            // Sent at 10:30 UTC, which the reading step is expected to turn into local time for
            // SentOn.
            msg.Date = new DateTimeOffset(2024, 3, 4, 10, 30, 0, TimeSpan.Zero);
            BodyBuilder body = new BodyBuilder { HtmlBody = "<p>See the minutes</p>", TextBody = "See the minutes" };
            body.Attachments.Add("minutes.txt", Encoding.ASCII.GetBytes("agreed"));
            msg.Body = body.ToMessageBody();
            string eml = Path.Combine(m_tmp, "read.eml");
            msg.WriteTo(eml);

            MailManipulator manipulator = new MailManipulator { m_objMail = NewTarget() };
            List<Attachment> found = new List<Attachment>();
            // Reading must hand each attachment to this callback as well as store it in the mail.
            manipulator.m_fnAttachmentFound = found.Add;
            Assert.True(manipulator.MailHeaderPropertiesMapping(eml, m_tmp, m_tmp, null));
            Mail mail = manipulator.m_objMail;
            Assert.Equal("Minutes", mail.Subject);
            Assert.Equal("alice@example.com", mail.SenderEmailAddress);
            Assert.Contains("bob@example.com", mail.To);
            Assert.Contains("dave@example.com", mail.CC);
            Assert.Contains("See the minutes", mail.HTMLBody);
            // SentOn holds local time, so the UTC date is converted before the comparison; for
            // example, 10:30 UTC read on a machine at UTC+1 becomes 11:30.
            Assert.Equal(msg.Date.LocalDateTime, mail.SentOn);
            // The Message-ID was set without angle brackets and is stored with them.
            Assert.Equal("<m4@example.com>", mail.InternetMessageID);
            Attachment minutes = mail.Attachments.Cast<Attachment>().Single();
            Assert.Equal("agreed", Encoding.ASCII.GetString(minutes.AsArray));
            // Assert.Same requires the very object stored in the mail, not a copy, to have been
            // passed to the callback.
            Assert.Same(minutes, found.Single());
            // Reading also sets MD5, and it must equal what GetMD5Value computes from the finished
            // mail.
            Assert.Equal(manipulator.GetMD5Value(mail), mail.MD5);
        }

        /// <summary>The other branch: an EML with neither To nor From is read with Chilkat, m_objMail keeping its id.</summary>
        [Fact]
        public void MailHeaderPropertiesMapping_WithoutAddresses_ReadsWithChilkat()
        {
            string eml = Path.Combine(m_tmp, "bare.eml");
            // Only Subject and Content-Type, with no From or To, so the reading call takes its
            // other branch.
            File.WriteAllText(eml, "Subject: Bare\r\nContent-Type: text/plain\r\n\r\nonly text\r\n");
            MailManipulator manipulator = new MailManipulator { m_objMail = NewTarget() };
            MailID id = manipulator.m_objMail.m_objMailID;
            Assert.True(manipulator.MailHeaderPropertiesMapping(eml, m_tmp, m_tmp, null));
            Assert.Equal("Bare", manipulator.m_objMail.Subject);
            Assert.Contains("only text", manipulator.m_objMail.Body);
            // The same MailID instance survives, so this branch fills the existing target and does
            // not replace it.
            Assert.Same(id, manipulator.m_objMail.m_objMailID);
        }

        /// <summary>A .msg written by convertEmailItemToMsg read back into a Mail.</summary>
        [Fact]
        public void MailHeaderPropertyMapping_MSG_ReadsTheMsgBack()
        {
            Mail mail = NewMail("Quarterly report");
            string msg = Path.Combine(m_tmp, "roundtrip.msg");
            Assert.True(new MailManipulator().convertEmailItemToMsg(ref mail, msg, m_tmp));
            Mail read = ReadMsg(msg);
            Assert.Equal("Quarterly report", read.Subject);
            Assert.Equal("alice@example.com", read.SenderEmailAddress);
            // To comes back using the display name where one exists ("Bob") and the bare address
            // otherwise, joined with "; ".
            Assert.Equal("Bob; carol@example.com", read.To);
            Assert.Equal("dave@example.com", read.CC);
            Assert.Equal("<m1@example.com>", read.InternetMessageID);
            Attachment[] atts = read.Attachments.Cast<Attachment>().OrderBy(a => a.FileName).ToArray();
            Assert.Equal(new[] { "inner.eml", "logo.png", "report.txt" }, atts.Select(a => a.FileName));
            // After sorting by name, index 0 is inner.eml, which must come back as a Mail object,
            // not as raw bytes.
            Assert.Equal("Inner note", ((Mail)atts[0].EmbeddedMessage).Subject);
            // Index 1 is logo.png; its Hidden flag must survive the MSG round trip.
            Assert.True(atts[1].Hidden);
            Assert.Equal("numbers", Encoding.ASCII.GetString(atts[2].AsArray));
        }

        /// <summary>The English text of a weekly and of a monthly recurrence.</summary>
        [Fact]
        public void SetRecurrenceString_DescribesWeeklyAndMonthly()
        {
            DateTime start = new DateTime(2024, 3, 4, 9, 0, 0), end = start.AddHours(1), until = new DateTime(2024, 12, 31);
            // Times are formatted with the current culture, just as the helper is expected to
            // format them, so the expected text matches on any machine culture.
            string times = " from " + start.ToShortTimeString() + " to " + end.ToShortTimeString();
            // WeekDays "1;5" are expected to read as Monday and Friday, and NoEndDate leaves out
            // any "until" part.
            AppointmentItem weekly = new AppointmentItem { IsRecurring = true, Start = start, End = end, RecurrenceObject = new Recurrence { RecurrenceStartDate = start.Date, RecurrencePattern = RecType.Weekly, WeeklyRecurrence = new Weekly { NoEndDate = true, Interval = 1, WeekDays = "1;5" } } };
            // Every second month on day 15, ending on 31 December 2024, which adds an "until" part
            // to the text.
            AppointmentItem monthly = new AppointmentItem { IsRecurring = true, Start = start, End = end, RecurrenceObject = new Recurrence { RecurrenceStartDate = start.Date, RecurrenceEndDate = until, RecurrencePattern = RecType.Monthly, MonthlyRecurrence = new Monthly { Interval = 2, RecSubType = RecSubType.DayOfMonth, DayOfMonth = "15" } } };
            MailManipulator manipulator = new MailManipulator();
            manipulator.SetRecurrenceString(ref weekly);
            manipulator.SetRecurrenceString(ref monthly);
            Assert.Equal("Occurs every Monday,Friday effective " + start.ToShortDateString() + times, weekly.RecurrenceString);
            // The monthly text names the day and the interval and, unlike the weekly one, includes
            // the end date before the times.
            Assert.Equal("Occurs day 15 of every 2 months effective " + start.ToShortDateString() + " until " + until.ToShortDateString() + times, monthly.RecurrenceString);
        }

        /// <summary>A yearly "Nth weekday of a month" recurrence, as the reader helper's setRecuurence decodes it (the week in WeekEnum), names the week.</summary>
        [Fact]
        public void SetRecurrenceString_YearlyWeekdayNamesTheWeek()
        {
            DateTime start = new DateTime(2024, 3, 11, 9, 0, 0);
            // 11 March 2024 is the second Monday of March (the 4th is the first), matching
            // WeekEnum Second, WeekDaysEnum Monday and MonthOfYearEnum March; an Interval of 12
            // months is a yearly recurrence.
            AppointmentItem yearly = new AppointmentItem { IsRecurring = true, Start = start, End = start.AddHours(1), RecurrenceObject = new Recurrence { RecurrenceStartDate = start.Date, RecurrencePattern = RecType.Yearly, YearlyRecurrence = new Yearly { NoEndDate = true, Interval = 12, RecSubType = RecSubType.WeekDay, MonthOfYearEnum = Months.March, WeekEnum = Weeks.Second, WeekDaysEnum = WeekDays.Monday } } };
            new MailManipulator().SetRecurrenceString(ref yearly);
            Assert.StartsWith("Occurs the Second", yearly.RecurrenceString);
            // The text names the week and the weekday together with the month, as in "the Second
            // Monday of March".
            Assert.Contains("Monday of March effective", yearly.RecurrenceString);
        }

        /// <summary>Equal mails give the same MD5, a changed field another.</summary>
        [Fact]
        public void GetMD5Value_FollowsTheIdentifyingFields()
        {
            MailManipulator manipulator = new MailManipulator();
            string md5 = manipulator.GetMD5Value(NewMail("Budget"));
            // The fingerprint is 32 lowercase hex digits, the text form of a 16-byte MD5 hash.
            Assert.Matches("^[0-9a-f]{32}$", md5);
            Assert.Equal(md5, manipulator.GetMD5Value(NewMail("Budget")));
            // Only the subject differs between the two mails, so the subject is one of the fields
            // that feed the hash.
            Assert.NotEqual(md5, manipulator.GetMD5Value(NewMail("Budget 2")));
        }

        /// <summary>
        /// An RTF-only mail keeps its converted body. A cut-off RTF is refused by the Itenso parser but read
        /// by the Aspose conversion (Chilkat path: its HTML is the EML's body) and by RichTextBox (MSG: its text is the
        /// body); the MailBee path writes the converted HTML as HTML, not as plain text.
        /// </summary>
        [Fact]
        public void RtfOnlyMail_EachWriterKeepsTheConvertedBody()
        {
            // The mail for the second writer gets well-formed RTF with a bold run, so the test can
            // see the formatting kept as HTML.
            Mail chilkat = RtfMail(CutOffRtf), mailBee = RtfMail(@"{\rtf1\ansi Hello \b bold\b0\par}"), outlook = RtfMail(CutOffRtf);
            string eml1 = Path.Combine(m_tmp, "rtf-chilkat.eml"), eml2 = Path.Combine(m_tmp, "rtf-mailbee.eml"), msg3 = Path.Combine(m_tmp, "rtf.msg");
            MailManipulator manipulator = new MailManipulator();
            Assert.True(manipulator.convertEmailItemToEml(ref chilkat, eml1, m_tmp));
            Assert.True(manipulator.convertEmailItemToEml(ref mailBee, eml2, m_tmp, false));
            Assert.True(manipulator.convertEmailItemToMsg(ref outlook, msg3, m_tmp));
            // The "?? \"\"" keeps a missing HTML body from throwing inside Contains; a null body
            // fails the check like wrong text.
            Assert.Contains("Hello truncated", MimeMessage.Load(eml1).HtmlBody ?? "");
            MimeMessage written = MimeMessage.Load(eml2);
            Assert.Contains("<strong>bold</strong>", written.HtmlBody ?? "");
            // No text/plain part may exist, so the converted HTML was not also written as plain
            // text.
            Assert.Null(written.TextBody);
            // The MSG is read back with the helper's own reader, and its plain body must hold the
            // recovered text.
            Assert.Contains("Hello truncated", ReadMsg(msg3).Body ?? "");
        }

        /// <summary>X-Mailer is read from X-Mailer; "exclude specific" leaves the named extensions unread.</summary>
        [Fact]
        public void MailHeaderPropertiesMapping_KeepsXMailerAndFiltersExtensions()
        {
            MimeMessage msg = new MimeMessage();
            msg.From.Add(new MailboxAddress("Alice", "alice@example.com"));
            msg.To.Add(new MailboxAddress("Bob", "bob@example.com"));
            msg.Subject = "Scans";
            msg.Headers.Add("X-Mailer", "Thunderbird 115");
            // A second X- header sits beside X-Mailer, so XMailer must hold the value of X-Mailer
            // itself.
            msg.Headers.Add("X-MSMail-Priority", "High");
            BodyBuilder body = new BodyBuilder { TextBody = "two files" };
            body.Attachments.Add("notes.txt", Encoding.ASCII.GetBytes("notes"));
            body.Attachments.Add("scan.pdf", Encoding.ASCII.GetBytes("%PDF-1.4"));
            msg.Body = body.ToMessageBody();
            string eml = Path.Combine(m_tmp, "scans.eml");
            msg.WriteTo(eml);

            MailManipulator manipulator = new MailManipulator { m_objMail = NewTarget() };
            // ExcludeSpecific with ".pdf" keeps every attachment except those with the listed
            // extensions from being loaded.
            Assert.True(manipulator.MailHeaderPropertiesMapping(eml, m_tmp, m_tmp, new AttachFilterOptions { ExcludeSpecific = true, SpecificExtensions = new[] { ".pdf" } }));
            Assert.Equal("Thunderbird 115", manipulator.m_objMail.XMailer);
            Attachment[] atts = manipulator.m_objMail.Attachments.Cast<Attachment>().ToArray();
            Assert.Equal("notes", Encoding.ASCII.GetString(atts.Single(a => a.Extension == ".txt").AsArray));
            // The excluded PDF is still listed as an attachment, but with no content loaded.
            Assert.Null(atts.Single(a => a.Extension == ".pdf").AsArray);
        }
    }
}
