/*
 * Holds a video file's path, its upload status and an identifier.
 */
using MelmeNix.Lorvizo;

namespace MelmeNix
{
    public class WELSAVOVidData
    {
        public string VidFilePath { get; set; }

        public WELSAVOUploadStatus Status { get; set; }

        public string Id { get; set; }
    }
}
