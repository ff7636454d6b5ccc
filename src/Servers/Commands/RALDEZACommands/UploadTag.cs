/*
 * These fields come from the C-prefixed OID itself, while the readings stay in DataValue.
 */
namespace SensorHub.Servers.Commands.RALDEZACommands
{
    /// 采集数据上报标签
    public class UploadTag : Tag
    {
        public int BizType { get; set; }           // 业务类型（8温度，9压力）
        public int CollectInter { get; set; }      // 采集间隔（分钟）
        public string CollectTime { get; set; }    // 首次采集时间（HH:mm:ss）
    }
}
