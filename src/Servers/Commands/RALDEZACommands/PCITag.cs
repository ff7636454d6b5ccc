/*
 * Holds the serving cell PCI from OID 20000002; for example, hex 0038 gives 56.
 */
namespace SensorHub.Servers.Commands.RALDEZACommands
{
    /// 主用小区PCI标签
    public class PCITag : Tag
    {
        public int PCI { get; set; }
    }
}
