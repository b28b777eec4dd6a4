/*
 * Inserts a subtotal row after each group of result rows that share a value in a chosen column,
 * and can keep only those subtotals. The method string gives the sign, group column, text, date
 * mode and account, and in its longer form also the only-sums flag and an account prefix; if it
 * fits neither pattern, the table is left as it was. Rows are sorted by the group column and Date1
 * and summed by Amount. A temporary Boolean column marks the sum rows so they can be told from the
 * originals before the column is dropped.
 */
using System.Data;
using System.Text.RegularExpressions;
using System;

namespace Elravik.Import.Methods
{
    class PKSumGroup
    {
        public static void Execute(ImportResult importResult, string method)
        {
            System.Data.DataTable dt = importResult.Result;
            if (dt.Rows.Count == 0)
            {
                return;
            }
            // Sum rows get true and original rows stay DBNull, which is how the only-sums step
            // picks the rows to delete.
            dt.Columns.Add("___PK__SUM__TEMP__", typeof(System.Boolean));

            bool addOnlySum = false;
            string entity = "";
            string Negative = "";
            string groupCol = "";
            string textCol = "";
            string descriptionAccount = "";
            string linesPosition = "";

            // Groups in order: 1 True/False to negate, 2 the group column, 3 quoted text, 4 T or L
            // for the date, 5 quoted account, 6 True/False to keep only sums, 7 quoted account
            // prefix. The shorter pattern stops after the account, leaving the only-sums flag
            // false and the prefix empty.
            string PKSumGroupPattern1 = "^PKSumGroup[(]\\s*((?:True|False))\\s*[,]\\s*(.{1,100})\\s*[,]\\s*['](.{0,100})[']\\s*[,]\\s*((?:T|L))\\s*[,]\\s*['](.{0,100})[']\\s*,\\s*((?:True|False))\\s*[,]\\s*['](.{0,100})[']\\s*[)]$";


            string PKSumGroupPattern2 = "^PKSumGroup[(]\\s*((?:True|False))\\s*[,]\\s*(.{1,100})\\s*[,]\\s*['](.{0,100})[']\\s*[,]\\s*((?:T|L))\\s*[,]\\s*['](.{0,100})[']\\s*[)]$";

            MatchCollection ms = Regex.Matches(method, PKSumGroupPattern1, RegexOptions.Singleline);
            foreach (Match m in ms)
            {
                Negative = m.Groups[1].Value;
                groupCol = m.Groups[2].Value.Trim();
                textCol = m.Groups[3].Value;
                descriptionAccount = m.Groups[5].Value;
                linesPosition = m.Groups[4].Value;
                addOnlySum = System.Convert.ToBoolean(m.Groups[6].Value);
                entity = m.Groups[7].Value;
            }

            if (ms.Count == 0)
            {
                ms = Regex.Matches(method, PKSumGroupPattern2, RegexOptions.Singleline);
                foreach (Match m in ms)
                {
                    Negative = m.Groups[1].Value;
                    groupCol = m.Groups[2].Value.Trim();
                    textCol = m.Groups[3].Value;
                    descriptionAccount = m.Groups[5].Value;
                    linesPosition = m.Groups[4].Value;
                }
            }

            // Any match sets Negative, so an empty value means the method fit neither pattern.
            if (Negative == "")
            {
                importResult.Result.Columns.Remove("___PK__SUM__TEMP__");
                return;
            }

            DataView dv = dt.DefaultView;
            // Date1, Account, Amount, Ref and Text are read or written without a check, so the
            // table must have them; Date2, Entity and Period are optional. ToTable gives a new
            // sorted table, and that table becomes the result at the end.
            dv.Sort = groupCol + " asc, Date1 asc";
            dt = dv.ToTable();

            decimal sumValue = 0;
            int rowIndex = 0;
            string groupByValue = dt.Rows[rowIndex][groupCol].ToString();
            for (; rowIndex < dt.Rows.Count; rowIndex++)
            {
                // A changed key closes the previous group. Its sum row is inserted at rowIndex, in
                // front of the row that opened the new group, and rowIndex is moved on so it
                // points at that row again. A group whose key is empty is summed but gets no sum
                // row. With Negative True, groups A with 10 and 5 and B with 3 yield -15 after A
                // and -3 after B.
                if (groupByValue != (dt.Rows[rowIndex][groupCol]).ToString())
                {
                    if (groupByValue != "")
                    {
                        //Insert stuff
                        if (Negative == "True")
                            sumValue = -1 * sumValue;

                        DataRow dr = dt.NewRow();
                        // L dates the sum row with the group's last Date1, for Date2 too; T uses
                        // today's date as a short date string.
                        if (linesPosition == "L")
                        {
                            dr["Date1"] = dt.Rows[rowIndex - 1]["Date1"].ToString();
                            if (dt.Columns.Contains("Date2"))
                            {
                                dr["Date2"] = dt.Rows[rowIndex - 1]["Date1"].ToString();
                            }
                        }
                        else
                        {
                            dr["Date1"] = System.DateTime.Today.ToShortDateString();
                            if (dt.Columns.Contains("Date2"))
                            {
                                dr["Date2"] = System.DateTime.Today.ToShortDateString();
                            }
                        }

                        // The account is the prefix plus either the fixed account, when one is
                        // given, or the Account of the group's last row.
                        if (descriptionAccount.Trim() != "")
                        {
                            dr["Account"] = entity + descriptionAccount.Trim();
                        }
                        else
                        {
                            dr["Account"] = entity + dt.Rows[rowIndex - 1]["Account"].ToString();
                        }                        
                        dr["Amount"] = System.Convert.ToString(sumValue);
                        dr["Ref"] = textCol;
                        dr["Text"] = textCol + " " + groupByValue;
                        if (dt.Columns.Contains("Entity"))
                        {
                            dr["Entity"] = dt.Rows[rowIndex - 1]["Entity"].ToString();
                        }
                        if (dt.Columns.Contains("Period"))
                        {
                            dr["Period"] = dt.Rows[rowIndex - 1]["Period"].ToString();
                        }
                        dr["___PK__SUM__TEMP__"] = true;
                        dt.Rows.InsertAt(dr, rowIndex);
                        rowIndex++;
                    }

                    sumValue = 0;
                    groupByValue = ((dt.Rows[rowIndex][groupCol])).ToString();
                }

                string amount = (dt.Rows[rowIndex]["Amount"]).ToString().Trim();                
                // The amount must parse as a decimal, so an empty Amount throws here.
                sumValue = sumValue + System.Convert.ToDecimal(amount);
                importResult.Processed++;
                if (importResult.CancelImportProcess)
                    return;
            }

            //add the last
            if (dt.Rows.Count > 0 && groupByValue != "")
            {
                if (Negative == "True")
                    sumValue = -1 * sumValue;

                DataRow dr = dt.NewRow();
                if (linesPosition == "L")
                {
                    dr["Date1"] = dt.Rows[rowIndex - 1]["Date1"].ToString();
                    if (dt.Columns.Contains("Date2"))
                    {
                        dr["Date2"] = dt.Rows[rowIndex - 1]["Date1"].ToString();
                    }
                }
                else
                {
                    dr["Date1"] = System.DateTime.Today.ToShortDateString();
                    if (dt.Columns.Contains("Date2"))
                    {
                        dr["Date2"] = System.DateTime.Today.ToShortDateString();
                    }
                }
                if (descriptionAccount.Trim() != "")
                {
                    dr["Account"] = entity + descriptionAccount.Trim();
                }
                else
                {
                    dr["Account"] = entity + dt.Rows[rowIndex - 1]["Account"].ToString();
                }
                dr["Amount"] = System.Convert.ToString(sumValue);
                dr["Ref"] = textCol;
                dr["Text"] = textCol + " " + groupByValue;
                if (dt.Columns.Contains("Entity"))
                {
                    dr["Entity"] = dt.Rows[rowIndex - 1]["Entity"].ToString();
                }
                if (dt.Columns.Contains("Period"))
                {
                    dr["Period"] = dt.Rows[rowIndex - 1]["Period"].ToString();
                }
                //when added by PKSumGroup add marker to latter delete
                dr["___PK__SUM__TEMP__"] = true;
                dt.Rows.Add(dr);
            }

            // Walks from the end so removing a row never shifts rows not yet visited;
            // AcceptChanges below then commits the deletions.
            if (addOnlySum)
            {
				rowIndex = dt.Rows.Count - 1;
                for (; rowIndex >= 0; rowIndex--)
                {
                    if (dt.Rows[rowIndex]["___PK__SUM__TEMP__"] == System.DBNull.Value)
                    {
                        dt.Rows[rowIndex].Delete();
                    }
                    importResult.Processed++;
                    if (importResult.CancelImportProcess)
                        return;
                }
            }
            dt.Columns.Remove("___PK__SUM__TEMP__");
            dt.AcceptChanges();
            importResult.Result = dt;
        }
    }
}
