using System;
using System.Text.RegularExpressions;

namespace Elravik.Import.Methods
{
    class TrimStart
    {
        /// <summary>
        /// Removes every leading copy of one quoted character. Without a match, leading spaces are
        /// removed.
        /// </summary>
        public static string Execute(string method, string content)
        {
            char trimChar = ' ';

            string strPatern = "^TrimStart[(]\\s*['](.)[']\\s*[)]$";

            MatchCollection matchesImport = Regex.Matches(method, strPatern, RegexOptions.Singleline);

            //get the data from the part of the string between parenthesis
            //and use it to look for the index on columnIndex
            foreach (Match match in matchesImport)
            {
                // Exactly one character is captured. For example, TrimStart('0') turns "00123"
                // into "123".
                trimChar = match.Groups[1].Value[0];
            }

            content = content.TrimStart(trimChar);

            return content;
        }

    }
}
