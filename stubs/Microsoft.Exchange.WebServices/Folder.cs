// Part of the stand-in for the EWS Managed API and the Office 365 mailbox: see ExchangeService.cs.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace Microsoft.Exchange.WebServices.Data
{
    public enum WellKnownFolderName { MsgFolderRoot, Inbox, Calendar, Contacts, Tasks }

    public enum LogicalOperator { And, Or }

    public enum ContainmentMode { Substring, FullString }

    public enum ComparisonMode { IgnoreCase }

    public sealed class FolderId
    {
        public FolderId(string uniqueId)
        {
            UniqueId = uniqueId;
        }

        public FolderId(WellKnownFolderName folderName)
        {
            FolderName = folderName;
        }

        public string UniqueId { get; }
        internal WellKnownFolderName? FolderName { get; }

        public static implicit operator FolderId(WellKnownFolderName folderName)
        {
            return new FolderId(folderName);
        }

        public override string ToString()
        {
            return FolderName.HasValue ? FolderName.Value.ToString() : UniqueId;
        }
    }

    public class Folder
    {
        public Folder(ExchangeService service)
        {
            Service = service;
        }

        public ExchangeService Service { get; }
        public FolderId Id { get; internal set; }
        public string DisplayName { get; set; }
        public string FolderClass { get; set; }

        internal List<Folder> Children { get; } = new List<Folder>();
        internal List<Item> Items { get; } = new List<Item>();

        public static Folder Bind(ExchangeService service, FolderId id)
        {
            return service.Call("GetFolder", "FolderId=" + id).GetFolder(id);
        }

        public void Save(FolderId parentFolderId)
        {
            Mailbox objMailbox = Service.Call("CreateFolder", "\"" + DisplayName + "\" " + FolderClass + " ParentFolderId=" + parentFolderId);
            objMailbox.SaveFolder(this, objMailbox.GetFolder(parentFolderId));
        }
    }

    public class CalendarFolder : Folder
    {
        public CalendarFolder(ExchangeService service) : base(service)
        {
            FolderClass = "IPF.Appointment";
        }
    }

    public class ContactsFolder : Folder
    {
        public ContactsFolder(ExchangeService service) : base(service)
        {
            FolderClass = "IPF.Contact";
        }
    }

    public class TasksFolder : Folder
    {
        public TasksFolder(ExchangeService service) : base(service)
        {
            FolderClass = "IPF.Task";
        }
    }

    public class PropertyDefinition
    {
        internal PropertyDefinition(Func<Folder, object> p_getValue)
        {
            GetValue = p_getValue;
        }

        internal Func<Folder, object> GetValue { get; }
    }

    public static class FolderSchema
    {
        public static readonly PropertyDefinition DisplayName = new PropertyDefinition(f => f.DisplayName);
    }

    public abstract class SearchFilter
    {
        internal abstract bool Matches(Folder p_objFolder);

        /// <summary>Matches a folder whose property holds the value (or, in FullString mode, is the value), case aside.</summary>
        public sealed class ContainsSubstring : SearchFilter
        {
            private readonly PropertyDefinition m_property;
            private readonly string m_strValue;
            private readonly ContainmentMode m_containmentMode;

            public ContainsSubstring(PropertyDefinition propertyDefinition, string value)
                : this(propertyDefinition, value, ContainmentMode.Substring, ComparisonMode.IgnoreCase)
            {
            }

            /// <summary>
            /// The comparison mode is not stored, so matching always ignores case whatever is
            /// passed, whereas the library sends the chosen comparison mode to the server along
            /// with the filter.
            /// </summary>
            public ContainsSubstring(PropertyDefinition propertyDefinition, string value, ContainmentMode containmentMode, ComparisonMode comparisonMode)
            {
                m_property = propertyDefinition;
                m_strValue = value;
                m_containmentMode = containmentMode;
            }

            /// <summary>
            /// The stub tests folders in memory by ordinal, case-blind matching, and a null
            /// property or a null search value never matches; the library does not evaluate filters
            /// locally but sends them to the server with the search.
            /// </summary>
            internal override bool Matches(Folder p_objFolder)
            {
                string strProperty = m_property.GetValue(p_objFolder) as string;
                if (strProperty == null || m_strValue == null)
                    return false;
                return m_containmentMode == ContainmentMode.FullString
                    ? string.Equals(strProperty, m_strValue, StringComparison.OrdinalIgnoreCase)
                    : strProperty.IndexOf(m_strValue, StringComparison.OrdinalIgnoreCase) >= 0;
            }
        }

        public sealed class SearchFilterCollection : SearchFilter
        {
            private readonly LogicalOperator m_operator;
            private readonly SearchFilter[] m_arrFilters;

            public SearchFilterCollection(LogicalOperator logicalOperator, params SearchFilter[] searchFilters)
            {
                m_operator = logicalOperator;
                m_arrFilters = searchFilters;
            }

            /// <summary>
            /// Evaluated here in memory: with And, an empty set of filters matches every folder,
            /// and with Or it matches none; the library leaves this evaluation to the server.
            /// </summary>
            internal override bool Matches(Folder p_objFolder)
            {
                foreach (SearchFilter objFilter in m_arrFilters)
                {
                    if (objFilter.Matches(p_objFolder) == (m_operator == LogicalOperator.Or))
                        return m_operator == LogicalOperator.Or;
                }
                return m_operator == LogicalOperator.And;
            }
        }
    }

    public sealed class FolderView
    {
        public FolderView(int pageSize)
        {
            PageSize = pageSize;
        }

        public int PageSize { get; }
    }

    public sealed class ItemView
    {
        public ItemView(int pageSize)
        {
            PageSize = pageSize;
        }

        public int PageSize { get; }
    }

    public sealed class FindFoldersResults
    {
        internal FindFoldersResults(IList<Folder> p_arrFolders)
        {
            Folders = new Collection<Folder>(p_arrFolders);
        }

        public Collection<Folder> Folders { get; }
    }

    public sealed class FindItemsResults<TItem> where TItem : Item
    {
        internal FindItemsResults(IList<TItem> p_arrItems)
        {
            Items = new Collection<TItem>(p_arrItems);
        }

        public Collection<TItem> Items { get; }
    }
}
