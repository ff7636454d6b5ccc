/*
 * Holds SNR from OID 20000004; Int16 parsing turns FFFD into -3.
 */
namespace SensorHub.Servers.Commands.RALDEZACommands
{
    /// 主用小区SNR标签（有符号）
    public class SNRTag : Tag
    {
        public short SNR { get; set; }
    }
}
