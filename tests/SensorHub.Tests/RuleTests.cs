/*
 * Unit tests that need no network for the rules the upload path relies on: handler matching by
 * business type, decoding of readings, parsing past unknown OIDs, operation and reply codes,
 * leaving missing values out of JSON, and rebuilding a request split across two reads.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Newtonsoft.Json;
using SensorHub.Servers;
using SensorHub.Servers.Commands.RALDEZACommands;
using SensorHub.TempPressure;
using Xunit;

namespace SensorHub.Tests
{
    /// 上报流程所依赖的规则
    public class RuleTests
    {
        [Fact]
        public void HandlersMatchTheirBusinessTypeOnly()
        {
            TagHandler temp = new TempTagHandler(), press = new PressTagHandler();
            Assert.True(temp.isThisTag(new UploadTag { BizType = 8 }));
            Assert.False(temp.isThisTag(new UploadTag { BizType = 9 }));
            Assert.True(press.isThisTag(new UploadTag { BizType = 9 }));
            Assert.False(press.isThisTag(new UploadTag { BizType = 8 }));
            Assert.False(temp.isThisTag(new UploadTag { BizType = 5 }) || press.isThisTag(new UploadTag { BizType = 5 }));
            Assert.False(temp.isThisTag(new CellTag()) || press.isThisTag(new CellTag()));
        }

        [Fact]
        public void ResolveDecodesReadingsAndStopsAtWhatDataValueHolds()
        {
            foreach (TagHandler handler in new TagHandler[] { new TempTagHandler(), new PressTagHandler() })
            {
                // Len claims 12 bytes but DataValue holds only 8, so each handler is expected to
                // decode just the two floats present, with a null session.
                handler.resolve(new UploadTag { Len = 12, DataValue = "0000803F00000040", CollectInter = 15, CollectTime = "08:00:00" }, null);
                Assert.Equal(new List<object> { 1f, 2f }, handler.DataList);
                Assert.Equal(15, handler.Interval);
                Assert.Equal("08:00:00", handler.CollecTime);
            }
        }

        [Fact]
        public void UnknownOidGivesNullAndParsingGoesOn()
        {
            // The first tag has unknown OID 99999999 and one byte; the second is a PCI of 0x0038 =
            // 56, so parsing must continue past the null.
            List<Tag> tags = Common.getTags("99999999" + "000100" + "20000002" + "00020038", null);
            Assert.Null(tags[0]);
            Assert.Equal(56, ((PCITag)tags[1]).PCI);
        }

        [Fact]
        public void OperationTypesAndReplyCodes()
        {
            Assert.Equal(new[] { "UploadRequest", "UploadResponse", "SetRequest", "SetResponse", "undefined" },
                new[] { "0109", "0200", "0300", "0400", "0500" }.Select(Common.getOpeTypeByPdu));
            Assert.Equal(0x03, Common.getRespOperType("UploadRequest", false));
            Assert.Equal(0x02, Common.getRespOperType("UploadRequest", true));
            Assert.Equal(0x00, Common.getRespOperType("SetRequest", true));
        }

        [Fact]
        public void MissingTemperatureAndPressureAreLeftOut()
        {
            // The test expects temperature -127 and pressure -1 to be omitted, leaving only
            // uptime.
            Assert.Equal("{\"uptime\":\"t\"}", JsonConvert.SerializeObject(new TempPressureDatasJson("t", -127, -1)));
        }

        [Fact]
        public void RequestInTwoReadsGivesOneRequest()
        {
            byte[] data = Encoding.UTF8.GetBytes("POST /TempPressure HTTP/1.1\r\nContent-Length: 5\r\n\r\na,b,cPOST");
            RaldezaReceiveFilter filter = new RaldezaReceiveFilter();
            int rest;
            // The first 20 bytes end inside the request line, so no header end is found; null
            // comes back and the bytes stay buffered.
            Assert.Null(filter.Filter(data, 0, 20, out rest));
            var request = filter.Filter(data, 20, data.Length - 20, out rest);
            Assert.Equal("TempPressure", request.Key);
            Assert.Equal(new[] { "a", "b", "c" }, request.Parameters);
            // The header ends at byte 46, so the request spans 46 + 4 + 5 = 55 of the 59 bytes,
            // and the trailing POST leaves rest 4.
            Assert.Equal(4, rest);
        }
    }
}
