/*
 * Holds the hex state integer that createTag reads from OID 30000002.
 */
namespace SensorHub.Servers.Commands.RALDEZACommands
{
    /// 通道二（压力）异常状态标签
    public class SensorException1Tag : Tag
    {
        public int state { get; set; }
    }
}
