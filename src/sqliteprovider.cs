/*
 * Adapts DefaultProvider to SQLite: connection, adapter and name-based parameter binding, with no
 * return-value parameter ever added.
 */
using System.Data;
using System.Collections;
using System.Data.SQLite;

namespace DBUtility.Data
{
    class SQLiteProvider : DefaultProvider
    {
        public SQLiteProvider(string ConnString)
        {
            this.Conn = new SQLiteConnection(ConnString);
        }

        /// <summary>
        /// A fresh adapter per call; DefaultProvider sets its SelectCommand to the shared command
        /// before filling.
        /// </summary>
        public override IDbDataAdapter GetNullDataAdapter()
        {
            return new SQLiteDataAdapter();
        }

        protected override void FillTable(IDbDataAdapter da, DataTable mDataTable)
        {
            ((SQLiteDataAdapter)da).Fill(mDataTable);
        }

        protected override int GetReturnValue()
        {
            // Never reached: SQLite has no stored procedures, and SQLiteCommand refuses
            // CommandType.StoredProcedure before anything runs.
            return (int)(((SQLiteCommand)Cmd).Parameters["returnValue"].Value);
        }

        /// <summary>
        /// Keys become parameter names through AddWithValue, which infers each type from its value,
        /// so a key must match the placeholder written in CommandString.
        /// </summary>
        protected override void SetParams()
        {
            Cmd.Parameters.Clear();
            // A null CommandParams is treated as empty.
            IDictionaryEnumerator e = (CommandParams ?? new Hashtable()).GetEnumerator();
            while (e.MoveNext())
            {
                ((SQLiteCommand)Cmd).Parameters.AddWithValue(e.Key.ToString(), e.Value);
            }
        }
    }
}
