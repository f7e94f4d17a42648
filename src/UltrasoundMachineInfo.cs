/*
 * Carries, as a plain data object, a description of an ultrasound machine and its client settings:
 * identity, hardware, screen size, folders, theme and language. Properties without a setter can be
 * set only through the constructor.
 */
using MelmeNix.Connect;
using System.Text.Json.Serialization;

namespace MelmeNix
{
    public class UltrasoundMachineInfo
    {
        public string SerialNumber { get; }
        public string DongleId { get; set; }
        public bool IsNonDongleMode { get; set; }
        public string Organizataion { get; set; }
        public string USModel { get; set; }
        public string USSoftwareVersion { get; }
        public string OSVersion { get;  }
        public string CPU { get;  }
        public int USScreenWidth { get; }
        public int USScreenHeight { get; }
        public string WELSAVOFolder { get; set; }
        public string DeviceType { get; }
        public WELSAVOLoginSourceV2 LoginSource { get; }
        public WELSAVOPlatform Platform { get; }
        public string WELSAVOLogPath { get; set; }
        public bool HasMultiScreens { get; set; }
        public string Theme { get; set; }
        public string Language { get; set; }
        public bool IsShowCloseButton { get; set; }

        /// <summary>
        /// System.Text.Json builds the object through this constructor and matches each parameter
        /// to the property of the same name, ignoring case. A parameter with no matching property
        /// makes deserialization throw. Parameters absent from the JSON take the defaults given
        /// here, for example the Windows platform, the PC login source and the theme "purple".
        /// </summary>
        [JsonConstructor]
        public UltrasoundMachineInfo(string serialNumber,
            string dongleId,
            bool isNonDongleMode,
            string organizataion,
            string usModel,
            string usSoftwareVersion,
            string osVersion,
            string cpu,
            int usScreenWidth,
            int usScreenHeight,
            string welsavoFolder,
            string welsavoLogPath=null,
            WELSAVOLoginSourceV2 loginSource=WELSAVOLoginSourceV2.PC,
            WELSAVOPlatform platform=WELSAVOPlatform.Windows,
            bool hasMultiScreens=true,
            string theme= "purple",
            string language="ch",
            string deviceType = "US",
            bool isShowCloseButton = false
            )
        {
            SerialNumber = serialNumber;
            DongleId = dongleId;
            IsNonDongleMode = isNonDongleMode;
            Organizataion = organizataion;
            USModel = usModel;
            USSoftwareVersion = usSoftwareVersion;
            OSVersion = osVersion;
            CPU = cpu;
            USScreenWidth = usScreenWidth;
            USScreenHeight = usScreenHeight;
            WELSAVOFolder = welsavoFolder;
            HasMultiScreens=hasMultiScreens;
            LoginSource = loginSource;//USB PC
            Platform = platform;//Android平台 Windows平台
            DeviceType = deviceType;
            WELSAVOLogPath = welsavoLogPath;//如果是Windows为null
            Theme = theme;
            Language = language;
            IsShowCloseButton= isShowCloseButton;
        }
    }
}
