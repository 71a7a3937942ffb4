using System;
using System.Globalization;
using System.Linq;
using ETModel;

namespace ETHotfix
{
	/// <summary>
	/// A REPL call run on another dist's game server (CMD_G2G_CROSS_CALL there runs the line in
	/// its REPL, whose output goes to its log) and the text of how it ended.
	/// </summary>
	public static class CrossCallHelper
	{
		// Guessed: the next free id of the block of commands relayed between servers (101-107).
		public const ushort CMD_G2G_CROSS_CALL = 108;

		/// <summary>
		/// The game server of the dist the role is on.
		/// </summary>
		public static GameServerConfig FindCrossCallConfig(this GameServerConfig self, string role, int dist)
		{
			return dist > 0 ? GameServerConfigCategory.Instance.GetDist(dist) : self;
		}

		/// <summary>
		/// Calls method with args (strings quoted, the rest as C# literals) on that server's REPL.
		/// </summary>
		public static async ETTask<string> CrossCallAsync(this GameServerConfig self, string method, params object[] args)
		{
			string line = $"{method}({string.Join(", ", args.Select(Literal))})";
			DData result = await InnerCommand.Send(self, CMD_G2G_CROSS_CALL, new DData("line", line));
			return ErrType.IsSuccess(result) ? $"[{self.DistId}] {line}: {result.QueryString("result")}" : ErrType.GetErrorDesc(result);
		}

		private static string Literal(object arg)
		{
			switch (arg)
			{
				case null:
					return "null";
				case string text:
					return "\"" + text.Replace("\\", "\\\\").Replace("\"", "\\\"") + "\"";
				case bool flag:
					return flag ? "true" : "false";
				default:
					return Convert.ToString(arg, CultureInfo.InvariantCulture);
			}
		}
	}

	public class CMD_G2G_CROSS_CALL : AInnerCommand
	{
		public override ushort MsgID => CrossCallHelper.CMD_G2G_CROSS_CALL;

		public override async ETTask<DData> Handle(DData args)
		{
			ReplComponent repl = Game.Scene.GetComponent<ReplComponent>();
			ReplExecutionResult result = await ReplContext.Shared.Execute(repl.Options, args.QueryString("line"));
			DData response = ResponseUtil.Success;
			response.Set("result", result.IsSuccess ? "ok" : result.Message ?? result.Exception?.Message);
			return response;
		}
	}
}
