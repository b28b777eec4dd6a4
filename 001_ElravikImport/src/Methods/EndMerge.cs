using System;
using System.Data;
using System.Text.RegularExpressions;

namespace Elravik.Import.Methods
{
    class EndMerge
    {
        /// <summary>
        /// Joins the '+'-separated columns with the quoted separator and writes the result to
        /// columnName.
        /// </summary>
        public static void Execute( DataRow dr, string method, string columnName)
        {
            string strConnect = "";
            string columns = "";

            string strPatern = "^EndMerge[(]\\s*(.{1,1000})\\s*[,]\\s*['](.{0,1000})[']\\s*[)]$";

            MatchCollection matches = Regex.Matches(method, strPatern, RegexOptions.Singleline);

            //get the data from the part of the string between parenthesis
            //and use it to look for the index on columnIndex
            foreach (Match match in matches)
            {
                // All spaces are removed from the column list, so column names cannot contain
                // spaces.
                columns = match.Groups[1].Value.Replace(" ", "");
                strConnect = match.Groups[2].Value;
            }

            // The literal text \r and \n typed in the method becomes real CR and LF characters.
            strConnect = strConnect.Replace("\\r", "\r").Replace("\\n", "\n");

            string[] arrColumns = Utility.CSVSplit.Execute(columns, "+", "");

            string strValues = "";

            //read all columns to create the answer
            int valueCount = 0;
            foreach (string columnValue in arrColumns)
            {

                // The separator goes only between values, so "A+B" with "-" gives "a-b" and never
                // a leading separator.
                if (valueCount == 0)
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
