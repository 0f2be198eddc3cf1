using System;
using System.IO;

// The parts share process-wide state (log4net's configuration, which several constructors reset; the
// licence beside the libraries; the EML reader's static temp folder): the tests run one at a time.
[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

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
