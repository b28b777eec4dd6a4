/*
 * Applies the end-stage row methods. EndExcludeRow decides which rows to drop, while EndMerge and
 * EndIfITFC are handed the row itself. The pass runs only when the script's method-type list names
 * one of the three. It walks every row, skipping those already deleted, and for each method string
 * asks EndExcludeRow first; EndMerge and EndIfITFC are tried only when that returns no row index.
 * Flagged indices are gathered during the walk and deleted only after it, so the positions used as
 * indices stay fixed while the loop runs.
 */
using Elravik.Import.Methods;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Elravik.Import.MethodSteps
{
    class CSixthMethodHandler
    {
        ImportResult _importResult;

        #region CSixthMethodHandler:Run

        /// <summary>
        /// La stå som klasse for å kunne legge inn kontrollwimpel, enklere å sjekke å analysere etc.
        /// </summary>
        /// <param name="importResult"></param>
        public void Run(ImportResult importResult)
        {
            _importResult = importResult;

            if (!IsScriptContainsMethods())
                return;

            int rowIndex = 0;
            // Holds the indices of rows to drop. One row can be added more than once when several
            // method strings flag it.
            List<int> rowsId = new List<int>();
            foreach (System.Data.DataRow dr in _importResult.Result.Rows)
            {
                // Cancelling returns before the deletion step, so the rows flagged so far are kept
                // and AcceptChanges is not called.
                if (_importResult.CancelImportProcess) return;

                // A row already marked deleted cannot be read; it keeps its index and is skipped.
                if (dr.RowState == System.Data.DataRowState.Deleted)
                {
                    rowIndex++;
                    continue;
                }

                foreach (ScriptInfo.ColumnAndMethodsSettings columnsSetting in _importResult.ScriptInfo.ColumnsSettings)
                {
                    foreach (string method in columnsSetting.Methods)
                    {
                        string content = dr[columnsSetting.ColumnName].ToString();
                        string colName = columnsSetting.ColumnName;

                        // A non-null result means this string matched EndExcludeRow and asked for
                        // the row to go. The other two executors are then skipped for this string
                        // only, and later strings on the same row still run.
                        int? rowId = ExecuteEndExcludeRow(rowIndex, method, content, colName);
                        if (rowId != null)
                        {
                            rowsId.Add((int)rowId);
                        }
                        else
                        {
                            // Reached both for strings that are not EndExcludeRow and for
                            // EndExcludeRow strings whose check returned false.
                            ExecuteEndMerge(dr, rowIndex, method, content, colName);
                            ExecuteEndIfITFC(dr, rowIndex, method, content, colName);
                        }
                    }
                }
                _importResult.Processed++;
                rowIndex++;
            }


            // Duplicates are removed and the indices sorted high to low, so flagged [3, 1, 3]
            // becomes [3, 1]. Deleting from the highest index down means that, if a deletion takes
            // a row out of Rows at once, the lower indices still waiting keep pointing at the same
            // rows.
            rowsId = rowsId.Distinct().ToList().OrderByDescending(x=>x).ToList();

            foreach (int x in rowsId)
            {
                _importResult.Result.Rows[x].Delete();
            }

            // AcceptChanges removes the rows marked deleted and commits all other pending changes,
            // so later code sees only the kept rows.
            _importResult.Result.AcceptChanges();

        }
        #endregion CSixthMethodHandler:Run

        #region CSixthMethodHandler:Supporting Methods

        private bool IsScriptContainsMethods()
        {
            if (_importResult.ScriptInfo.MethodTypesInScript.Contains("EndExcludeRow"))
                return true;
            if (_importResult.ScriptInfo.MethodTypesInScript.Contains("EndMerge"))
                return true;
            if (_importResult.ScriptInfo.MethodTypesInScript.Contains("EndIfITFC"))
                return true;

            return false;
        }



        #region Execute...

        int? ExecuteEndExcludeRow(int rowIndex, string method, string content, string columnName)
        {
            try
            {
                string methodText = "EndExcludeRow(";
                if (method.PadRight(methodText.Length, ' ').Substring(0, methodText.Length) == methodText)
                {
                    if (rowIndex == 0)
                        _importResult.MethodsDiagnostics.Add(new MethodsDiagnostics { ColumnName = columnName, Method = method });
                    // The decision is made from the cell text and the method string, and true
                    // returns this row's index.
                    if (Methods.EndExcludeRow.Execute(method, content))
                    {
                        return rowIndex;
                    }
                }

            }
            catch (Exception ex)
            {
                _importResult.MethodException = new MethodException
                {
                    MethodType = "EndExcludeRow",
                    Column = columnName,
                    Content = content,
                    ErrorRow = rowIndex,
                    ExceptionMessage = ex.Message,
                    Method = method
                };
                throw new Exception(ex.Message);
            }

            // default for int? is null, which means the row is kept or the string was not an
            // EndExcludeRow string.
            return default;
        }


        void ExecuteEndMerge(System.Data.DataRow dr, int rowIndex, string method, string content, string columnName)
        {
            try
            {
                string methodText = "EndMerge(";
                if (method.PadRight(methodText.Length, ' ').Substring(0, methodText.Length) == methodText)
                {
                    if (rowIndex == 0)
                        _importResult.MethodsDiagnostics.Add(new MethodsDiagnostics { ColumnName = columnName, Method = method });
                    EndMerge.Execute(dr, method, columnName);
                }

            }
            catch (Exception ex)
            {
                _importResult.MethodException = new MethodException
                {
                    MethodType = "EndMerge",
                    Column = columnName,
                    Content = content,
                    ErrorRow = rowIndex,
                    ExceptionMessage = ex.Message,
                    Method = method
                };
                throw new Exception(ex.Message);
            }
        }


        void ExecuteEndIfITFC(System.Data.DataRow dr, int rowIndex, string method, string content, string columnName)
        {
            try
            {
                string methodText = "EndIfITFC(";
                if (method.PadRight(methodText.Length, ' ').Substring(0, methodText.Length) == methodText)
                {
                    if (rowIndex == 0)
                        _importResult.MethodsDiagnostics.Add(new MethodsDiagnostics { ColumnName = columnName, Method = method });
                    EndIfITFC.Execute(dr, method, columnName);
                }

            }
            catch (Exception ex)
            {
                _importResult.MethodException = new MethodException
                {
                    MethodType = "EndIfITFC",
                    Column = columnName,
                    Content = content,
                    ErrorRow = rowIndex,
                    ExceptionMessage = ex.Message,
                    Method = method
                };
                throw new Exception(ex.Message);
            }
        }
        #endregion Execute...

        #endregion CSixthMethodHandler:Supporting Methods


    }
}
