/*
 * Gives the cells of a 5×5 puzzle, numbered 1 to 25 by rows, that share a row, a column or a
 * diagonal with a cell. Select builds each line of five cells from a formula over its index 0 to
 * 4.
 */
using System.Collections.Generic;

namespace ETHotfix
{
	/// <summary>
	/// 拼图翻牌的规则：5×5 的拼图（1 到 25，按行编号），翻开一格后，同行、同列、两条对角线上各有 Chance% 的机会再随机翻开一格
	/// （CommonConfig 的 RallyPuzzleRule 列为 Chance；翻牌方式为推测）
	/// </summary>
	public class RallyPuzzleRule
	{
		public const int Size = 5;

		public int Chance { get; }

		public RallyPuzzleRule(int chance)
		{
			Chance = chance;
		}

		public int[] GetRow(int no)
		{
			// For no 13, row = 12 / 5 = 2, which gives cells 11 to 15.
			int row = (no - 1) / Size;
			return Select(i => row * Size + i + 1);
		}

		public int[] GetColumn(int no)
		{
			// For no 13, col = 12 % 5 = 2, which gives cells 3, 8, 13, 18 and 23.
			int col = (no - 1) % Size;
			return Select(i => i * Size + col + 1);
		}

		/// <summary>
		/// 主对角线（no 不在其上时为空）
		/// </summary>
		public int[] GetDiagonal(int no)
		{
			// A cell is on the main diagonal when its row equals its column; that diagonal is
			// cells 1, 7, 13, 19 and 25.
			return (no - 1) / Size == (no - 1) % Size ? Select(i => i * Size + i + 1) : new int[0];
		}

		/// <summary>
		/// 副对角线（no 不在其上时为空）
		/// </summary>
		public int[] GetDiagonalX(int no)
		{
			// A cell is on the other diagonal when row plus column is 4; i * 5 + 5 - i gives cells
			// 5, 9, 13, 17 and 21.
			return (no - 1) / Size + (no - 1) % Size == Size - 1 ? Select(i => i * Size + Size - i) : new int[0];
		}

		private static int[] Select(System.Func<int, int> cell)
		{
			var cells = new int[Size];
			for (int i = 0; i < Size; i++)
			{
				cells[i] = cell(i);
			}
			return cells;
		}
	}
}
