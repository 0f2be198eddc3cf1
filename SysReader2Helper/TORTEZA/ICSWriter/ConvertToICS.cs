/*
 * Builds the iCalendar text of one VEVENT from an appointment: start, end, an optional RRULE and
 * the subject, and writes it to a new GUID-named file in the folder given. A recurring
 * appointment's daily, weekly, monthly or yearly pattern becomes FREQ, INTERVAL, COUNT or UNTIL,
 * BYDAY and BYMONTH. Dates go through FormatDate, the subject through Escape, and the RRULE and
 * SUMMARY lines through Fold, which ends each line with CRLF. Any failure is logged and gives null
 * instead of a path.
 */
namespace TORTEZA.ICSWriter
{
    using System;
    using System.Globalization;
    using System.IO;
    using System.Linq;
    using System.Text;
    using Logger;
    using TORTEZA.SysMessagingItems;

    /// <summary>
    /// Writes an appointment as a plain iCalendar (RFC 5545) file.
    /// </summary>
    public class ConvertToICS
    {
        private const string CLASS_NAME = "ConvertToICS";
        private static ExceptionLogger m_objLogFile = new ExceptionLogger("");
        private AppointmentItem m_objAppointment;

        /// <param name="p_objAppointment">the appointment to write</param>
        public ConvertToICS(AppointmentItem p_objAppointment)
        {
            m_objAppointment = p_objAppointment;
        }

        /// <summary>
        /// Writes the appointment as a new .ics file into the folder.
        /// </summary>
        /// <param name="p_strFolderPath">folder in which the .ics file is created</param>
        /// <returns>path of the .ics file, null if it could not be written</returns>
        public string CreateICSText(string p_strFolderPath)
        {
            try
            {
                string l_strPath = Path.Combine(p_strFolderPath, Guid.NewGuid().ToString() + ".ics");
                StringBuilder l_objText = new StringBuilder();
                l_objText.Append("BEGIN:VCALENDAR\r\nVERSION:2.0\r\nPRODID:-//TORTEZA//ICSWriter//EN\r\nBEGIN:VEVENT\r\n");
                // A fresh UID on every call, so writing the same appointment twice gives two
                // unrelated events.
                l_objText.Append("UID:" + Guid.NewGuid().ToString() + "\r\n");
                // DTSTAMP is taken in UTC and so always ends in Z; DTSTART and DTEND carry Z only
                // when their DateTime kind is UTC.
                l_objText.Append("DTSTAMP:" + FormatDate(DateTime.UtcNow) + "\r\n");
                l_objText.Append("DTSTART:" + FormatDate(m_objAppointment.Start) + "\r\n");
                l_objText.Append("DTEND:" + FormatDate(m_objAppointment.End) + "\r\n");
                // A recurrence object is read only when IsRecurring is set; otherwise no RRULE is
                // written.
                Recurrence l_objRec = m_objAppointment.IsRecurring ? m_objAppointment.RecurrenceObject : null;
                if (l_objRec != null)
                {
                    // BYDAY from a mask of days (1 = Sunday ... 64 = Saturday), each day after the ordinal given
                    string[] l_arrDays = { "SU", "MO", "TU", "WE", "TH", "FR", "SA" };
                    // Bit i of the mask picks day i, each prefixed by the ordinal; e.g. mask 62
                    // (2+4+8+16+32) with no ordinal gives MO,TU,WE,TH,FR, and mask 4 with ordinal
                    // 2 gives 2TU.
                    Func<int, string, string> l_fnByDay = (p_iMask, p_strOrdinal) => string.Join(",", Enumerable.Range(0, 7).Where(i => (p_iMask & (1 << i)) != 0).Select(i => p_strOrdinal + l_arrDays[i]));
                    RecurrenceRange l_objRange = null;
                    string l_strByDay = "", l_strByMonth = "";
                    switch (l_objRec.RecurrencePattern)
                    {
                        case RecType.Daily:
                            l_objRange = l_objRec.DailyRecurrence;
                            // An every-weekday daily recurrence becomes FREQ=DAILY with BYDAY
                            // Monday to Friday.
                            if (l_objRec.DailyRecurrence.EveryWeekDay) l_strByDay = l_fnByDay(62, "");
                            break;
                        case RecType.Weekly:
                            l_objRange = l_objRec.WeeklyRecurrence;
                            l_strByDay = l_fnByDay(l_objRec.WeeklyRecurrence.WeekDaysInNumber, "");
                            break;
                        case RecType.Monthly:
                            l_objRange = l_objRec.MonthlyRecurrence;
                            // Week 5 is written as -1, the last such day of the month; other weeks
                            // pass through as their number.
                            if (l_objRec.MonthlyRecurrence.RecSubType == RecSubType.WeekDay)
                                l_strByDay = l_fnByDay(l_objRec.MonthlyRecurrence.WeekDaysInNumber, l_objRec.MonthlyRecurrence.Week == 5 ? "-1" : l_objRec.MonthlyRecurrence.Week.ToString());
                            break;
                        case RecType.Yearly:
                            l_objRange = l_objRec.YearlyRecurrence;
                            if (l_objRec.YearlyRecurrence.RecSubType == RecSubType.WeekDay)
                            {
                                // The weekday enum's integer value indexes this mask table: the
                                // first seven entries are single days, then 62 is Monday to
                                // Friday, 65 Sunday and Saturday, 127 every day. The week enum is
                                // written as its value plus one, except Last, which becomes -1.
                                l_strByDay = l_fnByDay(new[] { 1, 2, 4, 8, 16, 32, 64, 62, 65, 127 }[(int)l_objRec.YearlyRecurrence.WeekDaysEnum], l_objRec.YearlyRecurrence.WeekEnum == Weeks.Last ? "-1" : ((int)l_objRec.YearlyRecurrence.WeekEnum + 1).ToString());
                                // BYMONTH is the month enum's integer value, added only for the
                                // weekday form of a yearly recurrence.
                                l_strByMonth = ";BYMONTH=" + (int)l_objRec.YearlyRecurrence.MonthOfYearEnum;
                            }
                            break;
                    }
                    // A pattern outside the four handled ones leaves the range null, and then no
                    // RRULE is written.
                    if (l_objRange != null)
                    {
                        // FREQ is the pattern's enum name in capitals, e.g. Weekly gives WEEKLY;
                        // INTERVAL appears only when above zero.
                        string l_strRule = "RRULE:FREQ=" + l_objRec.RecurrencePattern.ToString().ToUpperInvariant() + (l_objRange.Interval > 0 ? ";INTERVAL=" + l_objRange.Interval : "");
                        // COUNT wins over UNTIL; with neither flag set the rule has no end. UNTIL
                        // is the end date at the start's time of day.
                        if (l_objRange.EndAfter)
                            l_strRule += ";COUNT=" + l_objRange.Occurrence;
                        else if (l_objRange.EndBy)
                            l_strRule += ";UNTIL=" + FormatDate(l_objRec.RecurrenceEndDate.Date.Add(m_objAppointment.Start.TimeOfDay));
                        // BYDAY is added only when a day list was built; BYMONTH already carries
                        // its own leading semicolon.
                        l_objText.Append(Fold(l_strRule + (l_strByDay != "" ? ";BYDAY=" + l_strByDay : "") + l_strByMonth));
                    }
                }
                // A null subject gives an empty SUMMARY value.
                l_objText.Append(Fold("SUMMARY:" + Escape(m_objAppointment.Subject)));
                l_objText.Append("END:VEVENT\r\nEND:VCALENDAR\r\n");
                // UTF8Encoding(false) writes no byte order mark, so the file begins directly with
                // BEGIN:VCALENDAR.
                File.WriteAllText(l_strPath, l_objText.ToString(), new UTF8Encoding(false));
                return l_strPath;
            }
            catch (Exception ex)
            {
                m_objLogFile.LogError(CLASS_NAME, "CreateICSText", ex);
                return null;
            }
        }

        /// <summary>
        /// Date-time as iCalendar text: UTC with 'Z', otherwise floating local time.
        /// </summary>
        private static string FormatDate(DateTime p_dtValue)
        {
            // Year, month, day, 'T', hours, minutes, seconds, in invariant culture so the digits
            // never depend on the user's locale; Local and Unspecified kinds both get no Z.
            return p_dtValue.ToString("yyyyMMdd'T'HHmmss", CultureInfo.InvariantCulture) + (p_dtValue.Kind == DateTimeKind.Utc ? "Z" : "");
        }

        /// <summary>
        /// Escapes a TEXT value (backslash, semicolon, comma, line breaks).
        /// </summary>
        private static string Escape(string p_strValue)
        {
            // Backslashes are doubled first so the ones added by later replacements aren't doubled
            // again; CRLF is replaced before lone LF and CR so one line break gives one \n.
            return (p_strValue ?? "").Replace("\\", "\\\\").Replace(";", "\\;").Replace(",", "\\,").Replace("\r\n", "\\n").Replace("\n", "\\n").Replace("\r", "\\n");
        }

        /// <summary>
        /// Folds a content line into lines of at most 75 characters, each ended by CRLF.
        /// </summary>
        private static string Fold(string p_strLine)
        {
            StringBuilder l_objFolded = new StringBuilder();
            // The first piece is 74 characters and each later piece is a space plus 74, so no line
            // exceeds 75; e.g. a 160-character line gives pieces of 74, 74 and 12 characters.
            for (int i = 0; i < p_strLine.Length; i += 74)
                l_objFolded.Append(i == 0 ? "" : " ").Append(p_strLine.Substring(i, Math.Min(74, p_strLine.Length - i))).Append("\r\n");
            return l_objFolded.ToString();
        }
    }
}
