/*
 * Role entity for one maze node, holding its type, state, team index and battle level under stored
 * keys, plus per-index shop purchase flags. The flag descriptor is static and shared by every
 * node, but each call passes the node itself, so the bits are kept in that node's data. The
 * constructor always passes true for isDirty.
 */
namespace ETModel
{
	/// <summary>节点（关卡）数据</summary>
	public class MazeNodeEns : IRoleEntity
	{
		//迷宫节点类型
		public int NodeType
		{
			get { return GetInt("t", 0); }
			set { SetInt("t", value); }
		}
		//迷宫节点状态
		public int NodeState
		{
			get { return GetInt("s", 0); }
			set { SetInt("s", value); }
		}

		//阵容数据
		public string TeamIndex
		{
			get { return this.GetString("teamIndex", null); }
			set { SetString("teamIndex", value); }
		}

		//战力
		public int BattleLevel
		{
			get { return this.GetInt("bl", 0); }
			set { SetInt("bl", value); }
		}


		private static readonly BitFlagValue32 s_ShopFlag = new BitFlagValue32("0a", 1);
		public void SetShopFlag(int index, bool isBuy = true) { s_ShopFlag.Set(this, index, isBuy); }
		public bool CheckShopFlag(int index) { return s_ShopFlag.Check(this, index); }

		public MazeNodeEns(DContainer container, string index, DData db) : base(container, index, db, true)
        { }
    }
}
