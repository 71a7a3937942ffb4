/*
 * Runs GM-driven city assaults in the camp war. GMAttackCityAsync loops over a member list. It
 * moves each free member to a landing city through GMMoveMemberToLandingAsync, then sends the
 * normal attack command, logs the outcome and adds attack and occupy deltas into a shared summary.
 * For decisive attacks, GMTryReinforceCityAsync tops up the defending faction's garrison before
 * and after each fight. GMGarrisonMembersAsync garrisons a list of members into a city.
 * GetGMFrontiers and FindGMTargetPath search the city graph from the faction's base city: the
 * first lists the owned-to-unowned borders, the second builds the least hostile route to one
 * target.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ETModel;
using Hotfix.__GENERATE__;
using MongoDB.Bson.Serialization.Attributes;

namespace ETHotfix
{
    public partial class AreaCampWarServiceProxy
    {
        /// <summary>
        /// Returns true once targetCity belongs to factionId. Each outer pass walks every member
        /// while battles are allowed and no truce is active. A pass in which no attack request
        /// succeeded returns false, so the loop cannot spin without progress. If the landing city
        /// is lost, the pass breaks. The next pass then breaks before executing anything and
        /// returns false.
        /// </summary>
        async ETTask<bool> GMAttackCityAsync(int factionId, List<AreaCampWarMember> members, AreaCampWarCity landingCity, AreaCampWarCity targetCity, CampWarGMAttackSummary summary, bool concurrent, bool decisive = false)
        {
            // Non-zero only for decisive attacks on an owned city. A decisive attack on a city of
            // faction 2 gives 2. A non-decisive attack, or a city with FactionId 0, gives 0, and
            // that turns off every reinforcement step below.
            int defenderFactionId = decisive && targetCity.FactionId > 0 ? targetCity.FactionId : 0;
            while (targetCity.FactionId != factionId && CanBattle() && CheckTruce() == null)
            {
                var executed = false;
                foreach (var member in members)
                {
                    if (IsMemberInBattle(member))
                        continue;
                    // In concurrent mode each member first yields on a 1-unit timer wait, so other
                    // assaults running at the same time can interleave.
                    if (concurrent)
                        await TimerComponent.Instance.WaitAsync(1);

                    // Rechecked per member because the preceding awaits can change ownership of
                    // either city.
                    if (landingCity.FactionId != factionId || targetCity.FactionId == factionId)
                        break;

                    // A member that cannot reach the landing city is skipped and does not count as
                    // an executed attack.
                    if (!await GMMoveMemberToLandingAsync(member, landingCity))
                        continue;

                    if (defenderFactionId > 0)
                    {
                        // If a third faction has taken the city in the meantime, the decisive
                        // fight is abandoned.
                        if (targetCity.FactionId != defenderFactionId)
                            return false;

                        // Keeps garrisoning until the city has at least two guards or CanGuardCity
                        // refuses. A round that places nobody stops the loop. With still no guard
                        // there is nothing to fight, so the attack ends with false.
                        while (targetCity.Guards.Count < 2 && CanGuardCity(targetCity))
                        {
                            if (!await GMTryReinforceCityAsync(defenderFactionId, targetCity, summary))
                                break;
                        }

                        if (targetCity.Guards.Count == 0)
                            return false;
                    }

                    // The first guard is always the one named as the enemy. An unguarded city is
                    // attacked without an enemy field.
                    var request = new DData("me", member.Guid.UID(), "city", targetCity.Id, "quick", false);
                    if (targetCity.Guards.Count > 0)
                        request.Set("enemy", targetCity.Guards[0].UID());

                    // These values are captured before the attack so the log and deltas can
                    // compare before and after. Attack and occupy counts are read back from the
                    // member object after the call, not from the response.
                    var attackDefenderFactionId = targetCity.FactionId;
                    var defenderGuid = targetCity.Guards.Count > 0 ? targetCity.Guards[0] : string.Empty;
                    var defenderMember = string.IsNullOrEmpty(defenderGuid) ? null : self.Data.Members.GetMember(defenderGuid);
                    var oldDefenderDefenseLayer = defenderMember?.DefenseLayer ?? 0;
                    var oldAttackCount = member.AttackCount;
                    var oldOccupyCount = member.OccupyCount;
                    var response = await G2AS_AREA_CAMPWAR_ATTACK(request);
                    // A failed request moves on to the next member and leaves executed unchanged.
                    // Failures that IsGMExpectedResourceLack accepts are not logged.
                    if (!ErrType.IsSuccess(response))
                    {
                        if (!IsGMExpectedResourceLack(response))
                            RecordGMAttackOperation("进攻", factionId, member, targetCity, false, $"守方阵营:{attackDefenderFactionId}|守军:{(string.IsNullOrEmpty(defenderGuid) ? "无" : defenderGuid)}|战斗结果:未执行|敌方战前破防:{(defenderMember == null ? "无" : $"{oldDefenderDefenseLayer}/{5}")}|原因:{ErrType.GetErrorDesc(response)}");
                        continue;
                    }

                    executed = true;
                    var attackCountDelta = member.AttackCount - oldAttackCount;
                    var occupyCountDelta = member.OccupyCount - oldOccupyCount;
                    var data = response.Query<CampWarAttackResultData>("stat");
                    var battleLog = response.QueryData("battleLog");
                    var battleResult = battleLog == null ? "无战斗" : (battleLog.QueryBoolean("iswin") ? "胜利" : "失败");
                    var attackDefenceSummary = "无";
                    // Builds the defense-layer text. If the defender still guards, it shows old to
                    // new, for example 3 then 4 gives "3->4/5". If the defender is gone after a
                    // win, it is reported as reset to 0. If the defender is gone after a loss, it
                    // is reported as reset to the full value.
                    if (battleLog != null && defenderMember != null)
                    {
                        var attackerWon = battleLog.QueryBoolean("iswin");
                        if (targetCity.Guards.Contains(defenderGuid))
                            attackDefenceSummary = $"{oldDefenderDefenseLayer}->{defenderMember.DefenseLayer}/{5}";
                        else if (attackerWon)
                            attackDefenceSummary = $"{oldDefenderDefenseLayer}->0/{5}(战胜遣返重置)";
                        else
                            attackDefenceSummary = $"{oldDefenderDefenseLayer}->{5}/{5}(破防遣返后重置)";
                    }
                    RecordGMAttackOperation("进攻", factionId, member, targetCity, true,
                        $"守方阵营:{attackDefenderFactionId}|守军:{(string.IsNullOrEmpty(defenderGuid) ? "无" : defenderGuid)}|" +
                        $"战斗结果:{battleResult}|敌方破防:{attackDefenceSummary}|" +
                        $"攻城令:{data?.AttackTokenCost ?? 0}|荣誉:{data?.Honor ?? 0}|" +
                        $"占领:{occupyCountDelta > 0}|战后归属:{targetCity.FactionId}");
                    PushMemberActionResult(member, response.Query<CampWarMemberSelfPatchData>("selfPatch"), data?.AttackTokenCost ?? 0, 0, attackCountDelta, data?.Honor ?? 0, occupyCountDelta);
                    // Summary totals take only the deltas, so an attack that does not capture adds
                    // 0 to OccupiedCount.
                    summary.AttackCount += attackCountDelta;
                    summary.OccupiedCount += occupyCountDelta;
                    // Ownership is checked straight after each attack so that no further members
                    // attack a city already taken.
                    if (targetCity.FactionId == factionId)
                        return true;

                    // 防守方击败成员后，督战优先补回防守方阵营的成员，而不是退回攻守双方混合驻防。
                    if (defenderFactionId > 0 && !string.IsNullOrEmpty(defenderGuid) && !targetCity.Guards.Contains(defenderGuid) &&
                        !await GMTryReinforceCityAsync(defenderFactionId, targetCity, summary))
                        return false;
                }

                // No successful attack in a full pass means further passes would repeat the same
                // failures.
                if (!executed)
                    return false;
            }

            // Reached when CanBattle or the truce check stops the loop, or when ownership changed
            // outside the loop body.
            return targetCity.FactionId == factionId;
        }
        /// <summary>
        /// Places at most one factionId member into targetCity. It returns true after the first
        /// successful garrison, or after a failure once CanGuardCity reports no more room. It
        /// returns false when the city is not owned by factionId or no candidate could be placed.
        /// Callers treat false as "stop reinforcing".
        /// </summary>
        async ETTask<bool> GMTryReinforceCityAsync(int factionId, AreaCampWarCity targetCity, CampWarGMAttackSummary summary)
        {
            if (targetCity.FactionId != factionId)
                return false;

            foreach (var member in self.Data.Members.GetFactionMembers(factionId))
            {
                // Members already guarding or currently fighting cannot be moved in.
                if (targetCity.Guards.Contains(member.Guid) || IsMemberInBattle(member))
                    continue;

                var response = await G2AS_AREA_CAMPWAR_MOVE_OR_GARRISON(new DData("me", member.Guid.UID(), "city", targetCity.Id, "type", (int)MoveOrGarrison.GARRISON));
                if (!ErrType.IsSuccess(response))
                {
                    if (!IsGMExpectedResourceLack(response))
                        RecordGMAttackOperation("驻防补位", factionId, member, targetCity, false, "原因:" + ErrType.GetErrorDesc(response));

                    // 成员点位不足只是本次补位失败，换一名成员继续检查。
                    if (CanGuardCity(targetCity))
                        continue;

                    // Returning true on a full city lets the caller's CanGuardCity check end its
                    // loop instead of aborting the assault.
                    return true;
                }

                RecordGMAttackOperation("驻防补位", factionId, member, targetCity, true, $"迁城令:{response.QueryInt("cost", 0)}|守军数:{targetCity.Guards.Count}");
                PushMemberActionResult(member, response.Query<CampWarMemberSelfPatchData>("selfPatch"), 0, response.QueryInt("cost", 0), 0, 0, 0);
                summary.GarrisonCount++;
                return true;
            }

            return false;
        }
        /// <summary>
        /// Returns true at once when the member already attacks from the landing city. Otherwise it
        /// sends a MOVE request. Even after a successful response, it succeeds only if
        /// GetAttackStartCity now reports the landing city.
        /// </summary>
        async ETTask<bool> GMMoveMemberToLandingAsync(AreaCampWarMember member, AreaCampWarCity landingCity)
        {
            var currentCity = GetAttackStartCity(member);
            if (currentCity?.Id == landingCity.Id)
                return true;

            var response = await G2AS_AREA_CAMPWAR_MOVE_OR_GARRISON(new DData("me", member.Guid.UID(), "city", landingCity.Id, "type", (int)MoveOrGarrison.MOVE));
            if (!ErrType.IsSuccess(response))
            {
                if (!IsGMExpectedResourceLack(response))
                    Log.Warning($"余烬纷争攻城GM成员前往落点失败，玩家：{member.Guid}，落点：{landingCity.Id}，结果：{response}");
                return false;
            }

            PushMemberActionResult(member, response.Query<CampWarMemberSelfPatchData>("selfPatch"), 0, response.QueryInt("cost", 0), 0, 0, 0);
            return GetAttackStartCity(member)?.Id == landingCity.Id;
        }
        /// <summary>
        /// Sends a garrison request for each listed member that is not already guarding. Failures
        /// are skipped and, unless they are expected resource lacks, logged. Each success adds one
        /// to summary.GarrisonCount. No ownership or in-battle check is made here.
        /// </summary>
        async ETTask GMGarrisonMembersAsync(List<AreaCampWarMember> members, AreaCampWarCity targetCity, CampWarGMAttackSummary summary)
        {
            foreach (var member in members)
            {
                if (targetCity.Guards.Contains(member.Guid))
                    continue;

                var response = await G2AS_AREA_CAMPWAR_MOVE_OR_GARRISON(new DData("me", member.Guid.UID(), "city", targetCity.Id, "type", (int)MoveOrGarrison.GARRISON));
                if (!ErrType.IsSuccess(response))
                {
                    if (!IsGMExpectedResourceLack(response))
                        RecordGMAttackOperation("驻防", member.FactionId, member, targetCity, false, "原因:" + ErrType.GetErrorDesc(response));
                    continue;
                }

                RecordGMAttackOperation("驻防", member.FactionId, member, targetCity, true, $"迁城令:{response.QueryInt("cost", 0)}|守军数:{targetCity.Guards.Count}");
                PushMemberActionResult(member, response.Query<CampWarMemberSelfPatchData>("selfPatch"), 0, response.QueryInt("cost", 0), 0, 0, 0);
                summary.GarrisonCount++;
            }
        }
        /// <summary>
        /// Breadth-first search from the faction's base city that expands only through cities the
        /// faction owns. Each unowned neighbour becomes a frontier, landed on from the owned city
        /// it was reached from. Example: base 1 borders owned 2 and enemy 3, and 2 borders enemy 4.
        /// That yields 3 (landing 1, distance 1) and 4 (landing 2, distance 2). Other factions'
        /// base cities are never expanded or targeted.
        /// </summary>
        List<CampWarGMFrontier> GetGMFrontiers(int factionId)
        {
            var baseCityId = CampWarCityConfig.GetBaseCityId(factionId);
            var queue = new Queue<int>();
            var distances = new Dictionary<int, int>();
            var frontiers = new Dictionary<int, CampWarGMFrontier>();

            queue.Enqueue(baseCityId);
            distances[baseCityId] = 0;
            while (queue.Count > 0)
            {
                var currentId = queue.Dequeue();
                // Neighbours are sorted so the visiting order, and with it the result, is
                // deterministic.
                var neighbors = new List<int>(CampWarCityConfig.GetNeighborIds(currentId));
                neighbors.Sort();
                foreach (var neighborId in neighbors)
                {
                    var neighbor = self.Data.Cities.GetCity(neighborId);
                    if (neighbor == null)
                        continue;
                    if (CampWarCityConfig.IsBaseCity(neighborId) && neighborId != baseCityId)
                        continue;

                    // 领土搜索只向攻守边界扩散。
                    if (neighbor.FactionId == factionId)
                    {
                        // The distances map doubles as the visited set, so each owned city is
                        // enqueued once.
                        if (!distances.ContainsKey(neighborId))
                        {
                            distances[neighborId] = distances[currentId] + 1;
                            queue.Enqueue(neighborId);
                        }
                        continue;
                    }

                    var candidate = new CampWarGMFrontier
                    {
                        LandingCityId = currentId,
                        TargetCityId = neighborId,
                        Distance = distances[currentId] + 1
                    };
                    // Keeps the candidate with the shortest distance for each target, breaking
                    // ties by the smaller landing city id.
                    if (!frontiers.TryGetValue(neighborId, out var oldCandidate)
                        || candidate.Distance < oldCandidate.Distance
                        || (candidate.Distance == oldCandidate.Distance && candidate.LandingCityId < oldCandidate.LandingCityId))
                        frontiers[neighborId] = candidate;
                }
            }

            var result = new List<CampWarGMFrontier>(frontiers.Values);
            // Ordered by distance, then target id, then landing id, so the nearest borders come
            // first.
            result.Sort((left, right) =>
            {
                var compared = left.Distance.CompareTo(right.Distance);
                if (compared != 0)
                    return compared;
                compared = left.TargetCityId.CompareTo(right.TargetCityId);
                return compared != 0 ? compared : left.LandingCityId.CompareTo(right.LandingCityId);
            });
            return result;
        }
        /// <summary>
        /// A Dijkstra-style search from the base city that minimises, in order, the number of
        /// cities not owned by factionId along the route (the target included), the step count and
        /// the city id. It returns the path from the base city to the target, both ends included,
        /// or null when the target is unreachable. Example: base to enemy 2 to target 5, against
        /// base to owned 3 to owned 4 to target 5. The longer route has risk 1 against 2 and is
        /// chosen.
        /// </summary>
        List<int> FindGMTargetPath(int factionId, int targetCityId)
        {
            var baseCityId = CampWarCityConfig.GetBaseCityId(factionId);
            var unvisited = new List<int>(CampWarCityConfig.GetCityIds());
            unvisited.Sort();
            var unvisitedSet = new HashSet<int>(unvisited);
            var hostileSteps = new Dictionary<int, int>() { [baseCityId] = 0 };
            var distances = new Dictionary<int, int>() { [baseCityId] = 0 };
            var previous = new Dictionary<int, int>();

            while (unvisitedSet.Count > 0)
            {
                // A linear scan picks the next city with the lowest risk, then distance, then id.
                // Current staying 0 means no reachable unvisited city is left.
                var current = 0;
                var currentRisk = int.MaxValue;
                var currentDistance = int.MaxValue;
                foreach (var cityId in unvisited)
                {
                    if (!unvisitedSet.Contains(cityId) || !hostileSteps.TryGetValue(cityId, out var risk))
                        continue;
                    var distance = distances[cityId];
                    if (risk < currentRisk || (risk == currentRisk && distance < currentDistance) || (risk == currentRisk && distance == currentDistance && cityId < current))
                    {
                        current = cityId;
                        currentRisk = risk;
                        currentDistance = distance;
                    }
                }

                if (current == 0)
                    break;

                unvisitedSet.Remove(current);
                // Stops as soon as the target is settled, because its risk and predecessor can no
                // longer improve.
                if (current == targetCityId)
                    break;

                var neighbors = new List<int>(CampWarCityConfig.GetNeighborIds(current));
                neighbors.Sort();
                foreach (var neighborId in neighbors)
                {
                    if (!unvisitedSet.Contains(neighborId))
                        continue;
                    if (CampWarCityConfig.IsBaseCity(neighborId) && neighborId != baseCityId)
                        continue;

                    var neighbor = self.Data.Cities.GetCity(neighborId);
                    if (neighbor == null)
                        continue;

                    // 非攻守双方的中立小城也会迫使落点后继续攻击，因此作为风险项参与比较。
                    var neighborRisk = currentRisk + (neighbor.FactionId != factionId ? 1 : 0);
                    var neighborDistance = currentDistance + 1;
                    // Skips the update unless the new route is strictly better by risk, then
                    // distance. On a full tie, the smaller predecessor id wins, which keeps paths
                    // deterministic.
                    if (hostileSteps.TryGetValue(neighborId, out var oldRisk)
                        && (neighborRisk > oldRisk || (neighborRisk == oldRisk && neighborDistance > distances[neighborId])
                            || (neighborRisk == oldRisk && neighborDistance == distances[neighborId] && current >= previous[neighborId])))
                        continue;

                    hostileSteps[neighborId] = neighborRisk;
                    distances[neighborId] = neighborDistance;
                    previous[neighborId] = current;
                }
            }

            // A target never reached has no risk entry.
            if (!hostileSteps.ContainsKey(targetCityId))
                return null;

            var reversePath = new List<int>() { targetCityId };
            // Follows predecessors back to the base city. A target equal to the base city returns
            // just that one city.
            while (reversePath[reversePath.Count - 1] != baseCityId)
            {
                if (!previous.TryGetValue(reversePath[reversePath.Count - 1], out var previousCityId))
                    return null;
                reversePath.Add(previousCityId);
            }

            reversePath.Reverse();
            return reversePath;
        }
    }
}
