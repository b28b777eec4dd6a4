/*
 * Applies the per-cell formatting and arithmetic methods to every row of the result table. This
 * pass has no method-type gate, so it always walks all rows and checks the cancel flag before each
 * one. Every method string of every column setting is offered to six executors in a fixed order:
 * FormatNumeric, FormatDate, FormatPeriod, Multiply, Calculate and Round. Each acts only when the
 * string begins with its own name and an opening parenthesis, so at most one acts on a given
 * string, and the order of a column's Methods list is the order its cell is changed in.
 */
using Elravik.Import.Methods;
using System;

namespace Elravik.Import.MethodSteps
{
    class CFourthMethodsHandler
    {

        ImportResult _importResult;

        #region CFourthMethodsHandler:Run

        /// <summary>
        /// La stå som klasse for å kunne legge inn kontrollwimpel, enklere å sjekke å analysere etc.
        /// </summary>
        /// <param name="importResult"></param>
        public void Run(ImportResult importResult)
        {
            _importResult = importResult;

            {
                int rowIndex = 0;
                // Rows are visited in table order, with rowIndex counting from 0. An empty table
                // leaves Processed unchanged and logs no diagnostics.
                foreach (System.Data.DataRow dr in _importResult.Result.Rows)
                {

                    // Cancelling returns at once, so the rows from here on are neither processed
                    // nor counted in Processed.
                    if (_importResult.CancelImportProcess) return;

                    foreach (ScriptInfo.ColumnAndMethodsSettings columnsSetting in _importResult.ScriptInfo.ColumnsSettings)
                    {
                        foreach (string method in columnsSetting.Methods)
                        {
                            // The text is captured once before the six calls, and because at most
                            // one executor acts, it is still the current cell text for whichever
                            // one does. A DBNull cell gives an empty string. A ColumnName missing
                            // from the table makes this indexer throw outside any executor's try,
                            // so no MethodException is written for it.
                            string content = dr[columnsSetting.ColumnName].ToString();
                            string colName = columnsSetting.ColumnName;
                            // FormatNumeric, FormatDate, FormatPeriod and Multiply also receive
                            // the captured text. A throw from any of the six ends the whole pass
                            // at this row.
                            ExecuteFormatNumeric(dr, rowIndex, method, content, colName);
                            ExecuteFormatDate(dr, rowIndex, method, content, colName);
                            ExecuteFormatPeriod(dr, rowIndex, method, content, colName);
                            ExecuteMultiply(dr, rowIndex, method, content, colName);
                            ExecuteCalculate(dr, rowIndex, method, content, colName);
                            ExecuteRound(dr, rowIndex, method, content, colName);
                        }
                    }
                    // Processed is counted once per row, however many methods ran on it.
                    _importResult.Processed++;
                    rowIndex++;
                }
            }
        }
        #endregion CFourthMethodsHandler:Run

        #region CFourthMethodsHandler:Supporting Methods

        #region Execute...

        void ExecuteFormatNumeric(System.Data.DataRow dr, int rowIndex, string method, string content, string columnName)
        {
            try
            {
                string methodText = "FormatNumeric(";
                // The prefix must match exactly at position 0 and is case-sensitive.
                // "FormatNumeric(2)" matches, while " FormatNumeric(2)" with a leading space, or
                // "formatnumeric(2)", does not. Padding keeps Substring from failing on strings
                // shorter than the prefix.
                if (method.PadRight(methodText.Length, ' ').Substring(0, methodText.Length) == methodText)
                {
                    // Only row 0 logs diagnostics, so each method string appears once per column,
                    // not once per row.
                    if (rowIndex == 0)
                        _importResult.MethodsDiagnostics.Add(new MethodsDiagnostics { ColumnName = columnName, Method = method });
                    FormatNumeric.Execute(dr, method, content, columnName);
                }

            }
            catch (Exception ex)
            {
                // The record keeps the row, column and cell text. The rethrown Exception carries
                // only the message, so callers must read MethodException for the details.
                _importResult.MethodException = new MethodException
                {
                    MethodType = "FormatNumeric",
                    Column = columnName,
                    Content = content,
                    ErrorRow = rowIndex,
                    ExceptionMessage = ex.Message,
                    Method = method
                };
                throw new Exception(ex.Message);
            }
        }

        void ExecuteFormatDate(System.Data.DataRow dr, int rowIndex, string method, string content, string columnName)
        {
            try
            {
                string methodText = "FormatDate(";
                // "FormatDate(" differs from "FormatNumeric(" and "FormatPeriod(" at the seventh
                // character, so no string can match two of them.
                if (method.PadRight(methodText.Length, ' ').Substring(0, methodText.Length) == methodText)
                {
                    if (rowIndex == 0)
                        _importResult.MethodsDiagnostics.Add(new MethodsDiagnostics { ColumnName = columnName, Method = method });
                    FormatDate.Execute(dr, method, content, columnName);
                }

            }
            catch (Exception ex)
            {
                _importResult.MethodException = new MethodException
                {
                    MethodType = "FormatDate",
                    Column = columnName,
                    Content = content,
                    ErrorRow = rowIndex,
                    ExceptionMessage = ex.Message,
                    Method = method
                };
                throw new Exception(ex.Message);
            }
        }

        void ExecuteFormatPeriod(System.Data.DataRow dr, int rowIndex, string method, string content, string columnName)
        {
            try
            {
                string methodText = "FormatPeriod(";
                if (method.PadRight(methodText.Length, ' ').Substring(0, methodText.Length) == methodText)
                {
                    if (rowIndex == 0)
                        _importResult.MethodsDiagnostics.Add(new MethodsDiagnostics { ColumnName = columnName, Method = method });
                    FormatPeriod.Execute(dr, method, content, columnName);
                }

            }
            catch (Exception ex)
            {
                _importResult.MethodException = new MethodException
                {
                    MethodType = "FormatPeriod",
                    Column = columnName,
                    Content = content,
                    ErrorRow = rowIndex,
                    ExceptionMessage = ex.Message,
                    Method = method
                };
                throw new Exception(ex.Message);
            }
        }

        void ExecuteMultiply(System.Data.DataRow dr, int rowIndex, string method, string content, string columnName)
        {
            try
            {
                string methodText = "Multiply(";
                // Every prefix ends in "(", so a name that only begins with one, such as
                // "Multiplyx(", is not taken for it.
                if (method.PadRight(methodText.Length, ' ').Substring(0, methodText.Length) == methodText)
                {
                    if (rowIndex == 0)
                        _importResult.MethodsDiagnostics.Add(new MethodsDiagnostics { ColumnName = columnName, Method = method });
                    Multiply.Execute(dr, method, content, columnName);
                }

            }
            catch (Exception ex)
            {
                _importResult.MethodException = new MethodException
                {
                    MethodType = "Multiply",
                    Column = columnName,
                    Content = content,
                    ErrorRow = rowIndex,
                    ExceptionMessage = ex.Message,
                    Method = method
                };
                throw new Exception(ex.Message);
            }
        }



        void ExecuteCalculate(System.Data.DataRow dr, int rowIndex, string method, string content, string columnName)
        {
            try
            {
                string methodText = "Calculate(";
                if (method.PadRight(methodText.Length, ' ').Substring(0, methodText.Length) == methodText)
                {
                    if (rowIndex == 0)
                        _importResult.MethodsDiagnostics.Add(new MethodsDiagnostics { ColumnName = columnName, Method = method });
                    // Calculate and Round receive the row and column but not the captured cell
                    // text.
                    Calculate.Execute(dr, method, columnName);
                }

            }
            catch (Exception ex)
            {
                _importResult.MethodException = new MethodException
                {
                    MethodType = "Calculate",
                    Column = columnName,
                    Content = content,
                    ErrorRow = rowIndex,
                    ExceptionMessage = ex.Message,
                    Method = method
                };
                throw new Exception(ex.Message);
            }
        }

        void ExecuteRound(System.Data.DataRow dr, int rowIndex, string method, string content, string columnName)
        {
            try
            {
                string methodText = "Round(";
                if (method.PadRight(methodText.Length, ' ').Substring(0, methodText.Length) == methodText)
                {
                    if (rowIndex == 0)
                        _importResult.MethodsDiagnostics.Add(new MethodsDiagnostics { ColumnName = columnName, Method = method });
                    Round.Execute(dr, method, columnName);
                }

            }
            catch (Exception ex)
            {
                _importResult.MethodException = new MethodException
                {
                    MethodType = "Round",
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

        #endregion CFourthMethodsHandler:Supporting Methods


    }
}
