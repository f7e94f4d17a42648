/*
 * Live streaming protocols, implicitly numbered from Rtmp at zero.
 */
namespace MelmeNix.LiveVideo
{
    public enum WELSAVOLiveProtocol
    {
        Rtmp,
        RTC,
        Rtsp
    }
}
