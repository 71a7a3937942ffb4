// Stand-in for the NPBehave library's NPBehaveData (no registry serves the library): the data a
// behaviour tree is made from, read from its json file. Only what the server reads: args, the
// tree's own settings (the server's BehaveInfo), and root, the tree's top node as the game's node
// data holds it (the server's ANPNodeDataBase, which makes the running nodes).
namespace NPBehave
{
    public class NPBehaveData
    {
        public object args;

        public object root;
    }
}
