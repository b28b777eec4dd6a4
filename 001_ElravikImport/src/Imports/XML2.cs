/*
 * Reads an XML document forward-only and turns it into a DataTable with one row per second-level
 * element, each row also carrying the values gathered inside its enclosing first-level element.
 * Import parses the script's namespace and level directives, sorts each column's XMLElement
 * methods into a first-level and a second-level lookup table, then walks the reader once,
 * switching between the two tables as levels open and close. Lookup tables hold the values found
 * so far and are emptied whenever their values are written out. FindXMLContent works on the same
 * reader as the main loop and may move it forward. importResult.Result is assigned only after the
 * whole document has been read and the namespace check has passed.
 */
using System;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Xml;

namespace Elravik.Import.Imports
{
    class XML2
    {
        /// <summary>
        /// Output columns are the ColumnsSettings names in their order, plus an int FirstLevelIndex
        /// that ties each row to its first-level element so that group's values can be filled in
        /// when its end tag arrives.
        /// </summary>
        public static void Import(ImportResult importResult)
        {
            System.Data.DataTable dataTable = new System.Data.DataTable();
            System.Data.DataTable dataTableFirstLevel = new System.Data.DataTable();
            // Each lookup row is one value to capture: an element address tried against the
            // current node, an optional attribute name, the output column it goes to and the value
            // found so far.
            dataTableFirstLevel.Columns.Add("ElementAdress", typeof(string));
            dataTableFirstLevel.Columns.Add("Attribute", typeof(string));
            dataTableFirstLevel.Columns.Add("ColumnName", typeof(string));
            dataTableFirstLevel.Columns.Add("Value", typeof(string));

            System.Data.DataTable dataTableSecondLevel = new System.Data.DataTable();
            dataTableSecondLevel.Columns.Add("ElementAdress", typeof(string));
            dataTableSecondLevel.Columns.Add("Attribute", typeof(string));
            dataTableSecondLevel.Columns.Add("ColumnName", typeof(string));
            dataTableSecondLevel.Columns.Add("Value", typeof(string));

            // Nacteni obsahu #XMLCheckNameSpaceUri()
            string checkNameSpaceUriString = "";
            // An empty setting turns the namespace check off; any other text must have the form
            // #XMLCheckNameSpaceUri('uri'), or the import throws before any XML is read.
            if (importResult.ScriptInfo.XMLCheckNameSpaceUri != "")
            {
                if (Regex.Match(importResult.ScriptInfo.XMLCheckNameSpaceUri, @"^#XMLCheckNameSpaceUri[(]\s*'.+'\s*[)]$").Success)
                {
                    checkNameSpaceUriString = Regex.Replace(importResult.ScriptInfo.XMLCheckNameSpaceUri, @"^#XMLCheckNameSpaceUri[(]\s*'(.+)'\s*[)]$", "$1");
                }
                else
                {
                    throw new Exception("Error #XMLCheckNameSpaceUri()");
                }
            }

            // Nacteni obsahu #XMLFirstLevelElement()
            string firstLevelString = "";
            if (Regex.Match(importResult.ScriptInfo.XMLFirstLevelElement, @"^#XMLFirstLevelElement[(]\s*'.+'\s*[)]$").Success)
            {
                // The quoted part is captured and its angle brackets removed, so
                // #XMLFirstLevelElement('<Order>') gives "Order", which is compared with
                // XmlReader.Name; that name includes any prefix, so a prefixed element must be
                // written with its prefix.
                firstLevelString = Regex.Replace(importResult.ScriptInfo.XMLFirstLevelElement, @"^#XMLFirstLevelElement[(]\s*'(.+)'\s*[)]$", "$1").TrimStart('<').TrimEnd('>');
            }
            else
            {
                throw new Exception("Error #XMLFirstLevelElement()");
            }

            // Nacteni obsahu #XMLSecondLevelElement()
            string secondLevelString = "";
            // Both level directives are required: a blank or malformed value fails the pattern and
            // throws.
            if (Regex.Match(importResult.ScriptInfo.XMLSecondLevelElement, @"^#XMLSecondLevelElement[(]\s*'.+'\s*[)]$").Success)
            {
                secondLevelString = Regex.Replace(importResult.ScriptInfo.XMLSecondLevelElement, @"^#XMLSecondLevelElement[(]\s*'(.+)'\s*[)]$", "$1").TrimStart('<').TrimEnd('>');
            }
            else
            {
                throw new Exception("Error #XMLSecondLevelElement()");
            }



            // Vytvoreni columnu pro data
            foreach (ScriptInfo.ColumnAndMethodsSettings column in importResult.ScriptInfo.ColumnsSettings)
            {
                dataTable.Columns.Add(column.ColumnName, typeof(string));
            }

            // Pridani sloupce FirsLevelIndex
            dataTable.Columns.Add("FirstLevelIndex", typeof(int));


            // Vyplneni data tabulek tj. Ulozeni informací o XML elementech
            foreach (ScriptInfo.ColumnAndMethodsSettings column in importResult.ScriptInfo.ColumnsSettings)
            {
                foreach (string method in column.Methods)
                {
                    try
                    {
                        // PadRight keeps Substring in range for method strings shorter than 11
                        // characters; only methods starting with XMLElement( are parsed.
                        if (method.PadRight(11, ' ').Substring(0, 11) == "XMLElement(")
                        {
                            // Example: XMLElement('2', '<Item><Price>', 'currency') gives level
                            // "2", address "<Item><Price>" and attribute "currency"; an empty
                            // third argument asks for the element's text. On a non-matching string
                            // Regex.Replace returns it unchanged, so the level is neither "1" nor
                            // "2" and no lookup row is added.
                            string elementLevel = Regex.Replace(method, @"^XMLElement[(]\s*'(.+)'\s*,\s*'(.+)'\s*,\s*'(.*)'\s*[)]$", "$1");
                            string xmlInfo = Regex.Replace(method, @"^XMLElement[(]\s*'(.+)'\s*,\s*'(.+)'\s*,\s*'(.*)'\s*[)]$", "$2");
                            string attributeName = Regex.Replace(method, @"^XMLElement[(]\s*'(.+)'\s*,\s*'(.+)'\s*,\s*'(.*)'\s*[)]$", "$3");

                            if (elementLevel == "1")
                            {
                                // Only three values are supplied, so Value starts as DBNull;
                                // ToString turns that into "" when it is copied to output.
                                dataTableFirstLevel.Rows.Add(new object[] { xmlInfo, attributeName, column.ColumnName });
                            }
                            if (elementLevel == "2")
                            {
                                dataTableSecondLevel.Rows.Add(new object[] { xmlInfo, attributeName, column.ColumnName });
                            }
                        }
                    }
                    catch
                    {
                    }
                }
            }

            // Vytvoreni streamu
            Stream stream = Elravik.Import.Utility.IO.ConvertTextToStream(importResult.FileContentText, Encoding.GetEncoding(importResult.ScriptInfo.Encoding));

            // Nacteni navadeciho XML readeru
            XmlReader xr = XmlReader.Create(stream);

            // Incremented at each first-level start tag, so rows added in the first group carry 1,
            // in the second 2, and so on.
            int firstLevelElementIndex = 0;
            int secondtLevelElementIndex = 0;
            // Together these select the lookup table: first-level addresses are tried only while
            // just the first level is open, second-level addresses only while both are open.
            bool isFirstLevelOpen = false;
            bool isSecondLevelOpen = false;
            // Starts true when a URI is required and is cleared by the first node in that
            // namespace.
            bool nameSpaceUriMissing = false;
            // Both start and end tags set this; text and whitespace nodes have an empty Name and
            // leave it as it was.
            string prevElementName = "";

            if (checkNameSpaceUriString != "")
            {
                nameSpaceUriMissing = true;
            }

            // Hlavní cyklus zpracování
            while (xr.Read())
            {
                // With no URI required the string is "" and nodes outside any namespace match too,
                // which changes nothing because the flag already started false.
                if (xr.NamespaceURI == checkNameSpaceUriString)
                {
                    nameSpaceUriMissing = false;
                }

                // Two second-level nodes in a row with the same name, while both levels are open,
                // flush the collected values into a new row, so consecutive siblings do not
                // overwrite each other's values. The first-level end tag flushes a second-level
                // element still open, one that is self-closing or whose end tag a lookup read past.
                if (((xr.NodeType == System.Xml.XmlNodeType.Element && prevElementName == xr.Name && xr.Name == secondLevelString)
                    || (xr.NodeType == System.Xml.XmlNodeType.EndElement && xr.Name == firstLevelString)) && isFirstLevelOpen && isSecondLevelOpen)
                {
                    // Zaltaci tag for prvni zanoreni
                    dataTable.Rows.Add()["FirstLevelIndex"] = firstLevelElementIndex;
                    foreach (System.Data.DataRow row in dataTableSecondLevel.Rows)
                    {
                        dataTable.Rows[dataTable.Rows.Count - 1][row["ColumnName"].ToString()] = row["Value"].ToString();
                        row["Value"] = "";
                    }
                    // The next sibling's start tag opens the level again below.
                    isSecondLevelOpen = false;
                }

                // Trim treats a blank name the same as an empty one, so only named nodes are
                // remembered.
                if (xr.Name.Trim() != "")
                {
                    prevElementName = xr.Name;
                }

                if (xr.NodeType == System.Xml.XmlNodeType.Element && xr.Name == firstLevelString)
                {
                    isFirstLevelOpen = true;
                    firstLevelElementIndex++;
                }

                // The flush above runs earlier in the same iteration, so a pending second-level
                // row already has the current FirstLevelIndex when the first-level values are
                // copied below and receives them as well.
                if (xr.NodeType == System.Xml.XmlNodeType.EndElement && xr.Name == firstLevelString)
                {
                    isFirstLevelOpen = false;

                    // Zaltaci tag for prvni zanoreni

                    foreach (System.Data.DataRow row in dataTable.Rows)
                    {
                        // Example: an Order with two Items adds two rows with index 1; at </Order>
                        // both get the Order's values, which are then cleared for the next Order.
                        // An Order without Items adds no row, so its values are lost.
                        if (Convert.ToInt32(row["FirstLevelIndex"]) == firstLevelElementIndex)
                        {
                            foreach (System.Data.DataRow rowDataTableFirstLevel in dataTableFirstLevel.Rows)
                            {
                                row[rowDataTableFirstLevel["ColumnName"].ToString()] = rowDataTableFirstLevel["Value"].ToString();
                            }
                        }
                    }

                    foreach (System.Data.DataRow rowDataTableFirstLevel in dataTableFirstLevel.Rows)
                    {
                        rowDataTableFirstLevel["Value"] = "";
                    }
                }

                // From here until the matching end tag, nodes are tried against the second-level
                // addresses, including this start tag itself.
                if (xr.NodeType == System.Xml.XmlNodeType.Element && xr.Name == secondLevelString)
                {
                    isSecondLevelOpen = true;
                    secondtLevelElementIndex++;
                }

                if (xr.NodeType == System.Xml.XmlNodeType.EndElement && xr.Name == secondLevelString)
                {
                    // Zaltaci bunka
                    dataTable.Rows.Add()["FirstLevelIndex"] = firstLevelElementIndex;
                    foreach (System.Data.DataRow row in dataTableSecondLevel.Rows)
                    {
                        dataTable.Rows[dataTable.Rows.Count - 1][row["ColumnName"].ToString()] = row["Value"].ToString();
                        row["Value"] = "";
                    }
                    isSecondLevelOpen = false;
                }

                // Lookups run after the state changes above, so the first-level start tag itself
                // is already inside its level and can match a one-part address such as '<Order>'
                // with an attribute.
                if (isFirstLevelOpen && !isSecondLevelOpen)
                {
                    foreach (System.Data.DataRow row in dataTableFirstLevel.Rows)
                    {
                        // FindXMLContent may advance the reader (Read, ReadElementContentAsString,
                        // ReadToDescendant). Later rows in this loop, and the main loop itself,
                        // then continue from the moved position, which can skip nodes.
                        string value = FindXMLContent(xr, row["ElementAdress"].ToString(), row["Attribute"].ToString());
                        // Only a non-empty result overwrites, so a value once found survives later
                        // non-matching nodes until it is written out and cleared.
                        if (value != "")
                        {
                            row["Value"] = value;
                        }
                    }
                }

                if (isFirstLevelOpen && isSecondLevelOpen)
                {
                    foreach (System.Data.DataRow row in dataTableSecondLevel.Rows)
                    {
                        string value = FindXMLContent(xr, row["ElementAdress"].ToString(), row["Attribute"].ToString());
                        if (value != "")
                        {
                            row["Value"] = value;
                        }
                    }
                }

            } // Hlavní cyklus zpracování

            stream.Close();

            xr.Close();

            // On failure the exception is raised after the full read and importResult.Result is
            // left unassigned.
            if (checkNameSpaceUriString != "" && nameSpaceUriMissing)
            {
                throw new Exception("Couldnt find NameSpaceUri: " + checkNameSpaceUriString);
            }

            importResult.Result = dataTable;
        }


        /// <summary>
        /// Matches an address against the reader's current node and returns the text or attribute
        /// value, or "" when it does not match. A one-part address must name the current element;
        /// in a longer one the first part must name the current element and each further part is
        /// reached with ReadToDescendant, the value being read at the last part.
        /// </summary>
        private static string FindXMLContent(XmlReader xr, string xMLInfo, string attributeName)
        {
            // Example: "<Item><Price>" is trimmed to "Item><Price" and split into ["Item",
            // "Price"].
            string[] xmlInfoArr = Regex.Split(xMLInfo.TrimStart('<').TrimEnd('>'), @"><");
            string resultStr = "";


            // Cyklus pro hledání v dvouúrovňové XML adrese
            bool inIt = false;
            int index = 0;
            foreach (string s in xmlInfoArr)
            {
                if (!inIt && xmlInfoArr.Count() > 1)
                {

                    if (xr.NodeType == System.Xml.XmlNodeType.Element && xr.Name == s)
                    {
                        inIt = true;
                    }
                    else
                    {
                        // A multi-part address whose first part is not the current element fails
                        // here without moving the reader.
                        return "";
                    }
                }
                else
                {
                    if (xmlInfoArr.Count() == 1 && xr.NodeType == System.Xml.XmlNodeType.Element && xr.Name == s)
                    {
                        if (attributeName != "")
                        {
                            // The indexer yields null for a missing attribute, which becomes "".
                            resultStr = xr[attributeName] ?? "";
                        }
                        else
                        {
                            // With attributes present, the element's text is taken from the next
                            // node after one Read. Without attributes, ReadElementContentAsString
                            // returns the decoded text and moves the reader past the element.
                            if (xr.HasAttributes)
                            {
                                if (xr.Read())
                                {
                                    resultStr = xr.Value.Trim();
                                }
                            }
                            else
                            {
                                resultStr = xr.ReadElementContentAsString();
                            }
                        }
                        return resultStr;
                    }

                    // Only a multi-part address reaches here with inIt set; a one-part address
                    // that did not match falls through and ends with "".
                    if (inIt)
                    {
                        // When no such descendant exists this returns false and leaves the reader
                        // on the end tag of the element that was current, not where it started.
                        if (!xr.ReadToDescendant(s))
                        {
                            return "";
                        }
                        else
                        {
                            // Middle parts only move the reader down; for ["Order", "Item",
                            // "Price"] index 1 moves to Item and index 2 moves to Price and reads
                            // its value.
                            if (xmlInfoArr.Count() - 1 == index)
                            {
                                if (attributeName != "")
                                {
                                    resultStr = xr[attributeName] ?? "";
                                }
                                else
                                {
                                    if (xr.HasAttributes)
                                    {
                                        if (xr.Read())
                                        {
                                            resultStr = xr.Value.Trim();
                                        }
                                    }
                                    else
                                    {
                                        resultStr = xr.ReadElementContentAsString();
                                    }
                                }
                            }
                        }
                    }
                }

                index++;
            }

            return resultStr;
        }
    }
}
