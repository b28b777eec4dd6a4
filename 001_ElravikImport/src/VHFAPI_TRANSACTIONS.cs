/*
 * Fetches general-ledger transactions from an HTTP API and stores them as a DataTable on the
 * supplied ImportResult. Import checks that the script settings give either a yyyyMM period or a
 * from/to date pair. It then calls GetByPeriod, which sends one request, or GetByDate, which sends
 * one request per 16-day window and merges the results. Each request runs on a worker task while
 * the calling thread polls ImportResult.CancelImportProcess every 10 ms. Responses become
 * LedgerTrans objects, are flattened into fixed string columns, cut down and reordered to the
 * configured column list, then renamed by position from the column settings.
 */
using Newtonsoft.Json;
using Elravik.Import.API;
using System;
using System.Collections.Generic;
using System.Data;
using System.Net.Http;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using static Elravik.Import.VHFAPI_TRANSACTIONS_Model;

namespace Elravik.Import
{
    public class VHFAPI_TRANSACTIONS
    {
        /// <summary>
        /// Entry point. Exactly one of the two request modes must be configured, and any
        /// misconfiguration throws before a request is sent.
        /// </summary>
        public static void Import(ImportResult importResult)
        {
            // The three checks reject no input at all, a date pair with one side missing, and a
            // period mixed with any date; so at most one of the two branches below can run.
            if ((importResult.ScriptInfo.VHFAPI.Period == null) && (importResult.ScriptInfo.VHFAPI.DateFrom == null && importResult.ScriptInfo.VHFAPI.DateTo == null))
            {
                throw new Exception("Values \u200B\u200Bfor period or from and to dates are missing!");
            }
            else if(importResult.ScriptInfo.VHFAPI.Period == null && (importResult.ScriptInfo.VHFAPI.DateFrom == null || importResult.ScriptInfo.VHFAPI.DateTo == null))
            {
                throw new Exception("Values \u200B\u200Bfor from and to dates are missing!");
            }
            else if (importResult.ScriptInfo.VHFAPI.Period != null && (importResult.ScriptInfo.VHFAPI.DateFrom != null || importResult.ScriptInfo.VHFAPI.DateTo != null))
            {
                throw new Exception("Only parameters for period or from and to date are allowed!");
            }

            DateTime? dateFrom = null;
            DateTime? dateTo = null;
            if (importResult.ScriptInfo.VHFAPI.DateFrom != null && importResult.ScriptInfo.VHFAPI.DateTo != null)
            {
                // Formatting to a short date string and parsing it back drops the time of day, so
                // window bounds and the end-of-range equality test in GetByDate compare midnight
                // values.
                dateFrom = Convert.ToDateTime(((DateTime)importResult.ScriptInfo.VHFAPI.DateFrom).ToShortDateString());
                dateTo = Convert.ToDateTime(((DateTime)importResult.ScriptInfo.VHFAPI.DateTo).ToShortDateString());
                // RequestDateFrom/RequestDateTo are not set here, because GetByDate updates them
                // for each window it requests.
                GetByDate(importResult, dateFrom, dateTo);
            }
            if(importResult.ScriptInfo.VHFAPI.Period != null)
            {
                var period = (int)importResult.ScriptInfo.VHFAPI.Period;
                // The try covers only the parsing of the period, so a value with fewer than six
                // digits or a month outside 1–12 surfaces as the format message.
                try
                {
                    // The first four digits give the year and the next two give the month. For
                    // example, 202403 gives 2024-03-01.
                    dateFrom = new DateTime(Convert.ToInt32(period.ToString().Substring(0, 4)), Convert.ToInt32(period.ToString().Substring(4, 2)), 1);
                    // Going one month forward and one day back gives the month's last day:
                    // 2024-03-01 gives 2024-03-31, and 2024-02-01 gives 2024-02-29.
                    dateTo = ((DateTime)dateFrom).AddMonths(1).AddDays(-1);
                    importResult.APIProcessingInfo.RequestDateFrom = (DateTime)dateFrom;
                    importResult.APIProcessingInfo.RequestDateTo = (DateTime)dateTo;
                }
                catch { throw new Exception("Period must be in the form yyyyMM!"); }
                // Called outside the try, so request or deserialization errors keep their own
                // messages instead of being reported as a bad period.
                GetByPeriod(importResult, period);
            }
        }

        /// <summary>
        /// Requests one accounting period in a single call and writes the shaped table, or an empty
        /// table on cancel, to importResult.Result.
        /// </summary>
        private static void GetByPeriod(ImportResult importResult, int period)
        {
            // Stays an empty table with no columns if the API returns no transactions.
            DataTable dt = new DataTable();
            var apiKey = importResult.ScriptInfo.VHFAPI.APIKey;
            List<LedgerTrans> ledgerTransactions = new List<LedgerTrans>();

            string requestURI = CreateRequestURIByPeriod(importResult, period);
            // The fetch runs on a pool thread so this thread stays free to watch the cancel flag.
            // The lambda overwrites the captured list when it finishes.
            var requestTask = Task.Run(async () =>
            {
                ledgerTransactions = JsonConvert.DeserializeObject<List<LedgerTrans>>(await GetVHFAPI(requestURI, apiKey));
            });
            while (!requestTask.IsCompleted)
            {
                // On cancel the method returns without waiting for the task. Result becomes an
                // empty table and RequestDone is left unset.
                if (importResult.CancelImportProcess)
                {
                    importResult.Result = new DataTable();
                    return;
                }
                Thread.Sleep(10);
            }
            // Rethrows any exception from the fetch or deserialization directly, not wrapped in an
            // AggregateException.
            requestTask.GetAwaiter().GetResult();
            if(ledgerTransactions.Count > 0)
            {
                importResult.APIProcessingInfo.ProcessedTransactions += ledgerTransactions.Count;
                dt = ConvertLedgerTransactionsToDataTable(ledgerTransactions);
                dt = RemoveUnnecessaryColumns(dt, importResult);
                dt = RenameColumns(dt, importResult);
            }
            importResult.Result = dt;
            // Set only after a completed request, so it is never set on the cancel path.
            importResult.APIProcessingInfo.RequestDone = true;
        }

        /// <summary>
        /// Splits the inclusive range into 16-day windows, requests each in turn, and merges every
        /// non-empty result into one table.
        /// </summary>
        private static void GetByDate(ImportResult importResult, DateTime? dateFrom, DateTime? dateTo = null)
        {
            // Windows are inclusive at both ends, so one spans numberOfDays calendar days and the
            // next starts numberOfDays after the previous start.
            int numberOfDays = 16;
            DataTable dtMerged = new DataTable();
            var apiKey = importResult.ScriptInfo.VHFAPI.APIKey;

            var count = 0;
            var requestStartDate = dateFrom.Value;
            // For example, 2024-01-01 to 2024-02-10 gives the windows Jan 1–16, Jan 17–Feb 1 and
            // Feb 2–10, where the last one is clipped to dateTo.
            var requestStopDate = requestStartDate.AddDays(numberOfDays - 1);
            if (requestStopDate > dateTo.Value)
            {
                requestStopDate = dateTo.Value;
            }

            // The loop ends only when a window's stop date equals dateTo exactly, and clipping
            // guarantees that. If dateFrom is after dateTo, one request is sent with start after
            // stop, and then the loop ends.
            while(true)
            {
                List<LedgerTrans> ledgerTransactions = new List<LedgerTrans>();

                string requestURI = CreateRequestURIByDate(importResult, requestStartDate, requestStopDate);
                
                // These show the window currently being requested, not the full range.
                importResult.APIProcessingInfo.RequestDateFrom = requestStartDate;
                importResult.APIProcessingInfo.RequestDateTo = requestStopDate;

                var requestTask = Task.Run(async () =>
                {
                    ledgerTransactions = JsonConvert.DeserializeObject<List<LedgerTrans>>(await GetVHFAPI(requestURI, apiKey));
                });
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
                
                if (ledgerTransactions.Count > 0)
                {
                    importResult.APIProcessingInfo.ProcessedTransactions += ledgerTransactions.Count;
                    DataTable dt = ConvertLedgerTransactionsToDataTable(ledgerTransactions);
                    dt = RemoveUnnecessaryColumns(dt, importResult);
                    dt = RenameColumns(dt, importResult);
                    // The first non-empty window supplies the schema. Later windows are merged
                    // into it by column name, and since every window goes through the same
                    // renaming, their rows are appended. Empty windows are skipped, so if all
                    // windows are empty the result has no columns.
                    if (count == 0)
                    {
                        dtMerged = dt.Copy();
                    }
                    else
                    {
                        dtMerged.Merge(dt.Copy());
                    }
                    count++;
                }

                if (requestStopDate == dateTo)
                {
                    break;
                }
                else
                {
                    // Both bounds move by the same step. Only the final window can be shorter,
                    // because of the clip below.
                    requestStartDate = requestStartDate.AddDays(numberOfDays);
                    requestStopDate = requestStopDate.AddDays(numberOfDays);
                    if(requestStopDate > dateTo)
                    {
                        requestStopDate = (DateTime)dateTo;
                    }
                }
            }
            importResult.Result = dtMerged;
            importResult.APIProcessingInfo.RequestDone = true;
        }

        /// <summary>
        /// Keeps only the configured columns and puts them in the configured order.
        /// </summary>
        public static DataTable RemoveUnnecessaryColumns(DataTable dt, ImportResult importResult)
        {
            // Goes backwards so that RemoveAt does not shift the indices of columns that have not
            // been checked yet.
            for (int i = dt.Columns.Count - 1; i >= 0; i--)
            {
                var currentColumnName = dt.Columns[i].ColumnName;
                if (importResult.ScriptInfo.VHFAPI.Columns.Contains(currentColumnName) == false)
                {
                    dt.Columns.RemoveAt(i);
                }
            }
            int count = 0;
            // Each configured name must match a column created by SetupDataTable; an unmatched
            // name finds no column and the SetOrdinal call throws.
            foreach (string col in importResult.ScriptInfo.VHFAPI.Columns)
            {
                dt.Columns[col].SetOrdinal(count);
                count++;
            }
            // Marks all rows as unchanged, so later Merge and Copy calls see committed rows.
            dt.AcceptChanges();
            return dt;
        }

        /// <summary>
        /// Renames columns by position from ColumnsSettings, so the settings must follow the order
        /// set by RemoveUnnecessaryColumns. For example, columns [Account, Amount] with settings
        /// [Acct, Amt, Note] give Acct and Amt, plus a new string column Note.
        /// </summary>
        public static DataTable RenameColumns(DataTable dt, ImportResult importResult)
        {
            var count = 0;
            foreach (var x in importResult.ScriptInfo.ColumnsSettings)
            {
                var newColumnName = x.ColumnName;
                // Settings beyond the current column count add empty string columns instead of
                // renaming. Columns without a matching setting keep their original names.
                if (count > dt.Columns.Count - 1)
                {
                    dt.Columns.Add(newColumnName, typeof(string));
                }
                else
                {
                    // Renaming to a name another column already has throws a
                    // DuplicateNameException.
                    dt.Columns[count].ColumnName = newColumnName;
                }
                count++;
            }
            dt.TableName = "Result";
            dt.AcceptChanges();
            return dt;
        }

        /// <summary>
        /// Builds the date-window request. Company code and accounts are appended as given, with no
        /// encoding here.
        /// </summary>
        public static string CreateRequestURIByDate(ImportResult importResult, DateTime fromDate, DateTime toDate)
        {
            string companyId = importResult.ScriptInfo.VHFAPI.CompanyId;
            string account = importResult.ScriptInfo.VHFAPI.Accounts;

            var sbRequestURI = new StringBuilder();
            sbRequestURI.Append(ApiHosts.VhfApiManagement + "/external-erp-api/v2/general-ledger-transactions");
            sbRequestURI.Append("?companyCode="); sbRequestURI.Append(companyId);
            sbRequestURI.Append("&accounts="); sbRequestURI.Append(account);
            // Both bounds are inclusive (ge/le). For example, 2024-01-01 and 2024-01-16 give
            // "transactionDate ge 2024-01-01 and transactionDate le 2024-01-16", which is why
            // GetByDate's windows do not overlap.
            sbRequestURI.Append("&filter=transactionDate"); sbRequestURI.Append(" ge ").Append(fromDate.ToString("yyyy-MM-dd")).Append(" and ").Append("transactionDate"); sbRequestURI.Append(" le ").Append(toDate.ToString("yyyy-MM-dd"));
            // The same configured column list that later drives RemoveUnnecessaryColumns is passed
            // to CreateColumnSelections here.
            sbRequestURI.Append("&Select="); sbRequestURI.Append(VHFAPI_TRANSACTIONS_ColumnSelectionHandler.CreateColumnSelections(importResult.ScriptInfo.VHFAPI.Columns));
            return sbRequestURI.ToString();
        }

        /// <summary>
        /// Same as CreateRequestURIByDate, except that the filter is an equality on the period. For
        /// example, 202403 gives "period eq 202403".
        /// </summary>
        public static string CreateRequestURIByPeriod(ImportResult importResult, int period)
        {
            string companyId = importResult.ScriptInfo.VHFAPI.CompanyId;
            string account = importResult.ScriptInfo.VHFAPI.Accounts;

            var sbRequestURI = new StringBuilder();
            sbRequestURI.Append(ApiHosts.VhfApiManagement + "/external-erp-api/v2/general-ledger-transactions");
            sbRequestURI.Append("?companyCode="); sbRequestURI.Append(companyId);
            sbRequestURI.Append("&accounts="); sbRequestURI.Append(account);
            sbRequestURI.Append("&filter=period"); sbRequestURI.Append(" eq ").Append(period);
            sbRequestURI.Append("&Select="); sbRequestURI.Append(VHFAPI_TRANSACTIONS_ColumnSelectionHandler.CreateColumnSelections(importResult.ScriptInfo.VHFAPI.Columns));
            return sbRequestURI.ToString();
        }

        /// <summary>
        /// Sends a GET with the API key and returns the raw response body as text, which the
        /// callers then deserialize.
        /// </summary>
        public static async Task<string> GetVHFAPI(string requestURI, string apiKey)
        {
            // A new HttpClient is created per request and disposed with its response when it ends.
            using var client = new HttpClient();
            client.DefaultRequestHeaders.Add("X-API-key", apiKey);

            try
            {
                var request = new HttpRequestMessage(HttpMethod.Get, requestURI);
                using var response = await client.SendAsync(request);
                // A status outside the 2xx range throws HttpRequestException here, so an error
                // body is never passed on for deserialization.
                response.EnsureSuccessStatusCode();
                var retString = await response.Content.ReadAsStringAsync();
                return retString;
            }
            catch (HttpRequestException e)
            {
                // Callers receive a plain Exception carrying only the message. Other exception
                // types, such as cancellation, pass through unchanged.
                throw new Exception(e.Message);
            }
        }

        /// <summary>
        /// Flattens each transaction's nested sections into one row of the fixed schema. Column
        /// names here must match SetupDataTable exactly.
        /// </summary>
        public static DataTable ConvertLedgerTransactionsToDataTable(List<LedgerTrans> ledgerTransactions)
        {
            var dt = SetupDataTable();
            foreach (var lt in ledgerTransactions)
            {
                DataRow dr = dt.NewRow();
                dr["BatchId"] = lt.BatchId;
                dr["CompanyId"] = lt.CompanyId;
                dr["Period"] = lt.Period;
                dr["TaxCode"] = lt.TaxCode;
                dr["TaxSystem"] = lt.TaxSystem;
                dr["TransactionDate"] = lt.TransactionDate;
                dr["TransactionNumber"] = lt.TransactionNumber;
                dr["TransactionType"] = lt.TransactionType;
                dr["Year"] = lt.Year;
                // The model gives every nested section a default instance, so these reads work
                // when the JSON leaves a section out.
                dr["Account"] = lt.AccountingInformation.Account;
                dr["AttributeId1"] = lt.AccountingInformation.Column1.AttributeId;
                dr["DimValue1"] = lt.AccountingInformation.Column1.DimValue;
                dr["AttributeId2"] = lt.AccountingInformation.Column2.AttributeId;
                dr["DimValue2"] = lt.AccountingInformation.Column2.DimValue;
                dr["AttributeId3"] = lt.AccountingInformation.Column3.AttributeId;
                dr["DimValue3"] = lt.AccountingInformation.Column3.DimValue;
                dr["AttributeId4"] = lt.AccountingInformation.Column4.AttributeId;
                dr["DimValue4"] = lt.AccountingInformation.Column4.DimValue;
                dr["AttributeId5"] = lt.AccountingInformation.Column5.AttributeId;
                dr["DimValue5"] = lt.AccountingInformation.Column5.DimValue;
                dr["AttributeId6"] = lt.AccountingInformation.Column6.AttributeId;
                dr["DimValue6"] = lt.AccountingInformation.Column6.DimValue;
                dr["AttributeId7"] = lt.AccountingInformation.Column7.AttributeId;
                dr["DimValue7"] = lt.AccountingInformation.Column7.DimValue;
                dr["Cat1"] = lt.Categories.Cat1;
                dr["Cat2"] = lt.Categories.Cat2;
                dr["Cat3"] = lt.Categories.Cat3;
                dr["Cat4"] = lt.Categories.Cat4;
                dr["Cat5"] = lt.Categories.Cat5;
                dr["Cat6"] = lt.Categories.Cat6;
                dr["Cat7"] = lt.Categories.Cat7;
                dr["Dim1"] = lt.Categories.Dim1;
                dr["Dim2"] = lt.Categories.Dim2;
                dr["Dim3"] = lt.Categories.Dim3;
                dr["Dim4"] = lt.Categories.Dim4;
                dr["Dim5"] = lt.Categories.Dim5;
                dr["Dim6"] = lt.Categories.Dim6;
                dr["Dim7"] = lt.Categories.Dim7;
                dr["Amount"] = lt.Amounts.Amount;
                dr["Amount3"] = lt.Amounts.Amount3;
                dr["Amount4"] = lt.Amounts.Amount4;
                dr["CurrencyAmount"] = lt.Amounts.CurrencyAmount;
                dr["CurrencyCode"] = lt.Amounts.CurrencyCode;
                dr["DebitCreditFlag"] = lt.Amounts.DebitCreditFlag;
                dr["CustomerOrSupplierId"] = lt.Invoice.CustomerOrSupplierId;
                dr["Description"] = lt.Invoice.Description;
                dr["ExternalArchiveReference"] = lt.Invoice.ExternalArchiveReference;
                dr["ExternalReference"] = lt.Invoice.ExternalReference;
                dr["InvoiceNumber"] = lt.Invoice.InvoiceNumber;
                dr["LedgerType"] = lt.Invoice.LedgerType;
                dr["Number"] = lt.AdditionalInformation.Number;
                dr["OrderLineNumber"] = lt.AdditionalInformation.OrderLineNumber;
                dr["OrderNumber"] = lt.AdditionalInformation.OrderNumber;
                dr["SequenceNumber"] = lt.AdditionalInformation.SequenceNumber;
                dr["Status"] = lt.AdditionalInformation.Status;
                dr["Value"] = lt.AdditionalInformation.Value;
                dr["ValueDate"] = lt.AdditionalInformation.ValueDate;
                dr["UpdatedAt"] = lt.LastUpdated.UpdatedAt;
                dr["UpdatedBy"] = lt.LastUpdated.UpdatedBy;
                dt.Rows.Add(dr);
            }
            return dt;
        }

        /// <summary>
        /// Defines the full flat schema with every column typed as string. This column order is the
        /// starting point that RemoveUnnecessaryColumns reorders.
        /// </summary>
        public static DataTable SetupDataTable()
        {
            var dt = new DataTable();

            dt.Columns.Add("BatchId", typeof(string));
            dt.Columns.Add("CompanyId", typeof(string));
            dt.Columns.Add("Period", typeof(string));
            dt.Columns.Add("TaxCode", typeof(string));
            dt.Columns.Add("TaxSystem", typeof(string));
            dt.Columns.Add("TransactionDate", typeof(string));
            dt.Columns.Add("TransactionNumber", typeof(string));
            dt.Columns.Add("TransactionType", typeof(string));
            dt.Columns.Add("Year", typeof(string));
            dt.Columns.Add("Account", typeof(string));
            dt.Columns.Add("AttributeId1", typeof(string));
            dt.Columns.Add("DimValue1", typeof(string));
            dt.Columns.Add("AttributeId2", typeof(string));
            dt.Columns.Add("DimValue2", typeof(string));
            dt.Columns.Add("AttributeId3", typeof(string));
            dt.Columns.Add("DimValue3", typeof(string));
            dt.Columns.Add("AttributeId4", typeof(string));
            dt.Columns.Add("DimValue4", typeof(string));
            dt.Columns.Add("AttributeId5", typeof(string));
            dt.Columns.Add("DimValue5", typeof(string));
            dt.Columns.Add("AttributeId6", typeof(string));
            dt.Columns.Add("DimValue6", typeof(string));
            dt.Columns.Add("AttributeId7", typeof(string));
            dt.Columns.Add("DimValue7", typeof(string));
            dt.Columns.Add("Cat1", typeof(string));
            dt.Columns.Add("Cat2", typeof(string));
            dt.Columns.Add("Cat3", typeof(string));
            dt.Columns.Add("Cat4", typeof(string));
            dt.Columns.Add("Cat5", typeof(string));
            dt.Columns.Add("Cat6", typeof(string));
            dt.Columns.Add("Cat7", typeof(string));
            dt.Columns.Add("Dim1", typeof(string));
            dt.Columns.Add("Dim2", typeof(string));
            dt.Columns.Add("Dim3", typeof(string));
            dt.Columns.Add("Dim4", typeof(string));
            dt.Columns.Add("Dim5", typeof(string));
            dt.Columns.Add("Dim6", typeof(string));
            dt.Columns.Add("Dim7", typeof(string));
            dt.Columns.Add("Amount", typeof(string));
            dt.Columns.Add("Amount3", typeof(string));
            dt.Columns.Add("Amount4", typeof(string));
            dt.Columns.Add("CurrencyAmount", typeof(string));
            dt.Columns.Add("CurrencyCode", typeof(string));
            dt.Columns.Add("DebitCreditFlag", typeof(string));
            dt.Columns.Add("CustomerOrSupplierId", typeof(string));
            dt.Columns.Add("Description", typeof(string));
            dt.Columns.Add("ExternalArchiveReference", typeof(string));
            dt.Columns.Add("ExternalReference", typeof(string));
            dt.Columns.Add("InvoiceNumber", typeof(string));
            dt.Columns.Add("LedgerType", typeof(string));
            dt.Columns.Add("Number", typeof(string));
            dt.Columns.Add("OrderLineNumber", typeof(string));
            dt.Columns.Add("OrderNumber", typeof(string));
            dt.Columns.Add("SequenceNumber", typeof(string));
            dt.Columns.Add("Status", typeof(string));
            dt.Columns.Add("Value", typeof(string));
            dt.Columns.Add("ValueDate", typeof(string));
            dt.Columns.Add("UpdatedAt", typeof(string));
            dt.Columns.Add("UpdatedBy", typeof(string));
            return dt;
        }
    }
}
