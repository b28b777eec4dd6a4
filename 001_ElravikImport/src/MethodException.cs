/*
 * Describes the method that failed, and the handlers fill it in before they rethrow. ErrorRow and
 * Content stay null for the passes that run once per method string rather than once per row.
 */
using Newtonsoft.Json;

namespace Elravik.Import
{
    public class MethodException
    {
        [JsonProperty("methodType")]
        public string MethodType { get; set; }

        [JsonProperty("method")]
        public string Method { get; set; }

        [JsonProperty("errorRow")]
        public int? ErrorRow { get; set; }

        [JsonProperty("column")]
        public string Column { get; set; }

        [JsonProperty("content")]
        public string Content { get; set; }

        [JsonProperty("exceptionMessage")]
        public string ExceptionMessage { get; set; }
    }
}
