namespace MelmeNix.Connect
{
    /// <summary>
    /// Which features are switched on, as sent to the helper.
    /// </summary>
    public class WELSAVOFeatureSettings
    {
        public bool AfterSalesEnabled { get; set; }

        public bool ConsultationEnabled { get; set; }

        public bool LiveVideoEnabled { get; set; }

        public bool LorvizoEnabled { get; set; }

        public bool TeachingEnabled { get; set; }
    }
}
