using System.Collections.Generic;

namespace Queries
{
    /// <summary>
    /// Holds a command's text together with its column names and parameter values
    /// </summary>
    internal class QueryDescriptor
    {
        internal List<string> ColumnNames = null;
        internal string CommandText = string.Empty;
        internal object[] Parameters = null;

        public QueryDescriptor(List<string> p_ColumnNames, string p_CommandText, object[] p_Parameters)
        {
            ColumnNames = p_ColumnNames;
            Parameters = p_Parameters;
            CommandText = p_CommandText;
        }
    }
}
