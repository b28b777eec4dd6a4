/*
 * JSON shape for a failure: a short stage label plus the exception message, filled by
 * Import.Execute.
 */
using Newtonsoft.Json;

namespace Elravik.Import
{
    public class GeneralException
    {
        [JsonProperty("exceptionInfo")]
        public string Info { get; set; }


        [JsonProperty("exceptionMessage")]
        public string ExceptionMessage { get; set; }
    }
}
