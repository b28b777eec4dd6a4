/*
 * Applies the script's regex replacements to the whole raw file text before it is parsed. The
 * public Execute runs each method string in list order, so each replacement sees the output of the
 * one before it. The private overload recognises two forms. #PreRegEx('pattern', 'replacement',
 * N|S|M) replaces once. A fourth True argument repeats the replacement until a pass changes
 * nothing. On failure, the method string and message are stored in importResult.MethodException
 * and an exception with the same message is thrown, which stops the remaining methods.
 */
using System;
using System.Data.OleDb;
using System.Data.Odbc;
using System.Text.RegularExpressions;
using Newtonsoft.Json;


namespace Elravik.Import.Methods
{
    internal class PreRegEx
    {

        // Execute

        public void Execute(ImportResult importResult)
        {

            foreach (string m in importResult.ScriptInfo.PreRegexMethods)
            {

                try
                {
                    // Calls the private overload, which rewrites importResult.FileContentText in
                    // place.
                    Execute(importResult, m);
                }
                catch (Exception ex)
                {
                    importResult.MethodException = new MethodException()
                    {
                        ExceptionMessage = ex.Message,
                        MethodType = "PreRegEx",
                        Method = m
                    };

                    // The thrown exception carries only the message; the failing method string
                    // stays available in MethodException.
                    throw new Exception(ex.Message);
                }
            }
        }

        private void Execute(ImportResult importResult, string method)
        {

            #region         method                                                             regex                     regexOptions

            // #PreRegEx('(<([A-Za-z][A-Za-z0-9]*).*?>.*?)(?=<.*?>.*?<.*?>|$)', '$1' , S)

            string regex = @"^\s*[#]PreRegEx[(]\s*'(.*)'\s*,\s*'(.*)'\s*,\s*(N|S|M)\s*[)]\s*$";
            // Multiline lets ^ and $ match at line ends around the method text. The quoted groups
            // are greedy, so a pattern containing quotes or commas is split by backtracking to the
            // layout that still matches the rest. A four-argument string does not fit this
            // three-argument pattern.
            MatchCollection ms = Regex.Matches(method, regex, RegexOptions.Multiline);

            if (ms.Count > 0)
            {
                foreach (Match m in ms)
                {
                    string regAll = m.Groups[1].Value;
                    string regAlt = m.Groups[2].Value;
                    string regMode = m.Groups[3].Value.ToUpper();
                    RegexOptions regexOptions = RegexOptions.None;

                    // The letter maps to the matching option: M is Multiline, S is Singleline and
                    // N is None. The pattern only accepts these three uppercase letters.
                    switch (regMode)
                    {
                        case "M":
                             regexOptions = RegexOptions.Multiline;
                            break;
                        case "S":
                            regexOptions = RegexOptions.Singleline;
                            break;
                        case "N":
                            regexOptions = RegexOptions.None;
                            break;
                    }

                    // The replacement passes through Regex.Unescape, so escapes such as \n in the
                    // script become real characters. Group references such as $1 are still
                    // expanded by Regex.Replace.
                    importResult.FileContentText = Regex.Replace(importResult.FileContentText, regAll, Regex.Unescape(regAlt), regexOptions);
                }
            }

            #endregion

            #region         method                                                                       regex                     regexOptions       formula

            // #PreRegEx('(<([A-Za-z][A-Za-z0-9]*).*?>.*?)(?=<.*?>.*?<.*?>|$)', '$1' , S, True)

            regex = @"^\s*[#]PreRegEx[(]\s*'(.*)'\s*,\s*'(.*)'\s*,\s*(N|S|M)\s*,\s*(True|False)\s*[)]\s*$";
            // This second pattern only matches method strings with the fourth True/False argument.
            ms = Regex.Matches(method, regex, RegexOptions.Multiline);

            if (ms.Count > 0)
            {
                foreach (Match m in ms)
                {
                    string regAll = m.Groups[1].Value;
                    string regAlt = m.Groups[2].Value;
                    string regMode = m.Groups[3].Value.ToUpper();
                    string repeat = m.Groups[4].Value.ToUpper();
                    RegexOptions regexOptions = RegexOptions.None;

                    switch (regMode)
                    {
                        case "M":
                            regexOptions = RegexOptions.Multiline;
                            break;
                        case "S":
                            regexOptions = RegexOptions.Singleline;
                            break;
                        case "N":
                            regexOptions = RegexOptions.None;
                            break;
                    }

                    // With True, the replacement is applied repeatedly. The loop ends only when a
                    // pass leaves the text unchanged, so nested structures that need several
                    // passes are fully reduced.
                    if (repeat == "TRUE")
                    {
                        do
                        {
                            string content = Regex.Replace(importResult.FileContentText, regAll, Regex.Unescape(regAlt), regexOptions);

                            if (importResult.FileContentText == content)
                            {
                                break;
                            }

                            importResult.FileContentText = content;
                        }
                        while (true);
                    }
                    else
                    {
                        // With False, the replacement is applied exactly once.
                        importResult.FileContentText = Regex.Replace(importResult.FileContentText, regAll, Regex.Unescape(regAlt), regexOptions);
                    }
                }
            }

            #endregion

        }
    }
}
