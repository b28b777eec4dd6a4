/*
 * Writes a quoted literal into a DataRow column when a fixed-width slice of another column passes
 * an EQUAL or NOT EQUAL test against a quoted value. The command is parsed from If(condition,
 * column, index, length, 'value', 'text'). The slice is taken from the tested column's string form
 * and compared exactly with the value. The text is written only when the test holds, leaving the
 * column unchanged otherwise.
 */
using System;
using System.Data;
using System.Text.RegularExpressions;

namespace Elravik.Import.Methods
{
    class If
    {
        public static void Execute(DataRow dr, string method, string columnName)
        {

            string condition = "";
            string columnToEval = "";

            //index of data
            int index = 0;
            //index length
            int length = 0;
            string indexValue = "";

            string columnToValue = "";

            bool correctPatern = false;

            // Search for an If function separated by tree pointer and two pair of single quote
            // If(Equal, Ref, 0, 2, '9', 'insert text');
            //
            string strPatern = @"^If[(]\s*(\w{0,3}\s{0,1}\w{5,9})\s*[,]\s*(\w{1,100})\s*[,]\s*(\d{1,5})\s*[,]\s*(\d{1,5})\s*[,]\s*['](.{0,100})[']\s*[,]\s*['](.{0,100})[']\s*[)]$";

            MatchCollection matches = Regex.Matches(method, strPatern, RegexOptions.Singleline);

            //get the data from the part of the string between parenthesis
            //and use it to look for the index on columnIndex
            foreach (Match match in matches)
            {
                condition = match.Groups[1].Value;
                columnToEval = match.Groups[2].Value;
                index = Convert.ToInt32(match.Groups[3].Value);
                length = Convert.ToInt32(match.Groups[4].Value);
                indexValue = match.Groups[5].Value;
                columnToValue = match.Groups[6].Value;
                if (match.Success == true)
                {
                    correctPatern = true;
                }
            }



            // An unmatched command leaves condition empty and so also throws here; lower-case or
            // mixed-case conditions are rejected.
            if (condition != "EQUAL" && condition != "NOT EQUAL")
            {
                correctPatern = false;
                throw new Exception("The condition of 'If()' is not correct,\r\n" +
                    "should be 'EQUAL' or 'NOT EQUAL'.\r\n" +
                    "Example: 'If(EQUAL, Ref, 0, 2, 'LB', 'insert text')'");
            }

            //if found is equal
            if (correctPatern == true)
            {
               
                if (condition.Trim() == "EQUAL")
                {
                    // The column is padded with spaces to index + length so Substring never runs
                    // past its end: If(EQUAL, Ref, 0, 2, 'LB', 'X') turns Ref 'LB9' into 'X' in
                    // the target, while Ref 'L' pads to 'L ' and leaves the target as it was.
                    if (dr[columnToEval].ToString().PadRight(index + length, ' ').Substring(index, length) == indexValue)
                    {
                        dr[columnName] = columnToValue;
                    }
                }
                else
                {
                    if (condition.Trim() == "NOT EQUAL")
                    {
                        if (dr[columnToEval].ToString().PadRight(index + length, ' ').Substring(index, length) != indexValue)
                        {
                            dr[columnName] = columnToValue;
                        }
                    }
                }
            }

        }

    }
}
