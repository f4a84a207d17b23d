/*
 * Builds an ICommonAccess for a chosen back end by mapping each DataProvider value to its provider
 * class, which receives the connection string. The parameterless overload reads DataConfig's
 * static fields at each call, so changes to them affect only later calls.
 */
namespace DBUtility.Data
{
    public class DataFactory
    {
        public static ICommonAccess GetInstance(DataProvider pProvider, string pConnString)
        {
            ICommonAccess ca = null;
            // A value outside the five cases matches nothing, so ca stays null and the caller gets
            // null rather than an exception.
            switch (pProvider)
            {
                case DataProvider.Sql:
                    ca = new SqlProvider(pConnString);
                    break;
                case DataProvider.OleDb:
                    ca = new OleDbProvider(pConnString);
                    break;
                case DataProvider.Odbc:
                    ca = new OdbcProvider(pConnString);
                    break;
                case DataProvider.Oracle:
                    ca = new OracleProvider(pConnString);
                    break;
                case DataProvider.SQLite:
                    ca = new SQLiteProvider(pConnString);
                    break;
            }
            return ca;
        }

        public static ICommonAccess GetInstance()
        {
            return GetInstance(DataConfig.DefaultProvider, DataConfig.DefaultConnString);
        }
    }
}
