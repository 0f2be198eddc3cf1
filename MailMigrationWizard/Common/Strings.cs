namespace Common
{
    /// <summary>
    /// Names shared by the wizard's steps.
    /// </summary>
    public static class Strings
    {
        /// <summary>
        /// Name of the reader that reads the sources ("MBOX", "EML", ...), set at start-up
        /// </summary>
        public static string ReaderName = "";

        /// <summary>
        /// Column of the selected-files table that holds the file's path
        /// </summary>
        public static string FileName = "File Name";
    }
}
