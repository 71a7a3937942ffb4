/*
 * Handles message 4238, replacing the skill in one slot with a chosen skill while keeping that
 * slot's power. The emblem pays for this with RareValue at its quality's Epic price.
 */
using ETModel;

namespace ETHotfix
{
	public class CMD_EMBLEM_SELECT : RoleCommand
	{
		public override ushort GetMsgID()
		{
			return 4238;
		}

		public override async ETTask<DData> ProcessCommand(Player player, DData args)
		{
			var iid = args.QueryLong("id");
			var slot = args.QueryInt("s");
			var skillId = args.QueryInt("item");

			var emblem = player.Emblems.Get(iid);
			if (emblem == null)
				return ResponseUtil.CommonError("Data_Error");

			var skillCfg = EmblemSkillConfigCategory.Instance.TryGet(skillId);
			if (skillCfg == null)
				return ResponseUtil.CommonError("Data_Error");

			var targetSkillInfo = emblem.GetSkillInfo(slot);
			// The target slot must already hold a skill, so an empty slot cannot be filled this
			// way.
			if (targetSkillInfo.skillId <= 0)
				return ResponseUtil.CommonError("Data_Error");


			var quality = emblem.GetQuality();
			var cfg = EmblemResetConfigCategory.Instance.Get(quality);

			if (emblem.RareValue < cfg.Epic)
				return ResponseUtil.CommonError("Emblem_Replace_NotEnough");

			var oldSkillStrs = emblem.GetLogSkills();
			emblem.RareValue -= cfg.Epic;
			emblem.AddSkill(slot, skillId, targetSkillInfo.skillPower);
			// Clearing TempSlots discards any pending reset result, so CMD_EMBLEM_RESETSAVE cannot
			// later overwrite the chosen skill.
			emblem.TempSlots = null;
			player.LogEmblem(LogType.EmblemReplaceSkill, emblem.ClassId, emblem.Index, emblem.GetQuality(), 0, emblem.Level, emblem.Level, player.Profile.EmblemValue, oldSkillStrs, emblem.GetLogSkills(), "纹章技能选择");

			return await ResponseUtil.SuccessTask();
		}
	}
}
