/*
 * Runs the configured SQL script on SQL Server with the configured connection string and fills a
 * new result table from the query's result set.
 */
using Microsoft.Data.SqlClient;
using System;
using System.Data;

namespace Elravik.Import.Imports
{
    internal class MSSQL
    {
        public static void Import(ImportResult importResult)
        {
            // Result is assigned before the attempt, so after a failure it still holds this table
            // with whatever Fill loaded.
            importResult.Result = new DataTable();
            try
            {
                // The connection is disposed, and so closed, also when Open or Fill throws.
                using (SqlConnection conn = new SqlConnection(importResult.ScriptInfo.ConnectionString))
                {
                    SqlCommand sqlCom = new SqlCommand(importResult.ScriptInfo.SQLScript, conn);
                    conn.Open();
                    SqlDataAdapter adapter = new SqlDataAdapter(sqlCom);
                    adapter.Fill(importResult.Result);
                    conn.Close();
                    adapter.Dispose();
                }
            }
            catch (Exception ex)
            {
                // Only the message carries over, prefixed with the source; the original exception
                // type and stack are not kept.
                throw new Exception("MSSQL: " + ex.Message);
            }
        }
    }
}
