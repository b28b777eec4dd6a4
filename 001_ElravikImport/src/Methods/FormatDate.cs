/*
 * Turns date text into the current culture's short date string and writes it to the target column
 * of one DataRow. With a quoted format such as 'yyyyMMdd', the trimmed text is parsed exactly
 * against that format. With a bare FormatDate(), the text is parsed by Convert.ToDateTime. Text
 * that does not fit throws FormatException. Any other method string leaves the content unchanged,
 * but it is still written.
 */
using System;
using System.Data;
using System.Data.OleDb;
using System.Data.Odbc;
using System.Globalization;
using System.Text.RegularExpressions;


namespace Elravik.Import.Methods
{
    internal class FormatDate
    {

        // Execute

        public static void Execute(DataRow dr, string method, string content, string columnName)
        {

            #region FormatDate('Y')  [yyyyMMdd]

            string format = "";

            string regex = @"^FormatDate[(]\s*['](.{1,50})[']\s*[)]$";
            MatchCollection ms = Regex.Matches(method, regex, RegexOptions.Singleline);

            if (ms.Count > 0)
            {
                foreach (Match m in ms)
                {
                    format = m.Groups[1].Value;
                }

                // Parsing uses the current culture for names and separators the format refers to.
                // The format must match the whole trimmed text.
                DateTime dt = System.DateTime.ParseExact(content.Trim(), format, System.Globalization.CultureInfo.CurrentCulture);
                content = dt.ToShortDateString();
            }

            #endregion

            #region If only "FormatDate()"

            else if (method.Replace(" ", "") == "FormatDate()")
            {
                // Spaces are stripped before comparing, so "FormatDate( )" also reaches this
                // branch.
                content = (Convert.ToDateTime(content.Trim())).ToShortDateString();
            }

            #endregion

            // The target column is written in every case, even when no form matched and the
            // content is unchanged.
            dr[columnName] = content;
        }

    }
}
