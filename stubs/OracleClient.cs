// Stand-in for System.Data.OracleClient, which no registry serves: the members that
// src/oracleprovider.cs calls, running each command on the SQLite file named by Data Source.
using System.Data.Common;
using DBUtility.Data.Stubs;
using Microsoft.Data.Sqlite;

namespace System.Data.OracleClient
{
	public class OracleConnection : StandInConnection<OracleCommand>
	{
		public OracleConnection(string pConnString) : base(pConnString)
		{
		}
	}

	public class OracleCommand : StandInCommand
	{
	}

	public class OracleParameter : StandInParameter
	{
	}

	public class OracleDataAdapter : DbDataAdapter
	{
	}

	public static class OracleParameterCollectionExtensions
	{
		public static SqliteParameter Add(this SqliteParameterCollection pParams, string pName, object pValue)
		{
			return pParams.AddWithValue(pName, pValue);
		}
	}
}
