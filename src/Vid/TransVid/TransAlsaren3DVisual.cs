/*
 * Transfer-form 3D visual: after the base defaults it marks itself V3D and starts with an empty,
 * replaceable list of 3D tissue areas.
 */
using System.Collections.Generic;
using MelmeNix.Vid.Visuals;

namespace MelmeNix.Vid.TransVid {
    public class TransAlsaren3DVisual : TransAlsarenVisual {
        public IList<WELSAVOAlsarenTissue3DArea> Tissue3DAreas { get; set; }
        public TransAlsaren3DVisual() : base() {
            this.VisualType = WELSAVOAlsarenVisualType.V3D;
            this.Tissue3DAreas = new List<WELSAVOAlsarenTissue3DArea>();
        }
    }
}
