/*
 * Extends WELSAVOImageSize with a settable UserId, tying a width and height to a user.
 */
namespace MelmeNix.LiveVideo
{

    public class WELSAVORemoteImageSize : WELSAVOImageSize
    {
        public string UserId { get; set; }

        public WELSAVORemoteImageSize(int width, int height, string userId) : base(width, height)
        {
            UserId = userId;
        }
    }
}
