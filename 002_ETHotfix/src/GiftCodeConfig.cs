using System;
using ETModel;

namespace ETHotfix
{
	[Config((int)ETModel.ConfigType.Config)]
	public class GiftCodeConfigCategory : ACategory<GiftCodeConfig>
	{
		public static GiftCodeConfigCategory Instance;

		public override void EndInit()
		{
			base.EndInit();
			Instance = this;
		}

		/// <summary>
		/// The shared-code row whose code is the one given, or null.
		/// </summary>
		public GiftCodeConfig GetShareCode(string code)
		{
			foreach (GiftCodeConfig config in dict.Values)
			{
				if (config.IsValidShareCode(code))
				{
					return config;
				}
			}

			return null;
		}

		public bool IsShareCode(string code)
		{
			return this.GetShareCode(code) != null;
		}
	}

	/// <summary>
	/// One gift code type and its rewards. A shared type has one code (ShareCode) for everyone;
	/// the others have Amount codes made in redis, each usable Limit times, Times per role.
	/// Channel and Group are comma lists; the times are yyyyMMddHHmmss.
	/// </summary>
	public class GiftCodeConfig : IConfig
	{
		protected string m_Name;
		protected string m_OpenTime;
		protected string m_CloseTime;
		protected int m_Limit;
		protected int m_Times;
		protected string m_Channel;
		protected string m_Group;
		protected int m_Amount;
		protected bool m_IsShare;
		protected string m_ShareCode;

		public string Name { get { Initialize(); return m_Name; } protected set { m_Name = value; } }
		public string OpenTime { get { Initialize(); return m_OpenTime; } protected set { m_OpenTime = value; } }
		public string CloseTime { get { Initialize(); return m_CloseTime; } protected set { m_CloseTime = value; } }
		public int Limit { get { Initialize(); return m_Limit; } protected set { m_Limit = value; } }
		public int Times { get { Initialize(); return m_Times; } protected set { m_Times = value; } }
		public string Channel { get { Initialize(); return m_Channel; } protected set { m_Channel = value; } }
		public string Group { get { Initialize(); return m_Group; } protected set { m_Group = value; } }
		public int Amount { get { Initialize(); return m_Amount; } protected set { m_Amount = value; } }
		public bool IsShare { get { Initialize(); return m_IsShare; } protected set { m_IsShare = value; } }

		public GiftCodeConfig()
		{
			m_HasBonus = true;
		}

		public bool IsValidShareCode(string code)
		{
			return IsShare && !string.IsNullOrEmpty(m_ShareCode) && m_ShareCode == code;
		}

		/// <summary>
		/// 0 when the row has no open time.
		/// </summary>
		public int GetStartTime()
		{
			return string.IsNullOrEmpty(OpenTime) ? 0 : DateMgr.Game.GetTime(OpenTime);
		}

		/// <summary>
		/// 0 when the row has no close time.
		/// </summary>
		public int GetEndTime()
		{
			return string.IsNullOrEmpty(CloseTime) ? 0 : DateMgr.Game.GetTime(CloseTime);
		}

		/// <summary>
		/// The server groups the code serves, empty for all.
		/// </summary>
		public string[] GetGroups()
		{
			return string.IsNullOrEmpty(Group) ? Array.Empty<string>() : Group.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
		}

		public override bool Initialize()
		{
			if (this.m_Initialized)
			{
				return false;
			}
			this.Name = this.QueryString("Name");
			this.OpenTime = this.QueryString("OpenTime");
			this.CloseTime = this.QueryString("CloseTime");
			this.Limit = this.QueryInt("Limit");
			this.Times = this.QueryInt("Times");
			this.Channel = this.QueryString("Channel");
			this.Group = this.QueryString("Group");
			this.Amount = this.QueryInt("Amount");
			this.IsShare = this.QueryBoolean("IsShare");
			this.m_ShareCode = this.QueryString("ShareCode");
			return base.Initialize();
		}
	}
}
