/*
 * A 3D visual: after the base defaults it marks itself V3D and starts with an empty list of tissue
 * 3D areas.
 */
using System.Collections.Generic;

namespace MelmeNix.Vid.Visuals {
    public class WELSAVOAlsaren3DVisual : WELSAVOAlsarenVisual {
        public IList<WELSAVOAlsarenTissue3DArea> Tissue3DAreas { get; set; }
        public WELSAVOAlsaren3DVisual() : base() {
            this.VisualType = WELSAVOAlsarenVisualType.V3D;
            this.Tissue3DAreas = new List<WELSAVOAlsarenTissue3DArea>();
        }
    }
}
