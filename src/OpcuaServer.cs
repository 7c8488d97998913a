using Opc.Ua;
using Opc.Ua.Server;
using System.Reflection;

namespace EM.OpcuaServer
{
    /// <summary>
    /// The address space: one JSON node for each OpcuaReadData property, and one writable node for
    /// each OpcuaWriteData property, whose write raises that property's event from eventList.
    /// </summary>
    public class OpcuaServer : StandardServer
    {
        public OpcuaServer()
        {
            OpcuaDataManagercs.serverSystemContext = SystemContext;
            foreach (PropertyInfo property in typeof(OpcuaReadData).GetProperties())
            {
                OpcuaDataManagercs.readVariableStateList[property.Name] = AddVariable(property.Name, BuiltInType.String);
            }
            foreach (PropertyInfo property in typeof(OpcuaWriteData).GetProperties())
            {
                var node = AddVariable(property.Name, OpcuaDataManagercs.GetType(property.PropertyType.Name));
                node.OnWriteValue = value =>
                {
                    property.SetValue(OpcuaDataManagercs.opcuaWriteData, value);
                    OpcuaDataManagercs.eventList[property.Name]?.Invoke();
                };
            }
        }
    }
}
