/*
 * Account-server HTTP handler deriving from AHttpHandler, adding no members of its own.
 */
using ETModel;

namespace ETHotfix
{
    public class HttpAccountServer: AHttpHandler
    {
    }
}
