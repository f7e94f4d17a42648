/*
 * Quality verdicts, implicitly numbered with None as zero.
 */
namespace MelmeNix.Consultation
{
    public enum WELSAVOQualityType
    {
        None,
        Qualified,
        InformationUnCompleted,
        ImageNotClear,
        PositiveSiteNotClear
    }
}
