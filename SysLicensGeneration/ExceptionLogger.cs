namespace SysLicensGeneration
{
    using log4net;

    using log4net.Config;

    using System;


    /// <summary>
    /// The Class "ExceptionLogger" is used to get log file entry
    /// </summary>
    internal class ExceptionLogger
    {
        /// <summary>
        /// Object of log file
        /// </summary>
        private static ILog m_objLogFile = log4net.LogManager.GetLogger("FollowMe");

        /// <summary>
        /// Get Log File Object for Configuration.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl (System.Runtime.CompilerServices.MethodImplOptions.NoInlining )]
        public static void ConfigureLogFile ()
        {
            try
            {
                XmlConfigurator.Configure ( );
            }
            catch (Exception objException)
            {
                LogError ("ExceptionLogger", "ConfigureLogFile",
                    objException);
            }
        }

        /// <summary>
        /// To write exception in log file.
        /// </summary>
        /// <param name="P_ClassName"> Name of class</param>
        /// <param name="P_MethodName"> Name of method</param>
        /// <param name="P_ExObj"> object of exception</param>
        [System.Runtime.CompilerServices.MethodImpl (System.Runtime.CompilerServices.MethodImplOptions.NoInlining )]
        public static void LogError (string P_ClassName,
                    string P_MethodName, Exception P_ExObj)
        {
            try
            {
                m_objLogFile.Error ("");

                m_objLogFile.Error (P_ClassName + " -> " + P_MethodName + "() : " +
                    P_ExObj.Message);

                m_objLogFile.Error ("Stack Strace :: " + P_ExObj.StackTrace);
            }

            catch (Exception)
            {
            }
        }


        [System.Runtime.CompilerServices.MethodImpl (System.Runtime.CompilerServices.MethodImplOptions.NoInlining )]
        public static void LogDebug (string p_DebugInfo)
        {
            try
            {
                m_objLogFile.Error ("Debug -> " + p_DebugInfo);
            }

            catch (Exception objExc)
            {
                LogError ("ExceptionLogger", "LogDebug", objExc);
            }
        }

        [System.Runtime.CompilerServices.MethodImpl (System.Runtime.CompilerServices.MethodImplOptions.NoInlining )]
        public static void LogInformation (string p_Info)
        {
            try
            {
                m_objLogFile.Error ("Information  :: " + p_Info);
            }

            catch (Exception objExc)
            {
                LogError ("ExceptionLogger", "LogInformation", objExc);
            }
        }
    }
}
