/*
 * Stores a table of job rows in a folder under the user's roaming application-data directory, as
 * an XML file plus a separate schema file. Each row has an Id, a start date, an end date and a
 * current-date column. The constructor fixes the base folder. SaveJobDetail writes the schema and
 * a DiffGram of the table. GetJobDetail reads both files back, or returns an empty four-column
 * table when either file is missing, so a caller can add rows and save without treating the first
 * run specially.
 */
using System;
using System.IO;
using System.Data;
using System.Runtime.CompilerServices;
namespace SysLicensGeneration
{
    public class JobTable
    {
        public const string ID = "Id";
        public const string START_DATE = "StartDate";
        public const string END_DATE = "EndDate";
        public const string CURRENT_DATE = "Current_Date";

        /// <summary>
        /// Base folder, set once in the constructor; both file paths are appended to it with
        /// backslash separators.
        /// </summary>
        string strTemp_AppDirectoryPath;

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void SaveJobDetail(DataTable p_DT)
        {
            if (p_DT != null)
            {
                string strXMlPath = strTemp_AppDirectoryPath + @"\Jobs\TORTEZA_Table\JobExportDetail.xml";
                string strXMlSchemaPath = strTemp_AppDirectoryPath + @"\Jobs\TORTEZA_Table\JobExportDetailSchema.xml";
                if (!Directory.Exists(Path.GetDirectoryName(strXMlPath)))
                {
                    Directory.CreateDirectory(Path.GetDirectoryName(strXMlPath));
                }
                p_DT.TableName = "JobDetail";
                // AcceptChanges marks every row as unchanged, so the DiffGram written below holds
                // only current values, with no before-images of pending edits.
                p_DT.AcceptChanges();
                p_DT.WriteXmlSchema(strXMlSchemaPath);
                p_DT.WriteXml(strXMlPath, XmlWriteMode.DiffGram);
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public DataTable GetJobDetail()
        {
            DataTable dt = null;
            string strXMlPath = strTemp_AppDirectoryPath + @"\Jobs\TORTEZA_Table\JobExportDetail.xml";
            string strXMlSchemaPath = strTemp_AppDirectoryPath + @"\Jobs\TORTEZA_Table\JobExportDetailSchema.xml";
            if (File.Exists(strXMlPath) && File.Exists(strXMlSchemaPath))
            {
                dt = new DataTable();
                // The schema is loaded first so that the columns exist before ReadXml loads rows
                // into them.
                dt.ReadXmlSchema(strXMlSchemaPath);
                dt.ReadXml(strXMlPath);
            }
            else
            {
                dt = GetEmptyJobSummaryDT();
            }
            return dt;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public DataTable GetEmptyJobSummaryDT()
        {
            DataTable dt = new DataTable();
            // These columns are untyped, so they hold strings. Their order matters:
            // ValidateLicenseFile reads StartDate and EndDate by positions 1 and 2.
            dt.Columns.Add(ID);
            dt.Columns.Add(START_DATE);
            dt.Columns.Add(END_DATE);
            dt.Columns.Add(CURRENT_DATE);
            return dt;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public JobTable()
        {
            strTemp_AppDirectoryPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "CDTPL");
        }
    }
}
