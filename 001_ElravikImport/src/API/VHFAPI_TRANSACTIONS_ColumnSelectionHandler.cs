/*
 * Builds a comma-separated field selection string from a list of column names. Each name is mapped
 * either to a top-level field, which is appended straight away in input order, or to one of six
 * group lists, where it is stored once. The group lists are created in CreateColumnSelections and
 * passed into GetSelectionAdress, whose Add helpers fill them as a side effect. After the input
 * has been walked, each non-empty list is written out as a "group(field,field)" block. An
 * unrecognised column name throws, so no partial string is returned.
 */
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Text;

namespace Elravik.Import.API
{
    /// <summary>
    /// Holds no state of its own; all methods are static, and the group lists exist only for the
    /// length of one CreateColumnSelections call.
    /// </summary>
    class VHFAPI_TRANSACTIONS_ColumnSelectionHandler
    {
        /// <summary>
        /// Returns "" for an empty list, and "batchId,period" for ["BatchId","Period"]. A null list
        /// makes the foreach throw before any work is done.
        /// </summary>
        public static string CreateColumnSelections(List<string> columns)
        {
            // Every piece appended here ends in a comma, so only one trim at the end is needed to
            // drop the last separator.
            var columnSelection = new StringBuilder();

            // These six lists are filled inside GetSelectionAdress rather than here. Creating them
            // fresh on each call keeps groups from one call out of the next.
            var accountingInformationColumns = new List<string>();
            var categoriesColumns = new List<string>();
            var amountsColumns = new List<string>();
            var invoiceColumns = new List<string>();
            var additionalInformationColumns = new List<string>();
            var lastUpdatedColumns = new List<string>();

            foreach (var column in columns)
            {

                // The result is a top-level field name, or "" when the column was routed into a
                // group list instead. An unknown name throws here and ends the whole build.
                var selection = GetSelectionAdress(column, accountingInformationColumns, categoriesColumns, amountsColumns, invoiceColumns, additionalInformationColumns, lastUpdatedColumns);

                // Top-level fields are not deduplicated: ["Year","Year"] gives "year,year", while
                // duplicated grouped fields appear once.
                if (selection != "")
                {
                    columnSelection.Append($@"{selection},");
                }
            }

            // Groups are always emitted after all top-level fields and in this fixed order,
            // whatever the input order. For example, ["Amount","Year","DimValue1","Account"] gives
            // "year,accountingInformation(column1,account),amounts(amount)". Within a group,
            // fields keep their first-seen order.
            if (accountingInformationColumns.Count > 0)
            {
                // The Count check above ensures at least one field, so an empty
                // "accountingInformation()" block is never produced.
                var selection = "accountingInformation(";
                foreach (var ac in accountingInformationColumns)
                {
                    selection = selection + $@"{ac},";
                }

                // TrimEnd removes the comma after the last inner field before the closing
                // parenthesis is added. The block then gets its own trailing comma, like a
                // top-level entry.
                columnSelection.Append($@"{selection.TrimEnd(',')}),");
            }

            if (categoriesColumns.Count > 0)
            {
                // Gathers both the CatN and DimN columns.
                var selection = "categories(";
                foreach (var ac in categoriesColumns)
                {
                    selection = selection + $@"{ac},";
                }

                columnSelection.Append($@"{selection.TrimEnd(',')}),");
            }
            
            if (amountsColumns.Count > 0)
            {
                // Besides the numeric amounts, this block also carries currencyCode and
                // debitCreditFlag when they were requested.
                var selection = "amounts(";
                foreach (var ac in amountsColumns)
                {
                    selection = selection + $@"{ac},";
                }

                columnSelection.Append($@"{selection.TrimEnd(',')}),");
            }
            
            if (invoiceColumns.Count > 0)
            {
                var selection = "invoice(";
                foreach (var ac in invoiceColumns)
                {
                    selection = selection + $@"{ac},";
                }

                columnSelection.Append($@"{selection.TrimEnd(',')}),");
            }
            
            if (additionalInformationColumns.Count > 0)
            {
                var selection = "additionalInformation(";
                foreach (var ac in additionalInformationColumns)
                {
                    selection = selection + $@"{ac},";
                }

                columnSelection.Append($@"{selection.TrimEnd(',')}),");
            }
            
            if (lastUpdatedColumns.Count > 0)
            {
                var selection = "lastUpdated(";
                foreach (var ac in lastUpdatedColumns)
                {
                    selection = selection + $@"{ac},";
                }

                columnSelection.Append($@"{selection.TrimEnd(',')}),");
            }

            // This strips the comma left by the last top-level field or group block. When nothing
            // was selected it returns "".
            return columnSelection.ToString().TrimEnd(',');
        }

        /// <summary>
        /// Matching is exact and case-sensitive, so "year" or "Year " throws. A null column matches
        /// no case and reaches default. Grouped columns return "" and record their field through
        /// the matching Add helper.
        /// </summary>
        public static string GetSelectionAdress(string column, List<string> accountingInformationColumns, List<string> categoriesColumns, List<string> amountsColumns, List<string> invoiceColumns, List<string> additionalInformationColumns, List<string> lastUpdatedColumns)
        {
            var selection = "";

            switch (column)
            {

                // Each top-level name maps to the same word with a lower-case first letter.
                case "BatchId":
                    selection = "batchId";
                    break;
                case "CompanyId":
                    selection = "companyId";
                    break;
                case "Period":
                    selection = "period";
                    break;
                case "TaxCode":
                    selection = "taxCode";
                    break;
                case "TaxSystem":
                    selection = "taxSystem";
                    break;
                case "TransactionDate":
                    selection = "transactionDate";
                    break;
                case "TransactionNumber":
                    selection = "transactionNumber";
                    break;
                case "TransactionType":
                    selection = "transactionType";
                    break;
                case "Year":
                    selection = "year";
                    break;
                // From here on, cases leave selection as "" and put the field into a group list
                // instead.
                case "Account":
                    AddAccountingInformationColumns(accountingInformationColumns, "account");
                    break;
                // AttributeIdN and DimValueN both map to columnN, so ["AttributeId1","DimValue1"]
                // yields "accountingInformation(column1)" with column1 only once.
                case "AttributeId1":
                    AddAccountingInformationColumns(accountingInformationColumns, "column1");
                    break;
                case "DimValue1":
                    AddAccountingInformationColumns(accountingInformationColumns, "column1");
                    break;
                case "AttributeId2":
                    AddAccountingInformationColumns(accountingInformationColumns, "column2");
                    break;
                case "DimValue2":
                    AddAccountingInformationColumns(accountingInformationColumns, "column2");
                    break;
                case "AttributeId3":
                    AddAccountingInformationColumns(accountingInformationColumns, "column3");
                    break;
                case "DimValue3":
                    AddAccountingInformationColumns(accountingInformationColumns, "column3");
                    break;
                case "AttributeId4":
                    AddAccountingInformationColumns(accountingInformationColumns, "column4");
                    break;
                case "DimValue4":
                    AddAccountingInformationColumns(accountingInformationColumns, "column4");
                    break;
                case "AttributeId5":
                    AddAccountingInformationColumns(accountingInformationColumns, "column5");
                    break;
                case "DimValue5":
                    AddAccountingInformationColumns(accountingInformationColumns, "column5");
                    break;
                case "AttributeId6":
                    AddAccountingInformationColumns(accountingInformationColumns, "column6");
                    break;
                case "DimValue6":
                    AddAccountingInformationColumns(accountingInformationColumns, "column6");
                    break;
                case "AttributeId7":
                    AddAccountingInformationColumns(accountingInformationColumns, "column7");
                    break;
                case "DimValue7":
                    AddAccountingInformationColumns(accountingInformationColumns, "column7");
                    break;
                // CatN and DimN go to categories, not accountingInformation. DimN is a different
                // column from DimValueN above.
                case "Cat1":
                    AddCategoriesColumns(categoriesColumns, "cat1");
                    break;
                case "Cat2":
                    AddCategoriesColumns(categoriesColumns, "cat2");
                    break;
                case "Cat3":
                    AddCategoriesColumns(categoriesColumns, "cat3");
                    break;
                case "Cat4":
                    AddCategoriesColumns(categoriesColumns, "cat4");
                    break;
                case "Cat5":
                    AddCategoriesColumns(categoriesColumns, "cat5");
                    break;
                case "Cat6":
                    AddCategoriesColumns(categoriesColumns, "cat6");
                    break;
                case "Cat7":
                    AddCategoriesColumns(categoriesColumns, "cat7");
                    break;
                case "Dim1":
                    AddCategoriesColumns(categoriesColumns, "dim1");
                    break;
                case "Dim2":
                    AddCategoriesColumns(categoriesColumns, "dim2");
                    break;
                case "Dim3":
                    AddCategoriesColumns(categoriesColumns, "dim3");
                    break;
                case "Dim4":
                    AddCategoriesColumns(categoriesColumns, "dim4");
                    break;
                case "Dim5":
                    AddCategoriesColumns(categoriesColumns, "dim5");
                    break;
                case "Dim6":
                    AddCategoriesColumns(categoriesColumns, "dim6");
                    break;
                case "Dim7":
                    AddCategoriesColumns(categoriesColumns, "dim7");
                    break;
                // Amount3 and Amount4 map to themselves; no amount2 mapping is present.
                case "Amount":
                    AddAmountsColumns(amountsColumns, "amount");
                    break;
                case "Amount3":
                    AddAmountsColumns(amountsColumns, "amount3");
                    break;
                case "Amount4":
                    AddAmountsColumns(amountsColumns, "amount4");
                    break;
                case "CurrencyAmount":
                    AddAmountsColumns(amountsColumns, "currencyAmount");
                    break;
                case "CurrencyCode":
                    AddAmountsColumns(amountsColumns, "currencyCode");
                    break;
                case "DebitCreditFlag":
                    AddAmountsColumns(amountsColumns, "debitCreditFlag");
                    break;
                // These six names form the invoice group.
                case "CustomerOrSupplierId":
                    AddInvoiceColumns(invoiceColumns, "customerOrSupplierId");
                    break;
                case "Description":
                    AddInvoiceColumns(invoiceColumns, "description");
                    break;
                case "ExternalArchiveReference":
                    AddInvoiceColumns(invoiceColumns, "externalArchiveReference");
                    break;
                case "ExternalReference":
                    AddInvoiceColumns(invoiceColumns, "externalReference");
                    break;
                case "InvoiceNumber":
                    AddInvoiceColumns(invoiceColumns, "invoiceNumber");
                    break;
                case "LedgerType":
                    AddInvoiceColumns(invoiceColumns, "ledgerType");
                    break;
                // These seven names form the additionalInformation group.
                case "Number":
                    AddAdditionalInformationColumns(additionalInformationColumns, "number");
                    break;
                case "OrderLineNumber":
                    AddAdditionalInformationColumns(additionalInformationColumns, "orderLineNumber");
                    break;
                case "OrderNumber":
                    AddAdditionalInformationColumns(additionalInformationColumns, "orderNumber");
                    break;
                case "SequenceNumber":
                    AddAdditionalInformationColumns(additionalInformationColumns, "sequenceNumber");
                    break;
                case "Status":
                    AddAdditionalInformationColumns(additionalInformationColumns, "status");
                    break;
                case "Value":
                    AddAdditionalInformationColumns(additionalInformationColumns, "value");
                    break;
                case "ValueDate":
                    AddAdditionalInformationColumns(additionalInformationColumns, "valueDate");
                    break;
                // UpdatedAt and UpdatedBy form the lastUpdated group, which is always written
                // last.
                case "UpdatedAt":
                    AddLastUpdatedColumns(lastUpdatedColumns, "updatedAt");
                    break;
                case "UpdatedBy":
                    AddLastUpdatedColumns(lastUpdatedColumns, "updatedBy");
                    break;
                // A plain Exception carrying the raw column name as given, so a caller cannot tell
                // this failure apart by type.
                default:
                    throw new Exception($"Column '{column}' do not exist!");

            }

            return selection;
        }

        /// <summary>
        /// Adds the field only if it is absent, so the list keeps first-seen order without repeats.
        /// Contains uses ordinal string equality and scans the list linearly, which is cheap for
        /// lists of at most 14 entries.
        /// </summary>
        public static void AddAccountingInformationColumns(List<string> accountingInformationColumns, string column)
        {
            if (!accountingInformationColumns.Contains(column))
            {
                accountingInformationColumns.Add(column);
            }
        }

        /// <summary>
        /// Same add-if-absent rule as the accounting helper; this is what keeps ["Cat1","Cat1"] as
        /// a single cat1.
        /// </summary>
        public static void AddCategoriesColumns(List<string> categoriesColumns, string column)
        {
            if (!categoriesColumns.Contains(column))
            {
                categoriesColumns.Add(column);
            }
        }

        /// <summary>
        /// Same rule for amounts; the first request decides a field's position in the block.
        /// </summary>
        public static void AddAmountsColumns(List<string> amountsColumns, string column)
        {
            if (!amountsColumns.Contains(column))
            {
                amountsColumns.Add(column);
            }
        }

        /// <summary>
        /// Same rule for the invoice group.
        /// </summary>
        public static void AddInvoiceColumns(List<string> invoiceColumns, string column)
        {
            if (!invoiceColumns.Contains(column))
            {
                invoiceColumns.Add(column);
            }
        }

        /// <summary>
        /// Same rule for additionalInformation.
        /// </summary>
        public static void AddAdditionalInformationColumns(List<string> additionalInformationColumns, string column)
        {
            if (!additionalInformationColumns.Contains(column))
            {
                additionalInformationColumns.Add(column);
            }
        }

        /// <summary>
        /// Same rule for lastUpdated, which holds at most two fields.
        /// </summary>
        public static void AddLastUpdatedColumns(List<string> lastUpdatedColumns, string column)
        {
            if (!lastUpdatedColumns.Contains(column))
            {
                lastUpdatedColumns.Add(column);
            }
        }
    }
}
