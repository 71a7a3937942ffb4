namespace ETModel
{
    /// <summary>
    /// 账号服: registers, logs in and verifies accounts (AccountServerComponentSystem), kept in the
    /// account Redis.
    /// </summary>
    public class AccountServerComponent : SingleComponent<AccountServerComponent>
    {
    }
}
