// SuperSocket 1.6 的替代品（stand-in）：本地注册源没有 SuperSocket 包，这里只实现本项目调用到的成员，
// 是一个真实的 TCP 服务器（TcpListener），每个连接一个会话和一个接收过滤器，按请求的 Key 分派命令。
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using SuperSocket.SocketBase.Command;
using SuperSocket.SocketBase.Logging;
using SuperSocket.SocketBase.Protocol;

namespace SuperSocket.SocketBase.Protocol
{
    public interface IRequestInfo
    {
        string Key { get; }
    }

    public class StringRequestInfo : IRequestInfo
    {
        public StringRequestInfo(string key, string body, string[] parameters)
        {
            Key = key;
            Body = body;
            Parameters = parameters;
        }

        public string Key { get; private set; }
        public string Body { get; private set; }
        public string[] Parameters { get; private set; }
    }

    /// 返回一个完整请求，请求未完整时返回 null；rest 为本段末尾属于下一个请求的字节数
    public interface IReceiveFilter<TRequestInfo>
    {
        /// <summary>
        /// SuperSocket 1.6 declares Filter with an extra toBeCopied flag before rest, and its
        /// interface also has LeftBufferSize, NextReceiveFilter, State and Reset; this stub has
        /// only Filter.
        /// </summary>
        TRequestInfo Filter(byte[] readBuffer, int offset, int length, out int rest);
    }

    public interface IReceiveFilterFactory<TRequestInfo>
    {
        IReceiveFilter<TRequestInfo> CreateFilter();
    }

    /// 每个会话新建一个过滤器
    public class DefaultReceiveFilterFactory<TReceiveFilter, TRequestInfo> : IReceiveFilterFactory<TRequestInfo>
        where TReceiveFilter : IReceiveFilter<TRequestInfo>, new()
    {
        public IReceiveFilter<TRequestInfo> CreateFilter()
        {
            return new TReceiveFilter();
        }
    }
}

namespace SuperSocket.SocketBase.Command
{
    public abstract class CommandBase<TAppSession, TRequestInfo>
    {
        public virtual string Name { get { return GetType().Name; } }

        public abstract void ExecuteCommand(TAppSession session, TRequestInfo requestInfo);
    }
}

namespace SuperSocket.SocketBase.Logging
{
    public interface ILog
    {
        /// <summary>
        /// This ILog has only Info and Error; the SuperSocket 1.6 ILog also offers Debug, Warn,
        /// Fatal, format overloads and enabled flags.
        /// </summary>
        void Info(string message);
        void Error(string message);
    }

    /// 带时间和级别写到控制台
    public class ConsoleLog : ILog
    {
        public void Info(string message) { Write("INFO", message); }
        public void Error(string message) { Write("ERROR", message); }

        private static void Write(string level, string message)
        {
            // Writes straight to the console, whereas SuperSocket 1.6 logs through log4net by
            // default.
            Console.WriteLine(DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + " [" + level + "] " + message);
        }
    }
}

namespace SuperSocket.SocketBase
{
    public class AppSession<TAppSession, TRequestInfo>
    {
        private TcpClient client;

        public string SessionID { get; private set; }
        public ILog Logger { get; private set; }
        public IPEndPoint RemoteEndPoint { get; private set; }
        internal bool Closed { get; private set; }

        internal void Initialize(TcpClient client, ILog logger)
        {
            this.client = client;
            SessionID = Guid.NewGuid().ToString();
            Logger = logger;
            RemoteEndPoint = (IPEndPoint)client.Client.RemoteEndPoint;
        }

        public void Send(string message)
        {
            byte[] data = Encoding.UTF8.GetBytes(message);
            Send(data, 0, data.Length);
        }

        /// 会话关闭后发送不做任何事
        public void Send(byte[] data, int offset, int length)
        {
            if (!Closed)
                client.GetStream().Write(data, offset, length);
        }

        public void Close()
        {
            Closed = true;
            client.Close();
        }

        internal int Receive(byte[] buffer)
        {
            return Closed ? 0 : client.GetStream().Read(buffer, 0, buffer.Length);
        }
    }

    public class AppServer<TAppSession, TRequestInfo>
        where TAppSession : AppSession<TAppSession, TRequestInfo>, new()
        where TRequestInfo : class, IRequestInfo
    {
        private readonly IReceiveFilterFactory<TRequestInfo> filterFactory;
        private readonly ILog logger = new ConsoleLog();
        private Dictionary<string, CommandBase<TAppSession, TRequestInfo>> commands;
        private TcpListener listener;

        public AppServer(IReceiveFilterFactory<TRequestInfo> receiveFilterFactory)
        {
            filterFactory = receiveFilterFactory;
        }

        public bool Setup(int port)
        {
            listener = new TcpListener(IPAddress.Any, port);
            // 在服务器自身的程序集里找命令类
            commands = GetType().Assembly.GetTypes()
                .Where(t => !t.IsAbstract && typeof(CommandBase<TAppSession, TRequestInfo>).IsAssignableFrom(t))
                .Select(t => (CommandBase<TAppSession, TRequestInfo>)Activator.CreateInstance(t))
                .ToDictionary(c => c.Name);
            return true;
        }

        public bool Start()
        {
            try
            {
                listener.Start();
            }
            catch (SocketException e)
            {
                logger.Error("监听失败：" + e.Message);
                return false;
            }
            new Thread(Accept) { IsBackground = true }.Start();
            return true;
        }

        private void Accept()
        {
            while (true)
            {
                TcpClient client = listener.AcceptTcpClient();
                TAppSession session = new TAppSession();
                session.Initialize(client, logger);
                IReceiveFilter<TRequestInfo> filter = filterFactory.CreateFilter();
                // Here each connection gets its own blocking thread, whereas SuperSocket 1.6
                // serves sessions with asynchronous socket operations.
                new Thread(() => Serve(session, filter)) { IsBackground = true }.Start();
            }
        }

        private void Serve(TAppSession session, IReceiveFilter<TRequestInfo> filter)
        {
            byte[] buffer = new byte[4096];
            try
            {
                int length;
                while ((length = session.Receive(buffer)) > 0)
                {
                    int offset = 0;
                    while (length > 0 && !session.Closed)
                    {
                        int rest;
                        TRequestInfo request = filter.Filter(buffer, offset, length, out rest);
                        offset += length - rest;
                        length = rest;
                        if (request == null)
                            continue;
                        CommandBase<TAppSession, TRequestInfo> command;
                        if (commands.TryGetValue(request.Key, out command))
                            command.ExecuteCommand(session, request);
                        else
                            session.Logger.Error("未知命令：" + request.Key);
                    }
                }
            }
            catch (Exception e)
            {
                session.Logger.Error("会话异常：" + e);
            }
            session.Close();
        }
    }
}
