namespace Logger
{
    using System;
    using log4net;

    /// <summary>
    /// Writes the errors and information of one class into the log file, through log4net.
    /// </summary>
    public class ExceptionLogger
    {
        /// <summary>
        /// Object of log file
        /// </summary>
        private ILog m_objLogFile;

        /// <param name="p_strLoggerName">Name of the log4net logger; empty for the common one</param>
        public ExceptionLogger(string p_strLoggerName)
        {
            m_objLogFile = LogManager.GetLogger(string.IsNullOrEmpty(p_strLoggerName) ? "FollowMe" : p_strLoggerName);
        }

        /// <summary>
        /// To write an error message in log file.
        /// </summary>
        public void LogError(string p_strClassName, string p_strMethodName, string p_strMessage)
        {
            m_objLogFile.Error(p_strClassName + " -> " + p_strMethodName + "() : " + p_strMessage);
        }

        /// <summary>
        /// To write an exception in log file.
        /// </summary>
        public void LogError(string p_strClassName, string p_strMethodName, Exception p_objException)
        {
            m_objLogFile.Error(p_strClassName + " -> " + p_strMethodName + "() : " + p_objException.Message);
            m_objLogFile.Error("Stack Trace :: " + p_objException.StackTrace);
        }

        /// <summary>
        /// To write a message and its exception in log file.
        /// </summary>
        public void LogError(string p_strClassName, string p_strMethodName, string p_strMessage, Exception p_objException)
        {
            m_objLogFile.Error(p_strClassName + " -> " + p_strMethodName + "() : " + p_strMessage + " : " + p_objException.Message);
            m_objLogFile.Error("Stack Trace :: " + p_objException.StackTrace);
        }

        /// <summary>
        /// To write information in log file.
        /// </summary>
        public void LogInformation(string p_strMessage)
        {
            m_objLogFile.Info(p_strMessage);
        }
    }
}
