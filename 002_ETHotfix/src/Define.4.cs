using System.Timers;
using ETModel;
using Timer = System.Timers.Timer;

namespace ETHotfix
{
}
