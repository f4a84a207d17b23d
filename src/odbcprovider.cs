using System.Data;
using System.Collections;
using System.Data.Odbc;

namespace DBUtility.Data
{
    public class OdbcProvider : DefaultProvider
    {
        public OdbcProvider(string ConnString)
        {
            Conn = new OdbcConnection(ConnString);
        }

        public override IDbDataAdapter GetNullDataAdapter()
        {
            return new OdbcDataAdapter();
        }

        protected override void FillTable(IDbDataAdapter da, DataTable mDataTable)
        {
            ((OdbcDataAdapter)da).Fill(mDataTable);
        }
        
        protected override int GetReturnValue()
        {
            // Relies on SetParams having added the "returnValue" parameter; the cast fails if the
            // value is DBNull or not an int.
            return (int)(((OdbcCommand)Cmd).Parameters["returnValue"].Value);
        }

        protected override void SetParams()
        {
            Cmd.Parameters.Clear();
            // A null CommandParams is treated as empty so a stored procedure still gets its
            // return-value parameter. CommandParams is bound in key order, as ODBC binds by
            // position and a Hashtable keeps no order.
            IDictionaryEnumerator e = new SortedList(CommandParams ?? new Hashtable()).GetEnumerator();
            while (e.MoveNext())
            {
                ((OdbcCommand)Cmd).Parameters.Add(e.Key.ToString(), e.Value);
            }
            // Only a stored procedure call has a marker for the return value, and it comes first.
            OdbcParameter returnValue = new OdbcParameter();
            returnValue.ParameterName = "returnValue";
            returnValue.Direction = ParameterDirection.ReturnValue;
            returnValue.OdbcType = OdbcType.Int;
            if (IsStoredProcedure)
            {
                ((OdbcCommand)Cmd).Parameters.Insert(0, returnValue);
            }
        }
    }
}
