/*
 * Sums the Amount column of the import result table and appends one total row built from the
 * parameters of PKSumTotal(...). The six-argument form is tried first and the four-argument form
 * is the fallback; if neither matches, the table is left as it was. With position L the rows are
 * sorted by Date1 and the total takes the last row's date, and with T it takes today's date. When
 * the zero-saldo flag is True, every original row is deleted and only the total remains. A
 * temporary bool column marks the total row during this.
 */
using System;
using System.Data;
using System.Data.OleDb;
using System.Data.Odbc;
using System.Text.RegularExpressions;
using System.Collections.Generic;
using System.Data.Common;

namespace Elravik.Import.Methods
{
    internal class PKSumTotal
    {

        // Execute

        public static void Execute(ImportResult importResult, string method)
        {

            DataTable dtResult = importResult.Result;

            // An empty result table is returned untouched, before the marker column is added.
            if (dtResult.Rows.Count == 0) { return; }

            // This marker column tells the appended total row (true) apart from the original rows
            // (DBNull).
            dtResult.Columns.Add("___PK__SUM__TEMP__", typeof(bool));

            bool zeroSaldo = false;
            string translationAccount = "";

            string debetKredits = "";
            string totalText = "";
            string linesPosition = "";
            string descriptionAccount = "";

            #region PKSumTotal(True, 'Total Inbox', L, 'Check and show transactions',False, '12345')

            // The groups are: sign flag, total text (non-empty), position T or L, description
            // account (may be empty), zero-saldo flag, and a translation-account prefix.
            string regexSum = @"^PKSumTotal[(]\s*((?:True|False))\s*[,]\s*['](.{1,100})[']\s*[,]\s*((?:T|L))\s*[,]\s*['](.{0,100})[']\s*,\s*((?:True|False))\s*[,]\s*['](.{0,100})[']\s*[)]$";
            MatchCollection msSum = Regex.Matches(method, regexSum, RegexOptions.Singleline);

            foreach (Match mSum in msSum)
            {
                debetKredits = mSum.Groups[1].Value;
                totalText = mSum.Groups[2].Value;
                linesPosition = mSum.Groups[3].Value;
                descriptionAccount = mSum.Groups[4].Value;
                zeroSaldo = Convert.ToBoolean(mSum.Groups[5].Value);
                translationAccount = mSum.Groups[6].Value;
            }

            #endregion

            #region PKSumTotal(True, 'Total Inbox', L, 'Check and show transactions')

            // In the four-argument fallback, zeroSaldo stays false and the translation prefix
            // stays "".
            if (msSum.Count == 0)
            {
                regexSum = @"^PKSumTotal[(]\s*((?:True|False))\s*[,]\s*['](.{1,100})[']\s*[,]\s*((?:T|L))\s*[,]\s*['](.{0,100})[']\s*[)]$";
                msSum = Regex.Matches(method, regexSum, RegexOptions.Singleline);

                foreach (Match mSum in msSum)
                {
                    debetKredits = mSum.Groups[1].Value;
                    totalText = mSum.Groups[2].Value;
                    linesPosition = mSum.Groups[3].Value;
                    descriptionAccount = mSum.Groups[4].Value;
                }
            }

            #endregion

            #region PKSumTotal(True, 'Total Inbox', L, '')   |   PKSumTotal(True, 'Total Inbox', L)

            // An empty sign flag means neither form matched, so the marker column is removed and
            // nothing else changes.
            if (debetKredits == "")
            {
                dtResult.Columns.Remove("___PK__SUM__TEMP__");
                return;
            }

            #endregion

            if (linesPosition == "L")
            {
                DataView dv = dtResult.DefaultView;
                dv.Sort = "Date1 asc";
                // ToTable returns a new sorted table. From here on dtResult is that copy, and it
                // is stored back into importResult.Result at the end.
                dtResult = dv.ToTable();
            }
            
            Decimal sumAmounts = 0;
            foreach (DataRow dr in dtResult.Rows)
            {
                // Amount is trimmed and parsed per row, so a blank or non-numeric Amount throws.
                // Every summed row counts toward Processed.
                string content = dr["Amount"].ToString().Trim();
                sumAmounts = sumAmounts + Convert.ToDecimal(content);
                importResult.Processed += 1;

                if (importResult.CancelImportProcess)
                {
                    return;
                }
            }

            if (debetKredits == "True")
            {
                // With the flag True the total is negated. For example, rows 10 and 5 give a total
                // row of -15.
                sumAmounts = sumAmounts * -1;
            }

            DataRow drNew = dtResult.NewRow();
            if (linesPosition == "L")
            {
                // After the Date1 sort the last row holds the latest Date1. Date2, when present,
                // also gets that Date1 value.
                drNew["Date1"] = dtResult.Rows[dtResult.Rows.Count - 1]["Date1"].ToString();

                if (dtResult.Columns.Contains("Date2"))
                {
                    drNew["Date2"] = dtResult.Rows[dtResult.Rows.Count - 1]["Date1"].ToString();
                }
            }
            else
            {
                drNew["Date1"] = DateTime.Today.ToShortDateString();

                if (dtResult.Columns.Contains("Date2"))
                {
                    drNew["Date2"] = DateTime.Today.ToShortDateString();
                }
            }

            if (descriptionAccount.Trim() != "")
            {
                // The account is the translation prefix joined directly to the text. For example,
                // prefix '12345' and last account "4000" give "123454000".
                drNew["Account"] = translationAccount + descriptionAccount.Trim();
            }
            else
            {
                drNew["Account"] = translationAccount + dtResult.Rows[dtResult.Rows.Count - 1]["Account"].ToString();
            }

            drNew["Amount"] = Convert.ToString(sumAmounts);
            drNew["Ref"] = totalText;
            // The total text goes into both Ref and Text.
            drNew["Text"] = totalText;

            if (dtResult.Columns.Contains("Entity"))
            {
                drNew["Entity"] = dtResult.Rows[dtResult.Rows.Count - 1]["Entity"].ToString();
            }

            if (dtResult.Columns.Contains("Period"))
            {
                drNew["Period"] = dtResult.Rows[dtResult.Rows.Count - 1]["Period"].ToString();
            }

            drNew["___PK__SUM__TEMP__"] = true;

            dtResult.Rows.Add(drNew);

            // showZeroSaldo
            if (zeroSaldo == true)
            {
                // The loop deletes every row whose marker is DBNull, which is every original row,
                // so only the total row, marked true, is left. Walking backwards keeps the
                // remaining indexes valid while rows are removed.
                for (int i = dtResult.Rows.Count - 1; i >= 0; i--)
                {
                    if (dtResult.Rows[i]["___PK__SUM__TEMP__"] == DBNull.Value)
                    {
                        dtResult.Rows[i].Delete();
                    }

                    importResult.Processed += 1;

                    if (importResult.CancelImportProcess)
                    {
                        return;
                    }
                }
            }

            // The marker column is removed before AcceptChanges. AcceptChanges then commits the
            // deletions, so deleted rows leave the table.
            dtResult.Columns.Remove("___PK__SUM__TEMP__");

            dtResult.AcceptChanges();

            importResult.Result = dtResult;
        }
    }
}
