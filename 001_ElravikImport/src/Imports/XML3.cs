/*
 * Reads an XML document forward-only and builds a DataTable with one row per second-level element,
 * each row also filled with the values of its first-level group. Import parses the namespace and
 * level directives and the XMLElement methods into a first-level and a second-level lookup table,
 * then on every node updates a list holding the element names from the root down to the current
 * element. Text nodes and elements with attributes are passed with that path to
 * CheckElementAddressAndGetValueXML3, which matches each configured address as a suffix of the
 * path and stores the value in the lookup table. A second-level row is written when the next
 * sibling starts or when its group ends, and a group ends at the next first-level start tag or at
 * the root's end tag.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Xml;

namespace Elravik.Import.Imports
{
    class XML3
    {
        /// <summary>
        /// Output columns are the ColumnsSettings names in order plus an int FirstLevelIndex that
        /// groups rows by first-level element for the back-fill of first-level values.
        /// </summary>
        public static void Import(ImportResult importResult)
        {
            System.Data.DataTable dataTable = new System.Data.DataTable();
            System.Data.DataTable dataTableFirstLevel = new System.Data.DataTable();
            // A lookup row holds an address matched as a suffix of the current path, an optional
            // attribute, the target output column and the last value captured.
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
            // The namespace directive is optional; if present it must be
            // #XMLCheckNameSpaceUri('uri'), otherwise the import throws.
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
                // Example: #XMLFirstLevelElement('<Order>') yields "Order"; both level directives
                // must match their pattern or the import throws.
                firstLevelString = Regex.Replace(importResult.ScriptInfo.XMLFirstLevelElement, @"^#XMLFirstLevelElement[(]\s*'(.+)'\s*[)]$", "$1").TrimStart('<').TrimEnd('>');
            }
            else
            {
                throw new Exception("Error #XMLFirstLevelElement()");
            }

            // Nacteni obsahu #XMLSecondLevelElement()
            string secondLevelString = "";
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
                        // The padding keeps Substring valid for short method strings; only those
                        // beginning XMLElement( are considered.
                        if (method.PadRight(11, ' ').Substring(0, 11) == "XMLElement(")
                        {
                            // Example: XMLElement('1', '<Header><Number>', '') gives level "1",
                            // address "<Header><Number>" and an empty attribute, so the element's
                            // text is captured. A string that does not match is returned whole by
                            // Regex.Replace and, being neither "1" nor "2", adds no row.
                            string elementLevel = Regex.Replace(method, @"^XMLElement[(]\s*'(.+)'\s*,\s*'(.+)'\s*,\s*'(.*)'\s*[)]$", "$1");
                            string xmlInfo = Regex.Replace(method, @"^XMLElement[(]\s*'(.+)'\s*,\s*'(.+)'\s*,\s*'(.*)'\s*[)]$", "$2");
                            string attributeName = Regex.Replace(method, @"^XMLElement[(]\s*'(.+)'\s*,\s*'(.+)'\s*,\s*'(.*)'\s*[)]$", "$3");

                            if (elementLevel == "1")
                            {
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


            // Starts at 0 and rises at every group boundary, including the first first-level start
            // tag, so rows of the first group carry 1.
            int firstLevelElementIndex = 0;
            // 0 means no second-level element yet in the current group; after any second-level
            // start tag it is 2, meaning one sibling's values are pending. The value 1 exists only
            // between the two blocks further down.
            int secondLevelElementIndex = 0;
            bool nameSpaceUriMissing = false;
            if (checkNameSpaceUriString != "")
            {
                nameSpaceUriMissing = true;
            }
            // One name per depth from the root to the current element; the depth of its last entry
            // is kept next to it, -1 before the root.
            List<string> completeElementAdress = new List<string>();
            int completeElementAdress_previous_depth = -1;

            // Hlavní cyklus zpracování
            while (xr.Read())
            {
                // Vytvoreni kompletni informace o XML elementech od jineho koren elementu
                if (xr.NodeType == System.Xml.XmlNodeType.Element && xr.Depth > completeElementAdress_previous_depth)
                {
                    completeElementAdress.Add(xr.Name);
                    completeElementAdress_previous_depth = xr.Depth;
                }
                else if ((xr.NodeType == System.Xml.XmlNodeType.Element || xr.NodeType == System.Xml.XmlNodeType.EndElement) && xr.Depth < completeElementAdress_previous_depth)
                {
                    completeElementAdress.RemoveAt(completeElementAdress.Count - 1);
                    completeElementAdress_previous_depth = xr.Depth;
                }


                if (xr.NodeType == System.Xml.XmlNodeType.Element && xr.Depth == completeElementAdress_previous_depth)
                {
                    completeElementAdress[completeElementAdress.Count - 1] = xr.Name;
                    completeElementAdress_previous_depth = xr.Depth;
                }

                if (xr.NamespaceURI == checkNameSpaceUriString)
                {
                    nameSpaceUriMissing = false;
                }

                // This boundary runs before the capture steps below, so attributes of the
                // first-level element that opens a group go to the new group after the previous
                // group has been written and cleared.
                if ((xr.NodeType == System.Xml.XmlNodeType.Element && xr.Name == firstLevelString) || (xr.NodeType == System.Xml.XmlNodeType.EndElement && xr.Depth == 0))
                {
                    if (secondLevelElementIndex > 0)
                    {
                        // Zaltaci tag for prvni zanoreni
                        dataTable.Rows.Add()["FirstLevelIndex"] = firstLevelElementIndex;
                        // Example: an Order with Items A and B: at <B> the row for A is added with
                        // index 1; at the next <Order> or the root end the row for B is added,
                        // then both rows with index 1 receive the Order's values.
                        foreach (System.Data.DataRow row in dataTableSecondLevel.Rows)
                        {
                            dataTable.Rows[dataTable.Rows.Count - 1][row["ColumnName"].ToString()] = row["Value"].ToString();
                            row["Value"] = "";
                        }
                        foreach (System.Data.DataRow row in dataTable.Rows)
                        {
                            if (Convert.ToInt32(row["FirstLevelIndex"]) == firstLevelElementIndex)
                            {
                                foreach (System.Data.DataRow rowDataTableFirstLevel in dataTableFirstLevel.Rows)
                                {
                                    row[rowDataTableFirstLevel["ColumnName"].ToString()] = rowDataTableFirstLevel["Value"].ToString();
                                }
                            }
                        }
                    }
                    // A group without second-level elements gives no row, but its values are
                    // cleared too, so they cannot carry into the next group.
                    foreach (System.Data.DataRow rowDataTableFirstLevel in dataTableFirstLevel.Rows)
                    {
                        rowDataTableFirstLevel["Value"] = "";
                    }
                    // Resetovani pomocné proměnné pri pristím useku zpracování
                    if (secondLevelElementIndex == 2)
                    {
                        secondLevelElementIndex = 0;
                    }
                    firstLevelElementIndex++;
                }

                if (xr.NodeType == System.Xml.XmlNodeType.Element && xr.Name == secondLevelString)
                {
                    // The first sibling of a group only moves the counter off 0, so no row is
                    // written before it has any values; the block below then sets 2 in every case.
                    if (secondLevelElementIndex == 0)
                    {
                        secondLevelElementIndex = 1;
                    }
                    else if (secondLevelElementIndex == 1)
                    {
                        secondLevelElementIndex = 2;
                    }
                }

                if (xr.NodeType == System.Xml.XmlNodeType.Element && xr.Name == secondLevelString)
                {
                    // On a later sibling the counter is already 2, so the values gathered since
                    // the previous sibling become a row before this sibling's own are collected.
                    // Text read after a sibling's end tag and before the next start tag therefore
                    // lands in the earlier sibling's row.
                    if (secondLevelElementIndex == 2)
                    {
                        // Zaltaci bunka
                        dataTable.Rows.Add()["FirstLevelIndex"] = firstLevelElementIndex;
                        foreach (System.Data.DataRow row in dataTableSecondLevel.Rows)
                        {
                            dataTable.Rows[dataTable.Rows.Count - 1][row["ColumnName"].ToString()] = row["Value"].ToString();
                            row["Value"] = "";
                        }
                    }
                    secondLevelElementIndex = 2;
                }

                // The counter routes text: before the group's first second-level element it goes
                // to the first-level lookups, afterwards to the second-level ones, so first-level
                // data placed after the second-level elements is matched only against second-level
                // addresses. Only Text nodes are passed, not CDATA or whitespace nodes.
                if (xr.NodeType == System.Xml.XmlNodeType.Text)
                {
                    if (secondLevelElementIndex == 0)
                    {
                        CheckElementAddressAndGetValueXML3(completeElementAdress, dataTableFirstLevel, xr, false);
                    }
                    if (secondLevelElementIndex > 0)
                    {
                        CheckElementAddressAndGetValueXML3(completeElementAdress, dataTableSecondLevel, xr, false);
                    }
                }

                // On a start tag the path already ends with this element, so an attribute address
                // names the element that carries the attribute.
                if (xr.NodeType == System.Xml.XmlNodeType.Element && xr.HasAttributes)
                {
                    if (secondLevelElementIndex == 0)
                    {
                        CheckElementAddressAndGetValueXML3(completeElementAdress, dataTableFirstLevel, xr, true);
                    }
                    if (secondLevelElementIndex > 0)
                    {
                        CheckElementAddressAndGetValueXML3(completeElementAdress, dataTableSecondLevel, xr, true);
                    }
                }


            } // Hlavní cyklus zpracování

            stream.Close();
            xr.Close();


            // The check happens after the full read; on failure no result is assigned.
            if (checkNameSpaceUriString != "" && nameSpaceUriMissing)
            {
                throw new Exception("Couldnt find NameSpaceUri: " + checkNameSpaceUriString);
            }

            importResult.Result = dataTable;
        }


        // Projde vsechny zaznamy v dataTable,
        // kazdy komplet element adress rozsekne a zkoumá, pokud se neshoduje s techto znaky, preskakuje pri kazdem nesouladu
        // na dalsi zaznam v dataTable
        // Pokud se kompletni element adress shoduje, uloz hodnotu daneho elementu nebo atributu do dataTable
        private static bool CheckElementAddressAndGetValueXML3(List<string> completeElementAdress, System.Data.DataTable dt, XmlReader xr, bool isAttribute)
        {
            // Every row whose address matches is updated, so rows sharing an address all receive
            // the value and a later match overwrites an earlier one. The method returns false on
            // every call; its effect is the change to dt.
            foreach (System.Data.DataRow row in dt.Rows)
            {
                string elementAdress = row["ElementAdress"].ToString();
                // Example: "<Item><Price>" is split into ["Item", "Price"].
                string[] elementAdressArr = Regex.Split(elementAdress.TrimStart('<').TrimEnd('>'), @"><");
                bool equals = false;


                // Cyklus pro hledání v dvouúrovňové XML adrese
                int index1 = elementAdressArr.Count() - 1;
                int index2 = completeElementAdress.Count() - 1;
                while (index1 >= 0)
                {
                    if (index2 < 0)
                    {
                        equals = false;
                        break;
                    }

                    if (elementAdressArr[index1] == completeElementAdress[index2])
                    {
                        equals = true;
                    }
                    else
                    {
                        equals = false;
                        break;
                    }
                    index1--;
                    index2--;
                }

                if (equals)
                {
                    string attributeName = row["Attribute"].ToString().Trim();

                    // Attribute calls fill only rows that name an attribute and text calls only
                    // rows that do not, so one element can feed both kinds; text is stored as
                    // read, without trimming.
                    if (isAttribute && attributeName != "")
                    {
                        row["Value"] = xr[attributeName];
                    }
                    else if (!isAttribute && attributeName == "")
                    {
                        row["Value"] = xr.Value;
                    }
                }
            }
            return false;
        }
    }
}
