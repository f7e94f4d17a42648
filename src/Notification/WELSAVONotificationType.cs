/*
 * Lists the notification kinds, grouped by feature area. After the first group, each group starts
 * at an explicit multiple of 100, and its later members count up by one from there. For example,
 * the Teaching group is 300 and 301, and the LiveVideo group is 500 and 501. The first group has
 * no explicit start, so it begins at 0.
 */
namespace MelmeNix.Notification
{
    /// <summary>
    /// Notification类型
    /// </summary>
    public enum WELSAVONotificationType
    {
        //WELSAVO Connect相关Notification
        WELSAVOConnectIsConnectWithOldServer,
        /// <summary>
        /// The Connect group takes the implicit values 0 to 3, so this member is 1, well below the
        /// Lorvizo value of 100.
        /// </summary>
        WELSAVOConnectDeviceStatusChanged,
        WELSAVOConnectHideFlyinsonoPageEvent,
        WELSAVOConnectCloseFlyinsonoPageEvent,

        WELSAVOLorvizoScanDataChanged = 100,

        FISvStationVidDataChanged = 200,

        WELSAVOTeachingStudentAccountStateChanged = 300,
        WELSAVOTeachingCaptureDataChanged,

        /// <summary>
        /// The Upgrade members take 400, 401 and 402.
        /// </summary>
        WELSAVOUpgradeForceUpgrade = 400,
        WELSAVOUpgradeDownloadProgressChanged,
        WELSAVOUpgradeSDK,
 
        WELSAVOLiveVideoLiveNotification = 500,
        WELSAVOLiveVideoCameraImageSizeChange,

        WELSAVOTestStatusChanged = 600,
        WELSAVOTestFinished,

        WELSAVOAfterSalesMasterChanged = 700,
        WELSAVOAfterSalesProcessChanged,
        WELSAVOAfterSalesDownloadProgressChanged,
        WELSAVOAfterSalesUploadProgressChanged,
        WELSAVOAfterSalesDownloadResultRaised,
        WELSAVOAfterSalesUploadResultRaised,
        WELSAVOAfterSalesRemoteMaintenanceRequestArrived,

        /// <summary>
        /// The consultation block holds 23 members, 800 through 822, which stays below the hardware
        /// block at 900. A block that grew past 100 members would reuse the next block's values.
        /// </summary>
        WELSAVOConsultationUserLoginStatusChanged = 800,
        WELSAVOConsultationRecordUpdated,
        WELSAVOConsultationRecordsChanged,
        WELSAVOConsultationRequestArrived,
        WELSAVOConsultationMemberChangedNotificationArrived,
        WELSAVOConsultationDisconnected,
        WELSAVOConsultationAddRemoteVideoPipe,
        WELSAVOConsultationInteractiveBoardInfoArrived,
        WELSAVOConsultationClearInteractiveBoardArrived,
        WELSAVOConsultationLocalImageSizeChanged,
        WELSAVOConsultationRemoteImageSizeChanged,
        WELSAVOConsultationUltrasoundImageSizeChanged,
        WELSAVOConsultationUltrasoundCameraImageSizeChanged,
        WELSAVOConsultationJoinConsultationNotifyArrived,
        WELSAVOConsultationRejectConsultationNotifyArrived,
        WELSAVOConsultationEmergencyConsultationArrived,
        WELSAVOConsultationMuteVideoUserListNotifyArrived,
        WELSAVOConsultationSetUserId,
        WELSAVOConsultationSwitchToLocalPatient,
        WELSAVOConsultationStartWebConsultation,
        WELSAVOConsultationSoftKeyBoardEvent,
        WELSAVOConsultationSwitchToFlyinsonoPageEvent,
        WELSAVOConsultationChangeLiveConsultationEvent,

        WELSAVOHardwareMicVolumeChanged = 900,
        WELSAVOHardwareSpeakerVolumeChanged,
        WELSAVOHardwareCameraImageSizeChange,

        WELSAVOLogUploadLogRuleChanged = 1000
    }
}
