/*
 * Runs one shared round trip (create, parameterised insert, three kinds of read and a rolled-back
 * delete) against the Oracle, OLE DB, ODBC and SQL Server providers, plus stored-procedure and
 * parameter-order checks. Oracle and OLE DB get fresh SQLite files from SQLiteTests.NewFile, while
 * ODBC and SQL Server read connection strings from DBUTILITY_ODBC and DBUTILITY_SQL.
 */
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
			// Eight hex characters of a new GUID give each run its own table, so a database kept
			// between runs never already holds it.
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
			// The DELETE reported 1 row, so after the rollback the count read back must still be
			// 1.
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

		private static ICommonAccess Odbc()
		{
			return DataFactory.GetInstance(DataProvider.Odbc, Environment.GetEnvironmentVariable("DBUTILITY_ODBC"));
		}

		[Fact]
		public void OdbcRoundTrip()
		{
			RoundTrip(Odbc(), "?");
		}

		[Fact]
		public void OdbcBindsParametersInKeyOrder()
		{
			ICommonAccess ca = Odbc();
			ca.CommandString = "SELECT CAST(? AS VARCHAR(9)) || CAST(? AS VARCHAR(9))";
			// A Hashtable does not enumerate in key order, so "ab" comes back only if the provider
			// binds the positional markers by ascending key.
			ca.CommandParams = new Hashtable { { 1, "a" }, { 2, "b" } };
			Assert.Equal("ab", ca.GetScalar());
		}

		[Fact]
		public void OdbcStoredProcedureGivesItsReturnValue()
		{
			// The function inserts 5 and returns 5 * 10, so RunSql must give 50.
			StoredProcedure(Odbc(), "CREATE FUNCTION add_item(p_id INT) RETURNS INT AS $$ INSERT INTO sp_item VALUES (p_id); SELECT p_id * 10 $$ LANGUAGE sql", "{? = call add_item(?)}", 50);
		}

		[Fact]
		public void SqlIsTheDefaultBackEnd()
		{
			string connString = DataConfig.DefaultConnString;
			// GetInstance() reads DataConfig when it is called, so the old string can be put back
			// at once; the test name expects Sql as the default provider.
			DataConfig.DefaultConnString = Environment.GetEnvironmentVariable("DBUTILITY_SQL");
			ICommonAccess ca = DataFactory.GetInstance();
			DataConfig.DefaultConnString = connString;
			RoundTrip(ca, "@name");
		}

		[Fact]
		public void SqlStoredProcedureGivesItsReturnValue()
		{
			// The procedure inserts into the new, empty sp_item and returns its COUNT(*), so the
			// expected return value is 1.
			StoredProcedure(DataFactory.GetInstance(DataProvider.Sql, Environment.GetEnvironmentVariable("DBUTILITY_SQL")), "CREATE PROCEDURE add_item @id INT AS INSERT INTO sp_item VALUES (@id); RETURN (SELECT COUNT(*) FROM sp_item)", "add_item", 1);
		}

		/// <summary>
		/// Creates a procedure that writes its parameter to a new table, calls it, and reads the row.
		/// </summary>
		private static void StoredProcedure(ICommonAccess pAccess, string pCreate, string pCall, int pReturn)
		{
			pAccess.CommandString = "CREATE TABLE sp_item (id INT)";
			pAccess.RunSql();
			pAccess.CommandString = pCreate;
			pAccess.RunSql();
			pAccess.IsStoredProcedure = true;
			pAccess.CommandString = pCall;
			pAccess.CommandParams = new Hashtable { { "@id", 5 } };
			// With IsStoredProcedure set, RunSql gives the procedure's return value, not a row
			// count.
			Assert.Equal(pReturn, pAccess.RunSql());
			pAccess.IsStoredProcedure = false;
			pAccess.CommandParams = null;
			pAccess.CommandString = "SELECT id FROM sp_item";
			// The values are compared as objects, so the back end must hand back an Int32 5.
			Assert.Equal(5, pAccess.GetScalar());
		}
	}
}
