/*
 * Works like the forward collect pass: a value is cut from each reference row and carried down to
 * the rows below it in S, O or M mode. It also has a break condition. After a row is written, a
 * fixed slice of columnName3 is compared with a break text, and on a match the carried value is
 * cleared. Rows after a break row therefore get "" until the next reference row sets a new value.
 * In O mode the "already collected" flag is not reset by a break, so no later value is picked up.
 */
using System;
using System.Data;
using System.Data.OleDb;
using System.Data.Odbc;
using System.Text.RegularExpressions;


namespace Elravik.Import.Methods
{
    internal class CollectAndBreak
    {
        #region CollectAndBreak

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

            // There are twelve groups: the value column with start and length, the reference
            // column with start, length and text, the mode letter, then the break column with
            // start, length and text. The break text must be at least one character long. Without
            // a match every cell is written as "", because the mode stays empty.
            string regex = @"CollectAndBreak[(]\s*(.{1,100})\s*[,]\s*(\d{1,5})\s*[,]\s*(\d{1,5})\s*[,]\s*(.{1,100})\s*[,]\s*(\d{1,5})\s*[,]\s*(\d{1,5})\s*[,]\s*['](.{0,100})[']\s*[,]\s*(\D)\s*,\s*(.{1,100})\s*[,]\s*(\d{1,5})\s*[,]\s*(\d{1,5})\s*[,]\s*['](.{1,100})[']\s*[)]$";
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

            int i = 0;
            string valueContent = "";
            Boolean valueOnlyColleted = false;
            // Rows are visited top to bottom, and the M block can advance i past a run of
            // reference rows, as in the forward collect.
            for (; i < dt.Rows.Count; i++)
            {

                #region Single Value

                if (oneOrMany == "S")
                {
                    // Padding to start+length keeps Substring in range, so short cells compare as
                    // trailing spaces.
                    string content01 = dt.Rows[i][columnName2].ToString().PadRight((column02Pos02 + column02Pos01), ' ');

                    if (content01.Substring(column02Pos01, column02Pos02) == referenceContent)
                    {
                        valueContent = dt.Rows[i][columnName1].ToString().PadRight((column01Pos01 + column01Pos02), ' ').Substring(column01Pos01, column01Pos02);
                    }
                }

                #endregion

                #region One Single Value

                // The flag stays true for the rest of the pass, even after a break has cleared
                // valueContent.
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

                    // Consumes consecutive reference rows into one space-separated text. It leaves
                    // i on the first non-matching row, which is written and break-checked below;
                    // the rows of the run themselves are not written.
                    for (; i < dt.Rows.Count; i++)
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

                    // A run that ends at the table's last row leaves i at Rows.Count, so the loop
                    // stops before indexing past the end.
                    if (i >= dt.Rows.Count) { break; }
                }

                #endregion

                // The value is written before the break test, so a break row still carries the
                // value and only the rows after it start empty.
                dt.Rows[i][columnName] = valueContent;

                // Same padding rule as above: columnName3 is padded so the slice at column03Pos01
                // of length column03Pos02 always exists.
                string content02 = dt.Rows[i][columnName3].ToString().PadRight((column03Pos02 + column03Pos01), ' ');
                if (content02.Substring(column03Pos01, column03Pos02) == referenceContentBreak)
                {
                    valueContent = "";
                }
            }
        }

        #endregion
    }
}
