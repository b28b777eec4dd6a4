/*
 * Runs the PKSumTotal and PKSumGroup methods, once per matching method string rather than per row,
 * and only when the script's method-type list names either of them. Run stores the shared
 * ImportResult in a field that the helpers read, so the field must be set before they run. Each
 * method string of each column setting is offered to both executors, and at most one of them acts
 * on it because their prefixes differ. A failure is recorded in MethodException and rethrown as a
 * new Exception that carries only the message.
 */
using Elravik.Import.Methods;
using System;
using System.Linq;

namespace Elravik.Import.MethodSteps
{
    class CFifthMethodHandler
    {
        ImportResult _importResult;

        #region CFifthMethodHandler:Run

        /// <summary>
        /// La stå som klasse for å kunne legge inn kontrollwimpel, enklere å sjekke å analysere etc.
        /// </summary>
        /// <param name="importResult"></param>
        public void Run(ImportResult importResult)
        {
            _importResult = importResult;

            if (IsScriptContainsPKSumMethods())
            {
                foreach (ScriptInfo.ColumnAndMethodsSettings columnsSetting in _importResult.ScriptInfo.ColumnsSettings)
                {
                    foreach (string method in columnsSetting.Methods)
                    {
                        string colName = columnsSetting.ColumnName;
                        ExecutePKSumTotal(method, colName);
                        ExecutePKSumGroup(method, colName);
                    }
                }
            }
        }

        #endregion CFifthMethodHandler:Run

        #region CFifthMethodHandler:Supporting methods

        private bool IsScriptContainsPKSumMethods()
        {
            if (_importResult.ScriptInfo.MethodTypesInScript.Contains("PKSumTotal"))
                return true;
            if (_importResult.ScriptInfo.MethodTypesInScript.Contains("PKSumGroup"))
                return true;

            return false;
        }

        private void ExecutePKSumTotal(string method, string columnName)
        {
            try
            {
                string methodText = "PKSumTotal(";
                // PadRight makes the string at least as long as the prefix, so Substring cannot
                // run past its end. "PKSum" becomes "PKSum" plus six spaces and does not equal
                // "PKSumTotal(", while "PKSumTotal(A)" yields "PKSumTotal(". The comparison is
                // ordinal and case-sensitive.
                if (method.PadRight(methodText.Length, ' ').Substring(0, methodText.Length) == methodText)
                {
                    // This is logged on every match, because this pass has no row loop that could
                    // limit it to the first row.
                    _importResult.MethodsDiagnostics.Add(new MethodsDiagnostics { ColumnName = columnName, Method = method });
                    PKSumTotal.Execute(_importResult, method);
                }
            }
            catch (Exception ex)
            {
                // There is no ErrorRow or Content here, because the method is given the whole
                // import result rather than one cell.
                _importResult.MethodException = new MethodException
                {
                    MethodType = "PKSumTotal",
                    Column = columnName,
                    ExceptionMessage = ex.Message,
                    Method = method
                };
                throw new Exception(ex.Message);
            }
        }

        private void ExecutePKSumGroup(string method, string columnName)
        {
            try
            {
                string methodText = "PKSumGroup(";
                if (method.PadRight(methodText.Length, ' ').Substring(0, methodText.Length) == methodText)
                {
                    _importResult.MethodsDiagnostics.Add(new MethodsDiagnostics { ColumnName = columnName, Method = method });
                    PKSumGroup.Execute(_importResult, method);
                }
            }
            catch (Exception ex)
            {
                _importResult.MethodException = new MethodException
                {
                    MethodType = "PKSumGroup",
                    Column = columnName,
                    ExceptionMessage = ex.Message,
                    Method = method
                };
                throw new Exception(ex.Message);
            }
        }

        #endregion CFifthMethodHandler:Supporting methods


    }
}
