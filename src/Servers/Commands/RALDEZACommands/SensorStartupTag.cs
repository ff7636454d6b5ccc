/*
 * Holds the IMEI and ICCID cut from the value of OID 40000001.
 */
namespace SensorHub.Servers.Commands.RALDEZACommands
{
    /// 设备开机标签
    public class SensorStartupTag : Tag
    {
        public string IMEI { get; set; }
        public string ICCID { get; set; }
    }
}
