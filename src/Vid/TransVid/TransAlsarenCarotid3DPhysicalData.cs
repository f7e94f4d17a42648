/*
 * Groups a carotid type and a probe with three visual lists for transfer. The constructor stores
 * each list reference as passed and creates no defaults, so null or shared lists pass straight
 * through, and nothing checks the lists against each other.
 */
using MelmeNix.Vid.Visuals;
using System.Collections.Generic;

namespace MelmeNix.Vid.TransVid {
    public class TransAlsarenCarotid3DPhysicalData {
        public WELSAVOCarotidType CarotidType { get; }
        public IList<TransAlsarenVisual> AlsarenVisuals { get; set; }
        public IList<TransAlsaren2DVisual> V2DVisuals { get; set; }
        public IList<TransAlsaren3DVisual> V3DVisuals { get; set; }
        public WELSAVOAlsarenProbe AlsarenProbe { get; }
        public TransAlsarenCarotid3DPhysicalData(WELSAVOCarotidType carotidType, WELSAVOAlsarenProbe alsarenProbe, IList<TransAlsarenVisual> alsarenVisuals,
            IList<TransAlsaren2DVisual> v2DVisuals, IList<TransAlsaren3DVisual> v3DVisuals) {
            CarotidType = carotidType;
            AlsarenProbe = alsarenProbe;
            AlsarenVisuals = alsarenVisuals;
            V2DVisuals = v2DVisuals;
            V3DVisuals = v3DVisuals;
        }
    }
}
