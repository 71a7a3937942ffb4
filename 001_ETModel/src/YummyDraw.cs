/*
 * Draw task with a level under lv, read with 1 as the second argument, and two static bit-flag
 * sets. Dice over 0k holds one flag per die number up to DiceNum (4), and TileBonus over 0m holds
 * one flag per tile number. The methods are thin wrappers that check, set, count and clear those
 * flags.
 */
namespace ETModel
{
	public class YummyDraw : ThemeHomoTask
	{
		public static readonly BitFlagValue32 Dice = new BitFlagValue32("0k", 1);
		public static readonly BitFlagValue32 TileBonus = new BitFlagValue32("0m", 1);
		public const int DiceNum = 4;

		public int Level
		{
			get
			{
				return this.GetInt("lv", 1);
			}
			set
			{
				this.SetInt("lv", value);
			}
		}

		public YummyDraw(DContainer container, string index, DData db)
		  : base(container, index, db)
		{
		}

		public bool IsDiced(int no)
		{
			return Dice.Check(this, no);
		}

		public void SetDiced(int no, bool flag = true)
		{
			Dice.Set(this, no, flag);
		}

		/// <summary>
		/// True only when the flags counted over the first DiceNum numbers add up to all 4.
		/// </summary>
		public bool IsAllDiced()
		{
			return Dice.TotalTrue(this, DiceNum) == DiceNum;
		}

		public void ResetDiced()
		{
			Dice.Reset(this);
		}

		public bool IsTileBonused(int no)
		{
			return TileBonus.Check(this, no);
		}

		public void SetTileBonused(int no, bool flag = true)
		{
			TileBonus.Set(this, no, flag);
		}

		/// <summary>
		/// Clears TileBonus flags up to maxNo. ResetDiced, by contrast, resets Dice with no bound.
		/// </summary>
		public void ReseTileBonused(int maxNo)
		{
			TileBonus.Clear(this, maxNo);
		}
	}
}
