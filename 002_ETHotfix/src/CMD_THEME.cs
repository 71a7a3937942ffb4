/*
 * Connects client message IDs to theme-activity handlers. Each RoleCommand subclass here reports
 * one MSGID constant from GetMsgID. Its ProcessCommand fetches the shared ThemeComponent singleton
 * and passes it, together with the calling role and the request arguments, to a static
 * ThemeComponentSystem method, then returns that method's task unchanged. None of the classes has
 * fields, so anything that must last between requests lives in the role or behind the singleton.
 * The singleton is looked up again on each request and never cached.
 */
using ETModel;

namespace ETHotfix
{
	/// <summary>
	/// Every class in this file has the same shape: a stateless command whose GetMsgID value names
	/// the request it serves and whose ProcessCommand forwards the work. To add one, report a new
	/// MSGID constant and pair it with a ThemeComponentSystem method that takes (ThemeComponent,
	/// Role, DData) and returns ETTask&lt;DData&gt;, as the call sites here require.
	/// </summary>
	public class CMD_THEME_BUY : RoleCommand
	{
		/// <summary>
		/// The return type is ushort, so any MSGID constant returned here has to convert to ushort,
		/// meaning 0 to 65535, for the code to compile.
		/// </summary>
		public override ushort GetMsgID()
		{
			return MSGID.CMD_THEME_BUY;
		}

		/// <summary>
		/// The method is not declared async. The handler's ETTask is handed back as it is, so its
		/// DData result, or its failure, reaches the caller directly with no extra state machine in
		/// between.
		/// </summary>
		public override ETTask<DData> ProcessCommand(Role role, DData args)
		{
			// The instance is read on each call instead of being kept in a field, so every request
			// uses whichever singleton is current at the moment it arrives.
			ThemeComponent self = ETModel.SingleComponent<ETModel.ThemeComponent>.Instance;
			return ThemeComponentSystem.CMD_THEME_BUY(self, role, args);
		}

	}
	public class CMD_THEME_BONUS : RoleCommand
	{
		public override ushort GetMsgID()
		{
			return MSGID.CMD_THEME_BONUS;
		}

		/// <summary>
		/// Both role and args pass through untouched. This class does no checks of its own, so any
		/// parsing or validation of the request is left entirely to the handler.
		/// </summary>
		public override ETTask<DData> ProcessCommand(Role role, DData args)
		{
			ThemeComponent self = ETModel.SingleComponent<ETModel.ThemeComponent>.Instance;
			return ThemeComponentSystem.CMD_THEME_BONUS(self, role, args);
		}

	}
	public class CMD_THEME_BONUS_FREE : RoleCommand
	{
		public override ushort GetMsgID()
		{
			return MSGID.CMD_THEME_BONUS_FREE;
		}

		/// <summary>
		/// Nothing in this class records that the request has run. Any once-only or counted limit
		/// on it can only come from the handler, through the role or the shared component.
		/// </summary>
		public override ETTask<DData> ProcessCommand(Role role, DData args)
		{
			ThemeComponent self = ETModel.SingleComponent<ETModel.ThemeComponent>.Instance;
			return ThemeComponentSystem.CMD_THEME_BONUS_FREE(self, role, args);
		}

	}
	public class CMD_THEME_TASK : RoleCommand
	{
		public override ushort GetMsgID()
		{
			return MSGID.CMD_THEME_TASK;
		}

		/// <summary>
		/// The reply sent for this message is whatever DData the handler's task completes with.
		/// This class neither adds to it nor reads it.
		/// </summary>
		public override ETTask<DData> ProcessCommand(Role role, DData args)
		{
			ThemeComponent self = ETModel.SingleComponent<ETModel.ThemeComponent>.Instance;
			return ThemeComponentSystem.CMD_THEME_TASK(self, role, args);
		}

	}
	public class CMD_THEME_SHOP : RoleCommand
	{
		public override ushort GetMsgID()
		{
			return MSGID.CMD_THEME_SHOP;
		}

		public override ETTask<DData> ProcessCommand(Role role, DData args)
		{
			ThemeComponent self = ETModel.SingleComponent<ETModel.ThemeComponent>.Instance;
			return ThemeComponentSystem.CMD_THEME_SHOP(self, role, args);
		}

	}
	public class CMD_THEME_SET_NEW : RoleCommand
	{
		public override ushort GetMsgID()
		{
			return MSGID.CMD_THEME_SET_NEW;
		}

		/// <summary>
		/// Like the commands around it, this one keeps no reference to the role after returning.
		/// The role is borrowed for the length of the handler call only.
		/// </summary>
		public override ETTask<DData> ProcessCommand(Role role, DData args)
		{
			ThemeComponent self = ETModel.SingleComponent<ETModel.ThemeComponent>.Instance;
			return ThemeComponentSystem.CMD_THEME_SET_NEW(self, role, args);
		}

	}
	public class CMD_THEME_TIMEMEMORY_VIEWED : RoleCommand
	{
		public override ushort GetMsgID()
		{
			return MSGID.CMD_THEME_TIMEMEMORY_VIEWED;
		}

		public override ETTask<DData> ProcessCommand(Role role, DData args)
		{
			ThemeComponent self = ETModel.SingleComponent<ETModel.ThemeComponent>.Instance;
			return ThemeComponentSystem.CMD_THEME_TIMEMEMORY_VIEWED(self, role, args);
		}

	}    
	public class CMD_THEME_SET_FAVOR_PASS : RoleCommand
	{
		public override ushort GetMsgID()
		{
			return MSGID.CMD_THEME_SET_FAVOR_PASS;
		}

		public override ETTask<DData> ProcessCommand(Role role, DData args)
		{
			ThemeComponent self = ETModel.SingleComponent<ETModel.ThemeComponent>.Instance;
			return ThemeComponentSystem.CMD_THEME_SET_FAVOR_PASS(self, role, args);
		}

	}	
	
	public class CMD_THEME_HERO_GRADE_FAVOR : RoleCommand
	{
		public override ushort GetMsgID()
		{
			return MSGID.CMD_THEME_HERO_GRADE_FAVOR;
		}

		public override ETTask<DData> ProcessCommand(Role role, DData args)
		{
			ThemeComponent self = ETModel.SingleComponent<ETModel.ThemeComponent>.Instance;
			return ThemeComponentSystem.CMD_THEME_HERO_GRADE_FAVOR(self, role, args);
		}

	}		
	public class CMD_THEME_RUSH_USE : RoleCommand
	{
		public override ushort GetMsgID()
		{
			return MSGID.CMD_THEME_RUSH_USE;
		}

		public override ETTask<DData> ProcessCommand(Role role, DData args)
		{
			ThemeComponent self = ETModel.SingleComponent<ETModel.ThemeComponent>.Instance;
			return ThemeComponentSystem.CMD_THEME_RUSH_USE(self, role, args);
		}

	}	
	public class CMD_THEME_HERO_DRAW : RoleCommand
	{
		public override ushort GetMsgID()
		{
			return MSGID.CMD_THEME_HERO_DRAW;
		}

		public override ETTask<DData> ProcessCommand(Role role, DData args)
		{
			ThemeComponent self = ETModel.SingleComponent<ETModel.ThemeComponent>.Instance;
			return ThemeComponentSystem.CMD_THEME_HERO_DRAW(self, role, args);
		}

	}	
	public class CMD_THEME_HERO_BATTLE : RoleCommand
	{
		public override ushort GetMsgID()
		{
			return MSGID.CMD_THEME_HERO_BATTLE;
		}

		public override ETTask<DData> ProcessCommand(Role role, DData args)
		{
			ThemeComponent self = ETModel.SingleComponent<ETModel.ThemeComponent>.Instance;
			return ThemeComponentSystem.CMD_THEME_HERO_BATTLE(self, role, args);
		}

	}
	
	public class CMD_THEME_HERO_JUMP : RoleCommand
	{
		public override ushort GetMsgID()
		{
			return MSGID.CMD_THEME_HERO_JUMP;
		}

		public override ETTask<DData> ProcessCommand(Role role, DData args)
		{
			ThemeComponent self = ETModel.SingleComponent<ETModel.ThemeComponent>.Instance;
			return ThemeComponentSystem.CMD_THEME_HERO_JUMP(self, role, args);
		}

	}
	
	public class CMD_THEME_HERO_BALANCE : RoleCommand
	{
		public override ushort GetMsgID()
		{
			return MSGID.CMD_THEME_HERO_BALANCE;
		}

		public override ETTask<DData> ProcessCommand(Role role, DData args)
		{
			ThemeComponent self = ETModel.SingleComponent<ETModel.ThemeComponent>.Instance;
			return ThemeComponentSystem.CMD_THEME_HERO_BALANCE(self, role, args);
		}

	}	
	public class CMD_THEME_HERO_QUICK_BATTLE : RoleCommand
	{
		public override ushort GetMsgID()
		{
			return MSGID.CMD_THEME_HERO_QUICK_BATTLE;
		}

		public override ETTask<DData> ProcessCommand(Role role, DData args)
		{
			ThemeComponent self = ETModel.SingleComponent<ETModel.ThemeComponent>.Instance;
			return ThemeComponentSystem.CMD_THEME_HERO_QUICK_BATTLE(self, role, args);
		}

	}	
	public class CMD_THEME_RANK_THUMB : RoleCommand
	{
		public override ushort GetMsgID()
		{
			return MSGID.CMD_THEME_RANK_THUMB;
		}

		public override ETTask<DData> ProcessCommand(Role role, DData args)
		{
			ThemeComponent self = ETModel.SingleComponent<ETModel.ThemeComponent>.Instance;
			return ThemeComponentSystem.CMD_THEME_RANK_THUMB(self, role, args);
		}

	}
	//---------------------------
	// 许愿屋
	//---------------------------
	public class CMD_THEME_WISH_DRAW_SET : RoleCommand 
	{
		public override ushort GetMsgID()
		{
			return MSGID.CMD_THEME_WISH_DRAW_SET;
		}

		/// <summary>
		/// The _SET command and the draw command of this group are separate messages. A choice
		/// stored by the first reaches the second only if the handler saves it on the role or the
		/// shared component, because these classes hold nothing between calls.
		/// </summary>
		public override ETTask<DData> ProcessCommand(Role role, DData args)
		{
			ThemeComponent self = ETModel.SingleComponent<ETModel.ThemeComponent>.Instance;
			return ThemeComponentSystem.CMD_THEME_WISH_DRAW_SET(self, role, args);
		}

	}
	public class CMD_THEME_WISH_DRAW : RoleCommand
	{
		public override ushort GetMsgID()
		{
			return MSGID.CMD_THEME_WISH_DRAW;
		}

		public override ETTask<DData> ProcessCommand(Role role, DData args)
		{
			ThemeComponent self = ETModel.SingleComponent<ETModel.ThemeComponent>.Instance;
			return ThemeComponentSystem.CMD_THEME_WISH_DRAW(self, role, args);
		}
	}
	public class CMD_THEME_SHAPE_DRAW : RoleCommand
	{
		public override ushort GetMsgID()
		{
			return MSGID.CMD_THEME_SHAPE_DRAW;
		}

		public override ETTask<DData> ProcessCommand(Role role, DData args)
		{
			ThemeComponent self = ETModel.SingleComponent<ETModel.ThemeComponent>.Instance;
			return ThemeComponentSystem.CMD_THEME_SHAPE_DRAW(self, role, args);
		}
	}
	public class CMD_THEME_THRONE_DRAW : RoleCommand
	{
		public override ushort GetMsgID()
		{
			return MSGID.CMD_THEME_THRONE_DRAW;
		}

		public override ETTask<DData> ProcessCommand(Role role, DData args)
		{
			ThemeComponent self = ETModel.SingleComponent<ETModel.ThemeComponent>.Instance;
			return ThemeComponentSystem.CMD_THEME_SHAPE_DRAW(self, role, args);
		}
	}
	public class CMD_THEME_WISH_TIMES_REWARD : RoleCommand
	{
		public override ushort GetMsgID()
		{
			return MSGID.CMD_THEME_WISH_TIMES_REWARD;
		}

		/// <summary>
		/// The forwarding here is identical to the draw commands above. Any condition for granting
		/// this reward, such as a reached count, has to be checked inside the handler.
		/// </summary>
		public override ETTask<DData> ProcessCommand(Role role, DData args)
		{
			ThemeComponent self = ETModel.SingleComponent<ETModel.ThemeComponent>.Instance;
			return ThemeComponentSystem.CMD_THEME_WISH_TIMES_REWARD(self, role, args);
		}

	}
	//---------------------------
	// 额度不足购买点数
	//---------------------------
	public class CMD_THEME_BUY_SCORE : RoleCommand
	{
		public override ushort GetMsgID()
		{
			return MSGID.CMD_THEME_BUY_SCORE;
		}

		/// <summary>
		/// The handler alone decides what is charged and what is granted for this request. The
		/// command passes no amount of its own beyond what is in args.
		/// </summary>
		public override ETTask<DData> ProcessCommand(Role role, DData args)
		{
			ThemeComponent self = ETModel.SingleComponent<ETModel.ThemeComponent>.Instance;
			return ThemeComponentSystem.CMD_THEME_BUY_SCORE(self, role, args);
		}

	}
	//---------------------------
	// 灵魂分配
	//---------------------------
	public class CMD_THEME_ASSIGN_SET : RoleCommand
	{
		public override ushort GetMsgID()
		{
			return MSGID.CMD_THEME_ASSIGN_SET;
		}

		/// <summary>
		/// ASSIGN_SET and ASSIGN_GET are independent messages. A value written through the first is
		/// visible to the second only by way of state the handlers keep on the role or the shared
		/// component.
		/// </summary>
		public override ETTask<DData> ProcessCommand(Role role, DData args)
		{
			ThemeComponent self = ETModel.SingleComponent<ETModel.ThemeComponent>.Instance;
			return ThemeComponentSystem.CMD_THEME_ASSIGN_SET(self, role, args);
		}

	}	
	public class CMD_THEME_ASSIGN_GET : RoleCommand
	{
		public override ushort GetMsgID()
		{
			return MSGID.CMD_THEME_ASSIGN_GET;
		}

		public override ETTask<DData> ProcessCommand(Role role, DData args)
		{
			ThemeComponent self = ETModel.SingleComponent<ETModel.ThemeComponent>.Instance;
			return ThemeComponentSystem.CMD_THEME_ASSIGN_GET(self, role, args);
		}

	}	
	//---------------------------
	// 狂挖宴
	//---------------------------
	public class CMD_CARNIVAL_DRAW : RoleCommand
	{
		public override ushort GetMsgID()
		{
			return MSGID.CMD_CARNIVAL_DRAW;
		}

		public override ETTask<DData> ProcessCommand(Role role, DData args)
		{
			ThemeComponent self = ETModel.SingleComponent<ETModel.ThemeComponent>.Instance;
			return ThemeComponentSystem.CMD_CARNIVAL_DRAW(self, role, args);
		}

	}
	public class CMD_CARNIVAL_CARD_START : RoleCommand
	{
		public override ushort GetMsgID()
		{
			return MSGID.CMD_CARNIVAL_CARD_START;
		}

		/// <summary>
		/// START, VERIFY and BALANCE of this card game arrive as three unrelated requests as far as
		/// these classes go. Any required order between them, such as verifying only after a start,
		/// must be enforced in the handlers.
		/// </summary>
		public override ETTask<DData> ProcessCommand(Role role, DData args)
		{
			ThemeComponent self = ETModel.SingleComponent<ETModel.ThemeComponent>.Instance;
			return ThemeComponentSystem.CMD_CARNIVAL_CARD_START(self, role, args);
		}

	}	
	public class CMD_CARNIVAL_CARD_VERIFY : RoleCommand
	{
		public override ushort GetMsgID()
		{
			return MSGID.CMD_CARNIVAL_CARD_VERIFY;
		}

		public override ETTask<DData> ProcessCommand(Role role, DData args)
		{
			ThemeComponent self = ETModel.SingleComponent<ETModel.ThemeComponent>.Instance;
			return ThemeComponentSystem.CMD_CARNIVAL_CARD_VERIFY(self, role, args);
		}

	}	
	public class CMD_CARNIVAL_CARD_BALANCE : RoleCommand
	{
		public override ushort GetMsgID()
		{
			return MSGID.CMD_CARNIVAL_CARD_BALANCE;
		}

		public override ETTask<DData> ProcessCommand(Role role, DData args)
		{
			ThemeComponent self = ETModel.SingleComponent<ETModel.ThemeComponent>.Instance;
			return ThemeComponentSystem.CMD_CARNIVAL_CARD_BALANCE(self, role, args);
		}

	}	
	public class CMD_CARNIVAL_CARD_BUY_TIMES : RoleCommand
	{
		public override ushort GetMsgID()
		{
			return MSGID.CMD_CARNIVAL_CARD_BUY_TIMES;
		}

		/// <summary>
		/// The handler decides the price and any purchase limit for the extra times. Nothing in
		/// this wrapper caps how often the message can be sent.
		/// </summary>
		public override ETTask<DData> ProcessCommand(Role role, DData args)
		{
			ThemeComponent self = ETModel.SingleComponent<ETModel.ThemeComponent>.Instance;
			return ThemeComponentSystem.CMD_CARNIVAL_CARD_BUY_TIMES(self, role, args);
		}

	}
	
	public class CMD_CARNIVAL_CARD_AUTO : RoleCommand
	{
		public override ushort GetMsgID()
		{
			return MSGID.CMD_CARNIVAL_CARD_AUTO;
		}

		public override ETTask<DData> ProcessCommand(Role role, DData args)
		{
			ThemeComponent self = ETModel.SingleComponent<ETModel.ThemeComponent>.Instance;
			return ThemeComponentSystem.CMD_CARNIVAL_CARD_AUTO(self, role, args);
		}

	}
	
	public class CMD_CARNIVAL_DUNGEON_BATTLE : RoleCommand
	{
		public override ushort GetMsgID()
		{
			return MSGID.CMD_CARNIVAL_DUNGEON_BATTLE;
		}

		/// <summary>
		/// The battle, jump and balance requests of this dungeon each fetch the singleton afresh. A
		/// client that sends them out of order still reaches the handlers, since nothing here gates
		/// them.
		/// </summary>
		public override ETTask<DData> ProcessCommand(Role role, DData args)
		{
			ThemeComponent self = ETModel.SingleComponent<ETModel.ThemeComponent>.Instance;
			return ThemeComponentSystem.CMD_CARNIVAL_DUNGEON_BATTLE(self, role, args);
		}

	}
	
	public class CMD_CARNIVAL_DUNGEON_JUMP : RoleCommand
	{
		public override ushort GetMsgID()
		{
			return MSGID.CMD_CARNIVAL_DUNGEON_JUMP;
		}

		public override ETTask<DData> ProcessCommand(Role role, DData args)
		{
			ThemeComponent self = ETModel.SingleComponent<ETModel.ThemeComponent>.Instance;
			return ThemeComponentSystem.CMD_CARNIVAL_DUNGEON_JUMP(self, role, args);
		}

	}
	
	public class CMD_CARNIVAL_DUNGEON_BALANCE : RoleCommand
	{
		public override ushort GetMsgID()
		{
			return MSGID.CMD_CARNIVAL_DUNGEON_BALANCE;
		}

		public override ETTask<DData> ProcessCommand(Role role, DData args)
		{
			ThemeComponent self = ETModel.SingleComponent<ETModel.ThemeComponent>.Instance;
			return ThemeComponentSystem.CMD_CARNIVAL_DUNGEON_BALANCE(self, role, args);
		}

	}	
	//---------------------------
	// 主题宣传片
	//---------------------------
	public class CMD_THEME_DISPLAY_BATTLE : RoleCommand
	{
		public override ushort GetMsgID()
		{
			return MSGID.CMD_THEME_DISPLAY_BATTLE;
		}

		/// <summary>
		/// The display battle, balance and reward commands repeat the start-then-settle split seen
		/// above. Any link between a battle and its later balance or reward has to be kept in
		/// stored state.
		/// </summary>
		public override ETTask<DData> ProcessCommand(Role role, DData args)
		{
			ThemeComponent self = ETModel.SingleComponent<ETModel.ThemeComponent>.Instance;
			return ThemeComponentSystem.CMD_THEME_DISPLAY_BATTLE(self, role, args);
		}

	}
	
	public class CMD_THEME_DISPLAY_BALANCE : RoleCommand
	{
		public override ushort GetMsgID()
		{
			return MSGID.CMD_THEME_DISPLAY_BALANCE;
		}

		public override ETTask<DData> ProcessCommand(Role role, DData args)
		{
			ThemeComponent self = ETModel.SingleComponent<ETModel.ThemeComponent>.Instance;
			return ThemeComponentSystem.CMD_THEME_DISPLAY_BALANCE(self, role, args);
		}

	}
	
	public class CMD_THEME_DISPLAY_REWARD : RoleCommand
	{
		public override ushort GetMsgID()
		{
			return MSGID.CMD_THEME_DISPLAY_REWARD;
		}

		public override ETTask<DData> ProcessCommand(Role role, DData args)
		{
			ThemeComponent self = ETModel.SingleComponent<ETModel.ThemeComponent>.Instance;
			return ThemeComponentSystem.CMD_THEME_DISPLAY_REWARD(self, role, args);
		}

	}

	//---------------------------
	// 集结拼图招聘
	//---------------------------
	public class CMD_RALLY_PUZZLE : RoleCommand
	{
		public override ushort GetMsgID()
		{
			return MSGID.CMD_RALLY_PUZZLE;
		}

		public override ETTask<DData> ProcessCommand(Role role, DData args)
		{
			ThemeComponent self = ETModel.SingleComponent<ETModel.ThemeComponent>.Instance;
			return ThemeComponentSystem.CMD_RALLY_PUZZLE(self, role, args);
		}

	}
	public class CMD_RALLY_DRAW_SET_FAVOR : RoleCommand
	{
		public override ushort GetMsgID()
		{
			return MSGID.CMD_RALLY_DRAW_SET_FAVOR;
		}

		public override ETTask<DData> ProcessCommand(Role role, DData args)
		{
			// Here the singleton is named without the ETModel prefix. The local is still declared
			// with the same ThemeComponent type as in the other commands, so the handler receives
			// an argument of the same type.
			ThemeComponent self = SingleComponent<ThemeComponent>.Instance;
			return ThemeComponentSystem.CMD_RALLY_DRAW_SET_FAVOR(self, role, args);
		}
	}		
	public class CMD_RALLY_DRAW : RoleCommand
	{
		public override ushort GetMsgID()
		{
			return MSGID.CMD_RALLY_DRAW;
		}

		public override ETTask<DData> ProcessCommand(Role role, DData args)
		{
			ThemeComponent self = ETModel.SingleComponent<ETModel.ThemeComponent>.Instance;
			// Same forwarding as the favour-setting command just above. Any favour chosen there
			// affects this draw only through state the handlers keep.
			return ThemeComponentSystem.CMD_RALLY_DRAW(self, role, args);
		}

	}
	public class CMD_RALLY_RUSH_BET : RoleCommand
	{
		public override ushort GetMsgID()
		{
			return MSGID.CMD_RALLY_RUSH_BET;
		}

		public override ETTask<DData> ProcessCommand(Role role, DData args)
		{
			ThemeComponent self = ETModel.SingleComponent<ETModel.ThemeComponent>.Instance;
			return ThemeComponentSystem.CMD_RALLY_RUSH_BET(self, role, args);
		}
	}		
	public class CMD_RALLY_RUSH_EASY : RoleCommand
	{
		public override ushort GetMsgID()
		{
			return MSGID.CMD_RALLY_RUSH_EASY;
		}

		public override ETTask<DData> ProcessCommand(Role role, DData args)
		{
			// This command uses the same unqualified singleton lookup as CMD_RALLY_DRAW_SET_FAVOR.
			// The rush bet, easy and seed requests are separate messages that share nothing inside
			// these classes.
			ThemeComponent self = SingleComponent<ThemeComponent>.Instance;
			return ThemeComponentSystem.CMD_RALLY_RUSH_EASY(self, role, args);
		}
	}		
	public class CMD_RALLY_RUSH_SEED : RoleCommand
	{
		public override ushort GetMsgID()
		{
			return MSGID.CMD_RALLY_RUSH_SEED;
		}

		public override ETTask<DData> ProcessCommand(Role role, DData args)
		{
			ThemeComponent self = SingleComponent<ThemeComponent>.Instance;
			return ThemeComponentSystem.CMD_RALLY_RUSH_SEED(self, role, args);
		}
	}		
	public class CMD_RALLY_BUY_PUZZLE : RoleCommand
	{
		public override ushort GetMsgID()
		{
			return MSGID.CMD_RALLY_BUY_PUZZLE;
		}

		public override ETTask<DData> ProcessCommand(Role role, DData args)
		{
			ThemeComponent self = SingleComponent<ThemeComponent>.Instance;
			// The handler decides what this purchase costs and what it yields. The wrapper only
			// supplies the singleton, the role and the untouched args.
			return ThemeComponentSystem.CMD_RALLY_BUY_PUZZLE(self, role, args);
		}
	}			
	
	public class CMD_RALLY_MATCH_ROLES : RoleCommand
	{
		public override ushort GetMsgID()
		{
			return MSGID.CMD_RALLY_MATCH_ROLES;
		}

		public override ETTask<DData> ProcessCommand(Role role, DData args)
		{
			// The rally-match commands that follow pass no opponent or target of their own.
			// Whatever role or match entry a request refers to has to be read by the handler from
			// args or from stored state.
			ThemeComponent self = ETModel.SingleComponent<ETModel.ThemeComponent>.Instance;
			return ThemeComponentSystem.CMD_RALLY_MATCH_ROLES(self, role, args);
		}
	}	
	public class CMD_RALLY_MATCH_WEAK : RoleCommand
	{
		public override ushort GetMsgID()
		{
			return MSGID.CMD_RALLY_MATCH_WEAK;
		}

		public override ETTask<DData> ProcessCommand(Role role, DData args)
		{
			ThemeComponent self = ETModel.SingleComponent<ETModel.ThemeComponent>.Instance;
			return ThemeComponentSystem.CMD_RALLY_MATCH_WEAK(self, role, args);
		}

	}	
	public class CMD_RALLY_MATCH_OPPONENT : RoleCommand
	{
		public override ushort GetMsgID()
		{
			return MSGID.CMD_RALLY_MATCH_OPPONENT;
		}

		public override ETTask<DData> ProcessCommand(Role role, DData args)
		{
			ThemeComponent self = ETModel.SingleComponent<ETModel.ThemeComponent>.Instance;
			return ThemeComponentSystem.CMD_RALLY_MATCH_OPPONENT(self, role, args);
		}

	}		
	
	public class CMD_RALLY_MATCH_CHALLENGE : RoleCommand
	{
		public override ushort GetMsgID()
		{
			return MSGID.CMD_RALLY_MATCH_CHALLENGE;
		}

		public override ETTask<DData> ProcessCommand(Role role, DData args)
		{
			ThemeComponent self = ETModel.SingleComponent<ETModel.ThemeComponent>.Instance;
			// A challenge and the opponent lookup before it are separate requests. Whether the
			// challenged opponent matches one offered earlier can only be checked by the handler
			// against stored state.
			return ThemeComponentSystem.CMD_RALLY_MATCH_CHALLENGE(self, role, args);
		}
	}	
	
	/// <summary>
	/// Ice and snow: selects or clears a wish-list reward.
	/// </summary>
	public class CMD_ICESNOW_WISH_SELECT : RoleCommand
	{
		public override ushort GetMsgID()
		{
			return MSGID.CMD_ICESNOW_WISH_SELECT;
		}

		public override ETTask<DData> ProcessCommand(Role role, DData args)
		{
			ThemeComponent self = ETModel.SingleComponent<ETModel.ThemeComponent>.Instance;
			return ThemeComponentSystem.CMD_ICESNOW_WISH_SELECT(self, role, args);
		}
	}

	/// <summary>
	/// Ice and snow dodgeball: starts a run (a new seed) with the chosen hero.
	/// </summary>
	public class CMD_ICESNOW_DODGEBALL_START : RoleCommand
	{
		public override ushort GetMsgID()
		{
			return MSGID.CMD_ICESNOW_DODGEBALL_START;
		}

		/// <summary>
		/// The seed made at start has to reach the balance handler through stored state or through
		/// args, since the command objects carry nothing from one call to the next.
		/// </summary>
		public override ETTask<DData> ProcessCommand(Role role, DData args)
		{
			ThemeComponent self = ETModel.SingleComponent<ETModel.ThemeComponent>.Instance;
			return ThemeComponentSystem.CMD_ICESNOW_DODGEBALL_START(self, role, args);
		}
	}

	/// <summary>
	/// Ice and snow dodgeball: scores the run of its seed.
	/// </summary>
	public class CMD_ICESNOW_DODGEBALL_BALANCE : RoleCommand
	{
		public override ushort GetMsgID()
		{
			return MSGID.CMD_ICESNOW_DODGEBALL_BALANCE;
		}

		public override ETTask<DData> ProcessCommand(Role role, DData args)
		{
			ThemeComponent self = ETModel.SingleComponent<ETModel.ThemeComponent>.Instance;
			return ThemeComponentSystem.CMD_ICESNOW_DODGEBALL_BALANCE(self, role, args);
		}
	}

	/// <summary>
	/// Ice and snow dodgeball: buys more runs with diamonds.
	/// </summary>
	public class CMD_ICESNOW_DODGEBALL_BUY : RoleCommand
	{
		public override ushort GetMsgID()
		{
			return MSGID.CMD_ICESNOW_DODGEBALL_BUY;
		}

		public override ETTask<DData> ProcessCommand(Role role, DData args)
		{
			ThemeComponent self = ETModel.SingleComponent<ETModel.ThemeComponent>.Instance;
			// The cost of each purchase and any daily limit are left to the handler. The wrapper
			// adds no check of its own.
			return ThemeComponentSystem.CMD_ICESNOW_DODGEBALL_BUY(self, role, args);
		}
	}

	/// <summary>
	/// Ice and snow draw: one or ten draws.
	/// </summary>
	public class CMD_ICESNOW_DRAW : RoleCommand
	{
		public override ushort GetMsgID()
		{
			return MSGID.CMD_ICESNOW_DRAW;
		}

		public override ETTask<DData> ProcessCommand(Role role, DData args)
		{
			ThemeComponent self = ETModel.SingleComponent<ETModel.ThemeComponent>.Instance;
			return ThemeComponentSystem.CMD_ICESNOW_DRAW(self, role, args);
		}
	}

	/// <summary>
	/// Ice and snow draw: switches the draw pool.
	/// </summary>
	public class CMD_ICESNOW_DRAW_CHANGE : RoleCommand
	{
		public override ushort GetMsgID()
		{
			return MSGID.CMD_ICESNOW_DRAW_CHANGE;
		}

		public override ETTask<DData> ProcessCommand(Role role, DData args)
		{
			ThemeComponent self = ETModel.SingleComponent<ETModel.ThemeComponent>.Instance;
			// Switching the pool and drawing are separate messages. A draw made after a switch
			// sees the new pool only because the handlers keep it on the role or the shared
			// component.
			return ThemeComponentSystem.CMD_ICESNOW_DRAW_CHANGE(self, role, args);
		}
	}

	/// <summary>
	/// Ice and snow house: refreshes a diamond task.
	/// </summary>
	public class CMD_ICESNOW_HOUSE_REFRESH : RoleCommand
	{
		public override ushort GetMsgID()
		{
			return MSGID.CMD_ICESNOW_HOUSE_REFRESH;
		}

		public override ETTask<DData> ProcessCommand(Role role, DData args)
		{
			ThemeComponent self = ETModel.SingleComponent<ETModel.ThemeComponent>.Instance;
			return ThemeComponentSystem.CMD_ICESNOW_HOUSE_REFRESH(self, role, args);
		}
	}

	/// <summary>
	/// Ice and snow house: takes the stored diamonds.
	/// </summary>
	public class CMD_ICESNOW_HOUSE_BOX : RoleCommand
	{
		public override ushort GetMsgID()
		{
			return MSGID.CMD_ICESNOW_HOUSE_BOX;
		}

		public override ETTask<DData> ProcessCommand(Role role, DData args)
		{
			ThemeComponent self = ETModel.SingleComponent<ETModel.ThemeComponent>.Instance;
			// The amount handed over is worked out in the handler from stored state. This command
			// sends no amount of its own.
			return ThemeComponentSystem.CMD_ICESNOW_HOUSE_BOX(self, role, args);
		}
	}

	/// <summary>
	/// Ice and snow VIP: takes the collected reward.
	/// </summary>
	public class CMD_ICESNOW_VIP_REC : RoleCommand
	{
		public override ushort GetMsgID()
		{
			return MSGID.CMD_ICESNOW_VIP_REC;
		}

		public override ETTask<DData> ProcessCommand(Role role, DData args)
		{
			ThemeComponent self = ETModel.SingleComponent<ETModel.ThemeComponent>.Instance;
			return ThemeComponentSystem.CMD_ICESNOW_VIP_REC(self, role, args);
		}
	}

	/// <summary>
	/// Spring outing VIP: takes the collected reward.
	/// </summary>
	public class CMD_SPRINGOUTING_VIP_REC : RoleCommand
	{
		public override ushort GetMsgID()
		{
			return MSGID.CMD_SPRINGOUTING_VIP_REC;
		}

		public override ETTask<DData> ProcessCommand(Role role, DData args)
		{
			ThemeComponent self = ETModel.SingleComponent<ETModel.ThemeComponent>.Instance;
			return ThemeComponentSystem.CMD_SPRINGOUTING_VIP_REC(self, role, args);
		}
	}

	/// <summary>
	/// Spring outing draw: one or ten draws.
	/// </summary>
	public class CMD_SPRINGOUTING_DRAW : RoleCommand
	{
		public override ushort GetMsgID()
		{
			return MSGID.CMD_SPRINGOUTING_DRAW;
		}

		public override ETTask<DData> ProcessCommand(Role role, DData args)
		{
			ThemeComponent self = ETModel.SingleComponent<ETModel.ThemeComponent>.Instance;
			return ThemeComponentSystem.CMD_SPRINGOUTING_DRAW(self, role, args);
		}
	}

	/// <summary>
	/// Spring outing draw: switches the draw pool.
	/// </summary>
	public class CMD_SPRINGOUTING_DRAW_CHANGE : RoleCommand
	{
		public override ushort GetMsgID()
		{
			return MSGID.CMD_SPRINGOUTING_DRAW_CHANGE;
		}

		public override ETTask<DData> ProcessCommand(Role role, DData args)
		{
			ThemeComponent self = ETModel.SingleComponent<ETModel.ThemeComponent>.Instance;
			return ThemeComponentSystem.CMD_SPRINGOUTING_DRAW_CHANGE(self, role, args);
		}
	}

	/// <summary>
	/// Spring outing: selects or clears a wish-list reward.
	/// </summary>
	public class CMD_SPRINGOUTING_WISH_SELECT : RoleCommand
	{
		public override ushort GetMsgID()
		{
			return MSGID.CMD_SPRINGOUTING_WISH_SELECT;
		}

		public override ETTask<DData> ProcessCommand(Role role, DData args)
		{
			ThemeComponent self = ETModel.SingleComponent<ETModel.ThemeComponent>.Instance;
			return ThemeComponentSystem.CMD_SPRINGOUTING_WISH_SELECT(self, role, args);
		}
	}

	/// <summary>
	/// Spring outing paper kite: starts a run (a new seed).
	/// </summary>
	public class CMD_SPRINGOUTING_PAPERKITE_START : RoleCommand
	{
		public override ushort GetMsgID()
		{
			return MSGID.CMD_SPRINGOUTING_PAPERKITE_START;
		}

		public override ETTask<DData> ProcessCommand(Role role, DData args)
		{
			ThemeComponent self = ETModel.SingleComponent<ETModel.ThemeComponent>.Instance;
			// As with dodgeball, the start, balance and auto commands of the paper kite game meet
			// only through state behind the handlers. A balance request with no prior start is
			// still forwarded.
			return ThemeComponentSystem.CMD_SPRINGOUTING_PAPERKITE_START(self, role, args);
		}
	}

	/// <summary>
	/// Spring outing paper kite: scores the run of its seed.
	/// </summary>
	public class CMD_SPRINGOUTING_PAPERKITE_BALANCE : RoleCommand
	{
		public override ushort GetMsgID()
		{
			return MSGID.CMD_SPRINGOUTING_PAPERKITE_BALANCE;
		}

		public override ETTask<DData> ProcessCommand(Role role, DData args)
		{
			ThemeComponent self = ETModel.SingleComponent<ETModel.ThemeComponent>.Instance;
			return ThemeComponentSystem.CMD_SPRINGOUTING_PAPERKITE_BALANCE(self, role, args);
		}
	}

	/// <summary>
	/// Spring outing paper kite: buys more runs with diamonds.
	/// </summary>
	public class CMD_SPRINGOUTING_PAPERKITE_BUY : RoleCommand
	{
		public override ushort GetMsgID()
		{
			return MSGID.CMD_SPRINGOUTING_PAPERKITE_BUY;
		}

		public override ETTask<DData> ProcessCommand(Role role, DData args)
		{
			ThemeComponent self = ETModel.SingleComponent<ETModel.ThemeComponent>.Instance;
			return ThemeComponentSystem.CMD_SPRINGOUTING_PAPERKITE_BUY(self, role, args);
		}
	}

	/// <summary>
	/// Spring outing paper kite: plays a run automatically.
	/// </summary>
	public class CMD_SPRINGOUTING_PAPERKITE_AUTO : RoleCommand
	{
		public override ushort GetMsgID()
		{
			return MSGID.CMD_SPRINGOUTING_PAPERKITE_AUTO;
		}

		public override ETTask<DData> ProcessCommand(Role role, DData args)
		{
			ThemeComponent self = ETModel.SingleComponent<ETModel.ThemeComponent>.Instance;
			// The automatic run goes through the same entry shape as a manual one. How it differs
			// from start followed by balance is decided inside the handler.
			return ThemeComponentSystem.CMD_SPRINGOUTING_PAPERKITE_AUTO(self, role, args);
		}
	}

	/// <summary>
	/// Theme boss: fights the boss.
	/// </summary>
	public class CMD_THEME_BOSS_BATTLE : RoleCommand
	{
		public override ushort GetMsgID()
		{
			return MSGID.CMD_THEME_BOSS_BATTLE;
		}

		public override ETTask<DData> ProcessCommand(Role role, DData args)
		{
			ThemeComponent self = ETModel.SingleComponent<ETModel.ThemeComponent>.Instance;
			// Battle, sweep, receive and sync of the theme boss are four separate messages. The
			// damage figures they depend on are shared only through the singleton and the role.
			return ThemeComponentSystem.CMD_THEME_BOSS_BATTLE(self, role, args);
		}
	}

	/// <summary>
	/// Theme boss: sweeps with the best damage.
	/// </summary>
	public class CMD_THEME_BOSS_SWEEP : RoleCommand
	{
		public override ushort GetMsgID()
		{
			return MSGID.CMD_THEME_BOSS_SWEEP;
		}

		public override ETTask<DData> ProcessCommand(Role role, DData args)
		{
			ThemeComponent self = ETModel.SingleComponent<ETModel.ThemeComponent>.Instance;
			return ThemeComponentSystem.CMD_THEME_BOSS_SWEEP(self, role, args);
		}
	}

	/// <summary>
	/// Theme boss: takes the server damage rewards reached.
	/// </summary>
	public class CMD_THEME_BOSS_RECEIVE : RoleCommand
	{
		public override ushort GetMsgID()
		{
			return MSGID.CMD_THEME_BOSS_RECEIVE;
		}

		public override ETTask<DData> ProcessCommand(Role role, DData args)
		{
			ThemeComponent self = ETModel.SingleComponent<ETModel.ThemeComponent>.Instance;
			return ThemeComponentSystem.CMD_THEME_BOSS_RECEIVE(self, role, args);
		}
	}

	/// <summary>
	/// Theme boss: copies the server's boss figures into the role's theme.
	/// </summary>
	public class CMD_THEME_BOSS_SYNC : RoleCommand
	{
		public override ushort GetMsgID()
		{
			return MSGID.CMD_THEME_BOSS_SYNC;
		}

		public override ETTask<DData> ProcessCommand(Role role, DData args)
		{
			ThemeComponent self = ETModel.SingleComponent<ETModel.ThemeComponent>.Instance;
			// A sync request changes nothing in this class. Every effect of it happens in the
			// handler, on the role and on the component it is given.
			return ThemeComponentSystem.CMD_THEME_BOSS_SYNC(self, role, args);
		}
	}

	/// <summary>
	/// Valentine questions: starts a round.
	/// </summary>
	public class CMD_VALENTINE_QUESTION_START : RoleCommand
	{
		public override ushort GetMsgID()
		{
			return MSGID.CMD_VALENTINE_QUESTION_START;
		}

		public override ETTask<DData> ProcessCommand(Role role, DData args)
		{
			ThemeComponent self = ETModel.SingleComponent<ETModel.ThemeComponent>.Instance;
			// START, VERIFY and BALANCE of the question round are unlinked here. Question order
			// and the scoring of answers rely entirely on state the handlers store between these
			// requests.
			return ThemeComponentSystem.CMD_VALENTINE_QUESTION_START(self, role, args);
		}
	}

	/// <summary>
	/// Valentine questions: answers the current question.
	/// </summary>
	public class CMD_VALENTINE_QUESTION_VERIFY : RoleCommand
	{
		public override ushort GetMsgID()
		{
			return MSGID.CMD_VALENTINE_QUESTION_VERIFY;
		}

		public override ETTask<DData> ProcessCommand(Role role, DData args)
		{
			ThemeComponent self = ETModel.SingleComponent<ETModel.ThemeComponent>.Instance;
			return ThemeComponentSystem.CMD_VALENTINE_QUESTION_VERIFY(self, role, args);
		}
	}

	/// <summary>
	/// Valentine questions: settles the round.
	/// </summary>
	public class CMD_VALENTINE_QUESTION_BALANCE : RoleCommand
	{
		public override ushort GetMsgID()
		{
			return MSGID.CMD_VALENTINE_QUESTION_BALANCE;
		}

		public override ETTask<DData> ProcessCommand(Role role, DData args)
		{
			ThemeComponent self = ETModel.SingleComponent<ETModel.ThemeComponent>.Instance;
			return ThemeComponentSystem.CMD_VALENTINE_QUESTION_BALANCE(self, role, args);
		}
	}

	/// <summary>
	/// Valentine questions: buys more rounds with diamonds.
	/// </summary>
	public class CMD_VALENTINE_QUESTION_BUY_TIMES : RoleCommand
	{
		public override ushort GetMsgID()
		{
			return MSGID.CMD_VALENTINE_QUESTION_BUY_TIMES;
		}

		public override ETTask<DData> ProcessCommand(Role role, DData args)
		{
			ThemeComponent self = ETModel.SingleComponent<ETModel.ThemeComponent>.Instance;
			// The handler decides the price and limit for the extra rounds. The wrapper passes
			// args through as they are.
			return ThemeComponentSystem.CMD_VALENTINE_QUESTION_BUY_TIMES(self, role, args);
		}
	}

	/// <summary>
	/// Rally match: takes a round's star boxes.
	/// </summary>
	public class CMD_RALLY_MATCH_STARBOX : RoleCommand
	{
		public override ushort GetMsgID()
		{
			return MSGID.CMD_RALLY_MATCH_STARBOX;
		}

		public override ETTask<DData> ProcessCommand(Role role, DData args)
		{
			ThemeComponent self = ETModel.SingleComponent<ETModel.ThemeComponent>.Instance;
			// Which round's boxes are taken comes from args as the handler reads them. The wrapper
			// adds no round of its own.
			return ThemeComponentSystem.CMD_RALLY_MATCH_STARBOX(self, role, args);
		}
	}

	/// <summary>
	/// Rally match: the role's own rank.
	/// </summary>
	public class CMD_RALLY_MATCH_SELFRANK : RoleCommand
	{
		public override ushort GetMsgID()
		{
			return MSGID.CMD_RALLY_MATCH_SELFRANK;
		}

		public override ETTask<DData> ProcessCommand(Role role, DData args)
		{
			ThemeComponent self = ETModel.SingleComponent<ETModel.ThemeComponent>.Instance;
			// The reply comes entirely from the handler's DData. This class does not filter or
			// reshape it.
			return ThemeComponentSystem.CMD_RALLY_MATCH_SELFRANK(self, role, args);
		}
	}

	/// <summary>
	/// Rally match: the first place's figure.
	/// </summary>
	public class CMD_RALLY_MATCH_MODEL : RoleCommand
	{
		public override ushort GetMsgID()
		{
			return MSGID.CMD_RALLY_MATCH_MODEL;
		}

		public override ETTask<DData> ProcessCommand(Role role, DData args)
		{
			ThemeComponent self = ETModel.SingleComponent<ETModel.ThemeComponent>.Instance;
			// Like every command in this file, this one takes the singleton at call time and
			// returns the handler's task unchanged.
			return ThemeComponentSystem.CMD_RALLY_MATCH_MODEL(self, role, args);
		}
	}
}
