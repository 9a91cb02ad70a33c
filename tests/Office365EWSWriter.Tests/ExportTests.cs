/*
 * Exports one item per test through Office365Engine.addItem into a fresh mailbox, then reads back
 * the single item that landed and checks how each source field was mapped. The constructor makes
 * four folders of different classes, and Export ties the steps together: it requires addItem to
 * succeed and the target folder to hold exactly one item of the expected EWS type, and it returns
 * the ItemInfo the engine filled in. Mail tests cover saving from an EML file, falling back to
 * fields when the MIME is refused, HTML charsets, RTF bodies and attachments. The rest cover
 * contacts, appointments and tasks with their recurrences, and contact groups.
 */
using System;
using System.IO;
using System.Linq;
using System.Text;
using Microsoft.Exchange.WebServices.Data;
using TORTEZA.SysMessagingItems;
using TORTEZA.Writer;
using Xunit;
using Attachment = TORTEZA.SysMessagingItems.Attachment;
using Recurrence = Microsoft.Exchange.WebServices.Data.Recurrence;
using SysRecurrence = TORTEZA.SysMessagingItems.Recurrence;

namespace Office365EWSWriter.Tests
{
    /// <summary>
    /// Exports each kind of item with addItem into a new user's mailbox, and reads back what landed.
    /// </summary>
    public class ExportTests
    {
        /// <summary>
        /// Each test gets a new instance, so every test has its own user, and the four folders
        /// start empty.
        /// </summary>
        private readonly Office365Engine m_objEngine = TestMailbox.NewEngine();
        private readonly ExchangeService m_objService;
        private readonly FolderId m_objMailFolder, m_objContactsFolder, m_objCalendarFolder, m_objTasksFolder;

        public ExportTests()
        {
            m_objService = TestMailbox.SignIn(m_objEngine);
            // The class argument passed to AddFolder decides each folder's EWS class: mail,
            // contacts, calendar or tasks.
            m_objMailFolder = m_objEngine.AddFolder("Migrated", "NOTE", m_objService).Id;
            m_objContactsFolder = m_objEngine.AddFolder("People", "CONTACT", m_objService).Id;
            m_objCalendarFolder = m_objEngine.AddFolder("Meetings", "APPOINTMENT", m_objService).Id;
            m_objTasksFolder = m_objEngine.AddFolder("To do", "TASK", m_objService).Id;
        }

        /// <summary>
        /// The ItemInfo starts new and goes in by ref so the engine can fill it; Assert.Single
        /// fails on leftover or duplicate items, and Assert.IsType demands exactly type T.
        /// </summary>
        private T Export<T>(FolderId p_objFolder, GenericMessageItem p_objItem, out ItemInfo p_objInfo) where T : Item
        {
            p_objInfo = new ItemInfo();
            Assert.True(m_objEngine.addItem(p_objFolder, p_objItem, ref p_objInfo, m_objService));
            return Assert.IsType<T>(Assert.Single(TestMailbox.ItemsIn(m_objService, p_objFolder)));
        }

        private static string WriteEml(string p_strContent)
        {
            // A GUID file name in the temp folder keeps tests from sharing an EML file; the mail
            // tests expect the engine to delete it after export.
            string strPath = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".eml");
            File.WriteAllText(strPath, p_strContent);
            return strPath;
        }

        [Fact]
        public void Mail_FromEmlFile_IsSavedAsMimeWithTheRecipientsOfTheMail()
        {
            // The EML headers name other recipients than the Mail fields do, so the checks below
            // show which source the saved recipients come from.
            string strEml = WriteEml("From: eve@contoso.test\r\nTo: old@contoso.test\r\nCc: oldcc@contoso.test\r\nSubject: Quarterly report\r\n\r\nNumbers.\r\n");
            // The bytes are read before export, because the engine is expected to remove the file.
            byte[] arrMime = File.ReadAllBytes(strEml);
            Mail objMail = new Mail { m_strEMLFilePath = strEml, Subject = "Quarterly report", FolderPath = @"Migrated\Inbox", To = "ann@contoso.test;bob@contoso.test", CC = "cy@contoso.test", Body = "Numbers." };
            // The folder id and mail id set here feed ExportedEntryID.
            objMail.m_objMail_ID.m_objFolderID.m_strFolderID = "F1";
            objMail.m_objMail_ID.m_strMailID = "M1";

            EmailMessage objSaved = Export<EmailMessage>(m_objMailFolder, objMail, out ItemInfo objInfo);

            Assert.False(File.Exists(strEml));
            // The MIME must be kept byte for byte, yet To and CC come from the Mail fields, split
            // on semicolons, and not from the EML headers.
            Assert.Equal(arrMime, objSaved.MimeContent.Content);
            Assert.Equal(new[] { "ann@contoso.test", "bob@contoso.test" }, objSaved.ToRecipients.Select(a => a.Address));
            Assert.Equal(new[] { "cy@contoso.test" }, objSaved.CcRecipients.Select(a => a.Address));
            Assert.Equal(BodyType.Text, objSaved.Body.BodyType);
            Assert.Equal(ItemType.Mail, objInfo.Type);
            Assert.Equal("Quarterly report", objInfo.Subject);
            Assert.Equal(@"Migrated\Inbox", objInfo.FolderPath);
            // ExportedEntryID joins the folder id and the mail id with an underscore: F1 and M1
            // give F1_M1.
            Assert.Equal("F1_M1", objInfo.ExportedEntryID);
        }

        [Fact]
        public void Mail_WhoseMimeIsRefused_IsSavedAgainFromItsFields()
        {
            // Text without any MIME headers is expected to be refused, so the engine has to save
            // the item again from Subject, Body and To.
            string strEml = WriteEml("this is not a MIME message");
            Mail objMail = new Mail { m_strEMLFilePath = strEml, Subject = "Retried", To = "ann@contoso.test", Body = "Plain body" };

            EmailMessage objSaved = Export<EmailMessage>(m_objMailFolder, objMail, out ItemInfo objInfo);

            // The EML file is deleted on the fallback path too, and the saved item carries no MIME
            // content.
            Assert.False(File.Exists(strEml));
            Assert.Null(objSaved.MimeContent);
            Assert.Equal("Retried", objSaved.Subject);
            Assert.Equal("Plain body", objSaved.Body.Text);
            Assert.Equal(BodyType.Text, objSaved.Body.BodyType);
            Assert.Equal("ann@contoso.test", Assert.Single(objSaved.ToRecipients).Address);
        }

        [Fact]
        public void Mail_FromFields_TakesTheHtmlInTheCharsetItNamesAndTheMailsProperties()
        {
            // The HTML is encoded in code page 1251 and names windows-1251 in its meta tag, so the
            // Cyrillic text survives only if the engine decodes with the charset the tag names.
            string strHtml = "<html><head><meta http-equiv=\"Content-Type\" content=\"text/html; charset=windows-1251\"></head><body>Привет</body></html>";
            DateTime dtReceived = new DateTime(2019, 8, 5, 10, 0, 0, DateTimeKind.Utc);
            Mail objMail = new Mail
            {
                Subject = "Fields", To = "ann@contoso.test,bob@contoso.test", CC = "cy@contoso.test", BCC = "di@contoso.test",
                SenderName = "Eve", SenderEmailAddress = "eve@contoso.test", SentOnBehalfOfEmailAddress = "boss@contoso.test", ByteArrHtmlBody = Encoding.GetEncoding(1251).GetBytes(strHtml),
                Categories = "Red; Blue;Bad<Name", Importance = 2, Sensitivity = 2, UnRead = false, ReceivedDateTime = dtReceived,
                FlagStatus = 2, FlagDueBy = new DateTime(2019, 8, 9)
            };

            EmailMessage objSaved = Export<EmailMessage>(m_objMailFolder, objMail, out ItemInfo objInfo);

            Assert.Contains("<body>Привет</body>", objSaved.Body.Text);
            Assert.Equal(BodyType.HTML, objSaved.Body.BodyType);
            Assert.Equal(new[] { "ann@contoso.test", "bob@contoso.test" }, objSaved.ToRecipients.Select(a => a.Address));
            Assert.Equal("cy@contoso.test", Assert.Single(objSaved.CcRecipients).Address);
            Assert.Equal("di@contoso.test", Assert.Single(objSaved.BccRecipients).Address);
            // SenderEmailAddress becomes Sender, while From pairs SenderName with the on-behalf-of
            // address.
            Assert.Equal("eve@contoso.test", objSaved.Sender.Address);
            Assert.Equal("Eve", objSaved.From.Name);
            Assert.Equal("boss@contoso.test", objSaved.From.Address);
            // The categories string is split on semicolons with spaces trimmed, and the entry
            // containing '<' is dropped, which leaves Red and Blue.
            Assert.Equal(new[] { "Red", "Blue" }, objSaved.Categories);
            // The numeric value 2 must map to High importance and, for sensitivity, to Private.
            Assert.Equal(Importance.High, objSaved.Importance);
            Assert.Equal(Sensitivity.Private, objSaved.Sensitivity);
            // UnRead set to false has to come out as a read message.
            Assert.True(objSaved.IsRead);
            // FlagStatus 2 must become Flagged, and the due date is carried over unchanged.
            Assert.Equal(ItemFlagStatus.Flagged, objSaved.Flag.FlagStatus);
            Assert.Equal(new DateTime(2019, 8, 9), objSaved.Flag.DueDate);
            // The received time must be stored as an extended property under the tag shown,
            // written in UTC with a trailing Z.
            Assert.Contains(objSaved.ExtendedProperties, p => p.PropertyDefinition.Tag == 0x0E06 && (string)p.Value == "2019-08-05T10:00:00Z");
        }

        [Fact]
        public void Mail_FromFields_TakesTheCharsetOfAMetaTagWithMoreAttributesAndASlash()
        {
            // The charset appears as a charset attribute followed by another attribute and a
            // self-closing slash; the umlauts survive only if it is still found.
            string strHtml = "<html><head><meta charset=\"utf-8\" name=\"x\" /></head><body>Grüße</body></html>";
            Mail objMail = new Mail { Subject = "Charset", ByteArrHtmlBody = Encoding.UTF8.GetBytes(strHtml) };

            EmailMessage objSaved = Export<EmailMessage>(m_objMailFolder, objMail, out ItemInfo objInfo);

            Assert.Contains("<body>Grüße</body>", objSaved.Body.Text);
        }

        [Fact]
        public void Mail_WithRtfBody_IsSavedWithItsHtml()
        {
            Mail objMail = new Mail { Subject = "Rich", RTFBody = @"{\rtf1\ansi\deff0{\fonttbl{\f0 Arial;}}\f0 Hello {\b bold} world.\par}" };

            EmailMessage objSaved = Export<EmailMessage>(m_objMailFolder, objMail, out ItemInfo objInfo);

            // The RTF must be turned into HTML: the word bold remains, a closing tag appears, and
            // no raw RTF header is left in the body.
            Assert.Contains("bold", objSaved.Body.Text);
            Assert.Contains("</", objSaved.Body.Text);
            Assert.DoesNotContain(@"\rtf1", objSaved.Body.Text);
        }

        [Fact]
        public void Mail_WithAttachments_CarriesTheFileAndTheEmbeddedMailsAsEmlAndMsg()
        {
            byte[] arrReport = { 1, 2, 3, 4 };
            Mail objMail = new Mail { Subject = "With attachments", Body = "See attached." };
            // FileName and Extension are joined into the saved name report.pdf, and the bytes must
            // arrive unchanged.
            objMail.Attachments.Add(new Attachment { FileName = "report", Extension = ".pdf", AsArray = arrReport });
            // An embedded mail with the .eml extension must be saved as MIME that MimeKit can
            // load, with its subject and recipient intact.
            objMail.Attachments.Add(new Attachment { FileName = "note", Extension = ".eml", IsEmbeded = true, EmbeddedMessage = new Mail { Subject = "Inner eml", To = "ann@contoso.test", SenderEmailAddress = "eve@contoso.test", Body = "inner" } });
            // This one has no Extension and its name already ends in .msg; it must be saved as a
            // msg binary instead of MIME.
            objMail.Attachments.Add(new Attachment { FileName = "memo.msg", IsEmbeded = true, EmbeddedMessage = new Mail { Subject = "Inner msg", To = "ann@contoso.test", SenderEmailAddress = "eve@contoso.test", Body = "inner" } });

            EmailMessage objSaved = Export<EmailMessage>(m_objMailFolder, objMail, out ItemInfo objInfo);

            // The attachments must keep the order in which they were added.
            Assert.Equal(new[] { "report.pdf", "note.eml", "memo.msg" }, objSaved.Attachments.Select(a => a.Name));
            Assert.Equal(arrReport, objSaved.Attachments[0].Content);
            MimeKit.MimeMessage objEml = MimeKit.MimeMessage.Load(new MemoryStream(objSaved.Attachments[1].Content));
            Assert.Equal("Inner eml", objEml.Subject);
            Assert.Equal("ann@contoso.test", objEml.To.Mailboxes.Single().Address);
            byte[] arrMsg = objSaved.Attachments[2].Content;
            // The first eight bytes must equal the fixed header listed, and the subject must
            // appear when the bytes are read as UTF-16.
            Assert.Equal(new byte[] { 0xD0, 0xCF, 0x11, 0xE0, 0xA1, 0xB1, 0x1A, 0xE1 }, arrMsg.Take(8));
            Assert.Contains("Inner msg", Encoding.Unicode.GetString(arrMsg));
        }

        [Fact]
        public void Contact_IsSavedWithItsNamesAddressesPhonesAndBirthday()
        {
            ContactItem objContact = new ContactItem
            {
                Subject = "Ada Lovelace", FolderPath = @"Migrated\Contacts", FirstName = "Ada", MiddleName = "King", LastName = "Lovelace",
                Email1Address = "ada@example.org", Email1DisplayName = "Ada", Email2Address = "ada@home.example.org",
                MobileTelephoneNumber = "+44 20 1", BusinessTelephoneNumber = "+44 20 2",
                BusinessAddressStreet = "1 Main St", BusinessAddressCity = "London", HomeAddressCity = "Marylebone",
                Birthday = new DateTime(1815, 12, 10, 12, 0, 0), CompanyName = "Engines Ltd", JobTitle = "Analyst"
            };
            objContact.Contact_ID.m_objFolderID.m_strFolderID = "F2";
            objContact.Contact_ID.strContactID = "C1";

            Contact objSaved = Export<Contact>(m_objContactsFolder, objContact, out ItemInfo objInfo);

            // The three name parts map to given name, middle name and surname.
            Assert.Equal(new[] { "Ada", "King", "Lovelace" }, new[] { objSaved.GivenName, objSaved.MiddleName, objSaved.Surname });
            Assert.Equal("ada@example.org", objSaved.EmailAddresses[EmailAddressKey.EmailAddress1].Address);
            Assert.Equal("Ada", objSaved.EmailAddresses[EmailAddressKey.EmailAddress1].Name);
            Assert.Equal("ada@home.example.org", objSaved.EmailAddresses[EmailAddressKey.EmailAddress2].Address);
            // No third address was set, so no EmailAddress3 entry may exist at all.
            Assert.False(objSaved.EmailAddresses.ContainsKey(EmailAddressKey.EmailAddress3));
            Assert.Equal("+44 20 1", objSaved.PhoneNumbers[PhoneNumberKey.MobilePhone]);
            Assert.Equal("+44 20 2", objSaved.PhoneNumbers[PhoneNumberKey.BusinessPhone]);
            // Business street and city must share one Business address entry, and the home city
            // goes into a separate Home entry.
            Assert.Equal("1 Main St", objSaved.PhysicalAddresses[PhysicalAddressKey.Business].Street);
            Assert.Equal("London", objSaved.PhysicalAddresses[PhysicalAddressKey.Business].City);
            Assert.Equal("Marylebone", objSaved.PhysicalAddresses[PhysicalAddressKey.Home].City);
            // Only the date part is compared, so a shift in time of day on save does not fail the
            // test.
            Assert.Equal(new DateTime(1815, 12, 10), objSaved.Birthday.Value.Date);
            Assert.Equal("Engines Ltd", objSaved.CompanyName);
            Assert.Equal(ItemType.Contact, objInfo.Type);
            Assert.Equal(@"Migrated\Contacts", objInfo.FolderPath);
            // F2 and C1 give F2_C1, joined the same way as for mail.
            Assert.Equal("F2_C1", objInfo.ExportedEntryID);
        }

        [Fact]
        public void Appointment_WithWeeklyRecurrence_IsSavedWithItsDaysAndItsEnd()
        {
            DateTime dtStart = new DateTime(2027, 1, 4, 9, 0, 0);
            SysRecurrence objRecurrence = new SysRecurrence { RecurrencePattern = RecType.Weekly, RecurrenceStartDate = dtStart, RecurrenceEndDate = new DateTime(2027, 3, 29) };
            objRecurrence.WeeklyRecurrence.Interval = 2;
            // Week days may be given by name or by number: Monday stays Monday, and 3 must become
            // Wednesday.
            objRecurrence.WeeklyRecurrence.WeekDays = "Monday;3";
            // EndBy means the pattern stops at RecurrenceEndDate rather than after a count, so the
            // saved pattern has an end date and no occurrence count.
            objRecurrence.WeeklyRecurrence.EndBy = true;
            AppointmentItem objAppointment = new AppointmentItem
            {
                Subject = "Standup", FolderPath = @"Migrated\Calendar", Start = dtStart, End = dtStart.AddMinutes(30), Location = "Room 1",
                To = "ann@contoso.test; bob@contoso.test", CC = "cy@contoso.test", ReminderSet = true, ReminderMinutesBeforeStart = 15,
                Body = "Agenda", IsRecurring = true, RecurrenceObject = objRecurrence
            };

            Appointment objSaved = Export<Appointment>(m_objCalendarFolder, objAppointment, out ItemInfo objInfo);

            Recurrence.WeeklyPattern objPattern = Assert.IsType<Recurrence.WeeklyPattern>(objSaved.Recurrence);
            // Interval 2 means every other week.
            Assert.Equal(2, objPattern.Interval);
            Assert.Equal(new[] { DayOfTheWeek.Monday, DayOfTheWeek.Wednesday }, objPattern.DaysOfTheWeek.ToArray());
            Assert.Equal(new DateTime(2027, 3, 29), objPattern.EndDate);
            Assert.Null(objPattern.NumberOfOccurrences);
            Assert.Equal(dtStart, objSaved.Start);
            Assert.Equal(new[] { "ann@contoso.test", "bob@contoso.test" }, objSaved.RequiredAttendees.Select(a => a.Address));
            Assert.Equal("cy@contoso.test", Assert.Single(objSaved.OptionalAttendees).Address);
            Assert.True(objSaved.IsReminderSet);
            Assert.Equal(15, objSaved.ReminderMinutesBeforeStart);
            Assert.Equal(BodyType.Text, objSaved.Body.BodyType);
            Assert.Equal(ItemType.Appointment, objInfo.Type);
            Assert.Equal("Standup", objInfo.Subject);
        }

        [Fact]
        public void Appointment_WithYearlyRecurrenceOnAWeekday_NeverEnds()
        {
            SysRecurrence objRecurrence = new SysRecurrence { RecurrencePattern = RecType.Yearly, RecurrenceStartDate = new DateTime(2027, 3, 30) };
            // The WEEKDAY subtype selects a relative yearly pattern, a weekday in a given week of
            // a month (here the last Tuesday of March), rather than a fixed date.
            objRecurrence.YearlyRecurrence.RecSubType = RecSubType.WEEKDAY;
            objRecurrence.YearlyRecurrence.MonthOfYearEnum = Months.March;
            objRecurrence.YearlyRecurrence.WeekDaysEnum = WeekDays.Tuesday;
            objRecurrence.YearlyRecurrence.WeekEnum = Weeks.Last;
            // NoEndDate must leave both the end date and the occurrence count unset.
            objRecurrence.YearlyRecurrence.NoEndDate = true;
            AppointmentItem objAppointment = new AppointmentItem { Subject = "Review", Start = new DateTime(2027, 3, 30, 14, 0, 0), End = new DateTime(2027, 3, 30, 15, 0, 0), IsRecurring = true, RecurrenceObject = objRecurrence };

            Appointment objSaved = Export<Appointment>(m_objCalendarFolder, objAppointment, out ItemInfo objInfo);

            Recurrence.RelativeYearlyPattern objPattern = Assert.IsType<Recurrence.RelativeYearlyPattern>(objSaved.Recurrence);
            Assert.Equal(Month.March, objPattern.Month);
            Assert.Equal(DayOfTheWeek.Tuesday, objPattern.DayOfTheWeek);
            Assert.Equal(DayOfTheWeekIndex.Last, objPattern.DayOfTheWeekIndex);
            Assert.Null(objPattern.EndDate);
            Assert.Null(objPattern.NumberOfOccurrences);
        }

        [Fact]
        public void Appointment_AllDay_RunsFromTheStartOfItsFirstDayToTheStartOfItsLast()
        {
            // The start is mid-morning and the end is early the next day; both must be cut back to
            // midnight of their own day, so the event ends at the start of its second day, not a
            // day later.
            AppointmentItem objAppointment = new AppointmentItem { Subject = "Holiday", Start = new DateTime(2027, 2, 1, 10, 30, 0), End = new DateTime(2027, 2, 2, 8, 0, 0), AllDayEvent = true };

            Appointment objSaved = Export<Appointment>(m_objCalendarFolder, objAppointment, out ItemInfo objInfo);

            Assert.True(objSaved.IsAllDayEvent);
            Assert.Equal(new DateTime(2027, 2, 1), objSaved.Start);
            Assert.Equal(new DateTime(2027, 2, 2), objSaved.End);
        }

        [Fact]
        public void Appointment_SentToAMailFolder_LandsThereByWayOfTheCalendar()
        {
            AppointmentItem objAppointment = new AppointmentItem { Subject = "Lunch", Start = new DateTime(2027, 2, 3, 12, 0, 0), End = new DateTime(2027, 2, 3, 13, 0, 0) };

            // The target is the mail folder, and Export requires the appointment to be found
            // there.
            Appointment objSaved = Export<Appointment>(m_objMailFolder, objAppointment, out ItemInfo objInfo);

            Assert.Equal("Lunch", objSaved.Subject);
            // The default calendar must be empty afterwards, so no copy is left behind.
            Assert.Empty(TestMailbox.ItemsIn(m_objService, WellKnownFolderName.Calendar));
        }

        [Fact]
        public void Task_WithCompletionDateAndMonthlyRecurrence_IsSavedWithBoth()
        {
            SysRecurrence objRecurrence = new SysRecurrence { RecurrencePattern = RecType.Monthly, RecurrenceStartDate = new DateTime(2027, 1, 15) };
            // With the DAY subtype, DayOfMonth is a string, and "15" must become day 15 of each
            // month.
            objRecurrence.MonthlyRecurrence.RecSubType = RecSubType.DAY;
            objRecurrence.MonthlyRecurrence.Interval = 1;
            objRecurrence.MonthlyRecurrence.DayOfMonth = "15";
            // EndAfter with Occurrence 6 ends the pattern after six occurrences, with no end date.
            objRecurrence.MonthlyRecurrence.EndAfter = true;
            objRecurrence.MonthlyRecurrence.Occurrence = 6;
            TaskItem objTask = new TaskItem
            {
                Subject = "Pay rent", FolderPath = @"Migrated\Tasks", StartDate = new DateTime(2027, 1, 10), DueDate = new DateTime(2027, 1, 15),
                DateCompleted = new DateTime(2027, 1, 14), Status = Status.Completed, PercentComplete = 100, IsRecurring = true, ObjectRecurrence = objRecurrence
            };

            Task objSaved = Export<Task>(m_objTasksFolder, objTask, out ItemInfo objInfo);

            Assert.Equal(new DateTime(2027, 1, 14), objSaved.CompleteDate);
            Assert.Equal(TaskStatus.Completed, objSaved.Status);
            Assert.Equal(new DateTime(2027, 1, 15), objSaved.DueDate);
            Recurrence.MonthlyPattern objPattern = Assert.IsType<Recurrence.MonthlyPattern>(objSaved.Recurrence);
            Assert.Equal(15, objPattern.DayOfMonth);
            Assert.Equal(6, objPattern.NumberOfOccurrences);
            Assert.Equal(ItemType.Task, objInfo.Type);
            Assert.Equal(@"Migrated\Tasks", objInfo.FolderPath);
        }

        [Fact]
        public void Task_SentToAMailFolder_LandsThereByWayOfTheTasks()
        {
            // Only a subject and a completion date are set, and the completion date must still be
            // saved when no Status is given.
            TaskItem objTask = new TaskItem { Subject = "Call back", DateCompleted = new DateTime(2027, 1, 20) };

            Task objSaved = Export<Task>(m_objMailFolder, objTask, out ItemInfo objInfo);

            Assert.Equal(new DateTime(2027, 1, 20), objSaved.CompleteDate);
            // The default Tasks folder must be empty afterwards, so no copy is left behind.
            Assert.Empty(TestMailbox.ItemsIn(m_objService, WellKnownFolderName.Tasks));
        }

        [Fact]
        public void DistList_IsSavedAsAContactGroupWithItsMembersAndItsNameAsTheSubject()
        {
            DistListItem objList = new DistListItem { Subject = "Team", DLName = "Team", FolderPath = @"Migrated\Contacts", Categories = "Work,Friends" };
            objList.Members.Add(new DistListEntry { Name = "Ann", EmailID = "ann@contoso.test" });
            objList.Members.Add(new DistListEntry { Name = "Bob", EmailID = "bob@contoso.test" });
            // A member without an EmailID is expected to be left out, so only two members are
            // saved.
            objList.Members.Add(new DistListEntry { Name = "No address" });

            ContactGroup objSaved = Export<ContactGroup>(m_objContactsFolder, objList, out ItemInfo objInfo);

            Assert.Equal("Team", objSaved.DisplayName);
            Assert.Equal(new[] { "Ann", "Bob" }, objSaved.Members.Select(m => m.AddressInformation.Name));
            Assert.Equal(new[] { "ann@contoso.test", "bob@contoso.test" }, objSaved.Members.Select(m => m.AddressInformation.Address));
            // Categories are comma separated here and must split into Work and Friends.
            Assert.Equal(new[] { "Work", "Friends" }, objSaved.Categories);
            Assert.Equal(ItemType.DistList, objInfo.Type);
            Assert.Equal("Team", objInfo.Subject);
        }
    }
}
