/*
 * Service contract for image data and camera extended data. These are created or opened by file
 * path, then handled by string id: setting the probe and extended data, adding and reading images,
 * and closing. It also converts extended data and carotid 3D physical data to and from byte
 * arrays.
 */
using MelmeNix.Vid.TransVid;

namespace MelmeNix.Vid
{
    public interface IVidService : IService
    {
        /// <summary>
        /// Methods ending in _2 take or return WELSAVO types, while the versions without the suffix
        /// work with Trans types.
        /// </summary>
        WELSAVOAlsarenImageData CreateWELSAVOAlsarenImageData(string filePath);
        WELSAVOAlsarenImageData OpenWELSAVOAlsarenImageData(string filePath);
        WELSAVOAlsarenCameraExtendedData CreateWELSAVOAlsarenCameraExtendedData(string filePath);
        WELSAVOAlsarenCameraExtendedData ConvertBytesToWELSAVOAlsarenCameraExtendedData(string filePath, byte[] bytes);
        /// <summary>
        /// There are two ways to set extended data. This one takes only a length, while
        /// SetExtendedData_2 takes the bytes themselves, such as those from
        /// ConvertWELSAVOVidExtendedDataToBytes.
        /// </summary>
        bool SetExtendedData(string welsavoAlsarenImageDataId, int extendedDataLength);
        bool SetExtendedData_2(string welsavoAlsarenImageDataId, byte[] extendedData);
        byte[] ConvertTransVidExtendedDataToBytes(TransVidExtendedData transVidExtendedData);
        byte[] ConvertWELSAVOVidExtendedDataToBytes(WELSAVOVidExtendedData welsavoVidExtendedData);
        byte[] ConvertWELSAVOAlsarenCameraExtendedDataToBytes(string welsavoAlsarenCameraExtendedDataId);
        bool SetProbe(string welsavoAlsarenImageDataId, WELSAVOAlsarenProbe welsavoAlsarenProbe);
        /// <summary>
        /// Adds to a WELSAVOAlsarenImageData by id and returns an int, perhaps the index of the new
        /// image.
        /// </summary>
        int AddImageToVID(string id, TransAlsarenImage transAlsarenImage);
        int AddImageToVID_2(string id, WELSAVOAlsarenImage welsavoAlsarenImage);
        /// <summary>
        /// These mirror the AddImageToVID pair but target a camera extended data id.
        /// </summary>
        int AddImageToVCE(string id, TransAlsarenImage transAlsarenImage);
        int AddImageToVCE_2(string id, WELSAVOAlsarenImage welsavoAlsarenImage);
        TransAlsarenImage GetImage(string id, int index);
        /// <summary>
        /// Only the WELSAVO form takes isRunningJsonRpcMode; the Trans form takes just the id and
        /// index.
        /// </summary>
        WELSAVOAlsarenImage GetImage_2(string id, int index, bool isRunningJsonRpcMode);
        bool CloseWELSAVOAlsarenImageData(string id);
        bool CloseWELSAVOAlsarenCameraExtendedData(string id);
        /// <summary>
        /// Carotid 3D physical data converts both ways only in its Trans form, while VID extended
        /// data can be read from bytes in both its Trans and WELSAVO forms.
        /// </summary>
        TransAlsarenCarotid3DPhysicalData ConvertBytesToTransAlsarenCarotid3DPhysicalData(byte[] bytes);
        byte[] ConvertTransAlsarenCarotid3DPhysicalDataToBytes(TransAlsarenCarotid3DPhysicalData transAlsarenCarotid3DPhysicalData);
        TransVidExtendedData ConvertBytesToTransVidExtendedData(byte[] bytes);
        WELSAVOVidExtendedData ConvertBytesToWELSAVOVidExtendedData(byte[] bytes);
    }
}
