/*
 * Subscribes the machine's handlers, builds the event list and the nodes, marks the server open
 * and publishes it, then serves console requests.
 */
using Opc.Ua.Configuration;

namespace EM.OpcuaServer
{
    public class Program
    {
        public static void Main()
        {
            Machine.Subscribe();
            OpcuaDataManagercs.SetEventList();
            var server = new OpcuaServer();
            OpcuaDataManagercs.opcuaReadData.hmiStatus.bServerOpen = true;
            OpcuaDataManagercs.UpdateReadNode();
            new ApplicationInstance().Start(server);
        }
    }
}
