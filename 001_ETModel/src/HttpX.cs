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
        private static readonly HttpClient s_Client = new HttpClient { Timeout = TimeSpan.FromSeconds(10) };

        /// <summary>
        /// Posts the data as JSON; the reply's text, or null when the request fails.
        /// </summary>
        public static async ETTask<string> PostJsonAsync(string url, DData data)
        {
            try
            {
                using HttpResponseMessage response = await s_Client.PostAsync(url, new StringContent(data.ToString(), Encoding.UTF8, "application/json"));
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
