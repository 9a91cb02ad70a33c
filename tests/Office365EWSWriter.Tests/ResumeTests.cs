/*
 * Writes items that failed to export into a temporary file through SeriliazeFailedObject and reads
 * them back with DeSerializeObjects, which hands each kept SerializeParams to the
 * eve_ExportDeserialisedObj event. The constructor subscribes to that event, so every resumed
 * entry lands in a list in the order it is raised. The tests then check that list and whether the
 * kept file remains.
 */
using System;
using System.Collections.Generic;
using System.IO;
using TORTEZA.SysMessagingItems;
using Xunit;
using Attachment = TORTEZA.SysMessagingItems.Attachment;

namespace Office365EWSWriter.Tests
{
    /// <summary>
    /// Keeps failed items with SeriliazeFailedObject and resumes them with DeSerializeObjects.
    /// </summary>
    public class ResumeTests
    {
        private readonly Office365Engine m_objEngine = TestMailbox.NewEngine();
        /// <summary>
        /// A GUID in the name gives each test its own kept file.
        /// </summary>
        private readonly string m_strKeptFile = Path.Combine(Path.GetTempPath(), "kept-" + Guid.NewGuid() + ".bin");
        private readonly List<SerializeParams> m_arrResumed = new List<SerializeParams>();

        public ResumeTests()
        {
            // Each raised entry is appended, so the list's order is the order in which
            // DeSerializeObjects raised them.
            m_objEngine.eve_ExportDeserialisedObj += objParams => m_arrResumed.Add(objParams);
        }

        /// <summary>
        /// A message type the engine does not expect; it is marked Serializable so that it can be
        /// written, which lets the test check that reading refuses it.
        /// </summary>
        [Serializable]
        private class ForeignItem : GenericMessageItem
        {
        }

        [Fact]
        public void DeSerializeObjects_BringsBackEachKeptItemWholeAndRemovesTheFile()
        {
            Mail objMail = new Mail { Subject = "Kept mail", To = "ann@contoso.test", FlagStartBy = new DateTime(2027, 1, 2) };
            objMail.Attachments.Add(new Attachment { FileName = "report.pdf", AsArray = new byte[] { 1, 2, 3 } });
            Recurrence objRecurrence = new Recurrence { RecurrencePattern = RecType.Weekly, RecurrenceStartDate = new DateTime(2027, 1, 4) };
            objRecurrence.WeeklyRecurrence.WeekDays = "Monday;Wednesday";
            AppointmentItem objAppointment = new AppointmentItem { Subject = "Kept meeting", IsRecurring = true, RecurrenceObject = objRecurrence };
            Folder objFolder = new Folder { m_folderPath = @"Migrated\Inbox", m_FolderType = FolderType.NOTE };

            // Both calls write to the same file, and reading must return the two entries in the
            // order they were written.
            Assert.True(m_objEngine.SeriliazeFailedObject(m_strKeptFile, new SerializeParams { GenericMessageItem = objMail, SysFolderObj = objFolder, TempEmlBytes = new byte[] { 7, 8 } }));
            Assert.True(m_objEngine.SeriliazeFailedObject(m_strKeptFile, new SerializeParams { GenericMessageItem = objAppointment, SysFolderObj = objFolder }));
            Assert.True(m_objEngine.DeSerializeObjects(m_strKeptFile));

            Assert.Equal(2, m_arrResumed.Count);
            Mail objResumedMail = Assert.IsType<Mail>(m_arrResumed[0].GenericMessageItem);
            Assert.Equal("Kept mail", objResumedMail.Subject);
            // Fields such as FlagStartBy, attachment bytes, the folder path and TempEmlBytes must
            // all survive the round trip.
            Assert.Equal(new DateTime(2027, 1, 2), objResumedMail.FlagStartBy);
            Assert.Equal(new byte[] { 1, 2, 3 }, Assert.Single(objResumedMail.Attachments).AsArray);
            Assert.Equal(@"Migrated\Inbox", m_arrResumed[0].SysFolderObj.m_folderPath);
            Assert.Equal(new byte[] { 7, 8 }, m_arrResumed[0].TempEmlBytes);
            AppointmentItem objResumedAppointment = Assert.IsType<AppointmentItem>(m_arrResumed[1].GenericMessageItem);
            Assert.Equal(RecType.Weekly, objResumedAppointment.RecurrenceObject.m_RecurrencePattern);
            Assert.Equal("Monday;Wednesday", objResumedAppointment.RecurrenceObject.WeeklyRecurrence.WeekDays);
            // After a full, successful read the kept file is removed.
            Assert.False(File.Exists(m_strKeptFile));
        }

        [Fact]
        public void DeSerializeObjects_AfterStopExportProcess_BringsBackNothingAndKeepsTheFile()
        {
            m_objEngine.SeriliazeFailedObject(m_strKeptFile, new SerializeParams { GenericMessageItem = new Mail { Subject = "Kept" } });

            // Stopping before reading must make DeSerializeObjects raise no event and leave the
            // file in place for a later run.
            m_objEngine.StopExportProcess();
            m_objEngine.DeSerializeObjects(m_strKeptFile);

            Assert.Empty(m_arrResumed);
            Assert.True(File.Exists(m_strKeptFile));
        }

        [Fact]
        public void DeSerializeObjects_RefusesAFileThatHoldsAnotherTypeAndKeepsIt()
        {
            m_objEngine.SeriliazeFailedObject(m_strKeptFile, new SerializeParams { GenericMessageItem = new ForeignItem { Subject = "Smuggled" } });

            // When the file holds a type outside those expected, reading must return false, raise
            // nothing and keep the file.
            Assert.False(m_objEngine.DeSerializeObjects(m_strKeptFile));
            Assert.Empty(m_arrResumed);
            Assert.True(File.Exists(m_strKeptFile));
        }
    }
}
