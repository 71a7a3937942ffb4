/*
 * Sets up NetInnerComponent for inner TCP traffic. Both awake variants record App.AppType, install
 * a MongoPacker and an InnerMessageDispatcher, and then call the TCP Awake overload; the endpoint
 * variant also passes its IPEndPoint through. The Load system recreates only the packer and
 * dispatcher. The Update system forwards every tick.
 */
using System.Net;
using ETModel;

namespace ETHotfix
{
	[ObjectSystem]
	public class NetInnerComponentAwakeSystem : AwakeSystem<NetInnerComponent>
	{
		public override void Awake(NetInnerComponent self)
		{
			self.Awake();
		}
	}
	[ObjectSystem]
	public class NetInnerComponentAwakeSystem2 : AwakeSystem<NetInnerComponent, IPEndPoint>
	{
		public override void Awake(NetInnerComponent self,IPEndPoint iPEndPoint)
		{
			self.Awake(iPEndPoint);
		}
	}
	[ObjectSystem]
	public class NetInnerComponentLoadSystem : LoadSystem<NetInnerComponent>
	{
		public override void Load(NetInnerComponent self)
		{
			// Only the packer and dispatcher are replaced here. AppType and the network state set
			// up in Awake stay as they are.
			self.MessagePacker = new MongoPacker();
			self.MessageDispatcher = new InnerMessageDispatcher();
		}
	}

    [ObjectSystem]
    public class NetInnerComponentUpdateSystem : UpdateSystem<NetInnerComponent>
    {
        public override void Update(NetInnerComponent self)
        {
            self.Update();
        }
    }
 

    public static class NetInnerComponentHelper
	{
		public static void Awake(this NetInnerComponent self)
		{
			// AppType is set before the packer, dispatcher and network start, so it is in place
			// before any traffic arrives.
			self.AppType = App.AppType;

			self.MessagePacker = new MongoPacker();
			self.MessageDispatcher = new InnerMessageDispatcher();
			self.Awake(NetworkProtocol.TCP, 4);
		}

		public static void Awake(this NetInnerComponent self, IPEndPoint iPEndPoint)
		{
			self.AppType = App.AppType;

			self.MessagePacker = new MongoPacker();
			self.MessageDispatcher = new InnerMessageDispatcher();
			self.Awake(NetworkProtocol.TCP, iPEndPoint, 4);
		}

        public static void Update(this NetInnerComponent self)
		{
			self.Update();
		}
	}
}
