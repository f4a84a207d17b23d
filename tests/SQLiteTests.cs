/*
 * Tests the SQLite provider and DataFactory on a fresh database file for each test, which the
 * constructor seeds with two item rows. Each test drives the instance through Run or its
 * properties, checking row counts, the OnRunSql event, scalar, reader, DataSet and DataTable
 * reads, Fill, transactions and the connection's state.
 */
using System;
using System.Collections;
using System.Data;
using System.IO;
using DBUtility.Data;
using Xunit;

// DataConfig is process-wide, so no two tests run at once.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace DBUtility.Tests
{
	public class SQLiteTests
	{
		/// <summary>
		/// xUnit builds a new class instance for each test, so each test gets its own provider and
		/// file.
		/// </summary>
		private readonly ICommonAccess m_Access;

		public SQLiteTests()
		{
			m_Access = DataFactory.GetInstance(DataProvider.SQLite, NewFile());
			Run("CREATE TABLE item (id INT, name TEXT)", null);
			Run("INSERT INTO item VALUES (1, 'one'), (2, 'two')", null);
		}

		internal static string NewFile()
		{
			// Uses a GUID file name in the temp folder and returns a whole connection string that
			// callers may append keys to.
			return "Data Source=" + Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".db");
		}

		private int Run(string pCommand, Hashtable pParams)
		{
			// Both properties are set on every call, so a null pParams clears any earlier
			// parameters.
			m_Access.CommandString = pCommand;
			m_Access.CommandParams = pParams;
			return m_Access.RunSql();
		}

		[Fact]
		public void GetInstanceGivesEachProviderAndNullOutsideThem()
		{
			Assert.Equal("SqlProvider", DataFactory.GetInstance(DataProvider.Sql, "Data Source=x").GetType().Name);
			Assert.Equal("OleDbProvider", DataFactory.GetInstance(DataProvider.OleDb, "Data Source=x").GetType().Name);
			Assert.Equal("OdbcProvider", DataFactory.GetInstance(DataProvider.Odbc, "DSN=x").GetType().Name);
			Assert.Equal("OracleProvider", DataFactory.GetInstance(DataProvider.Oracle, "Data Source=x").GetType().Name);
			Assert.Equal("SQLiteProvider", m_Access.GetType().Name);
			// Zero names no provider the factory handles, and the factory returns null for it.
			Assert.Null(DataFactory.GetInstance(0, "Data Source=x"));
		}

		[Fact]
		public void DefaultInstanceReadsDataConfigAtCallTime()
		{
			DataConfig.DefaultProvider = DataProvider.SQLite;
			DataConfig.DefaultConnString = NewFile();
			ICommonAccess ca = DataFactory.GetInstance();
			DataConfig.DefaultProvider = DataProvider.Sql;
			ca.CommandString = "SELECT 7";
			// The instance was made while SQLite was the default and keeps that provider; SQLite
			// gives SELECT 7 as Int64, hence 7L.
			Assert.Equal(7L, ca.GetScalar());
			Assert.Equal("SqlProvider", DataFactory.GetInstance().GetType().Name);
		}

		[Fact]
		public void RunSqlGivesAffectedRowsAndTellsOnRunSql()
		{
			SqlEntity heard = null;
			m_Access.OnRunSql += delegate(SqlEntity pEntity) { heard = pEntity; };
			Assert.Equal(1, Run("INSERT INTO item VALUES (@id, @name)", new Hashtable { { "@id", 3 }, { "@name", null } }));
			Assert.Equal("INSERT INTO item VALUES (@id, @name)", heard.Command);
			Assert.False(heard.IsStoredProcedure);
			// A null parameter value is logged with an empty value attribute.
			Assert.Contains("<add key=\"@name\" value=\"\" />", heard.Params);
			Assert.Contains("<add key=\"@id\" value=\"3\" />", heard.Params);
			// Rows 1, 2 and the 3 just inserted all match, so the count is 3.
			Assert.Equal(3, Run("UPDATE item SET name = 'x'", null));
			Assert.Equal(string.Empty, heard.Params);
			// RunSql with no parameters leaves the command with none, not the earlier two.
			Assert.Empty(m_Access.GetCommand().Parameters);
		}

		[Fact]
		public void FailedCommandTellsNothing()
		{
			bool heard = false;
			m_Access.OnRunSql += delegate(SqlEntity pEntity) { heard = true; };
			Assert.ThrowsAny<Exception>(() => Run("INSERT INTO nothing VALUES (1)", null));
			// OnRunSql is raised only after a command succeeds.
			Assert.False(heard);
		}

		[Fact]
		public void StoredProcedureIsRefused()
		{
			m_Access.IsStoredProcedure = true;
			Assert.ThrowsAny<Exception>(() => Run("item", null));
		}

		[Fact]
		public void GetScalarAndGetDataReaderRead()
		{
			m_Access.CommandString = "SELECT name FROM item WHERE id = @id";
			m_Access.CommandParams = new Hashtable { { "@id", 2 } };
			Assert.Equal("two", m_Access.GetScalar());
			m_Access.CommandString = "SELECT name FROM item ORDER BY id";
			m_Access.CommandParams = null;
			using (IDataReader reader = m_Access.GetDataReader())
			{
				Assert.True(reader.Read());
				Assert.Equal("one", reader.GetString(0));
			}
		}

		[Fact]
		public void GetDataSetNamesOnlyTheFirstTable()
		{
			m_Access.CommandString = "SELECT * FROM item ORDER BY id";
			DataSet ds = m_Access.GetDataSet("items");
			Assert.Equal("items", ds.Tables[0].TableName);
			Assert.Equal(2, ds.Tables[0].Rows.Count);
			// With no name given, the first table keeps the default name Table.
			Assert.Equal("Table", m_Access.GetDataSet().Tables[0].TableName);
			Assert.Equal("two", m_Access.GetDataTable("items").Rows[1]["name"]);
			Assert.Equal("Table", m_Access.GetDataTable().TableName);
			m_Access.CommandString = "CREATE TABLE empty (id INT)";
			// CREATE TABLE yields no result set, and GetDataTable throws rather than returning an
			// empty table.
			Assert.ThrowsAny<Exception>(() => m_Access.GetDataTable());
		}

		[Fact]
		public void FillAddsToTheCallersSetAndTable()
		{
			m_Access.CommandString = "SELECT * FROM item";
			DataSet ds = new DataSet();
			m_Access.Fill(ds);
			Assert.Equal(2, ds.Tables[0].Rows.Count);
			DataTable dt = new DataTable("mine");
			m_Access.Fill(dt);
			m_Access.Fill(dt);
			// Fill adds rows without clearing the table, so two fills of two rows give four.
			Assert.Equal(4, dt.Rows.Count);
		}

		[Fact]
		public void CommitKeepsAndRollbackLeavesNothing()
		{
			m_Access.BeginTrans();
			Run("INSERT INTO item VALUES (3, 'three')", null);
			m_Access.CommitTrans();
			m_Access.BeginTrans();
			Run("DELETE FROM item", null);
			m_Access.RollbackTrans();
			// An update count of 3 shows that the committed insert was kept and the rolled-back
			// delete was undone.
			Assert.Equal(3, Run("UPDATE item SET name = name", null));
		}

		[Fact]
		public void OpenAndCloseTheInstancesConnection()
		{
			IDbConnection conn = m_Access.GetConnection();
			Assert.Equal(ConnectionState.Open, conn.State);
			// The command shares the connection object that GetConnection returns.
			Assert.Same(conn, m_Access.GetCommand().Connection);
			m_Access.Close();
			Assert.Equal(ConnectionState.Closed, conn.State);
			m_Access.Open();
			Assert.Equal(ConnectionState.Open, conn.State);
		}
	}
}
