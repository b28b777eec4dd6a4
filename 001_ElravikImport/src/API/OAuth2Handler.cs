/*
 * Wraps the two HTTP calls the importers use: obtaining a bearer token through the OAuth 2.0
 * client-credentials grant, and sending an authorized GET. Each call creates and disposes its own
 * HttpClient.
 */
using System.Collections.Generic;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;

namespace Elravik.Import.API
{
    class OAuth2Handler
    {
        public static async Task<string> GetAccessToken(string tokenEndpoint, string clientId, string clientSecret, string scope)
        {
            using (HttpClient client = new HttpClient())
            {
                HttpRequestMessage tokenRequest = new HttpRequestMessage(HttpMethod.Post, tokenEndpoint);
                FormUrlEncodedContent tokenRequestContent = new FormUrlEncodedContent(new[]
                {
                    new KeyValuePair<string, string>("grant_type", "client_credentials"),
                    new KeyValuePair<string, string>("client_id", clientId),
                    new KeyValuePair<string, string>("client_secret", clientSecret),
                    new KeyValuePair<string, string>("scope", scope)
                });
                tokenRequest.Content = tokenRequestContent;

                HttpResponseMessage tokenHttpResponse = await client.SendAsync(tokenRequest);
                // A non-success status throws HttpRequestException before the body is read.
                tokenHttpResponse.EnsureSuccessStatusCode();
                var tokenResponseContent = await tokenHttpResponse.Content.ReadAsStringAsync();

                JObject jObject = JObject.Parse(tokenResponseContent);
                // The token is read from the access_token field of the JSON reply. If that field
                // is missing, the indexer gives null and ToString throws.
                return jObject["access_token"].ToString();
            }
        }

        public static async Task<string> GetAPIResponse(string requestURI, string accessToken)
        {
            using (HttpClient client = new HttpClient())
            {
                // The token is sent in the Authorization header as "Bearer <token>". A non-success
                // status at the next step throws instead of returning the body, which is otherwise
                // returned as raw text.
                client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", accessToken);

                HttpResponseMessage httpResponse = await client.GetAsync(requestURI);
                httpResponse.EnsureSuccessStatusCode();
                var content = await httpResponse.Content.ReadAsStringAsync();

                return content;
            }
        }
    }
}
