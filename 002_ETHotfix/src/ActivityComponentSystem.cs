/*
 * Extension methods on ActivityComponent that build the activity handlers from configuration, turn
 * payment receipts into activity state changes and rewards, and answer client commands for buying,
 * claiming, signing and exchanging. Load registers constructors and then rebuilds self.Handlers
 * from the enabled ActivitiesConfig rows, while RefreshState keeps self.Opening in step with each
 * handler, and OnEnterWorld relies on that map. Each CMD_ method runs a Check method first, which
 * returns null to proceed and otherwise an error string (string.Empty for some invalid requests),
 * then calls a handler Do method, and any non-null string becomes a CommonError reply. Charge
 * sends a receipt either to the rebuy path or to GiveBonus, and Consume applies the steps that
 * GiveBonus skips for mail-shipped receipts, such as clearing IsBuyVip and setting IsVip.
 */
using System;
using System.Collections.Generic;
using ETModel;
using MongoDB.Bson;

namespace ETHotfix
{
	public static partial class ActivityComponentSystem
	{
		/// <summary>
		/// CheckDailySign refuses a repeat sign of the current number once DailyTimes reaches this
		/// value; the field is public, static and not readonly, so other code can change it at
		/// runtime.
		/// </summary>
		public static int DAILY_SIGN_MAX_TIMES = 2;

		/// <summary>
		/// Nothing is awaited, so the returned task is already complete when Load(reload: false)
		/// returns.
		/// </summary>
		public static async ETTask Init(this ActivityComponent self)
		{
			self.Load();
		}

		/// <summary>
		/// Only a backward time shift resets handlers, and then every loaded handler is reset; a
		/// forward shift leaves them as they are.
		/// </summary>
		public static void OnShiftTime(this ActivityComponent self, bool backward)
		{
			if (backward)
			{
				foreach (var handler in self.Handlers)
				{
					handler.Value.Reset();
				}
			}
		}

		public static void LoadHandlers(this ActivityComponent self, bool reload)
		{
			// Unload runs before the rebuild because LoadActivities fills self.Handlers with
			// Dictionary.Add, which throws on an id that is still present.
			self.Unload();
			self.LoadActivities(reload);
		}

		/// <summary>
		/// Returns null for an unknown id; some callers below use ?. or test for null, and others
		/// call the result directly.
		/// </summary>
		public static IActivityHandler GetHandler(this ActivityComponent self, int id)
		{
			if (self.Handlers.TryGetValue(id, out var result))
			{
				return result;
			}

			return null;
		}

		/// <summary>
		/// Null comes back both when the id is missing and when the stored handler is not a T, so a
		/// null result does not say which case happened.
		/// </summary>
		public static T GetHandler<T>(this ActivityComponent self, int id)
			where T : AActivityHandler
		{
			if (self.Handlers.TryGetValue(id, out var result))
			{
				return result as T;
			}

			return null;
		}

		private static void LoadActivities(this ActivityComponent self, bool reload)
		{
			// Maps the short Type.Name of each AActivityHandler subclass to its type; Add throws
			// if two subclasses share a short name, even in different namespaces.
			var handlers = new Dictionary<string, Type>();
			foreach (var type in Game.EventSystem.GetSubclass(typeof(AActivityHandler)))
			{
				handlers.Add(type.Name, type);
			}

			// Rows marked Disable get no handler, so GetHandler returns null for their ids.
			foreach (ActivitiesConfig cfgs in ActivitiesConfigCategory.Instance.Values)
			{
				if (cfgs.Disable)
				{
					continue;
				}

				// A null Handler falls back to Activity_Common, but an empty or unknown name is
				// not caught here, and the indexer then throws KeyNotFoundException, ending the
				// loop for the rows after it.
				var name = cfgs.Handler ?? nameof(Activity_Common);
				// Activator.CreateInstance needs a public parameterless constructor; an instance
				// that is not an AActivityHandler is skipped without being registered.
				if (!(Activator.CreateInstance(handlers[name]) is AActivityHandler handler))
				{
					continue;
				}

				// The handler is registered before Initialize runs, so it can already be found
				// through GetHandler during its own initialisation.
				self.Handlers.Add(cfgs.Id, handler);
				handler.Initialize(cfgs, reload);
			}
		}

		/// <summary>
		/// The indexer assignment makes repeated calls for an open handler harmless, and Remove on
		/// an id that is not in Opening does nothing.
		/// </summary>
		public static void RefreshState(this ActivityComponent self, AActivityHandler handler)
		{
			if (handler.IsOpening())
			{
				self.Opening[handler.ID] = handler;
			}
			else
			{
				self.Opening.Remove(handler.ID);
			}
		}

		public static void Charge(this ActivityComponent self, Role role, int activityId, ChargeConfig product, ref PayReceipt receipt, string logFrom)
		{
			// Only a null result counts as a fresh purchase; any error code, including
			// string.Empty for an activity that is not IShopPurchasable, sends the receipt down
			// the rebuy path. giftType and product are not passed, so CheckCharge skips its
			// product matching here.
			var checkRebuy = self.CheckCharge(role, activityId, receipt.GiftId);
			if (checkRebuy != null)
			{
				self.ProcessReby(role, activityId, product, in receipt, logFrom);
				return;
			}

			self.GiveBonus(role, activityId, product, ref receipt, logFrom);
		}

		private static void ProcessReby(this ActivityComponent self, Role role, int activityId, ChargeConfig product, in PayReceipt receipt,
			string logFrom)
		{
			// If the role still holds the activity, or its config can upgrade, the whole receipt
			// goes to ChargeComponentSystem.ProcessRebuy under the activity's config name and
			// nothing is logged here.
			var pioneer = role.GetActivity(activityId);
			var activitiesConfig = ActivitiesConfigCategory.Instance.Get(activityId);
			var activityCategoryName = activitiesConfig?.Name;
			if (pioneer != null || ActivitiesConfigCategory.Instance.CanUpgrade(activityId))
			{
				ChargeComponentSystem.ProcessRebuy(SingleComponent<ChargeComponent>.Instance, role, product, in receipt,
					activityCategoryName, logFrom);
				return;
			}

			// Otherwise the gift row is looked up in the activity's config category by the
			// receipt's GiftId; a missing row also falls back to ProcessRebuy.
			var cfg = activitiesConfig?.GetCategory()?.GetConfig(receipt.GiftId);
			if(cfg == null)
			{
				ChargeComponentSystem.ProcessRebuy(SingleComponent<ChargeComponent>.Instance, role, product, in receipt,
					activityCategoryName, logFrom);
				return;
			}
			// Mail shipping hands the row's rewards and name to ChargeComponentSystem.SendBonus
			// and returns before LogCharge; direct delivery mails them to the role and then logs
			// the charge.
			if(receipt.ShipViaMail && cfg != null)
			{
				activityCategoryName = cfg.Name;
				ChargeComponentSystem.SendBonus(SingleComponent<ChargeComponent>.Instance, role, product, in receipt, cfg.GetBonusInfos(),
					activityCategoryName, logFrom);
				return;
			}
			else if(cfg != null)
			{
				role.SendBonus(cfg.GetBonusInfos(),
					ActivitiesConfig.GetMailTitle(cfg.Name), ActivitiesConfig.GetMailOverflow(cfg.Name), null, logFrom);
			}
			self.LogCharge(role, activityId, receipt.GiftId);
		}

		private static void GiveBonus(this ActivityComponent self, Role role, int activityId, ChargeConfig product, ref PayReceipt receipt,
			string logFrom)
		{
			// A GiftId of 0 on an upgradable activity means the whole-activity upgrade; any other
			// value selects one config number inside the activity.
			var taskId = receipt.GiftId;
			var activity = role.GetActivity(activityId);
			if (taskId == 0 && activity.CanUpgrade())
			{
				// Mail shipping only marks the upgrade as bought (IsBuyVip) and leaves IsVip for
				// Consume, which sets IsVip and clears IsBuyVip; direct delivery sets IsVip at
				// once.
				if (receipt.ShipViaMail)
				{
					activity.IsBuyVip = true;
				}
				else
				{
					activity.IsVip = true;
				}
				string activityCategoryName = null;
				List<BonusInfo> extraBonusInfos = null;
				// Each branch returns the config name plus any extra rewards; the default branch
				// gives only the name, so extraBonusInfos stays null and nothing extra is mailed
				// on direct delivery.
				switch (activity)
				{
					case ActivityPromotio _:
					{
						var result = BonusPromotio(role, activity, product, receipt);
						activityCategoryName = result.Item1;
						extraBonusInfos = result.Item2;
						break;
					}
					case ActivityDailyCharge activityDailyCharge:
					{
						var result = BonusDailyCharge(role, activityDailyCharge, receipt);
						activityCategoryName = result.Item1;
						extraBonusInfos = result.Item2;
						break;
					}
					case ActivityFirstCharge activityFirstCharge:
					{
						var result = BonusFirstCharge(role, activityFirstCharge, receipt);
						activityCategoryName = result.Item1;
						extraBonusInfos = result.Item2;
						break;
					}
					case ActivityFirstChargeJp activityFirstChargeJp:
					{
						var result = BonusFirstChargeJp(role, activityFirstChargeJp, receipt);
						activityCategoryName = result.Item1;
						extraBonusInfos = result.Item2;
						break;
					}
					default:
						activityCategoryName = activity.GetConfig().Name;
						break;
				}

				// With mail shipping SendBonus is called even when the extra list is null or
				// empty, while direct delivery mails only a non-empty list; with no name and no
				// rewards nothing is sent.
				if (activityCategoryName != null || extraBonusInfos is { Count: > 0 })
				{
					if(receipt.ShipViaMail)
					{
						ChargeComponentSystem.SendBonus(SingleComponent<ChargeComponent>.Instance, role, product, in receipt,
							extraBonusInfos, activityCategoryName, logFrom);
					}
					else if (extraBonusInfos is { Count: > 0 })
					{
						role.SendBonus(extraBonusInfos,
							ActivitiesConfig.GetMailTitle(activityCategoryName), ActivitiesConfig.GetMailOverflow(activityCategoryName), null, logFrom);
					}
				}
			}
			else
			{
				// Per-config purchase: the config's rewards are read first and may be replaced by
				// the ActivityFund branch before they are sent.
				var config = activity.GetConfig(taskId);
				var bonusInfos = config.GetBonusInfos();
				switch (activity)
				{
					case ActivityCard activityCard:
						BonusActivityCard(role, activityCard, receipt);
						break;
					case ActivityDailyCharge _:
						BonusDailyCharge(role, activity, in receipt, taskId);
						break;
					case ActivityFund _:
						bonusInfos = BonusActivityFund(role, activity, config, receipt);
						break;
					default:
					{
						// Sale-once items are marked as taken through a flag, while other items
						// count purchases through AddProgress; Refund reverses each with
						// SetBonused(false) or SubProgress.
						if (activity is IShopSaleOnce)
						{
							activity.SetBonused(taskId, true);
						}
						else
						{
							activity.AddProgress(taskId);
						}

						break;
					}
				}

				// Free configs on the Day and Week activities add a bonus taken from a profit
				// attribute; for any other activity id the attribute name stays empty.
				if (config.IsFree())
				{
					string collectionBonusAttr = string.Empty;
					switch (activity.ID)
					{
						case (int)ActivityType.Day:
							collectionBonusAttr = nameof(PlayerCommon.FreeDayDiamondInc);
							break;
						case (int)ActivityType.Week:
							collectionBonusAttr = nameof(PlayerCommon.FreeWeekDiamondInc);
							break;
					}

					int collectionBonus = role.GetProfitInt(collectionBonusAttr);
					if (collectionBonus > 0)
					{
						// The extra grant happens once per matching reward entry, not once per
						// purchase; for example, a profit value of 5 and two matching entries give
						// two grants of 5 and two artifact messages.
						for (int i = 0,length = bonusInfos.Count; i < length; ++i)
						{
							var info = bonusInfos[i];
							if(info.Type == ItemType.Diamond || info.ClassId == 1002)
							{
								role.GiveBonus(ItemType.Diamond, collectionBonus, "收藏品属性", 3);
								role.AddArtifactMsg(collectionBonusAttr);
							}
						}
					}
				}

				// Mail shipping passes the whole reward list to ChargeComponentSystem.SendBonus;
				// direct delivery mails it only when it has at least one entry.
				if (receipt.ShipViaMail)
				{
					ChargeComponentSystem.SendBonus(SingleComponent<ChargeComponent>.Instance, role, product, in receipt,
						bonusInfos, config.Name, logFrom);
				}
				else if (bonusInfos is { Count: > 0 })
				{
					role.SendBonus(bonusInfos,
						ActivitiesConfig.GetMailTitle(config.Name), ActivitiesConfig.GetMailOverflow(config.Name), null, logFrom);
				}
			}

			// The handler's OnCharged callback and the charge log run only for direct delivery;
			// for mail-shipped receipts Consume runs both.
			if (!receipt.ShipViaMail)
			{
				var handler = self.GetHandler(activityId);
				handler?.OnCharged(role, activity, taskId);
				self.LogCharge(role, activityId, taskId);
			}
		}

		/// <summary>
		/// Completes a receipt: when the role no longer holds the activity the charge is still
		/// logged before the error, so the receipt is recorded either way.
		/// </summary>
		public static void Consume(this ActivityComponent self, Role role, int activityId, in PayReceipt receipt)
		{
			var taskId = receipt.GiftId;
			var activity = role.GetActivity(activityId);
			if (activity == null)
			{
				self.LogCharge(role, activityId, taskId);
				role.LogError($"{nameof(Consume)}常规活动({activityId}/{taskId})已过期");
				return;
			}

			if (taskId == 0 && activity.CanUpgrade())
			{
				// Sets IsVip and clears the IsBuyVip mark that GiveBonus left for a mail-shipped
				// upgrade, then runs the per-type step that GiveBonus skipped.
				activity.IsVip = true;
				activity.IsBuyVip = false;
				switch (activity)
				{
					case ActivityDailyCharge activityDailyCharge:
						ConsumeDailyCharge(role, activityDailyCharge);
						break;
					case ActivityFirstCharge activityFirstCharge:
						ConsumeFirstCharge(role, activityFirstCharge);
						break;
					case ActivityFirstChargeJp activityFirstChargeJp:
						ConsumeFirstChargeJp(role, activityFirstChargeJp);
						break;
				}
			}
			else if (activity is ActivityCard activityCard)
				ConsumeActivityCard(role, activityCard, taskId, true);
			else
			{
				// Per-config receipts for other types only need completion for daily charge and
				// fund activities; other types were already fully applied by GiveBonus.
				switch (activity)
				{
					case ActivityDailyCharge activityDailyCharge:
						ConsumeDailyCharge(role, activityDailyCharge);
						break;
					case ActivityFund:
						ConsumeActivityFund(role, activity, taskId, true);
						break;
				}
			}

			// OnCharged and LogCharge run for every receipt whose activity still exists, whichever
			// branch was taken above.
			var handler = self.GetHandler(activityId);
			handler?.OnCharged(role, activity, taskId);

			self.LogCharge(role, activityId, taskId);
		}

		/// <summary>
		/// A refund for an activity the role no longer holds is ignored without logging.
		/// </summary>
		public static void Refund(this ActivityComponent self, Role role, int activityId, in PayReceipt receipt)
		{
			var activity = role.GetActivity(activityId);
			if(activity == null)
				return;
			var taskId = receipt.GiftId;
			// RefundDailyCharge reads IsBuyVip, so it must run before the flag is cleared below;
			// IsVip itself is left unchanged.
			if (taskId == 0 && activity.CanUpgrade())
			{
				switch (activity)
				{
					case ActivityDailyCharge:
						RefundDailyCharge(role, activity);
						break;
				}

				activity.IsBuyVip = false;
			}
			else
			{
				// Each case undoes its GiveBonus counterpart: cards clear their flag, funds clear
				// only IsBuyVip, and other items clear the sale-once flag or lower the purchase
				// count.
				switch (activity)
				{
					case ActivityCard _:
						RefundActivityCard(role, activity, taskId);
						break;
					case ActivityFund _:
						RefundActivityFund(role, activity, taskId);
						break;
					default:
					{
						if (activity is IShopSaleOnce)
						{
							activity.SetBonused(taskId, false);
						}
						else
						{
							activity.SubProgress(taskId);
						}

						break;
					}
				}
			}
		}

		/// <summary>
		/// Builds the upgrade rewards for promotion-style activities: an optional card entry first,
		/// then a type-specific part, and the list stays null when neither applies.
		/// </summary>
		private static (string,List<BonusInfo>) BonusPromotio(Role role, Activity activity, ChargeConfig product, in PayReceipt receipt)
		{
			var config = activity.GetConfig();
			List<BonusInfo> bonus = null;
			if (VER.UseVipFakeItem && config.Card > 0)
			{
				// Capacity 2 leaves room for the card entry plus the one supply entry added below.
				bonus = new List<BonusInfo>(2);
				bonus.Add(BonusInfo.Build(config.Card));
			}
			switch (activity)
			{
				case ActivitySupply:
					if (bonus == null)
						bonus = new List<BonusInfo>();
					// Supply activities add one reward with class 1002 whose amount is the
					// product's price value.
					bonus.Add(BonusInfo.Build(1002, product.GetPriceValue()));
					break;
				case ActivityPass _:
					// Pass activities also grant the rewards of config number 0; when no card
					// entry exists, that list is used as the result itself.
					var basicConfig = activity.GetConfig(0);
					if (basicConfig != null)
					{
						if (bonus == null)
							bonus = basicConfig.GetBonusInfos();
						else
							bonus.AddRange(basicConfig.GetBonusInfos());
					}
					break;
			}

			return (config.Name, bonus);
		}

		/// <summary>
		/// Daily-charge upgrade: returns the config name with the upgrade rewards and advances the
		/// step right away only for direct delivery.
		/// </summary>
		private static (string,List<BonusInfo>) BonusDailyCharge(Role role, ActivityDailyCharge activity, in PayReceipt receipt)
		{
			var activitiesConfig = activity.GetConfig();
			var extraBonusInfos = activity.GetUpgradeBonus();
			if (!receipt.ShipViaMail)
			{
				ConsumeDailyCharge(role, activity);
			}
			return (activitiesConfig.Name, extraBonusInfos);
		}

		/// <summary>
		/// Per-config daily-charge purchase: the number is marked as taken before the sell-out
		/// check, so that check can see it.
		/// </summary>
		private static void BonusDailyCharge(Role role, Activity activity, in PayReceipt receipt, int no)
		{
			activity.SetBonused(no, true);
			if (!receipt.ShipViaMail)
			{
				ConsumeDailyCharge(role, activity);
			}
		}

		/// <summary>
		/// Step rises by one only when every paid config is sold out, and free configs are ignored;
		/// for example, with config 1 free and 2 and 3 paid, selling both 2 and 3 advances Step,
		/// while an unsold 3 leaves it. With no paid configs at all, Step still advances.
		/// </summary>
		private static void ConsumeDailyCharge(Role role, Activity activity)
		{
			bool isSellout = true;
			foreach (var kv in activity.GetConfigs())
			{
				if (!kv.Value.IsFree() && !activity.IsSellout(kv.Value.No))
				{
					isSellout = false;
					break;
				}
			}

			if (isSellout)
				activity.Step++;
		}

		/// <summary>
		/// Un-marks every paid config, but only while a mail-shipped upgrade is pending.
		/// </summary>
		private static void RefundDailyCharge(Role role, Activity activity)
		{
			if (activity.IsBuyVip)
			{
				foreach (var kv in activity.GetConfigs())
				{
					if (!kv.Value.IsFree())
						activity.SetBonused(kv.Value.No, false);
				}
			}
		}

		/// <summary>
		/// Consumes first (direct delivery only), then returns the config name with a card entry
		/// when fake VIP items are enabled and Card is positive, or with null otherwise.
		/// </summary>
		private static (string,List<BonusInfo>) BonusFirstCharge(Role role, ActivityFirstCharge activity, in PayReceipt receipt)
		{
			if (!receipt.ShipViaMail)
			{
				ConsumeFirstCharge(role, activity);
			}

			var config = activity.GetConfig();
			if (VER.UseVipFakeItem && config.Card > 0)
			{
				return (config.Name, new List<BonusInfo>(){BonusInfo.Build(config.Card)});
			}
			return (config.Name, null);
		}

		/// <summary>
		/// Passes 1 and the role's current daily Day to SetChargeDay.
		/// </summary>
		private static void ConsumeFirstCharge(Role role, ActivityFirstCharge activity)
		{
			activity.SetChargeDay(1, role.Daily.Day);
		}

		/// <summary>
		/// Same flow as BonusFirstCharge, for the ActivityFirstChargeJp type.
		/// </summary>
		private static (string,List<BonusInfo>) BonusFirstChargeJp(Role role, ActivityFirstChargeJp activity, in PayReceipt receipt)
		{
			if (!receipt.ShipViaMail)
			{
				ConsumeFirstChargeJp(role, activity);
			}

			var config = activity.GetConfig();
			if (VER.UseVipFakeItem && config.Card > 0)
			{
				return (config.Name, new List<BonusInfo>() { BonusInfo.Build(config.Card) });
			}
			return (config.Name, null);
		}

		private static void ConsumeFirstChargeJp(Role role, ActivityFirstChargeJp activity)
		{
			activity.SetChargeDay(1, role.Daily.Day);
		}

		/// <summary>
		/// Direct delivery applies the card at once; mail shipping only sets the flag, and Consume
		/// later clears it before applying the card.
		/// </summary>
		private static void BonusActivityCard(Role role, ActivityCard activity, in PayReceipt receipt)
		{
			if (!receipt.ShipViaMail)
			{
				ConsumeActivityCard(role, activity, receipt.GiftId, false);
			}else
			{
				activity.SetBonused(receipt.GiftId, true);
			}
		}

		private static void ConsumeActivityCard(Role role, ActivityCard activity, int no, bool shipViaMail = false)
		{
			// The flag set by a mail-shipped purchase is cleared only when completing through
			// Consume.
			if (shipViaMail)
				activity.SetBonused(no, false);
			activity.BonusFeatureCard(no);
		}

		private static void RefundActivityCard(Role role, Activity activity, int no)
		{
			activity.SetBonused(no, false);
			// Config number 9 also clears the advanced monthly-card status, matching the activity
			// 9 / number 9 check in CheckCharge.
			if (no == 9)
			{
				role.Monthly.SetStatus(MonthlyCardType.Advanced, false);
			}
		}

		/// <summary>
		/// When fake VIP items are enabled and Card is positive, a new list starts with the card
		/// entry and then appends the config rewards; otherwise the config rewards are returned
		/// unchanged.
		/// </summary>
		private static List<BonusInfo> BonusActivityFund(Role role, Activity activity, ActivityConfig config, in PayReceipt receipt)
		{
			var bonusInfos = config.GetBonusInfos();
			var activityConfig = activity.GetConfig();
			if (VER.UseVipFakeItem && activityConfig.Card > 0)
			{
				bonusInfos = new List<BonusInfo>();
				bonusInfos.Add(BonusInfo.Build(activityConfig.Card));
				if (config.GetBonusInfos() != null)
				{
					bonusInfos.AddRange(config.GetBonusInfos());
				}
			} 
			// Direct delivery marks the number as taken now; mail shipping sets IsBuyVip, which
			// CheckCharge reports as a repeat mail until Consume clears it and marks the number.
			if (!receipt.ShipViaMail)
			{
				ConsumeActivityFund(role, activity, receipt.GiftId, false);
			}
			else
			{
				activity.IsBuyVip = true;
			}

			return bonusInfos;
		}

		private static void ConsumeActivityFund(Role role, Activity activity, int no, bool shipViaMail = false)
		{
			if (shipViaMail)
				activity.IsBuyVip = false;
			activity.SetBonused(no, true);
		}

		/// <summary>
		/// Only the pending-mail mark is cleared; a number already marked as taken stays marked.
		/// </summary>
		private static void RefundActivityFund(Role role, Activity activity, int no)
		{
			activity.IsBuyVip = false;
		}

		public static void OnEnterWorld(this ActivityComponent self, Role role)
		{
			// Activities the role holds that are not in Opening are gathered first, because Stop
			// or RemoveActivity may change role.Activities, and changing a collection inside its
			// own foreach throws.
			List<Activity> providers = null;
			foreach (Activity act in role.Activities.Values)
			{
				if (!self.Opening.ContainsKey(act.ID))
				{
					// The list is created lazily, so nothing is allocated when all of the role's
					// activities are open.
					providers ??= new List<Activity>();
					providers.Add(act);
				}
			}

			if (providers != null)
			{
				foreach (var provider in providers)
				{
					var handler = self.GetHandler(provider.ID);
					if (handler != null)
					{
						// Activities that still have a handler are stopped through it; only those
						// without one are removed directly.
						handler.Stop(role, provider);
					}
					else
					{
#pragma warning disable CS0618
						role.RemoveActivity(provider);
#pragma warning restore CS0618
					}
				}
			}

			// Every open activity then syncs its state to the role, including activities the role
			// does not hold yet.
			foreach (var kv in self.Opening)
			{
				kv.Value.Sync(role);
			}
		}

		public static void Refresh(this ActivityComponent self, Role role, int id)
		{
			// Unknown ids are ignored without an error.
			var handler = self.GetHandler(id);
			handler?.Sync(role);
		}

		#region Log

		//activity,taskId
		public static void LogCharge(this ActivityComponent self, Role role, int activityId, int taskId)
		{
			// self is not used; both flags are passed as false for every charge logged here.
			LogUtil.LogActivity(role, activityId, taskId, false, false);
		}

		#endregion

		#region Handler

		public static async ETTask<DData> CMD_ACTIVITY_BUY(this ActivityComponent self, Role role, DData args)
		{
			var activityId = args.QueryInt("id");
			var no = args.QueryInt("no");
			// CheckBuy returns string.Empty for activities that are not purchasable, which still
			// turns into an error reply; the handler is called without a null check, relying on
			// the check having found the activity.
			var checkResult = self.CheckBuy(role, activityId, no);
			if (checkResult != null)
				return ResponseUtil.CommonError(checkResult);
			var handler = self.GetHandler(activityId);
			checkResult = handler.DoBuy(role, no);
			if (checkResult != null)
				return ResponseUtil.CommonError(checkResult);
			// Awaiting the completed task only gives the async method an await; it adds no delay.
			await ETTask.CompletedTask;
			return ResponseUtil.Success;
		}

		public static async ETTask<DData> CMD_ACTIVITY_BONUS(this ActivityComponent self, Role role, DData args)
		{
			var activityId = args.QueryInt("id");
			// Without a "no" key, this claims in bulk: a positive "num" selects one page of
			// numbers through CheckBonusEx, otherwise CheckBonus gathers every claimable number.
			if(!args.ContainsKey("no"))
			{
				var success = false;
				// The pooled list is returned to the pool on both the success and the failure path
				// before the method replies.
				var nos = Pools.GetList<int>();
				var num = args.QueryInt("num");
				string result = num > 0 ? self.CheckBonusEx(role, activityId, ref nos, args.QueryInt("page"), num) : self.CheckBonus(role, activityId, ref nos);
				if (result == null)
				{
					var handler = self.GetHandler(activityId);
					foreach (var no in nos)
					{
						// Each number is checked again just before claiming, because earlier
						// claims in the same loop can change state such as bag space.
						result = self.CheckBonus(role, activityId, no);
						if (result != null)
						{
							break;
						}

						result = handler.DoBonus(role, no);
						if (result != null)
						{
							break;
						}

						// success becomes true after one claim, so a later failure only stops the
						// loop; for example, claiming [3, 4, 5] where 5 fails still replies
						// Success with 3 and 4 granted.
						success = true;
					}
				}
				Pools.Release(nos);
				if (!success)
					return ResponseUtil.CommonError(result);
			}
			else
			{
				var no = args.QueryInt("no");
				var result = self.CheckBonus(role, activityId, no);
				if (result != null)
					return ResponseUtil.CommonError(result);
				var handler = self.GetHandler(activityId);
				result = handler.DoBonus(role, no);
				if (result != null)
					return ResponseUtil.CommonError(result);
			}
			await ETTask.CompletedTask;
			return ResponseUtil.Success;
		}

		public static async ETTask<DData> CMD_ACTIVITY_BUY_SCORE(this ActivityComponent self, Role role, DData args)
		{
			var activityId = args.QueryInt("id");
			var amount = args.QueryInt("num");
			// A zero or negative amount is refused before any activity lookup.
			if (amount <= 0)
				return ResponseUtil.CommonError("Data_Error");
			var checkResult = self.CheckBuyScore(role, activityId, amount);
			if (checkResult != null)
				return ResponseUtil.CommonError(checkResult);
			var handler = self.GetHandler(activityId);
			checkResult = handler.DoBuyScore(role, amount);
			if (checkResult != null)
				return ResponseUtil.CommonError(checkResult);
			await ETTask.CompletedTask;
			return ResponseUtil.Success;
		}

		public static async ETTask<DData> CMD_ACTIVITY_VIEW_ADS(this ActivityComponent self, Role role, DData args)
		{
			var no = args.QueryInt("no");
			var mode = (AdsSettlementMode)args.QueryInt("mode");
			var activityId = (int)ActivityType.Ads;
			var activity = role.GetActivity(activityId);
			// The activity is always the fixed Ads activity; CheckViewAds makes sure the config
			// exists and is of the default kind, so the cast below is not null on this path.
			var result = self.CheckViewAds(role, activity, no, mode);
			if (result != null)
				return ResponseUtil.CommonError(result);
			var config = (activity.GetConfig(no) as ActivityAdsConfig);
			result = role.CheckBonus(config.GetFinalBonusInfos());
			if (result != null)
				return ResponseUtil.CommonError(result);
			var handler = self.GetHandler(activityId);
			// Progress, global records and daily task progress are all updated before DoBonus, and
			// DoBonus's result is not checked.
			activity.ProgValue++;//记录观看次数
			activity.AddProgress(no);
			role.Player.AddGlobalAttrRecord(GlobalAttrRequire.WatchAds, 1);
			role.AddDailyTaskProg(DailyTaskType.WatchAds, 1);
			handler.DoBonus(role, no);
			await ETTask.CompletedTask;
			return new DData("no", no, "success", true);
		}

		public static async ETTask<DData> CMD_ACTIVITY_DAILY_SIGN(this ActivityComponent self, Role role, DData args)
		{
			var no = args.QueryInt("no");
			// A role without the daily sign activity gets null here, which CheckDailySign reports
			// as expired.
			var activity = role.GetActivity<ActivityDailySign>((int)ActivityType.DailySign);
			var checkResult = self.CheckDailySign(role, activity, no);
			if (checkResult != null)
				return ResponseUtil.CommonError(checkResult);
			// Weekly interact progress is added on the day's first sign or on a make-up of an
			// earlier number, not on a repeat sign (nor on a sign the handler refuses).
			bool interact = activity.DailyTimes == 0 || no < activity.ProgValue;
			var handler = self.GetHandler((int)ActivityType.DailySign);
			checkResult = handler.DoBonus(role, no);
			if (checkResult != null)
				return ResponseUtil.CommonError(checkResult);
			if (interact)
				role.AddWeeklyTaskProg(WeeklyTaskType.Interact);
			await ETTask.CompletedTask;
			return ResponseUtil.Success;
		}

		public static async ETTask<DData> CMD_ACTIVITY_TASK(this ActivityComponent self, Role role, DData args)
		{
			var activityId = args.QueryInt("id");
			var taskId = args.QueryInt("task");
			// Checks run in order: open, unlocked, finished, not yet claimed, then bag space for
			// the task rewards.
			var result = self.CheckBonusTask(role, activityId, taskId);
			if (result != null)
				return ResponseUtil.CommonError(result);
			var handler = self.GetHandler(activityId);
			result = handler.DoBonusTask(role, taskId);
			if (result != null)
				return ResponseUtil.CommonError(result);
			await ETTask.CompletedTask;
			return ResponseUtil.Success;
		}

		public static async ETTask<DData> CMD_ACTIVITY_TASK_ALL(this ActivityComponent self, Role role, DData args)
		{
			var activityId = args.QueryInt("id");
			var taskGroup = args.QueryInt("group");
			// This command has no Check step; the handler does all validation, and a missing
			// handler gives an error with an empty message.
			var handler = self.GetHandler<AActivityHandler>(activityId);
			if (handler == null)
			{
				//server error
				return ResponseUtil.CommonError("");
			}
			string result;
			// Only the Activity_FirstChargeJp handler receives the extra "dress" argument.
			switch (handler)
			{
				case Activity_FirstChargeJp jp:
					result = jp.DoBonusTaskAll(role, taskGroup, args.QueryInt("dress"));
					break;
				default:
					result = handler.DoBonusTaskAll(role, taskGroup);
					break;
			}

			if (result != null)
				return ResponseUtil.CommonError(result);
			return ResponseUtil.Success;
		}

		public static async ETTask<DData> CMD_ACTIVITY_RESET(this ActivityComponent self, Role role, DData args)
		{
			var activity = role.GetActivity(args.QueryInt("id"));
			// CheckResetManual handles a null activity, so activity.ID below is only read after an
			// activity was found.
			var checkResult = self.CheckResetManual(role, activity);
			if (checkResult != null)
				return ResponseUtil.CommonError(checkResult);

			var handler = self.GetHandler(activity.ID);
			handler.DoReset(role, activity);
			var response = await ResponseUtil.SuccessTask();
			return response;
		}

		public static async ETTask<DData> CMD_ACTIVITY_SET_DAILY_SALE(this ActivityComponent self, Role role, DData args)
		{
			return ResponseUtil.CommonError("Data_Error");
		}

		/// <summary>
		/// Charges the same item and amount that CheckRemnantExchange verified, grants one of the
		/// chosen item, then counts the exchange with AddProgress.
		/// </summary>
		public static async ETTask<DData> CMD_ACTIVITY_REMNANT_EXCHANGE(this ActivityComponent self, Role role, DData args)
		{
			var activityId = args.QueryInt("id");
			var itemId = args.QueryInt("item");
			var activity = role.GetActivity<ActivityRemnantShop>(activityId);
			var checkResult = self.CheckRemnantExchange(role, activity, itemId);
			if (checkResult != null)
				return ResponseUtil.CommonError(checkResult);
			role.CostItem(1130, 4000, "遗迹商店", true);
			role.GiveBonus(itemId, 1, "遗迹商店");
			activity.AddProgress(itemId);
			return ResponseUtil.Success;
		}

		public static async ETTask<DData> CMD_ACTIVITY_SUPPLY_BONUS(this ActivityComponent self, Role role, DData args)
		{
			var activity = role.GetActivity<ActivitySupply>(args.QueryInt("id"));
			var no = args.QueryInt("no");
			var item = args.QueryInt("item");
			var checkResult = self.CheckSupplyBonus(role, activity, no, item);
			if (checkResult != null)
				return ResponseUtil.CommonError(checkResult);
			var handler = self.GetHandler<AActivityHandler>(activity.ID);
			if(handler == null)
			{
				//server error
				return ResponseUtil.CommonError("");
			}
			// A number of zero or less claims every eligible reward from the first unclaimed VIP
			// number upward, stopping at the first config whose Cond exceeds progress and skipping
			// claimed or optional ones; for example, with progress 30, conditions 10, 20 and 40 on
			// numbers 1 to 3, and number 2 optional, only 1 is claimed.
			if (no <= 0)
			{
				var configs = activity.GetConfigs();
				var progress = activity.ProgValue;
				var maxNo = activity.GetMaxNo();
				var firstNo = activity.FirstUnBonusVip();
				for (int i = firstNo; i <= maxNo; ++i)
				{
					// Numbers missing from the config map are skipped instead of ending the scan.
					if (configs.TryGetValue(i, out var config))
					{
						if (progress < config.Cond)
							break;
						if (activity.IsVipBonused(i))
							continue;
						if (activity.IsOptional(config))
							continue;
						handler.DoBonus(role, activity, config);
					}
				}
			}
			else
			{
				// A specific number can also claim an optional reward, using the item the client
				// chose.
				handler.DoBonus(role, activity, activity.GetConfig(no), item);
			}
			return ResponseUtil.Success;
		}

		public static async ETTask<DData> CMD_ACTIVITY_SHARE_TASK(this ActivityComponent self, Role role, DData args)
		{
			var activity = role.GetActivity(args.QueryInt("id"));
			var taskGroup = args.QueryInt("group");
			// Passes GameWorld.I along to the check as the world used for shared task progress.
			var result = self.CheckBonusShareTask(role, GameWorld.I, activity, taskGroup);
			if (result != null)
				return ResponseUtil.CommonError(result);
			var handler = self.GetHandler<AActivityHandler>(activity.ID);
			if(handler == null)
			{
				//server error
				return ResponseUtil.CommonError("");
			}
			// The handler claims the group's share tasks; the check above only confirmed that the
			// next unclaimed task is reached.
			result = handler.DoBonusShareTaskAll(role, activity, taskGroup);
			if (result != null)
				return ResponseUtil.CommonError(result);
			return ResponseUtil.Success;
		}

		public static async ETTask<DData> CMD_DIAMOND_MONTHLY_CARD_GIVE(this ActivityComponent self, Role role, DData args)
		{
			// The id defaults to the diamond monthly card; receiveToday is the start of the
			// current game day, compared with the card's TheLastDay.
			var activityId = args.QueryInt("id", (int)ActivityType.DiamondMonthlyCard);
			var receiveToday = DateMgr.Game.GetDayStartTime();
			var activity = role.GetActivity(activityId);
			if (activity == null || !activity.IsOpening(true))
			{
				return ResponseUtil.CommonError("Data_Error");
			}

			if (activity is ActivityDiamondMonthlyCard monthlyCard)
			{
				// A reward is given only once per reset of IsReceive and only up to the card's
				// last day; when the conditions fail, the reply is still Success with nothing
				// given.
				if (monthlyCard.IsActivation && !monthlyCard.IsReceive && receiveToday <= monthlyCard.TheLastDay)
				{
					monthlyCard.IsReceive = true;
					monthlyCard.ReceiveCount++;
					role.GiveBonus(1002, 120, "钻石月卡");
				}
			}
			else if(activity is ActivityDiamondMonthlyCardPlus monthlyCardPlus)
			{
				// The plus card follows the same rule with a larger amount; other activity types
				// fall through and also get Success.
				if (monthlyCardPlus.IsActivation && !monthlyCardPlus.IsReceive && receiveToday <= monthlyCardPlus.TheLastDay)
				{
					monthlyCardPlus.IsReceive = true;
					monthlyCardPlus.ReceiveCount++;
					role.GiveBonus(1002, 200, "钻石月卡");
				}
			}
			return ResponseUtil.Success;
		}

		public static async ETTask<DData> CMD_ACTIVITY_TAP_SIGN(this ActivityComponent self, Role role, DData args)
		{
		    var activityId = args.QueryInt("id");
		    var activity = role.GetActivity<ActivityQQGroup>(activityId);
		    if (activity == null || !activity.IsOpening(true))
		    {
		        return ResponseUtil.CommonError(ErrorCode.Activity_NoOpen);
		    }

		    // IsVip acts as the one-time claim mark: it is set before the reward, and a second
		    // call is refused with an empty message.
		    if (activity.IsVip)
		    {
		        return ResponseUtil.CommonError("");
		    }
		    activity.IsVip = true;
		    var config = activity.GetConfig();
		    if (config != null && config.FreeDiamond > 0)
		    {
		        role.GiveBonus(1002, config.FreeDiamond,config.Name);
		    }
		    return ResponseUtil.Success;
		}
		public static async ETTask<DData> CMD_ACTIVITY_FACEBOOK_SIGN(this ActivityComponent self, Role role, DData args)
		{
		    var activityId = args.QueryInt("id");
		    var activity = role.GetActivity<ActivityQQGroup>(activityId);
		    if (activity == null || !activity.IsOpening(true))
		    {
		        return ResponseUtil.CommonError(ErrorCode.Activity_NoOpen);
		    }

		    if (activity.IsVip)
		    {
		        return ResponseUtil.CommonError("");
		    }
		    activity.IsVip = true;
		    var config = activity.GetConfig();
		    if (config != null)
		    {
		        // The QQGroup config id grants the rewards parsed from
		        // CommonConfig.FaceBookReward; other ids grant FreeDiamond when it is positive.
		        if(config.Id == (int)ActivityType.QQGroup)
		        {
		            List<BonusInfo> rewards = BonusInfos.ToBonusList(CommonConfig.FaceBookReward);
		            role.GiveBonus(rewards, config.Name);
		        }
		        else if (config.FreeDiamond > 0)
		        {
		            role.GiveBonus(1002, config.FreeDiamond,config.Name);
		        }
		    }
		    return ResponseUtil.Success;
		}
		#endregion Handler

		#region Function

		public static void Load(this ActivityComponent self, bool reload = false)
		{
			// Constructors are registered before the handlers are rebuilt.
			self.LoadConstructors();
			self.LoadHandlers(reload);
		}

		private static Activity Construct(this ActivityComponent self, ActivityContainer container, string index, DData entityDB)
		{
			// index is the activity id in text; int.Parse throws on text that is not a number, and
			// a missing config falls back to the ActivityCommon entity type.
			var config = (ActivitiesConfigCategory.Instance.Get(int.Parse(index)));
			string type = "ActivityCommon";
			if (config != null && !string.IsNullOrEmpty(config.Entity))
			{
				type = config.Entity;
			}
			
			if (!self.Constructors.TryGetValue(type, out var constructorInfo))
			{
				Log.Error("Can't find the activity type of " + config.Entity);
				return null;
			}
			// The registered constructor receives the container, the index and the stored data in
			// that order; null is returned when the type is not registered or the result is not an
			// Activity.
			return constructorInfo.Invoke(new object[] { container, index, entityDB }) as Activity;
		}

		#endregion

		#region Check

		//角色充值时的检查
		public static string CheckCharge(this ActivityComponent self, Role role, int activityId, int no, string giftType = null, string product = null)
		{
			// Result convention: null allows the charge, an ErrorCode names a refusal, and
			// string.Empty marks a request that does not fit the activity (not purchasable, wrong
			// product or locked).
			var activity = role.GetActivity(activityId);
			if (!(activity is IShopPurchasable))
				return string.Empty;
			if (activity == null || !activity.IsOpening(true))
				return ErrorCode.Activity_Expired;
			// Activity 9 with config number 9 is refused while the advanced monthly card is
			// active.
			if(activityId == 9 && no == 9 &&role.Monthly.CheckStatus(MonthlyCardType.Advanced))
			{
				return ErrorCode.Activity_SalesSingle;
			}
			if (no == 0 && activity.CanUpgrade())
			{
				// When a product is given it must equal the config's charge item for the gift
				// type; otherwise the request does not fit.
				if(product != null && ActivitiesConfigCategory.Instance.Get(activityId) is { } config)
				{
					if(config.GetChargeItem(giftType) != product)
						return string.Empty;
				}
				// An owned upgrade gives the activity's own repeat error, and a pending
				// mail-shipped upgrade gives the repeat-mail error.
				if (activity.IsVip)
					return activity.GetRepeatChargeError();
				if (activity.IsBuyVip)
					return ErrorCode.Activity_RepeatMail;
				if (activity is ActivityDailyCharge)
				{
					// Daily charge upgrades are refused once any number has been taken, searching
					// upward from 2 when the first config is free and from 1 otherwise, with 31
					// passed as the upper bound.
					var startNo = activity.GetFirstConfig().IsFree() ? 2 : 1;
					if (Activity.BonusFlag.FirstTrue(activity, 31, startNo) >= 0)
						return ErrorCode.Activity_SalesSingle;
				}
			}
			else
			{
				if (activity.IsBuyVip)
					return ErrorCode.Activity_RepeatMail;
				if (product != null)
				{
					// The product must match Product, or else Product2 while the config is in
					// sale; then the config must be unlocked for the role.
					var config = activity.GetConfig(no);
					if (config!.Product != product)
					{
						if (config.Product2 != product)
							return string.Empty;
						if (!config.IsInSale())
							return ErrorCode.Activity_Expired;
					}
					if(!config.IsUnlock(role))
						return string.Empty;
				}
				// A sold-out card reports repeat mail rather than sold out.
				if (activity.IsSellout(no))
				{
					if (activity is ActivityCard)
						return ErrorCode.Activity_RepeatMail;
					return ErrorCode.Activity_Sellout;
				}
			}
			return null;
		}

		public static string CheckBuy(this ActivityComponent self, Role role, int activityId, int no)
		{
			var activity = role.GetActivity(activityId);
			if (!(activity is IShopPurchasable))
				return string.Empty;
			if (activity == null || !activity.IsOpening(true))
				return ErrorCode.Activity_Expired;
			if (activity.IsSellout(no))
				return ErrorCode.Activity_Sellout;
			var config = activity.GetConfig(no);
			// Configs flagged IsCharge, and locked configs, are not bought through this path and
			// return string.Empty.
			if (config!.IsCharge || !config.IsUnlock(role))
				return string.Empty;
			var price = config.Price;
			// VipPrice replaces Price only when VipCheck is set, VipPrice is positive and the role
			// holds that feature card; for example, Price 100 and VipPrice 80 check 80.
			if (!string.IsNullOrEmpty(config.VipCheck) && config.VipPrice > 0 && role.IsInFeatureCard(config.VipCheck))
			{
				price = config.VipPrice;
			}
			// A CostItem of 0 means diamonds; any other value is the item id checked against the
			// price.
			if (config.CostItem == 0)
			{
				if (!role.CheckDiamond(price))
					return ErrorCode.NotEnough_Diamond;
			}
			else
			{
				if (!role.CheckCost(config.CostItem, price))
					return ErrorCode.NotEnough_Item;
			}
			return role.CheckBonus(config.GetFinalBonusInfos());
		}

		public static string CheckBuyScore(this ActivityComponent self, Role role, int activityId, int amount)
		{
			var activity = role.GetActivity(activityId);
			if (activity == null || !activity.IsOpening(true))
				return ErrorCode.Activity_Expired;
			// The reset time must be set and within 345600 of the current game time; outside that
			// window the request is refused.
			var resetTime = activity.GetResetTime();
			if (resetTime <= 0)
				return ErrorCode.Data_Error;
			if (resetTime - DateMgr.Game.Now > 345600)//4天
				return ErrorCode.Data_Error;
			if (amount <= 0)
				return ErrorCode.NotEnough_Diamond;
			const int price = 10;
			// Each score unit costs 10 diamonds; for example, an amount of 7 needs 70.
			var costDiamond = amount * price;
			if (!role.CheckDiamond(costDiamond))
				return ErrorCode.NotEnough_Diamond;
			return null;
		}

		public static string CheckViewAds(this ActivityComponent self, Role role, Activity activity, int no, AdsSettlementMode mode)
		{
			if (activity == null || !activity.IsOpening(true))
				return ErrorCode.Activity_Expired;
			var config = activity.GetConfig(no) as ActivityAdsConfig;
			// Only the default ads kind is viewed through this path; other kinds are claimed
			// through CheckBonus with a number.
			if (config == null || config.Kind != default(ActivityAdsKind))
				return ErrorCode.Data_Error;
			if (activity.IsBonused(no))
				return ErrorCode.Activity_Bonused;
			// Only Sdk and Privilege modes are accepted, and Privilege also needs the role to hold
			// the ads privilege.
			if (mode != AdsSettlementMode.Sdk && mode != AdsSettlementMode.Privilege)
				return ErrorCode.Data_Error;//模式不对
			if (mode == AdsSettlementMode.Privilege)
			{
				if (role == null || !role.IsInAdsPrivilege())
					return ErrorCode.Activity_Expired;
			}
			return null;
		}

		public static string CheckDailySign(this ActivityComponent self, Role role, ActivityDailySign activity, int no)
		{
			if (activity == null || !activity.IsOpening(true))
				return ErrorCode.Activity_Expired;
			// Numbers from 40 up always get NotFinish.
			if (no < 40)
			{
				// An already taken number passes only as a repeat sign of the current ProgValue
				// while DailyTimes is under DAILY_SIGN_MAX_TIMES and there was a charge today; for
				// example, with ProgValue 5 and DailyTimes 1, number 5 passes on a day with a
				// charge, and once DailyTimes reaches 2 it is refused.
				if (activity.IsBonused(no))
				{
					if (no != activity.ProgValue || activity.DailyTimes >= DAILY_SIGN_MAX_TIMES)
						return ErrorCode.Activity_Bonused;
					if(activity.Domain.Daily.Charge == 0)
						return activity.GetUnfinishError(no);
				}
				if (no < activity.ProgValue)
					return ErrorCode.Activity_Bonused;
				return role.CheckBonus(activity.GetConfig(no).GetBonusInfos());
			}
			return ErrorCode.Activity_NotFinish;
		}

		//领取条件检查
		public static string CheckBonus(this ActivityComponent self, Role role, int activityId)
		{
			// A null list makes the core overload stop at the first claimable number and return
			// its bag-space check.
			List<int> result = null;
			return self.CheckBonus(role, activityId, ref result);
		}

		//领取条件检查
		public static string CheckBonus(this ActivityComponent self, Role role, int activityId, ref List<int> result)
		{
			var activity = role.GetActivity(activityId);
			if (!(activity is IPlayRewardable))
				return string.Empty;
			if (activity == null || !activity.IsOpening())
				return ErrorCode.Activity_Expired;
			var config = activity.GetConfig();
			if (!activity.IsUnlock(config))
				return config.GetUnlockError();
			// Promotion activities keep separate basic and VIP flags, so they use their own scan.
			if (activity is ActivityPromotio promotio)
				return CheckBonus(role, promotio, ref result);
			if (activity.IsAllBonused())
				return ErrorCode.Activity_AllBonused;
			var maxTaskId = activity.GetMaxNo();
			// The scan starts at the first unclaimed number instead of 1, and a finished number
			// after an unfinished one is not reached.
			var first = Activity.BonusFlag.FirstFalse(activity, maxTaskId, 1);
			for (var i = first; i <= maxTaskId; ++i)
			{
				if (!activity.IsBonused(i))
				{
					if (!activity.IsFinish(i))
						break;
					if (result == null)
						return role.CheckBonus(activity.GetConfig(i).GetFinalBonusInfos());
					result.Add(i);
				}
			}
			if (result == null || result.Count <= 0)
				return ErrorCode.Activity_NoBonus;
			return null;
		}

		/// <summary>
		/// Same as the list form of CheckBonus, except that login activities are scanned one page
		/// at a time.
		/// </summary>
		public static string CheckBonusEx(this ActivityComponent self, Role role, int activityId, ref List<int> result, int page, int num)
		{
			var activity = role.GetActivity(activityId);
			if (!(activity is IPlayRewardable))
				return string.Empty;
			if (activity == null || !activity.IsOpening())
				return ErrorCode.Activity_Expired;
			var config = activity.GetConfig();
			if (!activity.IsUnlock(config))
				return config.GetUnlockError();
			switch (activity)
			{
				case ActivityLogin activityLogin:
					return CheckBonusPage(role, activityLogin, ref result, page, num);
				case ActivityPromotio promotio:
					return CheckBonus(role, promotio, ref result);
			}

			if (activity.IsAllBonused())
				return ErrorCode.Activity_AllBonused;
			var maxTaskId = activity.GetMaxNo();
			var first = Activity.BonusFlag.FirstFalse(activity, maxTaskId, 1);
			for (var i = first; i <= maxTaskId; ++i)
			{
				if (!activity.IsBonused(i))
				{
					if (!activity.IsFinish(i))
						break;
					if (result == null)
						return role.CheckBonus(activity.GetConfig(i).GetFinalBonusInfos());
					result.Add(i);
				}
			}
			if (result == null || result.Count <= 0)
				return ErrorCode.Activity_NoBonus;
			return null;
		}

		//与CheckBonus对应
		private static string CheckBonus(Role role, ActivityPromotio activity, ref List<int> result)
		{
			// Without VIP, only basic rewards can be claimed, and only when the activity has them;
			// the basic flags decide what is unclaimed.
			if (!activity.IsVip)
			{
				if (!activity.HasBasicBonus)
					return ErrorCode.Activity_NoVip;
				if (activity.IsAllBonused())
					return ErrorCode.Activity_AllBonused;
				var maxTaskId = activity.GetMaxNo();
				var first = Activity.BonusFlag.FirstFalse(activity, maxTaskId, 1);
				for (var i = first; i <= maxTaskId; ++i)
				{
					if (!activity.IsBonused(i))
					{
						if (!activity.IsFinish(i))
							break;
						if (result == null)
							return role.CheckBonus(activity.GetConfig(i).GetBasicBonusInfo());
						result.Add(i);
					}
				}
			}
			else
			{
				// With VIP the VIP flags decide; a number whose basic part was already taken
				// checks only the VIP rewards, otherwise the full rewards.
				if(activity.IsAllVipBonused())
					return ErrorCode.Activity_AllBonused;
				var maxTaskId = activity.GetMaxNo();
				var first = Activity.VipBonusFlag.FirstFalse(activity, maxTaskId, 1);
				for (var i = first; i <= maxTaskId; ++i)
				{
					if (!activity.IsVipBonused(i))
					{
						if (!activity.IsFinish(i))
							break;
						if (result == null)
						{
							var config = activity.GetConfig(i);
							return role.CheckBonus(activity.HasBasicBonus && activity.IsBonused(i) ? config.GetVipBonusInfos() : config.GetBonusInfos());
						}
						result.Add(i);
					}
				}
			}
			if (result == null || result.Count <= 0)
				return ErrorCode.Activity_NoBonus;
			return null;
		}

#pragma warning disable IDE0060
		private static string CheckBonusPage(Role role, ActivityLogin activity, ref List<int> result, int page, int num)
		{
			if (!activity.IsVip)
			{
				if (activity.IsAllBonused())
					return ErrorCode.Activity_AllBonused;
				// page starts at 0, and each page holds num numbers; for example, page 1 with num
				// 7 covers numbers 8 to 14.
				var last = (page + 1) * num;
				var first = page * num + 1;
				var start = Activity.BonusFlag.FirstFalse(activity, last, first);
				for (var i = start; i <= last; ++i)
				{
					if (!activity.IsBonused(i))
					{
						if (!activity.IsFinish(i))
							break;
						if (result == null)
							return role.CheckBonus(activity.GetConfig(i).GetBasicBonusInfo());
						result.Add(i);
					}
				}
			}
			else
			{
				if(activity.IsAllVipBonused())
					return ErrorCode.Activity_AllBonused;
				var last = (page + 1) * num;
				var first = page * num + 1;
				var start = Activity.VipBonusFlag.FirstFalse(activity, last, first);
				for (var i = start; i <= last; ++i)
				{
					if (!activity.IsVipBonused(i))
					{
						if (!activity.IsFinish(i))
							break;
						if (result == null)
						{
							var config = activity.GetConfig(i);
							// Here a number whose basic reward was taken checks only its VIP
							// rewards, without the HasBasicBonus test used for promotions.
							return role.CheckBonus(activity.IsBonused(i) ? config.GetVipBonusInfos() : config.GetBonusInfos());
						}
						result.Add(i);
					}
				}
			}
			if (result == null || result.Count <= 0)
				return ErrorCode.Activity_NoBonus;
			return null;
		}
#pragma warning restore IDE0060

		//领取条件检查
		public static string CheckBonus(this ActivityComponent self, Role role, int activityId, int no)
		{
			var activity = role.GetActivity(activityId);
			if (!(activity is IPlayRewardable))
				return string.Empty;
			if (activity == null || !activity.IsOpening())
				return ErrorCode.Activity_Expired;
			var config = activity.GetConfig();
			if (!activity.IsUnlock(config))
				return config.GetUnlockError();
			// Ads configs of the default kind are refused here, since they belong to
			// CMD_ACTIVITY_VIEW_ADS; privilege-daily configs need the ads privilege.
			if (activity is ActivityAds)
			{
				var adsConfig = (activity.GetConfig(no) as ActivityAdsConfig);
				if(adsConfig == null || adsConfig.Kind == default(ActivityAdsKind))
					return ErrorCode.Data_Error;
				if(adsConfig.Kind == ActivityAdsKind.PrivilegeDaily && !role.IsInAdsPrivilege())
					return ErrorCode.Activity_Expired;
				// For milestone configs, the rewards of every enabled, unclaimed milestone whose
				// Cond the round progress reaches are added together for one bag check, and the
				// method returns without the finish and claimed checks below.
				if(adsConfig.Kind == ActivityAdsKind.Milestone)
				{
					if(activity.GetCategory() is not ActivityAdsConfigCategory category)
						return ErrorCode.Data_Error;
					int progress = category.GetMilestoneRoundProgress(activity);
					var bonusInfos = BonusInfos.Create();
					foreach(var cfg in category.Values)
					{
						if(cfg.Kind != ActivityAdsKind.Milestone)
							continue;
						if(cfg.Disabled)
							continue;
						if(activity.IsBonused(cfg.No))
							continue;
						if(progress < cfg.Cond)
							continue;
						bonusInfos.Add(cfg.GetFinalBonusInfos());
					}
					return role.CheckBonus(bonusInfos.Export());
				}
			}
			// Finishing is checked before the promotion split, so an unfinished number gets the
			// activity's own unfinished error in both cases.
			if (!activity.IsFinish(no))
				return activity.GetUnfinishError(no);
			if (activity is ActivityPromotio promotio)
				return CheckBonus(role, promotio, no);
			if (activity.IsBonused(no))
				return ErrorCode.Activity_Bonused;
			return role.CheckBonus(activity.GetConfig(no).GetFinalBonusInfos());
		}

		//与CheckBonus对应
		private static string CheckBonus(Role role, ActivityPromotio activity, int no)
		{
			// Without VIP, a number whose basic reward was already taken reports NoVip2, meaning
			// only the VIP part is left.
			if (!activity.IsVip)
			{
				if (!activity.HasBasicBonus)
					return ErrorCode.Activity_NoVip;
				if (activity.IsBonused(no))
					return ErrorCode.Activity_NoVip2;
				return role.CheckBonus(activity.GetConfig(no).GetBasicBonusInfo());
			}
			if (activity.IsVipBonused(no))
				return ErrorCode.Activity_Bonused;
			var config = activity.GetConfig(no);
			var infos = activity.HasBasicBonus && activity.IsBonused(no) ? config.GetVipBonusInfos() : config.GetBonusInfos();
			return role.CheckBonus(infos);
		}

		public static string CheckBonusTask(this ActivityComponent self, Role role, int activityId, int taskId)
		{
			var activity = role.GetActivity(activityId);
			if (activity == null || !activity.IsOpening())
				return ErrorCode.Activity_Expired;
			var config = activity.GetConfig();
			if (!activity.IsUnlock(config))
				return config.GetUnlockError();
			if (!activity.IsTaskFinish(taskId))
				return ErrorCode.Activity_NotFinish;
			// Group VIP activities decide VIP per task group, so they use their own check after
			// the finish test.
			if (activity is ActivityGroupVip groupVip)
				return CheckBonusTask(role, groupVip, taskId);
			if (activity.IsTaskBonused(taskId))
				return ErrorCode.Activity_Bonused;
			return role.CheckBonus(activity.GetTaskConfig(taskId).GetBonusInfos());
		}

		//与CheckBonusTask对应
		private static string CheckBonusTask(Role role, ActivityGroupVip activity, int taskId)
		{
			var config = activity.GetTaskConfig(taskId);
			// Same split as the promotion check, but VIP is tested with InVip for the task's group
			// rather than a single IsVip flag.
			if (!activity.InVip(config.Group))
			{
				if (!activity.HasBasicBonus)
					return ErrorCode.Activity_NoVip;
				if (activity.IsTaskBonused(taskId))
					return ErrorCode.Activity_NoVip2;
				return role.CheckBonus(config.GetBasicBonusInfo());
			}
			if (activity.IsTaskVipBonused(taskId))
				return ErrorCode.Activity_Bonused;
			var infos = activity.HasBasicBonus && activity.IsTaskBonused(taskId) ? config.GetVipBonusInfos() : config.GetBonusInfos();
			return role.CheckBonus(infos);
		}

		public static string CheckResetManual(this ActivityComponent self, Role role, Activity activity)
		{
			// Beyond the open check, the activity decides whether a manual reset is allowed.
			if (activity == null || !activity.IsOpening(true))
				return ErrorCode.Activity_Expired;
			return activity.CheckResetManual();
		}

		public static string CheckRemnantExchange(this ActivityComponent self, Role role, ActivityRemnantShop activity, int item)
		{
			if(activity == null || !activity.IsOpening(true))
				return ErrorCode.Activity_Expired;
			var player = role?.Player;
			if(player == null)
				return ErrorCode.Data_Error;
			// The item must belong to the remnant pool the player's collection points to, and each
			// item can be exchanged at most 3 times.
			var poolConfig = RemnantPoolConfigCategory.Instance.Get(player.GetCollectionPool());
			if(poolConfig == null || !poolConfig.HasCollection(item))
				return ErrorCode.Data_Error;
			var quantity = activity.GetQuantity(item);
			if(quantity >= 3)
				return ErrorCode.Activity_NoBuyTimes;
			if(!role.CheckCost(1130, 4000))
				return ErrorCode.NotEnough_Item;
			return null;
		}

		public static string CheckSupplyBonus(this ActivityComponent self, Role role, ActivitySupply activity, int no, int item)
		{
			if (activity == null || !activity.IsOpening(true))
				return ErrorCode.Activity_Expired;
			// Every supply claim needs the VIP upgrade first.
			if (!activity.IsVip)
				return ErrorCode.Activity_NoVip;
			if (no <= 0)
			{
				var configs = activity.GetConfigs();
				int purchasable = 0;
				var progress = activity.ProgValue;
				var maxNo = activity.GetMaxNo();
				var firstNo = activity.FirstUnBonusVip();
				// Uses the same scan as CMD_ACTIVITY_SUPPLY_BONUS but stops at the first eligible
				// number, since one is enough to allow the bulk claim.
				for (int i = firstNo; i <= maxNo; ++i)
				{
					if(configs.TryGetValue(i, out var config))
					{
						if(progress < config.Cond)
							break;
						if (activity.IsVipBonused(i))
							continue;
						if (activity.IsOptional(config))
							continue;
						++purchasable;
						break;
					}
				}
				if(purchasable <= 0)
					return ErrorCode.Activity_NoBonus;
			}
			else
			{
				if (activity.IsVipBonused(no))
					return ErrorCode.Activity_Bonused;
				if (!activity.IsFinish(no))
					return ErrorCode.Activity_NotFinish;
				var config = activity.GetConfig(no);
				if (config == null)
					return string.Empty;
				// An optional config must come with an item that is a valid custom choice of the
				// box named by its first reward's ClassId.
				if(activity.IsOptional(config))
				{
					var box = BoxConfigCategory.Instance.GetConfig(config.GetFirstBonus().ClassId);//箱子
					if(box.GetCustom(item) == null)
						return ErrorCode.Data_Error;
				}
			}
			return null;
		}

		public static string CheckBonusShareTask(this ActivityComponent self, Role role, World world, Activity activity, int group)
		{
			if(activity == null || !activity.IsOpening(true))
				return ErrorCode.Activity_Expired;
			var shareCat = activity.GetConfig().GetShareTaskCategory();
			if(shareCat == null || !shareCat.HasGroup(group))
				return string.Empty;
			// Only the next unclaimed task of the group is tested; for example, with bounds 11 to
			// 15 and tasks 11 and 12 claimed, task 13 must reach its Cond, and a search past 15
			// means the whole group is claimed.
			var (first, last) = shareCat.GetBounds(group);
			var bonusTask = Activity.ShareTaskBonusFlag.FirstFalse(activity, last, first);
			if(bonusTask > last)
				return ErrorCode.Activity_AllBonused;
			var taskCfg = shareCat.Get(bonusTask);
			if(taskCfg == null)
				return ErrorCode.Data_Error;
			if(activity.GetShareTaskProgress(world, group) < taskCfg.Cond)
				return ErrorCode.Activity_NotFinish;
			return null;
		}

		#endregion Check
	}
}
