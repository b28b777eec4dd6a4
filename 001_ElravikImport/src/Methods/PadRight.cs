using System;
using System.Text.RegularExpressions;

namespace Elravik.Import.Methods
{
    class PadRight
    {
        /// <summary>
        /// Right-pads content to the width with the quoted character. When the pattern does not
        /// match, the width is 0 and nothing changes.
        /// </summary>
        public static string Execute(string command, string content)
        {
            int paddingLength = 0;
            char paddingChar = ' ';

            string strPatern = "^PadRight[(]\\s*(\\d{1,5})\\s*[,]\\s*['](.)[']\\s*[)]$";

            MatchCollection matchesImport = Regex.Matches(command, strPatern, RegexOptions.Singleline);

            //get the data from the part of the string between parenthesis
            //and use it to look for the index on columnIndex
            foreach (Match match in matchesImport)
            {
                paddingLength = Convert.ToInt32(match.Groups[1].Value);
                paddingChar = match.Groups[2].Value[0];
            }

            // Longer content is never truncated.
            content = content.PadRight(paddingLength, paddingChar);

            return content;
        }
    }
}
