/*
 * Copies one column's value from the row at a 1-based position, counted from the top, into the
 * target column of that row and of every row above it. The loop runs bottom-up, so rows below that
 * position get "". For example, CollectRowEOF(Cut, 4) gives rows 1–4 the Cut value of row 4 and
 * later rows "".
 */
using System;
using System.Data;
using System.Data.OleDb;
using System.Data.Odbc;
using System.Text.RegularExpressions;


namespace Elravik.Import.Methods
{
    internal class CollectRowEOF
    {

        // Execute CollectRowEOF(Cut, 4)

        public static void Execute(string method, DataTable dt, string columnName)
        {
            string columnName01 = "";
            int rowNumber = 0;

            #region CollectRowEOF(Cut, 4)

            string regex = @"^CollectRowEOF[(]\s*(.{1,100})\s*[,]\s*(\d{1,11})\s*[)]$";
            MatchCollection ms = Regex.Matches(method, regex, RegexOptions.Singleline);

            foreach (Match m in ms)
            {
                columnName01 = m.Groups[1].Value.Trim();
                // The pattern allows up to 11 digits, so a number above int.MaxValue makes
                // Convert.ToInt32 throw OverflowException.
                rowNumber = Convert.ToInt32(m.Groups[2].Value);
            }

            #endregion

            string valueContent = "";

            for (int i = dt.Rows.Count - 1; i >= 0; i--)
            {
                // The index is still counted from the top, even though the loop walks upward.
                if (i == (rowNumber - 1))
                {
                    valueContent = dt.Rows[i][columnName01].ToString();
                }
                dt.Rows[i][columnName] = valueContent;
            }
        }
    }
}
