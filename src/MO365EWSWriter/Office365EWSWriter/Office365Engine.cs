/*
 * Writes items from a generic messaging model into an Office 365 mailbox through Exchange Web
 * Services. Authenticate builds an ExchangeService and checks it by binding the message root. The
 * AddFolder overloads create or find target folders. addItem picks a Convert method from each
 * item's runtime type name, saves the result and retries on transient errors after waits of one or
 * three minutes, guarded by a DNS check. A separate rollback path appends failed SerializeParams
 * records to one file and later replays that many of them through eve_ExportDeserialisedObj,
 * unless StopExportProcess has been called.
 */
#region Using Directives

using TORTEZA.ADExchangeManager;
using TORTEZA.MessagingHelper;
using TORTEZA.SysMessagingItems;
using TORTEZA.Writer;
using Logger;
using Microsoft.Exchange.WebServices.Data;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Runtime.Serialization.Formatters.Binary;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using Attachment = TORTEZA.SysMessagingItems.Attachment;
using Folder = Microsoft.Exchange.WebServices.Data.Folder;

#endregion Using Directives

namespace Office365EWSWriter
{
    /// <summary>
    /// One instance holds the state of one export run: the sanitising regex shared by every
    /// converter, the temporary directory for embedded-message files, and the counter and flags
    /// that link SeriliazeFailedObject to DeSerializeObjects. Its methods block on EWS calls, DNS
    /// lookups and Thread.Sleep during retries, so a single call can hold the calling thread for
    /// several minutes.
    /// </summary>
    public class Office365Engine
    {
        /// <summary>
        /// Handler signature used by DeSerializeObjects for each record it reads back. The argument
        /// is the same object just stored in m_objSerializeParams, so a handler that keeps it holds
        /// that instance, not a copy.
        /// </summary>
        public delegate void ExportDeserialisedObj(SerializeParams m_objSerializeParams);
        /// <summary>
        /// Raised synchronously, once per replayed record, inside DeSerializeObjects. If no handler
        /// is attached, the records are still read, are not passed anywhere, and the file can still
        /// be deleted afterwards.
        /// </summary>
        public event ExportDeserialisedObj eve_ExportDeserialisedObj;

        #region Private Variables
        /// <summary>
        /// Static, so every engine instance logs through the same logger. Each catch block in this
        /// class passes the class name and its method name as context, which is how log entries can
        /// be traced back to a method.
        /// </summary>
        public static ExceptionLogger m_objLogFile = new ExceptionLogger("");
        private List<Item> m_ObjArrOfItems;


        public FolderId m_CurrentFolderID;
        /// <summary>
        /// Set to true by SeriliazeFailedObject as soon as it is called. No method in this class
        /// sets it back to false after construction.
        /// </summary>
        public bool m_IsPaused;
        /// <summary>
        /// Becomes true after the first successful write in SeriliazeFailedObject. It is never
        /// reset here.
        /// </summary>
        private bool m_isItemSerialised;
        /// <summary>
        /// Becomes true just before a replayed record is handed to the event handler. It stays true
        /// for the rest of the instance's life.
        /// </summary>
        internal bool m_isItemDeSerialised;
        /// <summary>
        /// Number of records SeriliazeFailedObject has written on this instance. DeSerializeObjects
        /// reads exactly this many. The count lives only in memory, so a different engine instance
        /// starts at zero whatever the file holds.
        /// </summary>
        internal int m_noOfSerItem;
        /// <summary>
        /// Checked by DeSerializeObjects before each record. Once set, the replay stops at the next
        /// check and the record file is kept. Only StopExportProcess sets it, and nothing clears
        /// it.
        /// </summary>
        internal bool isExportStopped;
        /// <summary>
        /// Holds the last record deserialized by the replay loop. Each iteration overwrites it, so
        /// after the loop it refers to the final record read.
        /// </summary>
        internal SerializeParams m_objSerializeParams;
        /// <summary>
        /// Directory that receives the temporary .eml and .msg files built from embedded messages
        /// in every converter. It is empty by default, which makes the temp path start with a
        /// backslash and resolve against the root of the current drive. Set it before converting
        /// items that carry embedded messages.
        /// </summary>
        internal string m_strTempPath;
        /// <summary>
        /// Text of the regex character class, built once in the constructor from the platform's
        /// invalid path characters.
        /// </summary>
        private string m_strInvalidCharacters;
        /// <summary>
        /// Applied to almost every text value copied into an EWS item: recipients, subjects,
        /// bodies, names, addresses and categories. Each match is replaced with
        /// m_replacementString.
        /// </summary>
        private Regex m_regEx;
        /// <summary>
        /// Empty, so each character matched by m_regEx is deleted, not replaced.
        /// </summary>
        private string m_replacementString;
        #endregion Private Variables

        #region Constructor

        /// <summary>
        /// Sets every field to its starting state and builds the sanitising regex. The counter, the
        /// flags and the temp path start empty. The regex is built here once, so all conversions on
        /// this instance share one pattern.
        /// </summary>
        public Office365Engine()
        {
            m_ObjArrOfItems = new List<Item>();
            m_CurrentFolderID = null;
            m_IsPaused = false;
            m_isItemSerialised = false;
            m_isItemDeSerialised = false;
            m_noOfSerItem = 0;
            isExportStopped = false;
            m_objSerializeParams = new SerializeParams(); 
            m_strTempPath = "";
            // Starts from the characters .NET reports as invalid in paths. On Windows this set
            // holds the double quote, both angle brackets, the pipe, NUL and the control
            // characters below 32.
            m_strInvalidCharacters = new string(Path.GetInvalidPathChars());
            // The angle brackets, double quote and pipe are taken out of the set, so the sanitiser
            // leaves them in text. HTML tags, quoted display names and bracketed addresses
            // therefore pass through unchanged.
            m_strInvalidCharacters = m_strInvalidCharacters.Replace("<", "");
            m_strInvalidCharacters = m_strInvalidCharacters.Replace(">", "");
            // Tab, CR and LF are also taken out of the set, so line breaks and indentation in
            // bodies and notes survive sanitising. What remains on Windows is NUL and the other
            // control characters.
            m_strInvalidCharacters = m_strInvalidCharacters.Replace("\"", "").Replace("|", "").Replace("\t", "").Replace("\r", "").Replace("\n", "");
            m_strInvalidCharacters = "[" + m_strInvalidCharacters + "]";
            m_regEx = null;

            m_replacementString = "";
            // Constructed once and reused for every Replace call in the converters, so the pattern
            // is not rebuilt per field.
            m_regEx = new System.Text.RegularExpressions.Regex(m_strInvalidCharacters);
        }
        #endregion Constructor

        #region Methods

        #region Connectivity Methods
        /// <summary>
        /// MSG
        /// This method authenticate the credentials to exchange service object.
        /// </summary>
        /// <param name="p_office365UserId"></param>
        /// <param name="p_office365UserPassword"></param>
        /// <param name="p_serverVersion"></param>
        /// <returns></returns>
        internal ExchangeService Authenticate(string p_office365UserId, string p_office365UserPassword, ExchangeVersion p_serverVersion)
        {
            // Stays null when the requested version is outside the six cases of the switch. The
            // method then returns null without making any server call.
            ExchangeService objExchangeservice = null;
            try
            {
                string strToken = "";
                // The OAuth token is looked up in the shared tokenMapping by user id. When no
                // entry exists, TryGetValue leaves strToken null. The password argument is only
                // checked for being non-empty further down and is never sent anywhere.
                TORTEZA.ADExchangeManager.ADOperations.tokenMapping.TryGetValue(p_office365UserId, out strToken);
                // This assignment on ServicePointManager is process-wide. After any Authenticate
                // call, every HTTPS connection the process opens, not only EWS traffic, is
                // validated by RemoteCertificateValidationCallback.
                ServicePointManager.ServerCertificateValidationCallback = RemoteCertificateValidationCallback;

                // Maps the requested schema version one to one onto a new ExchangeService. The
                // version decides which EWS schema the requests declare.
                switch (p_serverVersion)
                {
                    case ExchangeVersion.Exchange2007_SP1:
                        objExchangeservice = new ExchangeService(ExchangeVersion.Exchange2007_SP1);
                        break;
                    case ExchangeVersion.Exchange2010:
                        objExchangeservice = new ExchangeService(ExchangeVersion.Exchange2010);
                        break;
                    case ExchangeVersion.Exchange2010_SP1:
                        objExchangeservice = new ExchangeService(ExchangeVersion.Exchange2010_SP1);
                        break;
                    case ExchangeVersion.Exchange2010_SP2:
                        objExchangeservice = new ExchangeService(ExchangeVersion.Exchange2010_SP2);
                        break;
                    case ExchangeVersion.Exchange2013:
                        objExchangeservice = new ExchangeService(ExchangeVersion.Exchange2013);
                        break;
                    case ExchangeVersion.Exchange2013_SP1:
                        objExchangeservice = new ExchangeService(ExchangeVersion.Exchange2013_SP1);
                        break;
                }

                // All three conditions must hold before the service is configured. With an empty
                // user id or password the block is skipped, no exception occurs, and the
                // unconfigured service object is still returned at the end.
                if (objExchangeservice != null && !string.IsNullOrEmpty(p_office365UserId) && !string.IsNullOrEmpty(p_office365UserPassword))
                {
                    objExchangeservice.TraceEnabled = false;
                    // SCP lookup is switched off and the URL is set directly, so no autodiscover
                    // step runs. That is why the autodiscover catch below only guards against
                    // library behaviour.
                    objExchangeservice.EnableScpLookup = false;
                    // Fixed Office 365 EWS endpoint for every tenant. The target mailbox is chosen
                    // by the token and, in the other overload, by impersonation, not by this URL.
                    objExchangeservice.Url = new Uri("https://outlook.office365.com/EWS/Exchange.asmx");
                    objExchangeservice.Credentials = new OAuthCredentials(strToken);

                    if (objExchangeservice != null)
                    {
                        if (objExchangeservice.Url != null)
                        {
                            var request = (HttpWebRequest)WebRequest.Create(objExchangeservice.Url);
                            if (request != null)
                            {
                                request.KeepAlive = false;
                                request.SendChunked = true;
                                request.ReadWriteTimeout = Int32.MaxValue;
                                request.Timeout = Int32.MaxValue;
                                // Sets the service timeout to Int32.MaxValue milliseconds, about
                                // 24.8 days (2,147,483,647 ms / 86,400,000 ms per day), so a slow
                                // upload of a large item is not cut off by the client side.
                                objExchangeservice.Timeout = Int32.MaxValue;
                                objExchangeservice.TraceEnabled = false;
                            }

                            // Binding the message root is the probe that shows the token works. A
                            // missing, expired or rejected token, or a network failure, makes Bind
                            // throw, and the catches below turn that into a null return.
                            Folder.Bind(objExchangeservice, WellKnownFolderName.MsgFolderRoot);
                        }
                    }
                }
            }
            catch (AutodiscoverLocalException)
            {
                // Autodiscover errors and every other exception give the same null result. Nothing
                // is logged at this point, so the caller only learns that authentication did not
                // produce a service.
                return null;
            }
            catch (Exception)
            {
                return null;
            }
            return objExchangeservice;
        }

        /// <summary>
        /// Same steps as the overload above, plus an ImpersonatedUserId given as an SMTP address.
        /// The probe bind and every later call made through the returned service then act on that
        /// mailbox, using the rights of the token holder.
        /// </summary>
        internal ExchangeService Authenticate(string p_office365UserId, string p_office365UserPassword, ExchangeVersion p_serverVersion, string p_ImpersonatedUserID)
        {
            ExchangeService objExchangeservice = null;
            try
            {
                string strToken = "";
                TORTEZA.ADExchangeManager.ADOperations.tokenMapping.TryGetValue(p_office365UserId, out strToken);
                ServicePointManager.ServerCertificateValidationCallback = RemoteCertificateValidationCallback;

                switch (p_serverVersion)
                {
                    case ExchangeVersion.Exchange2007_SP1:
                        objExchangeservice = new ExchangeService(ExchangeVersion.Exchange2007_SP1);
                        break;
                    case ExchangeVersion.Exchange2010:
                        objExchangeservice = new ExchangeService(ExchangeVersion.Exchange2010);
                        break;
                    case ExchangeVersion.Exchange2010_SP1:
                        objExchangeservice = new ExchangeService(ExchangeVersion.Exchange2010_SP1);
                        break;
                    case ExchangeVersion.Exchange2010_SP2:
                        objExchangeservice = new ExchangeService(ExchangeVersion.Exchange2010_SP2);
                        break;
                    case ExchangeVersion.Exchange2013:
                        objExchangeservice = new ExchangeService(ExchangeVersion.Exchange2013);
                        break;
                    case ExchangeVersion.Exchange2013_SP1:
                        objExchangeservice = new ExchangeService(ExchangeVersion.Exchange2013_SP1);
                        break;
                }

                if (objExchangeservice != null && !string.IsNullOrEmpty(p_office365UserId) && !string.IsNullOrEmpty(p_office365UserPassword))
                {
                    objExchangeservice.TraceEnabled = false;
                    objExchangeservice.EnableScpLookup = false;
                    objExchangeservice.Url = new Uri("https://outlook.office365.com/EWS/Exchange.asmx");
                    objExchangeservice.Credentials = new OAuthCredentials(strToken);
                    // Impersonation is set before the probe bind, so Folder.Bind checks access to
                    // the impersonated mailbox's root, not the token owner's. A refused
                    // impersonation therefore returns null.
                    ImpersonatedUserId imp = new ImpersonatedUserId(ConnectingIdType.SmtpAddress, p_ImpersonatedUserID);
                    objExchangeservice.ImpersonatedUserId = imp;

                    if (objExchangeservice != null)
                    {
                        if (objExchangeservice.Url != null)
                        {
                            var request = (HttpWebRequest)WebRequest.Create(objExchangeservice.Url);
                            if (request != null)
                            {
                                request.KeepAlive = false;
                                request.SendChunked = true;
                                request.ReadWriteTimeout = Int32.MaxValue;
                                request.Timeout = Int32.MaxValue;
                                objExchangeservice.Timeout = Int32.MaxValue;
                                objExchangeservice.TraceEnabled = false;
                            }

                            Folder.Bind(objExchangeservice, WellKnownFolderName.MsgFolderRoot);
                        }
                    }
                }
            }
            catch (AutodiscoverLocalException)
            {
                return null;
            }
            catch (Exception)
            {
                return null;
            }
            return objExchangeservice;
        }



        #endregion Connectivity Methods

        #region Save Methods
        /// <summary>
        /// This method takes the sysItem as an input and convert the generic item to EWS item 
        /// and save it in targeted folder.
        /// </summary>
        /// <param name="f_tempFolderID"></param>
        /// <param name="f_genMsgItem"></param>
        /// <param name="f_itemInfo"></param>
        /// <returns>Success/Failure</returns>
        internal bool addItem(FolderId f_tempFolderID, GenericMessageItem f_genMsgItem, ref ItemInfo f_itemInfo, ExchangeService p_ObjExchangeService)
        {
            // Starts false and only becomes true after a save has reached the server, so every
            // early return in this method reports failure.
            bool isSuccess = false;
            string strMethodName = "addItem";
            string strItemType = "";

            EmailMessage objEmailMessage = null;
            Contact objContact = null;
            Appointment objAppointment = null;
            Task objTask = null;
            ContactGroup objContactGroup = null;
            AppointmentItem objAppoItem = null;
            TaskItem objTaskItem = null;
            ContactItem objContactItem = null;
            
            try
            {

                // A DNS check runs before any work. When name resolution fails, the item is
                // skipped at once and reported as failed, without conversion or temp files.
                if (InternetConnection() == false)
                {
                    return isSuccess;
                }
                // Up to three attempts. An attempt that does not set isSuccess moves on to the
                // next one, for example a caught transient error after its sleep or a failed
                // folder-class recovery. Journal, note and unknown types fall through the switch
                // without saving, so they use all three passes and return false.
                for (int iCount = 1; iCount <= 3; iCount++)
                {
                    if (isSuccess == true)
                        break;
                    // With a null item, service or folder, the loop body does nothing on all three
                    // passes and false is returned.
                    if (f_genMsgItem != null && p_ObjExchangeService != null && f_tempFolderID != null)
                    {
                        // The dispatch key is the namespace-qualified runtime type name in upper
                        // case. Only the exact types named in the cases match, so an object of a
                        // derived class reaches the default case and is not saved.
                        strItemType = f_genMsgItem.GetType().ToString().ToUpperInvariant();

                        try
                        {

                            switch (strItemType)
                            {
                                #region EMAIL
                                case "TORTEZA.SYSMESSAGINGITEMS.MAIL":
                                    Mail objSystemMail = f_genMsgItem as Mail;

                                    p_ObjExchangeService.TraceEnabled = false;
                                    // For a non-null Mail the conversion never returns null,
                                    // because the EmailMessage is created before its try block. A
                                    // message that failed part-way through conversion is still
                                    // passed on to SaveMail.
                                    objEmailMessage = ConvertGenericEmailToEWSEmail(objSystemMail, p_ObjExchangeService);
                                    // The type is recorded before the save, so the caller's
                                    // ItemInfo shows Mail even when the save fails.
                                    f_itemInfo.Type = ItemType.Mail;

                                    if (objEmailMessage != null)
                                    {

                                        f_itemInfo.Subject = objSystemMail.Subject;
                                        f_itemInfo.FolderPath = objSystemMail.FolderPath;
                                        // ExportedEntryID joins the source folder id and the mail
                                        // id with an underscore. Example: folder id "F7" and mail
                                        // id "M42" give "F7_M42".
                                        f_itemInfo.ExportedEntryID = objSystemMail.m_objMail_ID.m_objFolderID.m_strFolderID + "_" + objSystemMail.m_objMail_ID.m_strMailID;
                                        string strErrorMessage = null;
                                        // SaveMail reports its last exception message through
                                        // strErrorMessage. The checks that follow read that text
                                        // to decide whether to retry without the MIME content.
                                        isSuccess = SaveMail(objEmailMessage, f_tempFolderID, ref strErrorMessage);
                                        bool bInvalidMIME;
                                        if (!string.IsNullOrEmpty(strErrorMessage))
                                        {
                                            // Two server messages trigger the fallback. The first
                                            // is any text containing INVALID MIME in any casing,
                                            // because of ToUpper. The second is the exact
                                            // object-type-change message, which is matched
                                            // case-sensitively.
                                            if (strErrorMessage.ToUpper().Contains("INVALID MIME"))
                                            {
                                                bInvalidMIME = true;
                                            }
                                            else
                                            {
                                                bInvalidMIME = strErrorMessage.Contains("Operation would change object type, which is not permitted");
                                            }
                                        }
                                        else
                                        {
                                            bInvalidMIME = false;
                                        }

                                        // Fallback: the EML file is deleted and the path is
                                        // cleared, so the second call to
                                        // ConvertGenericEmailToEWSEmail takes its field-by-field
                                        // branch instead of loading MIME content. The new message
                                        // is then saved once more, and its error text is not
                                        // examined.
                                        if (bInvalidMIME)
                                        {
                                            try
                                            {
                                                if (File.Exists(objSystemMail.m_strEMLFilePath))
                                                    File.Delete(objSystemMail.m_strEMLFilePath);

                                            }
                                            catch (Exception exEMLDel)
                                            {
                                                // A failed delete is only logged. The path is still
                                                // cleared on the next line, so the fallback goes
                                                // ahead either way.
                                                m_objLogFile.LogError("Office365Engine", strMethodName + ":EMLPATH: ", exEMLDel);
                                            }
                                            objSystemMail.m_strEMLFilePath = null;
                                            objEmailMessage = ConvertGenericEmailToEWSEmail(objSystemMail, p_ObjExchangeService);
                                            f_itemInfo.Type = ItemType.Mail;
                                            if (objEmailMessage != null)
                                            {

                                                f_itemInfo.Subject = objSystemMail.Subject;
                                                f_itemInfo.FolderPath = objSystemMail.FolderPath;
                                                f_itemInfo.ExportedEntryID = objSystemMail.m_objMail_ID.m_objFolderID.m_strFolderID + "_" + objSystemMail.m_objMail_ID.m_strMailID;
                                                string strMsg = null;
                                                isSuccess = SaveMail(objEmailMessage, f_tempFolderID, ref strMsg);
                                            }
                                        }
                                        // A failed mail save ends addItem at once, so mail never
                                        // uses the outer loop for save failures. SaveMail has
                                        // already made up to three attempts of its own.
                                        if (isSuccess == false)
                                            return isSuccess;
                                    }
                                    if (isSuccess == true)
                                    {
                                        try
                                        {
                                            // The EML file is removed only after a successful
                                            // save. On a failed save the method has already
                                            // returned above, so the file stays on disk.
                                            if (File.Exists(objSystemMail.m_strEMLFilePath))
                                                File.Delete(objSystemMail.m_strEMLFilePath);

                                        }
                                        catch (Exception exEMLDel)
                                        {
                                            m_objLogFile.LogError("Office365Engine", strMethodName + ":EMLPATH: ", exEMLDel);
                                        }

                                    }
                                    break;
                                #endregion

                                #region CONTACT

                                case "TORTEZA.SYSMESSAGINGITEMS.CONTACTITEM":
                                    objContactItem = f_genMsgItem as ContactItem;


                                    // Like the other converters, this returns a non-null Contact
                                    // even when filling it failed, because the object is created
                                    // before its try block. The null check below therefore guards
                                    // only against unexpected library results.
                                    objContact = ConvertContactToEWSContact(objContactItem, p_ObjExchangeService);
                                    f_itemInfo.Type = ItemType.Contact;
                                    if (objContact != null)
                                    {
                                        f_itemInfo.Subject = objContactItem.Subject;
                                        f_itemInfo.FolderPath = objContactItem.FolderPath;
                                        // Built the same way as for mail: source folder id, an
                                        // underscore, then the contact id.
                                        f_itemInfo.ExportedEntryID = objContactItem.Contact_ID.m_objFolderID.m_strFolderID + "_" + objContactItem.Contact_ID.strContactID;
                                        // Save throws when the target folder does not accept
                                        // contacts. The exception handler below recognises that
                                        // message, saves into the well-known Contacts folder and
                                        // moves the item over.
                                        objContact.Save(f_tempFolderID);
                                        isSuccess = true;
                                    }
                                    break;


                                #endregion

                                #region APPOINTMENT

                                case "TORTEZA.SYSMESSAGINGITEMS.APPOINTMENTITEM":
                                    objAppoItem = (AppointmentItem)f_genMsgItem;
                                    // Tracing is switched off on the service object passed in,
                                    // which the caller shares, so the setting stays in force for
                                    // later calls too.
                                    p_ObjExchangeService.TraceFlags = TraceFlags.None;
                                    p_ObjExchangeService.TraceEnabled = false;
                                    // The conversion also rewrites objAppoItem.Start for all-day
                                    // events, moving it to midnight. Repeating the conversion on a
                                    // later pass gives the same value, because the time of day is
                                    // then zero.
                                    objAppointment = ConvertCalendarTOEWSCalendar(objAppoItem, p_ObjExchangeService);
                                    f_itemInfo.Type = ItemType.Appointment;

                                    if (objAppointment != null)
                                    {
                                        f_itemInfo.Subject = objAppoItem.Subject;
                                        f_itemInfo.FolderPath = objAppoItem.FolderPath;
                                        f_itemInfo.ExportedEntryID = objAppoItem.Appointment_ID.m_objFolderID.m_strFolderID + "_" + objAppoItem.Appointment_ID.strCalendarID;
                                        // SendToNone stores the meeting without sending
                                        // invitations to the attendees copied from the source
                                        // item.
                                        objAppointment.Save(f_tempFolderID, SendInvitationsMode.SendToNone);


                                        // IsAllDayEvent is applied only after the first save,
                                        // through an Update with AutoResolve that sends nothing to
                                        // attendees. The item is therefore written twice for
                                        // all-day events.
                                        if (objAppoItem.AllDayEvent)
                                        {
                                            objAppointment.IsAllDayEvent = true;
                                            objAppointment.Update(ConflictResolutionMode.AutoResolve, SendInvitationsOrCancellationsMode.SendToNone);

                                        }

                                        isSuccess = true;
                                        if (isSuccess)
                                        {
                                            try
                                            {
                                                // The ICS file is deleted only after the appointment
                                                // and any all-day update have been stored. A failed
                                                // delete is logged and does not change the result.
                                                if (File.Exists(objAppoItem.ICSPath))
                                                    File.Delete(objAppoItem.ICSPath);
                                            }
                                            catch (Exception exICSDel)
                                            {
                                                m_objLogFile.LogError("Office365Engine", strMethodName + ":ICSPath: ", exICSDel);
                                            }
                                        }
                                    }
                                    break;
                                #endregion

                                #region TASK

                                case "TORTEZA.SYSMESSAGINGITEMS.TASKITEM":
                                    objTaskItem = (TaskItem)f_genMsgItem;

                                    // Returns a non-null Task even if filling it failed part-way,
                                    // for the same reason as the other converters.
                                    objTask = ConvertTaskToEWSTask(objTaskItem, p_ObjExchangeService);
                                    f_itemInfo.Type = ItemType.Task;
                                    if (objTask != null)
                                    {
                                        f_itemInfo.Subject = objTaskItem.Subject;
                                        f_itemInfo.FolderPath = objTaskItem.FolderPath;
                                        f_itemInfo.ExportedEntryID = objTaskItem.Task_ID.m_objFolderID.m_strFolderID + "_" + objTaskItem.Task_ID.strTaskID;
                                        objTask.Save(f_tempFolderID);
                                        // DateTime.MinValue means there is no completion date. Any
                                        // later value is written again after the first save by an
                                        // Update with AutoResolve, even though the converter has
                                        // already set CompleteDate.
                                        if (objTaskItem.DateCompleted > DateTime.MinValue)
                                        {
                                            objTask.CompleteDate = objTaskItem.DateCompleted;
                                            objTask.Update(ConflictResolutionMode.AutoResolve);
                                        }
                                        isSuccess = true;
                                    }
                                    break;


                                #endregion

                                #region DLIST

                                case "TORTEZA.SYSMESSAGINGITEMS.DISTLISTITEM":
                                    // The as-cast cannot yield null here, because the type name
                                    // has already matched this case.
                                    DistListItem objDistListItem = f_genMsgItem as DistListItem;


                                    objContactGroup = ConvertDistListToEWSContactGroup(objDistListItem, p_ObjExchangeService);
                                    f_itemInfo.Type = ItemType.DistList;
                                    if (objContactGroup != null)
                                    {
                                        // Subject in ItemInfo comes from the EWS group's
                                        // DisplayName, which is the sanitised DLName, not from the
                                        // source item's subject.
                                        f_itemInfo.Subject = objContactGroup.DisplayName;
                                        f_itemInfo.FolderPath = objDistListItem.FolderPath;
                                        f_itemInfo.ExportedEntryID = objDistListItem.DistList_ID.m_objFolderID.m_strFolderID + "_" + objDistListItem.DistList_ID.strDistributionListID;
                                        objContactGroup.Save(f_tempFolderID);
                                        isSuccess = true;
                                    }
                                    break;
                                #endregion
                                #region JOURNAL

                                // Journal items are accepted but not exported. isSuccess stays
                                // false, so the loop runs its remaining passes and the caller
                                // receives false.
                                case "TORTEZA.SYSMESSAGINGITEMS.JOURNALITEM":
                                    break;
                                #endregion

                                #region NOTE

                                // Note items are treated the same way: nothing is converted or
                                // saved, and false is returned after three passes.
                                case "TORTEZA.SYSMESSAGINGITEMS.NOTEITEM":
                                    break;
                                #endregion
                                // Any other type name ends up here, with the same result as
                                // journal and note items.
                                default:
                                    break;
                            }
                        }


                        catch (ServerBusyException SBEx)
                        {
                            // Busy and throttling errors from EWS are logged first. If DNS still
                            // resolves and the message matches one of the transient texts below,
                            // the next attempt waits three minutes; any other message ends addItem
                            // with false.
                            m_objLogFile.LogError("Office365Engine", strMethodName, SBEx);
                            if (InternetConnection() == true)
                            {
                                m_objLogFile.LogError("Office365Engine", strMethodName, ": " + SBEx.Message + " : " + iCount);
                                if (SBEx.Message.Contains("The underlying connection was closed") || SBEx.Message.Contains("Unable to read data from the transport connection")
                                    || SBEx.Message.Contains("The mailbox database is temporarily unavailable"))
                                {
                                    // 3*60*1000 = 180,000 ms. Over three attempts an item can
                                    // therefore spend up to nine minutes in this handler alone
                                    // before false is returned.
                                    System.Threading.Thread.Sleep(3*60*1000);
                                }
                                else if (SBEx.Message.Contains("Try again later."))
                                {
                                    System.Threading.Thread.Sleep(3 * 60 * 1000);
                                }
                                else
                                {
                                    // The busy text did not match a known transient case, so the
                                    // item is given up without further attempts.
                                    return isSuccess;
                                }
                            }
                            else
                            {
                                return isSuccess;
                            }
                        }
                        catch (Exception exinner)
                        {
                            // These three server messages mean the target folder's class does not
                            // accept the item type. The recovery saves the item into the matching
                            // well-known folder, then moves it into the requested folder.
                            if (exinner.Message.Contains("Cannot create a calendar item in a non-calendar folder") || exinner.Message.Contains("Cannot create a task in a non-task Folder")
                                || exinner.Message.Contains("Cannot create a contact in a non-contact folder"))
                            {
                                try
                                {
                                    // Mail has no case here, so a mail rejected for folder class
                                    // is not recovered. Contacts and lists both go through the
                                    // Contacts folder.
                                    switch (strItemType)
                                    {

                                        case "TORTEZA.SYSMESSAGINGITEMS.APPOINTMENTITEM":
                                            // objAppointment is the object built during this
                                            // attempt. Its conversion succeeded and only the save
                                            // into the target folder was refused, so it can be
                                            // saved directly.
                                            objAppointment.Save(WellKnownFolderName.Calendar, SendInvitationsMode.SendToNone);
                                            if (objAppoItem.AllDayEvent)
                                            {
                                                objAppointment.IsAllDayEvent = true;
                                                objAppointment.Update(ConflictResolutionMode.AutoResolve, SendInvitationsOrCancellationsMode.SendToNone);

                                            }
                                            List<ItemId> allitems1 = new List<ItemId>();
                                            allitems1.Add(objAppointment.Id);
                                            // MoveItems moves the new item from the Calendar
                                            // folder to f_tempFolderID. The response collection it
                                            // returns is not inspected here.
                                            p_ObjExchangeService.MoveItems(allitems1, f_tempFolderID);

                                            isSuccess = true;
                                            break;
                                        case "TORTEZA.SYSMESSAGINGITEMS.TASKITEM":
                                            // Tasks follow the same save, optional completion-date
                                            // update and move pattern through the Tasks folder.
                                            objTask.Save(WellKnownFolderName.Tasks);
                                            if (objTaskItem.DateCompleted > DateTime.MinValue)
                                            {
                                                objTask.CompleteDate = objTaskItem.DateCompleted;
                                                objTask.Update(ConflictResolutionMode.AutoResolve);
                                            }
                                            List<ItemId> allitems2 = new List<ItemId>();
                                            allitems2.Add(objTask.Id);
                                            p_ObjExchangeService.MoveItems(allitems2, f_tempFolderID);
                                            isSuccess = true;
                                            break;
                                        case "TORTEZA.SYSMESSAGINGITEMS.CONTACTITEM":
                                            // Contacts and contact groups are saved into the
                                            // Contacts folder before the move.
                                            objContact.Save(WellKnownFolderName.Contacts);
                                            List<ItemId> allitems3 = new List<ItemId>();
                                            allitems3.Add(objContact.Id);
                                            p_ObjExchangeService.MoveItems(allitems3, f_tempFolderID);
                                            isSuccess = true;
                                            break;
                                        case "TORTEZA.SYSMESSAGINGITEMS.DISTLISTITEM":
                                            objContactGroup.Save(WellKnownFolderName.Contacts);
                                            List<ItemId> allitems4 = new List<ItemId>();
                                            allitems4.Add(objContactGroup.Id);
                                            p_ObjExchangeService.MoveItems(allitems4, f_tempFolderID);
                                            isSuccess = true;
                                            break;
                                    }
                                }
                                catch (Exception exEr)
                                {
                                    // If the recovery itself throws, the error is logged and
                                    // isSuccess stays false, so the loop starts another full
                                    // attempt from conversion onwards.
                                    m_objLogFile.LogError("Office365Engine", strMethodName, exEr);
                                }
                            }
                            else if (InternetConnection()==true)
                            {
                                // Other errors are retried only while DNS still resolves. The
                                // message and attempt number are logged, then the transient texts
                                // decide between a wait and giving up.
                                m_objLogFile.LogError("Office365Engine", strMethodName, ": " + exinner.Message + " : " + iCount);
                                if (exinner.Message.Contains("The underlying connection was closed") || exinner.Message.Contains("Unable to read data from the transport connection")
                                    || exinner.Message.Contains("The mailbox database is temporarily unavailable"))
                                {
                                    // The wait for generic exceptions is one minute (60,000 ms),
                                    // against three minutes for ServerBusyException.
                                    System.Threading.Thread.Sleep(1 * 60 * 1000);
                                }
                                else if (exinner.Message.Contains("Try again later."))
                                {
                                    System.Threading.Thread.Sleep(1 * 60 * 1000);
                                }
                                else
                                {
                                    return isSuccess;
                                }
                            }
                            else
                            {
                                // With no DNS resolution the error is logged and the item is given
                                // up at once, without waiting.
                                m_objLogFile.LogError("Office365Engine", strMethodName, exinner);
                                return isSuccess;
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Exceptions thrown from inside the inner catch handlers end up here. They are
                // logged and the current isSuccess is returned, which is false unless a save had
                // already succeeded.
                m_objLogFile.LogError("Office365Engine", strMethodName, ex);
            }


            ///
            /// Return true if message exported success else false.
            ///
            return isSuccess;
        }

        /// <summary>
        /// Saves one EWS message into a folder with up to three attempts and reports the last
        /// exception text through p_strMeg, which addItem reads for MIME errors. Known transient
        /// texts lead to a wait and another attempt; any other error returns false at once.
        /// </summary>
        private bool SaveMail(EmailMessage p_objEWSMailItem, FolderId p_objFoderID, ref string p_strMeg)

        {
            string strMethodName = "SaveMail";
            bool isSuccess = false;
            try
            {
                if (p_objEWSMailItem != null && p_objFoderID != null)
                {
                    // After a successful save the loop breaks, so a message is never saved twice
                    // by this method.
                    for (int iErrorCount = 1; iErrorCount <= 3; iErrorCount++)
                    {
                        try
                        {

                            if (isSuccess == false)
                            {
                                p_objEWSMailItem.Save(p_objFoderID);
                                isSuccess = true;
                                break;
                            }

                        }
                        catch (ServerBusyException e)
                        {
                            // p_strMeg is overwritten on every failure, so the caller only sees
                            // the most recent exception message.
                            p_strMeg = e.Message;
                            m_objLogFile.LogError("Office365Engine", strMethodName, e);
                            // Four transient texts are matched case-sensitively. Each match is
                            // followed by a three-minute sleep, so three busy replies in a row
                            // cost nine minutes before false is returned.
                            if (e.Message.Contains("The underlying connection was closed") || e.Message.Contains("Unable to read data from the transport connection") || e.Message.Contains("The mailbox database is temporarily unavailable")
                                || e.Message.Contains("Try again later."))
                            {
                                System.Threading.Thread.Sleep(3*60 * 1000);
                            }
                            else
                            {
                                return isSuccess;
                            }
                        }
                        catch (ServiceLocalException e)
                        {
                            // Client-side EWS errors get the same transient handling as busy
                            // errors but are not logged. Their text still reaches addItem through
                            // p_strMeg.
                            p_strMeg = e.Message;

                            if (e.Message.Contains("The underlying connection was closed") || e.Message.Contains("Unable to read data from the transport connection") || e.Message.Contains("The mailbox database is temporarily unavailable")
                                || e.Message.Contains("Try again later."))
                            {
                                System.Threading.Thread.Sleep(3*60 * 1000);
                            }
                            else
                            {
                                return isSuccess;
                            }
                        }
                        catch (Exception e)
                        {
                            p_strMeg = e.Message;
                            // Generic errors lead to another attempt only while DNS resolves. The
                            // wait is one minute, and any non-transient text ends the method with
                            // false.
                            if (InternetConnection()==true)
                            {
                                m_objLogFile.LogError("Office365Engine", strMethodName, ": " + e.Message + " : " + iErrorCount);
                                if (e.Message.Contains("The underlying connection was closed") || e.Message.Contains("Unable to read data from the transport connection") || e.Message.Contains("The mailbox database is temporarily unavailable")
                                    || e.Message.Contains("Try again later."))
                                {
                                    System.Threading.Thread.Sleep(1 * 60 * 1000);
                                }
                                else
                                {
                                    return isSuccess;
                                }
                            }
                            else
                            {
                                return isSuccess;
                            }
                        }
                    }
                }
            }

            catch (Exception ex)
            {
                m_objLogFile.LogError("Office365Engine", strMethodName, ex);
            }
            finally
            {
                p_objEWSMailItem = null;
            }

            return isSuccess;
        }

        /// <summary>
        /// MSG
        /// Checks if thee is an active internet connection
        /// </summary>
        /// <returns>True if there is an active internet connection, false otherwise</returns>
        private bool InternetConnection()
        {
            try
            {
                // Resolves one host name and treats a successful DNS lookup as connectivity; the
                // EWS endpoint itself is not contacted. The host comes from the InternetCheckHost
                // app setting, or from a fixed public host name when that key is missing.
                System.Net.Dns.GetHostEntry(System.Configuration.ConfigurationManager.AppSettings["InternetCheckHost"] ?? "www.google.com");
                return true;
            }
            catch (Exception)
            {
                // Every failure, whether a resolution error or a configuration read error, counts
                // as no connection.
                return false;
            }
        }
        #endregion Save Methods

        #region Conversion Methods
        /// <summary>
        /// MSG
        /// To Add a folder with GEnericFolder object.
        /// the folder provided to be the Full Folder path.
        /// </summary>
        /// <param name="p_objFolder">Folder to be added.</param>
        /// <param name="p_objExchangeService">EWS object to be processed</param>
        /// <returns>Exchange Web service FOlder object.</returns>
        internal Microsoft.Exchange.WebServices.Data.Folder AddFolder(TORTEZA.SysMessagingItems.Folder p_objFolder, ExchangeService p_objExchangeService)
        {
            // Walks a backslash-separated path from the message root. Each segment is created, or
            // found when creation throws, and becomes the parent of the next one; the folder for
            // the last segment is returned. Example: the path Archive\Projects gives Archive under
            // the root, then Projects under Archive.
            string strMethodName = "AddFolder";
            string[] arrFolder = null;
            char[] chArrSeperator = { '\\' };
            Folder objNewFolder = null;
            Folder objParentFolder = null;
            try
            {
                // An empty path returns null without contacting the server. A null p_objFolder
                // throws here; the exception is logged and null is returned.
                if (string.IsNullOrEmpty(p_objFolder.m_folderPath))
                    return objNewFolder;

                // RemoveEmptyEntries drops empty segments, so a leading, trailing or doubled
                // backslash does not produce an empty folder name.
                arrFolder = p_objFolder.m_folderPath.Split(chArrSeperator, StringSplitOptions.RemoveEmptyEntries);

                /// BInding Current Folder to the message root folder
                ///
                objParentFolder = Microsoft.Exchange.WebServices.Data.Folder.Bind(p_objExchangeService, WellKnownFolderName.MsgFolderRoot);

                /// Iterationg thorugh all Folder name to check if its present or not
                /// If not then Create the folder and move to its FolderID.
                ///
                if (arrFolder != null)
                {
                    for (int i = 0; i < arrFolder.Length; i++)
                    {
                        string strFolderName = arrFolder[i];
                        try
                        {
                            if (!string.IsNullOrEmpty(strFolderName))
                            {
                                objNewFolder = new Folder(p_objExchangeService);

                                // Every segment, including the intermediate ones, is created with
                                // the folder class that GetFolderType derives from
                                // p_objFolder.m_FolderType.
                                if (!string.IsNullOrEmpty(p_objFolder.m_FolderType.ToString()))
                                {
                                    objNewFolder.FolderClass = GetFolderType(p_objFolder.m_FolderType.ToString());
                                }
                                objNewFolder.DisplayName = strFolderName;
                                objNewFolder.Save(objParentFolder.Id);
                                // The folder just saved becomes the parent for the next segment,
                                // which is how the path is descended one level at a time.
                                objParentFolder = objNewFolder;
                            }
                        }
                        catch (Exception)
                        { 
                            //To add existing folder find the folder and move to its folder ID
                            List<SearchFilter> arrFilter = new List<SearchFilter>();
                            // Creating a folder that already exists throws, so this handler looks
                            // the name up under the current parent. A full-string,
                            // case-insensitive filter returns at most 10 folders, and an exact
                            // upper-case comparison picks the one that becomes the next parent.
                            arrFilter.Add(new SearchFilter.ContainsSubstring(FolderSchema.DisplayName, strFolderName, ContainmentMode.FullString, ComparisonMode.IgnoreCase));
                            SearchFilter sf = new SearchFilter.SearchFilterCollection(LogicalOperator.Or, arrFilter.ToArray());
                            FindFoldersResults allFolders = p_objExchangeService.FindFolders(objParentFolder.Id, sf, new FolderView(10));
                            // When no returned folder matches, objParentFolder is unchanged, so
                            // the next segment is created under the same parent as this one.
                            if (allFolders != null)
                            {
                                foreach (Folder objTempFolder in allFolders.Folders)
                                {
                                    try
                                    {
                                        if (objTempFolder.DisplayName.ToUpper() == arrFolder[i].ToUpper())
                                        {

                                            objNewFolder = objTempFolder;
                                            objParentFolder = objTempFolder;
                                            break;
                                        }
                                    }
                                    catch (Exception)
                                    {
                                    }
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception exFolderCreate)
            {
                // Errors outside the per-segment handling, such as the root bind failing or
                // FindFolders throwing, are logged. The folder reached so far is returned.
                m_objLogFile.LogError("Office365Engine", strMethodName, exFolderCreate);
            }
            return objNewFolder;
        }
        /// <summary>
        /// MSG
        /// To Add Folder Incrementally to a single parent folder.
        /// you need to provide ParentFolder ID.
        /// </summary>
        /// <param name="p_ParentFolderID">Folder id of Parent Folder.</param>
        /// <param name="p_FolderName">Name of the folder to be added.</param>
        /// <param name="p_FolderClass"></param>
        /// <param name="p_objExchangeService">EWS object to process is web service calls</param>
        /// <returns>EWS FOlder objec.</returns>
        internal Microsoft.Exchange.WebServices.Data.Folder AddFolder(FolderId p_ParentFolderID, string p_FolderName, string p_FolderClass, ExchangeService p_objExchangeService)
        {
            // Creates one child folder under p_ParentFolderID, choosing a typed folder class from
            // the class name. If creation throws, the existing child with that name is returned
            // instead. An empty name returns null without any server call.
            string strMethodName = "AddFolder";
            Microsoft.Exchange.WebServices.Data.Folder objNewFolder = null;
            try
            {
                if (!string.IsNullOrEmpty(p_FolderName))
                {
                    // Matching is exact and case-sensitive. CONTACTGROUP shares the contacts
                    // folder type, and any other value, including null or NOTE, becomes a plain
                    // folder with the IPF.Note class.
                    switch (p_FolderClass)
                    {
                        case "APPOINTMENT":
                            objNewFolder = new CalendarFolder(p_objExchangeService);
                            break;
                        case "CONTACT":
                            objNewFolder = new ContactsFolder(p_objExchangeService);
                            break;
                        case "CONTACTGROUP":
                            objNewFolder = new ContactsFolder(p_objExchangeService);
                            break;
                        case "TASK":
                            objNewFolder = new TasksFolder(p_objExchangeService);
                            break;
                        default:
                            objNewFolder = new Folder(p_objExchangeService);
                            objNewFolder.FolderClass = "IPF.Note";
                            break;

                    }


                    objNewFolder.DisplayName = p_FolderName;
                    // Save throws when a child with this name already exists, which sends control
                    // to the lookup in the handler below.
                    objNewFolder.Save(p_ParentFolderID);
                }
            }
            catch (Exception exFolderExists)
            {
                //To add existing folder find the folder and move to its folder ID
                List<SearchFilter> arrFilter = new List<SearchFilter>();
                arrFilter.Add(new SearchFilter.ContainsSubstring(FolderSchema.DisplayName, p_FolderName, ContainmentMode.FullString, ComparisonMode.IgnoreCase));
                SearchFilter sf = new SearchFilter.SearchFilterCollection(LogicalOperator.Or, arrFilter.ToArray());
                // The lookup is not wrapped in its own try, so a failure of FindFolders itself
                // reaches the caller. Only the first 10 matches are examined.
                FindFoldersResults allFolders = p_objExchangeService.FindFolders(p_ParentFolderID, sf, new FolderView(10));
                if (allFolders != null)
                {
                    foreach (Folder objfold in allFolders.Folders)
                    {
                        try
                        {
                            // Matching is by upper-cased display name, so "projects" finds
                            // "Projects". The first exact match wins.
                            if (objfold.DisplayName.ToUpper() == p_FolderName.ToUpper())
                            {
                                objNewFolder = objfold;
                                break;
                            }
                        }
                        catch (Exception)
                        {
                            m_objLogFile.LogError("Office365Engine", strMethodName, exFolderExists);
                        }
                    }
                }
            }
            return objNewFolder;

        }

        /// <summary>
        /// MSG
        /// to create a new folder and store it under the Message Root folder.
        /// </summary>
        /// <param name="p_FolderName">Name of the Folder.</param>
        /// <param name="p_FolderClass">what type of folder is required.</param>
        /// <param name="p_objExchangeService">EWS object to process is web service calls</param>
        /// <returns>FOlder added.</returns>
        internal Microsoft.Exchange.WebServices.Data.Folder AddFolder(string p_FolderName, string p_FolderClass, ExchangeService p_objExchangeService)
        {
            // Same as the parent-id overload, except that the parent is the message root, which is
            // bound first. If that bind throws, objRootFolder stays null and the handler returns
            // null straight away.
            string strMethodName = "AddFolder";
            Microsoft.Exchange.WebServices.Data.Folder objNewFolder = null;
            Microsoft.Exchange.WebServices.Data.Folder objRootFolder = null;
            try
            {
                objRootFolder = Microsoft.Exchange.WebServices.Data.Folder.Bind(p_objExchangeService, WellKnownFolderName.MsgFolderRoot);
                if (!string.IsNullOrEmpty(p_FolderName))
                {
                    switch (p_FolderClass)
                    {
                        case "APPOINTMENT":
                            objNewFolder = new CalendarFolder(p_objExchangeService);
                            break;
                        case "CONTACT":
                            objNewFolder = new ContactsFolder(p_objExchangeService);
                            break;
                        case "CONTACTGROUP":
                            objNewFolder = new ContactsFolder(p_objExchangeService);
                            break;
                        case "TASK":
                            objNewFolder = new TasksFolder(p_objExchangeService);
                            break;
                        default:
                            objNewFolder = new Folder(p_objExchangeService);
                            objNewFolder.FolderClass = "IPF.Note";
                            break;

                    }
                    objNewFolder.DisplayName = p_FolderName;
                    objNewFolder.Save(objRootFolder.Id);
                }
            }
            catch (Exception exFolderExists)
            {
                // Without a root id no lookup is possible, so the method returns whatever
                // objNewFolder holds, which is null because the bind comes before it is created.
                if (objRootFolder == null)
                    return objNewFolder;
                //To add existing folder find the folder and move to its folder ID
                List<SearchFilter> arrFilter = new List<SearchFilter>();
                arrFilter.Add(new SearchFilter.ContainsSubstring(FolderSchema.DisplayName, p_FolderName, ContainmentMode.FullString, ComparisonMode.IgnoreCase));
                SearchFilter sf = new SearchFilter.SearchFilterCollection(LogicalOperator.Or, arrFilter.ToArray());
                FindFoldersResults allFolders = p_objExchangeService.FindFolders(objRootFolder.Id, sf, new FolderView(10));
                if (allFolders != null)
                {
                    foreach (Folder objfold in allFolders.Folders)
                    {
                        try
                        {
                            if (objfold.DisplayName.ToUpper() == p_FolderName.ToUpper())
                            {
                                objNewFolder = objfold;
                                break;
                            }
                        }
                        catch (Exception)
                        {
                            m_objLogFile.LogError("Office365Engine", strMethodName, exFolderExists);
                        }
                    }
                }
            }
            return objNewFolder;

        }
        /// <summary>
        /// Builds an unsaved EmailMessage from a Mail. With an EML file on disk, its bytes become
        /// the MIME content and selected fields are set on top; otherwise each field, the body and
        /// the attachments are set one by one. Importance, sensitivity, read state, times and flags
        /// are applied in both cases. The message is created before any try, so the result is never
        /// null.
        /// </summary>
        internal EmailMessage ConvertGenericEmailToEWSEmail(Mail p_tempMail, ExchangeService p_objExchangeService)
        {
            EmailMessage objEWSMailItem = new EmailMessage(p_objExchangeService);

            // Recipient strings are split on both semicolons and commas, so a display name that
            // contains a comma is broken into separate recipient entries.
            char[] chArrFilter = { ';', ',' };

            string strResult = "";
            try
            {
                if (p_tempMail != null)
                {
                    // A missing file, or a null or empty path, selects the field-by-field branch
                    // further down, because File.Exists returns false for null and empty paths.
                    if (File.Exists(p_tempMail.m_strEMLFilePath))
                    {

                        try
                        {
                            byte[] inBytes = null;
                            using (FileStream fs = new FileStream(p_tempMail.m_strEMLFilePath, FileMode.Open))
                            {

                                inBytes = new byte[fs.Length];
                                fs.Read(inBytes, 0, inBytes.Length);
                                fs.Close();
                            }
                            // The file bytes are attached unchanged as MIME content labelled UTF8.
                            // The fields assigned below are set on the same EWS object on top of
                            // this content.
                            objEWSMailItem.MimeContent = new MimeContent("UTF8", inBytes);
                            if (!string.IsNullOrEmpty(p_tempMail.To))
                            {
                                // The recipient list is cleared before the source To value is
                                // added, so only the entries from p_tempMail.To remain on the
                                // object.
                                objEWSMailItem.ToRecipients.Clear();
                                if (p_tempMail.To.Contains(";") || p_tempMail.To.Contains(","))
                                {
                                    string[] arrTo = p_tempMail.To.Split(chArrFilter, StringSplitOptions.RemoveEmptyEntries);

                                    foreach (string strTo in arrTo)
                                    {
                                        ///CR1196
                                        ///Invalid character in the email resulting in faliure
                                        objEWSMailItem.ToRecipients.Add(m_regEx.Replace(strTo, m_replacementString));
                                    }
                                }
                                else
                                    objEWSMailItem.ToRecipients.Add(m_regEx.Replace(p_tempMail.To, m_replacementString));
                            }

                            if (!string.IsNullOrEmpty(p_tempMail.CC))
                            {
                                objEWSMailItem.CcRecipients.Clear();
                                if (p_tempMail.CC.Contains(";") || p_tempMail.CC.Contains(","))
                                {
                                    string[] arrCC = p_tempMail.CC.Split(chArrFilter, StringSplitOptions.RemoveEmptyEntries);

                                    foreach (string strCC in arrCC)
                                    {
                                        ///CR1196
                                        ///Invalid character in the email resulting in failure
                                        objEWSMailItem.CcRecipients.Add(m_regEx.Replace(strCC, m_replacementString));
                                    }
                                }
                                else
                                    objEWSMailItem.CcRecipients.Add(m_regEx.Replace(p_tempMail.CC, m_replacementString));
                            }

                            if (!string.IsNullOrEmpty(p_tempMail.BCC))
                            {
                                objEWSMailItem.BccRecipients.Clear();
                                if (p_tempMail.BCC.Contains(";") || p_tempMail.BCC.Contains(","))
                                {
                                    string[] arrBCC = p_tempMail.BCC.Split(chArrFilter, StringSplitOptions.RemoveEmptyEntries);

                                    foreach (string strBCC in arrBCC)
                                    {
                                        ///CR1196
                                        ///Invalid character in the email resulting in faliure
                                        objEWSMailItem.BccRecipients.Add(m_regEx.Replace(strBCC, m_replacementString));
                                    }
                                }
                                else
                                    objEWSMailItem.BccRecipients.Add(m_regEx.Replace(p_tempMail.BCC, m_replacementString));
                            }

                            if (!string.IsNullOrEmpty(p_tempMail.Subject))
                            {
                                objEWSMailItem.Subject = null;
                                ///CR1196
                                ///Invalid character in the email resulting in faliure
                                objEWSMailItem.Subject = m_regEx.Replace(p_tempMail.Subject, m_replacementString);
                            }

                            // The on-behalf-of address is written to From, while the sender's own
                            // address and name go to Sender, so the two roles stay separate.
                            if (!string.IsNullOrEmpty(p_tempMail.SentOnBehalfOfEmailAddress))
                            {
                                objEWSMailItem.From = new EmailAddress();
                                ///CR1196
                                ///Invalid character in the email resulting in faliure
                                objEWSMailItem.From.Address = m_regEx.Replace(p_tempMail.SentOnBehalfOfEmailAddress, m_replacementString);
                            }

                            // A Sender object is created if either the address or the name exists,
                            // and each part is filled only when present.
                            if (!string.IsNullOrEmpty(p_tempMail.SenderEmailAddress) || !string.IsNullOrEmpty(p_tempMail.SenderName))
                            {
                                objEWSMailItem.Sender = new EmailAddress();
                                if (!string.IsNullOrEmpty(p_tempMail.SenderEmailAddress))
                                    ///CR1196
                                    ///Invalid character in the email resulting in faliure
                                    objEWSMailItem.Sender.Address = m_regEx.Replace(p_tempMail.SenderEmailAddress, m_replacementString);
                                if (!string.IsNullOrEmpty(p_tempMail.SenderName))
                                    ///CR1196
                                    ///Invalid character in the email resulting in faliure
                                    objEWSMailItem.Sender.Name = m_regEx.Replace(p_tempMail.SenderName, m_replacementString);
                            }

                            // Body sources are tried in this order: raw HTML bytes, HTMLBody text,
                            // RTF, then plain text. Only the first one present is used.
                            if (p_tempMail.ByteArrHtmlBody != null)
                            {
                                if (p_tempMail.ByteArrHtmlBody != null)
                                {
                                    byte[] inHtmlBytes = p_tempMail.ByteArrHtmlBody;

                                    // The stored code page decodes the bytes first. A code page of
                                    // zero or less falls back to the system's default encoding.
                                    if (p_tempMail.InternetCodepage > 0)
                                        strResult = Encoding.GetEncoding(p_tempMail.InternetCodepage).GetString(inHtmlBytes);
                                    else
                                        strResult = Encoding.Default.GetString(inHtmlBytes);

                                    /// Start CR #1028 : Non -English character message not migrated correctly .
                                    /// Get the encoding from the HTML and decode it appropriately.                                    
                                    if (strResult.Contains("charset="))
                                    {
                                        // If the decoded HTML declares a charset, the bytes are
                                        // decoded again with it. Example: for ...charset=utf-8">
                                        // the slice after the 8-character prefix runs to the first
                                        // '>', '/', space, tab, CR or LF. That gives utf-8" (6
                                        // characters), and the quote is removed below.
                                        int iIndex = strResult.IndexOf("charset=");
                                        string strHtml = strResult.Substring(iIndex, strResult.Length - iIndex);
                                        iIndex = iIndex + 8; //lenght of charset=

                                        // The search starts at offset 8 of the slice, so
                                        // terminators are looked for only after the prefix. If
                                        // none is found, the rest of the document is taken and
                                        // iLast becomes its length minus 8.
                                        int iLast = strHtml.IndexOfAny(new char[] { '>', '/', ' ', '\t', '\r', '\n' }, 8);
                                        iLast = (iLast < 0 ? strHtml.Length : iLast) - 8; //lenght of charset=

                                        string strencoding = strResult.Substring(iIndex, iLast);
                                        ///HTML encoding in some time comes as [charset="utf-8]
                                        if (strencoding.Contains("\""))
                                        {
                                            strencoding = strencoding.Replace("\"", "");
                                        }
                                        // An unknown charset name makes GetEncoding throw. The
                                        // handler below logs it and skips the rest of this block,
                                        // such as categories, while the settings after the block
                                        // still run.
                                        strResult = Encoding.GetEncoding(strencoding).GetString(inHtmlBytes);
                                    }
                                    /// End CR #1028 : Non -English character message not migrated correctly .

                                    ///CR1196
                                    ///Invalid character in the email resulting in faliure
                                    strResult = m_regEx.Replace(strResult, m_replacementString);
                                    // Assigning a string creates a new body through implicit
                                    // conversion, and the next line switches that body's type to
                                    // HTML.
                                    objEWSMailItem.Body = strResult;
                                    objEWSMailItem.Body.BodyType = BodyType.HTML;
                                }
                            }
                            else if (!string.IsNullOrEmpty(p_tempMail.HTMLBody))
                            {
                                if (p_tempMail.HTMLBody != null)
                                {
                                    if (p_tempMail.ByteArrHtmlBody != null)
                                    {

                                        byte[] inHtmlBytes = p_tempMail.ByteArrHtmlBody;

                                        if (p_tempMail.InternetCodepage > 0)
                                            strResult = Encoding.GetEncoding(p_tempMail.InternetCodepage).GetString(inHtmlBytes);
                                        else
                                            strResult = Encoding.Default.GetString(inHtmlBytes);
                                        ///CR1196
                                        ///Invalid character in the email resulting in failure
                                        objEWSMailItem.Body = m_regEx.Replace(strResult, m_replacementString);
                                    }
                                    else
                                    {
                                        ///CR1196
                                        ///Invalid character in the email resulting in faliure
                                        objEWSMailItem.Body = m_regEx.Replace(p_tempMail.HTMLBody, m_replacementString);
                                    }
                                    // Both the decoded bytes and the HTMLBody text are marked as
                                    // HTML, whichever of them supplied the content.
                                    objEWSMailItem.Body.BodyType = BodyType.HTML;
                                }
                            }
                            else if (!string.IsNullOrEmpty(p_tempMail.RTFBody))
                            {

                                if (p_tempMail.RTFBody != null && p_tempMail.RTFBody != "")
                                {

                                    // RTF is first converted to HTML by MailManipulator. Only if
                                    // that yields nothing is the sanitised RTF loaded into a
                                    // RichTextBox.
                                    RichTextBox newRTFBox = new System.Windows.Forms.RichTextBox();
                                    TORTEZA.MessagingHelper.MailManipulator objMailMani = new TORTEZA.MessagingHelper.MailManipulator();

                                    objEWSMailItem.Body = objMailMani.Convert_RTF_to_HTML_UsingAspose(p_tempMail.RTFBody);
                                    if (objEWSMailItem.Body == null || string.IsNullOrEmpty(objEWSMailItem.Body.Text))
                                    {
                                        ///CR 1196 - Special characters causing failure.
                                        newRTFBox.Rtf = m_regEx.Replace(p_tempMail.RTFBody, m_replacementString);
                                        ///CR 1196 - ASSIGNING RTF WITH HTML because it has rendering imbalance on outlook.
                                        if (!string.IsNullOrEmpty(newRTFBox.Rtf))
                                        {
                                            // The body receives the RTF markup the control
                                            // produces, not its plain text. The contact, list,
                                            // appointment and task converters use the control's
                                            // Text at this point instead.
                                            objEWSMailItem.Body = newRTFBox.Rtf;
                                        }
                                        newRTFBox.Dispose();
                                    }
                                }

                            }
                            else
                            {
                                if (p_tempMail.Body != null && p_tempMail.Body != "")
                                    ///CR1196
                                    ///Invalid character in the email resulting in faliure
                                    objEWSMailItem.Body = new Microsoft.Exchange.WebServices.Data.MessageBody(BodyType.Text, m_regEx.Replace(p_tempMail.Body, m_replacementString));
                               
                                // U+FFFE is removed from the plain-text body after sanitising,
                                // because the regex does not include that character.
                                if(!string.IsNullOrEmpty(p_tempMail.Body) && objEWSMailItem.Body.Text.Contains("\xfffe"))
                                {
                                    ///CR 1196 - Special characters causing failure.
                                    ///68040- ( Base text = 0xfffe  -  is causing failure.
                                    objEWSMailItem.Body.Text = objEWSMailItem.Body.Text.Replace("\xfffe", "");
                                }

                            }

                            // Each category is trimmed and then kept only if it consists solely of
                            // letters, digits, underscore, space, slash or ampersand. Example:
                            // "Work; R&D, Q1/Q2; Urgent!" keeps Work, R&D and Q1/Q2 and drops
                            // Urgent!.
                            if (!string.IsNullOrEmpty(p_tempMail.Categories))
                            {
                                char[] arrchSepr = { ',', ';' };
                                string[] strArrCategories = p_tempMail.Categories.Split(arrchSepr, StringSplitOptions.RemoveEmptyEntries);

                                // Clearing first means only the source categories remain on the
                                // message.
                                objEWSMailItem.Categories.Clear();

                                foreach (string strCategorie in strArrCategories)
                                {
                                    string str = strCategorie.Trim();
                                    bool isValidCategory = str.All(c => char.IsLetterOrDigit(c) || c.Equals('_') || c.Equals(' ') || c.Equals('/') || c.Equals('&'));
                                    str = m_regEx.Replace(str, m_replacementString);
                                    if (isValidCategory && !string.IsNullOrEmpty(str))
                                    {
                                      objEWSMailItem.Categories.Add(str);
                                    }

                                }
                            }
                        }
                        catch (Exception exSerializeMail)
                        {

                            // A failure inside this block is logged. Fields already set stay on
                            // the message, and the importance, read-state, time and flag settings
                            // further down still run.
                            m_objLogFile.LogError("Office365Engine", "ConvertGenericEmailToEWSEmail", exSerializeMail);
                        }
                    }
                    else
                    {
                        // Field-by-field conversion. It is used when there is no EML file,
                        // including after addItem has cleared the path because the server refused
                        // the MIME content.
                        if (!string.IsNullOrEmpty(p_tempMail.SentOnBehalfOfEmailAddress))
                        {
                            objEWSMailItem.From = new EmailAddress();
                            ///CR1196
                            ///Invalid character in the email resulting in faliure
                            objEWSMailItem.From.Address = m_regEx.Replace(p_tempMail.SentOnBehalfOfEmailAddress, m_replacementString);
                        }

                        if (!string.IsNullOrEmpty(p_tempMail.SenderEmailAddress) || !string.IsNullOrEmpty(p_tempMail.SenderName))
                        {
                            objEWSMailItem.Sender = new EmailAddress();
                            if (!string.IsNullOrEmpty(p_tempMail.SenderEmailAddress))
                               ///CR1196
                               ///Invalid character in the email resulting in faliure
                               objEWSMailItem.Sender.Address = m_regEx.Replace(p_tempMail.SenderEmailAddress, m_replacementString);
                            if (!string.IsNullOrEmpty(p_tempMail.SenderName))
                                ///CR1196
                                ///Invalid character in the email resulting in faliure
                                objEWSMailItem.Sender.Name = m_regEx.Replace(p_tempMail.SenderName, m_replacementString);
                        }
                        if (!string.IsNullOrEmpty(p_tempMail.To))
                        {
                            if (p_tempMail.To.Contains(";") || p_tempMail.To.Contains(","))
                            {
                                string[] arrTo = p_tempMail.To.Split(chArrFilter, StringSplitOptions.RemoveEmptyEntries);

                                foreach (string strTo in arrTo)
                                {
                                    ///CR1196
                                    ///Invalid character in the email resulting in faliure
                                    objEWSMailItem.ToRecipients.Add(m_regEx.Replace(strTo, m_replacementString));
                                }
                            }
                            else
                                ///CR1196
                                ///Invalid character in the email resulting in faliure
                                objEWSMailItem.ToRecipients.Add(m_regEx.Replace(p_tempMail.To, m_replacementString));
                        }

                        if (!string.IsNullOrEmpty(p_tempMail.CC))
                        {
                            if (p_tempMail.CC.Contains(";") || p_tempMail.CC.Contains(","))
                            {
                                string[] arrCC = p_tempMail.CC.Split(chArrFilter, StringSplitOptions.RemoveEmptyEntries);

                                foreach (string strCC in arrCC)
                                {
                                    ///CR1196
                                    ///Invalid character in the email resulting in faliure
                                    objEWSMailItem.CcRecipients.Add(m_regEx.Replace(strCC, m_replacementString));
                                }
                            }
                            else
                                ///CR1196
                                ///Invalid character in the email resulting in faliure
                                objEWSMailItem.CcRecipients.Add(m_regEx.Replace(p_tempMail.CC, m_replacementString));
                        }

                        if (!string.IsNullOrEmpty(p_tempMail.BCC))
                        {
                            if (p_tempMail.BCC.Contains(";") || p_tempMail.BCC.Contains(","))
                            {
                                string[] arrBCC = p_tempMail.BCC.Split(chArrFilter, StringSplitOptions.RemoveEmptyEntries);

                                foreach (string strBCC in arrBCC)
                                {
                                    ///CR1196
                                    ///Invalid character in the email resulting in faliure
                                    objEWSMailItem.BccRecipients.Add(m_regEx.Replace(strBCC, m_replacementString));
                                }
                            }
                            else
                                ///CR1196
                                ///Invalid character in the email resulting in faliure
                                objEWSMailItem.BccRecipients.Add(m_regEx.Replace(p_tempMail.BCC, m_replacementString));
                        }

                        if (!string.IsNullOrEmpty(p_tempMail.Subject))
                        {
                            ///CR1196
                            ///Invalid character in the email resulting in faliure
                            objEWSMailItem.Subject = m_regEx.Replace(p_tempMail.Subject, m_replacementString);
                        }

                        // The sender name is also written to From.Name, reusing the From object
                        // created for the on-behalf-of address if one exists.
                        if (!string.IsNullOrEmpty(p_tempMail.SenderName))
                        {
                            objEWSMailItem.From = objEWSMailItem.From ?? new EmailAddress();
                            ///CR1196
                            ///Invalid character in the email resulting in faliure
                            objEWSMailItem.From.Name = m_regEx.Replace(p_tempMail.SenderName, m_replacementString);
                        }

                        if (!string.IsNullOrEmpty(p_tempMail.Categories))
                        {
                            char[] arrchSepr = { ',', ';' };
                            string[] strArrCategories = p_tempMail.Categories.Split(arrchSepr, StringSplitOptions.RemoveEmptyEntries);

                            foreach (string strCategorie in strArrCategories)
                            {
                                string str = strCategorie.Trim();
                                // Unlike the MIME branch, the allowed characters here exclude the
                                // slash, so a category like "Q1/Q2" is dropped in this branch but
                                // kept in the other.
                                bool isValidCategory = str.All(c => char.IsLetterOrDigit(c) || c.Equals('_') || c.Equals(' ') || c.Equals('&'));
                                str = m_regEx.Replace(str, m_replacementString);
                                if (isValidCategory && !string.IsNullOrEmpty(str))
                                {
                                    objEWSMailItem.Categories.Add(str);
                                }

                            }
                        }

                        // Same byte decoding and charset detection as the MIME branch. Here no
                        // inner try surrounds it, so an unknown charset throws to the outer
                        // handler, which skips the attachments and every setting after them.
                        if (p_tempMail.ByteArrHtmlBody != null)
                        {
                            if (p_tempMail.ByteArrHtmlBody != null)
                            {
                                byte[] inHtmlBytes = p_tempMail.ByteArrHtmlBody;

                                if (p_tempMail.InternetCodepage > 0)
                                    strResult = Encoding.GetEncoding(p_tempMail.InternetCodepage).GetString(inHtmlBytes);
                                else
                                    strResult = Encoding.Default.GetString(inHtmlBytes);

                                /// Start CR #1028 : Non -English character message not migrated correctly .
                                /// Get the encoding from the HTML and decode it appropriately.
                                if (strResult.Contains("charset="))
                                {

                                    // Same worked example as above: the index of the 8-character
                                    // prefix, plus 8, is the start of the encoding name.
                                    int iIndex = strResult.IndexOf("charset=");
                                    string strHtml = strResult.Substring(iIndex, strResult.Length - iIndex);
                                    iIndex = iIndex + 8; //lenght of charset=

                                    int iLast = strHtml.IndexOfAny(new char[] { '>', '/', ' ', '\t', '\r', '\n' }, 8);
                                    iLast = (iLast < 0 ? strHtml.Length : iLast) - 8; //lenght of charset=

                                    string strencoding = strResult.Substring(iIndex, iLast);
                                 
                                    ///CR 1196 HTML encoding in some time comes as [charset="utf-8]
                                    if(strencoding.Contains("\""))
                                    {
                                        strencoding = strencoding.Replace("\"", "");
                                    }
                                    strResult = Encoding.GetEncoding(strencoding).GetString(inHtmlBytes);
                                }
                                /// End CR #1028 : Non -English character message not migrated correctly .

                                ///CR1196
                                ///Invalid character in the email resulting in faliure
                                strResult = m_regEx.Replace(strResult, m_replacementString);
                                objEWSMailItem.Body = strResult;
                                objEWSMailItem.Body.BodyType = BodyType.HTML;
                            }
                        }
                        else if (p_tempMail.HTMLBody != null)
                        {
                            if (p_tempMail.HTMLBody != null)
                            {
                                if (p_tempMail.ByteArrHtmlBody != null)
                                {

                                    byte[] inHtmlBytes = p_tempMail.ByteArrHtmlBody;

                                    if (p_tempMail.InternetCodepage > 0)
                                        strResult = Encoding.GetEncoding(p_tempMail.InternetCodepage).GetString(inHtmlBytes);
                                    else
                                        strResult = Encoding.Default.GetString(inHtmlBytes);
                                    ///CR1196
                                    ///Invalid character in the email resulting in failure
                                    objEWSMailItem.Body = m_regEx.Replace(strResult, m_replacementString);
                                }
                                else
                                {
                                    ///CR1196
                                    ///Invalid character in the email resulting in faliure
                                    objEWSMailItem.Body = m_regEx.Replace(p_tempMail.HTMLBody, m_replacementString);
                                }
                                objEWSMailItem.Body.BodyType = BodyType.HTML;
                            }
                        }
                        else if (p_tempMail.RTFBody != null)
                        {

                            if (p_tempMail.RTFBody != null && p_tempMail.RTFBody != "")
                            {

                                // RTF handling matches the MIME branch: HTML conversion first,
                                // then the raw RTF produced by the control as a fallback.
                                RichTextBox newRTFBox = new System.Windows.Forms.RichTextBox();
                                TORTEZA.MessagingHelper.MailManipulator objMailMani = new TORTEZA.MessagingHelper.MailManipulator();

                                objEWSMailItem.Body = objMailMani.Convert_RTF_to_HTML_UsingAspose(p_tempMail.RTFBody);
                                if (objEWSMailItem.Body == null || string.IsNullOrEmpty(objEWSMailItem.Body.Text))
                                {
                                    ///CR 1196 - Special characters causing failure.
                                    string strRTFBody = m_regEx.Replace(p_tempMail.RTFBody, m_replacementString);

                                    newRTFBox.Rtf = strRTFBody;
                                    ///CR 1196 - ASSIGNING RTF WITH HTML because it has rendering imbalance on outlook.
                                    if (!string.IsNullOrEmpty(newRTFBox.Rtf))
                                    {
                                        objEWSMailItem.Body = newRTFBox.Rtf;
                                    }
                                    newRTFBox.Dispose();
                                }
                            }

                        }
                        else
                        {
                            if (p_tempMail.Body != null && p_tempMail.Body != "")
                                ///CR1196
                                ///Invalid character in the email resulting in faliure
                                objEWSMailItem.Body = new Microsoft.Exchange.WebServices.Data.MessageBody(BodyType.Text, m_regEx.Replace(p_tempMail.Body, m_replacementString));

                            if (!string.IsNullOrEmpty(p_tempMail.Body) && objEWSMailItem.Body.Text.Contains("\xfffe"))
                            {
                                ///CR 1196 - Special characters causing failure.
                                ///68040- ( Base text = 0xfffe  -  is causing failure.
                                objEWSMailItem.Body.Text = objEWSMailItem.Body.Text.Replace("\xfffe", "");
                            }

                        }

                        // Only this branch copies attachments. In the MIME branch they travel
                        // inside the EML content.
                        if (p_tempMail.Attachments != null && p_tempMail.Attachments.Count > 0)
                        {
                            objEWSMailItem.Attachments.Clear();
                            foreach (Attachment objAttach in p_tempMail.Attachments)
                            {
                                try
                                {
                                    // Embedded messages are written to a temporary .eml or .msg
                                    // file by MailManipulator, read back as bytes, attached under
                                    // the cleaned name, and the temporary file is deleted.
                                    if (objAttach.IsEmbeded)
                                    {
                                        string strAttachName = "";
                                        Mail objTempMail = (Mail)objAttach.EmbeddedMessage;
                                        TORTEZA.MessagingHelper.MailManipulator objMailManipulator = new TORTEZA.MessagingHelper.MailManipulator();
                                        // Characters that are invalid in file names or paths are
                                        // removed from objAttach.FileName in place, so the
                                        // caller's Attachment object is changed too.
                                        string strInvalidCharacters = new string(Path.GetInvalidFileNameChars()) + new string(Path.GetInvalidPathChars());
                                        foreach (char c in strInvalidCharacters)
                                        {
                                            // Remove all invalid characters
                                            objAttach.FileName = objAttach.FileName.Replace(c.ToString(), "");
                                        }
                                        // A name without an extension gets objAttach.Extension
                                        // appended. Example: "Minutes" with ".msg" becomes
                                        // "Minutes.msg".
                                        if (string.IsNullOrEmpty(Path.GetExtension(objAttach.FileName)))
                                            strAttachName = objAttach.FileName + objAttach.Extension;
                                        else
                                            strAttachName = objAttach.FileName;
                                        string strNewMessageTempFile = "";
                                        byte[] newBytes = null;
                                        // Only an exact lower-case .eml extension selects EML
                                        // output. Anything else, including .EML, is written as
                                        // MSG.
                                        if (Path.GetExtension(strAttachName) == ".eml")
                                        {
                                            // Each temporary file gets a new GUID name, so
                                            // repeated conversions in the same directory never
                                            // write to the same file.
                                            strNewMessageTempFile = m_strTempPath + "\\" + Guid.NewGuid() + ".eml";
                                            objMailManipulator.convertEmailItemToEml(ref objTempMail, strNewMessageTempFile, m_strTempPath);
                                        }
                                        else
                                        {
                                            strNewMessageTempFile = m_strTempPath + "\\" + Guid.NewGuid() + ".msg";
                                            objMailManipulator.convertEmailItemToMsg(ref objTempMail, strNewMessageTempFile, m_strTempPath);
                                        }

                                        // If MailManipulator produced no file, this attachment is
                                        // skipped with no log entry.
                                        if (File.Exists(strNewMessageTempFile))
                                        {
                                            newBytes = File.ReadAllBytes(strNewMessageTempFile);
                                            objEWSMailItem.Attachments.AddFileAttachment(strAttachName, newBytes);
                                            newBytes = null;
                                        }
                                        try
                                        {
                                            if (File.Exists(strNewMessageTempFile))
                                            {
                                                File.Delete(strNewMessageTempFile);
                                            }
                                        }
                                        catch (Exception)
                                        {
                                            //ignore
                                        }
                                    }
                                    else
                                    {
                                        // A plain attachment needs a file name and at least one
                                        // byte of content. Others are skipped without a log entry.
                                        if (!string.IsNullOrEmpty(objAttach.FileName) && objAttach.AsArray != null && objAttach.AsArray.Length > 0)
                                        {
                                            string estr = Path.GetExtension(objAttach.FileName);
                                            // The stored extension is appended only when the name
                                            // has none and a stored extension exists.
                                            if (string.IsNullOrEmpty(estr) && !string.IsNullOrEmpty(objAttach.Extension))
                                            {
                                                string strFileName = objAttach.FileName + objAttach.Extension;
                                                objEWSMailItem.Attachments.AddFileAttachment(strFileName, objAttach.AsArray);
                                            }
                                            else
                                            {
                                                objEWSMailItem.Attachments.AddFileAttachment(objAttach.FileName, objAttach.AsArray);
                                            }
                                        }
                                    }
                                }
                                catch (Exception exAttachExportFail)
                                {
                                    m_objLogFile.LogError("Office365Engine", "ConvertGenericEmailToEWSEmailAttach in Mail", exAttachExportFail);
                                }
                            }
                        }
                        else
                        {
                            // Without source attachments the collection is cleared, so the message
                            // carries none.
                            objEWSMailItem.Attachments.Clear();
                        }

                    }
                    // Importance is mapped only for 0 to 2: 0 is Low, 1 is Normal and 2 is High.
                    // Values outside that range leave the EWS default untouched.
                    if (p_tempMail.Importance >= 0 && p_tempMail.Importance < 3)
                    {
                        switch (p_tempMail.Importance)
                        {
                            case 2:
                                objEWSMailItem.Importance = Importance.High;
                                break;

                            case 1:
                                objEWSMailItem.Importance = Importance.Normal;
                                break;

                            case 0:
                                objEWSMailItem.Importance = Importance.Low;
                                break;

                            default:
                                objEWSMailItem.Importance = Importance.Normal;
                                break;
                        }
                    }
                    // Sensitivity 0 to 3 maps to Normal, Personal, Private and Confidential. A
                    // value of 4 or more leaves it unset, because this switch has no default case.
                    if (p_tempMail.Sensitivity >= 0)
                    {
                        switch (p_tempMail.Sensitivity)
                        {
                            case 0:
                                objEWSMailItem.Sensitivity = Microsoft.Exchange.WebServices.Data.Sensitivity.Normal;
                                break;
                            case 1:
                                objEWSMailItem.Sensitivity = Microsoft.Exchange.WebServices.Data.Sensitivity.Personal;
                                break;
                            case 2:
                                objEWSMailItem.Sensitivity = Microsoft.Exchange.WebServices.Data.Sensitivity.Private;
                                break;
                            case 3:
                                objEWSMailItem.Sensitivity = Microsoft.Exchange.WebServices.Data.Sensitivity.Confidential;
                                break;
                        }
                    }

                    ///
                    /// CR 1032 - Set Message Read and Unread Error
                    /// 
                    if (p_tempMail.UnRead)
                        objEWSMailItem.IsRead = false;
                    else
                        objEWSMailItem.IsRead = true;

                    /// Set Time Properties for the mail.
                    if (p_tempMail.ReceivedDateTime > DateTime.MinValue)
                        objEWSMailItem.SetExtendedProperty(new ExtendedPropertyDefinition(0x0E06, MapiPropertyType.SystemTime), p_tempMail.ReceivedDateTime.ToUniversalTime().ToString("yyyy-MM-ddTHH:mm:ssZ"));
                    // Received and sent times are written to two MAPI time properties as UTC
                    // strings with second precision, and MinValue means unknown. Example:
                    // 09:15:30.750 local time in a UTC+2 zone is written as 07:15:30Z, and the
                    // fraction is dropped.
                    if (p_tempMail.SentOn > DateTime.MinValue)
                        objEWSMailItem.SetExtendedProperty(new ExtendedPropertyDefinition(0x0039, MapiPropertyType.SystemTime), p_tempMail.SentOn.ToUniversalTime().ToString("yyyy-MM-ddTHH:mm:ssZ"));

                    /// 
                    /// CR 1030 - Match Read and Unread Property after performing all the operation on email.
                    /// 
                    objEWSMailItem.SetExtendedProperty(new ExtendedPropertyDefinition(0x0E07, MapiPropertyType.Integer), "1");

                    ///
                    /// ADD Flags handling in Email.
                    /// 
                    try
                    {
                        // A new Flag object is always created. So even a mail without flag data
                        // gets an explicit status: NotFlagged for every non-negative value other
                        // than 1 and 2.
                        objEWSMailItem.Flag = new Microsoft.Exchange.WebServices.Data.Flag();

                        if (p_tempMail.FlagStatus >= 0)
                        {
                            switch (p_tempMail.FlagStatus)
                            {
                                case 1:
                                    objEWSMailItem.Flag.FlagStatus = Microsoft.Exchange.WebServices.Data.ItemFlagStatus.Complete;
                                    break;

                                case 2:
                                    objEWSMailItem.Flag.FlagStatus = Microsoft.Exchange.WebServices.Data.ItemFlagStatus.Flagged;
                                    break;

                                default:
                                    objEWSMailItem.Flag.FlagStatus = Microsoft.Exchange.WebServices.Data.ItemFlagStatus.NotFlagged;
                                    break;
                            }
                        }
                    }
                    catch (Exception)
                    {
                        //ignore this exception
                    }

                    try
                    {

                        // Due and start dates are set in separate try blocks, so a rejected value
                        // loses only that one date.
                        if (p_tempMail.FlagDueBy > DateTime.MinValue)
                        {
                            objEWSMailItem.Flag.DueDate = p_tempMail.FlagDueBy;
                        }
                    }
                    catch (Exception)
                    {
                        //ignore this exception
                    }

                    try
                    {

                        // The null check and the cast show that FlagStartBy is a nullable date.
                        // Both null and MinValue mean there is no start date.
                        if (p_tempMail.FlagStartBy != null && p_tempMail.FlagStartBy != DateTime.MinValue)
                        {
                            objEWSMailItem.Flag.StartDate = (DateTime)p_tempMail.FlagStartBy;
                        }
                    }
                    catch (Exception)
                    {
                        //ignore this exception
                    }
                }
            }
            catch (Exception exConEWSEmail)
            {
                // Errors that reach here leave a partly filled message. It is still returned, and
                // addItem goes on to save it.
                m_objLogFile.LogError("Office365Engine", "ConvertGenericEmailToEWSEmail", exConEWSEmail);
            }

            return objEWSMailItem;
        }

        /// <summary>
        /// Builds an unsaved Contact field by field: body, three postal addresses, names, business
        /// and personal details, phone numbers, up to three e-mail addresses, children, companies
        /// and attachments. Most text goes through m_regEx, but phone numbers are copied unchanged.
        /// The Contact is created before any try, so it is always returned.
        /// </summary>
        internal Contact ConvertContactToEWSContact(ContactItem f_sysContactItem, ExchangeService p_objExchangeService)
        {
            string strMethodName = "ConvertContactToEWSContact";

            Contact objCntToInsert = new Contact(p_objExchangeService);
            try
            {
                if (f_sysContactItem != null)
                {
                    ///
                    /// To handle HTML and RTF bodies.
                    /// 
                    try
                    {
                        // Body preference: HTMLBody whenever it is not null, even if empty; then
                        // RTF converted to HTML; then the control's plain text; then Body. Any
                        // failure here is swallowed and the body is left as it was.
                        if (f_sysContactItem.HTMLBody != null)
                            ///CR1196
                            ///Invalid character in the email resulting in faliure
                            objCntToInsert.Body = m_regEx.Replace(f_sysContactItem.HTMLBody, m_replacementString);
                        else if (f_sysContactItem.RTFBody != null)
                        {
                            MailManipulator objMailManipulator = new MailManipulator();
                            string strBody = objMailManipulator.Convert_RTF_to_HTML_UsingAspose(f_sysContactItem.RTFBody);
                            if (!string.IsNullOrEmpty(strBody))
                            {
                                ///CR1196
                                ///Invalid character in the email resulting in faliure
                                objCntToInsert.Body = m_regEx.Replace(strBody, m_replacementString);
                                objCntToInsert.Body.BodyType = Microsoft.Exchange.WebServices.Data.BodyType.HTML;
                            }
                            else
                            {
                                RichTextBox newRTFBox = new RichTextBox();
                                ///CR1196
                                ///Invalid character in the email resulting in faliure
                                newRTFBox.Rtf = m_regEx.Replace(f_sysContactItem.RTFBody, m_replacementString);
                                // The fallback takes RichTextBox.Text, so the formatting is lost
                                // and the body holds plain text.
                                objCntToInsert.Body = newRTFBox.Text;
                                newRTFBox.Dispose();
                            }
                        }
                        else
                        {
                            if (f_sysContactItem.Body != null && f_sysContactItem.Body != "")
                            {
                                ///CR1196
                                ///Invalid character in the email resulting in faliure
                                objCntToInsert.Body = m_regEx.Replace(f_sysContactItem.Body, m_replacementString);
                            }
                        }

                    }
                    catch (Exception)
                    {
                    }

                    // Each of the three address entries is put into PhysicalAddresses even when
                    // all of its fields are empty. Only the non-empty source fields are copied
                    // into it.
                    PhysicalAddressEntry objBusinessAdd = new PhysicalAddressEntry();
                    if (!string.IsNullOrEmpty(f_sysContactItem.BusinessAddressCity))
                        ///CR1196
                        ///Invalid character in the email resulting in faliure
                        objBusinessAdd.City = m_regEx.Replace(f_sysContactItem.BusinessAddressCity, m_replacementString);
                    if (!string.IsNullOrEmpty(f_sysContactItem.BusinessAddressState))
                        ///CR1196
                        ///Invalid character in the email resulting in faliure
                        objBusinessAdd.State = m_regEx.Replace(f_sysContactItem.BusinessAddressState, m_replacementString);
                    if (!string.IsNullOrEmpty(f_sysContactItem.BusinessAddressStreet))
                        ///CR1196
                        ///Invalid character in the email resulting in faliure
                        objBusinessAdd.Street = m_regEx.Replace(f_sysContactItem.BusinessAddressStreet, m_replacementString);
                    if (!string.IsNullOrEmpty(f_sysContactItem.BusinessAddressPostalCode))
                        ///CR1196
                        ///Invalid character in the email resulting in faliure
                        objBusinessAdd.PostalCode = m_regEx.Replace(f_sysContactItem.BusinessAddressPostalCode, m_replacementString);
                    if (!string.IsNullOrEmpty(f_sysContactItem.BusinessAddressCountry))
                        ///CR1196
                        ///Invalid character in the email resulting in faliure
                        objBusinessAdd.CountryOrRegion = m_regEx.Replace(f_sysContactItem.BusinessAddressCountry, m_replacementString);
                    if (!string.IsNullOrEmpty(f_sysContactItem.BusinessHomePage))
                        ///CR1196
                        ///Invalid character in the email resulting in faliure
                        objCntToInsert.BusinessHomePage = m_regEx.Replace(f_sysContactItem.BusinessHomePage, m_replacementString);
                    objCntToInsert.PhysicalAddresses[PhysicalAddressKey.Business] = objBusinessAdd;

                    PhysicalAddressEntry objHomeAdd = new PhysicalAddressEntry();



                    if (!string.IsNullOrEmpty(f_sysContactItem.HomeAddressCity))
                        ///CR1196
                        ///Invalid character in the email resulting in faliure
                        objHomeAdd.City = m_regEx.Replace(f_sysContactItem.HomeAddressCity, m_replacementString);
                    if (!string.IsNullOrEmpty(f_sysContactItem.HomeAddressState))
                        ///CR1196
                        ///Invalid character in the email resulting in faliure
                        objHomeAdd.State = m_regEx.Replace(f_sysContactItem.HomeAddressState, m_replacementString);
                    if (!string.IsNullOrEmpty(f_sysContactItem.HomeAddressStreet))
                        ///CR1196
                        ///Invalid character in the email resulting in faliure
                        objHomeAdd.Street = m_regEx.Replace(f_sysContactItem.HomeAddressStreet, m_replacementString);
                    if (!string.IsNullOrEmpty(f_sysContactItem.HomeAddressPostalCode))
                        ///CR1196
                        ///Invalid character in the email resulting in faliure
                        objHomeAdd.PostalCode = m_regEx.Replace(f_sysContactItem.HomeAddressPostalCode, m_replacementString);
                    if (!string.IsNullOrEmpty(f_sysContactItem.HomeAddressCountry))
                        ///CR1196
                        ///Invalid character in the email resulting in faliure
                        objHomeAdd.CountryOrRegion = m_regEx.Replace(f_sysContactItem.HomeAddressCountry, m_replacementString);
                    objCntToInsert.PhysicalAddresses[PhysicalAddressKey.Home] = objHomeAdd;

                    PhysicalAddressEntry objOtherAdd = new PhysicalAddressEntry();
                    if (!string.IsNullOrEmpty(f_sysContactItem.OtherAddressCity))
                        ///CR1196
                        ///Invalid character in the email resulting in faliure
                        objOtherAdd.City = m_regEx.Replace(f_sysContactItem.OtherAddressCity, m_replacementString);
                    if (!string.IsNullOrEmpty(f_sysContactItem.OtherAddressState))
                        ///CR1196
                        ///Invalid character in the email resulting in faliure
                        objOtherAdd.State = m_regEx.Replace(f_sysContactItem.OtherAddressState, m_replacementString);
                    if (!string.IsNullOrEmpty(f_sysContactItem.OtherAddressStreet))
                        ///CR1196
                        ///Invalid character in the email resulting in faliure
                        objOtherAdd.Street = m_regEx.Replace(f_sysContactItem.OtherAddressStreet, m_replacementString);
                    if (!string.IsNullOrEmpty(f_sysContactItem.OtherAddressPostalCode))
                        ///CR1196
                        ///Invalid character in the email resulting in faliure
                        objOtherAdd.PostalCode = m_regEx.Replace(f_sysContactItem.OtherAddressPostalCode, m_replacementString);
                    if (!string.IsNullOrEmpty(f_sysContactItem.OtherAddressCountry))
                        ///CR1196
                        ///Invalid character in the email resulting in faliure
                        objOtherAdd.CountryOrRegion = m_regEx.Replace(f_sysContactItem.OtherAddressCountry, m_replacementString);
                    objCntToInsert.PhysicalAddresses[PhysicalAddressKey.Other] = objOtherAdd;


                    

                    // There is no range check here. Any value other than 0, 1 or 2, including a
                    // negative one, becomes Normal.
                    switch (f_sysContactItem.Importance)
                    {
                        case 2:
                            objCntToInsert.Importance = Importance.High;
                            break;

                        case 1:
                            objCntToInsert.Importance = Importance.Normal;
                            break;

                        case 0:
                            objCntToInsert.Importance = Importance.Low;
                            break;

                        default:
                            objCntToInsert.Importance = Importance.Normal;
                            break;
                    }

                    if (!string.IsNullOrEmpty(f_sysContactItem.IMAddress))
                    {
                        // Only the first IM address slot is filled from the single source value.
                        objCntToInsert.ImAddresses[ImAddressKey.ImAddress1] = m_regEx.Replace(f_sysContactItem.IMAddress, m_replacementString);

                       
                    }

                    if (!string.IsNullOrEmpty(f_sysContactItem.JobTitle))
                        ///CR1196
                        ///Invalid character in the email resulting in faliure
                        objCntToInsert.JobTitle = m_regEx.Replace(f_sysContactItem.JobTitle, m_replacementString);

                    if (!string.IsNullOrEmpty(f_sysContactItem.ManagerName))
                        ///CR1196
                        ///Invalid character in the email resulting in faliure
                        objCntToInsert.Manager = m_regEx.Replace(f_sysContactItem.ManagerName, m_replacementString);

                    if (!string.IsNullOrEmpty(f_sysContactItem.Suffix))
                    {
                        // Suffix, hobby, personal home page and office title are written as string
                        // extended properties identified by numeric tag. Location and school use
                        // named properties in the appointment and address property sets.
                        Microsoft.Exchange.WebServices.Data.ExtendedPropertyDefinition objSuffixPropDef = new  Microsoft.Exchange.WebServices.Data.ExtendedPropertyDefinition(0x3A05, MapiPropertyType.String);
                        
                        ///CR1196
                        ///Invalid character in the email resulting in faliure
                        objCntToInsert.SetExtendedProperty(objSuffixPropDef, m_regEx.Replace(f_sysContactItem.Suffix, m_replacementString));
                    }


                    if (!string.IsNullOrEmpty(f_sysContactItem.FirstName))
                    {
                        ///CR1196
                        ///Invalid character in the email resulting in faliure
                        objCntToInsert.GivenName = m_regEx.Replace(f_sysContactItem.FirstName, m_replacementString);
                    }

                    if (!string.IsNullOrEmpty(f_sysContactItem.LastName))
                    {
                        ///CR1196
                        ///Invalid character in the email resulting in faliure
                        objCntToInsert.Surname = m_regEx.Replace(f_sysContactItem.LastName, m_replacementString);
                    }
                    if (!string.IsNullOrEmpty(f_sysContactItem.MiddleName))
                    {
                        ///CR1196
                        ///Invalid character in the email resulting in faliure
                        objCntToInsert.MiddleName = m_regEx.Replace(f_sysContactItem.MiddleName, m_replacementString);
                    }
                    if (!string.IsNullOrEmpty(f_sysContactItem.NickName))
                    {
                        ///CR1196
                        ///Invalid character in the email resulting in faliure
                        objCntToInsert.NickName = m_regEx.Replace(f_sysContactItem.NickName, m_replacementString);
                    }
                    if (!string.IsNullOrEmpty(f_sysContactItem.FileAs))
                    {
                        ///CR1196
                        ///Invalid character in the email resulting in faliure
                        objCntToInsert.FileAs = m_regEx.Replace(f_sysContactItem.FileAs, m_replacementString);
                    }
                    if (!string.IsNullOrEmpty(f_sysContactItem.Department))
                    {
                        ///CR1196
                        ///Invalid character in the email resulting in faliure
                        objCntToInsert.Department = m_regEx.Replace(f_sysContactItem.Department, m_replacementString);
                    }
                    if (!string.IsNullOrEmpty(f_sysContactItem.ManagerName))
                    {
                        ///CR1196
                        ///Invalid character in the email resulting in faliure
                        objCntToInsert.Manager = m_regEx.Replace(f_sysContactItem.ManagerName, m_replacementString);
                    }

                    
                    
                    /// Personal Details.
                    if (!string.IsNullOrEmpty(f_sysContactItem.Spouse))
                    {
                        ///CR1196
                        ///Invalid character in the email resulting in faliure
                        objCntToInsert.SpouseName = m_regEx.Replace(f_sysContactItem.Spouse, m_replacementString);
                    }
                        
                    // Children are first added as one undivided string. The block further down
                    // clears that list and adds them again split on ';' and ','.
                    if (!string.IsNullOrEmpty(f_sysContactItem.Children))
                    {
                        ///CR1196
                        ///Invalid character in the email resulting in faliure
                        objCntToInsert.Children.Add(m_regEx.Replace(f_sysContactItem.Children, m_replacementString));

                    }
                    if (!string.IsNullOrEmpty(f_sysContactItem.OfficeLocation))
                    {
                        ///CR1196
                        ///Invalid character in the email resulting in faliure
                        objCntToInsert.OfficeLocation = m_regEx.Replace(f_sysContactItem.OfficeLocation, m_replacementString);
                    }

                    if (!string.IsNullOrEmpty(f_sysContactItem.Hobby))
                    {
                        Microsoft.Exchange.WebServices.Data.ExtendedPropertyDefinition objHobbyPropDef = new Microsoft.Exchange.WebServices.Data.ExtendedPropertyDefinition(0x3A43, MapiPropertyType.String);
                        ///CR1196
                        ///Invalid character in the email resulting in faliure
                        objCntToInsert.SetExtendedProperty(objHobbyPropDef, m_regEx.Replace(f_sysContactItem.Hobby, m_replacementString));
                    }
                    if (!string.IsNullOrEmpty(f_sysContactItem.Location))
                    {
                        // Location is stored as a named property in the appointment property set,
                        // not through a typed contact field.
                        Microsoft.Exchange.WebServices.Data.ExtendedPropertyDefinition objLocationPropDef = new Microsoft.Exchange.WebServices.Data.ExtendedPropertyDefinition(DefaultExtendedPropertySet.Appointment, 0x8208, MapiPropertyType.String);
                        ///CR1196
                        ///Invalid character in the email resulting in faliure
                        objCntToInsert.SetExtendedProperty(objLocationPropDef, m_regEx.Replace(f_sysContactItem.Location, m_replacementString));
                    }
                    if (!string.IsNullOrEmpty(f_sysContactItem.School))
                    {
                        // School is stored as a named property in the address property set.
                        Microsoft.Exchange.WebServices.Data.ExtendedPropertyDefinition objSchoolPropDef = new Microsoft.Exchange.WebServices.Data.ExtendedPropertyDefinition(DefaultExtendedPropertySet.Address, 0x80E9, MapiPropertyType.String);
                        ///CR1196
                        ///Invalid character in the email resulting in faliure
                        objCntToInsert.SetExtendedProperty(objSchoolPropDef, m_regEx.Replace(f_sysContactItem.School, m_replacementString));
                    }

                    if (!string.IsNullOrEmpty(f_sysContactItem.PersonalHomePage))
                    {
                        Microsoft.Exchange.WebServices.Data.ExtendedPropertyDefinition objPersHomePropDef = new Microsoft.Exchange.WebServices.Data.ExtendedPropertyDefinition(0x3A50, MapiPropertyType.String);
                        ///CR1196
                        ///Invalid character in the email resulting in faliure
                        objCntToInsert.SetExtendedProperty(objPersHomePropDef, m_regEx.Replace(f_sysContactItem.PersonalHomePage, m_replacementString));
                    }
                    
                    // Others
                    if (!string.IsNullOrEmpty(f_sysContactItem.Title))
                    {

                        //office Title
                        Microsoft.Exchange.WebServices.Data.ExtendedPropertyDefinition objOffTitlePropDef = new ExtendedPropertyDefinition(0x3A45, MapiPropertyType.String);
                          
                        ///CR1196
                        ///Invalid character in the email resulting in faliure
                        objCntToInsert.SetExtendedProperty(objOffTitlePropDef, m_regEx.Replace(f_sysContactItem.Title, m_replacementString));

                       
                    }
                    if (!string.IsNullOrEmpty(f_sysContactItem.Profession))
                    {
                        ///CR1196
                        ///Invalid character in the email resulting in faliure
                        objCntToInsert.Profession = m_regEx.Replace(f_sysContactItem.Profession, m_replacementString);
                    }

                    var Birthday = f_sysContactItem.Birthday;
                    // Both MaxValue and MinValue mean no birthday. Otherwise the value is moved
                    // forward by the local UTC offset. Example: midnight in a UTC+5:30 zone has a
                    // UTC form of 18:30 the day before, so span is +5:30 and 05:30 is stored. A
                    // Utc-kind value gives a span of zero.
                    if (Birthday != DateTime.MaxValue)
                    {
                        if (Birthday != DateTime.MinValue)
                        {
                            try
                            {
                                DateTime utcTime = f_sysContactItem.Birthday.ToUniversalTime();
                                TimeSpan span = f_sysContactItem.Birthday.Subtract(utcTime);
                                objCntToInsert.Birthday = f_sysContactItem.Birthday.Add(span);
                            }
                            catch
                            {
                            }
                        }
                    }

                    // The anniversary gets the same local-offset shift as the birthday. A
                    // conversion failure is swallowed and leaves it unset.
                    var Anniversary = f_sysContactItem.Anniversary;
                    if (Anniversary != DateTime.MaxValue)
                    {
                        if (Anniversary != DateTime.MinValue)
                        {
                            try
                            {
                                DateTime utcTime = f_sysContactItem.Anniversary.ToUniversalTime();
                                TimeSpan span = f_sysContactItem.Anniversary.Subtract(utcTime);
                                objCntToInsert.WeddingAnniversary = f_sysContactItem.Anniversary.Add(span);
                            }
                            catch
                            {
                            }
                        }
                    }

                    //Telephone Numbers
                    if (!string.IsNullOrEmpty(f_sysContactItem.AssistantTelephoneNumber))
                        objCntToInsert.PhoneNumbers[PhoneNumberKey.AssistantPhone] = f_sysContactItem.AssistantTelephoneNumber;
                    // Phone numbers are copied without the sanitising regex, and each slot is set
                    // only when the source has a value for it.
                    if (!string.IsNullOrEmpty(f_sysContactItem.BusinessFaxNumber))
                        objCntToInsert.PhoneNumbers[PhoneNumberKey.BusinessFax] = f_sysContactItem.BusinessFaxNumber;
                    if (!string.IsNullOrEmpty(f_sysContactItem.BusinessTelephoneNumber))
                        objCntToInsert.PhoneNumbers[PhoneNumberKey.BusinessPhone] = f_sysContactItem.BusinessTelephoneNumber;
                    if (!string.IsNullOrEmpty(f_sysContactItem.Business2TelephoneNumber))
                        objCntToInsert.PhoneNumbers[PhoneNumberKey.BusinessPhone2] = f_sysContactItem.Business2TelephoneNumber;
                    if (!string.IsNullOrEmpty(f_sysContactItem.CallbackTelephoneNumber))
                        objCntToInsert.PhoneNumbers[PhoneNumberKey.Callback] = f_sysContactItem.CallbackTelephoneNumber;
                    if (!string.IsNullOrEmpty(f_sysContactItem.CarTelephoneNumber))
                        objCntToInsert.PhoneNumbers[PhoneNumberKey.CarPhone] = f_sysContactItem.CarTelephoneNumber;
                    if (!string.IsNullOrEmpty(f_sysContactItem.CompanyMainTelephoneNumber))
                        objCntToInsert.PhoneNumbers[PhoneNumberKey.CompanyMainPhone] = f_sysContactItem.CompanyMainTelephoneNumber;
                    if (!string.IsNullOrEmpty(f_sysContactItem.HomeFaxNumber))
                        objCntToInsert.PhoneNumbers[PhoneNumberKey.HomeFax] = f_sysContactItem.HomeFaxNumber;
                    if (!string.IsNullOrEmpty(f_sysContactItem.HomeTelephoneNumber))
                        objCntToInsert.PhoneNumbers[PhoneNumberKey.HomePhone] = f_sysContactItem.HomeTelephoneNumber;
                    if (!string.IsNullOrEmpty(f_sysContactItem.Home2TelephoneNumber))
                        objCntToInsert.PhoneNumbers[PhoneNumberKey.HomePhone2] = f_sysContactItem.Home2TelephoneNumber;
                    if (!string.IsNullOrEmpty(f_sysContactItem.ISDNNumber))
                        objCntToInsert.PhoneNumbers[PhoneNumberKey.Isdn] = f_sysContactItem.ISDNNumber;
                    if (!string.IsNullOrEmpty(f_sysContactItem.MobileTelephoneNumber))
                        objCntToInsert.PhoneNumbers[PhoneNumberKey.MobilePhone] = f_sysContactItem.MobileTelephoneNumber;
                    if (!string.IsNullOrEmpty(f_sysContactItem.OtherFaxNumber))
                        objCntToInsert.PhoneNumbers[PhoneNumberKey.OtherFax] = f_sysContactItem.OtherFaxNumber;
                    if (!string.IsNullOrEmpty(f_sysContactItem.OtherTelephoneNumber))
                        objCntToInsert.PhoneNumbers[PhoneNumberKey.OtherTelephone] = f_sysContactItem.OtherTelephoneNumber;
                    if (!string.IsNullOrEmpty(f_sysContactItem.PagerNumber))
                        objCntToInsert.PhoneNumbers[PhoneNumberKey.Pager] = f_sysContactItem.PagerNumber;
                    if (!string.IsNullOrEmpty(f_sysContactItem.PrimaryTelephoneNumber))
                        objCntToInsert.PhoneNumbers[PhoneNumberKey.PrimaryPhone] = f_sysContactItem.PrimaryTelephoneNumber;
                    if (!string.IsNullOrEmpty(f_sysContactItem.RadioTelephoneNumber))
                        objCntToInsert.PhoneNumbers[PhoneNumberKey.RadioPhone] = f_sysContactItem.RadioTelephoneNumber;
                    if (!string.IsNullOrEmpty(f_sysContactItem.TelexNumber))
                        objCntToInsert.PhoneNumbers[PhoneNumberKey.Telex] = f_sysContactItem.TelexNumber;
                    if (!string.IsNullOrEmpty(f_sysContactItem.TTYTDDTelephoneNumber))
                        objCntToInsert.PhoneNumbers[PhoneNumberKey.TtyTddPhone] = f_sysContactItem.TTYTDDTelephoneNumber;

                    // The assistant's name and the company name are sanitised, unlike the phone
                    // numbers above.
                    if (!string.IsNullOrEmpty(f_sysContactItem.AssistantName))
                        ///CR1196
                        ///Invalid character in the email resulting in faliure
                        objCntToInsert.AssistantName = m_regEx.Replace(f_sysContactItem.AssistantName, m_replacementString);
                    if (!string.IsNullOrEmpty(f_sysContactItem.CompanyName))
                    {
                        ///CR1196
                        ///Invalid character in the email resulting in faliure
                        objCntToInsert.CompanyName = m_regEx.Replace(f_sysContactItem.CompanyName, m_replacementString);
                    }
                    //Email
                    EmailAddress objEmailAdd1 = new EmailAddress();
                    // An e-mail entry is stored only if it has an address. A display name on its
                    // own is dropped.
                    if (!string.IsNullOrEmpty(f_sysContactItem.Email1Address))
                    {
                        ///CR1196
                        ///Invalid character in the email resulting in faliure
                        objEmailAdd1.Address = m_regEx.Replace(f_sysContactItem.Email1Address, m_replacementString);
                    }
                    if (!string.IsNullOrEmpty(f_sysContactItem.Email1DisplayName))
                    {
                        ///CR1196
                        ///Invalid character in the email resulting in faliure
                        objEmailAdd1.Name = m_regEx.Replace(f_sysContactItem.Email1DisplayName, m_replacementString);
                    }
                    if (objEmailAdd1 != null && !string.IsNullOrEmpty(objEmailAdd1.Address))
                        objCntToInsert.EmailAddresses[EmailAddressKey.EmailAddress1] = objEmailAdd1;

                    EmailAddress objEmailAdd2 = new EmailAddress();
                    if (!string.IsNullOrEmpty(f_sysContactItem.Email2Address))
                    {
                        ///CR1196
                        ///Invalid character in the email resulting in faliure
                        objEmailAdd2.Address = m_regEx.Replace(f_sysContactItem.Email2Address, m_replacementString);
                    }
                    if (!string.IsNullOrEmpty(f_sysContactItem.Email2DisplayName))
                    {
                        ///CR1196
                        ///Invalid character in the email resulting in faliure
                        objEmailAdd2.Name = m_regEx.Replace(f_sysContactItem.Email2DisplayName, m_replacementString);
                    }
                    if (objEmailAdd2 != null && !string.IsNullOrEmpty(objEmailAdd2.Address))
                        objCntToInsert.EmailAddresses[EmailAddressKey.EmailAddress2] = objEmailAdd2;

                    EmailAddress objEmailAdd3 = new EmailAddress();
                    if (!string.IsNullOrEmpty(f_sysContactItem.Email3Address))
                    {
                        ///CR1196
                        ///Invalid character in the email resulting in faliure
                        objEmailAdd3.Address = m_regEx.Replace(f_sysContactItem.Email3Address, m_replacementString);
                    }
                    if (!string.IsNullOrEmpty(f_sysContactItem.Email3DisplayName))
                    {
                        ///CR1196
                        ///Invalid character in the email resulting in faliure
                        objEmailAdd3.Name = m_regEx.Replace(f_sysContactItem.Email3DisplayName, m_replacementString);
                    }
                    if (objEmailAdd3 != null && !string.IsNullOrEmpty(objEmailAdd3.Address))
                        objCntToInsert.EmailAddresses[EmailAddressKey.EmailAddress3] = objEmailAdd3;

                    // Replaces the single entry added above with the split list. Pieces are not
                    // trimmed, so "Ann; Ben,Cy" becomes "Ann", " Ben" and "Cy".
                    if (!string.IsNullOrEmpty(f_sysContactItem.Children))
                    {
                        char[] mySplitter = { ';', ',' };
                        String[] Temp = f_sysContactItem.Children.Split(mySplitter, StringSplitOptions.RemoveEmptyEntries);
                        objCntToInsert.Children.Clear();
                        foreach (String objChildren in Temp)
                        {
                            ///CR1196
                            ///Invalid character in the email resulting in faliure
                            objCntToInsert.Children.Add(m_regEx.Replace(objChildren, m_replacementString));
                        }

                    }
                    // Companies are appended without clearing the list first. They are split on
                    // ';' and ',', empty pieces are skipped and entries are not trimmed.
                    if (!string.IsNullOrEmpty(f_sysContactItem.Companies))
                    {
                        char[] mySplitter = { ';', ',' };
                        String[] Temp = f_sysContactItem.Companies.Split(mySplitter, StringSplitOptions.RemoveEmptyEntries);
                        foreach (String objCompanies in Temp)
                        {
                            ///CR1196
                            ///Invalid character in the email resulting in faliure
                            objCntToInsert.Companies.Add(m_regEx.Replace(objCompanies, m_replacementString));
                        }
                    }

                    // Embedded messages are turned into temporary .eml or .msg files as in the
                    // mail converter. An attachment marked as the contact photo becomes the
                    // contact picture, and anything else is attached as a file. Each attachment
                    // has its own try, so one failure does not drop the others.
                    if (f_sysContactItem.Attachments != null && f_sysContactItem.Attachments.Count > 0)
                    {
                        foreach (Attachment objAttach in f_sysContactItem.Attachments)
                        {
                            try
                            {
                                if (objAttach.IsEmbeded)
                                {
                                    string strAttachName = "";
                                    Mail objTempMail = (Mail)objAttach.EmbeddedMessage;
                                    TORTEZA.MessagingHelper.MailManipulator objMailManipulator = new TORTEZA.MessagingHelper.MailManipulator();
                                    string strInvalidCharacters = new string(Path.GetInvalidFileNameChars()) + new string(Path.GetInvalidPathChars());
                                    foreach (char c in strInvalidCharacters)
                                    {
                                        // Remove all invalid characters
                                        objAttach.FileName = objAttach.FileName.Replace(c.ToString(), "");
                                    }
                                    if (string.IsNullOrEmpty(Path.GetExtension(objAttach.FileName)))
                                        strAttachName = objAttach.FileName + objAttach.Extension;
                                    else
                                        strAttachName = objAttach.FileName;
                                    string strNewMessageTempFile = "";
                                    byte[] newBytes = null;
                                    if (Path.GetExtension(strAttachName) == ".eml")
                                    {
                                        strNewMessageTempFile = m_strTempPath + "\\" + Guid.NewGuid() + ".eml";
                                        objMailManipulator.convertEmailItemToEml(ref objTempMail, strNewMessageTempFile, m_strTempPath);
                                    }
                                    else
                                    {
                                        strNewMessageTempFile = m_strTempPath + "\\" + Guid.NewGuid() + ".msg";
                                        objMailManipulator.convertEmailItemToMsg(ref objTempMail, strNewMessageTempFile, m_strTempPath);
                                    }
                                    if(File.Exists(strNewMessageTempFile))
                                    {
                                        newBytes = File.ReadAllBytes(strNewMessageTempFile);
                                        objCntToInsert.Attachments.AddFileAttachment(strAttachName, newBytes);
                                        newBytes = null;

                                    }
                                    try
                                    {
                                        if (File.Exists(strNewMessageTempFile))
                                        {
                                            File.Delete(strNewMessageTempFile);
                                        }
                                    }
                                    catch (Exception)
                                    {
                                        //ignore
                                    }
                                }
                                else if (objAttach.AttachmentContactPhoto == true)
                                {
                                    // SetContactPicture receives the raw bytes of the attachment.
                                    // If it fails, the error is logged for this attachment only.
                                    objCntToInsert.SetContactPicture(objAttach.AsArray);
                                }

                                else
                                {
                                    string estr = Path.GetExtension(objAttach.FileName);
                                    if (string.IsNullOrEmpty(estr) && !string.IsNullOrEmpty(objAttach.Extension))
                                    {
                                        string strFileName = objAttach.FileName + objAttach.Extension;
                                        objCntToInsert.Attachments.AddFileAttachment(strFileName, objAttach.AsArray);
                                    }
                                    else
                                    {
                                        objCntToInsert.Attachments.AddFileAttachment(objAttach.FileName, objAttach.AsArray);
                                    }
                                }

                            }
                            catch (Exception exAttachExportFail)
                            {
                                m_objLogFile.LogError("Office365Engine", strMethodName + "Attach in Contact", exAttachExportFail);
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                m_objLogFile.LogError("Office365Engine", strMethodName, ex);
            }
            return objCntToInsert;
        }

        /// <summary>
        /// Builds an unsaved ContactGroup: display name from DLName, a body, members that have both
        /// a name and an address, and categories. The Subject is assigned from DLName whenever the
        /// source subject is non-empty.
        /// </summary>
        internal ContactGroup ConvertDistListToEWSContactGroup(DistListItem p_sysDistListItem, ExchangeService p_objExchangeService)
        {
            string strMethodName = "ConvertContactToEWSContact";

            ContactGroup objCntToInsert = new ContactGroup(p_objExchangeService);
            try
            {
                if (p_sysDistListItem != null)
                {
                    ///
                    /// To populate displayName of the DL.
                    /// 
                    if (!string.IsNullOrEmpty(p_sysDistListItem.DLName))
                    {
                        ///CR1196
                        ///Invalid character in the email resulting in faliure
                        objCntToInsert.DisplayName = m_regEx.Replace(p_sysDistListItem.DLName, m_replacementString);
                    }
                    if (p_sysDistListItem.HTMLBody != null && p_sysDistListItem.HTMLBody != "")
                    {
                        ///CR1196
                        ///Invalid character in the email resulting in faliure
                        objCntToInsert.Body = m_regEx.Replace(p_sysDistListItem.HTMLBody, m_replacementString);
                        // Unlike the contact converter, an empty HTMLBody is skipped here and the
                        // RTF or plain body is tried next.
                        objCntToInsert.Body.BodyType = Microsoft.Exchange.WebServices.Data.BodyType.HTML;
                    }
                    else if (p_sysDistListItem.RTFBody != null && p_sysDistListItem.RTFBody != "")
                    {
                        MailManipulator objMailManipulator = new MailManipulator();
                        string strBody = objMailManipulator.Convert_RTF_to_HTML_UsingAspose(p_sysDistListItem.RTFBody);
                        if (!string.IsNullOrEmpty(strBody))
                        {
                            ///CR1196
                            ///Invalid character in the email resulting in faliure
                            objCntToInsert.Body = m_regEx.Replace(strBody, m_replacementString);
                            objCntToInsert.Body.BodyType = Microsoft.Exchange.WebServices.Data.BodyType.HTML;
                        }
                        else
                        {
                            RichTextBox newRTFBox = new RichTextBox();
                            ///CR1196
                            ///Invalid character in the email resulting in faliure
                            newRTFBox.Rtf = m_regEx.Replace(p_sysDistListItem.RTFBody, m_replacementString);
                            // As in the other non-mail converters, the RTF fallback takes the
                            // control's plain Text.
                            objCntToInsert.Body = newRTFBox.Text;
                            newRTFBox.Dispose();
                        }
                    }
                    else
                    {
                        if (p_sysDistListItem.Body != null && p_sysDistListItem.Body != "")
                        {
                            ///CR1196
                            ///Invalid character in the email resulting in faliure
                            objCntToInsert.Body = m_regEx.Replace(p_sysDistListItem.Body, m_replacementString);
                            objCntToInsert.Body.BodyType = Microsoft.Exchange.WebServices.Data.BodyType.Text;
                        }

                    }

                    try
                    {
                        if (p_sysDistListItem.Subject != null && p_sysDistListItem.Subject != "")
                        objCntToInsert.Subject = p_sysDistListItem.DLName;
                    }
                    catch (Exception)
                    {
                    }



                    if (p_sysDistListItem.Members != null)
                    {
                        foreach (DistListEntry objDL in p_sysDistListItem.Members)
                        {
                            GroupMember objGroupMember = null;
                            // Members without a name or without an address are skipped. Both parts
                            // go through the sanitising regex before the GroupMember is built.
                            if (!string.IsNullOrEmpty(objDL.Name) && !string.IsNullOrEmpty(objDL.EmailID))
                            {
                                ///CR1196
                                ///Invalid character in the email resulting in faliure
                                objGroupMember = new GroupMember(m_regEx.Replace(objDL.Name, m_replacementString), m_regEx.Replace(objDL.EmailID, m_replacementString));
                                objCntToInsert.Members.Add(objGroupMember);
                            }

                        }
                    }
                    ///
                    /// Handle Catgories for DL.
                    ///
                    if (p_sysDistListItem.Categories != null)
                    {
                        // Commas are turned into semicolons on the source item itself, so the
                        // DistListItem passed in is changed. The result is split on ';', empty
                        // pieces are skipped and each piece is trimmed. No character filter is
                        // applied, unlike the mail, appointment and task categories.
                        if (p_sysDistListItem.Categories.Contains(','))
                            p_sysDistListItem.Categories = p_sysDistListItem.Categories.Replace(',', ';');
                        string[] strArrCatagories = p_sysDistListItem.Categories.Split(';');
                        foreach (string item in strArrCatagories)
                        {
                            if (!string.IsNullOrEmpty(item))
                            {
                                string strItem = item.Trim();
                                objCntToInsert.Categories.Add(m_regEx.Replace(strItem, m_replacementString));
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                m_objLogFile.LogError("Office365Engine", strMethodName, ex);
            }
            return objCntToInsert;
        }

        /// <summary>
        /// Builds an unsaved Appointment: body, start and end, recurrence, attachments, subject,
        /// location, reminder, time zones, free/busy, importance, categories, sensitivity, response
        /// request, flag and attendees. For all-day events it also rewrites the source item's
        /// Start.
        /// </summary>
        internal Appointment ConvertCalendarTOEWSCalendar(AppointmentItem p_sysAppointmentItem, ExchangeService p_objExchangeService)
        {
            string strMethodName = "ConvertCalendarTOEWSCalendar";
            Appointment objEWSAppointmentItem = new Appointment(p_objExchangeService);
            // Attendee lists are split on semicolons only, so commas stay inside an entry.
            char[] chrChange = { ';' };
            try
            {
                if (p_sysAppointmentItem != null)
                {
                    ///
                    /// To handle HTML and RTF bodies.
                    /// 
                    try
                    {
                        // Body preference: non-empty HTML, then RTF converted to HTML or reduced
                        // to plain text, then the plain body. Any failure is swallowed and no body
                        // is set.
                        if (p_sysAppointmentItem.HTMLBody != null && p_sysAppointmentItem.HTMLBody != "")
                        {
                            ///CR1196
                            ///Invalid character in the email resulting in faliure
                            objEWSAppointmentItem.Body = m_regEx.Replace(p_sysAppointmentItem.HTMLBody, m_replacementString);
                            objEWSAppointmentItem.Body.BodyType = Microsoft.Exchange.WebServices.Data.BodyType.HTML;
                        }
                        else if (p_sysAppointmentItem.RTFBody != null && p_sysAppointmentItem.RTFBody != "")
                        {
                            MailManipulator objMailManipulator = new MailManipulator();
                            string strBody = objMailManipulator.Convert_RTF_to_HTML_UsingAspose(p_sysAppointmentItem.RTFBody);
                            if (!string.IsNullOrEmpty(strBody))
                            {
                                ///CR1196
                                ///Invalid character in the email resulting in faliure
                                objEWSAppointmentItem.Body = m_regEx.Replace(strBody, m_replacementString);
                                objEWSAppointmentItem.Body.BodyType = Microsoft.Exchange.WebServices.Data.BodyType.HTML;
                            }
                            else
                            {
                                RichTextBox newRTFBox = new RichTextBox();
                                ///CR1196
                                ///Invalid character in the email resulting in faliure
                                newRTFBox.Rtf = m_regEx.Replace(p_sysAppointmentItem.RTFBody, m_replacementString);
                                objEWSAppointmentItem.Body = newRTFBox.Text;
                                newRTFBox.Dispose();
                            }

                        }
                        else
                        {
                            if (p_sysAppointmentItem.Body != null && p_sysAppointmentItem.Body != "")
                            {
                                ///CR1196
                                ///Invalid character in the email resulting in faliure
                                objEWSAppointmentItem.Body = m_regEx.Replace(p_sysAppointmentItem.Body, m_replacementString);
                                objEWSAppointmentItem.Body.BodyType = Microsoft.Exchange.WebServices.Data.BodyType.Text;
                            }
                        }
                    }
                    catch (Exception)
                    {
                    }



                    ///
                    /// For an all day event the start is moved to the beginning of its day.
                    /// 
                    if (p_sysAppointmentItem.Start > DateTime.MinValue && p_sysAppointmentItem.Start < DateTime.MaxValue)
                    {
                        // Example: a Start of 14:30:15 has that time of day subtracted and becomes
                        // midnight of the same day. The shortened value is written back to the
                        // source item as well as to the EWS appointment.
                        if (p_sysAppointmentItem.AllDayEvent)
                        {
                            TimeSpan objTimeOfDay = new TimeSpan(p_sysAppointmentItem.Start.Hour, p_sysAppointmentItem.Start.Minute, p_sysAppointmentItem.Start.Second);
                            p_sysAppointmentItem.Start = p_sysAppointmentItem.Start.Subtract(objTimeOfDay);
                            objEWSAppointmentItem.Start = p_sysAppointmentItem.Start;

                        }
                        else
                            objEWSAppointmentItem.Start = p_sysAppointmentItem.Start;

                    }

                    if (p_sysAppointmentItem.End > DateTime.MinValue && p_sysAppointmentItem.End < DateTime.MaxValue)
                    {
                        if (p_sysAppointmentItem.AllDayEvent)
                        {
                            // An all-day End is cut to midnight of its own day by .Date, so an End
                            // already at 00:00 stays where it is.
                            objEWSAppointmentItem.End = p_sysAppointmentItem.End.Date;
                        }

                        else
                            objEWSAppointmentItem.End = p_sysAppointmentItem.End;

                    }
                    ///
                    /// Handled Recurrenced and made a different function for that so that this code is not cluttered.
                    /// 
                    if (p_sysAppointmentItem.IsRecurring)
                    {
                        // A null result, for example when a day number cannot be parsed or the
                        // pattern is Period, leaves the appointment without recurrence.
                        Microsoft.Exchange.WebServices.Data.Recurrence objRecurrence = setRecurrenceForAppointment(p_sysAppointmentItem);
                        if (objRecurrence != null)
                            objEWSAppointmentItem.Recurrence = objRecurrence;
                    }

                    // Attachments are handled as in the mail converter: embedded messages go
                    // through temporary files, and plain files need a name and content.
                    if (p_sysAppointmentItem.Attachments != null && p_sysAppointmentItem.Attachments.Count > 0)
                    {
                        foreach (Attachment objAttach in p_sysAppointmentItem.Attachments)
                        {
                            try
                            {
                                if (objAttach.IsEmbeded)
                                {
                                    string strAttachName = "";
                                    Mail objTempMail = (Mail)objAttach.EmbeddedMessage;
                                    TORTEZA.MessagingHelper.MailManipulator objMailManipulator = new TORTEZA.MessagingHelper.MailManipulator();
                                    string strInvalidCharacters = new string(Path.GetInvalidFileNameChars()) + new string(Path.GetInvalidPathChars());
                                    foreach (char c in strInvalidCharacters)
                                    {
                                        // Remove all invalid characters
                                        objAttach.FileName = objAttach.FileName.Replace(c.ToString(), "");
                                    }
                                    if (string.IsNullOrEmpty(Path.GetExtension(objAttach.FileName)))
                                        strAttachName = objAttach.FileName + objAttach.Extension;
                                    else
                                        strAttachName = objAttach.FileName;
                                    string strNewMessageTempFile = "";
                                    byte[] newBytes = null;
                                    if (Path.GetExtension(strAttachName)==".eml")
                                    {
                                        strNewMessageTempFile = m_strTempPath + "\\" + Guid.NewGuid() + ".eml";
                                        objMailManipulator.convertEmailItemToEml(ref objTempMail, strNewMessageTempFile, m_strTempPath);
                                    }
                                    else
                                    {
                                        strNewMessageTempFile = m_strTempPath + "\\" + Guid.NewGuid() + ".msg";
                                        objMailManipulator.convertEmailItemToMsg(ref objTempMail, strNewMessageTempFile, m_strTempPath);
                                    }
                                    
                                    if (File.Exists(strNewMessageTempFile))
                                    {
                                        newBytes = File.ReadAllBytes(strNewMessageTempFile);
                                        objEWSAppointmentItem.Attachments.AddFileAttachment(strAttachName, newBytes);
                                        newBytes = null;
                                    }
                                    try
                                    {
                                        if (File.Exists(strNewMessageTempFile))
                                        {
                                            File.Delete(strNewMessageTempFile);
                                        }
                                    }
                                    catch (Exception)
                                    {
                                        //ignore
                                    }
                                }
                                else
                                {
                                    if (!string.IsNullOrEmpty(objAttach.FileName) && objAttach.AsArray != null && objAttach.AsArray.Length > 0)
                                    {
                                        string estr = Path.GetExtension(objAttach.FileName);
                                        if (string.IsNullOrEmpty(estr) && !string.IsNullOrEmpty(objAttach.Extension))
                                        {
                                            string strFileName = objAttach.FileName + objAttach.Extension;
                                            objEWSAppointmentItem.Attachments.AddFileAttachment(strFileName, objAttach.AsArray);
                                        }
                                        else
                                        {
                                            objEWSAppointmentItem.Attachments.AddFileAttachment(objAttach.FileName, objAttach.AsArray);
                                        }
                                    }
                                }

                            }
                            catch (Exception exAttachExportFail)
                            {
                                m_objLogFile.LogError("Office365Engine", strMethodName + "Attach in Calender", exAttachExportFail);
                            }
                        }
                    }
                }

                if (p_sysAppointmentItem != null)
                {
                    if (p_sysAppointmentItem.Subject != null && p_sysAppointmentItem.Subject != "")
                    {
                        ///CR1196
                        ///Invalid character in the email resulting in faliure
                        objEWSAppointmentItem.Subject = m_regEx.Replace(p_sysAppointmentItem.Subject, m_replacementString);
                    }
                    if (p_sysAppointmentItem.Location != null && p_sysAppointmentItem.Location != "")
                    {
                        ///CR1196
                        ///Invalid character in the email resulting in faliure
                        objEWSAppointmentItem.Location = m_regEx.Replace(p_sysAppointmentItem.Location, m_replacementString);
                    }

                    ///
                    /// Handle Reminders.
                    /// 
                    objEWSAppointmentItem.IsReminderSet = p_sysAppointmentItem.ReminderSet;
                    // Minutes before start are copied whenever the reminder is set. An explicit
                    // due time is used only when it is a real value, neither MinValue nor
                    // MaxValue.
                    if (p_sysAppointmentItem.ReminderSet)
                    {
                        objEWSAppointmentItem.ReminderMinutesBeforeStart = p_sysAppointmentItem.ReminderMinutesBeforeStart;

                        // Handle incase of a DST and PST mismatch and reminder time coming negative.
                        if (DateTime.MinValue != p_sysAppointmentItem.ReminderTime && DateTime.MaxValue != p_sysAppointmentItem.ReminderTime)
                            objEWSAppointmentItem.ReminderDueBy = p_sysAppointmentItem.ReminderTime;
                    }


                    // Any non-null source time zone makes the appointment use this machine's local
                    // time zone for its start, and below for its end. The source zone's identity
                    // is never read.
                    if (p_sysAppointmentItem.StartTimeZone != null)
                    {
                        objEWSAppointmentItem.StartTimeZone = TimeZoneInfo.Local;
                    }

                    if (p_sysAppointmentItem.EndTimeZone != null)
                    {
                        objEWSAppointmentItem.EndTimeZone = TimeZoneInfo.Local;
                    }
                    // Busy status 0 to 5 maps to Free, Tentative, Busy, OOF, WorkingElsewhere and
                    // NoData. Values of 6 and above become Free, and negative values leave the
                    // default.
                    if (p_sysAppointmentItem.BusyStatus >= 0)
                    {
                        switch (p_sysAppointmentItem.BusyStatus)
                        {
                            case 0:
                                objEWSAppointmentItem.LegacyFreeBusyStatus = Microsoft.Exchange.WebServices.Data.LegacyFreeBusyStatus.Free;
                                break;

                            case 1:
                                objEWSAppointmentItem.LegacyFreeBusyStatus = Microsoft.Exchange.WebServices.Data.LegacyFreeBusyStatus.Tentative;
                                break;

                            case 2:
                                objEWSAppointmentItem.LegacyFreeBusyStatus = Microsoft.Exchange.WebServices.Data.LegacyFreeBusyStatus.Busy;
                                break;

                            case 3:
                                objEWSAppointmentItem.LegacyFreeBusyStatus = Microsoft.Exchange.WebServices.Data.LegacyFreeBusyStatus.OOF;
                                break;

                            case 4:
                                objEWSAppointmentItem.LegacyFreeBusyStatus = Microsoft.Exchange.WebServices.Data.LegacyFreeBusyStatus.WorkingElsewhere;
                                break;

                            case 5:
                                objEWSAppointmentItem.LegacyFreeBusyStatus = Microsoft.Exchange.WebServices.Data.LegacyFreeBusyStatus.NoData;
                                break;

                            default:
                                objEWSAppointmentItem.LegacyFreeBusyStatus = Microsoft.Exchange.WebServices.Data.LegacyFreeBusyStatus.Free;
                                break;
                        }
                    }
                    // Same importance mapping as for mail: 0 to 2 only, with other values leaving
                    // the EWS default.
                    if (p_sysAppointmentItem.Importance >= 0 && p_sysAppointmentItem.Importance < 3)
                    {
                        switch (p_sysAppointmentItem.Importance)
                        {
                            case 2:
                                objEWSAppointmentItem.Importance = Importance.High;
                                break;

                            case 1:
                                objEWSAppointmentItem.Importance = Importance.Normal;
                                break;

                            case 0:
                                objEWSAppointmentItem.Importance = Importance.Low;
                                break;

                            default:
                                objEWSAppointmentItem.Importance = Importance.Normal;
                                break;
                        }
                    }
                }
                ///
                /// Handle Categories.
                ///
                if (p_sysAppointmentItem.Categories != null)
                {
                    // The split keeps empty pieces. An empty piece passes the character test
                    // trivially and is then discarded after trimming. The test runs before
                    // trimming, but space is allowed, so leading blanks do not make it fail.
                    char[] arrchSepr = { ',', ';' };
                    string[] strArrCategories = p_sysAppointmentItem.Categories.Split(arrchSepr);

                    foreach (string strCategorie in strArrCategories)
                    {
                        bool isValidCategory = strCategorie.All(c => char.IsLetterOrDigit(c) || c.Equals('_') || c.Equals(' ') || c.Equals('/') || c.Equals('&'));
                        if (isValidCategory)
                        {
                            string str = strCategorie.Trim();
                            str = m_regEx.Replace(str, m_replacementString);
                            if (!string.IsNullOrEmpty(str))
                            {
                                objEWSAppointmentItem.Categories.Add(str);
                            }
                        }
                    }
                }

                // Here any value of 4 or more becomes Normal, while the mail converter leaves such
                // values unset.
                if (p_sysAppointmentItem.Sensitivity >= 0)
                {
                    switch (p_sysAppointmentItem.Sensitivity)
                    {
                        case 0:
                            objEWSAppointmentItem.Sensitivity = Microsoft.Exchange.WebServices.Data.Sensitivity.Normal;
                            break;
                        case 1:
                            objEWSAppointmentItem.Sensitivity = Microsoft.Exchange.WebServices.Data.Sensitivity.Personal;
                            break;
                        case 2:
                            objEWSAppointmentItem.Sensitivity = Microsoft.Exchange.WebServices.Data.Sensitivity.Private;
                            break;
                        case 3:
                            objEWSAppointmentItem.Sensitivity = Microsoft.Exchange.WebServices.Data.Sensitivity.Confidential;
                            break;
                        default:
                            objEWSAppointmentItem.Sensitivity = Microsoft.Exchange.WebServices.Data.Sensitivity.Normal;
                            break;
                    }
                }

                if (p_sysAppointmentItem.ResponseRequested)
                    objEWSAppointmentItem.IsResponseRequested = true;


                /// 
                /// handling Flag for an appointment itme.
                /// 
                try
                {
                    // Any exception while setting the flag is swallowed, so the rest of the
                    // conversion, including the attendees, still runs.
                    if (p_sysAppointmentItem.FlagStatus >= 0)
                    {
                        switch (p_sysAppointmentItem.FlagStatus)
                        {
                            case 0:
                                objEWSAppointmentItem.Flag.FlagStatus = Microsoft.Exchange.WebServices.Data.ItemFlagStatus.NotFlagged;
                                break;

                            case 1:
                                objEWSAppointmentItem.Flag.FlagStatus = Microsoft.Exchange.WebServices.Data.ItemFlagStatus.Complete;
                                break;

                            case 2:
                                objEWSAppointmentItem.Flag.FlagStatus = Microsoft.Exchange.WebServices.Data.ItemFlagStatus.Flagged;
                                break;

                            default:
                                objEWSAppointmentItem.Flag.FlagStatus = Microsoft.Exchange.WebServices.Data.ItemFlagStatus.NotFlagged;
                                break;
                        }
                    }
                }
                catch (Exception)
                {
                    //ignore this exception
                }

                /// Include Attendee List as participants.
                /// 
                if (!string.IsNullOrEmpty(p_sysAppointmentItem.To))
                {
                    // To takes priority over RequiredAttendees: the latter is read only when To is
                    // empty. Each entry is trimmed of spaces only, then sanitised. Example: "Ann ;
                    // Ben;" gives Ann and Ben.
                    string[] arrReuiredAttendees = p_sysAppointmentItem.To.Split(chrChange);
                    foreach (string strReuiredAttendees in arrReuiredAttendees)
                    {
                        if (!string.IsNullOrEmpty(strReuiredAttendees))
                        {
                            ///CR1196
                            ///Invalid character in the email resulting in faliure
                            objEWSAppointmentItem.RequiredAttendees.Add(m_regEx.Replace(strReuiredAttendees.Trim(new char[] { ' ' }), m_replacementString));
                        }
                    }
                }
                else if (!string.IsNullOrEmpty(p_sysAppointmentItem.RequiredAttendees))
                {
                    string[] arrReuiredAttendees = p_sysAppointmentItem.RequiredAttendees.Split(chrChange);
                    foreach (string strReuiredAttendees in arrReuiredAttendees)
                    {
                        if (!string.IsNullOrEmpty(strReuiredAttendees))
                        {
                            ///CR1196
                            ///Invalid character in the email resulting in faliure
                            objEWSAppointmentItem.RequiredAttendees.Add(m_regEx.Replace(strReuiredAttendees.Trim(new char[] { ' ' }), m_replacementString));
                        }
                    }
                }

                // CC fills the optional attendees, with OptionalAttendees as the fallback source.
                // A failing Add is swallowed, so one bad entry does not stop the rest.
                if (!string.IsNullOrEmpty(p_sysAppointmentItem.CC))
                {
                    string[] arrReuiredAttendees = p_sysAppointmentItem.CC.Split(chrChange);
                    foreach (string strReuiredAttendees in arrReuiredAttendees)
                    {
                        if (!string.IsNullOrEmpty(strReuiredAttendees))
                        {
                            try
                            {
                                ///CR1196
                                ///Invalid character in the email resulting in faliure
                                objEWSAppointmentItem.OptionalAttendees.Add(m_regEx.Replace(strReuiredAttendees.Trim(new char[] { ' ' }), m_replacementString));
                            }
                            catch { }
                        }
                    }
                }
                else if (!string.IsNullOrEmpty(p_sysAppointmentItem.OptionalAttendees))
                {
                    string[] arrReuiredAttendees = p_sysAppointmentItem.OptionalAttendees.Split(chrChange);
                    foreach (string strReuiredAttendees in arrReuiredAttendees)
                    {
                        if (!string.IsNullOrEmpty(strReuiredAttendees))
                        {
                            try
                            {
                                ///CR1196
                                ///Invalid character in the email resulting in faliure
                                objEWSAppointmentItem.OptionalAttendees.Add(m_regEx.Replace(strReuiredAttendees.Trim(new char[] { ' ' }), m_replacementString));
                            }
                            catch { }
                        }
                    }
                }


                // BCC fills the resources list, with the Resources text as the fallback, and
                // failing entries are skipped in the same way.
                if (!string.IsNullOrEmpty(p_sysAppointmentItem.BCC))
                {
                    string[] arrReuiredAttendees = p_sysAppointmentItem.BCC.Split(chrChange);
                    foreach (string strReuiredAttendees in arrReuiredAttendees)
                    {
                        if (!string.IsNullOrEmpty(strReuiredAttendees))
                        {
                            try
                            {
                                ///CR1196
                                ///Invalid character in the email resulting in faliure
                                objEWSAppointmentItem.Resources.Add(m_regEx.Replace(strReuiredAttendees.Trim(new char[] { ' ' }), m_replacementString));
                            }
                            catch { }
                        }
                    }
                }
                else if (!string.IsNullOrEmpty(p_sysAppointmentItem.Resources))
                {
                    string[] arrReuiredAttendees = p_sysAppointmentItem.Resources.Split(chrChange);
                    foreach (string strReuiredAttendees in arrReuiredAttendees)
                    {
                        if (!string.IsNullOrEmpty(strReuiredAttendees))
                        {
                            try
                            {
                                ///CR1196
                                ///Invalid character in the email resulting in faliure
                                objEWSAppointmentItem.Resources.Add(m_regEx.Replace(strReuiredAttendees.Trim(new char[] { ' ' }), m_replacementString));
                            }
                            catch { }
                        }
                    }
                }
            }

            catch (Exception ex)
            {
                m_objLogFile.LogError("Office365Engine", strMethodName, ex);
            }
            return objEWSAppointmentItem;
        }

        /// <summary>
        /// Builds an unsaved Task: dates, body, importance, status, sensitivity, reminder, subject,
        /// categories, work figures, mileage, companies, billing information, recurrence and
        /// attachments. The Task is created before any try, so it is always returned.
        /// </summary>
        internal Task ConvertTaskToEWSTask(TaskItem p_sysTaskItem, ExchangeService p_objExchangeService)
        {

            string strMethodName = "ConvertTaskToEWSTask";

            Task objEWSTaskItem = new Task(p_objExchangeService);
            try
            {
                if (p_sysTaskItem != null)
                {
                    // CommonStart sets StartDate first. A StartDate later in the method overrides
                    // it whenever that value is not MinValue.
                    if (p_sysTaskItem.CommonStart != DateTime.MinValue)
                        objEWSTaskItem.StartDate = p_sysTaskItem.CommonStart;

                    ///
                    /// To handle HTML and RTF bodies.
                    /// 
                    try
                    {
                        if (p_sysTaskItem.HTMLBody != null && p_sysTaskItem.HTMLBody != "")
                        {
                            ///CR1196
                            ///Invalid character in the email resulting in faliure
                            objEWSTaskItem.Body = m_regEx.Replace(p_sysTaskItem.HTMLBody, m_replacementString);
                            objEWSTaskItem.Body.BodyType = Microsoft.Exchange.WebServices.Data.BodyType.HTML;
                        }
                        else if (p_sysTaskItem.RTFBody != null && p_sysTaskItem.RTFBody != "")
                        {
                            MailManipulator objMailManipulator = new MailManipulator();
                            string strBody = objMailManipulator.Convert_RTF_to_HTML_UsingAspose(p_sysTaskItem.RTFBody);

                            if (!string.IsNullOrEmpty(strBody))
                            {
                                ///CR1196
                                ///Invalid character in the email resulting in faliure
                                objEWSTaskItem.Body = m_regEx.Replace(strBody, m_replacementString);
                                objEWSTaskItem.Body.BodyType = Microsoft.Exchange.WebServices.Data.BodyType.HTML;
                            }
                            else
                            {
                                RichTextBox newRTFBox = new RichTextBox();
                                ///CR1196
                                ///Invalid character in the email resulting in faliure
                                newRTFBox.Rtf = m_regEx.Replace(p_sysTaskItem.RTFBody, m_replacementString);
                                objEWSTaskItem.Body = newRTFBox.Text;
                                newRTFBox.Dispose();
                            }
                        }
                        else
                        {
                            if (p_sysTaskItem.Body != null && p_sysTaskItem.Body != "")
                            {
                                ///CR1196
                                ///Invalid character in the email resulting in faliure
                                objEWSTaskItem.Body = m_regEx.Replace(p_sysTaskItem.Body, m_replacementString);
                                objEWSTaskItem.Body.BodyType = Microsoft.Exchange.WebServices.Data.BodyType.Text;
                            }
                        }
                    }
                    catch (Exception)
                    {
                    }

                    // Negative values leave the default. Values above 2 become Normal.
                    if (p_sysTaskItem.Importance >= 0)
                    {
                        switch (p_sysTaskItem.Importance)
                        {
                            case 0:
                                objEWSTaskItem.Importance = Microsoft.Exchange.WebServices.Data.Importance.Low;
                                break;

                            case 1:
                                objEWSTaskItem.Importance = Microsoft.Exchange.WebServices.Data.Importance.Normal;
                                break;

                            case 2:
                                objEWSTaskItem.Importance = Microsoft.Exchange.WebServices.Data.Importance.High;
                                break;

                            default:
                                objEWSTaskItem.Importance = Microsoft.Exchange.WebServices.Data.Importance.Normal;
                                break;
                        }
                    }
                    // Status values outside the five mapped ones leave the EWS default.
                    switch(p_sysTaskItem.Status)
                    {
                        case Status.NotStarted:
                            objEWSTaskItem.Status = Microsoft.Exchange.WebServices.Data.TaskStatus.NotStarted;
                            break;
                        case Status.InProgress:
                            objEWSTaskItem.Status = Microsoft.Exchange.WebServices.Data.TaskStatus.InProgress;
                            break;
                        case Status.Completed:
                            objEWSTaskItem.Status = Microsoft.Exchange.WebServices.Data.TaskStatus.Completed;
                            break;
                        case Status.WaitingOnOthers:
                            objEWSTaskItem.Status = Microsoft.Exchange.WebServices.Data.TaskStatus.WaitingOnOthers;
                            break;
                        case Status.Deferred:
                            objEWSTaskItem.Status = Microsoft.Exchange.WebServices.Data.TaskStatus.Deferred;
                            break;
                    }
                    if (p_sysTaskItem.Sensitivity >= 0)
                    {
                        switch (p_sysTaskItem.Sensitivity)
                        {
                            case 0:
                                objEWSTaskItem.Sensitivity = Microsoft.Exchange.WebServices.Data.Sensitivity.Normal;
                                break;

                            case 1:
                                objEWSTaskItem.Sensitivity = Microsoft.Exchange.WebServices.Data.Sensitivity.Personal;
                                break;

                            case 2:
                                objEWSTaskItem.Sensitivity = Microsoft.Exchange.WebServices.Data.Sensitivity.Private;
                                break;

                            case 3:
                                objEWSTaskItem.Sensitivity = Microsoft.Exchange.WebServices.Data.Sensitivity.Confidential;
                                break;

                            default:
                                objEWSTaskItem.Sensitivity = Microsoft.Exchange.WebServices.Data.Sensitivity.Normal;
                                break;
                        }
                    }
                    // The reminder flag always mirrors the source value.
                    if (p_sysTaskItem.ReminderSet)
                        objEWSTaskItem.IsReminderSet = true;
                    else
                        objEWSTaskItem.IsReminderSet = false;
                    try
                    {
                        // Minutes are copied only when positive, and a value the library rejects
                        // is ignored.
                        if (p_sysTaskItem.ReminderMinutesBeforeStart > 0)
                            objEWSTaskItem.ReminderMinutesBeforeStart = p_sysTaskItem.ReminderMinutesBeforeStart;
                    }
                    catch
                    {
                    }


                    // Only MinValue counts as having no reminder time here. MaxValue is passed
                    // through unchanged.
                    if (p_sysTaskItem.ReminderTime != DateTime.MinValue)
                    {
                        objEWSTaskItem.ReminderDueBy = p_sysTaskItem.ReminderTime;
                    }

                    if (p_sysTaskItem.Subject != null && p_sysTaskItem.Subject != "")
                    {
                        ///CR1196
                        ///Invalid character in the email resulting in faliure
                        objEWSTaskItem.Subject = m_regEx.Replace(p_sysTaskItem.Subject, m_replacementString);
                    }

                    if (p_sysTaskItem.DueDate > DateTime.MinValue)
                        objEWSTaskItem.DueDate = p_sysTaskItem.DueDate;
                    if (p_sysTaskItem.StartDate > DateTime.MinValue)
                        objEWSTaskItem.StartDate = p_sysTaskItem.StartDate;

                    // The completion date is set here and set again by addItem after the first
                    // save.
                    if (p_sysTaskItem.DateCompleted > DateTime.MinValue)
                        objEWSTaskItem.CompleteDate = p_sysTaskItem.DateCompleted;



                    // Same category filter as for appointments. Pieces that fail the character
                    // test are dropped, and pieces left empty after trimming are skipped.
                    if (p_sysTaskItem.Categories != null)    //From Source client (user can also enter ; and ,)
                    {
                        char[] arrchSepr = { ',', ';' };
                        string[] strArrCategories = p_sysTaskItem.Categories.Split(arrchSepr);

                        foreach (string strCategorie in strArrCategories)
                        {
                            bool isValidCategory = strCategorie.All(c => char.IsLetterOrDigit(c) || c.Equals('_') || c.Equals(' ') || c.Equals('/') || c.Equals('&'));
                            if (isValidCategory)
                            {
                                string str = strCategorie.Trim();
                                ///CR1196
                                ///Invalid character in the email resulting in faliure
                                str = m_regEx.Replace(str, m_replacementString);
                                if (str != "")
                                {
                                    objEWSTaskItem.Categories.Add(str);
                                }
                            }
                        }
                    }

                    // Zero or negative values of percent complete, actual work and total work are
                    // treated as not set.
                    if (p_sysTaskItem.PercentComplete > 0)
                        objEWSTaskItem.PercentComplete = p_sysTaskItem.PercentComplete;

                    if (p_sysTaskItem.ActualWork > 0)
                        objEWSTaskItem.ActualWork = p_sysTaskItem.ActualWork;

                    if (p_sysTaskItem.TotalWork > 0)
                        objEWSTaskItem.TotalWork = p_sysTaskItem.TotalWork;

                    if (!string.IsNullOrEmpty(p_sysTaskItem.Mileage))
                        objEWSTaskItem.Mileage = p_sysTaskItem.Mileage;


                    if (!string.IsNullOrEmpty(p_sysTaskItem.Companies))
                    {
                        // Task companies are split on semicolons only, while contacts also split
                        // on commas.
                        char[] mySplitter = { ';' };
                        String[] Temp = p_sysTaskItem.Companies.Split(mySplitter, StringSplitOptions.RemoveEmptyEntries);
                        foreach (String objCompanies in Temp)
                        {
                            ///CR1196
                            ///Invalid character in the email resulting in faliure
                            objEWSTaskItem.Companies.Add(m_regEx.Replace(objCompanies, m_replacementString));
                        }
                    }
                    if (!string.IsNullOrEmpty(p_sysTaskItem.BillingInformation))
                    {
                        ///CR1196
                        ///Invalid character in the email resulting in faliure
                        objEWSTaskItem.BillingInformation = m_regEx.Replace(p_sysTaskItem.BillingInformation, m_replacementString);
                    }


                    // Recurrence is built only for recurring items that have recurrence data. A
                    // null result from setRecurrenceForTask is still assigned.
                    if (p_sysTaskItem.IsRecurring)
                    {
                        if (p_sysTaskItem.ObjectRecurrence != null)
                        {
                            Microsoft.Exchange.WebServices.Data.Recurrence objRecurrence = setRecurrenceForTask(p_sysTaskItem);
                            objEWSTaskItem.Recurrence = objRecurrence;
                        }
                    }

                    // Attachments are handled as in the mail converter, with one try for each
                    // attachment.
                    if (p_sysTaskItem.Attachments != null && p_sysTaskItem.Attachments.Count > 0)
                    {
                        foreach (Attachment objAttach in p_sysTaskItem.Attachments)
                        {
                            try
                            {
                                if (objAttach.IsEmbeded)
                                {
                                    string strAttachName = "";
                                    Mail objTempMail = (Mail)objAttach.EmbeddedMessage;
                                    TORTEZA.MessagingHelper.MailManipulator objMailManipulator = new TORTEZA.MessagingHelper.MailManipulator();
                                    string strInvalidCharacters = new string(Path.GetInvalidFileNameChars()) + new string(Path.GetInvalidPathChars());
                                    foreach (char c in strInvalidCharacters)
                                    {
                                        // Remove all invalid characters
                                        objAttach.FileName = objAttach.FileName.Replace(c.ToString(), "");
                                    }
                                    if (string.IsNullOrEmpty(Path.GetExtension(objAttach.FileName)))
                                        strAttachName = objAttach.FileName + objAttach.Extension;
                                    else
                                        strAttachName = objAttach.FileName;
                                    string strNewMessageTempFile = "";
                                    byte[] newBytes = null;
                                    if (Path.GetExtension(strAttachName) == ".eml")
                                    {
                                        strNewMessageTempFile = m_strTempPath + "\\" + Guid.NewGuid() + ".eml";
                                        objMailManipulator.convertEmailItemToEml(ref objTempMail, strNewMessageTempFile, m_strTempPath);
                                    }
                                    else
                                    {
                                        strNewMessageTempFile = m_strTempPath + "\\" + Guid.NewGuid() + ".msg";
                                        objMailManipulator.convertEmailItemToMsg(ref objTempMail, strNewMessageTempFile, m_strTempPath);
                                    }
                                    if (File.Exists(strNewMessageTempFile))
                                    {
                                        newBytes = File.ReadAllBytes(strNewMessageTempFile);
                                        objEWSTaskItem.Attachments.AddFileAttachment(strAttachName, newBytes);
                                        newBytes = null;
                                    }
                                    try
                                    {
                                        if (File.Exists(strNewMessageTempFile))
                                        {
                                            File.Delete(strNewMessageTempFile);
                                        }
                                    }
                                    catch (Exception)
                                    {
                                        //ignore
                                    }
                                }
                                else
                                {
                                    if (!string.IsNullOrEmpty(objAttach.FileName) && objAttach.AsArray != null && objAttach.AsArray.Length > 0)
                                    {
                                        string estr = Path.GetExtension(objAttach.FileName);
                                        if (string.IsNullOrEmpty(estr) && !string.IsNullOrEmpty(objAttach.Extension))
                                        {
                                            string strFileName = objAttach.FileName + objAttach.Extension;
                                            objEWSTaskItem.Attachments.AddFileAttachment(strFileName, objAttach.AsArray);
                                        }
                                        else
                                        {
                                            objEWSTaskItem.Attachments.AddFileAttachment(objAttach.FileName, objAttach.AsArray);
                                        }
                                    }
                                }
                            }
                            catch (Exception exAttachExportFail)
                            {
                                m_objLogFile.LogError("Office365Engine", strMethodName + "Attach in Task", exAttachExportFail);
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                m_objLogFile.LogError("Office365Engine", strMethodName, ex);
            }
            return objEWSTaskItem;
        }
        /// <summary>
        /// This method sets the recurrence for Appointment Item from recurrence object got from source
        /// </summary>
        /// <param name="p_sysAppointmentItem"></param>
        private Microsoft.Exchange.WebServices.Data.Recurrence setRecurrenceForAppointment(AppointmentItem p_sysAppointmentItem)
        {

            // Maps the source recurrence onto an EWS pattern plus an end rule. Daily, monthly (by
            // day or relative), weekly and yearly (by day or relative) are handled, and Period
            // returns null. Any exception, such as an unparsable day number, is logged and returns
            // whatever was built so far, which is null when the pattern constructor itself failed.
            string strMethodName = "setRecurrenceForAppointment";

            Microsoft.Exchange.WebServices.Data.Recurrence objRecurrence = null;
            DayOfTheWeek[] objWeekDays = null;
            try
            {
                if (p_sysAppointmentItem.RecurrenceObject != null)
                {
                    switch (p_sysAppointmentItem.RecurrenceObject.m_RecurrencePattern)
                    {
                        case RecType.Daily:
                            // An interval of 0 or less falls back to a DailyPattern with no
                            // arguments. The start date is then set below if it is known.
                            if (p_sysAppointmentItem.RecurrenceObject.DailyRecurrence.Interval > 0)
                                objRecurrence = new Microsoft.Exchange.WebServices.Data.Recurrence.DailyPattern(
                                                    p_sysAppointmentItem.RecurrenceObject.RecurrenceStartDate,
                                                    p_sysAppointmentItem.RecurrenceObject.DailyRecurrence.Interval);
                            else
                                objRecurrence = new Microsoft.Exchange.WebServices.Data.Recurrence.DailyPattern();

                            // A start or end equal to MinValue counts as absent and is not copied.
                            if (p_sysAppointmentItem.RecurrenceObject.RecurrenceStartDate != DateTime.MinValue)
                                objRecurrence.StartDate = p_sysAppointmentItem.RecurrenceObject.RecurrenceStartDate;

                            if (p_sysAppointmentItem.RecurrenceObject.RecurrenceEndDate != DateTime.MinValue)
                                objRecurrence.EndDate = p_sysAppointmentItem.RecurrenceObject.RecurrenceEndDate;

                            //Daily No End Date Supported.
                            if (p_sysAppointmentItem.RecurrenceObject.DailyRecurrence.NoEndDate || p_sysAppointmentItem.RecurrenceObject.RecurrenceStartDate > p_sysAppointmentItem.RecurrenceObject.RecurrenceEndDate)
                            {
                                // End rule: NoEndDate, or a start later than the end, is checked
                                // first. An unset MinValue end counts as earlier than any start.
                                // Example: start set, end MinValue, NoEndDate false and Occurrence
                                // 10 give ten occurrences. After that, EndAfter sets the count and
                                // EndBy sets start and end again.
                                if (p_sysAppointmentItem.RecurrenceObject.DailyRecurrence.NoEndDate)
                                {
                                    objRecurrence.NeverEnds();
                                }
                                else
                                {
                                    if (p_sysAppointmentItem.RecurrenceObject.DailyRecurrence.Occurrence > 0)
                                    {
                                        objRecurrence.NumberOfOccurrences = p_sysAppointmentItem.RecurrenceObject.DailyRecurrence.Occurrence;
                                    }
                                }
                            }
                            else if (p_sysAppointmentItem.RecurrenceObject.DailyRecurrence.EndAfter)
                            {
                                objRecurrence.NumberOfOccurrences = p_sysAppointmentItem.RecurrenceObject.DailyRecurrence.Occurrence;
                            }
                            else if (p_sysAppointmentItem.RecurrenceObject.DailyRecurrence.EndBy)
                            {
                                objRecurrence.StartDate = p_sysAppointmentItem.RecurrenceObject.RecurrenceStartDate;
                                objRecurrence.EndDate = p_sysAppointmentItem.RecurrenceObject.RecurrenceEndDate;
                            }
                           
                            break;

                        case RecType.Monthly://Monthly Done.
                            // DayOfMonth is stored as text and parsed. A non-numeric value throws,
                            // is logged, and null is returned, so the appointment stays
                            // non-recurring.
                            if (p_sysAppointmentItem.RecurrenceObject.MonthlyRecurrence.RecSubType == RecSubType.DAY)
                            {
                                objRecurrence = new Microsoft.Exchange.WebServices.Data.Recurrence.MonthlyPattern(p_sysAppointmentItem.RecurrenceObject.RecurrenceStartDate,
                                                                                            p_sysAppointmentItem.RecurrenceObject.MonthlyRecurrence.Interval, int.Parse(p_sysAppointmentItem.RecurrenceObject.MonthlyRecurrence.DayOfMonth));
                            }
                            else
                            {
                                // A relative monthly pattern uses only the first day that
                                // getWeekDays returns. The week number 1 to 5 maps to First
                                // through Last.
                                objWeekDays = getWeekDays(p_sysAppointmentItem.RecurrenceObject.MonthlyRecurrence.Week_Day);
                                DayOfTheWeekIndex objWeekMonthlyIndex = getWeekIndex(p_sysAppointmentItem.RecurrenceObject.MonthlyRecurrence.Week);
                                objRecurrence = new Microsoft.Exchange.WebServices.Data.Recurrence.RelativeMonthlyPattern(p_sysAppointmentItem.RecurrenceObject.RecurrenceStartDate,
                                                                                             p_sysAppointmentItem.RecurrenceObject.MonthlyRecurrence.Interval, objWeekDays[0], objWeekMonthlyIndex);

                            }

                            // For monthly patterns EndAfter is checked first and copies Occurrence
                            // without checking that it is positive.
                            if (p_sysAppointmentItem.RecurrenceObject.MonthlyRecurrence.EndAfter)
                            {
                                objRecurrence.NumberOfOccurrences = p_sysAppointmentItem.RecurrenceObject.MonthlyRecurrence.Occurrence;
                            }

                            else if (p_sysAppointmentItem.RecurrenceObject.MonthlyRecurrence.NoEndDate || p_sysAppointmentItem.RecurrenceObject.RecurrenceStartDate > p_sysAppointmentItem.RecurrenceObject.RecurrenceEndDate)
                            {
                                if (p_sysAppointmentItem.RecurrenceObject.MonthlyRecurrence.NoEndDate)
                                    objRecurrence.NeverEnds();
                                else
                                {
                                    if (p_sysAppointmentItem.RecurrenceObject.MonthlyRecurrence.Occurrence > 0)
                                    {
                                        objRecurrence.NumberOfOccurrences = p_sysAppointmentItem.RecurrenceObject.MonthlyRecurrence.Occurrence;
                                    }
                                }
                            }
                            else if (p_sysAppointmentItem.RecurrenceObject.MonthlyRecurrence.EndBy)
                            {
                                objRecurrence.StartDate = p_sysAppointmentItem.RecurrenceObject.RecurrenceStartDate;
                                objRecurrence.EndDate = p_sysAppointmentItem.RecurrenceObject.RecurrenceEndDate;
                            }

                            break;

                        case RecType.Weekly: //Weekly Handled
                            // Weekly patterns use every listed weekday, in the order of the source
                            // string.
                            objWeekDays = getWeekDays(p_sysAppointmentItem.RecurrenceObject.WeeklyRecurrence.WeekDays);

                            objRecurrence = new Microsoft.Exchange.WebServices.Data.Recurrence.WeeklyPattern(p_sysAppointmentItem.RecurrenceObject.RecurrenceStartDate, p_sysAppointmentItem.RecurrenceObject.WeeklyRecurrence.Interval, objWeekDays);

                            if (p_sysAppointmentItem.RecurrenceObject.WeeklyRecurrence.NoEndDate || p_sysAppointmentItem.RecurrenceObject.RecurrenceStartDate > p_sysAppointmentItem.RecurrenceObject.RecurrenceEndDate)
                            {
                                if (p_sysAppointmentItem.RecurrenceObject.WeeklyRecurrence.NoEndDate)
                                {
                                    objRecurrence.NeverEnds();
                                }
                                else
                                {
                                    if (p_sysAppointmentItem.RecurrenceObject.WeeklyRecurrence.Occurrence > 0)
                                    {
                                        objRecurrence.NumberOfOccurrences = p_sysAppointmentItem.RecurrenceObject.WeeklyRecurrence.Occurrence;
                                    }
                                }
                            }
                            else if (p_sysAppointmentItem.RecurrenceObject.WeeklyRecurrence.EndAfter)
                            {
                                objRecurrence.NumberOfOccurrences = p_sysAppointmentItem.RecurrenceObject.WeeklyRecurrence.Occurrence;
                            }
                            else if (p_sysAppointmentItem.RecurrenceObject.WeeklyRecurrence.EndBy)
                            {
                                objRecurrence.StartDate = p_sysAppointmentItem.RecurrenceObject.RecurrenceStartDate;
                                objRecurrence.EndDate = p_sysAppointmentItem.RecurrenceObject.RecurrenceEndDate;
                            }

                            break;

                        case RecType.Yearly: //Yearly Handled
                            // January is only a starting value. setMonthForAppointment replaces it
                            // on the next line.
                            Microsoft.Exchange.WebServices.Data.Month objMonthofYear = Month.January;
                            objMonthofYear = setMonthForAppointment(p_sysAppointmentItem.RecurrenceObject.YearlyRecurrence.MonthOfYearEnum);

                            if (p_sysAppointmentItem.RecurrenceObject.YearlyRecurrence.RecSubType == RecSubType.DAY)
                            {
                                objRecurrence = new Microsoft.Exchange.WebServices.Data.Recurrence.YearlyPattern(p_sysAppointmentItem.RecurrenceObject.RecurrenceStartDate,
                                                                           objMonthofYear,
                                                                           int.Parse(p_sysAppointmentItem.RecurrenceObject.YearlyRecurrence.DayOfMonth));
                            }
                            else
                            {
                                 // The weekday enum is turned into its name, which getWeekDays
                                 // accepts as a day name.
                                 objWeekDays = getWeekDays(p_sysAppointmentItem.RecurrenceObject.YearlyRecurrence.WeekDaysEnum.ToString());
                                 DayOfTheWeekIndex objWeekMonthlyIndex = getWeekIndex((int)p_sysAppointmentItem.RecurrenceObject.YearlyRecurrence.WeekEnum);
                                 objRecurrence = new Microsoft.Exchange.WebServices.Data.Recurrence.RelativeYearlyPattern(p_sysAppointmentItem.RecurrenceObject.RecurrenceStartDate,
                                                                                                         objMonthofYear, objWeekDays[0], objWeekMonthlyIndex);
                            }

                            // Yearly patterns have no start-after-end check. The order is
                            // NoEndDate, then a positive EndAfter count, then EndBy.
                            if (p_sysAppointmentItem.RecurrenceObject.YearlyRecurrence.NoEndDate)
                            {
                                if (p_sysAppointmentItem.RecurrenceObject.YearlyRecurrence.NoEndDate)
                                    objRecurrence.NeverEnds();
                            }
                            else if (p_sysAppointmentItem.RecurrenceObject.YearlyRecurrence.EndAfter)
                            {
                                if (p_sysAppointmentItem.RecurrenceObject.YearlyRecurrence.Occurrence > 0)
                                {
                                    objRecurrence.NumberOfOccurrences = p_sysAppointmentItem.RecurrenceObject.YearlyRecurrence.Occurrence;
                                }
                            }
                            else if (p_sysAppointmentItem.RecurrenceObject.YearlyRecurrence.EndBy)
                            {
                                objRecurrence.StartDate = p_sysAppointmentItem.RecurrenceObject.RecurrenceStartDate;
                                objRecurrence.EndDate = p_sysAppointmentItem.RecurrenceObject.RecurrenceEndDate;
                            }
                            break;

                        // Period recurrence is not mapped. objRecurrence stays null, and the
                        // caller keeps the item without recurrence.
                        case RecType.Period:
                            break;
                    }
                }
            }
            catch (Exception ex)
            {
                m_objLogFile.LogError("Office365Engine", strMethodName, ex);
            }
            return objRecurrence;
        }

        /// <summary>
        /// This method sets the recurrence for Task Item from recurrence object got from source
        /// </summary>
        /// <param name="p_sysTaskItem"></param>
        private Microsoft.Exchange.WebServices.Data.Recurrence setRecurrenceForTask(TaskItem p_sysTaskItem)
        {
            // Same mapping as for appointments, with differences for tasks. A monthly by-day
            // pattern uses only the date part of the start. EndAfter needs a positive count. EndBy
            // cuts the monthly end to its date. Weekly and yearly patterns copy the known start
            // and end dates before the end rule.
            string strMethodName = "setRecurrenceForTask";

            Microsoft.Exchange.WebServices.Data.Recurrence objRecurrence = null;
            DayOfTheWeek[] objWeekDays = null;
            try
            {
                if (p_sysTaskItem.ObjectRecurrence != null)
                {
                    switch (p_sysTaskItem.ObjectRecurrence.RecurrencePattern)
                    {
                        case RecType.Daily:
                            if (p_sysTaskItem.ObjectRecurrence.DailyRecurrence.Interval > 0)
                                objRecurrence = new Microsoft.Exchange.WebServices.Data.Recurrence.DailyPattern(
                                                    p_sysTaskItem.ObjectRecurrence.RecurrenceStartDate,
                                                    p_sysTaskItem.ObjectRecurrence.DailyRecurrence.Interval);
                            else
                                objRecurrence = new Microsoft.Exchange.WebServices.Data.Recurrence.DailyPattern();

                            if (p_sysTaskItem.ObjectRecurrence.RecurrenceStartDate != DateTime.MinValue)
                                objRecurrence.StartDate = p_sysTaskItem.ObjectRecurrence.RecurrenceStartDate;

                            if (p_sysTaskItem.ObjectRecurrence.RecurrenceEndDate != DateTime.MinValue)
                                objRecurrence.EndDate = p_sysTaskItem.ObjectRecurrence.RecurrenceEndDate;

                            //Daily NoEndDate Supported for tasks.
                            if (p_sysTaskItem.ObjectRecurrence.DailyRecurrence.NoEndDate || p_sysTaskItem.ObjectRecurrence.RecurrenceStartDate > p_sysTaskItem.ObjectRecurrence.RecurrenceEndDate)
                            {
                                if (p_sysTaskItem.ObjectRecurrence.DailyRecurrence.NoEndDate)
                                {
                                    objRecurrence.NeverEnds();
                                }
                                else
                                {
                                    if (p_sysTaskItem.ObjectRecurrence.DailyRecurrence.Occurrence > 0)
                                    {
                                        objRecurrence.NumberOfOccurrences = p_sysTaskItem.ObjectRecurrence.DailyRecurrence.Occurrence;
                                    }
                                }
                            }
                            else if (p_sysTaskItem.ObjectRecurrence.DailyRecurrence.EndAfter)
                            {
                                objRecurrence.NumberOfOccurrences = p_sysTaskItem.ObjectRecurrence.DailyRecurrence.Occurrence;
                            }
                            else if (p_sysTaskItem.ObjectRecurrence.DailyRecurrence.EndBy)
                            {
                                objRecurrence.StartDate = p_sysTaskItem.ObjectRecurrence.RecurrenceStartDate;
                                objRecurrence.EndDate = p_sysTaskItem.ObjectRecurrence.RecurrenceEndDate;
                            }
                            break;

                        case RecType.Monthly:
                            if (p_sysTaskItem.ObjectRecurrence.MonthlyRecurrence.RecSubType == RecSubType.DAY)
                            {
                                // The start date's time of day is dropped for monthly by-day task
                                // patterns.
                                objRecurrence = new Microsoft.Exchange.WebServices.Data.Recurrence.MonthlyPattern(p_sysTaskItem.ObjectRecurrence.RecurrenceStartDate.Date,
                                                                               p_sysTaskItem.ObjectRecurrence.MonthlyRecurrence.Interval, int.Parse(p_sysTaskItem.ObjectRecurrence.MonthlyRecurrence.DayOfMonth));
                            }
                            else
                            {
                                objWeekDays = getWeekDays(p_sysTaskItem.ObjectRecurrence.MonthlyRecurrence.Week_Day);
                                DayOfTheWeekIndex objWeekMonthlyIndex = getWeekIndex(p_sysTaskItem.ObjectRecurrence.MonthlyRecurrence.Week);
                                objRecurrence = new Microsoft.Exchange.WebServices.Data.Recurrence.RelativeMonthlyPattern(p_sysTaskItem.ObjectRecurrence.RecurrenceStartDate,
                                                                                             p_sysTaskItem.ObjectRecurrence.MonthlyRecurrence.Interval, objWeekDays[0], objWeekMonthlyIndex);
                            }
                            // EndAfter with a count of zero or less falls through to the NoEndDate
                            // and EndBy checks.
                            if (p_sysTaskItem.ObjectRecurrence.MonthlyRecurrence.EndAfter && p_sysTaskItem.ObjectRecurrence.MonthlyRecurrence.Occurrence > 0)
                            {
                                objRecurrence.NumberOfOccurrences = p_sysTaskItem.ObjectRecurrence.MonthlyRecurrence.Occurrence;
                            }

                            else if (p_sysTaskItem.ObjectRecurrence.MonthlyRecurrence.NoEndDate || p_sysTaskItem.ObjectRecurrence.RecurrenceStartDate > p_sysTaskItem.ObjectRecurrence.RecurrenceEndDate)
                            {
                                if (p_sysTaskItem.ObjectRecurrence.MonthlyRecurrence.NoEndDate)
                                    objRecurrence.NeverEnds();
                                else
                                {
                                    if (p_sysTaskItem.ObjectRecurrence.MonthlyRecurrence.Occurrence > 0)
                                    {
                                        objRecurrence.NumberOfOccurrences = p_sysTaskItem.ObjectRecurrence.MonthlyRecurrence.Occurrence;
                                    }
                                }
                            }
                            else if (p_sysTaskItem.ObjectRecurrence.MonthlyRecurrence.EndBy)
                            {
                                objRecurrence.StartDate= p_sysTaskItem.ObjectRecurrence.RecurrenceStartDate;
                                // The monthly EndBy end date is cut to midnight by .Date.
                                objRecurrence.EndDate = p_sysTaskItem.ObjectRecurrence.RecurrenceEndDate.Date;
                            }

                            break;

                        case RecType.Weekly:
                            objWeekDays = getWeekDays(p_sysTaskItem.ObjectRecurrence.WeeklyRecurrence.WeekDays);
                            objRecurrence = new Microsoft.Exchange.WebServices.Data.Recurrence.WeeklyPattern(p_sysTaskItem.ObjectRecurrence.RecurrenceStartDate, p_sysTaskItem.ObjectRecurrence.WeeklyRecurrence.Interval, objWeekDays);
                            // Start and end are copied before the end rule, so EndBy later sets
                            // the same values again.
                            if (p_sysTaskItem.ObjectRecurrence.RecurrenceStartDate != DateTime.MinValue)
                                objRecurrence.StartDate = p_sysTaskItem.ObjectRecurrence.RecurrenceStartDate;

                            if (p_sysTaskItem.ObjectRecurrence.RecurrenceEndDate != DateTime.MinValue)
                                objRecurrence.EndDate = p_sysTaskItem.ObjectRecurrence.RecurrenceEndDate;

                            //Weekly NoEndDate Supported for tasks.
                            if (p_sysTaskItem.ObjectRecurrence.WeeklyRecurrence.NoEndDate || p_sysTaskItem.ObjectRecurrence.RecurrenceStartDate > p_sysTaskItem.ObjectRecurrence.RecurrenceEndDate)
                            {
                                if (p_sysTaskItem.ObjectRecurrence.WeeklyRecurrence.NoEndDate)
                                {
                                    objRecurrence.NeverEnds();
                                }
                                else
                                {
                                    if (p_sysTaskItem.ObjectRecurrence.WeeklyRecurrence.Occurrence > 0)
                                    {
                                        objRecurrence.NumberOfOccurrences = p_sysTaskItem.ObjectRecurrence.WeeklyRecurrence.Occurrence;
                                    }
                                }
                            }
                            else if (p_sysTaskItem.ObjectRecurrence.WeeklyRecurrence.EndAfter)
                            {
                                objRecurrence.NumberOfOccurrences = p_sysTaskItem.ObjectRecurrence.WeeklyRecurrence.Occurrence;
                            }
                            else if (p_sysTaskItem.ObjectRecurrence.WeeklyRecurrence.EndBy)
                            {
                                objRecurrence.StartDate = p_sysTaskItem.ObjectRecurrence.RecurrenceStartDate;
                                objRecurrence.EndDate = p_sysTaskItem.ObjectRecurrence.RecurrenceEndDate;
                            }
                            break;

                        case RecType.Yearly:
                            Microsoft.Exchange.WebServices.Data.Month objMonthofYear = Month.January;
                            // The appointment month mapper is reused, since both items use the
                            // same month enum.
                            objMonthofYear = setMonthForAppointment(p_sysTaskItem.ObjectRecurrence.YearlyRecurrence.MonthOfYearEnum);

                            if (p_sysTaskItem.ObjectRecurrence.YearlyRecurrence.RecSubType == RecSubType.DAY)
                            {
                                objRecurrence = new Microsoft.Exchange.WebServices.Data.Recurrence.YearlyPattern(p_sysTaskItem.ObjectRecurrence.RecurrenceStartDate,
                                                                           objMonthofYear,
                                                                           int.Parse(p_sysTaskItem.ObjectRecurrence.YearlyRecurrence.DayOfMonth));
                            }
                            else
                            {
                                objWeekDays = getWeekDays(p_sysTaskItem.ObjectRecurrence.YearlyRecurrence.WeekDaysEnum.ToString());
                                DayOfTheWeekIndex objWeekMonthlyIndex = getWeekIndex((int)p_sysTaskItem.ObjectRecurrence.YearlyRecurrence.WeekEnum);
                                objRecurrence = new Microsoft.Exchange.WebServices.Data.Recurrence.RelativeYearlyPattern(p_sysTaskItem.ObjectRecurrence.RecurrenceStartDate,
                                                                                                         objMonthofYear, objWeekDays[0], objWeekMonthlyIndex);
                            }

                            // For yearly task patterns the known start and end dates are copied
                            // before the end rule, unlike the appointment version.
                            if (p_sysTaskItem.ObjectRecurrence.RecurrenceStartDate != DateTime.MinValue)
                                objRecurrence.StartDate = p_sysTaskItem.ObjectRecurrence.RecurrenceStartDate;

                            if (p_sysTaskItem.ObjectRecurrence.RecurrenceEndDate != DateTime.MinValue)
                                objRecurrence.EndDate = p_sysTaskItem.ObjectRecurrence.RecurrenceEndDate;

                            if (p_sysTaskItem.ObjectRecurrence.YearlyRecurrence.NoEndDate)
                            {
                                if (p_sysTaskItem.ObjectRecurrence.YearlyRecurrence.NoEndDate)
                                    objRecurrence.NeverEnds();
                            }
                            else if (p_sysTaskItem.ObjectRecurrence.YearlyRecurrence.EndAfter)
                            {
                                if (p_sysTaskItem.ObjectRecurrence.YearlyRecurrence.Occurrence > 0)
                                {
                                    objRecurrence.NumberOfOccurrences = p_sysTaskItem.ObjectRecurrence.YearlyRecurrence.Occurrence;
                                }
                            }
                            else if (p_sysTaskItem.ObjectRecurrence.YearlyRecurrence.EndBy)
                            {
                                objRecurrence.StartDate = p_sysTaskItem.ObjectRecurrence.RecurrenceStartDate;
                                objRecurrence.EndDate = p_sysTaskItem.ObjectRecurrence.RecurrenceEndDate;
                            }
                            break;
                    }
                }
            }
            catch (Exception ex)
            {
                m_objLogFile.LogError("Office365Engine", strMethodName, ex);
            }
            return objRecurrence;
        }

        /// <summary>
        /// MSG
        /// This method return the value of Month as required by Exchange web service.
        /// </summary>
        /// <param name="p_Months"></param>
        /// <returns></returns>
        private static Microsoft.Exchange.WebServices.Data.Month setMonthForAppointment(TORTEZA.SysMessagingItems.Months p_Months)
        {
            // Maps the source month to the EWS month by name. A value outside the twelve cases
            // returns default(Month).
            string strMethodName = "setMonthForAppointment";
            Microsoft.Exchange.WebServices.Data.Month objMonth = default(Microsoft.Exchange.WebServices.Data.Month);
            try
            {
                switch (p_Months)
                {
                    case Months.April:
                        objMonth = Microsoft.Exchange.WebServices.Data.Month.April;
                        break;

                    case Months.August:
                        objMonth = Microsoft.Exchange.WebServices.Data.Month.August;
                        break;

                    case Months.December:
                        objMonth = Microsoft.Exchange.WebServices.Data.Month.December;
                        break;

                    case Months.February:
                        objMonth = Microsoft.Exchange.WebServices.Data.Month.February;
                        break;

                    case Months.January:
                        objMonth = Microsoft.Exchange.WebServices.Data.Month.January;
                        break;

                    case Months.July:
                        objMonth = Microsoft.Exchange.WebServices.Data.Month.July;
                        break;

                    case Months.June:
                        objMonth = Microsoft.Exchange.WebServices.Data.Month.June;
                        break;

                    case Months.March:
                        objMonth = Microsoft.Exchange.WebServices.Data.Month.March;
                        break;

                    case Months.May:
                        objMonth = Microsoft.Exchange.WebServices.Data.Month.May;
                        break;

                    case Months.November:
                        objMonth = Microsoft.Exchange.WebServices.Data.Month.November;
                        break;

                    case Months.October:
                        objMonth = Microsoft.Exchange.WebServices.Data.Month.October;
                        break;

                    case Months.September:
                        objMonth = Microsoft.Exchange.WebServices.Data.Month.September;
                        break;
                }
            }
            catch (Exception ex)
            {
                m_objLogFile.LogError("Office365Engine", strMethodName, ex);
            }
            return objMonth;
        }

        /// <summary>
        /// MSG
        /// For Setting week number for recurrence of appointment.
        /// </summary>
        /// <param name="p_WeekIndex"></param>
        /// <returns></returns>
        private DayOfTheWeekIndex getWeekIndex(int p_WeekIndex)
        {

            // 1 to 4 map to First through Fourth, and 5 maps to Last. Any other number, including
            // 0, gives First.
            string strMethodName = "getWeekIndex";
            DayOfTheWeekIndex objWeekIndex = DayOfTheWeekIndex.First;
            try
            {
                switch (p_WeekIndex)
                {
                    case 1:
                        objWeekIndex = DayOfTheWeekIndex.First;
                        break;

                    case 2:
                        objWeekIndex = DayOfTheWeekIndex.Second;
                        break;

                    case 3:
                        objWeekIndex = DayOfTheWeekIndex.Third;
                        break;

                    case 4:
                        objWeekIndex = DayOfTheWeekIndex.Fourth;
                        break;

                    case 5:
                        objWeekIndex = DayOfTheWeekIndex.Last;
                        break;
                }
            }
            catch (Exception ex)
            {
                m_objLogFile.LogError("Office365Engine", strMethodName, ex);
            }
            return objWeekIndex;
        }

        /// <summary>
        /// This method convert a ';' separated string of week days to EWS week days for custom recurrence setting of appointments.
        /// </summary>
        /// <param name="p_WeekDays"></param>
        /// <returns></returns>
        private DayOfTheWeek[] getWeekDays(string p_WeekDays)
        {
            // Turns a ';'-separated list of day names or digits into EWS days. A token containing
            // a dot keeps only the part after the first dot. Digits run from 0 for Sunday to 6 for
            // Saturday. Example: "1;Wednesday;Day.5" gives Monday, Wednesday and Friday.
            DayOfTheWeek[] objArrWeekDays = null;
            int iTotalCount = 0;
            string strWeekDays = "";
            try
            {
                // Null or empty input returns null. Callers that then read element [0] throw, and
                // the exception is logged in the recurrence mapper.
                if (string.IsNullOrEmpty(p_WeekDays))
                {
                    return objArrWeekDays;
                }

                string[] arrTemp = { ";" };
                string[] arrSplitter = p_WeekDays.Split(arrTemp, StringSplitOptions.RemoveEmptyEntries);
                iTotalCount = arrSplitter.Length;

                // The array has one slot per non-empty token. A token that matches no case leaves
                // its slot at the enum's default value.
                objArrWeekDays = new DayOfTheWeek[iTotalCount];

                for (int t = 0; t < iTotalCount; t++)
                {
                    strWeekDays = arrSplitter[t];
                    try
                    {
                        if (strWeekDays.Contains("."))
                        {
                            string[] arrgetDays = null;
                            arrgetDays = strWeekDays.Split('.');
                            strWeekDays = arrgetDays[1];
                        }
                    }
                    catch (Exception)
                    {
                    }
                    // Matching is exact and case-sensitive, so "monday" or " Monday" with a
                    // leading space matches nothing.
                    switch (strWeekDays)
                    {
                        case "Monday":
                        case "1":
                            objArrWeekDays[t] = DayOfTheWeek.Monday;
                            break;

                        case "Tuesday":
                        case "2":
                            objArrWeekDays[t] = DayOfTheWeek.Tuesday;
                            break;

                        case "Wednesday":
                        case "3":
                            objArrWeekDays[t] = DayOfTheWeek.Wednesday;
                            break;

                        case "Thursday":
                        case "4":
                            objArrWeekDays[t] = DayOfTheWeek.Thursday;
                            break;

                        case "Friday":
                        case "5":
                            objArrWeekDays[t] = DayOfTheWeek.Friday;
                            break;

                        case "Saturday":
                        case "6":
                            objArrWeekDays[t] = DayOfTheWeek.Saturday;
                            break;

                        case "Sunday":
                        case "0":
                            objArrWeekDays[t] = DayOfTheWeek.Sunday;
                            break;
                    }
                }
            }
            catch (Exception ex)
            {
                m_objLogFile.LogError("Office365Engine", "getWeekDays", ex);
            }
            return objArrWeekDays;
        }

        /// <summary>
        /// MSG
        /// This method is used to translate the folder type enum to the Folder class system types.
        /// </summary>
        /// <param name="p_objFolderType"></param>
        /// <returns></returns>
        private string GetFolderType(string p_objFolderType)
        {

            // Translates a folder type name into a folder class string. All, NOTE, OTHERS and
            // unknown names give IPF.Note. APPOINTMENT, CONTACT or CONTACTGROUP, TASK, JOURNAL and
            // STICKYNOTE give their own classes. Matching is case-sensitive, and empty input
            // returns an empty string.
            string strMethodName = "GetFolderType";

            string strFolderType = "";
            try
            {
                if (!string.IsNullOrEmpty(p_objFolderType))
                {
                    switch (p_objFolderType)
                    {
                        ///
                        /// CR 1018 : 
                        /// Public Folder Name and Path is having issue in case of Folder Type All and others.
                        /// Handling the same by setting it explicitely.
                        /// 
                        case "All":
                        case "NOTE":
                        case "OTHERS":
                            strFolderType = "IPF.Note";
                            break;

                        case "APPOINTMENT":
                            strFolderType = "IPF.Appointment";
                            break;

                        case "CONTACT":
                        case "CONTACTGROUP":
                            strFolderType = "IPF.Contact";
                            break;

                        case "TASK":
                            strFolderType = "IPF.Task";
                            break;

                        case "JOURNAL":
                            strFolderType = "IPF.Journal";
                            break;

                        case "STICKYNOTE":
                            strFolderType = "IPF.StickyNote";
                            break;

                        default:
                            strFolderType = "IPF.Note";
                            break;
                    }
                }
            }
            catch (Exception ex)
            {
                m_objLogFile.LogError("Office365Engine", strMethodName, ex);
            }
            return strFolderType;
        }

        /// <summary>
        /// Delegate to implement SSL and certificate validation code
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="certificate"></param>
        /// <param name="chain"></param>
        /// <param name="sslPolicyErrors"></param>
        /// <returns></returns>
        private bool RemoteCertificateValidationCallback(
            Object sender,
            X509Certificate certificate,
            X509Chain chain,
            System.Net.Security.SslPolicyErrors sslPolicyErrors)
        {
            // Accepts a server certificate only when the TLS handshake reported no policy errors.
            // A name mismatch, a missing certificate or a chain error fails the connection.
            // Authenticate installs this on ServicePointManager, so it applies to every HTTPS
            // request in the process.
            return sslPolicyErrors == System.Net.Security.SslPolicyErrors.None;
        }

        /// <summary>
        /// Implementation for Redirection URL validation.
        /// </summary>
        /// <param name="redirectionUrl"></param>
        /// <returns></returns>
        private bool RedirectionUrlValidationCallback(string redirectionUrl)
        {
            return (redirectionUrl == "https://autodiscover-s.outlook.com/autodiscover/autodiscover.xml");
        }
        #endregion Conversion Methods

        #region Rollback Methods
        /// <summary>
        /// Restricts deserialization of the stored failed objects to the expected types.
        /// </summary>
        private sealed class SerializeParamsBinder : System.Runtime.Serialization.SerializationBinder
        {
            /// <summary>
            /// Called for each type name in the stream before an object is created. SerializeParams
            /// is matched by full name whatever the assembly text says. Any other name is resolved
            /// with its assembly and accepted only if IsCarried approves it. Names that cannot be
            /// resolved or are not allowed throw, which ends DeSerializeObjects.
            /// </summary>
            public override Type BindToType(string assemblyName, string typeName)
            {
                if (typeName == typeof(SerializeParams).FullName)
                    return typeof(SerializeParams);
                // With throwOnError set to false, an unknown type comes back as null, and the code
                // then falls through to the throw below.
                Type objType = Type.GetType(typeName + ", " + assemblyName, false);
                if (objType != null && IsCarried(objType))
                    return objType;
                throw new System.Runtime.Serialization.SerializationException("Unexpected type in serialized data: " + typeName);
            }

            /// <summary>
            /// The types that a SerializeParams carries: primitives, strings, dates, the items of TORTEZA.SysMessagingItems,
            /// and lists, arrays and nullables of those.
            /// </summary>
            private static bool IsCarried(Type p_objType)
            {
                // Recurses through arrays, List<T> and Nullable<T>. Example: List<string> is
                // accepted through string. Dictionary<string,int>, decimal (which is not
                // primitive), Guid and TimeSpan are refused.
                if (p_objType.IsArray)
                    return IsCarried(p_objType.GetElementType());
                if (p_objType.IsGenericType && (p_objType.GetGenericTypeDefinition() == typeof(List<>) || p_objType.GetGenericTypeDefinition() == typeof(Nullable<>)))
                    return IsCarried(p_objType.GetGenericArguments()[0]);
                // Item types are accepted by namespace, not by assembly. Only types whose
                // namespace equals GenericMessageItem's pass, and types in nested namespaces do
                // not.
                return p_objType.IsPrimitive || p_objType == typeof(string) || p_objType == typeof(DateTime) || p_objType.Namespace == typeof(GenericMessageItem).Namespace;
            }
        }

        /// <summary>
        /// MSG
        /// This method deserialize failed or stopped object to resume from stop position.
        /// </summary>
        /// <param name="SerializeobjPath"></param>
        /// <returns></returns>
        internal bool DeSerializeObjects(string SerializeobjPath)
        {

            // Replays the records written by SeriliazeFailedObject. It opens the file, reads
            // m_noOfSerItem records in write order through the restricted binder, and hands each
            // one to eve_ExportDeserialisedObj. The file is deleted only when every read succeeded
            // and no stop was requested.
            string strMethodName = "DeSerializeObjects";
            bool isSuccess = false;
            BinaryFormatter objBinaryFormatter = null;
            Stream objFileStream = null;
            try
            {
                objBinaryFormatter = new BinaryFormatter();
                // The binder is attached before any read, so every type name in the file goes
                // through SerializeParamsBinder.
                objBinaryFormatter.Binder = new SerializeParamsBinder();
                // A missing file returns false before anything is read.
                if (!File.Exists(SerializeobjPath))
                    return false;
                // If opening fails, the error is logged and the stream stays null. The first
                // Deserialize call then throws, and the method returns false.
                objFileStream = File.Open(SerializeobjPath, FileMode.Open);

            }
            catch (Exception exOpenFile)
            {
                m_objLogFile.LogError("Office365Engine", strMethodName, exOpenFile);
            }



            try
            {
                // Reads exactly m_noOfSerItem records. On a fresh engine instance the count is 0:
                // the loop is skipped, the result is true and the file is deleted without being
                // read.
                for (int i = 0; i < m_noOfSerItem; i++)
                {
                    if (this.isExportStopped == false)
                    {
                        // Records are read one after another from a single stream, in the order
                        // SeriliazeFailedObject appended them. A corrupt or refused record throws
                        // and ends the replay.
                        m_objSerializeParams = (SerializeParams)objBinaryFormatter.Deserialize(objFileStream);
                        if (eve_ExportDeserialisedObj != null)
                        {
                            m_isItemDeSerialised = true;
                            // The handler runs synchronously, so the next record is read only
                            // after it returns.
                            eve_ExportDeserialisedObj(m_objSerializeParams);
                        }
                    }
                    else
                        break;
                }
                isSuccess = true;
            }
            catch (Exception exDeserialisation)
            {
                m_objLogFile.LogError("Office365Engine", strMethodName, exDeserialisation);
            }
            finally
            {
                if (objFileStream != null)
                    objFileStream.Close();
                // A stopped or failed replay keeps the file, including records already handed on.
                // Replaying the file again therefore starts from its first record.
                if (isSuccess && !this.isExportStopped && File.Exists(SerializeobjPath))
                {
                    File.Delete(SerializeobjPath);
                }
            }
            return isSuccess;
        }
        /// <summary>
        /// MSG
        /// This method serialize failed usually due to InValid mime Exception.
        /// </summary>
        /// <param name="SerializeobjPath"></param>
        /// <param name="p_ObjSerializeParam"></param>
        /// <returns></returns>
        internal bool SeriliazeFailedObject(string SerializeobjPath, SerializeParams p_ObjSerializeParam)
        {

            // Appends one SerializeParams record to the file and counts it. The first call creates
            // the file. Later calls open it in Append mode, so the records sit one after another,
            // which is the layout DeSerializeObjects reads back. m_IsPaused is set even if the
            // write then fails.
            string strMethodName = "SeriliazeFailedObject";


            bool isSuccess = false;
            m_IsPaused = true;
            BinaryFormatter objBinaryFormatter;
            Stream objFileStream = null;
            objBinaryFormatter = null;
            try
            {
                objBinaryFormatter = new BinaryFormatter();
                // An empty path is rejected with a log entry. By this point m_IsPaused has already
                // been set.
                if (string.IsNullOrEmpty(SerializeobjPath))
                {
                    m_objLogFile.LogError("Office365Engine", strMethodName, "SerializeFilePath is null.");
                    return false;
                }
                if (!File.Exists(SerializeobjPath))
                {
                    objFileStream = File.Open(SerializeobjPath, FileMode.OpenOrCreate);
                }
                else
                {
                    objFileStream = File.Open(SerializeobjPath, FileMode.Append);
                }

            }
            catch (Exception exOperationOpenFile)
            {
                m_objLogFile.LogError("Office365Engine", strMethodName, exOperationOpenFile);
            }



            try
            {
                // If the open failed, the stream is null and Serialize throws here, so the record
                // is neither written nor counted.
                objBinaryFormatter.Serialize(objFileStream, p_ObjSerializeParam);
                // Counted only after a successful write, which keeps m_noOfSerItem equal to the
                // number of records this instance has written to the file.
                m_noOfSerItem++;
                isSuccess = true;
                m_isItemSerialised = true;
            }
            catch (Exception exObjectSerialise)
            {
                m_objLogFile.LogError("Office365Engine", strMethodName, exObjectSerialise);
            }
            finally
            {
                if (objFileStream != null)
                    objFileStream.Close();
            }
            return isSuccess;
        }
        /// <summary>
        /// This method sets the flag to stop export process.
        /// </summary>
        /// <returns></returns>
        internal bool StopExportProcess()
        {
            string strMethodName = "StopExportProcess";
            bool isSuccess = false;
            try
            {
                // Sets the flag that DeSerializeObjects checks before each record. Nothing in this
                // class clears it, so any later replay on this instance reads nothing and keeps
                // the file.
                this.isExportStopped = true;
            }
            catch (Exception exExportStop)
            {
                m_objLogFile.LogError("Office365Engine", strMethodName, exExportStop);
            }
            return isSuccess;
        }
        #endregion Rollback Methods
        #endregion Methods
    }
}
