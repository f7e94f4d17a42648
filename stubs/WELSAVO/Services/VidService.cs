using MelmeNix;
using MelmeNix.AfterSales;
using MelmeNix.Connect;
using MelmeNix.Consultation;
using MelmeNix.Hardware;
using MelmeNix.LiveVideo;
using MelmeNix.Log;
using MelmeNix.Lorvizo;
using MelmeNix.Teaching;
using MelmeNix.Test;
using MelmeNix.Translator;
using MelmeNix.Upgrade;
using MelmeNix.Vid;
using MelmeNix.Vid.TransVid;
using MelmeNix.vStation;

namespace WELSAVOStandIn.Services
{
    /// <summary>The helper's VidService (not yet served: every call fails).</summary>
    public class VidService : IVidService
    {
        public WELSAVOAlsarenImageData CreateWELSAVOAlsarenImageData(string filePath) => throw new NotSupportedException();

        public WELSAVOAlsarenImageData OpenWELSAVOAlsarenImageData(string filePath) => throw new NotSupportedException();

        public WELSAVOAlsarenCameraExtendedData CreateWELSAVOAlsarenCameraExtendedData(string filePath) => throw new NotSupportedException();

        public WELSAVOAlsarenCameraExtendedData ConvertBytesToWELSAVOAlsarenCameraExtendedData(string filePath, byte[] bytes) => throw new NotSupportedException();

        public bool SetExtendedData(string welsavoAlsarenImageDataId, int extendedDataLength) => throw new NotSupportedException();

        public bool SetExtendedData_2(string welsavoAlsarenImageDataId, byte[] extendedData) => throw new NotSupportedException();

        public byte[] ConvertTransVidExtendedDataToBytes(TransVidExtendedData transVidExtendedData) => throw new NotSupportedException();

        public byte[] ConvertWELSAVOVidExtendedDataToBytes(WELSAVOVidExtendedData welsavoVidExtendedData) => throw new NotSupportedException();

        public byte[] ConvertWELSAVOAlsarenCameraExtendedDataToBytes(string welsavoAlsarenCameraExtendedDataId) => throw new NotSupportedException();

        public bool SetProbe(string welsavoAlsarenImageDataId, WELSAVOAlsarenProbe welsavoAlsarenProbe) => throw new NotSupportedException();

        public int AddImageToVID(string id, TransAlsarenImage transAlsarenImage) => throw new NotSupportedException();

        public int AddImageToVID_2(string id, WELSAVOAlsarenImage welsavoAlsarenImage) => throw new NotSupportedException();

        public int AddImageToVCE(string id, TransAlsarenImage transAlsarenImage) => throw new NotSupportedException();

        public int AddImageToVCE_2(string id, WELSAVOAlsarenImage welsavoAlsarenImage) => throw new NotSupportedException();

        public TransAlsarenImage GetImage(string id, int index) => throw new NotSupportedException();

        public WELSAVOAlsarenImage GetImage_2(string id, int index, bool isRunningJsonRpcMode) => throw new NotSupportedException();

        public bool CloseWELSAVOAlsarenImageData(string id) => throw new NotSupportedException();

        public bool CloseWELSAVOAlsarenCameraExtendedData(string id) => throw new NotSupportedException();

        public TransAlsarenCarotid3DPhysicalData ConvertBytesToTransAlsarenCarotid3DPhysicalData(byte[] bytes) => throw new NotSupportedException();

        public byte[] ConvertTransAlsarenCarotid3DPhysicalDataToBytes(TransAlsarenCarotid3DPhysicalData transAlsarenCarotid3DPhysicalData) => throw new NotSupportedException();

        public TransVidExtendedData ConvertBytesToTransVidExtendedData(byte[] bytes) => throw new NotSupportedException();

        public WELSAVOVidExtendedData ConvertBytesToWELSAVOVidExtendedData(byte[] bytes) => throw new NotSupportedException();
    }
}
