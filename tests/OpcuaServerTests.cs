/*
 * Drives the server through its text Request protocol: writes must store into the shared write
 * data and raise events, reads must return each read property as JSON, type names must map to node
 * types, and the built program must answer a client over its standard streams.
 */
using Newtonsoft.Json;
using Opc.Ua;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using Xunit;

namespace EM.OpcuaServer
{
    /// <summary>
    /// One class: the data manager's members are static, so these tests must not run in parallel.
    /// </summary>
    public class OpcuaServerTests
    {
        [Fact]
        public void WrittenCommandRaisesItsEvent()
        {
            int started = 0, loaded = 0, paused = 0;
            OpcuaDataManagercs.OpcuaStartHandle += () => started++;
            OpcuaDataManagercs.OpcuaLoadFileHandle += () => loaded++;
            // Start and load handlers are added before SetEventList and pause after it, so the
            // final counts show which handlers the event list holds.
            OpcuaDataManagercs.SetEventList();
            OpcuaDataManagercs.OpcuaPauseHandle += () => paused++;
            var server = new OpcuaServer();

            Assert.Equal("Good", server.Request("bOpcuaStart=true"));
            Assert.Equal("Good", server.Request("strFilePath=D:/nc/part.nc"));
            Assert.Equal("Good", server.Request("strCurFileName=part.nc"));
            Assert.Equal("Good", server.Request("bOpcuaPause=true"));

            // Start and file path each raised their handler once; the pause write still answered
            // Good, but its late handler was never called.
            Assert.Equal((1, 1, 0), (started, loaded, paused));
            Assert.True(OpcuaDataManagercs.opcuaWriteData.bOpcuaStart);
            Assert.Equal("D:/nc/part.nc", OpcuaDataManagercs.opcuaWriteData.strFilePath);
            Assert.Equal("part.nc", OpcuaDataManagercs.opcuaWriteData.strCurFileName);
        }

        [Fact]
        public void StatusAndAlarmsReachTheirNodes()
        {
            // Replacing the shared read data keeps values left by earlier tests out of the JSON
            // read back below.
            OpcuaDataManagercs.opcuaReadData = new OpcuaReadData();
            HmiStatus status = OpcuaDataManagercs.opcuaReadData.hmiStatus;
            status.nCurSysStatus = 2;
            status.strTaskName = "flange";
            status.dCuttingSpeed = 1.5;
            OpcuaDataManagercs.opcuaReadData.alarmInfo.Add(new AlarmInfo { ID = 1, TimeStamp = "08:00", AlarmDes = "low pressure" });
            OpcuaDataManagercs.opcuaReadData.alarmInfo.Add(new AlarmInfo { ID = 2, TimeStamp = "08:01", AlarmDes = "door open" });
            var server = new OpcuaServer();

            // The constructor registered this server's nodes in readVariableStateList, so
            // publishing after it fills the nodes that Request reads.
            OpcuaDataManagercs.UpdateReadNode();

            // A request without "=" returns the node's value as text, here the JSON of the whole
            // status object.
            HmiStatus read = JsonConvert.DeserializeObject<HmiStatus>(server.Request("hmiStatus"));
            Assert.Equal((2, "flange", 1.5), (read.nCurSysStatus, read.strTaskName, read.dCuttingSpeed));
            List<AlarmInfo> alarms = JsonConvert.DeserializeObject<List<AlarmInfo>>(server.Request("alarmInfo"));
            Assert.Equal(new[] { "1 08:00 low pressure", "2 08:01 door open" },
                alarms.ConvertAll(alarm => alarm.ID + " " + alarm.TimeStamp + " " + alarm.AlarmDes));
        }

        [Theory]
        [InlineData("Float[]", BuiltInType.Float)]
        [InlineData("ToolPara", BuiltInType.String)]
        [InlineData("Decimal", BuiltInType.Null)]
        public void GetTypeMapsTypeNames(string typeName, BuiltInType expected)
        {
            Assert.Equal(expected, OpcuaDataManagercs.GetType(typeName));
        }

        [Fact]
        public void RunningProgramAnswersItsClient()
        {
            // Starts the built program as a child process through dotnet, with both of its
            // standard streams redirected.
            var start = new ProcessStartInfo("dotnet", typeof(Program).Assembly.Location)
            {
                RedirectStandardInput = true,
                RedirectStandardOutput = true
            };
            using (Process program = Process.Start(start))
            {
                program.StandardInput.WriteLine("bOpcuaStart=true");
                program.StandardInput.WriteLine("hmiStatus=1");
                // Closing input ends the ReadLine loop in Start, so the program exits and
                // ReadToEnd returns.
                program.StandardInput.Close();
                string output = program.StandardOutput.ReadToEnd();
                program.WaitForExit();

                // Starting makes the machine set nCurSysStatus to 1 and publish, so the changed
                // status JSON appears in the output.
                Assert.Contains("\"nCurSysStatus\":1", output);
                // hmiStatus is a read node with no write callback, so its write is refused.
                Assert.Contains("BadNotWritable", output);
            }
        }
    }
}
