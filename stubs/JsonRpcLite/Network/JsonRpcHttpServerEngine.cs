// Stand-in for the outside library JsonRpcLite, written for this project: the HTTP side of a server.
using System.Net;

namespace JsonRpcLite.Network
{
    /// <summary>An HttpListener on the given url prefix; each request is handled on its own task.</summary>
    public class JsonRpcHttpServerEngine
    {
        private HttpListener? _listener;

        public JsonRpcHttpServerEngine(string url)
        {
            Url = url.EndsWith('/') ? url : url + "/";
        }

        public string Url { get; }

        /// <summary>Starts listening (throws HttpListenerException if the port is taken).</summary>
        internal void Start(Func<string, byte[], Task<byte[]>> handler)
        {
            if (_listener != null) return;
            var listener = new HttpListener();
            listener.Prefixes.Add(Url);
            try
            {
                listener.Start();
            }
            catch
            {
                listener.Close();
                throw;
            }
            _listener = listener;
            _ = Task.Run(() => ListenAsync(listener, handler));
        }

        internal void Stop()
        {
            var listener = Interlocked.Exchange(ref _listener, null);
            if (listener == null) return;
            try { listener.Stop(); } catch (ObjectDisposedException) { }
            listener.Close();
        }

        private static async Task ListenAsync(HttpListener listener, Func<string, byte[], Task<byte[]>> handler)
        {
            while (listener.IsListening)
            {
                HttpListenerContext context;
                try
                {
                    context = await listener.GetContextAsync().ConfigureAwait(false);
                }
                catch (Exception) // the listener was stopped or closed
                {
                    return;
                }
                _ = Task.Run(() => ProcessAsync(context, handler));
            }
        }

        private static async Task ProcessAsync(HttpListenerContext context, Func<string, byte[], Task<byte[]>> handler)
        {
            try
            {
                using var memory = new MemoryStream();
                await context.Request.InputStream.CopyToAsync(memory).ConfigureAwait(false);
                var path = context.Request.Url?.AbsolutePath.TrimEnd('/') ?? "";
                var service = path[(path.LastIndexOf('/') + 1)..];
                var answer = await handler(service, memory.ToArray()).ConfigureAwait(false);
                context.Response.StatusCode = 200;
                context.Response.ContentType = "application/json";
                context.Response.ContentLength64 = answer.Length;
                await context.Response.OutputStream.WriteAsync(answer).ConfigureAwait(false);
                context.Response.Close();
            }
            catch (Exception)
            {
                try { context.Response.Abort(); } catch (Exception) { }
            }
        }
    }
}
