/*
 * Lists the kinds of coroutine lock, one member per kind.
 */
namespace ETModel
{
    public enum CoroutineLockType
    {
        DB,
        Account,
        Login,
        Player,
        UserData,
        Order,
    }
}
