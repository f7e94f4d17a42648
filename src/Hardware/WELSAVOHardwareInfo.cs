/*
 * Bundles one camera, one microphone and one speaker description into a single object. Neither
 * constructor checks its arguments, so any of the three properties can be null.
 */
using System.Text.Json.Serialization;

namespace MelmeNix.Hardware
{
    public class WELSAVOHardwareInfo
    {
        /// <summary>
        /// 摄像机信息->不能为空
        /// </summary>
        public WELSAVOCameraInfo CameraInfo { get; set; }

        /// <summary>
        /// 麦克风信息->不能为空
        /// </summary>
        public WELSAVOMicInfo MicInfo { get; set; }

        /// <summary>
        /// 扬声器信息->不能为空
        /// </summary>
        public WELSAVOSpeakerInfo SpeakerInfo { get; set; }

        /// <summary>
        /// Leaves all three properties null until they are set.
        /// </summary>
        public WELSAVOHardwareInfo()
        {

        }

        /// <summary>
        /// [JsonConstructor] makes System.Text.Json build the object through this constructor,
        /// matching each parameter to a JSON property by name.
        /// </summary>
        [JsonConstructor]
        public WELSAVOHardwareInfo(WELSAVOCameraInfo cameraInfo, WELSAVOMicInfo micInfo, WELSAVOSpeakerInfo speakerInfo)
        {
            CameraInfo = cameraInfo;
            MicInfo = micInfo;
            SpeakerInfo = speakerInfo;
        }
    }
}
