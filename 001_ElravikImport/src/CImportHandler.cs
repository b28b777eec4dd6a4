/*
 * Routes a parsed ImportResult to the importer for its script Type. File bytes are required unless
 * Type is one of the SQL or API sources, and GetImportType then maps Type to a family. Text types
 * are decoded into FileContentText with the script's encoding and pass through CPreMethodsHandler
 * before the format parser, while Excel, SQL and API types go straight to their importers. Unknown
 * types and unknown VHFAPI endpoints throw, and Import.Execute turns any exception into an error
 * status.
 */
using System;
using System.IO;
using System.Text;
using Elravik.Import.API;


namespace Elravik.Import
{    
    
    /// <summary>
    /// Holds no state; Import.Execute creates a new instance for each run.
    /// </summary>
    internal class CImportHandler
    {
        private enum ImportType
        {
            Text,
            Excel,
            SQL,
            API,
            Error
        }
        public void Import(ImportResult importResult)
        {
            // Only the four SQL types and the three API types may arrive without bytes. So an
            // unknown Type with no file fails here with 'Please open a file!' rather than with the
            // unsupported-type message further down.
            if (importResult.FileContentByteArray == null &&
                importResult.ScriptInfo.Type != "MSSQL" &&
                importResult.ScriptInfo.Type != "ODBC" &&
                importResult.ScriptInfo.Type != "OLEDB" &&
                importResult.ScriptInfo.Type != "NPG" && 
                importResult.ScriptInfo.Type != "VHFAPI" &&
                importResult.ScriptInfo.Type != "LTTransactions" &&
                importResult.ScriptInfo.Type != "LTBalances")

                throw new Exception("Please open a file!");

            ImportType importType = GetImportType(importResult);

            #pragma warning disable IDE0010,CS8509
            switch (importType)
            {
                // The bytes are decoded first, so CPreMethodsHandler and the parser both work on
                // FileContentText, and the pre-methods always run before the parser.
                case ImportType.Text:
                    ConvertFileContentByteArrayToFileContentText(importResult);
                    new MethodSteps.CPreMethodsHandler().Run(importResult);
                    // These are independent ifs, but Type holds one value and GetImportType sends
                    // only these six strings to Text, so exactly one parser runs.
                    if (importResult.ScriptInfo.Type == "Delimited")
                        Imports.Delimited.Import(importResult);
                    if (importResult.ScriptInfo.Type == "SDF")
                        Imports.SDF.Import(importResult);
                        if (importResult.ScriptInfo.Type == "XML4")
                            Imports.XML4.Import(importResult);
                    if (importResult.ScriptInfo.Type == "XML")
                        Imports.XML.Import(importResult);
                    if (importResult.ScriptInfo.Type == "XML2")
                        Imports.XML2.Import(importResult);
                    if (importResult.ScriptInfo.Type == "XML3")
                        Imports.XML3.Import(importResult);
                    break;
                case ImportType.Excel:
                    if (importResult.ScriptInfo.Type == "Excel"|| importResult.ScriptInfo.Type == "ExcelEDR")
                        Imports.Excel.Import(importResult);
                    break;
                case ImportType.SQL:
                    if (importResult.ScriptInfo.Type == "MSSQL")
                        Imports.MSSQL.Import(importResult);
                    if (importResult.ScriptInfo.Type == "ODBC")
                        Imports.ODBC.Import(importResult);
                    if (importResult.ScriptInfo.Type == "OLEDB")
                        Imports.OLEDB.Import(importResult);
                    if (importResult.ScriptInfo.Type == "NPG")
                        Imports.NPG.Import(importResult);
                    break;
                case ImportType.API:
                    if (importResult.ScriptInfo.Type == "LTTransactions")
                        LundaTechTransactions.Import(importResult);
                    if (importResult.ScriptInfo.Type == "LTBalances")
                        LundaTechBalances.Import(importResult);
                    if (importResult.ScriptInfo.Type == "VHFAPI")
                    {
                        try
                        {
                            // EndPoint has already been stripped of spaces and quotes by
                            // ReadVHFAPISettings. It must equal one of two exact literals: the
                            // first goes to VHFAPI_BALANCES and the second to VHFAPI_TRANSACTIONS,
                            // while any other value throws with the endpoint named.
                            if (importResult.ScriptInfo.VHFAPI.EndPoint == "a46aagvhfkontos-summarised")
                                Elravik.Import.API.VHFAPI_BALANCES.Import(importResult);
                            else if (importResult.ScriptInfo.VHFAPI.EndPoint == "general-ledger-transactions")
                                Elravik.Import.VHFAPI_TRANSACTIONS.Import(importResult);
                            else
                                throw new Exception("API endpoint '" + importResult.ScriptInfo.VHFAPI.EndPoint + "' is not valid!");
                        }
                        catch (Exception e)
                        {
                            // Only the message is carried on, and Import.Execute stores nothing
                            // but e.Message in any case.
                            throw new Exception(e.Message);
                        }
                        
                    }
                    break;
                case ImportType.Error:
                    throw new Exception("The import type '" + importResult.ScriptInfo.Type + "' is not supported");
            

            }
        }
        /// <summary>
        /// Exact, case-sensitive mapping from script Type to family: for example 'XML3' gives Text
        /// and 'NPG' gives SQL, while 'xml3' or 'CSV' gives Error.
        /// </summary>
        private ImportType GetImportType(ImportResult importResult)
        {
            switch (importResult.ScriptInfo.Type)
            {
                case "Delimited":
                    return ImportType.Text;
                case "SDF":
                    return ImportType.Text;
                case "XML":
                    return ImportType.Text;
                case "XML2":
                    return ImportType.Text;
                case "XML3":
                    return ImportType.Text;
                case "XML4":
                    return ImportType.Text;
                case "Excel":
                    return ImportType.Excel;
                case "ExcelEDR":
                    return ImportType.Excel;
                case "MSSQL":
                    return ImportType.SQL;
                case "ODBC":
                    return ImportType.SQL;
                case "OLEDB":
                    return ImportType.SQL;
                case "NPG":
                    return ImportType.SQL;
                case "VHFAPI":
                    return ImportType.API;
                case "LTTransactions":
                    return ImportType.API;
                case "LTBalances":
                    return ImportType.API;
                default:
                    return ImportType.Error;
            }
        }
        private void ConvertFileContentByteArrayToFileContentText(ImportResult importResult)
        {
            // Decodes the whole file with the encoding named by the script's Encoding= line.
            // Encoding.GetEncoding throws for an unknown name, which surfaces as an import error.
            MemoryStream stream = new MemoryStream(importResult.FileContentByteArray);

            using (StreamReader sr = new StreamReader(stream, Encoding.GetEncoding(importResult.ScriptInfo.Encoding)))
            {
                importResult.FileContentText = sr.ReadToEnd();
                sr.Close();
                sr.Dispose();
            }
            // Drops the bytes once text exists, so later steps work only from FileContentText.
            importResult.FileContentByteArray = null;
        }
    }
}
