using System;
using System.Collections.Specialized;
using System.IO;
using System.Net;
using System.Text;
using System.Web;

namespace ETModel
{
    /// <summary>
    /// The base of the [HttpHandler] classes HttpComponent serves.
    /// </summary>
    public abstract class AHttpHandler
    {
        /// <summary>
        /// The query string's pairs, then those of the body: a JSON object, or a form
        /// (key=value&amp;...). Null when the body is neither.
        /// </summary>
        public DData GetRequestData(HttpListenerRequest request)
        {
            DData data = new DData();
            foreach (string key in request.QueryString.AllKeys)
            {
                if (key != null)
                {
                    data[key] = request.QueryString[key];
                }
            }

            if (!request.HasEntityBody)
            {
                return data;
            }

            string body;
            using (StreamReader reader = new StreamReader(request.InputStream, request.ContentEncoding))
            {
                body = reader.ReadToEnd();
            }

            if (body.TrimStart().StartsWith("{"))
            {
                DData json = DData.RestoreJson(body);
                if (json == null)
                {
                    return null;
                }

                data.Copy(json);
                return data;
            }

            DData form = this.GetFormData(body, request.ContentEncoding);
            if (form == null)
            {
                return null;
            }

            data.Copy(form);
            return data;
        }

        /// <summary>
        /// The pairs of a form body (key=value&amp;...).
        /// </summary>
        protected virtual DData GetFormData(string rawData, Encoding encoding)
        {
            NameValueCollection form = HttpUtility.ParseQueryString(rawData, encoding);
            DData data = new DData(form.Count);
            foreach (string key in form.AllKeys)
            {
                if (key != null)
                {
                    data[key] = form[key];
                }
            }

            return data;
        }

        public ETTask<DData> GetRequestDataAsync(HttpListenerRequest request)
        {
            return ETTask.FromResult(this.GetRequestData(request));
        }
    }
}
