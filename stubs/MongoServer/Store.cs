// Stand-in for a MongoDB server's storage and command layer (see Program.cs): collections of BSON
// documents kept in memory, with the commands MongoDB.Driver sends for the DB components' calls and
// real filter matching, sorting, projection and $set updates.
using System;
using System.Collections.Generic;
using System.Linq;
using MongoDB.Bson;

namespace MongoServer
{
    public class Store
    {
        private readonly Dictionary<string, List<BsonDocument>> collections = new Dictionary<string, List<BsonDocument>>();
        private readonly Dictionary<string, HashSet<string>> indexes = new Dictionary<string, HashSet<string>>();
        /// <summary>
        /// Cursors never expire here: a queue stays until getMore drains it or killCursors removes
        /// it, whereas a real server drops idle cursors after a timeout.
        /// </summary>
        private readonly Dictionary<long, Queue<BsonDocument>> cursors = new Dictionary<long, Queue<BsonDocument>>();
        private long lastCursorId;

        public BsonDocument Run(BsonDocument command)
        {
            lock (this)
            {
                try
                {
                    return this.Dispatch(command);
                }
                catch (Exception e)
                {
                    return new BsonDocument { { "ok", 0.0 }, { "errmsg", e.Message }, { "code", 2 }, { "codeName", "BadValue" } };
                }
            }
        }

        private BsonDocument Dispatch(BsonDocument command)
        {
            string name = command.GetElement(0).Name;
            string ns = command.GetValue("$db", "admin").AsString + "." + command[0];
            // No case reads lsid, writeConcern or readConcern, so sessions and concerns have no
            // effect here, unlike a real server.
            switch (name)
            {
                case "hello":
                case "isMaster":
                case "ismaster":
                    // connectionId is fixed at 1 for every connection; a real server numbers each
                    // connection apart.
                    return Ok(new BsonDocument
                    {
                        { "helloOk", true }, { "ismaster", true }, { "isWritablePrimary", true },
                        { "maxBsonObjectSize", 16 * 1024 * 1024 }, { "maxMessageSizeBytes", 48000000 }, { "maxWriteBatchSize", 100000 },
                        { "localTime", DateTime.UtcNow }, { "logicalSessionTimeoutMinutes", 30 }, { "connectionId", 1 },
                        { "minWireVersion", 0 }, { "maxWireVersion", 21 }, { "readOnly", false },
                    });
                case "ping":
                case "endSessions":
                    return Ok(new BsonDocument());
                case "insert":
                    return this.Insert(ns, command["documents"].AsBsonArray);
                case "update":
                    return this.Update(ns, command["updates"].AsBsonArray);
                case "delete":
                    return this.Delete(ns, command["deletes"].AsBsonArray);
                case "find":
                    return this.Find(ns, command);
                case "getMore":
                    return this.GetMore(command);
                case "killCursors":
                    foreach (BsonValue id in command["cursors"].AsBsonArray)
                    {
                        this.cursors.Remove(id.ToInt64());
                    }
                    // Every id asked for is reported as killed, even one with no cursor; a real
                    // server lists unknown ids under cursorsNotFound.
                    return Ok(new BsonDocument { { "cursorsKilled", command["cursors"] } });
                case "aggregate":
                    return this.Aggregate(ns, command);
                case "count":
                    // Only the query is read; limit and skip, which a real count honours, are
                    // ignored.
                    return Ok(new BsonDocument("n", this.Collection(ns).Count(d => Matches(d, command.GetValue("query", new BsonDocument()).AsBsonDocument))));
                case "createIndexes":
                    HashSet<string> names = this.Indexes(ns);
                    int before = names.Count;
                    foreach (BsonValue index in command["indexes"].AsBsonArray)
                    {
                        // Only the name is kept. Key specs and options such as unique are ignored,
                        // so no index here rejects duplicates.
                        names.Add(index["name"].AsString);
                    }
                    return Ok(new BsonDocument { { "numIndexesBefore", before }, { "numIndexesAfter", names.Count } });
                default:
                    return new BsonDocument { { "ok", 0.0 }, { "errmsg", $"no such command: '{name}'" }, { "code", 59 }, { "codeName", "CommandNotFound" } };
            }
        }

        private static BsonDocument Ok(BsonDocument reply)
        {
            reply["ok"] = 1.0;
            return reply;
        }

        private List<BsonDocument> Collection(string ns)
        {
            if (!this.collections.TryGetValue(ns, out List<BsonDocument> list))
            {
                list = new List<BsonDocument>();
                this.collections.Add(ns, list);
            }
            return list;
        }

        private HashSet<string> Indexes(string ns)
        {
            if (!this.indexes.TryGetValue(ns, out HashSet<string> names))
            {
                names = new HashSet<string> { "_id_" };
                this.indexes.Add(ns, names);
            }
            return names;
        }

        private BsonDocument Insert(string ns, BsonArray documents)
        {
            List<BsonDocument> list = this.Collection(ns);
            int n = 0;
            foreach (BsonDocument document in documents.Select(d => d.AsBsonDocument.DeepClone().AsBsonDocument))
            {
                if (!document.Contains("_id"))
                {
                    document.InsertAt(0, new BsonElement("_id", ObjectId.GenerateNewId()));
                }
                // The command's ordered flag is ignored, and the first duplicate _id always ends
                // the batch; a real server with ordered false goes on with the rest.
                if (list.Any(d => Equal(d["_id"], document["_id"])))
                {
                    return Ok(new BsonDocument { { "n", n }, { "writeErrors", new BsonArray { WriteError(n, document["_id"]) } } });
                }
                list.Add(document);
                ++n;
            }
            return Ok(new BsonDocument("n", n));
        }

        private static BsonDocument WriteError(int index, BsonValue id)
        {
            return new BsonDocument { { "index", index }, { "code", 11000 }, { "errmsg", $"E11000 duplicate key error dup key: {{ _id: {id} }}" } };
        }

        private BsonDocument Update(string ns, BsonArray updates)
        {
            List<BsonDocument> list = this.Collection(ns);
            int matched = 0, modified = 0;
            BsonArray upserted = new BsonArray();
            for (int i = 0; i < updates.Count; ++i)
            {
                BsonDocument statement = updates[i].AsBsonDocument;
                BsonDocument query = statement["q"].AsBsonDocument;
                BsonDocument update = statement["u"].AsBsonDocument;
                bool multi = statement.GetValue("multi", false).ToBoolean();
                List<BsonDocument> hits = list.Where(d => Matches(d, query)).Take(multi ? int.MaxValue : 1).ToList();
                foreach (BsonDocument document in hits)
                {
                    BsonDocument changed = Apply(document, update);
                    ++matched;
                    if (!changed.Equals(document))
                    {
                        list[list.IndexOf(document)] = changed;
                        ++modified;
                    }
                }
                if (hits.Count == 0 && statement.GetValue("upsert", false).ToBoolean())
                {
                    // Operator conditions such as {a: {$eq: 5}} add nothing to the seed, and a
                    // dotted name stays one field with a dot in it; a real server takes $eq values
                    // and builds nested documents.
                    BsonDocument seed = new BsonDocument(query.Where(e => !e.Name.StartsWith("$") && !IsOperators(e.Value)));
                    BsonDocument document = Apply(seed, update);
                    if (!document.Contains("_id"))
                    {
                        document.InsertAt(0, new BsonElement("_id", ObjectId.GenerateNewId()));
                    }
                    list.Add(document);
                    upserted.Add(new BsonDocument { { "index", i }, { "_id", document["_id"] } });
                }
            }
            BsonDocument reply = new BsonDocument { { "n", matched + upserted.Count }, { "nModified", modified } };
            if (upserted.Count > 0)
            {
                reply["upserted"] = upserted;
            }
            return Ok(reply);
        }

        /// <summary>An update document of operators ($set) changes a copy; any other document replaces it, keeping its _id.</summary>
        private static BsonDocument Apply(BsonDocument document, BsonDocument update)
        {
            BsonDocument result = document.DeepClone().AsBsonDocument;
            if (!IsOperators(update))
            {
                BsonDocument replacement = update.DeepClone().AsBsonDocument;
                // A replacement that carries a different _id silently keeps the stored one; a real
                // server fails such an update.
                if (result.Contains("_id"))
                {
                    replacement.Remove("_id");
                    replacement.InsertAt(0, new BsonElement("_id", result["_id"]));
                }
                return replacement;
            }
            foreach (BsonElement operation in update)
            {
                if (operation.Name != "$set")
                {
                    throw new NotSupportedException($"update operator {operation.Name} is not served");
                }
                foreach (BsonElement field in operation.Value.AsBsonDocument)
                {
                    string[] path = field.Name.Split('.');
                    BsonDocument parent = result;
                    for (int i = 0; i < path.Length - 1; ++i)
                    {
                        if (!parent.Contains(path[i]))
                        {
                            parent[path[i]] = new BsonDocument();
                        }
                        // A numeric step into an array throws here and is answered as BadValue,
                        // whereas a real server sets that array element.
                        parent = parent[path[i]].AsBsonDocument;
                    }
                    parent[path[^1]] = field.Value;
                }
            }
            return result;
        }

        private BsonDocument Delete(string ns, BsonArray deletes)
        {
            List<BsonDocument> list = this.Collection(ns);
            int n = 0;
            foreach (BsonDocument statement in deletes.Select(d => d.AsBsonDocument))
            {
                BsonDocument query = statement["q"].AsBsonDocument;
                int limit = statement.GetValue("limit", 0).ToInt32();
                List<BsonDocument> hits = list.Where(d => Matches(d, query)).Take(limit == 1 ? 1 : int.MaxValue).ToList();
                hits.ForEach(d => list.Remove(d));
                n += hits.Count;
            }
            return Ok(new BsonDocument("n", n));
        }

        private BsonDocument Find(string ns, BsonDocument command)
        {
            IEnumerable<BsonDocument> found = this.Collection(ns).Where(d => Matches(d, command.GetValue("filter", new BsonDocument()).AsBsonDocument));
            if (command.GetValue("sort", BsonNull.Value) is BsonDocument sort && sort.ElementCount > 0)
            {
                found = found.OrderBy(d => d, Comparer<BsonDocument>.Create((a, b) => CompareBySort(a, b, sort)));
            }
            found = found.Skip(command.GetValue("skip", 0).ToInt32());
            int limit = Math.Abs(command.GetValue("limit", 0).ToInt32());
            if (limit > 0)
            {
                found = found.Take(limit);
            }
            BsonDocument projection = command.GetValue("projection", BsonNull.Value) as BsonDocument;
            List<BsonDocument> results = found.Select(d => Project(d.DeepClone().AsBsonDocument, projection)).ToList();
            return this.Cursor(ns, results, command.GetValue("batchSize", 101).ToInt32(), "firstBatch");
        }

        /// <summary>Answers with one batch and keeps the rest behind a cursor id for getMore (id 0: nothing left).</summary>
        private BsonDocument Cursor(string ns, IEnumerable<BsonDocument> results, int batchSize, string batchName, long id = 0)
        {
            Queue<BsonDocument> rest = new Queue<BsonDocument>(results);
            BsonArray batch = new BsonArray();
            while (rest.Count > 0 && (batchSize <= 0 || batch.Count < batchSize))
            {
                batch.Add(rest.Dequeue());
            }
            if (rest.Count == 0)
            {
                id = 0;
            }
            else
            {
                id = id != 0 ? id : ++this.lastCursorId;
                this.cursors[id] = rest;
            }
            return Ok(new BsonDocument("cursor", new BsonDocument { { batchName, batch }, { "id", id }, { "ns", ns } }));
        }

        private BsonDocument GetMore(BsonDocument command)
        {
            long id = command["getMore"].ToInt64();
            if (!this.cursors.Remove(id, out Queue<BsonDocument> rest))
            {
                return new BsonDocument { { "ok", 0.0 }, { "errmsg", $"cursor id {id} not found" }, { "code", 43 }, { "codeName", "CursorNotFound" } };
            }
            string ns = command["$db"].AsString + "." + command["collection"].AsString;
            return this.Cursor(ns, rest, command.GetValue("batchSize", 0).ToInt32(), "nextBatch", id);
        }

        /// <summary>The stages a filtered count sends: $match, $skip, $limit and a $group of constant _id with $sum accumulators.</summary>
        private BsonDocument Aggregate(string ns, BsonDocument command)
        {
            IEnumerable<BsonDocument> documents = this.Collection(ns);
            foreach (BsonDocument stage in command["pipeline"].AsBsonArray.Select(s => s.AsBsonDocument))
            {
                BsonElement step = stage.GetElement(0);
                switch (step.Name)
                {
                    case "$match":
                        documents = documents.Where(d => Matches(d, step.Value.AsBsonDocument)).ToList();
                        break;
                    case "$skip":
                        documents = documents.Skip(step.Value.ToInt32()).ToList();
                        break;
                    case "$limit":
                        documents = documents.Take(step.Value.ToInt32()).ToList();
                        break;
                    case "$group":
                        List<BsonDocument> input = documents.ToList();
                        BsonDocument group = new BsonDocument("_id", step.Value["_id"]);
                        foreach (BsonElement field in step.Value.AsBsonDocument.Where(e => e.Name != "_id"))
                        {
                            // Each accumulator is taken as a constant $sum times the count, and
                            // all documents form one group whatever _id holds; a real server
                            // evaluates field expressions and groups by _id's value.
                            group[field.Name] = input.Count * field.Value["$sum"].ToInt64();
                        }
                        documents = input.Count == 0 ? new List<BsonDocument>() : new List<BsonDocument> { group };
                        break;
                    default:
                        throw new NotSupportedException($"aggregate stage {step.Name} is not served");
                }
            }
            return this.Cursor(ns, documents.Select(d => d.DeepClone().AsBsonDocument), 0, "firstBatch");
        }

        private static bool IsOperators(BsonValue value)
        {
            return value is BsonDocument document && document.ElementCount > 0 && document.GetElement(0).Name.StartsWith("$");
        }

        public static bool Matches(BsonDocument document, BsonDocument filter)
        {
            foreach (BsonElement condition in filter)
            {
                bool match = condition.Name switch
                {
                    "$and" => condition.Value.AsBsonArray.All(f => Matches(document, f.AsBsonDocument)),
                    "$or" => condition.Value.AsBsonArray.Any(f => Matches(document, f.AsBsonDocument)),
                    "$nor" => !condition.Value.AsBsonArray.Any(f => Matches(document, f.AsBsonDocument)),
                    _ => IsOperators(condition.Value)
                        ? condition.Value.AsBsonDocument.All(op => Holds(Lookup(document, condition.Name), op))
                        : Equal(Lookup(document, condition.Name), condition.Value),
                };
                if (!match)
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>The value at a dotted path, or null when it is missing.</summary>
        private static BsonValue Lookup(BsonDocument document, string path)
        {
            BsonValue value = document;
            foreach (string name in path.Split('.'))
            {
                if (value is BsonDocument d && d.TryGetValue(name, out BsonValue next))
                {
                    value = next;
                }
                else if (value is BsonArray a && int.TryParse(name, out int i) && i < a.Count)
                {
                    value = a[i];
                }
                else
                {
                    return null;
                }
            }
            return value;
        }

        private static bool Holds(BsonValue value, BsonElement op)
        {
            switch (op.Name)
            {
                case "$eq": return Equal(value, op.Value);
                case "$ne": return !Equal(value, op.Value);
                // Range operators compare an array field as a whole, so it never satisfies them
                // here; a real server matches when any element does.
                case "$gt": return Compare(value, op.Value) is int c1 && c1 > 0;
                case "$gte": return Compare(value, op.Value) is int c2 && c2 >= 0;
                case "$lt": return Compare(value, op.Value) is int c3 && c3 < 0;
                case "$lte": return Compare(value, op.Value) is int c4 && c4 <= 0;
                case "$in": return op.Value.AsBsonArray.Any(v => Equal(value, v));
                case "$nin": return !op.Value.AsBsonArray.Any(v => Equal(value, v));
                case "$exists": return (value != null) == op.Value.ToBoolean();
                case "$not": return !op.Value.AsBsonDocument.All(o => Holds(value, o));
                default: throw new NotSupportedException($"query operator {op.Name} is not served");
            }
        }

        /// <summary>Equality as a query sees it: a missing field equals null, and an array matches a value it holds.</summary>
        private static bool Equal(BsonValue value, BsonValue expected)
        {
            if (value == null)
            {
                return expected.IsBsonNull;
            }
            if (value is BsonArray array && !(expected is BsonArray) && array.Any(v => Equal(v, expected)))
            {
                return true;
            }
            return Compare(value, expected) == 0;
        }

        /// <summary>Compares values of one kind (all numbers are one kind); null when the kinds differ.</summary>
        private static int? Compare(BsonValue value, BsonValue other)
        {
            if (value == null || (value.IsNumeric != other.IsNumeric) || (!value.IsNumeric && value.BsonType != other.BsonType))
            {
                return null;
            }
            return value.CompareTo(other);
        }

        private static int CompareBySort(BsonDocument a, BsonDocument b, BsonDocument sort)
        {
            foreach (BsonElement key in sort)
            {
                int c = (Lookup(a, key.Name) ?? BsonNull.Value).CompareTo(Lookup(b, key.Name) ?? BsonNull.Value);
                if (c != 0)
                {
                    return key.Value.ToInt32() < 0 ? -c : c;
                }
            }
            return 0;
        }

        /// <summary>Top-level inclusion ({a: 1}, _id kept unless excluded) or exclusion ({a: 0}).</summary>
        private static BsonDocument Project(BsonDocument document, BsonDocument projection)
        {
            if (projection == null || projection.ElementCount == 0)
            {
                return document;
            }
            bool inclusion = projection.Any(e => e.Name != "_id" && e.Value.ToBoolean());
            BsonDocument result = new BsonDocument();
            foreach (BsonElement element in document)
            {
                bool listed = projection.TryGetValue(element.Name, out BsonValue flag);
                bool keep = element.Name == "_id" ? !listed || flag.ToBoolean() : inclusion ? listed && flag.ToBoolean() : !listed;
                if (keep)
                {
                    result.Add(element);
                }
            }
            return result;
        }
    }
}
