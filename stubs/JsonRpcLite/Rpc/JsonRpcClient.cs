// Stand-in for the outside library JsonRpcLite, written for this project: the client and its proxies.
using System.Reflection;
using System.Text.Json;
using JsonRpcLite.Network;

namespace JsonRpcLite.Rpc
{
    /// <summary>Makes DispatchProxy proxies whose interface calls become JSON-RPC requests.</summary>
    public class JsonRpcClient : IDisposable
    {
        private JsonRpcHttpClientEngine? _engine;
        private long _nextId;

        public void UseEngine(JsonRpcHttpClientEngine engine) => _engine = engine;

        public T CreateProxy<T>() where T : class
        {
            var proxy = DispatchProxy.Create<T, JsonRpcProxy>();
            var rpc = (JsonRpcProxy)(object)proxy;
            rpc.Client = this;
            rpc.Service = ServiceNameOf(typeof(T));
            return proxy;
        }

        public void Dispose() => _engine?.Dispose();

        /// <summary>The interface's name without its leading 'I' (IConnectionService → ConnectionService).</summary>
        internal static string ServiceNameOf(Type type)
        {
            var name = type.Name;
            return name.Length > 1 && name[0] == 'I' && char.IsUpper(name[1]) ? name[1..] : name;
        }

        internal object? Call(string service, MethodInfo method, object?[] args)
        {
            var engine = _engine ?? throw new InvalidOperationException("JsonRpcClient has no engine; call UseEngine first.");
            var parameters = method.GetParameters();
            using var body = new MemoryStream();
            using (var writer = new Utf8JsonWriter(body))
            {
                writer.WriteStartObject();
                writer.WriteString("jsonrpc", "2.0");
                writer.WriteNumber("id", Interlocked.Increment(ref _nextId));
                writer.WriteString("method", method.Name);
                writer.WriteStartArray("params");
                for (var i = 0; i < parameters.Length; i++)
                {
                    JsonSerializer.Serialize(writer, i < args.Length ? args[i] : null, parameters[i].ParameterType);
                }
                writer.WriteEndArray();
                writer.WriteEndObject();
            }

            using var answer = JsonDocument.Parse(engine.Post(service, body.ToArray()));
            var root = answer.RootElement;
            if (root.TryGetProperty("error", out var error) && error.ValueKind == JsonValueKind.Object)
            {
                var code = error.TryGetProperty("code", out var c) && c.ValueKind == JsonValueKind.Number ? c.GetInt32() : 0;
                var message = error.TryGetProperty("message", out var m) ? m.GetString() : null;
                throw new JsonRpcException(code, $"{service}.{method.Name}: {message}");
            }

            var type = method.ReturnType;
            if (type == typeof(void)) return null;
            if (!root.TryGetProperty("result", out var result) || result.ValueKind == JsonValueKind.Null)
            {
                return type.IsValueType && Nullable.GetUnderlyingType(type) == null ? Activator.CreateInstance(type) : null;
            }
            return result.Deserialize(type);
        }
    }

    /// <summary>The error object of a JSON-RPC answer, thrown on the calling side.</summary>
    public class JsonRpcException : Exception
    {
        public JsonRpcException(int code, string message) : base(message) => Code = code;

        public int Code { get; }
    }

    /// <summary>The proxy behind CreateProxy; an event's add/remove does nothing.</summary>
    internal class JsonRpcProxy : DispatchProxy
    {
        internal JsonRpcClient Client { get; set; } = null!;
        internal string Service { get; set; } = "";

        protected override object? Invoke(MethodInfo? targetMethod, object?[]? args)
        {
            ArgumentNullException.ThrowIfNull(targetMethod);
            if (targetMethod.IsSpecialName && (targetMethod.Name.StartsWith("add_") || targetMethod.Name.StartsWith("remove_")))
            {
                return null;
            }
            return Client.Call(Service, targetMethod, args ?? []);
        }
    }
}
