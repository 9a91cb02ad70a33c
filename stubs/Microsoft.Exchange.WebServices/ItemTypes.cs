// Part of the stand-in for the EWS Managed API and the Office 365 mailbox: see ExchangeService.cs.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace Microsoft.Exchange.WebServices.Data
{
    public enum PhysicalAddressKey { Business, Home, Other }
    public enum EmailAddressKey { EmailAddress1, EmailAddress2, EmailAddress3 }
    public enum ImAddressKey { ImAddress1 }
    public enum PhoneNumberKey
    {
        AssistantPhone, BusinessFax, BusinessPhone, BusinessPhone2, Callback, CarPhone, CompanyMainPhone, HomeFax, HomePhone, HomePhone2,
        Isdn, MobilePhone, OtherFax, OtherTelephone, Pager, PrimaryPhone, RadioPhone, Telex, TtyTddPhone
    }
    public enum LegacyFreeBusyStatus { Free, Tentative, Busy, OOF, WorkingElsewhere, NoData }
    public enum TaskStatus { NotStarted, InProgress, Completed, WaitingOnOthers, Deferred }

    public sealed class PhysicalAddressEntry
    {
        public string Street { get; set; }
        public string City { get; set; }
        public string State { get; set; }
        public string PostalCode { get; set; }
        public string CountryOrRegion { get; set; }
    }

    public class Contact : Item
    {
        public Contact(ExchangeService service) : base(service)
        {
        }

        public string GivenName { get; set; }
        public string MiddleName { get; set; }
        public string Surname { get; set; }
        public string NickName { get; set; }
        public string FileAs { get; set; }
        public string CompanyName { get; set; }
        public List<string> Companies { get; } = new List<string>();
        public string Department { get; set; }
        public string JobTitle { get; set; }
        public string Profession { get; set; }
        public string Manager { get; set; }
        public string AssistantName { get; set; }
        public string OfficeLocation { get; set; }
        public string SpouseName { get; set; }
        public List<string> Children { get; } = new List<string>();
        public string BusinessHomePage { get; set; }
        public DateTime? Birthday { get; set; }
        public DateTime? WeddingAnniversary { get; set; }
        public Dictionary<EmailAddressKey, EmailAddress> EmailAddresses { get; } = new Dictionary<EmailAddressKey, EmailAddress>();
        public Dictionary<PhoneNumberKey, string> PhoneNumbers { get; } = new Dictionary<PhoneNumberKey, string>();
        public Dictionary<PhysicalAddressKey, PhysicalAddressEntry> PhysicalAddresses { get; } = new Dictionary<PhysicalAddressKey, PhysicalAddressEntry>();
        public Dictionary<ImAddressKey, string> ImAddresses { get; } = new Dictionary<ImAddressKey, string>();

        /// <summary>Attaches the picture as the contact's photo, as Exchange keeps it.</summary>
        public void SetContactPicture(byte[] content)
        {
            // Each call adds another attachment named ContactPicture.jpg, whereas the library
            // first removes any earlier contact picture and marks the new attachment as the
            // contact photo, which this stub's FileAttachment has no property for.
            Attachments.AddFileAttachment("ContactPicture.jpg", content);
        }

        internal override void OnSaving(Folder p_objFolder)
        {
            RequireFolderClass(p_objFolder, "IPF.Contact", "Cannot create a contact in a non-contact folder.");
        }
    }

    public sealed class GroupMember
    {
        public GroupMember(string name, string smtpAddress)
        {
            AddressInformation = new EmailAddress(name, smtpAddress);
        }

        public EmailAddress AddressInformation { get; }
    }

    public class ContactGroup : Item
    {
        public ContactGroup(ExchangeService service) : base(service)
        {
        }

        public string DisplayName { get; set; }
        public Collection<GroupMember> Members { get; } = new Collection<GroupMember>();

        internal override void OnSaving(Folder p_objFolder)
        {
            RequireFolderClass(p_objFolder, "IPF.Contact", "Cannot create a contact in a non-contact folder.");
        }
    }

    public class Appointment : Item
    {
        public Appointment(ExchangeService service) : base(service)
        {
        }

        public DateTime Start { get; set; }
        public DateTime End { get; set; }
        public bool IsAllDayEvent { get; set; }
        public string Location { get; set; }
        public TimeZoneInfo StartTimeZone { get; set; }
        public TimeZoneInfo EndTimeZone { get; set; }
        public LegacyFreeBusyStatus LegacyFreeBusyStatus { get; set; } = LegacyFreeBusyStatus.Busy;
        public bool IsResponseRequested { get; set; }
        public Recurrence Recurrence { get; set; }
        public AttendeeCollection RequiredAttendees { get; } = new AttendeeCollection();
        public AttendeeCollection OptionalAttendees { get; } = new AttendeeCollection();
        public AttendeeCollection Resources { get; } = new AttendeeCollection();

        public void Save(FolderId destinationFolderId, SendInvitationsMode sendInvitationsMode)
        {
            Save(destinationFolderId);
        }

        public void Update(ConflictResolutionMode conflictResolutionMode, SendInvitationsOrCancellationsMode sendInvitationsOrCancellationsMode)
        {
            Update(conflictResolutionMode);
        }

        internal override void OnSaving(Folder p_objFolder)
        {
            RequireFolderClass(p_objFolder, "IPF.Appointment", "Cannot create a calendar item in a non-calendar folder.");
        }
    }

    public class Task : Item
    {
        public Task(ExchangeService service) : base(service)
        {
        }

        public DateTime? StartDate { get; set; }
        public DateTime? DueDate { get; set; }
        public DateTime? CompleteDate { get; set; }
        public TaskStatus Status { get; set; }
        public double PercentComplete { get; set; }
        public int? ActualWork { get; set; }
        public int? TotalWork { get; set; }
        public string Mileage { get; set; }
        public string BillingInformation { get; set; }
        public List<string> Companies { get; } = new List<string>();
        public Recurrence Recurrence { get; set; }

        internal override void OnSaving(Folder p_objFolder)
        {
            RequireFolderClass(p_objFolder, "IPF.Task", "Cannot create a task in a non-task Folder.");
        }
    }
}
