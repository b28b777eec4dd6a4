using System;
using System.Text.RegularExpressions;

namespace Elravik.Import.Methods
{
    class PadLeft
    {
        /// <summary>
        /// Left-pads content to the given width with one quoted character. With no match, the width
        /// is 0 and content is returned unchanged.
        /// </summary>
        public static string Execute(string method, string content)
        {

            ////PadLeft(20) ' '
            int paddingLength = 0;
            char paddingChar = ' ';

            //searching for a parttern with one comma
            string strPatern = "^PadLeft[(]\\s*(\\d{1,5})\\s*[,]\\s*['](.)[']\\s*[)]$";

            MatchCollection matches = Regex.Matches(method, strPatern, RegexOptions.Singleline);

            //get the data from the part of the string between parenthesis
            //and use it to look for the index on columnIndex
            foreach (Match match in matches)
            {
                paddingLength = Convert.ToInt32(match.Groups[1].Value);
                paddingChar = match.Groups[2].Value[0];
            }

            // PadLeft never shortens, so content longer than the width stays as it is.
            content = content.PadLeft(paddingLength, paddingChar);

            return content;
        }
    }
}
