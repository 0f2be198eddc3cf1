/*
 * Enumerations shared across the wizard: Exchange server versions, the kind of transfer being run,
 * export targets and the source types a scan can filter on.
 */
using System;

namespace MailMigrationWizard
{
    /// <summary>
    /// Common Enums.
    /// </summary>

    public enum ExchangeVer
    {
        /// <summary>
        /// No member sets an explicit value, so each takes its position from zero (here 2013 is 0
        /// and 2003 is 3), and reordering changes any stored number.
        /// </summary>
        Exchange_Server_2013,
        Exchange_Server_2010,
        Exchange_Server_2007,
        Exchange_Server_2003,
    }
    public enum ExchangeImportExport
    {
        Exchange_Import,
        Exchnage_Export,
        Exchange_Import_Export_Both,
        Non_Of_These,

        Mbox,
        Thunderbird,
    }

    public enum ExportAS
    {
        PST,
        EXCHANGE,
        OFFICE365,
        MBOX,
        Thunderbird,
    }

    /// <summary>
    /// Scan type filter Enum
    /// </summary>
    public enum ScanTypeFilter
    {
        EDB,
        PST,
        OST,
        LiveExchange,


        EML,
        MBOX,
        MSG,
        DMG,
        DXL,
        CDR,
        NSF
    }
}
