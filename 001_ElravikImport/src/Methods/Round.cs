/*
 * Rounds the decimal in one named column to a given number of decimals, using either banker's
 * rounding (ToEven) or AwayFromZero, and writes the result as text to the target column. For
 * example, 2.345 to 2 decimals gives 2.34 with ToEven and 2.35 with AwayFromZero.
 */
using System;
using System.Data;
using System.Data.OleDb;
using System.Data.Odbc;
using System.Text.RegularExpressions;

namespace Elravik.Import.Methods
{
    internal class Round
    {

        // Execute [Round(Amount, 2, 'ToEven')]

        public static void Execute(DataRow dr, string method, string columnName)
        {
            string columnValue = "";
            int decimals = 2;
            MidpointRounding midpointRounding = MidpointRounding.ToEven;

            // The source column must be word characters and the decimal count one or two digits.
            // Math.Round on decimal accepts only 0..28 and throws ArgumentOutOfRangeException
            // above that.
            string regex01 = @"^Round[(]\s*(\w+)\s*[,]\s*(\d{1,2})\s*[,]\s*'\s*(ToEven|AwayFromZero)\s*'\s*[)]$";
            MatchCollection ms = Regex.Matches(method, regex01, RegexOptions.Singleline);
            foreach (Match m in ms)
            {
                columnValue = m.Groups[1].Value;
                decimals = Convert.ToInt32(m.Groups[2].Value);

                if (m.Groups[3].Value == "ToEven") { midpointRounding = MidpointRounding.ToEven; }
                else { midpointRounding = MidpointRounding.AwayFromZero; }
            }

            // An empty column name means the pattern did not match, so the method string is
            // rejected.
            if (columnValue == "") { throw new Exception("Incorrect parameters in the Round() function"); }

            string value = dr[columnValue].ToString().Trim();
            // A blank or non-numeric cell makes Convert.ToDecimal throw.
            decimal valueDecimal = Convert.ToDecimal(value);
            decimal result = Math.Round(valueDecimal, decimals, midpointRounding);

            dr[columnName] = Convert.ToString(result);
        }
    }
}
