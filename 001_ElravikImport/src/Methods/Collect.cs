/*
 * Fills a target column on every row of a DataTable with text cut from a "reference" row. A row
 * counts as a reference row when a fixed-position slice of columnName2 equals the quoted reference
 * text. Its value is a fixed slice of columnName1. Rows are scanned top to bottom and the current
 * value is carried down to the rows that follow, so rows above the first reference row get "". The
 * mode letter picks the behaviour: S takes each new reference row, O keeps only the first, and M
 * joins consecutive reference rows with spaces.
 */
using System;
using System.Data;
using System.Data.OleDb;
using System.Data.Odbc;
using System.Text.RegularExpressions;


namespace Elravik.Import.Methods
{
    internal class Collect
    {

        // Execute

        public static void Execute(string method, DataTable dt, string columnName)
        {
            string columnName1 = "";
            int column01Pos01 = 0;
            int column01Pos02 = 0;
            string columnName2 = "";
            int column02Pos01 = 0;
            int column02Pos02 = 0;
            string referenceContent = "";
            string oneOrMany = "";

            #region Collect(Header, 0, 1, Reference, 25, 6, '999999', O)  [999999]  {O}  One Column

            // There is no ^ anchor, so text before "Collect(" is tolerated. Groups 2/3 and 5/6 are
            // start index and length. The last group is any single non-digit; only S, O and M act,
            // and any other letter leaves every target cell "". In the header example, a row whose
            // Reference characters 25..30 equal "999999" supplies character 0 of Header.
            string regex = @"Collect[(]\s*(.{1,100})\s*[,]\s*(\d{1,5})\s*[,]\s*(\d{1,5})\s*[,]\s*(.{1,100})\s*[,]\s*(\d{1,5})\s*[,]\s*(\d{1,5})\s*[,]\s*['](.{0,100})[']\s*[,]\s*(\D)\s*[)]$";
            MatchCollection ms = Regex.Matches(method, regex, RegexOptions.Singleline);

            foreach (Match m in ms)
            {
                columnName1 = m.Groups[1].Value.Trim();
                column01Pos01 = Convert.ToInt32(m.Groups[2].Value);
                column01Pos02 = Convert.ToInt32(m.Groups[3].Value);
                columnName2 = m.Groups[4].Value.Trim();
                column02Pos01 = Convert.ToInt32(m.Groups[5].Value);
                column02Pos02 = Convert.ToInt32(m.Groups[6].Value);
                referenceContent = m.Groups[7].Value;
                oneOrMany = m.Groups[8].Value;
            }

            #endregion

            int i = 0;
            string valueContent = "";
            Boolean valueOnlyColleted = false;
            for (;i < dt.Rows.Count; i++)
            {

                #region Single Value

                if (oneOrMany == "S")
                {
                    // Padding to start+length keeps Substring inside the string, so short or empty
                    // cells compare as spaces. For example, "AB" with start 2 and length 3 pads to
                    // "AB   " and yields "   ".
                    string content01 = dt.Rows[i][columnName2].ToString().PadRight((column02Pos02 + column02Pos01), ' ');

                    if (content01.Substring(column02Pos01, column02Pos02) == referenceContent)
                    {
                        // A later reference row overwrites the value. Because the write at the end
                        // of the loop comes after this, the reference row itself already gets its
                        // own value.
                        valueContent = dt.Rows[i][columnName1].ToString().PadRight((column01Pos01 + column01Pos02), ' ').Substring(column01Pos01, column01Pos02);
                    }
                }

                #endregion

                #region One Single Value

                // Once the first reference row has supplied a value, the flag stops every later
                // reference row from replacing it.
                if (oneOrMany == "O" && valueOnlyColleted == false)
                {
                    string content01 = dt.Rows[i][columnName2].ToString().PadRight((column02Pos02 + column02Pos01), ' ');

                    if (content01.Substring(column02Pos01, column02Pos02) == referenceContent)
                    {
                        valueContent = dt.Rows[i][columnName1].ToString().PadRight((column01Pos01 + column01Pos02), ' ').Substring(column01Pos01, column01Pos02);
                        valueOnlyColleted = true;
                    }
                }

                #endregion

                #region Many Values

                if (oneOrMany == "M")
                {
                    Boolean firstValue = true;

                    // This inner loop shares i with the outer loop and consumes the run of
                    // consecutive reference rows starting at i. It stops with i on the first
                    // non-matching row, which is then written below. The rows inside the run are
                    // skipped and their target cell is not set. A run replaces the earlier text,
                    // because firstValue is reset each time.
                    for (;i < dt.Rows.Count; i++)
                    {
                        string content01 = dt.Rows[i][columnName2].ToString().PadRight((column02Pos02 + column02Pos01), ' ');

                        if (content01.Substring(column02Pos01, column02Pos02) != referenceContent) { break; }

                        if (firstValue == true)
                        {
                            // The first value of a run starts the text; later values are added
                            // after a space.
                            valueContent = dt.Rows[i][columnName1].ToString().PadRight((column01Pos01 + column01Pos02), ' ').Substring(column01Pos01, column01Pos02);
                            firstValue = false;
                        }
                        else
                        {
                            valueContent = valueContent + " " + dt.Rows[i][columnName1].ToString().PadRight((column01Pos01 + column01Pos02), ' ').Substring(column01Pos01, column01Pos02);
                        }
                    }

                    // When a run reaches the last row, i equals Rows.Count, so the loop is left
                    // before indexing past the end.
                    if (i >= dt.Rows.Count) { break; }
                }

                #endregion

                // The current value goes into every row that reaches this point. In S and O modes
                // that includes the reference row itself.
                dt.Rows[i][columnName] = valueContent;
            }
        }
    }
}
