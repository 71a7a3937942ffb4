/*
 * Activates or levels up a unit's picture entry. It succeeds without change if the atlas reward
 * was never claimed or no upgrade is due, and errors if the unit has no picture sort entry.
 * Otherwise the active level moves to the next one from the quality-based picture config. The new
 * level's score is granted and added to the origin altar max score, and the per-job and
 * per-quality counters rise. Task progress and picture attributes are refreshed, a red point is
 * queued and picture unlocks are checked.
 */
using ETModel;
using UnityEngine;

namespace ETHotfix
{
	[Message(6154)]
	public class CMD_MONSTERATLAS_ACTUP : RoleCommand
	{
		public override ushort GetMsgID() => 6154;

		public override async ETTask<DData> ProcessCommand(Role role, DData args)
		{
			int unitId = args.QueryInt("unitId");
			var config = UnitConfigCategory.Instance.Get(unitId);
			if (role.GetRecord(RecordKey.MonsterAtlasRewardGet, unitId) <= 0)
			{
				return ResponseUtil.Success;
			}
			
			if (!UnitPictureSortConfigCategory.Instance.Contains(unitId))
			{
				return ResponseUtil.CommonError("Data_Error");
			}
			
			int activeLv = role.GetRecord(RecordKey.PictureActiveLv, unitId);
			int newTypeKey =config.UnitType == UnitType.Charger
				? RecordKey.PictureNewMonsterKeyLv
				: RecordKey.PictureNewBuildKeyLv;
			int pictureMarkLv = role.GetRecord(newTypeKey, unitId);
			// Level 0 always proceeds. Otherwise GetIsNeedUpOrAct decides from quality, current
			// level and the mark level of the unit's kind: Charger units use the monster key,
			// others the build key.
			if (activeLv != 0 
			    && !UnitPictureConfigCategory.Instance.GetIsNeedUpOrAct(config.Quality, activeLv, pictureMarkLv))
			{
				return ResponseUtil.Success;
			}

			int nextLv = UnitPictureConfigCategory.Instance.GetNextLv(config.Quality, activeLv);
			UnitPictureConfig newConfig = UnitPictureConfigCategory.Instance.GetNewConfig(config.Quality, nextLv);
			
			role.SetRecord(RecordKey.PictureActiveLv, unitId, nextLv);
			
			role.GiveBonus(QueueItemType.PictureScore, newConfig.Score,"绘卷激活升级");
			
			//记录增加
			role.OriginAltarInfo.MaxScore += newConfig.Score;
			
			// The higher of the new config's Quality and ToQuality is the quality bucket for both
			// activation counters.
			AddPictureTaskProg(role, config, Mathf.Max(newConfig.Quality, newConfig.ToQuality));
			
			// 刷新主线任务
			role.RefreshTaskProg(RecordType.MainLine_DrawCardComp);
			
			// 绘卷解锁增加
			role.AddRecord(RecordKey.Picture_ActiveAndUnlockCountByQuality,  Mathf.Max(newConfig.Quality, newConfig.ToQuality), 1);
			
			// 刷新属性
			role.CultivateData.RefreshPictureAttr();
			
			// 增加红点
			role.AddExtraMessage(RedPointType.System, SystemType.Picture);

			await SingleComponent<UnlockHelper>.Instance.DoUnlock(role.Player, FunctionType.Picture_Active_Unlock);
			return ResponseUtil.Success;
		}
		
		
		/// <summary>
		/// Adds one to the per-quality activation counter for the unit's job. Jobs outside the five
		/// listed record nothing.
		/// </summary>
		private void AddPictureTaskProg(Role role, UnitConfig config, int quality)
		{
			int recordKey = 0;
			switch (config.UnitJob)
			{
				case UnitJob.Mage:
					recordKey = RecordKey.Picture_ActiveMageCountByQuality;
					break;
				case UnitJob.Archer:
					recordKey = RecordKey.Picture_ActiveArcherCountByQuality;
					break;
				case UnitJob.Guardian:
					recordKey = RecordKey.Picture_ActiveGuardianCountByQuality;
					break;
				case UnitJob.Summoner:
					recordKey = RecordKey.Picture_ActiveSummonerCountByQuality;
					break;
				case UnitJob.Vanguard:
					recordKey = RecordKey.Picture_ActiveVanguardCountByQuality;
					break;
				default:
					return;
			}
			role.AddRecord(recordKey,quality,1);
		}
	}
}
