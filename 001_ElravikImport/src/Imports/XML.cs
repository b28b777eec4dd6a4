using System;
using System.IO;
using System.Linq;
using System.Text;

namespace Elravik.Import.Imports
{
    /// <summary>
    /// Flattens XML into tab-separated lines by string scanning, without an XML parser. The state
    /// lives in static fields, so concurrent imports would overwrite each other's _XML and
    /// _fileIndex.
    /// </summary>
    class XML
    {
        static string _XML;
        static int _fileIndex;

        /// <summary>
        /// Runs the conversion first, then maps the tab-separated text to the configured columns.
        /// The result ends up in importResult.Result.
        /// </summary>
        public static void Import(ImportResult importResult)
        {
            string content = ConvertXMLToTXT(importResult);
            ImportFileXMLTAB(importResult, content);
        }

        // Procedura pro konvezi XML souboru na tabulátorovaný soubor
        public static string ConvertXMLToTXT(ImportResult importResult)
        {
            // TrimXML joins all input lines without separators, so NoLineBreaks receives one long
            // string. Every line break it inserts is therefore its own.
            _XML = TrimXML(importResult);

            // Reset before each scan because the index is static and is left at the last scanned
            // position by a previous import.
            _fileIndex = 0;

            // Všechny <> jsou na samostatný řádek
            NoLineBreaks();

            // Each line such as "<Name>Bob</Name>" becomes "Name\tBob\t/Name\t". Only the first
            // "<" is dropped; the rest become tabs.
            _XML = ConvertXMLToTAB(_XML);

            return _XML;
        }

        // Konverze XML na TAB
        static string ConvertXMLToTAB(string strXML)
        {
            StringBuilder sbRow = new StringBuilder();
            using (StringReader srXMLReader = new StringReader(strXML))
            {
                string line;
                // Lines left empty after conversion are skipped, so the blank lines produced by
                // consecutive "\r\n" insertions add no rows.
                while ((line = srXMLReader.ReadLine()) != null)
                {
                    // Remove begining "<"
                    if (line.Length > 0)
                        if (line.Substring(0, 1) == "<")
                            line = line.Substring(1, line.Length - 1);

                    // First convert all "<" to tabs
                    line = line.Replace("<", "\t");

                    // Then convert all ">" to tabs
                    line = line.Replace(">", "\t");

                    if (line.Length != 0)
                        sbRow.Append(line + "\r\n");
                }
            }

            return sbRow.ToString();
        }

        // Dá kazdou <tag> na samostatný řádek
        private static void NoLineBreaks()
        {
            // True while an opening tag has been seen and its closing tag not yet reached. Nested
            // opening tags recurse instead of resetting this flag.
            bool bolTagOpen = false;

            while (_fileIndex < _XML.Length)
            {
                // A processing instruction such as "<?xml ...?>" is moved onto its own line. The
                // scan then jumps past the inserted "\r\n" (two characters) plus the ">" itself,
                // hence +3. Reading _fileIndex + 1 assumes "<" is never the last character.
                if (_XML.Substring(_fileIndex, 1) == "<" && _XML.Substring(_fileIndex + 1, 1) == "?")
                {
                    while (_fileIndex < _XML.Length)
                    {
                        if (_XML.Substring(_fileIndex, 1) == ">")
                            break;
                        _fileIndex = _fileIndex + 1;
                    }
                    // If no ">" follows, _fileIndex equals the length here and the Substring calls
                    // throw.
                    _XML = _XML.Substring(0, _fileIndex + 1) + "\r\n" + _XML.Substring(_fileIndex + 1, _XML.Length - (_fileIndex + 1));
                    _fileIndex = _fileIndex + 3;
                }


                // Detekuje pričátek nového open-close tag <tag></tag> a nastaví TagOpen na true a neřeší
                // ten samozřejmě jen tehdy, pokud TagOpen je false.
                // Pokud jsem našel počátek TagOpen, znamená, že potřebuju najít konec tohoto open-close tagu
                // (tj. najít "<" a ">") a před koncovou závorku ">" musím dát "\r\n".
                if (_XML.Substring(_fileIndex, 1) == "<" && bolTagOpen == false)
                {
                    // Scans to the first ">" or space to isolate the tag name. A space means
                    // attributes follow, and the inner loop then looks for either "/>"
                    // (self-closing) or ">".
                    int intTagBeginningIndex = 0;
                    string tagName = "";

                    intTagBeginningIndex = _fileIndex;
                    bolTagOpen = true;
                    while (_fileIndex < _XML.Length)
                    {
                        if (_XML.Substring(_fileIndex, 1) == ">" || _XML.Substring(_fileIndex, 1) == " ")
                        {
                            tagName = _XML.Substring(intTagBeginningIndex + 1, (_fileIndex - (intTagBeginningIndex + 1)));
                            if (_XML.Substring(_fileIndex, 1) == " ")
                            {
                                while (_fileIndex < _XML.Length)
                                {
                                    // zde se testuje <tag />
                                    if ((_XML.Substring(_fileIndex, 1) == "/" && _XML.Substring(_fileIndex + 1, 1) == ">"))
                                    {
                                        // A self-closing tag opens nothing, so the flag goes back
                                        // to false and the element gets its own line right after
                                        // "/>".
                                        bolTagOpen = false;
                                        _XML = _XML.Substring(0, _fileIndex + 2) + "\r\n" + _XML.Substring(_fileIndex + 2, _XML.Length - (_fileIndex + 2));
                                        _fileIndex = _fileIndex + 2;
                                        break;
                                    }
                                    else
                                        if (_XML.Substring(_fileIndex, 1) == ">")
                                    {
                                        _fileIndex = _fileIndex + 1;
                                        break;
                                    }
                                    _fileIndex = _fileIndex + 1;
                                }
                            }
                            break;
                        }
                        _fileIndex = _fileIndex + 1;
                    }
                }


                // Potenciálne zbytečná podmínka
                if (_fileIndex > _XML.Length - 2)
                {
                    break;
                }
                // pokud našel end tag </tag> a zaroven plati, zeje v resni bolTagOpen = true
                // potom nemusi dal ani resit rekurzivne NoLineBreaks()
                // U9to znamena, dokud se neobjevi end tag a neni rozpoznan jako open-close tag, musi se hledat dal
                if (_XML.Substring(_fileIndex, 1) == "<" && _XML.Substring(_fileIndex + 1, 1) == "/")
                {
                    // A closing tag while a tag is open ends the current open-close pair. It is
                    // put on its own line, and this level of the recursion returns to its caller.
                    if (bolTagOpen == true)
                    {
                        while (_fileIndex < _XML.Length)
                        {
                            if (_XML.Substring(_fileIndex, 1) == ">")
                            {
                                break;
                            }
                            _fileIndex = _fileIndex + 1;
                        }
                        _fileIndex = _fileIndex + 1;
                        bolTagOpen = false;
                        _XML = _XML.Substring(0, _fileIndex) + "\r\n" + _XML.Substring(_fileIndex, _XML.Length - _fileIndex);
                        return;
                    }
                }




                // Pokud jsou v elementu (tj. <tag> nebo </tag>) i nejaké další znaky a je open tag
                // (tj. <tag>text</tag>) na nove radce
                // Tohle je v podstate Rekurzivni volani NoLineBreaks()
                if (_XML.Substring(_fileIndex, 1) == "<")
                {
                    // A second "<" while a tag is open is a nested child. It is pushed to a new
                    // line unless one already precedes it, and then handled by a recursive call
                    // that shares the same static index.
                    if (bolTagOpen == true)
                    {
                        if (_XML.Substring(_fileIndex - 1, 1) != "\n")
                        {
                            _XML = _XML.Substring(0, _fileIndex) + "\r\n" + _XML.Substring(_fileIndex, _XML.Length - _fileIndex);
                        }
                        // After the recursive call returns, the loop continues from wherever the
                        // callee left _fileIndex, plus one.
                        NoLineBreaks();


                    }
                }


                _fileIndex = _fileIndex + 1;
            }
        }



        // Procedura pro odstraneni bilych znaku pred zacatkem <tag> a za </tag>
        // Standardne se vyskytují na začátku a vylučují export obsahu <tag> uprostřed textu. (Export XMLRimReadLine1+1)
        private static string TrimXML(ImportResult importResult)
        {
            StringBuilder sbRow = new StringBuilder();
            var stream = Elravik.Import.Utility.IO.ConvertTextToStream(importResult.FileContentText, Encoding.GetEncoding(importResult.ScriptInfo.Encoding));
            using (StreamReader reader1 = new StreamReader(stream, Encoding.GetEncoding(importResult.ScriptInfo.Encoding)))
            {
                while (reader1.Peek() >= 0)
                {
                    string strLine = reader1.ReadLine();


                    // Trim initial blank chars

                    for (int i = 0; i < strLine.Length; i++)
                    {
                        if (strLine.Substring(i, 1) != " " && strLine.Substring(i, 1) != "\t")
                            break;
                        // Removing the first character shifts the string, so i must stay at 0. The
                        // "i--" cancels the loop's "i++".
                        strLine = strLine.Substring(1, strLine.Length - 1);
                        i--;
                    }

                    // Trim final blank chars

                    for (int i = strLine.Length - 1; i >= 0; i--)
                    {
                        if (strLine.Substring(i, 1) != " " && strLine.Substring(i, 1) != "\t")
                            break;
                        strLine = strLine.Substring(0, strLine.Length - 1);
                        // After shortening the line, i is reset to the new length; the loop's
                        // "i--" then rechecks the new last character.
                        i = strLine.Length;
                    }

                    // Loop through text from end
                    for (int i = strLine.Length - 1; i >= 0; i--)
                    {
                        if (i > 1)
                        {
                            // The self-closing element from its "<" to "/>" is cut out completely,
                            // so "<a/>" contributes no data row.
                            if (strLine.Substring(i - 1, 1) == "/" && strLine.Substring(i, 1) == ">")
                            {
                                int intBeginningIndex = i;
                                int ii;
                                for (ii = intBeginningIndex; ii >= 0; ii--)
                                {
                                    if (strLine.Substring(ii, 1) == "<")
                                        break;
                                }
                                // If no "<" precedes the "/>", ii ends at -1 and Substring(0, -1)
                                // throws.
                                strLine = strLine.Substring(0, ii) + strLine.Substring((i + 1), strLine.Length - (i + 1));
                                i = ii;
                            }
                            else if (strLine.Substring(i - 1, 1) == " " && strLine.Substring(i, 1) == "<" && strLine.Substring(i + 1, 1) != "/")
                            {
                                // Trim all blanks between </tag> and <tag>

                                int intBeginningIndex = i;
                                int ii;
                                for (ii = intBeginningIndex; ii >= 0; ii--)
                                {
                                    if (strLine.Substring(ii, 1) == ">")
                                        break;
                                }
                                // Keeps the ">" at ii and the "<" at i, dropping only what lies
                                // between them. Example: "<a>x</a>  <b>" becomes "<a>x</a><b>".
                                strLine = strLine.Substring(0, ii + 1) + strLine.Substring(i, strLine.Length - i);
                                i = ii;
                            }
                        }
                    }


                    // Trim initial blank chars
                    for (int i = 0; i < strLine.Length; i++)
                    {
                        if (strLine.Substring(i, 1) != " " && strLine.Substring(i, 1) != "\t")
                            break;
                        strLine = strLine.Substring(1, strLine.Length - 1);
                    }

                    // Trim final blank chars
                    for (int i = strLine.Length - 1; i >= 0; i--)
                    {
                        if (strLine.Substring(i, 1) != " " && strLine.Substring(i, 1) != "\t")
                            break;
                        strLine = strLine.Substring(0, strLine.Length - 1);
                        i = strLine.Length;
                    }

                    // Lines are concatenated with no separator, so text split across lines is
                    // joined directly.
                    sbRow.Append(strLine);
                }

                reader1.Close();
            } // using

            return sbRow.ToString();
        }


        // *****************************************************
        // Send header and body to Import Table
        // *****************************************************
        /// <summary>
        /// Convert TAB content to a DataTable
        /// </summary>
        /// <param name="importResult"></param>
        /// <param name="content"></param>
        public static void ImportFileXMLTAB(ImportResult importResult, string content)
        {
            string ColumnQuote = "";
            string strDelim = "\t";
            int fieldCount = 0;
            // Always 0 here, so no leading lines are skipped. The empty-delimiter branch below is
            // never taken either, since strDelim is fixed to a tab.
            int skipFirstLines = 0;
            System.Data.DataTable dt = new System.Data.DataTable();


            // Vytvoreni sloupců v dataTable dt
            int columnsCounter = 0;
            foreach (ScriptInfo.ColumnAndMethodsSettings column in importResult.ScriptInfo.ColumnsSettings)
            {
                dt.Columns.Add(column.ColumnName, typeof(string));
                columnsCounter++;
            }

            int linesCounter = 0;
            using (StringReader reader1 = new StringReader(content))
            {
                while (reader1.Peek() >= 0)
                {
                    string line = reader1.ReadLine();

                    if (line.Trim() != "" && linesCounter >= skipFirstLines)
                    {
                        string[] fieldValues;

                        if (strDelim == "")
                        {
                            fieldValues = Elravik.Import.Utility.CSVSplit.Execute(line, "¦", ColumnQuote);
                        }
                        else
                        {
                            fieldValues = Elravik.Import.Utility.CSVSplit.Execute(line, strDelim, ColumnQuote);
                        }

                        fieldCount = fieldValues.GetLength(0);
                        System.Data.DataRow myRow = dt.NewRow();
                        columnsCounter = 0;
                        for (int i = 0; i < fieldCount; i++)
                        {
                            // The first condition stops the indexer once every configured column
                            // has been filled, so extra fields are ignored.
                            if (importResult.ScriptInfo.ColumnsSettings.Count != columnsCounter && // Posledni sloupec v tabulce jíž v tomto cyklu nejsou vyešeny obsazeny
                                i == importResult.ScriptInfo.ColumnsSettings[columnsCounter].ColumnNumber - 1)
                            {
                                myRow[columnsCounter] = fieldValues[i];
                                columnsCounter++;
                            }
                        }

                        dt.Rows.Add(myRow);
                    }

                    linesCounter++;
                }  // Try Read the entire file into datatable
                // Disposing the table does not clear its rows; the same instance is still assigned
                // as the result below.
                dt.Dispose();
                reader1.Close();
                reader1.Dispose();
            } // using

            importResult.Result = dt;
        }

    }
}
