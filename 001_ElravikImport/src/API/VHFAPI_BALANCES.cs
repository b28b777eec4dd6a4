/*
 * Fetches summarised account balances for one period from the ApiHosts.VhfErpIntegration host and
 * stores them as importResult.Result. Import validates the yyyyMM period and sets the request
 * dates to its last day. It runs GetVHFAPI on a pool thread while polling for cancellation, then
 * deserializes the reply into Balance objects. Non-empty results go through
 * ConvertLedgerTransactionsToDataTable, RenameColumns and RemoveUnnecessaryColumns in that order.
 * The final table therefore holds one column per column setting, named from the settings by
 * position.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using System.Text;
using Newtonsoft.Json;
using static Elravik.Import.ScriptInfo;

namespace Elravik.Import.API
{
    public class VHFAPI_BALANCES
    {


        public static void Import(ImportResult importResult)
        {
            

            if (importResult.ScriptInfo.VHFAPI.Period == null)
            {
                throw new Exception("Values ​​for period are missing!");
            }

            //Calculating the end date divided by the month value in Period
            try
            {
                string tempPeriod = importResult.ScriptInfo.VHFAPI.Period.ToString();
                // Example: 202403 gives 2024-03-01; adding a month gives 2024-04-01 and
                // subtracting a day gives 2024-03-31, used as both request dates. Too few digits
                // or an invalid month throws and is reported as a format error.
                DateTime dt = new DateTime(Convert.ToInt32(tempPeriod.Substring(0, 4)), Convert.ToInt32(tempPeriod.Substring(4, 2)), 1);
                dt = dt.AddMonths(1);
                DateTime lastDayOfPeriod = dt.AddDays(-1);
                    
                importResult.APIProcessingInfo.RequestDateFrom = lastDayOfPeriod;
                importResult.APIProcessingInfo.RequestDateTo = lastDayOfPeriod;
            }
            catch { throw new Exception("Period must be in the form yyyyMM!"); }
            DataTable dt2 = new DataTable();
            List<VHFAPI_BALANCES_Model.Balance> balances = new List<VHFAPI_BALANCES_Model.Balance>();


            // The period goes to the API unchanged as endPeriod. The cast relies on the null check
            // above.
            string requestURI = CreateRequestURI(importResult, (int)importResult.ScriptInfo.VHFAPI.Period);
            string apiKey = importResult.ScriptInfo.VHFAPI.APIKey;

            Task requestTask = Task.Run(async () =>
            {
                balances = JsonConvert.DeserializeObject<List<VHFAPI_BALANCES_Model.Balance>>(await GetVHFAPI(requestURI, apiKey));
            });

            // Polls every 10 ms. On cancel, an empty table is published and the method returns
            // without waiting for the request.
            while (!requestTask.IsCompleted)
            {
                if (importResult.CancelImportProcess)
                {
                    importResult.Result = new DataTable();
                    return;
                }
                Thread.Sleep(10);
            }
            requestTask.GetAwaiter().GetResult();

            // An empty list leaves dt2 as a table with no columns, with no renaming or trimming
            // applied.
            if (balances.Count > 0)
            {
                importResult.APIProcessingInfo.ProcessedTransactions += balances.Count;
                dt2 = ConvertLedgerTransactionsToDataTable(balances);
                dt2 = RenameColumns(dt2, importResult);
                dt2 = RemoveUnnecessaryColumns(dt2, importResult);
            }

            importResult.Result = dt2;
            importResult.APIProcessingInfo.RequestDone = true;
        }

        public static string CreateRequestURI(ImportResult importResult, int period)
        {
            string companyId = importResult.ScriptInfo.VHFAPI.CompanyId;


            StringBuilder sb = new StringBuilder();

            sb.Append(ApiHosts.VhfErpIntegration + "/a46aagvhfkontos-summarised");
            sb.Append("?companyCode=");
            sb.Append(companyId);
            sb.Append("&endPeriod=");
            sb.Append(period.ToString());

            return sb.ToString();
        }

        public static async Task<string> GetVHFAPI(string requestURI, string apiKey)
        {
            using HttpClient client = new HttpClient();
            client.DefaultRequestHeaders.Add("X-API-key", apiKey);

            try
            {
                HttpRequestMessage httpRequestMessage = new HttpRequestMessage(HttpMethod.Get, requestURI);
                using HttpResponseMessage httpResponse = await client.SendAsync(httpRequestMessage);
                httpResponse.EnsureSuccessStatusCode();
                var content = await httpResponse.Content.ReadAsStringAsync();
                return content;
            }
            catch (HttpRequestException ex)
            {
                // Only HttpRequestException, including one for a non-success status, is rewrapped
                // with its message. Other exceptions pass through unchanged.
                throw new Exception(ex.Message);
            }
        }
        /// <summary>
        /// Copies each Balance into a row of the six fixed string columns from SetupDataTable, one
        /// row per list entry, keeping list order.
        /// </summary>
        public static DataTable ConvertLedgerTransactionsToDataTable(List<VHFAPI_BALANCES_Model.Balance> balances)
        {
            DataTable dt = SetupDataTable();

            foreach (VHFAPI_BALANCES_Model.Balance balance in balances)
            {
                DataRow dr = dt.NewRow();
                dr["Account"] = balance.Account;
                dr["Client"] = balance.Client;
                dr["Description"] = balance.Description;
                dr["Period"] = balance.Period;
                dr["Sumamount"] = balance.Sumamount;
                dr["Sumcurramount"] = balance.Sumcurramount;

                dt.Rows.Add(dr);
            }
            return dt;
        }
        /// <summary>
        /// RenameColumns maps the settings onto this column order: the first setting renames
        /// Account, the second renames Client, and so on.
        /// </summary>
        public static DataTable SetupDataTable()
        {
            DataTable dt = new DataTable();
            dt.Columns.Add("Account", typeof(string));
            dt.Columns.Add("Client", typeof(string));
            dt.Columns.Add("Description", typeof(string));
            dt.Columns.Add("Period", typeof(string));
            dt.Columns.Add("Sumamount", typeof(string));
            dt.Columns.Add("Sumcurramount", typeof(string));



            return dt;
        }

        public static DataTable RemoveUnnecessaryColumns(DataTable dt, ImportResult importResult)
        {
            List<string> wantedColumns = new List<string>();

            foreach (ColumnAndMethodsSettings item in importResult.ScriptInfo.ColumnsSettings)
            {
                wantedColumns.Add(item.ColumnName);
            }

            // Walks from the last column down, so RemoveAt does not shift columns still to be
            // checked. Example: with four settings, the four renamed columns stay, and Sumamount
            // and Sumcurramount, which kept their names, are removed. With no settings, every
            // column goes.
            for (int i = dt.Columns.Count - 1; i >= 0; i--)
            {
                string columnName = dt.Columns[i].ColumnName;
                if (!wantedColumns.Contains(columnName))
                {
                    dt.Columns.RemoveAt(i);
                }
            }
            dt.AcceptChanges();

            return dt;
        }

        public static DataTable RenameColumns(DataTable dt, ImportResult importResult)
        {
            // Uses the same positional renaming as LundaTechCommon.RenameColumns, but with no
            // early return, so TableName becomes "Result" even with no settings.
            int i = 0;
            foreach (ColumnAndMethodsSettings item in importResult.ScriptInfo.ColumnsSettings)
            {
                string newColumnName = item.ColumnName;

                if (i > (dt.Columns.Count - 1))
                {
                    dt.Columns.Add(newColumnName, typeof(string));
                }
                else
                {
                    dt.Columns[i].ColumnName = newColumnName;
                }
                i++;
            }

            dt.TableName = "Result";
            dt.AcceptChanges();

            return dt;
        }

    }

    public class VHFAPI_BALANCES_Model
    {
        /// <summary>
        /// Fields missing from the JSON keep the empty-string defaults. JsonProperty maps the
        /// lower-case names used in the reply.
        /// </summary>
        public class Balance
        {
            [JsonProperty("account")]
            public string Account { get; set; } = "";

            [JsonProperty("client")]
            public string Client { get; set; } = "";

            [JsonProperty("description")]
            public string Description { get; set; } = "";

            [JsonProperty("period")]
            public string Period { get; set; } = "";

            [JsonProperty("sumamount")]
            public string Sumamount { get; set; } = "";

            [JsonProperty("sumcurramount")]
            public string Sumcurramount { get; set; } = "";
        }

    }
}
