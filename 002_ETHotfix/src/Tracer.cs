using System.Collections.Generic;
using System.Diagnostics;
using ETModel;

namespace ETHotfix
{
    /// <summary>
    /// Traces for looking into a running server, each off until switched on: player commands (by
    /// message id, and the time each step of a command took), logins (by account), inner and area
    /// messages, stores and the HTTP servers.
    /// </summary>
    public static class Tracer
    {
        public static readonly CommandTracer Command = new CommandTracer();
        public static readonly KeyTracer Login = new KeyTracer("Login");
        public static readonly MessageTracer Inner = new MessageTracer("Inner");
        public static readonly MessageTracer Area = new MessageTracer("Area");
        public static readonly StoreTracer Store = new StoreTracer();
        public static readonly HttpTracer Http = new HttpTracer();

        private static string Format(string format, object[] args)
        {
            return args == null || args.Length == 0 ? format : string.Format(format, args);
        }

        public class MessageTracer
        {
            private readonly string name;

            public bool Enabled;

            public MessageTracer(string name)
            {
                this.name = name;
            }

            public void Trace(string format, params object[] args)
            {
                if (this.Enabled)
                {
                    Log.Info($"[{this.name}] {Format(format, args)}");
                }
            }

            /// <summary>
            /// The inner command's name, e.g. 7001/CMD_L2G_CREATE_ROLE.
            /// </summary>
            public string GetName(ushort msgId)
            {
                return SingleComponent<InnerCommandComponent>.Instance?.TryGetValue(msgId, out AInnerCommand command) == true
                        ? $"{msgId}/{command.GetType().Name}" : $"{msgId}/unknow";
            }
        }

        /// <summary>
        /// Traces by a key (an account, a player): the messages and, between BeginSample and
        /// EndSample, how long each step took since the one before.
        /// </summary>
        public class KeyTracer
        {
            private readonly string name;
            private readonly Dictionary<string, (Stopwatch Watch, List<string> Steps)> samples = new Dictionary<string, (Stopwatch, List<string>)>();

            public bool Enabled;

            public KeyTracer(string name)
            {
                this.name = name;
            }

            public void Trace(string key, string format, params object[] args)
            {
                if (this.Enabled)
                {
                    Log.Info($"[{this.name}] {key}: {Format(format, args)}");
                }
            }

            public void BeginSample(string key, string label = null)
            {
                if (this.Enabled && key != null)
                {
                    this.samples[key] = (Stopwatch.StartNew(), new List<string> { label });
                }
            }

            public void Sample(string key, string label)
            {
                if (key != null && this.samples.TryGetValue(key, out var sample))
                {
                    sample.Steps.Add($"{label}:{sample.Watch.ElapsedMilliseconds}ms");
                    sample.Watch.Restart();
                }
            }

            public void EndSample(string key)
            {
                if (key != null && this.samples.Remove(key, out var sample))
                {
                    Log.Info($"[{this.name}] {key}: {string.Join(" ", sample.Steps)} end:{sample.Watch.ElapsedMilliseconds}ms");
                }
            }
        }

        /// <summary>
        /// Player commands: those whose arguments are logged (Available) and those not logged at
        /// all (Silent), by message id.
        /// </summary>
        public class CommandTracer : KeyTracer
        {
            public readonly HashSet<ushort> Available = new HashSet<ushort>();
            public readonly HashSet<ushort> Silent = new HashSet<ushort>();

            public CommandTracer() : base("Command")
            {
            }

            public bool IsAvailable(ushort msgId)
            {
                return this.Available.Contains(msgId);
            }

            public bool IsSilent(ushort msgId)
            {
                return this.Silent.Contains(msgId);
            }

            public void Trace(string format, params object[] args)
            {
                if (this.Enabled)
                {
                    Log.Info($"[Command] {Format(format, args)}");
                }
            }
        }

        public class StoreTracer
        {
            public bool Enabled;

            /// <summary>
            /// Test servers take sandbox payments while this is on.
            /// </summary>
            public bool EnableSandbox;

            public void Trace(string store, string format, params object[] args)
            {
                if (this.Enabled)
                {
                    Log.Info($"[Store] {store}: {Format(format, args)}");
                }
            }
        }

        public class HttpTracer
        {
            public bool EnableTrace;
            public bool EnableCheckLogin;
            public bool EnableCheckVersion;
            public bool EnableEmall;
        }
    }
}
