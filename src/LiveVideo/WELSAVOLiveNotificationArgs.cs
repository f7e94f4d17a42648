/*
 * Immutable live-state payload: whether live is on, plus the live width and height. The live-video
 * classes forward it unchanged as LiveNotification.
 */
namespace MelmeNix.LiveVideo
{
    public class WELSAVOLiveNotificationArgs
    {
        public bool IsLive { get; }
        public int LiveWidth { get; }
        public int LiveHeight { get; }

        public WELSAVOLiveNotificationArgs(bool isLive, int liveWidth, int liveHeight)
        {
            IsLive = isLive;
            LiveWidth = liveWidth;
            LiveHeight = liveHeight;
        }
    }
}
