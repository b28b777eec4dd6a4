/*
 * Converts date text into a six-digit year-and-month period ("yyyyMM") and writes it to the target
 * column of one DataRow. With a quoted format, the trimmed text is parsed exactly against that
 * format. With a bare FormatPeriod(), it is parsed by Convert.ToDateTime. Text that does not parse
 * throws FormatException, and any other method string writes the content unchanged.
 */
using System;
using System.Data;
using System.Data.OleDb;
using System.Data.Odbc;
using System.Globalization;
using System.Text.RegularExpressions;


namespace Elravik.Import.Methods
{
    internal class FormatPeriod
    {

        // Execute

        public static void Execute(DataRow dr, string method, string content, string columnName)
        {

            #region FormatPeriod('Y')  [yyyyMM]

            string format = "";

            string regex = @"^FormatPeriod[(]\s*['](.{1,50})[']\s*[)]$";
            MatchCollection ms = Regex.Matches(method, regex, RegexOptions.Singleline);

            if (ms.Count > 0)
            {
                foreach (Match m in ms)
                {
                    format = m.Groups[1].Value;
                }

                // The format must cover the whole trimmed text. The day part, if any, is dropped
                // by the output format.
                DateTime dt = System.DateTime.ParseExact(content.Trim(), format, System.Globalization.CultureInfo.CurrentCulture);
                content = dt.ToString("yyyyMM");
            }

            #endregion

            #region If only "FormatPeriod()"

            else if (method.Replace(" ", "") == "FormatPeriod()")
            {
                // Spaces are removed before the comparison, so "FormatPeriod( )" also lands here.
                content = (Convert.ToDateTime(content.Trim())).ToString("yyyyMM");
            }

            #endregion

            dr[columnName] = content;
        }

    }
}
