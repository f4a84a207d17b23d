// Stand-in for System.Data.OracleClient, which no registry serves: the members that
// src/oracleprovider.cs calls, running each command on the SQLite file named by Data Source.
using System.Data.Common;
using DBUtility.Data.Stubs;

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
}
