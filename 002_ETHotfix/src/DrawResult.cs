/*
 * A value-type draw result of five int fields, copied whenever assigned or passed.
 */
namespace ETHotfix
{
    public struct DrawResult
    {
        public int GuardNormal;
        public int GuardSpecial;
        public int OrangeSSS;
        public int Dimming;
        public int OrangeSS;
    }
}
