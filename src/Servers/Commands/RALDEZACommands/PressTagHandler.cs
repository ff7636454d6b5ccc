/*
 * Picks out upload tags whose business type is 9 and turns their hex payload into a list of float
 * readings. The tag's collection interval and time are copied onto the handler along with the
 * readings. Callers call resolve and then read Interval, CollecTime and DataList from the handler.
 */
using System;
using System.Collections.Generic;

namespace SensorHub.Servers.Commands.RALDEZACommands
{
    /// 压力值标签处理
    public class PressTagHandler : TagHandler
    {
        public override bool isThisTag(Tag tag)
        {
            if (tag is UploadTag)
            {
                UploadTag uploadTag = tag as UploadTag;
                // Only an UploadTag with BizType 9 matches; any other tag, including null, fails
                // the is-test and returns false.
                if (uploadTag.BizType == 9)
                    return true;
                else
                    return false;
            }
            else
                return false;
        }

        /// 解析标签并将标签值录入
        public override void resolve(Tag tag, RaldezaSession session)
        {
            #region 通道一测量周期 通道一采集时间 DataList 的解析

            UploadTag uploadTag = tag as UploadTag;
            //测量周期
            this.Interval = uploadTag.CollectInter;
            //采集时间
            this.CollecTime = uploadTag.CollectTime;
            //存储次数
            int len = uploadTag.Len;
            //赋值List
            this.DataList = new List<object>();

            string dataStr = uploadTag.DataValue;
            int available = dataStr == null ? 0 : dataStr.Length / 8;
            // Each reading is 4 bytes written as 8 hex characters, and the count is capped by both
            // Len and the string's length: Len 12 with 32 characters gives min(3, 4) = 3 readings,
            // and a null string gives none.
            int intLen = Math.Min(len / 4, available);
            for (int i = 0; i < intLen; i++)
            {
                float data = strHexToFloat(dataStr.Substring(i * 8, 8));
                this.DataList.Add(data);
            }

            #endregion
        }

        private float strHexToFloat(string src)
        {
            if (src.Length != 8) return 0;
            byte[] bytes = new byte[] { 
                byte.Parse(src.Substring(0, 2), System.Globalization.NumberStyles.HexNumber), 
                byte.Parse(src.Substring(2, 2), System.Globalization.NumberStyles.HexNumber), 
                byte.Parse(src.Substring(4, 2), System.Globalization.NumberStyles.HexNumber), 
                byte.Parse(src.Substring(6, 2), System.Globalization.NumberStyles.HexNumber) };
            // The bytes keep the string's order, and BitConverter reads them in the machine's byte
            // order.
            return BitConverter.ToSingle(bytes, 0);
        }
    }
}
