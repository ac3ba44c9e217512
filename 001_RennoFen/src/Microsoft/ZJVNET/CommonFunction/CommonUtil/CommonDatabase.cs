/*
 * Wraps one SQL Server connection, opened in the constructor, and runs queries, commands, stored
 * procedures and schema loads through it, and also builds INSERT, UPDATE and DELETE text from
 * DataRow values. Most instance methods follow the same path: refuse if disposed, reopen the
 * connection if it is no longer open, build a fresh SqlCommand into m_Command, attach m_Trans,
 * then execute directly or through a SqlDataAdapter. For atomic work a caller calls BeginTrans,
 * then any mix of methods, then Commit or Rollback, since every command picks up the shared
 * m_Trans. The static helpers need no connection and inline values as SQL literals through
 * DBObjectToString. Dispose releases the connection, the transaction and the last command.
 */
using System;
using System.Data;
using System.Collections;
using System.Data.SqlClient;
using System.Configuration;

namespace Microsoft.ZJVNET.CommonFunction.CommonUtil
{
	/// <summary>
	/// Every call replaces the shared command, adapter and result fields, so one instance runs one
	/// statement at a time and keeps only the most recent of each.
	/// </summary>
	public class CommonDatabase : IDisposable
	{

        /// <summary>
        /// Set by Dispose(bool) on both the Dispose and the finalizer path; most public methods
        /// check it and throw ObjectDisposedException once it is true.
        /// </summary>
        private bool IsDisposed = false;

		/// <summary>
		/// Null until BeginTrans; each command copies it into its Transaction property, so null
		/// means the command runs on its own and a set value enlists every later command in that
		/// transaction.
		/// </summary>
		private IDbTransaction	m_Trans;
		private IDbConnection	m_Conn;
		/// <summary>
		/// Only ever refers to the most recent command, which is the one Dispose releases.
		/// </summary>
		private IDbCommand		m_Command;
		/// <summary>
		/// A fresh adapter is created per call, so table mappings added by the tableName overloads
		/// never carry over into later calls.
		/// </summary>
		private IDbDataAdapter	m_Adapter;
		/// <summary>
		/// Holds the DataSet returned by the last OpenSQL or ExecuteProcedurForDataSet call; the
		/// caller receives this same instance.
		/// </summary>
		private DataSet			m_Dataset;
		/// <summary>
		/// Set by OpenSQLReader to the reader it hands back.
		/// </summary>
		private IDataReader		m_Reader;

        /// <summary>
        /// Backing store for ConnectionString, shared by every instance in the process; being
        /// public, writing it directly has the same effect as the setter.
        /// </summary>
        public static string _ConnectionString = "";
        public static string ConnectionString
        {
            get 
            {
                // When nothing has been assigned, reads the DBConnectionStr entry from appSettings
                // on every get; assigning a non-empty string overrides it for instances created
                // afterwards, and assigning the empty string again restores the configuration
                // lookup.
                return (_ConnectionString == "") ? 
                    ConfigurationSettings.AppSettings["DBConnectionStr"] :
                    _ConnectionString;
            }
            set
            {
                _ConnectionString = value;
            }
        }

		public CommonDatabase()
		{
			// Opens at once, so a bad connection string or an unreachable server makes the
			// constructor throw and no instance is returned.
			m_Conn = new SqlConnection(CommonDatabase.ConnectionString);
			m_Conn.Open();
		}
		public CommonDatabase(string sConnStr)
		{
			// Same as the parameterless constructor but uses sConnStr and ignores the static
			// ConnectionString.
			m_Conn = new SqlConnection(sConnStr);
			m_Conn.Open();
		}

        #region "IDisposable Code"

        public void Dispose()
        {
            // Runs the managed cleanup, then tells the runtime to skip the finalizer, which would
            // otherwise call Dispose(false) later.
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            // Managed objects are touched only when disposing is true; on the finalizer path the
            // connection, transaction and command are left to their own finalization. Disposing
            // the connection also closes it, so uncommitted work in m_Trans is never committed by
            // Dispose.
            if (!this.IsDisposed)
            {
                if (disposing)
                {
                    // Release managed resources
                    m_Conn.Dispose();
                    if (m_Trans != null)
                        m_Trans.Dispose();
                    if (m_Command != null)
                        m_Command.Dispose();
                }
            }
            // Set even when disposing is false, so a second Dispose call does nothing and later
            // method calls throw ObjectDisposedException.
            this.IsDisposed = true;
        }

        // Use C# destructor syntax for finalization code.
        // This destructor will run only if the Dispose method
        // does not get called.
        // It gives your base class the opportunity to finalize.
        // Do not provide destructors in types derived from this class.
        ~CommonDatabase()
        {
            // Do not re-create Dispose clean-up code here.
            // Calling Dispose(false) is optimal in terms of
            // readability and maintainability.
            Dispose(false);
        }

        #endregion

        /// <summary>
        /// 取得指定SQL语句的DataSet（只含数据集结构，不含数据）
        /// </summary>
        /// <param name="selectSql">SQL语句</param>
        /// <returns>DataSet</returns>
        public DataSet GetSchema(string selectSql)
        {
            // Each data method starts with this guard and the reopen check below, because the one
            // connection is kept across calls and may no longer be open when the next call
            // arrives.
            if (IsDisposed == true)
                throw (new ObjectDisposedException("CommonDatabase", "对象已经摧毁，无法再使用"));

            if ( m_Conn.State != ConnectionState.Open )
                m_Conn.Open();

			m_Command = new SqlCommand(selectSql, (SqlConnection)m_Conn);
			// Must be set before executing: SqlClient rejects a command on a connection with a
			// pending local transaction unless the command carries that transaction.
			m_Command.Transaction = m_Trans;
			m_Adapter = new SqlDataAdapter((SqlCommand)m_Command);
            DataSet dataset = new DataSet();
			// FillSchema with SchemaType.Source adds the tables and columns, with the keys and
			// constraints the query exposes, but no rows; result tables take the source names
			// Table, Table1 and so on.
			m_Adapter.FillSchema(dataset,SchemaType.Source);
			// A new DataSet is returned on every call; unlike OpenSQL, it is not stored in
			// m_Dataset.
			return dataset;

            
        }

        /// <summary>
        /// 取得指定SQL语句的DataSet（只含数据集结构，不含数据）
        /// </summary>
        /// <param name="selectSql">SQL语句</param>
        /// <param name="tableName">用以映射结果表的中映射Table名</param>
        /// <returns>DataSet</returns>
        public DataSet GetSchema(string selectSql,string tableName)
        {
            if (IsDisposed == true)
                throw (new ObjectDisposedException("CommonDatabase", "对象已经摧毁，无法再使用"));

            if ( m_Conn.State != ConnectionState.Open )
                m_Conn.Open();

			m_Command = new SqlCommand(selectSql, (SqlConnection)m_Conn);
			m_Command.Transaction = m_Trans;
			m_Adapter = new SqlDataAdapter((SqlCommand)m_Command);
			DataSet dataset = new DataSet();
			// Registers Table, the adapter's name for the first result set, against tableName
			// before the schema is loaded.
			m_Adapter.TableMappings.Add("Table", tableName);

			m_Adapter.FillSchema(dataset,SchemaType.Source);
			return dataset;
        }

        /// <summary>
        /// 取得指定SQL语句的DataSet（只含数据集结构，不含数据）
        /// </summary>
        /// <param name="schemaDataSet">输出DataSet</param>
        /// <param name="selectSql">SQL语句</param>
        public void LoadSchema(DataSet schemaDataSet, string selectSql)
        {
            if (IsDisposed == true)
                throw (new ObjectDisposedException("CommonDatabase", "对象已经摧毁，无法再使用"));

            if (m_Conn.State != ConnectionState.Open)
                m_Conn.Open();

            m_Command = new SqlCommand(selectSql, (SqlConnection)m_Conn);
            m_Command.Transaction = m_Trans;
            m_Adapter = new SqlDataAdapter((SqlCommand)m_Command);
            // Fills the caller's DataSet instead of creating one, so the caller decides where the
            // schema lands and can gather several loads into one DataSet.
            m_Adapter.FillSchema(schemaDataSet, SchemaType.Source);
        }

        /// <summary>
        /// 取得指定SQL语句的DataSet（只含数据集结构，不含数据）
        /// </summary>
        /// <param name="schemaDataSet">输出DataSet</param>
        /// <param name="selectSql">SQL语句</param>
        /// <param name="tableName">用以映射结果表的中映射Table名</param>
        public void LoadSchema(DataSet schemaDataSet, string selectSql, string tableName)
        {
            if (IsDisposed == true)
                throw (new ObjectDisposedException("CommonDatabase", "对象已经摧毁，无法再使用"));

            if (m_Conn.State != ConnectionState.Open)
                m_Conn.Open();

            m_Command = new SqlCommand(selectSql, (SqlConnection)m_Conn);
            m_Command.Transaction = m_Trans;
            m_Adapter = new SqlDataAdapter((SqlCommand)m_Command);
            m_Adapter.TableMappings.Add("Table", tableName);

            m_Adapter.FillSchema(schemaDataSet, SchemaType.Source);

        }

		/// <summary>
		/// 取得指定SQL语句的DataSet
		/// </summary>
		/// <param name="sSQL">要取得数据的SQL语句</param>
		/// <returns>相关的DataSet</returns>
		public DataSet OpenSQL(string sSQL)
		{
            if (IsDisposed == true)
                throw (new ObjectDisposedException("CommonDatabase", "对象已经摧毁，无法再使用"));

            if ( m_Conn.State != ConnectionState.Open )
                m_Conn.Open();

			m_Command = new SqlCommand(sSQL, (SqlConnection)m_Conn);
			m_Adapter = new SqlDataAdapter((SqlCommand)m_Command);

			// Stored in m_Dataset as well as returned, so a later OpenSQL call replaces the field
			// but not the reference the caller already holds.
			m_Dataset = new DataSet();
			m_Command.Transaction = m_Trans;
			// Fill runs the query and adds one DataTable per result set; a SELECT that matches no
			// rows still yields an empty table with its columns, which is why callers such as
			// InsertRow can read Tables[0].
			m_Adapter.Fill(m_Dataset);
			return m_Dataset;
		}

		/// <summary>
		/// 取得指定SQL语句的DataSet
		/// </summary>
		/// <param name="sSQL">要取得数据的SQL语句</param>
		/// <param name="parameters">SQL的参数</param>
		/// <returns>相关的DataSet</returns>
		public DataSet OpenSQL(string sSQL, params IDataParameter[] parameters)
		{
            if (IsDisposed == true)
                throw (new ObjectDisposedException("CommonDatabase", "对象已经摧毁，无法再使用"));

            if ( m_Conn.State != ConnectionState.Open )
                m_Conn.Open();

			m_Command = new SqlCommand(sSQL, (SqlConnection)m_Conn);
			// Each entry must really be a SqlParameter, or the cast throws InvalidCastException; a
			// SqlParameter still held by an earlier command's collection is rejected by Add with
			// ArgumentException, so parameter objects cannot simply be passed to a second call.
			foreach ( IDataParameter p in parameters )
			{
				SqlParameter sp = (SqlParameter)p;
				m_Command.Parameters.Add(sp);
			}

			m_Adapter = new SqlDataAdapter((SqlCommand)m_Command);
			m_Dataset = new DataSet();
			m_Command.Transaction = m_Trans;
			m_Adapter.Fill(m_Dataset);
			return m_Dataset;
		}

		/// <summary>
		/// 取得指定SQL语句的DataSet
		/// </summary>
		/// <param name="sSQL">要取得数据的SQL语句</param>
		/// <param name="tableName">映射DataSet表名称</param>
		/// <returns>相关的DataSet</returns>
		public DataSet OpenSQL(string sSQL, string tableName)
		{
            if (IsDisposed == true)
                throw (new ObjectDisposedException("CommonDatabase", "对象已经摧毁，无法再使用"));

            if ( m_Conn.State != ConnectionState.Open )
                m_Conn.Open();

			m_Command = new SqlCommand(sSQL, (SqlConnection)m_Conn);
			m_Adapter = new SqlDataAdapter((SqlCommand)m_Command);
			// With this mapping, Fill names the first result table tableName instead of Table; a
			// second result set still arrives as Table1.
			m_Adapter.TableMappings.Add("Table", tableName);
			m_Dataset = new DataSet();
			m_Command.Transaction = m_Trans;
			m_Adapter.Fill(m_Dataset);
			return m_Dataset;
		}

        /// <summary>
        /// 将数据集载入DataSet中
        /// </summary>
        /// <param name="dataSet">输出DataSet</param>
        /// <param name="sSQL">SQL语句</param>
        public void LoadDataSet(DataSet dataSet, string sSQL)
        {
            if (IsDisposed == true)
                throw (new ObjectDisposedException("CommonDatabase", "对象已经摧毁，无法再使用"));

            if (m_Conn.State != ConnectionState.Open)
                m_Conn.Open();

            m_Command = new SqlCommand(sSQL, (SqlConnection)m_Conn);
            m_Adapter = new SqlDataAdapter((SqlCommand)m_Command);
            m_Command.Transaction = m_Trans;
            // Fill merges into the caller's DataSet: rows go into an existing table of the same
            // name, and where that table has a primary key, incoming rows with matching keys
            // update existing rows instead of adding duplicates.
            m_Adapter.Fill(dataSet);
        }

        /// <summary>
        /// 将数据集载入DataSet中
        /// </summary>
        /// <param name="dataSet">输出DataSet</param>
        /// <param name="sSQL">SQL语句</param>
        /// <param name="tableName">映射DataSet表名称</param>
        public void LoadDataSet(DataSet dataSet, string sSQL, string tableName)
        {
            if (IsDisposed == true)
                throw (new ObjectDisposedException("CommonDatabase", "对象已经摧毁，无法再使用"));

            if (m_Conn.State != ConnectionState.Open)
                m_Conn.Open();

            m_Command = new SqlCommand(sSQL, (SqlConnection)m_Conn);
            m_Adapter = new SqlDataAdapter((SqlCommand)m_Command);
            m_Adapter.TableMappings.Add("Table", tableName);
            m_Command.Transaction = m_Trans;
            m_Adapter.Fill(dataSet);
        }

        /// <summary>
        /// 将数据集载入DataSet中
        /// </summary>
        /// <param name="dataSet">输出DataSet</param>
        /// <param name="sSQL">SQL语句</param>
        /// <param name="tableName">映射DataSet表名称</param>
        /// <param name="parameters">SQL的参数</param>
        public void LoadDataSet(DataSet dataSet, string sSQL, string tableName, params IDataParameter[] parameters)
        {
            if (IsDisposed == true)
                throw (new ObjectDisposedException("CommonDatabase", "对象已经摧毁，无法再使用"));

            if (m_Conn.State != ConnectionState.Open)
                m_Conn.Open();

            m_Command = new SqlCommand(sSQL, (SqlConnection)m_Conn);
            // Same parameter rules as in OpenSQL: each entry must be a SqlParameter not owned by
            // another command.
            foreach (IDataParameter p in parameters)
            {
                SqlParameter sp = (SqlParameter)p;
                m_Command.Parameters.Add(sp);
            }

            m_Adapter = new SqlDataAdapter((SqlCommand)m_Command);
            m_Adapter.TableMappings.Add("Table", tableName);
            m_Command.Transaction = m_Trans;
            m_Adapter.Fill(dataSet);
        }

		/// <summary>
		/// 执行指定SQL语句，返回SqlDataReader
		/// </summary>
		/// <param name="sSQL">要执行的SQL语句</param>
		/// <returns></returns>
		public IDataReader OpenSQLReader(string sSQL)
		{
            if (IsDisposed == true)
                throw (new ObjectDisposedException("CommonDatabase", "对象已经摧毁，无法再使用"));

            if ( m_Conn.State != ConnectionState.Open )
                m_Conn.Open();

			m_Command = new SqlCommand(sSQL, (SqlConnection)m_Conn);
			m_Command.Transaction = m_Trans;
			// The open reader keeps the connection busy, so the caller must close it before this
			// instance runs another command, unless the connection string enables multiple active
			// result sets.
			m_Reader = m_Command.ExecuteReader();
			return m_Reader;
		}

		/// <summary>
		/// 执行指定SQL语句
		/// </summary>
		/// <param name="sSQL">要执行的SQL语句</param>
		public void ExecSQL(string sSQL)
		{
            if (IsDisposed == true)
                throw (new ObjectDisposedException("CommonDatabase", "对象已经摧毁，无法再使用"));

            if ( m_Conn.State != ConnectionState.Open )
                m_Conn.Open();

			m_Command = new SqlCommand(sSQL, (SqlConnection)m_Conn);
			m_Command.Transaction = m_Trans;
			// The affected-row count from ExecuteNonQuery is discarded.
			m_Command.ExecuteNonQuery();
		}

		/// <summary>
		/// 执行指定SQL语句
		/// </summary>
		/// <param name="sSQL">要执行的SQL语句</param>
		/// <param name="parameters">SQL参数</param>
		public void ExecSQL(string sSQL, object[ , ] parameters)
		{
            if (IsDisposed == true)
                throw (new ObjectDisposedException("CommonDatabase", "对象已经摧毁，无法再使用"));

            if ( m_Conn.State != ConnectionState.Open )
                m_Conn.Open();

			m_Command = new SqlCommand(sSQL, (SqlConnection)m_Conn);
			// Each row of the two-dimensional array is one parameter: column 0 is the name and
			// column 1 the value, and further columns are ignored. For example {{"@Id", 5},
			// {"@Name", "x"}} adds @Id=5 and @Name=x, with each SQL type inferred from its value;
			// the cast to SqlCommand reaches this name-and-value Add.
			for ( int i = 0; i < parameters.GetLength(0); ++i )
				((SqlCommand)m_Command).Parameters.Add(parameters[i,0].ToString(), parameters[i,1]);

			m_Command.Transaction = m_Trans;
			m_Command.ExecuteNonQuery();
		}

		/// <summary>
		/// 执行指定SQL语句
		/// </summary>
		/// <param name="sSQL">要执行的SQL语句</param>
		/// <param name="parameters">SQL参数</param>
		public void ExecSQL(string sSQL, params IDataParameter[] parameters)
		{
            if (IsDisposed == true)
                throw (new ObjectDisposedException("CommonDatabase", "对象已经摧毁，无法再使用"));

            if ( m_Conn.State != ConnectionState.Open )
                m_Conn.Open();

			m_Command = new SqlCommand(sSQL, (SqlConnection)m_Conn);
			foreach ( IDataParameter p in parameters )
			{
				SqlParameter sp = (SqlParameter)p;
				m_Command.Parameters.Add(sp);
			}

			m_Command.Transaction = m_Trans;
			m_Command.ExecuteNonQuery();
		}

		/// <summary>
		/// 更新数据
		/// </summary>
		/// <param name="ds">数据集</param>
		/// <param name="tableName">表名</param>
		public void UpdateData(DataSet ds, string tableName)
		{
            if (IsDisposed == true)
                throw (new ObjectDisposedException("CommonDatabase", "对象已经摧毁，无法再使用"));

			if ( m_Conn.State != ConnectionState.Open )
                m_Conn.Open();

            // SqlCommandBuilder derives INSERT, UPDATE and DELETE commands from this SELECT;
            // UPDATE and DELETE can be derived only when the table returns a primary key or unique
            // column.
            string strSelect = "SELECT * FROM " + tableName;
			m_Command = new SqlCommand(strSelect, (SqlConnection)m_Conn);
			m_Adapter = new SqlDataAdapter((SqlCommand)m_Command);
			SqlCommandBuilder sqlCommandBuilder = new SqlCommandBuilder((SqlDataAdapter)m_Adapter);
			// Brackets quote identifiers in the generated SQL, so column names with spaces or
			// reserved words still work.
			sqlCommandBuilder.QuotePrefix = "[";
			sqlCommandBuilder.QuoteSuffix = "]";
			m_Adapter.TableMappings.Add("Table", tableName);
			m_Command.Transaction = m_Trans;
			// Update(DataSet) looks for the table mapped from Table, so ds must hold a DataTable
			// named tableName; its Added, Modified and Deleted rows are sent as INSERT, UPDATE and
			// DELETE, and the rows are accepted afterwards.
			m_Adapter.Update(ds);
		}

        /// <summary>
        /// 执行的SQL语句返回一个SQL值
        /// </summary>
        /// <param name="selectSql">SQL语句</param>
		/// <returns>结果值</returns>
         public object ExecuteScalar(string selectSql)
         {
             if (IsDisposed == true)
                 throw (new ObjectDisposedException("CommonDatabase", "对象已经摧毁，无法再使用"));

             if (m_Conn.State != ConnectionState.Open)
                 m_Conn.Open();

             m_Command = new SqlCommand(selectSql, (SqlConnection)m_Conn);
             m_Command.Transaction = m_Trans;

             // Returns the first column of the first row: null when the query returns no rows, and
             // DBNull.Value when that value is SQL NULL.
             return m_Command.ExecuteScalar();
         }

        /// <summary>
        /// 执行的SQL语句返回一个SQL值
        /// </summary>
		/// <param name="selectSql">SQL语句</param>
        /// <param name="parameters">SQL参数</param>
		/// <returns>结果值</returns>
		public object ExecuteScalar(string selectSql, params IDataParameter[] parameters)
		{
            if (IsDisposed == true)
                throw (new ObjectDisposedException("CommonDatabase", "对象已经摧毁，无法再使用"));

			if ( m_Conn.State != ConnectionState.Open )
				m_Conn.Open();

			m_Command = new SqlCommand(selectSql, (SqlConnection)m_Conn);

            SqlParameter sp;
			foreach ( IDataParameter p in parameters )
			{
				sp = (SqlParameter)p;
				m_Command.Parameters.Add(sp);
			}

			m_Command.Transaction = m_Trans;

			// The scalar result follows the same rules as the overload without parameters.
			return m_Command.ExecuteScalar();
		}

        /// <summary>
        /// 执行带参数的存储过程
        /// </summary>
        /// <param name="procedureName">存储过程名称</param>
        /// <param name="parameters">SQL参数</param>
        public void ExecuteProcedure(string procedureName, params IDataParameter[] parameters)
        {
            if (m_Conn.State != ConnectionState.Open)
                m_Conn.Open();

            m_Command = new SqlCommand(procedureName, (SqlConnection)m_Conn);
            // CommandType.StoredProcedure makes procedureName the procedure's name rather than SQL
            // text; output and return-value parameters are written back into the caller's
            // SqlParameter objects after execution.
            m_Command.CommandType = CommandType.StoredProcedure;
            SqlParameter sp;
            foreach (IDataParameter p in parameters)
            {
                sp = (SqlParameter)p;
                m_Command.Parameters.Add(sp);
            }
            m_Command.Transaction = m_Trans;
            m_Command.ExecuteNonQuery();
        }

        /// <summary>
        /// 执行带参数的存储过程
        /// </summary>
        /// <param name="procedureName">存储过程名称</param>
        /// <param name="timeout">超时域(秒)</param>
        /// <param name="parameters">SQL参数</param>
        public void ExecuteProcedure(string procedureName, int timeout, params IDataParameter[] parameters)
        {
            if (m_Conn.State != ConnectionState.Open)
                m_Conn.Open();

            m_Command = new SqlCommand(procedureName, (SqlConnection)m_Conn);
            m_Command.CommandType = CommandType.StoredProcedure;
            // timeout is in seconds and replaces the default of 30; 0 waits without limit.
            m_Command.CommandTimeout = timeout;
            SqlParameter sp;
            foreach (IDataParameter p in parameters)
            {
                sp = (SqlParameter)p;
                m_Command.Parameters.Add(sp);
            }
            m_Command.Transaction = m_Trans;
            m_Command.ExecuteNonQuery();
        }

        /// <summary>
        /// 执行带参数的存储过程并返回数据集
        /// </summary>
        /// <param name="procedureName">存储过程名称</param>
        /// <param name="parameters">SQL参数</param>
        /// <returns>数据集</returns>
        public DataSet ExecuteProcedurForDataSet(string procedureName, params IDataParameter[] parameters)
        {
            if (m_Conn.State != ConnectionState.Open)
                m_Conn.Open();

            m_Command = new SqlCommand(procedureName, (SqlConnection)m_Conn);
            m_Command.CommandType = CommandType.StoredProcedure;

            SqlParameter sp;
            foreach (IDataParameter p in parameters)
            {
                sp = (SqlParameter)p;
                m_Command.Parameters.Add(sp);
            }

            m_Command.Transaction = m_Trans;

            m_Adapter = new SqlDataAdapter((SqlCommand)m_Command);
            m_Dataset = new DataSet();
            // Each result set of the procedure becomes a table, named Table, Table1 and so on;
            // output parameter values are available once Fill has read through the results.
            m_Adapter.Fill(m_Dataset);
            return m_Dataset;
        }

		/// <summary>
		/// 将.net类型转为SQL类型
		/// </summary>
		/// <param name="systemType"></param>
		/// <returns></returns>
		private SqlDbType TypeToSqlDBType(Type systemType)
		{
			// Compares against types looked up by name: System.Boolean maps to Bit, System.Int32
			// to Int, DateTime to DateTime and Double to Float, while every other type, Decimal
			// and Int64 included, falls through to NVarChar.
			if ( systemType == System.Type.GetType("System.bool") || systemType == System.Type.GetType("System.Boolean") )
				return SqlDbType.Bit;
			else if ( systemType == System.Type.GetType("System.int") || systemType == System.Type.GetType("System.Integer")
				|| systemType == System.Type.GetType("System.Int32") )
				return SqlDbType.Int;
			else if ( systemType == System.Type.GetType("System.DateTime") )
				return SqlDbType.DateTime;
			else if ( systemType == System.Type.GetType("System.Double") )
				return SqlDbType.Float;
			else
				return SqlDbType.NVarChar;
		}

        /// <summary>
        /// 将DataRow插入数据库
        /// </summary>
        /// <param name="aRow">DataRow</param>
        /// <param name="tableName">数据库表名</param>
        public void InsertRow(DataRow aRow, string tableName)
        {
            // Builds a parameterized INSERT covering every column of aRow's table, so the
            // DataTable's column names must match the database table's columns.
            string sFormat = "";
            string sFormatValue = "";
            //其中创建SqlParameter[]数组,大小为row中列数
            SqlParameter[] aParam = new SqlParameter[aRow.Table.Columns.Count];

            // Looks up the declared length of every character column of tableName, so string
            // parameters can be sized to the column; this goes through OpenSQL and so runs inside
            // the current transaction, if any.
            DataSet aDataset = OpenSQL(
                "select COLUMN_NAME,CHARACTER_MAXIMUM_LENGTH from INFORMATION_SCHEMA.COLUMNS where TABLE_NAME=@TableName AND DATA_TYPE IN ('varchar','text','nvarchar','ntext','char','nchar')",
                new SqlParameter("@TableName", tableName));
            DataTable aDataTable = aDataset.Tables[0];
            //循环处理每个列
            for (int i = 0; i < aRow.Table.Columns.Count; i++)
            {
                string colName = aRow.Table.Columns[i].ColumnName;
                sFormat = sFormat + colName + ",";
                sFormatValue = sFormatValue + '@' + colName + ",";
                Type colType = aRow.Table.Columns[i].DataType;
                //根据该列的类型生成一个SqlParameter
                //这里对于string类型的需要特别列出会不然会截尾，极其危险
                if (colType == System.Type.GetType("System.string")
                    || colType == System.Type.GetType("System.String"))
                {
                    // Finds this column in the lookup; a string column that is not a character
                    // column in the database yields an empty array and the [0] index throws
                    // IndexOutOfRangeException. Columns declared as max report length -1, which
                    // SqlParameter accepts as an unbounded size.
                    DataRow myRow = aDataTable.Select(String.Format("COLUMN_NAME='{0}'",colName))[0];
                    aParam[i] = new SqlParameter("@" + aRow.Table.Columns[i].ColumnName, SqlDbType.NVarChar,
                            int.Parse(myRow["CHARACTER_MAXIMUM_LENGTH"].ToString()));
                }
                else
                    aParam[i] = new SqlParameter("@" + aRow.Table.Columns[i].ColumnName, TypeToSqlDBType(colType));
                //并给其赋值
                aParam[i].Value = aRow[i];
            }
            //根据表面和列名生成一个执行sql语句，并执行之
            sFormat = sFormat.Substring(0, sFormat.Length - 1);
            // Both lists lose their trailing comma; for columns Id and Name this gives INSERT INTO
            // T(Id,Name) VALUES(@Id,@Name). A table with no columns makes Substring throw
            // ArgumentOutOfRangeException.
            sFormatValue = sFormatValue.Substring(0, sFormatValue.Length - 1);
            string sSQL = String.Format("INSERT INTO {0}" +
                "({1}) VALUES({2})",
                tableName, sFormat, sFormatValue);
            // Runs with one parameter per column; DBNull values in the row are sent as SQL NULL.
            ExecSQL(sSQL, aParam);
        }

        /// <summary>
        /// Exact, case-sensitive comparison; a null strArray makes the foreach throw
        /// NullReferenceException.
        /// </summary>
        private bool IsStringInArray(string str,params string[] strArray)
        {
            foreach (string item in strArray)
                if (item == str)
                    return true;

            return false;
        }
        /// <summary>
        /// 从DatRow生成sql执行
        /// </summary>
        /// <param name="aRow">要更新的row信息(生成的列名无为表格中有的信息)</param>
        /// <param name="tableName">数据库表名</param>
        /// <param name="noColumns">不作为生成参数的datarow中的列</param>
        /// <param name="keyFields">主键</param>
        public void UpdateRow(DataRow aRow, string tableName, string[] noColumns, params string[] keyFields)
        {
            // Builds SET from the non-key columns and WHERE from the key columns, leaving the
            // noColumns out entirely; only the included columns get parameters.
            string sFormat = "";
            string keyFormat = "";

            ArrayList valueAarry = new ArrayList();
            
            DataSet aDataset = OpenSQL(
                "select COLUMN_NAME,CHARACTER_MAXIMUM_LENGTH from INFORMATION_SCHEMA.COLUMNS where TABLE_NAME=@TableName AND DATA_TYPE IN ('varchar','text','nvarchar','ntext','char','nchar')",
                new SqlParameter("@TableName", tableName));
            DataTable aDataTable = aDataset.Tables[0];
            //遍历该表中的每一列名
            for (int i = 0; i < aRow.Table.Columns.Count; i++)
            {
                string colName = aRow.Table.Columns[i].ColumnName;
                //查询需要更新的列
                if (!IsStringInArray(colName,noColumns))
                {
                    //如果是主键信息
                    if (IsStringInArray(colName,keyFields))
                        keyFormat = keyFormat + colName + "=@" + colName + " AND ";
                    else
                        sFormat = sFormat + colName + "=@" + colName + ",";
                    // Parameter typing follows the same rules as in InsertRow, including the
                    // length lookup for string columns.
                    Type colType = aRow.Table.Columns[i].DataType;
                    SqlParameter aParam = null;
                    //根据该列的类型生成一个SqlParameter
                    if (colType == System.Type.GetType("System.string")
                        || colType == System.Type.GetType("System.String"))
                    {
                        DataRow myRow = aDataTable.Select(String.Format("COLUMN_NAME='{0}'",colName))[0];
                        aParam = new SqlParameter("@" + aRow.Table.Columns[i].ColumnName, SqlDbType.NVarChar,
                                int.Parse(myRow["CHARACTER_MAXIMUM_LENGTH"].ToString()));
                    }
                    else
                        aParam = new SqlParameter("@" + aRow.Table.Columns[i].ColumnName, TypeToSqlDBType(colType));
                    // aRow[i] reads the default version (current, or proposed during an edit), so
                    // an edited key column is matched by its new value in the WHERE.
                    aParam.Value = aRow[i];
                    //并给其赋值
                    valueAarry.Add(aParam);
                }
            }
            
            //根据表面和列名生成一个执行sql语句，并执行之
            sFormat = sFormat.Substring(0, sFormat.Length - 1);
            // Cuts the trailing " AND " (five characters), after the trailing comma of SET was
            // cut; with columns Id, Name and Stamp, key Id and noColumns Stamp, the result is
            // UPDATE T SET Name=@Name WHERE Id=@Id. If no key column or no non-key column remains,
            // Substring throws ArgumentOutOfRangeException.
            keyFormat = keyFormat.Substring(0, keyFormat.Length - 5);
            string sSQL = String.Format("UPDATE {0} SET {1} WHERE {2}", tableName, sFormat, keyFormat);
            // ArrayList.ToArray with the element type gives the typed SqlParameter[] needed by the
            // params overload of ExecSQL.
            SqlParameter[] paramList = (SqlParameter[])valueAarry.ToArray(typeof(SqlParameter));
            ExecSQL(sSQL, paramList);
        }

        /// <summary>
        /// 从DatRow生成sql执行
        /// </summary>
        /// <param name="aRow">要更新的row信息(生成的列名无为表格中有的信息)</param>
        /// <param name="tableName">数据库表名</param>
        /// <param name="keyFields">主键</param>
        public void UpdateRow(DataRow aRow, string tableName, params string[] keyFields)
        {
            // Same as the overload above with no excluded columns: every column gets a parameter,
            // key columns feed WHERE and the rest feed SET.
            string sFormat = "";
            string keyFormat = "";
            //其中创建SqlParameter[]数组,大小为row中列数
            SqlParameter[] aParam = new SqlParameter[aRow.Table.Columns.Count];

            DataSet aDataset = OpenSQL(
                "select COLUMN_NAME,CHARACTER_MAXIMUM_LENGTH from INFORMATION_SCHEMA.COLUMNS where TABLE_NAME=@TableName AND DATA_TYPE IN ('varchar','text','nvarchar','ntext','char','nchar')",
                new SqlParameter("@TableName", tableName));
            DataTable aDataTable = aDataset.Tables[0];
            //遍历该表中的每一列名
            for (int i = 0; i < aRow.Table.Columns.Count; i++)
            {
                // Key columns also get parameters here, but they appear only in WHERE because they
                // are left out of SET.
                string colName = aRow.Table.Columns[i].ColumnName;
                //如果是主键信息
                if (IsStringInArray(colName,keyFields))
                    keyFormat = keyFormat + colName + "=@" + colName + " AND ";
                else
                    sFormat = sFormat + colName + "=@" + colName + ",";
                Type colType = aRow.Table.Columns[i].DataType;
                //根据该列的类型生成一个SqlParameter
                if (colType == System.Type.GetType("System.string")
                    || colType == System.Type.GetType("System.String"))
                {
                    DataRow myRow = aDataTable.Select(String.Format("COLUMN_NAME='{0}'",colName))[0];
                    aParam[i] = new SqlParameter("@" + aRow.Table.Columns[i].ColumnName, SqlDbType.NVarChar,
                            int.Parse(myRow["CHARACTER_MAXIMUM_LENGTH"].ToString()));
                }
                else
                    aParam[i] = new SqlParameter("@" + aRow.Table.Columns[i].ColumnName, TypeToSqlDBType(colType));
                //并给其赋值
                aParam[i].Value = aRow[i];
            }
            
            //根据表面和列名生成一个执行sql语句，并执行之
            sFormat = sFormat.Substring(0, sFormat.Length - 1);
            keyFormat = keyFormat.Substring(0, keyFormat.Length - 5);
            string sSQL = String.Format("UPDATE {0} SET {1} WHERE {2}", tableName, sFormat, keyFormat);

            ExecSQL(sSQL, aParam);
        }

        /// <summary>
        /// 获取下一个ID
        /// </summary>
        /// <param name="tableName">表名称</param>
        /// <param name="fieldName">字段名称</param>
        /// <param name="filter">SQL过滤串</param>
        /// <returns>下一个ID</returns>
        public int GetNextID(string tableName, string fieldName, string filter)
        {
            string sSQL = "";
            // An empty filter drops the WHERE clause, and String.Format ignores the unused third
            // argument in that branch; a non-empty filter is inserted as raw SQL text.
            if (filter == "")
                sSQL = String.Format("SELECT ISNULL(MAX({0}),0)+1 FROM {1}",fieldName, tableName, filter);
            else
                sSQL = String.Format("SELECT ISNULL(MAX({0}),0)+1 FROM {1} WHERE {2}", fieldName, tableName, filter);
            
            // ISNULL turns the MAX of an empty or fully filtered-out set into 0, so the first ID
            // is 1; with a current maximum of 41 the result is 42. The scalar goes through its
            // string form into int.Parse.
            return int.Parse(this.ExecuteScalar(sSQL).ToString());
        }

        /// <summary>
        /// 将object对象转化为可用于SQL字符串
        /// </summary>
        /// <param name="dbObject">对象</param>
        /// <example>
        /// CommonDatabase.DBObjectToString(datarow["columnname"])
        /// </example>
        /// <returns>SQL可用字符串</returns>
        public static string DBObjectToString(object dbObject)
        {
            // Turns one value into a T-SQL literal: DBNull becomes null, strings are quoted with
            // embedded quotes doubled (it's becomes 'it''s'), DateTime uses the yyyyMMdd
            // HH:mm:ss.fff form, bool becomes 1 or 0, and anything else uses ToString unquoted, so
            // numbers appear bare.
            if (dbObject == DBNull.Value)
                return "null";
            else if (dbObject is string)
                return "'" + dbObject.ToString().Replace("'", "''") + "'";
            else if (dbObject is DateTime)
                return "'" + ((DateTime)dbObject).ToString("yyyyMMdd HH:mm:ss.fff") + "'";
            else if (dbObject is bool)
                return ((bool)dbObject) ? "1" : "0";
            else
                return dbObject.ToString();
        }

        /// <summary>
        /// 从DataRow生成指定表的Insert SQL。确保DataRow中字段和表字段一致
        /// </summary>
        /// <param name="aRow">DataRow</param>
        /// <param name="tableName">表名称</param>
        /// <example>
        /// Update.Text = CommonDatabase.GetInsertSql(myRow,"tblTest");
        /// </example>
        /// <returns>生成SQL语句字符串</returns>
        public static string GetInsertSql(DataRow aRow, string tableName)
        {
            // Lists every column, then every value in the same order, closing each list with a
            // bracket on its last element; a row (1, "x") in columns Id, Name gives INSERT INTO T(
            // Id,Name) VALUES(1,'x').
            string strRslt = "INSERT INTO " + tableName + "( ";

            for (int i=0;i<aRow.Table.Columns.Count;i++)
                if (i != aRow.Table.Columns.Count - 1)
                    strRslt += aRow.Table.Columns[i].ColumnName + ",";
                else
                    strRslt += aRow.Table.Columns[i].ColumnName + ")";

            strRslt += " VALUES(";

            // ItemArray has one entry per column, so both loops walk the same columns in the same
            // order.
            for (int i=0;i<aRow.ItemArray.Length;i++)
                if (i != aRow.ItemArray.Length -1)
                    strRslt += DBObjectToString(aRow[i]) + ",";
                else
                    strRslt += DBObjectToString(aRow[i]) + ")";

            return strRslt;
        }

        /// <summary>
        /// 从DataRow生成指定表的Insert SQL
        /// </summary>
        /// <param name="aRow">DataRow</param>
        /// <param name="tableName">表名称</param>
        /// <param name="NonColumns">要过虑的字段名称</param>
        /// <example>
        /// Update.Text = CommonDatabase.GetInsertSql(myRow,"tblTest","columnName1","columnName2");
        /// </example>
        /// <returns>生成SQL语句字符串</returns>
        public static string GetInsertSql(DataRow aRow,string tableName, params string[] NonColumns)
        {
            // Skips every column named in NonColumns, in both the column list and the value list.
            // A call with only a row and a table name binds to the other overload, not to this one
            // with an empty array.
            string strRslt = "INSERT INTO " + tableName + "( ";
            bool noCol;

            string strCol = "",strValue = "";

            for (int i = 0; i < aRow.Table.Columns.Count; i++)
            {
                noCol = false;
                foreach(string str in NonColumns)
                    if (str == aRow.Table.Columns[i].ColumnName)
                    {
                        noCol = true;
                        break;
                    }
                if (noCol)
                    continue;
                strCol += aRow.Table.Columns[i].ColumnName + ",";
            }
            // Thrown when every column is excluded, before trimming an empty string could fail.
            if (strCol == "")
                throw new Exception("调用GetInsertSql方法出错，NonColumns太多，无法生成SQL！");
            strCol = strCol.Substring(0, strCol.Length - 1) + ")";
            
            for (int i = 0; i < aRow.ItemArray.Length; i++)
            {
                noCol = false;
                foreach(string str in NonColumns)
                    if (str == aRow.Table.Columns[i].ColumnName)
                    {
                        noCol = true;
                        break;
                    }
                if (noCol)
                    continue;
                 strValue += DBObjectToString(aRow[i]) + ",";
            }
            strValue = strValue.Substring(0, strValue.Length - 1) + ")";
            
            strRslt += strCol + " VALUES(" + strValue;
             

            return strRslt;
        }

        /// <summary>
        /// 从DataRow生成指定表的Update SQL
        /// </summary>
        /// <param name="aRow">DataRow</param>
        /// <param name="tableName">表名称</param>
        /// <param name="keyFields">表的关键字段</param>
        /// <example>
        /// Update.Text = CommonDatabase.GetUpdateSql(datarow, "tblTest", "col1", "col2");
        /// </example>
        /// <returns>生成SQL语句字符串</returns>
        public static string GetUpdateSql(DataRow aRow,string tableName, params string[] keyFields)
        {
            // SET assigns every column, keys included, from the row's current values, while WHERE
            // matches keys on their Original version, so a row whose key was edited is still found
            // by its stored key. Rows with no original version, such as newly added ones, make
            // that read throw VersionNotFoundException.
            string strRslt = "UPDATE " + tableName + " SET ";
            
            for (int i=0;i<aRow.Table.Columns.Count;i++)
                if (i != aRow.Table.Columns.Count -1)
                    strRslt += aRow.Table.Columns[i].ColumnName + "=" + DBObjectToString(aRow[i]) + ",";
                else
                    strRslt += aRow.Table.Columns[i].ColumnName + "=" + DBObjectToString(aRow[i]) + " ";

            strRslt += " WHERE ";

            // Key conditions are joined with AND; keys Id and Code give WHERE Id=1 AND Code='a'
            // with the original values.
            for (int i=0; i< keyFields.Length;i++)
                if (i == 0)
                    strRslt += keyFields[i] + "=" + DBObjectToString(aRow[keyFields[i], DataRowVersion.Original])+ " ";
                else
                    strRslt += "AND " + keyFields[i] + "=" + DBObjectToString(aRow[keyFields[i], DataRowVersion.Original]) + " ";
            
            return strRslt;
        }

        /// <summary>
        /// 从DataRowView生成指定表的Delete SQL
        /// </summary>
        /// <param name="aRowView">DataRowView</param>
        /// <param name="tableName">表名称</param>
        /// <param name="keyFields">表的关键字段</param>
        /// <example>
        /// Update.Text = CommonDatabase.GetDeleteSql(myRowView,"tblTest","col1","col2");
        /// </example>
        /// <returns>生成SQL语句字符串</returns>
        public static string GetDeleteSql(DataRowView aRowView, string tableName, params string[] keyFields)
        {
            // Reads each key through the view, which returns the version the view exposes for that
            // row, and joins the conditions with AND.
            string strRslt = "DELETE FROM " + tableName + " WHERE ";
            
            for (int i=0; i< keyFields.Length;i++)
                if (i == 0)
                    strRslt += keyFields[i] + "=" + DBObjectToString(aRowView[keyFields[i]] ) + " ";
                else
                    strRslt += "AND " + keyFields[i] + "=" + DBObjectToString(aRowView[keyFields[i]]) + " ";
            
            return strRslt;
        }

        /// <summary>
        /// 从DataRow生成指定表的Delete SQL
        /// </summary>
        /// <param name="aRow">DataRow</param>
        /// <param name="tableName">表名称</param>
        /// <param name="keyFields">表的关键字段</param>
        /// <example>
        /// Update.Text = CommonDatabase.GetDeleteSql(myRow,"tblTest","col1","col2");
        /// </example>
        /// <returns>生成SQL语句字符串</returns>
        public static string GetDeleteSql(DataRow aRow, string tableName, params string[] keyFields)
        {
            // Reads the default version of each key; on a row already marked Deleted that read
            // throws DeletedRowInaccessibleException, so the statement has to be built before
            // Delete is called on the row.
            string strRslt = "DELETE FROM " + tableName + " WHERE ";
            
            for (int i=0; i< keyFields.Length;i++)
                if (i == 0)
                    strRslt += keyFields[i] + "=" + DBObjectToString(aRow[keyFields[i]] ) + " ";
                else
                    strRslt += "AND " + keyFields[i] + "=" + DBObjectToString(aRow[keyFields[i]]) + " ";
            
            return strRslt;
        }


        public void Rollback()
        {
            // Works only after BeginTrans; before that m_Trans is null and the call throws
            // NullReferenceException.
            m_Trans.Rollback();
        }

        public void Commit()
        {
            // Commits everything run through this instance's commands since BeginTrans; the same
            // null rule as Rollback applies.
            m_Trans.Commit();
        }

        public void BeginTrans()
        {
            // The connection must be open, which the constructor ensures unless it has since
            // closed; SqlConnection allows one local transaction at a time, so a second BeginTrans
            // before Commit or Rollback throws InvalidOperationException.
            m_Trans = m_Conn.BeginTransaction();
        }
	}

}
