using Npgsql;
using System;
using System.Data;

namespace Elravik.Import.Imports
{
    /// <summary>
    /// Fills Result from a PostgreSQL query through Npgsql. Failures are rethrown with an "NPG: "
    /// prefix.
    /// </summary>
    internal class NPG
    {
        public static void Import(ImportResult importResult)
        {
            importResult.Result = new DataTable();
            try
            {
                NpgsqlConnection conn = new NpgsqlConnection(importResult.ScriptInfo.ConnectionString);
                NpgsqlCommand sqlCom = new NpgsqlCommand(importResult.ScriptInfo.SQLScript, conn);
                conn.Open();
                NpgsqlDataAdapter adapter = new NpgsqlDataAdapter(sqlCom);
                adapter.Fill(importResult.Result);
                // If Open or Fill throws, these cleanup calls are skipped.
                conn.Close();
                adapter.Dispose();
            }
            catch (Exception ex)
            {
                throw new Exception("NPG: " + ex.Message);
            }
        }
    }
}
