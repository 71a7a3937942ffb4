/*
 * Serves the admin HTTP endpoints under /admin/ on Manager processes. The login endpoint passes
 * the account, password and client IP to WebAdminSystem.Login, logout ends the token's user, and
 * api/ forwards a named call to WebAdminSystem.Execute for the user that owns the request's token.
 */
using System;
using System.Net;
using ETModel;
using Newtonsoft.Json;

namespace ETHotfix
{
	[HttpHandler(AppType.Manager, "/admin/")]
	public class HttpAdminServer : AHttpHandler
	{
		[Get("login")]
		[Post("login")]
		public async ETTask<DData> Login(HttpListenerRequest request, CpuProfiler profiler)
		{
			var args = GetRequestData(request);
			if (args == null)
			{
				// Missing request data is answered with AdminResult.Argument without contacting
				// WebAdminSystem.
				return AdminResult.Argument;
			}

			string clientIP = request.RemoteEndPoint.Address.ToString();
			return await WebAdminSystem.Login(SingleComponent<WebAdminComponent>.Instance, args.QueryString(AdminParam.Account), args.QueryString(AdminParam.Password), clientIP);
		}

		[Get("logout")]
		[Post("logout")]
		public DData Logout(HttpListenerRequest request, CpuProfiler profiler)
		{
			// Logout always reports success, even when there is no token or the token matches no
			// user.
			string token = GetToken(request);
			if (!string.IsNullOrEmpty(token))
			{
				AdminUser user = WebAdminSystem.GetUserByToken(SingleComponent<WebAdminComponent>.Instance, token);
				if (user != null)
				{
					WebAdminSystem.Logout(SingleComponent<WebAdminComponent>.Instance, user);
				}
			}
			return AdminResult.Success();
		}

		[Get("api/")]
		[Post("api/")]
		public async ETTask<DData> Dispatch(string api, HttpListenerRequest request, HttpListenerResponse response, CpuProfiler profiler)
		{
			string token = GetToken(request);
			AdminUser user = string.IsNullOrEmpty(token) ? null : WebAdminSystem.GetUserByToken(SingleComponent<WebAdminComponent>.Instance, token);
			if (user == null)
			{
				// No logged-in user has this token (guessed code: the user is not found).
				return AdminResult.Error(AdminResult.Code.UserNotFound);
			}
			return await WebAdminSystem.Execute(SingleComponent<WebAdminComponent>.Instance, user, api, GetRequestData(request));
		}
		
		/// <summary>
		/// Reads the Authorization header and strips a leading "Bearer " prefix. Any other
		/// non-empty value is used as the token unchanged, and an empty or missing header gives
		/// null.
		/// </summary>
		protected string GetToken(HttpListenerRequest request)
		{
			string str = request.Headers[HttpRequestHeader.Authorization.ToString()];
			if (string.IsNullOrEmpty(str))
			{
				return null;
			}

			if (str.StartsWith("Bearer "))
			{
				return str.Substring("Bearer ".Length);
			}

			return str;
		}
	}
}
