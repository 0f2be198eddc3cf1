namespace TORTEZA.MboxWriter
{
    using System;
    using System.Runtime.InteropServices;
    using Microsoft.Win32.SafeHandles;

    /// <summary>
    /// Opens a file through kernel32's CreateFile, for paths ("\\?\" prefixed) too long for FileStream.
    /// There is no kernel32 outside Windows: there the call throws, and the writer logs it.
    /// </summary>
    internal static class FilePathCreation
    {
        [Flags]
        internal enum EFileAccess : uint
        {
            GenericWrite = 0x40000000
        }

        [Flags]
        internal enum EFileShare : uint
        {
            None = 0
        }

        internal enum ECreationDisposition : uint
        {
            CreateAlways = 2
        }

        /// <summary>
        /// Creates or opens a file and returns its handle (invalid on failure; Marshal.GetLastWin32Error tells why).
        /// </summary>
        [DllImport("kernel32.dll", SetLastError = true, CharSet = CharSet.Unicode)]
        internal static extern SafeFileHandle CreateFile(string p_strFileName, EFileAccess p_objDesiredAccess, EFileShare p_objShareMode,
            IntPtr p_ptrSecurityAttributes, ECreationDisposition p_objCreationDisposition, uint p_uFlagsAndAttributes, IntPtr p_ptrTemplateFile);
    }
}
