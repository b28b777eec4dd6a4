using System;

namespace Elravik.Import.Methods
{
    class ToLower
    {
        public static string Execute(string content)
        {
            string contResult = "";

            // Uses the current culture's casing rules.
            contResult = content.ToLower();

            return contResult;
        }
    }
}
