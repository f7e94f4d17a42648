/*
 * Immutable mode entry pairing a name, a display name and a mode type; the values are stored
 * unchecked, so nulls pass through.
 */
namespace MelmeNix.Vid.Visuals {
    public class WELSAVOAlsarenMode {
        public string Name { get; }
        public string DisplayName { get; }
        public WELSAVOAlsarenModeType Type { get; }

        public WELSAVOAlsarenMode(string name, string displayName, WELSAVOAlsarenModeType type) {
            this.Name = name;
            this.DisplayName = displayName;
            this.Type = type;
        }
    }
}
