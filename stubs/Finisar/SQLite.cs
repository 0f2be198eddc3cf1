// Stands in for Finisar.SQLite (the ADO.NET provider for SQLite that the archiving data layer, ArchivingEngine, uses),
// which cannot be had here. It hands the work on to System.Data.SQLite and keeps what its callers rely on
// from Finisar: "New=True" in the connection string starts a new database file, and an exception's message
// is SQLite's own error text ("database is locked", "unable to open database file", ...).
using System;
using System.Collections;
using System.Data;
using System.Data.Common;
using System.IO;
using Sds = System.Data.SQLite;

namespace Finisar.SQLite
{
    /// <summary>
    /// A connection to a SQLite database file ("Data Source=path;Version=3;New=True|False;").
    /// </summary>
    public class SQLiteConnection : IDbConnection
    {
        internal readonly Sds.SQLiteConnection m_objInner;
        private readonly string m_strNewFile;

        public SQLiteConnection(string p_strConnectionString)
        {
            DbConnectionStringBuilder objKeys = new DbConnectionStringBuilder { ConnectionString = p_strConnectionString };
            if (objKeys.ContainsKey("New") && Convert.ToBoolean(objKeys["New"]))
                m_strNewFile = Convert.ToString(objKeys["Data Source"]);
            m_objInner = new Sds.SQLiteConnection(p_strConnectionString);
        }

        /// <summary>
        /// Opens the database; with New=True an existing file is deleted first, so a new database starts.
        /// </summary>
        public void Open()
        {
            if (m_strNewFile != null && File.Exists(m_strNewFile))
                File.Delete(m_strNewFile);
            SQLiteException.Run(() => { m_objInner.Open(); return 0; });
        }

        public IDbTransaction BeginTransaction() { return SQLiteException.Run(() => m_objInner.BeginTransaction()); }
        public IDbTransaction BeginTransaction(IsolationLevel p_il) { return SQLiteException.Run(() => m_objInner.BeginTransaction(p_il)); }
        public IDbCommand CreateCommand() { return new SQLiteCommand(null, this); }
        public void Close() { m_objInner.Close(); }
        public void Dispose() { m_objInner.Dispose(); }
        public void ChangeDatabase(string p_strName) { m_objInner.ChangeDatabase(p_strName); }
        public ConnectionState State { get { return m_objInner.State; } }
        public string ConnectionString { get { return m_objInner.ConnectionString; } set { m_objInner.ConnectionString = value; } }
        public int ConnectionTimeout { get { return m_objInner.ConnectionTimeout; } }
        public string Database { get { return m_objInner.Database; } }
    }

    /// <summary>
    /// A SQL statement run on a SQLiteConnection; it joins the connection's open transaction by itself.
    /// </summary>
    public class SQLiteCommand : IDbCommand
    {
        private readonly Sds.SQLiteCommand m_objInner;
        private SQLiteConnection m_objConnection;
        private readonly SQLiteParameterCollection m_objParameters = new SQLiteParameterCollection();

        public SQLiteCommand(string p_strCommandText, SQLiteConnection p_objConnection)
        {
            m_objConnection = p_objConnection;
            m_objInner = new Sds.SQLiteCommand(p_strCommandText, p_objConnection == null ? null : p_objConnection.m_objInner);
        }

        /// <summary>
        /// The inner command with this command's parameters handed on to it.
        /// </summary>
        internal Sds.SQLiteCommand Bound()
        {
            m_objInner.Parameters.Clear();
            foreach (SQLiteParameter objParam in m_objParameters)
                m_objInner.Parameters.Add(new Sds.SQLiteParameter(objParam.ParameterName, objParam.DbType) { Value = objParam.Value });
            return m_objInner;
        }

        public int ExecuteNonQuery() { return SQLiteException.Run(() => Bound().ExecuteNonQuery()); }
        public object ExecuteScalar() { return SQLiteException.Run(() => Bound().ExecuteScalar()); }
        public IDataReader ExecuteReader() { return ExecuteReader(CommandBehavior.Default); }
        public IDataReader ExecuteReader(CommandBehavior p_behavior) { return SQLiteException.Run(() => Bound().ExecuteReader(p_behavior)); }
        public IDataParameterCollection Parameters { get { return m_objParameters; } }
        public IDbDataParameter CreateParameter() { throw new NotSupportedException(); }
        public string CommandText { get { return m_objInner.CommandText; } set { m_objInner.CommandText = value; } }
        public int CommandTimeout { get { return m_objInner.CommandTimeout; } set { m_objInner.CommandTimeout = value; } }
        public CommandType CommandType { get { return m_objInner.CommandType; } set { m_objInner.CommandType = value; } }
        public UpdateRowSource UpdatedRowSource { get { return m_objInner.UpdatedRowSource; } set { m_objInner.UpdatedRowSource = value; } }
        public IDbTransaction Transaction { get { return m_objInner.Transaction; } set { m_objInner.Transaction = (Sds.SQLiteTransaction)value; } }
        public IDbConnection Connection
        {
            get { return m_objConnection; }
            set { m_objConnection = (SQLiteConnection)value; m_objInner.Connection = m_objConnection == null ? null : m_objConnection.m_objInner; }
        }
        public void Prepare() { m_objInner.Prepare(); }
        public void Cancel() { m_objInner.Cancel(); }
        public void Dispose() { m_objInner.Dispose(); }
    }

    /// <summary>
    /// A named parameter of a SQLiteCommand.
    /// </summary>
    public class SQLiteParameter : IDataParameter
    {
        public SQLiteParameter(string p_strName, DbType p_dbType)
        {
            ParameterName = p_strName;
            DbType = p_dbType;
        }

        public string ParameterName { get; set; }
        public DbType DbType { get; set; }
        public object Value { get; set; }
        public ParameterDirection Direction { get; set; }
        public string SourceColumn { get; set; }
        public DataRowVersion SourceVersion { get; set; }
        public bool IsNullable { get { return true; } }
    }

    /// <summary>
    /// The parameters of a SQLiteCommand.
    /// </summary>
    public class SQLiteParameterCollection : ArrayList, IDataParameterCollection
    {
        public object this[string p_strName] { get { return this[IndexOf(p_strName)]; } set { this[IndexOf(p_strName)] = value; } }
        public bool Contains(string p_strName) { return IndexOf(p_strName) >= 0; }
        public void RemoveAt(string p_strName) { RemoveAt(IndexOf(p_strName)); }

        public int IndexOf(string p_strName)
        {
            for (int i = 0; i < Count; i++)
                if (((IDataParameter)this[i]).ParameterName == p_strName) return i;
            return -1;
        }
    }

    /// <summary>
    /// Fills a DataSet from a select command; it opens the command's connection itself when it is closed.
    /// </summary>
    public class SQLiteDataAdapter : DataAdapter
    {
        private readonly SQLiteCommand m_objSelect;

        public SQLiteDataAdapter(SQLiteCommand p_objSelect)
        {
            m_objSelect = p_objSelect;
        }

        public override int Fill(DataSet p_objDataSet)
        {
            return SQLiteException.Run(() => new Sds.SQLiteDataAdapter(m_objSelect.Bound()).Fill(p_objDataSet));
        }
    }

    /// <summary>
    /// An error from SQLite; its message is SQLite's own error text (sqlite3_errmsg).
    /// </summary>
    public class SQLiteException : DbException
    {
        public SQLiteException(string p_strMessage, Exception p_objInner) : base(p_strMessage, p_objInner) { }

        /// <summary>
        /// Runs a call on System.Data.SQLite and gives its errors SQLite's own text, which follows the
        /// result code's name on the message's last line.
        /// </summary>
        internal static T Run<T>(Func<T> p_call)
        {
            try
            {
                return p_call();
            }
            catch (Sds.SQLiteException ex)
            {
                string[] lines = ex.Message.Split(new[] { '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries);
                throw new SQLiteException(lines[lines.Length - 1], ex);
            }
        }
    }
}
