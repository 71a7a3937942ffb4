using System.Net;
using ETModel;

namespace ETHotfix
{
	/// <summary>
	/// 计费回调: a payment platform's notice of a store's bill, at the NotifyUrl AStore hands out ({Proxy HttpAddress}/store/{store}),
	/// goes to the charge server (CMD_P2C_NOTIFY_CHARGED), whose store verifies it; the store's answer goes back as it wrote it.
	/// </summary>
	[HttpHandler(AppType.Proxy, "/store/")]
	public class HttpStoreServer : AHttpHandler
	{
		[Get("")]
		[Post("")]
		public async ETTask<string> Notify(string store, HttpListenerRequest request)
		{
			DData response = await InnerCommand.Send((AServerConfig)App.Config.ChargeServer, IMSGID.CMD_P2C_NOTIFY_CHARGED, new DData("store", store, "data", this.GetRequestData(request)));
			return ErrType.IsSuccess(response) ? response.QueryString("result") : response.ToString();
		}
	}
}
