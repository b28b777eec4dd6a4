/*
 * Multiplies the decimal value of the given content by a constant factor from Multiply(n) and
 * writes the product as text to the target column. For example, Multiply(-1) flips the sign.
 */
using System;
using System.Data;
using System.Data.OleDb;
using System.Data.Odbc;
using System.Text.RegularExpressions;


namespace Elravik.Import.Methods
{
    internal class Multiply
    {

        // Execute

        public static void Execute(DataRow dr, string method, string content, string columnName)
        {
            decimal factor = new decimal();

            #region Multiply(-1)

            // The factor may have a leading minus and a comma decimal part, which
            // Convert.ToDecimal reads with the current culture. If the method string does not
            // match, the factor stays 0 and every result is 0.
            string regex = @"^Multiply[(]\s*([-]{0,1}\d{1,20}[,]{0,1}\d{0,20})\s*[)]$";
            MatchCollection ms = Regex.Matches(method, regex, RegexOptions.Singleline);

            foreach (Match m in ms)
            {
                factor = Convert.ToDecimal(m.Groups[1].Value.Trim());
            }

            #endregion

            // Blank or non-numeric content makes Convert.ToDecimal throw FormatException.
            decimal value01 = Convert.ToDecimal(content);
            decimal result = value01 * factor;
            dr[columnName] = result.ToString();
        }
    }
}
