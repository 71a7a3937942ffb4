using System;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Threading.Tasks;
using ETModel;

namespace ETHotfix
{
    /// <summary>
    /// HTTP requests of the hotfix to outside services, on one shared client.
    /// </summary>
    public static class HttpH
    {
        public static readonly HttpClient Client = new HttpClient { Timeout = TimeSpan.FromSeconds(10) };

        /// <summary>
        /// Posts the JSON text with the token as its Bearer authorization; the reply's text, or null
        /// when the request fails.
        /// </summary>
        public static async ETTask<string> PostJsonBearerAsync(string url, string token, string json)
        {
            try
            {
                using HttpRequestMessage request = new HttpRequestMessage(HttpMethod.Post, url)
                {
                    Content = new StringContent(json, Encoding.UTF8, "application/json"),
                };
                request.Headers.Authorization = new AuthenticationHeaderValue("Bearer", token);
                using HttpResponseMessage response = await Client.SendAsync(request);
                if (!response.IsSuccessStatusCode)
                {
                    Log.Warning($"POST {url}: {(int) response.StatusCode}");
                    return null;
                }
                return await response.Content.ReadAsStringAsync();
            }
            catch (Exception e) when (e is HttpRequestException || e is TaskCanceledException)
            {
                Log.Warning($"POST {url}: {e.Message}");
                return null;
            }
        }
    }
}
