/*
 * Parses a method string of the form Calculate(colA, colB, op) and reads both named columns of one
 * DataRow as decimals. It applies one of four operators and writes the result as text into the
 * target column. A blank cell counts as zero, and text that is not a number makes
 * Convert.ToDecimal throw.
 */
using System;
using System.Data;
using System.Data.OleDb;
using System.Data.Odbc;
using System.Text.RegularExpressions;


namespace Elravik.Import.Methods
{
    internal class Calculate
    {

        // Execute

        public static void Execute(DataRow dr, string method, string columnName)
        {
            string columnValue01 = "";
            string columnValue02 = "";
            string arithmeticOperation = "";

            #region Calculate(Amount, CalculatedValue, +) || Calculate(Amount, Count, *)

            // Anchored pattern whose third group is a single character. When the method string
            // does not match, all three variables stay empty, and the operator check below throws.
            string regex = @"^Calculate[(]\s*(.{1,100})\s*[,]\s*(.{1,100})\s*[,]\s*(.)\s*[)]$";
            MatchCollection ms = Regex.Matches(method, regex, RegexOptions.Singleline);

            foreach (Match m in ms)
            {
                columnValue01 = m.Groups[1].Value.Trim();
                columnValue02 = m.Groups[2].Value.Trim();
                arithmeticOperation = m.Groups[3].Value;
            }

            #endregion

            // This check runs before any column lookup, so a malformed method string fails with
            // this message instead of a missing-column error.
            if ((arithmeticOperation != "*") && (arithmeticOperation != "/") && (arithmeticOperation != "+") && (arithmeticOperation != "-"))
            {
                throw new Exception("Error - Allowed arithmetic operation is: /, *, - or +");
            }

            decimal value01 = new decimal();
            decimal value02 = new decimal();

            string value01String = dr[columnValue01].ToString().Trim();
            string value02String = dr[columnValue02].ToString().Trim();

            // A trimmed empty cell becomes 0; any other text is parsed with the current culture's
            // number format.
            if (value01String == "") { value01 = 0; } else { value01 = Convert.ToDecimal(value01String); }
            if (value02String == "") { value02 = 0; } else { value02 = Convert.ToDecimal(value02String); }

            decimal result = new decimal();

            if (arithmeticOperation == "*") { result = value01 * value02; }
            // A second value that is zero or blank makes decimal division throw
            // DivideByZeroException.
            if (arithmeticOperation == "/") { result = value01 / value02; }
            if (arithmeticOperation == "+") { result = value01 + value02; }
            if (arithmeticOperation == "-") { result = value01 - value02; }

            // The result is stored as a string. For example, Amount "10" and Count "3" with * give
            // "30".
            dr[columnName] = Convert.ToString(result);
        }
    }
}
