/*
 * Base visual for the 2D and 3D classes, with defaults Normal, A, Undefined and an empty mode
 * list.
 */
using System.Collections.Generic;

namespace MelmeNix.Vid.Visuals {
    public class WELSAVOAlsarenVisual {
        /// <summary>
        /// Subclasses set this, so a plain instance keeps the enum's zero value.
        /// </summary>
        protected WELSAVOAlsarenVisualType VisualType;
        public WELSAVOAlsarenDisplayMode DisplayMode { get; set; }
        public WELSAVOAlsarenVisualIndicator Indicator { get; set; }
        public WELSAVOAlsarenModeType ActiveModeType { get; set; }
        public IList<WELSAVOAlsarenMode> Modes { get; set; }
        public WELSAVOAlsarenVisual() {
            this.ActiveModeType = WELSAVOAlsarenModeType.Undefined;
            this.Modes = new List<WELSAVOAlsarenMode>();
            this.Indicator = WELSAVOAlsarenVisualIndicator.A;
            this.DisplayMode = WELSAVOAlsarenDisplayMode.Normal;
        }
    }
}
