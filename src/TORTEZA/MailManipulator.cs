/*
 * Builds EML and Outlook .msg files from a Mail in memory, using MimeKit for MIME and MsgKit for
 * .msg. ToMimeMessage and ToMsg fill sender, recipients, subject, sent date, both bodies and
 * attachments in the same way. Each calls itself for every attached Mail, so nested mails become
 * nested messages. Both share HtmlBody, which prefers HTML and falls back to converting RTF, and
 * the FileName and Split helpers.
 */
using System;
using System.IO;
using MimeKit;
using MsgKit;
using TORTEZA.SysMessagingItems;
using Attachment = TORTEZA.SysMessagingItems.Attachment;

namespace TORTEZA.MessagingHelper
{
    /// <summary>
    /// Turns items and bodies into the forms that a target store takes: RTF into HTML, a mail into an EML or an Outlook .msg file.
    /// </summary>
    public class MailManipulator
    {
        private static readonly char[] s_arrAddressSeparators = { ';', ',' };

        /// <summary>
        /// Returns the HTML of an RTF body (converted with RtfPipe), or null when it can't be converted.
        /// </summary>
        public string Convert_RTF_to_HTML_UsingAspose(string p_strRTF)
        {
            try
            {
                return RtfPipe.Rtf.ToHtml(p_strRTF);
            }
            catch (Exception)
            {
                // Any conversion error gives null, which HtmlBody passes on, so the message then
                // has no HTML part.
                return null;
            }
        }

        /// <summary>
        /// Writes the mail to p_strFilePath as EML (MIME). p_strTempPath is not needed: the parts are built in memory.
        /// </summary>
        public void convertEmailItemToEml(ref Mail p_objMail, string p_strFilePath, string p_strTempPath)
        {
            ToMimeMessage(p_objMail).WriteTo(p_strFilePath);
        }

        /// <summary>
        /// Writes the mail to p_strFilePath as an Outlook .msg file. p_strTempPath is not needed: the parts are built in memory.
        /// </summary>
        public void convertEmailItemToMsg(ref Mail p_objMail, string p_strFilePath, string p_strTempPath)
        {
            using (Email objEmail = ToMsg(p_objMail))
                objEmail.Save(p_strFilePath);
        }

        private MimeMessage ToMimeMessage(Mail p_objMail)
        {
            MimeMessage objMessage = new MimeMessage();
            // The sender is always added, with empty strings for a missing name or address.
            objMessage.From.Add(new MailboxAddress(p_objMail.SenderName ?? "", p_objMail.SenderEmailAddress ?? ""));
            foreach (string strAddress in Split(p_objMail.To))
                objMessage.To.Add(MailboxAddress.Parse(strAddress));
            foreach (string strAddress in Split(p_objMail.CC))
                objMessage.Cc.Add(MailboxAddress.Parse(strAddress));
            foreach (string strAddress in Split(p_objMail.BCC))
                objMessage.Bcc.Add(MailboxAddress.Parse(strAddress));
            objMessage.Subject = p_objMail.Subject ?? "";
            // A SentOn left at its default, DateTime.MinValue, counts as unset, and the message
            // keeps the Date it already had.
            if (p_objMail.SentOn > DateTime.MinValue)
                objMessage.Date = p_objMail.SentOn;

            // BodyBuilder puts the text and HTML bodies in a multipart/alternative when both are
            // set, wrapped in multipart/mixed once attachments are added. A null HTML body leaves
            // plain text only.
            BodyBuilder objBuilder = new BodyBuilder { TextBody = p_objMail.Body, HtmlBody = HtmlBody(p_objMail) };
            foreach (Attachment objAttach in p_objMail.Attachments)
            {
                // An attached Mail becomes a nested message/rfc822 part built recursively. Any
                // other embedded item is kept only if it has bytes, and any attachment without
                // bytes is dropped.
                if (objAttach.IsEmbeded && objAttach.EmbeddedMessage is Mail)
                    objBuilder.Attachments.Add(new MessagePart { Message = ToMimeMessage((Mail)objAttach.EmbeddedMessage) });
                else if (objAttach.AsArray != null)
                    objBuilder.Attachments.Add(FileName(objAttach), objAttach.AsArray);
            }
            objMessage.Body = objBuilder.ToMessageBody();
            return objMessage;
        }

        private Email ToMsg(Mail p_objMail)
        {
            // MsgKit's Sender takes the address first and the name second, the reverse of
            // MimeKit's MailboxAddress above.
            Email objEmail = new Email(new Sender(p_objMail.SenderEmailAddress ?? "", p_objMail.SenderName ?? ""), p_objMail.Subject ?? "");
            foreach (string strAddress in Split(p_objMail.To))
                objEmail.Recipients.AddTo(strAddress);
            foreach (string strAddress in Split(p_objMail.CC))
                objEmail.Recipients.AddCc(strAddress);
            foreach (string strAddress in Split(p_objMail.BCC))
                objEmail.Recipients.AddBcc(strAddress);
            if (p_objMail.SentOn > DateTime.MinValue)
                objEmail.SentOn = p_objMail.SentOn;
            objEmail.BodyText = p_objMail.Body;
            objEmail.BodyHtml = HtmlBody(p_objMail);

            foreach (Attachment objAttach in p_objMail.Attachments)
            {
                MemoryStream objStream = null;
                // An attached Mail is saved into memory as a .msg and rewound to position 0, so
                // Attachments.Add reads it from the start.
                if (objAttach.IsEmbeded && objAttach.EmbeddedMessage is Mail)
                {
                    objStream = new MemoryStream();
                    using (Email objEmbedded = ToMsg((Mail)objAttach.EmbeddedMessage))
                        objEmbedded.Save(objStream);
                    objStream.Position = 0;
                }
                else if (objAttach.AsArray != null)
                    objStream = new MemoryStream(objAttach.AsArray);
                if (objStream != null)
                    objEmail.Attachments.Add(objStream, FileName(objAttach));
            }
            return objEmail;
        }

        /// <summary>
        /// HTML wins when present. Otherwise RTF is converted, and null means no HTML body.
        /// </summary>
        private string HtmlBody(Mail p_objMail)
        {
            if (!string.IsNullOrEmpty(p_objMail.HTMLBody))
                return p_objMail.HTMLBody;
            return string.IsNullOrEmpty(p_objMail.RTFBody) ? null : Convert_RTF_to_HTML_UsingAspose(p_objMail.RTFBody);
        }

        private static string FileName(Attachment p_objAttach)
        {
            string strName = p_objAttach.FileName ?? "attachment";
            // A name without an extension gets the attachment's Extension. For example, "report"
            // with ".pdf" gives "report.pdf", "notes.txt" stays as it is, and a missing name
            // becomes "attachment" plus the extension.
            return string.IsNullOrEmpty(Path.GetExtension(strName)) ? strName + p_objAttach.Extension : strName;
        }

        private static string[] Split(string p_strAddresses)
        {
            return (p_strAddresses ?? "").Split(s_arrAddressSeparators, StringSplitOptions.RemoveEmptyEntries);
        }
    }
}
