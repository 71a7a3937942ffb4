/*
 * Holds the saved parts of a lucky code game under the four keys p1 to p4: the round's profile,
 * the table of issued codes and their holders, the current prizes, and a board of past prizes by
 * stage. Codes are numbered from 1 through IdGenerator and stored in rows of RowSize entries. Each
 * part is abstract, so a subclass binds it to its domain.
 */
using System.Collections.Generic;

namespace ETModel
{
	/// <summary>
	/// 幸运码的存档键（区域与天域的幸运码共用）
	/// </summary>
	public static class LuckyCodeSaveKey
	{
		public const string Profile = "p1";
		public const string Table = "p2";
		public const string Prize = "p3";
		public const string Board = "p4";
		/// <summary>
		/// Holds the four keys together, in profile, table, prize and board order.
		/// </summary>
		public static readonly string[] All = { Profile, Table, Prize, Board };
	}

	public abstract class LuckyCodeProfile : AGameplayObject
	{
		public override string DataKey => LuckyCodeSaveKey.Profile;

		/// <summary>
		/// 本轮开始时间（0：尚未记录）
		/// </summary>
		public long Version { get { return GetLong("p1", 0); } set { SetLong("p1", value); } }

		public int State { get { return GetInt("p2", 0); } set { SetInt("p2", value); } }

		/// <summary>
		/// 本期已发出的码数（码从 1 起连续编号）
		/// </summary>
		public int IdGenerator { get { return GetInt("p3", 0); } set { SetInt("p3", value); } }

		protected LuckyCodeProfile(DDomain domain, DData db) : base(domain, db) { }
	}

	/// <summary>
	/// 码表：码 n 存在第 (n-1)/RowSize 行的 (n-1)%RowSize 位，值为持有的角色
	/// </summary>
	public abstract class LuckyCodeTable : AGameplayObject
	{
		public const int RowSize = 100;

		public override string DataKey => LuckyCodeSaveKey.Table;

		protected LuckyCodeTable(DDomain domain, DData db) : base(domain, db) { }

		/// <summary>
		/// 第 index 行（没有则为 null）
		/// </summary>
		public List<string> GetRow(int index)
		{
			return GetStringList(DData.KEY(index));
		}

		public void AddRole(int code, string role)
		{
			// For code 250, the row key comes from 249 / 100 = 2 and the column is 249 % 100 = 49.
			// A shorter row is padded with nulls up to that column, and the whole row is set again
			// so that it is saved.
			string key = DData.KEY((code - 1) / RowSize);
			int column = (code - 1) % RowSize;
			List<string> row = GetStringList(key) ?? new List<string>();
			while (row.Count <= column)
			{
				row.Add(null);
			}
			row[column] = role;
			Set(key, row);
		}

		public string GetRole(int code)
		{
			List<string> row = GetRow((code - 1) / RowSize);
			int column = (code - 1) % RowSize;
			// A missing row, or a column past the row's end, yields null, so an unissued code has
			// no role.
			return row != null && column < row.Count ? row[column] : null;
		}

		/// <summary>
		/// 取出该码（从码表中移除）并返回其角色
		/// </summary>
		public string Take(int code)
		{
			string role = GetRole(code);
			if (role != null)
			{
				string key = DData.KEY((code - 1) / RowSize);
				List<string> row = GetStringList(key);
				// The slot is set to null rather than removed, so the later codes in the row keep
				// their columns.
				row[(code - 1) % RowSize] = null;
				Set(key, row);
			}
			return role;
		}

		public void Clear()
		{
			// Clearing the data drops every row at once, and SetDirty marks the change for saving.
			m_Data.Clear();
			SetDirty();
		}
	}

	/// <summary>
	/// 本期中奖：码与角色一一对应，按奖级顺序
	/// </summary>
	public abstract class LuckyCodePrize : AGameplayObject
	{
		public override string DataKey => LuckyCodeSaveKey.Prize;

		public int[] Codes { get { return GetIntArray("c"); } set { Set("c", value); } }

		public string[] Roles { get { return GetStringArray("r"); } set { Set("r", value); } }

		protected LuckyCodePrize(DDomain domain, DData db) : base(domain, db) { }

		public void Clear()
		{
			m_Data.Clear();
			SetDirty();
		}
	}

	/// <summary>
	/// 往期中奖展示（按期）
	/// </summary>
	public abstract class LuckyCodeBoard : AGameplayObject
	{
		public override string DataKey => LuckyCodeSaveKey.Board;

		protected LuckyCodeBoard(DDomain domain, DData db) : base(domain, db) { }

		/// <summary>
		/// Each stage's codes and roles are stored under "c" and "r" plus the stage number, so
		/// stage 3 uses c3 and r3.
		/// </summary>
		public int[] GetCodes(int stage) => GetIntArray("c" + stage);

		public void SetCodes(int stage, int[] codes) => Set("c" + stage, codes);

		public string[] GetRoles(int stage) => GetStringArray("r" + stage);

		public void SetRoles(int stage, string[] roles) => Set("r" + stage, roles);
	}
}
