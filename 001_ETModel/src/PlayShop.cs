/*
 * Shop entities for the play modes share one abstract base, PlayShop, which holds the ID parsed
 * from the index, the refresh time under "rt" and the item table under "items". Each concrete shop
 * is a subclass with only a pass-through constructor, so every shop has its own type while using
 * the same stored layout. Only MysticalShop and EmblemShop add diamond-refresh fields, and every
 * constructor ends by passing true for isDirty to the base.
 */
namespace ETModel
{
	public abstract class PlayShop : IRoleEntity
	{
        // 重置刷新数值
        public static readonly FragmentValue DailyRefreshValue = new FragmentValue("0a", 8);       // 每日
        /// <summary>
        /// Like the daily descriptor above, the weekly and monthly descriptors are static and
        /// shared by all shops. Each uses its own key with the same second argument, which keeps
        /// the three reset values apart.
        /// </summary>
        public static readonly FragmentValue WeeklyRefreshValue = new FragmentValue("0b", 8);      // 每周
        public static readonly FragmentValue MonthlyRefreshValue = new FragmentValue("0c", 8);     // 每月

        /// <summary>
        /// Assigned from the parsed index in OnCreated; a subclass can also assign it because the
        /// setter is protected.
        /// </summary>
        public int ID { get; protected set; }

        public int ShopRefreshTime
        {
            get { return GetInt("rt", 0); }
            set { SetInt("rt", value); }
        }

        /// <summary>
        /// Written through the generic Set rather than SetData.
        /// </summary>
        public DData ShopItems
        {
            get { return GetData("items"); }
            set { Set("items", value); } 
        }

		/// <summary>
		/// Takes no isDirty argument and always passes true to the base.
		/// </summary>
		public PlayShop(DContainer container, string index, DData db) : base(container, index, db, true)
		{
		}

        /// <summary>
        /// int.Parse throws for a non-numeric index, so every shop type needs a numeric index.
        /// </summary>
        protected override void OnCreated()
        {
            ID = int.Parse(Index);
        }
    }

    /// <summary>
    /// Adds nothing to PlayShop beyond being a concrete type that can be instantiated.
    /// </summary>
    public class PlayShopCommon : PlayShop
    {
		public PlayShopCommon(DContainer container, string index, DData db) : base(container, index, db)
		{
		}
	}

    /// <summary>
    /// DailyShop, like the other empty subclasses below, relies entirely on PlayShop for its ID and
    /// data. The daily reset descriptor is a static member of PlayShop, not of this class.
    /// </summary>
    public class DailyShop : PlayShop
    {
        public DailyShop(DContainer container, string index, DData db) : base(container, index, db)
        {
        }
    }

    public class DismissShop : PlayShop
    {
        public DismissShop(DContainer container, string index, DData db) : base(container, index, db)
        {
        }
    }

    public class LadderShop : PlayShop
    {
        public LadderShop(DContainer container, string index, DData db) : base(container, index, db)
        {
        }
    }

    public class ArenaShop : PlayShop
    {
        public ArenaShop(DContainer container, string index, DData db) : base(container, index, db)
        {
        }
    }

    public class LegionShop : PlayShop
    {
        public LegionShop(DContainer container, string index, DData db) : base(container, index, db)
        {
        }
    }

    public class TrialShop : PlayShop
    {
        public TrialShop(DContainer container, string index, DData db) : base(container, index, db)
        {
        }
    }

    public class RemnantShop : PlayShop
    {
        public RemnantShop(DContainer container, string index, DData db) : base(container, index, db)
        {
        }
    }

    public class RaceDrawShop : PlayShop
    {
        public RaceDrawShop(DContainer container, string index, DData db) : base(container, index, db)
        {
        }
    }

    /// <summary>
    /// Adds a diamond refresh value under p1 and a diamond refresh time under p2, on top of the
    /// base fields.
    /// </summary>
    public class MysticalShop : PlayShop
    {
        public MysticalShop(DContainer container, string index, DData db) : base(container, index, db)
        {
        }

        public int DiamondRefreshValue
        {
            get { return GetInt("p1", 0); }
            set { SetInt("p1", value); }
        }

        public int DiamondRefreshTime
        {
            get { return GetInt("p2", 0); }
            set { SetInt("p2", value); }
        }
    }
    
	public class CastlePeakShop : PlayShop
    {
		public CastlePeakShop(DContainer container, string index, DData db) : base(container, index, db)
		{
		}
	}

    public class ZoneDanShop : PlayShop
    {
        public ZoneDanShop(DContainer container, string index, DData db) : base(container, index, db)
        {
        }
    }

    public class RaceTowerShop : PlayShop
    {
        public RaceTowerShop(DContainer container, string index, DData db) : base(container, index, db)
        {
        }
    }

    public class DiceShop : PlayShop
    {
        public DiceShop(DContainer container, string index, DData db) : base(container, index, db)
        {
        }
    }

    public class TrialTowerShop : PlayShop
    {
        public TrialTowerShop(DContainer container, string index, DData db) : base(container, index, db)
        {
        }
    }

    public class PartShop : PlayShop
    {
        public PartShop(DContainer container, string index, DData db) : base(container, index, db)
        {
        }
    }

    public class ZoneCupShop : PlayShop
    {
        public ZoneCupShop(DContainer container, string index, DData db) : base(container, index, db)
        {
        }
    }

    /// <summary>
    /// Adds only the diamond refresh value, under the same p1 key that MysticalShop uses; it has no
    /// matching time field.
    /// </summary>
    public class EmblemShop : PlayShop
    {
        public EmblemShop(DContainer container, string index, DData db) : base(container, index, db)
        {
        }
        public int DiamondRefreshValue
        {
            get { return GetInt("p1", 0); }
            set { SetInt("p1", value); }
        }
    }

    public class GloryJourneyShop : PlayShop
    {
        public GloryJourneyShop(DContainer container, string index, DData db) : base(container, index, db)
        {
        }
    }
	
	public class AbyssShop : PlayShop
    {
		public AbyssShop(DContainer container, string index, DData db) : base(container, index, db)
		{
		}
	}

    public class GodRegionShop : PlayShop
    {
        public GodRegionShop(DContainer container, string index, DData db) : base(container, index, db)
        {
        }
    }

    public class FishShop : PlayShop
    {
        public FishShop(DContainer container, string index, DData db) : base(container, index, db)
        {
        }
    }

    public class ChallengeDungeonShop : PlayShop
    {
        public ChallengeDungeonShop(DContainer container, string index, DData db) : base(container, index, db)
        {
        }
    }

    public class HolyVaultShop : PlayShop
    {
        public HolyVaultShop(DContainer container, string index, DData db) : base(container, index, db)
        {
        }
    }

    public class HeroSpiritShop : PlayShop
    {
        public HeroSpiritShop(DContainer container, string index, DData db) : base(container, index, db)
        {
        }
    }

    public class GodFallShop : PlayShop
    {
        public GodFallShop(DContainer container, string index, DData db) : base(container, index, db)
        {
        }
    }

	public class CampWarShop : PlayShop
    {
		public CampWarShop(DContainer container, string index, DData db) : base(container, index, db)
		{
		}
	}

    public class MazeShop : PlayShop
    {
        public MazeShop(DContainer container, string index, DData db) : base(container, index, db)
        {
        }
    }

    /// <summary>
    /// The month and week variants are separate types with the same layout as every other shop.
    /// </summary>
    public class ZoneDestinyArenaMonthShop : PlayShop
    {
        public ZoneDestinyArenaMonthShop(DContainer container, string index, DData db) : base(container, index, db)
        {
        }
    }
    
    public class ZoneDestinyArenaWeekShop : PlayShop
    {
        public ZoneDestinyArenaWeekShop(DContainer container, string index, DData db) : base(container, index, db)
        {
        }
    }

    
}
