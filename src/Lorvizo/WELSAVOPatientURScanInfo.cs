namespace MelmeNix.Lorvizo
{
    /// <summary>
    /// 泌尿科
    /// </summary>
    public class WELSAVOPatientURScanInfo
    {
        /// <summary>
        /// PPSA系数
        /// </summary>
        public float? PPSACoefficient { get; set; }

        /// <summary>
        /// PSA
        /// </summary>
        public float? PSA { get; set; }
    }
}
