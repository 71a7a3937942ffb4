/*
 * Sets up WebOuterComponent for outer web traffic. Awake with an endpoint starts on a wildcard
 * HTTP prefix, then installs a protobuf packer, an OuterMessageDispatcher and a protobuf
 * multi-packet handler. The Load system reinstalls those three objects, and the Update system
 * forwards every tick.
 */
using System.Net;
using ETModel;

namespace ETHotfix
{

    [ObjectSystem]
    public class WebOuterComponentAwakeSystem2 : AwakeSystem<WebOuterComponent, IPEndPoint>
    {
        public override void Awake(WebOuterComponent self, IPEndPoint iPEndPoint)
        {
            self.Awake(self.Protocol, $"http://*:{iPEndPoint.Port + 2}/", 2);
            self.MessagePacker = new ProtobufPacker();
            self.MessageDispatcher = new OuterMessageDispatcher();
            self.MultiPacketHandler = new ProtobufMultiPacket();
        }
    }


    [ObjectSystem]
    public class WebOuterComponentLoadSystem : LoadSystem<WebOuterComponent>
    {
        public override void Load(WebOuterComponent self)
        {
            // These are the same three objects Awake installs, so after a load the component
            // handles messages exactly as it did after creation.
            self.MessagePacker = new ProtobufPacker();
            self.MessageDispatcher = new OuterMessageDispatcher();
            self.MultiPacketHandler = new ProtobufMultiPacket();
        }
    }

    [ObjectSystem]
    public class WebOuterComponentUpdateSystem : UpdateSystem<WebOuterComponent>
    {
        public override void Update(WebOuterComponent self)
        {
            self.Update();
        }
    }
}
