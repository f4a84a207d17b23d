/*
 * Binds Oracle parameters for the shared DefaultProvider command and reads back a stored
 * procedure's integer return value.
 */
using System.Data;
using System.Collections;
using System.Data.OracleClient;

namespace DBUtility.Data
{
    class OracleProvider : DefaultProvider
    {
        public OracleProvider(string ConnString)
        {
            this.Conn = new OracleConnection(ConnString);
        }

        public override IDbDataAdapter GetNullDataAdapter()
        {
            return new OracleDataAdapter();
        }

        protected override void FillTable(IDbDataAdapter da, DataTable mDataTable)
        {
            ((OracleDataAdapter)da).Fill(mDataTable);
        }
        
        protected override int GetReturnValue()
        {
            return (int)(((OracleCommand)Cmd).Parameters["returnValue"].Value);
        }

        protected override void SetParams()
        {
            Cmd.Parameters.Clear();
            // A null CommandParams is treated as empty; parameters follow the Hashtable's
            // enumeration order, which is not insertion order.
            IDictionaryEnumerator e = (CommandParams ?? new Hashtable()).GetEnumerator();
            while (e.MoveNext())
            {
                ((OracleCommand)Cmd).Parameters.Add(e.Key.ToString(), e.Value);
            }
            // Only a stored procedure call has a marker for the return value.
            OracleParameter returnValue = new OracleParameter();
            // This name must match the lookup in GetReturnValue, which RunSql calls after
            // executing a stored procedure.
            returnValue.ParameterName = "returnValue";
            returnValue.Direction = ParameterDirection.ReturnValue;
            // Unlike the ODBC and OLE DB providers, this provider appends the return-value
            // parameter after the inputs instead of inserting it first.
            if (IsStoredProcedure)
            {
                ((OracleCommand)Cmd).Parameters.Add(returnValue);
            }
        }
    }
}
