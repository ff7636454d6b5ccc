/*
 * Decodes the hex payload of a device upload and writes the replies. getOpeTypeByPdu names the
 * operation from the PDU's first byte. getTags cuts the tag string into OID, length and value, and
 * createTag turns each part into a typed Tag. sendMessage logs the gathered values as JSON.
 * getRespOperType picks the reply code that sendConfig writes, while sendSetResponse answers with
 * an empty 200.
 */
using System;
using System.Collections.Generic;
using System.Text;
using SensorHub.Servers.JsonFormat;
using Newtonsoft.Json;

namespace SensorHub.Servers.Commands.RALDEZACommands
{
    /// 公共方法
    public static class Common
    {
        /// 根据操作码（第一个字节）取操作类型
        public static string getOpeTypeByPdu(string pdu)
        {
            // Only the first two hex digits count, so 0109 and 0100 are both UploadRequest; a
            // string shorter than two characters throws.
            switch (pdu.Substring(0, 2))
            {
                case "01": return "UploadRequest";
                case "02": return "UploadResponse";
                case "03": return "SetRequest";
                case "04": return "SetResponse";
                default: return "undefined";
            }
        }

        /// 解析标签串：每个标签为 OID（8位十六进制）、长度L（4位，字节数）、值（2L位）；未知 OID 为 null
        public static List<Tag> getTags(string strTags, RaldezaSession session)
        {
            List<Tag> tags = new List<Tag>();
            try
            {
                for (int pos = 0; pos < strTags.Length; )
                {
                    string oid = strTags.Substring(pos, 8);
                    // Example: 2000000200020038 gives oid 20000002 and length 0x0002 = 2 bytes, so
                    // the value is 0038 (4 hex digits) and pos advances 16 characters.
                    int len = Convert.ToInt32(strTags.Substring(pos + 8, 4), 16);
                    string value = strTags.Substring(pos + 12, len * 2);
                    pos += 12 + len * 2;
                    Tag tag = createTag(oid, value);
                    if (tag != null)
                    {
                        tag.Oid = oid;
                        tag.Len = len;
                        tag.DataValue = value;
                    }
                    // Unknown OIDs still add a null, so list positions follow tag order and
                    // readers must skip nulls.
                    tags.Add(tag);
                }
            }
            catch (Exception e)
            {
                // The exception is not rethrown, so tags parsed before a truncated or malformed
                // one are still returned.
                session.Logger.Error("标签解析错误：" + e.Message);
            }
            return tags;
        }

        private static Tag createTag(string oid, string value)
        {
            // Example: C800F1E0 gives type 8, an interval of 0x00F = 15 minutes and a first time
            // of 0x1E0 = 480 minutes, shown as 08:00:00; 1440 minutes or more lose whole days
            // because hh shows only the hours part.
            if (oid[0] == 'C')      // C + 业务类型(1位) + 采集间隔分钟(3位) + 首次采集时间分钟(3位)
            {
                return new UploadTag
                {
                    BizType = Convert.ToInt32(oid.Substring(1, 1), 16),
                    CollectInter = Convert.ToInt32(oid.Substring(2, 3), 16),
                    CollectTime = TimeSpan.FromMinutes(Convert.ToInt32(oid.Substring(5, 3), 16)).ToString(@"hh\:mm\:ss")
                };
            }
            switch (oid)
            {
                case "10000001":    // 年(减2000)、月、日
                    // Each byte is hex: years after 2000, then month, then day; an impossible date
                    // makes the DateTime constructor throw, which getTags catches.
                    return new SystemDateTag
                    {
                        CollectDate = new DateTime(2000 + Convert.ToInt32(value.Substring(0, 2), 16),
                            Convert.ToInt32(value.Substring(2, 2), 16), Convert.ToInt32(value.Substring(4, 2), 16)).ToString("yyyy-MM-dd")
                    };
                case "20000001": return new CellTag { Cell = Convert.ToInt32(value, 16) };
                case "20000002": return new PCITag { PCI = Convert.ToInt32(value, 16) };
                // Int16 parsing reads two's complement, so FFA1 gives -95, not 65441; more than
                // four hex digits overflow and throw.
                case "20000003": return new RSRPTag { RSRP = Convert.ToInt16(value, 16) };
                case "20000004": return new SNRTag { SNR = Convert.ToInt16(value, 16) };
                case "30000001": return new SensorException0Tag { state = Convert.ToInt32(value, 16) };
                case "30000002": return new SensorException1Tag { state = Convert.ToInt32(value, 16) };
                case "40000001":    // IMEI（0加15位）+ ICCID（20位）
                    // The value needs at least 36 hex digits (18 bytes): the first is skipped, the
                    // next 15 form the IMEI and the following 20 the ICCID.
                    return new SensorStartupTag { IMEI = value.Substring(1, 15), ICCID = value.Substring(16, 20) };
                default: return null;
            }
        }

        /// 设备返回设置结果，只回复空的 200
        public static void sendSetResponse(RaldezaSession session, string devCode, string devType)
        {
            session.Logger.Info(devType + "设备" + devCode + "返回设置结果");
            session.Send("HTTP/1.1 200 OK\r\nContent-Length: 0\r\n\r\n");
        }

        /// 转发上报数据：写入会话日志
        public static void sendMessage(RaldezaSession session, string devType, string devCode, int cell, int pci, int? rsrp, int? snr,
            List<string> alarms, List<DatasJson> datas, List<string> imeiIccid)
        {
            MessageJson message = new MessageJson
            {
                devType = devType, devCode = devCode, cell = cell, pci = pci, rsrp = rsrp, snr = snr,
                alarms = alarms, datas = datas, imeiIccid = imeiIccid
            };
            session.Logger.Info("上报数据:" + JsonConvert.SerializeObject(message));
        }

        /// 回复的操作码：上报请求在433线路回 02（上报响应），否则回 03（下发配置）；其他操作 00
        public static byte getRespOperType(string operateType, bool is433)
        {
            // Example: an upload off the 433 line gets 0x03, and every other operation gets 0x00
            // whatever is433 says.
            if (operateType == "UploadRequest")
                return is433 ? (byte)0x02 : (byte)0x03;
            return 0x00;
        }

        /// 下发配置：COMSTART,设备编号,操作类型,操作码,包实体
        public static void sendConfig(RaldezaSession session, string devCode, string operType, string body, byte[] bt)
        {
            string content = "COMSTART," + devCode + "," + operType + "," + Convert.ToHexString(bt) + "," + body;
            // Content-Length counts UTF-8 bytes, the same encoding Send uses, so a non-ASCII body
            // still gets an exact length.
            session.Send("HTTP/1.1 200 OK\r\nContent-Length: " + Encoding.UTF8.GetByteCount(content) + "\r\n\r\n" + content);
        }
    }
}
