namespace MailMigrationWizard
{
    /// <summary>
    /// The program's names, read from the settings when the main window loads.
    /// </summary>
    public static class MessageClass
    {
        public static string CompanyName;

        /// <summary>
        /// Product name (setting Product)
        /// </summary>
        public static string strAppTitle;

        /// <summary>
        /// Company and product name, as the title of the program's messages
        /// </summary>
        public static string strAppName;

        public static string strAppVersion;
    }
}
