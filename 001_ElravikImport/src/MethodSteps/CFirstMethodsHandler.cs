/*
 * Applies SReplace methods cell by cell over the result table, and only when the script's
 * method-type list contains "SReplace". For every row, each method string of each column setting
 * goes to ExecuteSReplace, which acts only on strings that start with "SReplace(". The cancel flag
 * is checked before each row, and Processed grows by one per row. A failure is stored in
 * MethodException with its row, column and cell text, then rethrown with only the message.
 */
using System;
using System.Linq;

namespace Elravik.Import.MethodSteps
{
    class CFirstMethodsHandler
    {
        ImportResult _importResult;

        #region CFirstMethodsHandler:Run

        /// <summary>
        /// La stå som klasse for å kunne legge inn kontrollwimpel, enklere å sjekke å analysere etc.
        /// </summary>
        /// <param name="importResult"></param>
        public void Run(ImportResult importResult)
        {
            _importResult = importResult;

            {
                if (_importResult.ScriptInfo.MethodTypesInScript.Contains("SReplace"))
                {
                    int rowIndex = 0;
                    foreach (System.Data.DataRow dr in _importResult.Result.Rows)
                    {

                        // Returning here leaves the rows already handled as they are and never
                        // visits the rest.
                        if (_importResult.CancelImportProcess) return;

                        foreach (ScriptInfo.ColumnAndMethodsSettings columnsSetting in _importResult.ScriptInfo.ColumnsSettings)
                        {
                            foreach (string method in columnsSetting.Methods)
                            {
                                // The cell is read afresh for each method, so this holds the text
                                // as it is just before that method runs. A DBNull cell gives an
                                // empty string.
                                string content = dr[columnsSetting.ColumnName].ToString();
                                string colName = columnsSetting.ColumnName;
                                ExecuteSReplace(dr, rowIndex, method, content, colName);
                            }
                        }
                        _importResult.Processed++;
                        // rowIndex counts from 0, and it is the value a failure reports as
                        // ErrorRow.
                        rowIndex++;
                    }
                }

            }
        }
        #endregion CFirstMethodsHandler:Run

        #region CFirstMethodsHandler:Supporting Methods

        #region Execute...

        void ExecuteSReplace(System.Data.DataRow dr, int rowIndex, string method, string content, string columnName)
        {
            try
            {
                string methodText = "SReplace(";
                if (method.PadRight(methodText.Length, ' ').Substring(0, methodText.Length) == methodText)
                {
                    // Only row 0 logs diagnostics, so each method string is listed once per column
                    // rather than once per row.
                    if (rowIndex == 0)
                        _importResult.MethodsDiagnostics.Add(new MethodsDiagnostics { ColumnName = columnName, Method = method });
                    Methods.SReplace.Execute(dr, method, columnName);
                }

            }
            catch (Exception ex)
            {
                _importResult.MethodException = new MethodException
                {
                    MethodType = "SReplace",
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

        #endregion CFirstMethodsHandler:Supporting Methods


    }
}
