/*
 * Shared helpers that build an engine, register a user with a token, sign that user in, and look
 * up items and folders in the mailbox.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Microsoft.Exchange.WebServices.Data;
using Office365EWSWriter;
using TORTEZA.ADExchangeManager;

namespace Office365EWSWriter.Tests
{
    /// <summary>
    /// Signs a new user in, as sign-in would, and reads back what landed in the user's mailbox.
    /// </summary>
    internal static class TestMailbox
    {
        internal const string Password = "secret";

        internal static Office365Engine NewEngine()
        {
            // The engine works in the system temp folder.
            return new Office365Engine { m_strTempPath = Path.GetTempPath() };
        }

        internal static string NewUser()
        {
            string strUser = Guid.NewGuid().ToString("N") + "@contoso.test";
            // A token in the static ADOperations.tokenMapping is what lets Authenticate accept
            // this address; the GUID name keeps users from colliding.
            ADOperations.tokenMapping[strUser] = "token-" + Guid.NewGuid().ToString("N");
            return strUser;
        }

        internal static ExchangeService SignIn(Office365Engine p_objEngine)
        {
            return p_objEngine.Authenticate(NewUser(), Password, ExchangeVersion.Exchange2013_SP1);
        }

        internal static List<Item> ItemsIn(ExchangeService p_objService, FolderId p_objFolderId)
        {
            // Only the first 100 items of the folder are read.
            return p_objService.FindItems(p_objFolderId, new ItemView(100)).Items.ToList();
        }

        internal static List<Microsoft.Exchange.WebServices.Data.Folder> ChildrenOf(ExchangeService p_objService, FolderId p_objFolderId, string p_strName)
        {
            // The filter matches by substring, so Archive also finds Archive 2019; callers that
            // need exactly one folder assert a single match.
            SearchFilter objFilter = new SearchFilter.ContainsSubstring(FolderSchema.DisplayName, p_strName);
            return p_objService.FindFolders(p_objFolderId, objFilter, new FolderView(100)).Folders.ToList();
        }
    }
}
