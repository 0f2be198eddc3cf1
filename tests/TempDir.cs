using System;
using System.IO;

namespace Tests
{
    /// <summary>A new empty folder under the system's temp folder.</summary>
    internal static class TempDir
    {
        internal static string Create()
        {
            return Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "mmw-" + Guid.NewGuid().ToString("N"))).FullName;
        }
    }
}
