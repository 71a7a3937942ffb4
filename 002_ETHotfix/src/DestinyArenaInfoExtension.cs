/*
 * Builds the destiny arena setup and handles its daily, season and challenge bookkeeping.
 * QuickTeam rebuilds three arena teams, then three skill groups and three collection-skill groups.
 * Each team or group is filled in turn, and whatever an earlier one used is excluded from the
 * later ones. The remaining extension methods gate challenges through a free daily count or an
 * item cost, reset daily counters, and drop the same item on a season version change or on days 1
 * and 15 of the month.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ETModel;

namespace ETHotfix
{
  public static class DestinyArenaInfoExtension
  {
    public static void QuickTeam(this DestinyArenaInfo self)
    {
      var role = self.Domain;
      var player = self.Domain.Player;
      // Teams are refreshed from the role, but skill and collection groups are written through the
      // player behind the role.
      RefreshTeamGroup(role);
      QuickSkillGroup(player);
      QuickCollectionGroup(player);
    }

    private static void RefreshTeamGroup(Role role)
    {
      var team = role.GetTeam(TeamType.DestinyArena1);
      // Whether or not a team exists, it ends up freshly created, so QuickTeam never builds on top
      // of stale members.
      if (team == null)
      {
        team = role.Teams.Create((int)TeamType.DestinyArena1);
      }

      else
      {
        role.Teams.Drop((int)TeamType.DestinyArena1);
        team = role.Teams.Create((int)TeamType.DestinyArena1);
      }

      // All three teams are filled with TeamType.DestinyArena1. Only the team number and the
      // exclusion list differ between them.
      team.QuickTeam(TeamType.DestinyArena1, GetPoints(role));
      // Unit ids placed in team 1 are collected here so the second and third GetPoints calls
      // exclude them, keeping the three teams disjoint.
      var removeList = new List<int>();
      removeList.AddRange(team.GetUnitIds());

      team = role.GetTeam(TeamType.DestinyArena2);
      if (team == null)
      {
        team = role.Teams.Create((int)TeamType.DestinyArena2);
      }
      else
      {
        role.Teams.Drop((int)TeamType.DestinyArena2);
        team = role.Teams.Create((int)TeamType.DestinyArena2);
      }

      team.QuickTeam(TeamType.DestinyArena1, GetPoints(role, removeList));
      removeList.AddRange(team.GetUnitIds());

      team = role.GetTeam(TeamType.DestinyArena3);
      if (team == null)
      {
        team = role.Teams.Create((int)TeamType.DestinyArena3);
      }
      else
      {
        role.Teams.Drop((int)TeamType.DestinyArena3);
        team = role.Teams.Create((int)TeamType.DestinyArena3);
      }

      team.QuickTeam(TeamType.DestinyArena1, GetPoints(role, removeList));
    }

    /// <summary>
    /// Maps each slot config Id to a unit id, with 0 meaning empty; excludeList removes units that
    /// earlier teams already took.
    /// </summary>
    private static Dictionary<int, long> GetPoints(Role role, IEnumerable<int> excludeList = null)
    {
      var guardIds = role.UnitContainer.GetHighLevelHeroIIDs(UnitType.Guard, excludeList, null); // 护卫列表
      var chargerIds = role.UnitContainer.GetHighLevelHeroIIDs(UnitType.Charger, excludeList, null); // 冲锋列表

      var armyIds = role.UnitContainer.GetPartIIDs(UnitType.Army, excludeList, null);
      var turretIds = role.UnitContainer.GetPartIIDs(UnitType.Turret, excludeList, null);
      var armorIds = role.UnitContainer.GetPartIIDs(UnitType.Armor, excludeList, null);

      var dic = new Dictionary<int, long>();
      var slotConfigs = UnitSlotConfigCategory.Instance.GetAll();
      int heroIndex = 0;
      // Slot order in the config table decides which slot gets which guard.
      for (int i = 0; i < slotConfigs.Length; ++i)
      {
        var config = slotConfigs[i] as UnitSlotConfig;
        // These two Ids get no entry at all, unlike the zero-valued slots below, which appear in
        // the map with 0.
        if (config.Id == 10000 || config.Id == 202) continue;
        if (config.Id == 105 || config.Id == 106 || config.Id == 501)
        {
          dic.Add(config.Id, 0);
        }
        else if (config.Id == 201)
        {
          dic.Add(config.Id, chargerIds.Count > 0 ? chargerIds[0] : 0);
        }
        else if (config.Id == 301)
        {
          dic.Add(config.Id, armyIds.Count > 0 ? armyIds[0] : 0);
        }
        else if (config.Id == 302)
        {
          dic.Add(config.Id, turretIds.Count > 0 ? turretIds[0] : 0);
        }
        else if (config.Id == 304)
        {
          dic.Add(config.Id, armorIds.Count > 0 ? armorIds[0] : 0);
        }
        else
        {
          // Every slot not matched above takes the next guard, and heroIndex advances only when a
          // guard is consumed. Example: with guards [a, b] and three such slots, they get a, b and
          // 0.
          dic.Add(config.Id, guardIds.Count > heroIndex ? guardIds[heroIndex++] : 0);
        }
      }

      return dic;
    }

    /// <summary>
    /// Group 1 copies the player's group-0 skills; groups 2 and 3 take the best remaining shape
    /// skills the player has leveled.
    /// </summary>
    private static void QuickSkillGroup(Player player)
    {
      var skills = player.GetSkillSlots(0);
      if (skills != null)
      {
        var castleSkiillNum = RoleTeamConfigCategory.Instance.Get((int)TeamType.DestinyArena1).CastleSkill;
        // Caps the copy at both the configured castle-skill count for DestinyArena1 and the number
        // of group-0 skills.
        var num = Math.Min(castleSkiillNum, skills.Count);
        for (int i = 0; i < num; ++i)
        {
          player.SetSlotSkill(i, skills[i], (int)TeamType.DestinyArena1);
        }
      }

      var castleSkillNum2 = RoleTeamConfigCategory.Instance.Get((int)TeamType.DestinyArena2).CastleSkill;
      var num2 = Math.Min(castleSkillNum2, player.GetShapeUnlockSlot());
      if (num2 > 0)
      {
        var configs = new List<ShapesConfig>();
        var allSkillConfigs = ShapesConfigCategory.Instance.GetAll();
        for (int i = 0; i < allSkillConfigs.Length; ++i)
        {
          var skillConfig = allSkillConfigs[i] as ShapesConfig;
          // Candidates need a nonzero skill, a level above 0, and must not already be used by an
          // earlier group.
          if (skillConfig.Skill > 0 && player.GetShapeSkillLevel(skillConfig.Skill) > 0 && !skills.Contains(skillConfig.Skill))
          {
            configs.Add(skillConfig);
          }
        }
        configs.SortQ(a => { return GetShapeSkillScore(a, player); }, false);
        for (int i = 0; i < num2; ++i)
        {
          if (i >= configs.Count)
          {
            break;
          }

          player.SetSlotSkill(i, configs[i].Skill, (int)TeamType.DestinyArena1 + 1);
          // Appending each pick to skills makes the rebuilt candidate list below skip it, so group
          // 3 shares no skill with groups 1 or 2.
          skills.Add(configs[i].Skill);
        }

        configs.Clear();
        for (int i = 0; i < allSkillConfigs.Length; ++i)
        {
          var skillConfig = allSkillConfigs[i] as ShapesConfig;
          if (skillConfig.Skill > 0 && player.GetShapeSkillLevel(skillConfig.Skill) > 0 && !skills.Contains(skillConfig.Skill))
          {
            configs.Add(skillConfig);
          }
        }
        configs.SortQ(a => { return GetShapeSkillScore(a, player); }, false);
        int castleSkillNum3 = RoleTeamConfigCategory.Instance.Get((int)TeamType.DestinyArena2).CastleSkill;
        // The third group's count uses the same DestinyArena2 CastleSkill and unlocked-slot limit
        // as the second group.
        num2 = Math.Min(castleSkillNum3, player.GetShapeUnlockSlot());
        for (int i = 0; i < num2; ++i)
        {
          if (i >= configs.Count)
          {
            break;
          }

          player.SetSlotSkill(i, configs[i].Skill, (int)TeamType.DestinyArena1 + 2);
        }
      }
    }

    /// <summary>
    /// By the offset and width arguments, Sort fills a 7-wide field at offset 0 and the skill level
    /// a 20-wide field at offset 7. Level therefore outranks Sort, which only breaks ties; for
    /// example, level 3 with Sort 5 gives 3*128+5 = 389.
    /// </summary>
    private static ulong GetShapeSkillScore(ShapesConfig config, Player player)
    {
      ulong score = 0;
      score.SetSortValueBits(0, 7, config.Sort); // 阵法容器序号7bit
      score.SetSortValueBits(7, 20, player.GetShapeSkillLevel(config.Skill)); // 等级20bit
      return score;
    }

    /// <summary>
    /// Mirrors QuickSkillGroup for collection skills. Candidates come from collection groups with
    /// at least one star and a leveled skill.
    /// </summary>
    private static void QuickCollectionGroup(Player player)
    {
      var skills = player.GetCollectionSkills(0);
      if (skills != null)
      {
        var castleSkiillNum = RoleTeamConfigCategory.Instance.Get((int)TeamType.DestinyArena1).CollectSkill;
        var num = Math.Min(castleSkiillNum, skills.Count);
        for (int i = 0; i < num; ++i)
        {
          player.SetCollectionSkill(i, skills[i], (int)TeamType.DestinyArena1);
        }
      }

      var castleSkillNum2 = RoleTeamConfigCategory.Instance.Get((int)TeamType.DestinyArena2).CollectSkill;
      var num2 = Math.Min(castleSkillNum2, player.GetCollectUnlockSlot());
      if (num2 > 0)
      {
        var configs = new List<int>();
        foreach (var groupConfig in CollectionGroupConfigCategory.Instance.Values)
        {
          // Excludes skills already used by group 1, and after the second pass also those picked
          // for group 2.
          if (player.GetCollectionGroupStar(groupConfig.Id) > 0 && player.GetCollectionSkillLevel(groupConfig.Skill) > 0 && !skills.Contains(groupConfig.Skill))
          {
            configs.Add(groupConfig.Skill);
          }
        }
        configs.SortQ(a => { return GetCollectionSkillScore(a, player); }, false);
        for (int i = 0; i < num2; ++i)
        {
          if (i >= configs.Count)
          {
            break;
          }

          player.SetCollectionSkill(i, configs[i], (int)TeamType.DestinyArena1 + 1);
          skills.Add(configs[i]);
        }

        configs.Clear();
        foreach (var groupConfig in CollectionGroupConfigCategory.Instance.Values)
        {
          if (player.GetCollectionGroupStar(groupConfig.Id) > 0 && player.GetCollectionSkillLevel(groupConfig.Skill) > 0 && !skills.Contains(groupConfig.Skill))
          {
            configs.Add(groupConfig.Skill);
          }
        }
        configs.SortQ(a => { return GetCollectionSkillScore(a, player); }, false);
        int castleSkillNum3 = RoleTeamConfigCategory.Instance.Get((int)TeamType.DestinyArena2).CollectSkill;
        num2 = Math.Min(castleSkillNum3, player.GetCollectUnlockSlot());
        for (int i = 0; i < num2; ++i)
        {
          if (i >= configs.Count)
          {
            break;
          }

          player.SetCollectionSkill(i, configs[i], (int)TeamType.DestinyArena1 + 2);
        }
      }
    }

    /// <summary>
    /// By its arguments, the skill id fills a 30-wide field at offset 0 and the level a 20-wide
    /// field at offset 40, so level dominates the comparison.
    /// </summary>
    private static ulong GetCollectionSkillScore(int skill, Player player)
    {
      ulong score = 0;
      score.SetSortValueBits(0, 30, skill);
      score.SetSortValueBits(40, 20, player.GetCollectionSkillLevel(skill), true);
      return score;
    }

    /// <summary>
    /// The first 5 challenges each day only raise DailyChallengeCount. After that, each challenge
    /// costs one item 1233. Both paths record task progress.
    /// </summary>
    public static bool TryConsumeDestinyArenaChallenge(this Role role)
    {
      if (role.DestinyArenaInfo.DailyChallengeCount < 5)
      {
        role.DestinyArenaInfo.DailyChallengeCount++;
        role.AddTaskRecord((int)TaskType.DestinyArenaChallenge, 1);
        return true;
      }

      // Returns false with nothing changed when the role cannot pay.
      if (role.CheckCost(1233, 1) == false)
      {
        return false;
      }
      role.CostItem(1233, 1, "铁域争锋", true);
      role.AddTaskRecord((int)TaskType.DestinyArenaChallenge, 1);
      return true;
    }

    /// <summary>
    /// Records the season version; it drops item 1233 only when a different, positive version was
    /// already recorded.
    /// </summary>
    public static void ClearSeasonTicketsIfNeeded(this Role role, long version)
    {
      if (role == null || version <= 0)
      {
        return;
      }

      // A repeated call with the same version does nothing, so the drop happens once per version
      // change.
      if (role.DestinyArenaInfo.ChallengeTicketClearVersion == version)
      {
        return;
      }

      // On the first recorded version, the stored value is not above 0, so no items are dropped.
      if (role.DestinyArenaInfo.ChallengeTicketClearVersion > 0)
      {
        role.DropItem(1233, "铁域争锋");
      }
      role.DestinyArenaInfo.ChallengeTicketClearVersion = version;
    }

    /// <summary>
    /// Daily reset: clears the free-challenge and ticket-purchase counters every day.
    /// </summary>
    public static void OnUpdateDailyDestinyArena(this Role role)
    {
      if (role == null)
      {
        return;
      }

      role.DestinyArenaInfo.DailyChallengeCount = 0;
      role.DestinyArenaInfo.TicketBuyCount = 0;

      int day = DateMgr.Game.GetMonthDay();
      // On month days 1 and 15, all item 1233 is also dropped and the cup info is cleared.
      if (day == 1 || day == 15)
      {
        role.DropItem(1233, "铁域争锋");
        role.DestinyArenaCupInfo.Clear();
      }
    }
  }
}
