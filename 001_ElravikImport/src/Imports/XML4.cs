/*
 * Streams an XML text through XmlReader into a flat DataTable with a row for each occurrence of up
 * to four configured nested level elements. ReadXMLSettings takes the level element names from
 * directive strings, and GetImportElementToCatch builds per-level lists of path, attribute and
 * column targets. The read loop fills each target's Value while GetElementAdress tracks the
 * current element path. When a level element closes, AddRowData writes that level's captures as a
 * row tagged with its level and start order. The rows are then sorted by that order and passed to
 * XML4Merge.MergeLevels before landing in importResult.Result.
 */
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.IO;
using System.Xml;
using System.Text.RegularExpressions;

namespace Elravik.Import.Imports
{
    class XML4
    {
        /// <summary>
        /// Holds the level element names with their angle brackets stripped. ReadXMLSettings always
        /// sets First and Second. CheckNameSpaceUri, Third and Fourth stay null when not
        /// configured, and a null name never equals an XmlReader element name, so that level is
        /// simply never entered.
        /// </summary>
        public class SettingsXML
        {
            public string CheckNameSpaceUri { get; set; }
            public string FirstLevelElement { get; set; }
            public string SecondLevelElement { get; set; }
            public string ThirdLevelElement { get; set; }
            public string FourthLevelElement { get; set; }
        }
        /// <summary>
        /// One capture target. ElementAdress is a path suffix such as &lt;Line&gt;&lt;Amount&gt;,
        /// Attribute is an attribute name or empty to take the element's text, and ColumnName is
        /// the output column. Value accumulates matches, joined with '|', until AddRowData copies
        /// it out and resets it to null.
        /// </summary>
        public class LevelCatch
        {
            public string ElementAdress { get; set; }
            public string Attribute { get; set; }
            public string ColumnName { get; set; }
            public string Value { get; set; }      //Value if exists          
        }
        /// <summary>
        /// Parses each directive of the form #XMLFirstLevelElement('&lt;Invoice&gt;') by matching
        /// the whole string and keeping the quoted part, then trims leading '&lt;' and trailing
        /// '&gt;' so '&lt;Invoice&gt;' becomes Invoice. The first and second level directives are
        /// required and throw when malformed. The third and fourth are optional and are silently
        /// left null when they do not match.
        /// </summary>
        private static SettingsXML ReadXMLSettings(ImportResult importResult)
        {
            SettingsXML settings = new SettingsXML();
            // The namespace directive is optional: an empty string skips it, but any other text
            // that does not fit the pattern is rejected.
            if (importResult.ScriptInfo.XMLCheckNameSpaceUri != "")
            {
                if (Regex.Match(importResult.ScriptInfo.XMLCheckNameSpaceUri, "^#XMLCheckNameSpaceUri[(]\\s*'.+'\\s*[)]$").Success)
                {
                    settings.CheckNameSpaceUri = (Regex.Replace(importResult.ScriptInfo.XMLCheckNameSpaceUri, "^#XMLCheckNameSpaceUri[(]\\s*'(.+)'\\s*[)]$", "$1"));
                }
                else
                {
                    throw new System.Exception("Error #XMLCheckNameSpaceUri()");
                }
            }

            if (Regex.Match(importResult.ScriptInfo.XMLFirstLevelElement, "^#XMLFirstLevelElement[(]\\s*'.+'\\s*[)]$").Success)
            {
                settings.FirstLevelElement = (Regex.Replace(importResult.ScriptInfo.XMLFirstLevelElement, "^#XMLFirstLevelElement[(]\\s*'(.+)'\\s*[)]$", "$1")).TrimStart('<').TrimEnd('>');
            }
            else
            {
                throw new System.Exception("Error #XMLFirstLevelElement() is missing");
            }

            if (Regex.Match(importResult.ScriptInfo.XMLSecondLevelElement, "^#XMLSecondLevelElement[(]\\s*'.+'\\s*[)]$").Success)
            {
                settings.SecondLevelElement = (Regex.Replace(importResult.ScriptInfo.XMLSecondLevelElement, "^#XMLSecondLevelElement[(]\\s*'(.+)'\\s*[)]$", "$1")).TrimStart('<').TrimEnd('>');
            }
            else
            {
                throw new System.Exception("Error #XMLSecondLevelElement() is missing");
            }

            if (Regex.Match(importResult.ScriptInfo.XMLThirdLevelElement, "^#XMLThirdLevelElement[(]\\s*'.+'\\s*[)]$").Success)
            {
                settings.ThirdLevelElement = (Regex.Replace(importResult.ScriptInfo.XMLThirdLevelElement, "^#XMLThirdLevelElement[(]\\s*'(.+)'\\s*[)]$", "$1")).TrimStart('<').TrimEnd('>');
            }

            if (Regex.Match(importResult.ScriptInfo.XMLFourthLevelElement, "^#XMLFourthLevelElement[(]\\s*'.+'\\s*[)]$").Success)
            {
                settings.FourthLevelElement = (Regex.Replace(importResult.ScriptInfo.XMLFourthLevelElement, "^#XMLFourthLevelElement[(]\\s*'(.+)'\\s*[)]$", "$1")).TrimStart('<').TrimEnd('>');
            }
            return settings;
        }
        /// <summary>
        /// Call order matters. The settings and catch lists must exist before the read loop. The
        /// Order column must be sorted on and removed before MergeLevels, which walks rows by
        /// position and copies every column except Level and Amount.
        /// </summary>
        public static void Import(ImportResult importResult)
        {
            SettingsXML settingsXML = ReadXMLSettings(importResult);

            System.Data.DataTable importData = new System.Data.DataTable();
            List<LevelCatch> firstLevelsCatch = new List<LevelCatch>();
            List<LevelCatch> secondLevelsCatch = new List<LevelCatch>();
            List<LevelCatch> thirdLevelsCatch = new List<LevelCatch>();
            List<LevelCatch> fourthLevelsCatch = new List<LevelCatch>();
            GetImportElementToCatch(importResult, firstLevelsCatch, secondLevelsCatch, thirdLevelsCatch, fourthLevelsCatch);

            // Level records which configured element produced a row, and Order records where that
            // element started in the document. Every configured column is string-typed, so
            // captured values and the later '|'-joined merges stay text.
            importData.Columns.Add("Level", typeof(int));
            importData.Columns.Add("Order", typeof(int));
            foreach (var colSetting in importResult.ScriptInfo.ColumnsSettings)
                importData.Columns.Add(colSetting.ColumnName, typeof(string));

            // Stays true until some node carries the configured namespace URI; if it is still true
            // after reading and merging, the import throws.
            bool isChkNameSpaceUri = false;
            if (settingsXML.CheckNameSpaceUri != null)
                isChkNameSpaceUri = true;


            //Antag sekvensiellt att levels läses inifrån och ut, men att dccument läses uppifrån och ner.
            //Valt att göra dokumentsjoin sist.
            bool isStartOfFirstLevel = false;
            bool isStartOfSecondLevel = false;
            bool isStartOfThirdLevel = false;
            bool isStartOfFourthLevel = false;
            // One counter shared by all levels and bumped at each level element start. A parent
            // therefore gets a smaller Order than its children, even though a child's row is
            // written first, when the child closes.
            int runningCountOfElementToAddOrder = 0;
            int orderOfFirstLevelElementStart = -1;
            int orderOfSecondLevelElementStart = -1;
            int orderOfThirdLevelElementStart = -1;
            int orderOfFourthLevelElementStart = -1;
            // Holds the most recently started level and is never reset, so its only effect is to
            // hold back capturing until the first level element has been seen.
            int level = 0;
            List<string> completeElementAdress = new List<string>();
            // Depth paired with completeElementAdress; GetElementAdress takes and returns it on
            // every node so the path can grow, shrink or swap its last name.
            int elementDepth = -1;
            int depthOfFirstLevelElementStart = 999;
            int depthOfSecondLevelElementStart = 999;
            int depthOfThirdLevelElementStart = 999;
            int depthOfFourthLevelElementStart = 999;


            // The file text is turned into a stream in the script's encoding. XmlReader reads
            // forward only, so every capture must happen while its node is under the reader.
            using (Stream stream = Elravik.Import.Utility.IO.ConvertTextToStream(importResult.FileContentText, System.Text.Encoding.GetEncoding(importResult.ScriptInfo.Encoding)))
            using (XmlReader xr = XmlReader.Create(stream))
            {
                while (xr.Read())
                {
                    if (isChkNameSpaceUri && settingsXML.CheckNameSpaceUri == xr.NamespaceURI)
                        isChkNameSpaceUri = false;

                    // Updated before the level checks, so the text and attribute matches below
                    // compare against the path of the node now under the reader.
                    elementDepth = GetElementAdress(xr, completeElementAdress, elementDepth);
                    // A level closes on the first node at or above its start depth: its end tag,
                    // or, for an empty element such as <Line/>, the next sibling or parent node.
                    // Closing runs before the start checks, so a same-named sibling first writes
                    // the previous occurrence's row and only then begins collecting again. Checks
                    // run outermost first, so one node closing several levels adds their rows in
                    // level order, which the later sort by Order replaces with document order.
                    if (isStartOfFirstLevel && xr.Depth <= depthOfFirstLevelElementStart)
                    {
                        AddRowData(importData, firstLevelsCatch, 1, orderOfFirstLevelElementStart);
                        isStartOfFirstLevel = false;
                    }

                    if (isStartOfSecondLevel && xr.Depth <= depthOfSecondLevelElementStart)
                    {
                        AddRowData(importData, secondLevelsCatch, 2, orderOfSecondLevelElementStart);
                        isStartOfSecondLevel = false;
                    }

                    if (isStartOfThirdLevel && xr.Depth <= depthOfThirdLevelElementStart)
                    {
                        AddRowData(importData, thirdLevelsCatch, 3, orderOfThirdLevelElementStart);
                        isStartOfThirdLevel = false;
                    }

                    if (isStartOfFourthLevel && xr.Depth <= depthOfFourthLevelElementStart)
                    {
                        AddRowData(importData, fourthLevelsCatch, 4, orderOfFourthLevelElementStart);
                        isStartOfFourthLevel = false;
                    }

                    // A level element starts, and its order and depth are recorded. If several
                    // settings name the same element, that element starts several levels at once.
                    if (xr.NodeType == XmlNodeType.Element && xr.Name == settingsXML.FirstLevelElement)
                    {
                        level = 1;
                        isStartOfFirstLevel = true;
                        orderOfFirstLevelElementStart = runningCountOfElementToAddOrder++;
                        depthOfFirstLevelElementStart = xr.Depth;
                    }

                    if (xr.NodeType == XmlNodeType.Element && xr.Name == settingsXML.SecondLevelElement)
                    {
                        level = 2;
                        isStartOfSecondLevel = true;
                        orderOfSecondLevelElementStart = runningCountOfElementToAddOrder++;
                        depthOfSecondLevelElementStart = xr.Depth;
                    }

                    if (xr.NodeType == XmlNodeType.Element && xr.Name == settingsXML.ThirdLevelElement)
                    {
                        level = 3;
                        isStartOfThirdLevel = true;
                        orderOfThirdLevelElementStart = runningCountOfElementToAddOrder++;
                        depthOfThirdLevelElementStart = xr.Depth;
                    }

                    if (xr.NodeType == XmlNodeType.Element && xr.Name == settingsXML.FourthLevelElement)
                    {
                        level = 4;
                        isStartOfFourthLevel = true;                        
                        orderOfFourthLevelElementStart = runningCountOfElementToAddOrder++;
                        depthOfFourthLevelElementStart = xr.Depth;                        
                    }

                    // Text is offered to every level's list, so a path listed under several levels
                    // is captured into each. Only XmlNodeType.Text nodes count here; CDATA and
                    // whitespace node types are not captured.
                    if (xr.NodeType == XmlNodeType.Text && level > 0)
                    {
                        CheckElementAddressAndGetValueXML(completeElementAdress, firstLevelsCatch, xr, false);
                        CheckElementAddressAndGetValueXML(completeElementAdress, secondLevelsCatch, xr, false);
                        CheckElementAddressAndGetValueXML(completeElementAdress, thirdLevelsCatch, xr, false);
                        CheckElementAddressAndGetValueXML(completeElementAdress, fourthLevelsCatch, xr, false);
                    }

                    // Attribute captures are read with xr[name] while the reader still sits on the
                    // element node.
                    if (xr.NodeType == XmlNodeType.Element && xr.HasAttributes && level > 0)
                    {
                        CheckElementAddressAndGetValueXML(completeElementAdress, firstLevelsCatch, xr, true);
                        CheckElementAddressAndGetValueXML(completeElementAdress, secondLevelsCatch, xr, true);
                        CheckElementAddressAndGetValueXML(completeElementAdress, thirdLevelsCatch, xr, true);
                        CheckElementAddressAndGetValueXML(completeElementAdress, fourthLevelsCatch, xr, true);
                    }
                }
            }


            // Rows were added as elements closed, children before parents. Sorting by start order
            // puts each parent before its children, the layout XML4Merge expects, and Order is
            // then dropped.
            importData.DefaultView.Sort = "Order";
            importData = importData.DefaultView.ToTable();
            importData.Columns.Remove("Order");

            XML4Merge.MergeLevels(importData);

            // The namespace check is made only after merging, and throwing here leaves
            // importResult.Result unassigned.
            if (isChkNameSpaceUri)
                throw new System.Exception("Could not find Name Space Uri: " + settingsXML.CheckNameSpaceUri);

            importResult.Result = importData;
        }
        /// <summary>
        /// Adds the current node's text or named attribute to every catch whose ElementAdress is a
        /// suffix of the current path. For path [Doc, Inv, Line, Amount],
        /// &lt;Line&gt;&lt;Amount&gt; matches by comparing Amount and then Line from the end.
        /// &lt;Inv&gt;&lt;Amount&gt; fails at the second step. A spec longer than the path fails
        /// once y drops below zero.
        /// </summary>
        private static bool CheckElementAddressAndGetValueXML(List<string> completeElementAdress, List<LevelCatch> levelsCatch, XmlReader xr, bool isAttribute)
        {
            foreach (var levelCatch in levelsCatch)
            {
                string[] specifiedElementAdressArray = levelCatch.ElementAdress.TrimStart('<').TrimEnd('>').Split(new string[] { "><" }, System.StringSplitOptions.None);

                bool isMatch = false;
                int x = specifiedElementAdressArray.Count() - 1;
                int y = completeElementAdress.Count() - 1;
                while (x >= 0)
                {
                    if (y < 0) { isMatch = false; break; }
                    if (specifiedElementAdressArray[x] == completeElementAdress[y])
                    {
                        isMatch = true;
                    }
                    else
                    {
                        isMatch = false;
                        break;
                    }

                    x--;
                    y--;
                }
                if (isMatch)
                {
                    string attribute = levelCatch.Attribute;
                    // Attribute catches react only to element nodes, and text catches only to text
                    // nodes. The first match is stored as is, even when blank, or null for an
                    // absent attribute. Later matches are appended with '|' only when non-blank,
                    // so texts A then B become A|B.
                    if (isAttribute && attribute != "")
                    {
                        if (levelCatch.Value == null)
                        {
                            levelCatch.Value = xr[attribute];
                        }
                        else if ((xr[attribute] ?? "").Trim() != "")
                        {
                            levelCatch.Value = levelCatch.Value + "|" + xr[attribute];
                        }
                    }
                    else if (!isAttribute && attribute == "")
                    {
                        if (levelCatch.Value == null)
                        {
                            levelCatch.Value = xr.Value;
                        }
                        else if (xr.Value.Trim() != "")
                        {
                            levelCatch.Value = levelCatch.Value + "|" + xr.Value;
                        }
                    }
                }
            }
            return false;
        }
        /// <summary>
        /// Keeps completeElementAdress as the names from the root down to the current element. A
        /// deeper element pushes its name, an element or end tag one level up pops one name, and an
        /// element at the same depth replaces the last name. For
        /// &lt;A&gt;&lt;B/&gt;&lt;C/&gt;&lt;/A&gt; the path goes [A], [A,B], [A,C], then [A] at
        /// &lt;/A&gt;. One pop is enough because element and end-tag nodes never rise more than one
        /// depth at a time.
        /// </summary>
        private static int GetElementAdress(XmlReader xr, List<string> completeElementAdress, int elementDepth)
        {
            if (xr.NodeType == XmlNodeType.Element && xr.Depth > elementDepth)
            {
                completeElementAdress.Add(xr.Name);
                elementDepth = xr.Depth;
            }
            else if (xr.NodeType == XmlNodeType.Element || xr.NodeType == XmlNodeType.EndElement)
            {
                if (xr.Depth < elementDepth)
                {
                    completeElementAdress.RemoveAt(completeElementAdress.Count - 1);
                    elementDepth = xr.Depth;
                }
            }

            // Also runs right after a push, where it rewrites the name just added; for a
            // same-depth sibling it is the step that swaps the last name.
            if (xr.NodeType == XmlNodeType.Element && xr.Depth == elementDepth)
            {
                completeElementAdress[completeElementAdress.Count - 1] = xr.Name;
                elementDepth = xr.Depth;
            }
            return elementDepth;
        }
        /// <summary>
        /// Parses like GetImportElementToCatch, but reads a DataTable whose column 1 holds the
        /// output column name and whose columns from index 2 hold method strings. Each cell is
        /// padded with 40 spaces so Substring(0, 11) cannot run past a short value. Errors are
        /// rethrown with their message prefixed.
        /// </summary>
        public static void GetImportElementToCatch_old(System.Data.DataTable columnsSettings, List<LevelCatch> firstLevelsCatch, List<LevelCatch> secondLevelsCatch, List<LevelCatch> thirdLevelsCatch, List<LevelCatch> forthLevelsCatch)
        {
            for (int i = 0; i < columnsSettings.Rows.Count; i++)
            {
                for (int j = 2; j < columnsSettings.Columns.Count; j++)
                {
                    string row = columnsSettings.Rows[i][j].ToString() + "                                        ";
                    if (row.Trim() != "")
                    {
                        try
                        {
                            if (row.Substring(0, 11) == "XMLElement(")
                            {
                                string level = Regex.Replace(row.Trim(), "^XMLElement[(]\\s*'(.+)'\\s*,\\s*'(.+)'\\s*,\\s*'(.*)'\\s*[)]$", "$1").Trim();
                                string elementAdress = Regex.Replace(row.Trim(), "^XMLElement[(]\\s*'(.+)'\\s*,\\s*'(.+)'\\s*,\\s*'(.*)'\\s*[)]$", "$2").Trim();
                                string attribute = Regex.Replace(row.Trim(), "^XMLElement[(]\\s*'(.+)'\\s*,\\s*'(.+)'\\s*,\\s*'(.*)'\\s*[)]$", "$3").Trim();
                                if (level == "1")
                                {
                                    string columnName = columnsSettings.Rows[i][1].ToString();
                                    firstLevelsCatch.Add(new LevelCatch { ElementAdress = elementAdress, Attribute = attribute, ColumnName = columnName });
                                }
                                else if (level == "2")
                                {
                                    string columnName = columnsSettings.Rows[i][1].ToString();
                                    secondLevelsCatch.Add(new LevelCatch { ElementAdress = elementAdress, Attribute = attribute, ColumnName = columnName });
                                }
                                else if (level == "3")
                                {
                                    string columnName = columnsSettings.Rows[i][1].ToString();
                                    thirdLevelsCatch.Add(new LevelCatch { ElementAdress = elementAdress, Attribute = attribute, ColumnName = columnName });
                                }
                                else if (level == "4")
                                {
                                    string columnName = columnsSettings.Rows[i][1].ToString();
                                    forthLevelsCatch.Add(new LevelCatch { ElementAdress = elementAdress, Attribute = attribute, ColumnName = columnName });
                                }
                            }
                        }
                        catch (System.Exception e)
                        {
                            throw new System.Exception("ImportXML5: " + e.Message);
                        }
                    }
                }

            }
        }
        /// <summary>
        /// Builds the four catch lists from every column's methods of the form
        /// XMLElement('level','&lt;path&gt;','attribute'), where the attribute may be empty.
        /// XMLElement('2','&lt;Line&gt;&lt;Amount&gt;','') makes a level-2 catch for Amount text
        /// under Line. A string that starts with XMLElement( but fails the pattern comes back
        /// unchanged from Regex.Replace. Its level is then not 1 to 4, so it is ignored, as are all
        /// other levels.
        /// </summary>
        private static void GetImportElementToCatch(ImportResult importResult, List<LevelCatch> firstLevelsCatch, List<LevelCatch> secondLevelsCatch, List<LevelCatch> thirdLevelsCatch, List<LevelCatch> fourthLevelsCatch)
        {
            foreach (var colsSetting in importResult.ScriptInfo.ColumnsSettings)
            {
                foreach (var method in colsSetting.Methods)
                {
                    try
                    {
                        // PadRight keeps Substring from throwing on method strings shorter than 11
                        // characters.
                        if (method.PadRight(11, ' ').Substring(0, 11) == "XMLElement(")
                        {
                            string level = Regex.Replace(method, "^XMLElement[(]\\s*'(.+)'\\s*,\\s*'(.+)'\\s*,\\s*'(.*)'\\s*[)]$", "$1").Trim();
                            string elementAdress = Regex.Replace(method, "^XMLElement[(]\\s*'(.+)'\\s*,\\s*'(.+)'\\s*,\\s*'(.*)'\\s*[)]$", "$2").Trim();
                            string attribute = Regex.Replace(method, "^XMLElement[(]\\s*'(.+)'\\s*,\\s*'(.+)'\\s*,\\s*'(.*)'\\s*[)]$", "$3").Trim();
                            if (level == "1")
                            {
                                firstLevelsCatch.Add(new LevelCatch { ElementAdress = elementAdress, Attribute = attribute, ColumnName = colsSetting.ColumnName });
                            }
                            else if (level == "2")
                            {
                                secondLevelsCatch.Add(new LevelCatch { ElementAdress = elementAdress, Attribute = attribute, ColumnName = colsSetting.ColumnName });
                            }
                            else if (level == "3")
                            {
                                thirdLevelsCatch.Add(new LevelCatch { ElementAdress = elementAdress, Attribute = attribute, ColumnName = colsSetting.ColumnName });
                            }
                            else if (level == "4")
                            {
                                fourthLevelsCatch.Add(new LevelCatch { ElementAdress = elementAdress, Attribute = attribute, ColumnName = colsSetting.ColumnName });
                            }
                        }
                    }
                    catch (System.Exception e)
                    {
                        // Only the message is carried into the new exception; the caught exception
                        // is not attached as its inner exception.
                        throw new System.Exception("Import XML4: " + e.Message);
                    }
                }

            }
        }
        /// <summary>
        /// Writes one row for a closing level element from that level's catch list. Every catch's
        /// Value is reset to null, used or not, so the next occurrence starts empty. The row is
        /// added only when some catch held a value, so an occurrence with nothing captured leaves
        /// no row. If two catches name the same column, the later non-null value wins.
        /// </summary>
        public static void AddRowData(System.Data.DataTable dt, List<LevelCatch> levelsCatch, int level, int order)
        {
            bool valueFound = false;

            DataRow dr = dt.NewRow();
            dr["Level"] = level;
            dr["Order"] = order;
            foreach (var levelCatch in levelsCatch)
            {                
                if (levelCatch.Value != null)
                {
                    dr[levelCatch.ColumnName] = levelCatch.Value;
                    valueFound = true;
                }
                levelCatch.Value = null;
            }

            if (valueFound)
                dt.Rows.Add(dr);
        }
    }
}
