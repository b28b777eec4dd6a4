/*
 * Normalises number text to a decimal and writes it as text to the target column. The method names
 * the input decimal character and an optional grouping character. Grouping characters are removed,
 * and the input decimal character is replaced by the current culture's separator before
 * Convert.ToDecimal parses it. For example, FormatNumeric(',', '.') turns "1.234,50" into 1234.50.
 */
using System;
using System.Data;
using System.Data.OleDb;
using System.Data.Odbc;
using System.Globalization;
using System.Text.RegularExpressions;


namespace Elravik.Import.Methods
{
    internal class FormatNumeric
    {

        // Execute

        public static void Execute(DataRow dr, string method, string content, string columnName)
        {
            // A blank cell returns without writing, so the target column keeps whatever it held.
            if (content.Trim() == "") { return; }

            string dividerIn = "";
            string groupingIn = "";

            string regex = @"^FormatNumeric[(]\s*['](.)[']\s*[,]\s*['](.{0,1})[']\s*[)]$";
            MatchCollection ms = Regex.Matches(method, regex, RegexOptions.Singleline);
            foreach (Match m in ms)
            {
                dividerIn = m.Groups[1].Value;
                groupingIn = m.Groups[2].Value;
            }

            // Grouping is removed before the decimal character is replaced. Without this order,
            // when the culture's separator equals the grouping character the new separator would
            // be stripped again.
            if (groupingIn != "")
            {
                content = content.Trim().Replace(groupingIn, "").Replace(dividerIn, CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator);
            }
            else
            {
                // If the method string did not match, dividerIn is empty and String.Replace with
                // an empty search string throws ArgumentException.
                content = content.Trim().Replace(dividerIn, CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator);
            }

            dr[columnName] = Convert.ToDecimal(content).ToString();
        }

    }
}
