/*
 * One method string and the column it ran on, as listed in methodsDiagnostics.
 */
using Newtonsoft.Json;

namespace Elravik.Import
{
    public class MethodsDiagnostics
    {
        [JsonProperty("columnName")]
        public string ColumnName { get; set; }

        [JsonProperty("method")]
        public string Method { get; set; }
    }
}
