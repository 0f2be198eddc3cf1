using System;
using System.Globalization;
using System.IO;
using System.Threading;
using TORTEZA.MailExaminerCommon;
using TORTEZA.SysMessagingItems;
using TORTEZA.SysReader2Helper;
using Xunit;

namespace Tests
{
    /// <summary>
    /// The reader helper (SysReader2Helper) through its public calls.
    /// </summary>
    public class ReaderHelperTests : IDisposable
    {
        private readonly string m_tmp = TempDir.Create();
        private readonly SysReader2CommanMethods m_helper = new SysReader2CommanMethods();

        public void Dispose()
        {
            Directory.Delete(m_tmp, true);
        }

        /// <summary>An .ics file with the appointment's subject, start and end, in a folder it creates.</summary>
        [Fact]
        public void CreateIcsFile_WritesTheAppointmentAsICalendar()
        {
            string dir = Path.Combine(m_tmp, "ics");
            AppointmentItem appt = new AppointmentItem { Subject = "Review, plan; budget", Start = new DateTime(2020, 3, 15, 9, 30, 0), End = new DateTime(2020, 3, 15, 10, 45, 0) };

            m_helper.CreateIcsFile(ref appt, dir);

            Assert.Equal(dir, Path.GetDirectoryName(appt.ICSPath));
            string text = File.ReadAllText(appt.ICSPath);
            Assert.DoesNotContain("\n", text.Replace("\r\n", ""));
            string[] lines = text.Split(new[] { "\r\n" }, StringSplitOptions.None);
            Assert.Equal(new[] { "BEGIN:VCALENDAR", "VERSION:2.0" }, new[] { lines[0], lines[1] });
            Assert.Equal(new[] { "END:VEVENT", "END:VCALENDAR", "" }, new[] { lines[lines.Length - 3], lines[lines.Length - 2], lines[lines.Length - 1] });
            Assert.Contains("BEGIN:VEVENT", lines);
            Assert.Contains(lines, l => l.StartsWith("UID:") && l.Length > 4);
            Assert.Contains("DTSTART:20200315T093000", lines);
            Assert.Contains("DTEND:20200315T104500", lines);
            Assert.Contains("SUMMARY:Review\\, plan\\; budget", lines);
        }

        /// <summary>A recurring appointment, its recurrence decoded by setRecuurence, keeps its recurrence as one RRULE line.</summary>
        [Fact]
        public void CreateIcsFile_WritesTheRecurrenceRule()
        {
            // every 2 weeks on Monday, Wednesday and Friday, 5 times
            AppointmentItem appt = Recurring(2, RecurrenceBlob(0x200B, 1, 2, new[] { 0x02 | 0x08 | 0x20 }, 0x2022, 5));
            appt.Subject = "Stand-up";
            appt.Start = new DateTime(2020, 3, 16, 9, 0, 0);
            appt.End = appt.Start.AddMinutes(15);
            m_helper.setRecuurence(appt);

            m_helper.CreateIcsFile(ref appt, m_tmp);

            Assert.Single(File.ReadAllLines(appt.ICSPath), l => l.StartsWith("RRULE:"));
            Assert.Contains("RRULE:FREQ=WEEKLY;INTERVAL=2;COUNT=5;BYDAY=MO,WE,FR", File.ReadAllLines(appt.ICSPath));
        }

        /// <summary>Nothing ticked scans mail only; "all" scans every kind; otherwise the ticked kinds, tasks too.</summary>
        [Fact]
        public void GetScanObject_ScansTheTickedKinds()
        {
            scanObject scan = null;
            m_helper.GetScanObject(null, ref scan);
            Assert.Equal(new[] { true, false, false, false, false, false, false }, Kinds(scan));

            m_helper.GetScanObject(new CheckItemType { bChkAll = true }, ref scan);
            Assert.Equal(new[] { true, true, true, true, true, true, true }, Kinds(scan));

            m_helper.GetScanObject(new CheckItemType { bCkhTask = true, bCkhNote = true }, ref scan);
            Assert.Equal(new[] { false, false, false, true, false, true, false }, Kinds(scan));
        }

        private static bool[] Kinds(scanObject p_scan)
        {
            return new[] { p_scan.m_bMail, p_scan.m_bCalendar, p_scan.m_bContact, p_scan.m_bTask, p_scan.m_bJournal, p_scan.m_bNote, p_scan.m_bDistList };
        }

        /// <summary>An item dated inside its kind's range is kept, one outside dropped (the EML reader's mails too);
        /// the date is the received time, else the sent time; a range with no bound keeps everything.</summary>
        [Fact]
        public void ApplyFilter_KeepsOnlyItemsInsideTheDateRange()
        {
            DateTime from = new DateTime(2020, 1, 1), to = new DateTime(2020, 12, 31), inside = new DateTime(2020, 6, 1), outside = new DateTime(2015, 6, 1);
            GetParams p = new GetParams { ObjectFilter = new ObjectFilterOptions { ObjDateMailFrom = from, ObjDateMailTo = to, ObjDateCalFrom = from, ObjDateCalTo = to, ObjDateTaskFrom = from, ObjDateTaskTo = to } };

            Assert.True(Keeps(p, new Mail { ReceivedDateTime = inside }, MailItemType.EML));
            Assert.False(Keeps(p, new Mail { ReceivedDateTime = outside }, MailItemType.EML));
            Assert.False(Keeps(p, new Mail { SentOn = outside }, MailItemType.Note));
            Assert.True(Keeps(p, new AppointmentItem { ReceivedTime = inside }, MailItemType.Appointment));
            Assert.False(Keeps(p, new AppointmentItem { SentOn = outside }, MailItemType.Appointment));
            Assert.True(Keeps(p, new TaskItem { SentOn = inside }, MailItemType.Task));
            Assert.False(Keeps(p, new TaskItem { ReceivedTime = outside }, MailItemType.Task));

            p.ObjectFilter.ObjDateMailTo = DateTime.MinValue;
            Assert.True(Keeps(p, new Mail { ReceivedDateTime = outside }, MailItemType.EML));
        }

        /// <summary>The filter's answer, which must not depend on the value passed in.</summary>
        private bool Keeps(GetParams p_params, object p_item, MailItemType p_type)
        {
            bool fromTrue = true, fromFalse = false;
            m_helper.applyFilter(ref fromTrue, p_params, p_item, p_type);
            m_helper.applyFilter(ref fromFalse, p_params, p_item, p_type);
            Assert.Equal(fromTrue, fromFalse);
            return fromTrue;
        }

        /// <summary>The zone name after the "(UTC...)" label, and the offset without its colon (+0000 for "(UTC)").</summary>
        [Fact]
        public void SetTimeZone_SplitsNameAndOffset()
        {
            AppointmentItem appt = new AppointmentItem { TimeZone = "(UTC+05:30) Chennai, Kolkata, Mumbai, New Delhi" };

            m_helper.setTimeZone(ref appt);

            Assert.Equal(new[] { "Chennai, Kolkata, Mumbai, New Delhi", "Chennai, Kolkata, Mumbai, New Delhi", "Chennai, Kolkata, Mumbai, New Delhi" }, new[] { appt.TimeZone, appt.StartTimeZone, appt.EndTimeZone });
            Assert.Equal(new[] { "+0530", "+0530" }, new[] { appt.StartTimeZoneOffset, appt.EndTimeZoneOffset });

            // a "(UTC)" label has no offset in it: +0000
            AppointmentItem utc = new AppointmentItem { TimeZone = "(UTC) Dublin, Edinburgh, Lisbon, London" };
            m_helper.setTimeZone(ref utc);
            Assert.Equal(new[] { "Dublin, Edinburgh, Lisbon, London", "+0000", "+0000" }, new[] { utc.TimeZone, utc.StartTimeZoneOffset, utc.EndTimeZoneOffset });
        }

        /// <summary>Daily, weekly, monthly and yearly MS-OXOCAL recurrence blobs decoded into the appointment's
        /// Recurrence, with its start and end taken from the clip dates (the yearly month from the start's date,
        /// whatever the culture).</summary>
        [Fact]
        public void SetRecurrence_DecodesTheRecurrencePatterns()
        {
            // every 2 days, 10 times, until the clip end
            AppointmentItem daily = Recurring(1, RecurrenceBlob(0x200A, 0, 2 * 1440, new int[0], 0x2022, 10));
            daily.Duration = 30;
            daily.ClipEnd = new DateTime(2020, 4, 30);
            m_helper.setRecuurence(daily);
            Recurrence rec = daily.RecurrenceObject;
            Assert.Equal(RecType.Daily, rec.RecurrencePattern);
            Assert.Equal(new object[] { 30, daily.ClipEnd, 2, false, true, 10 }, new object[] { rec.Duration, rec.RecurrenceEndDate, rec.DailyRecurrence.Interval, rec.DailyRecurrence.EveryWeekDay, rec.DailyRecurrence.EndAfter, rec.DailyRecurrence.Occurrence });

            // every week on Monday and Wednesday, 10 times
            AppointmentItem weekly = Recurring(2, RecurrenceBlob(0x200B, 1, 1, new[] { 0x02 | 0x08 }, 0x2022, 10));
            m_helper.setRecuurence(weekly);
            Weekly w = weekly.RecurrenceObject.WeeklyRecurrence;
            Assert.Equal(new object[] { "1;3", 10, 1, true, false, 10 }, new object[] { w.WeekDays, w.WeekDaysInNumber, w.Interval, w.EndAfter, w.NoEndDate, w.Occurrence });

            // day 15 of every month, no end
            AppointmentItem monthly = Recurring(3, RecurrenceBlob(0x200C, 2, 1, new[] { 15 }, 0x2023, 10));
            m_helper.setRecuurence(monthly);
            Monthly m = monthly.RecurrenceObject.MonthlyRecurrence;
            Assert.Equal(new object[] { RecSubType.DayOfMonth, "15", 1, true, false }, new object[] { m.RecSubType, m.DayOfMonth, m.Interval, m.NoEndDate, m.EndAfter });

            // first Sunday of March every year, ending by a date
            AppointmentItem yearly = Recurring(4, RecurrenceBlob(0x200D, 3, 12, new[] { 0x01, 1 }, 0x2021, 5));
            yearly.ClipStart = new DateTime(2020, 3, 1);
            CultureInfo culture = Thread.CurrentThread.CurrentCulture;
            Thread.CurrentThread.CurrentCulture = new CultureInfo("en-GB");
            try
            {
                m_helper.setRecuurence(yearly);
            }
            finally
            {
                Thread.CurrentThread.CurrentCulture = culture;
            }
            Yearly y = yearly.RecurrenceObject.YearlyRecurrence;
            Assert.Equal(yearly.ClipStart, yearly.RecurrenceObject.RecurrenceStartDate);
            Assert.Equal(new object[] { RecSubType.WeekDay, Months.March, Weeks.First, WeekDays.Sunday, 1, true, 5 }, new object[] { y.RecSubType, y.MonthOfYearEnum, y.WeekEnum, y.WeekDaysEnum, y.Interval, y.EndBy, y.Occurrence });
        }

        private static AppointmentItem Recurring(int p_type, string p_state)
        {
            return new AppointmentItem { IsRecurring = true, RecurrenceType = p_type, RecurrenceState = p_state };
        }

        /// <summary>An MS-OXOCAL RecurrencePattern, hex-encoded as the reader hands it on.</summary>
        private static string RecurrenceBlob(ushort p_frequency, ushort p_patternType, int p_period, int[] p_patternSpecific, int p_endType, int p_occurrences)
        {
            using (MemoryStream ms = new MemoryStream())
            using (BinaryWriter w = new BinaryWriter(ms))
            {
                w.Write((ushort)0x3004); w.Write((ushort)0x3004);                  // ReaderVersion, WriterVersion
                w.Write(p_frequency); w.Write(p_patternType); w.Write((ushort)0);  // RecurFrequency, PatternType, CalendarType
                w.Write(0); w.Write(p_period); w.Write(0);                         // FirstDateTime, Period, SlidingFlag
                foreach (int v in p_patternSpecific) w.Write(v);                   // PatternTypeSpecific
                w.Write(p_endType); w.Write(p_occurrences); w.Write(0);            // EndType, OccurrenceCount, FirstDOW
                w.Write(0); w.Write(0); w.Write(0); w.Write(0);                    // deleted/modified counts, StartDate, EndDate
                w.Flush();
                return BitConverter.ToString(ms.ToArray()).Replace("-", "");
            }
        }
    }
}
