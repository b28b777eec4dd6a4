using System;
using System.Data;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using DalteRia;
using Elravik.Import;
using Newtonsoft.Json.Linq;
using WebApi;
using Xunit;
using static Elravik.Tests.Engine;

namespace Elravik.Tests
{
    /// <summary>The web API stand-in on a free loopback port, with the engine's hosts pointed at it.</summary>
    public sealed class WebApiFixture : IDisposable
    {
        public WebApiServer Server { get; }

        public WebApiFixture()
        {
            // Binding port 0 lets the system pick a free loopback port. The probe is stopped again
            // so the server can listen on that port.
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            Server = new WebApiServer(JObject.Parse(File.ReadAllText(Path.Combine("data", "example-data.json"))), port);
            // Environment variables are process-wide, so every engine in this test process reaches
            // this one server, and they stay set after Dispose.
            foreach (string name in new[] { "ELRAVIK_LUNDATECH_URL", "ELRAVIK_VHF_ERP_URL", "ELRAVIK_VHF_APIM_URL" })
                Environment.SetEnvironmentVariable(name, Server.BaseAddress);
        }

        public void Dispose() => Server.Dispose();
    }

    public class ApiImportTests : IClassFixture<WebApiFixture>
    {
        /// <summary>
        /// The API key must equal the data file's vhfApiKey, or the server answers 401.
        /// </summary>
        const string Vhf = Head + "Type: VHFAPI\nCompanyId: C1\nAPIKey: vhf-test-key\n";
        const string Transactions = Vhf + "EndPoint: general-ledger-transactions\nAccounts: 1000,2000,3000\nColumns: Account,TransactionDate,Amount\n[1] [Account]\n[2] [Date]\n[3] [Amount]\n";
        readonly WebApiServer _server;

        public ApiImportTests(WebApiFixture fixture) => _server = fixture.Server;

        static ImportResult RunApi(string script)
        {
            var result = new ImportResult();
            // No file name or content is passed, so the rows come from the web API.
            new Import.Import().ExecuteImport(result, script, "", "", true);
            // The general exception's message is the failure text, so a failed import shows its
            // own error.
            Assert.True(result.StatusValue == ImportResult.Status.Done, result.GeneralException?.ExceptionMessage);
            return result;
        }

        [Fact]
        public void VhfBalancesForAPeriod()
        {
            var result = RunApi(Vhf + "EndPoint: a46aagvhfkontos-summarised\nPeriod: 202611\n[1] [Account]\n[2] [Client]\n[3] [Text]\n[4] [Period]\n[5] [Amount]\n");

            Assert.Equal(new[] { "1000|C1|Cash|202611|100.50", "2000|C1|Bank|202611|-40" }, Rows(result));
        }

        [Fact]
        public void VhfTransactionsForAPeriod()
        {
            var result = RunApi(Transactions + "Period: 202611\n");

            Assert.Equal(new[] { "1000|2026-11-10|30.00", "3000|2026-11-19|40.00", "2000|2026-11-25|50.00" }, Rows(result));
        }

        [Fact]
        public void VhfTransactionsForADateRangeComeFromEveryWindow()
        {
            var result = RunApi(Transactions + "DateFrom: 2026-10-01\nDateTo: 2026-11-20\n");

            Assert.Equal(new[] { "1000|2026-10-05|10.00", "2000|2026-10-20|-20.00", "1000|2026-11-10|30.00", "3000|2026-11-19|40.00" }, Rows(result));
            Assert.Equal(new DateTime(2026, 11, 18), result.APIProcessingInfo.RequestDateFrom);
        }

        [Fact]
        public void VhfWrongApiKeyIsAnError()
        {
            // Each case (a period, a date range and the balances) must surface the server's 401 in
            // the general exception.
            foreach (string endPoint in new[] { "EndPoint: general-ledger-transactions\nPeriod: 202611\n", "EndPoint: general-ledger-transactions\nDateFrom: 2026-10-01\nDateTo: 2026-11-20\n", "EndPoint: a46aagvhfkontos-summarised\nPeriod: 202611\n" })
            {
                var result = new ImportResult();
                new Import.Import().ExecuteImport(result, Transactions.Replace("vhf-test-key", "wrong") + endPoint, "", "", true);

                Assert.Equal(ImportResult.Status.Error, result.StatusValue);
                Assert.Contains("401", result.GeneralException.ExceptionMessage);
            }
        }

        [Fact]
        public void LundaTechTokenThenTransactionsAndBalances()
        {
            var import = new Import.Import();
            // Assert.Throws wants exactly Exception, not a subclass, unlike the ThrowsAny further
            // down.
            Assert.Throws<Exception>(() => import.GetLundaTechOAuth2AccessToken(_server.BaseAddress + "/connect/token", "elravik", "wrong"));
            import.SetLundaTechAccess(import.GetLundaTechOAuth2AccessToken(_server.BaseAddress + "/connect/token", "elravik", "lunda-secret"));

            var transactions = RunApi(Head + "Type: LTTransactions\nEntities: E1\nAccounts: 1000,2000\nPeriods: 202611\nColumns: entityQualifier,accountQualifier,amount\n[1] [Entity]\n[2] [Account]\n[3] [Amount]\n");
            Assert.Equal(new[] { "E1|1000|12.5", "E1|2000|-12.5" }, Rows(transactions));

            var byDate = RunApi(Head + "Type: LTTransactions\nAccounts: 1000\nDateFrom: 2026-10-01\nDateTo: 2026-11-03\nColumns: entityQualifier,bookDate,amount\n");
            Assert.Equal(new[] { "E1|2026-10-15|3", "E1|2026-11-03|12.5" }, Rows(byDate));

            // No accounts: the filter is only the periods, or only the dates and entities. A
            // property that only a later row has gets its own column.
            var noAccounts = RunApi(Head + "Type: LTTransactions\nPeriods: 202611\n");
            Assert.Equal(new[] { "E1|1000|202611|2026-11-03|12.5|Coffee|", "E1|2000|202611|2026-11-28|-12.5|Coffee|", "E2|1000|202611|2026-11-04|7|Tea|P1" }, Rows(noAccounts));
            var byDateNoAccounts = RunApi(Head + "Type: LTTransactions\nEntities: E2\nDateFrom: 2026-11-01\nDateTo: 2026-11-30\nColumns: accountQualifier,amount\n");
            Assert.Equal(new[] { "1000|7" }, Rows(byDateNoAccounts));

            var balances = RunApi(Head + "Type: LTBalances\nEntities: E1\nPeriods: 202610,202611\n[1] [Entity]\n[2] [Account]\n[3] [Period]\n[4] [Balance]\n");
            Assert.Equal(new[] { "E1|1000|202611|250", "E1|1000|202610|237.5" }, Rows(balances));
        }

        [Fact]
        public void SendToApiPostsTheRows()
        {
            var table = new DataTable();
            table.Columns.Add("Account", typeof(string));
            table.Columns.Add("Amount", typeof(decimal));
            table.Rows.Add("1000", 12.5m);
            // A DBNull cell is posted as JSON null, as the last assertion shows.
            table.Rows.Add("2000", DBNull.Value);
            string tokenUrl = _server.BaseAddress + "/oauth/token", apiUrl = _server.BaseAddress + "/api/v1/p2/balance/update";

            // A wrong secret fails at /oauth/token, so nothing reaches the balance update.
            Assert.ThrowsAny<Exception>(() => new PostApiHandler().Execute(table, tokenUrl, apiUrl, "dalteria", "wrong"));
            Assert.Equal("2 rows", new PostApiHandler().Execute(table, tokenUrl, apiUrl, "dalteria", "dalteria-secret"));

            // Posted keeps every row for the server's lifetime, and the class fixture shares that
            // server, so this is the only test here that may post.
            Assert.Equal("[{\"Account\":\"1000\",\"Amount\":12.5},{\"Account\":\"2000\",\"Amount\":null}]", _server.Posted.ToString(Newtonsoft.Json.Formatting.None));
        }
    }
}
