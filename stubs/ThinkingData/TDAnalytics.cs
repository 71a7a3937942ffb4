// Stand-in for the ThinkingData analytics SDK's client (no registry serves the SDK, and the
// analytics service is not reachable from here). The server only holds a reference to it.
namespace ThinkingData.Analytics
{
    public class TDAnalytics
    {
    }
}
