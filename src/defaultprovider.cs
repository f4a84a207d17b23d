/*
 * Shares one connection and one reusable command among every query method of a provider, so
 * subclasses supply only parameter binding, return-value lookup and adapter creation. Each query
 * path calls FillCommand, which opens the connection on demand and loads CommandString,
 * CommandType and parameters from the settable properties before executing. The command is shared,
 * so properties set for one call stay in force for the next until they are changed. BeginTrans
 * must come before CommitTrans or RollbackTrans, and RunSql reports each successful execution
 * through OnRunSql.
 */
using System.Data;
using System.Collections;

namespace DBUtility.Data
{
	/// <summary>
	/// 访问数据库的基本操作
	/// </summary>
	public abstract class DefaultProvider : ICommonAccess
	{
        protected IDbConnection Conn;
        /// <summary>
        /// Open recreates this each time the connection goes from closed to open, so a command
        /// obtained earlier is not the one used afterwards.
        /// </summary>
        protected IDbCommand Cmd;
		/// <summary>
		/// Null until BeginTrans, so CommitTrans and RollbackTrans need BeginTrans first.
		/// </summary>
		private IDbTransaction Trans;
        private string m_CommandString;
        private Hashtable m_CommandParams;
        private bool m_IsStoredProcedure;

		#region ICommonAccess 成员

		public abstract IDbDataAdapter GetNullDataAdapter();
		protected abstract void SetParams();
		protected abstract int GetReturnValue();
		protected abstract void FillTable(IDbDataAdapter da, DataTable mDataTable);

		public string CommandString
		{
			get { return m_CommandString; }
			set { m_CommandString = value; }
		}

		public Hashtable CommandParams
		{
			get { return m_CommandParams; }
			set { m_CommandParams = value; }
		}
		
		public bool IsStoredProcedure
		{
			get { return m_IsStoredProcedure; }
			set { m_IsStoredProcedure = value; }
		}

		public void BeginTrans()
		{
			Open();
			Trans = Conn.BeginTransaction();
			// Binding the shared command makes every later query method run inside this
			// transaction.
			Cmd.Transaction = Trans;
		}

		public void CommitTrans()
		{
			Trans.Commit();
		}

		public void RollbackTrans()
		{
			Trans.Rollback();
		}

		public void Open()
		{
            // A new command is created only when the connection changes to open; a connection that
            // is already open keeps its current Cmd and settings.
            if (Conn.State != ConnectionState.Open)
			{
				Conn.Open();
				Cmd = Conn.CreateCommand();
			}
		}

		public void Close()
		{
            if (Conn.State == ConnectionState.Open)
			{
				Conn.Close();
			}
		}

		public IDbConnection GetConnection()
		{
			Open();
			return Conn;
		}

		public IDbCommand GetCommand()
		{
			Open();
			return Cmd;
		}

        /// <summary>
        /// 执行SQL语句前的参数填充
        /// </summary>
        private void FillCommand()
        {
            Open();
            Cmd.CommandText = m_CommandString;

            if (m_IsStoredProcedure)
            {
                Cmd.CommandType = CommandType.StoredProcedure;
            }
            else
            {
                Cmd.CommandType = CommandType.Text;
            }

            // Each command starts without the previous call's parameters. Stored procedures always
            // get parameters set, even with no CommandParams, so the return-value parameter is
            // added for RunSql to read.
            Cmd.Parameters.Clear();
            if (m_CommandParams != null || m_IsStoredProcedure)
            {
                SetParams();
            }
        }

		public IDataReader GetDataReader()
		{
			FillCommand();
			return Cmd.ExecuteReader();
		}

        public int RunSql()
        {
            FillCommand();
            int nResult = 0;
            // A stored procedure's result is its return value, read back from the parameter that
            // SetParams added; otherwise the result is the affected-row count.
            if (m_IsStoredProcedure)
            {
                Cmd.ExecuteNonQuery();
                nResult = GetReturnValue();
            }
            else
            {
                nResult = Cmd.ExecuteNonQuery();
            }

            // The event fires only after execution succeeds, because an exception skips it. With a
            // null CommandParams, the logged Params is an empty string.
            SqlEntity sqlEntity = new SqlEntity();
            sqlEntity.Command = this.CommandString;
            sqlEntity.IsStoredProcedure = this.m_IsStoredProcedure;
            sqlEntity.Params = SqlEntity.HashTable2Xml(this.CommandParams);
            
            if (this.OnRunSql != null)
            {
                this.OnRunSql(sqlEntity);
            }

            return nResult;
        }

		public object GetScalar()
		{
			FillCommand();
			return Cmd.ExecuteScalar();
		}

        /// <summary>
        /// 得到一个数据集
        /// </summary>
        /// <param name="mTableName">表名(可以为null)</param>
        /// <returns></returns>
		public DataSet GetDataSet(string mTableName)
		{
			DataSet ds = new DataSet();
			IDbDataAdapter da = GetNullDataAdapter();
			FillCommand();
			da.SelectCommand = Cmd;
			da.Fill(ds);
			// Only the first table is renamed; with null, that table keeps the adapter's default
			// name.
			if (mTableName != null)
			{
				ds.Tables[0].TableName = mTableName;
			}
			return ds;
		}

        /// <summary>
        /// 得到一个数据集
        /// </summary>
        /// <returns></returns>
		public DataSet GetDataSet()
		{
			return GetDataSet(null);
		}

        /// <summary>
        /// 获得数据表
        /// </summary>
        /// <returns></returns>
		public DataTable GetDataTable(string mTableName)
		{
			return GetDataSet(mTableName).Tables[0];
		}

        /// <summary>
        /// 获得数据表
        /// </summary>
        /// <returns></returns>
		public DataTable GetDataTable()
		{
			return GetDataTable(null);
		}

		public void Fill(DataSet mDataSet)
		{
			FillCommand();
			IDbDataAdapter da = GetNullDataAdapter();
			da.SelectCommand = Cmd;
			da.Fill(mDataSet);
		}

		public void Fill(DataTable mDataTable)
		{
			FillCommand();
			IDbDataAdapter da = GetNullDataAdapter();
			da.SelectCommand = Cmd;
            // IDbDataAdapter has no DataTable overload of Fill, so each subclass casts to its
            // concrete adapter.
            FillTable(da, mDataTable);
		}
        
		#endregion

		#region SQL执行事件

		public event OnRunSqlHandler OnRunSql;

		#endregion
    }
}
