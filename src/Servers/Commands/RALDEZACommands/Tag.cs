/*
 * Base of all tag types; getTags sets these fields only when createTag returns a tag.
 */
namespace SensorHub.Servers.Commands.RALDEZACommands
{
    /// 标签：OID、值长度（字节）和值（十六进制）
    public abstract class Tag
    {
        public string Oid { get; set; }
        public int Len { get; set; }
        public string DataValue { get; set; }
    }
}
