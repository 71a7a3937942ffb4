// Stand-in for the stores' payment verify services (Hive's IAP verify and item result, which the settings'
// BillingUrl points at this machine). Every receipt it is asked about is unpaid ({"result": 1, "result_msg":
// "unpaid"}); only a test's own call, POST /paid with the receipt's JSON ("purchase_bypass_info" and the fields to
// answer with), makes one paid. Start: dotnet run --project stubs/BillingServer -- --port 30099 (listens on 127.0.0.1).
using System;
using System.Collections.Concurrent;
using System.IO;
using System.Net;
using System.Text;
using System.Text.Json.Nodes;
using System.Threading;

namespace BillingServer
{
    public static class Program
    {
        private static readonly ConcurrentDictionary<string, string> paid = new ConcurrentDictionary<string, string>();

        public static void Main(string[] args)
        {
            int port = args.Length > 1 && args[0] == "--port" ? int.Parse(args[1]) : 30099;
            Console.WriteLine($"billing stand-in listening on {Start(port)}");
            Thread.Sleep(Timeout.Infinite);
        }

        /// <summary>Listens on 127.0.0.1 (port 0 picks a free one); answers its address.</summary>
        public static string Start(int port) => StandInListener.Start(port, Serve);

        private static void Serve(HttpListenerContext context)
        {
            string body = new StreamReader(context.Request.InputStream, Encoding.UTF8).ReadToEnd();
            string receipt = null;
            try
            {
                receipt = JsonNode.Parse(body)?["purchase_bypass_info"]?.ToString();
            }
            catch (Exception)
            {
                // not JSON: no receipt
            }
            string path = context.Request.Url.AbsolutePath;
            string answer;
            if (path == "/paid" && receipt != null)
            {
                paid[receipt] = body;
                answer = "{\"result\": 0}";
            }
            else if (path.EndsWith("/item_result"))
            {
                answer = "{\"result\": 0}";
            }
            else if (receipt != null && paid.TryGetValue(receipt, out string fields))
            {
                JsonObject json = JsonNode.Parse(fields).AsObject();
                json["result"] = 0;
                json["result_msg"] = "success";
                answer = json.ToJsonString();
            }
            else
            {
                answer = "{\"result\": 1, \"result_msg\": \"unpaid\"}";
            }
            byte[] bytes = Encoding.UTF8.GetBytes(answer);
            context.Response.ContentType = "application/json";
            context.Response.OutputStream.Write(bytes, 0, bytes.Length);
            context.Response.Close();
        }
    }
}
