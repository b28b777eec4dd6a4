/*
 * Holds the state of one import run and the part of it that is reported as JSON. Source content,
 * script settings, the working DataTable and the cancel flag are marked JsonIgnore. Only status,
 * exception details, counts, per-method diagnostics and API info are serialized, in the order
 * their Order values give: statusValue, exceptionType, generalException, methodException,
 * importedRowsCount, processed, methodsDiagnostics, apiInfo. The method handlers share one
 * instance: they read Result and ScriptInfo and write Processed, MethodsDiagnostics and
 * MethodException.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using System;
using System.Collections.Generic;
using System.Data;

namespace Elravik.Import
{
    public class ImportResult
    {
        [JsonIgnore]
        public ScriptInfo ScriptInfo { get; set; }
        [JsonIgnore]
        public byte[] FileContentByteArray { get; set; }
        [JsonIgnore]
        public string FileContentText { get; set; }
        [JsonIgnore]
        public string FileName { get; set; }
        [JsonIgnore]
        public DataTable Result { get; set; }

        [JsonProperty("statusValue", Order = -2)]
        [JsonConverter(typeof(StringEnumConverter))]
        public Status StatusValue { get; set; }
        [JsonProperty("methodException", Order = 1)]
        public MethodException MethodException { get; set; } = null;
        [JsonProperty("generalException", Order = 0)]
        public GeneralException GeneralException { get; set; } = null;

        /// <summary>
        /// Inside this class the name Exception means the nested enum, not System.Exception, and
        /// StringEnumConverter writes it by name, such as "Method".
        /// </summary>
        [JsonProperty("exceptionType", Order = -1)]
        [JsonConverter(typeof(StringEnumConverter))]
        public Exception ExceptionType { get; set; }

        [JsonProperty("processed", Order = 3)]
        public int Processed { get; set; }

        [JsonProperty("importedRowsCount", Order = 2)]
        public int ImportedRowsCount { get; set; }
        [JsonIgnore]
        public bool CancelImportProcess { get; set; } = false;
        [JsonProperty("methodsDiagnostics", Order = 4)]
        public List<MethodsDiagnostics> MethodsDiagnostics { get; set; } = new List<MethodsDiagnostics>();
        [JsonProperty("apiInfo", Order = 5)]
        public APIInfo APIProcessingInfo { get; set; } = new APIInfo();

        public enum Exception
        {
            None,
            General,
            Method
        }
        public enum Status
        {
            Inactive,
            Active,
            Done,
            Error
        }
    }
}
