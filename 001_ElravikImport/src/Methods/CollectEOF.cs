/*
 * Fills a target column on every row with a fixed slice of columnName1 taken from "reference"
 * rows. A reference row is one whose fixed slice of columnName2 equals the quoted text. Rows are
 * scanned from the last to the first, so a reference row's value is carried up to the rows above
 * it and rows below the bottom-most reference row get "". S takes each new reference row on the
 * way up. O keeps only the first one found, which is the bottom-most. M joins consecutive
 * reference rows with spaces, in bottom-up order.
 */
using System;
using System.Data;
using System.Data.OleDb;
using System.Data.Odbc;
using System.Text.RegularExpressions;


namespace Elravik.Import.Methods
{
    internal class CollectEOF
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

            #region CollectEOF(Header, 0, 1, Reference, 25, 6, '999999', O)  [999999]  {O}  One Column

            // The groups are the value column with start and length, the reference column with
            // start, length and quoted text (which may be empty), and a one-character mode. Only
            // S, O and M have an effect.
            string regex = @"CollectEOF[(]\s*(.{1,100})\s*[,]\s*(\d{1,5})\s*[,]\s*(\d{1,5})\s*[,]\s*(.{1,100})\s*[,]\s*(\d{1,5})\s*[,]\s*(\d{1,5})\s*[,]\s*['](.{0,100})[']\s*[,]\s*(\D)\s*[)]$";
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

            // The scan starts at the last row and moves toward row 0.
            int i = dt.Rows.Count - 1;
            string valueContent = "";
            Boolean valueOnlyColleted = false;
            for (; i >= 0; i--)
            {

                #region Single Value

                if (oneOrMany == "S")
                {
                    // Padding to start+length lets short or empty cells compare as spaces, so
                    // Substring never runs out of range.
                    string content01 = dt.Rows[i][columnName2].ToString().PadRight((column02Pos02 + column02Pos01), ' ');

                    if (content01.Substring(column02Pos01, column02Pos02) == referenceContent)
                    {
                        valueContent = dt.Rows[i][columnName1].ToString().PadRight((column01Pos01 + column01Pos02), ' ').Substring(column01Pos01, column01Pos02);
                    }
                }

                #endregion

                #region One Single Value

                // Scanning from the bottom, the first reference row found is the last one in the
                // table, and the flag keeps it for every row above.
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

                    // Consumes the run of reference rows going upward. It stops with i on the
                    // first non-matching row, which is written below; the rows of the run are
                    // skipped.
                    for (; i >= 0; i--)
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

                    // A run that reaches row 0 leaves i at -1, so the loop stops before indexing
                    // Rows[-1].
                    if (i < 0) { break; }
                }

                #endregion

                // The current value goes into every row reaching this point, including the
                // reference row itself in S and O modes.
                dt.Rows[i][columnName] = valueContent;
            }
        }
    }
}
