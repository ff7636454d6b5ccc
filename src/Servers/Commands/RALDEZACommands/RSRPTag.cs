/*
 * Holds RSRP from OID 20000003; Int16 parsing makes FFA1 read as -95.
 */
namespace SensorHub.Servers.Commands.RALDEZACommands
{
    /// 主用小区RSRP标签（有符号）
    public class RSRPTag : Tag
    {
        public short RSRP { get; set; }
    }
}
