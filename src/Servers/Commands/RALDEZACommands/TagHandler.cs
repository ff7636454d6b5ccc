/*
 * Base for handlers that claim tags through isThisTag and then resolve them. Resolving stores the
 * interval, the first collection time and the decoded readings in these properties, where the
 * caller can read them.
 */
using System.Collections.Generic;

namespace SensorHub.Servers.Commands.RALDEZACommands
{
    /// 标签处理
    public abstract class TagHandler
    {
        public int Interval { get; set; }              // 采集间隔（分钟）
        public string CollecTime { get; set; }         // 首次采集时间
        public List<object> DataList { get; set; }     // 采集数据

        /// 是否由本处理类处理
        public abstract bool isThisTag(Tag tag);

        /// 解析标签并将标签值录入
        public abstract void resolve(Tag tag, RaldezaSession session);
    }
}
