// Stand-in for a login channel's sign-in service (an SDK's, behind ILoginChannel), which is not
// part of the project and not rebuilt here. It takes every account of the channel code it is
// registered under, with no sign-in check of its own, hands back the account's data as the login
// and game servers read it (account, userId, appId, channelId), and ignores the login/logout
// reports. It passes no other check: the login server's own checks stay in force.
using ETModel;

namespace LoginChannel
{
    public class StandInLoginChannel : ILoginChannel
    {
        private readonly GameChannel channel;
        private readonly string code;

        public StandInLoginChannel(GameChannel channel)
        {
            this.channel = channel;
            this.code = ChannelHelper.Foramt(channel);
        }

        public ETTask<string> CheckLogin(string account, int distId, DData args)
        {
            if (ChannelHelper.GetChannel(account) != this.code)
            {
                return ETTask.FromResult("Server_Login_Bad_Channel");
            }

            args.Set("_user", this.BuildUser(account));
            return ETTask.FromResult<string>(null);
        }

        public ETTask<DData> Login(DData data)
        {
            string account = data?.QueryString("account");
            if (string.IsNullOrEmpty(account))
            {
                // ResponseUtil.CommonError's form (the Hotfix's): the error key under "_err".
                return ETTask.FromResult(new DData("_err", "Data_Error"));
            }

            return ETTask.FromResult(new DData("user", this.BuildUser(ChannelHelper.FormatAccount(account, this.channel))));
        }

        public void ReportLogin(Player player)
        {
        }

        public void ReportLogout(Player player)
        {
        }

        // The keys of the account server's users (User): appId 0 as the account server's; channelId
        // is the GameChannel, as ChannelComponent.Get(int?) maps User.Channel back to this channel.
        private DData BuildUser(string account)
        {
            return new DData("account", account, "userId", ChannelHelper.GetAccount(account), "appId", 0, "channelId", (int)this.channel);
        }
    }
}
