using ETModel;

namespace ETHotfix
{
	public static partial class ThemeComponentSystem
	{
		/// <summary>
		/// The surprise bonus of a task condition (the lode receipts pass theirs and what it is counted in):
		/// the theme's surprise as the condition's own form gives it.
		/// </summary>
		public static void TryGiveSurpriseBonus(this ThemeComponent self, Role role, int condition, int unlockKind, int amount,
			string logFrom, int type)
		{
			self.TryGiveSurpriseBonus(role, unlockKind, amount, logFrom, type);
		}
	}
}
