/*
 * Sets one DataRow column from a Compare(EQUAL|NOT EQUAL, A & B, answer) command that compares two
 * other columns of the same row as strings. The quoted form writes the literal answer. Only if the
 * quoted form does not match is the unquoted form tried, which treats answer as a column name and
 * copies that column's value. If neither form matches, an exception is thrown, and when the
 * comparison fails the target column keeps its value.
 */
using System;
using System.Data;
using System.Text.RegularExpressions;

namespace Elravik.Import.Methods
{
    class Compare
    {

        public static void Execute( DataRow dr, string method, string columnName)
        {
            bool correctPatern = false;

            // The greedy (.+) before '&' takes up to the last '&', so the first column name may
            // itself contain '&' but the second cannot. Blanks the greedy groups keep are trimmed.
            string pattern = @"^Compare[(]\s*(EQUAL|NOT EQUAL)\s*,\s*(.+)\s*&\s*(.+)\s*,\s*'(.*)'\s*[)]$";
            MatchCollection matches = Regex.Matches(method, pattern, RegexOptions.Singleline);

            foreach (Match match in matches)
            {
                string condition = match.Groups[1].Value;
                string firstColumn = match.Groups[2].Value.Trim();
                string secondColumn = match.Groups[3].Value.Trim();
                string answer = match.Groups[4].Value;
                if (match.Success == true)
                {
                    correctPatern = true;

                    if(condition == "EQUAL")
                    {
                        // Both sides go through ToString, so a DBNull cell compares as an empty
                        // string; for Compare(EQUAL, A & B, 'Y') with A and B both "10", the
                        // target becomes "Y".
                        if (dr[firstColumn].ToString() == dr[secondColumn].ToString())
                        {
                            dr[columnName] = answer;
                        }
                    }
                    else
                    {
                        if(condition == "NOT EQUAL")
                        {
                            if (dr[firstColumn].ToString() != dr[secondColumn].ToString())
                            {
                                dr[columnName] = answer;
                            }
                        }

                    }


                }

            }

            // Runs only when the quoted form matched nothing; a quoted form that matched but whose
            // test failed still counts as found, so this fallback is skipped.
            if( correctPatern == false)
            {
                pattern = @"^Compare[(]\s*(EQUAL|NOT EQUAL)\s*,\s*(.+)\s*&\s*(.+)\s*,\s*(.*)\s*[)]$";
                matches = Regex.Matches(method, pattern, RegexOptions.Singleline);

                foreach (Match match in matches)
                {
                    string condition = match.Groups[1].Value;
                    string firstColumn = match.Groups[2].Value.Trim();
                    string secondColumn = match.Groups[3].Value.Trim();
                    string answer = match.Groups[4].Value;
                    if (match.Success == true)
                    {
                        correctPatern = true;

                        if (condition == "EQUAL")
                        {
                            if (dr[firstColumn].ToString() == dr[secondColumn].ToString())
                            {
                                // Here the captured answer is a column name looked up in the same
                                // row, and a name that is not in the table makes the indexer
                                // throw.
                                dr[columnName] = dr[answer].ToString();
                            }
                        }
                        else
                        {
                            if (condition == "NOT EQUAL")
                            {
                                if (dr[firstColumn].ToString() != dr[secondColumn].ToString())
                                {
                                    dr[columnName] = dr[answer].ToString();
                                }
                            }

                        }


                    }

                }
            }

            // Reached only when neither form matched the command.
            if ( correctPatern == false )
            {
                throw new Exception("The method 'Compare()' is not correct.)'");
            }
        }



    }
}
