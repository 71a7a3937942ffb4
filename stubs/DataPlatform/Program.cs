// Stand-in for the data platform's event API, which the settings' DataAcquisitionUrl points at this machine: the
// calls DA.cs makes for the hero comments. It keeps the events pushed (api/push/data/EVENT: event_id, properties) in
// memory (a push to an event id it holds sets the fields pushed), deletes one by id (api/pull-event-data/delete-by-id), pages them by a filter of their properties, most
// liked or newest first (api/pull-event-data/ranked-by-related; a comment's relatedCount is the commentLike events
// naming it as "roleId_heroUnitId"), and averages a field (api/pull-event-data/aggregation, with "$gt"). Every answer
// is {"code": 200, "data": ...}. Start: dotnet run --project stubs/DataPlatform -- --port 30098 (listens on 127.0.0.1).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Text.Json.Nodes;
using System.Threading;

namespace DataPlatform
{
    public static class Program
    {
        private static readonly object sync = new object();
        // event type -> event id -> (properties, push order)
        private static readonly Dictionary<string, Dictionary<string, (JsonObject, long)>> events = new Dictionary<string, Dictionary<string, (JsonObject, long)>>();
        private static long order;

        public static void Main(string[] args)
        {
            int port = args.Length > 1 && args[0] == "--port" ? int.Parse(args[1]) : 30098;
            Console.WriteLine($"data platform stand-in listening on {Start(port)}");
            Thread.Sleep(Timeout.Infinite);
        }

        /// <summary>Listens on 127.0.0.1 (port 0 picks a free one); answers its address.</summary>
        public static string Start(int port) => StandInListener.Start(port, Serve);

        private static void Serve(HttpListenerContext context)
        {
            JsonObject request = JsonNode.Parse(new StreamReader(context.Request.InputStream, Encoding.UTF8).ReadToEnd())?.AsObject() ?? new JsonObject();
            string path = context.Request.Url.AbsolutePath.Trim('/');
            JsonNode data;
            lock (sync)
            {
                data = path.StartsWith("api/push/data/") ? Push(path.Substring("api/push/data/".Length), request)
                        : path == "api/pull-event-data/delete-by-id" ? Delete(request)
                        : path == "api/pull-event-data/ranked-by-related" ? Ranked(request)
                        : path == "api/pull-event-data/aggregation" ? Aggregate(request)
                        : null;
            }
            byte[] bytes = Encoding.UTF8.GetBytes(new JsonObject { ["code"] = data == null ? 404 : 200, ["message"] = data == null ? "unknown api" : "", ["data"] = data }.ToJsonString());
            context.Response.ContentType = "application/json";
            context.Response.OutputStream.Write(bytes, 0, bytes.Length);
            context.Response.Close();
        }

        private static Dictionary<string, (JsonObject, long)> Of(string type)
        {
            if (!events.TryGetValue(type, out var list))
            {
                events[type] = list = new Dictionary<string, (JsonObject, long)>();
            }
            return list;
        }

        /// <summary>A new event, or the fields pushed set on the event of that id (its place in time kept).</summary>
        private static JsonNode Push(string type, JsonObject request)
        {
            string id = request["event_id"]?.ToString() ?? "";
            var list = Of(type);
            if (!list.TryGetValue(id, out var e))
            {
                list[id] = e = (new JsonObject(), ++order);
            }
            foreach (var field in (request["properties"] as JsonObject) ?? new JsonObject())
            {
                e.Item1[field.Key] = field.Value?.DeepClone();
            }
            return new JsonObject();
        }

        private static JsonNode Delete(JsonObject request)
        {
            return new JsonObject { ["deleted"] = Of(request["eventType"]?.ToString() ?? "").Remove(request["eventId"]?.ToString() ?? "") };
        }

        /// <summary>The events of the type whose properties match every filter: a value, or {"$gt": n}.</summary>
        private static List<(JsonObject, long)> Find(JsonObject request)
        {
            JsonObject filters = request["filters"] as JsonObject ?? new JsonObject();
            return Of(request["eventType"]?.ToString() ?? "").Values.Where(e => filters.All(f =>
                    f.Value is JsonObject gt ? (double?) e.Item1[f.Key] > (double?) gt["$gt"] : e.Item1[f.Key]?.ToString() == f.Value?.ToString()))
                .ToList();
        }

        private static int Likes(JsonObject comment)
        {
            string id = $"{comment["roleId"]}_{comment["heroUnitId"]}";
            return Of("commentLike").Values.Count(l => l.Item1["commentId"]?.ToString() == id);
        }

        private static JsonNode Ranked(JsonObject request)
        {
            int page = Math.Max(1, (int?) request["page"] ?? 1), size = Math.Max(1, (int?) request["pageSize"] ?? 10);
            var found = Find(request).Select(e => (e.Item1, e.Item2, Likes(e.Item1)));
            found = request["sortBy"]?.ToString() == "relatedCount" ? found.OrderByDescending(e => e.Item3).ThenByDescending(e => e.Item2) : found.OrderByDescending(e => e.Item2);
            JsonArray items = new JsonArray();
            foreach (var e in found.Skip((page - 1) * size).Take(size))
            {
                items.Add(new JsonObject { ["eventData"] = e.Item1.DeepClone(), ["relatedCount"] = e.Item3 });
            }
            return new JsonObject { ["items"] = items };
        }

        private static JsonNode Aggregate(JsonObject request)
        {
            string field = request["fieldKey"]?.ToString() ?? "";
            List<double> values = Find(request).Select(e => (double?) e.Item1[field] ?? 0).ToList();
            return new JsonObject { ["aggregation"] = new JsonObject { ["avg"] = values.Count > 0 ? values.Average() : 0 }, ["eventCount"] = values.Count };
        }
    }
}
