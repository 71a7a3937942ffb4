// Stand-in for the NPBehave library's NPBehaveData (no registry serves the library): the data a
// behaviour tree is made from, read from its json file. Only what the server reads: args, the
// tree's own settings (the server's BehaveInfo).
namespace NPBehave
{
    public class NPBehaveData
    {
        public object args;
    }
}
