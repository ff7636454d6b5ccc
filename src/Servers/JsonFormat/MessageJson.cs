/*
 * Shape of the upload message that sendMessage serializes into the log. A cell or pci of -1 is
 * left out, as are a null rsrp or snr, while the other properties are always written.
 */
using System.Collections.Generic;
using System.ComponentModel;
using Newtonsoft.Json;

namespace SensorHub.Servers.JsonFormat
{
    /// 上报的数据消息，缺失的值不输出
    public class MessageJson
    {
        public string devType { get; set; }
        public string devCode { get; set; }

        /// <summary>
        /// Because Ignore compares against DefaultValue -1, a cell of 0 is still written and only
        /// -1 is dropped.
        /// </summary>
        [DefaultValue(-1), JsonProperty(DefaultValueHandling = DefaultValueHandling.Ignore)]
        public int cell { get; set; }

        [DefaultValue(-1), JsonProperty(DefaultValueHandling = DefaultValueHandling.Ignore)]
        public int pci { get; set; }

        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public int? rsrp { get; set; }

        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public int? snr { get; set; }

        public List<string> alarms { get; set; }
        public List<DatasJson> datas { get; set; }
        public List<string> imeiIccid { get; set; }
    }
}
