/*
 * Carries one read-only snapshot of hotfix unload counts, memory sizes in bytes and two
 * debug-symbol switches, all fixed when it is built.
 */
namespace ETModel
{
    /// <summary>
    /// What DllHelper reports of the hotfix generations it unloaded and of the process memory.
    /// PrivateMemoryBytes is -1 where it was not asked for.
    /// </summary>
    public sealed class HotfixLoadContextStatus
    {
        /// <summary>
        /// The counts come first, then the memory figures in bytes, then the two flags, in the same
        /// order as the constructor takes them.
        /// </summary>
        public long UnloadedContexts { get; }
        public int AliveUnloadedContexts { get; }
        public long TotalManagedMemoryBytes { get; }
        public long WorkingSetBytes { get; }
        public long PrivateMemoryBytes { get; }
        public long HeapSizeBytes { get; }
        public long TotalCommittedBytes { get; }
        public long FragmentedBytes { get; }
        public bool PdbLoadingEnabled { get; }
        public bool EmbeddedPdbEnabled { get; }

        /// <summary>
        /// Every value is given here and the properties have no setters, so a fresh reading needs a
        /// new instance rather than changes to this one.
        /// </summary>
        public HotfixLoadContextStatus(long unloadedContexts, int aliveUnloadedContexts, long totalManagedMemoryBytes, long workingSetBytes,
        long privateMemoryBytes, long heapSizeBytes, long totalCommittedBytes, long fragmentedBytes, bool pdbLoadingEnabled, bool embeddedPdbEnabled)
        {
            this.UnloadedContexts = unloadedContexts;
            this.AliveUnloadedContexts = aliveUnloadedContexts;
            this.TotalManagedMemoryBytes = totalManagedMemoryBytes;
            this.WorkingSetBytes = workingSetBytes;
            this.PrivateMemoryBytes = privateMemoryBytes;
            this.HeapSizeBytes = heapSizeBytes;
            this.TotalCommittedBytes = totalCommittedBytes;
            this.FragmentedBytes = fragmentedBytes;
            this.PdbLoadingEnabled = pdbLoadingEnabled;
            this.EmbeddedPdbEnabled = embeddedPdbEnabled;
        }
    }
}
