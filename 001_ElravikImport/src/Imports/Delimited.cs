/*
 * Turns delimited text into a DataTable with one string column per column setting. The text is
 * read line by line, and blank lines and lines before the header index are skipped. Each remaining
 * line is split by CSVSplit, and its fields are copied into a new row by their one-based column
 * numbers. Changes are accepted at the end and the byte content is cleared.
 */
using Elravik.Import.Utility;
using System;
using System.Data;
using System.IO;
using System.Text;

namespace Elravik.Import.Imports
{
    internal class Delimited
    {
        public static void Import(ImportResult importResult)
        {
            importResult.Result = new DataTable();
            foreach (ScriptInfo.ColumnAndMethodsSettings columnAndMethodsSettings in importResult.ScriptInfo.ColumnsSettings)
                importResult.Result.Columns.Add(columnAndMethodsSettings.ColumnName, typeof(string));
            importResult.Result.BeginLoadData();

            int rowNr = 0;
            using (Stream f = IO.ConvertTextToStream(importResult.FileContentText, Encoding.GetEncoding(importResult.ScriptInfo.Encoding)))
            using (StreamReader sr = new StreamReader(f, Encoding.GetEncoding(importResult.ScriptInfo.Encoding)))
            {
                while (sr.Peek() >= 0)
                {
                    string line = sr.ReadLine();
                    if (line.Trim() != "" && rowNr >= importResult.ScriptInfo.HeaderInLine)
                    {
                        string[] result;
                        // An empty delimiter falls back to the broken-bar character.
                        if (importResult.ScriptInfo.Delimiter == "")
                            result = CSVSplit.Execute(line, "¦", importResult.ScriptInfo.Wrapper);
                        else
                            result = CSVSplit.Execute(line, importResult.ScriptInfo.Delimiter, importResult.ScriptInfo.Wrapper);

                        int resultLength = result.GetLength(0);
                        DataRow dr = importResult.Result.NewRow();
                        int fieldNr = 0;
                        for (int i = 0; i < resultLength; i++)
                        {
                            // Settings are matched in list order, and fieldNr moves on only when
                            // field i hits the current setting's column, so ColumnNumber must rise
                            // along the list. With ColumnNumber 2 and 4, fields 1 and 3 fill
                            // columns 0 and 1. A line with too few fields leaves the remaining
                            // columns DBNull.
                            if (importResult.ScriptInfo.ColumnsSettings.Count != fieldNr && i == importResult.ScriptInfo.ColumnsSettings[fieldNr].ColumnNumber - 1)
                            {
                                dr[fieldNr] = result[i];
                                fieldNr++;
                            }
                        }

                        importResult.Result.Rows.Add(dr);
                    }

                    rowNr++;
                }
            }

            importResult.Result.EndLoadData();
            importResult.Result.AcceptChanges();
            importResult.FileContentByteArray = null;
        }
    }
}
