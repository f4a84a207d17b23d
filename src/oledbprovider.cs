using System.Data;
using System.Collections;
using System.Data.OleDb;

namespace DBUtility.Data
{
    class OleDbProvider : DefaultProvider
    {
        public OleDbProvider(string ConnString)
        {
            this.Conn = new OleDbConnection(ConnString);
        }
        
        public override IDbDataAdapter GetNullDataAdapter()
        {
            return new OleDbDataAdapter();
        }

        protected override void FillTable(IDbDataAdapter da, DataTable mDataTable)
        {
            ((OleDbDataAdapter)da).Fill(mDataTable);
        }
        
        protected override int GetReturnValue()
        {
            // Relies on SetParams having added the "returnValue" parameter; the cast fails if the
            // value is DBNull or not an int.
            return (int)(((OleDbCommand)Cmd).Parameters["returnValue"].Value);
        }

        protected override void SetParams()
        {
            Cmd.Parameters.Clear();
            // A null CommandParams is treated as empty so a stored procedure still gets its
            // return-value parameter. CommandParams is bound in key order, as OLE DB binds by
            // position and a Hashtable keeps no order.
            IDictionaryEnumerator e = new SortedList(CommandParams ?? new Hashtable()).GetEnumerator();
            while (e.MoveNext())
            {
                ((OleDbCommand)Cmd).Parameters.Add(e.Key.ToString(), e.Value);
            }
            // Only a stored procedure call has a marker for the return value, and it comes first.
            OleDbParameter returnValue = new OleDbParameter();
            returnValue.ParameterName = "returnValue";
            returnValue.Direction = ParameterDirection.ReturnValue;
            if (IsStoredProcedure)
            {
                ((OleDbCommand)Cmd).Parameters.Insert(0, returnValue);
            }
        }
    }
}
