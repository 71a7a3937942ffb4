/*
 * Dungeon theme with a long max damage, a last level, and progress values under pv and pv2. pv2 is
 * read with 1 as the second argument. GetGroup combines the two progress values into one number.
 */
namespace ETModel
{
	public class CarnivalDungeon : Theme
	{
		public long MaxDamage
		{
			get
			{
				return this.GetLong("p1");
			}
			set
			{
				this.SetLong("p1", value);
			}
		}

		public int LastLevel
		{
			get
			{
				return this.GetInt("p2");
			}
			set
			{
				this.SetInt("p2", value);
			}
		}

		public override int ProgValue
		{
			get
			{
				return GetInt("pv");
			}
			set
			{
				SetInt("pv", value);
			}
		}

		public override int ProgValue2
		{
			get
			{
				return GetInt("pv2", 1);
			}
			set
			{
				SetInt("pv2", value);
			}
		}

		public CarnivalDungeon(DContainer container, string index, DData db)
		  : base(container, index, db)
		{
		}

		/// <summary>
		/// Puts ProgValue in the tens place, so pv 3 and pv2 2 give 32. The number decodes uniquely
		/// only while ProgValue2 stays between 0 and 9.
		/// </summary>
		public int GetGroup()
		{
			return ProgValue * 10 + ProgValue2;
		}
	}
}
