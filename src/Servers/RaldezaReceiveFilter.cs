/*
 * Collects bytes for one connection until a full HTTP request has arrived, then returns it and
 * reports how many trailing bytes belong to the next request. Serve passes those bytes back in, so
 * the buffer never holds more than one request.
 */
using System;
using System.Collections.Generic;
using System.Text;
using SuperSocket.SocketBase.Protocol;

namespace SensorHub.Servers
{
    /// HTTP 请求过滤：去掉协议头，Key 为请求路径（去掉开头的 '/'），Body 为数据主体，Parameters 为按 ',' 分开的主体
    public class RaldezaReceiveFilter : IReceiveFilter<StringRequestInfo>
    {
        private readonly List<byte> received = new List<byte>();     // 当前请求已收到的字节

        public StringRequestInfo Filter(byte[] readBuffer, int offset, int length, out int rest)
        {
            received.AddRange(new ArraySegment<byte>(readBuffer, offset, length));
            rest = 0;
            byte[] data = received.ToArray();
            // Latin-1 maps each byte to one char, so string indexes equal byte offsets into data.
            string raw = Encoding.Latin1.GetString(data);       // 协议头按字节读
            int headEnd = raw.IndexOf("\r\n\r\n", StringComparison.Ordinal);
            if (headEnd < 0)
                return null;        // 协议头未收完

            string[] headLines = raw.Substring(0, headEnd).Split("\r\n");
            int bodyLength = 0;
            foreach (string line in headLines)
            {
                if (line.StartsWith("Content-Length:", StringComparison.OrdinalIgnoreCase))
                    bodyLength = int.Parse(line.Substring("Content-Length:".Length).Trim());
            }
            int total = headEnd + 4 + bodyLength;
            if (data.Length < total)
                return null;        // 主体未收完

            // Example: 59 bytes received for a 55-byte request give rest 4; those bytes are
            // dropped here, and Serve feeds them in again.
            rest = data.Length - total;
            received.Clear();
            string body = Encoding.UTF8.GetString(data, headEnd + 4, bodyLength);
            string key = headLines[0].Split(' ')[1].TrimStart('/');
            return new StringRequestInfo(key, body, body.Split(','));
        }
    }
}
