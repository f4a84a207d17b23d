/*
 * Runs a short demo on the provider and connection string given as arguments, or SQLite on
 * example.db by default. It recreates a table, inserts two names in one transaction and prints
 * them back in order, and OnRunSql echoes each command it runs.
 */
using System;
using System.Collections;
using System.Data;
using DBUtility.Data;

// dotnet run --project example -- [provider] [connection string]
DataProvider provider = args.Length > 0 ? Enum.Parse<DataProvider>(args[0]) : DataProvider.SQLite;
string connString = args.Length > 1 ? args[1] : "Data Source=example.db";
// ODBC takes a positional ?, Oracle :name and the rest @name; the same text serves as both SQL
// marker and parameter key.
string marker = provider == DataProvider.Odbc ? "?" : provider == DataProvider.Oracle ? ":name" : "@name";

ICommonAccess ca = DataFactory.GetInstance(provider, connString);
ca.OnRunSql += delegate(SqlEntity pEntity) { Console.WriteLine("OnRunSql: " + pEntity.Command + " " + pEntity.Params); };
ca.CommandString = "DROP TABLE IF EXISTS example";
ca.RunSql();
ca.CommandString = "CREATE TABLE example (name VARCHAR(20))";
ca.RunSql();

ca.BeginTrans();
ca.CommandString = "INSERT INTO example (name) VALUES (" + marker + ")";
foreach (string name in new string[] { "one", "two" })
{
	ca.CommandParams = new Hashtable { { marker, name } };
	ca.RunSql();
}
ca.CommitTrans();

ca.CommandParams = null;
ca.CommandString = "SELECT name FROM example ORDER BY name";
foreach (DataRow row in ca.GetDataTable().Rows)
{
	Console.WriteLine("row: " + row["name"]);
}
ca.Close();
