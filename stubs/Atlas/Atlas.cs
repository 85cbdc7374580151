// Stand-in for the Atlas library's Atlas.IPC (named-pipe server of the BIM engine protocol) and
// Atlas.Common.Extensions (EventHandlerEx / EventArsgEx, spelled as the callers use them).
//
// Wire format: the client connects to the named pipe given to the server (System.IO.Pipes, the
// name BimEngine passes to the engine as --remote-id) and writes one JSON object per line (UTF-8):
//   {"CommandType":"Event","Command":"OnReady","Params":[ ... ]}
// CommandType is "Request", "Response" or "Event"; Params is a JSON array. The server answers each
// line with one line of the same shape, CommandType "Response", carrying the handler's Params.
// In Params, JSON numbers become double, true/false bool, strings string, null null, arrays
// object[] and objects their JSON text.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Pipes;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using Atlas.Common.Extensions;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Atlas.Common.Extensions
{
    public delegate void EventHandlerEx<T>(object sender, EventArsgEx<T> e);

    public class EventArsgEx<T> : EventArgs
    {
        public EventArsgEx(T data) { Data = data; }
        public T Data { get; }
    }
}

namespace Atlas.IPC
{
    public enum CommandType { Request, Response, Event }

    public class IPCProtocol
    {
        readonly List<object> _params = new List<object>();

        public IPCProtocol(CommandType commandType, string command = null)
        {
            CommandType = commandType;
            Command = command;
        }

        public CommandType CommandType { get; }
        public string Command { get; }
        public object Params => _params.ToArray();

        public void AddParam(object param) => _params.Add(param);
        public void AddParams(params object[] paramsList) => _params.AddRange(paramsList);

        public string ToJson() => new JObject
        {
            ["CommandType"] = CommandType.ToString(),
            ["Command"] = Command,
            ["Params"] = JArray.FromObject(_params)
        }.ToString(Formatting.None);

        public static IPCProtocol FromJson(string json)
        {
            var message = JObject.Parse(json);
            var protocol = new IPCProtocol((CommandType)Enum.Parse(typeof(CommandType), (string)message["CommandType"]), (string)message["Command"]);
            if (message["Params"] is JArray items) protocol.AddParams(((object[])ToObject(items)));
            return protocol;
        }

        static object ToObject(JToken token)
        {
            switch (token.Type)
            {
                case JTokenType.Array: return token.Select(ToObject).ToArray();
                case JTokenType.Integer:
                case JTokenType.Float: return (double)token;
                case JTokenType.Boolean: return (bool)token;
                case JTokenType.String: return (string)token;
                case JTokenType.Null: return null;
                default: return token.ToString(Formatting.None);
            }
        }
    }

    public class IPCContext
    {
        public IPCContext(IPCProtocol request) { Request = request; }
        public IPCProtocol Request { get; }
        public IPCProtocol Response { get; set; }
    }

    /// <summary>Serves one client connection at a time on the named pipe until Stop.</summary>
    public class IPCServer
    {
        readonly string _pipeName;
        volatile bool _stopping;
        volatile bool _waiting;

        public IPCServer(string pipeName) { _pipeName = pipeName; }

        public event EventHandlerEx<IPCContext> OnIPCRequest;
        public event EventHandlerEx<Exception> OnError;

        public void Start()
        {
            Task.Run(() =>
            {
                while (!_stopping)
                {
                    try
                    {
                        using (var pipe = new NamedPipeServerStream(_pipeName, PipeDirection.InOut, 1))
                        {
                            _waiting = true;
                            // A Stop that came before _waiting was set does not wake this wait.
                            if (_stopping) break;
                            pipe.WaitForConnection();
                            _waiting = false;
                            if (_stopping) break;
                            var reader = new StreamReader(pipe, new UTF8Encoding(false));
                            var writer = new StreamWriter(pipe, new UTF8Encoding(false)) { AutoFlush = true };
                            string line;
                            while (!_stopping && (line = reader.ReadLine()) != null)
                            {
                                if (line.Trim().Length == 0) continue;
                                var context = new IPCContext(IPCProtocol.FromJson(line));
                                OnIPCRequest?.Invoke(this, new EventArsgEx<IPCContext>(context));
                                writer.WriteLine((context.Response ?? new IPCProtocol(CommandType.Response)).ToJson());
                            }
                        }
                    }
                    catch (Exception e)
                    {
                        if (!_stopping) OnError?.Invoke(this, new EventArsgEx<Exception>(e));
                        _stopping = true;
                    }
                }
            });
        }

        public void Stop()
        {
            _stopping = true;
            if (!_waiting) return;
            // Wakes the pending WaitForConnection so the serving task ends.
            try { using (var client = new NamedPipeClientStream(".", _pipeName, PipeDirection.InOut)) client.Connect(500); }
            catch (Exception) { }
        }
    }
}
