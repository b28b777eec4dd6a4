using System;

namespace Elravik.Import.Methods
{
    class ToUpper
    {

        public static string Execute(string content)
        {
            string contResult = "";

            // Uses the current culture's casing rules.
            contResult = content.ToUpper();

            return contResult;
        }

    }
}
