/*
 * Inner handlers for figures in both directions between game servers and their zone. G2CS codes go
 * to static ZoneFigureComponentSystem methods with SingleComponent<ZoneFigureComponent>.Instance.
 * CS2G codes go to static FigureComponentSystem methods with
 * SingleComponent<FigureComponent>.Instance. Commands return an ETTask<DData> reply from Handle;
 * messages return a plain ETTask from Process and send nothing back.
 */
using ETModel;

namespace ETHotfix {
	/// <summary>
	/// The figures between the dists and their zone: a dist's queries and its changed figures (FigureComponentSystem's
	/// scan) go to the single ZoneFigureComponent; the zone's loads, listens and dirty lists to the dists' FigureComponent.
	/// </summary>
	public class CMD_G2CS_QUERY_FIGURES : AInnerCommand {
		public override ushort MsgID => IMSGID.CMD_G2CS_QUERY_FIGURES;

		public override ETTask<DData> Handle(DData args) {
			return ZoneFigureComponentSystem.CMD_G2CS_QUERY_FIGURES(SingleComponent<ZoneFigureComponent>.Instance, args);
		}
	}

	public class MSG_G2CS_SYNC_FIGURES : AInnerMessage {
		public override ushort MsgID => IMSGID.MSG_G2CS_SYNC_FIGURES;

		protected override ETTask Process(DData args) {
			return ZoneFigureComponentSystem.MSG_G2CS_SYNC_FIGURES(SingleComponent<ZoneFigureComponent>.Instance, args);
		}
	}

	public class CMD_G2CS_REFRESH_LATEST_FIGURES : AInnerCommand {
		public override ushort MsgID => IMSGID.CMD_G2CS_REFRESH_LATEST_FIGURES;

		public override ETTask<DData> Handle(DData args) {
			return ZoneFigureComponentSystem.CMD_G2CS_REFRESH_LATEST_FIGURES(SingleComponent<ZoneFigureComponent>.Instance, args);
		}
	}

	public class CMD_CS2G_LOAD_FIGURES : AInnerCommand {
		public override ushort MsgID => IMSGID.CMD_CS2G_LOAD_FIGURES;

		public override ETTask<DData> Handle(DData args) {
			// The zone's load request is answered by the game server's FigureComponent, not by the
			// zone component used above.
			return FigureComponentSystem.CMD_CS2G_LOAD_FIGURES(SingleComponent<FigureComponent>.Instance, args);
		}
	}

	public class MSG_CS2G_LISTEN_FIGURES : AInnerMessage {
		public override ushort MsgID => IMSGID.MSG_CS2G_LISTEN_FIGURES;

		protected override ETTask Process(DData args) {
			// LISTEN and DIRTY arrive as messages, so the zone gets no answer to either; only LOAD
			// and REFRESH_LATEST reply.
			return FigureComponentSystem.MSG_CS2G_LISTEN_FIGURES(SingleComponent<FigureComponent>.Instance, args);
		}
	}

	public class MSG_CS2G_DIRTY_FIGURES : AInnerMessage {
		public override ushort MsgID => IMSGID.MSG_CS2G_DIRTY_FIGURES;

		protected override ETTask Process(DData args) {
			return FigureComponentSystem.MSG_CS2G_DIRTY_FIGURES(SingleComponent<FigureComponent>.Instance, args);
		}
	}

	public class CMD_CS2G_REFRESH_LATEST_FIGURES : AInnerCommand {
		public override ushort MsgID => IMSGID.CMD_CS2G_REFRESH_LATEST_FIGURES;

		public override ETTask<DData> Handle(DData args) {
			return FigureComponentSystem.CMD_CS2G_REFRESH_LATEST_FIGURES(SingleComponent<FigureComponent>.Instance, args);
		}
	}

	/// <summary>
	/// A dist's role's new pvp power, for the zone's legion war points.
	/// </summary>
	public class MSG_G2CS_UPDATE_PVP_POWER : AInnerMessage {
		public override ushort MsgID => IMSGID.MSG_G2CS_UPDATE_PVP_POWER;

		protected override ETTask Process(DData args) {
			// The power update goes to the zone component like the other G2CS codes, as a message
			// with no reply.
			return ZoneFigureComponentSystem.MSG_G2CS_UPDATE_PVP_POWER(SingleComponent<ZoneFigureComponent>.Instance, args);
		}
	}
}
