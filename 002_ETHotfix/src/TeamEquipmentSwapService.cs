/*
 * Swaps thrones, emblems and hero equipment between two hero units that share a team preset or a
 * related gameplay team. It handles one slot or everything at once. Each request is gated by an
 * unlock check, then TryResolveUnits confirms both units belong together and ValidateSlot checks
 * every slot involved before anything changes. Commit snapshots ownership state in
 * EquipmentSwapBackup, runs the swap, refreshes derived unit data and queues hero update messages.
 * If the swap throws, Commit restores the snapshot.
 */
using System;
using System.Collections.Generic;
using ETModel;

namespace ETHotfix
{
    public static class TeamEquipmentSwapService
    {
        /// <summary>
        /// System codes read from the request's "system" field; ValidateSlot and SwapSlot switch on
        /// them, and any other value is rejected as Data_Error.
        /// </summary>
        private const int SystemThrone = 1;
        private const int SystemEmblem = 2;
        private const int SystemHolyEmblem = 3;
        private const int SystemEquip = 4;
        /// <summary>
        /// Swaps a single slot named by system, sourceSlot and targetSlot. Emblem slots may differ
        /// between the two units, while equip slots must match.
        /// </summary>
        public static DData SwapOne(Player player, DData args)
        {
            if (player?.IsUnlock(UnlockCondition.TeamPresetEquipSwap) != true)
            {
                return ResponseUtil.CommonError(ErrorCode.Unlock_Function);
            }
            if (!TryResolveUnits(player, args, out UnitEns source, out UnitEns target, out string error))
            {
                return ResponseUtil.CommonError(error);
            }
            // Slot indices are relative to the system: emblem and holy emblem use 0 or 1, equip
            // uses an index into GlobalConstant.EquipTypes, and throne uses 0.
            int system = args.QueryInt("system");
            int sourceSlot = args.QueryInt("sourceSlot");
            int targetSlot = args.QueryInt("targetSlot");
            // Passing true rejects a swap where both slots are empty, so a no-op single swap
            // returns Item_NoExist.
            error = ValidateSlot(player, source, target, system, sourceSlot, targetSlot, true);
            if (!string.IsNullOrEmpty(error))
            {
                return ResponseUtil.CommonError(error);
            }
            return Commit(player, source, target, () => SwapSlot(player, source, target, system, sourceSlot, targetSlot));
        }

        /// <summary>
        /// Swaps the throne, all four emblem slots and every equip type not locked by resonance.
        /// Everything is validated first, so a locked emblem slot aborts the whole request before
        /// any change.
        /// </summary>
        public static DData SwapAll(Player player, DData args)
        {
            if (player?.IsUnlock(UnlockCondition.TeamPresetEquipSwap) != true)
            {
                return ResponseUtil.CommonError(ErrorCode.Unlock_Function);
            }
            if (!TryResolveUnits(player, args, out UnitEns source, out UnitEns target, out string error))
            {
                return ResponseUtil.CommonError(error);
            }
            // Empty slots are allowed here (rejectBothEmpty false); swapping two empty slots
            // simply leaves them empty.
            error = ValidateSlot(player, source, target, SystemThrone, 0, 0, false);
            if (!string.IsNullOrEmpty(error)) return ResponseUtil.CommonError(error);
            for (int i = 0; i < 4; i++)
            {
                // Maps the loop index to system-relative slots: i=0,1 give SystemEmblem slots 0,1;
                // i=2 gives SystemHolyEmblem slot 0 and i=3 gives slot 1, which ValidateSlot turns
                // back into real slots 2 and 3.
                int system = i < 2 ? SystemEmblem : SystemHolyEmblem;
                int slot = i < 2 ? i : i - 2;
                error = ValidateSlot(player, source, target, system, slot, slot, false);
                if (!string.IsNullOrEmpty(error)) return ResponseUtil.CommonError(error);
            }
            for (int i = 0; i < GlobalConstant.EquipTypes.Length; i++)
            {
                error = ValidateSlot(player, source, target, SystemEquip, i, i, false);
                // A resonance equip only excludes that one equip type from SwapAll, and the swap
                // loop below skips the same types. The single-slot path returns this code as an
                // error instead.
                if (error == ErrorCode.TeamPreset_EquipResonanceBlocked) continue;
                if (!string.IsNullOrEmpty(error)) return ResponseUtil.CommonError(error);
            }

            return Commit(player, source, target, () =>
            {
                SwapThrone(player, source.IID, target.IID);
                // Uses real emblem slots 0..3 directly, so both units swap like for like with no
                // +2 offset needed.
                for (int i = 0; i < 4; i++)
                {
                    SwapEmblem(player, source, target, i, i);
                }
                for (int i = 0; i < GlobalConstant.EquipTypes.Length; i++)
                {
                    EquipType type = GlobalConstant.EquipTypes[i];
                    if (source.GetEquipEns(type) is ResonanceEquipEns || target.GetEquipEns(type) is ResonanceEquipEns) continue;
                    SwapEquip(player, source, target, type);
                }
            });
        }

        /// <summary>
        /// Returns true only for two distinct hero units that are both in the same preset, or, when
        /// no preset id is given, both in the gameplay team family of teamNo. Any false return
        /// carries Data_Error.
        /// </summary>
        private static bool TryResolveUnits(Player player, DData args, out UnitEns source, out UnitEns target, out string error)
        {
            source = player?.GetUnit(args?.QueryLong("source") ?? 0);
            target = player?.GetUnit(args?.QueryLong("target") ?? 0);
            // The error is set before the checks so every early false return already reports
            // Data_Error; it is cleared only on success.
            error = ErrorCode.Data_Error;
            if (source == null || target == null || source.IID == target.IID || !source.IsHero() || !target.IsHero())
            {
                return false;
            }
            long presetId = args.QueryLong("preset");
            TeamPresetEns preset = player.Role.TeamPresets?.Get(presetId);
            // The units may sit in different teams of the same preset, because ContainsUnit scans
            // every team in it.
            bool presetIsTarget = preset != null && ContainsUnit(preset, source.IID) && ContainsUnit(preset, target.IID);
            // The gameplay-team path is used only when presetId is zero or negative. A positive id
            // that matches no preset, or one where a unit is missing, fails outright.
            bool gameplayIsTarget = presetId <= 0 && ContainsGameplayUnit(player, args.QueryInt("teamNo"), source.IID) && ContainsGameplayUnit(player, args.QueryInt("teamNo"), target.IID);
            if (!presetIsTarget && !gameplayIsTarget) return false;
            error = null;
            return true;
        }

        /// <summary>
        /// Checks whether a unit occupies a hero or reinforcement slot in any team related to
        /// teamNo's config.
        /// </summary>
        private static bool ContainsGameplayUnit(Player player, int teamNo, long unitIid)
        {
            RoleTeamConfig config = RoleTeamConfigCategory.Instance.GetConfig(teamNo);
            if (player == null || config == null || unitIid <= 0) return false;
            // A themed config expands to every config of its theme. An unthemed config without a
            // group checks only itself, and otherwise the whole group is checked.
            List<RoleTeamConfig> configs = config.Theme > 0
                ? RoleTeamConfigCategory.Instance.GetConfigsByTheme(config.Theme, false)
                : config.Group <= 0 ? new List<RoleTeamConfig> { config } : RoleTeamConfigCategory.Instance.GetConfigs(config.Group);
            if (configs == null) return false;
            for (int index = 0; index < configs.Count; index++)
            {
                TeamEns team = player.GetTeam(configs[index].Id);
                if (ContainsUnit(team?.Slots, unitIid)) return true;
            }
            return false;
        }

        private static bool ContainsUnit(TeamPresetEns preset, long unitIid)
        {
            if (preset?.Teams == null || unitIid <= 0) return false;
            for (int index = 0; index < preset.Teams.Count; index++)
            {
                // Each preset team is read through TeamPresetSnapshot so its slot map can be
                // scanned the same way as a live team's slots.
                DData slots = new TeamPresetSnapshot(preset.Teams[index]).Slots;
                if (ContainsUnit(slots, unitIid)) return true;
            }
            return false;
        }

        private static bool ContainsUnit(DData slots, long unitIid)
        {
            if (slots == null || unitIid <= 0) return false;
            foreach (string key in slots.Keys)
            {
                int slotId = UnitSlotConfig.KEY(key);
                UnitType type = UnitSlotConfigCategory.Instance.GetSlotUnitType(slotId);
                // Only hero and reinforcement slot types count, so an id that matches in another
                // kind of slot is ignored.
                if ((type.IsHero() || type == UnitType.Reinforcements) && slots.QueryLong(key) == unitIid) return true;
            }
            return false;
        }

        /// <summary>
        /// Returns null when the slot pair may be swapped, or otherwise an ErrorCode string. It
        /// only reads state; nothing is changed here.
        /// </summary>
        private static string ValidateSlot(Player player, UnitEns source, UnitEns target, int system,
            int sourceSlot, int targetSlot, bool rejectBothEmpty)
        {
            bool sourceEmpty;
            bool targetEmpty;
            switch (system)
            {
                case SystemThrone:
                    if (sourceSlot != 0 || targetSlot != 0) return ErrorCode.Data_Error;
                    sourceEmpty = source.Domain.Thrones.GetUnitThrone(source.IID) == null;
                    targetEmpty = target.Domain.Thrones.GetUnitThrone(target.IID) == null;
                    break;
                case SystemEmblem:
                case SystemHolyEmblem:
                    // Emblem and holy emblem slots are 0 or 1 within their system. Holy slots are
                    // stored at real indices 2 and 3.
                    if (sourceSlot < 0 || sourceSlot > 1 || targetSlot < 0 || targetSlot > 1) return ErrorCode.Data_Error;
                    int realSource = system == SystemEmblem ? sourceSlot : sourceSlot + 2;
                    int realTarget = system == SystemEmblem ? targetSlot : targetSlot + 2;
                    sourceEmpty = source.GetEmblem(realSource) <= 0L;
                    targetEmpty = target.GetEmblem(realTarget) <= 0L;
                    // Each emblem must fit its new owner. Source's emblem moving into target's
                    // slot requires that slot to be open for target's quality at the player's
                    // level, and the same holds the other way. An empty side needs no check.
                    if ((!sourceEmpty && !UnitEnsExtension.CheckEmblemSlot(target.Quality, realTarget, player.Level))
                        || (!targetEmpty && !UnitEnsExtension.CheckEmblemSlot(source.Quality, realSource, player.Level)))
                    {
                        return ErrorCode.TeamPreset_EquipSlotLocked;
                    }
                    break;
                case SystemEquip:
                    // Equip swaps are always same-type, so both indices must match and lie within
                    // EquipTypes.
                    if (sourceSlot != targetSlot || sourceSlot < 0 || sourceSlot >= GlobalConstant.EquipTypes.Length) return ErrorCode.Data_Error;
                    EquipType type = GlobalConstant.EquipTypes[sourceSlot];
                    // A resonance equip on either side blocks this equip type, whether or not the
                    // slots are empty.
                    if (source.GetEquipEns(type) is ResonanceEquipEns || target.GetEquipEns(type) is ResonanceEquipEns)
                    {
                        return ErrorCode.TeamPreset_EquipResonanceBlocked;
                    }
                    sourceEmpty = source.GetEquip(type) <= 0L;
                    targetEmpty = target.GetEquip(type) <= 0L;
                    break;
                default: return ErrorCode.Data_Error;
            }
            return rejectBothEmpty && sourceEmpty && targetEmpty ? ErrorCode.Item_NoExist : null;
        }

        /// <summary>
        /// Snapshot of everything a swap may change: both units' equip and emblem ids, plus the
        /// owner fields of every hero equip, emblem and throne the player has.
        /// </summary>
        private sealed class EquipmentSwapBackup
        {
            private readonly UnitEns m_Source;
            private readonly UnitEns m_Target;
            private readonly long[] m_SourceEquips;
            private readonly long[] m_TargetEquips;
            private readonly long[] m_SourceEmblems;
            private readonly long[] m_TargetEmblems;
            /// <summary>
            /// Keyed by the entity objects, so Restore writes values back into the same instances
            /// the player holds.
            /// </summary>
            private readonly Dictionary<HeroEquipEns, long> m_EquipOwners;
            private readonly Dictionary<EmblemEns, EmblemOwnerBackup> m_EmblemOwners;
            private readonly Dictionary<ThroneEns, List<long>> m_ThroneUnits;

            private EquipmentSwapBackup(Player player, UnitEns source, UnitEns target)
            {
                m_Source = source;
                m_Target = target;
                m_SourceEquips = CaptureEquips(source);
                m_TargetEquips = CaptureEquips(target);
                m_SourceEmblems = CaptureEmblems(source);
                m_TargetEmblems = CaptureEmblems(target);
                m_EquipOwners = new Dictionary<HeroEquipEns, long>();
                m_EmblemOwners = new Dictionary<EmblemEns, EmblemOwnerBackup>();
                m_ThroneUnits = new Dictionary<ThroneEns, List<long>>();
                foreach (HeroEquipEns ens in player.HeroEquips.Values) m_EquipOwners[ens] = ens.Equiper;
                foreach (EmblemEns ens in player.Emblems.Values)
                    m_EmblemOwners[ens] = new EmblemOwnerBackup(ens.Equiper, new List<long>(ens.Equipers ?? new List<long>()));
                foreach (ThroneEns ens in player.Thrones.Values) m_ThroneUnits[ens] = new List<long>(ens.Units ?? new List<long>());
            }

            public static EquipmentSwapBackup Capture(Player player, UnitEns source, UnitEns target)
            {
                return new EquipmentSwapBackup(player, source, target);
            }

            /// <summary>
            /// Writes unit slots first, then ownership fields. Lists are copied again so the
            /// snapshot's own lists are never handed to live entities.
            /// </summary>
            public void Restore()
            {
                RestoreEquips(m_Source, m_SourceEquips);
                RestoreEquips(m_Target, m_TargetEquips);
                RestoreEmblems(m_Source, m_SourceEmblems);
                RestoreEmblems(m_Target, m_TargetEmblems);
                foreach (KeyValuePair<HeroEquipEns, long> pair in m_EquipOwners) pair.Key.Equiper = pair.Value;
                foreach (KeyValuePair<EmblemEns, EmblemOwnerBackup> pair in m_EmblemOwners)
                {
                    pair.Key.Equiper = pair.Value.Equiper;
                    pair.Key.Equipers = new List<long>(pair.Value.Equipers);
                }
                foreach (KeyValuePair<ThroneEns, List<long>> pair in m_ThroneUnits) pair.Key.Units = new List<long>(pair.Value);
            }

            private static long[] CaptureEquips(UnitEns unit)
            {
                long[] values = new long[GlobalConstant.EquipTypes.Length];
                for (int i = 0; i < values.Length; i++) values[i] = unit.GetEquip(GlobalConstant.EquipTypes[i]);
                return values;
            }

            private static long[] CaptureEmblems(UnitEns unit)
            {
                // Four emblem slots: 0 and 1 for emblems, 2 and 3 for holy emblems.
                long[] values = new long[4];
                for (int i = 0; i < values.Length; i++) values[i] = unit.GetEmblem(i);
                return values;
            }

            private static void RestoreEquips(UnitEns unit, long[] values)
            {
                for (int i = 0; i < values.Length; i++) unit.SetEquip(GlobalConstant.EquipTypes[i], values[i]);
            }

            private static void RestoreEmblems(UnitEns unit, long[] values)
            {
                for (int i = 0; i < values.Length; i++) unit.SetEmblem(i, values[i]);
            }
        }

        /// <summary>
        /// Pairs a single-owner Equiper with the multi-owner Equipers list used by holy emblems.
        /// </summary>
        private sealed class EmblemOwnerBackup
        {
            public readonly long Equiper;
            public readonly List<long> Equipers;

            public EmblemOwnerBackup(long equiper, List<long> equipers)
            {
                Equiper = equiper;
                Equipers = equipers;
            }
        }

        /// <summary>
        /// Runs a swap action between backup and refresh. Success and failure both refresh the two
        /// units' equips, emblems and thrones, but only success queues UpdateHero messages.
        /// </summary>
        private static DData Commit(Player player, UnitEns source, UnitEns target, Action action)
        {
            // The backup must be taken before the action, since the action mutates units and
            // ownership in place.
            EquipmentSwapBackup backup = EquipmentSwapBackup.Capture(player, source, target);
            try
            {
                action();
                // Resonance is recomputed only when either unit takes part in it; swaps between
                // units outside resonance skip this.
                if (player.ResonanceInfo.UnitInResonance(source.IID) || player.ResonanceInfo.UnitInResonance(target.IID))
                {
                    player.ResonanceInfo.RefreshEquipResonance(false);
                }
                source.RefreshAllEquips();
                target.RefreshAllEquips();
                source.RefreshEmblem();
                target.RefreshEmblem();
                source.RefreshThrone();
                target.RefreshThrone();
                player.AddExtraMessage(PropertyMsgCode.MessageCode_UpdateHero, source.IID);
                player.AddExtraMessage(PropertyMsgCode.MessageCode_UpdateHero, target.IID);
                return ResponseUtil.Success;
            }
            catch (Exception ex)
            {
                Log.Error(ex);
                // Restores the pre-swap state so a partly applied swap, for example equips changed
                // but thrones not, does not persist.
                backup.Restore();
                source.RefreshAllEquips();
                target.RefreshAllEquips();
                source.RefreshEmblem();
                target.RefreshEmblem();
                source.RefreshThrone();
                target.RefreshThrone();
                return ResponseUtil.CommonError(ErrorCode.Data_Error);
            }
        }

        /// <summary>
        /// Dispatches one validated swap; holy emblem slots are shifted by 2 into their real
        /// indices.
        /// </summary>
        private static void SwapSlot(Player player, UnitEns source, UnitEns target,
            int system, int sourceSlot, int targetSlot)
        {
            switch (system)
            {
                case SystemThrone:
                    SwapThrone(player, source.IID, target.IID);
                    break;
                case SystemEmblem:
                    SwapEmblem(player, source, target, sourceSlot, targetSlot);
                    break;
                case SystemHolyEmblem:
                    SwapEmblem(player, source, target, sourceSlot + 2, targetSlot + 2);
                    break;
                case SystemEquip:
                    SwapEquip(player, source, target, GlobalConstant.EquipTypes[sourceSlot]);
                    break;
            }
        }

        /// <summary>
        /// Exchanges the two units' positions in throne unit lists, so each unit takes over the
        /// other's throne seat.
        /// </summary>
        private static void SwapThrone(Player player, long sourceIid, long targetIid)
        {
            ThroneEns sourceThrone = player.Thrones.GetUnitThrone(sourceIid);
            ThroneEns targetThrone = player.Thrones.GetUnitThrone(targetIid);
            // Same throne for both: swap positions within one list. With Units [A,B,C], source A
            // and target C, the result is [C,B,A]. If both are null, neither has a throne and
            // nothing changes.
            if (sourceThrone == targetThrone)
            {
                if (sourceThrone == null) return;
                // Works on a copy and assigns it back, so Units is replaced rather than mutated in
                // place.
                List<long> units = new List<long>(sourceThrone.Units);
                int sourceIndex = units.IndexOf(sourceIid);
                int targetIndex = units.IndexOf(targetIid);
                if (sourceIndex >= 0 && targetIndex >= 0)
                {
                    units[sourceIndex] = targetIid;
                    units[targetIndex] = sourceIid;
                    sourceThrone.Units = units;
                }
                return;
            }
            // Different thrones: source throne [A,X] becomes [B,X] and target throne [B,Y] becomes
            // [A,Y]. If target has no throne, B just takes A's seat and A is left without one.
            ReplaceThroneUnit(sourceThrone, sourceIid, targetIid);
            ReplaceThroneUnit(targetThrone, targetIid, sourceIid);
        }

        private static void ReplaceThroneUnit(ThroneEns throne, long oldUnit, long newUnit)
        {
            if (throne?.Units == null) return;
            List<long> units = new List<long>(throne.Units);
            int oldIndex = units.IndexOf(oldUnit);
            // A unit missing from the list leaves the throne unchanged.
            if (oldIndex < 0) return;
            units[oldIndex] = newUnit;
            throne.Units = units;
        }

        /// <summary>
        /// Swaps the ids in the given real slots, then rewrites each emblem's owner so ownership
        /// follows the slot. An empty slot's id finds no emblem, and SetEmblemOwner ignores it.
        /// </summary>
        private static void SwapEmblem(Player player, UnitEns source, UnitEns target, int sourceSlot, int targetSlot)
        {
            long sourceId = source.GetEmblem(sourceSlot);
            long targetId = target.GetEmblem(targetSlot);
            source.SetEmblem(sourceSlot, targetId);
            target.SetEmblem(targetSlot, sourceId);
            SetEmblemOwner(player.Emblems.Get(sourceId), source.IID, target.IID);
            SetEmblemOwner(player.Emblems.Get(targetId), target.IID, source.IID);
        }

        /// <summary>
        /// Holy emblems can have several equipers, so only oldOwner's entry is replaced: [A,D] with
        /// A to B gives [B,D]. Other emblems have one Equiper, which is set outright.
        /// </summary>
        private static void SetEmblemOwner(EmblemEns emblem, long oldOwner, long newOwner)
        {
            if (emblem == null) return;
            EmblemConfig config = emblem.GetConfig();
            if (config?.EmblemType == EmblemType.HolyEmblem)
            {
                List<long> equipers = new List<long>(emblem.Equipers ?? new List<long>());
                int index = equipers.IndexOf(oldOwner);
                // If oldOwner is not listed, the list is kept as it is but still reassigned as a
                // fresh copy.
                if (index >= 0) equipers[index] = newOwner;
                emblem.Equipers = equipers;
            }
            else
            {
                emblem.Equiper = newOwner;
            }
        }

        /// <summary>
        /// Exchanges one equip type between the units and points each equip's Equiper at its new
        /// unit.
        /// </summary>
        private static void SwapEquip(Player player, UnitEns source, UnitEns target, EquipType type)
        {
            long sourceId = source.GetEquip(type);
            long targetId = target.GetEquip(type);
            source.SetEquip(type, targetId);
            target.SetEquip(type, sourceId);
            HeroEquipEns sourceEquip = player.GetHeroEquip(sourceId);
            HeroEquipEns targetEquip = player.GetHeroEquip(targetId);
            // The null checks cover empty slots or ids that the player's hero equips do not
            // contain.
            if (sourceEquip != null) sourceEquip.Equiper = target.IID;
            if (targetEquip != null) targetEquip.Equiper = source.IID;
        }
    }
}
