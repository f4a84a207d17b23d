/*
 * Process-wide provider and connection string that the parameterless DataFactory.GetInstance reads
 * on every call.
 */
namespace DBUtility.Data
{
	public class DataConfig
	{
		public DataConfig()
		{
		}

		public static DataProvider DefaultProvider = DataProvider.Sql;
		public static string DefaultConnString = "Data Source=127.0.0.1\\SQLEXPRESS;Initial Catalog=TraineeSystem;Integrated Security=SSPI";
	}
}
