using System;
using System.Diagnostics;
using System.Net;
using System.Net.Http;
using ETHotfix;
using ETModel;
using Xunit;

namespace Tests
{
    public partial class LoginTests
    {
        private static DData RoleCommand(NetOuterComponent client, Session gate, long actorId, ushort msgId, DData args)
        {
            G2C_Common reply = (G2C_Common) Call(client, gate, new C2G_Common { ActorId = actorId, MsgId = msgId, Data = args.ToProtoBytes(), Cookie = 1 });
            return DData.FromProtoBytes(reply.Data);
        }

        /// <summary>
        /// The dists' HTTP server lists an account's roles by dist (its login history, then the login server's 4010 and the
        /// game server's role); an account that never logged in has none.
        /// </summary>
        [Fact]
        public void LoadRolesListsTheRoleOfAnAccountByDist()
        {
            IPEndPoint outer = FreeEndPoint();
            string http = $"http://{FreeEndPoint()}";
            using Process server = StartServer(outer, out NetOuterComponent client, http);
            try
            {
                string account = "none:" + Guid.NewGuid().ToString("N");
                DData role = LoginToGate(client, client.Create(outer), account, out _);
                using HttpClient web = new HttpClient();
                DData roles = DData.RestoreJson(web.GetStringAsync($"{http}/Dist/LoadRoles?account={account}").Result);
                Assert.Equal(role.QueryString("guid"), roles.QueryData("1").QueryString("id"));
                Assert.Equal("{}", web.GetStringAsync($"{http}/Dist/LoadRoles?account=none:nobody{account}").Result);
                client.Dispose();
            }
            finally
            {
                server.Kill(true);
            }
        }

        /// <summary>
        /// The zk mall, as its store's server calls it signed with the mall's secret: a role made by a zk: account is
        /// listed for its user id and gets an order of the mall's product; a request with another sign is refused.
        /// </summary>
        [Fact]
        public void TheZkMallListsItsUsersRoleAndBuildsItsOrder()
        {
            IPEndPoint outer = FreeEndPoint();
            string http = $"http://{FreeEndPoint()}";
            using Process server = StartServer(outer, out NetOuterComponent client, http, @", ""Connection"": ""mongodb://127.0.0.1:27018""");
            try
            {
                string user = Guid.NewGuid().ToString("N");
                string guid = LoginToGate(client, client.Create(outer), "zk:" + user, out _).QueryString("guid");
                using HttpClient web = new HttpClient();
                DData Get(string query, string signed) => DData.RestoreJson(web.GetStringAsync($"{http}/zkmall/{query}&sign={Security.MD5(signed + "<ZK_MALL_SECRET>")}").Result);

                DData roles = Get($"roles?user_id={user}", $"user_id={user}");
                Assert.Equal(0, roles.QueryInt("ret", -1));
                Assert.Equal(guid, roles.QueryDataList("data")[0].QueryString("role_id"));
                Assert.Equal(1001, Get($"roles?user_id={user}", $"user_id={user}x").QueryInt("ret"));
                DData order = Get($"newOrder?role_id={guid}&product_id=zk_gem60", $"product_id=zk_gem60&role_id={guid}");
                Assert.Equal(0, order.QueryInt("ret", -1));
                Assert.False(string.IsNullOrEmpty(order.QueryData("data").QueryString("out_trace_no")));
                client.Dispose();
            }
            finally
            {
                server.Kill(true);
            }
        }

        /// <summary>
        /// A role binds another account of its channel (CMD_ACCOUNT_BIND through the login server's 4013): that account
        /// then logs in to the same role; binding it again is refused, as the account has a role on the dist.
        /// </summary>
        [Fact]
        public void AnAccountBoundToARoleLogsInToThatRole()
        {
            IPEndPoint outer = FreeEndPoint();
            using Process server = StartServer(outer, out NetOuterComponent client);
            try
            {
                string account = "none:" + Guid.NewGuid().ToString("N"), other = account + "b";
                long actorId = LoginToGate(client, client.Create(outer), account, out Session gate).QueryLong("uid");
                Assert.Null(RoleCommand(client, gate, actorId, MSGID.CMD_ACCOUNT_BIND, new DData("account", other)).QueryString(ResponseUtil.ErrorKey));
                Assert.Equal("User_Role_Regiested", RoleCommand(client, gate, actorId, MSGID.CMD_ACCOUNT_BIND, new DData("account", other)).QueryString(ResponseUtil.ErrorKey));
                Assert.Equal(actorId, LoginToGate(client, client.Create(outer), other, out _).QueryLong("uid"));
                client.Dispose();
            }
            finally
            {
                server.Kill(true);
            }
        }
    }
}
