/*
 * Joins the values of '+'-separated DataRow columns into a target column, placing a quoted
 * connector between consecutive values.
 */
using System;
using System.Data;
using System.Text.RegularExpressions;

namespace Elravik.Import.Methods
{
    class Merge
    {
        public static void Execute( DataRow dr, string method, string columnName)
        {
            string strConnect = "";
            string columns = "";

            string strPatern = "^Merge[(]\\s*(.{1,1000})\\s*[,]\\s*['](.{0,1000})[']\\s*[)]$";

            MatchCollection matches = Regex.Matches(method, strPatern, RegexOptions.Singleline);

            //get the data from the part of the string between parenthesis
            //and use it to look for the index on columnIndex
            foreach (Match match in matches)
            {
                // Spaces are removed before splitting, so 'A + B' yields the names A and B.
                columns = match.Groups[1].Value.Replace(" ", "");
                strConnect = match.Groups[2].Value;
            }

            // The two-character sequences \r and \n typed in the command become a real carriage
            // return and line feed.
            strConnect = strConnect.Replace("\\r", "\r").Replace("\\n", "\n");

            string[] arrColumns = Utility.CSVSplit.Execute(columns, "+", "");

            string strValues = "";

            //read all columns to create the answer
            int valueCount = 0;
            foreach (string columnValue in arrColumns)
            {
                
                // The first value has no leading connector: with connector ' - ' and values 'AB'
                // and 'CD' the result is 'AB - CD'.
                if( valueCount == 0)
                {
                    strValues = dr[columnValue].ToString();
                }
                else
                {
                   strValues = strValues + strConnect + dr[columnValue].ToString();
                }
                valueCount += 1;
            }

            dr[columnName] = strValues;


        }

    }
}
