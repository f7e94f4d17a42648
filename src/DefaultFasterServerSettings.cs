using MelmeNix.Helper;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;

namespace MelmeNix
{
    /// <summary>
    /// 設定檔建檔範例
    /// {
    ///   "LowestUSVersionToUseNewServer": "2.0.0",
    ///   "SpecialUSVersionToUseOldServers": [
    ///     "2.1.8342",
    ///     "2.1.8345"
    ///   ]
    /// }
    /// </summary>
    public class DefaultFasterServerSettingInfo
    {
        public string LowestUSVersionToUseNewServer { get; set; }

        public List<string> SpecialUSVersionToUseOldServers { get; set; }

        public DefaultFasterServerSettingInfo()
        {
            SpecialUSVersionToUseOldServers = new List<string>();
        }
    }

    /// <summary>
    /// Loaded once in the static constructor; if loading fails, a default with only
    /// LowestUSVersionToUseNewServer "2.0.0" and an empty old-server list is created and written
    /// back when the machine folder is known.
    /// </summary>
    internal class DefaultFasterServerSettings : DefaultFasterServerSettingInfo
    {
        public static DefaultFasterServerSettings Instance { get; private set; }
        static DefaultFasterServerSettings()
        {

            if (!LoadConfig())
            {
                Instance = new DefaultFasterServerSettings
                {
                    LowestUSVersionToUseNewServer = "2.0.0"
                };
                // With no machine folder yet there is nowhere to write, so the defaults stay in memory.
                if (!string.IsNullOrEmpty(WELSAVO.UltrasoundMachineInfo?.WELSAVOFolder))
                {
                    Instance.Save();
                }
            }
        }

        private static bool LoadConfig()
        {
            // No machine folder means no config location, which counts as a load failure and falls
            // back to defaults.
            if (string.IsNullOrEmpty(WELSAVO.UltrasoundMachineInfo?.WELSAVOFolder))
                return false;

            var configPath = Path.Combine(WELSAVO.UltrasoundMachineInfo.WELSAVOFolder, "DefaultFasterServerSettings.conf");
            if (!File.Exists(configPath))
                return false;

            try
            {
                var str = File.ReadAllText(configPath);
                // A file holding the JSON literal null deserializes to null and still returns
                // true, leaving Instance null.
                Instance = JsonSerializer.Deserialize<DefaultFasterServerSettings>(str);
                return true;
            }
            catch
            {

            }

            return false;
        }

        public void Save()
        {
            var configPath = Path.Combine(WELSAVO.UltrasoundMachineInfo.WELSAVOFolder, "DefaultFasterServerSettings.conf");
            // Serializes the static Instance, not this object, so Save on any other instance
            // writes Instance's values.
            var str = JsonSerializer.Serialize(Instance, new JsonSerializerOptions()
            {
                WriteIndented = true,
            });
            File.WriteAllText(configPath, str);
        }
    }
}
