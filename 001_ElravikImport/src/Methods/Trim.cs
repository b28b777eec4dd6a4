/*
 * Returns the content with leading and trailing white space removed.
 */
using System;

namespace Elravik.Import.Methods
{
    class Trim
    {
        public static string Execute(string content)
        {

            return content.Trim();
        }

    }
}
