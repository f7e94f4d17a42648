using System.IO;
using System.Text.Json;

namespace MelmeNix
{
    /// <summary>
    /// Singleton loaded once in the static constructor. A file that is missing or fails to parse is
    /// replaced by the defaults, which are written back at once when the machine folder is known.
    /// </summary>
    internal class WELSAVOSettings : WELSAVOSettingInfo
    {
        public static WELSAVOSettings Instance { get; private set; }

        static WELSAVOSettings()
        {
            if (!LoadConfig())
            {
                Instance = new WELSAVOSettings();
                // With no machine folder yet there is nowhere to write, so the defaults stay in memory.
                if (!string.IsNullOrEmpty(WELSAVO.UltrasoundMachineInfo?.WELSAVOFolder))
                {
                    Instance.Save();
                }
            }
        }

        private static bool LoadConfig()
        {
            // With no folder configured, loading fails.
            if (string.IsNullOrEmpty(WELSAVO.UltrasoundMachineInfo?.WELSAVOFolder))
            {
                return false;
            }

            var filePath = Path.Combine(WELSAVO.UltrasoundMachineInfo.WELSAVOFolder, "WELSAVOSettings.json");
            if (!File.Exists(filePath))
            {
                return false;
            }

            try
            {
                var json = File.ReadAllText(filePath);
                // Parse errors are swallowed so that a corrupt file falls back to the defaults.
                // Those defaults then overwrite the file.
                Instance = JsonSerializer.Deserialize<WELSAVOSettings>(json);
                return true;
            }
            catch  { }

            return false;
        }

        /// <summary>
        /// Always writes the singleton, not the instance it is called on.
        /// </summary>
        public void Save()
        {
            var filePath = Path.Combine(WELSAVO.UltrasoundMachineInfo.WELSAVOFolder, "WELSAVOSettings.json");
            var json = JsonSerializer.Serialize(WELSAVOSettings.Instance, new JsonSerializerOptions {WriteIndented = true});
            File.WriteAllText(filePath, json);
        }
    }
}
