/*
 * Buffers notifications in a process-wide FIFO queue and replays them to NotificationReceived
 * subscribers from a long-running background loop. Enqueue adds items while the pool is not
 * disposed, and Initialize starts the loop, which drains the queue and then sleeps 5 ms. Dispose
 * stops delivery and empties the queue.
 */
using System.Collections.Concurrent;

namespace MelmeNix.Notification
{
    internal class WELSAVONotificationPool
    {
        private static WELSAVONotificationPool? _notificationPool;
        private readonly ConcurrentQueue<WELSAVONotificationArgs?> _welsavoNotificationQueue;
        private bool _disposed;
        private int _generation;

        public event EventHandler<WELSAVONotificationArgs?>? NotificationReceived;
        /// <summary>
        /// Lazy creation; concurrent first access may build two instances, but all get the one stored.
        /// </summary>
        public static WELSAVONotificationPool Instance => LazyInitializer.EnsureInitialized(ref _notificationPool);
        public WELSAVONotificationPool()
        {
            _welsavoNotificationQueue = new ConcurrentQueue<WELSAVONotificationArgs?>();
        }

        /// <summary>
        /// Each call starts another drain loop; a loop ends once a later call has started its own.
        /// </summary>
        public void Initialize()
        {
            // Clearing the flag lets a pool that was disposed earlier accept and deliver items
            // again.
            _disposed = false;
            var generation = Interlocked.Increment(ref _generation);

            Task.Factory.StartNew(() =>
            {
                while (!_disposed && generation == _generation)
                {
                    try
                    {
                        // The generation is checked before each dequeue, so a superseded loop
                        // stops in the middle of a drain.
                        while (generation == _generation && _welsavoNotificationQueue.TryDequeue(out var welsavoNotificationArgs) && !_disposed)
                        {
                            NotificationReceived?.Invoke(this, welsavoNotificationArgs);
                        }
                    }
                    catch (Exception ex)
                    {
                        // A throwing handler ends only the current pass, and the item it failed on
                        // has already been dequeued and is not retried.
                        WELSAVO.WELSAVOLogInfoNotificated?.Invoke(null, new WELSAVOLogEventArgs(WELSAVODeviceLogCategory.Error, $"WELSAVONotificationPool NotificationReceived Invoke Error, 错误信息：{ex}"));
                    }

                    Thread.Sleep(5);
                }
            }, TaskCreationOptions.LongRunning);
        }

        public void Enqueue(WELSAVONotificationArgs args)
        {
            try
            {
                // After Dispose, items are dropped silently until Initialize runs again.
                if (_disposed)
                {
                    return;
                }
                _welsavoNotificationQueue.Enqueue(args);
            }
            catch (Exception ex)
            {
                WELSAVO.WELSAVOLogInfoNotificated?.Invoke(null, new WELSAVOLogEventArgs(WELSAVODeviceLogCategory.Error, $"WELSAVONotificationPool Enqueue Error, 错误信息：{ex}"));
            }
        }

        public void Dispose()
        {
            if (!_disposed)
            {
                _disposed = true;

                // Pending items are thrown away, not delivered.
                while (_welsavoNotificationQueue.TryDequeue(out _))
                {
                }
            }
        }
    }
}
