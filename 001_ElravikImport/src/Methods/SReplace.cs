/*
 * Replaces quoted text in the target column of one DataRow in place. For example,
 * SReplace('-','.') turns "1-2" into "1.2", with every occurrence replaced case-sensitively. An
 * empty search text fills only blank cells with the new text. If the method string does not match,
 * the cell is left as it was.
 */
using System;
using System.Data;
using System.Data.OleDb;
using System.Data.Odbc;
using System.Text.RegularExpressions;
using Newtonsoft.Json.Linq;

namespace Elravik.Import.Methods
{
    internal class SReplace
    {

        // Execute

        public static void Execute(DataRow dr, string method, string columnName)
        {
            string oldChar = "";
            string newChar = "";
            // Records whether the method string matched at all; without a match no change is made.
            bool match = false;

            #region SReplace('-','.')

            string regex = @"^SReplace[(]\s*['](.{0,1000000})[']\s*[,]\s*['](.{0,1000000})[']\s*[)]$";
            MatchCollection ms = Regex.Matches(method, regex, RegexOptions.Singleline);

            foreach (Match m in ms)
            {
                oldChar = m.Groups[1].Value;
                newChar = m.Groups[2].Value;

                if (m.Success)
                {
                    match = true;
                }
            }

            #endregion

            if (match)
            {
                // For example, SReplace('', '0') turns an empty cell into "0" and leaves non-empty
                // cells alone.
                if ((oldChar == "") && (dr[columnName].ToString() == ""))
                {
                    dr[columnName] = newChar;
                    return;
                }


                // This guard is needed because String.Replace throws on an empty search string.
                if (oldChar != "")
                {
                    dr[columnName] = dr[columnName].ToString().Replace(oldChar, newChar);
                }
            }
        }
    }
}
