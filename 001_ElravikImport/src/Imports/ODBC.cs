/*
 * Sends the configured SQL script through an ODBC connection built from the configured string and
 * loads its result set into a new result table.
 */
using System;
using System.Data;
using System.Data.Odbc;

namespace Elravik.Import.Imports
{
    internal class ODBC
    {
        public static void Import(ImportResult importResult)
        {
            // Set before trying, so if Open or Fill fails, Result still refers to this table and
            // holds whatever Fill loaded.
            importResult.Result = new DataTable();
            try
            {
                // The connection is disposed, and so closed, also when Open or Fill throws.
                using (OdbcConnection conn = new OdbcConnection(importResult.ScriptInfo.ConnectionString))
                {
                    OdbcCommand sqlCom = new OdbcCommand(importResult.ScriptInfo.SQLScript, conn);
                    conn.Open();
                    OdbcDataAdapter adapter = new OdbcDataAdapter(sqlCom);
                    adapter.Fill(importResult.Result);
                    conn.Close();
                    adapter.Dispose();
                }
            }
            catch (Exception ex)
            {
                // Callers see only the message with the ODBC prefix; the original exception is
                // dropped.
                throw new Exception("ODBC: " + ex.Message);
            }
        }
    }
}
