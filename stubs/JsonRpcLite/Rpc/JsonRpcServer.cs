// Stand-in for the outside library JsonRpcLite, written for this project: the server and its registry.
using System.Collections.Concurrent;
using System.Reflection;
using System.Text.Json;
using JsonRpcLite.Network;

namespace JsonRpcLite.Rpc
{
    /// <summary>Serves registered service instances; the registry belongs to this server instance.</summary>
    public class JsonRpcServer
    {
        private readonly ConcurrentDictionary<string, (Type Contract, object Instance)> _services = new();
        private JsonRpcHttpServerEngine? _engine;

        /// <summary>Registers under typeof(T).Name without its leading 'I'.</summary>
        public void RegisterService<T>(T service) where T : class
        {
            ArgumentNullException.ThrowIfNull(service);
            _services[JsonRpcClient.ServiceNameOf(typeof(T))] = (typeof(T), service);
        }

        public void UseEngine(JsonRpcHttpServerEngine engine) => _engine = engine;

        public void Start()
        {
            var engine = _engine ?? throw new InvalidOperationException("JsonRpcServer has no engine; call UseEngine first.");
            engine.Start(HandleAsync);
        }

        public void Stop() => _engine?.Stop();

        private async Task<byte[]> HandleAsync(string service, byte[] body)
        {
            JsonElement id = default;
            try
            {
                using var request = JsonDocument.Parse(body);
                var root = request.RootElement;
                if (root.TryGetProperty("id", out var requestId)) id = requestId.Clone();
                var name = root.GetProperty("method").GetString();
                var args = root.TryGetProperty("params", out var p) && p.ValueKind == JsonValueKind.Array
                    ? p.EnumerateArray().ToArray() : [];

                if (!_services.TryGetValue(service, out var entry))
                    return Answer(id, null, null, -32601, $"Service not found: {service}");
                var method = new[] { entry.Contract }.Concat(entry.Contract.GetInterfaces())
                    .SelectMany(t => t.GetMethods())
                    .FirstOrDefault(m => !m.IsSpecialName && m.Name == name && m.GetParameters().Length == args.Length);
                if (method == null)
                    return Answer(id, null, null, -32601, $"Method not found: {service}.{name}/{args.Length}");

                var parameters = method.GetParameters();
                object?[] values;
                try
                {
                    values = parameters.Select((pi, i) => args[i].Deserialize(pi.ParameterType)).ToArray();
                }
                catch (Exception e)
                {
                    return Answer(id, null, null, -32602, $"Invalid params: {e.Message}");
                }

                object? result;
                var type = method.ReturnType;
                try
                {
                    // Its own thread, so a method that blocks or calls back out starves no pool thread.
                    result = await Task.Factory.StartNew(() => method.Invoke(entry.Instance, values),
                        CancellationToken.None, TaskCreationOptions.LongRunning, TaskScheduler.Default).ConfigureAwait(false);
                    if (result is Task task)
                    {
                        await task.ConfigureAwait(false);
                        type = type.IsGenericType ? type.GetGenericArguments()[0] : typeof(void);
                        result = type == typeof(void) ? null : task.GetType().GetProperty("Result")!.GetValue(task);
                    }
                }
                catch (Exception e)
                {
                    var inner = (e as TargetInvocationException)?.InnerException ?? e;
                    return Answer(id, null, null, -32000, inner.Message);
                }
                return Answer(id, result, type == typeof(void) ? null : type, 0, null);
            }
            catch (Exception e)
            {
                return Answer(id, null, null, -32700, $"Parse error: {e.Message}");
            }
        }

        private static byte[] Answer(JsonElement id, object? result, Type? resultType, int code, string? message)
        {
            using var memory = new MemoryStream();
            using (var writer = new Utf8JsonWriter(memory))
            {
                writer.WriteStartObject();
                writer.WriteString("jsonrpc", "2.0");
                writer.WritePropertyName("id");
                if (id.ValueKind == JsonValueKind.Undefined) writer.WriteNullValue(); else id.WriteTo(writer);
                if (message == null)
                {
                    writer.WritePropertyName("result");
                    if (resultType == null) writer.WriteNullValue(); else JsonSerializer.Serialize(writer, result, resultType);
                }
                else
                {
                    writer.WriteStartObject("error");
                    writer.WriteNumber("code", code);
                    writer.WriteString("message", message);
                    writer.WriteEndObject();
                }
                writer.WriteEndObject();
            }
            return memory.ToArray();
        }
    }
}
