using ETModel;
using System.Collections.Generic;

namespace ETHotfix
{
	/// <summary>
	/// The key of a stigma emblem (圣痕): ids of 100000 or more join the emblem's config id (main
	/// key) and its skill id (sub key) as main * 1000 + sub; smaller ids are a config id alone.
	/// </summary>
	public static class EmblemEnsExtension
	{
		private const int SubKeySpan = 1000;

		public static int BuildKey(int mainKey, int subKey)
		{
			return mainKey * SubKeySpan + subKey;
		}

		public static int GetMainKey(long key)
		{
			return (int)(key / SubKeySpan);
		}

		public static int GetSubKey(long key)
		{
			return (int)(key % SubKeySpan);
		}

		/// <summary>
		/// The skill id of a packed slot value (BuildKey(skillId, skillPower)), as PlayerCompareConfigCategory reads a slot.
		/// </summary>
		public static int GetSkillId(int key)
		{
			return GetMainKey(key);
		}

		/// <summary>
		/// The skill level (its power) of a packed slot value.
		/// </summary>
		public static int GetSkillLevel(this int key)
		{
			return GetSubKey(key);
		}

		public static EmblemConfig GetConfig(this EmblemEns self)
		{
			return EmblemConfigCategory.Instance.GetConfig(self.ClassId);
		}

		/// <summary>
		/// How many units share the emblem in their holy slots (its Equipers).
		/// </summary>
		public static int GetUsed(this EmblemEns self)
		{
			return self.Equipers?.Count ?? 0;
		}

		/// <summary>
		/// The copies of the emblem no unit holds yet: its amount less the units that share it.
		/// </summary>
		public static int GetAmount(this EmblemEns self)
		{
			return self.Amount - self.GetUsed();
		}

		/// <summary>
		/// Why the emblem can't be reset now (a tip key), or null: the reset row of its quality gives
		/// the gold and the item that CMD_EMBLEM_RESET takes.
		/// </summary>
		public static string CheckEmblemReset(this EmblemEns self, Player player)
		{
			var cfg = EmblemResetConfigCategory.Instance.Get(self.GetQuality());
			if (cfg == null)
				return "Data_Error";
			if (player.GetItemNum(1001) < cfg.Gold)
				return "NotEnough_Gold";
			if (player.GetItemNum(cfg.Item) < cfg.Amount)
				return "NotEnough_Item";
			return null;
		}

		/// <summary>
		/// The quality shown: the config's quality raised by the emblem's extra quality.
		/// </summary>
		public static int GetQuality(this EmblemEns self)
		{
			return self.GetConfig().Quality + self.ExtQuality;
		}

		/// <summary>
		/// The skill id and power in a slot; (0, 0) for an empty or missing slot.
		/// </summary>
		public static (int skillId, int skillPower) GetSkillInfo(this EmblemEns self, int slot)
		{
			return GetSkillInfo(self.Slots, slot);
		}

		/// <summary>
		/// Puts a skill in a slot, growing the slot list as needed.
		/// </summary>
		public static void AddSkill(this EmblemEns self, int slot, int skillId, int skillPower)
		{
			var slots = self.Slots ?? new List<long>();
			while (slots.Count <= slot)
			{
				slots.Add(0);
			}
			slots[slot] = BuildKey(skillId, skillPower);
			self.Slots = slots;
		}

		/// <summary>
		/// Rolls the config's SkillCount skills at its SkillLv, no skill twice in a row. A new
		/// emblem (no skills yet) gets them in Slots; a reset rolls them into TempSlots, which
		/// CMD_EMBLEM_RESETSAVE keeps and CMD_EMBLEM_SELECT drops.
		/// </summary>
		public static void Generate(this EmblemEns self)
		{
			var cfg = self.GetConfig();
			var slots = new List<long>();
			int last = 0;
			for (int i = 0; i < cfg.SkillCount; i++)
			{
				var skill = EmblemSkillConfigCategory.Instance.GetRandomSkill(last);
				last = skill.Id;
				slots.Add(BuildKey(skill.Id, cfg.SkillLv));
			}

			if ((self.Slots?.Count ?? 0) > 0)
			{
				self.TempSlots = slots;
			}
			else
			{
				self.Slots = slots;
			}
		}

		public static List<string> GetLogSkills(this EmblemEns self)
		{
			return GetLogSkills(self.Slots);
		}

		public static List<string> GetLogTempSkills(this EmblemEns self)
		{
			return GetLogSkills(self.TempSlots);
		}

		private static (int skillId, int skillPower) GetSkillInfo(List<long> slots, int slot)
		{
			if (slots == null || slot < 0 || slot >= slots.Count)
			{
				return (0, 0);
			}
			return (GetMainKey(slots[slot]), GetSubKey(slots[slot]));
		}

		private static List<string> GetLogSkills(List<long> slots)
		{
			var skills = new List<string>();
			for (int i = 0; i < (slots?.Count ?? 0); i++)
			{
				var (skillId, skillPower) = GetSkillInfo(slots, i);
				skills.Add($"{skillId}:{skillPower}");
			}
			return skills;
		}
	}
}
