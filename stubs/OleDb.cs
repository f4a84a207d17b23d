// Stand-in for System.Data.OleDb, whose calls work on Windows only: the members that
// src/oledbprovider.cs calls, running each command on the SQLite file named by Data Source.
using System.Data.Common;
using DBUtility.Data.Stubs;

namespace System.Data.OleDb
{
	public class OleDbConnection : StandInConnection<OleDbCommand>
	{
		public OleDbConnection(string pConnString) : base(pConnString)
		{
		}
	}

	public class OleDbCommand : StandInCommand
	{
	}

	public class OleDbParameter : StandInParameter
	{
	}

	public class OleDbDataAdapter : DbDataAdapter
	{
	}
}
