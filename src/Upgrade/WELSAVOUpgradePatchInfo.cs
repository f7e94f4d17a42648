/*
 * Immutable record of one upgrade patch: its patch type, version, file URL and description, stored
 * exactly as passed with no format or null checks.
 */
namespace MelmeNix.Upgrade {
    public class WELSAVOUpgradePatchInfo {
        public WELSAVODevicePatchType PatchType { get; }
        public string Version { get; }
        public string FileUrl { get; }
        public string Description { get; }

        public WELSAVOUpgradePatchInfo(WELSAVODevicePatchType patchType, string version, string fileUrl, string description) {
            PatchType = patchType;
            Version = version;
            FileUrl = fileUrl;
            Description = description;
        }
    }
}
