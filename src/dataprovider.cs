/*
 * Chooses the DataFactory back end; zero or unlisted values yield null.
 */
namespace DBUtility.Data
{
    public enum DataProvider
    {
        Sql = 1,
        OleDb = 2,
        Odbc = 3,
        Oracle = 4,
        SQLite = 5
    }
}
