using System;

namespace Elravik.Import.API
{
    /// <summary>
    /// Base addresses of the outside web services, each read from an environment variable whose
    /// default is the service's own address.
    /// </summary>
    public static class ApiHosts
    {
        public static string LundaTech => Environment.GetEnvironmentVariable("ELRAVIK_LUNDATECH_URL") ?? "https://elravik-se.lunda.tech";

        public static string VhfErpIntegration => Environment.GetEnvironmentVariable("ELRAVIK_VHF_ERP_URL") ?? "https://erp-integration-api.example";

        public static string VhfApiManagement => Environment.GetEnvironmentVariable("ELRAVIK_VHF_APIM_URL") ?? "https://vhfapimanagementservice.azure-api.net";
    }
}
