/*
 * Starts the device server on the port given as the first argument, defaulting to 2012, and
 * returns 1 if listening fails.
 */
using System;
using System.Threading;
using SensorHub.Servers;

namespace SensorHub
{
    class Program
    {
        /// 启动服务器：端口取第一个参数，默认 2012
        static int Main(string[] args)
        {
            int port = args.Length > 0 ? int.Parse(args[0]) : 2012;
            RaldezaServer server = new RaldezaServer();
            server.Setup(port);
            if (!server.Start())
            {
                Console.WriteLine("服务启动失败！");
                return 1;
            }
            Console.WriteLine("服务已启动，监听端口：" + port);
            // Start runs its accept and session loops on background threads, so the main thread
            // must block here to keep the process alive.
            Thread.Sleep(Timeout.Infinite);
            return 0;
        }
    }
}
