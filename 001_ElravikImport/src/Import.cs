/*
 * Runs one import end to end and records the outcome on the ImportResult instead of throwing. The
 * script is parsed, then CImportHandler fetches or parses the data, and for non-SQL types the six
 * MethodSteps handlers run in order before optional cell cleaning. A failure at any stage sets
 * Status.Error and an exception category, then stops. The class also obtains an OAuth2 access
 * token and stores one token in static fields of both LT importer classes.
 */
using System;
using Newtonsoft.Json;
using System.Threading.Tasks;
using Elravik.Import.API;
using System.Security.Cryptography.X509Certificates;

namespace Elravik.Import
{
    public  class Import
    {
        /// <summary>
        /// Invalid Base64 throws here, before any status is set.
        /// </summary>
        public void ExecuteImport(ImportResult importResult, string script,string fileName, String fileContentBase64, bool cleanResult = false)
        {
            importResult.FileContentByteArray = Convert.FromBase64String(fileContentBase64);
            importResult.FileName = fileName;
            Execute(importResult, script,cleanResult);
        }
        public void Execute(ImportResult importResult, string script, bool cleanResult = false)
        {
            // A result already marked Error is left unchanged, so Execute does nothing.
            if (importResult.StatusValue == ImportResult.Status.Error)
                return;

            importResult.StatusValue = ImportResult.Status.Active;

            try
            {
                importResult.ScriptInfo = new CScriptInfoHandler().ReadScriptInfo(script);
            }
            catch (Exception e)
            {
                // A script error stops the run before any import is attempted.
                importResult.StatusValue = ImportResult.Status.Error;
                importResult.ExceptionType = ImportResult.Exception.General;
                importResult.GeneralException = new GeneralException() {Info = "Reading script error", ExceptionMessage = e.Message};
                return;
            }

            try
            {
                new CImportHandler().Import(importResult);
            }
            catch (Exception e)
            {
                importResult.StatusValue = ImportResult.Status.Error;
                importResult.ExceptionType = ImportResult.Exception.General;
                importResult.GeneralException = new GeneralException() { Info = "Importing error", ExceptionMessage = e.Message };
                return;
            }

            // SQL types skip the method steps, and their rows are counted as the importer left
            // them.
            if (importResult.ScriptInfo.Type != "MSSQL" &&
                importResult.ScriptInfo.Type != "ODBC" &&
                importResult.ScriptInfo.Type != "OLEDB" &&
                importResult.ScriptInfo.Type != "NPG")
            {
                try
                {
                    // The six handlers run in this fixed order on the same importResult, so each
                    // sees the previous one's changes.
                    new MethodSteps.CFirstMethodsHandler().Run(importResult);
                    new MethodSteps.CSecondMethodsHandler().Run(importResult);
                    new MethodSteps.CThirdMethodsHandler().Run(importResult);
                    new MethodSteps.CFourthMethodsHandler().Run(importResult);
                    new MethodSteps.CFifthMethodHandler().Run(importResult);
                    new MethodSteps.CSixthMethodHandler().Run(importResult);
                }
                catch
                {
                    // Method failures set no GeneralException, only the Method category plus the
                    // row count at the moment of failure.
                    importResult.StatusValue = ImportResult.Status.Error;
                    importResult.ExceptionType = ImportResult.Exception.Method;
                    importResult.ImportedRowsCount = importResult.Result.Rows.Count;
                    return;
                }
            }
            // Cleaning runs after the method steps, so those steps see untrimmed values.
            if(cleanResult)
            CleanResultFromWhiteSpacesAndLineEndings(importResult);

            importResult.ImportedRowsCount = importResult.Result.Rows.Count;
            importResult.StatusValue = ImportResult.Status.Done;
        }
        /// <summary>
        /// Parses without importing and, unlike Execute, throws, prefixing the message with 'Script
        /// error: '.
        /// </summary>
        public ScriptInfo GetScriptInfo(string script)
        {
            try
            {
                return new CScriptInfoHandler().ReadScriptInfo(script);
            }
            catch (Exception e)
            {
                throw new Exception("Script error: " + e.Message);
            }
        }
        public void CleanResultFromWhiteSpacesAndLineEndings(ImportResult importResult)
        {
            if (importResult.Result == null)
                return;

            foreach (System.Data.DataRow row in importResult.Result.Rows)
            {
                foreach (System.Data.DataColumn column in importResult.Result.Columns)
                {
                    // DBNull cells give an empty string and are skipped. Other cells are trimmed
                    // and lose every CR and LF, so 'a', line break, 'b' becomes 'ab'.
                    string value = row[column].ToString();
                    if (!string.IsNullOrEmpty(value))
                        row[column] = value.Trim().Replace("\r", "").Replace("\n", "");
                }
            }
        }
        public string GetLundaTechOAuth2AccessToken(string accessTokenURL, string clientId, string clientSecret)
        {
            string scope = "odata";
            string accessToken = "";
            try
            {
                // The async request runs on a pool thread and Wait blocks until it ends, so
                // callers get a plain string; the scope is always 'odata'.
                Task task = Task.Run(async () =>
                {
                    accessToken = await OAuth2Handler.GetAccessToken(accessTokenURL, clientId, clientSecret, scope);
                });
                task.Wait();
            }
            catch (Exception e)
            {
                throw new Exception("Error getting access token: " + e.Message);
            }
            return accessToken;
        }
        public void SetLundaTechAccess(string accessToken)
        {
            // One token is shared by both LT importer classes, and each call replaces it for both.
            LundaTechTransactions._accessToken = accessToken;
            LundaTechBalances._accessToken = accessToken;
        }

    }
}
