/*
 * Runs the writer from start to finish against one mailbox. It checks the arguments and puts a
 * token where sign-in would. It then authenticates through Office365Engine and creates a mail
 * folder from the given path, with contact, calendar and task folders beneath it. Each item goes
 * through Export, which hands it to the engine's addItem with the target folder's id and prints
 * the ItemInfo that comes back. One task is written to a file with SeriliazeFailedObject and read
 * back by DeSerializeObjects, whose event handler exports it again. Last, each folder's items are
 * listed, loaded whole before they are described.
 */
using System;
using System.IO;
using Microsoft.Exchange.WebServices.Data;
using TORTEZA.ADExchangeManager;
using TORTEZA.SysMessagingItems;
using TORTEZA.Writer;
using EwsFolder = Microsoft.Exchange.WebServices.Data.Folder;
using Recurrence = TORTEZA.SysMessagingItems.Recurrence;
using SysFolder = TORTEZA.SysMessagingItems.Folder;

namespace Office365EWSWriter.Example
{
    /// <summary>
    /// Does the part of the migration program that hosts this writer, and no more: signs in, creates the
    /// target folders, exports one item of each kind, keeps one and resumes it, and prints what landed.
    /// </summary>
    internal static class Program
    {
        private static int Main(string[] args)
        {
            // Four arguments are required and any extra ones are ignored. The exit codes are 2 for
            // wrong usage, 1 when the mailbox can't be reached, and 0 after the listing.
            if (args.Length < 4)
            {
                Console.Error.WriteLine(@"usage: Office365EWSWriter.Example <user id> <password> <target folder path, e.g. Migrated\Inbox> <mail.eml>");
                return 2;
            }
            string strUser = args[0], strPassword = args[1], strFolderPath = args[2], strEmlPath = args[3];

            // Sign-in is the host's work, not the writer's: it leaves the user's OAuth token in tokenMapping.
            // This example stands in for it with a token of its own.
            ADOperations.tokenMapping[strUser] = "example-token-" + strUser;

            // The engine works in the system temp folder, the same folder that the EML copy and
            // the kept file below go to.
            Office365Engine objEngine = new Office365Engine { m_strTempPath = Path.GetTempPath() };
            ExchangeService objService = objEngine.Authenticate(strUser, strPassword, ExchangeVersion.Exchange2013_SP1);
            // The path may hold several levels separated by backslashes, as in the usage text, and
            // NOTE marks it as a mail folder.
            SysFolder objMailPath = new SysFolder { m_folderPath = strFolderPath, m_FolderType = FolderType.NOTE };
            // A null service skips AddFolder, so a failed sign-in and a folder that could not be
            // made reach the same message and exit code 1.
            EwsFolder objMailFolder = objService == null ? null : objEngine.AddFolder(objMailPath, objService);
            if (objMailFolder == null)
            {
                Console.Error.WriteLine("Could not reach the mailbox of " + strUser + ".");
                return 1;
            }
            // This overload places each folder directly under the mail folder by its id, and names
            // the kind with a string that matches a FolderType name.
            EwsFolder objContacts = objEngine.AddFolder(objMailFolder.Id, "Contacts", "CONTACT", objService);
            EwsFolder objCalendar = objEngine.AddFolder(objMailFolder.Id, "Calendar", "APPOINTMENT", objService);
            EwsFolder objTasks = objEngine.AddFolder(objMailFolder.Id, "Tasks", "TASK", objService);

            // The writer deletes the EML file that it exported, so it gets a copy, as a reader's temporary file;
            // a reader also fills the mail's fields, here only its subject.
            string strTempEml = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".eml");
            // File.Copy throws if the EML file doesn't exist, before anything is exported.
            File.Copy(strEmlPath, strTempEml);
            // The subject is read from the original file, since the copy is handed to the writer.
            Export(objEngine, objService, objMailFolder.Id, new Mail { m_strEMLFilePath = strTempEml, FolderPath = strFolderPath, Subject = MimeKit.MimeMessage.Load(strEmlPath).Subject });

            Export(objEngine, objService, objContacts.Id, new ContactItem
            {
                Subject = "Ada Lovelace", FolderPath = strFolderPath + @"\Contacts", FirstName = "Ada", LastName = "Lovelace",
                Email1Address = "ada@example.org", MobileTelephoneNumber = "+44 20 7946 0000", BusinessAddressCity = "London",
                Birthday = new DateTime(1815, 12, 10)
            });

            // Tomorrow at 09:00 local time, so a meeting set up on a Tuesday runs Wednesday from
            // 09:00 to 10:00.
            DateTime dtStart = DateTime.Today.AddDays(1).AddHours(9);
            // Every week on Monday and Thursday, ending after 10 occurrences, which is five weeks
            // of two meetings. The range is set on WeeklyRecurrence, not on the Recurrence itself.
            Recurrence objWeekly = new Recurrence { RecurrencePattern = RecType.Weekly, RecurrenceStartDate = dtStart };
            objWeekly.WeeklyRecurrence.Interval = 1;
            objWeekly.WeeklyRecurrence.WeekDays = "Monday;Thursday";
            objWeekly.WeeklyRecurrence.Occurrence = 10;
            objWeekly.WeeklyRecurrence.EndAfter = true;
            Export(objEngine, objService, objCalendar.Id, new AppointmentItem
            {
                Subject = "Team meeting", FolderPath = strFolderPath + @"\Calendar", Start = dtStart, End = dtStart.AddHours(1),
                Location = "Room 1", To = "ada@example.org", IsRecurring = true, RecurrenceObject = objWeekly
            });

            Export(objEngine, objService, objTasks.Id, new TaskItem
            {
                Subject = "Send the minutes", FolderPath = strFolderPath + @"\Tasks", StartDate = DateTime.Today,
                DueDate = DateTime.Today.AddDays(2), Status = Status.InProgress, PercentComplete = 50
            });

            // The distribution list goes to the contacts folder, and its members are given as name
            // and address pairs.
            DistListItem objList = new DistListItem { Subject = "Team", DLName = "Team", FolderPath = strFolderPath + @"\Contacts" };
            objList.Members.Add(new DistListEntry { Name = "Ada Lovelace", EmailID = "ada@example.org" });
            objList.Members.Add(new DistListEntry { Name = "Charles Babbage", EmailID = "charles@example.org" });
            Export(objEngine, objService, objContacts.Id, objList);

            // An item that failed is kept on disk, and resumed later through the engine's event.
            string strKeptFile = Path.Combine(Path.GetTempPath(), "kept-" + Guid.NewGuid() + ".bin");
            SysFolder objTaskPath = new SysFolder { m_folderPath = strFolderPath + @"\Tasks", m_FolderType = FolderType.TASK };
            TaskItem objKept = new TaskItem { Subject = "Book the room", FolderPath = objTaskPath.m_folderPath, DueDate = DateTime.Today.AddDays(7) };
            // The kept task is written together with its folder description, so the resume can
            // rebuild the target folder from SysFolderObj.
            objEngine.SeriliazeFailedObject(strKeptFile, new SerializeParams { GenericMessageItem = objKept, SysFolderObj = objTaskPath });
            // The handler is attached before DeSerializeObjects is called, since resuming goes
            // through this event. It gets a target folder from AddFolder with the kept description
            // and exports the kept item there.
            objEngine.eve_ExportDeserialisedObj += objParams =>
                Export(objEngine, objService, objEngine.AddFolder(objParams.SysFolderObj, objService).Id, objParams.GenericMessageItem);
            Console.WriteLine("resumed the kept items: " + objEngine.DeSerializeObjects(strKeptFile));

            // Only the four folders made above are listed, each with at most 100 items because of
            // the ItemView size.
            foreach (EwsFolder objFolder in new[] { objMailFolder, objContacts, objCalendar, objTasks })
            {
                Console.WriteLine(objFolder.DisplayName + " (" + objFolder.FolderClass + "):");
                foreach (Item objItem in objService.FindItems(objFolder.Id, new ItemView(100)).Items)
                {
                    // A find returns neither a group's members nor a recurrence: the item is loaded whole first.
                    objItem.Load();
                    Console.WriteLine("  " + objItem.GetType().Name + ": " + Describe(objItem));
                }
            }
            return 0;
        }

        /// <summary>
        /// addItem fills objInfo through ref, so the line is printed from it even when the export
        /// fails. The word FAILED is padded to the width of "exported " so the columns line up.
        /// </summary>
        private static void Export(Office365Engine p_objEngine, ExchangeService p_objService, FolderId p_objFolderId, GenericMessageItem p_objItem)
        {
            ItemInfo objInfo = new ItemInfo();
            bool bExported = p_objEngine.addItem(p_objFolderId, p_objItem, ref objInfo, p_objService);
            Console.WriteLine((bExported ? "exported " : "FAILED   ") + objInfo.Type + " \"" + objInfo.Subject + "\" to " + objInfo.FolderPath + " (" + objInfo.ExportedEntryID + ")");
        }

        /// <summary>
        /// Contacts, groups and appointments get their own text, and mails, tasks and any other
        /// item fall back to the subject. A loaded appointment counts as recurring when its
        /// Recurrence is not null.
        /// </summary>
        private static string Describe(Item p_objItem)
        {
            if (p_objItem is Contact objContact)
                return objContact.GivenName + " " + objContact.Surname;
            if (p_objItem is ContactGroup objGroup)
                return objGroup.DisplayName + ", " + objGroup.Members.Count + " members";
            if (p_objItem is Appointment objAppointment)
                return p_objItem.Subject + ", " + objAppointment.Start + (objAppointment.Recurrence != null ? ", recurring" : "");
            return p_objItem.Subject;
        }
    }
}
