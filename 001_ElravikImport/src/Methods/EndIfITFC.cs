/*
 * Conditionally fills a DataRow column with the concatenation of several other columns. The
 * command names a condition, a column to test, a start index and length, a quoted value, and an
 * '&'-separated column list. The fixed-width slice of the tested column is compared with the
 * value. When EQUAL finds them equal or NOT EQUAL finds them different, the listed columns' values
 * are joined with no separator into the target column; otherwise the target is left unchanged.
 */
using System;
using System.Data;
using System.Linq;
using System.Text.RegularExpressions;

namespace Elravik.Import.Methods
{
    class EndIfITFC
    {
        public static void Execute( DataRow dr, string method, string columnName)
        {

            string condition = "";
            string columnToEval = "";

            //index of data
            int index = 0;
            //index length
            int length = 0;
            string indexValue = "";

            string columnToValue = "";
            string[] arrColumnToValue = new string[] { };

            bool correctPatern = false;

            // Search for an EndIfITFC function separated by tree pointer and two pair of single quote
            // EndIfITFC(Equal, Ref, 0, 2, '9', SortCode&AccountNumber);
            //
            string strPatern = "^EndIfITFC[(]\\s*(\\w{0,3}\\s{0,1}\\w{5,9})\\s*[,]\\s*(\\w{1,100})\\s*[,]\\s*(\\d{1,5})\\s*[,]\\s*(\\d{1,5})\\s*[,]\\s*['](.{0,100})[']\\s*[,]\\s*(.{0,100000})\\s*[)]$";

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

            // Checked before the match flag, so a command that does not match the pattern also
            // lands here with condition still empty and throws; the condition must be exactly
            // upper-case EQUAL or NOT EQUAL.
            if ( condition != "EQUAL" && condition != "NOT EQUAL")
            {
                correctPatern = false;
                throw new Exception("The condition of 'IfITFC()' is not correct,\r\n" +
                    "should be 'EQUAL' or 'NOT EQUAL'.\r\n" +
                    "Example: 'EndIfITFC(EQUAL, Ref, 0, 2, 'LB', Column1&Column2)'");
            }

            if (correctPatern == true)
            {

                // Quotes are stripped before splitting, so 'SortCode'&'AccountNumber' and
                // SortCode&AccountNumber give the same column list.
                columnToValue = columnToValue.Replace("'", "");

                arrColumnToValue = Utility.CSVSplit.Execute(columnToValue, "&", "");


                correctPatern = true;

            }

            //if found, process the colum to evaluate
            if (correctPatern == true)
            {

                if (condition.Trim() == "EQUAL")
                {
                    // PadRight to index + length keeps Substring in range on short values: with
                    // index 0, length 2 and value 'LB', Ref 'LB123' gives 'LB' and matches, while
                    // Ref 'L' becomes 'L ' and does not. A match with SortCode '401122' and
                    // AccountNumber '12345678' writes '40112212345678'.
                    if ( dr[columnToEval].ToString().PadRight( index + length, ' ').Substring(index, length) == indexValue)
                    {
                        string strValues = "";
                        for (int i = 0; i < arrColumnToValue.Count(); i++)
                        {
                            strValues += dr[arrColumnToValue[i]].ToString();
                        }

                        dr[columnName] = strValues;
                    }
                }
                else
                {
                    if( condition.Trim() == "NOT EQUAL" )
                    {
                        if (dr[columnToEval].ToString().PadRight( index + length, ' ').Substring(index, length) != indexValue)
                        {
                            string strValues = "";
                            for (int i = 0; i < arrColumnToValue.Count(); i++)
                            {
                                strValues += dr[arrColumnToValue[i]].ToString();
                            }

                            dr[columnName] = strValues;
                        }
                    }
                }
            }


        }

    }
}
