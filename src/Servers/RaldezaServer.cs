/*
 * Binds the server to RaldezaSession and gives each connection its own RaldezaReceiveFilter, so
 * partial requests from different devices never mix.
 */
using SuperSocket.SocketBase;
using SuperSocket.SocketBase.Protocol;

namespace SensorHub.Servers
{
    /// 设备服务器：HTTP 请求经 RaldezaReceiveFilter 过滤后按路径分派命令
    public class RaldezaServer : AppServer<RaldezaSession, StringRequestInfo>
    {
        public RaldezaServer()
            : base(new DefaultReceiveFilterFactory<RaldezaReceiveFilter, StringRequestInfo>())
        {
        }
    }
}
