/*
 * Starts one real RaldezaServer on a free loopback port when the class is first used, and drives
 * it over TCP. Console output goes into a StringWriter, so each test finds its upload line in the
 * log by devCode. Every test uses a different devCode because all of them share the one server and
 * the one log.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using SensorHub.Servers;
using Xunit;

namespace SensorHub.Tests
{
    /// 经进程内启动的 RaldezaServer 走完整的上报流程，并读取控制台日志
    public class ServerTests
    {
        private static readonly StringWriter log = new StringWriter();
        /// <summary>
        /// Static initializers run in textual order, so log exists before startServer redirects
        /// Console to it.
        /// </summary>
        private static readonly int port = startServer();

        private static int startServer()
        {
            Console.SetOut(log);
            // Binding to port 0 lets the OS choose a free port, which is read and then released
            // for the server.
            TcpListener free = new TcpListener(IPAddress.Loopback, 0);
            free.Start();
            int p = ((IPEndPoint)free.LocalEndpoint).Port;
            free.Stop();
            RaldezaServer server = new RaldezaServer();
            server.Setup(p);
            Assert.True(server.Start());
            return p;
        }

        /// 发送上报并读取回复；halfClose 时发送后关闭写端，服务器读完后关闭会话
        public static string post(string body, bool halfClose = true)
        {
            using TcpClient client = new TcpClient("127.0.0.1", port);
            NetworkStream stream = client.GetStream();
            stream.ReadTimeout = 5000;
            stream.Write(Encoding.UTF8.GetBytes("POST /TempPressure HTTP/1.1\r\nContent-Length: " + Encoding.UTF8.GetByteCount(body) + "\r\n\r\n" + body));
            if (halfClose)
                client.Client.Shutdown(SocketShutdown.Send);
            // ReadToEnd returns only when the server closes the connection. Half-closing makes the
            // server's Receive return 0, which ends Serve and closes the session.
            return new StreamReader(stream).ReadToEnd();
        }

        private static string upload(string devCode, string pdu, string tags, string body)
        {
            return post("COMSTART,TP01,8," + devCode + ",01,7," + pdu + ",867726030000001," + tags + "," + body);
        }

        /// 会话线程在回复后仍可能写日志：与 Console 的同步写入用同一把锁读取
        private static string logText()
        {
            lock (Console.Out)
                return log.ToString();
        }

        private static string uploadLine(string devCode)
        {
            foreach (string line in logText().Split('\n'))
                if (line.Contains("上报数据:{\"devType\":\"TempPressure\",\"devCode\":\"" + devCode + "\""))
                    return line.Substring(line.IndexOf("上报数据:") + 5).TrimEnd();
            return null;
        }

        [Fact]
        public void UploadWithEveryTagIsForwardedAndAnsweredWithConfig()
        {
            // Values traced: cell 000004D2 = 1234, PCI 0038 = 56, RSRP FFA1 = -95 and SNR FFFD =
            // -3. There are type 8 and type 9 upload tags at 15 minutes from 08:00, alarm states 1
            // and 2, and an 18-byte startup value.
            string tags = "100000010003140C0D" + "200000010004000004D2" + "2000000200020038" + "200000030002FFA1" + "200000040002FFFD"
                + "C800F1E000080000803F00000040" + "C900F1E0000400006040" + "30000001000101" + "30000002000102"
                + "400000010012" + "0867726030000001" + "89860000000000000001";
            // The reply ends with sendConfig's fields: devCode, operation type 01, hex operation
            // bytes starting with 03 for a non-433 upload, then the body.
            Assert.EndsWith("\r\n\r\nCOMSTART,FULL,01,0388,1", upload("FULL", "0109", tags, "1"));
            Assert.Equal("{\"devType\":\"TempPressure\",\"devCode\":\"FULL\",\"cell\":1234,\"pci\":56,\"rsrp\":-95,\"snr\":-3,"
                + "\"alarms\":[\"TemperatureFail\",\"PressureError\"],\"datas\":[{\"temperature\":2.0,\"pressure\":3.5,\"uptime\":\"20201213080000\"}],"
                + "\"imeiIccid\":[\"867726030000001\",\"89860000000000000001\"]}", uploadLine("FULL"));
        }

        [Fact]
        public void SetResponseGetsEmpty200AndIsNotForwarded()
        {
            Assert.Equal("HTTP/1.1 200 OK\r\nContent-Length: 0\r\n\r\n", upload("SET", "0400", "", "1"));
            Assert.Null(uploadLine("SET"));
        }

        [Fact]
        public void BodyWithDashGetsBare200AndIsClosed()
        {
            // With halfClose off, ReadToEnd can finish only because the server closes the session
            // after its bare 200.
            Assert.Equal("HTTP/1.1 200 OK\r\n\r\n\r\n", post("COMSTART,TP01,8,DASH,01,7,0109,867726030000001,,1-2", false));
        }

        [Fact]
        public void TagStringCutShortLogsErrorAndForwardsWhatCameBefore()
        {
            // The second tag is cut after 7 characters, so its OID Substring throws; getTags logs
            // the error and keeps cell 0x10 = 16.
            upload("CUT", "0109", "20000001000400000010" + "2000000", "1");
            Assert.Contains("[ERROR] 标签解析错误", logText());
            Assert.StartsWith("{\"devType\":\"TempPressure\",\"devCode\":\"CUT\",\"cell\":16,\"alarms\":[]", uploadLine("CUT"));
        }

        [Fact]
        public void ChannelTwoStateIsShiftedIntoPressureCodesAndStateZeroAddsNone()
        {
            // Channel one state 0 adds no alarm, and channel two state 1 is expected as
            // PressureFail.
            upload("ALARM", "0109", "30000001000100" + "30000002000101", "1");
            Assert.Contains("\"alarms\":[\"PressureFail\"]", uploadLine("ALARM"));
        }
    }
}
