// Stand-in for the OPC Foundation's UA .NET Standard server stack (Opc.Ua, Opc.Ua.Server and
// Opc.Ua.Configuration), which the NuGet registry reachable here does not serve. It holds only the
// members this program calls, and serves one client on the console in place of opc.tcp.
using Opc.Ua.Server;
using System;
using System.Collections.Generic;
using System.Globalization;

namespace Opc.Ua
{
    public enum BuiltInType
    {
        Null = 0,
        Boolean = 1,
        Int32 = 6,
        Float = 10,
        Double = 11,
        String = 12,
        DateTime = 13
    }

    /// <summary>
    /// One variable node. A node without a write callback is read-only.
    /// </summary>
    public class BaseDataVariableState
    {
        private object _reportedValue;

        public BaseDataVariableState(string name, BuiltInType dataType)
        {
            Name = name;
            DataType = dataType;
        }

        public string Name { get; }
        public BuiltInType DataType { get; }
        public object Value { get; set; }
        public Action<object> OnWriteValue { get; set; }

        /// <summary>
        /// Reports the value to subscribed clients, here the console, when it changed since the last report.
        /// </summary>
        public void ClearChangeMasks(ServerSystemContext context, bool includeChildren)
        {
            if (!Equals(Value, _reportedValue))
            {
                _reportedValue = Value;
                Console.WriteLine(Name + " = " + Value);
            }
        }
    }
}

namespace Opc.Ua.Server
{
    public class ServerSystemContext
    {
    }

    public class StandardServer
    {
        private readonly Dictionary<string, BaseDataVariableState> _nodes = new Dictionary<string, BaseDataVariableState>();

        public ServerSystemContext SystemContext { get; } = new ServerSystemContext();

        protected BaseDataVariableState AddVariable(string name, BuiltInType dataType)
        {
            var node = new BaseDataVariableState(name, dataType);
            _nodes[name] = node;
            return node;
        }

        /// <summary>
        /// Answers one client request: "name" reads the node, "name=value" writes it.
        /// </summary>
        public string Request(string line)
        {
            int equals = line.IndexOf('=');
            string name = equals < 0 ? line : line.Substring(0, equals);
            if (!_nodes.TryGetValue(name, out BaseDataVariableState node))
            {
                return "BadNodeIdUnknown";
            }
            if (equals < 0)
            {
                return Convert.ToString(node.Value, CultureInfo.InvariantCulture);
            }
            if (node.OnWriteValue == null)
            {
                return "BadNotWritable";
            }
            object value;
            try
            {
                value = Convert.ChangeType(line.Substring(equals + 1), GetTypeCode(node.DataType), CultureInfo.InvariantCulture);
            }
            catch (Exception)
            {
                return "BadTypeMismatch";
            }
            node.OnWriteValue(value);
            node.Value = value;
            return "Good";
        }

        private static TypeCode GetTypeCode(BuiltInType dataType)
        {
            switch (dataType)
            {
                case BuiltInType.Boolean:
                    return TypeCode.Boolean;
                case BuiltInType.Int32:
                    return TypeCode.Int32;
                case BuiltInType.Float:
                    return TypeCode.Single;
                case BuiltInType.Double:
                    return TypeCode.Double;
                case BuiltInType.String:
                    return TypeCode.String;
                case BuiltInType.DateTime:
                    return TypeCode.DateTime;
                default:
                    return TypeCode.Empty;
            }
        }
    }
}

namespace Opc.Ua.Configuration
{
    public class ApplicationInstance
    {
        /// <summary>
        /// Serves one client on the console until its input ends, one answer a line.
        /// </summary>
        public void Start(StandardServer server)
        {
            string line;
            while ((line = Console.ReadLine()) != null)
            {
                Console.WriteLine(server.Request(line));
            }
        }
    }
}
