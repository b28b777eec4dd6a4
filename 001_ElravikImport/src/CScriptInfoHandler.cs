/*
 * Strips comments from the script text and reads Type from the whole text. It then offers every
 * non-empty trimmed line to each Read* helper, and each helper acts only on lines starting with
 * its own prefix, writing into the shared _scriptInfo. Bracketed lines become column definitions
 * with optional method calls, a #ScriptStart line pulls out the SQL block, and the VHFAPI and LT
 * helpers act only when Type matches. CheckScript validates the finished settings, and columns are
 * sorted before return. Malformed values throw an Exception with a short message.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.RegularExpressions;
using System.Linq;
using System.Data;
using System.Text;

namespace Elravik.Import
{
    /// <summary>
    /// Parses the line-based import script into a ScriptInfo.
    /// </summary>
    public class CScriptInfoHandler
    {
        /// <summary>
        /// State for the parse in progress, written by every Read* helper. It is replaced at the
        /// start of each ReadScriptInfo call, so one instance must not parse two scripts at the
        /// same time.
        /// </summary>
        ScriptInfo _scriptInfo;
        /// <summary>
        /// Set after the first #ScriptStart line, so the SQL block is extracted once even though
        /// later lines keep reaching ReadSQLScript.
        /// </summary>
        bool _readSQLScript;

        public ScriptInfo ReadScriptInfo(string script)
        {
            // Removes whole lines whose first non-blank characters are '//' followed by at least
            // one more character; a '//' later in a line is kept. This runs on the full text, so
            // such lines inside the SQL block vanish too.
            script = Regex.Replace(script, @"^\s*[/][/].+\s*$", "", RegexOptions.Multiline);
            script = Regex.Replace(script, @"([/][*].*?[*][/])", "", RegexOptions.Singleline);
            // Joins '] + [' into '][' even across line breaks. For example, '[1][Amount] +' with
            // '[Trim]' on the next line becomes the single line '[1][Amount][Trim]'.
            script = Regex.Replace(script, @"([]])\s*[+]\s*([[])", "$1$2", RegexOptions.Multiline);
            _scriptInfo = new ScriptInfo();
            _readSQLScript = false;
            _scriptInfo.ColumnsSettings = new List<ScriptInfo.ColumnAndMethodsSettings>();

            // Type is read before the line loop because the VHFAPI and LT helpers test it on every
            // line.
            ReadType(script);

            using (StringReader reader = new StringReader(script))
            {
                string line = "";

                // Every helper sees every line, and their differing prefixes mean normally at most
                // one acts. A repeated single-value setting overwrites the earlier one, so the
                // last line wins.
                while ((line = reader.ReadLine()) != null)
                {
                    string trimmedLine = line.Trim();
                   
                    if(trimmedLine !="")
                    {
                        ReadColumnSettingAndMethods(trimmedLine);
                        ReadSQLScript(trimmedLine, script);
                        ReadExcelSheetNr(trimmedLine);
                        ReadName(trimmedLine);
                        ReadImportVersion(trimmedLine);
                        ReadConnectionString(trimmedLine);
                        ReadEncoding(trimmedLine);
                        ReadDelimiter(trimmedLine);
                        ReadWrapper(trimmedLine);
                        ReadHeaderInLine(trimmedLine);
                        ReadPreRegEx(trimmedLine);
                        ReadXMLSettings(trimmedLine);
                        ReadVHFAPISettings(trimmedLine);
                        ReadLTTransactionSettings(trimmedLine);
                        ReadLTBalancesSettings(trimmedLine);

                    }
                }
            }
            CheckScript();
            // LINQ OrderBy is stable, so columns with equal ColumnNumber, such as fixed-position
            // columns that never set it, keep their script order.
            _scriptInfo.ColumnsSettings = _scriptInfo.ColumnsSettings.OrderBy(x => x.ColumnNumber).ToList();
            return _scriptInfo;
        }
        private void ReadType(string script)
        {
            // Needs whitespace, such as a preceding line break, before 'Type:' and again after a
            // value of 2 to 50 word characters; a line reading 'Type: Delimited' gives
            // 'Delimited'. The first match in the text is used, and with no match the whole parse
            // fails.
            var match = Regex.Match(script, ".*\\sType:\\s*(\\w{2,50})\\s.*", RegexOptions.Multiline);
            if (match.Success)
                _scriptInfo.Type = match.Groups[1].Value;
            else
                throw new Exception("Could not read Type");

        }
        /// <summary>
        /// Handles one bracketed line. The first section is the position, the second is the column
        /// name, and any further sections are method calls.
        /// </summary>
        private void ReadColumnSettingAndMethods(string line)
        {
            if (line.Substring(0, 1).PadRight(1, ' ') == "[")
            {
                // Replaces each '][' or '] [' with a quote-semicolon-quote marker, then drops the
                // outer brackets, so '[2][Amount][Trim]' splits into '2', 'Amount' and 'Trim'.
                // Brackets separated by more than one space are not split.
                string newLine = line.Replace("] [", "\";\"").Replace("][", "\";\"");
                newLine = newLine.Substring(1, newLine.Length - 1);
                newLine = newLine.Substring(0, newLine.Length - 1);

                string[] sections = Regex.Split(newLine, "\";\"");

                int startPosition = 0;
                int numberOfPosition = 0;
                bool success = false;

                // A first section holding two comma-separated numbers marks a fixed-width column:
                // '[10,5][Code]' gives StartPosition 10, NumberOfPosition 5 and ColumnName 'Code'.
                // Only the first pair is used.
                MatchCollection matchCollection = Regex.Matches(sections[0].Trim(), "(\\d+)\\s*,\\s*(\\d+)", RegexOptions.Singleline);
                foreach (Match match in matchCollection)
                {
                    startPosition = Convert.ToInt32(match.Groups[1].Value);
                    numberOfPosition = Convert.ToInt32(match.Groups[2].Value);
                    if (!match.Success)
                        break;
                    success = true;
                    break;
                }
                var columnAndMethodsSettings = new ScriptInfo.ColumnAndMethodsSettings();
                // Without a number pair, the first section must be a whole column number.
                // Otherwise Convert.ToInt32 throws and the whole parse fails, so '[A][Name]' is
                // rejected.
                if (success && sections.Count() > 1)
                {
                    // Fixed Text
                    columnAndMethodsSettings = new ScriptInfo.ColumnAndMethodsSettings()
                    {
                        StartPosition = startPosition,
                        NumberOfPosition = numberOfPosition,
                        ColumnName = sections[1].Trim(),
                    };
                }
                else if (sections.Count() > 1)
                {
                    // index 0 and 1
                    columnAndMethodsSettings = new ScriptInfo.ColumnAndMethodsSettings()
                    {
                        ColumnNumber = Convert.ToInt32(sections[0].Trim()),
                        ColumnName = sections[1].Trim(),
                    };
                }

                if (sections.Count() > 2)
                {
                    for (int i = 2; i < sections.Count(); i++)
                    {
                        string method = sections[i].Trim();
                        
                        columnAndMethodsSettings.Methods.Add(method);
                        // Each method is stored in full, arguments included, and then reduced to
                        // the text before its first '(': 'Substring(0,3)' is listed as
                        // 'Substring', and a name without parentheses is listed as written.
                        method = Regex.Replace(method, @"(.+?)[(].*[)]$", "$1");

                        // Keeps each method name once, in first-seen order across all columns.
                        if (!_scriptInfo.MethodTypesInScript.Contains(method))
                            _scriptInfo.MethodTypesInScript.Add(method);                        
                    }
                }
                // Added even for a single-section line such as '[3]', which yields a default entry
                // with neither name nor position set.
                _scriptInfo.ColumnsSettings.Add(columnAndMethodsSettings);
            }
        }

        /// <summary>
        /// Extracts the SQL from the whole comment-stripped script rather than the current line, so
        /// the block can span many lines. The loop still offers those lines to the other helpers.
        /// </summary>
        private void ReadSQLScript(string line, string script)
        {
            if (_readSQLScript)
                return;

            // Padding to the prefix length lets Substring work on shorter lines. Every helper
            // below uses this same case-sensitive starts-with test.
            if (line.PadRight(12, ' ').Substring(0, 12) == "#ScriptStart")
            {
                // Captures the text between '#ScriptStart' and '#ScriptEnd', surrounding line
                // breaks included. Without '#ScriptEnd' the pattern does not match, Replace
                // returns the script unchanged, and the check below throws.
                _scriptInfo.SQLScript = Regex.Replace(script, @".*[#]ScriptStart(.+)[#]ScriptEnd.*", "$1", RegexOptions.Singleline);
 
                if (_scriptInfo.SQLScript == script)
                    throw new Exception("Could not read SQL script!");

                _readSQLScript = true;
            }
        }
        private void ReadExcelSheetNr(string line)
        {
            string _search = "ExcelSheetNr:";
            if ((line.PadRight(_search.Length, ' ').Substring(0, _search.Length) == _search))
            {
                try
                {
                    // Any remainder that is not a whole number, including nothing at all, ends in
                    // 'Could not read ExcelSheetNr'.
                    _scriptInfo.ExcelSheetNr = Convert.ToInt32(line.Substring(_search.Length, line.Length - _search.Length).Trim());
                }
                catch { throw new Exception("Could not read ExcelSheetNr"); }
            }

        }
        private void ReadName(string line)
        {
            string _search = "Name:";
            if ((line.PadRight(_search.Length, ' ').Substring(0, _search.Length) == _search))
            {
                string newText = line.Substring(_search.Length, line.Length - _search.Length).Trim();
                _scriptInfo.Name = newText;
                if (_scriptInfo.Name == "")
                    throw new Exception("Could not read Name");

            }
        }
        private void ReadImportVersion(string line)
        {
            string _search = "ImportVersion:";
            if ((line.PadRight(_search.Length, ' ').Substring(0, _search.Length) == _search))
            {
                try
                {
                    string importVersion = line.Substring(_search.Length, line.Length - _search.Length);
                    // Keeps only the digits before the dot, so ' 1.0' becomes ' 1' and converts to
                    // 1, since the conversion accepts surrounding spaces. ' 2.5' gives 2, which
                    // CheckScript rejects.
                    importVersion = Regex.Replace(importVersion, "s*(\\d+)[.]\\d+", "$1");
                    _scriptInfo.ImportVersion = Convert.ToInt32(importVersion);
                }
                catch { throw new Exception("Could not read ImportVersion"); }
            }
        }
        private void ReadConnectionString(string line)
        {
            string _search = "ConnectionString:";
            if ((line.PadRight(_search.Length, ' ').Substring(0, _search.Length) == _search))
            {
                // Taken untrimmed, so 'ConnectionString: Server=x' keeps its leading space.
                // Because the line was trimmed, the value is empty, and throws, only when nothing
                // follows the colon.
                _scriptInfo.ConnectionString = line.Substring(_search.Length, line.Length - _search.Length);
                if (_scriptInfo.ConnectionString == "")
                    throw new Exception("Could not read ConnectionString");
            }
        }
        private void ReadEncoding(string line)
        {
            string _search = "Encoding=";
            if ((line.PadRight(_search.Length, ' ').Substring(0, _search.Length) == _search))
            {
                // This setting uses '=' rather than ':'. All spaces and double quotes are removed,
                // so Encoding="utf-8" gives utf-8, the name later passed to Encoding.GetEncoding.
                _scriptInfo.Encoding = line.Substring(_search.Length, line.Length - _search.Length).Replace(" ", "").Replace("\"", "");
                if (_scriptInfo.Encoding == "")
                    throw new Exception("Could not read Encoding");
            }
        }
        private void ReadDelimiter(string line)
        {
            string _search = "Delimiter:";
            if ((line.PadRight(_search.Length, ' ').Substring(0, _search.Length) == _search))
            {
                // Quotes are removed before trimming, so 'Delimiter: ";"' gives ';' but a quoted
                // single space ends up empty and throws. A space or tab must be written as \s, \t
                // or SPACE.
                _scriptInfo.Delimiter = line.Substring(_search.Length, line.Length - _search.Length).Replace("\"", "").Trim();

                if (_scriptInfo.Delimiter == "\\s")
                    _scriptInfo.Delimiter = " ";
                else if (_scriptInfo.Delimiter == "\\t")
                    _scriptInfo.Delimiter = "\t";
                else if (_scriptInfo.Delimiter.ToUpper() == "SPACE")
                    _scriptInfo.Delimiter = " ";

                if (_scriptInfo.Delimiter == "")
                    throw new Exception("Could not read Delimiter");
            }
        }
        private void ReadWrapper(string line)
        {
            string _search = "Wrapper:";
            if ((line.PadRight(_search.Length, ' ').Substring(0, _search.Length) == _search))
            {
                // Unlike Delimiter, quotes are kept, so a double quote can itself be the wrapper.
                // An empty value is accepted without error.
                _scriptInfo.Wrapper = line.Substring(_search.Length, line.Length - _search.Length).Trim();

                if (_scriptInfo.Wrapper == "\\s")
                    _scriptInfo.Wrapper = " ";
                else if (_scriptInfo.Wrapper == "\\t")
                    _scriptInfo.Wrapper = "\t";
                else if (_scriptInfo.Wrapper.ToUpper() == "SPACE")
                    _scriptInfo.Wrapper = " ";
            }
        }
        private void ReadHeaderInLine(string line)
        {
            string _search = "HeaderInLine:";
            if ((line.PadRight(_search.Length, ' ').Substring(0, _search.Length) == _search))
            {
                try
                {
                    // Any remainder that is not an integer ends in 'Could not read HeaderInLine'.
                    _scriptInfo.HeaderInLine = Convert.ToInt32(line.Substring(_search.Length, line.Length - _search.Length));
                }
                catch { throw new Exception("Could not read HeaderInLine"); }
            }
        }
        private void ReadPreRegEx(string line)
        {
            string _search = "#PreRegEx(";
            if((line.PadRight(_search.Length, ' ').Substring(0, _search.Length) == _search))
            {
                // Stores the whole directive line, prefix included. Several such lines are allowed
                // and are kept in script order.
                _scriptInfo.PreRegexMethods.Add(line);
            }
        }
        private void ReadXMLSettings(string line)
        {
            string _search = "#XMLCheckNameSpaceUri(";
            if ((line.PadRight(_search.Length, ' ').Substring(0, _search.Length) == _search))
            {
                // Each XML directive is stored as the full line, name and parentheses included,
                // and a later line of the same kind replaces an earlier one.
                _scriptInfo.XMLCheckNameSpaceUri = line;
                return;
            }

            _search = "#XMLFirstLevelElement(";
            if ((line.PadRight(_search.Length, ' ').Substring(0, _search.Length) == _search))
            {
                _scriptInfo.XMLFirstLevelElement = line;
                return;
            }

            _search = "#XMLSecondLevelElement(";
            if ((line.PadRight(_search.Length, ' ').Substring(0, _search.Length) == _search))
            {
                _scriptInfo.XMLSecondLevelElement = line;
                return;
            }

            _search = "#XMLThirdLevelElement(";
            if ((line.PadRight(_search.Length, ' ').Substring(0, _search.Length) == _search))
            {
                _scriptInfo.XMLThirdLevelElement = line;
                return;
            }

            _search = "#XMLFourthLevelElement(";
            if ((line.PadRight(_search.Length, ' ').Substring(0, _search.Length) == _search))
            {
                _scriptInfo.XMLFourthLevelElement = line;
                return;
            }
        }
        private void CheckScript()
        {
            // Only major version 1 passes, because ReadImportVersion has already dropped the part
            // after the dot.
            if (_scriptInfo.ImportVersion != 1)
                throw new Exception("Wrong Import Version! Should be version 1.0");
            // XML2, XML3 and XML4 need first- and second-level directives. Plain XML and the third
            // and fourth levels are not checked.
            if (_scriptInfo.Type == "XML2" || _scriptInfo.Type == "XML3" || _scriptInfo.Type == "XML4")
            {
                if (_scriptInfo.XMLFirstLevelElement == "")
                    throw new Exception("#XMLFirstLevelElement() is missing!");
                if (_scriptInfo.XMLSecondLevelElement == "")
                    throw new Exception("#XMLSecondLevelElement() is missing!");
            }

        }
        private void ReadVHFAPISettings(string line)
        {
            // Runs only when Type is VHFAPI, so the shared prefixes such as 'Columns:' or
            // 'DateFrom:' reach the LT helpers for other types. Every value below has all spaces
            // and single and double quotes removed.
            if (_scriptInfo.Type != "VHFAPI")
                return;

            string _search = "EndPoint:";
            if ((line.PadRight(_search.Length, ' ').Substring(0, _search.Length) == _search))
            {
                _scriptInfo.VHFAPI.EndPoint = line.Substring(_search.Length, line.Length - _search.Length).Replace(" ", "").Replace("\"", "").Replace("'", "");
                if (_scriptInfo.VHFAPI.EndPoint == "")
                    throw new Exception("Could not read EndPoint!");
                return;
            }

            _search = "CompanyId:";
            if ((line.PadRight(_search.Length, ' ').Substring(0, _search.Length) == _search))
            {
                _scriptInfo.VHFAPI.CompanyId = line.Substring(_search.Length, line.Length - _search.Length).Replace(" ", "").Replace("\"", "").Replace("'", "");
                if (_scriptInfo.VHFAPI.CompanyId == "")
                    throw new Exception("Could not read CompanyId!");
            }

            _search = "APIKey:";
            if ((line.PadRight(_search.Length, ' ').Substring(0, _search.Length) == _search))
            {
                _scriptInfo.VHFAPI.APIKey = line.Substring(_search.Length, line.Length - _search.Length).Replace(" ", "").Replace("\"", "").Replace("'", "");
                if (_scriptInfo.VHFAPI.APIKey == "")
                    throw new Exception("Could not read APIKey!");
                return;
            }
            _search = "Columns:";
            if ((line.PadRight(_search.Length, ' ').Substring(0, _search.Length) == _search))
            {

                string columns = line.Substring(_search.Length, line.Length - _search.Length).Replace(" ", "").Replace("\"", "").Replace("'", "");
                if (columns == "")
                    throw new Exception("No columns specified!");

                // Splits on commas and keeps empty entries: 'a, b' gives 'a' and 'b', while 'a,,b'
                // keeps an empty middle column.
                _scriptInfo.VHFAPI.Columns = columns.Replace(" ", "").Split(',').ToList();

                return ;

            }
            _search = "Period:";
            if ((line.PadRight(_search.Length, ' ').Substring(0, _search.Length) == _search))
            {
                string period = line.Substring(_search.Length, line.Length - _search.Length).Replace(" ", "").Replace("\"", "").Replace("'", "");

                // A value containing '@' is skipped and leaves Period unset; DateFrom and DateTo
                // below work the same way.
                if (period.Contains("@"))
                    return;

                // Must be exactly six digits, e.g. '202410', which becomes the integer 202410.
                if (period.Length != 6 || !period.All(char.IsDigit))
                    throw new Exception($"Period value error must be 6 digits example '202410' (year and month)!");
                else
                {
                    try
                    {
                        _scriptInfo.VHFAPI.Period = Convert.ToInt32(period);
                    }
                    catch
                    {
                        throw new Exception($"Period value is no valid!");
                    }
                }

                return;
            }
            _search = "DateFrom:";
            if ((line.PadRight(_search.Length, ' ').Substring(0, _search.Length) == _search))
            {
                string dateFrom = line.Substring(_search.Length, line.Length - _search.Length).Replace(" ", "").Replace("\"", "").Replace("'", "");

                if (dateFrom.Contains("@"))
                    return;

                try
                {
                    // Convert.ToDateTime parses with the current culture, so the accepted date
                    // formats depend on machine settings.
                    _scriptInfo.VHFAPI.DateFrom = Convert.ToDateTime(dateFrom);
                }
                catch
                {
                    throw new Exception($"DateFrom value is no valid!");
                }
                return;
            }
            _search = "DateTo:";
            if ((line.PadRight(_search.Length, ' ').Substring(0, _search.Length) == _search))
            {
                string dateTo = line.Substring(_search.Length, line.Length - _search.Length).Replace(" ", "").Replace("\"", "").Replace("'", "");

                if (dateTo.Contains("@"))
                    return;

                try
                {
                    _scriptInfo.VHFAPI.DateTo = Convert.ToDateTime(dateTo);
                }
                catch
                {
                    throw new Exception($"DateTo value is no valid!");
                }
                return;
            }

            _search = "Accounts:";
            if ((line.PadRight(_search.Length, ' ').Substring(0, _search.Length) == _search))
            {
                _scriptInfo.VHFAPI.Accounts = line.Substring(_search.Length, line.Length - _search.Length).Replace(" ", "").Replace("\"", "").Replace("'", "");
                if (_scriptInfo.VHFAPI.Accounts == "")
                    throw new Exception("Could not read Accounts!");
            }

        }
        private void ReadLTTransactionSettings(string line)
        {
            // Runs only for LTTransactions. Entities, Columns and Accounts are kept as unsplit
            // comma-separated strings, and Entities and Columns may be empty.
            if (_scriptInfo.Type != "LTTransactions")
                return;

            string _search = "Entities:";
            if ((line.PadRight(_search.Length, ' ').Substring(0, _search.Length) == _search))
            {
                _scriptInfo.LundaTechAPITransactions.EntityIds = line.Substring(_search.Length, line.Length - _search.Length).Replace(" ", "").Replace("\"", "").Replace("'", "");
                return;

            }
            _search = "Columns:";
            if ((line.PadRight(_search.Length, ' ').Substring(0, _search.Length) == _search))
            {
                _scriptInfo.LundaTechAPITransactions.Columns = line.Substring(_search.Length, line.Length - _search.Length).Replace(" ", "").Replace("\"", "").Replace("'", "");
                return;

            }
            _search = "Periods:";
            if ((line.PadRight(_search.Length, ' ').Substring(0, _search.Length) == _search))
            {

                string periods = line.Substring(_search.Length, line.Length - _search.Length).Replace(" ", "").Replace("\"", "").Replace("'", "");

                // Empty entries are ignored when validating. Every other entry must start with '@'
                // or be six digits, so '202401, 202402' passes and '2024' throws.
                string[] periodArray = periods.Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries);

                if (periodArray.Length == 0)
                    throw new Exception("No periods specified!");

                foreach (string periodStr in periodArray)
                {
                    if (!periodStr.StartsWith("@"))
                        if (periodStr.Length != 6 || !periodStr.All(char.IsDigit))
                             throw new Exception($"Period value error must be 6 digits example '202410' (year and month)!");
                }

                // Stores the whole space-stripped string, e.g. '202401,202402', including any
                // empty entries.
                _scriptInfo.LundaTechAPITransactions.Periods = periods;
                return ;
            }


            _search = "DateFrom:";
            if ((line.PadRight(_search.Length, ' ').Substring(0, _search.Length) == _search))
            {
                string dateFrom = line.Substring(_search.Length, line.Length - _search.Length).Replace(" ", "").Replace("\"", "").Replace("'", "");

                if (dateFrom.Contains("@"))
                    return;

                try
                {
                    _scriptInfo.LundaTechAPITransactions.DateFrom = Convert.ToDateTime(dateFrom);
                }
                catch
                {
                    throw new Exception($"DateFrom value is no valid!");
                }
                return;
            }
            _search = "DateTo:";
            if ((line.PadRight(_search.Length, ' ').Substring(0, _search.Length) == _search))
            {
                string dateTo = line.Substring(_search.Length, line.Length - _search.Length).Replace(" ", "").Replace("\"", "").Replace("'", "");

                if (dateTo.Contains("@"))
                    return;

                try
                {
                    _scriptInfo.LundaTechAPITransactions.DateTo = Convert.ToDateTime(dateTo);
                }
                catch
                {
                    throw new Exception($"DateTo value is no valid!");
                }
                return;
            }

            _search = "Accounts:";
            if ((line.PadRight(_search.Length, ' ').Substring(0, _search.Length) == _search))
            {
                _scriptInfo.LundaTechAPITransactions.Accounts = line.Substring(_search.Length, line.Length - _search.Length).Replace(" ", "").Replace("\"", "").Replace("'", "");
                if (_scriptInfo.LundaTechAPITransactions.Accounts == "")
                    throw new Exception("Could not read Accounts!");
            }
        }
        private void ReadLTBalancesSettings(string line)
        {
            // Handles Entities, Columns and Periods as ReadLTTransactionSettings does, for
            // LTBalances only; date and account lines are not read for this type.
            if (_scriptInfo.Type != "LTBalances")
                return;

            string _search = "Entities:";
            if ((line.PadRight(_search.Length, ' ').Substring(0, _search.Length) == _search))
            {
                _scriptInfo.LundaTechAPIBalances.EntityIds = line.Substring(_search.Length, line.Length - _search.Length).Replace(" ", "").Replace("\"", "").Replace("'", "");
                return;

            }
            _search = "Columns:";
            if ((line.PadRight(_search.Length, ' ').Substring(0, _search.Length) == _search))
            {
                _scriptInfo.LundaTechAPIBalances.Columns = line.Substring(_search.Length, line.Length - _search.Length).Replace(" ", "").Replace("\"", "").Replace("'", "");
                return;

            }
            _search = "Periods:";
            if ((line.PadRight(_search.Length, ' ').Substring(0, _search.Length) == _search))
            {

                string periods = line.Substring(_search.Length, line.Length - _search.Length).Replace(" ", "").Replace("\"", "").Replace("'", "");

                string[] periodArray = periods.Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries);

                if (periodArray.Length == 0)
                    throw new Exception("No periods specified!");

                foreach (string periodStr in periodArray)
                {
                    if (!periodStr.StartsWith("@"))
                        if (periodStr.Length != 6 || !periodStr.All(char.IsDigit))
                            throw new Exception($"Period value error must be 6 digits example '202410' (year and month)!");
                }

                _scriptInfo.LundaTechAPIBalances.Periods = periods;
                return;
            }
        }
    }
}
