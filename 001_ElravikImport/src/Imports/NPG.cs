/*
 * Runs the configured SQL script on PostgreSQL through Npgsql and fills a fresh result table whose
 * columns follow the query's result set.
 */
using Npgsql;
using System;
using System.Data;

namespace Elravik.Import.Imports
{
    internal class NPG
    {
        public static void Import(ImportResult importResult)
        {
            // Assigned before the attempt, so a failed query still leaves this table, possibly
            // empty, in Result.
            importResult.Result = new DataTable();
            try
            {
                // The connection is disposed, and so closed, also when Open or Fill throws.
                using (NpgsqlConnection conn = new NpgsqlConnection(importResult.ScriptInfo.ConnectionString))
                {
                    NpgsqlCommand sqlCom = new NpgsqlCommand(importResult.ScriptInfo.SQLScript, conn);
                    conn.Open();
                    NpgsqlDataAdapter adapter = new NpgsqlDataAdapter(sqlCom);
                    adapter.Fill(importResult.Result);
                    conn.Close();
                    adapter.Dispose();
                }
            }
            catch (Exception ex)
            {
                // The rethrown exception keeps only the prefixed message, not the inner exception.
                throw new Exception("NPG: " + ex.Message);
            }
        }
    }
}
