/*
 * Returns the content lowercased using the current culture's casing rules.
 */
using System;

namespace Elravik.Import.Methods
{
    class ToLower
    {
        public static string Execute(string content)
        {
            return content.ToLower();
        }
    }
}
