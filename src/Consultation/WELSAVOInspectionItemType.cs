/*
 * Exam items numbered implicitly from Fetu at zero; the grouping across lines does not affect the
 * values.
 */
namespace MelmeNix.Consultation
{
    public enum WELSAVOInspectionItemType
    {
        Fetu, Uterus, Appendages, PelvicCavity,
        Liver, GB, BileDuct, Pancreas, Spleen, DoubleKidney, Ureter, Bladder, Prostate, MesentericLymphNode,
        Breast,
        Thyroid, CervicalVessels, VertebralArtery,
        PeripheralSuperficial, LymphNode,
        Cardiac,
        Testicle, Epididymis, VenaeSpermatica
    }
}
