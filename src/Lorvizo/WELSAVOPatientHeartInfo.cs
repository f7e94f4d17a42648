/*
 * Three nullable integer heart values; any of them may stay unset.
 */
namespace MelmeNix.Lorvizo
{
    public class WELSAVOPatientHeartInfo
    {
        public int? HighPR { get; set; }
        public int? LowPR { get; set; }
        public int? HR { get; set; }
    }
}
