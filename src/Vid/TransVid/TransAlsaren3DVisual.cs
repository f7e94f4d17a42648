using System.Collections.Generic;

namespace MelmeNix.Vid.TransVid {
    /// <summary>
    /// Transfer form of the 3D visual; it reuses the shared tissue area type.
    /// </summary>
    public class TransAlsaren3DVisual : TransAlsarenVisual {
        public IList<Visuals.WELSAVOAlsarenTissue3DArea> Tissue3DAreas { get; set; }
        public TransAlsaren3DVisual() : base() {
            this.VisualType = MelmeNix.Vid.Visuals.WELSAVOAlsarenVisualType.V3D;
            this.Tissue3DAreas = new List<MelmeNix.Vid.Visuals.WELSAVOAlsarenTissue3DArea>();
        }
    }
}
