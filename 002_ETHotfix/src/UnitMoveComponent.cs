/*
 * Moves a battle unit each battle frame: it walks toward a target unit or castle until in attack
 * range, or back into the field when outside it. Forced movements (knock back, fear escape, knock
 * up, pull) run as cancellable tweens. OnBattleUpdate picks the next position through
 * GoBattleField or GoTarget and passes it to the unit's RefreshBefore. While IsHitBack, m_IsEscape
 * or IsHitFly is set, normal walking is suspended. Each forced movement passes its Can* check,
 * halves its strength for bosses, cancels the previous tween of its kind and publishes control
 * messages.
 */
using System;
using ETModel;

namespace ETHotfix
{
	[HideInHierarchy]
    public class UnitMoveComponent: BattleComponent
	{
		/// <summary>
		/// Id of the unit to walk toward, looked up again every frame in GoTarget, so a dead or
		/// removed target ends the walk on the next frame.
		/// </summary>
		public long TargetId;

        /// <summary>
        /// 是否正在移动
        /// </summary>
        public bool IsMoving;


		public bool IsHitBack { get; private set; }


        public bool IsHitFly { get; private set; }

        public Fix3 FlyPos { get; private set; }
        /// <summary>
        /// Set in OnAwake to the current frame time when the unit spawns beyond x 10, otherwise
        /// zero.
        /// </summary>
        Fix64 m_StartTime;

        /// <summary>
        /// Base speed from UnitData.Speed, replaced by SetMoveTarget. Forced-movement checks treat
        /// zero as immovable.
        /// </summary>
        Fix64 m_Speed;
		

		/// <summary>
		/// 受到减速影响的当前移动速度
		/// </summary>
		/// <value>The current move speed.</value>
		public Fix64 MoveSpeed => m_Speed * m_SpeedPercent * Fix64.one;


        /// <summary>
        /// Final speed multiplier. RefreshSpeed recomputes it from the two buff sums, and
        /// SetSpeedPercent overwrites it until the next buff change.
        /// </summary>
        Fix64 m_SpeedPercent;

		/// <summary>
		/// Sum of active slow values; each value is zero or negative, since RefreshBuffSpeed routes
		/// only non-positive values here.
		/// </summary>
		Fix64 m_SlowSpeedPercent;

		/// <summary>
		/// Sum of active haste values; RefreshBuffSpeed routes only positive values here.
		/// </summary>
		Fix64 m_UpSpeedPercent;

        /// <summary>
        /// Cancel source of the running hit-back tween, or null when none runs.
        /// </summary>
        BattleCancellationTokenSource m_Cancel;

        SubUnit m_Unit;

        UnitBuffComponent unitBuffComponent;

        /// <summary>
        /// Distance of the latest hit back. While one is running, a new one is accepted only if it
        /// is strictly longer.
        /// </summary>
        Fix64 m_LastHitDist;

		BattleCancellationTokenSource m_EscapeCancel;

		bool m_IsEscape;

		/// <summary>
		/// Duration of the latest escape. While one runs, only a longer escape replaces it.
		/// </summary>
		Fix64 m_LastEscape;

        BattleCancellationTokenSource m_HitFlyCancel;

        /// <summary>
        /// Distance of the latest knock up. While one runs, only a longer one replaces it.
        /// </summary>
        Fix64 m_LastHitFly;

        BattleCancellationTokenSource m_AdsorbCancel;

        bool m_IsAdsorb;

        /// <summary>
        /// Duration of the latest pull. While one runs, only a longer pull replaces it.
        /// </summary>
        Fix64 m_LastAdsorb;
        /// <summary>
        /// Frame-skip countdown. It starts at 0.2 and drops by 0.2 per battle frame, so
        /// OnBattleUpdate does nothing on exactly one frame after Awake.
        /// </summary>
        public Fix64 StartTime;

		protected override void OnAwake()
		{
			// The cast must yield a SubUnit; every later member dereferences m_Unit without a null
			// check.
			m_Unit = GetParent<BasicUnit>().Unit as SubUnit;
			m_Unit.MoveComponent = this;
			m_StartTime = m_Unit.Position.x >10 ? BattleField.FrameTimer.FixedTime : Fix64.zero;  //刚刷出来太近就播出生动画 镜头拉不到
			StartTime = (Fix64)0.2f;
            m_Speed = m_Unit.UnitData.Speed;
            m_SlowSpeedPercent = Fix64.zero;
			m_UpSpeedPercent = Fix64.zero;
			m_LastHitDist = Fix64.zero;
			m_SpeedPercent = Fix64.one;
			unitBuffComponent = m_Unit.BuffComponent;
            // Preview battles never subscribe, so units there only move through the tween-based
            // forced movements.
            if (m_Unit.BattleType != BattleType.Preview)
            {
                m_Unit.BattleField.FrameTimer.BattleFrameUpdate += OnBattleUpdate;
            }
		}

		/// <summary>
		/// Cancels all four forced-movement tweens before clearing m_Unit, since their update
		/// lambdas read m_Unit. The unsubscribe mirrors the Preview condition of OnAwake.
		/// </summary>
		protected override void OnDisposed()
		{
			base.OnDisposed();
            StopHitBack();
            StopEscape();
            StopHitFly();
            StopAdsorb();
            if (m_Unit.BattleType != BattleType.Preview)
            {
                m_Unit.BattleField.FrameTimer.BattleFrameUpdate -= OnBattleUpdate;
            }
            IsMoving = false;
            IsHitBack = false;
            m_LastEscape = Fix64.zero;
            m_IsEscape = false;
            m_LastHitFly = Fix64.zero;
            IsHitFly = false;
			m_Unit.MoveComponent = null;
			m_Unit = null;
		}


		private void OnBattleUpdate()
		{
            if (StartTime > Fix64.zero)
            {
                StartTime -= 0.2f;
                return;
            }

            

            // Normal walking runs only after SetMoveTarget set IsMoving, and not while custom AI
            // controls the unit.
            if (!IsMoving || m_Unit.InCustomAI || m_Unit.IsDisposed) return;

			if (IsHitBack || m_IsEscape || IsHitFly) return;

			if (m_Unit.IsUnAbleMove) return;

			var speed = MoveSpeed;
			// A zero or negative speed, for example a slow of -1 or below, leaves the unit
			// standing and drops a running animation to Idle.
			if (speed <= 0)
			{
				if (m_Unit.UnitState == UnitState.Run)
                {
                    m_Unit.SetUnitState(UnitState.Idle);
                }
				return;
			}

			Fix3 pos;
			if (m_Unit.BattleField.OutBattleField(m_Unit.Position,m_Unit.FullBodyWidth))
			{
				pos = GoBattleField(speed);
			}
			else
			{
				pos = GoTarget(speed);
			}
			

			// GoTarget returns DefaultFix3 as a "no step this frame" sentinel, and does so after
			// it has already stopped the move or started an attack.
			if (pos == GlobalConstant.DefaultFix3) return;
			
			m_Unit.SetUnitState(UnitState.Run);
			// The delegate is cached so a new one is not allocated every frame. MoveDone clears
			// IsMoving.
			if (m_MoveDoneAction == null)
			{
            	m_MoveDoneAction=MoveDone;
			}
			m_Unit.RefreshBefore(pos,m_MoveDoneAction);
		}
		
		/// <summary>
		/// Steps one frame along x back toward the field: right by default, or left once x has
		/// reached LeftFieldLimit + FullBodyWidth. Example: speed 2 moves 0.2 × 2 = 0.4 units per
		/// frame, and the facing is flipped to the step direction.
		/// </summary>
		private Fix3 GoBattleField(Fix64 speed)
		{
			int flag = 1;
			Fix64 posx = m_Unit.Position.x;
			if (posx >= m_Unit.BattleField.BattleInfo.LeftFieldLimit + m_Unit.FullBodyWidth)
			{
				flag = -1;
			}
			
            posx += 0.2f * speed * flag;

            Fix3 tmppos = m_Unit.Position;
			tmppos.x = posx;
			
			m_Unit.SetFlipX(flag < 0);
            
			return tmppos;
		}

		/// <summary>
		/// Computes this frame's step toward the target. First it picks a stand point at
		/// attack-range distance, clamped between the map limits. Then it moves a share of the
		/// remaining way sized by speed and the 0.2 frame step. It returns DefaultFix3 when the
		/// target is gone, already in range, teleported to, or too close to bother.
		/// </summary>
		private Fix3 GoTarget(Fix64 speed)
		{
			var tar = BattleField.GetUnit(TargetId);
			if (tar == null || tar.IsDie)
			{
				StopMove();
				return GlobalConstant.DefaultFix3;
			}
			// Targets flagged IsCastleTarget are approached through their Castle, which must also
			// be alive.
			if (tar.UnitData.IsCastleTarget)
			{
				tar = tar.Castle;
				if (tar == null || tar.IsDie)
				{
					StopMove();
					return GlobalConstant.DefaultFix3;
				}
			}
			
			var tarIsCastle = tar.IsCastle;
            var isCloseType = m_Unit.UnitData.IsClose;
			
			var vec = tar.Position;
			var posx = vec.x;
			// finalRange is the reach used for the in-range test. atkrange is the same reach
			// without this unit's body width, used to offset castle limits. A negative atkrange is
			// only logged, and movement goes on with it.
			var atkrange = m_Unit.UnitData.AtkArea - Fix64.DECIMAL_DOT_3;
			var finalRange = atkrange;
			atkrange -= m_Unit.FullBodyWidth;

			if (atkrange < Fix64.zero)
			{
				Log.Error($"[{m_Unit.UnitId}] 设置了小于身体宽度[{m_Unit.FullBodyWidth}] 的攻击范围: {m_Unit.UnitData.AtkArea} ~~ {atkrange}  {IsDisposed}");
				if (BattleField?.BattleInfo != null)
				{
					Log.Error($"{BattleField.FrameTimer?.FrameCount??0}帧： {BattleField.BattleInfo.ExportAnalyzeLog()}");	
				}
			}

			// isLeft means the target lies at smaller x. The two GetMapLimit calls pass opposite
			// sides, so leftLimit is the bound on the far side and rightLimit the bound toward the
			// target.
			bool isLeft = posx < m_Unit.Position.x;
			var leftLimit = m_Unit.GetMapLimit(!isLeft, true, isCloseType && m_Unit.UnitData.Site == 1);
			var rightLimit = m_Unit.GetMapLimit(isLeft, true, isCloseType && m_Unit.UnitData.Site == 1);

			Fix64 newY;
			
			// A melee unit going for a castle aims at a spot shifted by its own display width and
			// gains that width's absolute value as extra reach.
			if (tarIsCastle && isCloseType)
			{
				var width = m_Unit.UnitData.DisplayCfg.CurWidth;
				posx += width;
				if (width != Fix64.zero)
				{
					finalRange += Fix64.Abs(width);
				}
			}
			else
			{
				// Otherwise the target's body width, less DefaultBody for non-castles, pulls the
				// aim point back toward this unit and widens the reach when still positive.
				var w = tar.FullBodyWidth;
				if (w > Fix64.zero)
				{
					if (!tarIsCastle)
					{
						w -= GlobalConstant.DefaultBody;
					}

					posx += w * (tar.Position.x >= m_Unit.Position.x ? -1 : 1);
					if (w>Fix64.zero) finalRange += w;
				}
			}
			

			newY = tar.Position.y;
			// Only melee units change lane toward the target, and only when the y gap exceeds
			// CloseYOffset and the target lacks the AllSite flag.
			if (!isCloseType || Fix64.Abs(newY - m_Unit.Position.y) <= GlobalConstant.CloseYOffset || tar.RefData.Other.QueryBoolean("AllSite"))
            {
                newY = m_Unit.Position.y;
            }

			if (!tar.IsCharger && m_Unit.IsCharger)
			{
				newY -= 0.12f;
			}
			// In range means the x gap fits finalRange and, for melee, the lanes are close enough
			// in y. The attack component then takes over and walking stops.
			if (Fix64.Abs(m_Unit.Position.x-tar.Position.x) <= finalRange && 
			    (!isCloseType || Fix64.Abs(newY - m_Unit.Position.y) <= GlobalConstant.CloseYOffset))
			{
				m_Unit.AtkComponent.WaitAttack = true;
				StopMove();
				return GlobalConstant.DefaultFix3;
			}

			// Example with the target on the left: own x 10, target x 4, finalRange 1.5 and a
			// lower rightLimit give a stand point of at least 5.5, capped by leftLimit.
			if (isLeft)
			{
				if (tarIsCastle && isCloseType)
				{
					rightLimit += atkrange;
				}
				else
				{
					rightLimit = Fix64.Max(tar.Position.x + finalRange,rightLimit);
				}

				posx = Fix64.Max(posx, rightLimit);
				posx = Fix64.Min(posx, leftLimit);
			}
			else
			{
				
				if (tarIsCastle && isCloseType)
				{
					rightLimit -= atkrange;
				}
				else
				{
					rightLimit = Fix64.Min(tar.Position.x - finalRange,rightLimit);
				}
				
				posx = Fix64.Min(posx, rightLimit);
				posx = Fix64.Max(posx, leftLimit);
			}
			var lastPos = Fix3.New(posx, newY, m_Unit.Position.z);
			// Teleporting races jump straight to the stand point when it is far away, but only
			// when able to attack. Otherwise they wait this frame without moving.
			if (m_Unit.UnitData.RaceTeleport)
			{
				if ((m_Unit.Position - lastPos).magnitude2 > (Fix64)1.2f)
				{
					if (!m_Unit.AtkComponent.CanAttack) return GlobalConstant.DefaultFix3;
					m_Unit.SetFlipX(isLeft);
					m_Unit.Position = lastPos;
					m_Unit.RefreshPos();
					m_Unit.AtkComponent.WaitAttack = true;
					StopMove();
					return GlobalConstant.DefaultFix3;
				}
			}
			
			var dist = Fix64.Abs(m_Unit.Position.x - lastPos.x);

			var moveType = MoveType.Line;
			
          	// Castle targets and larger gaps on non-middle sites move diagonally toward the full
          	// 3D stand point. Line moves change only x, so y stays fixed.
          	if (tarIsCastle || dist > Fix64.inverse_1_2 && m_Unit.UnitData.Site != (int) BattleSite.Mid)
            {
                moveType = MoveType.Bias;

                //斜向上走会很丑
                dist = (m_Unit.Position - lastPos).magnitude2;
            }
			// Remaining gaps up to DECIMAL_DOT_4 end the walk without a last step.
			if (dist <= Fix64.DECIMAL_DOT_4)
			{
				StopMove();
				return GlobalConstant.DefaultFix3;
			}
			var time = dist / speed;
			// Fraction of the remaining offset covered this frame. Example: dist 2 at speed 1
			// takes 2 time units, so 0.2 / 2 = 0.1 of the offset. When fewer than 0.2 remain,
			// Clamp01 yields 1 and the unit lands on the stand point.
			var deltaTime = Fix64.Clamp01(0.2f / time);
			Fix3 netPos = Fix3.zero;
			switch (moveType)
			{
				case MoveType.Line:
					netPos.x = deltaTime * (lastPos.x - m_Unit.Position.x);
					break;
				case MoveType.Bias:
				{
                    var tarPos = lastPos;
                    if (tarIsCastle && m_Unit.BattleField.BattleKind == BattleKind.Against)
                    {
                        tarPos += Fix3.up * 0.5f;
                    }

                    netPos = deltaTime * (tarPos - m_Unit.Position);
				}
					break;
			}
			netPos += m_Unit.Position;
			// Units not allowed on every site are held inside their own site's y band after the
			// step.
			if (m_Unit.UnitData.SkillSite != SkillSite.All)
			{
				var line = m_Unit.BattleField.BattleInfo.GetSiteLimit(m_Unit.UnitData.Site,m_Unit.RefData.GetIsMiddle());
				netPos.y = Fix64.Clamp(netPos.y, line.x, line.y);
			}

			m_Unit.SetFlipX(isLeft);


            return netPos;
        }

		/// <summary>
		/// Ends walking. The Run-to-Idle switch is skipped when another state, such as an attack,
		/// is already set.
		/// </summary>
		private void StopMove()
		{
			if (m_Unit.UnitState == UnitState.Run) m_Unit.SetUnitState(UnitState.Idle);
			IsMoving = false;
		}

		public void MoveDone()
		{
			IsMoving = false;
		}

        /// <summary>
        /// 设置移动目标,该方法只能由PresentComponent 调用
        /// </summary>
        public void SetMoveTarget(long targetId, Fix64 speedValue)
		{
			TargetId = targetId;
			m_Speed = speedValue;
			IsMoving = true;
		}
		


		/// <summary>
		/// Adds a buff's value on apply (isAdd true) and subtracts it on removal, keeping the haste
		/// and slow sums symmetric. A zero value falls into the slow sum and changes nothing.
		/// </summary>
		public void RefreshBuffSpeed(Fix64 value, bool isAdd)
		{
			if (value > Fix64.zero)
			{
				m_UpSpeedPercent += value * (isAdd ? Fix64.one : Fix64.minus_one);
			}
			else
			{
				m_SlowSpeedPercent += value * (isAdd ? Fix64.one : Fix64.minus_one);
			}
			RefreshSpeed();
		}


		
        private void RefreshSpeed()
        {
			m_SpeedPercent = (Fix64.one + m_UpSpeedPercent) * (Fix64.one + m_SlowSpeedPercent);
        }


        /// <summary>
        /// Overrides the buff-derived multiplier directly. The next RefreshBuffSpeed call replaces
        /// it with the value computed from the buff sums.
        /// </summary>
        public void SetSpeedPercent(Fix64 percent)
        {
            m_SpeedPercent = percent;
        }


		/// <summary>
		/// 检查能否击退
		/// </summary>
		public bool CanHitBack()
		{
			return CanHitBack(Fix64.inverse_1_2);
		}
		
        /// <summary>
        /// 检查能否击退
        /// </summary>
        public bool CanHitBack(Fix64 dist, long fromId = 0)
        {
            if (m_Unit.UnitData.ResistHitBack) return false;
            // Only hits of at least inverse_1_2 consult the control-immunity buffs; smaller pushes
            // skip that check.
            bool isHit = dist < Fix64.inverse_1_2;//小于一半就是像狄亚那样的小击退 需要打开    大于一半就算硬直 4个buff其中一个免控
            if (!isHit)
            {
                if (unitBuffComponent == null ||
                    unitBuffComponent.GetControl(null, dist > (Fix64)0.49f ? BuffType.HitBack : BuffType.PushBack, fromId)) return false;
            }
            // A running hit back is replaced only by a strictly longer one. A unit with zero base
            // speed can never be knocked back.
            if (IsHitBack && dist <= m_LastHitDist) return false;
            if (m_Speed == Fix64.zero) return false;
            return true;
        }
		
		/// <summary>
		/// Clamps a position's y into the unit's site band. Middle-site units allowed on all sites
		/// use the Right site's band and get only a lower bound, so they may rise above it.
		/// </summary>
		public Fix3 CheckYLimit(Fix3 pos)
		{
			var resetWorld = m_Unit.UnitData.Site == (int) BattleSite.Mid && m_Unit.UnitData.SkillSite == SkillSite.All;
			
			var line = m_Unit.BattleField.BattleInfo.GetSiteLimit(resetWorld ? (int)BattleSite.Right : m_Unit.UnitData.Site,m_Unit.RefData.GetIsMiddle());

            if (resetWorld)
            {
                pos.y = Fix64.Max(pos.y, line.x);
            }
            else
            {
                pos.y = Fix64.Clamp(pos.y, line.x, line.y);
            }

			return pos;
		}

        public bool PlayHitBack(long fromId = 0)
        {
            return PlayHitBack(Fix64.inverse_1_2, 0, fromId);
        }

        private System.Action m_MoveDoneAction;

        /// <summary>
        /// 播放击退
        /// </summary>
        public bool PlayHitBack(Fix64 dist, int dircetion = 0, long fromId = 0)
        {
            // Bosses take half the distance, and the halved value is what CanHitBack compares and
            // m_LastHitDist stores.
            if (m_Unit.IsBoss)
            {
				dist /= 2;
            }
            if (!CanHitBack(dist, fromId)) return false;

			BattleField.MsgManager.Publish("UnitAllControled", fromId,m_Unit.Id, dist > (Fix64)0.49f ? BuffType.HitBack : BuffType.PushBack);
			BattleField.MsgManager.Publish("UnitLimitControled", m_Unit.Id);
			
            // IsHitBack is raised before the previous tween is cancelled, so the cancelled tween's
            // unreached final update never has to clear it.
            IsHitBack = true;
            
            m_LastHitDist = dist;

            StopHitBack();

			m_Cancel = Create<BattleCancellationTokenSource>(BattleField);
			
			// Direction 0 means opposite the unit's Forward. Any other value is used as an x
			// sign/multiplier.
			var direct = dircetion == 0 ? -m_Unit.Forward : dircetion;
			
			var pos = m_Unit.Position;
			Fix3 moveDirect = Fix3.right * direct;
			var end = pos + moveDirect * dist;
			end.x = (Fix64)Fix64.Clamp(end.x, m_Unit.LeftLimit, m_Unit.RightLimit).flt_value;

			end = CheckYLimit(end);
			// dist is recomputed from the clamped end point so the tween covers only the room
			// actually left. Duration is half of it, kept within 0.3 to 0.8; for example, dist 1
			// gives 0.5 and dist 0.4 gives 0.3.
			dist = Fix3.Distance2(end, pos);
			var time = Fix64.Clamp(0.5f * dist, (Fix64)0.3f, (Fix64)0.8f);
			
			Fix64 lastTime = Fix64.zero;
			
            var tween = m_Unit.BattleField.TweenComponent.Create();
            tween.TweenType(ETModel.AnimationType.Scale).From(0f).To(dist.flt_value).Duration(time.flt_value).CancelToken(m_Cancel.Token).UpdateAction(
	            (percent, value) =>
	            {
		            // The final update only clears IsHitBack and does not apply a last step.
		            if (percent >= (Fix64) 1)
		            {
						IsHitBack = false;
			            return;
		            }
		            
		            // The tween value runs from 0 to dist. Each update moves by the change since
		            // the last value, so the total path equals the value, and each step is clamped
		            // to the map and site band.
		            Fix3 tmpPos = m_Unit.Position + moveDirect * (value - lastTime);
		            lastTime = value;
		            tmpPos.x = (Fix64)Fix64.Clamp(tmpPos.x, m_Unit.LeftLimit, m_Unit.RightLimit).flt_value;
				            
		            tmpPos = CheckYLimit(tmpPos);
				            
		            m_Unit.RefreshBefore(tmpPos);
	            }).Start();
            return true;
        }
        
        public bool PlayHitBack(Fix64 dist, Fix3 hitPos, long fromId = 0)
        {
            if (dist <= 0)
            {
                return false;
            }
			
			// The small-push test uses the distance before boss halving, so whether control
			// messages are published depends on the incoming strength.
			var isHit = dist < Fix64.inverse_1_2;
			
			if (m_Unit.IsBoss)
            {
                dist /= 2;
            }
			
            if (!CanHitBack(dist, fromId)) return false;
			
			if (!isHit)
			{
				BattleField.MsgManager.Publish("UnitAllControled", fromId,m_Unit.Id, BuffType.HitBack );
				BattleField.MsgManager.Publish("UnitLimitControled",  m_Unit.Id);
			}
            
            IsHitBack = true;

            m_LastHitDist = dist;

            StopHitBack();

            m_Cancel = Create<BattleCancellationTokenSource>(BattleField);
            
            var pos = m_Unit.Position;
            hitPos.z = pos.z;
            // Pushes away from hitPos in the x-y plane. When the unit stands exactly on hitPos, it
            // falls back to Fix3.left times Forward.
            Fix3 moveDirect = (pos - hitPos).normalized;

            if (moveDirect == Fix3.zero)
            {
                moveDirect = Fix3.left * m_Unit.Forward;
            }

            var end = pos + moveDirect * dist;
            end.x = Fix64.Clamp(end.x, m_Unit.LeftLimit, m_Unit.RightLimit);

            end = CheckYLimit(end);
            dist = Fix3.Distance2(end, pos);
            var time = Fix64.Clamp(0.5f * dist, (Fix64)0.3f, (Fix64)0.8f);

            Fix64 lastTime = Fix64.zero;
			
            var tween = m_Unit.BattleField.TweenComponent.Create();
            tween.TweenType(ETModel.AnimationType.Scale).From(0f).To(dist.flt_value).Duration(time.flt_value).CancelToken(m_Cancel.Token).UpdateAction(
	            (percent, value) =>
	            {
		            if (percent >= (Fix64) 1)
		            {
			            IsHitBack = false;
			            return;
		            }
		            
		            Fix3 tmpPos = m_Unit.Position + moveDirect * (value - lastTime);
		            lastTime = value;
		            tmpPos.x = (Fix64)Fix64.Clamp(tmpPos.x, m_Unit.LeftLimit, m_Unit.RightLimit).flt_value;
				            
		            tmpPos = CheckYLimit(tmpPos);
				            
		            m_Unit.RefreshBefore(tmpPos);
	            }).Start();
			return true;
        }

        private void StopHitBack()
        {
            if (m_Cancel != null)
            {
                m_Cancel.Cancel();
				m_Cancel = null;
            }
        }

		public bool CanEscape(Fix64 time, long fromId = 0)
		{
			// Units immune to Dread cannot be made to flee; a running escape is replaced only by a
			// longer one.
			if (unitBuffComponent == null || unitBuffComponent.GetControl(null, BuffType.Dread, fromId))
				return false;
			if (m_IsEscape && time <= m_LastEscape) return false;
			if (m_Speed == Fix64.zero) return false;
			return true;
		}

        /// <summary>
        /// time is a duration. Bosses flee half as long. The unit faces the flight direction.
        /// </summary>
        public bool PlayEscape(Fix64 time, int dircetion = 0, long fromId=0)
        {
            if (time <= 0)
            {
                return false;
            }

            if (m_Unit.IsBoss)
            {
                time /= 2;
            }

            if (!CanEscape(time, fromId)) return false;
			m_IsEscape = true;
			m_LastEscape = time;
			StopEscape();
            m_EscapeCancel = Create<BattleCancellationTokenSource>(BattleField);
			var direct = dircetion == 0 ? -m_Unit.Forward : dircetion;

            Fix3 moveDirect = Fix3.right * direct;
			m_Unit.SetFlipX(moveDirect.x < 0);
			Fix64 lastTime = Fix64.zero;
			
			var tween = m_Unit.BattleField.TweenComponent.Create();
            tween.TweenType(ETModel.AnimationType.Position).From(0f).To(time.flt_value).Duration(time.flt_value).CancelToken(m_EscapeCancel.Token).UpdateAction(
	            (percent, value) =>
	            {
		            if (percent >= (Fix64) 1)
		            {
			            m_IsEscape = false;
			            return;
		            }
		            
		            // The tween value tracks elapsed time, so each step is the time delta times
		            // the base speed, unaffected by buff percent. Example: time 1 at m_Speed 2
		            // covers up to 2 units.
		            Fix3 tmpPos = m_Unit.Position + moveDirect * ((value - lastTime) * m_Speed);
		            lastTime = value;
		            tmpPos.x = Fix64.Clamp(tmpPos.x, m_Unit.LeftLimit, m_Unit.RightLimit);
				            
		            tmpPos = CheckYLimit(tmpPos);
				            
		            m_Unit.RefreshBefore(tmpPos);
	            }).Start();
            return true;
        }

        public bool PlayEscape(Fix64 time, Fix3 hitPos, long fromId = 0)
        {
            if (time <= 0)
            {
                return false;
            }
            if (m_Unit.IsBoss)
            {
                time /= 2;
            }
            if (!CanEscape(time, fromId)) return false;
            m_IsEscape = true;
            m_LastEscape = time;
            StopEscape();
            m_EscapeCancel = Create<BattleCancellationTokenSource>(BattleField);

			var pos = m_Unit.Position;
            hitPos.z = pos.z;
			// Flees directly away from hitPos, with z flattened to the unit's own. Standing on
			// hitPos falls back to Fix3.left times Forward.
			Fix3 moveDirect = (pos - hitPos).normalized;

			if (moveDirect == Fix3.zero)
			{
				moveDirect = Fix3.left * m_Unit.Forward;
			}

			m_Unit.SetFlipX(moveDirect.x < 0);
            Fix64 lastTime = Fix64.zero;

			var tween = m_Unit.BattleField.TweenComponent.Create();
            tween.TweenType(ETModel.AnimationType.Position).From(0f).To(time.flt_value).Duration(time.flt_value).CancelToken(m_EscapeCancel.Token).UpdateAction(
	            (percent, value) =>
	            {
		            if (percent >= (Fix64) 1)
		            {
			            m_IsEscape = false;
			            return;
		            }
		            
		            Fix3 tmpPos = m_Unit.Position + moveDirect * ((value - lastTime) * m_Speed);
		            lastTime = value;
		            tmpPos.x = Fix64.Clamp(tmpPos.x, m_Unit.LeftLimit, m_Unit.RightLimit);
				            
		            tmpPos = CheckYLimit(tmpPos);
				            
		            m_Unit.RefreshBefore(tmpPos);
	            }).Start();
			return true;
        }
        private void StopEscape()
        {
            if (m_EscapeCancel != null)
            {
                m_EscapeCancel.Cancel();
				m_EscapeCancel = null;
            }
        }

        public bool CanHitFly(Fix64 dist, long fromId = 0)
        {
			
			if (unitBuffComponent == null
				|| unitBuffComponent.GetControl(null, BuffType.HitFly, fromId)) return false;
            // A running knock up is replaced only by a longer one. HitFly immunity and zero base
            // speed block it outright.
            if (IsHitFly && dist <= m_LastHitFly) return false;
            if (m_Speed == Fix64.zero) return false;
            return true;
        }

        public bool PlayHitFly(Fix64 dist, Fix64 high, int dircetion = 0, long fromId = 0)
        {
            if (m_Unit.IsBoss)
            {
                dist /= 2;
            }

            // Knock ups also publish UnitStrongControled besides the two messages a hit back
            // sends.
            if (!CanHitFly(dist, fromId)) return false;

			BattleField.MsgManager.Publish("UnitAllControled", fromId,m_Unit.Id, BuffType.HitFly);
			BattleField.MsgManager.Publish("UnitLimitControled",  m_Unit.Id);
			BattleField.MsgManager.Publish("UnitStrongControled",  m_Unit.Id);
			
			
            IsHitFly = true;

            m_LastHitFly = dist;

            StopHitFly();

            m_HitFlyCancel = Create<BattleCancellationTokenSource>(BattleField);

            var direct = dircetion == 0 ? -m_Unit.Forward : dircetion;
            var pos = m_Unit.Position;
            Fix3 moveDirect = Fix3.right * direct;
            var end = pos + moveDirect * dist;
            end.x = (Fix64)Fix64.Clamp(end.x, m_Unit.LeftLimit, m_Unit.RightLimit).flt_value;

            end = CheckYLimit(end);
            dist = Fix3.Distance2(end, pos);
            // Duration equals the clamped travel distance bounded to 0.3 to 0.8, twice as long as
            // a hit back of the same distance up to the cap.
            var time = Fix64.Clamp(dist, (Fix64)0.3f, (Fix64)0.8f);

            Fix64 lastTime = Fix64.zero;

            Fix64 lastY = Fix64.zero;
			
			var tween = m_Unit.BattleField.TweenComponent.Create();
            tween.TweenType(ETModel.AnimationType.ScaleY).From(0f).To(dist.flt_value).Duration(time.flt_value).CancelToken(m_HitFlyCancel.Token)
	            .UpdateAction((percent, value) =>
	            {
		            
		            Fix3 tmpPos = m_Unit.Position + moveDirect * (value - lastTime);
		            lastTime = value;
		            tmpPos.x = (Fix64)Fix64.Clamp(tmpPos.x, m_Unit.LeftLimit, m_Unit.RightLimit).flt_value;
		            // The previous frame's lift is removed before clamping, so the ground track
		            // stays inside the site band. FlyPos records that ground position, and the new
		            // Sin/InQuart lift is added on top.
		            tmpPos.y -= lastY;
		            tmpPos = CheckYLimit(tmpPos);
		            FlyPos = tmpPos;
		            lastY = ETModel.TweenUtil.Sin(0, high.flt_value, ETModel.TweenUtil.InQuart(0,1,percent));
		            tmpPos.y += lastY;
		            m_Unit.RefreshBefore(tmpPos);
		            // Unlike the other tweens, the final update still applies its step before
		            // IsHitFly is cleared.
		            if (percent >= (Fix64)1)
		            {
			            IsHitFly = false;
		            }
	            })
	            .Start();
			
            return true;
        }

        /// <summary>
        /// Same arc as the direction-based overload, but pushed away from hitPos in the x-y plane;
        /// non-positive distances are rejected before any check.
        /// </summary>
        public bool PlayHitFly(Fix64 dist, Fix64 high, Fix3 hitPos, long fromId = 0)
        {
            if (dist <= 0)
            {
                return false;
            }
            if (m_Unit.IsBoss)
            {
                dist /= 2;
            }
            if (!CanHitFly(dist, fromId)) return false;
			
			BattleField.MsgManager.Publish("UnitAllControled", fromId,m_Unit.Id, BuffType.HitFly);
			BattleField.MsgManager.Publish("UnitLimitControled", m_Unit.Id);
			BattleField.MsgManager.Publish("UnitStrongControled", m_Unit.Id);
			
            IsHitFly = true;

            m_LastHitFly = dist;

            StopHitFly();

            m_HitFlyCancel = Create<BattleCancellationTokenSource>(BattleField);

            var pos = m_Unit.Position;
            hitPos.z = pos.z;
            Fix3 moveDirect = (pos - hitPos).normalized;

            if (moveDirect == Fix3.zero)
            {
                moveDirect = Fix3.left * m_Unit.Forward;
            }
            var end = pos + moveDirect * dist;
            end.x = Fix64.Clamp(end.x, m_Unit.LeftLimit, m_Unit.RightLimit);

            end = CheckYLimit(end);
            dist = Fix3.Distance2(end, pos);
            var time = Fix64.Clamp(dist, (Fix64)0.3f, (Fix64)0.8f);

            Fix64 lastTime = Fix64.zero;

            Fix64 lastY = Fix64.zero;
            m_Unit.BattleField.TweenComponent.Create().TweenType(ETModel.AnimationType.ScaleY).From(0f).To(dist.flt_value)
	            .Duration(time.flt_value).CancelToken(m_HitFlyCancel.Token).UpdateAction((percent, value) =>
	            {
		            Fix3 tmpPos = m_Unit.Position + moveDirect * (value - lastTime);
		            lastTime = value;
		            tmpPos.x = (Fix64)Fix64.Clamp(tmpPos.x, m_Unit.LeftLimit, m_Unit.RightLimit).flt_value;
		            tmpPos.y -= lastY;
		            tmpPos = CheckYLimit(tmpPos);
		            FlyPos = tmpPos;
		            lastY = ETModel.TweenUtil.Sin(0, high.flt_value, ETModel.TweenUtil.InQuart(0,1,percent));
		            tmpPos.y += lastY;
		            m_Unit.RefreshBefore(tmpPos);

		            if (percent >= (Fix64) 1)
		            {
			            IsHitFly = false;
		            }
	            })
	            .Start();
			return true;
        }

        /// <summary>
        /// FlyPos returns to the DefaultFix3 sentinel only when a running knock up is actually
        /// cancelled here.
        /// </summary>
        private void StopHitFly()
        {
			if (m_HitFlyCancel != null)
			{
				m_HitFlyCancel.Cancel();
				m_HitFlyCancel = null;
				FlyPos = GlobalConstant.DefaultFix3;
			}
        }

        public bool CanAdsorb(Fix64 time, long fromId = 0)
        {
            // Adsorb immunity blocks pulls. A running pull is replaced only by a longer one, and
            // zero base speed blocks it even though the pull itself uses the passed speed.
            if (unitBuffComponent == null || unitBuffComponent.GetControl(null, BuffType.Adsorb, fromId)) return false;
            if (m_IsAdsorb && time <= m_LastAdsorb) return false;
            if (m_Speed == Fix64.zero) return false;
            return true;
        }

        /// <summary>
        /// Converts a pull distance into a duration. Example: dist 3 at speed 6 becomes a 0.5 pull.
        /// </summary>
        public bool PlayAdsorbByDist(Fix64 dist, Fix64 speed, Fix3 hitPos, long fromId)
        {
            if (dist <= 0)
            {
                return false;
            }

            Fix64 time = dist / speed;
            return PlayAdsorb(time, speed, hitPos, fromId);
        }

        /// <summary>
        /// Pulls the unit toward hitPos at the given speed for time, halved for bosses. m_IsAdsorb
        /// does not pause normal walking in OnBattleUpdate.
        /// </summary>
        public bool PlayAdsorb(Fix64 time, Fix64 speed, Fix3 hitPos, long fromId)
        {
            if (time <= 0)
            {
                return false;
            }
            if (m_Unit.IsBoss)
            {
                time /= 2;
            }

            if (!CanAdsorb(time, fromId)) return false;
			
            BattleField.MsgManager.Publish("UnitAllControled",  fromId,m_Unit.Id, BuffType.Adsorb);
			BattleField.MsgManager.Publish("UnitLimitControled",  m_Unit.Id);
			
            m_IsAdsorb = true;

            m_LastAdsorb = time;

            StopAdsorb();

            m_AdsorbCancel = Create<BattleCancellationTokenSource>(BattleField);

            var pos = m_Unit.Position;
            hitPos.z = pos.z;
            // Direction points from the unit to hitPos, the opposite of the push methods. Standing
            // on hitPos falls back to Fix3.left times negative Forward.
            Fix3 moveDirect = (hitPos - pos).normalized;

            if (moveDirect == Fix3.zero)
            {
                moveDirect = Fix3.left * -m_Unit.Forward;
            }

            Fix64 lastTime = Fix64.zero;
            var tween = m_Unit.BattleField.TweenComponent.Create();
            tween.TweenType(ETModel.AnimationType.Y).From(0f).To(time.flt_value).Duration(time.flt_value).CancelToken(m_AdsorbCancel.Token)
	            .UpdateAction((percent, value) =>
	            {
		            if (percent >= (Fix64) 1)
		            {
			            m_IsAdsorb = false;
			            return;
		            }

		            // Each step is the elapsed-time delta times the passed speed, clamped to the
		            // map limits and site band.
		            Fix3 tmpPos = m_Unit.Position + moveDirect * ((value - lastTime) * speed);
		            lastTime = value;
		            tmpPos.x = Fix64.Clamp(tmpPos.x, m_Unit.LeftLimit, m_Unit.RightLimit);

		            tmpPos = CheckYLimit(tmpPos);

		            m_Unit.RefreshBefore(tmpPos);
	            })
				.Start();
            return true;
        }

        private void StopAdsorb()
        {
			if (m_AdsorbCancel != null)
			{
				m_AdsorbCancel.Cancel();
				m_AdsorbCancel = null;
			}
        }

		public void LockZ(Fix64 value)
		{
		}
	}
}
