using System;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;

namespace ETModel
{
    /// <summary>
    /// HTTP requests to outside services.
    /// </summary>
    public static class HttpX
    {
        /// <summary>
        /// The one client of all outside requests (the Hotfix's HttpH shares it).
        /// </summary>
        public static readonly HttpClient Client = new HttpClient { Timeout = TimeSpan.FromSeconds(10) };

        /// <summary>
        /// Posts the data as JSON; the reply's text, or null when the request fails.
        /// </summary>
        public static ETTask<string> PostJsonAsync(string url, DData data)
        {
            return SendAsync(new HttpRequestMessage(HttpMethod.Post, url)
            {
                Content = new StringContent(data.ToString(), Encoding.UTF8, "application/json"),
            });
        }

        /// <summary>
        /// Gets the url; the reply's text, or null when the request fails.
        /// </summary>
        public static ETTask<string> GetAsync(string url)
        {
            return SendAsync(new HttpRequestMessage(HttpMethod.Get, url));
        }

        /// <summary>
        /// Sends the request on the shared client; the reply's text, or null when the request fails.
        /// </summary>
        public static async ETTask<string> SendAsync(HttpRequestMessage request)
        {
            try
            {
                using (request)
                {
                    using HttpResponseMessage response = await Client.SendAsync(request);
                    if (!response.IsSuccessStatusCode)
                    {
                        Log.Warning($"{request.Method} {request.RequestUri}: {(int) response.StatusCode}");
                        return null;
                    }
                    return await response.Content.ReadAsStringAsync();
                }
            }
            catch (Exception e) when (e is HttpRequestException || e is TaskCanceledException)
            {
                Log.Warning($"{request.Method} {request.RequestUri}: {e.Message}");
                return null;
            }
        }
    }
}
