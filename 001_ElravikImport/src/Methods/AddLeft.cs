using System;
using System.Text.RegularExpressions;

namespace Elravik.Import.Methods
{
    class AddLeft
    {
        /// <summary>
        /// Prefixes strData onto content. The indexed form is tried first, then the exact-match
        /// form, then the unconditional form.
        /// </summary>
        public static string Execute(string method, string content)
        {

            string strData = "";

            string indexValue = "";

            //index structure
            int index = 0;
            int length = 0;

            //variable for indicate if the indexes are correctly found
            bool correctPatern = false;

            ////Search for an AddLeft function followed by two pair of single quote AND index and length value
            //AddLeft('1000000834', '0000083451', 14, 10)
            string strPaternIndex = "^AddLeft[(]\\s*['](.{0,1000000})[']\\s*[,]\\s*['](.{0,1000000})[']\\s*[,]\\s*(\\d{1,5})\\s*[,]\\s*(\\d{1,5})\\s*[)]$";

            MatchCollection matchesIndex = Regex.Matches(method, strPaternIndex, RegexOptions.Singleline);

            //get the data from the part of the string between parenthesis
            //and use it to check all related columns
            foreach (Match match in matchesIndex)
            {
                strData = match.Groups[1].Value;
                indexValue = match.Groups[2].Value;
                index = Convert.ToInt32(match.Groups[3].Value);
                length = Convert.ToInt32(match.Groups[4].Value);
                if (match.Success == true)
                {
                    correctPatern = true;
                }

            }

            // This runs even when the first pattern did not match, with index and length at 0.
            // Substring(0, 0) is "", so it equals an empty indexValue. Content shorter than
            // index + length is padded, so it does not match and gets no prefix.
            if (content.PadRight(index + length, ' ').Substring(index, length) == indexValue)
            {
                if (correctPatern == true)
                {
                    content = strData + content;
                    return content;
                }

            }

            //Search for an AddLeft function followed by two pair of single quote AND NO index 
            //AddLeft('100 SHIPPING', 'SS')
            strPaternIndex = "^AddLeft[(]\\s*['](.{0,1000000})[']\\s*[,]\\s*['](.{0,1000000})[']\\s*[)]$";

            matchesIndex = Regex.Matches(method, strPaternIndex, RegexOptions.Singleline);

            //get the data from the part of the string between parenthesis
            //and use it to check all related columns
            foreach (Match match in matchesIndex)
            {
                strData = match.Groups[1].Value;
                indexValue = match.Groups[2].Value;
                if (match.Success == true)
                {
                    correctPatern = true;
                }

            }

            // correctPatern can still be true from the first pattern, so a failed slice test
            // followed by content equal to that match's value adds the prefix here.
            if (content == indexValue)
            {
                if (correctPatern == true)
                {
                    content = strData + content;
                    return content;
                }

            }

            //Search for an AddLeft function follow by one pair of single quote ONLY
            //AddLeft('100 SHIPPING')
            if (indexValue == "")
            {
                strPaternIndex = "^AddLeft[(]\\s*['](.{0,1000000})[']\\s*[)]$";

                matchesIndex = Regex.Matches(method, strPaternIndex, RegexOptions.Singleline);

                //get the data from the part of the string between parenthesis
                //and use it to check all related columns
                foreach (Match match in matchesIndex)
                {
                    strData = match.Groups[1].Value;
                }

                // With no single-argument match, strData keeps any earlier value, or "" when none
                // matched.
                content = strData + content;
            }


            return content;
        }
    }
}
