/*
 * Connects a consultation service reached through a JSON-RPC client, and a shared notification
 * pool, to a set of UI-facing events, and turns raw frame payloads read from transfer folders into
 * video-frame events. The public calls forward to the IConsultationService obtained in the
 * constructor, log any exception through WELSAVO.WELSAVOLogInfoNotificated and return a fallback
 * value. OnNotificationReceived routes pool notifications by type: size notifications set the
 * expected width and height of each stream, member notifications maintain _consultationMemberList,
 * and add-pipe notifications start one FileTransferReader per remote user. Every reader feeds
 * OnDataReceived, which accepts a payload only when its length equals width × height × 4 for that
 * stream and then raises the matching frame event. The member list, the remote readers and the
 * remote images are shared by pool threads, Task.Run workers and reader callbacks; hangup,
 * disconnect and Dispose tear them down under _lock.
 */
using MelmeNix.Hardware;
using MelmeNix.LiveVideo;
using MelmeNix.Lorvizo;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;

namespace MelmeNix.Consultation
{
    /// <summary>
    /// Implements IFISConsultation. The instance stays attached to the notification pool and keeps
    /// three readers running from construction onward, so Dispose must be called to detach it and
    /// stop them.
    /// </summary>
    internal class WELSAVOConsultationForAndroid:IFISConsultation, IDisposable
    {
        #region variables

        /// <summary>
        /// Events are raised on whichever thread triggered them: the pool's delivery thread, a
        /// Task.Run worker started by OnNotificationReceived, or the thread on which a
        /// FileTransferReader raises DataReceived. Subscribers that touch UI state must marshal on
        /// their own.
        /// </summary>
        public event EventHandler<WELSAVOUserLoginStatusArgs> UserStatusChanged;
        public event EventHandler<WELSAVOVideoFrameData> ConsultationCameraPreviewImageReceived;
        public event EventHandler<WELSAVOConsultationVideoFrameData> ConsultationLocalVideoFrameArrived;
        public event EventHandler<WELSAVOConsultationVideoFrameData> ConsultationRemoteVideoFrameArrived;
        public event EventHandler<WELSAVOVideoFrameData> ConsultationUltrasoundImageFrameArrived;
        public event EventHandler<WELSAVOVideoFrameData> ConsultationUltrasoundCameraFrameArrived;
        public event EventHandler<WELSAVOConsultationRecordCollectionChangedArgs> ConsultationRecordsChanged;
        public event EventHandler<WELSAVOConsultationRecord> ConsultationRecordUpdated;
        public event EventHandler<WELSAVOConsultationDisconnectedType> ConsultationDisconnected;
        public event EventHandler<WELSAVOConsultationInfo> ConsultationRequestArrived;
        public event EventHandler<WELSAVOConsultationInfo> JoinConsultationNotifyArrived;
        public event EventHandler<WELSAVOConsultationSubscriberInfo> RejectConsultationNotifyArrived;
        public event EventHandler<WELSAVOConsultationMemberNotification> ConsultationMemberChangedNotificationArrived;
        public event EventHandler<WELSAVOInteractiveBoardInfo> InteractiveBoardInfoArrived;
        public event EventHandler ClearInteractiveBoardArrived;
        public event EventHandler<WELSAVODoctorInfo> EmergencyConsultationRequestArrived;
        public event EventHandler<List<string>> MuteVideoUserListNotifyArrived;
        public event EventHandler<FISvCloudExamInfo> SwitchToLocalPatientEvent;
        public event EventHandler<string> StartWebConsultationEvent;
        public event EventHandler<WELSAVOControlPositionInfo> IsShowSoftKeyBoardEvent;
        public event EventHandler SwitchToFlyinsonoPage;
        public event EventHandler<WELSAVOChangeLiveConsultationResult> ChangeLiveConsultationEvent;

        /// <summary>
        /// Every call through this proxy can throw, which is why each public wrapper below catches,
        /// logs and returns a fallback instead of letting the exception reach the caller.
        /// </summary>
        private readonly IConsultationService _consultationService;

        /// <summary>
        /// Keyed by remote user id. Entries are added only by StartNewRemoteVideoFileReader, and
        /// the whole map is emptied and its readers disposed on hangup, disconnect and Dispose.
        /// </summary>
        private readonly ConcurrentDictionary<string, FileTransferReader> _remoteVideoFileReaderList;
        /// <summary>
        /// Keyed by the same user id as _remoteVideoFileReaderList. Each value is one reusable
        /// holder per remote user: its VideoFrameData.Data is replaced by every accepted frame, and
        /// its ConsultationMemberInfo may be null until the member becomes known.
        /// </summary>
        private readonly ConcurrentDictionary<string, WELSAVOConsultationVideoFrameData> _remoteImageList;
        /// <summary>
        /// A plain List, not a concurrent collection, so every read and write goes through _lock.
        /// It holds clones of the members from notifications, so later changes to the notification
        /// objects do not reach it.
        /// </summary>
        private readonly List<WELSAVOConsultationMemberInfo> _consultationMemberList;
        /// <summary>
        /// Guards _consultationMemberList and keeps the teardown of remote readers and the clearing
        /// of the remote maps in one step relative to the member handlers and
        /// StartNewRemoteVideoFileReader.
        /// </summary>
        private readonly object _lock = new object();

        /// <summary>
        /// The three fixed readers are created once in the constructor and set to null only by
        /// Dispose. OnDataReceived tells them apart by their Name.
        /// </summary>
        private FileTransferReader _consultationUltrasoundImageFileReader;
        private FileTransferReader _consultationUltrasoundCameraFileReader;
        private FileTransferReader _consultationLocalVideoFileReader;

        /// <summary>
        /// These holders are reused for every frame: size notifications change Width and Height,
        /// and OnDataReceived replaces Data. Subscribers receive the same instance each time, so a
        /// handler that keeps the reference will see later frames.
        /// </summary>
        private WELSAVOVideoFrameData _ultrasoundCamera;
        private WELSAVOVideoFrameData _ultrasoundImage;
        private WELSAVOConsultationVideoFrameData _localImage;
        /// <summary>
        /// Written only by HandleWELSAVOConsultationUserLoginStatusChanged. Dispose reads it to
        /// decide whether to raise a final Offline status.
        /// </summary>
        private WELSAVOConsultationUserLoginStatus _currentLoginStatus;

        /// <summary>
        /// Kept so that the Offline status raised by Dispose carries the same scan-login flag as
        /// the last real status.
        /// </summary>
        private bool _isScanLogin;
        /// <summary>
        /// Set by a SetUserId notification or by a Logon status. Compared with member ids to pick
        /// the local member, and used to gate local frames in OnDataReceived.
        /// </summary>
        private string _userId;
        private bool _disposed;
        #endregion

        #region  public functions
        public WELSAVOConsultationForAndroid()
        {
            // The service proxy is fetched once and kept for the lifetime of the instance.
            _consultationService = WELSAVOJsonRpcClient.GetService<IConsultationService>();

            _currentLoginStatus = WELSAVOConsultationUserLoginStatus.Offline;
            _isScanLogin = false;

            // Sizes start at 0×0. Until a size notification arrives, the length check in
            // OnDataReceived rejects every payload except a zero-length one.
            _ultrasoundImage = new WELSAVOVideoFrameData(0, 0, null);
            _ultrasoundCamera = new WELSAVOVideoFrameData(0, 0, null);
            // The local holder starts with a non-null member info, so OnDataReceived can read its
            // Id without a null check. Local frames are published only once that Id equals
            // _userId, which the request and join handlers arrange by copying in the matching
            // member.
            _localImage = new WELSAVOConsultationVideoFrameData
            {
                VideoFrameData = new WELSAVOVideoFrameData(0, 0, null),
                ConsultationMemberInfo = new WELSAVOConsultationMemberInfo()
            };

            _remoteImageList = new ConcurrentDictionary<string, WELSAVOConsultationVideoFrameData>();
            _consultationMemberList = new List<WELSAVOConsultationMemberInfo>();
            _remoteVideoFileReaderList = new ConcurrentDictionary<string, FileTransferReader>();

            // The pool keeps a reference to this instance through this handler until Dispose
            // removes it.
            MelmeNix.Notification.WELSAVONotificationPool.Instance.NotificationReceived +=OnNotificationReceived;

            // The reader names are significant: OnDataReceived switches on fileReader.Name to
            // choose the size check and the event to raise. These three strings must stay
            // identical to its case labels.
            _consultationUltrasoundImageFileReader = new FileTransferReader(name: "UltrasoundImageImageTransferFolderForConsultation", parentFolderName: "ConsultationImageTransferFolder", welsavoFolderPath: WELSAVO.UltrasoundMachineInfo?.WELSAVOFolder);
            _consultationUltrasoundImageFileReader.LogMsgThrow +=OnLogMsgThrow;
            _consultationUltrasoundImageFileReader.DataReceived +=OnDataReceived;
            // Reading starts at once, so DataReceived can fire before any size or user id is
            // known. OnDataReceived handles that by dropping the mismatched frames.
            _consultationUltrasoundImageFileReader.StartContinuousRead();

            _consultationUltrasoundCameraFileReader = new FileTransferReader(name: "UltrasoundCameraImageTransferFolderForConsultation", parentFolderName: "ConsultationImageTransferFolder", welsavoFolderPath: WELSAVO.UltrasoundMachineInfo?.WELSAVOFolder);
            _consultationUltrasoundCameraFileReader.LogMsgThrow +=OnLogMsgThrow;
            _consultationUltrasoundCameraFileReader.DataReceived +=OnDataReceived;
            _consultationUltrasoundCameraFileReader.StartContinuousRead();

            _consultationLocalVideoFileReader = new FileTransferReader(name: "LocalVideoImageTransferFolderForConsultation", parentFolderName: "ConsultationImageTransferFolder", welsavoFolderPath: WELSAVO.UltrasoundMachineInfo?.WELSAVOFolder);
            _consultationLocalVideoFileReader.LogMsgThrow +=OnLogMsgThrow;
            _consultationLocalVideoFileReader.DataReceived +=OnDataReceived;
            _consultationLocalVideoFileReader.StartContinuousRead();
        }

        /// <summary>
        /// Sends reader log messages to the same static log event, with a null sender, that this
        /// class uses for its own errors.
        /// </summary>
        private void OnLogMsgThrow(object sender, WELSAVOLogEventArgs e)
        {

            WELSAVO.WELSAVOLogInfoNotificated?.Invoke(null, e);
        }


        /// <summary>
        /// Called inline on the pool's delivery thread, so SwitchToLocalPatientEvent subscribers
        /// run on that thread.
        /// </summary>
        private void HandleWELSAVOConsultationSwitchToLocalPatient(FISvCloudExamInfo fisvCloudExamInfo)
        {

            SwitchToLocalPatientEvent?.Invoke(this, fisvCloudExamInfo);
        }

        /// <summary>
        /// Called from a Task.Run worker, so ChangeLiveConsultationEvent subscribers run off the
        /// pool's thread.
        /// </summary>
        private void HandleWELSAVOConsultationChangeLiveConsultation(WELSAVOChangeLiveConsultationResult welsavoChangeLiveConsultationResult)
        {

            ChangeLiveConsultationEvent?.Invoke(this, welsavoChangeLiveConsultationResult);
        }


        /// <summary>
        /// Works in two passes over the same reader name. The first switch checks the payload
        /// length against the stream's expected size and, for remote streams, resolves the holder
        /// and its member. The second switch stores the payload and raises the event. Every return
        /// in the first pass drops the frame without any log.
        /// </summary>
        private void OnDataReceived(object sender, byte[] e)
        {
            // A null payload is dropped before the reader's name is even looked at.
            if (e == null)
            {
                return;
            }

            // Routing depends entirely on the sender's Name, so a sender that is not a
            // FileTransferReader cannot be routed and is ignored.
            FileTransferReader fileReader = sender as FileTransferReader;
            if (fileReader == null)
            {
                return;
            }

            try
            {
                // Only the default branch of the first switch sets this variable. The default
                // branch of the second switch relies on it, which works because both switches
                // branch on the same name.
                WELSAVOConsultationVideoFrameData remoteImage = null;

                switch (fileReader.Name)
                {
                    case "LocalVideoImageTransferFolderForConsultation":
                        {
                            // Payloads are 4 bytes per pixel. For a 640×480 local image, only a
                            // payload of exactly 1,228,800 bytes passes this check.
                            if (_localImage.VideoFrameData.Width * _localImage.VideoFrameData.Height * 4 != e.Length)
                            {
                                return;
                            }
                        }
                        break;
                    case "UltrasoundImageImageTransferFolderForConsultation":
                        {
                            if (e.Length != _ultrasoundImage.Width * _ultrasoundImage.Height * 4)
                            {
                                return;
                            }
                        }
                        break;
                    case "UltrasoundCameraImageTransferFolderForConsultation":
                        {
                            if (e.Length != _ultrasoundCamera.Width * _ultrasoundCamera.Height * 4)
                            {
                                return;
                            }
                        }
                        break;
                    default:
                        {
                            // Names that match neither a fixed stream nor the remote prefix are
                            // not frames this class handles.
                            if (!fileReader.Name.StartsWith("RemoteVideoImageTransferFolderForConsultation"))
                            {
                                return;
                            }
                            // The key is the user id whose reader name this is exactly.
                            var remoteImageKey = _remoteImageList.FirstOrDefault(x => fileReader.Name == "RemoteVideoImageTransferFolderForConsultation_" + x.Key).Key;
                            // An empty key means that no holder exists for this reader. This
                            // happens, for example, once hangup or disconnect has cleared
                            // _remoteImageList while the reader was still delivering.
                            if (string.IsNullOrWhiteSpace(remoteImageKey))
                            {
                                return;
                            }
                            //根据名称获取图像信息
                            remoteImage = _remoteImageList[remoteImageKey];

                            // Member info is null when the pipe was added before the member was
                            // known, or after a Delete notification cleared it. The lookup
                            // attaches the member so that later frames skip this step.
                            if (remoteImage.ConsultationMemberInfo == null)
                            {
                                WELSAVOConsultationMemberInfo consultationMemberInfo;
                                // The member list is changed under the lock by the member and join handlers.
                                lock (_lock)
                                {
                                    consultationMemberInfo = _consultationMemberList.FirstOrDefault(x => x.Id == remoteImageKey);
                                }
                                if (consultationMemberInfo == null)
                                {
                                    // If the member is still unknown, the frame is dropped, and
                                    // the lookup is tried again on the next frame.
                                    return;
                                }
                                remoteImage.ConsultationMemberInfo = consultationMemberInfo;
                            }

                            // Frames from a member whose attached info carries the Delete
                            // operation type are not published.
                            if (remoteImage.ConsultationMemberInfo.OperationType == WELSAVOClientMessageOperationType.Delete)
                            {
                                return;
                            }


                            // The expected size comes from the add-pipe notification, or from a
                            // later remote size change for this user.
                            if (remoteImage.VideoFrameData.Width * remoteImage.VideoFrameData.Height * 4 != e.Length)
                            {
                                return;
                            }
                        }
                        break;
                }


                switch (fileReader.Name)
                {
                    case "LocalVideoImageTransferFolderForConsultation":
                        {
                            // Local frames are published only after the local member has been
                            // matched to the current user id.
                            if (_localImage.ConsultationMemberInfo.Id != _userId)
                            {
                                return;
                            }
                            // Data is replaced on the shared holder before the event is raised, so
                            // a slow subscriber can see its Data replaced by the next frame.
                            _localImage.VideoFrameData.Data = e;
                            ConsultationLocalVideoFrameArrived?.Invoke(this, _localImage);
                        }
                        break;
                    case "UltrasoundImageImageTransferFolderForConsultation":
                        {
                            _ultrasoundImage.Data = e;
                            ConsultationUltrasoundImageFrameArrived?.Invoke(this, _ultrasoundImage);
                        }
                        break;
                    case "UltrasoundCameraImageTransferFolderForConsultation":
                        {
                            _ultrasoundCamera.Data = e;
                            ConsultationUltrasoundCameraFrameArrived?.Invoke(this, _ultrasoundCamera);
                        }
                        break;
                    default:
                        {
                            // remoteImage is non-null here: the first switch's default branch
                            // either assigned it or returned.
                            remoteImage.VideoFrameData.Data = e;
                            ConsultationRemoteVideoFrameArrived?.Invoke(this, remoteImage);
                        }
                        break;
                }
            }

            catch (Exception ex)
            {
                // fileReader is non-null here because the null case returned before the try. Its
                // name is logged to identify which stream failed.
                WELSAVO.WELSAVOLogInfoNotificated?.Invoke(null, new WELSAVOLogEventArgs(WELSAVODeviceLogCategory.Error, string.Format("错误方法名：{0}.{1}, 错误信息：{2} OnDataReceived Error:{3}", MethodBase.GetCurrentMethod().DeclaringType.Name, MethodBase.GetCurrentMethod().Name, fileReader.Name, ex)));
            }
        }

        /// <summary>
        /// Returns true only for the RecipientAcceptted and RecipientAcceptting states.
        /// GetCurrentConsultationLiveStates already maps service failures to UnknowException, so a
        /// failed call returns false.
        /// </summary>
        public bool IsConsulting()
        {
            try
            {

                var result = GetCurrentConsultationLiveStates();
                return result == WELSAVOLiveStates.RecipientAcceptted || result == WELSAVOLiveStates.RecipientAcceptting;
            }
            catch (Exception e)
            {
                WELSAVO.WELSAVOLogInfoNotificated?.Invoke(null, new WELSAVOLogEventArgs(WELSAVODeviceLogCategory.Error, string.Format("错误方法名：{0}.{1}, 错误信息：{2}", MethodBase.GetCurrentMethod().DeclaringType.Name, MethodBase.GetCurrentMethod().Name, e)));
            }
            return false;
        }

        /// <summary>
        /// Changes no local state. _currentLoginStatus and _userId change only when a
        /// UserLoginStatusChanged notification arrives.
        /// </summary>
        public void Login(string userName, string password)
        {
            try
            {
                _consultationService.Login(userName, password);
            }
            catch (Exception ex)
            {
                WELSAVO.WELSAVOLogInfoNotificated?.Invoke(null, new WELSAVOLogEventArgs(WELSAVODeviceLogCategory.Error, string.Format("错误方法名：{0}.{1}, 错误信息：{2}", MethodBase.GetCurrentMethod().DeclaringType.Name, MethodBase.GetCurrentMethod().Name, ex)));
            }
        }

        /// <summary>
        /// Like Login, this sets no local state. The status change is expected to come back through
        /// the notification pool.
        /// </summary>
        public void Logoff()
        {
            try
            {
                _consultationService.Logoff();
            }
            catch (Exception ex)
            {
                WELSAVO.WELSAVOLogInfoNotificated?.Invoke(null, new WELSAVOLogEventArgs(WELSAVODeviceLogCategory.Error, string.Format("错误方法名：{0}.{1}, 错误信息：{2}", MethodBase.GetCurrentMethod().DeclaringType.Name, MethodBase.GetCurrentMethod().Name, ex)));
            }
        }

        /// <summary>
        /// Returns the service's live state, or UnknowException if the call throws.
        /// </summary>
        public WELSAVOLiveStates RejectConsultation()
        {
            try
            {
                return _consultationService.RejectConsultation();
            }
            catch (Exception ex)
            {
                WELSAVO.WELSAVOLogInfoNotificated?.Invoke(null, new WELSAVOLogEventArgs(WELSAVODeviceLogCategory.Error, string.Format("错误方法名：{0}.{1}, 错误信息：{2}", MethodBase.GetCurrentMethod().DeclaringType.Name, MethodBase.GetCurrentMethod().Name, ex)));
            }
            return WELSAVOLiveStates.UnknowException;
        }

        /// <summary>
        /// Any device info may be null; the ?. operator then passes a null id to the service
        /// instead of throwing.
        /// </summary>
        public WELSAVOLiveStates AcceptConsultation(WELSAVOCameraInfo cameraInfo, WELSAVOMicInfo micInfo, WELSAVOSpeakerInfo speakerInfo)
        {
            try
            {
                return _consultationService.AcceptConsultation(cameraInfo?.Id, micInfo?.Id, speakerInfo?.Id);
            }
            catch (Exception ex)
            {
                WELSAVO.WELSAVOLogInfoNotificated?.Invoke(null, new WELSAVOLogEventArgs(WELSAVODeviceLogCategory.Error, string.Format("错误方法名：{0}.{1}, 错误信息：{2}", MethodBase.GetCurrentMethod().DeclaringType.Name, MethodBase.GetCurrentMethod().Name, ex)));
            }
            return WELSAVOLiveStates.UnknowException;
        }

        /// <summary>
        /// The finally block runs whether the service returns or throws, so local remote-video
        /// state is always cleared. The final return is reached only after an exception.
        /// </summary>
        public WELSAVOLiveStates HangupConsultation()
        {
            try
            {
                return _consultationService.HangupConsultation();
            }
            catch (Exception ex)
            {
                WELSAVO.WELSAVOLogInfoNotificated?.Invoke(null, new WELSAVOLogEventArgs(WELSAVODeviceLogCategory.Error, string.Format("错误方法名：{0}.{1}, 错误信息：{2}", MethodBase.GetCurrentMethod().DeclaringType.Name, MethodBase.GetCurrentMethod().Name, ex)));
            }
            finally
            {
                #region clear after finish consultation

                // Taken so that member handlers and StartNewRemoteVideoFileReader cannot
                // interleave with the teardown of the reader map and the clearing of the lists.
                lock (_lock)
                {
                    foreach (var key in _remoteVideoFileReaderList.Keys)
                    {
                        // Detaching DataReceived before disposing means that frames the reader
                        // raises after this point no longer reach OnDataReceived through this
                        // subscription.
                        _remoteVideoFileReaderList[key].DataReceived -= OnDataReceived;
                        _remoteVideoFileReaderList[key].Dispose();
                        _remoteVideoFileReaderList[key].LogMsgThrow -=OnLogMsgThrow;
                    }
                    _remoteVideoFileReaderList.Clear();
                    _consultationMemberList.Clear();
                    _remoteImageList.Clear();
                }
                // Unlike the disconnect handler and Dispose, this path also clears the shared
                // stream-reader buffer.
                BufferManagerForWELSAVOStreamReader.Shared.Clear();
                #endregion
            }

            return WELSAVOLiveStates.UnknowException;
        }

        /// <summary>
        /// Recipients are passed unchanged; device infos are reduced to ids, with null for a
        /// missing device.
        /// </summary>
        public WELSAVOLiveStates RequestConsultation(List<WELSAVORecipientInfo> recipients, WELSAVOCameraInfo cameraInfo, WELSAVOMicInfo micInfo, WELSAVOSpeakerInfo speakerInfo)
        {
            try
            {
                return _consultationService.RequestConsultation(recipients, cameraInfo?.Id, micInfo?.Id, speakerInfo?.Id);
            }
            catch (Exception ex)
            {
                WELSAVO.WELSAVOLogInfoNotificated?.Invoke(null, new WELSAVOLogEventArgs(WELSAVODeviceLogCategory.Error, string.Format("错误方法名：{0}.{1}, 错误信息：{2}", MethodBase.GetCurrentMethod().DeclaringType.Name, MethodBase.GetCurrentMethod().Name, ex)));
            }
            return WELSAVOLiveStates.UnknowException;
        }

        public WELSAVOLiveStates CancelConsultationRequest()
        {
            try
            {
                return _consultationService.CancelConsultationRequest(true);
            }
            catch (Exception ex)
            {
                WELSAVO.WELSAVOLogInfoNotificated?.Invoke(null, new WELSAVOLogEventArgs(WELSAVODeviceLogCategory.Error, string.Format("错误方法名：{0}.{1}, 错误信息：{2}", MethodBase.GetCurrentMethod().DeclaringType.Name, MethodBase.GetCurrentMethod().Name, ex)));
            }
            return WELSAVOLiveStates.UnknowException;
        }

        /// <summary>
        /// The record wrappers return the service's bool, and false when the call throws. Callers
        /// cannot tell a refusal from a failure except through the log.
        /// </summary>
        public bool ApplyConsultationRecord(WELSAVOConsultationRecord welsavoConsultationRecord)
        {
            try
            {
                return _consultationService.ApplyConsultationRecord(welsavoConsultationRecord);
            }
            catch (Exception ex)
            {
                WELSAVO.WELSAVOLogInfoNotificated?.Invoke(null, new WELSAVOLogEventArgs(WELSAVODeviceLogCategory.Error, string.Format("错误方法名：{0}.{1}, 错误信息：{2}", MethodBase.GetCurrentMethod().DeclaringType.Name, MethodBase.GetCurrentMethod().Name, ex)));
            }
            return false;
        }

        public bool DeleteConsultationRecord(string consultationId)
        {
            try
            {
                return _consultationService.DeleteConsultationRecord(consultationId);
            }
            catch (Exception ex)
            {
                WELSAVO.WELSAVOLogInfoNotificated?.Invoke(null, new WELSAVOLogEventArgs(WELSAVODeviceLogCategory.Error, string.Format("错误方法名：{0}.{1}, 错误信息：{2}", MethodBase.GetCurrentMethod().DeclaringType.Name, MethodBase.GetCurrentMethod().Name, ex)));
            }
            return false;
        }

        public bool WithDrawConsultationRecord(string consultationId)
        {
            try
            {
                return _consultationService.WithDrawConsultationRecord(consultationId);
            }
            catch (Exception ex)
            {
                WELSAVO.WELSAVOLogInfoNotificated?.Invoke(null, new WELSAVOLogEventArgs(WELSAVODeviceLogCategory.Error, string.Format("错误方法名：{0}.{1}, 错误信息：{2}", MethodBase.GetCurrentMethod().DeclaringType.Name, MethodBase.GetCurrentMethod().Name, ex)));
            }
            return false;

        }

        public bool UpdateConsultationRecord(WELSAVOConsultationRecord welsavoConsultationRecord)
        {
            try
            {
                return _consultationService.UpdateConsultationRecord(welsavoConsultationRecord);
            }
            catch (Exception ex)
            {
                WELSAVO.WELSAVOLogInfoNotificated?.Invoke(null, new WELSAVOLogEventArgs(WELSAVODeviceLogCategory.Error, string.Format("错误方法名：{0}.{1}, 错误信息：{2}", MethodBase.GetCurrentMethod().DeclaringType.Name, MethodBase.GetCurrentMethod().Name, ex)));
            }
            return false;
        }

        public bool ArrangeConsultationRecord(WELSAVOConsultationRecord welsavoConsultationRecord)
        {
            try
            {
                return _consultationService.ArrangeConsultationRecord(welsavoConsultationRecord);
            }
            catch (Exception ex)
            {
                WELSAVO.WELSAVOLogInfoNotificated?.Invoke(null, new WELSAVOLogEventArgs(WELSAVODeviceLogCategory.Error, string.Format("错误方法名：{0}.{1}, 错误信息：{2}", MethodBase.GetCurrentMethod().DeclaringType.Name, MethodBase.GetCurrentMethod().Name, ex)));
            }
            return false;
        }

        /// <summary>
        /// Returns null on failure, so callers must check for null before using the result.
        /// </summary>
        public WELSAVOOrganizationInfo GetHospitalInfo()
        {
            try
            {
                return _consultationService.GetHospitalInfo();
            }
            catch (Exception ex)
            {
                WELSAVO.WELSAVOLogInfoNotificated?.Invoke(null, new WELSAVOLogEventArgs(WELSAVODeviceLogCategory.Error, string.Format("错误方法名：{0}.{1}, 错误信息：{2}", MethodBase.GetCurrentMethod().DeclaringType.Name, MethodBase.GetCurrentMethod().Name, ex)));
            }
            return null;
        }

        /// <summary>
        /// Also returns null on failure rather than an empty sequence.
        /// </summary>
        public IEnumerable<WELSAVODoctorInfo> GetExperts(string hospitalId)
        {
            try
            {
                return _consultationService.GetExperts(hospitalId);
            }
            catch (Exception ex)
            {
                WELSAVO.WELSAVOLogInfoNotificated?.Invoke(null, new WELSAVOLogEventArgs(WELSAVODeviceLogCategory.Error, string.Format("错误方法名：{0}.{1}, 错误信息：{2}", MethodBase.GetCurrentMethod().DeclaringType.Name, MethodBase.GetCurrentMethod().Name, ex)));
            }
            return null;
        }

        /// <summary>
        /// The single source of live state for IsConsulting. It yields UnknowException instead of
        /// throwing.
        /// </summary>
        public WELSAVOLiveStates GetCurrentConsultationLiveStates()
        {
            try
            {
                return _consultationService.GetCurrentConsultationLiveStates();
            }
            catch (Exception ex)
            {
                WELSAVO.WELSAVOLogInfoNotificated?.Invoke(null, new WELSAVOLogEventArgs(WELSAVODeviceLogCategory.Error, string.Format("错误方法名：{0}.{1}, 错误信息：{2}", MethodBase.GetCurrentMethod().DeclaringType.Name, MethodBase.GetCurrentMethod().Name, ex)));
            }
            return WELSAVOLiveStates.UnknowException;
        }

        /// <summary>
        /// Failures are only logged; callers get no result to check.
        /// </summary>
        public void SetCurrentConsultationRecord(string consultationId)
        {
            try
            {
                _consultationService.SetCurrentConsultationRecord(consultationId);
            }
            catch (Exception ex)
            {
                WELSAVO.WELSAVOLogInfoNotificated?.Invoke(null, new WELSAVOLogEventArgs(WELSAVODeviceLogCategory.Error, string.Format("错误方法名：{0}.{1}, 错误信息：{2}", MethodBase.GetCurrentMethod().DeclaringType.Name, MethodBase.GetCurrentMethod().Name, ex)));
            }
        }
        #endregion

        #region private functions

        /// <summary>
        /// Dispatches pool notifications by type. Each cast uses as, so a Params object of the
        /// wrong type is ignored just like a null one.
        /// </summary>
        private void OnNotificationReceived(object sender, MelmeNix.Notification.WELSAVONotificationArgs e)
        {
            try
            {
                

                // Seven notification types are handed to Task.Run: request arrived, disconnected,
                // join, reject, member changed, change live consultation and emergency. The rest
                // run inline on the pool's thread, before the next notification is taken.
                switch (e.NotificationType)
                {
                    case MelmeNix.Notification.WELSAVONotificationType.WELSAVOConsultationRequestArrived:
                        {
                            var welsavoConsultation = e.Params as WELSAVOConsultationInfo;
                            if (welsavoConsultation != null)
                            {
                                // Queued tasks have no ordering guarantee. A join and a member
                                // change that arrive back to back may therefore be handled in
                                // either order.
                                Task.Run(() => {
                              
                                    try
                                    {
                                        HandleWELSAVOConsultationRequestArrived(welsavoConsultation);
                                    }
                                    catch (Exception ex)
                                    {
                                        // The catch sits inside the task because the outer try has
                                        // already returned by the time the task runs. Without it,
                                        // exceptions would not reach the log.
                                        WELSAVO.WELSAVOLogInfoNotificated?.Invoke(null, new WELSAVOLogEventArgs(WELSAVODeviceLogCategory.Error, string.Format("错误方法名：{0}.{1}, 错误信息：{2}", MethodBase.GetCurrentMethod().DeclaringType.Name, MethodBase.GetCurrentMethod().Name, ex)));
                                    }
                                    });
                            }
                        }
                        break;
                    case MelmeNix.Notification.WELSAVONotificationType.WELSAVOConsultationDisconnected:
                        {
                            // A boxed enum value converts to the nullable type; any other Params
                            // type gives null and is skipped.
                            var welsavoConsultationDisconnectedType = e.Params as WELSAVOConsultationDisconnectedType?;
                            if (welsavoConsultationDisconnectedType!=null)
                            {
                                Task.Run(() => {
                 
                                try
                                    {
                                        // The handler runs on a worker, so its teardown can
                                        // overlap OnDataReceived calls that are already under way.
                                        HandleWELSAVOConsultationDisconnected(welsavoConsultationDisconnectedType.Value);
                                    }
                                catch (Exception ex)
                                    {
                                        WELSAVO.WELSAVOLogInfoNotificated?.Invoke(null, new WELSAVOLogEventArgs(WELSAVODeviceLogCategory.Error, string.Format("错误方法名：{0}.{1}, 错误信息：{2}", MethodBase.GetCurrentMethod().DeclaringType.Name, MethodBase.GetCurrentMethod().Name, ex)));
                                    }
                                });
                            }
                        }
                        break;
                    case MelmeNix.Notification.WELSAVONotificationType.WELSAVOConsultationJoinConsultationNotifyArrived:
                        {
                            var consultationInfo = e.Params as WELSAVOConsultationInfo;
                            if (consultationInfo != null)
                            {
                                Task.Run(() => {

                                    try
                                    {
                                        // Rebuilds the member list just as a request does, but
                                        // raises JoinConsultationNotifyArrived instead.
                                        HandleWELSAVOConsultationJoinConsultationNotifyArrived(consultationInfo);
                                    }
                                    catch (Exception ex)
                                    {
                                        WELSAVO.WELSAVOLogInfoNotificated?.Invoke(null, new WELSAVOLogEventArgs(WELSAVODeviceLogCategory.Error, string.Format("错误方法名：{0}.{1}, 错误信息：{2}", MethodBase.GetCurrentMethod().DeclaringType.Name, MethodBase.GetCurrentMethod().Name, ex)));
                                    }
                                });
                            }
                        }
                        break;
                    case MelmeNix.Notification.WELSAVONotificationType.WELSAVOConsultationRejectConsultationNotifyArrived:
                        {
                            var welsavoConsultationSubscriberInfo = e.Params as WELSAVOConsultationSubscriberInfo;
                            if (welsavoConsultationSubscriberInfo != null)
                            {
                                Task.Run(() => {

                                    try
                                    {
                                        HandleWELSAVOConsultationRejectConsultationNotifyArrived(welsavoConsultationSubscriberInfo);
                                    }
                                    catch (Exception ex)
                                    {
                                        WELSAVO.WELSAVOLogInfoNotificated?.Invoke(null, new WELSAVOLogEventArgs(WELSAVODeviceLogCategory.Error, string.Format("错误方法名：{0}.{1}, 错误信息：{2}", MethodBase.GetCurrentMethod().DeclaringType.Name, MethodBase.GetCurrentMethod().Name, ex)));
                                    }
                                });
                            }
                        }
                        break;
                    case MelmeNix.Notification.WELSAVONotificationType.WELSAVOConsultationMemberChangedNotificationArrived:
                        {
                            var welsavoConsultationMemberNotification = e.Params as WELSAVOConsultationMemberNotification;
                            if (welsavoConsultationMemberNotification != null)
                            {
                                Task.Run(() => {

                                    try
                                    {
                                        // Member list edits run on a worker thread and rely on
                                        // _lock for exclusion from the request, join and teardown
                                        // paths.
                                        HandleWELSAVOConsultationMemberChangedNotificationArrived(welsavoConsultationMemberNotification);
                                    }
                                    catch (Exception ex)
                                    {
                                        WELSAVO.WELSAVOLogInfoNotificated?.Invoke(null, new WELSAVOLogEventArgs(WELSAVODeviceLogCategory.Error, string.Format("错误方法名：{0}.{1}, 错误信息：{2}", MethodBase.GetCurrentMethod().DeclaringType.Name, MethodBase.GetCurrentMethod().Name, ex)));
                                    }
                                });
                            }
                        }
                        break;
                    case MelmeNix.Notification.WELSAVONotificationType.WELSAVOConsultationChangeLiveConsultationEvent:
                        {

                            var welsavoChangeLiveConsultationResult = e.Params as WELSAVOChangeLiveConsultationResult;
                            if (welsavoChangeLiveConsultationResult != null)
                            {
                                Task.Run(() => {

                                    try
                                    {
                                        HandleWELSAVOConsultationChangeLiveConsultation(welsavoChangeLiveConsultationResult);
                                    }
                                    catch (Exception ex)
                                    {
                                        WELSAVO.WELSAVOLogInfoNotificated?.Invoke(null, new WELSAVOLogEventArgs(WELSAVODeviceLogCategory.Error, string.Format("错误方法名：{0}.{1}, 错误信息：{2}", MethodBase.GetCurrentMethod().DeclaringType.Name, MethodBase.GetCurrentMethod().Name, ex)));
                                    }
                                });
                            }
                        }
                        break;
                    case MelmeNix.Notification.WELSAVONotificationType.WELSAVOConsultationEmergencyConsultationArrived:
                        {
                            var welsavoDoctorInfo = e.Params as WELSAVODoctorInfo;
                            if (welsavoDoctorInfo != null)
                            {
                                Task.Run(() => {

                                    try
                                    {
                                        HandleWELSAVOConsultationEmergencyConsultationArrived(welsavoDoctorInfo);
                                    }
                                    catch (Exception ex)
                                    {
                                        WELSAVO.WELSAVOLogInfoNotificated?.Invoke(null, new WELSAVOLogEventArgs(WELSAVODeviceLogCategory.Error, string.Format("错误方法名：{0}.{1}, 错误信息：{2}", MethodBase.GetCurrentMethod().DeclaringType.Name, MethodBase.GetCurrentMethod().Name, ex)));
                                    }
                                });
                            }
                        }
                        break;
                    case MelmeNix.Notification.WELSAVONotificationType.WELSAVOConsultationUserLoginStatusChanged:
                        {
                            var args = e.Params as WELSAVOUserLoginStatusArgs;
                            if (args != null)
                            {
                                // Runs inline, so _currentLoginStatus and _userId are updated
                                // before the pool delivers its next notification on this thread.
                                HandleWELSAVOConsultationUserLoginStatusChanged(args);
                            }
                        }
                        break;
                    case MelmeNix.Notification.WELSAVONotificationType.WELSAVOConsultationRecordsChanged:
                        {
                            var changedArgs = e.Params as WELSAVOConsultationRecordCollectionChangedArgs;
                            if (changedArgs != null)
                            {
                                HandleWELSAVOConsultationRecordsChanged(changedArgs);
                            }
                        }
                        break;
                    case MelmeNix.Notification.WELSAVONotificationType.WELSAVOConsultationRecordUpdated:
                        {
                            var welsavoConsultationRecord = e.Params as WELSAVOConsultationRecord;
                            if (welsavoConsultationRecord != null)
                            {
                                HandleWELSAVOConsultationRecordUpdated(welsavoConsultationRecord);
                            }
                        }
                        break;
                    case MelmeNix.Notification.WELSAVONotificationType.WELSAVOConsultationAddRemoteVideoPipe:
                        {
                            var remoteImageSize = e.Params as WELSAVORemoteImageSize;
                            if (remoteImageSize != null)
                            {
                                // Runs inline, so a remote size change delivered afterwards on the
                                // same thread finds the holder created here.
                                HandleWELSAVOConsultationAddRemoteVideoPipe(remoteImageSize);
                            }
                        }
                        break;
                    case MelmeNix.Notification.WELSAVONotificationType.WELSAVOConsultationUltrasoundImageSizeChanged:
                        {
                            var imageSize = e.Params as WELSAVOImageSize;
                            if (imageSize != null)
                            {
                                // The size handlers only change the expected dimensions; no frame
                                // is raised until a payload of the new size arrives.
                                HandleWELSAVOConsultationUltrasoundImageSizeChanged(imageSize);
                            }
                        }
                        break;
                    case MelmeNix.Notification.WELSAVONotificationType.WELSAVOConsultationUltrasoundCameraImageSizeChanged:
                        {
                            var ultrasoundCameraImageSize = e.Params as WELSAVOImageSize;
                            if (ultrasoundCameraImageSize != null)
                            {
                                HandleWELSAVOConsultationUltrasoundCameraImageSizeChanged(ultrasoundCameraImageSize);
                            }
                        }
                        break;
                    case MelmeNix.Notification.WELSAVONotificationType.WELSAVOConsultationLocalImageSizeChanged:
                        {
                            var localImageSize = e.Params as WELSAVOImageSize;
                            if (localImageSize != null)
                            {
                                HandleWELSAVOConsultationLocalImageSizeChanged(localImageSize);
                            }
                        }
                        break;
                    case MelmeNix.Notification.WELSAVONotificationType.WELSAVOConsultationRemoteImageSizeChanged:
                        {
                            var remoteImageSize = e.Params as WELSAVORemoteImageSize;
                            if (remoteImageSize != null)
                            {
                                // A size change for a user that has no holder yet is ignored. The
                                // add-pipe notification supplies the initial size.
                                HandleWELSAVOConsultationRemoteImageSizeChanged(remoteImageSize);
                            }
                        }
                        break;
                    case MelmeNix.Notification.WELSAVONotificationType.WELSAVOConsultationInteractiveBoardInfoArrived:
                        {

                            var welsavoInteractiveBoardInfo = e.Params as WELSAVOInteractiveBoardInfo;
                            if (welsavoInteractiveBoardInfo != null)
                            {
                                HandleWELSAVOConsultationInteractiveBoardInfoArrived(welsavoInteractiveBoardInfo);
                            }
                        }
                        break;
                    case MelmeNix.Notification.WELSAVONotificationType.WELSAVOConsultationClearInteractiveBoardArrived:
                        {
                            // This notification carries no parameters; only the event is raised.
                            HandleWELSAVOConsultationClearInteractiveBoardArrived();
                        }
                        break;
                    case MelmeNix.Notification.WELSAVONotificationType.WELSAVOConsultationMuteVideoUserListNotifyArrived:
                        {
                            var muteVideoList = e.Params as List<string>;
                            if (muteVideoList != null)
                            {
                                HandleWELSAVOConsultationMuteVideoUserListNotifyArrived(muteVideoList);
                            }
                        }
                        break;

                    case MelmeNix.Notification.WELSAVONotificationType.WELSAVOConsultationSetUserId:
                        {
                            // Params is turned into text. A null Params throws here, which the
                            // outer catch logs, and _userId keeps its previous value.
                            _userId = e.Params.ToString();
                        }
                        break;

                        case MelmeNix.Notification.WELSAVONotificationType.WELSAVOConsultationSwitchToLocalPatient:
                        {
                                var fisvCloudExamInfo = e.Params as FISvCloudExamInfo;
                                if (fisvCloudExamInfo != null)
                                {
                                    HandleWELSAVOConsultationSwitchToLocalPatient(fisvCloudExamInfo);
                                }
                            }
                            break;

                    case MelmeNix.Notification.WELSAVONotificationType.WELSAVOConsultationStartWebConsultation:
                        {
                            // Same null behaviour as above. An empty string does not raise
                            // StartWebConsultationEvent.
                            if (!string.IsNullOrEmpty(e.Params.ToString()))
                            {
                                StartWebConsultationEvent?.Invoke(this, e.Params.ToString());
                            }
                        }
                        break;
                    case MelmeNix.Notification.WELSAVONotificationType.WELSAVOConsultationSoftKeyBoardEvent:
                        {
                            var positionInfo = e.Params as WELSAVOControlPositionInfo;
                            if (positionInfo != null)
                            {
                                IsShowSoftKeyBoardEvent?.Invoke(this, positionInfo);
                            }
                        }
                        break;
                    case MelmeNix.Notification.WELSAVONotificationType.WELSAVOConsultationSwitchToFlyinsonoPageEvent:
                        {
                            // No payload is passed; subscribers receive EventArgs.Empty.
                            SwitchToFlyinsonoPage?.Invoke(this,EventArgs.Empty);
                        }
                        break;
                }
            }
            catch (Exception ex)
            {
                // Covers only the inline handlers and the dispatch itself. Task.Run handlers log
                // through their own catch blocks.
                WELSAVO.WELSAVOLogInfoNotificated?.Invoke(null, new WELSAVOLogEventArgs(WELSAVODeviceLogCategory.Error, string.Format("错误方法名：{0}.{1}, 错误信息：{2}", MethodBase.GetCurrentMethod().DeclaringType.Name, MethodBase.GetCurrentMethod().Name, ex)));
            }

        }

        /// <summary>
        /// Replaces the whole member list with clones from the request, then copies the member
        /// matching _userId into the local holder, which opens the local-frame gate in
        /// OnDataReceived. If no member matches, the local holder keeps its previous member info.
        /// </summary>
        private void HandleWELSAVOConsultationRequestArrived(WELSAVOConsultationInfo welsavoConsultation)
        {
            lock (_lock)
            {
                _consultationMemberList.Clear();
                if (welsavoConsultation?.ConsultationMemberInfos != null)
                {
                    foreach (var memberInfo in welsavoConsultation.ConsultationMemberInfos)
                    {
                        _consultationMemberList.Add((WELSAVOConsultationMemberInfo)memberInfo.Clone());
                    }

                }

                // If several members share the user's id, the last one in list order is the one
                // copied in.
                foreach (var member in _consultationMemberList)
                {
                    if (member.Id == _userId)
                    {
                        _localImage.ConsultationMemberInfo = (WELSAVOConsultationMemberInfo)member.Clone();
                    }
                }
            }

            // Raised after the lock is released, so subscribers that call back into this instance
            // do not run while holding _lock.
            ConsultationRequestArrived?.Invoke(this, welsavoConsultation);
        }

        /// <summary>
        /// Performs the same remote teardown as HangupConsultation, then raises
        /// ConsultationDisconnected once the state is cleared.
        /// </summary>
        private void HandleWELSAVOConsultationDisconnected(WELSAVOConsultationDisconnectedType welsavoConsultationDisconnectedType)
        {
            lock (_lock)
            {
                foreach (var key in _remoteVideoFileReaderList.Keys)
                {
                    _remoteVideoFileReaderList[key].DataReceived -= OnDataReceived;
                    _remoteVideoFileReaderList[key].Dispose();
                    _remoteVideoFileReaderList[key].LogMsgThrow -=OnLogMsgThrow;
                }
                _remoteVideoFileReaderList.Clear();
                _consultationMemberList.Clear();
                _remoteImageList.Clear();
            }

            ConsultationDisconnected?.Invoke(this, welsavoConsultationDisconnectedType);
        }

        /// <summary>
        /// Mirrors the request handler: the member list is rebuilt from scratch, so members added
        /// earlier by change notifications are lost unless the join info includes them.
        /// </summary>
        private void HandleWELSAVOConsultationJoinConsultationNotifyArrived(WELSAVOConsultationInfo consultationInfo)
        {
            lock (_lock)
            {
                _consultationMemberList.Clear();
                if (consultationInfo?.ConsultationMemberInfos != null)
                {
                    foreach (var memberInfo in consultationInfo.ConsultationMemberInfos)
                    {
                        _consultationMemberList.Add((WELSAVOConsultationMemberInfo)memberInfo.Clone());
                    }

                }

                foreach (var member in _consultationMemberList)
                {
                    if (member.Id == _userId)
                    {
                        _localImage.ConsultationMemberInfo = (WELSAVOConsultationMemberInfo)member.Clone();
                    }
                }
            }

            JoinConsultationNotifyArrived?.Invoke(this, consultationInfo);
        }

        /// <summary>
        /// Only forwards the notification; no member or video state changes on rejection.
        /// </summary>
        private void HandleWELSAVOConsultationRejectConsultationNotifyArrived(WELSAVOConsultationSubscriberInfo welsavoConsultationSubscriberInfo)
        {
            RejectConsultationNotifyArrived?.Invoke(this, welsavoConsultationSubscriberInfo);
        }

        /// <summary>
        /// Applies Add, Update and Delete entries in order under one lock. Entries with any other
        /// operation type are skipped, but the event below is still raised.
        /// </summary>
        private void HandleWELSAVOConsultationMemberChangedNotificationArrived(WELSAVOConsultationMemberNotification welsavoConsultationMemberNotification)
        {
            lock (_lock)
            {
                if (welsavoConsultationMemberNotification?.Members != null)
                {

                    foreach (var member in welsavoConsultationMemberNotification.Members)
                    {
                        // Add appends without checking for an existing entry with the same Id.
                        // Lookups by Id use FirstOrDefault, so they return the earliest such
                        // entry.
                        if (member.OperationType == WELSAVOClientMessageOperationType.Add)
                        {
                            //新增联合会诊成员
                            var newMember = (WELSAVOConsultationMemberInfo)member.Clone();

                            _consultationMemberList.Add(newMember);

                            //判断 远程视频鸟是否接收到，如果接收到了，需要更新远程图像的对应会诊成员的信息，如果没接收到远程视频鸟 等到了远程视频鸟 会自动匹配
                            //这是一个强连接，是连接加入会诊后才可以手动更新的信息，随着远程视频到来而连接
                            var key = _remoteImageList.FirstOrDefault(x => x.Key == member.Id).Key;
                            // For a missing user, FirstOrDefault yields a default pair whose Key
                            // is null, which this check treats as absent.
                            if (!string.IsNullOrEmpty(key))
                            {
                                _remoteImageList[key].ConsultationMemberInfo = newMember;
                            }
                        }
                        else if (member.OperationType == WELSAVOClientMessageOperationType.Update)
                        {
                            // Update removes the first entry with the same Id and appends a fresh
                            // clone. An Update for an unknown member therefore simply adds it.
                            var oldMember = _consultationMemberList.FirstOrDefault(x => x.Id == member.Id);
                            if (oldMember != null)
                            {
                                _consultationMemberList.Remove(oldMember);
                            }
                            var newMember = (WELSAVOConsultationMemberInfo)member.Clone();
                            _consultationMemberList.Add(newMember);

                            //判断 远程视频鸟是否接收到，如果接收到了，需要更新远程图像的对应会诊成员的信息，如果没接收到远程视频鸟 等到了远程视频鸟 会自动匹配
                            //这是一个强连接，是连接加入会诊后才可以手动更新的信息，随着远程视频到来而连接
                            var key = _remoteImageList.FirstOrDefault(x => x.Key == member.Id).Key;
                            if (!string.IsNullOrEmpty(key))
                            {
                                _remoteImageList[key].ConsultationMemberInfo = newMember;
                            }
                        }
                        else if (member.OperationType == WELSAVOClientMessageOperationType.Delete)
                        {
                            // After Delete, the holder's member is null and the lookup in
                            // OnDataReceived finds no entry, so this user's frames are dropped
                            // until the member is added again.
                            var deleteMember = _consultationMemberList.FirstOrDefault(x => x.Id == member.Id);
                            if (deleteMember != null)
                            {
                                _consultationMemberList.Remove(deleteMember);
                            }
                            var key = _remoteImageList.FirstOrDefault(x => x.Key == member.Id).Key;
                            if (!string.IsNullOrEmpty(key))
                            {
                                _remoteImageList[key].ConsultationMemberInfo = null;
                            }
                        }
                    }
                }
            }

            // Subscribers receive the original notification object, not the clones stored in the
            // list.
            ConsultationMemberChangedNotificationArrived?.Invoke(this, welsavoConsultationMemberNotification);
        }

        private void HandleWELSAVOConsultationEmergencyConsultationArrived(WELSAVODoctorInfo welsavoDoctorInfo)
        {
            EmergencyConsultationRequestArrived?.Invoke(this, welsavoDoctorInfo);
        }

        /// <summary>
        /// Status and scan flag are always overwritten, but _userId changes only on Logon. After
        /// Offline, the last id is kept.
        /// </summary>
        private void HandleWELSAVOConsultationUserLoginStatusChanged(WELSAVOUserLoginStatusArgs welsavoUserLoginStatusArgs)
        {
            _currentLoginStatus = welsavoUserLoginStatusArgs.Status;
            _isScanLogin = welsavoUserLoginStatusArgs.IsScanLogin;
            if (welsavoUserLoginStatusArgs.Status == WELSAVOConsultationUserLoginStatus.Logon)
            {
                _userId = welsavoUserLoginStatusArgs.UserId;
            }

            UserStatusChanged?.Invoke(this, welsavoUserLoginStatusArgs);
        }

        private void HandleWELSAVOConsultationRecordsChanged(WELSAVOConsultationRecordCollectionChangedArgs changedArgs)
        {
            ConsultationRecordsChanged?.Invoke(this, changedArgs);
        }

        private void HandleWELSAVOConsultationRecordUpdated(WELSAVOConsultationRecord welsavoConsultationRecord)
        {
            ConsultationRecordUpdated?.Invoke(this, welsavoConsultationRecord);
        }

        /// <summary>
        /// A second add-pipe for the same user is ignored. The check runs outside the lock; if two
        /// adds race, TryAdd in StartNewRemoteVideoFileReader rejects the loser by throwing, and
        /// that exception is logged.
        /// </summary>
        private void HandleWELSAVOConsultationAddRemoteVideoPipe(WELSAVORemoteImageSize remoteImageSize)
        {
            if (!_remoteVideoFileReaderList.ContainsKey(remoteImageSize.UserId) && !_remoteImageList.ContainsKey(remoteImageSize.UserId))
            {
                lock (_lock)
                {
                    StartNewRemoteVideoFileReader(remoteImageSize);
                }
            }
        }

        /// <summary>
        /// Only the dimensions change. When a stream moves from 640×480 to 1280×720, a pending
        /// 1,228,800-byte frame no longer matches the new 3,686,400 bytes and is dropped.
        /// </summary>
        private void HandleWELSAVOConsultationUltrasoundImageSizeChanged(WELSAVOImageSize imageSize)
        {
            if (_ultrasoundImage.Width != imageSize.Width || _ultrasoundImage.Height != imageSize.Height)
            {
                _ultrasoundImage.Width = imageSize.Width;
                _ultrasoundImage.Height = imageSize.Height;
            }
        }

        private void HandleWELSAVOConsultationUltrasoundCameraImageSizeChanged(WELSAVOImageSize ultrasoundCameraImageSize)
        {
            if (_ultrasoundCamera.Width != ultrasoundCameraImageSize.Width || _ultrasoundCamera.Height != ultrasoundCameraImageSize.Height)
            {
                _ultrasoundCamera.Width = ultrasoundCameraImageSize.Width;
                _ultrasoundCamera.Height = ultrasoundCameraImageSize.Height;
            }
        }

        private void HandleWELSAVOConsultationLocalImageSizeChanged(WELSAVOImageSize localImageSize)
        {
            if (_localImage.VideoFrameData.Width != localImageSize.Width || _localImage.VideoFrameData.Height != localImageSize.Height)
            {
                _localImage.VideoFrameData.Width = localImageSize.Width;
                _localImage.VideoFrameData.Height = localImageSize.Height;
            }
        }

        /// <summary>
        /// Resizes only an existing holder. The reader for that user keeps running unchanged.
        /// </summary>
        private void HandleWELSAVOConsultationRemoteImageSizeChanged(WELSAVORemoteImageSize remoteImageSize)
        {
            if (_remoteImageList.TryGetValue(remoteImageSize.UserId, out var remoteImage)
                && (remoteImage.VideoFrameData.Width != remoteImageSize.Width || remoteImage.VideoFrameData.Height != remoteImageSize.Height))
            {
                remoteImage.VideoFrameData.Width = remoteImageSize.Width;
                remoteImage.VideoFrameData.Height = remoteImageSize.Height;
            }
        }

        private void HandleWELSAVOConsultationInteractiveBoardInfoArrived(WELSAVOInteractiveBoardInfo welsavoInteractiveBoardInfo)
        {
            InteractiveBoardInfoArrived?.Invoke(this, welsavoInteractiveBoardInfo);
        }

        private void HandleWELSAVOConsultationClearInteractiveBoardArrived()
        {
            ClearInteractiveBoardArrived?.Invoke(this, EventArgs.Empty);
        }

        private void HandleWELSAVOConsultationMuteVideoUserListNotifyArrived(List<string> muteVideoList)
        {
            MuteVideoUserListNotifyArrived?.Invoke(this, muteVideoList);
        }

        /// <summary>
        /// Called under _lock, so the member lookup below sees a consistent list. A failure at any
        /// step is logged, not thrown.
        /// </summary>
        private void StartNewRemoteVideoFileReader(WELSAVORemoteImageSize imageSize)
        {
            try
            {
                // The name has the form prefix + "_" + user id, which OnDataReceived splits back
                // into the key. For user "u1", the reader name ends in "_u1".
                var fileReader = new FileTransferReader(name: "RemoteVideoImageTransferFolderForConsultation_" + imageSize.UserId, parentFolderName: "ConsultationImageTransferFolder", welsavoFolderPath: WELSAVO.UltrasoundMachineInfo?.WELSAVOFolder);

                //尝试将文件reader添加到列表中 如果列表中已经存在 将抛出异常
                if (!_remoteVideoFileReaderList.TryAdd(imageSize.UserId, fileReader))
                {
                    throw new Exception("Remote Video File Reader List Try Add Failed,Id : " + imageSize.UserId);
                }

                // If another path has already created a holder for this user, that holder and its
                // size are kept.
                if (!_remoteImageList.ContainsKey(imageSize.UserId))
                {
                    _remoteImageList.TryAdd(imageSize.UserId, new WELSAVOConsultationVideoFrameData
                    {
                        ConsultationMemberInfo = _consultationMemberList.FirstOrDefault(x => x.Id == imageSize.UserId),
                        VideoFrameData = new WELSAVOVideoFrameData(imageSize.Width, imageSize.Height, null)
                    });
                }



                // Handlers are attached and reading starts only after both maps contain this user,
                // so the first frame already finds its holder.
                fileReader.LogMsgThrow +=OnLogMsgThrow;
                fileReader.DataReceived +=OnDataReceived;
                fileReader.StartContinuousRead();
            }
            catch (Exception ex)
            {
                WELSAVO.WELSAVOLogInfoNotificated?.Invoke(null, new WELSAVOLogEventArgs(WELSAVODeviceLogCategory.Error, string.Format("错误方法名：{0}.{1}, 错误信息：{2}", MethodBase.GetCurrentMethod().DeclaringType.Name, MethodBase.GetCurrentMethod().Name, ex)));
            }
        }

        #endregion

        #region interactive board

        /// <summary>
        /// The JSON text is passed unchanged to the service. The result is false when the call
        /// throws.
        /// </summary>
        public bool SendInteractiveBoardData(string jsonData)
        {

            try
            {
                return _consultationService.SendInteractiveBoardData(jsonData);
            }
            catch (Exception ex)
            {
                WELSAVO.WELSAVOLogInfoNotificated?.Invoke(null, new WELSAVOLogEventArgs(WELSAVODeviceLogCategory.Error, string.Format("错误方法名：{0}.{1}, 错误信息：{2}", MethodBase.GetCurrentMethod().DeclaringType.Name, MethodBase.GetCurrentMethod().Name, ex)));
                return false;
            }
        }

        public bool ClearInteractiveBoardData()
        {

            try
            {
                return _consultationService.ClearInteractiveBoardData();
            }
            catch (Exception ex)
            {
                WELSAVO.WELSAVOLogInfoNotificated?.Invoke(null, new WELSAVOLogEventArgs(WELSAVODeviceLogCategory.Error, string.Format("错误方法名：{0}.{1}, 错误信息：{2}", MethodBase.GetCurrentMethod().DeclaringType.Name, MethodBase.GetCurrentMethod().Name, ex)));
                return false;
            }
        }

        /// <summary>
        /// Polls the service until it returns a non-empty set of images, blocking the calling
        /// thread between attempts.
        /// </summary>
        public IEnumerable<byte[]> GetCurrentConsultationRecordReportImage()
        {

            try
            {
                // The post-decrement runs the body ten times, for counts 10 down to 1. The sleep
                // also follows the tenth miss before the method gives up.
                var getImageCount = 10;
                while (getImageCount-->0)
                {
                    var data = _consultationService.GetCurrentConsultationRecordReportImage();
                    // A null result makes Any throw. The catch then returns an empty list, the
                    // same as a timeout.
                    if (data.Any())
                    {
                        return data;
                    }
                    //每次等待1.5秒 总共等待15秒
                    Thread.Sleep(1500);
                }
                // The method never returns null: both timeout and failure yield an empty list.
                return new List<byte[]>();

            }
            catch (Exception ex)
            {
                WELSAVO.WELSAVOLogInfoNotificated?.Invoke(null, new WELSAVOLogEventArgs(WELSAVODeviceLogCategory.Error, string.Format("错误方法名：{0}.{1}, 错误信息：{2}", MethodBase.GetCurrentMethod().DeclaringType.Name, MethodBase.GetCurrentMethod().Name, ex)));
                return new List<byte[]>();
            }
        }

        /// <summary>
        /// Out-of-range paging arguments are corrected, not rejected. For example, startIndex −5
        /// and pageSize 0 are sent as 0 and 30.
        /// </summary>
        public bool GetConsultationRecordList(WELSAVOConsultationRecordFilter welsavoConsultationRecordFilter, int startIndex = 0, int pageSize = 30)
        {
            if (startIndex < 0)
            {
                startIndex = 0;
            }
            if (pageSize <= 0)
            {
                pageSize = 30;
            }
            try
            {
                return _consultationService.GetConsultationRecordList(startIndex, pageSize, welsavoConsultationRecordFilter);
            }

            catch (Exception ex)
            {
                WELSAVO.WELSAVOLogInfoNotificated?.Invoke(null, new WELSAVOLogEventArgs(WELSAVODeviceLogCategory.Error, string.Format("错误方法名：{0}.{1}, 错误信息：{2}", MethodBase.GetCurrentMethod().DeclaringType.Name, MethodBase.GetCurrentMethod().Name, ex)));
                return false;
            }
        }

        /// <summary>
        /// Returns an empty string on failure, so callers cannot tell a failure from an empty
        /// answer.
        /// </summary>
        public string GetQRCodeInfoForScanLogin()
        {

            try
            {
                return _consultationService.GetQRCodeInfoForScanLogin();
            }
            catch (Exception ex)
            {
                WELSAVO.WELSAVOLogInfoNotificated?.Invoke(null, new WELSAVOLogEventArgs(WELSAVODeviceLogCategory.Error, string.Format("错误方法名：{0}.{1}, 错误信息：{2}", MethodBase.GetCurrentMethod().DeclaringType.Name, MethodBase.GetCurrentMethod().Name, ex)));
                return "";
            }
        }



        #endregion

        /// <summary>
        /// Tears down in this order: stop taking notifications, release the three fixed readers,
        /// release the remote readers and lists, then report the user offline if needed. Task.Run
        /// handlers that were already queued may still run afterwards.
        /// </summary>
        public void Dispose()
        {
            if (!_disposed)
            {
                // Detached first, so no new notification can recreate remote readers while they
                // are being disposed.
                MelmeNix.Notification.WELSAVONotificationPool.Instance.NotificationReceived -=OnNotificationReceived;

                _consultationLocalVideoFileReader.DataReceived -=OnDataReceived;
                _consultationLocalVideoFileReader.Dispose();
                _consultationLocalVideoFileReader.LogMsgThrow -=OnLogMsgThrow;
                // The field is set to null once its reader is released. The _disposed check keeps
                // a second call from reaching these lines.
                _consultationLocalVideoFileReader = null;

                _consultationUltrasoundCameraFileReader.DataReceived -=OnDataReceived;
                _consultationUltrasoundCameraFileReader.Dispose();
                _consultationUltrasoundCameraFileReader.LogMsgThrow -=OnLogMsgThrow;
                _consultationUltrasoundCameraFileReader = null;

                _consultationUltrasoundImageFileReader.DataReceived -=OnDataReceived;
                _consultationUltrasoundImageFileReader.Dispose();
                _consultationUltrasoundImageFileReader.LogMsgThrow -=OnLogMsgThrow;
                _consultationUltrasoundImageFileReader = null;


                // Taken for the same reason as in HangupConsultation, except that here the shared
                // stream-reader buffer is left as it is.
                lock (_lock)
                {
                    foreach (var key in _remoteVideoFileReaderList.Keys)
                    {
                        _remoteVideoFileReaderList[key].LogMsgThrow -=OnLogMsgThrow;
                        _remoteVideoFileReaderList[key].DataReceived -= OnDataReceived;
                        _remoteVideoFileReaderList[key].Dispose();
                    }
                    _remoteVideoFileReaderList.Clear();
                    _consultationMemberList.Clear();
                    _remoteImageList.Clear();
                }

                // Raises a local Offline status through the normal handler, so UserStatusChanged
                // fires and _currentLoginStatus resets. No service call is made here.
                if (_currentLoginStatus == WELSAVOConsultationUserLoginStatus.Logon)
                {
                    //触发用户注销 改变状态
                    HandleWELSAVOConsultationUserLoginStatusChanged(new WELSAVOUserLoginStatusArgs(WELSAVOConsultationUserLoginStatus.Offline, null, null, _isScanLogin));
                }
            }
            // Set after the teardown, so a repeated call finds it true and does nothing.
            _disposed = true;
        }

        /// <summary>
        /// The emergency calls follow the same pattern as the regular ones: device ids are taken
        /// from possibly-null infos, and UnknowException is returned on exception.
        /// </summary>
        public WELSAVOLiveStates RequestEmergencyConsultation(WELSAVOCameraInfo cameraInfo, WELSAVOMicInfo micInfo, WELSAVOSpeakerInfo speakerInfo)
        {
            try
            {
                return _consultationService.RequestEmergencyConsultation(cameraInfo?.Id, micInfo?.Id, speakerInfo?.Id);
            }
            catch (Exception ex)
            {
                WELSAVO.WELSAVOLogInfoNotificated?.Invoke(null, new WELSAVOLogEventArgs(WELSAVODeviceLogCategory.Error, string.Format("错误方法名：{0}.{1}, 错误信息：{2}", MethodBase.GetCurrentMethod().DeclaringType.Name, MethodBase.GetCurrentMethod().Name, ex)));
            }
            return WELSAVOLiveStates.UnknowException;
        }

        public WELSAVOLiveStates CancelEmergencyConsultation()
        {
            try
            {
                return _consultationService.CancelEmergencyConsultation();
            }
            catch (Exception ex)
            {
                WELSAVO.WELSAVOLogInfoNotificated?.Invoke(null, new WELSAVOLogEventArgs(WELSAVODeviceLogCategory.Error, string.Format("错误方法名：{0}.{1}, 错误信息：{2}", MethodBase.GetCurrentMethod().DeclaringType.Name, MethodBase.GetCurrentMethod().Name, ex)));
            }
            return WELSAVOLiveStates.UnknowException;
        }

        public WELSAVOLiveStates AcceptEmergencyConsultation(WELSAVOCameraInfo cameraInfo, WELSAVOMicInfo micInfo, WELSAVOSpeakerInfo speakerInfo)
        {
            try
            {
                return _consultationService.AcceptEmergencyConsultation(cameraInfo?.Id, micInfo?.Id, speakerInfo?.Id);
            }
            catch (Exception ex)
            {
                WELSAVO.WELSAVOLogInfoNotificated?.Invoke(null, new WELSAVOLogEventArgs(WELSAVODeviceLogCategory.Error, string.Format("错误方法名：{0}.{1}, 错误信息：{2}", MethodBase.GetCurrentMethod().DeclaringType.Name, MethodBase.GetCurrentMethod().Name, ex)));
            }
            return WELSAVOLiveStates.UnknowException;
        }

        public WELSAVOLiveStates RejectEmergencyConsultation()
        {
            try
            {
                return _consultationService.RejectEmergencyConsultation();
            }
            catch (Exception ex)
            {
                WELSAVO.WELSAVOLogInfoNotificated?.Invoke(null, new WELSAVOLogEventArgs(WELSAVODeviceLogCategory.Error, string.Format("错误方法名：{0}.{1}, 错误信息：{2}", MethodBase.GetCurrentMethod().DeclaringType.Name, MethodBase.GetCurrentMethod().Name, ex)));
            }
            return WELSAVOLiveStates.UnknowException;
        }

        /// <summary>
        /// Returns the service's bool, or false when the call throws.
        /// </summary>
        public bool UpdatePatientPairInfo(WELSAVOPatientPairInfo welsavoPatientPairInfo)
        {
            try
            {
                return _consultationService.UpdatePatientPairInfo(welsavoPatientPairInfo);
            }
            catch (Exception ex)
            {
                WELSAVO.WELSAVOLogInfoNotificated?.Invoke(null, new WELSAVOLogEventArgs(WELSAVODeviceLogCategory.Error, string.Format("错误方法名：{0}.{1}, 错误信息：{2}", MethodBase.GetCurrentMethod().DeclaringType.Name, MethodBase.GetCurrentMethod().Name, ex)));
            }
            return false;
        }

        /// <summary>
        /// Returns null on failure, so callers must check the result before using it as a URL.
        /// </summary>
        public string GetConsultationUrl()
        {

            try
            {
                return _consultationService.GetConsultationUrl();
            }
            catch (Exception ex)
            {
                WELSAVO.WELSAVOLogInfoNotificated?.Invoke(null, new WELSAVOLogEventArgs(WELSAVODeviceLogCategory.Error, string.Format("错误方法名：{0}.{1}, 错误信息：{2}", MethodBase.GetCurrentMethod().DeclaringType.Name, MethodBase.GetCurrentMethod().Name, ex)));
                return null;
            }
        }
    }


}
