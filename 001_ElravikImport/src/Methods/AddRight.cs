using System;
using System.Text.RegularExpressions;

namespace Elravik.Import.Methods
{
    class AddRight
    {
        /// <summary>
        /// Suffix version of AddLeft with the same three forms, tried in the same order and with
        /// the same fallthrough rules.
        /// </summary>
        public static string Execute(string method, string content)
        {


            string strData = "";

            string indexValue = "";

            //index structure
            int index=0;
            int length=0;

            //variable for indicate if the indexes are correctly found
            bool correctPatern = false;

            ////Search for an AddRight function followed by two pair of single quote AND index and length value
            //AddRight('1000000834', '0000083451', 14, 10)
            string strPaternIndex = "^AddRight[(]\\s*['](.{0,1000000})[']\\s*[,]\\s*['](.{0,1000000})[']\\s*[,]\\s*(\\d{1,5})\\s*[,]\\s*(\\d{1,5})\\s*[)]$";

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

            // Padded, so content shorter than a matched index + length does not match.
            // With no match, 0 and 0 give "".
            if (content.PadRight(index + length, ' ').Substring(index, length) == indexValue)
            {
                if (correctPatern == true)
                {
                    content = content + strData;
                    return content;
                }

            }

            //Search for an AddRight function followed by two pair of single quote AND NO index 
            //AddRight('100 SHIPPING', 'SS')
            strPaternIndex = "^AddRight[(]\\s*['](.{0,1000000})[']\\s*[,]\\s*['](.{0,1000000})[']\\s*[)]$";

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

            // A value left over from the first pattern can satisfy this test when the second
            // pattern did not match.
            if (content == indexValue)
            {
                if (correctPatern == true)
                {
                    content = content + strData;
                    return content;
                }

            }

            //Search for an AddRight function follow by one pair of single quote ONLY
            //AddRight('100 SHIPPING')
            if (indexValue == "")
            {
                strPaternIndex = "^AddRight[(]\\s*['](.{0,1000000})[']\\s*[)]$";

                matchesIndex = Regex.Matches(method, strPaternIndex, RegexOptions.Singleline);

                //get the data from the part of the string between parenthesis
                //and use it to check all related columns
                foreach (Match match in matchesIndex)
                {
                    strData = match.Groups[1].Value;
                }

                // strData is "" unless some pattern captured it, so an unmatched method leaves
                // content unchanged here.
                content = content + strData;
            }


            return content;
        }
    }
}
