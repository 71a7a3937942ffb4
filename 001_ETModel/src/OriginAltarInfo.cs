/*
 * Stores a role's origin-altar progress under "originaltar": highest map (default 1), reset count
 * and best score. Node on/off states are kept as bits in a static BitFlagValue32 addressed by key.
 */
namespace ETModel
{
	public class OriginAltarInfo : IRoleObject
	{
		public override string DataKey
		{
			get { return "originaltar"; }
		}

		//当前章节
		public int MaxMap
		{
			get { return GetInt("p1", 1); }
			set { SetInt("p1", value); }
		}

		//重置次数
		public int ResetTimes
		{
			get { return GetInt("p2", 0); }
			set { SetInt("p2", value); }
		}

		//历史最高积分
		public int MaxScore
		{
			get { return GetInt("p3", 0); }
			set { SetInt("p3", value); }
		}

		public OriginAltarInfo(DDomain domain, DData db) : base(domain, db, true, true) { }


        public bool IsNodeActive(int key)
        {
            // A node counts as active only while its bit is set; SetNode with false clears it.
            return s_NodeFlag.Check(this, key);
        }

        public void SetNode(int key, bool state)
        {
            s_NodeFlag.Set(this, key, state);
        }

        public static BitFlagValue32 s_NodeFlag = new BitFlagValue32("0a", 1);
    }
}
