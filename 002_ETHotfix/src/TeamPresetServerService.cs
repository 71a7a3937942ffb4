/*
 * Handles a player's team preset requests (create a draft, capture live teams, copy, edit name and
 * tags, save teams, delete, reorder) against the presets stored in player.Role.TeamPresets. Each
 * create path first looks up the client's request id in the stored LastRequestId values, so a
 * retried request returns the preset it already made. Each create path also checks the 30-preset
 * limit and that the team count (1 to 3) is unlocked. Edits and deletes need the client's "v" to
 * equal the preset's Version, and each change raises Version. Conflicts found by the rule service
 * and the duplicate checks either block the request or, when they are only warnings, go back to
 * the client unless the request carries "confirm".
 */
using System;
using System.Collections.Generic;
using ETModel;

namespace ETHotfix
{
	public static class TeamPresetServerService
	{
		public static DData CreateDraft(Player player, DData args)
		{
			// A missing "tc" gives 0, which ValidateUnlocked later rejects as an invalid team
			// count.
			int teamCount = args.QueryInt("tc", 0);
			string requestId = args.QueryString("rq")?.Trim();
			// A missing key yields null, which fails here just like an empty or over-64-character
			// id.
			if (!IsValidRequestId(requestId))
			{
				return ResponseUtil.CommonError("Data_Error");
			}

			// This runs before the limit check, so a retry of a request that already created the
			// 30th preset still succeeds instead of failing with TeamPreset_Limit.
			TeamPresetEns existing = FindByRequestId(player.Role.TeamPresets, requestId);
			if (existing != null)
			{
				return Success(existing);
			}

			string error = ValidateCreate(player, teamCount);
			if (error != null)
			{
				return ResponseUtil.CommonError(error);
			}

			// Picks the smallest positive default-name number that no stored preset holds yet.
			int defaultNameNo = NextDefaultNameNo(player.Role.TeamPresets);
			string name = args.QueryString("n")?.Trim();
			error = ValidateNameAndTags(player, name, args.QueryIntList("tg"));
			if (error != null)
			{
				return ResponseUtil.CommonError(error);
			}

			// Without "t" the request makes a blank draft; with it, the list length must equal the
			// team count exactly.
			var snapshots = args.QueryDataList("t");
			bool hasExplicitSnapshots = snapshots != null;
			if (hasExplicitSnapshots)
			{
				if (snapshots.Count != teamCount)
				{
					return ResponseUtil.CommonError("TeamPreset_InvalidTeamCount");
				}
				// The order matters: snapshots are normalized first, then assist heroes are
				// stripped, and only then are unit ids filled, so FillUnitIds sees only the
				// references that remain.
				snapshots = NormalizeSnapshots(snapshots);
				snapshots = RemoveAssistHeroReferences(player.Role, snapshots);
				FillUnitIds(player.Role, snapshots);
				// The count is taken after assist heroes are removed, so a team made only of
				// assist heroes is rejected as empty.
				if (CountFormationHeroes(player.Role, snapshots) == 0)
				{
					return ResponseUtil.CommonError("TeamPreset_Empty");
				}
			}
			else
			{
				// The blank snapshots are why the last argument to NewPreset marks this preset as
				// a draft.
				snapshots = new List<DData>(teamCount);
				for (int i = 0; i < teamCount; i++)
				{
					snapshots.Add(new TeamPresetSnapshot().Data);
				}
			}

			// Blank drafts skip the rule validation and the duplicate-team check, leaving only the
			// name check; 0 is passed as the id because the preset does not exist yet.
			TeamPresetConflictResult conflicts = hasExplicitSnapshots
				? ValidateSnapshots(player, 0, teamCount, snapshots)
				: new TeamPresetConflictResult();
			conflicts.AddRange(CheckDuplicateName(player.Role.TeamPresets, 0, name).Items);
			if (hasExplicitSnapshots)
			{
				conflicts.AddRange(CheckDuplicatePreset(player.Role.TeamPresets, 0, snapshots).Items);
			}
			// Each part was sorted on its own, so the merged list is sorted again.
			conflicts.Sort();
			// A blocking conflict ends the request with confirm=false; warnings only make the
			// client resend with "confirm" set.
			if (conflicts.HasBlock)
			{
				return ConflictResponse(conflicts, false);
			}
			if (conflicts.HasWarning && !args.QueryBoolean("confirm"))
			{
				return ConflictResponse(conflicts, true);
			}

			var preset = NewPreset(player, teamCount, name, defaultNameNo,
				args.QueryIntList("tg"), snapshots, requestId, !hasExplicitSnapshots);
			return Success(preset);
		}

		public static DData CaptureCurrent(Player player, DData args)
		{
			string requestId = args.QueryString("rq")?.Trim();
			if (!IsValidRequestId(requestId))
			{
				return ResponseUtil.CommonError("Data_Error");
			}
			TeamPresetEns existing = FindByRequestId(player.Role.TeamPresets, requestId);
			if (existing != null)
			{
				return Success(existing);
			}
			// The same limit is checked again in ValidateCreate; this early check stops the
			// request before any team configs are resolved.
			if (player.Role.TeamPresets.Count >= 30)
			{
				return ResponseUtil.CommonError("TeamPreset_Limit");
			}

			// The configs come from a theme or from a team number; a capture must hold between one
			// and three teams.
			List<RoleTeamConfig> configs = ResolveTeamConfigs(player, args);
			if (configs == null || configs.Count < 1 ||
				configs.Count > 3)
			{
				return ResponseUtil.CommonError("TeamPreset_InvalidTeamCount");
			}
			string error = ValidateCreate(player, configs.Count);
			if (error != null)
			{
				return ResponseUtil.CommonError(error);
			}

			var snapshots = new List<DData>(configs.Count);
			for (int i = 0; i < configs.Count; i++)
			{
				// If any configured team is missing, the whole capture fails and no partial preset
				// is made.
				TeamEns team = player.Role.Teams.Get(configs[i].Id);
				if (team == null)
				{
					return ResponseUtil.CommonError("Team_Query_Null");
				}
				snapshots.Add(TeamPresetSnapshotService.Capture(player.Role, team, configs[i].TeamType).Data);
			}
			snapshots = RemoveAssistHeroReferences(player.Role, snapshots);
			if (CountFormationHeroes(player.Role, snapshots) == 0)
			{
				return ResponseUtil.CommonError("TeamPreset_Empty");
			}

			int defaultNameNo = NextDefaultNameNo(player.Role.TeamPresets);
			string name = args.QueryString("n")?.Trim();
			var tags = args.QueryIntList("tg");
			error = ValidateNameAndTags(player, name, tags);
			if (error != null)
			{
				return ResponseUtil.CommonError(error);
			}

			// Captured teams are always validated, but unlike CreateDraft there is no
			// duplicate-team check, only the name check.
			TeamPresetConflictResult conflicts = ValidateSnapshots(player, 0, configs.Count, snapshots);
			conflicts.AddRange(CheckDuplicateName(player.Role.TeamPresets, 0, name).Items);
			conflicts.Sort();
			if (conflicts.HasBlock)
			{
				return ConflictResponse(conflicts, false);
			}
			if (conflicts.HasWarning && !args.QueryBoolean("confirm"))
			{
				return ConflictResponse(conflicts, true);
			}

			var preset = NewPreset(player, configs.Count, name, defaultNameNo, tags, snapshots, requestId, false);
			return Success(preset);
		}

		public static DData Copy(Player player, DData args)
		{
			string requestId = args.QueryString("rq")?.Trim();
			if (!IsValidRequestId(requestId))
			{
				return ResponseUtil.CommonError("Data_Error");
			}
			TeamPresetEns existing = FindByRequestId(player.Role.TeamPresets, requestId);
			if (existing != null)
			{
				return Success(existing);
			}
			if (player.Role.TeamPresets.Count >= 30)
			{
				return ResponseUtil.CommonError("TeamPreset_Limit");
			}

			// A missing or non-positive id makes GetPreset return null without a container lookup.
			TeamPresetEns source = GetPreset(player, args.QueryLong("id", 0L));
			if (source == null)
			{
				return ResponseUtil.CommonError("TeamPreset_NotFound");
			}
			// Copy runs no conflict checks, so a duplicate name or identical teams give no
			// warning, and the copy is never a draft.
			string error = ValidateUnlocked(player, source.TeamCount);
			if (error != null)
			{
				return ResponseUtil.CommonError(error);
			}
			if (CountFormationHeroes(player.Role, source.Teams) == 0)
			{
				return ResponseUtil.CommonError("TeamPreset_Empty");
			}

			int defaultNameNo = NextDefaultNameNo(player.Role.TeamPresets);
			string name = args.QueryString("n")?.Trim();
			var tags = args.QueryIntList("tg");
			error = ValidateNameAndTags(player, name, tags);
			if (error != null)
			{
				return ResponseUtil.CommonError(error);
			}

			var preset = NewPreset(player, source.TeamCount, name, defaultNameNo, tags,
				CloneSnapshots(source.Teams), requestId, false);
			return Success(preset);
		}

		public static DData UpdateMeta(Player player, DData args)
		{
			TeamPresetEns preset = GetPreset(player, args.QueryLong("id", 0L));
			if (preset == null)
			{
				return ResponseUtil.CommonError("TeamPreset_NotFound");
			}
			// The client's "v" must equal the stored Version, so an edit based on stale data is
			// refused.
			string error = ValidateVersion(preset, args.QueryInt("v", 0));
			if (error != null)
			{
				return ResponseUtil.CommonError(error);
			}
			error = ValidateUnlocked(player, preset.TeamCount);
			if (error != null)
			{
				return ResponseUtil.CommonError(error);
			}

			string name = args.QueryString("n")?.Trim();
			var tags = args.QueryIntList("tg");
			// The preset's current tags are passed as retained, so a tag already on it remains
			// accepted even if the player cannot currently unlock it.
			error = ValidateNameAndTags(player, name, tags, preset.Tags);
			if (error != null)
			{
				return ResponseUtil.CommonError(error);
			}

			// Only a duplicate-name warning can arise here, so there is no block check.
			var conflicts = CheckDuplicateName(player.Role.TeamPresets, preset.PresetId, name);
			if (conflicts.HasWarning && !args.QueryBoolean("confirm"))
			{
				return ConflictResponse(conflicts, true);
			}
			preset.Name = name;
			preset.Tags = CloneTags(tags);
			// Raising Version makes any other client still holding the old value fail
			// ValidateVersion.
			preset.Version++;
			return Success(preset);
		}

		public static DData Save(Player player, DData args)
		{
			TeamPresetEns preset = GetPreset(player, args.QueryLong("id", 0L));
			if (preset == null)
			{
				return ResponseUtil.CommonError("TeamPreset_NotFound");
			}
			string error = ValidateVersion(preset, args.QueryInt("v", 0));
			if (error != null)
			{
				return ResponseUtil.CommonError(error);
			}
			error = ValidateUnlocked(player, preset.TeamCount);
			if (error != null)
			{
				return ResponseUtil.CommonError(error);
			}

			// A save must supply every team, and the count must match the stored TeamCount, so a
			// save cannot change the team count.
			var snapshots = args.QueryDataList("t");
			if (snapshots == null || snapshots.Count != preset.TeamCount)
			{
				return ResponseUtil.CommonError("TeamPreset_InvalidTeamCount");
			}
			snapshots = NormalizeSnapshots(snapshots);
			snapshots = RemoveAssistHeroReferences(player.Role, snapshots);
			FillUnitIds(player.Role, snapshots);
			// When "n" or "tg" is absent the current name or tags are kept, and they are validated
			// like new values.
			string name = args.ContainsKey("n")
				? args.QueryString("n")?.Trim()
				: preset.Name;
			var tags = args.ContainsKey("tg")
				? args.QueryIntList("tg")
				: preset.Tags;
			error = ValidateNameAndTags(player, name, tags, preset.Tags);
			if (error != null)
			{
				return ResponseUtil.CommonError(error);
			}
			if (CountFormationHeroes(player.Role, snapshots) == 0)
			{
				return ResponseUtil.CommonError("TeamPreset_Empty");
			}

			// The preset's own id is passed to the checks, and the duplicate checks skip that id,
			// so saving unchanged content does not warn against itself.
			TeamPresetConflictResult conflicts = ValidateSnapshots(player, preset, snapshots);
			conflicts.AddRange(CheckDuplicateName(player.Role.TeamPresets, preset.PresetId, name).Items);
			conflicts.AddRange(CheckDuplicatePreset(player.Role.TeamPresets, preset.PresetId, snapshots).Items);
			conflicts.Sort();
			if (conflicts.HasBlock)
			{
				return ConflictResponse(conflicts, false);
			}
			if (conflicts.HasWarning && !args.QueryBoolean("confirm"))
			{
				return ConflictResponse(conflicts, true);
			}

			preset.Teams = snapshots;
			preset.Name = name;
			preset.Tags = CloneTags(tags);
			// Every save writes schema version 2, as NewPreset does.
			preset.SchemaVersion = 2;
			// Only "exit" clears the draft flag; a save without it leaves IsDraft as it was.
			if (args.QueryBoolean("exit"))
			{
				preset.IsDraft = false;
			}
			preset.Version++;
			return Success(preset);
		}

		public static DData Delete(Player player, DData args)
		{
			TeamPresetEns preset = GetPreset(player, args.QueryLong("id", 0L));
			if (preset == null)
			{
				return ResponseUtil.CommonError("TeamPreset_NotFound");
			}
			string error = ValidateVersion(preset, args.QueryInt("v", 0));
			if (error != null)
			{
				return ResponseUtil.CommonError(error);
			}
			error = ValidateUnlocked(player, preset.TeamCount);
			if (error != null)
			{
				return ResponseUtil.CommonError(error);
			}

			// The team count is kept before removal because it is needed for renumbering the rest.
			int teamCount = preset.TeamCount;
			player.Role.TeamPresets.Remove(preset.Index);
			// The remaining presets of that team count take their list positions as sort orders,
			// and each one whose order changes gets its Version raised.
			NormalizeSortOrder(player.Role.TeamPresets, teamCount);
			return ResponseUtil.Success;
		}

		public static DData Reorder(Player player, DData args)
		{
			// Team counts outside 1 to 3, and locked ones, are refused before any id is read.
			int teamCount = args.QueryInt("tc", 0);
			string error = ValidateUnlocked(player, teamCount);
			if (error != null)
			{
				return ResponseUtil.CommonError(error);
			}
			List<long> ids = args.QueryLongList("ids");
			DData versions = args.QueryData("versions");
			List<TeamPresetEns> ordered = player.Role.TeamPresets.GetByTeamCount(teamCount);
			// "versions" maps each id, written as a decimal string, to the version the client last
			// saw; the id list must be as long as the group.
			if (ids == null || versions == null || ids.Count != ordered.Count)
			{
				return ResponseUtil.CommonError("TeamPreset_InvalidOrder");
			}

			HashSet<long> seen = new HashSet<long>();
			List<TeamPresetEns> resolved = new List<TeamPresetEns>(ids.Count);
			for (int i = 0; i < ids.Count; i++)
			{
				// With duplicates refused and each id required to be a preset of this team count,
				// a list of the right length covers each member of the group once.
				if (!seen.Add(ids[i]))
				{
					return ResponseUtil.CommonError("TeamPreset_InvalidOrder");
				}
				TeamPresetEns preset = GetPreset(player, ids[i]);
				if (preset == null || preset.TeamCount != teamCount)
				{
					return ResponseUtil.CommonError("TeamPreset_InvalidOrder");
				}
				// A missing entry gives 0, which never matches because versions start at 1 and
				// only grow.
				int expectedVersion = versions.QueryInt(ids[i].ToString(), 0);
				if (expectedVersion != preset.Version)
				{
					return ResponseUtil.CommonError("TeamPreset_VersionExpired");
				}
				resolved.Add(preset);
			}

			// All checks finish before any write, so a refused request changes nothing; only moved
			// presets get a new Version, e.g. ids [B, A] with A at 0 and B at 1 move both and
			// raise both versions.
			for (int i = 0; i < resolved.Count; i++)
			{
				if (resolved[i].SortOrder != i)
				{
					resolved[i].SortOrder = i;
					resolved[i].Version++;
				}
			}
			DData success = ResponseUtil.Success;
			success.SetInt("tc", teamCount);
			return success;
		}

		private static TeamPresetEns NewPreset(Player player, int teamCount, string name, int defaultNameNo,
			List<int> tags, List<DData> snapshots, string requestId, bool draft)
		{
			string iid = player.Role.BuildGUID();
			// New is given a fresh empty DData and the result is cast to TeamPresetEns before the
			// fields are filled.
			var preset = player.Role.TeamPresets.New(iid, new DData()) as TeamPresetEns;
			preset.Version = 1;
			preset.SchemaVersion = 2;
			preset.TeamCount = teamCount;
			preset.Name = name;
			preset.DefaultNameNo = defaultNameNo;
			preset.Tags = CloneTags(tags);
			// TeamCount is set first, so this count includes the new preset and minus one puts it
			// last; with two existing 2-team presets the count is 3 and SortOrder becomes 2.
			preset.SortOrder = player.Role.TeamPresets.GetByTeamCount(teamCount).Count - 1;
			preset.Teams = CloneSnapshots(snapshots);
			// Stored so that FindByRequestId can return this preset when the same request is
			// retried.
			preset.LastRequestId = requestId;
			preset.IsDraft = draft;
			return preset;
		}

		private static string ValidateCreate(Player player, int teamCount)
		{
			// The limit of 30 counts presets of every team count together.
			if (player.Role.TeamPresets.Count >= 30)
			{
				return "TeamPreset_Limit";
			}
			return ValidateUnlocked(player, teamCount);
		}

		internal static string ValidateUnlocked(Player player, int teamCount)
		{
			int featureId;
			// Each team count from 1 to 3 maps to its own feature id; any other count gets 0,
			// which is reported as an invalid count rather than as locked.
			switch (teamCount)
			{
				case 1:
					featureId = 166;
					break;
				case 2:
					featureId = 167;
					break;
				case 3:
					featureId = 168;
					break;
				default:
					featureId = 0;
					break;
			}
			if (featureId == 0)
			{
				return "TeamPreset_InvalidTeamCount";
			}
			if (!player.IsUnlock(featureId))
			{
				return "TeamPreset_NotUnlock";
			}
			return null;
		}

		private static string ValidateNameAndTags(Player player, string name, List<int> tags,
			ICollection<int> retainedTags = null)
		{
			// The name check runs first, so a bad name is reported even when the tags are also
			// bad.
			string nameCode = ETModel.SingleComponent<PlayerHelper>.Instance
				.VerifyTeamPresetName(name, true);
			if (nameCode != null)
			{
				return nameCode;
			}
			// Null tags count as no tags and always pass.
			if (tags == null)
			{
				return null;
			}
			// At most two tags are allowed, and each must be distinct and present in the tag
			// config table.
			if (tags.Count > 2)
			{
				return "TeamPreset_InvalidTags";
			}
			HashSet<int> seen = new HashSet<int>();
			for (int i = 0; i < tags.Count; i++)
			{
				if (!seen.Add(tags[i]) ||
					!TeamTagConfigCategory.Instance.Contains(tags[i]))
				{
					return "TeamPreset_InvalidTags";
				}
				TeamTagConfig config = TeamTagConfigCategory.Instance.Get(tags[i]);
				// 被隐藏但已被预设继续引用的标签必须保持有效，否则编辑旧预设会把隐藏标签静默删除。
				if (config == null || (!config.IsUnlocked(player) &&
					(retainedTags == null || !retainedTags.Contains(tags[i]))))
				{
					return "TeamPreset_InvalidTags";
				}
			}
			return null;
		}

		internal static string ValidateVersion(TeamPresetEns preset, int version)
		{
			if (preset.Version != version)
			{
				return "TeamPreset_VersionExpired";
			}
			return null;
		}

		internal static TeamPresetEns GetPreset(Player player, long presetId)
		{
			// Ids of 0 or less are treated as missing, which covers absent "id" arguments.
			if (presetId <= 0)
			{
				return null;
			}
			return player.Role.TeamPresets.Get(presetId);
		}

		private static TeamPresetEns FindByRequestId(TeamPresetContainer container, string requestId)
		{
			if (string.IsNullOrEmpty(requestId))
			{
				return null;
			}
			// This is a linear scan with an ordinal, case-sensitive comparison, and the first
			// match wins.
			foreach (TeamPresetEns preset in container.Values)
			{
				if (string.Equals(preset.LastRequestId, requestId, StringComparison.Ordinal))
				{
					return preset;
				}
			}
			return null;
		}

		private static bool IsValidRequestId(string requestId)
		{
			return !string.IsNullOrEmpty(requestId) && requestId.Length <= 64;
		}

		private static int NextDefaultNameNo(TeamPresetContainer container)
		{
			// Example: if numbers 1, 2 and 4 are occupied, the loop stops at 3.
			HashSet<int> occupied = container.GetOccupiedDefaultNameNumbers();
			int number = 1;
			while (occupied.Contains(number))
			{
				number++;
			}
			return number;
		}

		/// <summary>
		/// At most one warning is produced, since the loop stops at the first preset with the same
		/// ordinal name; the preset whose id equals exceptId is skipped.
		/// </summary>
		private static TeamPresetConflictResult CheckDuplicateName(TeamPresetContainer container, long exceptId, string name)
		{
			var result = new TeamPresetConflictResult();
			foreach (TeamPresetEns preset in container.Values)
			{
				if (preset.PresetId == exceptId)
				{
					continue;
				}
				if (string.Equals(preset.Name, name, StringComparison.Ordinal))
				{
					result.Add(new TeamPresetConflictItem
					{
						Code = TeamPresetConflictCode.DuplicateName,
						Severity = TeamPresetConflictSeverity.Warning,
						PresetId = exceptId,
						TeamIndex = -1
					});
					break;
				}
			}
			result.Sort();
			return result;
		}

		/// <summary>
		/// Only presets with the same team count are compared, because their team lists must line
		/// up.
		/// </summary>
		private static TeamPresetConflictResult CheckDuplicatePreset(TeamPresetContainer container,
			long exceptId, List<DData> snapshots)
		{
			var result = new TeamPresetConflictResult();
			foreach (TeamPresetEns preset in container.Values)
			{
				if (preset.PresetId == exceptId || preset.TeamCount != snapshots.Count)
				{
					continue;
				}
				if (TeamPresetSnapshotComparer.AreEquivalent(preset.Teams, snapshots))
				{
					result.Add(new TeamPresetConflictItem
					{
						Code = TeamPresetConflictCode.DuplicatePreset,
						Severity = TeamPresetConflictSeverity.Warning,
						PresetId = exceptId,
						TeamIndex = -1
					});
					break;
				}
			}
			result.Sort();
			return result;
		}

		internal static TeamPresetConflictResult ValidateSnapshots(Player player, TeamPresetEns preset, List<DData> snapshots)
		{
			return ValidateSnapshots(player, preset.PresetId, preset.TeamCount, snapshots);
		}

		internal static TeamPresetConflictResult ValidateSnapshots(Player player, long presetId, int teamCount,
			List<DData> snapshots)
		{
			// The callbacks look up units, shapes, skills and engram items through the player each
			// time the rule service asks.
			var context = new TeamPresetRuleContext
			{
				PresetId = presetId,
				ExpectedTeamCount = teamCount,
				GetUnitKind = identifier =>
				{
					// An identifier that resolves to no unit is classed as a hero.
					var unit = player.GetUnit(identifier);
					return unit != null && unit.Config().UnitType.IsPart()
						? TeamPresetUnitReferenceKind.Component
						: TeamPresetUnitReferenceKind.Hero;
				},
				GetUnitId = identifier => player.GetUnit(identifier)?.UnitId ?? 0,
				GetUnitType = identifier =>
				{
					var unit = player.GetUnit(identifier);
					return unit == null ? default(UnitType?) : unit.Config().UnitType;
				},
				IsUnitAvailable = identifier => player.GetUnit(identifier) != null,
				GetUnitEligibilityConflict = identifier =>
					TeamUnitUpRuleService.GetPresetEligibilityConflict(player.GetUnit(identifier)),
				IsShapeAvailable = shapeId => player.Role.ShapeContainer.Get(shapeId) != null,
				IsShapeSkillAvailable = skillId => player.GetShapeSkillLevel(skillId) > 0,
				IsCollectionSkillAvailable = skillId => player.GetCollectionSkillLevel(skillId) > 0,
				IsEngramForgeAvailable = identifier => player.Role.EngramForgeItems.Get(identifier) != null,
				GetEngramForgeClassId = identifier =>
					((ItemEns)player.Role.EngramForgeItems.Get(identifier))?.ClassId ?? 0
			};
			return TeamPresetRuleService.Validate(snapshots, context);
		}

		/// <summary>
		/// A positive themeId means the teams come from an open theme; otherwise the teams come
		/// from "teamNo" and its group. A null result means the request is invalid.
		/// </summary>
		internal static List<RoleTeamConfig> ResolveTeamConfigs(Player player, DData args)
		{
			int themeId = args.QueryInt("themeId", 0);
			List<RoleTeamConfig> configs;
			if (themeId > 0)
			{
				Theme theme = player.Role.GetTheme(themeId);
				if (theme == null || !theme.IsOpening())
				{
					return null;
				}
				configs = RoleTeamConfigCategory.Instance.GetConfigsByTheme(theme.ID, false);
			}
			else
			{
				RoleTeamConfig config = RoleTeamConfigCategory.Instance.GetConfig(args.QueryInt("teamNo", 0));
				if (config == null)
				{
					return null;
				}
				// Group > 0：按 Group 拿整组配置。
				// Group <= 0：该队不成组、自成一队，必须只抓它这一队。
				if (config.Group <= 0)
				{
					configs = new List<RoleTeamConfig> { config };
				}
				else
				{
					configs = RoleTeamConfigCategory.Instance.GetConfigs(config.Group);
				}
			}
			if (configs == null)
			{
				return null;
			}
			// The list is copied before sorting, so the category's own list keeps its order;
			// sorting by Id gives a fixed team order.
			configs = new List<RoleTeamConfig>(configs);
			configs.Sort((left, right) => left.Id.CompareTo(right.Id));
			for (int i = 0; i < configs.Count; i++)
			{
				// One unsupported config makes the whole resolution fail.
				if (!IsSupportedConfig(configs[i], themeId))
				{
					return null;
				}
			}
			return configs;
		}

		private static bool IsSupportedConfig(RoleTeamConfig config, int themeId)
		{
			if (config == null)
			{
				return false;
			}
			// For a theme, every config must belong to that theme; outside a theme, TeamType_109
			// is excluded.
			if (themeId > 0)
			{
				return config.Theme == themeId;
			}
			TeamType type = config.TeamType;
			if (type == TeamType.TeamType_109)
			{
				return false;
			}
			return true;
		}

		internal static List<DData> NormalizeSnapshots(List<DData> snapshots)
		{
			var result = new List<DData>(snapshots.Count);
			for (int i = 0; i < snapshots.Count; i++)
			{
				// Each entry is wrapped, normalized and stored in a new result list.
				result.Add(TeamPresetSnapshotService.Normalize(new TeamPresetSnapshot(snapshots[i])).Data);
			}
			return result;
		}

		/// <summary>
		/// Slots holding a unit for which ShowHelp is true are treated as assist heroes. Their
		/// unit-id entries are dropped, and every reference to their ids is then removed from all
		/// snapshots.
		/// </summary>
		internal static List<DData> RemoveAssistHeroReferences(Role role, List<DData> snapshots)
		{
			if (role == null || snapshots == null || snapshots.Count == 0)
			{
				return snapshots;
			}

			HashSet<long> assistIids = new HashSet<long>();
			for (int i = 0; i < snapshots.Count; i++)
			{
				var snapshot = new TeamPresetSnapshot(snapshots[i]);
				if (snapshot.Slots == null)
				{
					continue;
				}
				foreach (string slotKey in snapshot.Slots.Keys)
				{
					long unitIid = snapshot.Slots.QueryLong(slotKey, 0);
					// Empty slots hold 0 or less and are skipped.
					if (unitIid <= 0)
					{
						continue;
					}
					var unit = role.GetUnit(unitIid);
					if (unit == null || !unit.ShowHelp())
					{
						continue;
					}
					assistIids.Add(unitIid);
					// Removing from UnitIds while looping over the Slots keys is possible because
					// these are two different collections.
					snapshot.UnitIds?.Remove(slotKey);
				}
			}

			// When no assist hero is found, the same list is returned unchanged.
			if (assistIids.Count == 0)
			{
				return snapshots;
			}

			bool changedUnusedFlag;
			// The flag from this call is not used by this method.
			return TeamPresetSnapshotService.RemoveUnitReferences(snapshots, assistIids, out changedUnusedFlag);
		}

		private static void FillUnitIds(Role role, List<DData> snapshots)
		{
			if (snapshots == null)
			{
				return;
			}
			for (int i = 0; i < snapshots.Count; i++)
			{
				// No result is returned, so the fill works on each snapshot's data in place.
				TeamPresetSnapshotService.FillUnitIds(role, new TeamPresetSnapshot(snapshots[i]));
			}
		}

		private static List<DData> CloneSnapshots(List<DData> snapshots)
		{
			// Null yields an empty list, so a preset's Teams is never null when set from here.
			if (snapshots == null)
			{
				return new List<DData>();
			}
			return NormalizeSnapshots(snapshots);
		}

		private static List<int> CloneTags(List<int> tags)
		{
			// A new list is made, so the caller's list is not stored in the preset.
			return tags != null ? new List<int>(tags) : new List<int>();
		}

		private static int CountFormationHeroes(Role role, List<DData> snapshots)
		{
			return TeamPresetSnapshotService.CountFormationHeroes(role, snapshots);
		}

		private static void NormalizeSortOrder(TeamPresetContainer container, int teamCount)
		{
			// The position of each preset in the list from GetByTeamCount becomes its new sort
			// order.
			List<TeamPresetEns> ordered = container.GetByTeamCount(teamCount);
			for (int i = 0; i < ordered.Count; i++)
			{
				if (ordered[i].SortOrder != i)
				{
					ordered[i].SortOrder = i;
					ordered[i].Version++;
				}
			}
		}

		private static DData Success(TeamPresetEns preset)
		{
			DData data = ResponseUtil.Success;
			// Every success reply carries the id, the current version and the team count, which
			// the client needs for its next versioned request.
			data.SetLong("id", preset.PresetId);
			data.SetInt("v", preset.Version);
			data.SetInt("tc", preset.TeamCount);
			return data;
		}

		internal static DData ConflictResponse(TeamPresetConflictResult conflicts, bool requiresConfirmation,
			string confirmToken = null)
		{
			// Each conflict becomes a flat record of integer and enum fields.
			var list = new List<DData>(conflicts.Items.Count);
			for (int i = 0; i < conflicts.Items.Count; i++)
			{
				var item = conflicts.Items[i];
				list.Add(new DData(
					"code", (int)item.Code,
					"severity", (int)item.Severity,
					"team", item.TeamIndex,
					"slot", item.Slot,
					"iid", item.UnitIid,
					"teamType", item.TargetTeamType));
			}
			// A conflict reply uses the success envelope; the "confirm" flag tells the client
			// whether resending with confirmation can go through.
			DData data = ResponseUtil.Success;
			data.Set("conflicts", list);
			data.SetBoolean("confirm", requiresConfirmation);
			if (!string.IsNullOrEmpty(confirmToken))
			{
				data.SetString("token", confirmToken);
			}
			return data;
		}
	}
}
