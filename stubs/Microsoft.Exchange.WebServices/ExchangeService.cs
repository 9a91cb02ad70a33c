// Stand-in for Microsoft's EWS Managed API (Microsoft.Exchange.WebServices.Data), which no package registry
// here serves, and for the Office 365 mailbox behind it. It holds only the types and members that this
// project calls. Mailboxes live in memory for the life of the process, one for each mailbox that a service
// acts for, and every call that reaches one does the mailbox's work there instead of over HTTPS.
using System;
using System.Collections.Generic;

namespace Microsoft.Exchange.WebServices.Data
{
    public enum ExchangeVersion { Exchange2007_SP1, Exchange2010, Exchange2010_SP1, Exchange2010_SP2, Exchange2013, Exchange2013_SP1 }

    public enum ConnectingIdType { SmtpAddress }

    [Flags]
    public enum TraceFlags { None = 0, EwsRequest = 1, All = int.MaxValue }

    public interface ITraceListener
    {
        void Trace(string traceType, string traceMessage);
    }

    public abstract class ExchangeCredentials
    {
    }

    public sealed class OAuthCredentials : ExchangeCredentials
    {
        public OAuthCredentials(string token)
        {
            Token = token;
        }

        internal string Token { get; }
    }

    public sealed class ImpersonatedUserId
    {
        /// <summary>
        /// This stub ignores the id type, whereas the real ImpersonatedUserId keeps it in its
        /// IdType property.
        /// </summary>
        public ImpersonatedUserId(ConnectingIdType idType, string id)
        {
            Id = id;
        }

        internal string Id { get; }
    }

    public class ServiceLocalException : Exception
    {
        public ServiceLocalException(string message) : base(message) { }
    }

    public class AutodiscoverLocalException : ServiceLocalException
    {
        public AutodiscoverLocalException(string message) : base(message) { }
    }

    /// <summary>A request that the server did not take at all (an HTTP error).</summary>
    public class ServiceRequestException : Exception
    {
        public ServiceRequestException(string message) : base(message) { }
    }

    /// <summary>A request that the mailbox took and refused.</summary>
    public class ServiceResponseException : Exception
    {
        public ServiceResponseException(string message) : base(message) { }
    }

    public class ServerBusyException : ServiceResponseException
    {
        public ServerBusyException(string message) : base(message) { }
    }

    public class ExchangeService
    {
        /// <summary>
        /// This stub ignores the requested version, whereas the real service keeps it as
        /// RequestedServerVersion.
        /// </summary>
        public ExchangeService(ExchangeVersion requestedServerVersion)
        {
            TraceFlags = TraceFlags.All;
        }

        public Uri Url { get; set; }
        public ExchangeCredentials Credentials { get; set; }
        public ImpersonatedUserId ImpersonatedUserId { get; set; }
        public bool EnableScpLookup { get; set; }
        public int Timeout { get; set; }
        public bool TraceEnabled { get; set; }
        public TraceFlags TraceFlags { get; set; }
        public ITraceListener TraceListener { get; set; }

        public FindFoldersResults FindFolders(FolderId parentFolderId, SearchFilter searchFilter, FolderView view)
        {
            Mailbox objMailbox = Call("FindFolder", "ParentFolderId=" + parentFolderId);
            List<Folder> arrFound = new List<Folder>();
            foreach (Folder objChild in objMailbox.GetFolder(parentFolderId).Children)
            {
                if (arrFound.Count < view.PageSize && (searchFilter == null || searchFilter.Matches(objChild)))
                    arrFound.Add(objChild);
            }
            return new FindFoldersResults(arrFound);
        }

        public FindItemsResults<Item> FindItems(FolderId parentFolderId, ItemView view)
        {
            Mailbox objMailbox = Call("FindItem", "ParentFolderId=" + parentFolderId);
            List<Item> arrFound = new List<Item>();
            foreach (Item objItem in objMailbox.GetFolder(parentFolderId).Items)
            {
                if (arrFound.Count < view.PageSize)
                    arrFound.Add(objItem);
            }
            return new FindItemsResults<Item>(arrFound);
        }

        /// <summary>
        /// This stub returns nothing and throws on the first id it can't find. The real MoveItems
        /// returns a ServiceResponseCollection with one response for each item.
        /// </summary>
        public void MoveItems(IEnumerable<ItemId> itemIds, FolderId destinationFolderId)
        {
            Mailbox objMailbox = Call("MoveItem", "ToFolderId=" + destinationFolderId);
            Folder objDestination = objMailbox.GetFolder(destinationFolderId);
            foreach (ItemId objId in itemIds)
                objMailbox.MoveItem(objId, objDestination);
        }

        /// <summary>
        /// Sends one request: traces it, then hands back the mailbox that this service acts for,
        /// or refuses the call as Exchange does without a URL and an OAuth token.
        /// </summary>
        internal Mailbox Call(string p_strOperation, string p_strDetail)
        {
            if (TraceEnabled && TraceListener != null && (TraceFlags & TraceFlags.EwsRequest) != 0)
                TraceListener.Trace(TraceFlags.EwsRequest.ToString(), "<" + p_strOperation + "> " + p_strDetail);

            OAuthCredentials objOAuth = Credentials as OAuthCredentials;
            // With no Url, this stub throws a ServiceRequestException (401), whereas the real
            // service throws a ServiceLocalException before sending anything. The stub also
            // refuses any credentials other than a non-empty OAuth token.
            if (Url == null || objOAuth == null || string.IsNullOrEmpty(objOAuth.Token))
                throw new ServiceRequestException("The request failed. The remote server returned an error: (401) Unauthorized.");
            return Mailbox.For(ImpersonatedUserId != null ? "smtp:" + ImpersonatedUserId.Id.ToLowerInvariant() : "token:" + objOAuth.Token);
        }
    }

    /// <summary>
    /// One mailbox: its folders, from the message root down, and the items in them.
    /// </summary>
    internal sealed class Mailbox
    {
        private static readonly Dictionary<string, Mailbox> s_mailboxes = new Dictionary<string, Mailbox>();

        private readonly Dictionary<string, Folder> m_folders = new Dictionary<string, Folder>();
        private readonly Dictionary<WellKnownFolderName, Folder> m_wellKnownFolders = new Dictionary<WellKnownFolderName, Folder>();

        private Mailbox()
        {
            Folder objRoot = AddFolder(null, "Top of Information Store", null);
            m_wellKnownFolders[WellKnownFolderName.MsgFolderRoot] = objRoot;
            m_wellKnownFolders[WellKnownFolderName.Inbox] = AddFolder(objRoot, "Inbox", "IPF.Note");
            m_wellKnownFolders[WellKnownFolderName.Calendar] = AddFolder(objRoot, "Calendar", "IPF.Appointment");
            m_wellKnownFolders[WellKnownFolderName.Contacts] = AddFolder(objRoot, "Contacts", "IPF.Contact");
            m_wellKnownFolders[WellKnownFolderName.Tasks] = AddFolder(objRoot, "Tasks", "IPF.Task");
        }

        internal static Mailbox For(string p_strKey)
        {
            lock (s_mailboxes)
            {
                Mailbox objMailbox;
                if (!s_mailboxes.TryGetValue(p_strKey, out objMailbox))
                    s_mailboxes[p_strKey] = objMailbox = new Mailbox();
                return objMailbox;
            }
        }

        internal Folder GetFolder(FolderId p_objId)
        {
            Folder objFolder = null;
            if (p_objId != null && p_objId.FolderName.HasValue)
                m_wellKnownFolders.TryGetValue(p_objId.FolderName.Value, out objFolder);
            else if (p_objId != null && p_objId.UniqueId != null)
                m_folders.TryGetValue(p_objId.UniqueId, out objFolder);
            if (objFolder == null)
                throw new ServiceResponseException("The specified folder could not be found in the store.");
            return objFolder;
        }

        internal Folder AddFolder(Folder p_objParent, string p_strDisplayName, string p_strFolderClass)
        {
            Folder objFolder = new Folder(null) { DisplayName = p_strDisplayName, FolderClass = p_strFolderClass };
            SaveFolder(objFolder, p_objParent);
            return objFolder;
        }

        internal void SaveFolder(Folder p_objFolder, Folder p_objParent)
        {
            if (p_objParent != null)
            {
                foreach (Folder objChild in p_objParent.Children)
                {
                    if (string.Equals(objChild.DisplayName, p_objFolder.DisplayName, StringComparison.OrdinalIgnoreCase))
                        throw new ServiceResponseException("A folder with the specified name already exists.");
                }
                p_objParent.Children.Add(p_objFolder);
            }
            p_objFolder.Id = new FolderId(Guid.NewGuid().ToString("N"));
            m_folders[p_objFolder.Id.UniqueId] = p_objFolder;
        }

        internal void SaveItem(Item p_objItem, Folder p_objFolder)
        {
            p_objItem.Id = new ItemId(Guid.NewGuid().ToString("N"));
            p_objFolder.Items.Add(p_objItem);
        }

        internal void MoveItem(ItemId p_objId, Folder p_objDestination)
        {
            foreach (Folder objFolder in m_folders.Values)
            {
                Item objItem = objFolder.Items.Find(i => i.Id.UniqueId == p_objId.UniqueId);
                if (objItem != null)
                {
                    objFolder.Items.Remove(objItem);
                    p_objDestination.Items.Add(objItem);
                    return;
                }
            }
            throw new ServiceResponseException("The specified object was not found in the store.");
        }
    }
}
