/*
 * Declares the provider-neutral database API: callers set CommandString, CommandParams and
 * IsStoredProcedure, then call one execute or fill method, optionally between BeginTrans and
 * CommitTrans or RollbackTrans.
 */
using System.Collections;
using System.Data;

namespace DBUtility.Data
{
    /// <summary>
    /// Receives the SqlEntity that describes a command RunSql has just executed.
    /// </summary>
    public delegate void OnRunSqlHandler(SqlEntity sqlEntity);

	public interface ICommonAccess
	{
		string CommandString
		{
			get;
			set;
		}

		Hashtable CommandParams
		{
			get;
			set;
		}

		bool IsStoredProcedure
		{
			get;
			set;
		}

        void BeginTrans();
        void CommitTrans();
        void RollbackTrans();
        void Open();
        void Close();
        IDbConnection GetConnection();
        IDbCommand GetCommand();
        IDbDataAdapter GetNullDataAdapter();
        IDataReader GetDataReader();
        int RunSql();
        object GetScalar();
        DataSet GetDataSet(string mTableName);
        DataSet GetDataSet();
		DataTable GetDataTable(string mTableName);
        DataTable GetDataTable();
        void Fill(DataSet mDataSet);
        void Fill(DataTable mDataTable);

        event OnRunSqlHandler OnRunSql;
    }
}
