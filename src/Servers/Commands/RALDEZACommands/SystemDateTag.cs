/*
 * Date built from the three hex bytes of OID 10000001.
 */
namespace SensorHub.Servers.Commands.RALDEZACommands
{
    /// 系统日期标签
    public class SystemDateTag : Tag
    {
        public string CollectDate { get; set; }    // 采集日期（yyyy-MM-dd）
    }
}
