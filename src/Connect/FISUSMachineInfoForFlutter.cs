using System.Reflection;
using System.Text.Json.Serialization;


namespace MelmeNix.Connect
{
    /// <summary>
    /// USMachine初始化 信息
    /// </summary>
    public class FISUSMachineInfoForFlutter
    {
        /// <summary>
        /// ServerUrl
        /// </summary>
        public string ServerUrl { get; set; }

        /// <summary>
        /// 使用SSL 使用ws还是wss
        /// </summary>
        public bool UseSSL { get; set; }

        /// <summary>
        /// 设备唯一码
        /// </summary>
        public string DeviceCode { get; set; }

        /// <summary>
        /// 平台类型
        /// </summary>
        public WELSAVOPlatform Platform { get; set; }

        /// <summary>
        /// 是否已登录
        /// </summary>
        public bool IsLogon { get; set; }

        /// <summary>
        /// 是否支持多路视频
        /// </summary>
        public bool HasMultiScreens { get; set; }

        /// <summary>
        /// WelsavoLib版本号
        /// </summary>
        public string WELSAVOVersion { get; set; }

        /// <summary>
        /// 是否显示关闭按钮
        /// </summary>
        public bool IsShowCloseButton { get; set; }

        /// <summary>
        /// 构造函数
        /// </summary>
        public FISUSMachineInfoForFlutter()
        {
            // The parameterless path defaults to multiple screens on and the close button hidden.
            // UseSSL, Platform and IsLogon keep their type defaults.
            HasMultiScreens = true;
            WELSAVOVersion = Assembly.GetExecutingAssembly().GetName().Version.ToString();
            IsShowCloseButton = false;
        }

        /// <summary>
        /// 构造方法
        /// </summary>
        /// <param name="serverUrl">服务器链接</param>
        /// <param name="useSSL">使用SSL</param>
        /// <param name="deviceCode">设备唯一码</param>
        /// <param name="platform">平台类型</param>
        /// <param name="isLogon">是否已登录</param>
        /// <param name="hasMultiScreens">是否多路视频</param>
        /// <param name="welsavoVersion">版本号</param>
        /// <param name="isShowCloseButton">是否显示关闭按钮</param>
        [JsonConstructor]
        public FISUSMachineInfoForFlutter(string serverUrl, bool useSSL, string deviceCode, WELSAVOPlatform platform, bool isLogon, bool hasMultiScreens, string welsavoVersion, bool isShowCloseButton)
        {
            // The JSON constructor takes every value from the payload, so a missing version field
            // stays null rather than falling back to the assembly version.
            ServerUrl = serverUrl;
            UseSSL = useSSL;
            DeviceCode = deviceCode;
            Platform = platform;
            IsLogon = isLogon;
            HasMultiScreens = hasMultiScreens;
            WELSAVOVersion = welsavoVersion;
            IsShowCloseButton = isShowCloseButton;
        }
    }
}
