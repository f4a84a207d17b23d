using System;
using System.Collections;
using System.Data;
using DBUtility.Data;
using Xunit;

namespace DBUtility.Tests
{
	public class BackEndTests
	{
		/// <summary>
		/// Create, insert with a parameter, read it three ways, and roll back a change.
		/// </summary>
		private static void RoundTrip(ICommonAccess pAccess, string pMarker)
		{
			string table = "rt" + Guid.NewGuid().ToString("N").Substring(0, 8);
			pAccess.CommandString = "CREATE TABLE " + table + " (id INT, name VARCHAR(20))";
			pAccess.RunSql();
			pAccess.CommandString = "INSERT INTO " + table + " (id, name) VALUES (1, " + pMarker + ")";
			pAccess.CommandParams = new Hashtable { { pMarker, "one" } };
			Assert.Equal(1, pAccess.RunSql());
			pAccess.CommandParams = null;
			pAccess.CommandString = "SELECT name FROM " + table + " WHERE id = 1";
			Assert.Equal("one", pAccess.GetScalar());
			Assert.Equal("one", pAccess.GetDataTable(table).Rows[0]["name"]);
			DataTable dt = new DataTable();
			pAccess.Fill(dt);
			Assert.Single(dt.Rows);
			pAccess.BeginTrans();
			pAccess.CommandString = "DELETE FROM " + table;
			Assert.Equal(1, pAccess.RunSql());
			pAccess.RollbackTrans();
			pAccess.CommandString = "SELECT COUNT(*) FROM " + table;
			Assert.Equal(1, Convert.ToInt32(pAccess.GetScalar()));
			pAccess.Close();
		}

		[Fact]
		public void OracleRoundTrip()
		{
			RoundTrip(DataFactory.GetInstance(DataProvider.Oracle, SQLiteTests.NewFile() + ";User Id=scott;Password=tiger"), ":name");
		}

		[Fact]
		public void OleDbRoundTrip()
		{
			RoundTrip(DataFactory.GetInstance(DataProvider.OleDb, "Provider=Microsoft.ACE.OLEDB.12.0;" + SQLiteTests.NewFile()), "@name");
		}
	}
}
