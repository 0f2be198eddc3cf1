// Stands in for ADOX.CatalogClass (Microsoft ADO Extensions for DDL, the COM library msadox.dll), with which
// the archiving data layer (ArchivingEngine) creates an Access (Jet) database. Jet and ADOX are Windows COM components
// that cannot be had here, so Create says the platform does not support it.
using System;

namespace ADOX
{
    /// <summary>
    /// The ADOX catalog: creates a database from an OLE DB connection string.
    /// </summary>
    public class CatalogClass
    {
        /// <summary>
        /// Creates the database that the connection string names; the Jet OLE DB provider is not on this platform.
        /// </summary>
        public object Create(string p_strConnectString)
        {
            throw new PlatformNotSupportedException("ADOX.Catalog.Create needs the Jet OLE DB provider, which is Windows only.");
        }
    }
}
