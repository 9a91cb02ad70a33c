namespace TORTEZA.Writer
{
    public enum ItemType { Mail, Contact, Appointment, Task, DistList }

    /// <summary>
    /// What a writer reports of each item that it exports.
    /// </summary>
    public class ItemInfo
    {
        public ItemType Type { get; set; }
        public string Subject { get; set; }
        public string FolderPath { get; set; }
        public string ExportedEntryID { get; set; }
    }

    public class CreateParams
    {
    }
}
