/*
 * Builds an English sentence describing an appointment's recurrence and stores it on the
 * appointment. SetRecurrenceString reads the item's recurrence object and picks a daily, weekly,
 * monthly or yearly branch by comparing the lowercased pattern name. Each branch composes text
 * from the start date, an optional end date, the interval and the item's start and end times. Two
 * private helpers feed it: MapWeekDays turns a semicolon list of day numbers into day names for
 * the weekly branch, and GetStringFromNumber turns a week ordinal into a word for the by-weekday
 * monthly and yearly branches. Each method catches its own exceptions and logs them through
 * m_objLogFile tagged with CLASS_NAME instead of rethrowing.
 */
namespace TORTEZA.MessagingHelper
{
    using System;





    using MailBee.Mime;

    using TORTEZA.SysMessagingItems;
    
    using System.Data.SqlClient;
    using Chilkat;

       
   
    public partial class MailManipulator
    {

       #region SetRecurrenceString

       /// <summary>
       /// Acts only when IsRecurring is true, so non-recurring items are left untouched. Every
       /// sentence has the same shape: a rule phrase, "effective" plus the start date, "until" plus
       /// the end date only when NoEndDate is false, then "from" and the time range. NoInlining
       /// stops the JIT from inlining the method, so it keeps its own stack frame.
       /// </summary>
       [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
       public void SetRecurrenceString(ref AppointmentItem p_objAppointmentItem)
       {
           TORTEZA.SysMessagingItems.Recurrence l_objRec = null;
           string l_strRecurrence = null;
           DateTime l_dtRecurrenceStart;
           DateTime l_dtRecurrenceEnd;
           TORTEZA.SysMessagingItems.Daily l_objDaily = null;
           TORTEZA.SysMessagingItems.Weekly l_objWeekly = null;
           TORTEZA.SysMessagingItems.Monthly l_objMonthly = null;
           TORTEZA.SysMessagingItems.Yearly l_objYearly = null;
           string l_strTimieLine = null;

           try
           {
               if (p_objAppointmentItem.IsRecurring)
               {
                   // Only the time-of-day parts of Start and End are used, formatted with the
                   // current culture's short time pattern, such as "9:00 AM to 10:30 AM" under
                   // en-US. Every branch appends this range after "from".
                   l_strTimieLine = p_objAppointmentItem.Start.ToShortTimeString() + " to " + p_objAppointmentItem.End.ToShortTimeString();

                   l_objRec = p_objAppointmentItem.RecurrenceObject;
                   // The start date is shared by all branches and printed with ToShortDateString,
                   // so its format also follows the current culture.
                   l_dtRecurrenceStart = l_objRec.RecurrenceStartDate;
                   if (l_objRec != null)
                   {
                       string l_strPattern;
                       int l_iInterval, l_iOccurences;
                       string l_strRecWeekDays;

                       // The enum name is lowercased and compared against four literal names
                       // through separate if blocks, and at most one of them can match. A pattern
                       // matching none leaves l_strRecurrence null, and that null is then written
                       // to RecurrenceString.
                       l_strPattern = l_objRec.RecurrencePattern.ToString();//recurrencePattern Enum toString

                       #region Daily

                       if (l_strPattern.ToLower().Equals("daily"))
                       {
                           l_objDaily = l_objRec.DailyRecurrence;
                           // NoEndDate selects open-ended or bounded text. The end date is read
                           // from the shared recurrence object only in the bounded branch.
                           if (l_objDaily.NoEndDate == true)
                           {
                               // EveryWeekDay takes precedence, so when it is set the interval is
                               // not read and not shown.
                               if (l_objDaily.EveryWeekDay == true)
                               {
                                   l_strRecurrence = "Occurs every weekday effective " + l_dtRecurrenceStart.ToShortDateString() + " from " + l_strTimieLine;
                               }
                               else
                               {
                                   l_iInterval = l_objDaily.Interval;
                                   // Only intervals above 1 are spelled out. An interval of 1, 0
                                   // or a negative value all give the plain every-day wording.
                                   if (l_iInterval > 1)
                                   {
                                       l_strRecurrence = "Occurs everey " + l_iInterval + "days" + " effective " + l_dtRecurrenceStart.ToShortDateString() + " from " + l_strTimieLine;
                                   }
                                   else
                                   {
                                       l_strRecurrence = "Occurs everey day effective " + l_dtRecurrenceStart.ToShortDateString() + " from " + l_strTimieLine;
                                   }
                               }
                           }
                           else
                           {
                               // The bounded daily text repeats the open-ended rules and inserts
                               // "until" with the end date before the time range.
                               l_dtRecurrenceEnd = l_objRec.RecurrenceEndDate;
                               if (l_objDaily.EveryWeekDay == true)
                               {
                                   l_strRecurrence = "Occurs every weekday effective " + l_dtRecurrenceStart.ToShortDateString() + " until " + l_dtRecurrenceEnd.ToShortDateString() + " from " + l_strTimieLine;
                               }
                               else
                               {
                                   l_iInterval = l_objDaily.Interval;
                                   if (l_iInterval > 1)
                                   {
                                       l_strRecurrence = "Occurs everey " + l_iInterval + "days" + " effective " + l_dtRecurrenceStart.ToShortDateString() + " until " + l_dtRecurrenceEnd.ToShortDateString() + " from " + l_strTimieLine;
                                   }
                                   else
                                   {
                                       l_strRecurrence = "Occurs everey day effective " + l_dtRecurrenceStart.ToShortDateString() + " until " + l_dtRecurrenceEnd.ToShortDateString() + " from " + l_strTimieLine;
                                   }
                               }
                           }
                       }

                       #endregion Daily

                       #region Weekly

                       if (l_strPattern.ToLower().Equals("weekly"))
                       {
                           l_objWeekly = l_objRec.WeeklyRecurrence;
                           l_iInterval = l_objWeekly.Interval;
                           // WeekDays is a semicolon list of day numbers. MapWeekDays rewrites
                           // this local copy in place, so "1;3;5" becomes
                           // "Monday,Wednesday,Friday", and that result is used as-is in both the
                           // open-ended and bounded sentences.
                           l_strRecWeekDays = l_objWeekly.WeekDays;
                           MapWeekDays(ref l_strRecWeekDays);
                           if (l_objWeekly.NoEndDate == true)
                           {
                               // With interval 2 and days "Monday" the text reads "Occurs every 2
                               // weeks on Monday effective ...". With an interval of 1 or less,
                               // the count and "weeks on" are dropped and the day names follow
                               // "every" directly.
                               if (l_iInterval > 1)
                               {
                                   l_strRecurrence = "Occurs every " + l_iInterval + " weeks on " + l_strRecWeekDays + " effective " + l_dtRecurrenceStart.ToShortDateString() + " from " + l_strTimieLine;
                               }
                               else
                               {
                                   l_strRecurrence = "Occurs every " + l_strRecWeekDays + " effective " + l_dtRecurrenceStart.ToShortDateString() + " from " + l_strTimieLine;
                               }
                           }
                           else
                           {
                               // The weekly branch reads the end date here only in the bounded
                               // case; the interval test below mirrors the open-ended one.
                               l_dtRecurrenceEnd = l_objRec.RecurrenceEndDate;
                               if (l_iInterval > 1)
                               {
                                   l_strRecurrence = "Occurs every " + l_iInterval + " weeks on " + l_strRecWeekDays + " effective " + l_dtRecurrenceStart.ToShortDateString() + " until " + l_dtRecurrenceEnd.ToShortDateString() + " from " + l_strTimieLine;
                               }
                               else
                               {
                                   l_strRecurrence = "Occurs every " + l_strRecWeekDays + " effective " + l_dtRecurrenceStart.ToShortDateString() + " until " + l_dtRecurrenceEnd.ToShortDateString() + " from " + l_strTimieLine;
                               }
                           }
                       }

                       #endregion Weekly

                       #region Monthly

                       if (l_strPattern.ToLower().Equals("monthly"))
                       {
                           l_objMonthly = l_objRec.MonthlyRecurrence;
                           // RecSubType chooses the by-date form (DayOfMonth) or the by-weekday
                           // form (WeekDay). Any other subtype matches neither inner branch and
                           // leaves the text null.
                           TORTEZA.SysMessagingItems.RecSubType l_enRecSubtype = l_objMonthly.RecSubType;
                           l_iInterval = l_objMonthly.Interval;
                           if (l_objMonthly.NoEndDate == true)
                           {
                               if (l_enRecSubtype == RecSubType.DayOfMonth)
                               {
                                   if (l_iInterval > 1)
                                   {
                                       // For DayOfMonth 15 with interval 2, this reads "Occurs day
                                       // 15 of every 2 months effective ...". The interval appears
                                       // only when it is above 1.
                                       l_strRecurrence = "Occurs day " + l_objMonthly.DayOfMonth + " of every " + l_iInterval + " months effective " + l_dtRecurrenceStart.ToShortDateString() + " from " + l_strTimieLine;
                                   }
                                   else
                                   {
                                       l_strRecurrence = "Occurs day " + l_objMonthly.DayOfMonth + " of every months effective " + l_dtRecurrenceStart.ToShortDateString() + " from " + l_strTimieLine;
                                   }
                               }
                               else if (l_enRecSubtype == RecSubType.WeekDay)
                               {
                                   // RepeatforUnit is filled from Week only when it is null, so a
                                   // value already present is kept. The computed word is stored
                                   // back on the monthly object obtained from the item. Week is
                                   // passed unchanged, so 1 gives "First " and 5 gives "Last ".
                                   if (l_objMonthly.RepeatforUnit == null)
                                   {
                                       l_objMonthly.RepeatforUnit = GetStringFromNumber(l_objMonthly.Week);

                                   }
                                   if (l_iInterval > 1)
                                   {
                                       // The ordinal word is followed by Week_Day in its string
                                       // form, then the interval when it is above 1.
                                       l_strRecurrence = "Occurs the " + l_objMonthly.RepeatforUnit + " " + l_objMonthly.Week_Day + " of every " + l_iInterval + " months effective " + l_dtRecurrenceStart.ToShortDateString() + " from " + l_strTimieLine;
                                   }
                                   else
                                   {
                                       l_strRecurrence = "Occurs the " + l_objMonthly.RepeatforUnit + " " + l_objMonthly.Week_Day + " of every  months effective  " + l_dtRecurrenceStart.ToShortDateString() + " from " + l_strTimieLine;
                                   }

                               }
                           }
                           else
                           {
                               // The bounded monthly branch reads the end date once and then
                               // applies the same subtype and interval choices as the open-ended
                               // branch.
                               l_dtRecurrenceEnd = l_objRec.RecurrenceEndDate;
                               if (l_enRecSubtype == RecSubType.DayOfMonth)
                               {
                                   if (l_iInterval > 1)
                                   {
                                       l_strRecurrence = "Occurs day " + l_objMonthly.DayOfMonth + " of every " + l_iInterval + " months effective " + l_dtRecurrenceStart.ToShortDateString() + " until " + l_dtRecurrenceEnd.ToShortDateString() + " from " + l_strTimieLine;
                                   }
                                   else
                                   {
                                       l_strRecurrence = "Occurs day " + l_objMonthly.DayOfMonth + " of every  months effective " + l_dtRecurrenceStart.ToShortDateString() + " until " + l_dtRecurrenceEnd.ToShortDateString() + " from " + l_strTimieLine;
                                   }
                               }
                               else if (l_enRecSubtype == RecSubType.WeekDay)
                               {
                                   // This is the same fill-if-null rule as in the open-ended
                                   // branch, so the stored word does not depend on which end-date
                                   // case runs.
                                   if (l_objMonthly.RepeatforUnit == null)
                                   {
                                       l_objMonthly.RepeatforUnit = GetStringFromNumber(l_objMonthly.Week);
                                   }
                                   if (l_iInterval > 1)
                                   {
                                       l_strRecurrence = "Occurs the " + l_objMonthly.RepeatforUnit + " " + l_objMonthly.Week_Day + " of every " + l_iInterval + " months effective " + l_dtRecurrenceStart.ToShortDateString() + " until " + l_dtRecurrenceEnd.ToShortDateString() + " from " + l_strTimieLine;
                                   }
                                   else
                                   {
                                       l_strRecurrence = "Occurs the " + l_objMonthly.RepeatforUnit + " " + l_objMonthly.Week_Day + " of every  months effective " + "" + l_dtRecurrenceStart.ToShortDateString() + " until " + l_dtRecurrenceEnd.ToShortDateString() + " from " + l_strTimieLine;
                                   }
                               }
                           }

                       }

                       #endregion Monthly

                       #region Yearly

                       if (l_strPattern.ToLower().Equals("yearly"))
                       {
                           l_objYearly = l_objRec.YearlyRecurrence;
                           l_iOccurences = l_objYearly.Interval;
                           RecSubType l_enRecSubtype = l_objYearly.RecSubType;
                           // For any subtype other than DayOfMonth, the ordinal word comes from
                           // WeekEnum plus one. An enum value of 0 maps to 1 and "First ", and
                           // values 4 to 6 map to 5 to 7 and "Last ". This runs before the
                           // end-date check, so both yearly sentences share the word.
                           if (l_enRecSubtype != RecSubType.DayOfMonth && l_objYearly.RepeatforUnit == null)
                           {
                               l_objYearly.RepeatforUnit = GetStringFromNumber((int)l_objYearly.WeekEnum + 1);
                           }
                           if (l_objYearly.NoEndDate == true)
                           {
                               if (l_enRecSubtype == RecSubType.DayOfMonth)
                               {
                                   // The by-date yearly form prints the month enum's name and then
                                   // the day number. No interval appears in any yearly text.
                                   l_strRecurrence = "Occurs every " + l_objYearly.MonthOfYearEnum.ToString() + " " + l_objYearly.DayOfMonth + " effective " + l_dtRecurrenceStart.ToShortDateString() + " from " + l_strTimieLine;
                               }
                               else
                               {
                                   // The by-weekday yearly form combines the ordinal word, the
                                   // weekday enum's name and the month enum's name, as in the
                                   // ordinal followed by Friday of March.
                                   l_strRecurrence = "Occurs the " + l_objYearly.RepeatforUnit + " " + l_objYearly.WeekDaysEnum.ToString() + " of " + l_objYearly.MonthOfYearEnum.ToString() + " effective " + l_dtRecurrenceStart.ToShortDateString() + " from " + l_strTimieLine;
                               }
                           }
                           else
                           {
                               // The end date is read only for bounded yearly recurrences,
                               // matching the other patterns.
                               l_dtRecurrenceEnd = l_objRec.RecurrenceEndDate;
                               if (l_enRecSubtype == RecSubType.DayOfMonth)
                               {

                                   l_strRecurrence = "Occurs every " + l_objYearly.MonthOfYearEnum.ToString() + " " + l_objYearly.DayOfMonth + " effective " + l_dtRecurrenceStart.ToShortDateString() + " until " + l_dtRecurrenceEnd.ToShortDateString() + " from " + l_strTimieLine;
                               }
                               else
                               {
                                   l_strRecurrence = "Occurs the " + l_objYearly.RepeatforUnit + " " + l_objYearly.WeekDaysEnum.ToString() + " of " + l_objYearly.MonthOfYearEnum.ToString() + " effective " + l_dtRecurrenceStart.ToShortDateString() + " until " + l_dtRecurrenceEnd.ToShortDateString() + " from " + l_strTimieLine;
                               }
                           }
                       }
                       #endregion 

                   }
                   // Assigned after all branches, so a pattern or subtype that matched nothing
                   // still writes null here. An exception anywhere above skips this line, and the
                   // item keeps its previous RecurrenceString.
                   p_objAppointmentItem.RecurrenceString = l_strRecurrence;
               }
           }
           catch (Exception ex)
           {
               // The exception is logged with the class and method name and is not rethrown, so
               // the caller receives no error signal beyond an unchanged RecurrenceString.
               m_objLogFile.Error( CLASS_NAME +" ===> SetRecurrenceString ", ex);
           }
           // These locals are cleared after both the normal path and the logged-exception path;
           // this does not affect what was written to the item.
           l_objRec = null;
           l_strRecurrence = null;
           l_objDaily = null;
           l_objWeekly = null;
           l_objMonthly = null;
           l_objYearly = null;
           l_strTimieLine = null;

       }
       #endregion SetRecurrenceString
       
       
       #region GetStringFromNumber

       /// <summary>
       /// Maps a week ordinal to a word used before a weekday name. The values 5, 6 and 7 all map
       /// to "Last ", and any other number, including 0 or a negative value, returns the empty
       /// string. Switching on the decimal string form matches exactly the same cases as switching
       /// on the int.
       /// </summary>
       [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
       private string GetStringFromNumber(int pNumber)
       {
           string l_strReturn = "";
           try
           {
               switch (pNumber.ToString())
               {
                   case "1": l_strReturn = "First "; break;
                   case "2": l_strReturn = "Second "; break;
                   case "3": l_strReturn = "Third"; break;
                   case "4": l_strReturn = "Forth "; break;
                   case "5":
                   case "6":
                   case "7": l_strReturn = "Last "; break;
               }
           }
           catch (Exception ex)
           {
               m_objLogFile.Error( CLASS_NAME +" ===> GetStringFromNumber ", ex);
           }

           return l_strReturn;

       }
       
       #endregion GetStringFromNumber


       #region MapWeekDays

       /// <summary>
       /// Replaces a semicolon-separated list of day numbers with comma-joined English names, from
       /// 0 for Sunday through 6 for Saturday, with no space after each comma. Tokens are compared
       /// exactly, so a value outside 0–6 contributes an empty name but still a comma. A null
       /// argument throws inside the try, is logged, and leaves the argument null.
       /// </summary>
       [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
       private void MapWeekDays(ref string p_weekDays)
       {
           string[] l_arrWeekDays = null;
           string l_strWeekDays = string.Empty;
           try
           {
               // Only the whole string is trimmed, not each token, so "1; 3" leaves " 3" unmatched
               // and it yields an empty name.
               p_weekDays = p_weekDays.Trim();
               l_arrWeekDays = p_weekDays.Split(';');
               foreach (string l_strItem in l_arrWeekDays)
               {
                   if (l_strItem.Equals("0"))
                   {
                       l_strWeekDays += "Sunday";
                   }
                   else if (l_strItem.Equals("1"))
                   {
                       l_strWeekDays += "Monday";
                   }
                   else if (l_strItem.Equals("2"))
                   {
                       l_strWeekDays += "Tuesday";
                   }
                   else if (l_strItem.Equals("3"))
                   {
                       l_strWeekDays += "Wednesday";
                   }
                   else if (l_strItem.Equals("4"))
                   {
                       l_strWeekDays += "Thursday";
                   }
                   else if (l_strItem.Equals("5"))
                   {
                       l_strWeekDays += "Friday";
                   }
                   else if (l_strItem.Equals("6"))
                   {
                       l_strWeekDays += "Saturday";
                   }
                   // A comma follows every token, and Trim(',') then strips commas at both ends.
                   // For example, "1;3;" builds "Monday,Wednesday,," and ends as
                   // "Monday,Wednesday". Empty entries in the middle remain, so "1;;3" gives
                   // "Monday,,Wednesday".
                   l_strWeekDays += ",";
               }
               // The argument is written only after the loop completes. If an exception occurs
               // earlier, it keeps whatever was last assigned to it, such as the trimmed input.
               p_weekDays = l_strWeekDays.Trim(',');
           }
           catch (Exception ex)
           {
               m_objLogFile.Error( CLASS_NAME +" ===> MapWeekDays  ", ex);
           }
       }
       #endregion MapWeekDays
    }
}
