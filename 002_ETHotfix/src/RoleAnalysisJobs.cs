/*
 * Runs per-operator batch jobs that fetch a JSON analysis for each role GUID, store each accepted
 * result under root/requestId/roles and zip the successful ones into an archive. A job's state
 * lives in manifest.json, which is rewritten after each change. An exclusive lease file marks
 * whoever runs the job, and a cancel marker file asks its workers to stop. Start or Resume
 * validates or creates the manifest, rechecks stored results, takes the lease and launches Run,
 * while Status and Cancel only read the manifest and may run alongside. RoleAnalysisOrderLedger
 * separately sums order prices per sandbox flag, currency and category.
 */
namespace ETHotfix;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text.Json;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;

/// <summary>Durable, bounded role analysis jobs.</summary>
public sealed class RoleAnalysisJobs
{
    /// <summary>
    /// Thrown when the active-job limit is reached or the job's lease file is already held.
    /// </summary>
    public sealed class BusyException : Exception
    {
        public BusyException() : base("Analysis service busy; retry later.") { }
    }

    /// <summary>
    /// Persisted job state written in camelCase; Status reports interrupted only in its returned
    /// copy and never saves it.
    /// </summary>
    public sealed class Manifest
    {
        public int SchemaVersion { get; set; } = 1;
        public string Id { get; set; }
        public string Owner { get; set; }
        public int Dist { get; set; }
        public bool IncludeOrders { get; set; }
        public List<Item> Items { get; set; }
        public int Workers { get; set; }
        public string Status { get; set; } = "running";
        public string CreatedAt { get; set; }
        public string UpdatedAt { get; set; }
        public string Error { get; set; }
        public string Archive { get; set; }
        public string ArchiveSha256 { get; set; }
    }

    /// <summary>
    /// Per-role progress; Sha256 and Bytes are set on success and rechecked against the stored file
    /// when the job starts again.
    /// </summary>
    public sealed class Item
    {
        public string Guid { get; set; }
        public string Status { get; set; } = "pending";
        public int Attempts { get; set; }
        public string Error { get; set; }
        public string Sha256 { get; set; }
        public int Bytes { get; set; }
        public string StartedAt { get; set; }
        public string FinishedAt { get; set; }
        /// <summary>
        /// True only while running and StartedAt parses to a time more than two minutes ago.
        /// </summary>
        public bool Slow => Status == "running" && DateTimeOffset.TryParse(StartedAt, out var start) && DateTimeOffset.UtcNow - start > TimeSpan.FromMinutes(2);
        public string[] EvidenceWarnings { get; set; } = Array.Empty<string>();
    }

    /// <summary>
    /// MaxWorkers sizes the export semaphore shared by all jobs, so at most four results are
    /// published at once.
    /// </summary>
    public const int MaxRoles = 100, MaxJobs = 2, MaxWorkers = 4;
    public const int MaxRoleBytes = 8 * 1024 * 1024;
    public const long MaxBatchBytes = 300L * 1024 * 1024;
    private static readonly JsonSerializerOptions JsonOptions = new() { PropertyNamingPolicy = JsonNamingPolicy.CamelCase, WriteIndented = true };
    private readonly string root;
    private readonly Func<string, bool> validGuid;
    private readonly Action<Exception> onError;
    /// <summary>
    /// Jobs running in this instance, keyed by requestId and guarded by sync; Run removes its own
    /// entry when it ends.
    /// </summary>
    private readonly Dictionary<string, Work> active = new();
    private readonly SemaphoreSlim exports = new(MaxWorkers);
    private readonly object sync = new();

    public RoleAnalysisJobs(string root, Func<string, bool> validGuid, Action<Exception> onError = null)
    {
        this.root = Path.GetFullPath(root);
        this.validGuid = validGuid; this.onError = onError;
    }

    private static string Now() => DateTime.UtcNow.ToString("O");
    /// <summary>
    /// Allows 1 to 64 letters, digits, underscores or hyphens, so an id holds no separators or dots
    /// and Dir names a direct child of root.
    /// </summary>
    private static bool ValidId(string id) => id != null && Regex.IsMatch(id, "^[A-Za-z0-9_-]{1,64}$");
    private string Dir(string id)
    {
        if (!ValidId(id)) throw new ArgumentException("Invalid requestId.");
        return Path.Combine(root, id);
    }
    private string RoleFile(string id, string guid)
    {
        if (!validGuid(guid)) throw new ArgumentException("Invalid role GUID.");
        return Path.Combine(Dir(id), "roles", guid + ".analysis.json");
    }
    /// <summary>
    /// Returns null for a non-object or a missing status; GetString throws if status is neither a
    /// string nor null.
    /// </summary>
    internal static string StatusOf(JsonElement e) => e.ValueKind == JsonValueKind.Object && e.TryGetProperty("status", out var v) ? v.GetString() : null;
    internal static bool Flag(JsonElement e, string name) => e.ValueKind == JsonValueKind.Object && e.TryGetProperty(name, out var v) && v.ValueKind == JsonValueKind.True;
    private static string Hash(byte[] bytes) => Convert.ToHexString(SHA256.HashData(bytes)).ToLowerInvariant();
    private static string Serialize(Manifest data) => JsonSerializer.Serialize(data, JsonOptions);
    /// <summary>
    /// Writes a uniquely named temp file and then replaces manifest.json in one move; the finally
    /// removes the temp file if the write or move failed.
    /// </summary>
    private void Save(Manifest data)
    {
        data.UpdatedAt = Now();
        var dest = Path.Combine(Dir(data.Id), "manifest.json");
        var tmp = dest + "." + Guid.NewGuid().ToString("N") + ".tmp";
        try
        {
            File.WriteAllText(tmp, Serialize(data));
            File.Move(tmp, dest, true);
        }
        finally { if (File.Exists(tmp)) File.Delete(tmp); }
    }
    /// <summary>
    /// Rejects a manifest whose id differs, whose schema is not 1, or with no items, over MaxRoles
    /// items or an invalid GUID; non-admin callers must match the stored owner.
    /// </summary>
    private Manifest Read(string id, string owner, bool admin)
    {
        var data = JsonSerializer.Deserialize<Manifest>(File.ReadAllText(Path.Combine(Dir(id), "manifest.json")), JsonOptions);
        if (data == null || data.Id != id || data.SchemaVersion != 1 || data.Items == null || data.Items.Count > MaxRoles || data.Items.Any(i => !validGuid(i.Guid)))
            throw new InvalidDataException("Invalid analysis manifest.");
        if (!admin && data.Owner != owner) throw new UnauthorizedAccessException("This analysis task belongs to another operator.");
        return data;
    }
    public string Status(string id, string owner, bool admin = false)
    {
        var data = Read(id, owner, admin);
        lock (sync)
        {
            if (data.Status == "running" && !active.ContainsKey(id))
            {
                // If the lease opens exclusively nobody holds it, so a running job without an
                // active entry is reported interrupted; an IOException means another holder exists
                // and running stays.
                try { using var _ = new FileStream(Path.Combine(Dir(id), "lease"), FileMode.OpenOrCreate, FileAccess.ReadWrite, FileShare.None); data.Status = "interrupted"; } catch (IOException) { }
            }
        }
        return Serialize(data);
    }
    public string Cancel(string id, string owner, bool admin = false)
    {
        var data = Read(id, owner, admin);
        // Workers poll for this marker, stop claiming items, and Run then ends the job as
        // canceled.
        if (data.Status == "running") File.WriteAllText(Path.Combine(Dir(id), "cancel"), Now());
        return Status(id, owner, admin);
    }
    public string Start(string id, string[] roles, string owner, int dist, bool includeOrders, int workers, Func<string, int, bool, Task<string>> fetch, bool resume = false, bool admin = false)
    {
        if (!ValidId(id) || roles == null || roles.Length is < 1 or > MaxRoles || roles.Any(r => !validGuid(r)) || workers is < 1 or > 4 || dist < 0 || string.IsNullOrEmpty(owner))
            throw new ArgumentException("Expected requestId, 1..100 valid roles, workers 1..4 and a nonnegative dist.");
        // Duplicates are dropped and GUIDs sorted ordinally, so ["b","a","a"] becomes ["a","b"],
        // matching the stored item order on later calls.
        var ids = roles.Distinct().OrderBy(r => r, StringComparer.Ordinal).ToArray();
        lock (sync)
        {
            var dir = Dir(id); Manifest data;
            if (File.Exists(Path.Combine(dir, "manifest.json")))
            {
                data = Read(id, owner, admin);
                // An existing manifest binds the requestId, so every argument must match exactly.
                if (data.Dist != dist || data.IncludeOrders != includeOrders || data.Workers != workers || !data.Items.Select(i => i.Guid).SequenceEqual(ids))
                    throw new ArgumentException("requestId is already bound to different arguments.");
                // An active job, a start without resume or a completed job just returns the
                // current status.
                if (active.ContainsKey(id) || !resume || data.Status == "completed") return Status(id, owner, admin);
            }
            else
            {
                if (resume) throw new FileNotFoundException("No task to resume.");
                data = new Manifest { Id = id, Owner = owner, Dist = dist, IncludeOrders = includeOrders, Workers = workers, CreatedAt = Now(), Items = ids.Select(g => new Item { Guid = g }).ToList() };
            }
            // Checked under sync, so two concurrent starts can't both pass the limit.
            if (active.Count >= MaxJobs) throw new BusyException();
            Directory.CreateDirectory(Path.Combine(dir, "roles"));
            FileStream lease;
            // The exclusive open fails while another holder, in this process or another, has the
            // lease; the stream stays open in Work until Run ends.
            try { lease = new FileStream(Path.Combine(dir, "lease"), FileMode.OpenOrCreate, FileAccess.ReadWrite, FileShare.None); }
            catch (IOException) { throw new BusyException(); }
            var work = new Work { Data = data, Lease = lease };
            try
            {
                // Successful results are rechecked by size and hash and summed against 300 MiB, so
                // three 150 MiB results fail on the third; other items must have no file and
                // return to pending.
                foreach (var item in data.Items)
                {
                    var path = RoleFile(id, item.Guid);
                    if (item.Status == "success")
                    {
                        var actual = new FileInfo(path).Length;
                        if (actual != item.Bytes || actual > MaxRoleBytes) throw new InvalidDataException("Archived role size mismatch; use a new requestId.");
                        var bytes = File.ReadAllBytes(path);
                        if (bytes.Length != item.Bytes || Hash(bytes) != item.Sha256) throw new InvalidDataException("Archived role hash mismatch; use a new requestId.");
                        work.Bytes += bytes.Length;
                        if (work.Bytes > MaxBatchBytes) throw new InvalidDataException("Archived batch exceeds 300 MiB.");
                    }
                    else
                    {
                        if (File.Exists(path)) throw new InvalidDataException("Uncommitted role artifact exists; use a new requestId.");
                        item.Status = "pending";
                    }
                }
                // Clears an earlier cancel request so resumed workers don't stop at once.
                File.Delete(Path.Combine(dir, "cancel"));
                data.Status = "running"; data.Error = null; data.Archive = null; data.ArchiveSha256 = null;
                Save(data);
                active.Add(id, work);
                // Run executes synchronously up to its first await, so workers may already be
                // changing data; holding Mutex keeps the returned snapshot consistent.
                work.Task = Run(work, fetch);
                lock (work.Mutex) return Serialize(data);
            }
            catch { active.Remove(id); lease.Dispose(); throw; }
        }
    }
    /// <summary>
    /// Restarts a job with its own stored arguments, which makes Start take the resume path.
    /// </summary>
    public string Resume(string id, string owner, Func<string, int, bool, Task<string>> fetch, bool admin = false)
    {
        var data = Read(id, owner, admin);
        return Start(id, data.Items.Select(i => i.Guid).ToArray(), owner, data.Dist, data.IncludeOrders, data.Workers, fetch, true, admin);
    }
    /// <summary>
    /// Collects tasks under sync but awaits outside it, because each Run's finally takes sync to
    /// remove itself.
    /// </summary>
    public async Task Drain()
    {
        Task[] tasks;
        lock (sync) tasks = active.Values.Select(w => w.Task).Where(t => t != null).ToArray();
        await Task.WhenAll(tasks);
    }
    /// <summary>
    /// Mutex guards Data and the shared Next cursor among one job's workers; Bytes sums the stored
    /// result sizes.
    /// </summary>
    private sealed class Work
    {
        public Manifest Data; public FileStream Lease; public long Bytes; public int Next; public Task Task;
        public readonly object Mutex = new();
    }
    private async Task Run(Work work, Func<string, int, bool, Task<string>> fetch)
    {
        var data = work.Data;
        // Cancellation is a file check, so a Cancel call is seen at the next claim or publish.
        bool Canceled() => File.Exists(Path.Combine(Dir(data.Id), "cancel"));
        async Task Worker()
        {
            while (true)
            {
                Item item;
                int turn;
                lock (work.Mutex)
                {
                    // Workers share one cursor, so with five items and two workers each index 0 to
                    // 4 is claimed once; successful items are skipped without a fetch.
                    if (Canceled() || work.Next >= data.Items.Count) return;
                    turn = work.Next++; item = data.Items[turn]; if (item.Status == "success") continue;
                    // Each claim counts an attempt and is saved before the fetch, so the manifest
                    // shows the item running.
                    item.Status = "running"; item.Attempts++; item.StartedAt = Now(); item.Error = null; Save(data);
                }
                try
                {
                    // The fetch runs outside the lock, so one job's workers fetch concurrently.
                    var json = await fetch(item.Guid, data.Dist, data.IncludeOrders);
                    var bytes = System.Text.Encoding.UTF8.GetBytes(json);
                    if (bytes.Length > MaxRoleBytes) throw new InvalidDataException("A role result exceeds 8 MiB.");
                    using var doc = JsonDocument.Parse(json);
                    // GetProperty throws when request or loaded is missing, and the catch records
                    // that as the item's failure.
                    var request = doc.RootElement.GetProperty("request");
                    var loaded = doc.RootElement.GetProperty("loaded");
                    // A result fails when request status is not ok, loaded status is malformed, or
                    // the root has hard_refused set to true.
                    bool fail = StatusOf(request) != "ok" || StatusOf(loaded) == "malformed" || Flag(doc.RootElement, "hard_refused");
                    // Only results to be published take a semaphore slot, and the finally releases
                    // only when one was taken.
                    if (!fail) await exports.WaitAsync();
                    try
                    {
                        string published;
                        long size;
                        lock (work.Mutex)
                        {
                            if (Canceled()) return;
                            // continue leaves the lock and runs the finally before the next claim.
                            if (fail) { item.Status = "failed"; item.Error = "Role diagnostic or result status failed."; Save(data); continue; }
                            published = RoleFile(data.Id, item.Guid);
                            var tmp = published + "." + Thread.CurrentThread.ManagedThreadId + "." + Guid.NewGuid().ToString("N") + ".tmp";
                            // WriteAllText emits UTF-8 without a BOM, so the length must equal the
                            // encoded byte count; the move never overwrites, so an existing result
                            // file makes the item fail.
                            try { File.WriteAllText(tmp, json); size = new FileInfo(tmp).Length; if (size != bytes.Length || size > MaxRoleBytes) throw new InvalidDataException("Role artifact size mismatch."); File.Move(tmp, published, false); }
                            finally { if (File.Exists(tmp)) File.Delete(tmp); }
                            item.Status = "success"; item.FinishedAt = Now(); item.Sha256 = Hash(bytes); item.Bytes = (int)size; item.EvidenceWarnings = Array.Empty<string>(); work.Bytes += size; Save(data);
                        }
                    }
                    finally { if (!fail) exports.Release(); }
                }
                catch (Exception ex)
                {
                    // A fetch, parse or write error fails only this item and the worker moves on,
                    // except that TaskCanceledException ends this worker.
                    lock (work.Mutex) { item.Status = "failed"; item.Error = ex.Message; Save(data); }
                    if (ex is TaskCanceledException) return;
                }
            }
        }
        try
        {
            await Task.WhenAll(Enumerable.Range(0, data.Workers).Select(_ => Worker()));
            // A new GUID in the name means a resumed job writes a fresh archive instead of reusing
            // an older one.
            var archive = Path.Combine(Dir(data.Id), "roles-" + Guid.NewGuid().ToString("N") + ".zip");
            if (data.Items.Any(i => i.Status == "success"))
            {
                await using var stream = new FileStream(archive + ".tmp", FileMode.CreateNew, FileAccess.Write, FileShare.None, 81920, true);
                // leaveOpen keeps the stream usable after the zip's disposal writes its directory;
                // the stream is closed before the move, so the final name only appears once the
                // archive is complete.
                using (var zip = new System.IO.Compression.ZipArchive(stream, System.IO.Compression.ZipArchiveMode.Create, true))
                    foreach (var item in data.Items.Where(i => i.Status == "success"))
                    {
                        var entry = zip.CreateEntry(item.Guid + ".analysis.json", System.IO.Compression.CompressionLevel.Fastest);
                        using var dest = entry.Open();
                        await using var src = new FileStream(RoleFile(data.Id, item.Guid), FileMode.Open, FileAccess.Read, FileShare.Read, 81920, true);
                        await src.CopyToAsync(dest);
                    }
                await stream.DisposeAsync();
                File.Move(archive + ".tmp", archive, false);
                data.Archive = Path.GetFileName(archive);
                using var hash = SHA256.Create();
                await using var archiveStream = new FileStream(archive, FileMode.Open, FileAccess.Read, FileShare.Read, 81920, true);
                // The hash is computed from the moved archive as read back from disk.
                data.ArchiveSha256 = Convert.ToHexString(await hash.ComputeHashAsync(archiveStream)).ToLowerInvariant();
            }
            // Cancellation takes precedence; otherwise three items with two successes end as
            // partial.
            data.Status = Canceled() ? "canceled" : data.Items.All(i => i.Status == "success") ? "completed" : "partial";
        }
        catch (Exception ex) { data.Status = "failed"; data.Error = ex.Message; }
        finally
        {
            // A failed final save goes only to onError, whose own exceptions are swallowed, and
            // the lease and active slot are released in every case.
            try { Save(data); }
            catch (Exception ex) { try { onError?.Invoke(ex); } catch { } }
            finally { work.Lease.Dispose(); lock (sync) active.Remove(data.Id); }
        }
    }
}

/// <summary>
/// Scanned counts every call, and Invalid counts rejected rows and rows whose category was
/// replaced.
/// </summary>
public sealed class RoleAnalysisOrderLedger
{
    public long Scanned { get; private set; }
    public long Invalid { get; private set; }
    private readonly Dictionary<string, Total> totals = new(StringComparer.Ordinal);
    /// <summary>
    /// Sorted by sandbox, false first, then currency; each read builds a new array.
    /// </summary>
    public IReadOnlyCollection<Total> Totals => totals.Values.OrderBy(v => v.Sandbox).ThenBy(v => v.Currency).ToArray();
    public void Add(int state, string currency, long dealPrice, bool sandbox, string category)
    {
        Scanned++;
        // Only states 2, 5 and 6 are totaled; other states are just scanned.
        if (state is not (2 or 5 or 6)) return;
        currency = (currency ?? string.Empty).Trim().ToUpperInvariant();
        // Currency is trimmed and uppercased, so " usd " becomes USD; a currency that is not three
        // characters or a negative price is counted invalid and skipped.
        if (currency.Length != 3 || dealPrice < 0) { Invalid++; return; }
        // An unrecognized category still counts toward totals, under unknown, while also raising
        // Invalid.
        if (category is not ("direct" or "credit" or "simulated")) { Invalid++; category = "unknown"; }
        // For example, sandbox true with USD and credit gives the key 1:USD:credit.
        var key = (sandbox ? "1:" : "0:") + currency + ":" + category;
        if (!totals.TryGetValue(key, out var row)) totals.Add(key, row = new Total { Currency = currency, Sandbox = sandbox, Category = category });
        // Checked arithmetic throws OverflowException instead of wrapping.
        row.PurchaseCount = checked(row.PurchaseCount + 1);
        row.Gross = checked(row.Gross + dealPrice);
        // A state 5 order counts in both gross and refund, so buying 1000 and refunding 300 gives
        // a Net of 700.
        if (state == 5) { row.RefundCount = checked(row.RefundCount + 1); row.Refund = checked(row.Refund + dealPrice); }
    }
    public sealed class Total
    {
        public string Currency { get; internal set; }
        public string Category { get; internal set; }
        public bool Sandbox { get; internal set; }
        public long PurchaseCount { get; internal set; }
        public long Gross { get; internal set; }
        public long RefundCount { get; internal set; }
        public long Refund { get; internal set; }
        public long Net => checked(Gross - Refund);
    }
}
