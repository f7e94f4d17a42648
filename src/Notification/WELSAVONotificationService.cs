/*
 * Implements the RPC notification endpoint. Each incoming WELSAVONotificationArgs has its Params
 * converted in place into the typed object that matches its NotificationType, and is then raised
 * through NotificationReceived. The conversion reads the string form of Params and deserializes it
 * with System.Text.Json, or parses a bare integer for the volume and disconnect-type cases.
 * Unlisted types, null Params and failed conversions leave Params as received, so subscribers must
 * type-check it.
 */
using System.Text.Json;

namespace MelmeNix.Notification
{
    internal class WELSAVONotificationService : IFISNotificationService
    {
        /// <summary>
        /// Raised synchronously inside SendNotification on the thread the RPC call arrives on;
        /// WELSAVONotificationReceiver subscribes here and passes each item to the pool.
        /// </summary>
        public event EventHandler<WELSAVONotificationArgs>? NotificationReceived;

        public void SendNotification(WELSAVONotificationArgs notificationReceivedArgs)
        {
            // The conversion replaces Params inside the same object, so the returned value is not
            // needed; the event is still raised afterwards when conversion failed, with Params in
            // its received form.
            _ = Deserialize(notificationReceivedArgs);

            NotificationReceived?.Invoke(this, notificationReceivedArgs);
        }

        private object? Deserialize(WELSAVONotificationArgs notificationReceivedArgs)
        {
            // Nothing to convert, so the notification is raised with null Params.
            if (notificationReceivedArgs.Params == null)
            {
                return notificationReceivedArgs;
            }

            try
            {
                // Each case parses this text, so it must be the JSON of the parameter, or the bare
                // number for the integer cases. JsonSerializer is called without options, so JSON
                // property names must match the C# names exactly, case included, or those
                // properties keep their defaults.
                var paramsJsonStr = notificationReceivedArgs.Params.ToString();
                // A notification type that is not listed keeps Params unchanged and writes no log
                // entry; several types share one payload type, so subscribers must check
                // NotificationType and not only the payload's type.
                switch (notificationReceivedArgs.NotificationType)
                {
                    case WELSAVONotificationType.WELSAVOConnectDeviceStatusChanged:
                        var welsavoDeviceStatusInfo = JsonSerializer.Deserialize<Connect.WELSAVODeviceStatusInfo>(paramsJsonStr!);
                        notificationReceivedArgs.Params = welsavoDeviceStatusInfo;
                        break;
                    // All three scan-data types produce WELSAVOVidDataChangedEventArgs, but
                    // WELSAVOLorvizo acts only on WELSAVOLorvizoScanDataChanged and ignores the
                    // other two.
                    case WELSAVONotificationType.WELSAVOLorvizoScanDataChanged:
                    case WELSAVONotificationType.FISvStationVidDataChanged:
                    case WELSAVONotificationType.WELSAVOTeachingCaptureDataChanged:
                        // Needs the constructor of WELSAVOVidDataChangedEventArgs to bind by its
                        // parameter names, since its properties have no setters.
                        var welsavoVidDataChangedEventArgs = JsonSerializer.Deserialize<Lorvizo.WELSAVOVidDataChangedEventArgs>(paramsJsonStr!);
                        notificationReceivedArgs.Params = welsavoVidDataChangedEventArgs;
                        break;
                    case WELSAVONotificationType.WELSAVOLiveVideoLiveNotification:
                        var welsavoLiveNotificationArgs = JsonSerializer.Deserialize<LiveVideo.WELSAVOLiveNotificationArgs>(paramsJsonStr!);
                        notificationReceivedArgs.Params = welsavoLiveNotificationArgs;
                        break;
                    // Five size-change notifications share WELSAVOImageSize and differ only in
                    // NotificationType.
                    case WELSAVONotificationType.WELSAVOLiveVideoCameraImageSizeChange:
                    case WELSAVONotificationType.WELSAVOConsultationLocalImageSizeChanged:
                    case WELSAVONotificationType.WELSAVOConsultationUltrasoundImageSizeChanged:
                    case WELSAVONotificationType.WELSAVOConsultationUltrasoundCameraImageSizeChanged:
                    case WELSAVONotificationType.WELSAVOHardwareCameraImageSizeChange:
                        var welsavoImageSize = JsonSerializer.Deserialize<LiveVideo.WELSAVOImageSize>(paramsJsonStr!);
                        notificationReceivedArgs.Params = welsavoImageSize;
                        break;
                    // Adding a remote video pipe and a remote size change both carry
                    // WELSAVORemoteImageSize.
                    case WELSAVONotificationType.WELSAVOConsultationAddRemoteVideoPipe:
                    case WELSAVONotificationType.WELSAVOConsultationRemoteImageSizeChanged:
                        var welsavoRemoteImageSize = JsonSerializer.Deserialize<LiveVideo.WELSAVORemoteImageSize>(paramsJsonStr!);
                        notificationReceivedArgs.Params = welsavoRemoteImageSize;
                        break;
                    case WELSAVONotificationType.WELSAVOTestStatusChanged:
                        var fisvCloudServiceTestResult = JsonSerializer.Deserialize<Test.FISVCloudServiceTestResult>(paramsJsonStr!);
                        notificationReceivedArgs.Params = fisvCloudServiceTestResult;
                        break;
                    case WELSAVONotificationType.WELSAVOConsultationUserLoginStatusChanged:
                        var welsavoUserLoginStatusArgs = JsonSerializer.Deserialize<Consultation.WELSAVOUserLoginStatusArgs>(paramsJsonStr!);
                        notificationReceivedArgs.Params = welsavoUserLoginStatusArgs;
                        break;
                    // A consultation request and a join notification share
                    // WELSAVOConsultationInfo.
                    case WELSAVONotificationType.WELSAVOConsultationRequestArrived:
                    case WELSAVONotificationType.WELSAVOConsultationJoinConsultationNotifyArrived:
                        var welsavoConsultationInfo = JsonSerializer.Deserialize<Consultation.WELSAVOConsultationInfo>(paramsJsonStr!);
                        notificationReceivedArgs.Params = welsavoConsultationInfo;
                        break;
                    case WELSAVONotificationType.WELSAVOUpgradeForceUpgrade:
                        var welsavoUpgradePatchInfo = JsonSerializer.Deserialize<Upgrade.WELSAVOUpgradePatchInfo>(paramsJsonStr!);
                        notificationReceivedArgs.Params = welsavoUpgradePatchInfo;
                        break;
                    case WELSAVONotificationType.WELSAVOConsultationRecordsChanged:
                        var welsavoConsultationRecordCollectionChangedArgs = JsonSerializer.Deserialize<Consultation.WELSAVOConsultationRecordCollectionChangedArgs>(paramsJsonStr!);
                        notificationReceivedArgs.Params = welsavoConsultationRecordCollectionChangedArgs;
                        break;
                    case WELSAVONotificationType.WELSAVOConsultationRecordUpdated:
                        var welsavoConsultationRecord = JsonSerializer.Deserialize<Consultation.WELSAVOConsultationRecord>(paramsJsonStr!);
                        notificationReceivedArgs.Params = welsavoConsultationRecord;
                        break;
                    case WELSAVONotificationType.WELSAVOAfterSalesMasterChanged:
                        var welsavoMasterInfo = JsonSerializer.Deserialize<AfterSales.WELSAVOMasterInfo>(paramsJsonStr!);
                        notificationReceivedArgs.Params = welsavoMasterInfo;
                        break;
                    case WELSAVONotificationType.WELSAVOAfterSalesProcessChanged:
                        var welsavoProcessInfo = JsonSerializer.Deserialize<AfterSales.WELSAVOProcessInfo>(paramsJsonStr!);
                        notificationReceivedArgs.Params = welsavoProcessInfo;
                        break;
                    case WELSAVONotificationType.WELSAVOLogUploadLogRuleChanged:
                        var welsavoUploadLogRule = JsonSerializer.Deserialize<Log.WELSAVOUploadLogRule>(paramsJsonStr!);
                        notificationReceivedArgs.Params = welsavoUploadLogRule;
                        break;
                    case WELSAVONotificationType.WELSAVOConsultationDisconnected:
                        // The payload is a bare integer, not a JSON object. Text "2" becomes the
                        // enum value whose number is 2, and a number with no named member is still
                        // cast. Text that is not an integer, such as a quoted "\"2\"", fails
                        // TryParse and leaves Params unchanged with no log entry.
                        if (int.TryParse(paramsJsonStr, out var consultationDisconnectedType))
                        {
                            notificationReceivedArgs.Params = (Consultation.WELSAVOConsultationDisconnectedType)consultationDisconnectedType;
                        }
                        break;
                    case WELSAVONotificationType.WELSAVOConsultationRejectConsultationNotifyArrived:
                        var welsavoConsultationSubscriberInfo = JsonSerializer.Deserialize<Consultation.WELSAVOConsultationSubscriberInfo>(paramsJsonStr!);
                        notificationReceivedArgs.Params = welsavoConsultationSubscriberInfo;
                        break;
                    case WELSAVONotificationType.WELSAVOAfterSalesRemoteMaintenanceRequestArrived:
                        var welsavoRemoteMaintenanceInfo = JsonSerializer.Deserialize<AfterSales.WELSAVORemoteMaintenanceInfo>(paramsJsonStr!);
                        notificationReceivedArgs.Params = welsavoRemoteMaintenanceInfo;
                        break;
                    case WELSAVONotificationType.WELSAVOHardwareMicVolumeChanged:
                        // Text "75" becomes a boxed uint 75, so subscribers must unbox it as uint,
                        // because unboxing it as int throws. Negative or non-numeric text fails
                        // TryParse and leaves Params as received, without logging.
                        if (uint.TryParse(paramsJsonStr, out var micVolume))
                        {
                            notificationReceivedArgs.Params = micVolume;
                        }
                        break;
                    case WELSAVONotificationType.WELSAVOHardwareSpeakerVolumeChanged:
                        // Same parsing rule as the microphone volume above.
                        if (uint.TryParse(paramsJsonStr, out var speakerVolume))
                        {
                            notificationReceivedArgs.Params = speakerVolume;
                        }
                        break;
                    case WELSAVONotificationType.WELSAVOConsultationMemberChangedNotificationArrived:
                        var welsavoConsultationMemberNotification = JsonSerializer.Deserialize<Consultation.WELSAVOConsultationMemberNotification>(paramsJsonStr!);
                        notificationReceivedArgs.Params = welsavoConsultationMemberNotification;
                        break;
                    case WELSAVONotificationType.WELSAVOConsultationInteractiveBoardInfoArrived:
                        var welsavoInteractiveBoardInfo = JsonSerializer.Deserialize<Consultation.WELSAVOInteractiveBoardInfo>(paramsJsonStr!);
                        notificationReceivedArgs.Params = welsavoInteractiveBoardInfo;
                        break;
                    case WELSAVONotificationType.WELSAVOConsultationEmergencyConsultationArrived:
                        var welsavoDoctorInfo = JsonSerializer.Deserialize<Consultation.WELSAVODoctorInfo>(paramsJsonStr!);
                        notificationReceivedArgs.Params = welsavoDoctorInfo;
                        break;
                    case WELSAVONotificationType.WELSAVOConsultationMuteVideoUserListNotifyArrived:
                        // The payload is a JSON array of user id strings, and a JSON null gives a
                        // null list here.
                        var muteUserIdList = JsonSerializer.Deserialize<List<string>>(paramsJsonStr!);
                        notificationReceivedArgs.Params = muteUserIdList;
                        break;
                    case WELSAVONotificationType.WELSAVOConsultationSwitchToLocalPatient:
                        // FISvCloudExamInfo has only a parameterized constructor, so
                        // System.Text.Json binds the JSON through its patientScanInfo,
                        // examPairInfo and recordStatus parameters.
                        var fisvCloudExamInfo = JsonSerializer.Deserialize<Lorvizo.FISvCloudExamInfo>(paramsJsonStr!);
                        notificationReceivedArgs.Params = fisvCloudExamInfo;
                        break;
                    case WELSAVONotificationType.WELSAVOConsultationChangeLiveConsultationEvent:
                        var welsavoChangeLiveConsultationResult = JsonSerializer.Deserialize<Consultation.WELSAVOChangeLiveConsultationResult>(paramsJsonStr!);
                        notificationReceivedArgs.Params = welsavoChangeLiveConsultationResult;
                        break;
                    case WELSAVONotificationType.WELSAVOConsultationSoftKeyBoardEvent:
                        var welsavoControlPositionInfo = JsonSerializer.Deserialize<Consultation.WELSAVOControlPositionInfo>(paramsJsonStr!);
                        notificationReceivedArgs.Params = welsavoControlPositionInfo;
                        break;
                }

                // Returns the same instance it received, now holding the converted Params.
                return notificationReceivedArgs;
            }
            catch (Exception ex)
            {
                // Malformed JSON or a payload that does not fit the target type ends up here. The
                // assignment for that case never ran, so Params still holds what was received and
                // the event is raised with it.
                WELSAVO.WELSAVOLogInfoNotificated?.Invoke(null, new WELSAVOLogEventArgs(WELSAVODeviceLogCategory.Error, $"WELSAVONotificationService Deserialize Error, 错误信息：{ex}"));
                return notificationReceivedArgs;
            }
        }
    }
}
