using System;
using System.IO;

namespace Logger
{
    /// <summary>
    /// Appends each error that it is given to ErrorLog.txt in its folder (the working folder for "").
    /// </summary>
    public class ExceptionLogger
    {
        private readonly string m_strLogFilePath;
        private readonly object m_objLock = new object();

        public ExceptionLogger(string p_strLogFolder)
        {
            m_strLogFilePath = Path.Combine(p_strLogFolder ?? "", "ErrorLog.txt");
        }

        public void LogError(string p_strClassName, string p_strMethodName, Exception p_objException)
        {
            LogError(p_strClassName, p_strMethodName, p_objException == null ? "" : p_objException.Message);
        }

        public void LogError(string p_strClassName, string p_strMethodName, string p_strMessage)
        {
            string strLine = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + "\t" + p_strClassName + "\t" + p_strMethodName + "\t" + p_strMessage + Environment.NewLine;
            try
            {
                lock (m_objLock)
                    File.AppendAllText(m_strLogFilePath, strLine);
            }
            catch (Exception)
            {
                //a log that can't be written must not stop the export
            }
        }
    }
}
