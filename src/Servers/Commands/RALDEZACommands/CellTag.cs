/*
 * Holds the serving cell number that createTag parses as hex from OID 20000001.
 */
namespace SensorHub.Servers.Commands.RALDEZACommands
{
    /// 主用小区基站编号标签
    public class CellTag : Tag
    {
        public int Cell { get; set; }
    }
}
