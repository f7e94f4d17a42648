/*
 * Gender codes with explicit values; Unassigned is zero.
 */
namespace MelmeNix.Consultation
{
    public enum WELSAVOGenderType
    {
        Unassigned = 0,
        Male = 1,
        Female = 2
    }
}
