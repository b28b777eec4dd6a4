/*
 * Splits one line of delimited text into fields, with an optional wrapper character that lets a
 * field contain the delimiter. Only the first character of the delimiter and of the wrapper is
 * used. Without a wrapper, the line is cut at every delimiter. With a wrapper, the code walks the
 * line with a flag for being inside a wrapped field, strips the wrappers from wrapped fields and
 * keeps any delimiters inside them. Fields are collected by growing the array one slot at a time.
 */
using System;

namespace Elravik.Import.Utility
{
    class CSVSplit
    {
        public static string[] Execute(string strInput, string strDelimiter, string strWrapper)
        {

            // The two-character text backslash-t is accepted as a name for the tab character.
            if (strDelimiter == @"\t") strDelimiter = "\t";
            // The padding space keeps the lookahead at i + 1 in range when the last real character
            // is checked, and it never becomes part of a field.
            if (strWrapper != "") strInput += " ";

            string[] strReturn = new string[] { };
            int i = 0;
            int j = 0;
            int pos1 = 0;

            try
            {

                if (strWrapper == "")
                {
                    // For example, "a,,b" gives "a", "" and "b", and an empty line gives one empty
                    // field.
                    for (i = 0; i < strInput.Length; i++)
                    {
                        if (strInput[i] == strDelimiter[0])
                        {
                            Array.Resize(ref strReturn, strReturn.Length + 1);
                            strReturn[j] = strInput.Substring(pos1, i - (pos1));
                            pos1 = i + 1;
                            j++;
                        }
                    }

                    Array.Resize(ref strReturn, strReturn.Length + 1);
                    strReturn[j] = strInput.Substring(pos1, i - (pos1));
                }

                // This flag is true while inside a wrapped field, where delimiters count as
                // content rather than split points.
                bool blnExpectingOne = false;

                if (strWrapper != "")
                {
                    // With wrapper " and delimiter ",", the line "a,b",c yields "a,b" and "c". The
                    // opening wrapper is skipped here, the inner comma is kept, and the closing
                    // wrapper before the next comma ends the first field.
                    if (strInput[i] == strWrapper[0])
                    {
                        i++;
                        pos1++;
                        blnExpectingOne = true;
                    }

                    while (i < strInput.Length)
                    {
                        if ((strInput[i] == strDelimiter[0]) && (!blnExpectingOne))
                        {

                            if (strInput[pos1] == strWrapper[0])
                            {
                                pos1++;
                            }

                            Array.Resize(ref strReturn, strReturn.Length + 1);
                            strReturn[j] = strInput.Substring(pos1, i - (pos1));

                            if (strInput[i + 1] == strWrapper[0])
                            {
                                i++;
                                pos1++;
                                blnExpectingOne = true;
                            }

                            pos1 = i + 1;
                            j++;
                        }
                        else if ((strInput[i] == strWrapper[0]) && (strInput[i + 1] == strDelimiter[0]))
                        {

                            // A wrapper directly before a delimiter closes the field, and the
                            // slice leaves out that closing wrapper.
                            Array.Resize(ref strReturn, strReturn.Length + 1);
                            strReturn[j] = strInput.Substring(pos1, i - (pos1));
                            i++;
                            i++;
                            if (i >= strInput.Length)
                            {

                                break;
                            }
                            if ((strInput[i] == strWrapper[0]) && (strInput[i + 1] == strWrapper[0]))
                            {
                                pos1 = i + 1;
                                blnExpectingOne = true;
                            }
                            else if (strInput[i] == strWrapper[0])
                            {
                                i++;
                                pos1 = i;
                                blnExpectingOne = true;
                            }
                            else
                            {
                                // The next field is not wrapped, so stepping back one lets the i++
                                // at the end of the loop land on its first character.
                                blnExpectingOne = false;
                                i--;
                                pos1 = i + 1;
                            }
                            j++;
                        }
                        i++;
                    }

                    // Stepping back two from the end puts i on the last real character before the
                    // padding space. That character decides whether the last field ends with a
                    // closing wrapper to leave out.
                    i--;
                    i--;

                    if (strInput[i] == strWrapper[0])
                    {
                        Array.Resize(ref strReturn, strReturn.Length + 1);
                        strReturn[j] = strInput.Substring(pos1, i - (pos1));
                    }
                    else
                    {
                        i++;
                        Array.Resize(ref strReturn, strReturn.Length + 1);
                        strReturn[j] = strInput.Substring(pos1, i - (pos1));
                    }

                }
            }
            catch
            {
                // Any error while splitting returns the whole line, without the padding space, as a
                // single field, so the caller still gets one value.
                strReturn = new string[] { strWrapper != "" ? strInput.Substring(0, strInput.Length - 1) : strInput };
                return strReturn;

            }

            return strReturn;
        }
    }
}
