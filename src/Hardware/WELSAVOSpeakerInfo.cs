/*
 * Describes one speaker. Id, Name and HardwareId are fixed at construction, while Volume and
 * IsMute stay settable, so the current level and mute state can be updated in place.
 */
using System.Collections.Generic;

namespace MelmeNix.Hardware
{
    public class WELSAVOSpeakerInfo
    {
        /// <summary>
        /// 设置扬声器的Id->不能为空
        /// </summary>
        public string Id { get; }

        /// <summary>
        /// 设备名称
        /// </summary>
        public string Name { get; }

        /// <summary>
        /// 输出设备hardwareId
        /// </summary>
        public List<string> HardwareId { get; }

        /// <summary>
        /// 音量大小(0 ~ 100)
        /// </summary>
        public uint Volume { get; set; }

        /// <summary>
        /// 是否静音
        /// </summary>
        public bool IsMute { get; set; }

        /// <summary>
        /// Stores the arguments as given. Volume is not clamped to 0–100, the hardwareId list is
        /// kept by reference so later changes to it show through HardwareId, and isMute defaults to
        /// false.
        /// </summary>
        public WELSAVOSpeakerInfo(string id, string name, List<string> hardwareId, uint volume, bool isMute = false)
        {
            Id = id;
            Name = name;
            HardwareId = hardwareId;
            Volume = volume;
            IsMute = isMute;
        }
    }
}
