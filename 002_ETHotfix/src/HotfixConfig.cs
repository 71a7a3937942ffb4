using NLog;

namespace ETHotfix
{
}
