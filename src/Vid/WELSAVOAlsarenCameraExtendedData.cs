/*
 * Wraps one camera extended-data container, identified by Id, that lives in a native VID backend.
 * Every operation forwards Id either to an injected IVidService or, when none is set, to the
 * Windows or Android proxy chosen by WELSAVO.Platform. The instance is built in one OperationMode:
 * Create allows only AddImage, and Open allows only GetImage. A per-instance lock serializes those
 * calls along with Close and ToBytes. Close releases the backend container once and then marks the
 * object closed, and Dispose goes through Close. Each public method catches any exception, reports
 * it through WELSAVOLogInfoNotificated, and returns false or null instead.
 */
using System;

namespace MelmeNix.Vid
{
    public class WELSAVOAlsarenCameraExtendedData : IDisposable
    {
        /// <summary>
        /// Set only after the backend close call returns normally, so a failed Close leaves this
        /// false and a later Close or Dispose tries again. AddImage and GetImage refuse to run once
        /// it is true.
        /// </summary>
        private bool _closed = false;
        /// <summary>
        /// Per-instance lock taken by AddImage, GetImage, Close and ToBytes, so two threads never
        /// drive the same backend container at once through this object. The static FromBytes
        /// methods do not use it.
        /// </summary>
        private readonly object _addGetLocker = new object();
        /// <summary>
        /// Guards Dispose so Close and SuppressFinalize run at most once per instance.
        /// </summary>
        private bool _disposed;
        /// <summary>
        /// When set, every call goes through this service; when null, calls go to the platform
        /// proxy chosen by WELSAVO.Platform.
        /// </summary>
        private IVidService _vidService;
        public string Id { get; }
        /// <summary>
        /// In Open mode this is the count passed to the constructor and is the bound GetImage
        /// checks. In Create mode AddImage overwrites it with the count the backend returns.
        /// </summary>
        public int ImageCount { get; private set; }
        public WELSAVOOperationMode OperationMode { get; }

        /// <summary>
        /// Only stores the values. No backend call happens here, and later methods address the
        /// backend solely by Id.
        /// </summary>
        public WELSAVOAlsarenCameraExtendedData(string id, int imageCount, 
            WELSAVOOperationMode operationMode)
        {
            Id = id;
            ImageCount = imageCount;
            OperationMode = operationMode;
        }

        /// <summary>
        /// Switches the routing for every later call on this instance, and passing null returns to
        /// the platform proxy path. The field is written without the lock, so set it before other
        /// threads use the object.
        /// </summary>
        public void SetVidService(IVidService vidService)
        {
            _vidService = vidService;
        }


        /// <summary>
        /// Returns true only when the backend reports a new image count other than -1. A closed
        /// object, a non-Create mode, a missing proxy or any backend exception all yield false
        /// after the error is logged.
        /// </summary>
        public bool AddImage(WELSAVOAlsarenImage welsavoAlsarenImage)
        {
            try
            {
                if (_closed)
                {
                    throw new InvalidOperationException("ImageData closed.");
                }

                // Mode is fixed at construction, so a container opened for reading can never gain
                // images through this object.
                if (OperationMode != WELSAVOOperationMode.Create)
                {
                    throw new InvalidOperationException("Can not add image under open mode.");
                }

                var newImageCount = -1;
                // The backend call and the ImageCount update happen together under the lock, so
                // concurrent AddImage calls cannot store counts out of order.
                lock (_addGetLocker)
                {
                    if (_vidService == null)
                    {
                        // Checked before the switch so that a missing proxy or VID object becomes
                        // a logged failure rather than a dereference inside a case.
                        if (WELSAVO.GetWELSAVOProxy()?.GetWELSAVOVid() == null)
                        {
                            throw new Exception("WELSAVOVid is Null");
                        }

                        // Any other platform value leaves newImageCount at -1, so the call returns false.
                        switch (WELSAVO.Platform)
                        {
                            case WELSAVOPlatform.Windows:
                                // The as cast yields null if the VID object is another type. The
                                // following call then throws NullReferenceException, which the
                                // outer catch turns into a logged false.
                                var winWELSAVOVid = WELSAVO.GetWELSAVOProxy().GetWELSAVOVid() as WELSAVOVidForWindows;
                                newImageCount = winWELSAVOVid.AddImageToWELSAVOAlsarenCameraExtendedData(Id, welsavoAlsarenImage);
                                break;
                            case WELSAVOPlatform.Android:
                                var androidWELSAVOVid = WELSAVO.GetWELSAVOProxy().GetWELSAVOVid() as WELSAVOVidForAndroid;
                                newImageCount = androidWELSAVOVid.AddImageToWELSAVOAlsarenCameraExtendedData(Id, welsavoAlsarenImage);
                                break;
                        }


                    }
                    else
                    {
                        // The injected service receives the same Id and image and follows the same
                        // convention: -1 for failure, otherwise the container's new image count.
                        newImageCount = _vidService.AddImageToVCE_2(Id, welsavoAlsarenImage);
                    }

                    // Example: if the backend returns 3, ImageCount becomes 3 and true is
                    // returned. A return of -1 leaves ImageCount unchanged and yields false.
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
                // Logs the declaring type and method name together with the full exception text
                // under the Error category. The sender is null, and nothing happens if no handler
                // is attached.
                WELSAVO.WELSAVOLogInfoNotificated?.Invoke(null, new WELSAVOLogEventArgs(
                    WELSAVODeviceLogCategory.Error,
                    $"错误方法名：{System.Reflection.MethodBase.GetCurrentMethod().DeclaringType.Name}.{System.Reflection.MethodBase.GetCurrentMethod().Name}, 错误信息：{e}"));
            }

            return false;
        }

        /// <summary>
        /// Reads one image by index from an Open-mode container, returning null on any failure
        /// rather than throwing.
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
                // Example: with ImageCount 3, indexes 0 to 2 pass, while 3 or -1 throw
                // IndexOutOfRangeException. That exception is caught and logged, so the caller
                // just receives null.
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
                        // Only this path passes a third argument, fixed at false. The platform
                        // proxies take only Id and index.
                        return _vidService.GetImage_2(Id, index, false);
                    }
                    // Reached only when the platform is neither Windows nor Android.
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
        /// Releases the backend container for Id once. The lock keeps this from running while an
        /// AddImage or GetImage call holds the container.
        /// </summary>
        public void Close()
        {
            try
            {
                // Repeated calls after a successful close do nothing, so calling both Close and
                // Dispose is harmless.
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
                                    winWELSAVOVid.CloseWELSAVOAlsarenCameraExtendedData(Id);
                                    break;
                                case WELSAVOPlatform.Android:
                                    var androidWELSAVOVid = WELSAVO.GetWELSAVOProxy().GetWELSAVOVid() as WELSAVOVidForAndroid;
                                    androidWELSAVOVid.CloseWELSAVOAlsarenCameraExtendedData(Id);
                                    break;
                            }
                        }
                        else
                        {
                            _vidService.CloseWELSAVOAlsarenCameraExtendedData(Id);
                        }
                    }

                    // Placed after the backend call so that an exception there skips it and leaves
                    // the object open.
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
        /// No finalizer is declared in this class. _disposed is set even when Close failed and only
        /// logged, so a second Dispose will not retry the close.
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

        /// <summary>
        /// Serializes the backend container for Id. Unlike AddImage and GetImage, it checks neither
        /// _closed nor OperationMode, so what a closed container yields is up to the backend.
        /// </summary>
        public byte[] ToBytes()
        {

            try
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
                                return winWELSAVOVid.ConvertWELSAVOAlsarenCameraExtendedDataToBytes(Id);
                            case WELSAVOPlatform.Android:
                                var androidWELSAVOVid = WELSAVO.GetWELSAVOProxy().GetWELSAVOVid() as WELSAVOVidForAndroid;
                                return androidWELSAVOVid.ConvertWELSAVOAlsarenCameraExtendedDataToBytes(Id);
                        }
                    }
                    else
                    {
                        return _vidService.ConvertWELSAVOAlsarenCameraExtendedDataToBytes(Id);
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
        /// Rebuilds an instance from bytes and a path through the platform proxy only, ignoring any
        /// IVidService. The returned object is produced by the proxy call itself.
        /// </summary>
        public static WELSAVOAlsarenCameraExtendedData FromBytes(byte[] bytes, string path)
        {
            try
            {
                if (WELSAVO.GetWELSAVOProxy()?.GetWELSAVOVid() == null)
                {
                    throw new Exception("WELSAVOVid is Null");
                }

                switch (WELSAVO.Platform)
                {
                    case WELSAVOPlatform.Windows:
                        var winWELSAVOVid = WELSAVO.GetWELSAVOProxy().GetWELSAVOVid() as WELSAVOVidForWindows;
                        return winWELSAVOVid.ConvertBytesToWELSAVOAlsarenCameraExtendedData(bytes, path);
                    case WELSAVOPlatform.Android:
                        var androidWELSAVOVid = WELSAVO.GetWELSAVOProxy().GetWELSAVOVid() as WELSAVOVidForAndroid;
                        return androidWELSAVOVid.ConvertBytesToWELSAVOAlsarenCameraExtendedData(bytes, path);
                }
            }
            catch (Exception e)
            {
                WELSAVO.WELSAVOLogInfoNotificated?.Invoke(null, new WELSAVOLogEventArgs(
                    WELSAVODeviceLogCategory.Error,
                    $"错误方法名：{System.Reflection.MethodBase.GetCurrentMethod().DeclaringType.Name}.{System.Reflection.MethodBase.GetCurrentMethod().Name}, 错误信息：{e}"));
            }

            // Returned for an unknown platform or after a logged exception.
            return null;
        }

        /// <summary>
        /// Performs the same conversion through an explicit service; the service method takes path
        /// before bytes, the reverse of this signature. A null vidService throws
        /// NullReferenceException, which is logged, and null is returned.
        /// </summary>
        public static WELSAVOAlsarenCameraExtendedData FromBytes(byte[] bytes, string path, IVidService vidService)
        {
            try
            {
                return vidService.ConvertBytesToWELSAVOAlsarenCameraExtendedData(path, bytes);
            }
            catch (Exception e)
            {
                WELSAVO.WELSAVOLogInfoNotificated?.Invoke(null, new WELSAVOLogEventArgs(
                    WELSAVODeviceLogCategory.Error,
                    $"错误方法名：{System.Reflection.MethodBase.GetCurrentMethod().DeclaringType.Name}.{System.Reflection.MethodBase.GetCurrentMethod().Name}, 错误信息：{e}"));
            }

            return null;
        }
    }
}
