/*
 * Declares a bag of fields, a serializable record of a kept item and a trace listener.
 * SerializeParams pairs an item with its folder description and raw EML bytes. It is marked
 * serializable so it can be written to disk whole, as Program does with a kept task. TraceListener
 * appends each trace message to a text file named after the trace type.
 */
using TORTEZA.SysMessagingItems;
using TORTEZA.Writer;
using Microsoft.Exchange.WebServices.Data;
using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.IO;
using System.Net.Security;
using System.Security.Cryptography.X509Certificates;

namespace Office365EWSWriter
{
    public class ThreadParams
    {
        public FolderId f_objFolderID;
        public CreateParams f_objCreateParams;
        public bool f_Result;
        public TORTEZA.SysMessagingItems.Folder f_Folder;
        public bool IsProcessing;
        public ExchangeService f_objExchangeService;
        public EmailMessage f_objMail;
        public Appointment f_objCal;
        public Contact f_objContact;

    }//end of Class
    [Serializable]
    public class SerializeParams
    {
        public GenericMessageItem GenericMessageItem;
        public TORTEZA.SysMessagingItems.Folder SysFolderObj;
        public byte[] TempEmlBytes;

    }//end of Class
    public class TraceListener : ITraceListener
    {


        public void Trace(string traceType, string traceMessage)
        {
            AppendXMLTextFile(traceType, traceMessage);
        }

        /// <summary>
        /// A failed append is tried once more and then dropped silently. With the type EwsRequest,
        /// the message goes to EwsRequest.txt in the working folder, with no line break added.
        /// </summary>
        void AppendXMLTextFile(string fileName, string traceContent)
        {
            try
            {
                File.AppendAllText(fileName + ".txt", traceContent);
            }
            catch
            {
                try
                {
                    File.AppendAllText(fileName + ".txt", traceContent);
                }
                catch
                {
                }
            }
        }

        
    }//End of Class
}//End of Namespace
