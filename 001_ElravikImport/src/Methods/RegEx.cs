using System;
using System.Data;
using System.Text.RegularExpressions;

namespace Elravik.Import.Methods
{
    class RegEx
    {
        /// <summary>
        /// Matches a column against a user pattern and writes a template into columnName, with $1,
        /// $2 and so on replaced by the captured groups.
        /// </summary>
        public static void Execute( DataRow dr, string method, string columnName)
        {

            string colName = "";
            string strPatern = "";
            string strConnect = "";
            bool correctPatern = false;
            
            //RegEx([ColumnData],['((?:19|20|21)\d{2})'],'20$1')
            //Regex(Descriptor,'^.*?[/-](\d+)\/(\d+).*$','$1/$2/19');
            //RegEx(LineDescription,'^.*[A-Z*]{3}(.*)USD','$1');

            string pattern = @"^RegEx[(]\s*(\w{1,100})\s*[,]\s*['](.{0,1000})[']\s*[,]\s*['](.{0,1000})[']\s*[)]$";

            MatchCollection matches = Regex.Matches(method, pattern, RegexOptions.Singleline);
            //get the data from the part of the string between parenthesis
            //and use it to look for the index on columnIndex
            foreach (Match match in matches)
            {
                colName = match.Groups[1].Value;
                strPatern = match.Groups[2].Value;
                strConnect = match.Groups[3].Value;
                if (match.Success == true)
                {
                    correctPatern = true;
                }


            }

            //if found, process the colum to evaluate
            if (correctPatern == true)
            {
                correctPatern = false;


                // The user pattern runs against colName, which may differ from the target column
                // being written.
                matches = Regex.Matches(dr[colName].ToString(), strPatern, RegexOptions.Singleline);
                //get the data from the part of the string between parenthesis
                //and use it to look for the index on columnIndex
                foreach (Match match in matches)
                {
                    if (match.Success == true)
                    {
                        correctPatern = true;
                        // Replacement runs from the highest group down, so $1 cannot rewrite the
                        // start of $10 and later groups. With several matches, only the first
                        // match's groups fill the template, because later matches find no
                        // placeholders left.
                        for( int i = match.Groups.Count - 1; i >= 1; i--)
                        {
                            strConnect = strConnect.Replace("$" + i.ToString(), match.Groups[i].Value);
                        }

                    }
                }

                // The target column is left untouched when the pattern finds nothing.
                if (correctPatern == true)
                {
                    dr[columnName] = strConnect;
                }

            }


        }

    }
}
