// Stand-in: the part that the OracleClient and OleDb stand-ins share. No Oracle server or OLE DB
// provider can be had here, so each command runs on a SQLite file through Microsoft.Data.Sqlite.
using System.Data;
using System.Data.Common;
using Microsoft.Data.Sqlite;

namespace DBUtility.Data.Stubs
{
	public class StandInConnection<TCommand> : SqliteConnection where TCommand : SqliteCommand, new()
	{
		/// <summary>
		/// Keeps only the connection string's Data Source: the SQLite file.
		/// </summary>
		public StandInConnection(string pConnString)
			: base("Data Source=" + new DbConnectionStringBuilder { ConnectionString = pConnString }["Data Source"])
		{
		}

		public override SqliteCommand CreateCommand()
		{
			return new TCommand { Connection = this, Transaction = Transaction };
		}
	}

	public class StandInCommand : SqliteCommand
	{
		/// <summary>
		/// Forgets a committed or rolled back transaction, as a real client does.
		/// </summary>
		public override SqliteTransaction Transaction
		{
			get { return base.Transaction?.Connection == null ? null : base.Transaction; }
			set { base.Transaction = value; }
		}
	}

	public class StandInParameter : SqliteParameter
	{
		private ParameterDirection m_Direction = ParameterDirection.Input;

		/// <summary>
		/// Takes any direction; SQLite binds only the parameters that the command names.
		/// </summary>
		public override ParameterDirection Direction
		{
			get { return m_Direction; }
			set { m_Direction = value; }
		}
	}
}

namespace DBUtility.Data
{
	public static class StandInParameterCollectionExtensions
	{
		/// <summary>
		/// The Parameters.Add(name, value) that the Oracle and OLE DB providers call, in their own
		/// namespace so that both find it.
		/// </summary>
		public static SqliteParameter Add(this SqliteParameterCollection pParams, string pName, object pValue)
		{
			return pParams.AddWithValue(pName, pValue);
		}
	}
}
