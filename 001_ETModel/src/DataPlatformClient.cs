using System;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;

namespace ETModel
{
    /// <summary>
    /// The data platform's client: posts each record as JSON to the platform's push API under the
    /// settings' DataAcquisitionUrl. Called on the executor, one record after another; after Close
    /// records are dropped.
    /// </summary>
    public class DataPlatformClient
    {
        private static readonly HttpClient s_Client = new HttpClient { Timeout = TimeSpan.FromSeconds(10) };

        private readonly string baseUrl;
        private volatile bool closed;

        public DataPlatformClient(string baseUrl)
        {
            this.baseUrl = baseUrl.EndsWith('/') ? baseUrl : baseUrl + '/';
        }

        public void Track(string eventName, DData properties)
        {
            // Same request shape as the push API calls in DA (event_id, event_time, properties).
            DData req = new DData();
            req.Set("event_id", $"{eventName}_{Guid.NewGuid():N}");
            req.Set("event_time", DateMgr.Local.NowStdFormat);
            req.Set("properties", properties);
            this.Post("api/push/data/" + eventName, req);
        }

        public void UserSet(DData properties)
        {
            // The path of user properties is guessed.
            this.Post("api/push/user", new DData("properties", properties));
        }

        public void Close()
        {
            this.closed = true;
        }

        private void Post(string api, DData req)
        {
            if (this.closed)
            {
                return;
            }
            try
            {
                using HttpResponseMessage response = s_Client.PostAsync(this.baseUrl + api, new StringContent(req.ToString(), Encoding.UTF8, "application/json")).GetAwaiter().GetResult();
                if (!response.IsSuccessStatusCode)
                {
                    Log.Warning($"POST {this.baseUrl + api}: {(int) response.StatusCode}");
                }
            }
            catch (Exception e) when (e is HttpRequestException || e is TaskCanceledException)
            {
                Log.Warning($"POST {this.baseUrl + api}: {e.Message}");
            }
        }
    }
}
