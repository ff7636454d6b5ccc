/*
 * Handles one request from the temperature and pressure monitor and reads its header fields from
 * fixed parameter positions. Set responses are answered straight away; otherwise the session's
 * tags are walked to gather the latest temperature, pressure, sample time, cell radio values,
 * alarms and IMEI/ICCID pairs. It then sends one data message followed by a config reply. Decoding
 * of business types 8 and 9 is handed to TempTagHandler and PressTagHandler. Readings that are
 * never set keep the sentinels -127 and -1, which TempPressureDatasJson omits from its JSON.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SuperSocket.SocketBase.Command;       //命令抽象
using SuperSocket.SocketBase.Protocol;      //协议抽象
using SensorHub.Servers.Commands.RALDEZACommands;
using SensorHub.Servers;
using SensorHub.Servers.JsonFormat;
using Newtonsoft.Json;

namespace SensorHub.TempPressure
{
    /// 温度压力监测仪 指令
    /// HTTP协议头 自动过滤，字符串形式返回数据主体（即二进制码）
    public class TempPressure : CommandBase<RaldezaSession, StringRequestInfo>
    {
        /// 执行命令
        /// 体二进制码：Parameters = ['COMSTART', 设备类型, 业务类型, 设备编号, 操作类型, 序列号, 监测参数个数, IMEI,ICCID,标签...]
        public override void ExecuteCommand(RaldezaSession session, StringRequestInfo requestInfo)
        {
            // All ten parameters are read by index, so a request with fewer than ten throws before
            // anything is sent.
            string startFlag = requestInfo.Parameters[0];                       // 包起始标志
            string devType = requestInfo.Parameters[1];                         // 设备类型（数据采集终端设备型号）
            string bizType = requestInfo.Parameters[2];                         // 业务类型（上报数据:8）
            string devCode = requestInfo.Parameters[3];                         // 设备编号
            string operType = requestInfo.Parameters[4];                        // 操作类型（下行上行）
            string pduSN = requestInfo.Parameters[5];                           // 序列号（全网唯一标识）
            string usefulTagNumber = requestInfo.Parameters[6];                 // 有效标签个数
            string imei = requestInfo.Parameters[7];                            // IMEI
            string iccid = requestInfo.Parameters[8];                           // ICCID
            string body = requestInfo.Parameters[9];                            // 包实体（采集设备ID号-采集设备类型-检测时间-感知时间-标签1-标签2-....标签N）
            if (body.Contains("-"))
            {
                // A body containing a hyphen gets a bare HTTP 200 reply, and then the session is
                // closed.
                session.Send("HTTP/1.1 200 OK\r\n\r\n\r\n");
                session.Close();
            }
            #region 写入基本信息

            string deviceType = "温度压力监测仪";
            // The operation type is derived from the tag-count field, not from operType, and only
            // the value SetResponse changes the flow below.
            string operateType = Common.getOpeTypeByPdu(usefulTagNumber);     // 操作类型(上报开始or返回结果)

            session.Logger.Info("AD接收数据:" + requestInfo.Body);
            session.Logger.Info("设备类型:" + deviceType);
            session.Logger.Info("操作类型:" + operateType);
            session.Logger.Info("会话:" + session.HubAddr + "," + session.SessionID);

            #endregion

            #region 设置设备返回响应

            // 判断操作类型是设置操作还是数据采集操作
            if (operateType == "SetResponse")
            {
                // 对返回的响应直接返回，不进一步操作
                Common.sendSetResponse(session, devCode, "TempPressure");
                // A set response is answered through sendSetResponse, and nothing else is parsed
                // or sent.
                return;
            }

            #endregion

            #region 数据解析

            // Tags are fetched by ICCID through the session. Their order matters, because an
            // upload tag only uses a date set by a SystemDateTag that comes earlier.
            List<Tag> tags = Common.getTags(iccid, session);            // 获取所有Tag
            //以下为temppress需要的数据，default为无效值
            string collectionDate = "";         //采集时间日期
            // Values left at these defaults mean no data: cell and pci stay -1, and rsrp and snr
            // stay null. The temp -127 and press -1 defaults match the DefaultValue attributes in
            // TempPressureDatasJson, so those fields are dropped from the JSON.
            int cell = -1;                                    //基站编号
            int pci = -1;                                     //PCI，物理层小区识别码
            int? rsrp = null;                                   //RSRP
            int? snr = null;                                    //SNR
            float temp = -127;                                 //温度
            float press = -1;                                  //压力
            string collectionTime = "";         //采集时间具体时间点
            List<string> alarm = new List<string>();            //报警信息
            List<DatasJson> datas = new List<DatasJson>();      //存储储存的温度和压力和时间
            List<string> imeiIccidList = new List<string>();    //储存IMEI和ICCID

            // 遍历标签并添加至待上报队列
            foreach (var tag in tags)
            {
                //根据time1+（interval*采集次数），来计算温度压力的具体时间
                #region 采集数据解析

                if (tag is UploadTag)
                {
                    UploadTag uploadTag = tag as UploadTag;
                    if (uploadTag.BizType == 8)       //如果是上报的温度数据
                    {
                        TempTagHandler tempTag = new TempTagHandler();
                        tempTag.resolve(tag, session);
                        //解析当前时间
                        DateTime dt1 = Convert.ToDateTime(collectionDate + " " + tempTag.CollecTime);
                        for (int i = 0; i < tempTag.DataList.Count; i++)
                        {
                            // Sample i lies i intervals after the first one, counted in minutes.
                            // With CollecTime 10:00:00 and Interval 5, sample 2 falls at 10:10:00
                            // and is formatted as yyyyMMddHHmmss.
                            DateTime temTime = dt1.AddMinutes(i * tempTag.Interval);
                            collectionTime = temTime.ToString("yyyy") + temTime.ToString("MM") + temTime.ToString("dd")
                                    + temTime.ToString("HH") + temTime.ToString("mm") + temTime.ToString("ss");
                            // Each pass overwrites temp and collectionTime, so only the last
                            // sample and its time survive. A later upload tag of either type
                            // replaces collectionTime again.
                            temp = (float)tempTag.DataList[i];
                        }
                    }
                    else if (uploadTag.BizType == 9)     //如果是上报的压力数据
                    {
                        PressTagHandler pressTag = new PressTagHandler();
                        pressTag.resolve(tag, session);
                        //解析当前时间
                        DateTime dt1 = Convert.ToDateTime(collectionDate + " " + pressTag.CollecTime);
                        for (int i = 0; i < pressTag.DataList.Count; i++)
                        {
                            DateTime temTime = dt1.AddMinutes(i * pressTag.Interval);
                            collectionTime = temTime.ToString("yyyy") + temTime.ToString("MM") + temTime.ToString("dd")
                                    + temTime.ToString("HH") + temTime.ToString("mm") + temTime.ToString("ss");
                            // As in the temperature branch, press ends as the last pressure sample
                            // and shares the single collectionTime with temp.
                            press = (float)pressTag.DataList[i];
                        }
                    }
                    else
                    {
                        // An upload tag of any other business type is only logged and changes
                        // nothing.
                        session.Logger.Info("未知业务类型！");
                    }
                }

                #endregion
                #region 主用小区PCL
                else if (tag != null && tag is CellTag)
                {
                    CellTag celltag = (CellTag)tag;
                    cell = celltag.Cell;
                }
                #endregion

                #region 主用小区PCI
                else if (tag != null && tag is PCITag)
                {
                    PCITag pcitag = (PCITag)tag;
                    pci = pcitag.PCI;
                }
                #endregion

                #region 主用小区RSRP
                else if (tag != null && tag is RSRPTag)
                {
                    RSRPTag RSRPtag = (RSRPTag)tag;
                    rsrp = RSRPtag.RSRP;
                }
                #endregion

                #region 主用小区SNR
                else if (tag != null && tag is SNRTag)
                {
                    SNRTag SNRtag = (SNRTag)tag;
                    snr = SNRtag.SNR;
                }
                #endregion

                #region 系统日期时间写入字段
                else if (tag is SystemDateTag)
                {
                    SystemDateTag sysdate = tag as SystemDateTag;
                    collectionDate = sysdate.CollectDate;       //采集日期
                }

                #endregion

                #region 异常状态

                else if (tag is SensorException0Tag)
                {
                    SensorException0Tag aTag = tag as SensorException0Tag;
                    int state = aTag.state;
                    // State 0 means no fault, and continue skips both the alarm and the log line.
                    if (state == 0)
                        continue;
                    alarm.Add(getTempPressureAlarm(state));
                    session.Logger.Info("通道一发送容错信息：oid：" + aTag.Oid + ";value:" + state);
                }
                else if (tag is SensorException1Tag)
                {
                    SensorException1Tag aTag = tag as SensorException1Tag;
                    int state = aTag.state;
                    if (state == 0)
                        continue;
                    // Channel two states are shifted by 3 into the pressure codes, so state 1
                    // becomes 4, PressureFail. Channel one states map directly, so 1 gives
                    // TemperatureFail.
                    alarm.Add(getTempPressureAlarm(state + 3));
                    session.Logger.Info("通道二发送容错信息：oid：" + aTag.Oid + ";value:" + state);
                }

                #endregion

                #region IMEI ICCID

                else if (tag is SensorStartupTag)
                {
                    SensorStartupTag aTag = tag as SensorStartupTag;
                    string imeiStr = aTag.IMEI;
                    string iccidStr = aTag.ICCID;
                    // IMEI and ICCID are appended as a pair, so several startup tags yield several
                    // pairs in the order they arrive.
                    imeiIccidList.Add(imeiStr);
                    imeiIccidList.Add(iccidStr);
                    session.Logger.Info("设备开机上报，设备编号DEVCODE：" + devCode + " IMEI:" + imeiStr + " ICCID:" + iccidStr);
                }

                #endregion
            }

            #endregion

            #region 压力和温度添加数据

            // Exactly one data entry is built per request, however many samples the upload tags
            // carried.
            datas.Add(new TempPressureDatasJson(collectionTime, temp, press));

            #endregion

            #region 发送数据并发送配置(先发数据再发配置)

            //发送数据
            Common.sendMessage(session, "TempPressure", devCode, cell, pci, rsrp, snr, alarm, datas, imeiIccidList);

            //发送配置
            byte[] bt = new byte[2];
            // The config goes out only after the data message. Its first byte comes from
            // Common.getRespOperType, given the operation type and whether the body is exactly
            // "433"; the second byte is fixed at 0x88.
            bt[0] = Common.getRespOperType(operateType, body == "433");
            bt[1] = 0x88;
            Common.sendConfig(session, devCode, operType, body, bt);

            #endregion
        }

        /// <summary>
        /// 根据message状态码返回字符串类型Alarm
        /// </summary>
        /// <param name="state">message状态码</param>
        /// <returns>字符串类型Alarm</returns>
        private string getTempPressureAlarm(int state)
        {
            // Codes 0 to 2 cover temperature and 3 to 5 cover pressure. Anything else gives
            // TempPressUnknown; for example, a channel two state of 3 becomes 6 after shifting.
            switch (state)
            {
                case 0x00: return "TemperatureNormal";
                case 0x01: return "TemperatureFail";
                case 0x02: return "TemperatureError";
                case 0x03: return "PressureNormal";
                case 0x04: return "PressureFail";
                case 0x05: return "PressureError";
                default: return "TempPressUnknown";
            }
        }
    }
}
