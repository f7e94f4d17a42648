/*
 * Talking modes with explicit values: Speech is zero and Video is one.
 */
namespace MelmeNix.Consultation
{
    public enum WELSAVOLiveTalkingMode
    {
        Speech = 0,
        Video = 1
    }
}
