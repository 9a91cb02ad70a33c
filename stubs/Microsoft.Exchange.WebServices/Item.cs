// Part of the stand-in for the EWS Managed API and the Office 365 mailbox: see ExchangeService.cs.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using MimeKit;

namespace Microsoft.Exchange.WebServices.Data
{
    public enum BodyType { HTML, Text }
    public enum Importance { Low, Normal, High }
    public enum Sensitivity { Normal, Personal, Private, Confidential }
    public enum ItemFlagStatus { NotFlagged, Flagged, Complete }
    public enum MapiPropertyType { Integer, String, SystemTime }
    public enum DefaultExtendedPropertySet { Appointment, Address }
    public enum ConflictResolutionMode { AutoResolve }
    public enum SendInvitationsMode { SendToNone }
    public enum SendInvitationsOrCancellationsMode { SendToNone }

    public sealed class ItemId
    {
        public ItemId(string uniqueId)
        {
            UniqueId = uniqueId;
        }

        public string UniqueId { get; }

        public override string ToString()
        {
            return UniqueId;
        }
    }

    public sealed class MessageBody
    {
        public MessageBody(BodyType bodyType, string text)
        {
            BodyType = bodyType;
            Text = text;
        }

        public BodyType BodyType { get; set; }
        public string Text { get; set; }

        /// <summary>An HTML body of the text, even of a null text.</summary>
        public static implicit operator MessageBody(string textBody)
        {
            return new MessageBody(BodyType.HTML, textBody);
        }
    }

    public sealed class MimeContent
    {
        /// <summary>
        /// The character set is dropped here, while the library's MimeContent keeps it in a
        /// CharacterSet property.
        /// </summary>
        public MimeContent(string characterSet, byte[] content)
        {
            Content = content;
        }

        public byte[] Content { get; }
    }

    public class EmailAddress
    {
        public EmailAddress()
        {
        }

        public EmailAddress(string name, string address)
        {
            Name = name;
            Address = address;
        }

        public string Name { get; set; }
        public string Address { get; set; }
    }

    public sealed class Attendee : EmailAddress
    {
        public Attendee(string smtpAddress) : base(null, smtpAddress)
        {
        }
    }

    public sealed class EmailAddressCollection : Collection<EmailAddress>
    {
        public EmailAddress Add(string smtpAddress)
        {
            EmailAddress objAddress = new EmailAddress(null, smtpAddress);
            Add(objAddress);
            return objAddress;
        }
    }

    public sealed class AttendeeCollection : Collection<Attendee>
    {
        public Attendee Add(string smtpAddress)
        {
            Attendee objAttendee = new Attendee(smtpAddress);
            Add(objAttendee);
            return objAttendee;
        }
    }

    public sealed class FileAttachment
    {
        internal FileAttachment(string p_strName, byte[] p_arrContent)
        {
            Name = p_strName;
            Content = p_arrContent;
        }

        public string Name { get; }
        public byte[] Content { get; }
    }

    public sealed class AttachmentCollection : Collection<FileAttachment>
    {
        public FileAttachment AddFileAttachment(string name, byte[] content)
        {
            FileAttachment objAttachment = new FileAttachment(name, content);
            Add(objAttachment);
            return objAttachment;
        }
    }

    public sealed class Flag
    {
        public ItemFlagStatus FlagStatus { get; set; }
        public DateTime StartDate { get; set; }
        public DateTime DueDate { get; set; }
    }

    public sealed class ExtendedPropertyDefinition
    {
        public ExtendedPropertyDefinition(int tag, MapiPropertyType mapiType)
        {
            Tag = tag;
            MapiType = mapiType;
        }

        public ExtendedPropertyDefinition(DefaultExtendedPropertySet propertySet, int id, MapiPropertyType mapiType)
        {
            PropertySet = propertySet;
            Id = id;
            MapiType = mapiType;
        }

        public int? Tag { get; }
        public DefaultExtendedPropertySet? PropertySet { get; }
        public int? Id { get; }
        public MapiPropertyType MapiType { get; }

        internal bool SameAs(ExtendedPropertyDefinition p_objOther)
        {
            return Tag == p_objOther.Tag && PropertySet == p_objOther.PropertySet && Id == p_objOther.Id && MapiType == p_objOther.MapiType;
        }
    }

    public sealed class ExtendedProperty
    {
        internal ExtendedProperty(ExtendedPropertyDefinition p_objDefinition, object p_objValue)
        {
            PropertyDefinition = p_objDefinition;
            Value = p_objValue;
        }

        public ExtendedPropertyDefinition PropertyDefinition { get; }
        public object Value { get; internal set; }
    }

    public class Item
    {
        internal Item(ExchangeService p_objService)
        {
            Service = p_objService;
        }

        public ExchangeService Service { get; }
        public ItemId Id { get; internal set; }
        public string Subject { get; set; }
        public MessageBody Body { get; set; }
        public AttachmentCollection Attachments { get; } = new AttachmentCollection();
        public List<string> Categories { get; } = new List<string>();
        public Importance Importance { get; set; } = Importance.Normal;
        public Sensitivity Sensitivity { get; set; }
        public bool IsReminderSet { get; set; }
        public int ReminderMinutesBeforeStart { get; set; }
        public DateTime ReminderDueBy { get; set; }
        public Flag Flag { get; set; }
        public Collection<ExtendedProperty> ExtendedProperties { get; } = new Collection<ExtendedProperty>();

        public void SetExtendedProperty(ExtendedPropertyDefinition extendedPropertyDefinition, object value)
        {
            foreach (ExtendedProperty objProperty in ExtendedProperties)
            {
                if (objProperty.PropertyDefinition.SameAs(extendedPropertyDefinition))
                {
                    objProperty.Value = value;
                    return;
                }
            }
            ExtendedProperties.Add(new ExtendedProperty(extendedPropertyDefinition, value));
        }

        public void Save(FolderId parentFolderId)
        {
            Mailbox objMailbox = Service.Call("CreateItem", GetType().Name + " \"" + Subject + "\" SavedItemFolderId=" + parentFolderId);
            Folder objFolder = objMailbox.GetFolder(parentFolderId);
            OnSaving(objFolder);
            objMailbox.SaveItem(this, objFolder);
        }

        /// <summary>Gets the item's properties from the mailbox, where this stand-in keeps the item whole.</summary>
        public void Load()
        {
            Service.Call("GetItem", "ItemId=" + Id);
        }

        public void Update(ConflictResolutionMode conflictResolutionMode)
        {
            if (Id == null)
                throw new ServiceLocalException("This operation can't be performed because this service object doesn't have an Id.");
            Service.Call("UpdateItem", "ItemId=" + Id);
        }

        /// <summary>Refuses a folder that can't hold this kind of item, and fills in what the item takes from its content.</summary>
        internal virtual void OnSaving(Folder p_objFolder)
        {
        }

        internal static void RequireFolderClass(Folder p_objFolder, string p_strFolderClass, string p_strRefusal)
        {
            if (p_objFolder.FolderClass == null || !p_objFolder.FolderClass.StartsWith(p_strFolderClass, StringComparison.OrdinalIgnoreCase))
                throw new ServiceResponseException(p_strRefusal);
        }
    }

    public class EmailMessage : Item
    {
        public EmailMessage(ExchangeService service) : base(service)
        {
        }

        public MimeContent MimeContent { get; set; }
        public EmailAddressCollection ToRecipients { get; } = new EmailAddressCollection();
        public EmailAddressCollection CcRecipients { get; } = new EmailAddressCollection();
        public EmailAddressCollection BccRecipients { get; } = new EmailAddressCollection();
        public EmailAddress From { get; set; }
        public EmailAddress Sender { get; set; }
        public bool IsRead { get; set; }

        internal override void OnSaving(Folder p_objFolder)
        {
            if (MimeContent == null)
                return;
            MimeMessage objMessage;
            try
            {
                objMessage = MimeMessage.Load(new MemoryStream(MimeContent.Content ?? new byte[0]));
            }
            catch (FormatException)
            {
                throw new ServiceResponseException("Invalid MIME content.");
            }
            if (string.IsNullOrEmpty(Subject))
                Subject = objMessage.Subject;
            AddMissing(ToRecipients, objMessage.To);
            AddMissing(CcRecipients, objMessage.Cc);
        }

        private static void AddMissing(EmailAddressCollection p_objRecipients, InternetAddressList p_objMimeAddresses)
        {
            if (p_objRecipients.Count > 0)
                return;
            foreach (MailboxAddress objMailbox in p_objMimeAddresses.Mailboxes)
                p_objRecipients.Add(new EmailAddress(objMailbox.Name, objMailbox.Address));
        }
    }
}
