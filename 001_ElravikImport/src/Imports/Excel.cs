/*
 * Loads one worksheet from an .xlsx or .xls byte array through ExcelDataReader and reshapes it
 * into the result table. The one-based sheet number is checked first, and the workbook is read
 * with untyped cells. Rows before HeaderInLine are then dropped, columns no setting names are
 * removed, and the kept columns are renamed in settings order. The sheet, renamed Result, becomes
 * importResult.Result.
 */
using ExcelDataReader;
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;

namespace Elravik.Import.Imports
{
    internal class Excel
    {
        public static void Import(ImportResult importResult)
        {
            int excelSheetNr = 0;
            try
            {
                // ExcelSheetNr is one-based, so zero or a negative value fails.
                if (importResult.ScriptInfo.ExcelSheetNr > 0)
                {
                    excelSheetNr = importResult.ScriptInfo.ExcelSheetNr - 1;
                }
                else
                {
                    throw new Exception("ExcelSheetNr is not correct!");
                }
            }
            catch
            {
                // Every failure in the check, including the throw above, surfaces with this same
                // message.
                throw new Exception("ExcelSheetNr is not correct!");
            }

            DataSet ds = new DataSet();
            string extensionName = Path.GetExtension(importResult.FileName);
            using (System.IO.MemoryStream str = new System.IO.MemoryStream(importResult.FileContentByteArray))
            {
                ExcelDataSetConfiguration excelDataSetConfiguration = new ExcelDataSetConfiguration
                {
                    UseColumnDataType = false
                };
                // The extension match is case-sensitive. Any other extension leaves ds without
                // tables, so the sheet check below throws.
                if (extensionName == ".xlsx")
                {
                    IExcelDataReader excelReader = ExcelReaderFactory.CreateOpenXmlReader(str);
                    ds = excelReader.AsDataSet(excelDataSetConfiguration);
                    excelReader.Close();
                }
                else if (extensionName == ".xls")
                {
                    IExcelDataReader excelReader = ExcelReaderFactory.CreateBinaryReader(str);
                    ds = excelReader.AsDataSet(excelDataSetConfiguration);
                    excelReader.Close();
                }
            }
            importResult.FileContentByteArray = null;

            // With ExcelSheetNr 3, excelSheetNr is 2, and at least three tables are needed.
            if (ds.Tables.Count < excelSheetNr + 1)
            {
                throw new Exception("ExcelSheetNr do not exist!");
            }

            int i = 1;
            foreach (DataColumn column in ds.Tables[excelSheetNr].Columns)
            {
                // Each column first gets a name unique to its one-based position, so the
                // one-by-one renames below cannot clash with a name that another column still
                // carries.
                column.ColumnName = "^$^$^$^$^$^$^$^$^$^$^$^$^$^$[" + i.ToString() + "]";
                i++;
            }

            i = ds.Tables[excelSheetNr].Rows.Count - 1;
            if (importResult.ScriptInfo.HeaderInLine > 0)
            {
                // Walks from the last row down, deleting rows whose index is below HeaderInLine;
                // HeaderInLine 2 deletes rows 0 and 1. Going downward keeps the indexes still to
                // be visited from shifting.
                while (i >= 0)
                {
                    if (i < importResult.ScriptInfo.HeaderInLine)
                        ds.Tables[excelSheetNr].Rows[i].Delete();
                    i--;
                }
                ds.Tables[excelSheetNr].AcceptChanges();
            }

            List<int> cols = new List<int>();
            foreach (ScriptInfo.ColumnAndMethodsSettings columnAndMethodsSettings in importResult.ScriptInfo.ColumnsSettings)
                cols.Add(columnAndMethodsSettings.ColumnNumber - 1);

            // Removes, from the end so that remaining indexes stay put, each column whose
            // zero-based index no setting names. Settings with ColumnNumber 2 and 4 keep sheet
            // columns 1 and 3.
            i = ds.Tables[excelSheetNr].Columns.Count - 1;
            while (i >= 0)
            {
                if (!cols.Contains(i))
                    ds.Tables[excelSheetNr].Columns.RemoveAt(i);
                i--;
            }

            i = 0;
            foreach (ScriptInfo.ColumnAndMethodsSettings columnAndMethodsSettings in importResult.ScriptInfo.ColumnsSettings)
            {
                string newColumName = columnAndMethodsSettings.ColumnName;
                // Kept columns are renamed in sheet order using setting names in list order, so
                // settings must ascend by ColumnNumber. A setting past the sheet width, or a
                // repeated ColumnNumber, finds no column left and gets a new empty string column.
                if (i > ds.Tables[excelSheetNr].Columns.Count - 1)
                    ds.Tables[excelSheetNr].Columns.Add(newColumName, typeof(string));
                else
                    ds.Tables[excelSheetNr].Columns[i].ColumnName = newColumName;
                i++;
            }

            ds.Tables[excelSheetNr].TableName = "Result";
            importResult.Result = ds.Tables[excelSheetNr];
        }
    }
}
