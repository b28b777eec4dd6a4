using System;
using System.Data;
using System.Text.RegularExpressions;

namespace Elravik.Import.Methods
{
    class Substring
    {
        /// <summary>
        /// Writes a fixed-width slice of a source column into columnName, or of columnName itself
        /// when no source is given.
        /// </summary>
        public static void Execute( DataRow dr, string method, string columnName)
        {
            string columnSource = "";
            int index = 0;
            int length = 0;

            // The source group accepts any characters, so the three-argument form is tried first.
            // Otherwise "12, 3" would not be read as a two-argument call.
            string pattern = "^Substring[(]\\s*(.{1,100})\\s*[,]\\s*(\\d{1,5})\\s*[,]\\s*(\\d{1,5})\\s*[)]$";

            MatchCollection matches = Regex.Matches(method, pattern, RegexOptions.Singleline);

            //get the data from the part of the string between parenthesis
            //and use it to look for the index on columnIndex
            foreach (Match match in matches)
            {
                columnSource = match.Groups[1].Value;
                index = Convert.ToInt32(match.Groups[2].Value);
                length = Convert.ToInt32(match.Groups[3].Value);
            }

            if (matches.Count > 0)
            {
                // The padding keeps slices past the end in range. For example, "ABC" with index 2
                // and length 4 gives "C   ".
                dr[columnName] = dr[columnSource].ToString().PadRight(index + length, ' ').Substring(index, length);
            }
            else
            {
                pattern = "^Substring[(]\\s*(\\d{1,5})\\s*[,]\\s*(\\d{1,5})\\s*[)]$";

                matches = Regex.Matches(method, pattern, RegexOptions.Singleline);

                //get the data from the part of the string between parenthesis
                //and use it to look for the index on columnIndex
                foreach (Match match in matches)
                {
                    index = Convert.ToInt32(match.Groups[1].Value);
                    length = Convert.ToInt32(match.Groups[2].Value);
                }

                if (matches.Count > 0)
                {
                    dr[columnName] = dr[columnName].ToString().PadRight(index + length, ' ').Substring(index, length);
                }

            }
        }
    }
}
