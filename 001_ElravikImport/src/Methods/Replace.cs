using System;
using System.Data;
using System.Text.RegularExpressions;

namespace Elravik.Import.Methods
{
    class Replace
    {

        /// <summary>
        /// Replaces every occurrence of the first quoted text with the second in columnName. An
        /// empty first text instead fills a column that is empty.
        /// </summary>
        public static void Execute(DataRow dr, string method, string columnName)
        {

            string value = "";
            string globalValue = "";

            //if no conditional value is setted it accepts an empty column.
            bool correctParameter = false ;

            string strAlphaNumericPattern = "^Replace[(]\\s*['](.{0,1000000})[']\\s*[,]\\s*['](.{0,1000000})[']\\s*[)]$";

            MatchCollection matches = Regex.Matches(method, strAlphaNumericPattern, RegexOptions.Singleline);
            //get the data from the part of the string between parenthesis
            //and use it to look for the index on columnIndex
            foreach (Match match in matches)
            {
                value = match.Groups[1].Value;
                globalValue = match.Groups[2].Value;
                if (match.Success == true)
                {
                    correctParameter = true;
                }
            }


            if (correctParameter == true)
            {

                //check for a column with no content and instert value
                if( value == "" && dr[columnName].ToString() == "")
                {
                    dr[columnName] = globalValue;
                }
                else
                {

                    if (value != "")
                    {
                        dr[columnName] = dr[columnName].ToString().Replace(value, globalValue);
                    }
                }
            }

        }
    }
}
