/*
 * Base of the records in MessageJson.datas; a null uptime is written as null.
 */
using Newtonsoft.Json;

namespace SensorHub.Servers.JsonFormat
{
    /// 采集数据的基类
    public class DatasJson
    {
        [JsonProperty("uptime")]
        public string uptime { get; set; }         // 采集时间
    }
}
