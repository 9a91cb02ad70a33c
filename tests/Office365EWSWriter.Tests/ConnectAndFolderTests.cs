/*
 * Tests Office365Engine sign-in and folder creation against mailboxes that TestMailbox sets up.
 * ConnectTests check which users Authenticate lets in and whose mailbox an impersonating service
 * acts on. FolderTests check that AddFolder builds single or nested folders with the right folder
 * class and returns the existing folder on later calls instead of making a copy. TraceTests hand
 * the service a TraceListener and read the file it writes. Read-back goes through
 * TestMailbox.ChildrenOf, whose substring filter is why several tests assert a single match.
 */
using System;
using System.IO;
using Microsoft.Exchange.WebServices.Data;
using TORTEZA.SysMessagingItems;
using Xunit;
using EwsFolder = Microsoft.Exchange.WebServices.Data.Folder;
using SysFolder = TORTEZA.SysMessagingItems.Folder;

namespace Office365EWSWriter.Tests
{
    public class ConnectTests
    {
        [Fact]
        public void Authenticate_WithTheUsersToken_ReachesTheMailbox()
        {
            ExchangeService objService = TestMailbox.SignIn(TestMailbox.NewEngine());

            Assert.NotNull(objService);
            // ChildrenOf filters by substring, so the first match must be the folder named exactly
            // Inbox; an empty list throws and fails the test as well.
            Assert.Equal("Inbox", TestMailbox.ChildrenOf(objService, WellKnownFolderName.MsgFolderRoot, "Inbox")[0].DisplayName);
        }

        [Fact]
        public void Authenticate_UserWithoutToken_GetsNull()
        {
            // This address was never put in ADOperations.tokenMapping by TestMailbox.NewUser, so
            // Authenticate is expected to return null instead of a service.
            Assert.Null(TestMailbox.NewEngine().Authenticate("nobody@contoso.test", TestMailbox.Password, ExchangeVersion.Exchange2013));
        }

        [Fact]
        public void Authenticate_WithEmptyPassword_ReachesNoMailbox()
        {
            Office365Engine objEngine = TestMailbox.NewEngine();
            string strUser = TestMailbox.NewUser();
            // With an empty password the service may come back null or unusable; either way
            // AddFolder through it must return null.
            ExchangeService objService = objEngine.Authenticate(strUser, "", ExchangeVersion.Exchange2013_SP1);

            Assert.Null(objEngine.AddFolder(new SysFolder { m_folderPath = "Migrated" }, objService));
            // Signing the same user in with the right password shows that the failed attempt
            // created no folder whose name contains Migrated.
            ExchangeService objSignedIn = objEngine.Authenticate(strUser, TestMailbox.Password, ExchangeVersion.Exchange2013_SP1);
            Assert.Empty(TestMailbox.ChildrenOf(objSignedIn, WellKnownFolderName.MsgFolderRoot, "Migrated"));
        }

        [Fact]
        public void Authenticate_Impersonating_ActsOnTheImpersonatedMailbox()
        {
            Office365Engine objEngine = TestMailbox.NewEngine();
            string strAdmin = TestMailbox.NewUser(), strOtherAdmin = TestMailbox.NewUser();
            // The target has a random address and no registered token, so only impersonation
            // through an admin can reach its mailbox.
            string strTarget = Guid.NewGuid().ToString("N") + "@contoso.test";

            ExchangeService objAsTarget = objEngine.Authenticate(strAdmin, TestMailbox.Password, ExchangeVersion.Exchange2010_SP2, strTarget);
            // A second admin names the same target in upper case, so the impersonated address has
            // to be matched without regard to case.
            ExchangeService objAsTargetAgain = objEngine.Authenticate(strOtherAdmin, TestMailbox.Password, ExchangeVersion.Exchange2013, strTarget.ToUpperInvariant());
            ExchangeService objAsAdmin = objEngine.Authenticate(strAdmin, TestMailbox.Password, ExchangeVersion.Exchange2010_SP2);

            EwsFolder objCreated = objEngine.AddFolder("Shared", "NOTE", objAsTarget);
            // Equal unique ids show that both services act on one mailbox and that the second call
            // found the folder instead of creating another.
            Assert.Equal(objCreated.Id.UniqueId, objEngine.AddFolder("Shared", "NOTE", objAsTargetAgain).Id.UniqueId);
            // The admin's own root must not hold the folder, which shows the impersonated calls
            // did not act on the admin's mailbox.
            Assert.Empty(TestMailbox.ChildrenOf(objAsAdmin, WellKnownFolderName.MsgFolderRoot, "Shared"));
        }
    }

    public class FolderTests
    {
        /// <summary>
        /// xUnit builds a new instance for each test, so each test gets a fresh engine and a newly
        /// registered user with an empty mailbox.
        /// </summary>
        private readonly Office365Engine m_objEngine = TestMailbox.NewEngine();
        private readonly ExchangeService m_objService;

        public FolderTests()
        {
            m_objService = TestMailbox.SignIn(m_objEngine);
        }

        [Fact]
        public void AddFolder_WholePath_CreatesTheNestedFoldersOnceAndReusesThem()
        {
            // Backslashes separate levels: the call must build Migrated, then Inbox inside it,
            // then 2019 inside that.
            SysFolder objPath = new SysFolder { m_folderPath = @"Migrated\Inbox\2019", m_FolderType = FolderType.NOTE };

            EwsFolder objLeaf = m_objEngine.AddFolder(objPath, m_objService);
            // A second call with the same path must reuse every level rather than add siblings;
            // the Assert.Single checks at each level catch any duplicate.
            EwsFolder objAgain = m_objEngine.AddFolder(objPath, m_objService);

            EwsFolder objMigrated = Assert.Single(TestMailbox.ChildrenOf(m_objService, WellKnownFolderName.MsgFolderRoot, "Migrated"));
            EwsFolder objInbox = Assert.Single(TestMailbox.ChildrenOf(m_objService, objMigrated.Id, "Inbox"));
            EwsFolder objYear = Assert.Single(TestMailbox.ChildrenOf(m_objService, objInbox.Id, "2019"));
            Assert.Equal(objYear.Id.UniqueId, objLeaf.Id.UniqueId);
            Assert.Equal(objLeaf.Id.UniqueId, objAgain.Id.UniqueId);
            // FolderType.NOTE must give the leaf the IPF.Note class.
            Assert.Equal("IPF.Note", objYear.FolderClass);
        }

        [Theory]
        [InlineData(FolderType.APPOINTMENT, "IPF.Appointment")]
        [InlineData(FolderType.CONTACTGROUP, "IPF.Contact")]
        [InlineData(FolderType.TASK, "IPF.Task")]
        [InlineData(FolderType.STICKYNOTE, "IPF.StickyNote")]
        public void AddFolder_WholePath_TakesTheFolderClassOfItsType(FolderType p_eType, string p_strClass)
        {
            // The enum name becomes the leaf name, as in Typed\TASK; CONTACTGROUP has to map to
            // the plain contact class.
            EwsFolder objLeaf = m_objEngine.AddFolder(new SysFolder { m_folderPath = @"Typed\" + p_eType, m_FolderType = p_eType }, m_objService);

            Assert.Equal(p_strClass, objLeaf.FolderClass);
        }

        [Theory]
        [InlineData("APPOINTMENT", "IPF.Appointment")]
        [InlineData("CONTACT", "IPF.Contact")]
        [InlineData("TASK", "IPF.Task")]
        [InlineData("NOTE", "IPF.Note")]
        public void AddFolder_UnderParent_MakesAFolderOfTheClassAndFindsItAgain(string p_strClass, string p_strFolderClass)
        {
            EwsFolder objParent = m_objEngine.AddFolder("Parent", "NOTE", m_objService);

            EwsFolder objCreated = m_objEngine.AddFolder(objParent.Id, "Child", p_strClass, m_objService);
            // The same name in different case under the same parent must return the folder just
            // created.
            EwsFolder objFound = m_objEngine.AddFolder(objParent.Id, "CHILD", p_strClass, m_objService);

            Assert.Equal(p_strFolderClass, objCreated.FolderClass);
            Assert.Equal(objCreated.Id.UniqueId, objFound.Id.UniqueId);
        }

        [Fact]
        public void AddFolder_UnderRoot_FindsTheFolderOfThatExactNameAmongSimilarOnes()
        {
            m_objEngine.AddFolder("Archive 2019", "NOTE", m_objService);
            // A folder whose name only starts with Archive already exists; the IPF.Task class on
            // the result shows that a new folder was made instead of that NOTE folder being
            // returned.
            EwsFolder objArchive = m_objEngine.AddFolder("Archive", "TASK", m_objService);

            // The lowercase lookup must resolve to the exact-name folder, not the similar one.
            EwsFolder objFound = m_objEngine.AddFolder("archive", "TASK", m_objService);

            Assert.Equal("IPF.Task", objArchive.FolderClass);
            Assert.Equal(objArchive.Id.UniqueId, objFound.Id.UniqueId);
        }
    }

    public class TraceTests
    {
        [Fact]
        public void TraceListener_HandedToTheService_WritesTheTraceFileOfAFolderRequest()
        {
            Office365Engine objEngine = TestMailbox.NewEngine();
            ExchangeService objService = TestMailbox.SignIn(objEngine);
            // The GUID in the folder name ties the text found in the trace file to this request,
            // even if the file already holds earlier traces.
            string strName = "Traced " + Guid.NewGuid().ToString("N");
            objService.TraceEnabled = true;
            objService.TraceListener = new TraceListener();

            objEngine.AddFolder(strName, "NOTE", objService);

            // The listener is expected to write to a file named after the EwsRequest trace flag
            // plus .txt in the working directory.
            string strTrace = File.ReadAllText(TraceFlags.EwsRequest + ".txt");
            Assert.Contains("CreateFolder", strTrace);
            Assert.Contains(strName, strTrace);
        }

        [Fact]
        public void TraceListener_WhoseFileCanNotBeWritten_LetsTheRequestGoOn()
        {
            Office365Engine objEngine = TestMailbox.NewEngine();
            ExchangeService objService = TestMailbox.SignIn(objEngine);
            objService.TraceEnabled = true;
            objService.TraceListener = new TraceListener();

            // FileShare.None keeps the trace file locked for the whole call, so the listener
            // cannot write to it; the folder must still be created and returned under its name.
            using (new FileStream(TraceFlags.EwsRequest + ".txt", FileMode.OpenOrCreate, FileAccess.ReadWrite, FileShare.None))
                Assert.Equal("Locked", objEngine.AddFolder(WellKnownFolderName.MsgFolderRoot, "Locked", "NOTE", objService).DisplayName);
        }
    }
}
