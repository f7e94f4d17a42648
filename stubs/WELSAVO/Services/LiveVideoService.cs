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
    /// <summary>The helper's LiveVideoService (not yet served: every call fails).</summary>
    public class LiveVideoService : ILiveVideoService
    {
        public event EventHandler<WELSAVOImageFrameData> PreviewCameraCaptured { add { } remove { } }

        public void ChangeCameraSetting(CameraSetting cameraSetting) => throw new NotSupportedException();

        public void ChangeCameraSettingForSonopost(CameraSettingForSonopost cameraSetting) => throw new NotSupportedException();

        public bool StartSpeedTest() => throw new NotSupportedException();

        public void CapturedUSImageData(int length, int width, int height) => throw new NotSupportedException();

        public List<string> GetBrandList() => throw new NotSupportedException();

        public List<string> GetModelList(string brand) => throw new NotSupportedException();

        public WELSAVODeviceRecommandResolution GetRecommandResolution(string brand, string model) => throw new NotSupportedException();

        public event EventHandler<string> CaptureImageGenerated { add { } remove { } }

        public event EventHandler<string> RecordVideoGenerated { add { } remove { } }

        public void CaptureCurrentImage() => throw new NotSupportedException();

        public void StartRecordVideo() => throw new NotSupportedException();

        public void StopRecordVideo(bool isTimeOut) => throw new NotSupportedException();

        public void ChangeRealTimeCaptureSetting(bool isStart) => throw new NotSupportedException();

        public void ReUploadRestVid() => throw new NotSupportedException();
    }
}
