/*
 * Defines the data model that a reader collects and a writer exports. It holds folder
 * descriptions, id holders for each kind of item, and attachments. It also holds the
 * GenericMessageItem base with its mail, contact, appointment, task and distribution-list kinds,
 * and the recurrence settings. Every class is marked Serializable, so a whole item with its
 * attachments, embedded items and recurrence can be written out together, as SerializeParams is
 * for a kept item. The classes carry data only, and MailManipulator and the writer read them.
 */
using System;
using System.Collections.Generic;

namespace TORTEZA.SysMessagingItems
{
    /// <summary>
    /// The kind of a folder. Program marks the mail folder NOTE and the task folder TASK, and names
    /// the subfolders' kinds with these names as strings.
    /// </summary>
    public enum FolderType { All, NOTE, OTHERS, APPOINTMENT, CONTACT, CONTACTGROUP, TASK, JOURNAL, STICKYNOTE }
    public enum Status { NotStarted, InProgress, Completed, WaitingOnOthers, Deferred }
    public enum RecType { Daily, Weekly, Monthly, Yearly, Period }
    public enum RecSubType { DAY, WEEKDAY }
    /// <summary>
    /// Months start at 1 so that a value equals DateTime.Month; for example, (int)Months.March is
    /// 3.
    /// </summary>
    public enum Months { January = 1, February, March, April, May, June, July, August, September, October, November, December }
    /// <summary>
    /// Numbered from Sunday = 0, the same order as System.DayOfWeek.
    /// </summary>
    public enum WeekDays { Sunday, Monday, Tuesday, Wednesday, Thursday, Friday, Saturday }
    /// <summary>
    /// Weeks start at First = 1, so Last takes the value 5.
    /// </summary>
    public enum Weeks { First = 1, Second, Third, Fourth, Last }

    /// <summary>
    /// Serializing an object this way needs every object it reaches to be serializable as well,
    /// which is why each class here carries the attribute.
    /// </summary>
    [Serializable]
    public class Folder
    {
        /// <summary>
        /// In Program's use, the levels are separated by backslashes, as in "Migrated\Inbox\Tasks".
        /// </summary>
        public string m_folderPath;
        public FolderType m_FolderType;
    }

    [Serializable]
    public class FolderID
    {
        public string m_strFolderID;
    }

    [Serializable]
    public class MailID
    {
        /// <summary>
        /// Each id holder creates its FolderID up front, so m_objFolderID is not null on a new
        /// object.
        /// </summary>
        public FolderID m_objFolderID = new FolderID();
        public string m_strMailID;
    }

    [Serializable]
    public class ContactID
    {
        public FolderID m_objFolderID = new FolderID();
        public string strContactID;
    }

    [Serializable]
    public class AppointmentID
    {
        public FolderID m_objFolderID = new FolderID();
        public string strCalendarID;
    }

    [Serializable]
    public class TaskID
    {
        public FolderID m_objFolderID = new FolderID();
        public string strTaskID;
    }

    [Serializable]
    public class DistListID
    {
        public FolderID m_objFolderID = new FolderID();
        public string strDistributionListID;
    }

    [Serializable]
    public class Attachment
    {
        public string FileName { get; set; }
        /// <summary>
        /// MailManipulator appends this exactly as it stands, so "report" with ".pdf" gives
        /// "report.pdf", but with "pdf" it gives "reportpdf".
        /// </summary>
        public string Extension { get; set; }
        /// <summary>
        /// The attachment's bytes. MailManipulator drops an attachment whose AsArray is null unless
        /// it is an embedded Mail.
        /// </summary>
        public byte[] AsArray { get; set; }
        public bool IsEmbeded { get; set; }
        /// <summary>
        /// The converters read this only when IsEmbeded is set, and nest it as a message only when
        /// it is a Mail.
        /// </summary>
        public GenericMessageItem EmbeddedMessage { get; set; }
        public bool AttachmentContactPhoto { get; set; }
    }

    /// <summary>
    /// The fields that every item read from a source mailbox carries.
    /// </summary>
    [Serializable]
    public abstract class GenericMessageItem
    {
        public string Subject { get; set; }
        public string FolderPath { get; set; }
        public string Body { get; set; }
        public string HTMLBody { get; set; }
        public string RTFBody { get; set; }
        public string Categories { get; set; }
        public int Importance { get; set; }
        public int Sensitivity { get; set; }
        /// <summary>
        /// Starts as an empty list, so code can loop over it without a null check unless a caller
        /// assigns null.
        /// </summary>
        public List<Attachment> Attachments { get; set; } = new List<Attachment>();
    }

    [Serializable]
    public class Mail : GenericMessageItem
    {
        public MailID m_objMail_ID = new MailID();
        /// <summary>
        /// Path of the mail's EML file on disk. Program points it at a temporary copy.
        /// </summary>
        public string m_strEMLFilePath;
        public string To { get; set; }
        public string CC { get; set; }
        public string BCC { get; set; }
        public string SenderName { get; set; }
        public string SenderEmailAddress { get; set; }
        public string SentOnBehalfOfEmailAddress { get; set; }
        public byte[] ByteArrHtmlBody { get; set; }
        public int InternetCodepage { get; set; }
        public bool UnRead { get; set; }
        public DateTime ReceivedDateTime { get; set; }
        /// <summary>
        /// Not nullable, so its default DateTime.MinValue is what MailManipulator treats as no sent
        /// date.
        /// </summary>
        public DateTime SentOn { get; set; }
        public int FlagStatus { get; set; }
        public DateTime FlagDueBy { get; set; }
        /// <summary>
        /// Only FlagStartBy is nullable; the other dates hold DateTime.MinValue when never set.
        /// </summary>
        public DateTime? FlagStartBy { get; set; }
    }

    [Serializable]
    public class ContactItem : GenericMessageItem
    {
        public ContactID Contact_ID { get; set; } = new ContactID();
        public string FirstName { get; set; }
        public string MiddleName { get; set; }
        public string LastName { get; set; }
        public string Suffix { get; set; }
        public string Title { get; set; }
        public string NickName { get; set; }
        public string FileAs { get; set; }
        public string CompanyName { get; set; }
        public string Companies { get; set; }
        public string Department { get; set; }
        public string JobTitle { get; set; }
        public string Profession { get; set; }
        public string ManagerName { get; set; }
        public string AssistantName { get; set; }
        public string OfficeLocation { get; set; }
        public string Spouse { get; set; }
        public string Children { get; set; }
        public string Hobby { get; set; }
        public string Location { get; set; }
        public string School { get; set; }
        public string IMAddress { get; set; }
        public string BusinessHomePage { get; set; }
        public string PersonalHomePage { get; set; }
        public DateTime Birthday { get; set; }
        public DateTime Anniversary { get; set; }
        public string Email1Address { get; set; }
        public string Email1DisplayName { get; set; }
        public string Email2Address { get; set; }
        public string Email2DisplayName { get; set; }
        public string Email3Address { get; set; }
        public string Email3DisplayName { get; set; }
        public string BusinessAddressStreet { get; set; }
        public string BusinessAddressCity { get; set; }
        public string BusinessAddressState { get; set; }
        public string BusinessAddressPostalCode { get; set; }
        public string BusinessAddressCountry { get; set; }
        public string HomeAddressStreet { get; set; }
        public string HomeAddressCity { get; set; }
        public string HomeAddressState { get; set; }
        public string HomeAddressPostalCode { get; set; }
        public string HomeAddressCountry { get; set; }
        public string OtherAddressStreet { get; set; }
        public string OtherAddressCity { get; set; }
        public string OtherAddressState { get; set; }
        public string OtherAddressPostalCode { get; set; }
        public string OtherAddressCountry { get; set; }
        public string AssistantTelephoneNumber { get; set; }
        public string BusinessFaxNumber { get; set; }
        public string BusinessTelephoneNumber { get; set; }
        public string Business2TelephoneNumber { get; set; }
        public string CallbackTelephoneNumber { get; set; }
        public string CarTelephoneNumber { get; set; }
        public string CompanyMainTelephoneNumber { get; set; }
        public string HomeFaxNumber { get; set; }
        public string HomeTelephoneNumber { get; set; }
        public string Home2TelephoneNumber { get; set; }
        public string ISDNNumber { get; set; }
        public string MobileTelephoneNumber { get; set; }
        public string OtherFaxNumber { get; set; }
        public string OtherTelephoneNumber { get; set; }
        public string PagerNumber { get; set; }
        public string PrimaryTelephoneNumber { get; set; }
        public string RadioTelephoneNumber { get; set; }
        public string TelexNumber { get; set; }
        public string TTYTDDTelephoneNumber { get; set; }
    }

    [Serializable]
    public class AppointmentItem : GenericMessageItem
    {
        public AppointmentID Appointment_ID { get; set; } = new AppointmentID();
        public string ICSPath { get; set; }
        public string Location { get; set; }
        public DateTime Start { get; set; }
        public DateTime End { get; set; }
        public string StartTimeZone { get; set; }
        public string EndTimeZone { get; set; }
        public bool AllDayEvent { get; set; }
        public int BusyStatus { get; set; }
        public int FlagStatus { get; set; }
        public bool ReminderSet { get; set; }
        public int ReminderMinutesBeforeStart { get; set; }
        public DateTime ReminderTime { get; set; }
        public bool ResponseRequested { get; set; }
        public string To { get; set; }
        public string CC { get; set; }
        public string BCC { get; set; }
        public string RequiredAttendees { get; set; }
        public string OptionalAttendees { get; set; }
        public string Resources { get; set; }
        public bool IsRecurring { get; set; }
        /// <summary>
        /// Set together with IsRecurring, as Program does for the weekly meeting. Tasks name the
        /// same kind of property ObjectRecurrence.
        /// </summary>
        public Recurrence RecurrenceObject { get; set; }
    }

    [Serializable]
    public class TaskItem : GenericMessageItem
    {
        public TaskID Task_ID { get; set; } = new TaskID();
        public DateTime CommonStart { get; set; }
        public DateTime StartDate { get; set; }
        public DateTime DueDate { get; set; }
        public DateTime DateCompleted { get; set; }
        public Status Status { get; set; }
        public int PercentComplete { get; set; }
        public int ActualWork { get; set; }
        public int TotalWork { get; set; }
        public string Mileage { get; set; }
        public string BillingInformation { get; set; }
        public string Companies { get; set; }
        public bool ReminderSet { get; set; }
        public int ReminderMinutesBeforeStart { get; set; }
        public DateTime ReminderTime { get; set; }
        public bool IsRecurring { get; set; }
        /// <summary>
        /// Named ObjectRecurrence here but RecurrenceObject on AppointmentItem, so code that
        /// handles both kinds must use each name.
        /// </summary>
        public Recurrence ObjectRecurrence { get; set; }
    }

    [Serializable]
    public class DistListEntry
    {
        public string Name { get; set; }
        public string EmailID { get; set; }
    }

    [Serializable]
    public class DistListItem : GenericMessageItem
    {
        public DistListID DistList_ID { get; set; } = new DistListID();
        public string DLName { get; set; }
        /// <summary>
        /// Starts empty, and Program adds DistListEntry objects to it directly.
        /// </summary>
        public List<DistListEntry> Members { get; set; } = new List<DistListEntry>();
    }

    /// <summary>
    /// The recurrence of an appointment or a task: its pattern, its range, and the settings of that pattern.
    /// </summary>
    [Serializable]
    public class Recurrence
    {
        /// <summary>
        /// The public field and the property share one value, so setting either one changes the
        /// other.
        /// </summary>
        public RecType m_RecurrencePattern;
        public RecType RecurrencePattern { get { return m_RecurrencePattern; } set { m_RecurrencePattern = value; } }
        public DateTime RecurrenceStartDate { get; set; }
        public DateTime RecurrenceEndDate { get; set; }
        /// <summary>
        /// All four pattern settings are created up front, so a caller fills the one matching
        /// RecurrencePattern in place, as Program does with WeeklyRecurrence. RecType.Period has no
        /// settings class here.
        /// </summary>
        public DailyRecurrence DailyRecurrence { get; set; } = new DailyRecurrence();
        public WeeklyRecurrence WeeklyRecurrence { get; set; } = new WeeklyRecurrence();
        public MonthlyRecurrence MonthlyRecurrence { get; set; } = new MonthlyRecurrence();
        public YearlyRecurrence YearlyRecurrence { get; set; } = new YearlyRecurrence();
    }

    /// <summary>
    /// How a recurrence ends: never, after a number of occurrences, or by the recurrence's end date.
    /// </summary>
    [Serializable]
    public class RecurrenceRange
    {
        /// <summary>
        /// Each pattern settings class inherits its own range, so the end of a weekly recurrence is
        /// set on WeeklyRecurrence. The three flags are separate booleans that nothing here keeps
        /// exclusive.
        /// </summary>
        public bool NoEndDate { get; set; }
        public bool EndAfter { get; set; }
        public bool EndBy { get; set; }
        /// <summary>
        /// Read together with EndAfter; Program sets 10 for ten meetings.
        /// </summary>
        public int Occurrence { get; set; }
    }

    [Serializable]
    public class DailyRecurrence : RecurrenceRange
    {
        public int Interval { get; set; }
    }

    [Serializable]
    public class WeeklyRecurrence : RecurrenceRange
    {
        /// <summary>
        /// Program's Interval of 1 with "Monday;Thursday" gives two meetings every week.
        /// </summary>
        public int Interval { get; set; }
        /// <summary>Days separated by ';', by name ("Monday") or number (Sunday = "0").</summary>
        public string WeekDays { get; set; }
    }

    [Serializable]
    public class MonthlyRecurrence : RecurrenceRange
    {
        public RecSubType RecSubType { get; set; }
        public int Interval { get; set; }
        /// <summary>
        /// The monthly settings hold DayOfMonth and Week_Day as strings and Week as an int.
        /// </summary>
        public string DayOfMonth { get; set; }
        public int Week { get; set; }
        public string Week_Day { get; set; }
    }

    [Serializable]
    public class YearlyRecurrence : RecurrenceRange
    {
        public RecSubType RecSubType { get; set; }
        /// <summary>
        /// The yearly settings hold the month as a Months value from 1 to 12, and the week and
        /// weekday as enums, unlike the monthly settings.
        /// </summary>
        public Months MonthOfYearEnum { get; set; }
        public string DayOfMonth { get; set; }
        public Weeks WeekEnum { get; set; }
        public WeekDays WeekDaysEnum { get; set; }
    }
}
