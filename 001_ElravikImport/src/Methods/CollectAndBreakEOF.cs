/*
 * Works like the break-aware collect pass, but scans rows from the last to the first. A reference
 * row's value is therefore carried up to the rows above it, not down. O mode takes the bottom-most
 * reference row, and an M run is joined in bottom-up order. After a row is written, a slice of
 * columnName3 is compared with the break text, and on a match the value is cleared for the rows
 * above.
 */
using System;
using System.Data;
using System.Data.OleDb;
using System.Data.Odbc;
using System.Text.RegularExpressions;


namespace Elravik.Import.Methods
{
    internal class CollectAndBreakEOF
    {
        #region CollectAndBreakEOF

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

            string columnName3 = "";
            int column03Pos01 = 0;
            int column03Pos02 = 0;
            string referenceContentBreak = "";

            #region        

            // The pattern matches the same twelve groups as the forward break variant, under the
            // name CollectAndBreakEOF. Group 8 is the mode letter, and the break text in group 12
            // needs at least one character.
            string regex = @"CollectAndBreakEOF[(]\s*(.{1,100})\s*[,]\s*(\d{1,5})\s*[,]\s*(\d{1,5})\s*[,]\s*(.{1,100})\s*[,]\s*(\d{1,5})\s*[,]\s*(\d{1,5})\s*[,]\s*['](.{0,100})[']\s*[,]\s*(\D)\s*,\s*(.{1,100})\s*[,]\s*(\d{1,5})\s*[,]\s*(\d{1,5})\s*[,]\s*['](.{1,100})[']\s*[)]$";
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

                columnName3 = m.Groups[9].Value.Trim();
                column03Pos01 = Convert.ToInt32(m.Groups[10].Value);
                column03Pos02 = Convert.ToInt32(m.Groups[11].Value);
                referenceContentBreak = m.Groups[12].Value;
            }

            #endregion

            // The scan starts at the last row, so values flow upward toward row 0.
            int i = dt.Rows.Count - 1;
            string valueContent = "";
            Boolean valueOnlyColleted = false;
            for (; i >= 0; i--)
            {

                #region Single Value

                if (oneOrMany == "S")
                {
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

                    // The downward-counting inner loop consumes a run of reference rows. It stops
                    // with i on the first non-matching row above the run; the rows of the run are
                    // not written.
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
                            // Values are appended in bottom-up order. A run on rows 5, 6 and 7
                            // gives "v7 v6 v5".
                            valueContent = valueContent + " " + dt.Rows[i][columnName1].ToString().PadRight((column01Pos01 + column01Pos02), ' ').Substring(column01Pos01, column01Pos02);
                        }
                    }

                    // A run that reaches row 0 leaves i at -1, so the loop stops before indexing
                    // Rows[-1].
                    if (i < 0) { break; }
                }

                #endregion

                // The row is written before the break test, so the break row keeps the value and
                // the rows above it begin empty.
                dt.Rows[i][columnName] = valueContent;

                string content02 = dt.Rows[i][columnName3].ToString().PadRight((column03Pos02 + column03Pos01), ' ');
                // A match clears the value for the rows visited next, which are the rows above
                // this one.
                if (content02.Substring(column03Pos01, column03Pos02) == referenceContentBreak)
                {
                    valueContent = "";
                }
            }
        }

        #endregion
    }
}
