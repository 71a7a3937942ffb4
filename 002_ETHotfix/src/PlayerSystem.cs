/*
 * Builds a Player and runs work on its Role through PlayerComponent's per-actor dispatch. Awake
 * sets the Guid from ActorId, records a heartbeat time, builds the Role, and then runs repair,
 * team, attribute and notification setup in a fixed order before adding RoleActionComponent. Each
 * Run overload awaits the dispatched action and then queues an empty action. The DData overloads
 * give the action a fresh result object to fill and return it to the caller.
 */
using System;
using ETModel;

namespace ETHotfix
{
	[ObjectSystem]
	public class PlayerAwakeSystem : AwakeSystem<Player, DData>
	{
		public override void Awake(Player self, DData data)
		{
			self.Awake(data);
		}
	}

	public static partial class PlayerSystem
	{


		public static void Awake(this Player self, DData data)
		{
			self.Guid = RadixHelper.UID(self.ActorId);
			self.Awake();

			// The Role has to exist before Init and the team and attribute setup below, because
			// they all work through self.Role.
			self.Role = new Role(self, data);
			self.Role.Awake();

			self.Init();
			self.Role.CultivateData.InitGroups(self.Role.CacheUnits.OnGroupChange, false);

			self.Role.Team.Awake(self.GetTeam(TeamType.STARTEAM));
			self.Role.CultivateData.RefreshAllAttr();
			self.Role.CacheUnits.RefreshTeams();
			self.UpdatePushNotification();
			self.AddComponent<RoleActionComponent, Player>(self);
		}

		public static void Awake(this Player self)
		{
			self.LastHeartBeatTime = DateMgr.Game.Now;
		}

		public static void Init(this Player self)
		{
			self.Repair();
			self.Revise();
			// Initialized becomes true only after Repair and Revise have both returned.
			self.Initialized = true;
		}



		public static async ETTask Run(this Player self, Action<Role> action, string actionName)
		{
			await SingleComponent<PlayerComponent>.Instance.Dispatch(self, (Role role) =>
			{
				action(role);
			}, actionName, 10000);
			SendEmptyAction(self);
		}

		public static async ETTask Run(this Player self, Func<Role, ETTask> action, string actionName)
		{
			await SingleComponent<PlayerComponent>.Instance.Dispatch(self, async (role) =>
			{
				await action(role);
			}, actionName, 10000);
			SendEmptyAction(self);
		}

		public static async ETTask<DData> Run(this Player self, Action<Role, DData> action, string actionName)
		{
			// The action fills this object through its args parameter, and the caller receives it
			// once the dispatch completes.
			DData result = new DData();
			await SingleComponent<PlayerComponent>.Instance.Dispatch(self, result, (role, args) =>
			{
				action(self.Role, args);
			}, actionName, 10000);
			SendEmptyAction(self); return result;
		}

		public static async ETTask<DData> Run(this Player self, Func<Role, DData, ETTask> action, string actionName)
		{
			DData result = new DData();
			await SingleComponent<PlayerComponent>.Instance.Dispatch(self, result, async (role, args) =>
			{
				await action(role, args);
			}, actionName, 10000);
			SendEmptyAction(self); return result;
		}

		/// <summary>
		/// 让角色独立线程跑完之后做一次空动作,保证角色的线程安全
		/// </summary>
		static void SendEmptyAction(this Player self)
		{
			SingleComponent<PlayerComponent>.Instance.SendAction(self.ActorId, (Role r) => { }, nameof(SendEmptyAction));
		}
	}
}
