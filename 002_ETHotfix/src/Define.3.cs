using System.Timers;
using Timer = System.Timers.Timer;

namespace ETHotfix
{
	#region Admin

	/// <summary>
	/// 
	/// 管理远程操作
	/// 
	/// </summary>
	public enum AdminOper
	{
		/// <summary>
		/// Numbered explicitly from 1 to 62 with no gaps, so existing values must not be
		/// renumbered.
		/// </summary>
		SetState = 1,                        // 设置状态
		Reload = 2,                          // 重新加载配置
		Shutdown = 3,                        // 关闭服务器
		EnableDist = 4,                      // 开启/关闭分区
		/// <summary>
		/// Limits the number of accounts that one IP can register.
		/// </summary>
		SetMaxRegister = 5,                  // 设置单IP注册最大账户数
		AddBlackIp = 6,                      // 添加IP黑名单
		DelBlackIp = 7,                      // 删除IP黑名单
		ClearBlackIp = 8,                    // 清除IP黑名单
		AddWhiteIp = 9,                      // 添加IP白名单
		DelWhiteIp = 10,                     // 删除IP白名单
		ClearWhiteIp = 11,                   // 清除IP白名单
		AddBlackUser = 12,                   // 添加玩家黑名单
		DelBlackUser = 13,                   // 删除玩家黑名单
		ClearBlackUser = 14,                 // 清除玩家黑名单
		AddWhiteUser = 15,                   // 添加玩家白名单
		DelWhiteUser = 16,                   // 删除玩家白名单
		ClearWhiteUser = 17,                 // 清除玩家白名单
		AddBlackChat = 18,                   // 添加玩家聊天黑名单
		DelBlackChat = 19,                   // 删除玩家聊天黑名单
		ClearBlackChat = 20,                 // 清除玩家聊天黑名单
		/// <summary>
		/// The ByRole operations act on the player linked to a role, while AddBlackRole and those
		/// after it act on the role itself.
		/// </summary>
		AddBlackUserByRole = 21,             // 添加角色关联玩家黑名单
		DelBlackUserByRole = 22,             // 删除角色关联玩家黑名单
		AddBlackChatByRole = 23,             // 添加角色关联玩家聊天黑名单
		DelBlackChatByRole = 24,             // 删除角色关联玩家聊天黑名单
		AddBlackRole = 25,                   // 添加角色黑名单
		DelBlackRole = 26,                   // 删除角色黑名单
		AddBlackRoleChat = 27,               // 添加角色聊天黑名单
		DelBlackRoleChat = 28,               // 删除角色聊天黑名单
		SetFilterWord = 29,                  // 设置过滤词
		SetRoleName = 30,                    // 设置角色名称
		SetPartyProfile = 31,                // 设置工会简介
		SendMailRole = 32,                   // 发送角色邮件
		SendMailDist = 33,                   // 发送区服邮件
		SendHornRole = 34,                   // 发送角色跑马灯
		SendHornDist = 35,                   // 发送区服跑马灯
		SendMailConfig = 36,                 // 发送配置邮件
		/// <summary>
		/// Credits fiat money to a role.
		/// </summary>
		SendFakeMoney = 37,                  // 给角色充值法币 
		/// <summary>
		/// Can produce a very large export, so use it with care.
		/// </summary>
		ExportRole = 38,                     // 导出角色指定日志信息表格（日志过大慎用！）
		GetRoleName = 39,                    // 获取角色名称
		GetRoleGuid = 40,                    // 获取角色编号
		ExportBattleRecord = 41,             // 导出角色战斗记录
		GetRoleBag = 42,                     // 获取角色背包信息
		QueryItem = 43,                      // 查询角色数值型、伙伴、技能、挂件类物品
		SetItem = 44,                        // 设置角色数值型物品
		KickoutRole = 45,                    // 踢出玩家游戏
		ExportRoleLowData = 46,              // 导出指定角色玩家待分析的基本信息
		ExportLegionLowData = 47,            // 导出指定公会玩家待分析的基本信息
		PartyQuit = 48,                      // 强制退出公会
		PartySetPost = 49,                   // 设置工会职务
		QueryOrder = 50,                     // 查询支付订单
		RefundOrder = 51,                    // 订单退款补偿
		RepayOrder = 52,                     // 订单补单
		SetDistPriority = 53,                // 设置分区排序优先级
		SetMaintainTips = 54,                // 设置维护提示语
		QueryGiftType = 55,                  // 查询礼包类型
		/// <summary>
		/// An alias keeps merged servers with the same id from colliding in their data.
		/// </summary>
		AddDistAlias = 56,                   // 添加区服别名（避免服务器合并导致区服相同引起的数据冲突问题）
		DelDistAlias = 57,                   // 删除区服别名
		ClearDistAlias = 58,                 // 清除区服别名
		ExportRoleAnalysis = 59,             // 导出角色数据分析
		ExportRoleAnalysisOrders = 60,       // 导出角色数据分析（附带订单详情）
		ExportRoleAnalysisGod = 61,          // 导出角色数据分析（附带运营活动）            
		/// <summary>
		/// Exports the top hundred rankings of a server.
		/// </summary>
		ExportRoleAnalysisRankTop = 62,      // 导出区服百强排名数据
		QueryFightCamp = 63,                 // 查询角色阵营 (the number is guessed: the next one)
	}

	#endregion

	/// <summary>
	/// 广告类型
	/// </summary>
	public enum AdsGoldType
	{
		/// <summary>
		/// 0 means no ad; 1 is an ad shown during a battle.
		/// </summary>
		None = 0,
		Battle = 1, //战斗进行中
	}
	
	/// <summary>
	/// 广告结算方式
	/// </summary>
	public enum AdsSettlementMode
	{
		/// <summary>
		/// Sdk is 0 and Privilege is 1.
		/// </summary>
		Sdk = 0, 
		Privilege = 1
	}
	
}
