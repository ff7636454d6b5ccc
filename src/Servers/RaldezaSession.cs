using SuperSocket.SocketBase;
using SuperSocket.SocketBase.Protocol;

namespace SensorHub.Servers
{
    /// 设备会话
    public class RaldezaSession : AppSession<RaldezaSession, StringRequestInfo>
    {
        /// 设备（集中器）地址：对端的 IP 和端口
        public string HubAddr
        {
            get { return RemoteEndPoint.ToString(); }
        }
    }
}
