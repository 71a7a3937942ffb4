using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using ETModel;

namespace ETHotfix
{
    /// <summary>
    /// HTTP requests of the hotfix to outside services, on one shared client.
    /// </summary>
    public static class HttpH
    {
        public static readonly HttpClient Client = HttpX.Client;

        /// <summary>
        /// Posts the JSON text with the token as its Bearer authorization; the reply's text, or null
        /// when the request fails.
        /// </summary>
        public static ETTask<string> PostJsonBearerAsync(string url, string token, string json)
        {
            HttpRequestMessage request = new HttpRequestMessage(HttpMethod.Post, url)
            {
                Content = new StringContent(json, Encoding.UTF8, "application/json"),
            };
            request.Headers.Authorization = new AuthenticationHeaderValue("Bearer", token);
            return HttpX.SendAsync(request);
        }
    }
}
