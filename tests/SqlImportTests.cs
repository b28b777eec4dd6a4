/*
 * Runs SQL-type imports end to end against a PostgreSQL table and through the Test import window.
 * SqlTable is a class fixture: xUnit creates it once before this class's tests, filling
 * ledger_test with two rows in last month's period and one in 190001, and disposes it afterwards
 * to drop the table. Script builds an import script whose SQL selects account and amount ordered
 * by account, filtering on 190001 by default so only the 3000 row comes back. RunSql executes that
 * script and hands back the ImportResult the tests inspect. The NPG and ODBC tests read real rows,
 * while the MSSQL and OLEDB cases expect a reported connection error.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Windows.Forms;
using DalteRia;
using Elravik.Import;
using Npgsql;
using Xunit;
using static Elravik.Tests.Engine;

namespace Elravik.Tests
{
    /// <summary>
    /// A table on the PostgreSQL that .ci/run starts; $ELRAVIK_TEST_PG overrides the connection.
    /// </summary>
    public class SqlTable : IDisposable
    {
        /// <summary>
        /// Without the environment variable, the local CI database is used.
        /// </summary>
        public static readonly string Connection = Environment.GetEnvironmentVariable("ELRAVIK_TEST_PG")
            ?? "Host=127.0.0.1;Port=5432;Username=elravik;Password=elravik;Database=elravik";
        /// <summary>
        /// Last month as yyyyMM; a run in January rolls back to December of the year before. The
        /// first two rows use it, and the third uses the fixed 190001 so the two filters never
        /// overlap.
        /// </summary>
        public static readonly string Period = DateTime.Today.AddMonths(-1).ToString("yyyyMM");

        public SqlTable()
        {
            // Dropping first lets a table left behind by an aborted run be replaced instead of
            // failing CREATE.
            Execute("DROP TABLE IF EXISTS ledger_test; CREATE TABLE ledger_test (account text, entity text, period text, amount numeric)");
            foreach (var row in new[] { ("1000", "E1", Period, 10.5m), ("2000", "E2", Period, 7m), ("3000", "E1", "190001", 1m) })
                Execute("INSERT INTO ledger_test VALUES (@account, @entity, @period, @amount)",
                    ("account", row.Item1), ("entity", row.Item2), ("period", row.Item3), ("amount", row.Item4));
        }

        /// <summary>
        /// Every statement opens and disposes its own connection; each tuple is bound by name to
        /// the matching @ placeholder, with Npgsql choosing the database type from the value, so a
        /// decimal goes in as numeric.
        /// </summary>
        static void Execute(string sql, params (string Name, object Value)[] parameters)
        {
            using (var connection = new NpgsqlConnection(Connection))
            using (var command = new NpgsqlCommand(sql, connection))
            {
                connection.Open();
                foreach (var (name, value) in parameters)
                    command.Parameters.AddWithValue(name, value);
                command.ExecuteNonQuery();
            }
        }

        public void Dispose() => Execute("DROP TABLE IF EXISTS ledger_test");
    }

    /// <summary>
    /// Tests sharing the Desktop collection run one after another rather than in parallel.
    /// </summary>
    [Collection("Desktop")]
    public class SqlImportTests : IClassFixture<SqlTable>
    {
        /// <summary>
        /// ORDER BY account gives a fixed row order, so results can be compared as arrays.
        /// </summary>
        static string Script(string type, string connection, string where = "period = '190001'") =>
            "Name: Sql\nType: " + type + "\nImportVersion: 1.0\nConnectionString: " + connection +
            "\n#ScriptStart\nSELECT account, amount FROM ledger_test WHERE " + where + " ORDER BY account\n#ScriptEnd\n";

        static ImportResult RunSql(string script)
        {
            var result = new ImportResult();
            new Import.Import().ExecuteImport(result, script, "", "", true);
            return result;
        }

        /// <summary>
        /// Builds an ODBC connection string from the parts of the Npgsql one; the doubled braces
        /// produce the literal {PostgreSQL Unicode} driver name.
        /// </summary>
        static string Odbc()
        {
            var pg = new NpgsqlConnectionStringBuilder(SqlTable.Connection);
            return $"Driver={{PostgreSQL Unicode}};Server={pg.Host};Port={pg.Port};Database={pg.Database};Uid={pg.Username};Pwd={pg.Password};";
        }

        [Fact]
        public void NpgReturnsTheSelectedRows()
        {
            // Filtering on last month returns 1000 and 2000; 7m was stored with no decimals, so it
            // reads back as 7.
            var result = RunSql(Script("NPG", SqlTable.Connection, "period = '" + SqlTable.Period + "'"));

            Assert.Equal(ImportResult.Status.Done, result.StatusValue);
            Assert.Equal(new[] { "account", "amount" }, Columns(result));
            Assert.Equal(new[] { "1000|10.5", "2000|7" }, Rows(result));
        }

        [Fact]
        public void NpgWrongPasswordIsAnError()
        {
            // Only the password changes, so the failure is at login and must come back as a result
            // whose message starts with the type prefix.
            var wrong = new NpgsqlConnectionStringBuilder(SqlTable.Connection) { Password = "wrong" }.ConnectionString;
            var result = RunSql(Script("NPG", wrong));

            Assert.Equal(ImportResult.Status.Error, result.StatusValue);
            Assert.StartsWith("NPG: ", result.GeneralException.ExceptionMessage);
        }

        [Fact]
        public void NpgFailedQueryReleasesItsConnection()
        {
            // One pooled connection: a query that fails must give it back for the next import.
            var single = new NpgsqlConnectionStringBuilder(SqlTable.Connection) { MaxPoolSize = 1, Timeout = 3, ApplicationName = "elravik-pool-test" }.ConnectionString;

            // With a pool of one and a three-second timeout, a connection kept by this failed
            // query would make the next run wait and fail, so the following row assert would not
            // pass; the distinct ApplicationName gives this connection string its own pool.
            Assert.StartsWith("NPG: ", RunSql(Script("NPG", single, "no_such_column = 1")).GeneralException.ExceptionMessage);
            Assert.Equal(new[] { "3000|1" }, Rows(RunSql(Script("NPG", single))));
        }

        [Fact]
        public void OdbcReadsThroughThePostgreSqlDriver()
        {
            var result = RunSql(Script("ODBC", Odbc()));

            Assert.Equal(ImportResult.Status.Done, result.StatusValue);
            Assert.Equal(new[] { "3000|1" }, Rows(result));
        }

        /// <summary>
        /// Port 1 on the local machine, where the test expects no server, with short timeouts so
        /// the provider fails quickly.
        /// </summary>
        [Theory]
        [InlineData("MSSQL", "Server=127.0.0.1,1;Database=x;User Id=x;Password=x;Connect Timeout=1")]
        [InlineData("OLEDB", "Provider=SQLOLEDB;Data Source=127.0.0.1,1;Initial Catalog=x")]
        public void MssqlAndOledbReachTheirProviderAndReportItsError(string type, string connection)
        {
            var result = RunSql(Script(type, connection));

            Assert.Equal(ImportResult.Status.Error, result.StatusValue);
            Assert.Equal("Importing error", result.GeneralException.Info);
            Assert.StartsWith(type + ": ", result.GeneralException.ExceptionMessage);
        }

        [Fact]
        public void TestImportWindowKeepsNoRowsOfAnEarlierRunAfterAFailedOne()
        {
            // The first run succeeds, which must enable Send to API.
            var import = Desktop.NewImport("Sql", "NPG", Script("NPG", SqlTable.Connection));
            using (var window = new TestImport(import))
            {
                window.Show();
                var send = Desktop.Get<ToolStripButton>(window, "toolStripButtonSendToAPI");
                Desktop.Call(window, "toolStripButtonImport_Click", null, EventArgs.Empty);
                Assert.True(send.Enabled);

                import.Script = import.Script.Replace("#ScriptEnd", "");
                // Removing #ScriptEnd makes the second run fail; exactly one message is expected,
                // Send must be disabled again and the grid must be empty, so rows from the first
                // run cannot be sent.
                Assert.Single(Desktop.Modal(() => Desktop.Call(window, "toolStripButtonImport_Click", null, EventArgs.Empty)));
                Assert.False(send.Enabled);
                Assert.Empty(((DataTable)Desktop.Get<DataGridView>(window, "dataGridViewResult").DataSource).Rows);
            }
        }

        [Fact]
        public void TestImportWindowSubstitutesPeriodAndEntity()
        {
            // @Period and @Entity are filled in by the window from its combo boxes; entities are
            // added E2 then E1, so index 1 picks E1.
            var import = Desktop.NewImport("Sql", "NPG", Script("NPG", SqlTable.Connection, "period = @Period AND entity = @Entity"));
            import.Settings.Entities.Add("E2");
            import.Settings.Entities.Add("E1");

            DataTable table = TestImportWindowTests.RunTestImport(import, window =>
            {
                // The test expects index 1 to be last month, matching SqlTable.Period, which
                // together with E1 leaves only the 1000 row.
                Desktop.Get<ToolStripComboBox>(window, "toolStripComboBoxPeriod").SelectedIndex = 1;
                Desktop.Get<ToolStripComboBox>(window, "toolStripComboBoxEntities").SelectedIndex = 1;
            });

            Assert.Equal(new[] { "1000|10.5" }, table.Rows.Cast<DataRow>().Select(r => r["account"] + "|" + r["amount"]));
        }
    }
}
