// Stand-in for the waterjet machine's HMI, its own control program, which is not here and is not
// rebuilt. It subscribes to OpcuaDataManagercs's events and changes the status as HmiStatus's
// comments define it, then reports the change as the HMI does.
using System;
using System.IO;

namespace EM.OpcuaServer
{
    public static class Machine
    {
        public static void Subscribe()
        {
            OpcuaDataManagercs.OpcuaStartHandle += () => SetSysStatus(1);
            OpcuaDataManagercs.OpcuaPauseHandle += () => SetSysStatus(2);
            OpcuaDataManagercs.OpcuaStopHandle += () => SetSysStatus(0);
            OpcuaDataManagercs.OpcuaLoadFileHandle += LoadFile;
            OpcuaDataManagercs.UploadCurCuttingNcHandle += () =>
            {
                OpcuaDataManagercs.opcuaReadData.hmiStatus.strDownLoadNCFileName = OpcuaDataManagercs.opcuaWriteData.strCurFileName;
                OpcuaDataManagercs.UpdateReadNode();
            };
        }

        private static void SetSysStatus(int status)
        {
            OpcuaDataManagercs.opcuaReadData.hmiStatus.nCurSysStatus = status;
            OpcuaDataManagercs.UpdateReadNode();
        }

        private static void LoadFile()
        {
            OpcuaReadData readData = OpcuaDataManagercs.opcuaReadData;
            string path = OpcuaDataManagercs.opcuaWriteData.strFilePath;
            if (File.Exists(path))
            {
                readData.hmiStatus.strTaskName = Path.GetFileName(path);
            }
            else
            {
                readData.alarmInfo.Add(new AlarmInfo
                {
                    ID = readData.alarmInfo.Count + 1,
                    TimeStamp = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"),
                    AlarmDes = "File not found: " + path
                });
            }
            OpcuaDataManagercs.UpdateReadNode();
        }
    }
}
