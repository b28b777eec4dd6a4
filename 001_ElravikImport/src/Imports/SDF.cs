/*
 * Reads fixed-width text into a DataTable with one string column per setting. Every non-blank line
 * becomes one row, and each setting cuts its field by zero-based StartPosition and
 * NumberOfPosition. Lines holding only whitespace are skipped, no header lines are skipped, and
 * the byte content is cleared at the end.
 */
using System;
using System.Data;
using System.IO;
using System.Text;

namespace Elravik.Import.Imports
{
    internal class SDF
    {
        public static void Import(ImportResult importResult)
        {
            importResult.Result = new DataTable();
            foreach (ScriptInfo.ColumnAndMethodsSettings columnAndMethodsSettings in importResult.ScriptInfo.ColumnsSettings)
                importResult.Result.Columns.Add(columnAndMethodsSettings.ColumnName, typeof(string));
            importResult.Result.BeginLoadData();

            using (Stream f = Utility.IO.ConvertTextToStream(importResult.FileContentText, Encoding.GetEncoding(importResult.ScriptInfo.Encoding)))
            using (StreamReader sr = new StreamReader(f, Encoding.GetEncoding(importResult.ScriptInfo.Encoding)))
            {
                while (sr.Peek() >= 0)
                {
                    string line = sr.ReadLine();
                    if (line.Trim() != "")
                    {
                        DataRow dr = importResult.Result.NewRow();
                        int i = 0;
                        foreach (ScriptInfo.ColumnAndMethodsSettings columnAndMethodsSettings in importResult.ScriptInfo.ColumnsSettings)
                        {
                            // Padding the line to the field's end first means a short line yields
                            // spaces instead of throwing, and the padded line is kept for later
                            // fields. For example, "AB" with StartPosition 1 and NumberOfPosition
                            // 3 becomes "AB  " and gives "B  ", trailing spaces kept.
                            line = line.PadRight(columnAndMethodsSettings.StartPosition + columnAndMethodsSettings.NumberOfPosition, ' ');
                            dr[i] = line.Substring(columnAndMethodsSettings.StartPosition, columnAndMethodsSettings.NumberOfPosition);
                            i++;
                        }
                        importResult.Result.Rows.Add(dr);
                    }
                }
            }

            importResult.Result.EndLoadData();
            importResult.Result.AcceptChanges();
            importResult.FileContentByteArray = null;
        }

    }
}
