/*
 * Executes the configured SQL script through an OLE DB connection and fills a new result table
 * with whatever columns and rows the query returns.
 */
using System;
using System.Data;
using System.Data.OleDb;

namespace Elravik.Import.Imports
{
    internal class OLEDB
    {
        public static void Import(ImportResult importResult)
        {
            // Because this comes before the try, a failure leaves Result pointing at this table
            // rather than at an older one.
            importResult.Result = new DataTable();
            try
            {
                // The connection is disposed, and so closed, also when Open or Fill throws.
                using (OleDbConnection conn = new OleDbConnection(importResult.ScriptInfo.ConnectionString))
                {
                    OleDbCommand sqlCom = new OleDbCommand(importResult.ScriptInfo.SQLScript, conn);
                    conn.Open();
                    OleDbDataAdapter adapter = new OleDbDataAdapter(sqlCom);
                    adapter.Fill(importResult.Result);
                    conn.Close();
                    adapter.Dispose();
                }
            }
            catch (Exception ex)
            {
                // The message alone survives, tagged with the OLEDB prefix.
                throw new Exception("OLEDB: " + ex.Message);
            }
        }
    }
}
