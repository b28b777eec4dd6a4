/*
 * Fetches closing balances from the ApiHosts.LundaTech host and stores them as
 * importResult.Result. Import checks that periods are set and calls GetBalances, which builds the
 * OData query with CreateRequestURI. GetBalances runs the HTTP call on a pool thread and polls for
 * cancellation while it waits. The JSON body is flattened by JsonUtility, and its columns are
 * renamed by position from the script's column settings. The static _accessToken is passed as the
 * bearer token, so it has to hold a token before Import runs.
 */
using System;
using System.Data;
using System.Threading;
using System.Threading.Tasks;
using System.Text;

namespace Elravik.Import.API
{
    class LundaTechBalances
    {
        private static string _entityApiName = "entityQualifier";
        private static string _periodApiName = "period";

        public static string _accessToken;

        public static void Import(ImportResult importResult)
        {
            if (string.IsNullOrEmpty(importResult.ScriptInfo.LundaTechAPIBalances.Periods))
            {
                throw new Exception("Values ​​for periods are missing!");
            }

            try
            {
                GetBalances(importResult, _accessToken);
            }
            catch (Exception ex)
            {
                throw new Exception("Error: " + ex.Message);
            }
        }

        private static void GetBalances(ImportResult importResult, string accessToken)
        {
            string entityQualifier = importResult.ScriptInfo.LundaTechAPIBalances.EntityIds;
            string columns = importResult.ScriptInfo.LundaTechAPIBalances.Columns;
            string periods = importResult.ScriptInfo.LundaTechAPIBalances.Periods;

            string requestURI = CreateRequestURI(entityQualifier, periods, columns);

            string response = "";

            Task requestTask = Task.Run(async () =>
            {
                response = await OAuth2Handler.GetAPIResponse(requestURI, accessToken);
            });

            // Checks the cancel flag every 10 ms. On cancel it publishes an empty table and marks
            // the request done without waiting for the task.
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
            // Rethrows any exception from the request task, which Import then wraps with an
            // "Error: " prefix.
            requestTask.GetAwaiter().GetResult();

            DataTable dt = API.JsonUtility.FlattenJsonToDataTable(response);
            dt = API.LundaTechCommon.RenameColumns(dt, importResult);
            importResult.Result = dt;
            importResult.APIProcessingInfo.RequestDone = true;
        }

        private static string CreateRequestURI(string entityIds, string periods, string columns)
        {
            StringBuilder sb = new StringBuilder();

            // Example: entity ids "E1,E2" and periods "202301" give $filter=(entityQualifier eq
            // 'E1' or entityQualifier eq 'E2') and (period eq 202301).
            sb.Append(ApiHosts.LundaTech + "/api/connect/read/closingbalance?");
            sb.Append("$filter=");

            if (!string.IsNullOrEmpty(entityIds))
            {
                sb.Append(LundaTechCommon.ConvertStringToOdataFilterStrings(_entityApiName, entityIds));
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
    }
}
