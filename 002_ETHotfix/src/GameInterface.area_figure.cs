/*
 * Inner handlers for figures at the area level, all forwarding to static AreaFigureComponentSystem
 * methods with SingleComponent<AreaFigureComponent>.Instance. Commands derive from AInnerCommand
 * and return ETTask<DData> from a public Handle, so their caller gets a reply. Messages derive
 * from AInnerMessage and return a plain ETTask from a protected Process, so they carry no reply.
 * G2AS codes come from the game servers, AS2AS codes from other area servers.
 */
using ETModel;

namespace ETHotfix {
	/// <summary>
	/// A dist's figure queries and changed figures (FigureComponentSystem) go to its area's single AreaFigureComponent.
	/// </summary>
	public class CMD_G2AS_QUERY_FIGURES : AInnerCommand {
		public override ushort MsgID => IMSGID.CMD_G2AS_QUERY_FIGURES;

		public override ETTask<DData> Handle(DData args) {
			return AreaFigureComponentSystem.CMD_G2AS_QUERY_FIGURES(SingleComponent<AreaFigureComponent>.Instance, args);
		}
	}

	public class MSG_G2AS_SYNC_FIGURES : AInnerMessage {
		public override ushort MsgID => IMSGID.MSG_G2AS_SYNC_FIGURES;

		/// <summary>
		/// The sync is a message, so the sending game server gets no DData back to confirm the
		/// figures were stored.
		/// </summary>
		protected override ETTask Process(DData args) {
			return AreaFigureComponentSystem.MSG_G2AS_SYNC_FIGURES(SingleComponent<AreaFigureComponent>.Instance, args);
		}
	}

	public class CMD_G2AS_REFRESH_LATEST_FIGURES : AInnerCommand {
		public override ushort MsgID => IMSGID.CMD_G2AS_REFRESH_LATEST_FIGURES;

		public override ETTask<DData> Handle(DData args) {
			return AreaFigureComponentSystem.CMD_G2AS_REFRESH_LATEST_FIGURES(SingleComponent<AreaFigureComponent>.Instance, args);
		}
	}

	/// <summary>
	/// The area master's answers to the other members of its region: their loads and refreshes, and its dirty figures (10002).
	/// </summary>
	public class CMD_AS2AS_LOAD_FIGURES : AInnerCommand {
		public override ushort MsgID => IMSGID.CMD_AS2AS_LOAD_FIGURES;

		public override ETTask<DData> Handle(DData args) {
			return AreaFigureComponentSystem.CMD_AS2AS_LOAD_FIGURES(SingleComponent<AreaFigureComponent>.Instance, args);
		}
	}

	public class CMD_AS2AS_REFRESH_LATEST_FIGURES : AInnerCommand {
		public override ushort MsgID => IMSGID.CMD_AS2AS_REFRESH_LATEST_FIGURES;

		public override ETTask<DData> Handle(DData args) {
			return AreaFigureComponentSystem.CMD_AS2AS_REFRESH_LATEST_FIGURES(SingleComponent<AreaFigureComponent>.Instance, args);
		}
	}

	/// <summary>
	/// As a message, the dirty notice returns no answer to its sender, unlike the load and refresh
	/// commands above it.
	/// </summary>
	public class MSG_AS2AS_FIGURES_DIRTY : AInnerMessage {
		public override ushort MsgID => IMSGID.MSG_AS2AS_FIGURES_DIRTY;

		protected override ETTask Process(DData args) {
			return AreaFigureComponentSystem.MSG_AS2AS_FIGURES_DIRTY(SingleComponent<AreaFigureComponent>.Instance, args);
		}
	}
}
