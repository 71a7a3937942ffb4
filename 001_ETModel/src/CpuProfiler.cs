namespace ETModel
{
    /// <summary>
    /// Handed to each HTTP handler method beside its request; the handlers take it and read
    /// nothing from it.
    /// </summary>
    public class CpuProfiler
    {
    }
}
