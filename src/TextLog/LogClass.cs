using System;
using System.IO;

namespace IXVEVO.Libraries.TextLog
{
    // Text log that the catalog classes write to: one line an entry, appended to the caller's file
    public class LogClass
    {
        private string m_strLogFilename = "";

        public LogClass(string strLogFilename)
        {
            m_strLogFilename = strLogFilename;
        }

        public void LogRoutineIn(string strRoutine)
        {
            WriteLogLine("ROUTINE IN", strRoutine);
        }

        public void LogRoutineOut(string strRoutine)
        {
            WriteLogLine("ROUTINE OUT", strRoutine);
        }

        public void LogStatus(string strMessage)
        {
            WriteLogLine("STATUS", strMessage);
        }

        public void LogWarning(string strMessage)
        {
            WriteLogLine("WARNING", strMessage);
        }

        public void LogError(string strMessage)
        {
            WriteLogLine("ERROR", strMessage);
        }

        public void LogException(string strMessage)
        {
            WriteLogLine("EXCEPTION", strMessage);
        }

        private void WriteLogLine(string strEntryType, string strMessage)
        {
            try
            {
                string strLine = string.Format("{0:s} [{1:s}] {2:s}{3:s}", DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss.fff"), strEntryType, strMessage, Environment.NewLine);
                File.AppendAllText(m_strLogFilename, strLine);
            }
            catch (Exception)
            {
                // The log is called from inside catch blocks, so a failing write must not throw
            }
        }
    }
}
