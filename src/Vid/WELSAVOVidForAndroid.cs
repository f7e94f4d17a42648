/*
 * Bridges the Android-side VID API to a JSON-RPC service. Small metadata and commands go through
 * IVidService calls, while large byte payloads travel through per-id file transfer channels.
 * Creating or opening image data or camera extended data registers three things under the id the
 * service returns: an outgoing FileTransferWriter, an incoming FileTransferReader, and a stack
 * that buffers the bytes the reader receives. Writes put the bytes on the writer before the RPC
 * call that carries only metadata and length. GetImage asks the service for an image and then
 * waits for its pixels to arrive on the reader. The other methods map between the public WELSAVO
 * types and the Trans* transport types in both directions, and Close and Dispose remove and
 * dispose the channels.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading;
using MelmeNix.Vid.TransVid;
using MelmeNix.Vid.Visuals;

namespace MelmeNix.Vid
{
    /// <summary>
    /// Keeps per-id channel state in three concurrent dictionaries that share the same keys.
    /// Entries are added by the create, open and convert-from-bytes methods and removed by the
    /// Close methods or Dispose.
    /// </summary>
    internal class WELSAVOVidForAndroid : IFISVid
    {
        /// <summary>
        /// Proxy to the remote VID service, fetched once in the constructor. Every metadata call
        /// and every conversion to or from bytes goes through it.
        /// </summary>
        private readonly IVidService _vidService;
        /// <summary>
        /// Incoming channels keyed by data id. Each reader runs continuous reads and raises
        /// DataReceived, which pushes into the receive cache under the same id.
        /// </summary>
        private readonly ConcurrentDictionary<string, FileTransferReader> _fileReaderList;
        /// <summary>
        /// Outgoing channels keyed by data id. SetExtendedData and the AddImage methods look them
        /// up with the indexer, so the id must already be registered or a KeyNotFoundException is
        /// thrown.
        /// </summary>
        private readonly ConcurrentDictionary<string, FileTransferWriter> _fileWriterList;
        /// <summary>
        /// Per-id buffer between the reader's DataReceived handler, which pushes received payloads,
        /// and GetImage, which clears it and then polls it.
        /// </summary>
        private readonly ConcurrentDictionary<string, ConcurrentStack<byte[]>> _fileReaderReceiveCache;
        /// <summary>
        /// Set on the first Dispose call so that later calls do nothing.
        /// </summary>
        private bool _disposed;

        public WELSAVOVidForAndroid()
        {
            // No channels are created here; they are made lazily per id once the service has
            // handed out that id.
            _vidService = WELSAVOJsonRpcClient.GetService<IVidService>();
            _fileReaderList = new ConcurrentDictionary<string, FileTransferReader>();
            _fileWriterList = new ConcurrentDictionary<string, FileTransferWriter>();
            _fileReaderReceiveCache = new ConcurrentDictionary<string, ConcurrentStack<byte[]>>();
        }

        /// <summary>
        /// Asks the service to create new image data for the path. When it returns a non-empty id,
        /// the method makes sure the writer, reader and receive cache for that id exist, reusing
        /// any already registered. A null result, an empty id, or any exception (which is logged)
        /// gives null.
        /// </summary>
        public WELSAVOAlsarenImageData CreateWELSAVOAlsarenImageData(string filePath)
        {
            try
            {
                var imageData = _vidService.CreateWELSAVOAlsarenImageData(filePath);
                if (imageData == null || string.IsNullOrEmpty(imageData.Id)) return null;
                // Each existence check keeps a second call with the same id from replacing
                // channels that are already running.
                if (!_fileWriterList.ContainsKey(imageData.Id))
                {
                    CreateNewFileWriter(imageData.Id);
                }

                if (!_fileReaderList.ContainsKey(imageData.Id))
                {
                    CreateNewFileReader(imageData.Id);
                }

                // OnDataReceived drops payloads for ids missing from this dictionary, so this
                // entry must exist before GetImage expects bytes.
                if (!_fileReaderReceiveCache.ContainsKey(imageData.Id))
                {
                    if (!_fileReaderReceiveCache.TryAdd(imageData.Id, new ConcurrentStack<byte[]>()))
                    {
                        // TryAdd fails only if another thread added the id between the check and
                        // this call; the exception is caught below and the method returns null.
                        throw new Exception($"Try Add FileReaderReceiveCache {imageData.Id} Error");
                    }
                }
                return imageData;
            }
            catch (Exception e)
            {
                // Logs the declaring type, the method name and the full exception text at Error
                // level with a null sender.
                WELSAVO.WELSAVOLogInfoNotificated?.Invoke(null, new WELSAVOLogEventArgs(WELSAVODeviceLogCategory.Error, $"错误方法名：{System.Reflection.MethodBase.GetCurrentMethod()?.DeclaringType.Name}.{System.Reflection.MethodBase.GetCurrentMethod()?.Name}, 错误信息：{e}"));
            }

            return null;
        }

        /// <summary>
        /// Creates and registers the outgoing channel for an id. Its name carries the id after an
        /// underscore, and null is passed as the base folder when UltrasoundMachineInfo is not set.
        /// </summary>
        private void CreateNewFileWriter(string id)
        {
            var newFileWriter = new FileTransferWriter($"VidFromUltraToServiceImageTrannsferFolder_{id}", "VidImageTransferFolder", WELSAVO.UltrasoundMachineInfo?.WELSAVOFolder);
            // A failed TryAdd throws, and the caller's catch logs it and returns null. The log
            // handler is attached only after the channel is registered.
            if (!_fileWriterList.TryAdd(id, newFileWriter))
            {
                throw new Exception($"Try Add File Writer {newFileWriter.Name} Error");
            }

            newFileWriter.LogMsgThrow += OnLogMsgThrow;
        }

        /// <summary>
        /// Uses the same naming scheme as the writer but with the reader's own prefix.
        /// OnDataReceived relies on the id being the part after the underscore.
        /// </summary>
        private void CreateNewFileReader(string id)
        {
            var newFileReader = new FileTransferReader($"VidFromServiceToUltraImageTrannsferFolder_{id}", "VidImageTransferFolder", WELSAVO.UltrasoundMachineInfo?.WELSAVOFolder);
            if (!_fileReaderList.TryAdd(id, newFileReader))
            {
                throw new Exception($"Try Add File Reader {newFileReader.Name} Error");
            }

            newFileReader.LogMsgThrow += OnLogMsgThrow;
            // Handlers are attached before StartContinuousRead so the first payload the reader
            // delivers is not missed.
            newFileReader.DataReceived += OnDataReceived;
            newFileReader.StartContinuousRead();
        }

        /// <summary>
        /// Runs on whatever thread the reader raises DataReceived from. It maps the sender back to
        /// its id and pushes the payload into that id's cache.
        /// </summary>
        private void OnDataReceived(object sender, byte[] e)
        {
            try
            {
                var reader = (FileTransferReader) sender;
                // Example: a reader named VidFromServiceToUltraImageTrannsferFolder_42 yields the
                // id "42", because the prefix itself contains no underscore.
                var id = reader.Name.Split('_')[1];
                // A payload for an id with no cache entry is logged and discarded rather than
                // creating a new entry.
                if (!_fileReaderReceiveCache.ContainsKey(id))
                {
                    WELSAVO.WELSAVOLogInfoNotificated?.Invoke(this, new WELSAVOLogEventArgs(WELSAVODeviceLogCategory.Error, $"OnDataReceived FileReaderReceiveCache Doesn't contain Id:{id},"));
                    return;
                }

                // The cache is a stack, so if several payloads arrive before GetImage reads, the
                // most recent one is popped first and the next GetImage drops the older ones.
                _fileReaderReceiveCache[id].Push(e);
            }
            catch (Exception exception)
            {
                // Exceptions are logged rather than rethrown, so they do not escape into the
                // reader's event-raising code.
                WELSAVO.WELSAVOLogInfoNotificated?.Invoke(this, new WELSAVOLogEventArgs(WELSAVODeviceLogCategory.Error, $"WELSAVOVid FileReaderReceiveCache OnDataReceived Error:{exception}"));
            }
        }

        /// <summary>
        /// Forwards log events from every writer and reader to the global notification event with a
        /// null sender.
        /// </summary>
        private void OnLogMsgThrow(object sender, WELSAVOLogEventArgs e)
        {
            WELSAVO.WELSAVOLogInfoNotificated?.Invoke(null, e);
        }

        /// <summary>
        /// Same registration flow as CreateWELSAVOAlsarenImageData, but the service opens existing
        /// data at the path. Opening an id that is already registered keeps its existing channels
        /// and any bytes already buffered for it.
        /// </summary>
        public WELSAVOAlsarenImageData OpenWELSAVOAlsarenImageData(string filePath)
        {
            try
            {
                var imageData = _vidService.OpenWELSAVOAlsarenImageData(filePath);
                if (imageData == null || string.IsNullOrEmpty(imageData.Id))return null;
                if (!_fileWriterList.ContainsKey(imageData.Id))
                {
                    CreateNewFileWriter(imageData.Id);
                }

                if (!_fileReaderList.ContainsKey(imageData.Id))
                {
                    CreateNewFileReader(imageData.Id);
                }

                if (!_fileReaderReceiveCache.ContainsKey(imageData.Id))
                {
                    if (!_fileReaderReceiveCache.TryAdd(imageData.Id, new ConcurrentStack<byte[]>()))
                    {
                        throw new Exception($"Try Add FileReaderReceiveCache {imageData.Id} Error");
                    }
                }
                
                return imageData;

            }
            catch (Exception e)
            {
                WELSAVO.WELSAVOLogInfoNotificated?.Invoke(null, new WELSAVOLogEventArgs(WELSAVODeviceLogCategory.Error, $"错误方法名：{System.Reflection.MethodBase.GetCurrentMethod()?.DeclaringType.Name}.{System.Reflection.MethodBase.GetCurrentMethod()?.Name}, 错误信息：{e}"));
            }

            return null;
        }

        /// <summary>
        /// Same flow for camera extended data created at the path. These objects share the same
        /// three dictionaries with image data, so ids of both kinds live in one key space.
        /// </summary>
        public WELSAVOAlsarenCameraExtendedData CreateWELSAVOAlsarenCameraExtendedData(string filePath)
        {
            try
            {
                var extendedData = _vidService.CreateWELSAVOAlsarenCameraExtendedData(filePath);
                if (extendedData == null || string.IsNullOrEmpty(extendedData.Id)) return null;
                if (!_fileWriterList.ContainsKey(extendedData.Id))
                {
                    CreateNewFileWriter(extendedData.Id);
                }

                if (!_fileReaderList.ContainsKey(extendedData.Id))
                {
                    CreateNewFileReader(extendedData.Id);
                }

                if (!_fileReaderReceiveCache.ContainsKey(extendedData.Id))
                {
                    if (!_fileReaderReceiveCache.TryAdd(extendedData.Id, new ConcurrentStack<byte[]>()))
                    {
                        throw new Exception($"Try Add FileReaderReceiveCache {extendedData.Id} Error");
                    }
                }

                return extendedData;

            }
            catch (Exception e)
            {
                WELSAVO.WELSAVOLogInfoNotificated?.Invoke(null, new WELSAVOLogEventArgs(WELSAVODeviceLogCategory.Error, $"错误方法名：{System.Reflection.MethodBase.GetCurrentMethod()?.DeclaringType.Name}.{System.Reflection.MethodBase.GetCurrentMethod()?.Name}, 错误信息：{e}"));
            }

            return null;
        }

        /// <summary>
        /// Builds camera extended data from bytes already in memory. The service call takes the
        /// path first and the bytes second, the reverse of this method's parameters, and the whole
        /// array goes over RPC rather than through a file channel.
        /// </summary>
        internal WELSAVOAlsarenCameraExtendedData ConvertBytesToWELSAVOAlsarenCameraExtendedData(byte[] bytes,string filePath)
        {
            try
            {
                var extendedData = _vidService.ConvertBytesToWELSAVOAlsarenCameraExtendedData(filePath, bytes);
                if (extendedData == null || string.IsNullOrEmpty(extendedData.Id)) return null;
                if (!_fileWriterList.ContainsKey(extendedData.Id))
                {
                    CreateNewFileWriter(extendedData.Id);
                }

                if (!_fileReaderList.ContainsKey(extendedData.Id))
                {
                    CreateNewFileReader(extendedData.Id);
                }

                if (!_fileReaderReceiveCache.ContainsKey(extendedData.Id))
                {
                    if (!_fileReaderReceiveCache.TryAdd(extendedData.Id, new ConcurrentStack<byte[]>()))
                    {
                        throw new Exception($"Try Add FileReaderReceiveCache {extendedData.Id} Error");
                    }
                }

                return extendedData;

            }
            catch (Exception e)
            {
                WELSAVO.WELSAVOLogInfoNotificated?.Invoke(null, new WELSAVOLogEventArgs(WELSAVODeviceLogCategory.Error, $"错误方法名：{System.Reflection.MethodBase.GetCurrentMethod()?.DeclaringType.Name}.{System.Reflection.MethodBase.GetCurrentMethod()?.Name}, 错误信息：{e}"));
            }

            return null;
        }

        /// <summary>
        /// Writes the payload to the id's outgoing file channel first, then sends only its length
        /// over RPC so the service can read that many bytes from the channel. Throws
        /// KeyNotFoundException if the id was never registered or is already closed.
        /// </summary>
        internal bool SetExtendedData(string welsavoAlsarenImageDataId, byte[] extendedData)
        {
            _fileWriterList[welsavoAlsarenImageDataId].WriteToFile(extendedData);

            return _vidService.SetExtendedData(welsavoAlsarenImageDataId,extendedData.Length);
        }

        /// <summary>
        /// Converts to the transport form here and lets the service do the actual serialization; a
        /// null input reaches the service as null.
        /// </summary>
        internal byte[] ConvertWELSAVOVidExtendedDataToBytes(WELSAVOVidExtendedData welsavoVidExtendedData)
        {
            var transVidExtendedData = ConvertWELSAVOVidExtendedDataToTransVidExtendedData(welsavoVidExtendedData);
            return _vidService.ConvertTransVidExtendedDataToBytes(transVidExtendedData);
        }

        /// <summary>
        /// 实现数据转换
        /// </summary>
        private TransVidExtendedData ConvertWELSAVOVidExtendedDataToTransVidExtendedData(WELSAVOVidExtendedData welsavoVidExtendedData)
        {
            // Flattens the tag-to-value map into two parallel lists. A tag and its value are added
            // together or both skipped, which keeps the counts equal, as
            // ConvertTransVidExtendedDataToWELSAVOVidExtendedData requires. Null values are
            // skipped.
            if (welsavoVidExtendedData == null) return null;

            var welsavoVidTagList = new List<WELSAVOVidTag>();
            var transVidValueList = new List<TransVidValue>();

            foreach (var keyValuePair in welsavoVidExtendedData.Data)
            {
                var transVidValue = ConvertIFISVidValueToTransVidValue(keyValuePair.Value);
                if (transVidValue == null) continue;
                welsavoVidTagList.Add(keyValuePair.Key);
                transVidValueList.Add(transVidValue);
            }

            return new TransVidExtendedData(welsavoVidTagList, transVidValueList);
        }

        /// <summary>
        /// 实现数据转换
        /// </summary>
        private TransVidValue ConvertIFISVidValueToTransVidValue(IFISVidValue welsavoVidValue)
        {
            if (welsavoVidValue == null) return null;
            // Values are sent as invariant-culture strings and parsed back by Type in
            // ConvertTransVidValueToIFISVidValue; for example a double 1.5 goes out as "1.5".
            return new TransVidValue(welsavoVidValue.Type, Convert.ToString(welsavoVidValue.GetValue(), CultureInfo.InvariantCulture));
        }

        /// <summary>
        /// The extended data stays on the service side; only its id is sent, and the service
        /// returns the bytes.
        /// </summary>
        internal byte[] ConvertWELSAVOAlsarenCameraExtendedDataToBytes(string welsavoAlsarenCameraExtendedDataId)
        {
             return _vidService.ConvertWELSAVOAlsarenCameraExtendedDataToBytes(welsavoAlsarenCameraExtendedDataId);
        }

        /// <summary>
        /// Forwards the probe to the service under the data id; nothing goes through the file
        /// channels.
        /// </summary>
        internal bool SetProbe(string welsavoAlsarenImageDataId, WELSAVOAlsarenProbe welsavoAlsarenProbe)
        {
            return _vidService.SetProbe(welsavoAlsarenImageDataId, welsavoAlsarenProbe);
        }

        /// <summary>
        /// Sends the metadata and visuals by RPC and the pixel bytes through the id's outgoing
        /// channel, writing the bytes before the RPC call that announces them. Returns -1 without
        /// writing anything when the image is null; otherwise it returns the service's result.
        /// </summary>
        internal int AddImageToWELSAVOAlsarenImageData(string id, WELSAVOAlsarenImage welsavoAlsarenImage)
        {
            var transAlsarenImage = ConvertWELSAVOAlsarenImageToTransAlsarenImage(welsavoAlsarenImage);
            if (transAlsarenImage == null)
                return -1;

            // The indexer lookup happens after the conversion but before any bytes are sent, so an
            // unregistered id throws here with nothing written.
            _fileWriterList[id].WriteToFile(welsavoAlsarenImage.ImageData);

            return _vidService.AddImageToVID(id, transAlsarenImage);
        }

        /// <summary>
        /// Same as AddImageToWELSAVOAlsarenImageData, except that the service call is AddImageToVCE
        /// instead of AddImageToVID.
        /// </summary>
        internal int AddImageToWELSAVOAlsarenCameraExtendedData(string id, WELSAVOAlsarenImage welsavoAlsarenImage)
        {
            var transAlsarenImage = ConvertWELSAVOAlsarenImageToTransAlsarenImage(welsavoAlsarenImage);
            if (transAlsarenImage == null)
                return -1;

            _fileWriterList[id].WriteToFile(welsavoAlsarenImage.ImageData);

            return _vidService.AddImageToVCE(id, transAlsarenImage);
        }

        /// <summary>
        /// 实现数据转换
        /// </summary>
        private TransAlsarenImage ConvertWELSAVOAlsarenImageToTransAlsarenImage(WELSAVOAlsarenImage welsavoAlsarenImage)
        {
            // The transport image keeps only the pixel count, taken from ImageData.Length, since
            // the bytes themselves travel through the file channel. Visuals are sorted into 2D, 3D
            // and plain lists by their converted runtime type, and null visuals are dropped.
            if (welsavoAlsarenImage == null) return null;

            var transAlsarenImage = new TransAlsarenImage(welsavoAlsarenImage.Index, welsavoAlsarenImage.Width, welsavoAlsarenImage.Height, welsavoAlsarenImage.ImageData.Length);
            foreach (var visual in welsavoAlsarenImage.Visuals)
            {
                var transAlsarenVisual = ConvertWELSAVOVisualToTransAlsarenVisual(visual);
                if (transAlsarenVisual is TransAlsaren2DVisual v2D) transAlsarenImage.V2DVisuals.Add(v2D);
                else if (transAlsarenVisual is TransAlsaren3DVisual v3D) transAlsarenImage.V3DVisuals.Add(v3D);
                else if(transAlsarenVisual!=null)transAlsarenImage.Visuals.Add(transAlsarenVisual);
            }

            return transAlsarenImage;
        }

        /// <summary>
        /// 实现数据转换
        /// </summary>
        private TransAlsarenVisual ConvertWELSAVOVisualToTransAlsarenVisual(WELSAVOAlsarenVisual welsavoVisual)
        {
            // 2D and 3D visuals get their specific data copied. Any other subtype becomes a plain
            // TransAlsarenVisual carrying only the shared fields set at the end.
            if (welsavoVisual == null) return null;
            TransAlsarenVisual result;
            if (welsavoVisual is WELSAVOAlsaren2DVisual v2D)
            {
                var transAlsaren2DVisual = new TransAlsaren2DVisual();
                foreach (var logicalCoordinate in v2D.LogicalCoordinates)
                {
                    transAlsaren2DVisual.LogicalCoordinates.Add(logicalCoordinate.Key, logicalCoordinate.Value);
                }

                foreach (var physicalCoordinate in v2D.PhysicalCoordinates)
                {
                    var areaType = physicalCoordinate.Key;
                    var coordinate = physicalCoordinate.Value;
                    // Each physical coordinate goes into the typed dictionary that matches its
                    // Type, keyed by area type. The cast must match the runtime type or an
                    // InvalidCastException is thrown, and a Type not listed here is left out of
                    // the result.
                    switch (coordinate.Type)
                    {
                        case WELSAVOPhysicalCoordinateType.ConvexTissue:
                            transAlsaren2DVisual.ConvexTissuePhysicalCoordinates.Add(areaType, (WELSAVOAlsarenConvexTissuePhysicalCoordinate) coordinate);
                            break;
                        case WELSAVOPhysicalCoordinateType.LinearTissue:
                            transAlsaren2DVisual.AlsarenLinearTissuePhysicalCoordinates.Add(areaType, (WELSAVOAlsarenLinearTissuePhysicalCoordinate) coordinate);
                            break;
                        case WELSAVOPhysicalCoordinateType.ConvexTVTissue:
                            transAlsaren2DVisual.AlsarenConvexTVTissuePhysicalCoordinates.Add(areaType, (WELSAVOAlsarenConvexTVTissuePhysicalCoordinate) coordinate);
                            break;
                        case WELSAVOPhysicalCoordinateType.LinearTVTissue:
                            transAlsaren2DVisual.AlsarenLinearTVTissuePhysicalCoordinates.Add(areaType, (WELSAVOAlsarenLinearTVTissuePhysicalCoordinate) coordinate);
                            break;
                        case WELSAVOPhysicalCoordinateType.Doppler:
                            transAlsaren2DVisual.AlsarenDopplerPhysicalCoordinates.Add(areaType, (WELSAVOAlsarenDopplerPhysicalCoordinate) coordinate);
                            break;
                        case WELSAVOPhysicalCoordinateType.TissueTimeMotion:
                            transAlsaren2DVisual.AlsarenTissueTimeMotionPhysicalCoordinates.Add(areaType, (WELSAVOAlsarenTissueTimeMotionPhysicalCoordinate) coordinate);
                            break;
                        case WELSAVOPhysicalCoordinateType.MAM:
                            transAlsaren2DVisual.AlsarenMAMPhysicalCoordinates.Add(areaType, (WELSAVOAlsarenMAMPhysicalCoordinate) coordinate);
                            break;
                        case WELSAVOPhysicalCoordinateType.PWV:
                            transAlsaren2DVisual.AlsarenPWVPhysicalCoordinates.Add(areaType, (WELSAVOAlsarenPWVPhysicalCoordinate) coordinate);
                            break;
                    }
                }

                result = transAlsaren2DVisual;
            }
            else if (welsavoVisual is WELSAVOAlsaren3DVisual v3D)
            {
                var transAlsaren3DVisual = new TransAlsaren3DVisual();

                foreach (var tissue3DArea in v3D.Tissue3DAreas)
                {
                    transAlsaren3DVisual.Tissue3DAreas.Add(tissue3DArea);
                }

                result = transAlsaren3DVisual;
            }
            else
            {
                result = new TransAlsarenVisual();
            }

            // The shared fields are copied for every subtype, after the subtype-specific part.
            result.DisplayMode = welsavoVisual.DisplayMode;
            result.Indicator = welsavoVisual.Indicator;
            result.ActiveModeType = welsavoVisual.ActiveModeType;
            foreach (var mode in welsavoVisual.Modes)
            {
                result.Modes.Add(mode);
            }

            return result;
        }

        /// <summary>
        /// Fetches image index for id. The service returns the metadata, and the pixel bytes are
        /// expected to arrive on the id's incoming channel. Returns null when the service returns
        /// null, when the id has no cache, or when no bytes arrive in time.
        /// </summary>
        internal WELSAVOAlsarenImage GetImage(string id, int index)
        {
            // Bytes left by an earlier call that timed out are dropped, so only this index's are taken.
            if (_fileReaderReceiveCache.TryGetValue(id, out var staleImages)) staleImages.Clear();
            var transAlsarenImage = _vidService.GetImage(id, index);
            if (transAlsarenImage == null) return null;
            byte[] image =null;
            int tryTimes = 0;
            if (!_fileReaderReceiveCache.ContainsKey(id))
            {
                WELSAVO.WELSAVOLogInfoNotificated?.Invoke(this,new WELSAVOLogEventArgs(WELSAVODeviceLogCategory.Warn, $" WELSAVOVid FileReaderrReceiveCache Try Get Image Failed FileReaderrReceiveCache Doesn't contain Id:{id},"));
                return null;
            }
            // Polls the stack with up to 51 TryPop attempts and 50 sleeps of 10 ms, so it gives up
            // after roughly half a second. The calling thread is blocked the whole time.
            while (!_fileReaderReceiveCache[id].TryPop(out image)&& tryTimes<50)
            {
                Thread.Sleep(10);
                tryTimes++;
            }
            // After a timeout, image is still null because a failed TryPop sets it to default.
            if (image == null)
            {
                WELSAVO.WELSAVOLogInfoNotificated?.Invoke(this,new WELSAVOLogEventArgs(WELSAVODeviceLogCategory.Warn, $" WELSAVOVid FileReaderrReceiveCache Try Get Image Failed,Id:{id},Index:{index},Length:{transAlsarenImage.Length}"));
                return null;
            }
            // Combines the service's metadata and the popped bytes into one public image.
            return ConvertTransAlsarenImageToWELSAVOAlsarenImage(transAlsarenImage, image);
        }

        /// <summary>
        /// Visuals come out grouped: plain ones first, then 2D, then 3D, whatever their order
        /// before they were sent. Null results are dropped.
        /// </summary>
        private WELSAVOAlsarenImage ConvertTransAlsarenImageToWELSAVOAlsarenImage(TransAlsarenImage transAlsarenImage, byte[] image)
        {
            if (transAlsarenImage == null) return null;

            WELSAVOAlsarenImage welsavoAlsarenImage = new WELSAVOAlsarenImage(transAlsarenImage.Index, transAlsarenImage.Width, transAlsarenImage.Height, image);

            foreach (var visual in transAlsarenImage.Visuals)
            {
                var welsavoVisual = ConvertTransAlsarenVisualToWELSAVOAlsarenVisual(visual);
                if (welsavoVisual != null) welsavoAlsarenImage.Visuals.Add(welsavoVisual);
            }

            foreach (var v2D in transAlsarenImage.V2DVisuals)
            {
                var welsavoVisual = ConvertTransAlsarenVisualToWELSAVOAlsarenVisual(v2D);
                if (welsavoVisual != null) welsavoAlsarenImage.Visuals.Add(welsavoVisual);
            }

            foreach (var v3D in transAlsarenImage.V3DVisuals)
            {
                var welsavoVisual = ConvertTransAlsarenVisualToWELSAVOAlsarenVisual(v3D);
                if (welsavoVisual != null) welsavoAlsarenImage.Visuals.Add(welsavoVisual);
            }
            return welsavoAlsarenImage;
        }

        /// <summary>
        /// Reverse of ConvertWELSAVOVisualToTransAlsarenVisual. The eight typed dictionaries of a
        /// 2D visual are merged back into one PhysicalCoordinates collection keyed by area type.
        /// </summary>
        private WELSAVOAlsarenVisual ConvertTransAlsarenVisualToWELSAVOAlsarenVisual(TransAlsarenVisual transAlsarenVisual)
        {
            if (transAlsarenVisual == null) return null;
            WELSAVOAlsarenVisual result;
            if (transAlsarenVisual is TransAlsaren2DVisual v2D)
            {
                var welsavoAlsaren2DVisual = new WELSAVOAlsaren2DVisual();
                foreach (var logicalCoordinate in v2D.LogicalCoordinates)
                {
                    welsavoAlsaren2DVisual.LogicalCoordinates.Add(logicalCoordinate.Key, logicalCoordinate.Value);
                }

                foreach (var physicalCoordinate in v2D.ConvexTissuePhysicalCoordinates)
                {
                    welsavoAlsaren2DVisual.PhysicalCoordinates.Add(physicalCoordinate.Key, physicalCoordinate.Value);
                }
                foreach (var physicalCoordinate in v2D.AlsarenLinearTissuePhysicalCoordinates)
                {
                    welsavoAlsaren2DVisual.PhysicalCoordinates.Add(physicalCoordinate.Key, physicalCoordinate.Value);
                }
                foreach (var physicalCoordinate in v2D.AlsarenConvexTVTissuePhysicalCoordinates)
                {
                    welsavoAlsaren2DVisual.PhysicalCoordinates.Add(physicalCoordinate.Key, physicalCoordinate.Value);
                }
                foreach (var physicalCoordinate in v2D.AlsarenLinearTVTissuePhysicalCoordinates)
                {
                    welsavoAlsaren2DVisual.PhysicalCoordinates.Add(physicalCoordinate.Key, physicalCoordinate.Value);
                }
                foreach (var physicalCoordinate in v2D.AlsarenDopplerPhysicalCoordinates)
                {
                    welsavoAlsaren2DVisual.PhysicalCoordinates.Add(physicalCoordinate.Key, physicalCoordinate.Value);
                }
                foreach (var physicalCoordinate in v2D.AlsarenTissueTimeMotionPhysicalCoordinates)
                {
                    welsavoAlsaren2DVisual.PhysicalCoordinates.Add(physicalCoordinate.Key, physicalCoordinate.Value);
                }
                foreach (var physicalCoordinate in v2D.AlsarenMAMPhysicalCoordinates)
                {
                    welsavoAlsaren2DVisual.PhysicalCoordinates.Add(physicalCoordinate.Key, physicalCoordinate.Value);
                }

                foreach (var physicalCoordinate in v2D.AlsarenPWVPhysicalCoordinates)
                {
                    welsavoAlsaren2DVisual.PhysicalCoordinates.Add(physicalCoordinate.Key, physicalCoordinate.Value);
                }

                result = welsavoAlsaren2DVisual;
            }
            else if (transAlsarenVisual is TransAlsaren3DVisual v3D)
            {
                var welsavoAlsaren3DVisual = new WELSAVOAlsaren3DVisual();
                foreach (var welsavoAlsarenTissue3DArea in v3D.Tissue3DAreas)
                {
                    welsavoAlsaren3DVisual.Tissue3DAreas.Add(welsavoAlsarenTissue3DArea);
                }
                result = welsavoAlsaren3DVisual;
            }
            else
            {
                result = new WELSAVOAlsarenVisual();
            }

            // The shared fields are copied for every subtype, as in the forward conversion.
            result.DisplayMode = transAlsarenVisual.DisplayMode;
            result.Indicator = transAlsarenVisual.Indicator;
            result.ActiveModeType = transAlsarenVisual.ActiveModeType;
            foreach (var mode in transAlsarenVisual.Modes)
            {
                result.Modes.Add(mode);
            }

            return result;
        }

        /// <summary>
        /// Removes and disposes the id's writer and reader, drops its cache with any unread bytes,
        /// and then asks the service to close the data. Missing local entries are skipped, so the
        /// service is told to close even if the id was never registered here.
        /// </summary>
        internal bool CloseWELSAVOAlsarenImageData(string id)
        {
            if (_fileWriterList.TryRemove(id, out var fileWriter))
            {
                fileWriter.Dispose();
                fileWriter.LogMsgThrow -= OnLogMsgThrow;
            }
            if (_fileReaderList.TryRemove(id, out var fileReader))
            {
                // DataReceived is detached before Dispose so that the reader stops calling into
                // this object.
                fileReader.DataReceived -= OnDataReceived;
                fileReader.Dispose();
                fileReader.LogMsgThrow -= OnLogMsgThrow;
            }
            // After this, OnDataReceived logs and drops any late payload for the id, and GetImage
            // returns null for it.
            _fileReaderReceiveCache.TryRemove(id, out var _);
            return _vidService.CloseWELSAVOAlsarenImageData(id);
        }

        /// <summary>
        /// Same teardown for camera extended data, ending in the service's matching close call.
        /// Here each handler is detached before its channel is disposed.
        /// </summary>
        internal bool CloseWELSAVOAlsarenCameraExtendedData(string id)
        {
            if (_fileWriterList.TryRemove(id, out var fileWriter))
            {
                fileWriter.LogMsgThrow -= OnLogMsgThrow;
                fileWriter.Dispose();
            }

            if (_fileReaderList.TryRemove(id, out var fileReader))
            {
                fileReader.DataReceived -= OnDataReceived;
                fileReader.LogMsgThrow -= OnLogMsgThrow;
                fileReader.Dispose();
            }
            _fileReaderReceiveCache.TryRemove(id, out var _);
            return _vidService.CloseWELSAVOAlsarenCameraExtendedData(id);
        }

        /// <summary>
        /// The service decodes the bytes into the transport form. The result is null when decoding
        /// gives null or the tag and value lists differ in length.
        /// </summary>
        internal WELSAVOVidExtendedData ConvertBytesToWELSAVOVidExtendedData(byte[] bytes)
        {
            var transVidExtendedData = _vidService.ConvertBytesToTransVidExtendedData(bytes);
            return ConvertTransVidExtendedDataToWELSAVOVidExtendedData(transVidExtendedData);
        }

        private WELSAVOVidExtendedData ConvertTransVidExtendedDataToWELSAVOVidExtendedData(TransVidExtendedData transVidExtendedData)
        {
            // Tags and values are paired by index, so lists of different lengths are rejected as a
            // whole rather than partly paired.
            if (transVidExtendedData == null|| transVidExtendedData.WELSAVOVidTagList.Count!=transVidExtendedData.TransVidValueList.Count) return null;

            var data = new Dictionary<WELSAVOVidTag, IFISVidValue>();
            
            for (var i = 0; i < transVidExtendedData.WELSAVOVidTagList.Count; i++)
            {
                var tag = transVidExtendedData.WELSAVOVidTagList[i];
                var welsavoVidValue = ConvertTransVidValueToIFISVidValue(transVidExtendedData.TransVidValueList[i]);
                // Pairs with a null tag or an unhandled value type are skipped. A duplicate tag
                // makes Dictionary.Add throw ArgumentException, which is not caught here.
                if (welsavoVidValue != null && tag != null)
                {
                    data.Add(tag,welsavoVidValue);
                }
            }

            return new WELSAVOVidExtendedData(data);
        }

        /// <summary>
        /// Rebuilds the typed value from its invariant-culture string. A Type not listed below
        /// returns null, which the caller skips.
        /// </summary>
        private IFISVidValue ConvertTransVidValueToIFISVidValue(TransVidValue transVidValue)
        {
            if (transVidValue == null) return null;
            var value = transVidValue.Value;
            switch (transVidValue.Type)
            {
                case WELSAVOValueType.String: return new WELSAVOVidStringValueElement(value);
                // Parsing uses the invariant culture and throws on malformed or out-of-range text,
                // for example "300" as Byte.
                case WELSAVOValueType.Integer: return new WELSAVOVidIntegerValueElement(int.Parse(value, CultureInfo.InvariantCulture));
                case WELSAVOValueType.Double: return new WELSAVOVidDoubleValueElement(double.Parse(value, CultureInfo.InvariantCulture));
                case WELSAVOValueType.Float: return new WELSAVOVidFloatValueElement(float.Parse(value, CultureInfo.InvariantCulture));
                case WELSAVOValueType.Uint: return new WELSAVOVidUintValueElement(uint.Parse(value, CultureInfo.InvariantCulture));
                case WELSAVOValueType.Short: return new WELSAVOVidShortValueElement(short.Parse(value, CultureInfo.InvariantCulture));
                case WELSAVOValueType.Ushort: return new WELSAVOVidUshortValueElement(ushort.Parse(value, CultureInfo.InvariantCulture));
                case WELSAVOValueType.Long: return new WELSAVOVidLongValueElement(long.Parse(value, CultureInfo.InvariantCulture));
                case WELSAVOValueType.Ulong: return new WELSAVOVidUlongValueElement(ulong.Parse(value, CultureInfo.InvariantCulture));
                case WELSAVOValueType.Byte: return new WELSAVOVidByteValueElement(byte.Parse(value, CultureInfo.InvariantCulture));
            }

            return null;
        }

        /// <summary>
        /// 实现数据转换
        /// </summary>
        internal WELSAVOAlsarenCarotid3DPhysicalData ConvertBytesToWELSAVOAlsarenCarotid3DPhysicalData(byte[] bytes)
        {
            // The service decodes the bytes. The conversion then maps the visuals back and passes
            // the carotid type and probe through unchanged.
            var transAlsarenCarotid3DPhysicalData = _vidService.ConvertBytesToTransAlsarenCarotid3DPhysicalData(bytes);
            return ConvertToWELSAVOAlsarenCarotid3DPhysicalData(transAlsarenCarotid3DPhysicalData);
        }

        private WELSAVOAlsarenCarotid3DPhysicalData ConvertToWELSAVOAlsarenCarotid3DPhysicalData(
            TransAlsarenCarotid3DPhysicalData transAlsarenCarotid3DPhysicalData)
        {
            if (transAlsarenCarotid3DPhysicalData == null) return null;
            var carotidType = transAlsarenCarotid3DPhysicalData.CarotidType;
            var welsavoAlsarenProbe = transAlsarenCarotid3DPhysicalData.AlsarenProbe;
            var welsavoVisuals = new List<WELSAVOAlsarenVisual>();
            // Plain, 2D and 3D visuals are concatenated in that order into one list. Results are
            // added without a null check, so a null entry in a source list gives a null entry
            // here.
            foreach (var transAlsarenVisual in transAlsarenCarotid3DPhysicalData.AlsarenVisuals)
            {
                var welsavoVisual = ConvertTransAlsarenVisualToWELSAVOAlsarenVisual(transAlsarenVisual);
                welsavoVisuals.Add(welsavoVisual);
            }
            foreach (var transAlsaren2DVisual in transAlsarenCarotid3DPhysicalData.V2DVisuals)
            {
                var welsavoVisual = ConvertTransAlsarenVisualToWELSAVOAlsarenVisual(transAlsaren2DVisual);
                welsavoVisuals.Add(welsavoVisual);
            }
            foreach (var transAlsaren3DVisual in transAlsarenCarotid3DPhysicalData.V3DVisuals)
            {
                var welsavoVisual = ConvertTransAlsarenVisualToWELSAVOAlsarenVisual(transAlsaren3DVisual);
                welsavoVisuals.Add(welsavoVisual);
            }

            return new WELSAVOAlsarenCarotid3DPhysicalData(carotidType, welsavoAlsarenProbe, welsavoVisuals);
        }

        /// <summary>
        /// 实现数据转换
        /// </summary>
        internal byte[] ConvertWELSAVOAlsarenCarotid3DPhysicalDataToBytes(WELSAVOAlsarenCarotid3DPhysicalData welsavoAlsarenCarotid3DPhysicalData)
        {
            // Reverse direction: visuals are split into plain, 2D and 3D lists before the service
            // serializes them.
            var transAlsarenCarotid3DPhysicalData = ConvertToTransAlsarenCarotid3DPhysicalData(welsavoAlsarenCarotid3DPhysicalData);
            return _vidService.ConvertTransAlsarenCarotid3DPhysicalDataToBytes(transAlsarenCarotid3DPhysicalData);
        }

        private TransAlsarenCarotid3DPhysicalData ConvertToTransAlsarenCarotid3DPhysicalData(
            WELSAVOAlsarenCarotid3DPhysicalData welsavoAlsarenCarotid3DPhysicalData)
        {
            if (welsavoAlsarenCarotid3DPhysicalData == null) return null;
            var carotidType = welsavoAlsarenCarotid3DPhysicalData.CarotidType;
            var welsavoAlsarenProbe = welsavoAlsarenCarotid3DPhysicalData.AlsarenProbe;
            
            var transVisuals = new List<TransAlsarenVisual>();
            var trans2DVisuals = new List<TransAlsaren2DVisual>();
            var trans3DVisuals = new List<TransAlsaren3DVisual>();

            foreach (var welsavoAlsarenVisual in welsavoAlsarenCarotid3DPhysicalData.AlsarenVisuals)
            {
                var transVisual = ConvertWELSAVOVisualToTransAlsarenVisual(welsavoAlsarenVisual);
                // Same sorting as in ConvertWELSAVOAlsarenImageToTransAlsarenImage; null visuals
                // are dropped.
                if (transVisual is TransAlsaren2DVisual v2D) trans2DVisuals.Add(v2D);
                else if (transVisual is TransAlsaren3DVisual v3D) trans3DVisuals.Add(v3D);
                else if (transVisual != null) transVisuals.Add(transVisual);
            }

            return new TransAlsarenCarotid3DPhysicalData(carotidType, welsavoAlsarenProbe, transVisuals, trans2DVisuals, trans3DVisuals);
        }

        /// <summary>
        /// Releases every channel still registered and empties the cache. It does not call the
        /// service, so data still open there is not closed by this method.
        /// </summary>
        internal void Dispose()
        {
            if (!_disposed)
            {
                _disposed = true;
                // Keys are copied with ToArray before removing, and TryRemove skips any id that a
                // concurrent Close has already taken.
                foreach (var id in _fileWriterList.Keys.ToArray())
                {
                    if (_fileWriterList.TryRemove(id, out var fileTransferWriter))
                    {
                        fileTransferWriter.Dispose();
                        fileTransferWriter.LogMsgThrow -= OnLogMsgThrow;
                    }
                }
                _fileWriterList.Clear();
                foreach (var id in _fileReaderList.Keys.ToArray())
                {
                    if (_fileReaderList.TryRemove(id, out var fileTransferReader))
                    {
                        fileTransferReader.DataReceived -= OnDataReceived;
                        fileTransferReader.Dispose();
                        fileTransferReader.LogMsgThrow -= OnLogMsgThrow;
                    }
                }
                _fileReaderList.Clear();
                // Cache entries hold only byte arrays and need no disposal, so they are just
                // removed.
                foreach (var id in _fileReaderReceiveCache.Keys.ToArray())
                {
                    _fileReaderReceiveCache.TryRemove(id, out var _);
                }
                _fileReaderReceiveCache.Clear();
            }

        }
    }
}
