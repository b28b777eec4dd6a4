/*
 * Settings for one import script. They cover general values such as name, type and header line,
 * and option groups for encoding, Excel, CSV, database, XML and API sources. For each column they
 * give the list of method strings to run. The method handlers read ColumnsSettings and
 * MethodTypesInScript; the other settings are plain values, with defaults where an initializer is
 * given.
 */
using System;
using System.Collections.Generic;
using System.Text;

namespace Elravik.Import
{
    public class ScriptInfo
    {
        public string Name { get; set; }
        public int ImportVersion { get; set; }
        public string Type { get; set; }
        public int HeaderInLine { get; set; }
        /// <summary>
        /// This has no initializer, so it is null until assigned, and the handlers iterate it
        /// directly, so it must be set before they run.
        /// </summary>
        public List<ColumnAndMethodsSettings> ColumnsSettings { get; set; }

        #region utvidelser opsjonelle

        public string Encoding { get; set; } = "UTF-8";

        #endregion

        #region utvidelser excel

        public int ExcelSheetNr { get; set; } = 1;

        #endregion

        #region utvidelser CSV
        public string Delimiter { get; set; } = "";
        public string Wrapper { get; set; } = "";

        #endregion

        #region utvidelser database
        public string ConnectionString { get; set; }
        public string SQLScript { get; set; }

        #endregion

        #region utvidelser metoder

        /// <summary>
        /// The handlers test this list by exact name, such as "SReplace" or "PKSumTotal", to decide
        /// whether to run their pass. It starts empty, so with nothing added those gated passes are
        /// skipped.
        /// </summary>
        public List<string> MethodTypesInScript { get; set; } = new List<string>();
        public List<string> PreRegexMethods { get; set; } = new List<string>();

        public class ColumnAndMethodsSettings
        {
            /// <summary>
            /// Used as the DataTable column key when the handlers read a cell.
            /// </summary>
            public string ColumnName { get; set; }
            public int ColumnNumber { get; set; }
            public int StartPosition { get; set; }
            public int NumberOfPosition { get; set; }
            /// <summary>
            /// The strings are executed in list order. Each is a full method string, matched by its
            /// name followed by an opening parenthesis.
            /// </summary>
            public List<string> Methods { get; set; } = new List<string>();
        }
        #endregion


        #region utvidelser XML

        public string XMLCheckNameSpaceUri { get; set; } = "";
        public string XMLFirstLevelElement { get; set; } = "";
        public string XMLSecondLevelElement { get; set; } = "";
        public string XMLThirdLevelElement { get; set; } = "";
        public string XMLFourthLevelElement { get; set; } = "";

        #endregion utvidelser XML

        #region utvidelser API
        


        /// <summary>
        /// The API option groups are public fields rather than properties, and each starts as a new
        /// instance, so it is not null unless it is reassigned.
        /// </summary>
        public VHF_API VHFAPI = new VHF_API();
        public class VHF_API
        {
            public int? Period { get; set; }
            public DateTime? DateFrom { get; set; }
            public DateTime? DateTo { get; set; }
            public string Accounts { get; set; }
            public string EndPoint { get; set; } = "";
            public string CompanyId { get; set; } = "";
            public string APIKey { get; set; } = "";
            public List<string> Columns { get; set; } = new List<string>();
        }


        public LundaTech_API_Transactions LundaTechAPITransactions = new LundaTech_API_Transactions();
        public class LundaTech_API_Transactions
        {
            public DateTime? DateFrom { get; set; }
            public DateTime? DateTo { get; set; }
            public string EntityIds { get; set; } = "";
            public string Columns { get; set; } = "";
            public string Periods { get; set; } = "";
            public string Accounts { get; set; } = "";

        }

        public LundaTech_API_Balances LundaTechAPIBalances = new LundaTech_API_Balances();
        public class LundaTech_API_Balances
        {
            public string EntityIds { get; set; } = "";
            public string Columns { get; set; } = "";
            public string Periods { get; set; } = "";
        }


        #endregion utvidelser API

    }

}
