/*
 * Forwards image-data operations to a JSON-RPC service and moves the large byte payloads over a
 * pair of named pipes kept for each object Id. The create, open and byte-conversion methods
 * register three things for each Id the service returns: an outgoing PipeClient, an incoming
 * PipeServer and a stack that buffers received bytes. Later calls with that Id index these
 * dictionaries, so they need all three to exist. Outgoing images and extended data are written to
 * the pipe first and then announced to the service with their metadata and byte length, while
 * incoming images arrive as metadata by RPC and GetImage polls the stack that OnDataReceived
 * fills. The remaining methods convert between the WELSAVO model types and the Trans transfer
 * types in both directions, and a Close method or Dispose tears the per-Id resources down.
 */
using MelmeNix.Vid.TransVid;
using MelmeNix.Vid.Visuals;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Threading;

namespace MelmeNix.Vid
{
    /// <summary>
    /// Windows下英诺图像对象类，提供英诺图像相关调用
    /// </summary>
    internal class WELSAVOVidForWindows : IFISVid
    {
        /// <summary>
        /// Service proxy taken once in the constructor. Every call that crosses to the service goes
        /// through it, while raw pixel and extended-data bytes go through the pipes instead.
        /// </summary>
        private readonly IVidService _vidService;

        /// <summary>
        /// PipeClient列表，键对FISAlsarenImageDataId
        /// </summary>
        private readonly ConcurrentDictionary<string, PipeClient> _pipeClientList;

        /// <summary>
        /// PipeServer列表，键对FISAlsarenImageDataId
        /// </summary>
         private readonly ConcurrentDictionary<string, PipeServer> _pipeServerList;

        /// <summary>
        /// PipeServerReceiveCache，键对FISAlsarenImageDataId,用于缓存达到的图像原始数据
        /// </summary>
        private readonly ConcurrentDictionary<string, ConcurrentStack<byte[]>> _pipeServerReceiveCache;

        /// <summary>
        /// Set by the first Dispose call so that later calls do nothing.
        /// </summary>
        private bool _disposed;

        /// <summary>
        /// 初始化
        /// </summary>
        public WELSAVOVidForWindows()
        {
            _vidService = WELSAVOJsonRpcClient.GetService<IVidService>();
            // The three dictionaries start empty and share one key space: the Id of each image or
            // camera data object the service hands back. Entries are added only by the create,
            // open and byte-conversion methods, and removed only by the matching Close method or
            // by Dispose.
            _pipeClientList = new ConcurrentDictionary<string, PipeClient>();
            _pipeServerList = new ConcurrentDictionary<string, PipeServer>();
            _pipeServerReceiveCache = new ConcurrentDictionary<string, ConcurrentStack<byte[]>>();
        }

        /// <summary>
        ///  日志消息
        /// </summary>
        private void OnLogMsgThrow(object sender, WELSAVOLogEventArgs e)
        {
            // Relays pipe log messages to the global notification event, with null as sender
            // rather than the pipe that raised them.
            WELSAVO.WELSAVOLogInfoNotificated?.Invoke(null, e);
        }

        #region 创建英诺图像对象
        /// <summary>
        /// 创建英诺图像对象
        /// </summary>
        /// <param name="filePath">路径</param>
        /// <returns>英诺图像对象</returns>
        public WELSAVOAlsarenImageData CreateWELSAVOAlsarenImageData(string filePath)
        {
            try
            {
                // Any exception from this service call or from the pipe setup below lands in the
                // catch, so callers see null on failure and never an exception.
                WELSAVOAlsarenImageData welsavoAlsarenImageData = _vidService.CreateWELSAVOAlsarenImageData(filePath);
                // A null result or an empty Id returns null without creating anything, because
                // every per-Id resource is keyed by that Id.
                if (welsavoAlsarenImageData != null && !string.IsNullOrEmpty(welsavoAlsarenImageData.Id))
                {
                    // An Id that is already registered keeps its existing pipes instead of getting
                    // a second pair. The check and the add are separate steps, so if another
                    // thread registers the same Id in between, TryAdd inside CreateNewPipeClient
                    // fails and the exception is logged below and null returned.
                    if (!_pipeClientList.ContainsKey(welsavoAlsarenImageData.Id))
                    {
                        CreateNewPipeClient(welsavoAlsarenImageData.Id);
                    }
                    if (!_pipeServerList.ContainsKey(welsavoAlsarenImageData.Id))
                    {
                        CreateNewPipeServer(welsavoAlsarenImageData.Id);
                    }
                    // The receive stack must exist for this Id before data arrives or GetImage
                    // runs. Without it, OnDataReceived discards incoming buffers, and GetImage
                    // logs a warning and returns null.
                    if (!_pipeServerReceiveCache.ContainsKey(welsavoAlsarenImageData.Id))
                    {
                        if (!_pipeServerReceiveCache.TryAdd(welsavoAlsarenImageData.Id, new ConcurrentStack<byte[]>()))
                        {
                            throw new Exception("Try Add PipeServerReceiveCache " + welsavoAlsarenImageData.Id + " Error");
                        }
                    }
                    // Reached only after the client, the server and the receive stack are all
                    // registered for the Id.
                    return welsavoAlsarenImageData;
                }
            }
            catch (Exception ex)
            {
                // Logs the full exception text together with the declaring type and method name
                // found by reflection. The exception is not rethrown.
                WELSAVO.WELSAVOLogInfoNotificated?.Invoke(null, new WELSAVOLogEventArgs(WELSAVODeviceLogCategory.Error,
                    $"错误方法名：{MethodBase.GetCurrentMethod().DeclaringType.Name}.{MethodBase.GetCurrentMethod().Name}, 错误信息：" + ex.ToString()));
            }
            return null;
        }

        /// <summary>
        /// 打开英诺图像对象
        /// </summary>
        /// <param name="filePath">路径</param>
        /// <returns>英诺图像对象</returns>
        public WELSAVOAlsarenImageData OpenWELSAVOAlsarenImageData(string filePath)
        {
            try
            {
                // Same registration steps as CreateWELSAVOAlsarenImageData, applied to the object
                // the service opens from the path. Failures are logged and yield null in the same
                // way.
                WELSAVOAlsarenImageData welsavoAlsarenImageData = _vidService.OpenWELSAVOAlsarenImageData(filePath);
                if (welsavoAlsarenImageData != null && !string.IsNullOrEmpty(welsavoAlsarenImageData.Id))
                {
                    if (!_pipeClientList.ContainsKey(welsavoAlsarenImageData.Id))
                    {
                        CreateNewPipeClient(welsavoAlsarenImageData.Id);
                    }
                    if (!_pipeServerList.ContainsKey(welsavoAlsarenImageData.Id))
                    {
                        CreateNewPipeServer(welsavoAlsarenImageData.Id);
                    }
                    if (!_pipeServerReceiveCache.ContainsKey(welsavoAlsarenImageData.Id))
                    {
                        if (!_pipeServerReceiveCache.TryAdd(welsavoAlsarenImageData.Id, new ConcurrentStack<byte[]>()))
                        {
                            throw new Exception("Try Add PipeServerReceiveCache " + welsavoAlsarenImageData.Id + " Error");
                        }
                    }
                    return welsavoAlsarenImageData;
                }
            }
            catch (Exception ex)
            {
                WELSAVO.WELSAVOLogInfoNotificated?.Invoke(null, new WELSAVOLogEventArgs(WELSAVODeviceLogCategory.Error,
                    $"错误方法名：{MethodBase.GetCurrentMethod().DeclaringType.Name}.{MethodBase.GetCurrentMethod().Name}, 错误信息：" + ex.ToString()));
            }
            return null;
        }

        /// <summary>
        /// 创建英诺Camera图像对象
        /// </summary>
        /// <param name="filePath">路径</param>
        /// <returns>英诺Camera图像对象</returns>
        public WELSAVOAlsarenCameraExtendedData CreateWELSAVOAlsarenCameraExtendedData(string filePath)
        {
            try
            {
                // This follows the same setup as CreateWELSAVOAlsarenImageData. The pipes and cache
                // are keyed by the camera data Id.
                WELSAVOAlsarenCameraExtendedData welsavoAlsarenCameraExtendedData = _vidService.CreateWELSAVOAlsarenCameraExtendedData(filePath);
                // A null object or an empty Id returns null with nothing registered.
                if (welsavoAlsarenCameraExtendedData != null && !string.IsNullOrEmpty(welsavoAlsarenCameraExtendedData.Id))
                {
                    if (!_pipeClientList.ContainsKey(welsavoAlsarenCameraExtendedData.Id))
                    {
                        CreateNewPipeClient(welsavoAlsarenCameraExtendedData.Id);
                    }
                    if (!_pipeServerList.ContainsKey(welsavoAlsarenCameraExtendedData.Id))
                    {
                        CreateNewPipeServer(welsavoAlsarenCameraExtendedData.Id);
                    }
                    if (!_pipeServerReceiveCache.ContainsKey(welsavoAlsarenCameraExtendedData.Id))
                    {
                        if (!_pipeServerReceiveCache.TryAdd(welsavoAlsarenCameraExtendedData.Id, new ConcurrentStack<byte[]>()))
                        {
                            throw new Exception("Try Add PipeServerReceiveCache " + welsavoAlsarenCameraExtendedData.Id + " Error");
                        }
                    }
                    return welsavoAlsarenCameraExtendedData;
                }
            }
            catch (Exception ex)
            {
                WELSAVO.WELSAVOLogInfoNotificated?.Invoke(null, new WELSAVOLogEventArgs(WELSAVODeviceLogCategory.Error,
                    $"错误方法名：{MethodBase.GetCurrentMethod().DeclaringType.Name}.{MethodBase.GetCurrentMethod().Name}, 错误信息：" + ex.ToString()));
            }
            return null;
        }

        /// <summary>
        /// 将字节数组转为英诺Camera图像对象
        /// </summary>
        /// <param name="bytes">字节数组</param>
        /// <param name="filePath">路径</param>
        /// <returns>英诺Camera图像对象</returns>
        internal WELSAVOAlsarenCameraExtendedData ConvertBytesToWELSAVOAlsarenCameraExtendedData(byte[] bytes, string filePath)
        {
            try
            {
                // The service takes the path first and the bytes second, the reverse of this
                // method's parameter order. The returned object is registered exactly as in the
                // create methods.
                WELSAVOAlsarenCameraExtendedData welsavoAlsarenCameraExtendedData = _vidService.ConvertBytesToWELSAVOAlsarenCameraExtendedData(filePath, bytes);
                if (welsavoAlsarenCameraExtendedData != null && !string.IsNullOrEmpty(welsavoAlsarenCameraExtendedData.Id))
                {
                    if (!_pipeClientList.ContainsKey(welsavoAlsarenCameraExtendedData.Id))
                    {
                        CreateNewPipeClient(welsavoAlsarenCameraExtendedData.Id);
                    }
                    if (!_pipeServerList.ContainsKey(welsavoAlsarenCameraExtendedData.Id))
                    {
                        CreateNewPipeServer(welsavoAlsarenCameraExtendedData.Id);
                    }
                    if (!_pipeServerReceiveCache.ContainsKey(welsavoAlsarenCameraExtendedData.Id))
                    {
                        if (!_pipeServerReceiveCache.TryAdd(welsavoAlsarenCameraExtendedData.Id, new ConcurrentStack<byte[]>()))
                        {
                            throw new Exception("Try Add PipeServerReceiveCache " + welsavoAlsarenCameraExtendedData.Id + " Error");
                        }
                    }
                    return welsavoAlsarenCameraExtendedData;
                }
            }
            catch (Exception ex)
            {
                WELSAVO.WELSAVOLogInfoNotificated?.Invoke(null, new WELSAVOLogEventArgs(WELSAVODeviceLogCategory.Error,
                    $"错误方法名：{MethodBase.GetCurrentMethod().DeclaringType.Name}.{MethodBase.GetCurrentMethod().Name}, 错误信息：" + ex.ToString()));
            }
            return null;
        }

        #endregion

        /// <summary>
        /// 设置扩展数据
        /// </summary>
        /// <param name="welsavoAlsarenImageDataId">英诺图像对象Id</param>
        /// <param name="extendedData">扩展数据字节数组</param>
        /// <returns>是否成功</returns>
        internal bool SetExtendedData(string welsavoAlsarenImageDataId, byte[] extendedData)
        {
            // The dictionary indexer throws KeyNotFoundException when no pipe client is registered
            // for the Id. This call must therefore come after a create, open or conversion call
            // for the Id and before its Close call.
            _pipeClientList[welsavoAlsarenImageDataId].SendBytes(extendedData);
            // Only the byte count goes over RPC, because the bytes themselves were just written to
            // the pipe. That is why the pipe write comes first.
            return _vidService.SetExtendedData(welsavoAlsarenImageDataId, extendedData.Length);
        }

        /// <summary>
        /// 将FISVidExtendedData对象转换为字节数组
        /// </summary>
        /// <param name="welsavoVidExtendedData">WELSAVOVidExtendedData对象</param>
        /// <returns>字节数组</returns>
        internal byte[] ConvertWELSAVOVidExtendedDataToBytes(WELSAVOVidExtendedData welsavoVidExtendedData)
        {
            // A null argument yields a null transfer object, which is still passed to the service.
            var transVidExtendedData = ConvertWELSAVOVidExtendedDataToTransVidExtendedData(welsavoVidExtendedData);
            return _vidService.ConvertTransVidExtendedDataToBytes(transVidExtendedData);
        }

        /// <summary>
        /// Flattens the tag-to-value dictionary into two parallel lists, where the tag at index i
        /// belongs to the value at index i.
        /// </summary>
        private TransVidExtendedData ConvertWELSAVOVidExtendedDataToTransVidExtendedData(WELSAVOVidExtendedData welsavoVidExtendedData)
        {
            if (welsavoVidExtendedData == null) return null;

            List<WELSAVOVidTag> welsavoVidTagList = new List<WELSAVOVidTag>();
            List<TransVidValue> transVidValueList = new List<TransVidValue>();
            // A value that converts to null is skipped together with its tag, which keeps both
            // lists the same length. For example, data {A: 5, B: null} becomes tags [A] and one
            // value of A's type holding the text "5".
            foreach (var item in welsavoVidExtendedData.Data)
            {
                var transVidValue = ConvertIFISVidValueToTransVidValue(item.Value);
                if (transVidValue != null)
                {
                    welsavoVidTagList.Add(item.Key);
                    transVidValueList.Add(transVidValue);
                }
            }
            // ConvertTransVidExtendedDataToWELSAVOVidExtendedData rejects lists of unequal length,
            // so the alignment kept above is what lets this data be read back.
            return new TransVidExtendedData(welsavoVidTagList, transVidValueList);
        }

        private TransVidValue ConvertIFISVidValueToTransVidValue(IFISVidValue welsavoVidValue)
        {
            // A null value yields null, and the caller then drops it along with its tag.
            if (welsavoVidValue == null) return null;

            // The value is flattened to its invariant-culture text plus its type.
            // ConvertTransVidValueToIFISVidValue parses it back, so both directions must agree on
            // the format.
            return new TransVidValue(welsavoVidValue.Type, Convert.ToString(welsavoVidValue.GetValue(), CultureInfo.InvariantCulture));
        }

        /// <summary>
        /// 将FISAlsarenCameraExtendedData对象转换为字节数组
        /// </summary>
        /// <param name="welsavoAlsarenCameraExtendedDataId">英诺CameraExtendedData对象ID</param>
        /// <returns>字节数组</returns>
        internal byte[] ConvertWELSAVOAlsarenCameraExtendedDataToBytes(string welsavoAlsarenCameraExtendedDataId)
        {
            return _vidService.ConvertWELSAVOAlsarenCameraExtendedDataToBytes(welsavoAlsarenCameraExtendedDataId);
        }

        /// <summary>
        /// 为图像数据设置探头
        /// </summary>
        /// <param name="welsavoAlsarenImageDataId">英诺图像对象Id</param>
        /// <param name="welsavoAlsarenProbe">探头</param>
        /// <returns></returns>
        internal bool SetProbe(string welsavoAlsarenImageDataId, WELSAVOAlsarenProbe welsavoAlsarenProbe)
        {
            return _vidService.SetProbe(welsavoAlsarenImageDataId, welsavoAlsarenProbe);
        }

        /// <summary>
        /// 向英诺图像对象添加图像
        /// </summary>
        /// <param name="id">英诺图像对象Id</param>
        /// <param name="welsavoAlsarenImage">英诺图像</param>
        /// <returns>返回大于等于0时代表索引，-1代表失败</returns>
        internal int AddImageToWELSAVOAlsarenImageData(string id, WELSAVOAlsarenImage welsavoAlsarenImage)
        {
            // Logged at Warn level on every call. AddImageToWELSAVOAlsarenCameraExtendedData has
            // no matching log line.
            WELSAVO.WELSAVOLogInfoNotificated?.Invoke(this, new WELSAVOLogEventArgs(WELSAVODeviceLogCategory.Warn, "Start AddImageToWELSAVOAlsarenImageData"));

            // The conversion reads ImageData.Length, so the image must carry non-null pixel data.
            // Only a null image gives the null that returns -1 here, and in that case nothing is
            // written to the pipe.
            TransAlsarenImage transAlsarenImage = ConvertWELSAVOAlsarenImageToTransAlsarenImage(welsavoAlsarenImage);
            if (transAlsarenImage == null)
            {
                return -1;
            }
            // The transfer object holds only the pixel byte count, not the pixels, so the pixels
            // travel through this Id's pipe client. They are written before the service call so
            // they are already in the pipe when AddImageToVID is made. The indexer throws
            // KeyNotFoundException for an Id with no registered client.
            _pipeClientList[id].SendBytes(welsavoAlsarenImage.ImageData);
            // The service returns the new image's index, or -1 on failure.
            return _vidService.AddImageToVID(id, transAlsarenImage);
        }

        /// <summary>
        /// 创建一个新的PipeClient
        /// </summary>
        /// <param name="id">Id</param>
        private void CreateNewPipeClient(string id)
        {
            // The pipe name is a fixed prefix plus the Id. The prefix contains no underscore, and
            // the incoming pipe uses the same pattern, which OnDataReceived relies on when it
            // splits the name to recover the Id.
            PipeClient pipeClient = new PipeClient("PipeFromUltraToEXEForVid_" + id);
            // A failed add means a client for this Id is already registered. The new client is
            // then never started, and the exception reaches the calling method's catch.
            if (!_pipeClientList.TryAdd(id, pipeClient))
            {
                throw new Exception("Try Add Pipe Client " + pipeClient.PipeName + " Error");
            }
            // The log handler is attached before Start so that messages raised while starting are
            // forwarded too.
            pipeClient.LogMsgThrow += OnLogMsgThrow;
            pipeClient.Start();
        }

        /// <summary>
        /// 向英诺电影回放数据对象添加图像
        /// </summary>
        /// <param name="id">英诺图像对象Id</param>
        /// <param name="welsavoAlsarenImage">英诺图像</param>
        /// <returns>返回大于等于0时代表索引，-1代表失败</returns>
        internal int AddImageToWELSAVOAlsarenCameraExtendedData(string id, WELSAVOAlsarenImage welsavoAlsarenImage)
        {

            // Uses the same conversion and the same -1 rule as AddImageToWELSAVOAlsarenImageData,
            // but without the start log line.
            TransAlsarenImage transAlsarenImage = ConvertWELSAVOAlsarenImageToTransAlsarenImage(welsavoAlsarenImage);
            if (transAlsarenImage == null)
            {
                return -1;
            }
            // The pixel bytes are sent first, for the same reason as in
            // AddImageToWELSAVOAlsarenImageData, and AddImageToVCE receives only the metadata.
            _pipeClientList[id].SendBytes(welsavoAlsarenImage.ImageData);
            return _vidService.AddImageToVCE(id, transAlsarenImage);
        }

        /// <summary>
        /// 将FISAlsarenImage对象转换为TransAlsarenImage对象
        /// </summary>
        /// <param name="welsavoAlsarenImage">WELSAVOAlsarenImage对象</param>
        /// <returns>TransAlsarenImage对象</returns>
        private TransAlsarenImage ConvertWELSAVOAlsarenImageToTransAlsarenImage(WELSAVOAlsarenImage welsavoAlsarenImage)
        {
            if (welsavoAlsarenImage == null) return null;

            // The transfer image keeps the index, the size and the pixel byte count. The pixels
            // themselves are not copied into it.
            var transAlsarenImage = new TransAlsarenImage(welsavoAlsarenImage.Index, welsavoAlsarenImage.Width, welsavoAlsarenImage.Height, welsavoAlsarenImage.ImageData.Length);
            // Visuals are sorted by concrete type into three lists, because the transfer object
            // carries them separately, and null visuals are dropped. The split does not keep order
            // across the lists: [3D, 2D, plain] comes back from
            // ConvertTransAlsarenImageToWELSAVOAlsarenImage as [plain, 2D, 3D].
            foreach (var visual in welsavoAlsarenImage.Visuals)
            {
                TransAlsarenVisual transAlsarenVisual = ConvertWELSAVOVisualToTransAlsarenVisual(visual);
                if (transAlsarenVisual is TransAlsaren2DVisual)
                {
                    transAlsarenImage.V2DVisuals.Add(transAlsarenVisual as TransAlsaren2DVisual);
                }
                else if (transAlsarenVisual is TransAlsaren3DVisual)
                {
                    transAlsarenImage.V3DVisuals.Add(transAlsarenVisual as TransAlsaren3DVisual);
                }
                else if (transAlsarenVisual != null)
                {
                    transAlsarenImage.Visuals.Add(transAlsarenVisual);
                }
            }
            return transAlsarenImage;
        }

        /// <summary>
        /// 将FISAlsarenVisual对象转换为TransAlsarenVisual对象
        /// </summary>
        /// <param name="welsavoVisual">WELSAVOAlsarenVisual对象</param>
        /// <returns></returns>
        private TransAlsarenVisual ConvertWELSAVOVisualToTransAlsarenVisual(WELSAVOAlsarenVisual welsavoVisual)
        {
            if (welsavoVisual == null) return null;

            TransAlsarenVisual transAlsarenVisual;

            // Builds the type-specific part first and copies the fields that every visual shares
            // at the end. Each branch therefore only has to assign transAlsarenVisual.
            if (welsavoVisual is WELSAVOAlsaren2DVisual welsavoAlsaren2DVisual)
            {
                TransAlsaren2DVisual transAlsaren2DVisual = new TransAlsaren2DVisual();
                // Logical coordinates are copied entry by entry into the transfer visual's own
                // collection.
                foreach (var item in welsavoAlsaren2DVisual.LogicalCoordinates)
                {
                    transAlsaren2DVisual.LogicalCoordinates.Add(item.Key, item.Value);
                }
                foreach (var item in welsavoAlsaren2DVisual.PhysicalCoordinates)
                {
                    var key = item.Key;
                    var value = item.Value;
                    // Physical coordinates are routed by their Type field into one typed
                    // dictionary per coordinate kind, because the transfer object keeps them
                    // apart. A Type that has no case here is skipped, so that coordinate is not
                    // transferred.
                    switch (value.Type)
                    {
                        case WELSAVOPhysicalCoordinateType.ConvexTissue:
                            transAlsaren2DVisual.ConvexTissuePhysicalCoordinates.Add(key, value as WELSAVOAlsarenConvexTissuePhysicalCoordinate); break;
                        case WELSAVOPhysicalCoordinateType.LinearTissue:
                            transAlsaren2DVisual.AlsarenLinearTissuePhysicalCoordinates.Add(key, value as WELSAVOAlsarenLinearTissuePhysicalCoordinate); break;
                        case WELSAVOPhysicalCoordinateType.ConvexTVTissue:
                            transAlsaren2DVisual.AlsarenConvexTVTissuePhysicalCoordinates.Add(key, value as WELSAVOAlsarenConvexTVTissuePhysicalCoordinate); break;
                        case WELSAVOPhysicalCoordinateType.LinearTVTissue:
                            transAlsaren2DVisual.AlsarenLinearTVTissuePhysicalCoordinates.Add(key, value as WELSAVOAlsarenLinearTVTissuePhysicalCoordinate); break;
                        case WELSAVOPhysicalCoordinateType.Doppler:
                            transAlsaren2DVisual.AlsarenDopplerPhysicalCoordinates.Add(key, value as WELSAVOAlsarenDopplerPhysicalCoordinate); break;
                        case WELSAVOPhysicalCoordinateType.TissueTimeMotion:
                            transAlsaren2DVisual.AlsarenTissueTimeMotionPhysicalCoordinates.Add(key, value as WELSAVOAlsarenTissueTimeMotionPhysicalCoordinate); break;
                        case WELSAVOPhysicalCoordinateType.MAM:
                            transAlsaren2DVisual.AlsarenMAMPhysicalCoordinates.Add(key, value as WELSAVOAlsarenMAMPhysicalCoordinate); break;
                        case WELSAVOPhysicalCoordinateType.PWV:
                            transAlsaren2DVisual.AlsarenPWVPhysicalCoordinates.Add(key, value as WELSAVOAlsarenPWVPhysicalCoordinate); break;
                    }
                }

                transAlsarenVisual = transAlsaren2DVisual;
            }
            else if (welsavoVisual is WELSAVOAlsaren3DVisual welsavoAlsaren3DVisual)
            {
                TransAlsaren3DVisual transAlsaren3DVisual = new TransAlsaren3DVisual();
                // 3D areas are added one by one to the new transfer visual's list.
                foreach (var tissue3DArea in welsavoAlsaren3DVisual.Tissue3DAreas)
                {
                    transAlsaren3DVisual.Tissue3DAreas.Add(tissue3DArea);
                }

                transAlsarenVisual = transAlsaren3DVisual;
            }
            else
            {
                transAlsarenVisual = new TransAlsarenVisual();
            }

            // The shared fields are set here for all three branches, including the plain visual
            // created when the input is neither 2D nor 3D.
            transAlsarenVisual.DisplayMode = welsavoVisual.DisplayMode;
            transAlsarenVisual.Indicator = welsavoVisual.Indicator;
            transAlsarenVisual.ActiveModeType = welsavoVisual.ActiveModeType;

            // Modes are added one by one to the collection that the new transfer visual already
            // holds.
            foreach (var mode in welsavoVisual.Modes)
            {
                transAlsarenVisual.Modes.Add(mode);
            }

            return transAlsarenVisual;
        }

        /// <summary>
        /// 获取英诺图像
        /// </summary>
        /// <param name="id">英诺图像对象Id</param>
        /// <param name="index">索引</param>
        /// <returns>英诺图像</returns>
        internal WELSAVOAlsarenImage GetImage(string id, int index)
        {
            // The RPC call returns only the image metadata and its byte length. The pixel data
            // arrives separately through this id's PipeServer and is collected from the receive
            // cache below. Buffers left by an earlier call that timed out are dropped first.
            if (_pipeServerReceiveCache.TryGetValue(id, out var staleImages)) staleImages.Clear();
            // The metadata, including the expected byte Length, comes by RPC. A null result means
            // the service returned no image for this Id and index, and the pipe is then not waited
            // on.
            TransAlsarenImage transAlsarenImage = _vidService.GetImage(id, index);
            if (transAlsarenImage == null)
            {
                return null;
            }
            // Stays null if no buffer arrives, because TryPop sets its out argument to the default
            // value when it fails.
            byte[] image = null;
            int count = 0;
            // Checked after the RPC. The stack no longer exists once CloseWELSAVOAlsarenImageData,
            // CloseWELSAVOAlsarenCameraExtendedData or Dispose has run for the Id.
            if (!_pipeServerReceiveCache.ContainsKey(id))
            {
                WELSAVO.WELSAVOLogInfoNotificated?.Invoke(this, new WELSAVOLogEventArgs(WELSAVODeviceLogCategory.Warn,
                     " WELSAVOVid PipeServerReceiveCache Try Get Image Failed PipeServerReceiveCache Doesn't contain Id:" + id + ","));
                return null;
            }
            // Polls the stack up to 51 times with a 10 ms sleep between attempts, at least 500 ms
            // in all, blocking the calling thread. TryPop takes the most recently pushed buffer,
            // so if several have arrived the newest one wins.
            while (!_pipeServerReceiveCache[id].TryPop(out image))
            {
                // After the 50th sleep the count is 50, so the next failed TryPop breaks out with
                // image still null.
                if (count >= 50)
                {
                    break;
                }
                Thread.Sleep(10);
                count++;
            }
            // Reached on timeout. The log line records the Id, the index and the length that the
            // metadata announced.
            if (image == null)
            {
                WELSAVO.WELSAVOLogInfoNotificated?.Invoke(this, new WELSAVOLogEventArgs(WELSAVODeviceLogCategory.Warn,
                   $" WELSAVOVid PipeServerReceiveCache Try Get Image Failed,Id:{id},Index:{index},Length:{transAlsarenImage?.Length}"));
                return null;
            }
            // The received bytes are used as the image's pixel data as they are. Their length is
            // not compared with transAlsarenImage.Length here.
            return ConvertTransAlsarenImageToWELSAVOAlsarenImage(transAlsarenImage, image);
        }

        /// <summary>
        /// 创建一个新的PipeServer
        /// </summary>
        /// <param name="id">Id</param>
        private void CreateNewPipeServer(string id)
        {
            // Incoming pipe for this Id, named with the same prefix-plus-Id pattern that
            // OnDataReceived splits.
            PipeServer pipeServer = new PipeServer("PipeFromEXEToUltraForVid_" + id);
            if (!_pipeServerList.TryAdd(id, pipeServer))
            {
                throw new Exception("Try Add Pipe Server " + pipeServer.PipeName + " Error");
            }
            // Both handlers are attached before StartAndReceive, so they are in place when
            // reception begins.
            pipeServer.DataReceived += OnDataReceived;
            pipeServer.LogMsgThrow += OnLogMsgThrow;
            // From here on, each payload received on this pipe is delivered to OnDataReceived.
            pipeServer.StartAndReceive();
        }

        /// <summary>
        /// Pipe数据接收事件
        /// </summary>
        /// <param name="sender">发送者</param>
        /// <param name="e">行数据</param>
        private void OnDataReceived(object sender, byte[] e)
        {
            try
            {
                // The sender is the PipeServer created in CreateNewPipeServer. If another kind of
                // object raises the event, this cast throws and the catch below logs it.
                PipeServer pipeServer = (PipeServer)sender;
                // Takes the segment after the first underscore of the pipe name, which is where
                // CreateNewPipeServer placed the Id. For example, the name
                // PipeFromEXEToUltraForVid_42 yields "42".
                string id = pipeServer.PipeName.Split('_')[1];
                // Data can arrive after CloseWELSAVO... has removed the cache for this id. It is
                // dropped and logged.
                if (!_pipeServerReceiveCache.ContainsKey(id))
                {
                    WELSAVO.WELSAVOLogInfoNotificated?.Invoke(this,
                        new WELSAVOLogEventArgs(WELSAVODeviceLogCategory.Error,
                        "OnDataReceived PipeServerReceiveCache Doesn't contain Id:" + id + ","));
                    return;
                }
                // The buffer is copied with ToArray before it is pushed, so the cached array is
                // not the same object the PipeServer passed in. GetImage pops from this stack.
                _pipeServerReceiveCache[id].Push(e.ToArray());
            }
            catch (Exception ex)
            {
                // Errors are logged here and not thrown back into the PipeServer that raised the
                // event.
                WELSAVO.WELSAVOLogInfoNotificated?.Invoke(this, new WELSAVOLogEventArgs(WELSAVODeviceLogCategory.Error,
                    $"WELSAVOVid PipeServerReceiveCache OnDataReceived Error:{ex}"));
            }
        }

        /// <summary>
        /// 将TransAlsarenImage对象转换为FISAlsarenImage对象
        /// </summary>
        /// <param name="transAlsarenImage">TransAlsarenImage对象</param>
        /// <param name="image">ImageData</param>
        /// <returns>WELSAVOAlsarenImage对象</returns>
        private WELSAVOAlsarenImage ConvertTransAlsarenImageToWELSAVOAlsarenImage(TransAlsarenImage transAlsarenImage, byte[] image)
        {
            if (transAlsarenImage == null) return null;

            // The bytes that arrived through the pipe become the image's pixel data.
            var welsavoAlsarenImage = new WELSAVOAlsarenImage(transAlsarenImage.Index, transAlsarenImage.Width, transAlsarenImage.Height, image);
            // Visuals from the three typed lists are merged into the single Visuals list in a
            // fixed order: plain first, then 2D, then 3D.
            foreach (var visual in transAlsarenImage.Visuals)
            {
                WELSAVOAlsarenVisual welsavoAlsarenVisual = ConvertTransAlsarenVisualToWELSAVOAlsarenVisual(visual);
                if (welsavoAlsarenVisual != null)
                {
                    welsavoAlsarenImage.Visuals.Add(welsavoAlsarenVisual);
                }
            }

            foreach (var visual in transAlsarenImage.V2DVisuals)
            {
                WELSAVOAlsarenVisual welsavoAlsarenVisual = ConvertTransAlsarenVisualToWELSAVOAlsarenVisual(visual);
                if (welsavoAlsarenVisual != null)
                {
                    welsavoAlsarenImage.Visuals.Add(welsavoAlsarenVisual);
                }
            }

            foreach (var visual in transAlsarenImage.V3DVisuals)
            {
                WELSAVOAlsarenVisual welsavoAlsarenVisual = ConvertTransAlsarenVisualToWELSAVOAlsarenVisual(visual);
                if (welsavoAlsarenVisual != null)
                {
                    welsavoAlsarenImage.Visuals.Add(welsavoAlsarenVisual);
                }
            }
            return welsavoAlsarenImage;
        }

        /// <summary>
        /// 将TransAlsarenVisual对象转换为FISAlsarenVisual对象
        /// </summary>
        /// <param name="transAlsarenVisual">TransAlsarenVisual对象</param>
        /// <returns>WELSAVOAlsarenVisual对象</returns>
        private WELSAVOAlsarenVisual ConvertTransAlsarenVisualToWELSAVOAlsarenVisual(TransAlsarenVisual transAlsarenVisual)
        {
            if (transAlsarenVisual == null) return null;

            WELSAVOAlsarenVisual welsavoVisual;

            // The 2D branch gathers every typed physical-coordinate dictionary back into the
            // single PhysicalCoordinates collection. This undoes the split by Type made in
            // ConvertWELSAVOVisualToTransAlsarenVisual.
            if (transAlsarenVisual is TransAlsaren2DVisual transAlsaren2DVisual)
            {
                WELSAVOAlsaren2DVisual welsavoAlsaren2DVisual = new WELSAVOAlsaren2DVisual();
                foreach (var item in transAlsaren2DVisual.LogicalCoordinates)
                {
                    welsavoAlsaren2DVisual.LogicalCoordinates.Add(item.Key, item.Value);
                }
                foreach (var item in transAlsaren2DVisual.ConvexTissuePhysicalCoordinates)
                {
                    welsavoAlsaren2DVisual.PhysicalCoordinates.Add(item.Key, item.Value);
                }
                foreach (var item in transAlsaren2DVisual.AlsarenLinearTissuePhysicalCoordinates)
                {
                    welsavoAlsaren2DVisual.PhysicalCoordinates.Add(item.Key, item.Value);
                }
                foreach (var item in transAlsaren2DVisual.AlsarenConvexTVTissuePhysicalCoordinates)
                {
                    welsavoAlsaren2DVisual.PhysicalCoordinates.Add(item.Key, item.Value);
                }
                foreach (var item in transAlsaren2DVisual.AlsarenLinearTVTissuePhysicalCoordinates)
                {
                    welsavoAlsaren2DVisual.PhysicalCoordinates.Add(item.Key, item.Value);
                }

                foreach (var item in transAlsaren2DVisual.AlsarenDopplerPhysicalCoordinates)
                {
                    welsavoAlsaren2DVisual.PhysicalCoordinates.Add(item.Key, item.Value);
                }

                foreach (var item in transAlsaren2DVisual.AlsarenTissueTimeMotionPhysicalCoordinates)
                {
                    welsavoAlsaren2DVisual.PhysicalCoordinates.Add(item.Key, item.Value);
                }

                foreach (var item in transAlsaren2DVisual.AlsarenMAMPhysicalCoordinates)
                {
                    welsavoAlsaren2DVisual.PhysicalCoordinates.Add(item.Key, item.Value);
                }

                foreach (var item in transAlsaren2DVisual.AlsarenPWVPhysicalCoordinates)
                {
                    welsavoAlsaren2DVisual.PhysicalCoordinates.Add(item.Key, item.Value);
                }
                welsavoVisual = welsavoAlsaren2DVisual;
            }
            else if (transAlsarenVisual is TransAlsaren3DVisual transAlsaren3DVisual)
            {
                WELSAVOAlsaren3DVisual welsavoAlsaren3DVisual = new WELSAVOAlsaren3DVisual();

                foreach (var tissue3DArea in transAlsaren3DVisual.Tissue3DAreas)
                {
                    welsavoAlsaren3DVisual.Tissue3DAreas.Add(tissue3DArea);
                }

                welsavoVisual = welsavoAlsaren3DVisual;
            }
            else
            {
                welsavoVisual = new WELSAVOAlsarenVisual();
            }
            // The shared fields are copied for every branch after the type-specific part, as in
            // the outgoing conversion.
            welsavoVisual.DisplayMode = transAlsarenVisual.DisplayMode;
            welsavoVisual.Indicator = transAlsarenVisual.Indicator;
            welsavoVisual.ActiveModeType = transAlsarenVisual.ActiveModeType;
            foreach (var mode in transAlsarenVisual.Modes)
            {
                welsavoVisual.Modes.Add(mode);
            }

            return welsavoVisual;
        }

        /// <summary>
        /// 关闭英诺图像对象
        /// </summary>
        /// <param name="id">英诺图像对象Id</param>
        /// <returns>是否成功</returns>
        internal bool CloseWELSAVOAlsarenImageData(string id)
        {
            // Teardown runs in this order: the server is removed and its DataReceived handler
            // detached before disposal, so no more buffers are pushed for this Id. Then comes the
            // client, then the receive stack, and finally the service object. An Id with nothing
            // registered skips the local steps but still reaches the service.
            if (_pipeServerList.TryRemove(id, out PipeServer pipeServer))
            {
                pipeServer.DataReceived -= OnDataReceived;
                pipeServer.Dispose();
                // The log handler is detached only after Dispose, so any message raised while
                // disposing is still forwarded.
                pipeServer.LogMsgThrow -= OnLogMsgThrow;
            }
            if (_pipeClientList.TryRemove(id, out PipeClient pipeClient))
            {
                pipeClient.Dispose();
                pipeClient.LogMsgThrow -= OnLogMsgThrow;
            }
            // Removing the stack drops any unread buffers. Data that arrives afterwards is
            // discarded and logged by OnDataReceived.
            _pipeServerReceiveCache.TryRemove(id, out _);
            // The return value comes from the service alone. The local removals above do not
            // affect it.
            return _vidService.CloseWELSAVOAlsarenImageData(id);
        }

        /// <summary>
        /// 关闭英诺CameraExtendedData对象
        /// </summary>
        /// <param name="id">英诺图像对象Id</param>
        /// <returns>是否成功</returns>
        internal bool CloseWELSAVOAlsarenCameraExtendedData(string id)
        {
            // This follows the same teardown order as CloseWELSAVOAlsarenImageData.
            if (_pipeServerList.TryRemove(id, out PipeServer pipeServer))
            {
                pipeServer.DataReceived -= OnDataReceived;
                pipeServer.Dispose();
                pipeServer.LogMsgThrow -= OnLogMsgThrow;
            }
            if (_pipeClientList.TryRemove(id, out PipeClient pipeClient))
            {
                pipeClient.Dispose();
                pipeClient.LogMsgThrow -= OnLogMsgThrow;
            }
            // Any unread buffers for this Id are dropped together with the stack.
            _pipeServerReceiveCache.TryRemove(id, out _);
            // The result comes from the service alone, whether or not local pipes were registered.
            return _vidService.CloseWELSAVOAlsarenCameraExtendedData(id);
        }

        /// <summary>
        /// 将字节数组转换为FISVidExtendedData对象
        /// </summary>
        /// <param name="bytes">字节数组</param>
        /// <returns>WELSAVOAlsarenExtendedData对象</returns>
        internal WELSAVOVidExtendedData ConvertBytesToWELSAVOVidExtendedData(byte[] bytes)
        {
            // The service decodes the bytes into the transfer form, which is then rebuilt locally
            // into the model type.
            var transVidExtendedData = _vidService.ConvertBytesToTransVidExtendedData(bytes);
            return ConvertTransVidExtendedDataToWELSAVOVidExtendedData(transVidExtendedData);
        }

        /// <summary>
        /// Rebuilds the tag-to-value dictionary from the two parallel lists. Null input, or lists
        /// of different lengths, return null, since the entries could not be paired by index.
        /// </summary>
        private WELSAVOVidExtendedData ConvertTransVidExtendedDataToWELSAVOVidExtendedData(TransVidExtendedData transVidExtendedData)
        {
            if (transVidExtendedData == null || transVidExtendedData.WELSAVOVidTagList.Count != transVidExtendedData.TransVidValueList.Count)
            {
                return null;
            }
            Dictionary<WELSAVOVidTag, IFISVidValue> data = new Dictionary<WELSAVOVidTag, IFISVidValue>();
            for (int i = 0; i < transVidExtendedData.WELSAVOVidTagList.Count; i++)
            {
                WELSAVOVidTag welsavoVidTag = transVidExtendedData.WELSAVOVidTagList[i];
                var welsavoVidValue = ConvertTransVidValueToIFISVidValue(transVidExtendedData.TransVidValueList[i]);
                // Pairs with a null tag, or with a value type that has no parse case, are skipped.
                // For example, tags [A, B] with values [Integer "7", an unlisted type] give {A:
                // 7}.
                if (welsavoVidValue != null && welsavoVidTag != null)
                {
                    // Add throws ArgumentException if the same tag appears twice. Parse exceptions
                    // from ConvertTransVidValueToIFISVidValue also propagate, because there is no
                    // catch here.
                    data.Add(welsavoVidTag, welsavoVidValue);
                }
            }

            return new WELSAVOVidExtendedData(data);
        }

        /// <summary>
        /// Turns one transfer value back into a typed element according to its declared type. A
        /// null input gives a null output.
        /// </summary>
        private IFISVidValue ConvertTransVidValueToIFISVidValue(TransVidValue transVidValue)
        {
            if (transVidValue == null)
            {
                return null;
            }

            // Values travel as strings, because the outgoing conversion writes GetValue() as
            // invariant-culture text. Each case parses with the invariant culture and throws
            // FormatException or OverflowException on text that does not fit the type, for example
            // "300" as Byte.
            string value = transVidValue.Value.ToString();
            switch (transVidValue.Type)
            {
                case WELSAVOValueType.String:
                    return new WELSAVOVidStringValueElement(value);
                case WELSAVOValueType.Integer:
                    return new WELSAVOVidIntegerValueElement(int.Parse(value, CultureInfo.InvariantCulture));
                case WELSAVOValueType.Double:
                    return new WELSAVOVidDoubleValueElement(double.Parse(value, CultureInfo.InvariantCulture));
                case WELSAVOValueType.Float:
                    return new WELSAVOVidFloatValueElement(float.Parse(value, CultureInfo.InvariantCulture));
                case WELSAVOValueType.Uint:
                    return new WELSAVOVidUintValueElement(uint.Parse(value, CultureInfo.InvariantCulture));
                case WELSAVOValueType.Short:
                    return new WELSAVOVidShortValueElement(short.Parse(value, CultureInfo.InvariantCulture));
                case WELSAVOValueType.Ushort:
                    return new WELSAVOVidUshortValueElement(ushort.Parse(value, CultureInfo.InvariantCulture));
                case WELSAVOValueType.Long:
                    return new WELSAVOVidLongValueElement(long.Parse(value, CultureInfo.InvariantCulture));
                case WELSAVOValueType.Ulong:
                    return new WELSAVOVidUlongValueElement(ulong.Parse(value, CultureInfo.InvariantCulture));
                case WELSAVOValueType.Byte:
                    return new WELSAVOVidByteValueElement(byte.Parse(value, CultureInfo.InvariantCulture));
                // Any type without a case returns null, and the caller drops that pair.
                default:
                    break;
            }
            return null;
        }

        /// <summary>
        /// 将字节数组转换为FISAlsarenCarotid3DPhysicalData对象
        /// </summary>
        /// <param name="bytes">字节数组</param>
        /// <returns>WELSAVOAlsarenCarotid3DPhysicalData对象</returns>
        internal WELSAVOAlsarenCarotid3DPhysicalData ConvertBytesToWELSAVOAlsarenCarotid3DPhysicalData(byte[] bytes)
        {
            // The service decodes the bytes. A null result leads to a null return from the
            // conversion below.
            TransAlsarenCarotid3DPhysicalData transAlsarenCarotid3DPhysicalData =
                _vidService.ConvertBytesToTransAlsarenCarotid3DPhysicalData(bytes);
            return ConvertToWELSAVOAlsarenCarotid3DPhysicalData(transAlsarenCarotid3DPhysicalData);
        }

        /// <summary>
        /// 将TransAlsarenCarotid3DPhysicalData对象转换为FISAlsarenCarotid3DPhysicalData对象
        /// </summary>
        /// <param name="transAlsarenCarotid3DPhysicalData"></param>
        /// <returns>WELSAVOAlsarenCarotid3DPhysicalData对象</returns>
        private WELSAVOAlsarenCarotid3DPhysicalData ConvertToWELSAVOAlsarenCarotid3DPhysicalData(TransAlsarenCarotid3DPhysicalData transAlsarenCarotid3DPhysicalData)
        {
            if (transAlsarenCarotid3DPhysicalData == null)
            {
                return null;
            }

            // The carotid type and the probe are passed through unchanged. Only the visuals need
            // converting.
            WELSAVOCarotidType welsavoCarotidType = transAlsarenCarotid3DPhysicalData.CarotidType;
            WELSAVOAlsarenProbe alsarenProbe = transAlsarenCarotid3DPhysicalData.AlsarenProbe;
            List<WELSAVOAlsarenVisual> alsarenVisuals = new List<WELSAVOAlsarenVisual>();
            // All three transfer lists are merged into one list in the order plain, 2D, 3D. Unlike
            // ConvertTransAlsarenImageToWELSAVOAlsarenImage, results are added without a null
            // check, so a null entry in any list comes through as a null element.
            foreach (var transAlsarenVisual in transAlsarenCarotid3DPhysicalData.AlsarenVisuals)
            {
                var welsavoVisual = ConvertTransAlsarenVisualToWELSAVOAlsarenVisual(transAlsarenVisual);
                alsarenVisuals.Add(welsavoVisual);
            }
            foreach (TransAlsaren2DVisual transAlsaren2DVisual in transAlsarenCarotid3DPhysicalData.V2DVisuals)
            {
                var welsavoVisual = ConvertTransAlsarenVisualToWELSAVOAlsarenVisual(transAlsaren2DVisual);
                alsarenVisuals.Add(welsavoVisual);
            }
            foreach (TransAlsaren3DVisual transAlsaren3DVisual in transAlsarenCarotid3DPhysicalData.V3DVisuals)
            {
                var welsavoVisual = ConvertTransAlsarenVisualToWELSAVOAlsarenVisual(transAlsaren3DVisual);
                alsarenVisuals.Add(welsavoVisual);
            }
            return new WELSAVOAlsarenCarotid3DPhysicalData(welsavoCarotidType, alsarenProbe, alsarenVisuals);
        }

        /// <summary>
        /// 将FISAlsarenCarotid3DPhysicalData对象转换为字节数组
        /// </summary>
        /// <param name="welsavoAlsarenCarotid3DPhysicalData">WELSAVOAlsarenCarotid3DPhysicalData对象</param>
        /// <returns>字节数组</returns>
        internal byte[] ConvertWELSAVOAlsarenCarotid3DPhysicalDataToBytes(WELSAVOAlsarenCarotid3DPhysicalData welsavoAlsarenCarotid3DPhysicalData)
        {
            // A null argument becomes a null transfer object, which is still sent to the service.
            TransAlsarenCarotid3DPhysicalData transAlsarenCarotid3DPhysicalData = ConvertToTransAlsarenCarotid3DPhysicalData(welsavoAlsarenCarotid3DPhysicalData);
            return _vidService.ConvertTransAlsarenCarotid3DPhysicalDataToBytes(transAlsarenCarotid3DPhysicalData);
        }

        /// <summary>
        /// Counterpart of ConvertToWELSAVOAlsarenCarotid3DPhysicalData. A null input returns null.
        /// </summary>
        private TransAlsarenCarotid3DPhysicalData ConvertToTransAlsarenCarotid3DPhysicalData(WELSAVOAlsarenCarotid3DPhysicalData welsavoAlsarenCarotid3DPhysicalData)
        {
            if (welsavoAlsarenCarotid3DPhysicalData == null)
            {
                return null;
            }

            WELSAVOCarotidType welsavoCarotidType = welsavoAlsarenCarotid3DPhysicalData.CarotidType;
            WELSAVOAlsarenProbe alsarenProbe = welsavoAlsarenCarotid3DPhysicalData.AlsarenProbe;
            List<TransAlsarenVisual> alsarenVisuals = new List<TransAlsarenVisual>();
            List<TransAlsaren2DVisual> transAlsaren2DVisuals = new List<TransAlsaren2DVisual>();
            List<TransAlsaren3DVisual> transAlsaren3DVisuals = new List<TransAlsaren3DVisual>();
            // This mirrors ConvertWELSAVOAlsarenImageToTransAlsarenImage: visuals are split by
            // concrete type into the three lists the transfer object carries.
            foreach (WELSAVOAlsarenVisual visual in welsavoAlsarenCarotid3DPhysicalData.AlsarenVisuals)
            {
                var transAlsarenVisual = ConvertWELSAVOVisualToTransAlsarenVisual(visual);
                if (transAlsarenVisual is TransAlsaren2DVisual)
                {
                    transAlsaren2DVisuals.Add(transAlsarenVisual as TransAlsaren2DVisual);
                }
                else if (transAlsarenVisual is TransAlsaren3DVisual)
                {
                    transAlsaren3DVisuals.Add(transAlsarenVisual as TransAlsaren3DVisual);
                }
                else if (transAlsarenVisual != null)
                {
                    alsarenVisuals.Add(transAlsarenVisual);
                }
            }
            // The three lists are passed separately. The reverse conversion therefore always
            // yields the order plain, 2D, 3D, whatever the input order was.
            return new TransAlsarenCarotid3DPhysicalData(welsavoCarotidType, alsarenProbe, alsarenVisuals, transAlsaren2DVisuals, transAlsaren3DVisuals);
        }

        #region IDisposeable 成员

        /// <summary>
        /// 销毁资源
        /// </summary>
        internal void Dispose()
        {
            // The flag is set at once, so a second call does nothing. Only local pipes and stacks
            // are released here; the service's Close methods are not called for the Ids still
            // registered.
            if (!_disposed)
            {
                _disposed = true;
                // The keys are snapshotted with ToArray, so the loop works on a fixed set of Ids
                // while entries are removed. Each removed client is disposed before its log
                // handler is detached, as in the Close methods.
                foreach (var id in _pipeClientList.Keys.ToArray())
                {
                    if (_pipeClientList.TryRemove(id, out PipeClient pipeClient))
                    {
                        pipeClient.Dispose();
                        pipeClient.LogMsgThrow -= OnLogMsgThrow;
                    }
                }
                // Clear removes anything still present after the loop.
                _pipeClientList.Clear();
                // Each server has DataReceived detached before Dispose, so no buffer is pushed
                // into a stack that is about to be removed.
                foreach (var id in _pipeServerList.Keys.ToArray())
                {
                    if (_pipeServerList.TryRemove(id, out PipeServer pipeServer))
                    {
                        pipeServer.DataReceived -= OnDataReceived;
                        pipeServer.Dispose();
                        pipeServer.LogMsgThrow -= OnLogMsgThrow;
                    }
                }
                _pipeServerList.Clear();
                // The stacks hold only byte arrays, so removing them is all the cleanup they need.
                // Any unread pixel data is discarded.
                foreach (var id in _pipeServerReceiveCache.Keys.ToArray())
                {
                    _pipeServerReceiveCache.TryRemove(id, out _);
                }
                _pipeServerReceiveCache.Clear();
            }
        }


        #endregion
    }
}
