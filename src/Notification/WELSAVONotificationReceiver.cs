/*
 * Hosts a JSON-RPC HTTP server on a local endpoint that exposes WELSAVONotificationService, and
 * puts every notification it receives into the shared notification pool. Initialize starts the
 * server and then the pool's drain loop. Dispose stops the server, detaches the handler and
 * disposes the pool.
 */
using JsonRpcLite.Network;
using JsonRpcLite.Rpc;

namespace MelmeNix.Notification
{
    internal class WELSAVONotificationReceiver
    {
        private JsonRpcServer? _server;
        private IFISNotificationService? _welsavoNotificationService;

        private static WELSAVONotificationReceiver? _notificationReceiver;
        private bool _disposed;

        public static WELSAVONotificationReceiver Instance => _notificationReceiver ??= new WELSAVONotificationReceiver();

        public void Initialize()
        {
            _disposed = false;
            CreateJsonRpcServer();

            // The pool's loop is what delivers queued items to subscribers such as WELSAVOLorvizo;
            // without this call they would only pile up.
            WELSAVONotificationPool.Instance.Initialize();
        }

        private void CreateJsonRpcServer()
        {
            _server = new JsonRpcServer();

            _welsavoNotificationService = new WELSAVONotificationService();
            _welsavoNotificationService.NotificationReceived += OnNotificationReceived;

            _server.RegisterService<IFISNotificationService>(_welsavoNotificationService);

            var httpServerEngine = new JsonRpcHttpServerEngine("http://127.0.0.1:8091/");

            _server.UseEngine(httpServerEngine);
            _server.Start();
        }

        public void Dispose()
        {
            if (!_disposed)
            {
                _server?.Stop();
                _server = null;

                if (_welsavoNotificationService != null)
                {
                    _welsavoNotificationService.NotificationReceived -= OnNotificationReceived;
                    _welsavoNotificationService = null;
                }

                // The pool is shared, so disposing the receiver discards pending notifications and
                // stops delivery for every subscriber.
                WELSAVONotificationPool.Instance.Dispose();

                _disposed = true;
            }
        }

        private void OnNotificationReceived(object? sender, WELSAVONotificationArgs e)
        {
            // Handing the item to the queue lets the RPC call return without waiting for
            // subscribers, which run later on the pool's loop.
            WELSAVONotificationPool.Instance.Enqueue(e);
        }
    }
}
