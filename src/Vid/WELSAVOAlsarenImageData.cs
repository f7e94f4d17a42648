/*
 * Wraps one image container, identified by Id, inside a native VID backend, together with its
 * version, probe, image format and an opaque extended-data block. Every operation forwards Id
 * either to an injected IVidService or, when none is set, to the Windows or Android proxy chosen
 * by WELSAVO.Platform. SetProbe and SetExtendedData change the local copy only after the backend
 * confirms the change. AddImage works only in Create mode and GetImage only in Open mode, both
 * under a per-instance lock shared with Close. Close releases the backend container once, and
 * Dispose calls Close. Every public method logs exceptions and returns false or null.
 */
using System;

namespace MelmeNix.Vid
{
    public class WELSAVOAlsarenImageData : IDisposable
    {
        /// <summary>
        /// Serializes AddImage, GetImage and Close on this instance. SetProbe and SetExtendedData
        /// do not take it.
        /// </summary>
        private readonly object _addGetLocker = new object();

        public string Id { get; }
        public int Version { get; }
        /// <summary>
        /// In Open mode this is the constructor value and bounds GetImage. In Create mode AddImage
        /// replaces it with the count the backend returns.
        /// </summary>
        public int ImageCount { get; private set; }
        /// <summary>
        /// Reflects the last probe the backend accepted through SetProbe, or the constructor value
        /// if none has been accepted.
        /// </summary>
        public WELSAVOAlsarenProbe Probe { get; private set; }
        public WELSAVOVidImageFormat ImageFormat { get; }
        /// <summary>
        /// Holds the exact array last accepted by SetExtendedData, not a copy, so later writes to
        /// that array show through this property.
        /// </summary>
        public byte[] ExtendedData { get; private set; }
        public WELSAVOOperationMode OperationMode { get; }
        /// <summary>
        /// Guards Dispose so Close and SuppressFinalize run only once. It is set even if Close
        /// failed.
        /// </summary>
        private bool _disposed;
        /// <summary>
        /// Becomes true only after the backend close call returns normally. It blocks AddImage and
        /// GetImage but not SetProbe or SetExtendedData.
        /// </summary>
        private bool _closed = false;
        /// <summary>
        /// When set, every call goes through this service; when null, calls go to the platform
        /// proxy chosen by WELSAVO.Platform.
        /// </summary>
        private IVidService _vidService;

        /// <summary>
        /// Stores values only. No backend call is made, and later methods address the backend
        /// solely by Id.
        /// </summary>
        public WELSAVOAlsarenImageData(string id, int version, int imageCount, WELSAVOAlsarenProbe probe,
            WELSAVOVidImageFormat imageFormat, byte[] extendedData,
            WELSAVOOperationMode operationMode)
        {
            Id = id;
            Version = version;
            ImageCount = imageCount;
            Probe = probe;
            ImageFormat = imageFormat;
            ExtendedData = extendedData;
            OperationMode = operationMode;
        }

        /// <summary>
        /// Redirects every later call to the given service, and null restores the platform proxy
        /// path. The field is written without the lock, so set it before other threads use the
        /// object.
        /// </summary>
        public void SetVidService(IVidService vidService)
        {
            _vidService = vidService;
        }

        /// <summary>
        /// Returns true and updates Probe only when the backend accepts the probe. On rejection, an
        /// unknown platform or an exception, Probe keeps its old value and false is returned.
        /// </summary>
        public bool SetProbe(WELSAVOAlsarenProbe probe)
        {
            try
            {
                if (_vidService == null)
                {
                    if (WELSAVO.GetWELSAVOProxy()?.GetWELSAVOVid() == null)
                    {
                        throw new Exception("WELSAVOVid is Null");
                    }

                    // Stays false for any platform other than Windows or Android, which makes the
                    // call return false.
                    var succProbe = false;
                    switch (WELSAVO.Platform)
                    {
                        case WELSAVOPlatform.Windows:
                            var winWELSAVOVid = WELSAVO.GetWELSAVOProxy().GetWELSAVOVid() as WELSAVOVidForWindows;
                            succProbe = winWELSAVOVid.SetProbe(Id, probe);
                            break;
                        case WELSAVOPlatform.Android:
                            var androidWELSAVOVid = WELSAVO.GetWELSAVOProxy().GetWELSAVOVid() as WELSAVOVidForAndroid;
                            succProbe = androidWELSAVOVid.SetProbe(Id, probe);
                            break;
                    }

                    if (succProbe)
                    {
                        Probe = probe;
                        return true;
                    }
                }
                else
                {
                    // The service path calls a method with the same name as the proxy method,
                    // whereas SetExtendedData calls SetExtendedData_2 on the service.
                    if (_vidService.SetProbe(Id, probe))
                    {
                        Probe = probe;
                        return true;
                    }
                }

                return false;
            }
            catch (Exception e)
            {
                WELSAVO.WELSAVOLogInfoNotificated?.Invoke(null, new WELSAVOLogEventArgs(
                    WELSAVODeviceLogCategory.Error,
                    $"错误方法名：{System.Reflection.MethodBase.GetCurrentMethod().DeclaringType.Name}.{System.Reflection.MethodBase.GetCurrentMethod().Name}, 错误信息：{e}"));
            }

            return false;
        }

        /// <summary>
        /// Follows the same confirm-then-store pattern as SetProbe: ExtendedData changes only after
        /// the backend reports success.
        /// </summary>
        public bool SetExtendedData(byte[] extendedData)
        {
            try
            {
                if (_vidService == null)
                {
                    if (WELSAVO.GetWELSAVOProxy()?.GetWELSAVOVid() == null)
                    {
                        throw new Exception("WELSAVOVid is Null");
                    }

                    var succeeded = false;
                    switch (WELSAVO.Platform)
                    {
                        case WELSAVOPlatform.Windows:
                            var winWELSAVOVid = WELSAVO.GetWELSAVOProxy().GetWELSAVOVid() as WELSAVOVidForWindows;
                            succeeded = winWELSAVOVid.SetExtendedData(Id, extendedData);
                            break;
                        case WELSAVOPlatform.Android:
                            var androidWELSAVOVid = WELSAVO.GetWELSAVOProxy().GetWELSAVOVid() as WELSAVOVidForAndroid;
                            succeeded = androidWELSAVOVid.SetExtendedData(Id, extendedData);
                            break;
                    }

                    if (succeeded)
                    {
                        ExtendedData = extendedData;
                        return true;
                    }
                }
                else
                {
                    if (_vidService.SetExtendedData_2(Id, extendedData))
                    {
                        ExtendedData = extendedData;
                        return true;
                    }
                }

                return false;
            }
            catch (Exception e)
            {
                WELSAVO.WELSAVOLogInfoNotificated?.Invoke(null, new WELSAVOLogEventArgs(
                    WELSAVODeviceLogCategory.Error,
                    $"错误方法名：{System.Reflection.MethodBase.GetCurrentMethod().DeclaringType.Name}.{System.Reflection.MethodBase.GetCurrentMethod().Name}, 错误信息：{e}"));
            }

            return false;
        }

        public bool AddImage(WELSAVOAlsarenImage welsavoAlsarenImage)
        {
            try
            {
                if (_closed)
                {
                    throw new InvalidOperationException("ImageData closed.");
                }

                if (OperationMode != WELSAVOOperationMode.Create)
                {
                    throw new InvalidOperationException("Can not add image under open mode.");
                }

                // Stays -1 when the platform is neither Windows nor Android, so the call returns
                // false.
                var newImageCount = -1;
                // Keeps the backend add and the ImageCount update together, so concurrent adds
                // cannot store counts out of order.
                lock (_addGetLocker)
                {
                    if (_vidService == null)
                    {
                        if (WELSAVO.GetWELSAVOProxy()?.GetWELSAVOVid() == null)
                        {
                            throw new Exception("WELSAVOVid is Null");
                        }

                        switch (WELSAVO.Platform)
                        {
                            case WELSAVOPlatform.Windows:
                                var winWELSAVOVid = WELSAVO.GetWELSAVOProxy().GetWELSAVOVid() as WELSAVOVidForWindows;
                                newImageCount = winWELSAVOVid.AddImageToWELSAVOAlsarenImageData(Id, welsavoAlsarenImage);
                                break;
                            case WELSAVOPlatform.Android:
                                var androidWELSAVOVid = WELSAVO.GetWELSAVOProxy().GetWELSAVOVid() as WELSAVOVidForAndroid;
                                newImageCount = androidWELSAVOVid.AddImageToWELSAVOAlsarenImageData(Id, welsavoAlsarenImage);
                                break;
                        }
                    }
                    else
                    {
                        // The service must return -1 for failure, otherwise the container's new
                        // image count.
                        newImageCount = _vidService.AddImageToVID_2(Id, welsavoAlsarenImage);
                    }

                    // Example: if the backend returns 5, ImageCount becomes 5 and true is
                    // returned. A return of -1 leaves ImageCount as it was.
                    if (newImageCount != -1)
                    {
                        ImageCount = newImageCount;
                        return true;
                    }

                    return false;
                }
            }
            catch (Exception e)
            {
                WELSAVO.WELSAVOLogInfoNotificated?.Invoke(null, new WELSAVOLogEventArgs(
                    WELSAVODeviceLogCategory.Error,
                    $"错误方法名：{System.Reflection.MethodBase.GetCurrentMethod().DeclaringType.Name}.{System.Reflection.MethodBase.GetCurrentMethod().Name}, 错误信息：{e}"));
            }

            return false;
        }

        /// <summary>
        /// Reads one image in Open mode. It returns null on a closed object, wrong mode,
        /// out-of-range index, missing proxy or backend exception, and each of these is logged.
        /// </summary>
        public WELSAVOAlsarenImage GetImage(int index)
        {
            try
            {
                if (_closed)
                {
                    throw new InvalidOperationException("ImageData closed.");
                }
                if (OperationMode != WELSAVOOperationMode.Open)
                {
                    throw new InvalidOperationException("Can not open image under create mode.");
                }
                // Example: with ImageCount 4, indexes 0 through 3 reach the backend, while 4 or -1
                // throw, are logged, and yield null.
                if (index >= ImageCount || index < 0)
                {
                    throw new IndexOutOfRangeException("Can not find image Data");
                }

                lock (_addGetLocker)
                {
                    if (_vidService == null)
                    {
                        if (WELSAVO.GetWELSAVOProxy()?.GetWELSAVOVid() == null)
                        {
                            throw new Exception("WELSAVOVid is Null");
                        }

                        switch (WELSAVO.Platform)
                        {
                            case WELSAVOPlatform.Windows:
                                var winWELSAVOVid = WELSAVO.GetWELSAVOProxy().GetWELSAVOVid() as WELSAVOVidForWindows;
                                return winWELSAVOVid.GetImage(Id, index);
                            case WELSAVOPlatform.Android:
                                var androidWELSAVOVid = WELSAVO.GetWELSAVOProxy().GetWELSAVOVid() as WELSAVOVidForAndroid;
                                return androidWELSAVOVid.GetImage(Id, index);
                        }
                    }
                    else
                    {
                        // Passes false as a third argument that the proxy calls do not take.
                        return _vidService.GetImage_2(Id, index, false);
                    }

                    return null;
                }
            }
            catch (Exception e)
            {
                WELSAVO.WELSAVOLogInfoNotificated?.Invoke(null, new WELSAVOLogEventArgs(
                    WELSAVODeviceLogCategory.Error,
                    $"错误方法名：{System.Reflection.MethodBase.GetCurrentMethod().DeclaringType.Name}.{System.Reflection.MethodBase.GetCurrentMethod().Name}, 错误信息：{e}"));
            }

            return null;
        }

        /// <summary>
        /// Releases the backend container once. If another thread holds the lock in AddImage or
        /// GetImage, Close waits for it.
        /// </summary>
        public void Close()
        {
            try
            {
                if (!_closed)
                {

                    lock (_addGetLocker)
                    {
                        if (_vidService == null)
                        {
                            if (WELSAVO.GetWELSAVOProxy()?.GetWELSAVOVid() == null)
                            {
                                throw new Exception("WELSAVOVid is Null");
                            }

                            switch (WELSAVO.Platform)
                            {
                                case WELSAVOPlatform.Windows:
                                    var winWELSAVOVid = WELSAVO.GetWELSAVOProxy().GetWELSAVOVid() as WELSAVOVidForWindows;
                                    winWELSAVOVid.CloseWELSAVOAlsarenImageData(Id);
                                    break;
                                case WELSAVOPlatform.Android:
                                    var androidWELSAVOVid = WELSAVO.GetWELSAVOProxy().GetWELSAVOVid() as WELSAVOVidForAndroid;
                                    androidWELSAVOVid.CloseWELSAVOAlsarenImageData(Id);
                                    break;
                            }
                        }
                        else
                        {
                            _vidService.CloseWELSAVOAlsarenImageData(Id);
                        }
                        
                    }
                    
                    // Skipped when the backend call throws, so the object stays open and a later
                    // Close retries.
                    _closed = true;
                }
            }
            catch (Exception e)
            {
                WELSAVO.WELSAVOLogInfoNotificated?.Invoke(null, new WELSAVOLogEventArgs(
                    WELSAVODeviceLogCategory.Error,
                    $"错误方法名：{System.Reflection.MethodBase.GetCurrentMethod().DeclaringType.Name}.{System.Reflection.MethodBase.GetCurrentMethod().Name}, 错误信息：{e}"));
            }
        }

        /// <summary>
        /// Close only logs its failures, so Dispose never throws because of them.
        /// </summary>
        public void Dispose()
        {
            if (!_disposed)
            {
                Close();
                GC.SuppressFinalize(this);
                _disposed = true;
            }
        }
    }
}
