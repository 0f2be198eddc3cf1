/*
 * Prepares messaging items: writes an appointment's ICS file, picks which item kinds to scan,
 * tests an item's date against its kind's filter range, splits a time zone string into name and
 * offset, and decodes hex recurrence blobs into Daily, Weekly, Monthly or Yearly objects.
 * setRecuurence dispatches on runtime type to recCalender or recTask, which pick the pattern and
 * call a reader that walks fixed-width integer fields with a read pointer, helped by code-to-enum
 * and mask-to-list mappers. The only shared state is a static logger; every method but
 * GetScanObject and the constructor catches its own exceptions, so bad input leaves objects partly
 * filled.
 */
#region Using directives
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.Remoting.Metadata.W3cXsd2001;
using TORTEZA.MailExaminerCommon;
using TORTEZA.SysMessagingItems;
using TORTEZA.ICSWriter;
using Logger;

#endregion

namespace TORTEZA.SysReader2Helper
{
    /// <summary>
    /// This Class responsible for all ICS related work
    /// like creating ics files for calendars and converting recurrence bytes to objects
    /// </summary>
    public class SysReader2CommanMethods
    {

        /// <summary>
        /// Static, so one logger serves every instance; applyFilter, setRecuurence, recTask and
        /// recCalender write their caught exceptions to it, each tagged with CLASS_NAME and the
        /// method name.
        /// </summary>
        public static ExceptionLogger m_objLogFile = new ExceptionLogger("");
        /// <summary>
        /// Passed only as the first argument of LogError, so every logged entry names this class.
        /// </summary>
        string CLASS_NAME = "SysReader2CommanMethods";

        #region Constructor

        /// <summary>
        /// Class Constructor
        /// </summary>
        public SysReader2CommanMethods()
        {

        }

        #endregion

        #region ICS related methods

        /// <summary>
        /// This method creates the Ics file using the TORTEZA.ICSWriter.dll
        /// </summary>
        /// <param name="p_oCalendar">appointment item</param>
        /// <param name="p_sFolderPath">temporary folder in which .ics file will be created</param>
        public void CreateIcsFile(ref AppointmentItem p_oCalendar, string p_sFolderPath)
        {
            //To create an ICS file for each Appointment
            try
            {
                // The folder is created before conversion so that CreateICSText has somewhere to
                // write; Directory.CreateDirectory also creates any missing parent folders.
                if (!System.IO.Directory.Exists(p_sFolderPath))
                    System.IO.Directory.CreateDirectory(p_sFolderPath);

                // The converter is built from the appointment, and whatever CreateICSText returns
                // is stored as the item's ICSPath; if either step throws, the empty catch swallows
                // it and ICSPath keeps its previous value.
                ConvertToICS objIcs = new ConvertToICS(p_oCalendar);
                p_oCalendar.ICSPath = objIcs.CreateICSText(p_sFolderPath);

            }
            catch (Exception ex)
            {

            }
        }

        #endregion

        #region Scanning related methods

        /// <summary>
        /// If the object to be scanned is not null and bChlAll is checked Then
        /// all the MAPI object will be set to true for scanning
        /// Else
        /// the object which are checked are marked as true and are scanned
        /// </summary>
        /// <param name="p_oChkItemType">item type selected for scanning</param>
        /// <param name="p_scanObj">scan object for setting object to be scan as true</param>
        public void GetScanObject(CheckItemType p_oChkItemType, ref scanObject p_scanObj)
        {
            // The caller's reference is replaced by a fresh scanObject, so flags set on the old
            // object are lost and only the flags switched on below are turned on by this method.
            p_scanObj = new scanObject();
            // A null selection falls to the else branch at the end, which enables mail scanning
            // alone.
            if (p_oChkItemType != null)
            {
                // bChkAll takes precedence: when it is set the individual bCkh flags are not
                // consulted at all, and all seven kinds are enabled.
                if (p_oChkItemType.bChkAll)
                {
                    p_scanObj.m_bMail = true;
                    p_scanObj.m_bCalendar = true;
                    p_scanObj.m_bContact = true;
                    p_scanObj.m_bTask = true;
                    p_scanObj.m_bJournal = true;
                    p_scanObj.m_bNote = true;
                    p_scanObj.m_bDistList = true;
                }
                else
                {
                    // Each selected kind is switched on independently; a kind that is not selected
                    // is left as the new scanObject created it, so a selection with nothing ticked
                    // turns nothing on here.
                    if (p_oChkItemType.bCkhMail) p_scanObj.m_bMail = true;
                    if (p_oChkItemType.bCkhCalendar) p_scanObj.m_bCalendar = true;
                    if (p_oChkItemType.bCkhContact) p_scanObj.m_bContact = true;
                    if (p_oChkItemType.bCkhTask) p_scanObj.m_bTask = true;
                    if (p_oChkItemType.bCkhJournal) p_scanObj.m_bJournal = true;
                    if (p_oChkItemType.bCkhNote) p_scanObj.m_bNote = true;
                    if (p_oChkItemType.bCkhDistList) p_scanObj.m_bDistList = true;
                }
            }
            else
                p_scanObj.m_bMail = true;
        }

        /// <summary>
        /// Based on the date range filters applied mail/task/appointment item
        /// will be selected for next phase i.e. extraction
        /// </summary>
        /// <param name="p_bRetVal">true if item is in date range else false</param>
        /// <param name="p_objGetParams">get object parameter contains the filter criteria</param>
        /// <param name="p_obj">item to be filtered out</param>
        /// <param name="p_objMailItemType">item type to be filtered out</param>
        public void applyFilter(ref bool p_bRetVal, GetParams p_objGetParams, object p_obj, MailItemType p_objMailItemType)
        {
            // Stays at default(DateTime), which equals DateTime.MinValue, when an item has neither
            // a usable received nor sent date; since a MinValue bound returns early, such an item
            // lies before the From bound and is filtered out.
            DateTime createdDate = new DateTime();
            try
            {


                // Mail and Note share the mail date bounds, appointments use the calendar bounds
                // and tasks the task bounds; any other item type leaves p_bRetVal exactly as the
                // caller passed it.
                switch (p_objMailItemType)
                {
                    case MailItemType.EML:
                    case MailItemType.Note:

                        // The cast throws InvalidCastException when p_obj is not a Mail; the catch
                        // at the end logs it and p_bRetVal keeps its incoming value.
                        Mail l_oMailInfo = (Mail)p_obj;

                        // If either bound is unset (MinValue) the filter counts as off and every
                        // item passes, so a range with only one end filled in does not filter
                        // anything.
                        if (p_objGetParams.ObjectFilter.ObjDateMailFrom == DateTime.MinValue || p_objGetParams.ObjectFilter.ObjDateMailTo == DateTime.MinValue)
                        {
                            p_bRetVal = true;
                            return;
                        }

                        // The received date wins over the sent date; a value equal to MinValue or
                        // to the 1/1/4500 date is treated as absent and the next candidate is
                        // tried.
                        if (l_oMailInfo.ReceivedDateTime != DateTime.MinValue && l_oMailInfo.ReceivedDateTime != DateTime.Parse("1/1/4500 12:00:00 AM"))
                            createdDate = l_oMailInfo.ReceivedDateTime;
                        else if (l_oMailInfo.SentOn != DateTime.MinValue && l_oMailInfo.SentOn != DateTime.Parse("1/1/4500 12:00:00 AM"))
                            createdDate = l_oMailInfo.SentOn;
                        // Nulling the local only drops this method's reference; the caller's item
                        // is not affected.
                        l_oMailInfo = null;
                        // Both bounds are inclusive. Example: with From 1 Mar 00:00 and To 31 Mar
                        // 00:00, an item received 31 Mar 00:00 passes, while one received 31 Mar
                        // 10:00 fails because To is compared with its own time of day.
                        if (p_objGetParams.ObjectFilter.ObjDateMailFrom <= createdDate && createdDate <= p_objGetParams.ObjectFilter.ObjDateMailTo)
                        {
                            p_bRetVal = true;
                        }
                        else
                        {
                            p_bRetVal = false;
                        }

                        break;

                    case MailItemType.Appointment:

                        // Same rule as the mail branch, but reading ReceivedTime and SentOn from
                        // the appointment and comparing with the calendar bounds.
                        AppointmentItem l_oAppintmentItem = (AppointmentItem)p_obj;

                        // Either calendar bound at MinValue disables the calendar filter, so every
                        // appointment passes.
                        if (p_objGetParams.ObjectFilter.ObjDateCalFrom == DateTime.MinValue || p_objGetParams.ObjectFilter.ObjDateCalTo == DateTime.MinValue)
                        {
                            p_bRetVal = true;
                            return;
                        }
                        if (l_oAppintmentItem.ReceivedTime != DateTime.MinValue && l_oAppintmentItem.ReceivedTime != DateTime.Parse("1/1/4500 12:00:00 AM"))
                            createdDate = l_oAppintmentItem.ReceivedTime;
                        else if (l_oAppintmentItem.SentOn != DateTime.MinValue && l_oAppintmentItem.SentOn != DateTime.Parse("1/1/4500 12:00:00 AM"))
                            createdDate = l_oAppintmentItem.SentOn;
                        l_oAppintmentItem = null;
                        // Inclusive on both ends, as in the mail branch; an appointment with no
                        // usable date keeps createdDate at MinValue and fails.
                        if (p_objGetParams.ObjectFilter.ObjDateCalFrom <= createdDate && createdDate <= p_objGetParams.ObjectFilter.ObjDateCalTo)
                        {
                            p_bRetVal = true;
                        }
                        else
                        {
                            p_bRetVal = false;

                        }
                        break;
                    case MailItemType.Task:
                        // Same rule again for tasks, using ReceivedTime, SentOn and the task
                        // bounds.
                        TaskItem l_oTaskItem = (TaskItem)p_obj;


                        if (p_objGetParams.ObjectFilter.ObjDateTaskFrom == DateTime.MinValue || p_objGetParams.ObjectFilter.ObjDateTaskTo == DateTime.MinValue)
                        {
                            p_bRetVal = true;
                            return;
                        }

                        if (l_oTaskItem.ReceivedTime != DateTime.MinValue && l_oTaskItem.ReceivedTime != DateTime.Parse("1/1/4500 12:00:00 AM"))
                            createdDate = l_oTaskItem.ReceivedTime;
                        else if (l_oTaskItem.SentOn != DateTime.MinValue && l_oTaskItem.SentOn != DateTime.Parse("1/1/4500 12:00:00 AM"))
                            createdDate = l_oTaskItem.SentOn;
                        l_oTaskItem = null;
                        // Inclusive range check against the task bounds; a task with no usable
                        // date fails it.
                        if (p_objGetParams.ObjectFilter.ObjDateTaskFrom <= createdDate && createdDate <= p_objGetParams.ObjectFilter.ObjDateTaskTo)
                        {
                            p_bRetVal = true;
                        }
                        else
                        {
                            p_bRetVal = false;
                        }

                        break;
                }
            }
            catch (Exception ex)
            {
                // Errors are logged, not rethrown, so callers must rely on p_bRetVal, which is
                // left unchanged when the failure happens before any assignment to it.
                m_objLogFile.LogError(CLASS_NAME, "applyFilter", ex);
            }
        }

        #endregion

        #region TimeZone Method

        /// <summary>
        /// This method set the timeZone for Start and End time
        /// </summary>
        /// <param name="p_oCalendar">Appointment item</param>
        public void setTimeZone(ref TORTEZA.SysMessagingItems.AppointmentItem p_oCalendar)
        {
            string tempTimeZonn = null;
            string tempTimeZonnOffSet = null;
            string offSet = null;
            int index = -1;
            try
            {
                // Only non-empty values are parsed; the code expects a parenthesised prefix
                // followed by a name, in the form "(UTC+05:30) Some Zone".
                if (!string.IsNullOrEmpty(p_oCalendar.TimeZone))
                {
                    try
                    {
                        index = -1;
                        // The original text is kept in tempTimeZonn because TimeZone is
                        // overwritten below, while the offset must still be cut from the
                        // unmodified string.
                        tempTimeZonn = p_oCalendar.TimeZone;
                        if (tempTimeZonn.Contains(")"))
                            index = tempTimeZonn.IndexOf(")");

                        // With no ")" the three zone names are left untouched, but the offset is
                        // still cut from positions 4 to 9 of the raw string.
                        if (index != -1)
                        {
                            // Everything after the first ")" becomes the name for TimeZone,
                            // StartTimeZone and EndTimeZone; for "(UTC+05:30) Some Zone" that is
                            // "Some Zone" once the leading space is trimmed.
                            offSet = tempTimeZonn.Substring(index + 1);
                            p_oCalendar.TimeZone = offSet.TrimStart();
                            p_oCalendar.StartTimeZone = offSet.TrimStart();
                            p_oCalendar.EndTimeZone = offSet.TrimStart();
                        }

                        // Otherwise six characters from index 4 are taken, so "(UTC+05:30) Some
                        // Zone" gives "+05:30". A string shorter than ten characters throws here,
                        // and the catch leaves the names already set but both offsets unchanged.
                        tempTimeZonnOffSet = index == 4 ? "+0000" : tempTimeZonn.Substring(4, 6); // "(UTC) ..." has no offset
                        // Colons are removed, turning "+05:30" into "+0530"; the start and end
                        // offsets always receive the same value.
                        if (tempTimeZonnOffSet.Contains(":"))
                            tempTimeZonnOffSet = tempTimeZonnOffSet.Replace(":", "");
                        p_oCalendar.StartTimeZoneOffset = tempTimeZonnOffSet;
                        p_oCalendar.EndTimeZoneOffset = tempTimeZonnOffSet;

                    }
                    catch (Exception ex)
                    {

                    }
                    finally
                    {
                        tempTimeZonn = null;
                        tempTimeZonnOffSet = null;
                        offSet = null;
                    }
                }
            }
            catch (Exception ex)
            {

            }
        }


        #endregion

        #region Recurrence Method

        /// <summary>
        /// Case Calendar-It first decides for which object(task or appointment)recurrence is being called,after that 
        /// recurrence state byte is collected from the hexa sting passed and after that proper method 
        /// is called for reading the recurrence state bytes.
        /// Case Task-It first decides if recurrence state is present ,if yes then 
        /// it converts the hexa string to a byte[] and then proper method is called for reading the recurrence state bytes.
        /// </summary>
        public void setRecuurence(GenericMessageItem p_oGeneric)
        {


            try
            {
                // Dispatch compares the lower-cased full type name, so only exact AppointmentItem
                // and TaskItem instances are handled; a derived type or any other item falls to
                // default and gets no recurrence.
                switch (p_oGeneric.GetType().ToString().ToLower())
                {
                    case "torteza.sysmessagingitems.appointmentitem":
                        // Both workers change the item they are given in place through a cast
                        // reference; nothing is returned to this method.
                        recCalender(p_oGeneric);

                        break;
                    case "torteza.sysmessagingitems.taskitem":
                        recTask(p_oGeneric);
                        break;
                    default:
                        break;
                }
            }
            catch (Exception ex)
            {
                m_objLogFile.LogError(CLASS_NAME, "setRecuurence", ex);
            }
        }

        /// <summary>
        /// Sets the task recurrence.
        /// </summary>
        /// <param name="p_oGeneric">The p_o generic.</param>
        private void recTask(GenericMessageItem p_oGeneric)
        {
            Recurrence l_oRec = null;
            byte[] bRecState = null;
            TaskItem l_oTask = null;
            try
            {
                // The Recurrence is attached to the task only inside a matching case below; for
                // any other RecurrenceType the task's ObjectRecurrence keeps its previous value.
                l_oRec = new Recurrence();
                //Get the Task Object
                l_oTask = (TaskItem)p_oGeneric;

                //Get the Recurrence state if present
                if (!string.IsNullOrEmpty(l_oTask.RecurrenceState))
                    bRecState = SoapHexBinary.Parse(l_oTask.RecurrenceState).Value;

                // RecurrenceType is rewritten from the blob before the switch reads it. With an
                // empty RecurrenceState the blob stays null, setTaskRecType returns early, the old
                // type is kept, and the pattern readers below fail quietly, leaving their objects
                // at default values.
                setTaskRecType(bRecState, ref l_oTask);

                //Set the Recurrence start date time using Task due date time property
                l_oRec.RecurrenceStartDate = l_oTask.DueDate;
                // RecurreneType receives the decimal text of the type number chosen by
                // setTaskRecType, not an enum name.
                l_oRec.RecurreneType = l_oTask.RecurrenceType.ToString();

                // The switch compares the integer type with the integer values of the shared
                // RecType enum, so the codes set in setTaskRecType line up with these cases.
                switch (l_oTask.RecurrenceType)
                {

                    case (int)TORTEZA.SysMessagingItems.RecType.Daily:
                        l_oRec.RecurrencePattern = RecType.Daily;
                        //Fill the Daily Properties
                        Daily l_oDaily = new Daily();
                        // Each reader re-walks the blob from offset 0 with its own pointer, so the
                        // readers do not depend on one another or on setTaskRecType having
                        // advanced anything.
                        setDailyRec(bRecState, ref l_oDaily);
                        bRecState = null;
                        l_oRec.DailyRecurrence = l_oDaily;
                        l_oTask.ObjectRecurrence = l_oRec;
                        break;

                    case (int)TORTEZA.SysMessagingItems.RecType.Weekly:
                        l_oRec.RecurrencePattern = RecType.Weekly;
                        //Fill the Weekly Properties
                        Weekly l_oWeekly = new Weekly();
                        // Weekly decoding also builds the ';'-separated day list from the blob's
                        // weekday mask.
                        setWeeklyRec(bRecState, ref l_oWeekly);
                        bRecState = null;
                        l_oRec.WeeklyRecurrence = l_oWeekly;
                        l_oTask.ObjectRecurrence = l_oRec;

                        break;
                    case (int)TORTEZA.SysMessagingItems.RecType.Monthly:
                        l_oRec.RecurrencePattern = RecType.Monthly;
                        //Fill the Monthly Properties
                        Monthly l_oMonthly = new Monthly();
                        // Monthly decoding chooses between a day-of-month rule and a
                        // week-and-weekday rule from the blob's mode field.
                        setMonthlyRec(bRecState, ref l_oMonthly);
                        l_oRec.MonthlyRecurrence = l_oMonthly;
                        l_oTask.ObjectRecurrence = l_oRec;
                        break;
                    case (int)TORTEZA.SysMessagingItems.RecType.Yearly:
                        l_oRec.RecurrencePattern = RecType.Yearly;
                        //Fill the Yearly Properties
                        Yearly l_oYearly = new Yearly();
                        // The due date stands in for the clip start, so the yearly month of the
                        // year comes from DueDate's month; EndDate is passed as the clip end.
                        setYearlyRec(bRecState, ref l_oYearly, l_oTask.DueDate, l_oTask.EndDate);
                        l_oRec.YearlyRecurrence = l_oYearly;
                        l_oTask.ObjectRecurrence = l_oRec;
                        break;


                    default:
                        break;

                }
            }
            catch (System.Exception l_oEx)
            {
                // Any failure, such as a non-hex RecurrenceState, is logged; the task keeps
                // whatever fields were set before the exception.
                m_objLogFile.LogError(CLASS_NAME, "recTask", l_oEx);
            }

            p_oGeneric = l_oTask;
            l_oRec = null;
            bRecState = null;
            l_oTask = null;
        }

        /// <summary>
        /// Sets the type of the task rec.
        /// </summary>
        /// <param name="p_oData">The p_o data.</param>
        /// <param name="f_oTaskItem">The f_o task item.</param>
        private void setTaskRecType(byte[] p_oData, ref TaskItem f_oTaskItem)
        {
            string s_ReaderVersion = null;
            string s_WriterVersion = null;
            string s_RecType = null;
            string recMode = null;
            int i_readPointer = 0;
            try
            {
                // Header read as 16-bit values with BitConverter: reader version at offset 0,
                // writer version at 2, pattern code at 4, and a further value at 6.
                s_ReaderVersion = BitConverter.ToInt16(p_oData, i_readPointer).ToString();
                i_readPointer += 2;
                s_WriterVersion = BitConverter.ToInt16(p_oData, i_readPointer).ToString();
                i_readPointer += 2;

                s_RecType = BitConverter.ToInt16(p_oData, i_readPointer).ToString();
                i_readPointer += 2;

                // The value at offset 6 is stored first as RecurrenceType; it survives only when
                // the pattern code at offset 4 is none of the four codes below.
                recMode = BitConverter.ToInt16(p_oData, i_readPointer).ToString();
                f_oTaskItem.RecurrenceType = Convert.ToInt32(recMode);

                // The pattern code is compared as decimal text, so 8202 through 8205 select Daily,
                // Weekly, Monthly and Yearly in that order; any other code keeps the offset 6
                // value.
                switch (s_RecType)
                {
                    case "8202":
                        f_oTaskItem.RecurrenceType = (int)TORTEZA.SysMessagingItems.RecType.Daily;
                        break;
                    case "8203":
                        f_oTaskItem.RecurrenceType = (int)TORTEZA.SysMessagingItems.RecType.Weekly;
                        break;
                    case "8204":
                        f_oTaskItem.RecurrenceType = (int)TORTEZA.SysMessagingItems.RecType.Monthly;
                        break;
                    case "8205":
                        f_oTaskItem.RecurrenceType = (int)TORTEZA.SysMessagingItems.RecType.Yearly;
                        break;
                    default:
                        break;
                }
            }
            catch (Exception ex)
            {
                // A null blob or one shorter than eight bytes throws before RecurrenceType is
                // assigned, so the task keeps its previous type and the method returns.
                return;
            }
            s_ReaderVersion = null;
            s_WriterVersion = null;
            s_RecType = null;
            recMode = null;


        }

        /// <summary>
        /// This method extract the necessary recurrence state bytes to fill the Calendar properties
        /// </summary>
        /// <param name="p_oGeneric">the appointment item whose recurrence is to be filled</param>
        private void recCalender(GenericMessageItem p_oGeneric)
        {
            Recurrence objRec = null;
            byte[] bRecState = null;
            AppointmentItem objApp = null;



            try
            {
                // Unlike recTask, nothing here rewrites RecurrenceType from the blob; the
                // appointment's own RecurrenceType decides which pattern is decoded.
                objRec = new Recurrence();

                //Get the appointment object
                objApp = (AppointmentItem)p_oGeneric;

                // Duration and the type text are copied even when no pattern is decoded later.
                objRec.Duration = objApp.Duration;
                objRec.RecurreneType = objApp.RecurrenceType.ToString();

                // Clip bounds equal to the 1/1/4500 date or to MinValue are treated as absent,
                // leaving RecurrenceStartDate and RecurrenceEndDate at the Recurrence's own
                // defaults.
                if (objApp.ClipStart != DateTime.Parse("1/1/4500 12:00:00 AM") && objApp.ClipStart != DateTime.MinValue)
                    objRec.RecurrenceStartDate = objApp.ClipStart;

                if (objApp.ClipEnd != DateTime.Parse("1/1/4500 12:00:00 AM") && objApp.ClipEnd != DateTime.MinValue)
                    objRec.RecurrenceEndDate = objApp.ClipEnd;

                // SoapHexBinary.Parse reads two hex characters per byte, so "0A1B" becomes 0x0A,
                // 0x1B; an odd-length or non-hex string throws and is logged below, leaving
                // RecurrenceObject unset.
                if (!string.IsNullOrEmpty(objApp.RecurrenceState))
                    bRecState = SoapHexBinary.Parse(objApp.RecurrenceState).Value;

                objRec.RecurreneType = objApp.RecurrenceType.ToString();


                // A zero or negative type builds no pattern, and a positive value that matches no
                // case also leaves RecurrenceObject untouched.
                if (objApp.RecurrenceType > 0)
                {
                    switch (objApp.RecurrenceType)
                    {
                        case (int)RecType.Daily:
                            objRec.RecurrencePattern = RecType.Daily;
                            //Fill the Daily Properties
                            Daily objDaily = new Daily();
                            // The daily reader fills interval, end condition, occurrences and the
                            // every-weekday flag from the blob.
                            setDailyRec(bRecState, ref objDaily);
                            bRecState = null;
                            objRec.DailyRecurrence = objDaily;
                            objApp.RecurrenceObject = objRec;
                            break;

                        case (int)RecType.Weekly:
                            objRec.RecurrencePattern = RecType.Weekly;
                            //Fill the Weekly Properties
                            Weekly objWeekly = new Weekly();
                            // The weekly reader fills the day list, interval and end condition
                            // from the blob.
                            setWeeklyRec(bRecState, ref objWeekly);
                            bRecState = null;
                            objRec.WeeklyRecurrence = objWeekly;
                            objApp.RecurrenceObject = objRec;

                            break;
                        case (int)RecType.Monthly:
                            objRec.RecurrencePattern = RecType.Monthly;
                            //Fill the Monthly Properties
                            Monthly objMonthly = new Monthly();
                            // The monthly reader fills either a day of month or a week-and-weekday
                            // rule, plus end condition and occurrences.
                            setMonthlyRec(bRecState, ref objMonthly);
                            objRec.MonthlyRecurrence = objMonthly;
                            objApp.RecurrenceObject = objRec;
                            break;
                        case (int)RecType.Yearly:
                            objRec.RecurrencePattern = RecType.Yearly;
                            //Fill the Yearly Properties
                            Yearly objYearly = new Yearly();
                            // ClipStart is passed so that the yearly month of the year follows the
                            // month of the appointment's clip start.
                            setYearlyRec(bRecState, ref objYearly, objApp.ClipStart, objApp.ClipEnd);
                            objRec.YearlyRecurrence = objYearly;
                            objApp.RecurrenceObject = objRec;
                            break;

                    }
                }
            }
            catch (Exception ex)
            {
                // On any failure the appointment keeps whatever was set before the exception,
                // which may mean no RecurrenceObject at all.
                m_objLogFile.LogError(CLASS_NAME, "recCalender", ex);
            }
            p_oGeneric = objApp;
            objRec = null;
            bRecState = null;
            objApp = null;
        }

        #region Methods Used By Task and Recurrence

        //Methods Below are used By task and Rec both
        /// <summary>
        /// This method retrieves the Day day value specified in hex
        /// </summary>
        /// <param name="p_iDay">The integer value of the day to be converted in enum</param>
        /// <param name="p_oDay">Receives the enum value of the WeekDays</param>
        private void setDayValue(int p_iDay, ref WeekDays p_oDay)
        {
            try
            {
                // The input is a weekday bit mask: single bits map to one day, and 62, 65 and 127
                // are the sums Monday to Friday (2+4+8+16+32), Sunday plus Saturday (1+64) and all
                // seven values. Any other mix, such as 6, leaves p_oDay unchanged.
                switch (p_iDay)
                {

                    case 1:
                        p_oDay = WeekDays.Sunday;
                        break;
                    case 2:
                        p_oDay = WeekDays.Monday;
                        break;
                    case 4:
                        p_oDay = WeekDays.Tuesday;
                        break;
                    case 8:
                        p_oDay = WeekDays.Wednesday;
                        break;
                    case 16:
                        p_oDay = WeekDays.Thursday;
                        break;
                    case 32:
                        p_oDay = WeekDays.Friday;
                        break;
                    case 64:
                        p_oDay = WeekDays.Saturday;
                        break;
                    case 62:
                        p_oDay = WeekDays.Week_Days;
                        break;
                    case 65:
                        p_oDay = WeekDays.Weekend_Days;
                        break;
                    case 127:
                        p_oDay = WeekDays.Day;
                        break;

                }


            }
            catch (Exception ex)
            {

            }
        }

        /// <summary>
        /// This method retrieve the Week value 
        /// </summary>
        /// <param name="p_iWeek">
        /// This integer value is required to convert in week enum
        /// </param>
        /// <param name="p_objWeek">
        /// Receives the week enum
        /// </param>
        private void setWeekValue(int p_iWeek, ref Weeks p_objWeek)
        {
            try
            {
                // Values 1 to 4 map to the ordinal weeks and 5 to Last; zero or anything above 5
                // leaves the caller's value, which setYearlyRec initialises to default(Weeks).
                switch (p_iWeek)
                {

                    case 1:
                        p_objWeek = Weeks.First;
                        break;
                    case 2:
                        p_objWeek = Weeks.Second;
                        break;

                    case 3:
                        p_objWeek = Weeks.Third;
                        break;
                    case 4:
                        p_objWeek = Weeks.Fourth;
                        break;
                    case 5:
                        p_objWeek = Weeks.Last;
                        break;

                }

            }
            catch (Exception ex)
            {

            }
        }

        /// <summary>
        /// This method retrieves the month value 
        /// </summary>
        /// <param name="p_sMonth">
        /// The value of the month to be retrieved
        /// </param>
        /// <param name="p_oMonth">Receives the Month enum value</param>
        private void setMonthValue(string p_sMonth, ref Months p_oMonth)
        {

            try
            {
                // Matches the decimal text of a month number as DateTime.Month.ToString() produces
                // it; anything outside "1" to "12" leaves p_oMonth unchanged.
                switch (p_sMonth)
                {

                    case "1":
                        p_oMonth = Months.January;
                        break;
                    case "2":
                        p_oMonth = Months.February;
                        break;
                    case "3":
                        p_oMonth = Months.March;
                        break;
                    case "4":
                        p_oMonth = Months.April;
                        break;
                    case "5":
                        p_oMonth = Months.May;
                        break;
                    case "6":
                        p_oMonth = Months.June;
                        break;
                    case "7":
                        p_oMonth = Months.July;
                        break;
                    case "8":
                        p_oMonth = Months.August;
                        break;
                    case "9":
                        p_oMonth = Months.September;
                        break;
                    case "10":
                        p_oMonth = Months.October;
                        break;
                    case "11":
                        p_oMonth = Months.November;
                        break;
                    case "12":
                        p_oMonth = Months.December;
                        break;

                }

            }
            catch (Exception ex)
            {

            }
        }

        /// <summary>
        /// This method is specially designed to set the weekly sub option of monthly recurrence
        /// </summary>
        /// <param name="p_iPattern">
        /// The integer pattern retrieved that is to be converted in seprate day
        /// </param>
        /// <param name="p_sPattern">
        /// Receives the day pattern in ';' separated format
        /// </param>
        private void getWeeklyPattern(int p_iPattern, ref string p_sPattern)
        {

            try
            {
                // Turns the mask into bit positions joined by ';', so 34 (bits 1 and 5) becomes
                // "1;5". The result is appended to p_sPattern, so callers pass it in as null.
                setWeek_day(GetIntBinaryString(p_iPattern), ref p_sPattern);
            }
            catch (Exception ex)
            {

            }
        }

        /// <summary>
        /// This method convert the passed integer value in an array of char 32 length
        /// </summary>
        /// <param name="p_iNum">
        /// Number to be converted in array of chars
        /// </param>
        /// <returns>
        /// returns array of chars
        /// </returns>
        private char[] GetIntBinaryString(int p_iNum)
        {

            // The array is filled from its end and then reversed, so afterwards index i holds bit
            // i of p_iNum, least significant bit first.
            char[] _Bits = new char[32];
            int _Bit = 31;
            int l = 0;
            try
            {
                while (l < 32)
                {
                    // At l = 31 the test checks the sign bit, so a negative input sets index 31 to
                    // '1'.
                    if ((p_iNum & (1 << l)) != 0)
                    {
                        _Bits[_Bit] = '1';
                    }
                    else
                    {
                        _Bits[_Bit] = '0';
                    }
                    _Bit--;
                    ++l;
                }

                Array.Reverse(_Bits);
            }
            catch (Exception ex)
            {

            }

            return _Bits;

        }

        /// <summary>
        /// This method extracts the pattern of the weekday in string format
        /// </summary>
        /// <param name="p_oArray"></param>
        /// <param name="p_sPattern"></param>
        private void setWeek_day(char[] p_oArray, ref string p_sPattern)
        {
            try
            {
                // Each set position is appended with a trailing ';', so an array starting
                // '0','1','0','0','0','1' with the rest '0' gives "1;5;" before trimming.
                for (int i = 0; i < p_oArray.Length; i++)
                {
                    if (p_oArray[i] == '1')
                    {
                        // Concatenating onto a null p_sPattern treats it as empty, so the first
                        // position needs no special case.
                        p_sPattern = p_sPattern + i.ToString() + (";");
                    }
                }
                // The final ';' is cut off. If no bit was set and p_sPattern started null,
                // LastIndexOf throws on null, the catch swallows it and p_sPattern stays null.
                int Cindex = p_sPattern.LastIndexOf(";");
                p_sPattern = p_sPattern.Remove(Cindex);
            }
            catch (Exception ex)
            {

            }
        }

        #endregion

        #region Monthly Recurrence State

        /// <summary>
        /// This method extracts the below mentioned properties from the state bytes
        ///1.Monthly pattern -monthly,monthly (every 3 month)
        ///2.Day of every month
        ///3.Occurences
        /// </summary>
        /// <param name="p_oData">the state bytes to be examined</param>
        /// <param name="p_oMonthly">the monthly object in which values are to be filled</param>
        private void setMonthlyRec(byte[] p_oData, ref TORTEZA.SysMessagingItems.Monthly p_oMonthly)
        {
            string s_ReaderVersion = null;
            string s_WriterVersion = null;
            string s_RecType = null;
            string recMode = null;
            string s_CalendarType = null;
            string s_FirstDateTime = null;
            int n_Interval = -1;
            int n_RegenerateTask = 0;
            string s_EndCondition = null;
            int n_Occurences = -1;
            int n_DayOfMonth = -1;
            string sDayMonth = null;
            int i_WeeksinNum = 0;
            int i_readPointer = 0;
            byte[] newData = null;
            string[] arr = null;
            try
            {

                // Fixed header: five 16-bit fields at offsets 0, 2, 4, 6 and 8, then three 32-bit
                // fields at 10, 14 and 18, leaving the pointer at 22 for the pattern-specific
                // data.
                s_ReaderVersion = BitConverter.ToInt16(p_oData, i_readPointer).ToString();
                i_readPointer += 2;
                s_WriterVersion = BitConverter.ToInt16(p_oData, i_readPointer).ToString();
                i_readPointer += 2;
                s_RecType = BitConverter.ToInt16(p_oData, i_readPointer).ToString();
                i_readPointer += 2;
                recMode = BitConverter.ToInt16(p_oData, i_readPointer).ToString();
                i_readPointer += 2;
                s_CalendarType = BitConverter.ToInt16(p_oData, i_readPointer).ToString();
                i_readPointer += 2;
                s_FirstDateTime = BitConverter.ToInt32(p_oData, i_readPointer).ToString();
                i_readPointer += 4;
                n_Interval = BitConverter.ToInt32(p_oData, i_readPointer);
                i_readPointer += 4;
                n_RegenerateTask = BitConverter.ToInt32(p_oData, i_readPointer);
                i_readPointer += 4;
                // If monthlytype is 2
                if (recMode.Equals("2")) //monthly
                {
                    // Mode "2", the 16-bit value at offset 6, means one 32-bit day of month at
                    // offset 22, which moves the pointer to 26.
                    n_DayOfMonth = BitConverter.ToInt32(p_oData, i_readPointer);
                    i_readPointer += 4;
                    p_oMonthly.RecSubType = RecSubType.DayOfMonth;
                    p_oMonthly.DayOfMonth = n_DayOfMonth.ToString();

                }
                else
                {
                    // Any other mode reads a weekday mask at 22 and a week number at 26, leaving
                    // the pointer at 30.
                    Int32 Weekdays = BitConverter.ToInt32(p_oData, i_readPointer);
                    i_readPointer += 4;
                    i_WeeksinNum = BitConverter.ToInt32(p_oData, i_readPointer);
                    i_readPointer += 4;

                    p_oMonthly.Week = i_WeeksinNum;
                    p_oMonthly.RecSubType = RecSubType.WeekDay;
                    string str = null;
                    getWeeklyPattern(Weekdays, ref str);
                    p_oMonthly.WeekDaysInNumber = Weekdays;
                    // str is null when the mask has no bits set; Contains then throws into the
                    // outer catch, so end condition, interval and occurrences stay unfilled.
                    if (str.Contains(";"))
                    {
                        arr = str.Split(new char[] { ';' });

                        foreach (string var_str in arr)
                        {
                            // Each day position is prefixed with the week number: week 2 with mask
                            // 34 ("1;5") yields "2.1;2.5;", which becomes "2.1;2.5" once the last
                            // ';' is removed; a single day "3" yields "2.3".
                            sDayMonth += i_WeeksinNum.ToString() + "." + var_str + ";";
                        }
                        int Cindex = sDayMonth.LastIndexOf(";");
                        sDayMonth = sDayMonth.Remove(Cindex);
                    }
                    else
                    {
                        sDayMonth += i_WeeksinNum.ToString() + "." + str;
                    }
                    p_oMonthly.Week_Day = sDayMonth;
                }

                // The four bytes after the pattern data hold the end condition; they are reversed
                // so BitConverter.ToString prints them most significant byte first.
                newData = new byte[4];

                try
                {
                    // If fewer than four bytes remain, Array.Copy throws, the inner catch ignores
                    // it, the pointer is not advanced and newData stays all zero.
                    Array.Copy(p_oData, i_readPointer, newData, 0, 4);
                    Array.Reverse(newData);
                    i_readPointer += 4;

                }
                catch (Exception ex)
                {
                }

                // Example: stored bytes 23 20 00 00 reverse to 00 00 20 23, print as "00-00-20-23"
                // and become "00002023" once the dashes are removed, which sets NoEndDate.
                s_EndCondition = BitConverter.ToString(newData);
                newData = null;
                if (s_EndCondition.Contains("-"))
                    s_EndCondition = s_EndCondition.Replace("-", "");


                // The occurrence count is the 32-bit value right after the end condition.
                n_Occurences = BitConverter.ToInt32(p_oData, i_readPointer);
                i_readPointer += 4;

                // A successfully read interval is copied unchanged for monthly patterns, with none
                // of the scaling the daily, weekly and yearly readers apply.
                if (n_Interval != -1)
                    p_oMonthly.Interval = n_Interval;

                if (n_Occurences != -1)
                    p_oMonthly.Occurrence = n_Occurences;

                // All three end flags are cleared first, so at most one ends up true and an
                // unknown end code leaves all three false.
                p_oMonthly.NoEndDate = false;
                p_oMonthly.EndAfter = false;
                p_oMonthly.EndBy = false;

                switch (s_EndCondition)
                {

                    case "00002023":
                        p_oMonthly.NoEndDate = true;
                        break;
                    case "00002022":
                        p_oMonthly.EndAfter = true;
                        break;
                    case "00002021":
                        p_oMonthly.EndBy = true;
                        break;

                }

                // Only 1 turns regeneration on; any other value, including 0, clears it.
                if (n_RegenerateTask == 1)
                    p_oMonthly.RegenerateNewTask = true;
                else
                    p_oMonthly.RegenerateNewTask = false;

            }
            catch (Exception ex)
            {

            }
            finally
            {
                newData = null;
                arr = null;
                s_ReaderVersion = null;
                s_WriterVersion = null;
                s_RecType = null;
                sDayMonth = null;
                recMode = null;
                arr = null;
                s_CalendarType = null;
                s_EndCondition = null;
                s_FirstDateTime = null;
            }
        }

        #endregion

        #region Daily Rec State

        /// <summary>
        /// This method extracts the below mentioned properties from the state bytes
        ///1.Frequency-everyweekday one time in 3 days
        ///2.Occurences
        /// </summary>
        /// <param name="p_oData">the state bytes to be examined</param>
        /// <param name="p_oDaily">the daily object in which values are to be filled</param>
        private void setDailyRec(byte[] p_oData, ref TORTEZA.SysMessagingItems.Daily p_oDaily)
        {

            string s_ReaderVersion = null;
            string s_WriterVersion = null;
            string s_RecType = null;
            int n_everyweek = 0;
            string s_FirstDateTime = null;
            int n_CalendarType = 0;
            int n_Interval = -1;
            int n_RegenerateTask = 0;
            string s_EndCondition = null;
            int n_Occurences = -1;

            Int32 n_DayOfWeek = 0;
            int i_readPointer = 0;
            byte[] newData = null;
            try
            {

                // Same header layout as setMonthlyRec, but the 16-bit value at offset 6 is read
                // here as the every-weekday flag.
                s_ReaderVersion = BitConverter.ToInt16(p_oData, i_readPointer).ToString();
                i_readPointer += 2;
                s_WriterVersion = BitConverter.ToInt16(p_oData, i_readPointer).ToString();
                i_readPointer += 2;
                s_RecType = BitConverter.ToInt16(p_oData, i_readPointer).ToString();
                i_readPointer += 2;
                n_everyweek = BitConverter.ToInt16(p_oData, i_readPointer);
                i_readPointer += 2;
                n_CalendarType = BitConverter.ToInt16(p_oData, i_readPointer);
                i_readPointer += 2;
                s_FirstDateTime = BitConverter.ToInt32(p_oData, i_readPointer).ToString();
                i_readPointer += 4;
                n_Interval = BitConverter.ToInt32(p_oData, i_readPointer);
                i_readPointer += 4;
                n_RegenerateTask = BitConverter.ToInt32(p_oData, i_readPointer);
                i_readPointer += 4;
                // The 32-bit value at offset 22 is optional: some daily blobs go straight from the
                // header to the end condition.
                n_DayOfWeek = BitConverter.ToInt32(p_oData, i_readPointer);
                i_readPointer += 4;
                //Set the working days here
                switch (n_DayOfWeek)
                {
                    // When the value is 8225, 8226 or 8227 the pointer steps back four bytes, so
                    // the same bytes are read again as the end condition instead of being kept as
                    // WeekDaysInNumber.
                    case 8225:
                    case 8226:
                    case 8227:
                        i_readPointer -= 4;
                        break;
                    default:
                        p_oDaily.WeekDaysInNumber = n_DayOfWeek;
                        break;
                }
                newData = new byte[4];

                try
                {
                    // If fewer than four bytes remain, the copy fails quietly and newData stays
                    // all zero, giving an end code that matches no case below.
                    Array.Copy(p_oData, i_readPointer, newData, 0, 4);
                    Array.Reverse(newData);
                }
                catch (Exception ex)
                {
                }

                if (newData != null)
                    s_EndCondition = BitConverter.ToString(newData);
                // The pointer is advanced whether or not the copy worked, so occurrences are read
                // from the four bytes after the end condition.
                i_readPointer += 4;
                newData = null;
                if (s_EndCondition.Contains("-"))
                    s_EndCondition = s_EndCondition.Replace("-", "");
                n_Occurences = BitConverter.ToInt32(p_oData, i_readPointer);
                i_readPointer += 4;


                if (n_Interval != -1)
                {
                    // Integer division by 1440: 4320 gives 3, and any value below 1440 gives 0.
                    p_oDaily.Interval = (n_Interval / 1440);
                }

                if (n_Occurences != -1)
                    p_oDaily.Occurrence = n_Occurences;



                p_oDaily.NoEndDate = false;
                p_oDaily.EndAfter = false;
                p_oDaily.EndBy = false;

                switch (s_EndCondition)
                {

                    case "00002023":
                        p_oDaily.NoEndDate = true;
                        break;
                    case "00002022":
                        p_oDaily.EndAfter = true;
                        break;
                    case "00002021":
                        p_oDaily.EndBy = true;
                        break;

                }
                // Any non-zero flag at offset 6 turns EveryWeekDay on.
                if (n_everyweek == 0)
                    p_oDaily.EveryWeekDay = false;
                else
                    p_oDaily.EveryWeekDay = true;

                // Only 1 turns regeneration on; every other value turns it off.
                if (n_RegenerateTask == 1)
                    p_oDaily.RegenerateNewTask = true;
                else
                    p_oDaily.RegenerateNewTask = false;

            }
            catch (Exception ex)
            {

            }
            finally
            {
                newData = null;
                s_ReaderVersion = null;
                s_WriterVersion = null;
                s_RecType = null;
                s_FirstDateTime = null;
                s_EndCondition = null;
                s_ReaderVersion = null;
            }
        }

        #endregion

        #region Weekly Rec State

        /// <summary>
        /// This method extracts the below mentioned properties from the state bytes
        ///1.Occurences and 
        ///2.Frequency-specifies on which days this recurrence pattern will occur.
        ///example weekly (every 3 week) Monday .
        /// </summary>
        /// <param name="p_oData">the state bytes to be examined</param>
        /// <param name="p_oWeekly">the weekly object in which values are to be filled</param>
        private void setWeeklyRec(byte[] p_oData, ref TORTEZA.SysMessagingItems.Weekly p_oWeekly)
        {
            string s_ReaderVersion = null;
            string s_WriterVersion = null;
            string s_RecType = null;
            string recMode = null;
            string s_CalendarType = null;
            int n_Interval = -1;
            int n_RegenerateTask = 0;
            string s_EndCondition = null;
            int n_Occurences = -1;
            byte[] newData = null;
            int i_readPointer = 0;
            string s_RecurrenceWeekDays = null;
            Int32 n_DayOfWeek = 0;
            try
            {

                // Same header as the other readers; the 32-bit value at offset 10 first lands in
                // s_RecurrenceWeekDays, but that string is replaced later by the list built from
                // n_DayOfWeek.
                s_ReaderVersion = BitConverter.ToInt16(p_oData, i_readPointer).ToString();
                i_readPointer += 2;
                s_WriterVersion = BitConverter.ToInt16(p_oData, i_readPointer).ToString();
                i_readPointer += 2;
                s_RecType = BitConverter.ToInt16(p_oData, i_readPointer).ToString();
                i_readPointer += 2;
                recMode = BitConverter.ToInt16(p_oData, i_readPointer).ToString();
                i_readPointer += 2;
                s_CalendarType = BitConverter.ToInt16(p_oData, i_readPointer).ToString();
                i_readPointer += 2;
                s_RecurrenceWeekDays = BitConverter.ToInt32(p_oData, i_readPointer).ToString();
                i_readPointer += 4;
                n_Interval = BitConverter.ToInt32(p_oData, i_readPointer);
                i_readPointer += 4;
                n_RegenerateTask = BitConverter.ToInt32(p_oData, i_readPointer);
                i_readPointer += 4;
                // The weekday mask sits at offset 22; the same 8225 to 8227 check as in
                // setDailyRec decides whether these bytes are instead the end condition.
                n_DayOfWeek = BitConverter.ToInt32(p_oData, i_readPointer);
                i_readPointer += 4;
                switch (n_DayOfWeek)
                {
                    case 8225:
                    case 8226:
                    case 8227:
                        i_readPointer -= 4;
                        break;
                    default:
                        p_oWeekly.WeekDaysInNumber = n_DayOfWeek;
                        break;
                }

                newData = new byte[4];
                try
                {
                    // Copy and reverse as in the other readers; a short blob leaves newData all
                    // zero without advancing past the end.
                    Array.Copy(p_oData, i_readPointer, newData, 0, 4);
                    Array.Reverse(newData);
                }
                catch (Exception ex)
                {
                }
                if (newData != null)
                    s_EndCondition = BitConverter.ToString(newData);
                i_readPointer += 4;
                newData = null;

                if (s_EndCondition.Contains("-"))
                    s_EndCondition = s_EndCondition.Replace("-", "");

                // Occurrences are read at the pointer without advancing it, since nothing further
                // is read.
                n_Occurences = BitConverter.ToInt32(p_oData, i_readPointer);
                s_RecurrenceWeekDays = null;
                // The string is reset to null first because getWeeklyPattern appends to it; a mask
                // of 34 yields "1;5".
                getWeeklyPattern(n_DayOfWeek, ref s_RecurrenceWeekDays);
                if (n_Occurences != -1)
                    p_oWeekly.Occurrence = n_Occurences;

                // With regeneration on, the stored interval is scaled: 21600 / 10800 + 1 = 3, and
                // any value below 10800 gives 1. Without regeneration the value is copied
                // unchanged.
                if (n_RegenerateTask == 1)
                {
                    p_oWeekly.RegenerateNewTask = true;

                    if (n_Interval != -1)
                    {
                        p_oWeekly.Interval = (n_Interval / 10800 + 1);
                    }
                }
                else
                {
                    p_oWeekly.RegenerateNewTask = false;
                    if (n_Interval != -1)
                        p_oWeekly.Interval = n_Interval;
                }
                // WeekDays stays null if the mask had no bits set, since getWeeklyPattern then
                // leaves the string null.
                p_oWeekly.WeekDays = s_RecurrenceWeekDays;
                //set the relevant end condition booleans

                p_oWeekly.NoEndDate = false;
                p_oWeekly.EndAfter = false;
                p_oWeekly.EndBy = false;

                // The end condition uses the same three codes as the daily, monthly and yearly
                // readers.
                switch (s_EndCondition)
                {

                    case "00002023":
                        p_oWeekly.NoEndDate = true;
                        break;
                    case "00002022":
                        p_oWeekly.EndAfter = true;
                        break;
                    case "00002021":
                        p_oWeekly.EndBy = true;
                        break;

                }
            }
            catch (Exception ex)
            {

            }
            finally
            {
                newData = null;
                s_RecurrenceWeekDays = null;
                s_ReaderVersion = null;
                s_WriterVersion = null;
                s_RecType = null;
                recMode = null;
                s_CalendarType = null;
                s_EndCondition = null;
                s_ReaderVersion = null;
            }
        }

        #endregion

        #region Yearly RecState

        /// <summary>
        /// This method extracts the below mentioned properties from the state bytes
        ///1.Pattern-yearly,yearly (every 3 year)
        ///2.Occurences
        /// </summary>
        /// <param name="p_oData">the state bytes to be examined</param>
        /// <param name="p_oYearly">the yearly object in which values are to be filled</param>
        private void setYearlyRec(byte[] p_oData, ref TORTEZA.SysMessagingItems.Yearly p_oYearly, DateTime ClipStart, DateTime ClipEnd)

        {

            string s_ReaderVersion = null;
            string s_WriterVersion = null;
            string s_RecType = null;
            string recMode = null;
            string s_CalendarType = null;
            string s_FirstDateTime = null;
            int n_Interval = -1;
            int n_RegenerateTask = 0;
            string s_EndCondition = null;
            int n_Occurences = -1;
            int n_DayOfMonth = -1;
            int i_readPointer = 0;
            byte[] newData = null;
            string sDayMonth = null;
            string s_Month = null;
            try
            {
                // Same fixed header as setMonthlyRec; the pointer reaches 22 before the
                // pattern-specific fields.
                s_ReaderVersion = BitConverter.ToInt16(p_oData, i_readPointer).ToString();
                i_readPointer += 2;
                s_WriterVersion = BitConverter.ToInt16(p_oData, i_readPointer).ToString();
                i_readPointer += 2;
                s_RecType = BitConverter.ToInt16(p_oData, i_readPointer).ToString();
                i_readPointer += 2;

                recMode = BitConverter.ToInt16(p_oData, i_readPointer).ToString();
                i_readPointer += 2;

                s_CalendarType = BitConverter.ToInt16(p_oData, i_readPointer).ToString();
                i_readPointer += 2;

                s_FirstDateTime = BitConverter.ToInt32(p_oData, i_readPointer).ToString();
                i_readPointer += 4;

                n_Interval = BitConverter.ToInt32(p_oData, i_readPointer);
                i_readPointer += 4;

                n_RegenerateTask = BitConverter.ToInt32(p_oData, i_readPointer);
                i_readPointer += 4;
                Months l_oMonth = default(Months);
                // The month comes from ClipStart, not from the blob: a ClipStart in July gives "7"
                // and Months.July, while a MinValue or 1/1/4500 ClipStart leaves MonthOfYearEnum
                // unset.
                if (ClipStart != DateTime.Parse("1/1/4500 12:00:00 AM") && ClipStart != DateTime.MinValue)
                {
                    s_Month = ClipStart.Month.ToString();
                    setMonthValue(s_Month, ref l_oMonth);
                    p_oYearly.MonthOfYearEnum = l_oMonth;
                }

                // If monthlytype is 2
                if (recMode.Equals("2")) //monthly
                {
                    // Mode "2" reads a single day of month at offset 22, as in the monthly reader.
                    n_DayOfMonth = BitConverter.ToInt32(p_oData, i_readPointer);
                    i_readPointer += 4;
                    p_oYearly.RecSubType = RecSubType.DayOfMonth;
                    p_oYearly.DayOfMonth = n_DayOfMonth.ToString();
                }
                else
                {
                    // Other modes read a weekday mask and a week number; the mask is mapped whole
                    // by setDayValue, so only a single day or the 62, 65 and 127 combinations move
                    // WeekDaysEnum away from its Sunday start.
                    Int32 Weekdays = BitConverter.ToInt32(p_oData, i_readPointer);
                    i_readPointer += 4;
                    Int32 WeeksinNum = BitConverter.ToInt32(p_oData, i_readPointer);
                    i_readPointer += 4;
                    Weeks l_oWeek = default(Weeks);
                    WeekDays l_oWeekDay = WeekDays.Sunday;
                    // A week number outside 1 to 5 leaves WeekEnum at default(Weeks).
                    setWeekValue(WeeksinNum, ref l_oWeek);
                    p_oYearly.WeekEnum = l_oWeek;
                    setDayValue(Weekdays, ref l_oWeekDay);
                    p_oYearly.WeekDaysEnum = l_oWeekDay;
                    p_oYearly.RecSubType = RecSubType.WeekDay;
                }

                newData = new byte[4];

                try
                {
                    Array.Copy(p_oData, i_readPointer, newData, 0, 4);
                    Array.Reverse(newData);
                }
                catch (Exception ex)
                {
                }
                if (newData != null)
                    s_EndCondition = BitConverter.ToString(newData);
                // Advanced even if the copy failed, so occurrences are read four bytes further on.
                i_readPointer += 4;

                newData = null;
                if (s_EndCondition.Contains("-"))
                    s_EndCondition = s_EndCondition.Replace("-", "");


                n_Occurences = BitConverter.ToInt32(p_oData, i_readPointer);
                i_readPointer += 4;

                if (n_Interval != -1)
                {
                    // Integer division by 12: 24 gives 2, 12 gives 1, and anything below 12 gives
                    // 0.
                    p_oYearly.Interval = (n_Interval / 12);
                }

                if (n_Occurences != -1)
                    p_oYearly.Occurrence = n_Occurences;



                p_oYearly.NoEndDate = false;
                p_oYearly.EndAfter = false;
                p_oYearly.EndBy = false;

                // Matching end codes set one flag; unmatched codes leave all three false.
                switch (s_EndCondition)
                {

                    case "00002023":
                        p_oYearly.NoEndDate = true;
                        break;
                    case "00002022":
                        p_oYearly.EndAfter = true;
                        break;
                    case "00002021":
                        p_oYearly.EndBy = true;
                        break;

                }
                // Only 1 turns regeneration on; any other value clears the flag.
                if (n_RegenerateTask == 1)
                    p_oYearly.RegenerateNewTask = true;
                else
                    p_oYearly.RegenerateNewTask = false;

            }
            catch (Exception ex)
            {

            }
            finally
            {
                newData = null;
                s_ReaderVersion = null;
                s_WriterVersion = null;
                sDayMonth = null;
                s_Month = null;
                s_RecType = null;
                recMode = null;
                s_CalendarType = null;
                s_FirstDateTime = null;
                s_EndCondition = null;
                s_ReaderVersion = null;
            }
        }

        #endregion

        #endregion
    }
}
