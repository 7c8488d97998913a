/*
 * Defines the data an OPC UA server shares with clients: OpcuaReadData carries alarms and machine
 * status to read, and OpcuaWriteData carries commands whose properties are tagged with the name of
 * a static event. OpcuaDataManagercs keeps both objects in static fields, together with variable
 * nodes keyed by OpcuaReadData property name. UpdateReadNode writes each of those properties as
 * JSON into its node, so readVariableStateList and serverSystemContext must be filled in before it
 * runs. SetEventList pairs each write property name with its event delegate.
 */
using EM.OpcuaServer;
using Newtonsoft.Json;
using Opc.Ua;
using Opc.Ua.Configuration;
using Opc.Ua.Server;
using System;
using System.Collections.Generic;

namespace EM.OpcuaServer
{
    /// <summary>
    /// Tags a property of OpcuaWriteData with the name of the OpcuaDataManagercs event that goes
    /// with it; EventName returns that name unchanged.
    /// </summary>
    public class EventHandleAttribute : Attribute
    {
        private string _name;
        public EventHandleAttribute(string name)
        {
            this._name = name;
        }

        public string EventName
        {
            get { return _name; }
        }
    }

    public class OpcuaReadData
    {
        public List<AlarmInfo> alarmInfo { get; set; } 
        public HmiStatus hmiStatus { get; set; }

        /// <summary>
        /// Both members start non-null, so a fresh instance serializes alarmInfo as "[]" and
        /// hmiStatus as an object holding default values rather than null.
        /// </summary>
        public OpcuaReadData()
        {
            alarmInfo = new List<AlarmInfo>();
            hmiStatus = new HmiStatus();
        }


    }
    public class AlarmInfo
    {
        public int ID { get; set; }
        public string TimeStamp { get; set; }
        public string AlarmDes { get; set; }


    }
    public class HmiStatus
    {
        public bool bServerOpen { get; set; }
        public int bSysMode { get; set; }           //0表示手动，1表示自动
        public int nCurSysStatus { get; set; }      //0表示停止运行，1表示运行中，2表示暂停，3表示回原过程，4表示复位状态。
        public String strTaskName { get; set; }     //当前运行的任务名称
        public String strTaskType { get; set; }     //任务类型：水路编程，3D编程，文件加载
        public String strMaterialNo { get; set; }   //编程下发的物料订单单号
        public double dMaterialPosX { get; set; }   //水刀的当前物料坐标
        public double dMaterialPosY { get; set; }
        public int nTaskTargetNum { get; set; }     //任务目标数量
        public int nTaskFinishNum { get; set; }     //任务完成数量
        public double dCuttingSpeed { get; set; }   //切割速度
        public int nRunningProNum { get; set; }     //正在执行的工序号
        public bool  bDownLoadNCFinished { get; set; } = false;   //NC代码下载完成标志位
        public string strDownLoadNCFileName { get; set; }   //NC代码名称
                                                          
        public bool bCuttingFinished { get; set; } = false;     //当前工序的切割完成标志位，用于微连接中的提示切割完成

        public double dRotateAngle { get; set; }     //工件旋转角度
        public double dWrokZeroX { get; set; }     //工件坐标
        public double dWrokZeroY { get; set; }     //工件坐标


        public bool bEdgeFindingFinish { get; set; } = false;


    }
    public class OpcuaWriteData
    {
        [EventHandle("OpcuaStartHandle")]
        public bool bOpcuaStart { get; set; }
        [EventHandle("OpcuaPauseHandle")]
        public bool bOpcuaPause { get; set; }
        [EventHandle("OpcuaStopHandle")]
        public bool bOpcuaStop { get; set; }
        [EventHandle("OpcuaLoadFileHandle")]
        public string strFilePath { get; set; }
        [EventHandle("UploadCurCuttingNcHandle")]
        public string strCurFileName { get; set; }
    }



    public class OpcuaDataManagercs
    {
        /// <summary>
        /// The static constructor creates these three; eventList and serverSystemContext stay null
        /// until SetEventList runs and a context is assigned.
        /// </summary>
        public static OpcuaReadData opcuaReadData;
        public static OpcuaWriteData opcuaWriteData;
        /// <summary>
        /// Keys must match OpcuaReadData property names exactly, such as "hmiStatus", because
        /// UpdateReadNode looks each key up by reflection.
        /// </summary>
        public static Dictionary<string, BaseDataVariableState> readVariableStateList;
        public static ServerSystemContext serverSystemContext;
        public static Dictionary<string, Action> eventList;
        public static event Action OpcuaStartHandle;
        public static event Action OpcuaPauseHandle;
        public static event Action OpcuaStopHandle;
        public static event Action OpcuaLoadFileHandle;
        public static event Action UploadCurCuttingNcHandle;

        static OpcuaDataManagercs()
        {
            opcuaReadData = new OpcuaReadData();
            opcuaWriteData = new OpcuaWriteData();
            readVariableStateList = new Dictionary<string, BaseDataVariableState>();
        }

        /// <summary>
        /// Delegates are immutable, so each entry holds the handlers subscribed at the time of this
        /// call. A handler added later is not in the map, and an event with no subscribers is
        /// stored as null.
        /// </summary>
        public static void SetEventList()
        {
            eventList = new Dictionary<string, Action>();
            eventList.Add("bOpcuaStart", OpcuaStartHandle);
            eventList.Add("bOpcuaPause", OpcuaPauseHandle);
            eventList.Add("bOpcuaStop", OpcuaStopHandle);
            eventList.Add("strFilePath", OpcuaLoadFileHandle);
            eventList.Add("strCurFileName", UploadCurCuttingNcHandle);
        }



        

        /// <summary>
        /// Only properties that have a node in readVariableStateList are published.
        /// </summary>
        public static void UpdateReadNode()   //读取寄存器
        {
            // Only each node's Value changes during the loop and the dictionary itself does not,
            // so enumerating it here does not throw.
            foreach (var item in readVariableStateList)
            {
                // An unknown key makes GetProperty return null and this line throw. The node
                // always receives a JSON string, for example "[]" for an empty alarm list.
                readVariableStateList[item.Key].Value = JsonConvert.SerializeObject(typeof(OpcuaReadData).GetProperty(item.Key).GetValue(opcuaReadData));
                // Commits the change masks so that clients monitoring the node are notified of the
                // new value.
                readVariableStateList[item.Key].ClearChangeMasks(serverSystemContext, false);
            }
        }

        /// <summary>
        /// Maps a type name to an OPC UA built-in type. An array name maps to its element type, so
        /// "Int32[]" gives Int32. ToolPara and ShootingPara are carried as strings, and any other
        /// name gives Null.
        /// </summary>
        public static BuiltInType GetType(string typeName)
        {
            switch (typeName)
            {
               
                case "Boolean":
                case "Boolean[]":
                    return BuiltInType.Boolean;
                case "Int32":
                case "Int32[]":
                    return BuiltInType.Int32;
                    
              
                case "Double":
                case "Double[]":
                    return BuiltInType.Double;
                case "Float":
                case "Float[]":
                    return BuiltInType.Float;

                case "ToolPara":
                case "ShootingPara":
                case "String":
                case "String[]":
                    return BuiltInType.String;
                case "DateTime":
                case "DateTime[]":
                    return BuiltInType.DateTime;

                    
                default:
                    return BuiltInType.Null ;
            }
        }



    }

}
