// Stand-in for the helper process WELSAVO.exe, written for this project: its VidService.
using System.Collections.Concurrent;
using System.Text.Json;
using MelmeNix.Vid;
using MelmeNix.Vid.TransVid;

namespace WELSAVOStandIn.Services
{
    /// <summary>
    /// Keeps each open image-data or camera file by id. Image and extended-data bytes cross the
    /// file's side channel (VidChannel); a created file is written at Close as UTF-8 JSON of what it
    /// holds, and every byte conversion is UTF-8 JSON of the transfer type.
    /// </summary>
    public class VidService : IVidService
    {
        private readonly ConcurrentDictionary<string, VidFile> _files = new();

        /// <summary>Set through StandInService; taken by the next GetImage.</summary>
        internal static int NextImageBytesDelay;

        public WELSAVOAlsarenImageData CreateWELSAVOAlsarenImageData(string filePath)
        {
            var file = Create(filePath, false);
            return file == null ? null : ToImageData(file);
        }

        public WELSAVOAlsarenImageData OpenWELSAVOAlsarenImageData(string filePath)
        {
            var content = File.Exists(filePath) ? Read<VidContent>(File.ReadAllBytes(filePath)) : null;
            return content is { Camera: false } ? ToImageData(Add(filePath, WELSAVOOperationMode.Open, content)) : null;
        }

        public WELSAVOAlsarenCameraExtendedData CreateWELSAVOAlsarenCameraExtendedData(string filePath)
        {
            var file = Create(filePath, true);
            return file == null ? null : new WELSAVOAlsarenCameraExtendedData(file.Id, 0, file.Mode);
        }

        public WELSAVOAlsarenCameraExtendedData ConvertBytesToWELSAVOAlsarenCameraExtendedData(string filePath, byte[] bytes)
        {
            var content = Read<VidContent>(bytes);
            if (content is not { Camera: true }) return null;
            var file = Add(filePath, WELSAVOOperationMode.Open, content);
            return new WELSAVOAlsarenCameraExtendedData(file.Id, content.Images.Count, file.Mode);
        }

        public bool SetExtendedData(string welsavoAlsarenImageDataId, int extendedDataLength)
        {
            var file = Find(welsavoAlsarenImageDataId, false);
            if (file == null) return false;
            lock (file)
            {
                var bytes = file.Channel.Receive(extendedDataLength);
                if (bytes == null || file.Mode != WELSAVOOperationMode.Create) return false;
                file.Content.ExtendedData = bytes;
                return true;
            }
        }

        public bool SetExtendedData_2(string welsavoAlsarenImageDataId, byte[] extendedData) => throw new NotSupportedException();

        public byte[] ConvertTransVidExtendedDataToBytes(TransVidExtendedData transVidExtendedData)
        {
            return transVidExtendedData == null ? null : JsonSerializer.SerializeToUtf8Bytes(transVidExtendedData);
        }

        public byte[] ConvertWELSAVOVidExtendedDataToBytes(WELSAVOVidExtendedData welsavoVidExtendedData) => throw new NotSupportedException();

        public byte[] ConvertWELSAVOAlsarenCameraExtendedDataToBytes(string welsavoAlsarenCameraExtendedDataId)
        {
            var file = Find(welsavoAlsarenCameraExtendedDataId, true);
            if (file == null) return null;
            lock (file)
            {
                return JsonSerializer.SerializeToUtf8Bytes(file.Content);
            }
        }

        public bool SetProbe(string welsavoAlsarenImageDataId, WELSAVOAlsarenProbe welsavoAlsarenProbe)
        {
            var file = Find(welsavoAlsarenImageDataId, false);
            if (file == null || file.Mode != WELSAVOOperationMode.Create) return false;
            lock (file)
            {
                file.Content.Probe = welsavoAlsarenProbe;
                return true;
            }
        }

        public int AddImageToVID(string id, TransAlsarenImage transAlsarenImage) => AddImage(id, transAlsarenImage, false);

        public int AddImageToVID_2(string id, WELSAVOAlsarenImage welsavoAlsarenImage) => throw new NotSupportedException();

        public int AddImageToVCE(string id, TransAlsarenImage transAlsarenImage) => AddImage(id, transAlsarenImage, true);

        public int AddImageToVCE_2(string id, WELSAVOAlsarenImage welsavoAlsarenImage) => throw new NotSupportedException();

        /// <summary>Sends the image's bytes over the side channel and answers its header.</summary>
        public TransAlsarenImage GetImage(string id, int index)
        {
            if (id == null || !_files.TryGetValue(id, out var file)) return null;
            lock (file)
            {
                if (index < 0 || index >= file.Content.Images.Count) return null;
                var image = file.Content.Images[index];
                var delay = Interlocked.Exchange(ref NextImageBytesDelay, 0);
                if (delay > 0)
                {
                    Task.Delay(delay).ContinueWith(_ => file.Channel.Send(image.Data));
                }
                else
                {
                    file.Channel.Send(image.Data);
                }
                return image.Header;
            }
        }

        public WELSAVOAlsarenImage GetImage_2(string id, int index, bool isRunningJsonRpcMode) => throw new NotSupportedException();

        public bool CloseWELSAVOAlsarenImageData(string id) => Close(id, false);

        public bool CloseWELSAVOAlsarenCameraExtendedData(string id) => Close(id, true);

        public TransAlsarenCarotid3DPhysicalData ConvertBytesToTransAlsarenCarotid3DPhysicalData(byte[] bytes)
        {
            var data = Read<TransAlsarenCarotid3DPhysicalData>(bytes);
            return data?.AlsarenVisuals == null || data.V2DVisuals == null || data.V3DVisuals == null ? null : data;
        }

        public byte[] ConvertTransAlsarenCarotid3DPhysicalDataToBytes(TransAlsarenCarotid3DPhysicalData transAlsarenCarotid3DPhysicalData)
        {
            return transAlsarenCarotid3DPhysicalData == null ? null : JsonSerializer.SerializeToUtf8Bytes(transAlsarenCarotid3DPhysicalData);
        }

        public TransVidExtendedData ConvertBytesToTransVidExtendedData(byte[] bytes)
        {
            var data = Read<TransVidExtendedData>(bytes);
            return data?.WELSAVOVidTagList == null || data.TransVidValueList == null ? null : data;
        }

        public WELSAVOVidExtendedData ConvertBytesToWELSAVOVidExtendedData(byte[] bytes) => throw new NotSupportedException();

        /// <summary>A created file is written at Close, so its folder must exist.</summary>
        private VidFile Create(string filePath, bool camera)
        {
            if (string.IsNullOrEmpty(filePath) || !Directory.Exists(Path.GetDirectoryName(Path.GetFullPath(filePath)))) return null;
            return Add(filePath, WELSAVOOperationMode.Create, new VidContent { Camera = camera });
        }

        private VidFile Add(string filePath, WELSAVOOperationMode mode, VidContent content)
        {
            var id = Guid.NewGuid().ToString("N");
            var file = new VidFile(id, filePath, mode, content, new VidChannel(id));
            _files[id] = file;
            Host.Log($"Vid {id} {mode} {filePath}");
            return file;
        }

        private VidFile Find(string id, bool camera)
        {
            return id != null && _files.TryGetValue(id, out var file) && file.Content.Camera == camera ? file : null;
        }

        private int AddImage(string id, TransAlsarenImage header, bool camera)
        {
            var file = Find(id, camera);
            if (file == null || header == null) return -1;
            lock (file)
            {
                var bytes = file.Channel.Receive(header.Length);
                if (bytes == null || file.Mode != WELSAVOOperationMode.Create) return -1;
                file.Content.Images.Add(new VidImage { Header = header, Data = bytes });
                return file.Content.Images.Count;
            }
        }

        private bool Close(string id, bool camera)
        {
            var file = Find(id, camera);
            if (file == null || !_files.TryRemove(id, out _)) return false;
            lock (file)
            {
                file.Channel.Dispose();
                if (file.Mode != WELSAVOOperationMode.Create) return true;
                try
                {
                    File.WriteAllBytes(file.Path, JsonSerializer.SerializeToUtf8Bytes(file.Content));
                    Host.Log($"Vid {id} written to {file.Path}");
                    return true;
                }
                catch (Exception e)
                {
                    Host.Log($"Vid {id} not written: {e.Message}");
                    return false;
                }
            }
        }

        private static WELSAVOAlsarenImageData ToImageData(VidFile file)
        {
            var c = file.Content;
            return new WELSAVOAlsarenImageData(file.Id, c.Version, c.Images.Count, c.Probe, c.ImageFormat, c.ExtendedData, file.Mode);
        }

        private static T Read<T>(byte[] bytes) where T : class
        {
            try
            {
                return bytes == null ? null : JsonSerializer.Deserialize<T>(bytes);
            }
            catch (JsonException)
            {
                return null;
            }
        }

        private sealed record VidFile(string Id, string Path, WELSAVOOperationMode Mode, VidContent Content, VidChannel Channel);
    }

    /// <summary>What a Vid file holds; the file on disk and a camera's bytes are this as JSON.</summary>
    public class VidContent
    {
        public bool Camera { get; set; }

        public int Version { get; set; } = 1;

        public WELSAVOVidImageFormat ImageFormat { get; set; } = WELSAVOVidImageFormat.Jpeg;

        public WELSAVOAlsarenProbe Probe { get; set; }

        public byte[] ExtendedData { get; set; }

        public List<VidImage> Images { get; set; } = new();
    }

    public class VidImage
    {
        public TransAlsarenImage Header { get; set; }

        public byte[] Data { get; set; }
    }
}
