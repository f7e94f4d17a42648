/*
 * Settable options for rainbow image detection: an on flag, four integer interval values and a
 * list of capture card names. The class has no logic of its own.
 */
using System.Collections.Generic;

namespace MelmeNix.LiveVideo
{
    public class WELSAVORainbowImageDetectConfig
    {
        #region Public Properties

        public bool IsDetectRainbowImage { get; set; }
        public int BeforeDisableIntervalTime { get; set; }
        public int BeforeEnableIntervalTime { get; set; }
        public int AfterEnableIntervalTime { get; set; }
        public int ScanIntervalTime { get; set; }
        public List<string> CaptureCardList { get; set; }

        #endregion Public Properties
    }
}
