/*
 * Applies each column's method strings to every row of the result table, in row, column and method
 * order. Each method string is offered to every Execute helper, and a helper acts only when the
 * string starts with its own name plus "(". Diagnostics come from the first row only. Rows picked
 * by ExcludeRow are collected during the pass and deleted at the end, so row indexes stay aligned
 * with Rows. A failing method stores its context in MethodException and ends the run with an
 * exception.
 */
using Elravik.Import.Methods;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;

namespace Elravik.Import.MethodSteps
{
    internal class CThirdMethodsHandler
    {
        /// <summary>
        /// Set by Run before any helper runs; the helpers read settings, diagnostics and the
        /// exception slot through it.
        /// </summary>
        private ImportResult _importResult;
        public void Run(ImportResult importResult)
        {
            _importResult = importResult;
            int rowIndex = 0;
            List<int> deleteRowList = new List<int> { };

            foreach (DataRow dr in _importResult.Result.Rows)
            {
                // Cancelling returns before the deletes and AcceptChanges, so excluded rows remain
                // and the values changed so far stay unaccepted.
                if (_importResult.CancelImportProcess)
                    return;

                foreach (ScriptInfo.ColumnAndMethodsSettings columnAndMethods in _importResult.ScriptInfo.ColumnsSettings)
                {
                    foreach (string method in columnAndMethods.Methods)
                    {
                        // Read anew for each method, so a method sees the cell as earlier methods
                        // on this row left it. A DBNull cell reads as an empty string.
                        string content = dr[columnAndMethods.ColumnName].ToString();
                        string columnName = columnAndMethods.ColumnName;

                        // A selected row is recorded by index, and continue skips the other
                        // helpers for this method string only. Later methods and columns still run
                        // on that row, which is removed only after the pass.
                        int? dRow = ExecuteExcludeRow(rowIndex, method, content, columnName);
                        if (dRow != null)
                        {
                            deleteRowList.Add((int)dRow);
                            continue;
                        }

                        // Every method name ends at its only "(", so no name is a prefix of
                        // another and at most one helper below matches a given string. A string
                        // that matches none changes nothing.
                        ExecuteGetFileName(dr, rowIndex, method, content, columnName, importResult.FileName);
                        ExecuteReplace(dr, rowIndex, method, content, columnName);
                        ExecuteToday(dr, rowIndex, method, content, columnName);
                        ExecuteAddRight(dr, rowIndex, method, content, columnName);
                        ExecuteAddLeft(dr, rowIndex, method, content, columnName);
                        ExecuteTrim(dr, rowIndex, method, content, columnName);
                        ExecuteTrimStart(dr, rowIndex, method, content, columnName);
                        ExecuteTrimEnd(dr, rowIndex, method, content, columnName);
                        ExecutePadLeft(dr, rowIndex, method, content, columnName);
                        ExecutePadRight(dr, rowIndex, method, content, columnName);
                        ExecuteToUpper(dr, rowIndex, method, content, columnName);
                        ExecuteToLower(dr, rowIndex, method, content, columnName);
                        ExecuteSubstring(dr, rowIndex, method, content, columnName);
                        ExecuteMerge(dr, rowIndex, method, content, columnName);
                        ExecuteCompare(dr, rowIndex, method, content, columnName);
                        ExecuteIfITFC(dr, rowIndex, method, content, columnName);
                        ExecuteIf(dr, rowIndex, method, content, columnName);
                        ExecuteRegEx(dr, rowIndex, method, content, columnName);
                    }
                }

                // Counts every row visited, including ones marked for exclusion.
                _importResult.Processed++;
                rowIndex++;
            }

            // Duplicates arise when several methods exclude one row, and Distinct drops them.
            // Deleting from the highest index down keeps lower indexes valid even if Delete
            // removes a row at once; for example, [0, 3, 3] becomes [3, 0].
            deleteRowList = deleteRowList.Distinct().ToList().OrderByDescending(x => x).ToList();
            foreach (int i in deleteRowList)
                _importResult.Result.Rows[i].Delete();

            // Commits the deletions together with all cell changes made in the pass.
            _importResult.Result.AcceptChanges();
        }

        /// <summary>
        /// Overwrites the cell with the import file name stripped of its directory; neither the
        /// cell content nor the method's arguments are used.
        /// </summary>
        private void ExecuteGetFileName(DataRow dr, int rowIndex, string method, string content, string columnName, string importFileName)
        {
            try
            {
                const string methodText = "GetFileName(";
                // Padding first lets a method string shorter than the prefix compare without
                // Substring throwing: "If" becomes "If " and fails to match "If(". The match is
                // case-sensitive, and leading spaces defeat it.
                if (method.PadRight(methodText.Length, ' ').Substring(0, methodText.Length) == methodText)
                {
                    // Only the first row records the pair, so each column and method string is
                    // listed once, even if that row is later excluded.
                    if (rowIndex == 0)
                        _importResult.MethodsDiagnostics.Add(new MethodsDiagnostics { ColumnName = columnName, Method = method });
                    dr[columnName] = System.IO.Path.GetFileName(importFileName);
                }
            }
            catch (Exception ex)
            {
                // The context is stored before rethrowing. The new exception keeps only the
                // message, and Run stops with earlier rows already changed and no rows deleted.
                _importResult.MethodException = new MethodException { MethodType = "GetFileName", Column = columnName, Content = content, ErrorRow = rowIndex, ExceptionMessage = ex.Message, Method = method };
                throw new Exception(ex.Message);
            }
        }
        /// <summary>
        /// Returns rowIndex when ExcludeRow.Execute reports true, and null when it reports false or
        /// when the string is not an ExcludeRow( method.
        /// </summary>
        private int? ExecuteExcludeRow(int rowIndex, string method, string content, string columnName)
        {
            try
            {
                const string methodText = "ExcludeRow(";
                if (method.PadRight(methodText.Length, ' ').Substring(0, methodText.Length) == methodText)
                {
                    if (rowIndex == 0)
                        _importResult.MethodsDiagnostics.Add(new MethodsDiagnostics { ColumnName = columnName, Method = method });
                    return ExcludeRow.Execute(method, content) ? rowIndex : (int?)null;
                }
            }
            catch (Exception ex)
            {
                _importResult.MethodException = new MethodException { MethodType = "ExcludeRow", Column = columnName, Content = content, ErrorRow = rowIndex, ExceptionMessage = ex.Message, Method = method };
                throw new Exception(ex.Message);
            }
            return null;
        }
        /// <summary>
        /// Passes the row and column name rather than content, so any change to the cell happens
        /// inside Replace.Execute; nothing is assigned here.
        /// </summary>
        private void ExecuteReplace(DataRow dr, int rowIndex, string method, string content, string columnName)
        {
            try
            {
                const string methodText = "Replace(";
                if (method.PadRight(methodText.Length, ' ').Substring(0, methodText.Length) == methodText)
                {
                    if (rowIndex == 0)
                        _importResult.MethodsDiagnostics.Add(new MethodsDiagnostics { ColumnName = columnName, Method = method });
                    Replace.Execute(dr, method, columnName);
                }
            }
            catch (Exception ex)
            {
                _importResult.MethodException = new MethodException { MethodType = "Replace", Column = columnName, Content = content, ErrorRow = rowIndex, ExceptionMessage = ex.Message, Method = method };
                throw new Exception(ex.Message);
            }
        }
        /// <summary>
        /// Replaces the cell with Today.Execute's value whatever it held; the method's arguments
        /// are not passed on.
        /// </summary>
        private void ExecuteToday(DataRow dr, int rowIndex, string method, string content, string columnName)
        {
            try
            {
                const string methodText = "Today(";
                if (method.PadRight(methodText.Length, ' ').Substring(0, methodText.Length) == methodText)
                {
                    if (rowIndex == 0)
                        _importResult.MethodsDiagnostics.Add(new MethodsDiagnostics { ColumnName = columnName, Method = method });
                    dr[columnName] = Today.Execute();
                }
            }
            catch (Exception ex)
            {
                _importResult.MethodException = new MethodException { MethodType = "Today", Column = columnName, Content = content, ErrorRow = rowIndex, ExceptionMessage = ex.Message, Method = method };
                throw new Exception(ex.Message);
            }
        }
        /// <summary>
        /// Passes the whole method string, arguments included, together with the current content,
        /// and stores what AddRight.Execute returns.
        /// </summary>
        private void ExecuteAddRight(DataRow dr, int rowIndex, string method, string content, string columnName)
        {
            try
            {
                const string methodText = "AddRight(";
                if (method.PadRight(methodText.Length, ' ').Substring(0, methodText.Length) == methodText)
                {
                    if (rowIndex == 0)
                        _importResult.MethodsDiagnostics.Add(new MethodsDiagnostics { ColumnName = columnName, Method = method });
                    dr[columnName] = AddRight.Execute(method, content);
                }
            }
            catch (Exception ex)
            {
                _importResult.MethodException = new MethodException { MethodType = "AddRight", Column = columnName, Content = content, ErrorRow = rowIndex, ExceptionMessage = ex.Message, Method = method };
                throw new Exception(ex.Message);
            }
        }
        /// <summary>
        /// Same shape as AddRight: the method string and current content go in, and the returned
        /// string replaces the cell.
        /// </summary>
        private void ExecuteAddLeft(DataRow dr, int rowIndex, string method, string content, string columnName)
        {
            try
            {
                const string methodText = "AddLeft(";
                if (method.PadRight(methodText.Length, ' ').Substring(0, methodText.Length) == methodText)
                {
                    if (rowIndex == 0)
                        _importResult.MethodsDiagnostics.Add(new MethodsDiagnostics { ColumnName = columnName, Method = method });
                    dr[columnName] = AddLeft.Execute(method, content);
                }
            }
            catch (Exception ex)
            {
                _importResult.MethodException = new MethodException { MethodType = "AddLeft", Column = columnName, Content = content, ErrorRow = rowIndex, ExceptionMessage = ex.Message, Method = method };
                throw new Exception(ex.Message);
            }
        }
        /// <summary>
        /// Only content is passed, so any arguments written inside Trim( are ignored.
        /// </summary>
        private void ExecuteTrim(DataRow dr, int rowIndex, string method, string content, string columnName)
        {
            try
            {
                const string methodText = "Trim(";
                if (method.PadRight(methodText.Length, ' ').Substring(0, methodText.Length) == methodText)
                {
                    if (rowIndex == 0)
                        _importResult.MethodsDiagnostics.Add(new MethodsDiagnostics { ColumnName = columnName, Method = method });
                    dr[columnName] = Trim.Execute(content);
                }
            }
            catch (Exception ex)
            {
                _importResult.MethodException = new MethodException { MethodType = "Trim", Column = columnName, Content = content, ErrorRow = rowIndex, ExceptionMessage = ex.Message, Method = method };
                throw new Exception(ex.Message);
            }
        }
        /// <summary>
        /// Unlike Trim, the method string is passed too, so its arguments reach TrimStart.Execute.
        /// </summary>
        private void ExecuteTrimStart(DataRow dr, int rowIndex, string method, string content, string columnName)
        {
            try
            {
                const string methodText = "TrimStart(";
                if (method.PadRight(methodText.Length, ' ').Substring(0, methodText.Length) == methodText)
                {
                    if (rowIndex == 0)
                        _importResult.MethodsDiagnostics.Add(new MethodsDiagnostics { ColumnName = columnName, Method = method });
                    dr[columnName] = TrimStart.Execute(method, content);
                }
            }
            catch (Exception ex)
            {
                _importResult.MethodException = new MethodException { MethodType = "TrimStart", Column = columnName, Content = content, ErrorRow = rowIndex, ExceptionMessage = ex.Message, Method = method };
                throw new Exception(ex.Message);
            }
        }
        /// <summary>
        /// Passes the method string and content and stores the result, as TrimStart does.
        /// </summary>
        private void ExecuteTrimEnd(DataRow dr, int rowIndex, string method, string content, string columnName)
        {
            try
            {
                const string methodText = "TrimEnd(";
                if (method.PadRight(methodText.Length, ' ').Substring(0, methodText.Length) == methodText)
                {
                    if (rowIndex == 0)
                        _importResult.MethodsDiagnostics.Add(new MethodsDiagnostics { ColumnName = columnName, Method = method });
                    dr[columnName] = TrimEnd.Execute(method, content);
                }
            }
            catch (Exception ex)
            {
                _importResult.MethodException = new MethodException { MethodType = "TrimEnd", Column = columnName, Content = content, ErrorRow = rowIndex, ExceptionMessage = ex.Message, Method = method };
                throw new Exception(ex.Message);
            }
        }
        /// <summary>
        /// The method string and current content go to PadLeft.Execute, and its return value
        /// replaces the cell.
        /// </summary>
        private void ExecutePadLeft(DataRow dr, int rowIndex, string method, string content, string columnName)
        {
            try
            {
                const string methodText = "PadLeft(";
                if (method.PadRight(methodText.Length, ' ').Substring(0, methodText.Length) == methodText)
                {
                    if (rowIndex == 0)
                        _importResult.MethodsDiagnostics.Add(new MethodsDiagnostics { ColumnName = columnName, Method = method });
                    dr[columnName] = PadLeft.Execute(method, content);
                }
            }
            catch (Exception ex)
            {
                _importResult.MethodException = new MethodException { MethodType = "PadLeft", Column = columnName, Content = content, ErrorRow = rowIndex, ExceptionMessage = ex.Message, Method = method };
                throw new Exception(ex.Message);
            }
        }
        /// <summary>
        /// Mirrors PadLeft: the method string and content go in, and the returned value overwrites
        /// the cell.
        /// </summary>
        private void ExecutePadRight(DataRow dr, int rowIndex, string method, string content, string columnName)
        {
            try
            {
                const string methodText = "PadRight(";
                if (method.PadRight(methodText.Length, ' ').Substring(0, methodText.Length) == methodText)
                {
                    if (rowIndex == 0)
                        _importResult.MethodsDiagnostics.Add(new MethodsDiagnostics { ColumnName = columnName, Method = method });
                    dr[columnName] = PadRight.Execute(method, content);
                }
            }
            catch (Exception ex)
            {
                _importResult.MethodException = new MethodException { MethodType = "PadRight", Column = columnName, Content = content, ErrorRow = rowIndex, ExceptionMessage = ex.Message, Method = method };
                throw new Exception(ex.Message);
            }
        }
        /// <summary>
        /// Takes content only; anything written between the parentheses is not passed on.
        /// </summary>
        private void ExecuteToUpper(DataRow dr, int rowIndex, string method, string content, string columnName)
        {
            try
            {
                const string methodText = "ToUpper(";
                if (method.PadRight(methodText.Length, ' ').Substring(0, methodText.Length) == methodText)
                {
                    if (rowIndex == 0)
                        _importResult.MethodsDiagnostics.Add(new MethodsDiagnostics { ColumnName = columnName, Method = method });
                    dr[columnName] = ToUpper.Execute(content);
                }
            }
            catch (Exception ex)
            {
                _importResult.MethodException = new MethodException { MethodType = "ToUpper", Column = columnName, Content = content, ErrorRow = rowIndex, ExceptionMessage = ex.Message, Method = method };
                throw new Exception(ex.Message);
            }
        }
        /// <summary>
        /// Like ToUpper, only content goes in, and the result overwrites the cell.
        /// </summary>
        private void ExecuteToLower(DataRow dr, int rowIndex, string method, string content, string columnName)
        {
            try
            {
                const string methodText = "ToLower(";
                if (method.PadRight(methodText.Length, ' ').Substring(0, methodText.Length) == methodText)
                {
                    if (rowIndex == 0)
                        _importResult.MethodsDiagnostics.Add(new MethodsDiagnostics { ColumnName = columnName, Method = method });
                    dr[columnName] = ToLower.Execute(content);
                }
            }
            catch (Exception ex)
            {
                _importResult.MethodException = new MethodException { MethodType = "ToLower", Column = columnName, Content = content, ErrorRow = rowIndex, ExceptionMessage = ex.Message, Method = method };
                throw new Exception(ex.Message);
            }
        }
        /// <summary>
        /// Works on the row directly, like Replace; content is used here only for the exception
        /// record.
        /// </summary>
        private void ExecuteSubstring(DataRow dr, int rowIndex, string method, string content, string columnName)
        {
            try
            {
                const string methodText = "Substring(";
                if (method.PadRight(methodText.Length, ' ').Substring(0, methodText.Length) == methodText)
                {
                    if (rowIndex == 0)
                        _importResult.MethodsDiagnostics.Add(new MethodsDiagnostics { ColumnName = columnName, Method = method });
                    Substring.Execute(dr, method, columnName);
                }
            }
            catch (Exception ex)
            {
                _importResult.MethodException = new MethodException { MethodType = "Substring", Column = columnName, Content = content, ErrorRow = rowIndex, ExceptionMessage = ex.Message, Method = method };
                throw new Exception(ex.Message);
            }
        }
        /// <summary>
        /// Gets the whole row, so Merge.Execute has every column of it at hand; this helper assigns
        /// nothing itself.
        /// </summary>
        private void ExecuteMerge(DataRow dr, int rowIndex, string method, string content, string columnName)
        {
            try
            {
                const string methodText = "Merge(";
                if (method.PadRight(methodText.Length, ' ').Substring(0, methodText.Length) == methodText)
                {
                    if (rowIndex == 0)
                        _importResult.MethodsDiagnostics.Add(new MethodsDiagnostics { ColumnName = columnName, Method = method });
                    Merge.Execute(dr, method, columnName);
                }
            }
            catch (Exception ex)
            {
                _importResult.MethodException = new MethodException { MethodType = "Merge", Column = columnName, Content = content, ErrorRow = rowIndex, ExceptionMessage = ex.Message, Method = method };
                throw new Exception(ex.Message);
            }
        }
        /// <summary>
        /// Also row-based: the row, method string and column name go in, and this helper assigns
        /// nothing.
        /// </summary>
        private void ExecuteCompare(DataRow dr, int rowIndex, string method, string content, string columnName)
        {
            try
            {
                const string methodText = "Compare(";
                if (method.PadRight(methodText.Length, ' ').Substring(0, methodText.Length) == methodText)
                {
                    if (rowIndex == 0)
                        _importResult.MethodsDiagnostics.Add(new MethodsDiagnostics { ColumnName = columnName, Method = method });
                    Compare.Execute(dr, method, columnName);
                }
            }
            catch (Exception ex)
            {
                _importResult.MethodException = new MethodException { MethodType = "Compare", Column = columnName, Content = content, ErrorRow = rowIndex, ExceptionMessage = ex.Message, Method = method };
                throw new Exception(ex.Message);
            }
        }
        /// <summary>
        /// Runs before If but never overlaps it, since "IfITFC(" does not start with "If("; it too
        /// acts on the row itself.
        /// </summary>
        private void ExecuteIfITFC(DataRow dr, int rowIndex, string method, string content, string columnName)
        {
            try
            {
                const string methodText = "IfITFC(";
                if (method.PadRight(methodText.Length, ' ').Substring(0, methodText.Length) == methodText)
                {
                    if (rowIndex == 0)
                        _importResult.MethodsDiagnostics.Add(new MethodsDiagnostics { ColumnName = columnName, Method = method });
                    IfITFC.Execute(dr, method, columnName);
                }
            }
            catch (Exception ex)
            {
                _importResult.MethodException = new MethodException { MethodType = "IfITFC", Column = columnName, Content = content, ErrorRow = rowIndex, ExceptionMessage = ex.Message, Method = method };
                throw new Exception(ex.Message);
            }
        }
        /// <summary>
        /// Its prefix "If(" matches only strings whose third character is "(", so IfITFC strings
        /// never reach it.
        /// </summary>
        private void ExecuteIf(DataRow dr, int rowIndex, string method, string content, string columnName)
        {
            try
            {
                const string methodText = "If(";
                if (method.PadRight(methodText.Length, ' ').Substring(0, methodText.Length) == methodText)
                {
                    if (rowIndex == 0)
                        _importResult.MethodsDiagnostics.Add(new MethodsDiagnostics { ColumnName = columnName, Method = method });
                    Methods.If.Execute(dr, method, columnName);
                }
            }
            catch (Exception ex)
            {
                _importResult.MethodException = new MethodException { MethodType = "If", Column = columnName, Content = content, ErrorRow = rowIndex, ExceptionMessage = ex.Message, Method = method };
                throw new Exception(ex.Message);
            }
        }
        /// <summary>
        /// The last helper offered each method string; like the other row-based helpers, it leaves
        /// any write to RegEx.Execute.
        /// </summary>
        private void ExecuteRegEx(DataRow dr, int rowIndex, string method, string content, string columnName)
        {
            try
            {
                const string methodText = "RegEx(";
                if (method.PadRight(methodText.Length, ' ').Substring(0, methodText.Length) == methodText)
                {
                    if (rowIndex == 0)
                        _importResult.MethodsDiagnostics.Add(new MethodsDiagnostics { ColumnName = columnName, Method = method });
                    RegEx.Execute(dr, method, columnName);
                }
            }
            catch (Exception ex)
            {
                _importResult.MethodException = new MethodException { MethodType = "RegEx", Column = columnName, Content = content, ErrorRow = rowIndex, ExceptionMessage = ex.Message, Method = method };
                throw new Exception(ex.Message);
            }
        }
    }
}
