using System;
using System.Text.RegularExpressions;
using System.Linq;

namespace Elravik.Import.Methods
{
    class ExcludeRow
    {
        /// <summary>
        /// Returns true when the row holding content should be excluded. The logic matches
        /// EndExcludeRow except for the function name in the patterns.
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

            ////Search for an ExcludeRow function with condition, structure and index
            //ExcludeRow('Equal', '0,00', 200, 3);
            //ExcludeRow('Equal', '0.00', 0, 2);

            string strPaternIndex = "^ExcludeRow[(]\\s*(\\D{5,9})\\s*[,]\\s*(.{0,100000})\\s*[,]\\s*(\\d{1,5})\\s*[,]\\s*(\\d{1,5})\\s*[)]$";

            MatchCollection matchesIndex = Regex.Matches(method, strPaternIndex, RegexOptions.Singleline);

            //get the data from the part of the string between parenthesis
            //and use it to check all related columns
            foreach (Match match in matchesIndex)
            {
                condition = match.Groups[1].Value;
                strIndex = match.Groups[2].Value;
                index = Convert.ToInt32(match.Groups[3].Value);
                length = Convert.ToInt32(match.Groups[4].Value);
                if (match.Success == true)
                {
                    correctPatern = true;
                }

            }

            if (correctPatern == true)
            {

                // Quotes are removed and the list is split on '&', so each alternative is compared
                // separately.
                strIndex = strIndex.Replace("'", "");

                string[] arrIndex = new string[] { };
                arrIndex = Utility.CSVSplit.Execute(strIndex, "&", "");

                bool response = false;

                if (condition == "EQUAL")
                {

                    for (int i = 0; i < arrIndex.Count(); i++)
                    {
                        // Padding avoids an out-of-range Substring. For example, "AB" with index 0
                        // and length 3 becomes "AB ".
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
                    // Start by excluding everything and then clear the flag on a match. Only NOT
                    // EQUAL returns this value.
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


            //Search for an ExcludeRow function with condition, structure and NO index
            //ExcludeRow('Equal', '0,00');
            //ExcludeRow('Equal', '0.00');

            strPaternIndex = "^ExcludeRow[(]\\s*(\\D{5,9})\\s*[,]\\s*(.{0,100000})\\s*[)]$";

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

            // correctPatern is not reset, so a first-pattern match with an unrecognised condition
            // reaches this block as well.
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

            // Also thrown when nothing matched, since condition is still empty then.
            if (condition != "EQUAL" && condition != "NOT EQUAL")
            {

                throw new Exception("The condition of 'ExcludeRow()' is not correct,\r\n" +
                    "should be 'EQUAL' or 'NOT EQUAL'.\r\n" +
                    "Example: 'ExludeRow(EQUAL,'0,00')'");
            }


            return false;
        }
    }
}
