/*
 * Holds the display mode, indicator, active mode type and mode list shared by the transfer-form 2D
 * and 3D visuals.
 */
using System.Collections.Generic;
using MelmeNix.Vid.Visuals;

namespace MelmeNix.Vid.TransVid {
    /// <summary>
    /// Mirrors WELSAVOAlsarenVisual, with the same defaults, for the transfer form.
    /// </summary>
    public class TransAlsarenVisual {
        /// <summary>
        /// Left at the enum's zero value here, because only subclass constructors set it, after
        /// this one runs.
        /// </summary>
        protected WELSAVOAlsarenVisualType VisualType;
        public WELSAVOAlsarenDisplayMode DisplayMode { get; set; }
        public WELSAVOAlsarenVisualIndicator Indicator { get; set; }
        /// <summary>
        /// Starts Undefined and is not checked against the entries in Modes.
        /// </summary>
        public WELSAVOAlsarenModeType ActiveModeType { get; set; }
        public IList<WELSAVOAlsarenMode> Modes { get; set; }

        public TransAlsarenVisual() {
            this.ActiveModeType = WELSAVOAlsarenModeType.Undefined;
            this.Modes = new List<WELSAVOAlsarenMode>();
            this.Indicator = WELSAVOAlsarenVisualIndicator.A;
            this.DisplayMode = WELSAVOAlsarenDisplayMode.Normal;
        }
    }
}
