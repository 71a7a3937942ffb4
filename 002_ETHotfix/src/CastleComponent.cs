/*
 * Keeps a castle unit's panel, animation keys and the units placed in its slots. Slot positions
 * come from static CastleData, which InitCastleData loads once and RefreshNode looks up by panel
 * name. OnAwake sets the panel before RefreshAnim and RefreshUnits because GetUnitPos reads both
 * CastleNode and the slot step. RefreshUnits keeps the slot-to-unit-id map in line with the team
 * data by creating, moving or removing units. On the castle's death, OnCastleDie may end the
 * battle, clears castle units, and delays the result event until the break or death animation
 * ends.
 */
using System;
using System.Collections.Generic;
using ETModel;
using UnityEngine;

namespace ETHotfix
{
	/// <summary>
	/// 堡垒组件
	/// </summary>
	[HideInHierarchy]
	public class CastleComponent : BattleComponent
	{
		/// <summary>
		/// Shared by every castle and null until InitCastleData runs; while it is null, RefreshNode
		/// logs an error and leaves CastleNode null.
		/// </summary>
		private static CastleData s_CastleData;
		private SubUnit m_Unit;
		/// <summary>
		/// Starts at -1, so the first RefreshAnim never matches it and always sets the animation
		/// keys.
		/// </summary>
		private int m_SlotStep;
		/// <summary>
		/// Maps slot number to the battle unit id this castle placed there. It is pooled: taken in
		/// OnAwake and released in OnDisposed.
		/// </summary>
		private Dictionary<int, long> m_Units;
		public static void InitCastleData()
		{
			string json = ConfigHelper.GetText("Other/CastlePanel", ".txt");
			s_CastleData = JsonHelper.FromJson<CastleData>(json);
			// Each node is initialised once after parsing, before any lookup by panel name.
			foreach (var node in s_CastleData.Nodes.Values)
			{
				node.Init();
			}
		}
		/// <summary>
		/// 当前面板
		/// </summary>
		public string Panel { get; private set; }

		/// <summary>
		/// 当前堡垒数据
		/// </summary>
		public CastleNode CastleNode { get; private set; }

		/// <summary>
		/// 当前堡垒动画
		/// </summary>
		public string AnimKey { get; private set; }
		public string AtkAnimKey { get; private set; }
		public string MoveAnimKey { get; private set; }
		public string HitAnimKey { get; private set; }

		/// <summary>
		/// 堡垒单位
		/// </summary>
		public SubUnit Unit
		{
			get { return m_Unit; }
		}

		protected override void OnAwake()
		{
			m_Unit = GetParent<BasicUnit>().Unit as SubUnit;
			m_Units = Pools.GetDict<int, long>();
			m_SlotStep = -1;
			// Order matters here: RefreshPanel sets CastleNode and RefreshAnim sets m_SlotStep,
			// and GetUnitPos reads both when RefreshUnits places units.
			RefreshPanel();
			RefreshAnim();
			RefreshUnits();
			// Castles whose BattleType is None never react to the die event.
			if (m_Unit.BattleType != BattleType.None)
			{
				this.Subscribe<long>("CastleDie", OnCastleDie);
			}
		}

		protected override void OnDisposed()
		{
			//清除单位
			ClearUnits(true);
			// Units are cleared first because ClearUnits still reads the map before it goes back
			// to the pool.
			Pools.Release(m_Units);
			m_Units = null;
		}

		/// <summary>
		/// 堡垒死亡处理
		/// </summary>
		private void OnCastleDie(long id)
		{
			// The event is broadcast, so only the castle with the matching id handles it, and
			// nothing happens once the battle is over.
			if (m_Unit == null || m_Unit.Id != id)
			{
				return;
			}

			if (BattleField.IsOver)
			{
				return;
			}

			m_Unit.IsDie = true;

			//判断胜利
			bool isWin = Unit.BattleCamp == BattleCamp.Enemy || BattleField.AlwaysWin;
			bool camp = BattleField.CheckCampOver(Unit.BattleCamp);
			if (camp)
			{
				m_Unit.BattleField.SetBattleState(isWin ? BattleState.Win : BattleState.Lose);
			}

			// With isDispose false only castle units are cleared, but the map is emptied either
			// way.
			ClearUnits(false);

			//动画名称
			var motionType = m_Unit.UnitData.IsBattleCastle || m_Unit.UnitData.IsWall ? SimpleString.GetString(AnimKey, "_Broken") : "Die";
			// The delay is the clip length plus 0.1 seconds.
			Fix64 animTime = (Fix64)(m_Unit.GetAnimTime(motionType) + 0.1f);

			//结算
			if (camp)
			{
				// The result event fires only after that animation time has passed.
				BattleField.FrameTimer.Delay(FixHelper.MicroSec(animTime), () =>
				{
					BattleField.MsgManager.Publish("BattleOverEvent", isWin, false);
				});
			}
		}

		/// <summary>
		/// 逻辑初始化
		/// </summary>
		public void Init()
		{
		}

		/// <summary>
		/// 刷新面板
		/// </summary>
		private void RefreshPanel()
		{
			// The node at index 0 for the castle model names the panel; an empty name falls back
			// to Castle_Panel.
			var panel = SingleComponent<CastleHelper>.Instance.GetCastleNode(m_Unit.UnitData.CastleModel, 0);
			if (string.IsNullOrEmpty(panel))
			{
				panel = "Castle_Panel";
			}
			Panel = panel;

			RefreshNode();
		}

		private void RefreshNode()
		{
			if (s_CastleData != null && s_CastleData.Nodes.TryGetValue(Panel, out CastleNode node))
			{
				CastleNode = node;
			}
			else
			{
				CastleNode = null;
				Log.Error("使用了未配置位置的堡垒面板: " + Panel);
			}
		}

		/// <summary>
		/// 清除所有
		/// </summary>
		private void ClearUnits(bool isDispose)
		{
			if (m_Units == null || m_Units.Count == 0)
			{
				return;
			}

			var keys = new List<int>(m_Units.Keys);
			for (int i = 0; i < keys.Count; i++)
			{
				var slot = keys[i];
				var unit = BattleField.GetUnit(m_Units[slot], false);
				if (unit != null && !unit.IsDisposed && !unit.IsDie)
				{
					// On dispose every live unit is cleared; otherwise only castle units are, and
					// other units stay on the field.
					if (isDispose || unit.UnitData.IsCastleUnit)
					{
						unit.Clear(isDispose);
					}
				}
			}
			m_Units.Clear();
		}

		/// <summary>
		/// 刷新单位
		/// </summary>
		public void RefreshUnits()
		{
			//先看看有没有移除的
			if (m_Units.Count > 0)
			{
				// First pass: a slot whose team entry now holds a different id (or none, read as
				// 0) has its battle unit removed. A slot whose unit is gone or disposed is simply
				// forgotten.
				var keys = new List<int>(m_Units.Keys);
				for (int i = 0; i < keys.Count; i++)
				{
					var slot = keys[i];
					var unitId = m_Unit.TeamData.GetUnitBySlot(slot)?.Id ?? 0;
					if (unitId != m_Units[slot])
					{
						m_Unit.BattleField.BattleUnit.RemoveBattleUnit(m_Units[slot], false);
						m_Units.Remove(slot);
					}
					else
					{
						var unit = BattleField.GetUnit(unitId, true);
						if (unit == null || unit.IsDisposed)
						{
							m_Units.Remove(slot);
						}
					}
				}
			}

			// Second pass walks the team and skips the castle itself and reinforcement slots. A
			// slot that already has a unit gets it moved to the new position, and an army also
			// repositions its children; an empty slot gets a new SubUnit.
			var all = m_Unit.TeamData.GetAllUnit();
			for (int i = 0; i < all.Count; i++)
			{
				if (all[i] == m_Unit.UnitData.UnitIID)
				{
					continue;
				}
				var data = m_Unit.TeamData.GetUnit(all[i]);
				if (data == null || data.IsDisposed)
				{
					Log.Error($"[{m_Unit.BattleType}]队伍中找不到单位IID: {all[i]}");
					// A missing team entry logs and stops the whole refresh, so later units are
					// not placed.
					return;
				}

				if (data.IsReinforcementsSlot)
				{
					continue;
				}

				int slot = m_Unit.TeamData.GetSlot(data.UnitIID);
				Fix3 pos = GetUnitPos(slot);
				if (m_Units.ContainsKey(slot))
				{
					var unit = BattleField.GetUnit(m_Units[slot], true);
					unit.Position = pos;
					unit.RefreshPos();
					if (unit.UnitData.IsArmy)
					{
						(unit as PartUnit)?.RefreshChildren();
					}
				}
				else
				{
					var unit = UnitFactory.Create<SubUnit>(m_Unit.BattleField, data, data.RefData.UnitType, pos);
					m_Units[slot] = unit.Id;
				}
			}
		}

		/// <summary>
		/// 获取单位位置
		/// </summary>
		public Fix3 GetUnitPos(int slot)
		{
			// Starts from the panel's offset for the slot, or from zero with an error log if the
			// panel or slot is missing.
			Fix3 pos = Fix3.zero;
			if (CastleNode != null && CastleNode.Nodes.TryGetValue(slot, out Vector3 spos))
			{
				pos = (Fix3)spos;
			}
			else
			{
				if (CastleNode != null)
				{
					Log.Error($"[{Panel}] 找不到槽位: {slot}  {CastleNode.Nodes.Count} {CastleNode.Nodes.ContainsKey(slot)}");
				}
				else
				{
					Log.Error($"[{Panel}] 找不到槽位: {slot}  空");
				}
			}

			// Below step 3, Army and Turret slots take their offset from flat x,y,z triples picked
			// by slot step. For example, step 2 reads entries 3 to 5, and a stored 15000 becomes
			// 1.5.
			if (m_SlotStep < 3)
			{
				var type = UnitSlotConfigCategory.Instance.GetSlotUnitType(slot);
				if (type == UnitType.Army && CastleNode.Armys != null && CastleNode.Armys.Count >= m_SlotStep * 3)
				{
					int startIndex = (m_SlotStep - 1) * 3;
					pos.x = (Fix64)(CastleNode.Armys[startIndex] / 10000f);
					pos.y = (Fix64)(CastleNode.Armys[startIndex + 1] / 10000f);
					pos.z = (Fix64)(CastleNode.Armys[startIndex + 2] / 10000f);
				}

				if (type == UnitType.Turret && CastleNode.Turrets != null && CastleNode.Turrets.Count >= m_SlotStep * 3)
				{
					int startIndex = (m_SlotStep - 1) * 3;
					pos.x = (Fix64)(CastleNode.Turrets[startIndex] / 10000f);
					pos.y = (Fix64)(CastleNode.Turrets[startIndex + 1] / 10000f);
					pos.z = (Fix64)(CastleNode.Turrets[startIndex + 2] / 10000f);
				}
			}

			// The x offset is mirrored by Forward around the castle position: castle x 10, offset
			// 2 and Forward -1 give x 8. The z value comes from the map for this battle type.
			pos.x = (Fix64)(Unit.Position.x + pos.x * Unit.Forward);
			pos.y = (Fix64)(Unit.Position.y + pos.y);
			pos.z = (Fix64)SingleComponent<MapComponent>.Instance.GetCastleUnitZ(Unit.BattleType);
			// These three slots instead sit 10 below the castle's own z.
			if (slot == 301 || slot == 302 || slot == 304)
			{//牛屎防御塔
				pos.z = Unit.Position.z - 10;
			}
			return pos;
		}

		/// <summary>
		/// 获取所有的单位
		/// </summary>
		public Dictionary<int, long> GetAllUnits()
		{
			// Returns the live map rather than a copy, so callers see later refreshes.
			return m_Units;
		}

		public void RefreshAnim()
		{
			// The slot step comes from the unit's level and id; in editor mode it is forced to 3
			// unless Shape is 100.
			var slotStep = SingleComponent<SlotHelper>.Instance.GetSlotStep(m_Unit.UnitData.Level, m_Unit.UnitId);
			if (Define.IsEditorMode)
			{
				slotStep = m_Unit.UnitData.Shape == 100 ? slotStep : 3;
			}
			// The keys are rebuilt only when the step changes.
			if (m_SlotStep == slotStep)
			{
				return;
			}
			m_SlotStep = slotStep;
			if (m_Unit.IsNormalCastle)
			{
				// Normal castles get step-based keys: step 2 gives 002, 002_Attack, 002_move and
				// 002_Hit. Other castles use fixed names and have no hit key.
				AnimKey = slotStep.ToString("D3");
				AtkAnimKey = SimpleString.GetString(AnimKey, "_Attack");
				MoveAnimKey = SimpleString.GetString(AnimKey, "_move");
				HitAnimKey = SimpleString.GetString(AnimKey, "_Hit");
			}
			else
			{
				AnimKey = "Idle";
				AtkAnimKey = "Attack";
				MoveAnimKey = "Move";
				HitAnimKey = string.Empty;
			}
		}

		/// <summary>
		/// 获取守卫中心点
		/// </summary>
		public Fix3 GetGuardCenter(int index, bool isColumn = false)
		{
			Fix3 min = Fix3.zero;
			Fix3 max = Fix3.zero;
			// Scans guard slots 101 to 106 whose floor (or column, if isColumn) equals index,
			// keeping the extremes by x for floors and by y for columns. A min that is still zero
			// means no slot has matched yet.
			for (int slot = 101; slot <= 106; slot++)
			{
				//计算守卫中心位置
				int area;
				if (isColumn)
				{
					area = SingleComponent<CastleHelper>.Instance.GetCastleColumn(Unit.UnitData.CastleModel, slot);
				}
				else
				{
					area = SingleComponent<CastleHelper>.Instance.GetCastleFloor(Unit.UnitData.CastleModel, slot);
				}

				if (area == index)
				{
					var gpos = GetUnitPos(slot);

					if (min == Fix3.zero)
					{
						min = max = gpos;
					}
					else
					{
						if (isColumn)
						{
							if (min.y > gpos.y)
							{
								min = gpos;
							}
							if (max.y < gpos.y)
							{
								max = gpos;
							}
						}
						else
						{
							if (min.x > gpos.x)
							{
								min = gpos;
							}
							if (max.x < gpos.x)
							{
								max = gpos;
							}
						}
					}
				}
			}
			// Returns the midpoint of the two extremes, so x 2 and 6 give 4; with no matching slot
			// the result is zero.
			var pos = min + max;
			pos.x /= 2;
			pos.y /= 2;
			pos.z /= 2;


			return pos;
		}

		/// <summary>
		/// 获取层最前的位置点
		/// </summary>
		public Fix3 GetGuardFloorFront(int floor)
		{
			Fix3 min = Fix3.zero;
			Fix3 max = Fix3.zero;

			// Enemy castles return the matching slot with the least x and others the greatest; the
			// result is zero if the floor has no slot.
			bool isLeft = Unit.IsEnemy;
			for (int slot = 101; slot <= 106; slot++)
			{
				//计算守卫中心位置
				var area = SingleComponent<CastleHelper>.Instance.GetCastleFloor(Unit.UnitData.CastleModel, slot);
				if (area == floor)
				{
					var gpos = GetUnitPos(slot);
					if (min == Fix3.zero)
					{
						min = max = gpos;
					}
					else
					{
						if (min.x > gpos.x)
						{
							min = gpos;
						}
						if (max.x < gpos.x)
						{
							max = gpos;
						}
					}
				}
			}

			if (isLeft)
			{
				return min;
			}
			else
			{
				return max;
			}
		}
	}
}
