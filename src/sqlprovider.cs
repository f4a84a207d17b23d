/*
 * Adapts DefaultProvider to SQL Server, binding each CommandParams entry by name and always adding
 * a return-value parameter.
 */
using System.Data;
using System.Collections;
using System.Data.SqlClient;

namespace DBUtility.Data
{
    class SqlProvider : DefaultProvider
    {
        public SqlProvider(string ConnString)
        {
            Conn = new SqlConnection(ConnString);
        }

        public override IDbDataAdapter GetNullDataAdapter()
        {
            return new SqlDataAdapter();
        }

        protected override void FillTable(IDbDataAdapter da, DataTable mDataTable)
        {
            ((SqlDataAdapter)da).Fill(mDataTable);
        }
        
        protected override int GetReturnValue()
        {
            // Unboxes the value SQL Server set during ExecuteNonQuery; a stored procedure that
            // ends without an explicit RETURN returns zero.
            return (int)(((SqlCommand)Cmd).Parameters["returnValue"].Value);
        }

        protected override void SetParams()
        {
            Cmd.Parameters.Clear();
            // A null CommandParams counts as empty, and the return-value parameter is still added.
            IDictionaryEnumerator e = (CommandParams ?? new Hashtable()).GetEnumerator();
            while (e.MoveNext())
            {
                ((SqlCommand)Cmd).Parameters.AddWithValue(e.Key.ToString(), e.Value);
            }
            // Added for text commands as well as stored procedures; the name must match
            // GetReturnValue's lookup.
            SqlParameter returnValue = new SqlParameter();
            returnValue.ParameterName = "returnValue";
            returnValue.Direction = ParameterDirection.ReturnValue;
            ((SqlCommand)Cmd).Parameters.Add(returnValue);
        }
    }
}
