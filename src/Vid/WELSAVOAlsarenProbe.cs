/*
 * Immutable probe description made of a name, a probe type, an application and a frame rate, all
 * stored as given; the frame rate is not checked for zero or negative values.
 */
namespace MelmeNix.Vid {
    public class WELSAVOAlsarenProbe {
        public string Name { get; }
        public WELSAVOAlsarenProbeType Type { get; }
        public WELSAVOAlsarenApplication Application { get; }
        public double FrameRate { get; }
        public WELSAVOAlsarenProbe(string name, WELSAVOAlsarenProbeType type, WELSAVOAlsarenApplication application, double frameRate) {
            Name = name;
            Type = type;
            Application = application;
            FrameRate = frameRate;
        }
    }
}
