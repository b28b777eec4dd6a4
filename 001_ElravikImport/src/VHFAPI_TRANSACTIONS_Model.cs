/*
 * Gives the JSON shape of one general-ledger transaction that Newtonsoft.Json deserializes from
 * the API response. JsonProperty attributes map the camelCase JSON keys onto the properties. Every
 * string defaults to empty and every nested section defaults to a new instance, so keys or
 * sections missing from the JSON leave empty values in place of nulls. The classes are nested in
 * VHFAPI_TRANSACTIONS_Model, and VHFAPI_TRANSACTIONS imports them with a using static directive,
 * which lets it name LedgerTrans without qualification.
 */
using Newtonsoft.Json;

namespace Elravik.Import
{
    public class VHFAPI_TRANSACTIONS_Model
    {
        /// <summary>
        /// One transaction row. The top-level fields map straight to columns, and the six nested
        /// sections are flattened by ConvertLedgerTransactionsToDataTable.
        /// </summary>
        public class LedgerTrans
        {
            [JsonProperty("batchId")]
            public string BatchId { get; set; } = "";
            [JsonProperty("companyId")]
            public string CompanyId { get; set; } = "";
            [JsonProperty("period")]
            public string Period { get; set; } = "";
            [JsonProperty("taxCode")]
            public string TaxCode { get; set; } = "";
            [JsonProperty("taxSystem")]
            public string TaxSystem { get; set; } = "";
            [JsonProperty("transactionDate")]
            public string TransactionDate { get; set; } = "";
            [JsonProperty("transactionNumber")]
            public string TransactionNumber { get; set; } = "";
            [JsonProperty("transactionType")]
            public string TransactionType { get; set; } = "";
            [JsonProperty("year")]
            public string Year { get; set; } = "";
            /// <summary>
            /// The default instance here and in the properties below lets the converter read nested
            /// fields when the JSON omits the section.
            /// </summary>
            [JsonProperty("accountingInformation")]
            public accountingInformation AccountingInformation { get; set; } = new accountingInformation();
            [JsonProperty("categories")]
            public categories Categories { get; set; } = new categories();
            [JsonProperty("amounts")]
            public amounts Amounts { get; set; } = new amounts();
            [JsonProperty("invoice")]
            public invoice Invoice { get; set; } = new invoice();
            [JsonProperty("additionalInformation")]
            public additionalInformation AdditionalInformation { get; set; } = new additionalInformation();
            [JsonProperty("lastUpdated")]
            public lastUpdated LastUpdated { get; set; } = new lastUpdated();
        }
        /// <summary>
        /// The account plus seven attribute/value pairs, flattened into the AttributeId1–7 and
        /// DimValue1–7 columns.
        /// </summary>
        public class accountingInformation
        {
            [JsonProperty("account")]
            public string Account { get; set; } = "";
            [JsonProperty("column1")]
            public column Column1 { get; set; } = new column();
            [JsonProperty("column2")]
            public column Column2 { get; set; } = new column();
            [JsonProperty("column3")]
            public column Column3 { get; set; } = new column();
            [JsonProperty("column4")]
            public column Column4 { get; set; } = new column();
            [JsonProperty("column5")]
            public column Column5 { get; set; } = new column();
            [JsonProperty("column6")]
            public column Column6 { get; set; } = new column();
            [JsonProperty("column7")]
            public column Column7 { get; set; } = new column();
        }

        /// <summary>
        /// Shared by all seven columns of accountingInformation. Each instance becomes one
        /// AttributeIdN/DimValueN column pair.
        /// </summary>
        public class column
        {
            [JsonProperty("attributeId")]
            public string AttributeId { get; set; } = "";
            [JsonProperty("dimValue")]
            public string DimValue { get; set; } = "";
        }
        
        /// <summary>
        /// Seven category values and seven dimension values, copied into the Cat1–7 and Dim1–7
        /// columns.
        /// </summary>
        public class categories
        {
            [JsonProperty("cat1")]
            public string Cat1 { get; set; } = "";
            [JsonProperty("cat2")]
            public string Cat2 { get; set; } = "";
            [JsonProperty("cat3")]
            public string Cat3 { get; set; } = "";
            [JsonProperty("cat4")]
            public string Cat4 { get; set; } = "";
            [JsonProperty("cat5")]
            public string Cat5 { get; set; } = "";
            [JsonProperty("cat6")]
            public string Cat6 { get; set; } = "";
            [JsonProperty("cat7")]
            public string Cat7 { get; set; } = "";
            [JsonProperty("dim1")]
            public string Dim1 { get; set; } = "";
            [JsonProperty("dim2")]
            public string Dim2 { get; set; } = "";
            [JsonProperty("dim3")]
            public string Dim3 { get; set; } = "";
            [JsonProperty("dim4")]
            public string Dim4 { get; set; } = "";
            [JsonProperty("dim5")]
            public string Dim5 { get; set; } = "";
            [JsonProperty("dim6")]
            public string Dim6 { get; set; } = "";
            [JsonProperty("dim7")]
            public string Dim7 { get; set; } = "";
        }

        /// <summary>
        /// Amounts and currency held as strings and copied unchanged into string-typed table
        /// columns, so no numeric conversion happens on import.
        /// </summary>
        public class amounts
        {
            [JsonProperty("amount")]
            public string Amount { get; set; } = "";
            [JsonProperty("amount3")]
            public string Amount3 { get; set; } = "";
            [JsonProperty("amount4")]
            public string Amount4 { get; set; } = "";
            [JsonProperty("currencyAmount")]
            public string CurrencyAmount { get; set; } = "";
            [JsonProperty("currencyCode")]
            public string CurrencyCode { get; set; } = "";
            [JsonProperty("debitCreditFlag")]
            public string DebitCreditFlag { get; set; } = "";
        }

        /// <summary>
        /// Invoice and counterparty fields, each copied to the column of the same name.
        /// </summary>
        public class invoice
        {
            [JsonProperty("customerOrSupplierId")]
            public string CustomerOrSupplierId { get; set; } = "";
            [JsonProperty("description")]
            public string Description { get; set; } = "";
            [JsonProperty("externalArchiveReference")]
            public string ExternalArchiveReference { get; set; } = "";
            [JsonProperty("externalReference")]
            public string ExternalReference { get; set; } = "";
            [JsonProperty("invoiceNumber")]
            public string InvoiceNumber { get; set; } = "";
            [JsonProperty("ledgerType")]
            public string LedgerType { get; set; } = "";
        }

        /// <summary>
        /// Extra order and status fields. Value and ValueDate stay as text like every other field.
        /// </summary>
        public class additionalInformation
        {
            [JsonProperty("number")]
            public string Number { get; set; } = "";
            [JsonProperty("orderLineNumber")]
            public string OrderLineNumber { get; set; } = "";
            [JsonProperty("orderNumber")]
            public string OrderNumber { get; set; } = "";
            [JsonProperty("sequenceNumber")]
            public string SequenceNumber { get; set; } = "";
            [JsonProperty("status")]
            public string Status { get; set; } = "";
            [JsonProperty("value")]
            public string Value { get; set; } = "";
            [JsonProperty("valueDate")]
            public string ValueDate { get; set; } = "";
        }

        /// <summary>
        /// Last-change information, copied to the UpdatedAt and UpdatedBy columns.
        /// </summary>
        public class lastUpdated
        {
            [JsonProperty("updatedAt")]
            public string UpdatedAt { get; set; } = "";
            [JsonProperty("updatedBy")]
            public string UpdatedBy { get; set; } = "";
        }
    }
}
