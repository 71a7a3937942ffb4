/*
 * Rebuilds the picture-page team from the player's default team, placing the first hero poetry
 * special unit in it. The shape and slots 301, 302 and 304 are copied over. Slot 201 is cleared
 * and refilled with the hero poetry unit for a Charger, or with the default team's unit. Every
 * unlocked guard slot is then cleared and refilled from the default team, with one slot chosen for
 * the hero poetry unit.
 */
using System.Collections.Generic;
using ETModel;

namespace ETHotfix
{
	[Message(9005)]
	public class CMD_HEROPOETRY_UP_HERO : RoleCommand
	{
		public override ushort GetMsgID() => 9005;

		public override async ETTask<DData> ProcessCommand(Player player, DData args)
		{
			var squadDb = player.GetTeam(TeamType.PicturePage);
			if (squadDb == null)
			{
				squadDb = player.Role.Teams.Create(41);
			}
			
			int id = args.QueryInt(DBKey.Id);
			var config = HeroPoetryChapterConfigCategory.Instance.Get(id);
			if (config == null)
			{
				return ResponseUtil.CommonError("Data_Error");
			}
			
			if (!HeroPoetryLevelConfigCategory.Instance.CheckHeroUnlock(player,id))
			{
				return ResponseUtil.CommonError("Data_Error");
			}

			var unitConfig = UnitConfigCategory.Instance.Get(config.UnitId);
			if (unitConfig != null)
			{
				var ensList = player.Role.SpecialUnit.GetUnitEnsList(UnitEnsType.HeroPoetry);
				// Only the first hero poetry unit in the list is placed. When there is none, the
				// team is left unchanged.
				if (ensList != null && ensList.Count > 0)
				{
					var unitEns = ensList[0];
					var power = player.Role.GetUnitPower(unitEns);
					var defTeam = player.GetTeam();
					squadDb.SetShape(defTeam.Shape);
					var ens = defTeam.GetUnit(301);
					if (ens != null)
					{
						squadDb.UnitUp(301,ens);
					}
					var ens1 = defTeam.GetUnit(302);
					if (ens1 != null)
					{
						squadDb.UnitUp(302,ens1);
					}
					var ens2 = defTeam.GetUnit(304);
					if (ens2 != null)
					{
						squadDb.UnitUp(304,ens2);
					}

					bool needSetEns = true;
					bool canSetGuardSupport = player.IsSlotUnlock(201);
					// Slot 201 is cleared before the decision below, so it stays empty when
					// neither branch refills it.
					squadDb.UnitDown(201);
					// A Charger goes only to slot 201, never to guard slots. If the default team
					// holds the same unit there, the stronger copy wins: a default unit of power
					// 900 against a hero poetry unit of 800 keeps the default one.
					if (unitConfig.UnitType == UnitType.Charger)
					{
						needSetEns = false;
						var ens3 = defTeam.GetUnit(201);
						if (ens3 != null && ens3.UnitId == unitEns.UnitId)
						{
							squadDb.UnitUp(201, ens3.Power > power ? ens3 : unitEns);
						}
						else if (canSetGuardSupport)
						{
							squadDb.UnitUp(201,unitEns);
						}
					}
					else
					{
						if (canSetGuardSupport)
						{
							var ens3 = defTeam.GetUnit(201);
							if (ens3 != null)
							{
								squadDb.UnitUp(201,ens3);
							}
						}
					}

					UnitEns minPowerEns = null;
					int pos = 0;
					int emptyStation = 0;
					Dictionary<int, UnitEns> undoPosDic = new Dictionary<int, UnitEns>();
					// True when the default team holds this unit id in any slot. In that case the
					// weakest or empty slot choice is skipped, and only a same-unit slot can take
					// the hero poetry unit.
					bool hasCharger = defTeam.GetUnitByUnitId(unitEns.UnitId) != null;
					foreach (var tmpPos in GlobalConstant.AllGuardRoboteSlot)
					{
						if (player.IsSlotUnlock(tmpPos ))
						{
							squadDb.UnitDown(tmpPos);
							var ens3 = defTeam.GetUnit(tmpPos);
							if (ens3 != null)
							{
								if (ens3.UnitId == unitEns.UnitId)
								{
									// A stronger same-unit copy stays and cancels placement. A
									// weaker or equal copy makes its slot the target and is not
									// queued for restore.
									if (ens3.Power > power )
									{
										undoPosDic.Add(tmpPos, ens3);
										needSetEns = false;
									}
									else
									{
										pos = tmpPos;
									}
								}
								else
								{
									undoPosDic.Add(tmpPos, ens3);
								}

								if (needSetEns && !hasCharger)
								{
									// The weakest-slot search runs only until the first empty slot
									// is seen. For example, A(500), B(300), empty C, D(100) picks
									// B, and A and D are restored.
									if (emptyStation == 0)
									{
										if (minPowerEns == null || ens3.Power < minPowerEns.Power)
										{
											minPowerEns = ens3;
											pos = tmpPos;
										}
									}
								}
							}
							else
							{
								if (emptyStation == 0 && !hasCharger)
								{
									emptyStation = tmpPos;
								}
							}
							
						}
					}

					if (needSetEns)
					{
						if (pos > 0)
						{
							squadDb.UnitUp(pos, unitEns);
						}
						else if (emptyStation > 0)
						{
							squadDb.UnitUp(emptyStation, unitEns);
							pos = emptyStation;
						}
					}
					else
					{
						// Resetting pos when placement is cancelled makes every queued unit go
						// back.
						pos = 0;
					}

					if (undoPosDic.Count > 0)
					{
						foreach (var kv in undoPosDic)
						{
							// Skipping pos keeps the hero poetry unit from being overwritten by
							// the unit it replaced.
							if (pos != kv.Key)
							{
								squadDb.UnitUp(kv.Key, kv.Value);
							}
						}
					}
				}
			}
			
			return ResponseUtil.Success;
		}
	}
}
