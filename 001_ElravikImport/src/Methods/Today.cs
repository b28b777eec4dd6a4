/*
 * Returns the local current date in the current culture's short date format.
 */
using System;

namespace Elravik.Import.Methods
{
    class Today
    {
        public static string Execute()
        {
            return DateTime.Today.ToShortDateString();
        }
    }
}
