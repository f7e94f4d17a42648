/*
 * Supported platforms, implicitly numbered with Windows as zero.
 */
namespace MelmeNix
{
    public enum WELSAVOPlatform
    {
        Windows, Android, Ios
    }
}
