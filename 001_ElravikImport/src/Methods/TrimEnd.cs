using System;
using System.Text.RegularExpressions;

namespace Elravik.Import.Methods
{
    class TrimEnd
    {
        /// <summary>
        /// Removes every trailing copy of one quoted character. Without a match, trailing spaces
        /// are removed.
        /// </summary>
        public static string Execute(string method, string content)
        {
            char trimChar = ' ';

            string strPatern = "^TrimEnd[(]\\s*['](.)[']\\s*[)]$";

            MatchCollection matchesImport = Regex.Matches(method, strPatern, RegexOptions.Singleline);

            //get the data from the part of the string between parenthesis
            //and use it to look for the index on columnIndex
            foreach (Match match in matchesImport)
            {
                // The pattern allows exactly one character between the quotes, so only a single
                // trim character can be given.
                trimChar = match.Groups[1].Value[0];
            }

            content = content.TrimEnd(trimChar);

            return content;
        }        
    }
}
