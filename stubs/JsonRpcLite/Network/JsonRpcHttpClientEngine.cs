// Stand-in for the outside library JsonRpcLite, written for this project: the HTTP side of a client.
namespace JsonRpcLite.Network
{
    /// <summary>Posts JSON-RPC bodies to {url}{service} over one shared, thread-safe HttpClient.</summary>
    public class JsonRpcHttpClientEngine : IDisposable
    {
        private readonly HttpClient _http = new HttpClient { Timeout = TimeSpan.FromSeconds(100) };

        public JsonRpcHttpClientEngine(string url)
        {
            Url = url.EndsWith('/') ? url : url + "/";
        }

        public string Url { get; }

        /// <summary>Sends one request synchronously and returns the response body.</summary>
        internal byte[] Post(string service, byte[] body)
        {
            using var request = new HttpRequestMessage(HttpMethod.Post, Url + service)
            {
                Content = new ByteArrayContent(body)
            };
            request.Content.Headers.ContentType = new System.Net.Http.Headers.MediaTypeHeaderValue("application/json");
            using var response = _http.Send(request, HttpCompletionOption.ResponseContentRead);
            using var stream = response.Content.ReadAsStream();
            using var memory = new MemoryStream();
            stream.CopyTo(memory);
            if (!response.IsSuccessStatusCode && memory.Length == 0)
            {
                response.EnsureSuccessStatusCode();
            }
            return memory.ToArray();
        }

        public void Dispose() => _http.Dispose();
    }
}
