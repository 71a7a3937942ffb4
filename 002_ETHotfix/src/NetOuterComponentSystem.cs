/*
 * Sets up the outer network component: on awake it installs a protobuf packer and outer
 * dispatcher, then opens TCP on the given endpoint; on hotfix load it swaps in new ones; every
 * update ticks the component.
 */
using System.Net;
using ETModel;

namespace ETHotfix
{
	[ObjectSystem]
	public class NetOuterComponentAwakeSystem : AwakeSystem<NetOuterComponent, IPEndPoint>
	{
		public override void Awake(NetOuterComponent self, IPEndPoint ipEndPoint)
		{
			self.MessagePacker = new ProtobufPacker();
			self.MessageDispatcher = new OuterMessageDispatcher();
			self.Awake(NetworkProtocol.TCP, ipEndPoint, 2);
		}
	}

	[ObjectSystem]
	public class NetOuterComponentLoadSystem : LoadSystem<NetOuterComponent>
	{
		public override void Load(NetOuterComponent self)
		{
			// Fresh instances come from the reloaded assembly, so later messages are handled by
			// the reloaded code.
			self.MessagePacker = new ProtobufPacker();
			self.MessageDispatcher = new OuterMessageDispatcher();
		}
	}

	[ObjectSystem]
	public class NetOuterComponentUpdateSystem : UpdateSystem<NetOuterComponent>
	{
		public override void Update(NetOuterComponent self)
		{
			self.Update();
		}
	}
}
