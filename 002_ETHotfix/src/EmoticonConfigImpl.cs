/*
 * Holds one emoticon row with lazily loaded columns and decides its state for a player.
 * GetUnlockDress follows UnlockValue through FigureItemConfigCategory to a UnitDressConfig.
 * IsAvailable uses that dress to decide whether the emoticon may be shown, and IsUnlocked checks
 * whether the player owns the dress.
 */
using ETModel;

namespace ETHotfix
{
	public partial class EmoticonConfig : IConfig
	{
		protected int m_Group;
		protected string m_Name;
		protected int m_UnlockType;
		protected int m_UnlockValue;
		protected bool m_Disable;

		public int Group { get { Initialize(); return m_Group; } protected set { m_Group = value; } }
		public string Name { get { Initialize(); return m_Name; } protected set { m_Name = value; } }
		public int UnlockType { get { Initialize(); return m_UnlockType; } protected set { m_UnlockType = value; } }
		public int UnlockValue { get { Initialize(); return m_UnlockValue; } protected set { m_UnlockValue = value; } }
		public bool Disable { get { Initialize(); return m_Disable; } protected set { m_Disable = value; } }
        /// <summary>
        /// UnlockType 1 with UnlockValue 2005 gives "1:2005".
        /// </summary>
        public string PackageKey => $"{UnlockType}:{UnlockValue}";

		public EmoticonConfig()
		{
			this.m_HasBonus = false;
		}
		
		public override bool Initialize()
		{
			if (this.m_Initialized)
			{
				return false;
			}

            Group = QueryInt("Group");
            Name = QueryString("Name");
            UnlockType = QueryInt("UnlockType");
            UnlockValue = QueryInt("UnlockValue");
            Disable = QueryBoolean("Disable");
            return base.Initialize();
		}

		public UnitDressConfig GetUnlockDress()
		{
			// Only FigureItem unlocks with a positive UnlockValue resolve to a dress; every other
			// case returns null.
			if(UnlockType != EmoticonUnlock.FigureItem || UnlockValue <= 0)
			{
				return null;
			}
			var item = FigureItemConfigCategory.Instance.Get(UnlockValue);
            // A missing or disabled figure item, or one whose ChildType is not 1, yields no dress.
            if (item == null || item.Disable || item.ChildType != 1)
            {
                return null;
            }
			return UnitDressConfigCategory.Instance.Get(item.UnitId);
        }

		public bool IsAvailable(Player player)
		{
            // Disabled rows and rows with Group 0 or below are never available.
            if (Disable || Group <= 0)
            {
                return false;
            }
            if (UnlockType == EmoticonUnlock.None)
            {
                // Default-unlocked rows pass without looking at the player, so a null player is
                // accepted here.
                return true;
            }
            var dress = GetUnlockDress();
            // For FigureItem rows all of these must hold: a player is given, the dress resolves,
            // the player is not in review-hide mode, the dress unit is not disabled for that
            // player, and ItemOpenConfigCategory enables UnlockValue.
            var ret = player != null && dress != null
                && !player.IsInReviewHide && !UnitConfigCategory.Instance.IsUnitDisable(dress.UnitID, player) &&
                ItemOpenConfigCategory.Instance.IsEnable(UnlockValue);
			return ret;
		}

		public bool IsUnlocked(Player player)
		{
			if(Disable)
			{
				return false;
			}
			if(UnlockType == EmoticonUnlock.None)
			{
				return true;
			}
			var dress = GetUnlockDress();
			// Ownership is checked by the dress SaveKey in the player's profile. Unlike
			// IsAvailable, this check ignores Group.
			return dress != null && player != null && player.Role != null &&
				player.Profile.GetHaveDress(dress.SaveKey);
		}

		/// <summary>
		/// Reports only whether the row is unlocked by default; no player is consulted.
		/// </summary>
		public bool IsUnlock() => UnlockType == EmoticonUnlock.None;

		public bool IsUnlock(Legion legion)
		{
			switch(UnlockType)
			{
                case EmoticonUnlock.None:
					return true;
			}
			return true;
		}
	}
}
