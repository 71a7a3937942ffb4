using ETModel;

namespace ETHotfix
{
    public static class AHttpHandlerExtension
    {
        /// <summary>
        /// Marks a step of a request the handler has done (the profiler handed to it keeps nothing):
        /// logged while the HTTP trace is on.
        /// </summary>
        public static void Sample(this AHttpHandler self, CpuProfiler profiler, string label)
        {
            if (Tracer.Http.EnableTrace)
            {
                Log.Info($"[Http] {self.GetType().Name}: {label}");
            }
        }
    }
}
