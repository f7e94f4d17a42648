/*
 * Holds a 2D visual in the transfer form, with a separate dictionary for each concrete physical
 * coordinate kind instead of one dictionary of the abstract base. Each dictionary maps an area
 * type to at most one coordinate, and the same area may appear in several dictionaries, since
 * nothing here keeps them consistent. The constructor lets the base set its defaults first, then
 * marks the visual as V2D and starts every dictionary empty.
 */
using System.Collections.Generic;
using MelmeNix.Vid.Visuals;

namespace MelmeNix.Vid.TransVid {
    public class TransAlsaren2DVisual : TransAlsarenVisual {
        public Dictionary<WELSAVOAlsarenVisualAreaType, WELSAVOAlsarenLogicalCoordinate> LogicalCoordinates { get; set; }
        /// <summary>
        /// The TV coordinate classes derive from the convex one, so this dictionary's value type
        /// also accepts them.
        /// </summary>
        public Dictionary<WELSAVOAlsarenVisualAreaType, WELSAVOAlsarenConvexTissuePhysicalCoordinate> ConvexTissuePhysicalCoordinates { get; set; }
        public Dictionary<WELSAVOAlsarenVisualAreaType, WELSAVOAlsarenLinearTissuePhysicalCoordinate> AlsarenLinearTissuePhysicalCoordinates { get; set; }
        public Dictionary<WELSAVOAlsarenVisualAreaType, WELSAVOAlsarenConvexTVTissuePhysicalCoordinate> AlsarenConvexTVTissuePhysicalCoordinates { get; set; }
        public Dictionary<WELSAVOAlsarenVisualAreaType, WELSAVOAlsarenLinearTVTissuePhysicalCoordinate> AlsarenLinearTVTissuePhysicalCoordinates { get; set; }
        public Dictionary<WELSAVOAlsarenVisualAreaType, WELSAVOAlsarenDopplerPhysicalCoordinate> AlsarenDopplerPhysicalCoordinates { get; set; }
        /// <summary>
        /// Also accepts MAM and PWV coordinates, which derive from the tissue time-motion class.
        /// </summary>
        public Dictionary<WELSAVOAlsarenVisualAreaType, WELSAVOAlsarenTissueTimeMotionPhysicalCoordinate> AlsarenTissueTimeMotionPhysicalCoordinates { get; set; }
        public Dictionary<WELSAVOAlsarenVisualAreaType, WELSAVOAlsarenMAMPhysicalCoordinate> AlsarenMAMPhysicalCoordinates { get; set; }
        public Dictionary<WELSAVOAlsarenVisualAreaType, WELSAVOAlsarenPWVPhysicalCoordinate> AlsarenPWVPhysicalCoordinates { get; set; }

        public TransAlsaren2DVisual() : base() {
            // Assigned after base() has set the shared defaults, because base leaves VisualType at
            // the enum's zero value.
            VisualType = WELSAVOAlsarenVisualType.V2D;
            // The setters are public, so callers may swap in their own dictionaries or null; only
            // this constructor guarantees non-null empty ones.
            LogicalCoordinates = new Dictionary<WELSAVOAlsarenVisualAreaType, WELSAVOAlsarenLogicalCoordinate>();
            ConvexTissuePhysicalCoordinates = new Dictionary<WELSAVOAlsarenVisualAreaType, WELSAVOAlsarenConvexTissuePhysicalCoordinate>();
            AlsarenLinearTissuePhysicalCoordinates = new Dictionary<WELSAVOAlsarenVisualAreaType, WELSAVOAlsarenLinearTissuePhysicalCoordinate>();
            AlsarenConvexTVTissuePhysicalCoordinates = new Dictionary<WELSAVOAlsarenVisualAreaType, WELSAVOAlsarenConvexTVTissuePhysicalCoordinate>();
            AlsarenLinearTVTissuePhysicalCoordinates = new Dictionary<WELSAVOAlsarenVisualAreaType, WELSAVOAlsarenLinearTVTissuePhysicalCoordinate>();
            AlsarenDopplerPhysicalCoordinates = new Dictionary<WELSAVOAlsarenVisualAreaType, WELSAVOAlsarenDopplerPhysicalCoordinate>();
            AlsarenTissueTimeMotionPhysicalCoordinates = new Dictionary<WELSAVOAlsarenVisualAreaType, WELSAVOAlsarenTissueTimeMotionPhysicalCoordinate>();
            AlsarenMAMPhysicalCoordinates = new Dictionary<WELSAVOAlsarenVisualAreaType, WELSAVOAlsarenMAMPhysicalCoordinate>();
            AlsarenPWVPhysicalCoordinates = new Dictionary<WELSAVOAlsarenVisualAreaType, WELSAVOAlsarenPWVPhysicalCoordinate>();
        }
    }
}
