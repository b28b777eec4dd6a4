/*
 * Runs the collection methods, which are handed the whole result table at once instead of one row,
 * and only when the script's method-type list names at least one of the six Collect variants. The
 * cancel flag is checked once before the pass, and Processed grows by exactly one for the whole
 * pass. Each method string of each column setting is offered to six executors in turn. An executor
 * passes the string, the table and the column name on when the string starts with its own prefix.
 * It records a failure in MethodException without row or cell, then rethrows the message.
 */
using System;
using System.Linq;

namespace Elravik.Import.MethodSteps
{
    class CSecondMethodsHandler
    {

        ImportResult _importResult;

        #region CSecondMethodsHandler:Run

        /// <summary>
        /// La stå som klasse for å kunne legge inn kontrollwimpel, enklere å sjekke å analysere etc.
        /// </summary>
        /// <param name="importResult"></param>
        public void Run(ImportResult importResult)
        {
            _importResult = importResult;

            if (IsScriptContainsCollections())
            {
                {
                    // Cancelling before the pass skips it entirely, and once the pass has started
                    // the flag is not checked again.
                    if (_importResult.CancelImportProcess) return;

                    // Method strings run in the order of the column settings and then of each
                    // column's Methods list. A throw from any executor stops the rest.
                    foreach (ScriptInfo.ColumnAndMethodsSettings columnsSetting in _importResult.ScriptInfo.ColumnsSettings)
                    {
                        foreach (string method in columnsSetting.Methods)
                        {
                            string colName = columnsSetting.ColumnName;
                            // Because every prefix ends in "(", at most one executor acts on a
                            // method string. "CollectEOF(x)" does not match "Collect(" because its
                            // eighth character is "E", not "(", and "CollectRowEOF(" is kept apart
                            // from "CollectRow(" in the same way.
                            ExecuteCollect(method, colName);
                            ExecuteCollectAndBreak(method, colName);
                            ExecuteCollectEOF(method, colName);
                            ExecuteCollectAndBreakEOF(method, colName);
                            ExecuteCollectRow(method, colName);
                            ExecuteCollectRowEOF(method, colName);
                        }
                    }
                    // This is one increment for the whole pass, not one per row.
                    _importResult.Processed++;
                }
            }
        }

        #endregion CSecondMethodsHandler:Run

        #region CSecondMethodsHandler:Supporting methods

        /// <summary>
        /// Returns true as soon as one of the six names is found. An empty list means the whole
        /// pass is skipped.
        /// </summary>
        private bool IsScriptContainsCollections()
        {
            // List.Contains compares exactly and case-sensitively, so only a type name spelled
            // exactly as tested enables the pass.
            if (_importResult.ScriptInfo.MethodTypesInScript.Contains("Collect"))
                return true;
            if (_importResult.ScriptInfo.MethodTypesInScript.Contains("CollectAndBreak"))
                return true;
            if (_importResult.ScriptInfo.MethodTypesInScript.Contains("CollectEOF"))
                return true;
            if (_importResult.ScriptInfo.MethodTypesInScript.Contains("CollectAndBreakEOF"))
                return true;
            if (_importResult.ScriptInfo.MethodTypesInScript.Contains("CollectRow"))
                return true;
            if (_importResult.ScriptInfo.MethodTypesInScript.Contains("CollectRowEOF"))
                return true;

            return false;

        }

        private void ExecuteCollect(string method, string columnName)
        {
            try
            {
                string methodText = "Collect(";
                // Short strings are padded so that Substring stays in range. "Coll" is padded to
                // eight characters and fails the comparison instead of throwing.
                if (method.PadRight(methodText.Length, ' ').Substring(0, methodText.Length) == methodText)
                {
                    // This is logged on every match, because there is no row loop and so no
                    // first-row guard to keep it to once.
                    _importResult.MethodsDiagnostics.Add(new MethodsDiagnostics { ColumnName = columnName, Method = method });
                    // The method receives the whole Result table plus the column name, not a
                    // single row.
                    Methods.Collect.Execute(method, _importResult.Result, columnName);
                }
            }
            catch (Exception ex)
            {
                // ErrorRow and Content stay null because no single cell is involved.
                _importResult.MethodException = new MethodException
                {
                    MethodType = "Collect",
                    Column = columnName,
                    ExceptionMessage = ex.Message,
                    Method = method
                };
                // The rethrown Exception carries only the message. The method type, column and
                // method string are in MethodException.
                throw new Exception(ex.Message);
            }
        }

        private void ExecuteCollectAndBreak(string method, string columnName)
        {
            try
            {
                // Strings for CollectAndBreakEOF do not match here, because the character after
                // "CollectAndBreak" must be "(" and in them it is "E".
                string methodText = "CollectAndBreak(";
                if (method.PadRight(methodText.Length, ' ').Substring(0, methodText.Length) == methodText)
                {
                    _importResult.MethodsDiagnostics.Add(new MethodsDiagnostics { ColumnName = columnName, Method = method });
                    Methods.CollectAndBreak.Execute(method, _importResult.Result, columnName);
                }
            }
            catch (Exception ex)
            {
                _importResult.MethodException = new MethodException
                {
                    MethodType = "CollectAndBreak",
                    Column = columnName,
                    ExceptionMessage = ex.Message,
                    Method = method
                };
                throw new Exception(ex.Message);
            }
        }

        private void ExecuteCollectEOF(string method, string columnName)
        {
            try
            {
                string methodText = "CollectEOF(";
                if (method.PadRight(methodText.Length, ' ').Substring(0, methodText.Length) == methodText)
                {
                    _importResult.MethodsDiagnostics.Add(new MethodsDiagnostics { ColumnName = columnName, Method = method });
                    Methods.CollectEOF.Execute(method, _importResult.Result, columnName);
                }
            }
            catch (Exception ex)
            {
                _importResult.MethodException = new MethodException
                {
                    MethodType = "CollectEOF",
                    Column = columnName,
                    ExceptionMessage = ex.Message,
                    Method = method
                };
                throw new Exception(ex.Message);
            }
        }

        private void ExecuteCollectAndBreakEOF(string method, string columnName)
        {
            try
            {
                string methodText = "CollectAndBreakEOF(";
                if (method.PadRight(methodText.Length, ' ').Substring(0, methodText.Length) == methodText)
                {
                    _importResult.MethodsDiagnostics.Add(new MethodsDiagnostics { ColumnName = columnName, Method = method });
                    Methods.CollectAndBreakEOF.Execute(method, _importResult.Result, columnName);
                }
            }
            catch (Exception ex)
            {
                _importResult.MethodException = new MethodException
                {
                    MethodType = "CollectAndBreakEOF",
                    Column = columnName,
                    ExceptionMessage = ex.Message,
                    Method = method
                };
                throw new Exception(ex.Message);
            }
        }

        private void ExecuteCollectRow(string method, string columnName)
        {
            try
            {
                string methodText = "CollectRow(";
                if (method.PadRight(methodText.Length, ' ').Substring(0, methodText.Length) == methodText)
                {
                    _importResult.MethodsDiagnostics.Add(new MethodsDiagnostics { ColumnName = columnName, Method = method });
                    Methods.CollectRow.Execute(method, _importResult.Result, columnName);
                }
            }
            catch (Exception ex)
            {
                _importResult.MethodException = new MethodException
                {
                    MethodType = "CollectRow",
                    Column = columnName,
                    ExceptionMessage = ex.Message,
                    Method = method
                };
                throw new Exception(ex.Message);
            }
        }

        private void ExecuteCollectRowEOF(string method, string columnName)
        {
            try
            {
                // At 14 characters this is the longest prefix in the pass, and a shorter string is
                // padded to that length before the comparison.
                string methodText = "CollectRowEOF(";
                if (method.PadRight(methodText.Length, ' ').Substring(0, methodText.Length) == methodText)
                {
                    _importResult.MethodsDiagnostics.Add(new MethodsDiagnostics { ColumnName = columnName, Method = method });
                    Methods.CollectRowEOF.Execute(method, _importResult.Result, columnName);
                }
            }
            catch (Exception ex)
            {
                _importResult.MethodException = new MethodException
                {
                    MethodType = "CollectRowEOF",
                    Column = columnName,
                    ExceptionMessage = ex.Message,
                    Method = method
                };
                throw new Exception(ex.Message);
            }
        }

        #endregion CSecondMethodsHandler:Supporting methods


    }
}
