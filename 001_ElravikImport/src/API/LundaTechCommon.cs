/*
 * Builds OData filter clauses from comma-separated setting values and renames result columns by
 * position.
 */
using System;
using System.Data;
using System.Linq;

namespace Elravik.Import.API
{
    /// <summary>
    /// This class contains common procedures for both Balances and Transactions.
    /// </summary>
    class LundaTechCommon
    {
        public static string ConvertStringToOdataFilterStrings(string filterColumn, string filterValues)
        {
            // Empty input gives an empty string; callers add the clause only when there are values.
            if (string.IsNullOrEmpty(filterValues))
                return string.Empty;

            // Entries are split on commas and empty ones dropped. Each is trimmed and its single
            // quotes doubled for an OData string literal, so "A, O'B" becomes (col eq 'A' or col
            // eq 'O''B').
            string[] array = filterValues.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
            string result = string.Join(" or ", array.Select((value, index) => filterColumn + " eq '" + value.Trim().Replace("'", "''") + "'"));
            return "(" + result + ")";
        }

        public static string ConvertStringToOdataFilterNumerics(string filterColumn, string filterValues)
        {
            if (string.IsNullOrEmpty(filterValues))
                return string.Empty;

            string[] array = filterValues.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
            // Numeric values are left unquoted: "202301,202302" becomes (period eq 202301 or
            // period eq 202302).
            string result = string.Join(" or ", array.Select((value, index) => filterColumn + " eq " + value.Trim()));
            return "(" + result + ")";
        }

        public static DataTable RenameColumns(DataTable dt, ImportResult importResult)
        {
            if (importResult.ScriptInfo.ColumnsSettings.Count == 0)
                return dt;

            // The i-th setting renames the i-th column, extra settings add string columns, and
            // extra columns keep their names. This relies on the column order taken from the first
            // JSON element. A new name that matches a column not yet renamed makes the rename
            // throw.
            int i = 0;
            foreach (ScriptInfo.ColumnAndMethodsSettings item in importResult.ScriptInfo.ColumnsSettings)
            {
                string newColumnName = item.ColumnName;

                if (i > (dt.Columns.Count - 1))
                {
                    dt.Columns.Add(newColumnName, typeof(string));
                }
                else
                {
                    dt.Columns[i].ColumnName = newColumnName;
                }
                i++;
            }

            dt.TableName = "Result";
            dt.AcceptChanges();

            return dt;
        }
    }
}
