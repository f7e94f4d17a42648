/*
 * Shared string constants that name the named pipes and image-transfer folders used for each
 * feature: vid, live video, consultation and hardware camera preview.
 */
namespace MelmeNix
{
    /// <summary>
    /// Each value is used verbatim at runtime, so changing a string changes the actual pipe or
    /// folder name, not just a label.
    /// </summary>
    public class WELSAVOConsts
    {
        /// <summary>
        /// Vid uses two pipes, one per direction, and the other features use one pipe per stream.
        /// </summary>
        public const string PipeFromUltraToEXEForVid = "PipeFromUltraToEXEForVid";
        public const string PipeFromEXEToUltraForVid = "PipeFromEXEToUltraForVid";
        public const string PipeForLiveVideoCameraPreviewImage = "PipeForLiveVideoCameraPreviewImage";
        public const string PipeForLiveVideoUltrasoundImage = "PipeForLiveVideoUltrasoundImage";
        public const string PipeForConsultationUltrasoundImageData = "PipeForConsultationUltrasoundImageData";
        public const string PipeForConsultationUltrasoundCameraData = "PipeForConsultationUltrasoundCameraData"; 
        public const string PipeForConsultationLocalVideoFrameData = "PipeForConsultationLocalVideoFrameData";
        public const string PipeForConsultationRemoteVideoFrameData = "PipeForConsultationRemoteVideoFrameData";
        public const string PipeForHardwareCameraPreview = "PipeForHardwareCameraPreview";
        /// <summary>
        /// Used only for the start-up pairing handshake in WELSAVO.Enable.
        /// </summary>
        public const string PipeForWELSAVOExeBootUpCheck = "PipeForWELSAVOExeBootUpCheck";       
        /// <summary>
        /// Base folder name; the grouped names below are per-feature and per-stream subfolders.
        /// </summary>
        public const string ImageTransferFolder = "ImageTransferFolder";

        #region Image share fold name
        /// <summary>
        /// Feature folders such as this one sit beside the per-stream folders for the same feature;
        /// the spelling of every name is kept exactly as used.
        /// </summary>
        public const string ImageTransferFolderForLiveVideo = "LiveVideoImageTransferFolder";
        public const string ImageTransferFolderForLiveVideoUltrasoundImage = "UltrasoundImageImageTransferFolderForLiveVideo";
        public const string ImageTransferFolderForLiveVideoCameraPreviewImage = "CameraPreviewImageImageTransferFolderForLiveVideo";
        public const string ImageTransferFolderForVid = "VidImageTransferFolder";
        public const string ImageTrannsferFolderForVidFromUltraToService = "VidFromUltraToServiceImageTrannsferFolder";
        public const string ImageTrannsferFolderForVidFromServiceToUltra = "VidFromServiceToUltraImageTrannsferFolder";
        public const string ImageTransferFolderForConsultation = "ConsultationImageTransferFolder";
        public const string ImageTransferFolderForConsultationUltrasoundImageData = "UltrasoundImageImageTransferFolderForConsultation";
        public const string ImageTransferFolderForConsultationUltrasoundCameraData = "UltrasoundCameraImageTransferFolderForConsultation";
        public const string ImageTransferFolderForConsultationLocalVideoFrameData = "LocalVideoImageTransferFolderForConsultation";
        public const string ImageTransferFolderForConsultationRemoteVideoFrameData = "RemoteVideoImageTransferFolderForConsultation";
        public const string ImageTransferFolderForHardware = "HardwareImageForTransferFolder";
        public const string ImageTransferFolderForHardwareCameraPreview = "CameraPreviewImageTransferFolderForHardware";
        #endregion

    }
}
