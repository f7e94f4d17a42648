/*
 * A 2D visual keeps one logical and one physical coordinate per area type. The physical map holds
 * the abstract base, so any coordinate kind fits and its Type tells which. The constructor sets
 * V2D after the base defaults.
 */
using System.Collections.Generic;

namespace MelmeNix.Vid.Visuals {
    public class WELSAVOAlsaren2DVisual : WELSAVOAlsarenVisual {
        public Dictionary<WELSAVOAlsarenVisualAreaType, WELSAVOAlsarenLogicalCoordinate> LogicalCoordinates { get; set; }
        public Dictionary<WELSAVOAlsarenVisualAreaType, WELSAVOAlsarenPhysicalCoordinate> PhysicalCoordinates { get; set; }

        public WELSAVOAlsaren2DVisual() : base() {
            this.VisualType = WELSAVOAlsarenVisualType.V2D;
            this.LogicalCoordinates = new Dictionary<WELSAVOAlsarenVisualAreaType, WELSAVOAlsarenLogicalCoordinate>();
            this.PhysicalCoordinates = new Dictionary<WELSAVOAlsarenVisualAreaType, WELSAVOAlsarenPhysicalCoordinate>();
        }
    }
}
