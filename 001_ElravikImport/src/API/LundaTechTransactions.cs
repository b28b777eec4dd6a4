/*
 * Fetches transactions from the ApiHosts.LundaTech transaction endpoint, either for listed periods
 * or for a booking-date range, and stores them as importResult.Result. Import checks that exactly
 * one of the two filter modes is configured. It then dispatches to GetByPeriod, which makes a
 * single request, or to GetByDate, which walks the range in 25-day windows and merges the chunks.
 * Both paths run the HTTP call on a pool thread while polling importResult.CancelImportProcess.
 * They flatten the JSON with JsonUtility and rename columns with LundaTechCommon.
 */
using System;
using System.Data;
using System.Threading;
using System.Threading.Tasks;
using System.Text;

namespace Elravik.Import.API
{
    public class LundaTechTransactions
    {
        private static string _entityApiName = "entityQualifier";
        private static string _accountApiName = "accountQualifier";
        private static string _bookDateApiName = "bookDate";
        private static string _periodApiName = "period";

        public static string _accessToken;

        public static void Import(ImportResult importResult)
        {
            // Without periods, both dates are required. This check catches the case where both are
            // missing, and the next one catches a single missing date, each with its own message.
            if (string.IsNullOrEmpty(importResult.ScriptInfo.LundaTechAPITransactions.Periods)) // No certain periods
            {
                // User has to use bookdate period as filter parameter
                if (importResult.ScriptInfo.LundaTechAPITransactions.DateFrom == null
                    && importResult.ScriptInfo.LundaTechAPITransactions.DateTo == null)
                    throw new Exception("Values ​​for periods or from and to dates are missing!");
            }

            if (string.IsNullOrEmpty(importResult.ScriptInfo.LundaTechAPITransactions.Periods))//Only books in intervals allowed
            {
                if (importResult.ScriptInfo.LundaTechAPITransactions.DateFrom == null
                    || importResult.ScriptInfo.LundaTechAPITransactions.DateTo == null)
                    throw new Exception("Values ​​for from and to dates are missing!");
            }

            // Periods and dates exclude each other, so after these checks exactly one branch below
            // runs.
            if (!string.IsNullOrEmpty(importResult.ScriptInfo.LundaTechAPITransactions.Periods)) // Only books in certain periods allowed
            {
                if( importResult.ScriptInfo.LundaTechAPITransactions.DateFrom != null || importResult.ScriptInfo.LundaTechAPITransactions.DateTo != null)
                    throw new Exception("Only parameters for periods or from and to date are allowed!");
            }

            try
            {
                if (importResult.ScriptInfo.LundaTechAPITransactions.DateFrom != null
                    && importResult.ScriptInfo.LundaTechAPITransactions.DateTo != null)
                {
                    GetByDate(importResult, _accessToken, importResult.ScriptInfo.LundaTechAPITransactions.DateFrom, importResult.ScriptInfo.LundaTechAPITransactions.DateTo);
                }
                else if (!string.IsNullOrEmpty(importResult.ScriptInfo.LundaTechAPITransactions.Periods))
                {
                    GetByPeriod(importResult, _accessToken);
                }
            }
            catch (Exception ex)
            {
                // Only the inner exception's message is kept in the rethrown exception.
                throw new Exception("Error getting API response: " + ex.Message);
            }
        }

        private static void GetByPeriod(ImportResult importResult, string accessToken)
        {
            string entityIds = importResult.ScriptInfo.LundaTechAPITransactions.EntityIds;
            string accounts = importResult.ScriptInfo.LundaTechAPITransactions.Accounts;
            string periods = importResult.ScriptInfo.LundaTechAPITransactions.Periods;
            string columns = importResult.ScriptInfo.LundaTechAPITransactions.Columns;

            string requestURI = CreateRequestURIByPeriod(entityIds, accounts, periods, columns);
            string response = "";

            // The lambda writes the captured response, so reading it is only valid after the task
            // has completed.
            Task requestTask = Task.Run(async () => 
            {
                response = await OAuth2Handler.GetAPIResponse(requestURI, accessToken);
            });

            // Cancellation is checked every 10 ms. On cancel, an empty table is published, the
            // request is marked done and the task is left running.
            while (!requestTask.IsCompleted)
            {
                if (importResult.CancelImportProcess)
                {
                    importResult.Result = new DataTable();
                    importResult.APIProcessingInfo.RequestDone = true;
                    return;
                }
                Thread.Sleep(10);
            }
            // Rethrows an exception from the request, so a failed call surfaces here.
            requestTask.GetAwaiter().GetResult();

            DataTable dt = API.JsonUtility.FlattenJsonToDataTable(response);
            dt = API.LundaTechCommon.RenameColumns(dt, importResult);
            importResult.Result = dt;
            importResult.APIProcessingInfo.RequestDone = true;
        }

        private static void GetByDate(ImportResult importResult, string accessToken, DateTime? dateFrom, DateTime? dateTo = null)
        {
            string accounts = importResult.ScriptInfo.LundaTechAPITransactions.Accounts;
            string columns = importResult.ScriptInfo.LundaTechAPITransactions.Columns;
            string entityIds = importResult.ScriptInfo.LundaTechAPITransactions.EntityIds;

            string response = "";

            // Window length in days. Both ends of a window are inclusive, so each window spans
            // interval days and the next one starts interval days later.
            int interval = 25;
            DataTable dt = new DataTable();
            int i = 0;

            // Example: 2024-01-01 to 2024-02-10 gives the windows Jan 1–Jan 25 and Jan 26–Feb 10,
            // the second clipped to dateTo. A start after the end still yields one request,
            // clipped to dateTo, before the loop stops.
            DateTime fromDate = (DateTime)dateFrom;
            DateTime toDate = fromDate.AddDays(interval - 1);

            if (toDate > dateTo.Value)
                toDate = (DateTime)dateTo;

            while (true)
            {
                string requestURI = CreateRequestURIByDate(entityIds, accounts, fromDate, toDate, columns);
               // Exposes the window being fetched on APIProcessingInfo.
               importResult.APIProcessingInfo.RequestDateFrom = fromDate;
               importResult.APIProcessingInfo.RequestDateTo = toDate;

                Task requestTask = Task.Run(async () =>
                {
                    response = await OAuth2Handler.GetAPIResponse(requestURI, accessToken);
                });

                // Each window is awaited before the next is built, so windows are fetched one at a
                // time. On cancel the method returns with an empty Result.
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

                DataTable tempDt = API.JsonUtility.FlattenJsonToDataTable(response);
                // Empty chunks are skipped because they have no columns. The first non-empty chunk
                // becomes the table, and later ones are merged. Since no primary key is set, the
                // merge appends rows and adds any columns the table lacks.
                if (tempDt.Rows.Count > 0)
                {
                    importResult.APIProcessingInfo.ProcessedTransactions += tempDt.Rows.Count;
                    if (i == 0)
                    {
                        dt = tempDt.Copy();
                    }
                    else
                    {
                        dt.Merge(tempDt.Copy());
                    }
                    i += 1;
                }


                // The window end equals dateTo only once it has been clipped, which ends the loop.
                // Otherwise both bounds move forward by interval days.
                if (toDate == dateTo)
                {
                    break;
                }
                else
                {
                    fromDate = fromDate.AddDays(interval);
                    toDate = toDate.AddDays(interval);
                    if (toDate > dateTo)
                        toDate = (DateTime)dateTo;
                }
            }

            // If every chunk was empty, dt has no columns and RenameColumns builds one string
            // column per setting.
            dt = API.LundaTechCommon.RenameColumns(dt, importResult);
            importResult.Result = dt;
            importResult.APIProcessingInfo.RequestDone = true;
        }

        private static string CreateRequestURIByPeriod(string entityIds, string accounts, string periods, string columns)
        {
            StringBuilder sb = new StringBuilder();

            sb.Append(ApiHosts.LundaTech + "/api/connect/read/transaction?");
            sb.Append("$filter=");

            // Clauses are joined with "and" in the order entity, account, period, e.g.
            // (entityQualifier eq 'E1') and (accountQualifier eq '3000') and (period eq 202401).
            if (!string.IsNullOrEmpty(entityIds))
            {
                sb.Append(LundaTechCommon.ConvertStringToOdataFilterStrings(_entityApiName, entityIds));
                sb.Append(" and ");
            }
            if (!string.IsNullOrEmpty(accounts))
            {
                sb.Append(LundaTechCommon.ConvertStringToOdataFilterStrings(_accountApiName, accounts));
                sb.Append(" and ");
            }
            sb.Append(LundaTechCommon.ConvertStringToOdataFilterNumerics(_periodApiName, periods));

            if (!string.IsNullOrEmpty(columns))
            {
                sb.Append("&$select=");
                sb.Append(columns);
            }


            return sb.ToString();
        }

        private static string CreateRequestURIByDate(string entityIds, string accounts, DateTime fromDate, DateTime toDate, string columns)
        {
            StringBuilder sb = new StringBuilder();

            sb.Append(ApiHosts.LundaTech + "/api/connect/read/transaction?");
            sb.Append("$filter=");
            // Both bounds are inclusive, e.g. bookDate ge 2024-01-01 and bookDate le 2024-01-25,
            // followed by any entity and account clauses.
            sb.Append(_bookDateApiName);
            sb.Append(" ge ");
            sb.Append(fromDate.ToString("yyyy-MM-dd"));
            sb.Append(" and ");
            sb.Append(_bookDateApiName);
            sb.Append(" le ");
            sb.Append(toDate.ToString("yyyy-MM-dd"));

            if (!string.IsNullOrEmpty(entityIds))
            {
                sb.Append(" and ");
                sb.Append(LundaTechCommon.ConvertStringToOdataFilterStrings(_entityApiName, entityIds));
            }
            if (!string.IsNullOrEmpty(accounts))
            {
                sb.Append(" and ");
                sb.Append(LundaTechCommon.ConvertStringToOdataFilterStrings(_accountApiName, accounts));
            }

            if (!string.IsNullOrEmpty(columns))
            {
                sb.Append("&$select=");
                sb.Append(columns);
            }

            return sb.ToString();
        }
    }
}
