/*
 * Runs the account server: it registers accounts in the Redis account store, checks passwords and
 * issues tokens at login, verifies those tokens for other servers, stores real-name data, and
 * tracks online time and charges for anti-addiction. Each per-account operation first awaits
 * GetOrLoad. It then hands a local function to Dispatch under the account key, where the in-memory
 * user is preferred and the loaded copy is only added when none is held. Local functions report
 * back by assigning a captured result, which the outer method returns once Dispatch completes.
 */
using System;
using System.Text.RegularExpressions;
using ETModel;

namespace ETHotfix
{
	public static class AccountServerComponentSystem
	{
		private const string SIGN_KEY = "SIGN_KEY_PLACEHOLDER";
		/// <summary>
		/// Token lifetime in the units of DateMgr.Game.Now. With TokenTime 1000 and now 260300,
		/// 1000 + 259200 = 260200 &lt; 260300, so Login issues a new token.
		/// </summary>
		private const int TOKEN_TIME = 259200;

		/// <summary>
		/// Built-in root account. Register refuses this name, and Login accepts it with ROOT_KEY
		/// without loading anything, answering with a GM user whose id is ROOT_ID.
		/// </summary>
		private const string ROOT = "syroot";
		private const string ROOT_ID = "5B5fUQEd8uw";
		private const string ROOT_KEY = "ROOT_KEY_PLACEHOLDER";
		/// <summary>
		/// Stamped on every user that BuildUser creates.
		/// </summary>
		private const int APP_ID = 0;
		private const int CHANNEL = 999;

		public static async ETTask<DData> Register(this AccountServerComponent self, string account, string password)
		{
			try
			{
				if (ROOT == account)
				{
					return ResponseUtil.CommonError("User_Create_Wrongful");
				}

				// SetHashIfNotExistsAsync on the "account" field claims the hash key. False means
				// the key already holds an account, so registration stops before any other field
				// is written.
				var hashId = ChannelHelper.FormatAccount(account, GameChannel.None);
				if (!await Redis.ACCOUNT.SetHashIfNotExistsAsync(hashId, "account", Redis.Serialize(account)))
				{
					return ResponseUtil.CommonError("User_Account_Registed");
				}

				await DoRegister(self, hashId, account, password);
			}
			catch (Exception e)
			{
				Log.Error(e);
				return ResponseUtil.CommonError("Server_Error");
			}
			return ResponseUtil.Success;
		}

		/// <summary>
		/// 注册新玩家 [异步]
		/// </summary>
		private static async ETTask DoRegister(this AccountServerComponent self,
			string hashId, string account, string password,
			string idCard = null, string name = null, bool isGm=false)
		{
			// The userId is RadixHelper.UID applied to a freshly generated id, not to the account
			// name.
			var user = BuildUser(account, password, RadixHelper.UID(IdGenerater.GenerateId()), isGm);
			// Real-name fields are written only when idCard is non-empty. rname is then stored as
			// given, even if null.
			if (!string.IsNullOrEmpty(idCard))
			{
				user.Set("idCard", idCard);
				user.Set("rname", name);
			}

			await Redis.ACCOUNT.SafeSaveDDataAsync(hashId, user);
		}

		private static DData BuildUser(string account, string password, string userId, bool isGm)
		{
			var user = new DData();
			user.Set("account", account);
			user.Set("password", password);
			user.Set("userId", userId);
			user.Set("appId", APP_ID);
			user.Set("channelId", CHANNEL);
			user.Set("createTime", DateMgr.Game.Now);
			user.Set("isGm", isGm);

			return user;
		}

		private static DData GetRootUser()
		{
			// Wrapped under "user" like a normal login, but with no token and no "auth" field.
			return new DData("user", BuildUser(ROOT, ROOT_KEY, ROOT_ID, true));
		}

		// 查找玩家信息 如果仍未缓存，尝试通过外部缓存
		private static User RestoreCachedUser(string account, User cached)
		{
			// The in-memory entry wins over the copy loaded before Dispatch, so changes already
			// held in memory are not replaced. Returns null only when neither exists.
			var user = SingleComponent<AccountUserComponent>.Instance.Get(account);
			if (user == null && cached != null)
			{
				SingleComponent<AccountUserComponent>.Instance.Add(cached);
				user = cached;
			}

			return user;
		}

		public static async ETTask<DData> Login(this AccountServerComponent self, string account, string password)
		{
			// Stress mode skips storage entirely. userId equals the account, and the token is a
			// checksum salted with "stress", so VerifyLoginNone's stress path pairs with it.
			if (App.Options.IsStressMode)
			{
				var user = BuildUser(account, password, account, false);
				user.Set("token", Security.MakeChecksum(account, SIGN_KEY, "stress"));
				user.Set("tokent", DateMgr.Game.Now);
				return new DData("user", user);
			}

			try
			{
				if (account == ROOT && password == ROOT_KEY)
				{
					return GetRootUser();
				}

				// Login formats the raw account into the storage key, whereas the verify and
				// report methods take an already formatted key.
				var accountKey = ChannelHelper.FormatAccount(account, GameChannel.None);
				var cached = await SingleComponent<AccountUserComponent>.Instance.GetOrLoad(accountKey);

				DData result = null;
				async ETTask CheckLogin()
				{
					var user = RestoreCachedUser(accountKey, cached);

					if (user == null)
					{
						result = ResponseUtil.CommonError("User_Account_Null");
						return;
					}
					if (password != user.Password)
					{
						result = ResponseUtil.CommonError("User_Password_Wrong");
						return;
					}

					var now = DateMgr.Game.Now;
					// A token is only replaced after it expires, so a client that logs in again
					// within the lifetime keeps the same token.
					if (user.TokenTime + TOKEN_TIME < now)
					{
						user.Token = Security.MakeChecksum(user.UserId, SIGN_KEY, RandomX.RandInt64());
					}
					// TokenTime is refreshed on every successful login, so the lifetime counts
					// from the latest login rather than from issue.
					user.TokenTime = now;

					// Flushed before the response is built, so the stored token matches the one
					// returned.
					await SingleComponent<AccountUserComponent>.Instance.FlushAsync(user);

					result = new DData();
					result.Set("user", user.GetReadOnlyData());
					result.Set("auth", App.EnableAntiAddiction);
				}

				await SingleComponent<AccountUserComponent>.Instance.Dispatch(accountKey, CheckLogin);
				return result;
			}
			catch (Exception e)
			{
				Log.Error(e);
				return ResponseUtil.CommonError("Server_Error");
			}
		}

		// 玩家实名认证
		public static async ETTask<DData> AuthRealName(this AccountServerComponent self,
			string account, string userId, string token, string idCard, string name)
		{
			try
			{
				// Starts as Success and is overwritten only by an early error return inside
				// RealName.
				var result = ResponseUtil.Success;
				var accountKey = ChannelHelper.FormatAccount(account, GameChannel.None);
				var cached = await SingleComponent<AccountUserComponent>.Instance.GetOrLoad(accountKey);

				async ETTask RealName()
				{
					var user = RestoreCachedUser(accountKey, cached);

					if (user == null)
					{
						result = ResponseUtil.CommonError("User_Account_Null");
						return;
					}

					var errCode = CheckToken(user, userId, token);
					if (errCode != null)
					{
						result = ResponseUtil.CommonError(errCode);
						return;
					}

					if (!IDCardInfo.IsValid(idCard))
					{
						result = ResponseUtil.CommonError("Anti_IDCard_CheckFailed");
						return;
					}

					// The name must start and end with a CJK ideograph in U+4E00–U+9FA5. The
					// middle may also contain '·' or '|', because '|' inside a character class is
					// literal. "张三" passes; a single character fails. A null name makes
					// Regex.IsMatch throw, which ends as Server_Error.
					if (!Regex.IsMatch(name, @"^[\u4E00-\u9FA5][\u4E00-\u9FA5|·]*[\u4E00-\u9FA5]$"))
					{
						result = ResponseUtil.CommonError("Anti_Name_CheckFailed");
						return;
					}

					user.IDCard = idCard;
					user.RealName = name;

					await SingleComponent<AccountUserComponent>.Instance.FlushAsync(user);
				}

				await SingleComponent<AccountUserComponent>.Instance.Dispatch(accountKey, RealName);
				return result;
			}
			catch (Exception e)
			{
				Log.Error(e);
				return ResponseUtil.CommonError("Server_Error");
			}
        }

		public static async ETTask<DData> VerifyLogin(this AccountServerComponent self, string gameAccount, string userId, string token)
		{
			// 分平台与自有账号处理
            var channel = ChannelHelper.GetChannelType(gameAccount);
            if (channel == GameChannel.None)
            {
				return await VerifyLoginNone(self, gameAccount, userId, token);
            }

			return ResponseUtil.Success;
        }

		// 验证自有账号Token --> DData（包含了user数据和实体健康限制等，将有用的一些东西传给gate给其它服务器使用）
		private static async ETTask<DData> VerifyLoginNone(this AccountServerComponent self, string account, string userId, string token)
		{
			if (App.Options.IsStressMode)
			{
				// No token check in stress mode: the caller's account and userId are echoed back.
				var cage = new DData("account", account, "userId", userId);
				return new DData("user", cage);
			}

			try
			{
                var cached = await SingleComponent<AccountUserComponent>.Instance.GetOrLoad(account);

				DData result = null;
				async ETTask CheckLogin()
				{
					var user = RestoreCachedUser(account, cached);
					if (user == null)
					{
						result = ResponseUtil.CommonError("User_Account_Null");
						return;
					}
					// The token is checked before anti-addiction, so a wrong token is reported
					// even for a restricted minor.
					var errCode = CheckToken(user, userId, token);
					if (errCode != null)
					{
						result = ResponseUtil.CommonError(errCode);
					}
					else
					{
						// The anti-addiction check is measured from today's start time. On success
						// the gate receives ExportForUser data rather than the read-only data that
						// Login returns.
						errCode = AntiAddictionSystem.CheckAntiAddiction(SingleComponent<AntiAddictionComponent>.Instance, user, DateMgr.Game.GetDayStartTime());
						result = errCode != null ? ResponseUtil.CommonError(errCode) : new DData("user", user.ExportForUser());
					}

					// Nothing here awaits, so this keeps the local function in the async form that
					// Dispatch takes.
					await ETTask.CompletedTask;
				}

				await SingleComponent<AccountUserComponent>.Instance.Dispatch(account, CheckLogin);
				return result;

			}
			catch (Exception e)
			{
				Log.Error(e);
				return ResponseUtil.CommonError("Server_Error");
			}
		}

		/// <summary>
		/// Returns an error code, or null when both match. userId is compared first.
		/// </summary>
		private static string CheckToken(User user, string userId, string token)
		{
			if (userId != user.UserId)
			{
				return "User_Wrong_UserId";
			}
			if (token != user.Token)
			{
				return "User_Wrong_Token";
			}
			return null;
		}

		public static async ETTask ReportLogin(this AccountServerComponent self, string account, long uid, int distId)
		{
			// With anti-addiction off, login reporting does nothing at all.
			if (!App.EnableAntiAddiction)
				return;

			var cached = await SingleComponent<AccountUserComponent>.Instance.GetOrLoad(account);

			async ETTask DoUpdate()
			{
				var user = SingleComponent<AccountUserComponent>.Instance.Get(account);
				if (user == null)
				{
					user = cached;
					if (user == null)
					{
						return;
					}

					SingleComponent<AccountUserComponent>.Instance.Add(user);
				}

				// Adults are not tracked, so their session fields are never set here.
				if (user.IsAdult)
				{
					return;
				}

				// Online time is updated before the session owner changes.
				AccountUserComponentSystem.UpdateOnline(SingleComponent<AccountUserComponent>.Instance, user, DateMgr.Game.Now);

				// When another player id is already online on this account, command 7003 goes to
				// the recorded dist with the previous uid before the new session replaces it.
				if (user.IsOnline && user.LoginPlayer != uid)
				{
					InnerCommand.Post(user.LoginDist, 7003, new DData("uid", user.LoginPlayer));
				}

				user.LoginDist = distId;
				user.LoginPlayer = uid;

				await SingleComponent<AccountUserComponent>.Instance.FlushAsync(user);
			}

			await SingleComponent<AccountUserComponent>.Instance.Dispatch(account, DoUpdate);
		}

		public static async ETTask ReportLogout(this AccountServerComponent self, string account, long uid)
		{
			// With anti-addiction off, nothing is loaded; the account is only logged out inside
			// Dispatch.
			if (!App.EnableAntiAddiction)
			{
				await SingleComponent<AccountUserComponent>.Instance.Dispatch(account, Logout);
				return;
			}

			var cached = await SingleComponent<AccountUserComponent>.Instance.GetOrLoad(account);

			// Local functions are declared below, which C# allows because they are in scope across
			// the whole method.
			await SingleComponent<AccountUserComponent>.Instance.Dispatch(account, DoUpdate);

            async ETTask DoUpdate()
			{
				var user = SingleComponent<AccountUserComponent>.Instance.Get(account);
				if (user == null)
				{
					user = cached;
					if (user == null)
					{
						return;
					}

					SingleComponent<AccountUserComponent>.Instance.Add(user);
				}

				// Adults are logged out at once, without an online update or flush.
				if (user.IsAdult)
				{
					AccountUserComponentSystem.Logout(SingleComponent<AccountUserComponent>.Instance, account);
					return;
				}

				AccountUserComponentSystem.UpdateOnline(SingleComponent<AccountUserComponent>.Instance, user, DateMgr.Game.Now);

				// Session fields are cleared only when the logout is for the player recorded as
				// logged in, so a late logout from an older session leaves a newer login intact.
				if (user.LoginPlayer == uid)
				{
					user.LoginDist = 0;
					user.LoginPlayer = 0;
				}
                await SingleComponent<AccountUserComponent>.Instance.FlushAsync(user);

				// Logout runs only after the flush, and only when the user is no longer online
				// after the update.
				if (user.IsAdult || !user.IsOnline)
				{
					AccountUserComponentSystem.Logout(SingleComponent<AccountUserComponent>.Instance, account);
				}
			}

			async ETTask Logout()
			{
                AccountUserComponentSystem.Logout(SingleComponent<AccountUserComponent>.Instance, account);
				await ETTask.CompletedTask;
            }
		}

		// 充值消费上报
		public static async ETTask ReportCharge(this AccountServerComponent self, string account, int amount)
		{
			if (!App.EnableAntiAddiction)
				return;

			var cached = await SingleComponent<AccountUserComponent>.Instance.GetOrLoad(account);

			async ETTask DoUpdate()
			{
				var user = SingleComponent<AccountUserComponent>.Instance.Get(account);
				if (user == null)
				{
					user = cached;
					if (user == null)
					{
						return;
					}

					SingleComponent<AccountUserComponent>.Instance.Add(user);
				}

				if (user.IsAdult)
				{
					return;
				}

				// Charges are accumulated only for minors, after the adult check above.
				AccountUserComponentSystem.UpdateCharge(SingleComponent<AccountUserComponent>.Instance, user, amount);

				await SingleComponent<AccountUserComponent>.Instance.FlushAsync(user);
			}

			await SingleComponent<AccountUserComponent>.Instance.Dispatch(account, DoUpdate);
		}

		public static async ETTask<DData> GMRegister(this AccountServerComponent self,
			string account, string password, string idCard, string name)
		{
			try
			{
				var hashId = ChannelHelper.FormatAccount(account, GameChannel.None);
				// An existing account counts as success when the stored password matches, so
				// repeating the same GM registration is accepted. The stored record, including its
				// isGm flag, is left unchanged.
				if (!await Redis.ACCOUNT.SetHashIfNotExistsAsync(hashId, "account", Redis.Serialize(account)))
				{
					var userInfo = await Redis.ACCOUNT.LoadDDataAsync(hashId);
					if (userInfo.QueryString("password") != password)
					{
						return ResponseUtil.CommonError("User_Account_Registed");
					}
				}
				else
				{
					// New accounts made here are GM users and carry the id card and name.
					await DoRegister(self, hashId, account, password, idCard, name, true);
				}
			}
			catch (Exception e)
			{
				Log.Error(e);
				return ResponseUtil.CommonError("Server_Error");
			}
			return ResponseUtil.Success;
		}
	}
}
