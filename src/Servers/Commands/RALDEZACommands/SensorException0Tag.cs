/*
 * Holds the hex state integer that createTag reads from OID 30000001.
 */
namespace SensorHub.Servers.Commands.RALDEZACommands
{
    /// 通道一（温度）异常状态标签
    public class SensorException0Tag : Tag
    {
        public int state { get; set; }
    }
}
