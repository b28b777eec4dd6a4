using System;
using System.Text.RegularExpressions;
using System.Linq;

namespace Elravik.Import.Methods
{
    class EndExcludeRow
    {
        /// <summary>
        /// Decides whether the row holding content is skipped, returning true to skip. The
        /// four-argument form is tried first, so a call with index and length never reaches the
        /// plain form.
        /// </summary>
        public static bool Execute(string method, string content)
        {

            string condition = "";

            //variable for indicate if the indexes are correctly found
            bool correctPatern = false;

            //index of data
            string strIndex = "";
            //index structure
            int index = 0;
            int length = 0;

            ////Search for an EndExcludeRow function with condition, structure and index
            //EndExcludeRow('Equal', '0,00', 200, 3);
            //EndExcludeRow('Equal', '0.00', 0, 2);

            string strPaternIndex = "^EndExcludeRow[(]\\s*(\\D{5,9})\\s*[,]\\s*(.{0,100000})\\s*[,]\\s*(\\d{1,5})\\s*[,]\\s*(\\d{1,5})\\s*[)]$";

            MatchCollection matchesIndex = Regex.Matches(method, strPaternIndex, RegexOptions.Singleline);

            //get the data from the part of the string between parenthesis
            //and use it to check all related columns
            foreach (Match match in matchesIndex)
            {
                condition = match.Groups[1].Value;
                strIndex = match.Groups[2].Value;
                index = Convert.ToInt32(match.Groups[3].Value);
                length = Convert.ToInt32(match.Groups[4].Value);
                // A collection from Matches holds only successful matches, so this test always
                // passes when the loop body runs.
                if (match.Success == true)
                {
                    correctPatern = true;
                }

            }

            if (correctPatern == true)
            {

                // Quotes are stripped before splitting on '&', so '0,00'&'0.00' yields the two
                // values 0,00 and 0.00.
                strIndex = strIndex.Replace("'", "");

                string[] arrIndex = new string[] { };
                arrIndex = Utility.CSVSplit.Execute(strIndex, "&", "");

                bool response = false;

                if (condition == "EQUAL")
                {

                    for (int i = 0; i < arrIndex.Count(); i++)
                    {
                        // Padding to index + length first keeps Substring in range for short
                        // content. For example, with index 200 and length 3 a 10-character row
                        // becomes 203 characters and the slice is three spaces.
                        if (arrIndex[i] == content.PadRight(index + length, ' ').Substring(index, length))
                        {
                            //if the row found, its the next to be excluded
                            response = true;
                        }
                    }

                    return response;
                }
                else
                {
                    // Any condition other than EQUAL starts as true, but only NOT EQUAL returns
                    // it; other conditions fall through to the second pattern.
                    response = true;

                    if (condition == "NOT EQUAL")
                    {

                        for (int i = 0; i < arrIndex.Count(); i++)
                        {
                            if (arrIndex[i] == content.PadRight(index + length, ' ').Substring(index, length))
                            {
                                //if the row found, its the next to be excluded
                                response = false;
                            }
                        }

                        return response;
                    }
                }

            }


            //Search for an EndExcludeRow function with condition, structure and NO index
            //EndExcludeRow('Equal', '0,00');
            //EndExcludeRow('Equal', '0.00');

            strPaternIndex = "^EndExcludeRow[(]\\s*(\\D{5,9})\\s*[,]\\s*(.{0,100000})\\s*[)]$";

            matchesIndex = Regex.Matches(method, strPaternIndex, RegexOptions.Singleline);

            //get the data from the part of the string between parenthesis
            //and use it to check all related columns
            foreach (Match match in matchesIndex)
            {
                condition = match.Groups[1].Value;
                strIndex = match.Groups[2].Value;
                if (match.Success == true)
                {
                    correctPatern = true;
                }

            }

            // correctPatern stays true from the first pattern, so a first match with an unknown
            // condition also enters here.
            if (correctPatern == true)
            {

                strIndex = strIndex.Replace("'", "");

                string[] arrIndex = new string[] { };
                arrIndex = Utility.CSVSplit.Execute(strIndex, "&", "");

                bool response = false;

                if (condition == "EQUAL")
                {


                    for (int i = 0; i < arrIndex.Count(); i++)
                    {
                        if (arrIndex[i] == content)
                        {
                            //if the row found, its the next to be excluded
                            response = true;
                        }
                    }



                    return response;
                }
                else
                {
                    response = true;

                    if (condition == "NOT EQUAL")
                    {


                        for (int i = 0; i < arrIndex.Count(); i++)
                        {
                            if (arrIndex[i] == content)
                            {
                                //if the row found, its the next to be excluded
                                response = false;
                            }
                        }

                        return response;
                    }
                }

            }

            // Reached when no condition was recognised, including when neither pattern matched and
            // condition is still empty.
            if (condition != "EQUAL" && condition != "NOT EQUAL")
            {

                throw new Exception("The condition of 'EndExcludeRow()' is not correct,\r\n" +
                    "should be 'EQUAL' or 'NOT EQUAL'.\r\n" +
                    "Example: 'EndExcludeRow(EQUAL,'0,00')'");
            }


            // Only reachable after a match whose condition is exactly EQUAL or NOT EQUAL, which
            // would already have returned.
            return false;
        }
    }
}
