/*
 * Builds and runs SQL against SQL Server, Oracle, SQLite or Access, choosing the ADO.NET provider
 * classes from DatabaseType at each call. Query builders turn table names, parallel field and
 * value arrays, and filter objects into SQL text with literal values, while the parameterised
 * paths bind values from query descriptors. Every execution opens a new connection and closes it
 * in a finally block, except that a returned data reader keeps its connection until the reader is
 * closed. For SQLite, each public execution method repeats a private attempt after a short wait
 * while the database reports it is locked or cannot be opened.
 */
#region NameSpaces
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Text;
using System.Data;
using System.Data.SqlClient;
using System.Threading;
using log4net;
using Finisar.SQLite;
using ADOX;

#endregion

namespace PrinoVex.Archiving.Engine
{

    /// <summary>
    /// Instances hold only the store type and connection string. Apart from a returned reader, no
    /// connection or command outlives a call, so one instance can run many queries and its
    /// properties can change between them. The connection string and store type must be set,
    /// through the constructor, the properties or createDatabase for SQLite, before any query runs.
    /// </summary>
    public class DataAccessLayer
    {
        /// <summary>
        /// Defaults to SQLite, which the parameterless constructor leaves in place. Every provider
        /// factory below switches on this value, so changing it between building a connection and
        /// building its command makes the later cast fail.
        /// </summary>
        private StoreType m_databaseType = StoreType.SQLite;
        private string m_connString;
        /// <summary>
        /// Static, so one logger named DAL_Logger is shared by every instance; every catch block in
        /// the class writes its stack trace and message here.
        /// </summary>
        public static ILog m_objLogFile = LogManager.GetLogger("DAL_Logger");

        /// <summary>
        /// Each construction calls XmlConfigurator.Configure(), which loads the log4net settings
        /// from the application configuration before the logger is used.
        /// </summary>
        public DataAccessLayer(String ConnectString, StoreType Database)
        {
            m_connString = null;
            m_connString = ConnectString;
            m_databaseType = Database;
            log4net.Config.XmlConfigurator.Configure();
        }

        /// <summary>
        /// Leaves the connection string null and the store type at SQLite. Callers must then assign
        /// ConnectionString, or call createDatabase with SQLite, before running any query.
        /// </summary>
        public DataAccessLayer()
        {
            m_connString = null;
            log4net.Config.XmlConfigurator.Configure();
        }

        public StoreType DatabaseType
        {
            get { return m_databaseType; }
            set { m_databaseType = value; }
        }
        /// <summary>
        /// Read only when a connection object is created, so a new value takes effect on the next
        /// call and does not affect a reader already returned.
        /// </summary>
        public string ConnectionString
        {
            get { return m_connString; }
            set { m_connString = value; }
        }

        #region ADO.net Objects Handling
        /// <summary>
        /// Returns a new, unopened connection for the current store type; callers open it and are
        /// responsible for closing it. If a provider constructor throws, for example on a
        /// connection string it rejects, the error is logged and null is returned. Callers then
        /// fail inside their own try blocks when they call Open.
        /// </summary>
        private IDbConnection getConnection()
        {
            IDbConnection __connection = null ;

            try
            {                              
                __connection = null;
                switch (m_databaseType)
                {
                    case StoreType.SqlServer:
                        __connection = new System.Data.SqlClient.SqlConnection(m_connString); 
                        break;
                    case StoreType.SQLite :
                        __connection = new SQLiteConnection(m_connString); 
                        break;
                    case StoreType.Oracle:
                        __connection = new System.Data.OracleClient.OracleConnection(m_connString); 
                        break;
                    case StoreType.MSAccess:
                        __connection = new System.Data.OleDb.OleDbConnection(m_connString);
                        break;
                }
                return __connection;
            }
            catch (Exception e)
            {
                m_objLogFile.Error(DateTime.Now.ToString() + " DataAccessLayer    ->  getConnection    ->  " + e.StackTrace + Environment.NewLine + e.Message);
                return null;
            }
        }

        /// <summary>
        /// Builds one provider parameter named param that holds value. Only the SQLite branch uses
        /// dbType; the other providers infer the type from the value itself. Both parameterised
        /// paths in this class pass DbType.Binary.
        /// </summary>
        private IDataParameter getDataParameter(string param, object value, DbType dbType)
        {
            IDataParameter __idataparameter = null;

            try
            {              
                __idataparameter = null;
                switch (m_databaseType)
                {
                    case StoreType.SqlServer:
                        __idataparameter = new SqlParameter(param, value); 
                        break;
                    case StoreType.SQLite :
                        __idataparameter = new SQLiteParameter(param, dbType);
                        __idataparameter.Value = value;
                        break;
                    case StoreType.Oracle:
                        __idataparameter = new System.Data.OracleClient.OracleParameter(param, value);
                        break;
                    case StoreType.MSAccess:
                        __idataparameter = new System.Data.OleDb.OleDbParameter(param, value);
                        break;
                }
                return __idataparameter;
            }
            catch (Exception e)
            {
                m_objLogFile.Error(DateTime.Now.ToString() + " DataAccessLayer    ->  getConnection    ->  " + e.StackTrace + Environment.NewLine + e.Message);
                return null;
            }

        }

        /// <summary>
        /// Wraps query in a provider command bound to connection. The connection is cast to the
        /// provider's own class, so it must come from getConnection under the same store type. A
        /// mismatch throws InvalidCastException, which is logged and yields null.
        /// </summary>
        private IDbCommand getCommand(string query, IDbConnection connection)
        {
            IDbCommand __command = null;

            try
            {
                __command = null;
                switch (m_databaseType)
                {
                    case StoreType.SqlServer:
                        __command = new SqlCommand(query, (SqlConnection)connection);
                        break;
                    case StoreType.SQLite:
                        __command = new SQLiteCommand(query, (SQLiteConnection)connection);
                        break;
                    case StoreType.Oracle:
                        __command = new System.Data.OracleClient.OracleCommand(query, (System.Data.OracleClient.OracleConnection)connection);
                        break;
                    case StoreType.MSAccess:
                        __command = new System.Data.OleDb.OleDbCommand(query, (System.Data.OleDb.OleDbConnection)connection);
                        break;
                }
                
                return __command;
            }
            catch (Exception e)
            {
                m_objLogFile.Error(DateTime.Now.ToString() + " DataAccessLayer -> getCommand()->  " + e.StackTrace + Environment.NewLine + e.Message);
                return null;
            }
        }

        /// <summary>
        /// Creates the provider's data adapter around command. It casts the command to the
        /// provider's command class under the same store-type rule as getCommand, and a cast
        /// failure is logged and returns null.
        /// </summary>
        private IDataAdapter getDataAdapter(IDbCommand command)
        {
            IDataAdapter __dataadapter = null;
            
            try
            {
                __dataadapter = null;
                switch (m_databaseType)
                {
                    case StoreType.SqlServer:
                        __dataadapter = new SqlDataAdapter((SqlCommand)command);
                        break;
                    case StoreType.SQLite :
                        __dataadapter = new SQLiteDataAdapter((SQLiteCommand)command);
                        break;
                    case StoreType.Oracle:
                        __dataadapter = new System.Data.OracleClient.OracleDataAdapter((System.Data.OracleClient.OracleCommand)command);
                        break;
                    case StoreType.MSAccess:
                        __dataadapter = new System.Data.OleDb.OleDbDataAdapter((System.Data.OleDb.OleDbCommand)command);
                        break;
                }
                return __dataadapter;

            }
            catch (Exception e)
            {
                m_objLogFile.Error(DateTime.Now.ToString() + " DataAccessLayer    ->  getDataAdapter    ->  " + e.StackTrace + Environment.NewLine + e.Message);
                return null;
            }
        }

        /// <summary>
        /// string StringBuilder to prepare create table query
        /// </summary>
        private StringBuilder PrepareCreateTableQuery(String p_objTableName, ArrayList p_objCols)
        {
            // Joins the column definitions with commas inside CREATE TABLE and upper-cases the
            // table name. Each list item goes in through its ToString, so items must be full
            // definitions such as ID INTEGER. Example: table logs with items ID INTEGER and NAME
            // TEXT gives CREATE TABLE LOGS(ID INTEGER,NAME TEXT).
            StringBuilder __builder = new StringBuilder();
            string __strColDef = string.Empty;
            try
            {
                for (int i = 0; i < p_objCols.Count; i++)
                {
                    // Only items after the first get a leading comma, so there is no trailing
                    // comma to trim.
                    if (i != 0) __strColDef = __strColDef + "," + p_objCols[i];
                    else __strColDef = __strColDef + p_objCols[i];
                }

                __builder.Append("CREATE TABLE " + p_objTableName.ToUpper() + "(" + __strColDef + ")");

                return __builder;
            }
            catch (Exception e)
            {
                // Append runs only after the loop, so a failure here returns an empty builder.
                m_objLogFile.Error(DateTime.Now.ToString() + " DataAccessLayer -> PrepareCreateTableQuery() ->  " + e.StackTrace + Environment.NewLine + e.Message);
                return __builder;
            }
        }

        #endregion

        #region Database Related Methods
        /// <summary>
        /// Static helper that _createSQLitedb also uses. Only Access and SQLite get a string; any
        /// other store type returns an empty string. The SQLite form ignores PassWord and sets
        /// New=false, so the file is opened and not created.
        /// </summary>
        internal static string CreateConnectionString(string p_strDbPath, string PassWord, StoreType StoreType)
        {
            string strRetVal = string.Empty;
            try
            {
               
                switch (StoreType)
                {
                    case StoreType.MSAccess:
                        // The Jet OLEDB property carries the database password, and p_strDbPath
                        // and PassWord are inserted exactly as given.
                        strRetVal = "Provider=Microsoft.Jet.OLEDB.4.0;Data Source=" + p_strDbPath + ";Jet OLEDB:Database Password=" + PassWord + ";";
                        break;
                    case StoreType.SQLite:
                        strRetVal = "Data Source=" + p_strDbPath + ";Version=3;New=false;";
                        break;
                    default:
                        strRetVal = string.Empty;
                        break;
                }

            }
            catch (Exception ex)
            {
                m_objLogFile.Fatal("StorageBusiness Class -> CreateConnectionString()");
                m_objLogFile.Fatal(ex.Message);
                m_objLogFile.Fatal(ex.StackTrace);
            }
            return strRetVal;
        }

        /// <summary>
        /// Creates the SQLite file by opening it once with New=True and closing it at once. It then
        /// stores a New=false connection string in m_connString, so later calls on this instance
        /// open the existing file. DatabaseType keeps its value, and the method returns false if
        /// any step throws.
        /// </summary>
        private bool _createSQLitedb(string p_strDbPath, string PassWord)
        {
            bool IsCreated = false;

            try
            {
                // Compress=True appears only in this creation string; the string stored afterwards
                // omits it.
                string strConnection = "Data Source=" + p_strDbPath + ";Version=3;New=True;Compress=True;";                
                SQLiteConnection conn = new SQLiteConnection(strConnection);
                // Opening the connection makes the provider write the new file; no statement runs
                // on this connection.
                conn.Open();

                if (conn != null)
                {
                    conn.Close();
                    conn = null;
                }
                // The stored string comes from the shared helper, so this instance connects with
                // the same form that CreateConnectionString gives other callers.
                strConnection = CreateConnectionString(p_strDbPath, PassWord, StoreType.SQLite);
                m_connString = strConnection;
                IsCreated = true;
            }
            catch (Exception ex)
            {
                m_objLogFile.Fatal("Class : StorageBusiness , Fun : createSQLitedb");
                m_objLogFile.Fatal(ex.Message);
                m_objLogFile.Fatal(ex.StackTrace);
            }
            return IsCreated;
        }

        /// <summary>
        /// Creates an Access database file through ADOX with the given database password. Unlike
        /// the SQLite branch, it leaves m_connString untouched, so callers must set a connection
        /// string, for example from CreateConnectionString, before using the new file. The flag
        /// starts true and becomes false only when Create throws.
        /// </summary>
        private bool _createMSAccessDB(string p_sDbPath, string PassWord)
        {
            bool IsCreated = true;

            try
            {
                ADOX.CatalogClass cat = new ADOX.CatalogClass();
                cat.Create("Provider=Microsoft.Jet.OLEDB.4.0;Data Source=" + p_sDbPath + ";Jet OLEDB:Database Password=" + PassWord + ";Jet OLEDB:Engine Type  =   5");
                m_objLogFile.Debug("Class : DatabaseAccessLayer , Fun : CreateDataBase , Msg : DataBase created successfully");
            }
            catch (Exception ex)
            {
                m_objLogFile.Error(DateTime.Now.ToString() + " DataAccessLayer    ->  CreateDatabase    ->  " + ex.StackTrace + Environment.NewLine + ex.Message);
                IsCreated = false;
            }
            return IsCreated;
        }

        /// <summary>
        /// Dispatches on storeType, not on the instance's DatabaseType. SqlServer and Oracle have
        /// no creation step here, so they return false.
        /// </summary>
        public bool createDatabase(string p_sDbPath, string PassWord, StoreType storeType)
        {
            bool DatabaseStatus = false;
            try
            {
                switch (storeType)
                {
                    case StoreType.SQLite:
                        DatabaseStatus = _createSQLitedb(p_sDbPath, PassWord);
                        break;
                    case StoreType.SqlServer:
                        break;
                    case StoreType.Oracle:
                        break;
                    case StoreType.MSAccess:
                        DatabaseStatus = _createMSAccessDB(p_sDbPath, PassWord);
                        break;
                }
            }
            catch (Exception ex)
            {
                m_objLogFile.Fatal("Class : StorageBusiness , Fun : createSQLitedb");
		m_objLogFile.Fatal(ex.Message);
                m_objLogFile.Fatal(ex.StackTrace);             
            }

            return DatabaseStatus;            
        }


        #endregion

        #region Table Related Methods
        /// <summary>
        /// Create a new table
        /// </summary>
        /// <returns>bool</returns>
        public bool CreateTable(string tableName, ArrayList columnInfo)
        {
            bool retValue = false;

            try
            {
                // Builds the CREATE TABLE text and runs it through ExecuteQuery. _query counts any
                // statement that starts with CREATE as a success even though it reports no
                // affected rows, so the result shows only whether the statement threw.
                StringBuilder queryString = PrepareCreateTableQuery(tableName, columnInfo);
                retValue = ExecuteQuery(queryString);
                queryString = null;
            }
            catch (Exception ex)
            {
                m_objLogFile.Error(DateTime.Now.ToString() + " DataAccessLayer -> CreateTable() :" + ex.StackTrace + Environment.NewLine + ex.Message);
            }

            return retValue;
        }

        #endregion

        #region Create, Read, Update and Delete Methods

        /// <summary>
        /// Create a new reocord in the database
        /// </summary>
        /// <param name="tableName">tabel to update</param>
        /// <param name="fields">fields to insert</param>
        /// <param name="data">values to insert</param>
        /// <returns>bool</returns>
        public bool CreateRecord(string tableName, string[] fields, string[] data)
        {
            bool retValue = false;

            try
            {
                // Writes the values into the INSERT text as literals and runs it through
                // ExecuteQuery. The result is true only when the provider reports at least one
                // inserted row.
                StringBuilder queryString = PrepareInsertQuery(tableName, fields, data);
                retValue = ExecuteQuery(queryString);
                queryString = null;
            }
            catch (Exception ex)
            {
                m_objLogFile.Error(DateTime.Now.ToString() + " DataAccessLayer    ->  CreateRecord    ->  " + ex.StackTrace + Environment.NewLine + ex.Message);
            }

            return retValue;
        }

        /// <summary>
        /// Prepare an insert query
        /// </summary>
        public StringBuilder PrepareInsertQuery(String tableName, String[] fields, String[] data)
        {
            // Builds INSERT INTO TABLE([f1],[f2]) values(v1,v2) from parallel arrays, with
            // bracketed field names and an upper-cased table name. Example: table docs, fields ID
            // and NAME, data 5 and it's give INSERT INTO DOCS([ID],[NAME]) values(5,'it''s' ). A
            // failure is logged and the builder comes back empty.
            StringBuilder sb = new StringBuilder();
            string strFields = null;    //string to hold fields
            string strData = null;  //string to hold data

            int iVal = 0;

            try
            {
                // fields drives the loop and data is read at the same index, so data needs at
                // least as many entries as fields. A null field name drops its value as well.
                for (int i = 0; i < fields.Length; i++)
                {
                    if (fields[i] == null) 
                        continue;

                    strFields = strFields + "[" + fields[i] + "],"; //prepare the parameter string

                    // A value goes in bare only if it parses as an int and prints back
                    // identically. Example: 42 stays bare, but 007 parses to 7, fails the round
                    // trip and is quoted, and 9999999999 exceeds the int range and is quoted too.
                    if (int.TryParse(data[i], out iVal) && iVal.ToString() == data[i])
                    {
                        strData = strData + data[i] + ",";
                    }
                    else
                    {
                        // A null value becomes '', an empty string literal, not SQL NULL. Single
                        // quotes are doubled so the value stays inside its literal.
                        string sData = null;
                        if (null != data[i])
                        {
                            sData = data[i].Replace("'","''");                                                       
                        }
                        strData = strData + "'" + sData + "' ,";
                    }

                }

                // Trims the trailing comma from each list. If every field name was null, strFields
                // is still null here, the call throws, and the caught exception leaves the builder
                // empty.
                strFields = strFields.Substring(0, strFields.Length - 1);
                strFields += ") values(";

                strData = strData.Substring(0, strData.Length - 1);

                sb.Append("INSERT INTO " + tableName.ToUpper() + "(");
                sb.Append(strFields + strData + ")");

            }
            catch (Exception e)
            {
                m_objLogFile.Error(DateTime.Now.ToString() + " DataAccessLayer ->  prepareInsertQuery    ->  " + e.StackTrace + Environment.NewLine + e.Message);
            }

            return sb;
        }

        /// <summary>
        /// Prepare an insert query
        /// </summary>
        public StringBuilder PrepareInsertQuery(String tableName, String[] fields, String[] data , List<string> p_CmdParam)
        {
            // Works like the three-argument overload, except that a non-numeric value found in
            // p_CmdParam goes in without quotes. That lets a parameter placeholder stand in for a
            // value that is bound later.
            StringBuilder sb = new StringBuilder();
            string strFields = null;    //string to hold fields
            string strData = null;  //string to hold data

            int iVal = 0;

            try
            {
                for (int i = 0; i < fields.Length; i++)
                {
                    if (fields[i] == null) 
                        continue;

                    strFields = strFields + "[" + fields[i] + "],"; //prepare the parameter string

                    if (int.TryParse(data[i], out iVal) && iVal.ToString() == data[i])
                    {
                        strData = strData + data[i] + ",";
                    }
                    else
                    {
                        string sData = null;
                        if (null != data[i])
                        {
                            sData = data[i].Replace("'", "''");
                        }
                        
                        // The lookup uses the value after quote doubling, so a placeholder must
                        // match that form exactly. p_CmdParam must not be null once any
                        // non-numeric value is reached.
                        if (p_CmdParam.Contains(sData))
                        {
                            strData = strData + sData + ",";
                        }
                        else
                        {
                            strData = strData + "'" + sData + "' ,";
                        }
                    }

                }

                strFields = strFields.Substring(0, strFields.Length - 1);
                strFields += ") values(";

                strData = strData.Substring(0, strData.Length - 1);

                sb.Append("INSERT INTO " + tableName.ToUpper() + "(");
                sb.Append(strFields + strData + ")");

            }
            catch (Exception e)
            {
                m_objLogFile.Error(DateTime.Now.ToString() + " DataAccessLayer ->  prepareInsertQuery    ->  " + e.StackTrace + Environment.NewLine + e.Message);
            }

            return sb;
        }

        /// <summary>
        /// Builds CREATE INDEX name ON table (col1, col2). Unlike the other builders, it keeps the
        /// table name's case and does not bracket it. Example: index ix_doc on docs over ID and
        /// NAME gives CREATE INDEX ix_doc ON docs (ID, NAME).
        /// </summary>
        internal StringBuilder PrepareIndexQuery(string p_strTableName, string p_strIndexName, string[] p_strCols)
        {
            StringBuilder __builder = null;
            try
            {
                __builder = new StringBuilder();

                __builder.Append("CREATE INDEX ");
                __builder.Append(p_strIndexName);

                __builder.Append(" ON " + p_strTableName + " (");
                __builder.Append(string.Join(", ", p_strCols) + ")");
            }
            catch (Exception ex)
            {
                m_objLogFile.Error("DataAccessLayer -> PrepareIndexQuery() :: " + ex.Message);
                m_objLogFile.Error("DataAccessLayer -> PrepareIndexQuery() :: " + ex.StackTrace);
            }
            return __builder;
        }
        /// <summary>
        /// Update a record
        /// </summary>
        /// <param name="tableName">tabel to update</param>
        /// <param name="fields">fields to update</param>
        /// <param name="data">new values</param>
        /// <returns>bool</returns>
        public bool UpdateRecord(String tableName, String[] fields, String[] data, String p_strWhereExpr)
        {
            // Builds the UPDATE text with literal values and runs it through ExecuteQuery. An
            // update that matches no rows returns false, the same as a failure.
            bool retValue = false;
            StringBuilder queryString = null;
            try
            {                
                queryString = PrepareUpdateQuery(tableName, fields, data, p_strWhereExpr);
                retValue = ExecuteQuery(queryString);
                queryString = null;
            }
            catch (Exception e)
            {
                m_objLogFile.Error(DateTime.Now.ToString() + " DataAccessLayer ->  UpdateRecord ->  " + e.StackTrace + Environment.NewLine + e.Message + Environment.NewLine + queryString);
                return false;
            }
            finally
            {
                queryString = null;
            }
            
            return retValue;
        }

        /// <summary>
        /// Update a record
        /// </summary>
        /// <param name="tableName">tabel to update</param>
        /// <param name="fields">fields to update</param>
        /// <param name="data">new values</param>
        /// <returns>bool</returns>
        internal bool UpdateParamRecord(string p_strTable, string[] p_strFields, string[] p_objData, Queries.QueryDescriptor p_objParam, string p_strWhereExpr)
        {
            bool retValue = false;
            StringBuilder queryString = null;
            try
            {
                // Passes the descriptor's ColumnNames as the placeholder list. Any value equal to
                // a column name is therefore left bare in the SET clause and filled by the
                // parameter of that name.
                queryString = PrepareUpdateQuery(p_strTable, p_strFields, p_objData, p_objParam.ColumnNames, p_strWhereExpr);
                // Stores the built text on the caller's descriptor, which then goes through the
                // parameterised transaction path as a one-item list. The descriptor keeps this
                // text after the call returns.
                p_objParam.CommandText = queryString.ToString();
                var lstParam = new List<Queries.QueryDescriptor>();

                lstParam.Add(p_objParam);

                retValue = RunParamTransactionWithRetry(lstParam);
                queryString = null;
            }
            catch (Exception e)
            {
                m_objLogFile.Error(DateTime.Now.ToString() + " DataAccessLayer -> UpdateParamRecord() ->  " + e.StackTrace + Environment.NewLine + e.Message + Environment.NewLine + queryString);
                return false;
            }
            finally
            {
                queryString = null;
            }

            return retValue;
        }

        /// <summary>
        /// Create a new reocord in the database
        /// </summary>
        /// <param name="tableName">tabel to update</param>
        /// <param name="fields">fields to insert</param>
        /// <param name="data">values to insert</param>
        /// <returns>bool</returns>
        public bool CreateRecord(String tableName, String[] fields, String[] data, out int id)
        {
            bool retValue = false;
            id = 0;
            try
            {
                StringBuilder queryString = PrepareInsertQuery(tableName, fields, data);
                // Runs the INSERT through the id-returning path, which reads the new row's
                // identity on the same connection before closing it. id stays 0 when nothing was
                // inserted or the call failed.
                retValue = ExecuteQuery(queryString, out id);
                queryString = null;
            }
            catch (Exception ex)
            {
                m_objLogFile.Error(DateTime.Now.ToString() + " DataAccessLayer    ->  CreateRecord    ->  " + ex.StackTrace + Environment.NewLine + ex.Message);
            }

            return retValue;
        }

        /// <summary>
        /// Returns the type of all the columns in the table.
        /// </summary>
        /// <param name="tableName">Table name of which to return column details.</param>
        /// <returns>Dictionary with column Name as key and dataype as the value of the key.</returns>
        public ListDictionary getDataTypes(string tableName)
        {
            // Retrying wrapper around the two-argument overload. That overload leaves its message
            // empty for every failure except an exact SQLite lock or open error, so only those
            // repeat. Any other failure ends the loop with whatever dictionary the attempt
            // returned.
            string p_strErrMessage = string.Empty;
            ListDictionary ColumnDataType = null;
            try
            {
                // Each pass calls the overload that reports its error text, and the dictionary
                // from the last pass is the one returned.
                while (true)
                {
                     ColumnDataType = this.getDataTypes(tableName, out p_strErrMessage);

                    if ((this.DatabaseType == StoreType.SQLite) && (p_strErrMessage.Contains("unable to open database file")))
                    {
                        // A new ManualResetEvent is never signalled, so WaitOne(5) just blocks for
                        // about 5 milliseconds before the next attempt.
                        ManualResetEvent mre = new ManualResetEvent(false);
                        mre.WaitOne(5);
                    }
                    else if ((this.DatabaseType == StoreType.SQLite) && (p_strErrMessage.Contains("database is locked")))
                    {
                        ManualResetEvent mre = new ManualResetEvent(false);
                        mre.WaitOne(5);
                    }
                    else
                    {
                        break;
                    }
                }
            }
            catch (Exception e)
            {
                m_objLogFile.Error(DateTime.Now.ToString() + " DataAccessLayer -> getDataTypes -> " + e.StackTrace + Environment.NewLine + e.Message);
            }

            return ColumnDataType;
        }

        /// <summary>
        /// Returns the type of all the columns in the table.
        /// </summary>
        /// <param name="tableName">Table name of which to return column details.</param>
        /// <returns>Dictionary with column Name as key and dataype as the value of the key.</returns>
        public ListDictionary getDataTypes(string tableName , out string p_ErrorMsg)
        {
            // Reads at most one row so that DataAdapter.Fill builds the table schema. It then maps
            // each column name to its CLR type's full name, such as System.String or System.Int32,
            // which prepareFilter uses to decide quoting. The table name is used as given, without
            // upper-casing.
            ListDictionary ColumnDataType = new ListDictionary();
            IDbConnection connection = null;
            IDbCommand command = null;
            IDataAdapter adapter = null;
            DataSet dataset = new DataSet();
            DataTable dtSchema = null;
            string selectQuery = null;
            p_ErrorMsg = string.Empty;

            try
            {
                // Picks the one-row syntax for each dialect: TOP 1 for Access and SQL Server,
                // ROWNUM = 1 for Oracle, and LIMIT 1 for SQLite, which takes the final branch.
                if (this.DatabaseType == StoreType.MSAccess || this.DatabaseType == StoreType.SqlServer)
                    selectQuery = "SELECT TOP 1 * FROM " + tableName;
                else if (this.DatabaseType == StoreType.Oracle)
                    selectQuery = "SELECT * FROM " + tableName + " WHERE ROWNUM = 1";
                else
                    selectQuery = "SELECT * FROM " + tableName + " Limit 1";

                // The connection is not opened here; the adapter's Fill opens it.
                connection = this.getConnection();
                command = this.getCommand(selectQuery, connection);
                adapter = this.getDataAdapter(command);
                adapter.Fill(dataset);

                dtSchema = dataset.Tables[0];
                
                foreach (DataColumn dc in dtSchema.Columns)
                {
                    ColumnDataType.Add(dc.ColumnName, dc.DataType.FullName);
                }
            }
            catch (Exception e)
            {

                // The message is set and then replaced by ChecDatabaseLockedOrOpen, which clears
                // it unless the store is SQLite and the message exactly equals one of the two lock
                // texts. Those errors go unlogged and reach the caller's retry test. All others
                // are logged, and the dictionary built so far is returned.
                p_ErrorMsg = e.Message;

                if (!ChecDatabaseLockedOrOpen(e, out p_ErrorMsg))
                {
                    m_objLogFile.Error(DateTime.Now.ToString() + " DataAccessLayer -> getDataTypes [With Out message] -> " + e.StackTrace + Environment.NewLine + e.Message); 
                }
                return ColumnDataType;
            }
            finally
            {
                try
                {
                    // Runs after both success and failure; if closing throws, p_ErrorMsg is
                    // recomputed from that exception instead.
                    if ((connection != null) && ((connection.State == ConnectionState.Open)))
                    {
                        connection.Close();
                        connection.Dispose();
                    }
                    if (command != null)
                    {
                        command.Dispose();
                    }
                }
                catch (Exception ex)
                {
                    this.ChecDatabaseLockedOrOpen(ex, out p_ErrorMsg);
                }
            }
            return ColumnDataType;
        }

        /// <summary>
        /// Prepare filter from Filter[] array
        /// </summary>
        /// <param name="filter">Filter to apply on select query</param>
        /// <returns>String with the applid filter.</returns>
        public string prepareFilter(Filter[] filters, ListDictionary ColumnDataTypes,Logical_Operator p_objLogicalOpr)
        {
            // Builds a WHERE body, without the WHERE keyword, from Filter objects joined by the
            // name of p_objLogicalOpr, with quoting decided by the getDataTypes map. Example: Name
            // EQUALTO it's and Age GREATERTHAN 30, with Name mapped to System.String, Age mapped
            // to System.Int32 and an operator named AND, give Name = 'it''s' AND Age > 30. A null
            // array gives an empty string.
            string condition = string.Empty;

            try
            {
                if (filters == null)
                    return string.Empty;

                foreach (Filter f in filters)
                {
                    // The connector goes before every filter except the first, so the result needs
                    // no trimming.
                    if (!string.IsNullOrEmpty(condition))
                    {
                        condition = condition + " " + p_objLogicalOpr.ToString() +" ";
                    }
                    try
                    {
                        string filterApply;
                        filterApply = null;
                        filterApply = filterApply + f.FieldName + " ";
                        string value = null;
                        if (f.Value != null)
                        {
                            // Quotes are doubled before the type is known, so the escaping holds
                            // whether or not the value is later wrapped in quotes.
                            value = f.Value.ToString().Replace("'", "''");
                        }
                        else
                        {
                            value = null;
                        }

                        switch (f.Operator)
                        {
                            case Operator.EQUALTO:
                                filterApply = filterApply + "= ";
                                break;
                            case Operator.GREATERTHAN:
                                filterApply = filterApply + "> ";
                                break;
                            case Operator.GREATERTHANEQUALTO:
                                filterApply = filterApply + ">= ";
                                break;
                            case Operator.LESSTHAN:
                                filterApply = filterApply + "< ";
                                break;
                            case Operator.LESSTHANEQUALTO:
                                filterApply = filterApply + "<= ";
                                break;
                            case Operator.NOTEQUALTO:
                                // NOTEQUALTO adds <> with no trailing space, and the null test
                                // below depends on that exact ending. LIKE carries an extra
                                // leading space, which leaves two spaces after the field name.
                                filterApply = filterApply + "<>";
                                break;
                            case Operator.LIKE:
                                filterApply = filterApply + " LIKE ";
                                break;
                            default:
                                filterApply = filterApply + "= ";
                                break;
                        }

                        // A null value becomes the bare word null, which the test further down
                        // turns into an Is or Is Not comparison.
                        if (null == value)
                        {
                            value = "null";
                        }
                        else
                        {
                            // The key lookup is an exact match on the filter's field name, so its
                            // spelling and case must match the column name that getDataTypes
                            // returned.
                            string DataType = (string)ColumnDataTypes[f.FieldName];

                            if (DataType != null)
                            {
                                // System.Int32 and System.Double stay bare. System.DateTime is
                                // wrapped in # for Access and in quotes elsewhere. Every other
                                // type, including numeric types such as System.Int64, is quoted,
                                // and so is a field missing from the map.
                                switch (DataType)
                                {

                                    case "System.String":
                                        value = "'" + value + "'";
                                        break;
                                    case "System.DateTime":
                                        switch (this.DatabaseType)
                                        {
                                            case StoreType.MSAccess:
                                                value = "#" + value + "#";
                                                break;

                                            default:
                                                value = "'" + value + "'";
                                                break;
                                        }
                                        break;
                                    case "System.Int32":
                                        break;

                                    case "System.Double":
                                        break;
                                    default:
                                        value = "'" + value + "'";
                                        break;
                                }
                            }
                            else
                            {
                                value = "'" + value + "'";
                            }
                        }

                        // Equality and inequality against null are rewritten because a comparison
                        // with null never matches in SQL. Example: Field = with null becomes Field
                        // Is null, and Field <> becomes Field Is Not null. Other operators keep
                        // their symbol, as in Field > null.
                        if ((filterApply.EndsWith(" = ") == true || filterApply.EndsWith("<>")) && (value == "null"))
                        {
                            condition = condition + filterApply.Replace(" = ", " Is ").Replace("<>", "Is Not ") + value;
                        }
                        else
                        {
                            condition = condition + filterApply + value;
                        }


                    }

                    catch (Exception ex)
                    {

                        m_objLogFile.Error(DateTime.Now.ToString() + " DataAccessLayer -> prepareFilter -> " + ex.StackTrace + Environment.NewLine + ex.Message);
                    }
                }
                return condition;

            }
            catch (Exception ex)
            {

                m_objLogFile.Error(DateTime.Now.ToString() + " DataAccessLayer -> prepareFilter ->  " + ex.StackTrace + Environment.NewLine + ex.Message);
                return condition;
            }
        }

        public string prepareFilter(List<string> p_objFilters, string p_ColumnName)
        {
            // Builds column IN ('a','b') from a list of strings, quoting every entry and doubling
            // embedded quotes. Example: column ID with values a and b'c gives ID IN ('a','b''c').
            // A null element becomes ''. A null or empty list returns an empty string, so callers
            // must check before appending it.
            string condition = string.Empty;

            try
            {
                if (p_objFilters == null || p_objFilters.Count == 0)
                {
                    return string.Empty;
                }

                condition = p_ColumnName + " IN (";


                foreach (string f in p_objFilters)
                {
                    if (!string.IsNullOrEmpty(condition))
                    {
                        condition = condition + "'" + (f == null ? f : f.Replace("'", "''")) + "',";
                    }
                }
                // Every value ends with a comma, so the final one is trimmed before the closing
                // bracket.
                condition = condition.TrimEnd(',');
                condition += ")";
                return condition;

            }
            catch (Exception ex)
            {

                m_objLogFile.Error(DateTime.Now.ToString() + " DataAccessLayer -> prepareFilter [InClause] ->  " + ex.StackTrace + Environment.NewLine + ex.Message);
                return condition;
            }
        }

        public string prepareFilter(Filter[] filters, Logical_Operator p_objLogicalOpr, Like_Placeholder p_objPlaceHold)
        {
            // Builds a filter where every entry uses LIKE, whatever its Operator, and every value
            // is quoted. p_objPlaceHold puts % at both ends, at the end or at the start. Example:
            // Name with ab and END gives Name  LIKE 'ab%'. Convert.ToString turns a null value
            // into an empty string, so BOTH then gives '%%'.
            string condition = string.Empty;

            try
            {
                if (filters == null)
                    return string.Empty;

                foreach (Filter f in filters)
                {
                    if (!string.IsNullOrEmpty(condition))
                    {
                        condition = condition + " " + p_objLogicalOpr.ToString() + " ";
                    }
                    try
                    {
                        string filterApply;
                        filterApply = null;
                        filterApply = filterApply + f.FieldName + " ";
                        // Only single quotes are escaped, so any % or _ already in the value acts
                        // as a wildcard in the pattern.
                        string value = Convert.ToString(f.Value).Replace("'", "''");

                        filterApply += " LIKE ";

                        switch (p_objPlaceHold)
                        {
                                
                            case Like_Placeholder.BOTH:
                                value = "'%" + value + "%'";
                                break;
                            case Like_Placeholder.END:
                                value = "'"+ value + "%'";
                                break;
                            case Like_Placeholder.START:
                                value = "'%"+ value + "'";
                                break;
                                
                        }
                        condition = condition + filterApply + value;
                        
                    }

                    catch (Exception ex)
                    {

                        m_objLogFile.Error(DateTime.Now.ToString() + " DataAccessLayer -> prepareFilter [Like Filter] -> " + ex.StackTrace + Environment.NewLine + ex.Message);
                    }
                }
                return condition;

            }
            catch (Exception ex)
            {

                m_objLogFile.Error(DateTime.Now.ToString() + " DataAccessLayer -> prepareFilter [Like Filter] ->  " + ex.StackTrace + Environment.NewLine + ex.Message);
                return condition;
            }
        }
        
        /// <summary>
        /// Executes the Executes the <see cref="System.Data.IDbCommand.ExecuteNonQuery"/> command (for executing commands that return number of rows affected eg.Insert, Delete, Update Queries) and returns a bool indicating if any row got affected as aresult of execution of the query. The returned bool is true if row affected are more than 0 else it is false.
        /// </summary>
        private bool _query(StringBuilder query, out string p_ErrorMsg)
        {
            // One attempt at a non-query on a fresh connection. It returns true when at least one
            // row is affected, or when the text starts with CREATE, since schema statements report
            // no rows. Every error leaves its message in p_ErrorMsg, but SQLite lock and open
            // errors go unlogged because ExecuteQuery retries them.
            IDbConnection connection = null;
            IDbCommand command = null;
            bool _returnValue = false;
            p_ErrorMsg = string.Empty;

            try
            {
                connection = this.getConnection();
                command = this.getCommand(query.ToString(), connection);
                // The command is built on the unopened connection, and Open is the first step that
                // touches the database, so a missing file or a lock shows up here.
                connection.Open();

                if (command.ExecuteNonQuery() > 0 || query.ToString().StartsWith("CREATE "))
                    _returnValue = true;
                else
                    _returnValue = false;
            }
            catch (Exception e)
            {
                p_ErrorMsg = e.Message;
                if (this.DatabaseType == StoreType.SQLite && (e.Message.Contains("unable to open database file") || e.Message.Contains("database is locked")))
                {
                    _returnValue = false;
                }
                else
                {
                    _returnValue = false;
                    m_objLogFile.Error(" DataAccessLayer -> ExecuteQuery() [StringBuilder query, out string p_ErrorMsg]: " + e.StackTrace);
                    m_objLogFile.Error(e.Message + Environment.NewLine + query);
                }
            }
            finally
            {
                try
                {
                    // Closes and disposes only a connection that is open. If that cleanup throws,
                    // p_ErrorMsg is replaced by ChecDatabaseLockedOrOpen's result, which is empty
                    // unless the cleanup error is itself a SQLite lock text.
                    if ((connection != null) && ((connection.State == ConnectionState.Open)))
                    {
                        connection.Close();
                        connection.Dispose();
                        connection = null;
                    }

                    if (command != null)
                    {
                        command.Dispose();
                        command = null;
                    }
                }
                catch (Exception ex)
                {
                    this.ChecDatabaseLockedOrOpen(ex, out p_ErrorMsg);
                }
            }
            return _returnValue;
        }

        /// <summary>
        /// Executes the Executes the <see cref="System.Data.IDbCommand.ExecuteNonQuery"/> command (for executing commands that return number of rows affected eg.Insert, Delete, Update Queries) and returns a bool indicating if any row got affected as aresult of execution of the query. The returned bool is true if row affected are more than 0 else it is false.
        /// </summary>
        public bool ExecuteQuery(System.Text.StringBuilder query)
        {
            // Repeats _query while a SQLite attempt reports a lock or an unopenable file, waiting
            // about 5 milliseconds between attempts. There is no attempt limit: the loop ends when
            // an attempt succeeds, fails for another reason, or the store is not SQLite. The last
            // attempt's result is returned.
            string p_ErrorMsg = string.Empty;
            bool _returnValue = false;
            

            try
            {                
                while (true)
                {
                    _returnValue = this._query(query, out p_ErrorMsg);
                    if ((this.DatabaseType == StoreType.SQLite) && (p_ErrorMsg.Contains("unable to open database file")))
                    {
                        ManualResetEvent mre = new ManualResetEvent(false);
                        mre.WaitOne(5);
                    }
                    else if ((this.DatabaseType == StoreType.SQLite) && (p_ErrorMsg.Contains("database is locked")))
                    {
                        ManualResetEvent mre = new ManualResetEvent(false);
                        mre.WaitOne(5);
                    }
                    else
                    {
                        break;

                    }
                }
            }

            catch (Exception e)
            {
                m_objLogFile.Error(" DataAccessLayer -> ExecuteQuery() : " + e.StackTrace);
                m_objLogFile.Error(e.Message + Environment.NewLine + query);
            }

            return _returnValue;

        }

        /// <summary>
        /// Executes the Executes the <see cref="System.Data.IDbCommand.ExecuteNonQuery"/> command (for executing commands that return number of rows affected eg.Insert, Delete, Update Queries) and returns a bool indicating if any row got affected as aresult of execution of the query. The returned bool is true if row affected are more than 0 else it is false.
        /// </summary>
        private bool _queryWithId(StringBuilder query, out int id ,out string p_ErrorMsg)
        {
            // Works like _query, but after at least one affected row it also reads the new row's
            // identity. CREATE statements get no special case here.
            bool _returnValue = false;
            id = 0;
            p_ErrorMsg = string.Empty;

            IDbConnection connection = null;
            IDbCommand command = null;
            
            try
            {
                connection = this.getConnection();
                command = this.getCommand(query.ToString(), connection);
                connection.Open();

                if (command.ExecuteNonQuery() > 0)
                {
                    // The identity query reuses the same command on the still-open connection.
                    // last_insert_rowid() and @@Identity report the value for the connection that
                    // did the insert, so it must be read before Close.
                    command.CommandText = this.GetLastRowIDQuery_ViaConn(connection.GetType());

                    // The identity is converted to a 32-bit int, so a value beyond the int range
                    // throws and the catch handles it like any other failure.
                    id = Convert.ToInt32(command.ExecuteScalar());

                    _returnValue = true;
                }
                else
                    _returnValue = false;
            }
            catch (Exception e)
            {
                p_ErrorMsg = e.Message;

                if (this.DatabaseType == StoreType.SQLite && (e.Message.Contains("unable to open database file") || e.Message.Contains("database is locked")))
                {
                    _returnValue = false;
                }
                else
                {
                    m_objLogFile.Error(" DataAccessLayer -> ExecuteQuery() [Execute and out Row Id] -> " + e.StackTrace);
                    m_objLogFile.Error(e.Message + Environment.NewLine + query); 
                    _returnValue = false;
                }
            }
            finally
            {
                try
                {
                    if ((connection != null) && ((connection.State == ConnectionState.Open)))
                    {
                        connection.Close();
                        connection.Dispose();
                        connection = null;
                    }

                    if (command != null)
                    {
                        command.Dispose();
                        command = null;
                    }
                }
                catch (Exception ex)
                {
                    this.ChecDatabaseLockedOrOpen(ex, out p_ErrorMsg);
                }
            }

            return _returnValue;
        }

        /// <summary>
        /// Executes the Executes the <see cref="System.Data.IDbCommand.ExecuteNonQuery"/> command (for executing commands that return number of rows affected eg.Insert, Delete, Update Queries) and returns a bool indicating if any row got affected as aresult of execution of the query. The returned bool is true if row affected are more than 0 else it is false.
        /// </summary>
        public bool ExecuteQuery(System.Text.StringBuilder query, out int id)
        {
            // Same retry loop as ExecuteQuery, with id taken from the final attempt. id is 0
            // whenever that attempt inserted nothing or failed.
            string p_ErrorMsg = string.Empty;
            bool _returnValue = false;
            id = 0;

            try
            {                
                while (true)
                {
                    _returnValue = this._queryWithId(query, out id, out p_ErrorMsg);

                    if ((this.DatabaseType == StoreType.SQLite) && (p_ErrorMsg.Contains("unable to open database file")))
                    {
                        ManualResetEvent mre = new ManualResetEvent(false);
                        mre.WaitOne(5);
                    }
                    else if ((this.DatabaseType == StoreType.SQLite) && (p_ErrorMsg.Contains("database is locked")))
                    {
                        ManualResetEvent mre = new ManualResetEvent(false);
                        mre.WaitOne(5);
                    }
                    else
                    {
                        break;

                    }
                }
            }

            catch (Exception e)
            {
                m_objLogFile.Error(" DataAccessLayer -> ExecuteQuery() [StringBuilder query, out int id] -> " + e.StackTrace);
                m_objLogFile.Error(e.Message + Environment.NewLine + query);

                _returnValue = false;
            }

            return _returnValue;
        }

        /// <summary>
        /// Fills a new DataSet from the query on a connection that is opened first, so the adapter
        /// leaves it open and the finally block closes it. It returns null on a SQLite lock or open
        /// error so ExecuteRead can retry. Any other error is logged, and the DataSet is returned,
        /// or null if the failure came before it was created.
        /// </summary>
        private System.Data.DataSet _read(System.Text.StringBuilder selectQuery, out string p_ErrorMsg)
        {
            DataSet dataSet = null;
            IDbConnection connection = null;
            IDataAdapter idataadapter = null;
            IDbCommand command = null;
            p_ErrorMsg = string.Empty;

            try
            {
                connection = this.getConnection();
                connection.Open();
                command = this.getCommand(selectQuery.ToString(), connection);
                idataadapter = this.getDataAdapter(command);
                dataSet = new DataSet();
                idataadapter.Fill(dataSet);

            }
            catch (Exception e)
            {
                p_ErrorMsg = e.Message;

                // When the message mentions a changed database schema, the read starts again at
                // once, with no wait and for any store type, and that attempt's result is
                // returned.
                if (e.Message.Contains("database schema has changed"))
                {
                    return this._read(selectQuery,out p_ErrorMsg);
                }
                if (this.DatabaseType == StoreType.SQLite && (e.Message.Contains("unable to open database file") || e.Message.Contains("database is locked")))
                {
                    return null;
                }
                else
                {
                    m_objLogFile.Error(" DataAccessLayer -> ExecuteRead : [StringBuilder selectQuery, out string p_ErrorMsg] -> " + e.StackTrace);
                    m_objLogFile.Error(e.Message + Environment.NewLine + selectQuery); 
                }
            }
            finally
            {
                try
                {
                    if (command != null)
                    {
                        command.Dispose();
                        command = null;
                    }

                    if ((connection != null) && ((connection.State == ConnectionState.Open)))
                    {
                        connection.Close();
                        connection.Dispose();
                        connection = null;
                    }
                    
                }
                catch (Exception ex)
                {
                    this.ChecDatabaseLockedOrOpen(ex, out p_ErrorMsg);
                }
            }

            return dataSet;


        }
        /// <summary>
        /// Executes the <see cref="System.Data.IDbCommand.ExecuteReader"/> command (for command that return tabular results).
        /// </summary>
        public DataSet ExecuteRead(System.Text.StringBuilder selectQuery)
        {
            // Repeats _read on SQLite lock errors, waiting about 5 milliseconds after database is
            // locked and about 10 after unable to open database file. The loop has no attempt
            // limit and ends on success or on any other error.
            string p_ErrorMsg = string.Empty;
            DataSet dataset = null;
            try
            {
                
                while (true)
                {
                    dataset = this._read(selectQuery, out p_ErrorMsg);
                    if ((this.DatabaseType == StoreType.SQLite) && (p_ErrorMsg.Contains("database is locked")))
                    {
                        ManualResetEvent mre = new ManualResetEvent(false);
                        mre.WaitOne(5);
                    }
                    else if ((this.DatabaseType == StoreType.SQLite) && (p_ErrorMsg.Contains("unable to open database file")))
                    {
                        ManualResetEvent mre = new ManualResetEvent(false);
                        mre.WaitOne(10);
                    }
                    else
                    {
                        break;

                    }
                }
            }
            catch (Exception e)
            {
                m_objLogFile.Error(" DataAccessLayer -> ExecuteRead : [StringBuilder selectQuery] -> " + e.StackTrace);
                m_objLogFile.Error(e.Message);
            }

            return dataset;
        }

        /// <summary>
        /// Opens a reader with SingleRow and CloseConnection: SingleRow asks the provider for at
        /// most one row, and closing the reader also closes the connection. The reader therefore
        /// owns the connection.
        /// </summary>
        private object _reader(System.Text.StringBuilder selectQuery, out string p_ErrorMsg)
        {
            IDbConnection connection = null;
            IDbCommand command = null;
            p_ErrorMsg = string.Empty;
            object reader = null;

            try
            {
                connection = this.getConnection();
                connection.Open();
                command = this.getCommand(selectQuery.ToString(), connection);


                // Returned as object; callers cast it to IDataReader and must close it, otherwise
                // the connection stays open.
                reader = command.ExecuteReader(CommandBehavior.SingleRow | CommandBehavior.CloseConnection);
            }
            catch (Exception e)
            {
                p_ErrorMsg = e.Message;

                if (this.DatabaseType == StoreType.SQLite && (e.Message.Contains("unable to open database file") || e.Message.Contains("database is locked")))
                {
                    return null;
                }
                else
                {
                    m_objLogFile.Error(" DataAccessLayer -> ExecuteReader : [StringBuilder selectQuery, out string p_ErrorMsg] -> " + e.StackTrace);
                    m_objLogFile.Error(e.Message + Environment.NewLine + selectQuery);
                }
            }
            finally
            {
                try
                {
                    // The reader == null test keeps the connection open when a reader was created,
                    // because closing it here would end the reader's results.
                    if ((connection != null) && (reader == null) && ((connection.State == ConnectionState.Open)))
                    {
                        connection.Close();
                        connection.Dispose();
                        connection = null;
                    }
                    
                    if (command != null)
                    {
                        command.Dispose();
                        command = null;
                    }
                }
                catch (Exception ex)
                {
                    this.ChecDatabaseLockedOrOpen(ex, out p_ErrorMsg);
                }
            }

            return reader;
        }

        /// <summary>
        /// Executes the <see cref="System.Data.IDbCommand.ExecuteReader"/> command (for command that return tabular results).
        /// </summary>
        /// <returns>IDataReader</returns>
        public object ExecuteReader(System.Text.StringBuilder selectQuery)
        {
            // Retries _reader with the same waits as ExecuteRead. On success the returned object
            // is an open reader that holds its own connection.
            string p_ErrorMsg = string.Empty;
            object reader = null;

            try
            {                
                while (true)
                {
                    reader = this._reader(selectQuery, out p_ErrorMsg);
                    if ((this.DatabaseType == StoreType.SQLite) && (p_ErrorMsg.Contains("database is locked")))
                    {
                        ManualResetEvent mre = new ManualResetEvent(false);
                        mre.WaitOne(5);
                    }
                    else if ((this.DatabaseType == StoreType.SQLite) && (p_ErrorMsg.Contains("unable to open database file")))
                    {
                        ManualResetEvent mre = new ManualResetEvent(false);
                        mre.WaitOne(10);
                    }
                    else
                    {
                        break;

                    }

                }
            }
            catch (Exception e)
            {
                m_objLogFile.Error(" DataAccessLayer -> ExecuteReader : [StringBuilder selectQuery] -> " + e.StackTrace);
                m_objLogFile.Error(e.Message);
            }

            return reader;
        }

        /// <summary>
        /// Returns the first column of the first row in Value. The flag is true whenever
        /// ExecuteScalar gives something other than null, including DBNull.Value for a null column.
        /// A query with no rows gives null, and so false.
        /// </summary>
        private bool _scalar(System.Text.StringBuilder selectQuery, out object Value, out string p_ErrorMsg)
        {
            IDbConnection connection = null;
            IDbCommand command = null;
            bool _returnValue = false;
            Value = null;
            p_ErrorMsg = string.Empty;
            
            try
            {
                connection = this.getConnection();
                connection.Open();
                command = this.getCommand(selectQuery.ToString(), connection);

                Value = command.ExecuteScalar();

                if (Value != null)
                    _returnValue = true;


            }
            catch (Exception e)
            {
                p_ErrorMsg = e.Message;

                if (this.DatabaseType == StoreType.SQLite && (e.Message.Contains("unable to open database file") || e.Message.Contains("database is locked")))
                {
                    _returnValue = false;
                }
                else
                {
                    _returnValue = false;
                    m_objLogFile.Error(" DataAccessLayer -> ExecuteScalar() [Read Single Value out errormsg] -> " + e.StackTrace);
                    m_objLogFile.Error(e.Message + Environment.NewLine + selectQuery); 
                }
            }
            finally
            {
                try
                {
                    if ((connection != null) && ((connection.State == ConnectionState.Open)))
                    {
                        connection.Close();
                        connection.Dispose();
                        connection = null;
                    }
                    if (command != null)
                    {
                        command.Dispose();
                        command = null;
                    }
                }
                catch (Exception ex)
                {
                    this.ChecDatabaseLockedOrOpen(ex, out p_ErrorMsg);
                }
            }

            return _returnValue;
        }
        /// <summary>
        /// Executes the <see cref="System.Data.IDbCommand.ExecuteScalar"/> command (for retrieving the first row and the first column of the result).
        /// </summary>
        /// <returns>object</returns>
        public bool ExecuteScalar(System.Text.StringBuilder selectQuery, out object p_obj)
        {
            // Retries _scalar with the same waits as ExecuteRead and returns the last attempt's
            // flag and value; ReadRecord uses it for single values.
            string p_ErrorMsg = string.Empty;
            bool _returnValue = false;
            p_obj = null;
            try
            {
                while (true)
                {
                    _returnValue = this._scalar(selectQuery,out p_obj, out p_ErrorMsg);
                    if ((this.DatabaseType == StoreType.SQLite) && (p_ErrorMsg.Contains("database is locked")))
                    {
                        ManualResetEvent mre = new ManualResetEvent(false);
                        mre.WaitOne(5);
                    }
                    else if ((this.DatabaseType == StoreType.SQLite) && (p_ErrorMsg.Contains("unable to open database file")))
                    {
                        ManualResetEvent mre = new ManualResetEvent(false);
                        mre.WaitOne(10);
                    }
                    else
                    {
                        break;

                    }

                }
            }
            catch (Exception e)
            {
                _returnValue =false;
                m_objLogFile.Error(" DataAccessLayer -> ExecuteScalar() [Read Single Value GoTo Loop] -> " + e.StackTrace);
                m_objLogFile.Error(e.Message + Environment.NewLine + selectQuery);
            }

            return _returnValue;
        }
       
        /// <summary>
        /// Runs one parameterised non-query. The command comes from connection.CreateCommand, so no
        /// provider cast is needed. Parameter i is named ColumnNames[i] and holds Parameters[i],
        /// and since the loop runs over Parameters, ColumnNames must be at least as long. The
        /// result is true only when a row is affected.
        /// </summary>
        private bool _parameterQ(Queries.QueryDescriptor p_objParam, out string p_ErrorMsg)
        {
            IDbConnection connection = null; 
            IDbCommand command = null;
            IDataParameter __dataParam = null;
            bool _returnValue = false;
            p_ErrorMsg = string.Empty;

            try
            {
                connection = this.getConnection();
                
                command = connection.CreateCommand();
                command.CommandText = p_objParam.CommandText;
                
                for (int i = 0; i < p_objParam.Parameters.Length; i++)
                {
                    __dataParam = this.getDataParameter(p_objParam.ColumnNames[i], p_objParam.Parameters[i], System.Data.DbType.Binary);
                    command.Parameters.Add(__dataParam);
                }
                // Parameters are attached before Open, so the connection stays open only for the
                // execute itself.
                connection.Open();

                if (command.ExecuteNonQuery() > 0)
                    _returnValue = true;
                else
                    _returnValue = false;
            }
            catch (Exception e)
            {
                p_ErrorMsg = e.Message;
                if (this.DatabaseType == StoreType.SQLite && (e.Message.Contains("unable to open database file") || e.Message.Contains("database is locked")))
                {
                    _returnValue = false;
                }
                else
                {
                    _returnValue = false;
                    m_objLogFile.Error(" DataAccessLayer -> ExecuteQuery() [StringBuilder query, out string p_ErrorMsg]: " + e.StackTrace);
                    m_objLogFile.Error(e.Message + Environment.NewLine + p_objParam.CommandText); 
                }
            }
            finally
            {
                try
                {
                    if ((connection != null) && ((connection.State == ConnectionState.Open)))
                    {
                        connection.Close();
                        connection.Dispose();
                        connection = null;
                    }

                    if (command != null)
                    {
                        command.Dispose();
                        command = null;
                    }
                }
                catch (Exception ex)
                {
                    this.ChecDatabaseLockedOrOpen(ex, out p_ErrorMsg);
                }
            }
            return _returnValue;
        }

        /// <summary>
        /// Retry wrapper for _parameterQ with the same 5 millisecond waits as ExecuteQuery and no
        /// attempt limit.
        /// </summary>
        internal bool ExecuteParamRecord(Queries.QueryDescriptor p_objParam)
        {            
            string p_ErrorMsg = string.Empty;
            bool _returnValue = false;            

            try
            {
                while (true)
                {
                    _returnValue = this._parameterQ(p_objParam, out p_ErrorMsg);
                    if ((this.DatabaseType == StoreType.SQLite) && (p_ErrorMsg.Contains("unable to open database file")))
                    {
                        System.Threading.ManualResetEvent mre = new System.Threading.ManualResetEvent(false);
                        mre.WaitOne(5);
                    }
                    else if ((this.DatabaseType == StoreType.SQLite) && (p_ErrorMsg.Contains("database is locked")))
                    {
                        ManualResetEvent mre = new ManualResetEvent(false);
                        mre.WaitOne(5);
                    }
                    else
                    {
                        break;

                    }
                }
            }

            catch (Exception e)
            {
                m_objLogFile.Error(" DataAccessLayer -> ExecuteQuery() : " + e.StackTrace);
                m_objLogFile.Error(e.Message + Environment.NewLine + p_objParam.CommandText); 
            }

            return _returnValue;
            
        }

        private String GetLastRowIDQuery_ViaConn(Type p_connectionType)
        {
            String retVal = string.Empty;
            try
            {
                switch (p_connectionType.Name)
                {
                    case "SQLiteConnection":
                        retVal = "SELECT last_insert_rowid()";
                        break;

                    default:
                        retVal = "Select @@Identity";
                        break;
                }
            }
            catch (Exception ex)
            {
                m_objLogFile.Error(" DataAccessLayer -> GetLastRowIDQuery_ViaConn -> " + ex.StackTrace); 
                m_objLogFile.Error(ex.Message);  
            }
            
            return retVal;
        }

        /// <summary>
        /// Execute all query as a single transaction.
        /// </summary>
        /// <param name="p_objList">List of query to be executed.</param>
        /// <returns>True | False</returns>

        private bool _transaction(List<string> p_objList, out string p_ErrorMsg)
        {
            // Runs every statement in p_objList in order on one connection, inside one transaction
            // and through one reused command, and commits only after the last statement succeeds.
            // An empty list commits an empty transaction and returns true.
            IDbConnection connection = null;
            IDbCommand command = null;
            IDbTransaction trans = null;
            bool retVal = false;
            p_ErrorMsg = "";
            int i;

            try
            {
                connection = this.getConnection();
                connection.Open();

                // The transaction starts before the command is created, and every statement then
                // runs through that one command.
                trans = connection.BeginTransaction();

                command = connection.CreateCommand();

                for (i = 0; i < p_objList.Count; i++)
                {
                    try
                    {
                        command.CommandText = p_objList[i];
                        command.ExecuteNonQuery();
                    }
                    catch (Exception ex)
                    {
                        // Inside the loop, an exact SQLite lock message returns false at once
                        // without committing. Any other error is logged and rethrown. The outer
                        // catch then tests with Contains, so a lock message with extra text still
                        // sets p_ErrorMsg and the wrapper retries it.
                        if (this.DatabaseType == StoreType.SQLite && (ex.Message.Equals("database is locked") || ex.Message.Equals("unable to open database file")))
                        {
                            p_ErrorMsg = ex.Message;
                            return retVal;
                        }
                        else
                        {
                            m_objLogFile.Error(" DataAccessLayer -> Run_TransAction() :: [For Loop]-> " + ex.StackTrace);
                            m_objLogFile.Error(ex.Message);
                            throw;
                        }
                    }
                }
                // Commit is reached only when no statement threw; affected-row counts are not
                // checked.
                trans.Commit();
                retVal = true;
            }
            catch (Exception ex)
            {
                if (this.DatabaseType == StoreType.SQLite && (ex.Message.Contains("unable to open database file") || ex.Message.Contains("database is locked")))
                {
                    p_ErrorMsg = ex.Message;
                    retVal = false;
                }
                else
                {
                    retVal = false;
                    m_objLogFile.Error(" DataAccessLayer -> Run_TransAction() ->: Out Param" + ex.StackTrace);
                    m_objLogFile.Error(ex.Message); 
                }
            }
            finally
            {
                try
                {
                    if ((command != null))
                    {
                        command.Dispose();
                    }
                    if ((connection != null) && ((connection.State == ConnectionState.Open)))
                    {
                        connection.Close();
                        connection.Dispose();
                    }
                }
                catch (Exception ex)
                {
                    this.ChecDatabaseLockedOrOpen(ex, out p_ErrorMsg);
                }
            }
            return retVal;
        }
        
        /// <summary>
        /// Execute all query as a single transaction.
        /// </summary>
        /// <param name="p_objList">List of query to be executed.</param>
        /// <returns>True | False</returns>
        public bool Run_TransAction(List<string> p_objList)
        {
            // Repeats _transaction while SQLite reports a lock or open error, waiting about 5
            // milliseconds after unable to open database file and about 7 after database is
            // locked. Each retry runs the whole list again from its first statement in a new
            // transaction.
            string p_ErrorMsg = string.Empty;
            bool _returnValue = false;
            try
            {                
                while (true)
                {
                    _returnValue = this._transaction(p_objList, out p_ErrorMsg);
                    if ((this.DatabaseType == StoreType.SQLite) && (p_ErrorMsg.Contains("unable to open database file")))
                    {
                        ManualResetEvent mre = new ManualResetEvent(false);
                        mre.WaitOne(5);
                    }
                    else if ((this.DatabaseType == StoreType.SQLite) && (p_ErrorMsg.Contains("database is locked")))
                    {
                        ManualResetEvent mre = new ManualResetEvent(false);
                        mre.WaitOne(7);
                    }
                    else
                    {
                        break;
                    }
                }
            }

            catch (Exception e)
            {
                m_objLogFile.Error(" DataAccessLayer -> Run_TransAction() -> " + e.StackTrace);
                m_objLogFile.Error(e.Message);
            }
            
            return _returnValue;
        }
        
        /// <summary>
        /// Parameterised form of _transaction. For each descriptor it clears the command's
        /// parameters, sets the text, binds the values by column name and executes, all inside one
        /// transaction that is committed at the end.
        /// </summary>
        private bool _paramTransaction(List<Queries.QueryDescriptor> p_objList, out string p_ErrorMsg)
        {
            IDbConnection connection = null;
            IDbCommand command = null;
            IDbTransaction trans = null;
            IDataParameter __dataParam = null;            
            p_ErrorMsg = string.Empty;
            bool retVal = false;
            int i , j;
            Queries.QueryDescriptor __objParam;
            
            try
            {
                connection = this.getConnection();
                connection.Open();

                trans = connection.BeginTransaction();

                command = connection.CreateCommand();

                for (i = 0; i < p_objList.Count; i++)
                {
                    try
                    {
                        __objParam = p_objList[i];
                        // The same command is reused, so clearing first keeps the previous
                        // descriptor's parameters from being sent with this one.
                        command.Parameters.Clear();
                        command.CommandText = __objParam.CommandText;
                        
                        for (j = 0; j < __objParam.Parameters.Length; j++)
                        {
                            __dataParam = this.getDataParameter(__objParam.ColumnNames[j], __objParam.Parameters[j], System.Data.DbType.Binary);
                            command.Parameters.Add(__dataParam);
                        }
                        command.ExecuteNonQuery();
                    }
                    catch (Exception ex)
                    {
                        if (this.DatabaseType == StoreType.SQLite && (ex.Message.Equals("database is locked") || ex.Message.Equals("unable to open database file")))
                        {
                            p_ErrorMsg = ex.Message;
                            return retVal;
                        }
                        else
                        {
                            m_objLogFile.Error(" DataAccessLayer -> Run_TransAction() :: [For Loop]-> " + ex.StackTrace);
                            m_objLogFile.Error(ex.Message); 
                            throw;
                        }
                    }

                }
                trans.Commit();
                retVal = true;
            }
            catch (Exception ex)
            {
                if (this.DatabaseType == StoreType.SQLite && (ex.Message.Contains("unable to open database file") || ex.Message.Contains("database is locked")))
                {
                    p_ErrorMsg = ex.Message;
                    retVal = false;
                }
                else
                {
                    retVal = false;
                    m_objLogFile.Error("DataAccessLayer -> Run_TransAction() -> [ParamProperties] 'Out' Param" + ex.StackTrace);
                    m_objLogFile.Error(ex.Message); 
                }
            }
            finally
            {
                try
                {
                    if ((connection != null) && ((connection.State == ConnectionState.Open)))
                    {
                        connection.Close();
                        connection.Dispose();
                    }
                    if ((command != null))
                    {
                        command.Dispose();
                    }
                }
                catch (Exception ex)
                {
                    this.ChecDatabaseLockedOrOpen(ex, out p_ErrorMsg);
                }
            }
            return retVal;
        }

        /// <summary>
        /// Retries _paramTransaction with 5 millisecond waits for both SQLite lock messages;
        /// UpdateParamRecord sends its single descriptor through here.
        /// </summary>
        internal bool RunParamTransactionWithRetry(List<Queries.QueryDescriptor> p_objList)
        {
            string p_ErrorMsg = string.Empty;
            bool _returnValue = false;
            try
            {                
                while (true)
                {
                    _returnValue = this._paramTransaction(p_objList, out p_ErrorMsg);
                    if ((this.DatabaseType == StoreType.SQLite) && (p_ErrorMsg.Contains("unable to open database file")))
                    {
                        ManualResetEvent mre = new ManualResetEvent(false);
                        mre.WaitOne(5);
                    }
                    else if ((this.DatabaseType == StoreType.SQLite) && (p_ErrorMsg.Contains("database is locked")))
                    {
                        ManualResetEvent mre = new ManualResetEvent(false);
                        mre.WaitOne(5);
                    }
                    else
                    {
                        break;

                    }
                }
            }
            catch (Exception e)
            {
                m_objLogFile.Error(" DataAccessLayer -> Run_TransAction() -> : [ParamProperties]" + e.StackTrace);
                m_objLogFile.Error(e.Message);
            }
            return _returnValue;
        }
        
        /// <summary>
        /// Tool Method  (Prepare Update Query)
        /// </summary>
        /// <param name="tableName">String</param>
        /// <param name="fields">String[]</param>
        /// <param name="data">String[]</param>
        public System.Text.StringBuilder PrepareUpdateQuery(String tableName, String[] fields, String[] data, String p_strWhereExpr)
        {
            // Builds UPDATE TABLE SET f = v, ... with an optional WHERE. Example: table docs,
            // fields A and B, data 12 and x'y, and where ID = 3 give UPDATE DOCS SET A =  12  ,B =
            // 'x''y'  WHERE ID = 3. Returns null if anything throws.
            System.Text.StringBuilder sb = new System.Text.StringBuilder(100);
            int i;
            try
            {
                sb.Append("UPDATE " + tableName.ToUpper() + " SET ");

                int iVal = 0;

                for (i = 0; i < fields.Length; i++)
                {
                    if (null == fields[i]) 
                        continue;

                    // A null or empty value skips its field entirely, so this method cannot set a
                    // column to an empty string or to NULL.
                    if (!string.IsNullOrEmpty(data[i]))
                    {
                        if (int.TryParse(data[i], out iVal) && iVal.ToString() == data[i])
                        {
                            sb.Append(fields[i] + " =  " + data[i] + "  ,");
                        }
                        else
                        {
                            // Values that are not canonical ints are quoted, with single quotes
                            // doubled and each NUL character replaced by a backslash followed by
                            // 0.
                            sb.Append(fields[i] + " = '" + data[i].Replace("'", "''").Replace("\0","\\0") + "' ,");
                        }
                    }
                }

                // Rebuilds the text without its last character, which removes the comma after the
                // final assignment.
                string sData = sb.ToString();
                sb = new System.Text.StringBuilder("");
                sb.Append(sData.Substring(0, sData.Length - 1));

                // Without a where expression the statement updates every row of the table.
                if (!string.IsNullOrEmpty(p_strWhereExpr))
                {
                    sb.Append(" WHERE ");
                    sb.Append(p_strWhereExpr);
                }
                
                return sb;
            }
            catch (Exception ex)
            {
                m_objLogFile.Error(DateTime.Now.ToString() + " DataAccessLayer -> PrepareUpdateQuery -> " + ex.StackTrace + Environment.NewLine + ex.Message);
                return null;
            }
        }

        /// <summary>
        /// Tool Method  (Prepare Update Query)
        /// </summary>
        /// <param name="tableName">String</param>
        /// <param name="fields">String[]</param>
        /// <param name="data">String[]</param>
        public System.Text.StringBuilder PrepareUpdateQuery(String tableName, String[] fields, String[] data , List<string> p_CmdParam, String p_WhereExpr)
        {
            // Same layout as the four-argument overload, but a value found in p_CmdParam after
            // quote doubling goes in bare, so it can act as a parameter placeholder. Example:
            // p_CmdParam holding @img, field IMG and value @img give UPDATE DOCS SET IMG =  @img
            // . A failure returns the builder rather than null.
            System.Text.StringBuilder sb = new System.Text.StringBuilder();
            
            int iVal = 0;
            try
            {
                
                sb.Append("UPDATE " + tableName.ToUpper() + " SET ");

                for (int i = 0; i < fields.Length; i++)
                {
                    if (null == fields[i]) 
                        continue;

                    if (!string.IsNullOrEmpty(data[i]))
                    {
                        if (int.TryParse(data[i], out iVal) && iVal.ToString() == data[i])
                        {
                            sb.Append(fields[i] + " =  " + data[i] + "  ,");
                        }
                        else
                        {
                            string sData = null;
                            if (null != data[i])
                            {
                                sData = data[i].Replace("'", "''");
                            }
                            
                            if (p_CmdParam.Contains(sData))
                            {
                                sb.Append(fields[i] + " =  " + sData + "  ,");
                            }
                            else
                            {
                                sb.Append(fields[i] + " = '" + sData.Replace("\0", "\\0") + "' ,");
                            }
                        }
                    }
                }

                string sData1 = sb.ToString();
                sb = new System.Text.StringBuilder("");
                sb.Append(sData1.Substring(0, sData1.Length - 1));

                if (!string.IsNullOrEmpty(p_WhereExpr))
                {
                    sb.Append(" WHERE ");
                    sb.Append(p_WhereExpr);
                }
                
            }
            catch (Exception ex)
            {
                m_objLogFile.Error(DateTime.Now.ToString() + " DataAccessLayer -> PrepareUpdateQuery() -> " + ex.StackTrace + Environment.NewLine + ex.Message);
            }
            return sb;
        }
        
        /// <summary>
        /// Deletes records from the mentioned database table.
        /// </summary>
        /// <param name="tableName">Database Table Name rom where the record to be deleted.</param>
        /// <param name="p_strWhereExpr">Where expression selecting the records to be deleted.</param>
        private bool _query(String tableName, String p_strWhereExpr, out string p_ErrorMsg)
        {
            // Builds and runs DELETE FROM TABLE with an optional WHERE on a fresh connection; an
            // empty where expression deletes every row. It returns true only when at least one row
            // was deleted. Only database is locked is treated as retryable here.
            System.Text.StringBuilder sb = new System.Text.StringBuilder(100);
            IDbConnection connection = null;
            IDbCommand command = null;
            p_ErrorMsg = string.Empty;

            try
            {
                sb.Append("DELETE FROM  " + tableName.ToUpper());
                if (!string.IsNullOrEmpty(p_strWhereExpr))
                    sb.Append(" WHERE " + p_strWhereExpr);

                connection = this.getConnection();
                command = this.getCommand(sb.ToString(), connection);
                connection.Open();

                if (command.ExecuteNonQuery() > 0)
                    return true;
                else
                    return false;
            }
            catch (Exception e)
            {
                p_ErrorMsg = e.Message;
                if (this.DatabaseType == StoreType.SQLite && e.Message.Contains("database is locked"))
                {
                    return false;
                }
                else
                {
                    m_objLogFile.Error(" DataAccessLayer -> DeleteRecord [2] -> " + e.StackTrace);
                    m_objLogFile.Error(e.Message + Environment.NewLine + sb); 
                }
            }
            finally
            {
                if ((connection != null) && ((connection.State == ConnectionState.Open)))
                {
                    connection.Close();
                    connection.Dispose();
                    connection = null;
                }

                if (command != null)
                {
                    command.Dispose();
                    command = null;
                }
            }
            return false;
        }

        public bool DeleteRecord(String tableName, String p_strWhereExpr)
        {
            // Retries _query only while SQLite reports database is locked, with 5 millisecond
            // waits. Unable to open database file ends the loop and returns false, and so does a
            // delete that matched zero rows.
            string p_ErrorMsg = string.Empty;
            bool _returnValue = false;
            try
            {                
                while (true)
                {
                    _returnValue = this._query(tableName, p_strWhereExpr, out p_ErrorMsg);
                    if ((this.DatabaseType == StoreType.SQLite) && (p_ErrorMsg.Contains("database is locked")))
                    {
                        ManualResetEvent mre = new ManualResetEvent(false);
                        mre.WaitOne(5);
                    }
                    else
                    {
                        break;

                    }

                }
            }
            catch (Exception e)
            {
                m_objLogFile.Error(" DataAccessLayer -> DeleteRecord [1] -> " + e.StackTrace);
                m_objLogFile.Error(e.Message);  
            }

            return _returnValue;            
        }

        /// <summary>
        /// Reads Records from a table 
        /// </summary>
        /// <param name="tableName">tabel to read from</param>
        /// <param name="fields">Array of columns to fetch data for</param>
        /// <param name="filter">filters</param>
        /// <returns>Dataset with filled DataTable</returns>
        public System.Data.DataSet ReadRecords(String tableName, String[] fields, String filter)
        {
            // Builds a SELECT through PrepareReadQuery and returns ExecuteRead's DataSet. It
            // returns null when the read failed or the table name was empty; in the empty-name
            // case the ArgumentNullException is logged here.
            System.Text.StringBuilder readQuery = null;
            try
            {
                readQuery = this.PrepareReadQuery(tableName, fields, filter);
                return ExecuteRead(readQuery);
            }
            catch (Exception e)
            {
                m_objLogFile.Error(" DataAccessLayer -> ReadRecords() [Read DtaSet] -> " + e.StackTrace);
                m_objLogFile.Error(e.Message + Environment.NewLine + readQuery);    
            }

            return null;
        }

        /// <summary>
        /// Read a single record
        /// </summary>
        /// <param name="tableName">tabel to read from</param>
        /// <param name="fields">fields to read</param>
        /// <param name="filter">filter</param>
        /// <returns>bool</returns>
        public bool ReadRecord(String tableName, String[] fields, String filter, out object p_objValue)
        {
            // Returns the first column of the first row that the filter selects. The flag is true
            // when that value is not null, following _scalar's rule.
            System.Text.StringBuilder selectQuery =null;
            bool blnStatus = false;
            p_objValue = null;
            try
            {
                selectQuery = this.PrepareReadQuery(tableName, fields, filter);
                blnStatus = ExecuteScalar(selectQuery, out p_objValue);
            }
            catch (Exception e)
            {
                m_objLogFile.Error(" DataAccessLayer -> ReadRecord() [Read Single Value] -> " + e.StackTrace);
                m_objLogFile.Error(e.Message + Environment.NewLine + selectQuery);   
            }

            return blnStatus;
        }

        /// <summary>
        /// Read a single record as data reader object
        /// </summary>
        /// <param name="tableName">tabel to read from</param>
        /// <param name="fields">fields to read</param>
        /// <param name="filter">filter</param>
        /// <returns>IDataReader</returns>
        public object ReadRecord(String tableName, String[] fields, String filter)
        {
            // Returns an open single-row data reader that owns its connection, or null; the caller
            // must close it.
            System.Text.StringBuilder selectQuery = null;
            object objReader = null;
            try
            {
                selectQuery = this.PrepareReadQuery(tableName, fields, filter);
                objReader = ExecuteReader(selectQuery);
            }
            catch(Exception e)
            {
                m_objLogFile.Error(" DataAccessLayer -> ReadRecord() [Read Single Row] -> " + e.StackTrace);
                m_objLogFile.Error(e.Message + Environment.NewLine + selectQuery);   
            }

            return objReader;
        }

        /// <summary>
        /// Checks if the exception is due to the opening or locking of the database.
        /// </summary>
        private bool ChecDatabaseLockedOrOpen(Exception ex, out string p_ErrorMsg)
        {
            // Clears p_ErrorMsg first. It sets the message and returns true only for a SQLite
            // store whose exception message equals database is locked or unable to open database
            // file. The match is exact, so a message with extra text counts as an ordinary error.
            bool retVal = false;
            p_ErrorMsg = string.Empty;

            try
            {
                if (this.DatabaseType == StoreType.SQLite && (ex.Message.Equals("database is locked") || ex.Message.Equals("unable to open database file")))
                {
                    p_ErrorMsg = ex.Message;
                    retVal = true;
                }
            }
            catch (Exception e)
            {
                m_objLogFile.Error(DateTime.Now.ToString() + " DataAccessLayer -> ChecDatabaseLockedOrOpen ->  " + e.StackTrace + Environment.NewLine + e.Message);
            }
            return retVal;
        }


        /// <summary>
        /// This function is used internally by all public database reading methods to prepare the read query.
        /// </summary>
        private System.Text.StringBuilder PrepareReadQuery(String tableName, String[] fields, string filter)
        {
            // The empty-name check runs before the try, so the ArgumentNullException reaches the
            // caller instead of being logged here.
            if (string.IsNullOrEmpty(tableName))
            {
                throw new ArgumentNullException("tableName");
            }

            try
            {
                System.Text.StringBuilder sb = new System.Text.StringBuilder(100);
                sb.Append("SELECT ");

                //fields to fetch
                if (fields != null)
                {
                    // A null or empty field array selects every column with *; otherwise the names
                    // are joined with commas as given.
                    if (fields.Length > 0)
                    {
                        sb.Append(string.Join(",", fields));
                    }
                    else
                    {
                        sb.Append("*");
                    }
                }                
                else
                {
                    sb.Append("*");
                }

                // Only the table name is upper-cased; field names and the filter keep their case.
                if (tableName != null)
                    sb.Append(" FROM " + tableName.ToUpper());

                // A blank filter adds nothing. A filter that already starts with WHERE is appended
                // after a space, and any other filter gets WHERE put in front. Example: fields ID
                // and NAME, table docs and filter ID > 3 with surrounding spaces give SELECT
                // ID,NAME FROM DOCS WHERE ID > 3.
                if (filter != null && filter != "")
                {
                    filter = filter.Trim();

                    if (filter != "")
                    {
                        if (!filter.StartsWith("WHERE"))
                            sb.Append(" WHERE " + filter);
                        else
                            sb.Append(" " + filter);
                    }
                }

                return sb;
            }
            catch (Exception ex)
            {
                m_objLogFile.Error(DateTime.Now.ToString() + " DataAccessLayer -> PrepareReadQuery ->  " + ex.StackTrace + Environment.NewLine + ex.Message);
                return null;
            }
        }

        #endregion

        /// <summary>
        /// Nested in DataAccessLayer, so outside code writes DataAccessLayer.StoreType. The enum's
        /// default value, 0, is SqlServer, while the instance field starts at SQLite.
        /// </summary>
        public enum StoreType
        {
            SqlServer = 0,
            Oracle = 1,
            SQLite = 2,
            MSAccess = 3,
        }
    }
}
