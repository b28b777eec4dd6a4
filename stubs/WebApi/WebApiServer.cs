// Stand-in for the three outside web services that these machines cannot reach, on one HTTP server
// on 127.0.0.1:
//  - the VHF ERP API: GET /a46aagvhfkontos-summarised (balances) and
//    GET /external-erp-api/v2/general-ledger-transactions, both behind the X-API-key header;
//  - the LundaTech Connect API: client-credentials token at POST /connect/token, then
//    GET /api/connect/read/transaction and /closingbalance with OData $filter and $select;
//  - the Elravik API: client-credentials token at POST /oauth/token, then
//    POST /api/v1/p2/balance/update with the rows, which GET on the same path reads back.
// Every answer is computed from the data file it is started with (see example-data.json) and the
// request: rows are filtered by company, accounts, dates, periods and entities, and keys, client
// secrets and issued tokens are checked.
// Usage: mono WebApi.exe PORT DATA.json
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Web;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace WebApi
{
    public class WebApiServer : IDisposable
    {
        private readonly JObject _data;
        private readonly HttpListener _listener = new HttpListener();
        private readonly HashSet<string> _lundaTechTokens = new HashSet<string>();
        private readonly HashSet<string> _elravikTokens = new HashSet<string>();

        /// <summary>The rows posted to the Elravik balance update, in the order they came.</summary>
        public JArray Posted { get; } = new JArray();

        public string BaseAddress { get; }

        public WebApiServer(JObject data, int port)
        {
            _data = data;
            BaseAddress = "http://127.0.0.1:" + port;
            _listener.Prefixes.Add(BaseAddress + "/");
            _listener.Start();
            new Thread(Serve) { IsBackground = true }.Start();
        }

        public static int Main(string[] args)
        {
            if (args.Length != 2)
            {
                Console.Error.WriteLine("Usage: mono WebApi.exe PORT DATA.json");
                return 1;
            }
            using (var server = new WebApiServer(JObject.Parse(File.ReadAllText(args[1])), int.Parse(args[0])))
            {
                Console.WriteLine("Listening on " + server.BaseAddress);
                Thread.Sleep(Timeout.Infinite);
            }
            return 0;
        }

        public void Dispose() => _listener.Close();

        private void Serve()
        {
            while (true)
            {
                HttpListenerContext context;
                try { context = _listener.GetContext(); }
                catch (Exception) { return; }
                ThreadPool.QueueUserWorkItem(_ => Answer(context));
            }
        }

        private void Answer(HttpListenerContext context)
        {
            int status = 200;
            string body;
            try { body = Route(context.Request).ToString(Formatting.None); }
            catch (HttpError e)
            {
                status = e.Status;
                body = new JObject { ["error"] = e.Message }.ToString(Formatting.None);
            }
            byte[] bytes = Encoding.UTF8.GetBytes(body);
            context.Response.StatusCode = status;
            context.Response.ContentType = "application/json";
            context.Response.OutputStream.Write(bytes, 0, bytes.Length);
            context.Response.Close();
        }

        private JToken Route(HttpListenerRequest request)
        {
            var query = request.QueryString;
            switch (request.HttpMethod + " " + request.Url.AbsolutePath)
            {
                case "GET /a46aagvhfkontos-summarised":
                    RequireApiKey(request);
                    return Rows("vhfBalances", b => (string)b["client"] == query["companyCode"] && (string)b["period"] == query["endPeriod"], null);
                case "GET /external-erp-api/v2/general-ledger-transactions":
                    RequireApiKey(request);
                    var accounts = (query["accounts"] ?? "").Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
                    return Rows("vhfTransactions", t => (string)t["companyId"] == query["companyCode"]
                        && (accounts.Length == 0 || accounts.Contains((string)t.SelectToken("accountingInformation.account")))
                        && Filter(t, query["filter"]), query["Select"]);
                case "POST /connect/token":
                    return Token(request, "lundaTech", _lundaTechTokens);
                case "GET /api/connect/read/transaction":
                    RequireBearer(request, _lundaTechTokens);
                    return Rows("lundaTechTransactions", t => Filter(t, query["$filter"]), query["$select"]);
                case "GET /api/connect/read/closingbalance":
                    RequireBearer(request, _lundaTechTokens);
                    return Rows("lundaTechClosingBalances", t => Filter(t, query["$filter"]), query["$select"]);
                case "POST /oauth/token":
                    return Token(request, "elravik", _elravikTokens);
                case "POST /api/v1/p2/balance/update":
                    RequireBearer(request, _elravikTokens);
                    JArray rows;
                    try { rows = JArray.Parse(ReadBody(request)); }
                    catch (JsonException e) { throw new HttpError(400, e.Message); }
                    lock (Posted)
                        foreach (JToken row in rows)
                            Posted.Add(row);
                    return new JObject { ["received"] = rows.Count };
                case "GET /api/v1/p2/balance/update":
                    RequireBearer(request, _elravikTokens);
                    lock (Posted)
                        return Posted.DeepClone();
                default:
                    throw new HttpError(404, "No such resource: " + request.HttpMethod + " " + request.Url.AbsolutePath);
            }
        }

        private JArray Rows(string name, Func<JObject, bool> keep, string selection) =>
            new JArray(((JArray)_data[name] ?? new JArray()).Cast<JObject>().Where(keep).Select(row => Select(row, selection)));

        private void RequireApiKey(HttpListenerRequest request)
        {
            if (request.Headers["X-API-key"] != (string)_data["vhfApiKey"])
                throw new HttpError(401, "Invalid API key");
        }

        private static void RequireBearer(HttpListenerRequest request, HashSet<string> tokens)
        {
            string header = request.Headers["Authorization"] ?? "";
            lock (tokens)
                if (!header.StartsWith("Bearer ") || !tokens.Contains(header.Substring(7)))
                    throw new HttpError(401, "Invalid or missing bearer token");
        }

        /// <summary>OAuth2 client credentials: the client id and secret must be the data file's.</summary>
        private JObject Token(HttpListenerRequest request, string client, HashSet<string> tokens)
        {
            var form = HttpUtility.ParseQueryString(ReadBody(request));
            if (form["grant_type"] != "client_credentials")
                throw new HttpError(400, "unsupported_grant_type");
            if (form["client_id"] != (string)_data[client]?["clientId"] || form["client_secret"] != (string)_data[client]?["clientSecret"])
                throw new HttpError(401, "invalid_client");
            // Tokens stay valid for as long as the server runs, though the answer gives expires_in
            // 3600, which in OAuth 2.0 is the token's lifetime in seconds.
            string token = Guid.NewGuid().ToString("N");
            lock (tokens)
                tokens.Add(token);
            return new JObject { ["access_token"] = token, ["token_type"] = "Bearer", ["expires_in"] = 3600 };
        }

        private static string ReadBody(HttpListenerRequest request)
        {
            using (var reader = new StreamReader(request.InputStream, Encoding.UTF8))
                return reader.ReadToEnd();
        }

        /// <summary>
        /// Keeps the fields a selection names, e.g. "year,amounts(amount)" or "period,amount";
        /// nested groups select inside objects. No selection keeps the whole row.
        /// </summary>
        private static JObject Select(JObject row, string selection)
        {
            if (string.IsNullOrEmpty(selection))
                return row;
            var result = new JObject();
            foreach (string part in SplitTopLevel(selection, ","))
            {
                int open = part.IndexOf('(');
                string name = (open < 0 ? part : part.Substring(0, open)).Trim();
                if (row[name] != null && !result.ContainsKey(name))
                    result[name] = open < 0 ? row[name] : Select((JObject)row[name], part.Substring(open + 1, part.Length - open - 2));
            }
            return result;
        }

        /// <summary>
        /// OData-style filter: clauses joined by "and", each a comparison or a bracketed group of
        /// comparisons joined by "or"; "field eq|ge|le value", values quoted text or bare numbers and
        /// dates. Numbers compare as numbers, anything else as ordinal text.
        /// </summary>
        private static bool Filter(JObject row, string filter)
        {
            if (string.IsNullOrWhiteSpace(filter))
                return true;
            return SplitTopLevel(filter, " and ").All(clause =>
            {
                string group = clause.Trim();
                if (group.StartsWith("(") && group.EndsWith(")"))
                    group = group.Substring(1, group.Length - 2);
                return SplitTopLevel(group, " or ").Any(comparison => Compare(row, comparison));
            });
        }

        private static bool Compare(JObject row, string comparison)
        {
            // Only eq, ge and le are understood here. OData also defines ne, gt, lt and functions,
            // which this server turns away with 400.
            var match = Regex.Match(comparison.Trim(), @"^(\w+)\s+(eq|ge|le)\s+(.+)$");
            if (!match.Success)
                throw new HttpError(400, "Invalid filter clause: '" + comparison + "'");
            string actual = (string)row[match.Groups[1].Value] ?? "";
            string expected = match.Groups[3].Value.Trim();
            if (expected.Length > 1 && expected.StartsWith("'") && expected.EndsWith("'"))
                expected = expected.Substring(1, expected.Length - 2).Replace("''", "'");
            int order = decimal.TryParse(actual, NumberStyles.Float, CultureInfo.InvariantCulture, out decimal a)
                && decimal.TryParse(expected, NumberStyles.Float, CultureInfo.InvariantCulture, out decimal b)
                ? a.CompareTo(b) : string.CompareOrdinal(actual, expected);
            switch (match.Groups[2].Value)
            {
                case "eq": return order == 0;
                case "ge": return order >= 0;
                default: return order <= 0;
            }
        }

        /// <summary>Splits on a separator that stands outside brackets and quotes.</summary>
        private static List<string> SplitTopLevel(string text, string separator)
        {
            var parts = new List<string>();
            int depth = 0, start = 0;
            bool quoted = false;
            for (int i = 0; i < text.Length; i++)
            {
                char c = text[i];
                if (c == '\'') quoted = !quoted;
                else if (!quoted && c == '(') depth++;
                else if (!quoted && c == ')') depth--;
                else if (!quoted && depth == 0 && string.CompareOrdinal(text, i, separator, 0, separator.Length) == 0)
                {
                    parts.Add(text.Substring(start, i - start));
                    start = i + separator.Length;
                    i = start - 1;
                }
            }
            parts.Add(text.Substring(start));
            return parts.Where(part => part.Trim() != "" || separator.Trim() != ",").ToList();
        }

        private class HttpError : Exception
        {
            public HttpError(int status, string message) : base(message) { Status = status; }

            public int Status { get; }
        }
    }
}
