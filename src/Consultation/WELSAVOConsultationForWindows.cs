/*
 * Connects a consultation service, reached through WELSAVOJsonRpcClient, and a set of named pipes
 * to events that the UI can subscribe to. Commands such as login, requesting, accepting or hanging
 * up a consultation, and record management are forwarded to IConsultationService. The service
 * wrappers catch and log exceptions and return a fallback such as false, null, an empty string or
 * UnknowException. News from the service arrives through WELSAVONotificationPool:
 * OnNotificationReceived updates the cached member list, frame sizes and user id, then re-raises
 * each item as an event, some of them on thread-pool tasks. Video frames arrive as byte arrays on
 * three fixed pipes and on one pipe per remote user. A frame is passed on only when its length
 * matches the cached size. The member list and the remote pipe and image dictionaries are reset
 * together under _lock on hangup, on disconnect and in Dispose.
 */
using MelmeNix.Hardware;
using MelmeNix.LiveVideo;
using MelmeNix.Notification;
using MelmeNix.Lorvizo;
using SkiaSharp;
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
    /// From construction onward, the class holds three open pipe servers and a subscription to the
    /// shared notification pool. Dispose must therefore be called to close the pipes and detach
    /// OnNotificationReceived; otherwise notifications keep reaching this instance.
    /// </summary>
    class WELSAVOConsultationForWindows : IFISConsultation, IDisposable
    {
        /// <summary>
        /// Holds clones of the members of the current consultation, so later changes to the
        /// service's objects do not reach it. It is a plain List, so every read and write in this
        /// class takes _lock first. The list is replaced by request and join notifications and
        /// edited by member-changed notifications.
        /// </summary>
        private readonly List<WELSAVOConsultationMemberInfo> _consultationMemberList;

        /// <summary>
        /// Every public command except IsConsulting calls through this proxy. IsConsulting reaches
        /// it indirectly through GetCurrentConsultationLiveStates.
        /// </summary>
        private readonly IConsultationService _consultationService;

        /// <summary>
        /// Guards _consultationMemberList and the joint clearing of both remote dictionaries. The
        /// dictionaries are concurrent on their own, but clearing all three collections under one
        /// lock keeps a reader from seeing a member list that is out of step with them.
        /// </summary>
        private readonly object _lock = new object();

        /// <summary>
        /// Maps a remote user id to the pipe server created for that user by
        /// StartNewRemoteVideoPipeServer. Entries are added only through that method and removed
        /// all at once when a consultation ends or the object is disposed.
        /// </summary>
        private readonly ConcurrentDictionary<string, PipeServer> _remoteVideoPipeServerList;

        /// <summary>
        /// Maps a remote user id to that user's latest frame and member info. An entry is created
        /// by the first remote-size notification for the user. Frames from a user's pipe are
        /// dropped until that entry exists, because OnRemoteVideoDataReceived finds the sender
        /// through this dictionary.
        /// </summary>
        private readonly ConcurrentDictionary<string, WELSAVOConsultationVideoFrameData> _remoteImageList;

        /// <summary>
        /// Reused for every ultrasound frame. The size handlers set Width and Height, and the pipe
        /// handler replaces Data. Subscribers therefore receive the same instance each time, and a
        /// later frame overwrites its Data.
        /// </summary>
        private readonly WELSAVOVideoFrameData _ultrasoundImage;
        private readonly WELSAVOVideoFrameData _ultrasoundCamera;
        /// <summary>
        /// Wraps the local camera frame together with the local user's member info. Frames are
        /// passed on only while that member info's Id equals _userId.
        /// </summary>
        private readonly WELSAVOConsultationVideoFrameData _localImage;
        /// <summary>
        /// These three fields are not readonly because Dispose sets them to null after closing the
        /// pipes.
        /// </summary>
        private PipeServer _consultationUltrasoundImagePipeServer;
        private PipeServer _consultationUltrasoundCameraPipeServer;
        private PipeServer _consultationLocalVideoPipeServer;

        /// <summary>
        /// Holds the last status reported by a login-status notification. Dispose reads it to
        /// decide whether to report Offline.
        /// </summary>
        private WELSAVOConsultationUserLoginStatus _currentLoginStatus;
        /// <summary>
        /// Kept so that the synthetic Offline status sent during Dispose carries the same
        /// scan-login flag as the last real status.
        /// </summary>
        private bool _isScanLogin;
        /// <summary>
        /// Set when a login-status notification reports Logon, or by a SetUserId notification. It
        /// is compared with member ids to find the local user's entry and to gate local frames.
        /// </summary>
        private string _userId;
        /// <summary>
        /// Makes a second call to Dispose do nothing.
        /// </summary>
        private bool _disposed;


        /// <summary>
        /// Raised from the login-status notification path, and once more from Dispose with Offline
        /// if the user was still logged on.
        /// </summary>
        public event EventHandler<WELSAVOUserLoginStatusArgs> UserStatusChanged;
        public event EventHandler<WELSAVOConsultationVideoFrameData> ConsultationLocalVideoFrameArrived;
        /// <summary>
        /// Raised on the receiving path of the pipe that belongs to the remote user. The argument
        /// is the cached entry from _remoteImageList, not a copy.
        /// </summary>
        public event EventHandler<WELSAVOConsultationVideoFrameData> ConsultationRemoteVideoFrameArrived;
        public event EventHandler<WELSAVOVideoFrameData> ConsultationUltrasoundImageFrameArrived;
        public event EventHandler<WELSAVOVideoFrameData> ConsultationUltrasoundCameraFrameArrived;
        public event EventHandler<WELSAVOConsultationRecordCollectionChangedArgs> ConsultationRecordsChanged;
        public event EventHandler<WELSAVOConsultationRecord> ConsultationRecordUpdated;
        /// <summary>
        /// Raised on a thread-pool task after the remote pipes and caches have been cleared, so
        /// handlers already see the emptied state.
        /// </summary>
        public event EventHandler<WELSAVOConsultationDisconnectedType> ConsultationDisconnected;
        public event EventHandler<WELSAVOConsultationInfo> ConsultationRequestArrived;
        public event EventHandler<WELSAVOConsultationInfo> JoinConsultationNotifyArrived;
        public event EventHandler<WELSAVOConsultationSubscriberInfo> RejectConsultationNotifyArrived;
        public event EventHandler<WELSAVOConsultationMemberNotification> ConsultationMemberChangedNotificationArrived;
        public event EventHandler<WELSAVOInteractiveBoardInfo> InteractiveBoardInfoArrived;
        /// <summary>
        /// Raised only when the notification payload's string form is non-empty. The argument is
        /// that string.
        /// </summary>
        public event EventHandler<string> StartWebConsultationEvent;
        public event EventHandler ClearInteractiveBoardArrived;
        public event EventHandler<WELSAVODoctorInfo> EmergencyConsultationRequestArrived;
        /// <summary>
        /// Passes on the list object received with the notification, without copying it.
        /// </summary>
        public event EventHandler<List<string>> MuteVideoUserListNotifyArrived;

        /// <summary>
        /// 切换到本地病人
        /// </summary>
        public event EventHandler<FISvCloudExamInfo> SwitchToLocalPatientEvent;

        /// <summary>
        /// 当软键盘打开的时候会议时间轴会挤压变形，抛事件
        /// </summary>
        public event EventHandler<WELSAVOControlPositionInfo> IsShowSoftKeyBoardEvent;

        /// <summary>
        /// 切换到在线B超页面事件
        /// </summary>
        public event EventHandler SwitchToFlyinsonoPage;

        /// <summary>
        /// 切换会诊房间（接收方）
        /// </summary>
        public event EventHandler<WELSAVOChangeLiveConsultationResult> ChangeLiveConsultationEvent;

        /// <summary>
        /// The collections and frame holders are created before the notification subscription and
        /// before the pipes start. This ordering means a notification or frame arriving during
        /// construction already finds them in place.
        /// </summary>
        public WELSAVOConsultationForWindows()
        {
            // The proxy is fetched once and kept for the lifetime of the object.
            _consultationService = WELSAVOJsonRpcClient.GetService<IConsultationService>();

            // Starts offline. Only a later login-status notification can change this.
            _currentLoginStatus = WELSAVOConsultationUserLoginStatus.Offline;
            _isScanLogin = false;

            // The ultrasound image and camera holders start empty. Their frames are rejected until
            // a size notification sets dimensions that match the incoming byte count.
            _ultrasoundCamera= new WELSAVOVideoFrameData();
            _ultrasoundImage = new WELSAVOVideoFrameData();
            // The local holder gets an empty placeholder member info. Local frames are then
            // dropped until a request or join snapshot contains a member whose Id equals _userId.
            _localImage = new WELSAVOConsultationVideoFrameData();
            _localImage.VideoFrameData = new WELSAVOVideoFrameData();
            _localImage.ConsultationMemberInfo = new WELSAVOConsultationMemberInfo();
            _remoteImageList = new ConcurrentDictionary<string, WELSAVOConsultationVideoFrameData>();

            _consultationMemberList = new List<WELSAVOConsultationMemberInfo>();
            _remoteVideoPipeServerList = new ConcurrentDictionary<string, PipeServer>();

            // Subscribes before the pipes start, so size notifications can set dimensions before
            // the first frames are checked.
            WELSAVONotificationPool.Instance.NotificationReceived += OnNotificationReceived;
            // Each fixed pipe uses its own constant name, which the peer process has to use to
            // connect. Log messages from the pipe are forwarded to
            // WELSAVO.WELSAVOLogInfoNotificated through OnLogMsgThrow.
            _consultationUltrasoundImagePipeServer = new PipeServer("PipeForConsultationUltrasoundImageData");
            _consultationUltrasoundImagePipeServer.LogMsgThrow += OnLogMsgThrow;
            _consultationUltrasoundImagePipeServer.DataReceived += OnConsultationUltrasoundImagePipeServerDataReceived;
            // Starts listening right away. Frames on this pipe may arrive from now until Dispose.
            _consultationUltrasoundImagePipeServer.StartAndReceive();

            _consultationUltrasoundCameraPipeServer = new PipeServer("PipeForConsultationUltrasoundCameraData");
            _consultationUltrasoundCameraPipeServer.LogMsgThrow += OnLogMsgThrow;
            _consultationUltrasoundCameraPipeServer.DataReceived += OnConsultationUltrasoundCameraPipeServerDataReceived;
            _consultationUltrasoundCameraPipeServer.StartAndReceive();

            _consultationLocalVideoPipeServer = new PipeServer("PipeForConsultationLocalVideoFrameData");
            _consultationLocalVideoPipeServer.LogMsgThrow += OnLogMsgThrow;
            _consultationLocalVideoPipeServer.DataReceived += OnConsultationLocalVideoPipeServerDataReceived;
            _consultationLocalVideoPipeServer.StartAndReceive();
        }

        /// <summary>
        /// 当前是否正在进行会诊
        /// </summary>
        /// <returns></returns>
        public bool IsConsulting()
        {
            try
            {
                // Only the two recipient-accept states count as consulting. Any other state,
                // including UnknowException from a failed service call, gives false.
                var states = GetCurrentConsultationLiveStates();
                return states == WELSAVOLiveStates.RecipientAcceptted
                    || states == WELSAVOLiveStates.RecipientAcceptting;
            }
            catch (Exception ex)
            {
                // Logs the declaring type and method name, found by reflection, together with the
                // full exception text. Every catch block in this class uses the same message
                // shape.
                WELSAVO.WELSAVOLogInfoNotificated?.Invoke(null, new WELSAVOLogEventArgs(WELSAVODeviceLogCategory.Error, $"错误方法名：{MethodBase.GetCurrentMethod().DeclaringType.Name}.{MethodBase.GetCurrentMethod().Name}, 错误信息：{ex}"));
            }
            return false;

        }

        /// <summary>
        /// 登录
        /// </summary>
        /// <param name="userName"></param>
        /// <param name="password"></param>
        public void Login(string userName, string password)
        {
            try
            {
                // Only triggers the login. The result arrives later as a
                // WELSAVOConsultationUserLoginStatusChanged notification and is raised as
                // UserStatusChanged.
                _consultationService.Login(userName, password);
            }
            catch (Exception ex)
            {
                WELSAVO.WELSAVOLogInfoNotificated?.Invoke(null, new WELSAVOLogEventArgs(WELSAVODeviceLogCategory.Error, $"错误方法名：{MethodBase.GetCurrentMethod().DeclaringType.Name}.{MethodBase.GetCurrentMethod().Name}, 错误信息：{ex}"));
            }
        }

        /// <summary>
        /// 登出
        /// </summary>
        public void Logoff()
        {
            try
            {
                // _currentLoginStatus is not changed here. It changes only when a login-status
                // notification arrives, or in Dispose.
                _consultationService.Logoff();
            }
            catch (Exception ex)
            {
                WELSAVO.WELSAVOLogInfoNotificated?.Invoke(null, new WELSAVOLogEventArgs(WELSAVODeviceLogCategory.Error, $"错误方法名：{MethodBase.GetCurrentMethod().DeclaringType.Name}.{MethodBase.GetCurrentMethod().Name}, 错误信息：{ex}"));
            }
        }

        /// <summary>
        /// 拒绝会诊
        /// </summary>
        /// <returns></returns>
        public WELSAVOLiveStates RejectConsultation()
        {
            try
            {
                // Service failures are reported as UnknowException rather than thrown. The same
                // convention holds for every WELSAVOLiveStates call in this class.
                return _consultationService.RejectConsultation();
            }
            catch (Exception ex)
            {
                WELSAVO.WELSAVOLogInfoNotificated?.Invoke(null, new WELSAVOLogEventArgs(WELSAVODeviceLogCategory.Error, $"错误方法名：{MethodBase.GetCurrentMethod().DeclaringType.Name}.{MethodBase.GetCurrentMethod().Name}, 错误信息：{ex}"));
            }
            // Reached only when the service call threw. Callers cannot tell this apart from a real
            // UnknowException state reported by the service.
            return WELSAVOLiveStates.UnknowException;
        }

        /// <summary>
        /// 接受会诊（接受会诊时需要设置摄像头、麦克风、扬声器信息）
        /// </summary>
        /// <param name="cameraInfo"></param>
        /// <param name="micInfo"></param>
        /// <param name="speakerInfo"></param>
        /// <returns></returns>
        public WELSAVOLiveStates AcceptConsultation(WELSAVOCameraInfo cameraInfo, WELSAVOMicInfo micInfo, WELSAVOSpeakerInfo speakerInfo)
        {
            try
            {
                // A missing camera, microphone or speaker info is passed to the service as a null
                // id, not rejected here.
                return _consultationService.AcceptConsultation(cameraInfo?.Id, micInfo?.Id, speakerInfo?.Id);
            }
            catch (Exception ex)
            {
                WELSAVO.WELSAVOLogInfoNotificated?.Invoke(null, new WELSAVOLogEventArgs(WELSAVODeviceLogCategory.Error, $"错误方法名：{MethodBase.GetCurrentMethod().DeclaringType.Name}.{MethodBase.GetCurrentMethod().Name}, 错误信息：{ex}"));
            }
            return WELSAVOLiveStates.UnknowException;
        }

        /// <summary>
        /// 挂断会诊
        /// </summary>
        /// <returns></returns>
        public WELSAVOLiveStates HangupConsultation()
        {
            try
            {
                // If the call succeeds, its result is returned after the finally block has run.
                // The UnknowException return below is reached only when the call threw.
                return _consultationService.HangupConsultation();
            }
            catch (Exception ex)
            {
                WELSAVO.WELSAVOLogInfoNotificated?.Invoke(null, new WELSAVOLogEventArgs(WELSAVODeviceLogCategory.Error, $"错误方法名：{MethodBase.GetCurrentMethod().DeclaringType.Name}.{MethodBase.GetCurrentMethod().Name}, 错误信息：{ex}"));
            }
            finally
            {
                // The cleanup runs whether or not the service call succeeded, so local pipes and
                // caches are always torn down on hangup.
                lock (_lock)
                {
                    // Iterates the keys without removing anything inside the loop. Each pipe is
                    // detached from OnRemoteVideoDataReceived and disposed, and the whole
                    // dictionary is cleared afterwards.
                    foreach (var userId in _remoteVideoPipeServerList.Keys)
                    {
                        _remoteVideoPipeServerList[userId].DataReceived -= OnRemoteVideoDataReceived;
                        _remoteVideoPipeServerList[userId].Dispose();
                        _remoteVideoPipeServerList[userId].LogMsgThrow -= OnLogMsgThrow;
                    }
                    // Clearing both dictionaries lets the next consultation create fresh pipes.
                    // HandleWELSAVOConsultationAddRemoteVideoPipe skips any user id still present in
                    // either one.
                    _remoteVideoPipeServerList.Clear();
                    _consultationMemberList.Clear();
                    _remoteImageList.Clear();
                }

                // This shared buffer manager is cleared only here in this class. The disconnect
                // handler and Dispose do not clear it.
                BufferManagerForWELSAVOStreamReader.Shared.Clear();
            }
            return WELSAVOLiveStates.UnknowException;
        }

        /// <summary>
        /// 发起会诊（发起会诊时需要设置摄像头、麦克风、扬声器信息；要预约的医生列表必须大于0）
        /// </summary>
        /// <param name="recipients"></param>
        /// <param name="cameraInfo"></param>
        /// <param name="micInfo"></param>
        /// <param name="speakerInfo"></param>
        /// <returns></returns>
        public WELSAVOLiveStates RequestConsultation(List<WELSAVORecipientInfo> recipients, WELSAVOCameraInfo cameraInfo, WELSAVOMicInfo micInfo, WELSAVOSpeakerInfo speakerInfo)
        {
            try
            {
                // The recipients list is passed through unchanged. The device infos become null
                // ids when they are missing, as in AcceptConsultation.
                return _consultationService.RequestConsultation(recipients, cameraInfo?.Id, micInfo?.Id, speakerInfo?.Id);
            }
            catch (Exception ex)
            {
                WELSAVO.WELSAVOLogInfoNotificated?.Invoke(null, new WELSAVOLogEventArgs(WELSAVODeviceLogCategory.Error, $"错误方法名：{MethodBase.GetCurrentMethod().DeclaringType.Name}.{MethodBase.GetCurrentMethod().Name}, 错误信息：{ex}"));
            }
            return WELSAVOLiveStates.UnknowException;
        }

        /// <summary>
        /// 取消会诊请求
        /// </summary>
        /// <returns></returns>
        public WELSAVOLiveStates CancelConsultationRequest()
        {
            try
            {
                // The constant true is passed on to the service unchanged. Failure is reported as
                // UnknowException, following the convention described in RejectConsultation.
                return _consultationService.CancelConsultationRequest(true);
            }
            catch (Exception ex)
            {
                WELSAVO.WELSAVOLogInfoNotificated?.Invoke(null, new WELSAVOLogEventArgs(WELSAVODeviceLogCategory.Error, $"错误方法名：{MethodBase.GetCurrentMethod().DeclaringType.Name}.{MethodBase.GetCurrentMethod().Name}, 错误信息：{ex}"));
            }

            return WELSAVOLiveStates.UnknowException;
        }

        /// <summary>
        /// 申请会诊记录
        /// </summary>
        /// <param name="welsavoConsultationRecord"></param>
        /// <returns></returns>
        public bool ApplyConsultationRecord(WELSAVOConsultationRecord welsavoConsultationRecord)
        {
            try
            {
                // The bool comes straight from the service. False can mean either that the service
                // refused or that the call threw, which is logged. The other record methods below
                // follow the same rule.
                return _consultationService.ApplyConsultationRecord(welsavoConsultationRecord);
            }
            catch (Exception ex)
            {
                WELSAVO.WELSAVOLogInfoNotificated?.Invoke(null, new WELSAVOLogEventArgs(WELSAVODeviceLogCategory.Error, $"错误方法名：{MethodBase.GetCurrentMethod().DeclaringType.Name}.{MethodBase.GetCurrentMethod().Name}, 错误信息：{ex}"));
            }
            return false;
        }

        /// <summary>
        /// 删除会诊记录
        /// </summary>
        /// <param name="consultationId"></param>
        /// <returns></returns>
        public bool DeleteConsultationRecord(string consultationId)
        {
            try
            {
                // The consultation id is forwarded without any check for null or empty.
                return _consultationService.DeleteConsultationRecord(consultationId);
            }
            catch (Exception ex)
            {
                WELSAVO.WELSAVOLogInfoNotificated?.Invoke(null, new WELSAVOLogEventArgs(WELSAVODeviceLogCategory.Error, $"错误方法名：{MethodBase.GetCurrentMethod().DeclaringType.Name}.{MethodBase.GetCurrentMethod().Name}, 错误信息：{ex}"));
            }
            return false;
        }

        /// <summary>
        /// 撤回会诊记录
        /// </summary>
        /// <param name="consultationId"></param>
        /// <returns></returns>
        public bool WithDrawConsultationRecord(string consultationId)
        {
            try
            {
                return _consultationService.WithDrawConsultationRecord(consultationId);
            }
            catch (Exception ex)
            {
                WELSAVO.WELSAVOLogInfoNotificated?.Invoke(null, new WELSAVOLogEventArgs(WELSAVODeviceLogCategory.Error, $"错误方法名：{MethodBase.GetCurrentMethod().DeclaringType.Name}.{MethodBase.GetCurrentMethod().Name}, 错误信息：{ex}"));
            }
            return false;
        }

        /// <summary>
        /// 修改会诊记录
        /// </summary>
        /// <param name="welsavoConsultationRecord"></param>
        /// <returns></returns>
        public bool UpdateConsultationRecord(WELSAVOConsultationRecord welsavoConsultationRecord)
        {
            try
            {
                return _consultationService.UpdateConsultationRecord(welsavoConsultationRecord);
            }
            catch (Exception ex)
            {
                WELSAVO.WELSAVOLogInfoNotificated?.Invoke(null, new WELSAVOLogEventArgs(WELSAVODeviceLogCategory.Error, $"错误方法名：{MethodBase.GetCurrentMethod().DeclaringType.Name}.{MethodBase.GetCurrentMethod().Name}, 错误信息：{ex}"));
            }
            return false;
        }

        /// <summary>
        /// 安排会诊记录
        /// </summary>
        /// <param name="welsavoConsultationRecord"></param>
        /// <returns></returns>
        public bool ArrangeConsultationRecord(WELSAVOConsultationRecord welsavoConsultationRecord)
        {
            try
            {
                return _consultationService.ArrangeConsultationRecord(welsavoConsultationRecord);
            }
            catch (Exception ex)
            {
                WELSAVO.WELSAVOLogInfoNotificated?.Invoke(null, new WELSAVOLogEventArgs(WELSAVODeviceLogCategory.Error, $"错误方法名：{MethodBase.GetCurrentMethod().DeclaringType.Name}.{MethodBase.GetCurrentMethod().Name}, 错误信息：{ex}"));
            }
            return false;
        }

        /// <summary>
        /// 获取医院信息
        /// </summary>
        /// <returns></returns>
        public WELSAVOOrganizationInfo GetHospitalInfo()
        {
            try
            {
                // Returns null on failure, so callers must check for null before using the result.
                return _consultationService.GetHospitalInfo();
            }
            catch (Exception ex)
            {
                WELSAVO.WELSAVOLogInfoNotificated?.Invoke(null, new WELSAVOLogEventArgs(WELSAVODeviceLogCategory.Error, $"错误方法名：{MethodBase.GetCurrentMethod().DeclaringType.Name}.{MethodBase.GetCurrentMethod().Name}, 错误信息：{ex}"));
            }
            return null;
        }

        /// <summary>
        /// 获取医院专家
        /// </summary>
        /// <param name="hospitalId"></param>
        /// <returns></returns>
        public IEnumerable<WELSAVODoctorInfo> GetExperts(string hospitalId)
        {
            try
            {
                // Returns null on failure, not an empty sequence, so callers must check for null
                // before enumerating.
                return _consultationService.GetExperts(hospitalId);
            }
            catch (Exception ex)
            {
                WELSAVO.WELSAVOLogInfoNotificated?.Invoke(null, new WELSAVOLogEventArgs(WELSAVODeviceLogCategory.Error, $"错误方法名：{MethodBase.GetCurrentMethod().DeclaringType.Name}.{MethodBase.GetCurrentMethod().Name}, 错误信息：{ex}"));
            }
            return null;
        }

        /// <summary>
        /// 获取当前会诊直播状态
        /// </summary>
        /// <returns></returns>
        public WELSAVOLiveStates GetCurrentConsultationLiveStates()
        {
            try
            {
                // Every caller of this method, including IsConsulting, gets UnknowException when
                // the call throws.
                return _consultationService.GetCurrentConsultationLiveStates();
            }
            catch (Exception ex)
            {
                WELSAVO.WELSAVOLogInfoNotificated?.Invoke(null, new WELSAVOLogEventArgs(WELSAVODeviceLogCategory.Error, $"错误方法名：{MethodBase.GetCurrentMethod().DeclaringType.Name}.{MethodBase.GetCurrentMethod().Name}, 错误信息：{ex}"));
            }
            return WELSAVOLiveStates.UnknowException;
        }

        /// <summary>
        /// 设置当前关注的会诊记录（主动获取设备中会诊记录必须执行此步骤，点击查看的时候调用）
        /// </summary>
        /// <param name="consultationId"></param>
        public void SetCurrentConsultationRecord(string consultationId)
        {
            try
            {
                // No result is returned. A failure is only logged, so callers cannot tell whether
                // the current record was set.
                _consultationService.SetCurrentConsultationRecord(consultationId);
            }
            catch (Exception ex)
            {
                WELSAVO.WELSAVOLogInfoNotificated?.Invoke(null, new WELSAVOLogEventArgs(WELSAVODeviceLogCategory.Error, $"错误方法名：{MethodBase.GetCurrentMethod().DeclaringType.Name}.{MethodBase.GetCurrentMethod().Name}, 错误信息：{ex}"));
            }
        }

        /// <summary>
        /// 获取会诊记录
        /// </summary>
        /// <param name="welsavoConsultationRecordFilter"></param>
        /// <param name="startIndex"></param>
        /// <param name="pageSize"></param>
        /// <returns></returns>
        public bool GetConsultationRecordList(WELSAVOConsultationRecordFilter welsavoConsultationRecordFilter, int startIndex = 0, int pageSize = 30)
        {
            // Out-of-range paging values are corrected, not rejected. For example, startIndex -5
            // becomes 0, and pageSize 0 or -3 becomes 30.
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
                // The service takes its arguments in a different order from this method, with the
                // paging values first and the filter last. The bool result is forwarded as is.
                return _consultationService.GetConsultationRecordList(startIndex, pageSize, welsavoConsultationRecordFilter);
            }
            catch (Exception ex)
            {
                WELSAVO.WELSAVOLogInfoNotificated?.Invoke(null, new WELSAVOLogEventArgs(WELSAVODeviceLogCategory.Error, $"错误方法名：{MethodBase.GetCurrentMethod().DeclaringType.Name}.{MethodBase.GetCurrentMethod().Name}, 错误信息：{ex}"));
            }
            return false;
        }

        /// <summary>
        /// Receives every notification from the shared pool and dispatches on NotificationType.
        /// Each case casts Params to its expected type and ignores a null or mistyped payload.
        /// Cases that replace or clear consultation state, or raise request-style events, run their
        /// handler on a thread-pool task. Size, login, record and board cases run on the thread
        /// that delivered the notification.
        /// </summary>
        private void OnNotificationReceived(object sender, WELSAVONotificationArgs e)
        {
            try
            {
                switch (e.NotificationType)
                {
                    case WELSAVONotificationType.WELSAVOConsultationRequestArrived:
                        {
                            var welsavoConsultation = e.Params as WELSAVOConsultationInfo;
                            if (welsavoConsultation != null)
                            {
                                // Running on the thread pool means this handler and its
                                // subscribers do not block the notifying thread. As a result, the
                                // order between these task-based cases is not fixed relative to
                                // the synchronous cases that follow.
                                Task.Run(() =>
                                {
                                    try
                                    {
                                        HandleWELSAVOConsultationRequestArrived(welsavoConsultation);
                                    }
                                    catch (Exception ex)
                                    {
                                        // Exceptions inside the task are caught here. The outer
                                        // catch never sees them, because it has already returned.
                                        WELSAVO.WELSAVOLogInfoNotificated?.Invoke(null, new WELSAVOLogEventArgs(WELSAVODeviceLogCategory.Error, $"错误方法名：{MethodBase.GetCurrentMethod().DeclaringType.Name}.{MethodBase.GetCurrentMethod().Name}, 错误信息：{ex}"));
                                    }
                                });
                            }
                        }
                        break;

                    case WELSAVONotificationType.WELSAVOConsultationDisconnected:
                        {
                            // A type pattern is used here instead of as, so a payload of any other
                            // type is skipped the same way.
                            if (e.Params is WELSAVOConsultationDisconnectedType welsavoConsultationDisconnectedType)
                            {
                                Task.Run(() =>
                                {
                                    try
                                    {
                                        HandleWELSAVOConsultationDisconnected(welsavoConsultationDisconnectedType);
                                    }
                                    catch (Exception ex)
                                    {
                                        WELSAVO.WELSAVOLogInfoNotificated?.Invoke(null, new WELSAVOLogEventArgs(WELSAVODeviceLogCategory.Error, $"错误方法名：{MethodBase.GetCurrentMethod().DeclaringType.Name}.{MethodBase.GetCurrentMethod().Name}, 错误信息：{ex}"));
                                    }
                                });
                            }
                        }
                        break;

                    case WELSAVONotificationType.WELSAVOConsultationJoinConsultationNotifyArrived:
                        {
                            var consultationInfo = e.Params as WELSAVOConsultationInfo;
                            if (consultationInfo != null)
                            {
                                Task.Run(() =>
                                {
                                    try
                                    {
                                        HandleWELSAVOConsultationJoinConsultationNotifyArrived(consultationInfo);
                                    }
                                    catch (Exception ex)
                                    {
                                        WELSAVO.WELSAVOLogInfoNotificated?.Invoke(null, new WELSAVOLogEventArgs(WELSAVODeviceLogCategory.Error, $"错误方法名：{MethodBase.GetCurrentMethod().DeclaringType.Name}.{MethodBase.GetCurrentMethod().Name}, 错误信息：{ex}"));
                                    }
                                });
                            }
                        }
                        break;

                    case WELSAVONotificationType.WELSAVOConsultationRejectConsultationNotifyArrived:
                        {
                            var welsavoConsultationSubscriberInfo = e.Params as WELSAVOConsultationSubscriberInfo;
                            if (welsavoConsultationSubscriberInfo != null)
                            {
                                Task.Run(() =>
                                {
                                    try
                                    {
                                        HandleWELSAVOConsultationRejectConsultationNotifyArrived(welsavoConsultationSubscriberInfo);
                                    }
                                    catch (Exception ex)
                                    {
                                        WELSAVO.WELSAVOLogInfoNotificated?.Invoke(null, new WELSAVOLogEventArgs(WELSAVODeviceLogCategory.Error, $"错误方法名：{MethodBase.GetCurrentMethod().DeclaringType.Name}.{MethodBase.GetCurrentMethod().Name}, 错误信息：{ex}"));
                                    }
                                });
                            }
                        }
                        break;

                    case WELSAVONotificationType.WELSAVOConsultationMemberChangedNotificationArrived:
                        {
                            var welsavoConsultationMemberNotification = e.Params as WELSAVOConsultationMemberNotification;
                            if (welsavoConsultationMemberNotification != null)
                            {
                                Task.Run(() =>
                                {
                                    try
                                    {
                                        HandleWELSAVOConsultationMemberChangedNotificationArrived(welsavoConsultationMemberNotification);
                                    }
                                    catch (Exception ex)
                                    {
                                        WELSAVO.WELSAVOLogInfoNotificated?.Invoke(null, new WELSAVOLogEventArgs(WELSAVODeviceLogCategory.Error, $"错误方法名：{MethodBase.GetCurrentMethod().DeclaringType.Name}.{MethodBase.GetCurrentMethod().Name}, 错误信息：{ex}"));
                                    }
                                });
                            }
                        }
                        break;

                    case WELSAVONotificationType.WELSAVOConsultationChangeLiveConsultationEvent:
                        {
                            if (e.Params is WELSAVOChangeLiveConsultationResult welsavoChangeLiveConsultationResult)
                            {
                                Task.Run(() =>
                                {
                                    try
                                    {
                                        HandleWELSAVOConsultationChangeLiveConsultation(welsavoChangeLiveConsultationResult);
                                    }
                                    catch (Exception ex)
                                    {
                                        WELSAVO.WELSAVOLogInfoNotificated?.Invoke(null, new WELSAVOLogEventArgs(WELSAVODeviceLogCategory.Error, $"错误方法名：{MethodBase.GetCurrentMethod().DeclaringType.Name}.{MethodBase.GetCurrentMethod().Name}, 错误信息：{ex}"));
                                    }
                                });
                            }
                        }
                        break;


                    case WELSAVONotificationType.WELSAVOConsultationEmergencyConsultationArrived:
                        {
                            var welsavoDoctorInfo = e.Params as WELSAVODoctorInfo;
                            if (welsavoDoctorInfo != null)
                            {
                                Task.Run(() =>
                                {
                                    try
                                    {
                                        HandleWELSAVOConsultationEmergencyConsultationArrived(welsavoDoctorInfo);
                                    }
                                    catch (Exception ex)
                                    {
                                        WELSAVO.WELSAVOLogInfoNotificated?.Invoke(null, new WELSAVOLogEventArgs(WELSAVODeviceLogCategory.Error, $"错误方法名：{MethodBase.GetCurrentMethod().DeclaringType.Name}.{MethodBase.GetCurrentMethod().Name}, 错误信息：{ex}"));
                                    }
                                });
                            }

                        }
                        break;

                    // Runs on the notifying thread, so _userId is updated before any later
                    // notification in the same sequence is handled.
                    case WELSAVONotificationType.WELSAVOConsultationUserLoginStatusChanged:
                        {
                            var welsavoUserLoginStatusArgs = e.Params as WELSAVOUserLoginStatusArgs;
                            if (welsavoUserLoginStatusArgs != null)
                            {
                                HandleWELSAVOConsultationUserLoginStatusChanged(welsavoUserLoginStatusArgs);
                            }
                        }
                        break;

                    // Runs synchronously, so the pipe for a user exists before that user's
                    // remote-size notification is processed, as long as the two arrive in that
                    // order.
                    case WELSAVONotificationType.WELSAVOConsultationAddRemoteVideoPipe:
                        {
                            var imageSize = e.Params as WELSAVORemoteImageSize;
                            if (imageSize != null)
                            {
                                HandleWELSAVOConsultationAddRemoteVideoPipe(imageSize);
                            }
                        }
                        break;

                    // The three local size cases run synchronously and only update the cached
                    // dimensions. Frames on the matching pipes are compared against these
                    // dimensions on arrival.
                    case WELSAVONotificationType.WELSAVOConsultationUltrasoundImageSizeChanged:
                        {
                            var imageSize = e.Params as WELSAVOImageSize;
                            if (imageSize != null)
                            {
                                HandleWELSAVOConsultationUltrasoundImageSizeChanged(imageSize);
                            }
                        }
                        break;

                    case WELSAVONotificationType.WELSAVOConsultationUltrasoundCameraImageSizeChanged:
                        {
                            var imageSize = e.Params as WELSAVOImageSize;
                            if (imageSize != null)
                            {
                                HandleWELSAVOConsultationUltrasoundCameraImageSizeChanged(imageSize);
                            }
                        }
                        break;

                    case WELSAVONotificationType.WELSAVOConsultationLocalImageSizeChanged:
                        {
                            var imageSize = e.Params as WELSAVOImageSize;
                            if (imageSize != null)
                            {
                                HandleWELSAVOConsultationLocalImageSizeChanged(imageSize);
                            }
                        }
                        break;

                    // Creates the user's remote image entry on its first occurrence. Frames on
                    // that user's pipe start flowing only after this.
                    case WELSAVONotificationType.WELSAVOConsultationRemoteImageSizeChanged:
                        {
                            var imageSize = e.Params as WELSAVORemoteImageSize;
                            if (imageSize != null)
                            {
                                HandleWELSAVOConsultationRemoteImageSizeChanged(imageSize);
                            }
                        }
                        break;

                    // Both record cases only forward their payload as events. The service is not
                    // queried again here.
                    case WELSAVONotificationType.WELSAVOConsultationRecordsChanged:
                        {
                            var changedArgs = e.Params as WELSAVOConsultationRecordCollectionChangedArgs;
                            if (changedArgs != null)
                            {
                                HandleWELSAVOConsultationRecordsChanged(changedArgs);
                            }
                        }
                        break;

                    case WELSAVONotificationType.WELSAVOConsultationRecordUpdated:
                        {
                            var welsavoConsultationRecord = e.Params as WELSAVOConsultationRecord;
                            if (welsavoConsultationRecord != null)
                            {
                                HandleWELSAVOConsultationRecordUpdated(welsavoConsultationRecord);
                            }
                        }
                        break;

                    case WELSAVONotificationType.WELSAVOConsultationInteractiveBoardInfoArrived:
                        {
                            var welsavoInteractiveBoardInfo = e.Params as WELSAVOInteractiveBoardInfo;
                            if (welsavoInteractiveBoardInfo != null)
                            {
                                HandleWELSAVOConsultationInteractiveBoardInfoArrived(welsavoInteractiveBoardInfo);
                            }
                        }
                        break;

                    // No payload is expected. The case raises ClearInteractiveBoardArrived
                    // directly through its handler.
                    case WELSAVONotificationType.WELSAVOConsultationClearInteractiveBoardArrived:
                        {
                            HandleWELSAVOConsultationClearInteractiveBoardArrived();
                        }
                        break;

                    case WELSAVONotificationType.WELSAVOConsultationMuteVideoUserListNotifyArrived:
                        {
                            var list = e.Params as List<string>;
                            if (list != null)
                            {
                                HandleWELSAVOConsultationMuteVideoUserListNotifyArrived(list);
                            }
                        }
                        break;

                    // Params.ToString() throws when Params is null. The outer catch then logs the
                    // error, and _userId keeps its previous value.
                    case WELSAVONotificationType.WELSAVOConsultationSetUserId:
                        _userId = e.Params.ToString();
                        break;

                    case WELSAVONotificationType.WELSAVOConsultationSwitchToLocalPatient:
                        {
                            var fisvCloudExamInfo = e.Params as FISvCloudExamInfo;
                            if (fisvCloudExamInfo != null)
                            {
                                HandleWELSAVOConsultationSwitchToLocalPatient(fisvCloudExamInfo);
                            }
                        }
                        break;

                    // ToString is evaluated twice, and a null Params throws before the emptiness
                    // check. The outer catch logs that case.
                    case WELSAVONotificationType.WELSAVOConsultationStartWebConsultation:
                        {
                            var url = e.Params.ToString();
                            if (!string.IsNullOrEmpty(e.Params.ToString()))
                            {
                                this.StartWebConsultationEvent?.Invoke(this, url);
                            }
                        }
                        break;

                    // Unlike the cases above, this one and the next break from inside their
                    // blocks. The effect is the same.
                    case WELSAVONotificationType.WELSAVOConsultationSoftKeyBoardEvent:
                        {
                            var args = e.Params as WELSAVOControlPositionInfo;
                            if (args != null)
                            {
                                this.IsShowSoftKeyBoardEvent?.Invoke(this, args);
                            }
                            break;
                        }
                    // Raised with EventArgs.Empty. No payload is read for this notification.
                    case WELSAVONotificationType.WELSAVOConsultationSwitchToFlyinsonoPageEvent:
                        {
                            this.SwitchToFlyinsonoPage?.Invoke(this, EventArgs.Empty);
                            break;
                        }

                    // Notification types not listed above are ignored without logging.
                    default:
                        {
                            break;
                        }
                }
            }
            catch (Exception ex)
            {
                // Catches failures from the synchronous cases and from their event subscribers, so
                // a faulty subscriber cannot break the pool's delivery loop.
                WELSAVO.WELSAVOLogInfoNotificated?.Invoke(null, new WELSAVOLogEventArgs(WELSAVODeviceLogCategory.Error, $"错误方法名：{MethodBase.GetCurrentMethod().DeclaringType.Name}.{MethodBase.GetCurrentMethod().Name}, 错误信息：{ex}"));
            }
        }

        /// <summary>
        /// 切换会诊房间(接收方)
        /// </summary>
        /// <param name="welsavoChangeLiveConsultationResult">welsavoChangeLiveConsultationResult</param>
        private void HandleWELSAVOConsultationChangeLiveConsultation(WELSAVOChangeLiveConsultationResult welsavoChangeLiveConsultationResult)
        {
            ChangeLiveConsultationEvent?.Invoke(this, welsavoChangeLiveConsultationResult);
        }

        /// <summary>
        /// 切换到本地病人
        /// </summary>
        /// <param name="fisvCloudExamInfo"></param>
        private void HandleWELSAVOConsultationSwitchToLocalPatient(FISvCloudExamInfo fisvCloudExamInfo)
        {
            this.SwitchToLocalPatientEvent?.Invoke(this, fisvCloudExamInfo);
        }

        /// <summary>
        /// On the first size for a user, a frame holder with that width and height and no data is
        /// created. The user's member info is attached if it is already known, and left null
        /// otherwise. Later sizes update the holder in place. For example, an entry created at
        /// 1280×720 and then resized to 640×360 accepts only 921,600-byte frames from that point
        /// on.
        /// </summary>
        private void HandleWELSAVOConsultationRemoteImageSizeChanged(WELSAVORemoteImageSize remoteImageSize)
        {
            // The check and the TryAdd below are not atomic. If two calls race, TryAdd simply
            // keeps the first entry, and both then resize that same entry.
            if (!_remoteImageList.ContainsKey(remoteImageSize.UserId))
            {
                WELSAVOConsultationMemberInfo consultationMemberInfo;
                lock (_lock)
                {
                    // Reads the member list under the lock, because the member handlers change it
                    // under the same lock from other threads.
                    consultationMemberInfo = _consultationMemberList.FirstOrDefault(x => x.Id == remoteImageSize.UserId);
                }
                _remoteImageList.TryAdd(remoteImageSize.UserId, new WELSAVOConsultationVideoFrameData()
                {
                    ConsultationMemberInfo = consultationMemberInfo,
                    VideoFrameData = new WELSAVOVideoFrameData(remoteImageSize.Width, remoteImageSize.Height, null),
                });
            }

            // The indexer cannot miss here. The entry was either present or has just been added,
            // since nothing removes entries between the check and this read except the clearing
            // paths.
            var videoFrameData = _remoteImageList[remoteImageSize.UserId].VideoFrameData;
            // Width and Height are written only when one of them differs, so a repeated size
            // notification leaves the holder untouched.
            if (videoFrameData.Width != remoteImageSize.Width
                || videoFrameData.Height != remoteImageSize.Height)
            {
                videoFrameData.Width = remoteImageSize.Width;
                videoFrameData.Height = remoteImageSize.Height;
            }
        }

        /// <summary>
        /// Replaces the whole member list with clones from the incoming request. If the local user
        /// is among the members, a separate clone is also stored as the local frame's member info.
        /// </summary>
        private void HandleWELSAVOConsultationRequestArrived(WELSAVOConsultationInfo welsavoConsultation)
        {
            lock (_lock)
            {
                // The old list is discarded even when the incoming member collection is null,
                // which leaves the list empty.
                _consultationMemberList.Clear();
                if (welsavoConsultation?.ConsultationMemberInfos != null)
                {
                    foreach (var member in welsavoConsultation.ConsultationMemberInfos)
                    {
                        // Clones are stored so that later changes to the notification's objects
                        // cannot alter the cached list.
                        _consultationMemberList.Add((WELSAVOConsultationMemberInfo)member.Clone());
                    }
                }
                //更新本地的会诊信息
                foreach (var member in _consultationMemberList)
                {
                    // If several members share the local id, the last one wins, because the loop
                    // does not stop at the first match.
                    if (member.Id == _userId)
                    {
                        _localImage.ConsultationMemberInfo = (WELSAVOConsultationMemberInfo)member.Clone();
                    }
                }
            }

            // Raised outside the lock, so a subscriber that calls back into this class cannot
            // deadlock on _lock.
            ConsultationRequestArrived?.Invoke(this, welsavoConsultation);
        }

        /// <summary>
        /// Performs the same pipe and cache teardown as HangupConsultation, but for a disconnect
        /// reported by the service instead of a local hangup. The shared buffer manager is not
        /// cleared here.
        /// </summary>
        private void HandleWELSAVOConsultationDisconnected(WELSAVOConsultationDisconnectedType welsavoConsultationDisconnectedType)
        {
            lock (_lock)
            {
                // Each pipe is detached from OnRemoteVideoDataReceived before it is disposed, so
                // no frame handler runs for a pipe that is being torn down.
                foreach (var userId in _remoteVideoPipeServerList.Keys)
                {
                    _remoteVideoPipeServerList[userId].DataReceived -= OnRemoteVideoDataReceived;
                    _remoteVideoPipeServerList[userId].Dispose();
                    _remoteVideoPipeServerList[userId].LogMsgThrow -= OnLogMsgThrow;
                }

                //消除监听，以及清空缓存
                _remoteVideoPipeServerList.Clear();
                _consultationMemberList.Clear();
                _remoteImageList.Clear();
            }
            // Raised after the lock is released and after all per-user state has been cleared.
            ConsultationDisconnected?.Invoke(this, welsavoConsultationDisconnectedType);
        }

        /// <summary>
        /// Same snapshot replacement as HandleWELSAVOConsultationRequestArrived, but raised as
        /// JoinConsultationNotifyArrived.
        /// </summary>
        private void HandleWELSAVOConsultationJoinConsultationNotifyArrived(WELSAVOConsultationInfo consultationInfo)
        {
            lock (_lock)
            {
                _consultationMemberList.Clear();
                if (consultationInfo?.ConsultationMemberInfos != null)
                {
                    foreach (var member in consultationInfo.ConsultationMemberInfos)
                    {
                        _consultationMemberList.Add((WELSAVOConsultationMemberInfo)member.Clone());
                    }
                }
                //更新本地的会诊信息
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

        private void HandleWELSAVOConsultationRejectConsultationNotifyArrived(WELSAVOConsultationSubscriberInfo welsavoConsultationSubscriberInfo)
        {
            RejectConsultationNotifyArrived?.Invoke(this, welsavoConsultationSubscriberInfo);
        }

        /// <summary>
        /// Applies a batch of member changes in order, then raises the event once with the whole
        /// notification. Each change keeps the matching remote image entry pointing at the newest
        /// member clone.
        /// </summary>
        private void HandleWELSAVOConsultationMemberChangedNotificationArrived(WELSAVOConsultationMemberNotification welsavoConsultationMemberNotification)
        {
            lock (_lock)
            {
                if (welsavoConsultationMemberNotification?.Members != null)
                {
                    foreach (var member in welsavoConsultationMemberNotification.Members)
                    {
                        // Add appends without checking for an existing id. A repeated Add leaves
                        // two entries, and the FirstOrDefault lookups elsewhere then return the
                        // earlier one.
                        if (member.OperationType == WELSAVOClientMessageOperationType.Add)
                        {
                            var copyConsultationMemberInfo = (WELSAVOConsultationMemberInfo)member.Clone();
                            _consultationMemberList.Add(copyConsultationMemberInfo);

                            // When no key matches, FirstOrDefault returns the default pair, whose
                            // Key is null. The emptiness check below therefore covers the case
                            // where the member has no video entry.
                            var remoteVideoKey = _remoteImageList.FirstOrDefault(x => x.Key == member.Id).Key;
                            if (!string.IsNullOrEmpty(remoteVideoKey))
                            {
                                // The image entry shares this instance with the list entry, so a
                                // later Update replaces the reference instead of editing the
                                // object.
                                _remoteImageList[remoteVideoKey].ConsultationMemberInfo = copyConsultationMemberInfo;
                            }
                        }
                        else if (member.OperationType == WELSAVOClientMessageOperationType.Update)
                        {
                            // Update removes the first entry with this id and appends a fresh
                            // clone. An id that was never added is therefore inserted as if it
                            // were an Add.
                            var oldConsultationMemberInfo = _consultationMemberList.FirstOrDefault(x => x.Id == member.Id);
                            if (oldConsultationMemberInfo != null)
                            {
                                _consultationMemberList.Remove(oldConsultationMemberInfo);
                            }

                            var copyConsultationMemberInfo = (WELSAVOConsultationMemberInfo)member.Clone();
                            _consultationMemberList.Add(copyConsultationMemberInfo);

                            var remoteVideoKey = _remoteImageList.FirstOrDefault(x => x.Key == member.Id).Key;
                            if (!string.IsNullOrEmpty(remoteVideoKey))
                            {
                                _remoteImageList[remoteVideoKey].ConsultationMemberInfo = copyConsultationMemberInfo;
                            }
                        }
                        else if (member.OperationType == WELSAVOClientMessageOperationType.Delete)
                        {
                            // Delete removes only the first entry with this id. An id that is not
                            // present is ignored.
                            var oldConsultationMemberInfo = _consultationMemberList.FirstOrDefault(x => x.Id == member.Id);
                            if (oldConsultationMemberInfo != null)
                            {
                                _consultationMemberList.Remove(oldConsultationMemberInfo);
                            }

                            var remoteVideoKey = _remoteImageList.FirstOrDefault(x => x.Key == member.Id).Key;
                            if (!string.IsNullOrEmpty(remoteVideoKey))
                            {
                                // Clearing the member info makes OnRemoteVideoDataReceived look
                                // the member up again on each frame. Frames for this user are
                                // dropped while no list entry with the id remains.
                                _remoteImageList[remoteVideoKey].ConsultationMemberInfo = null;
                            }
                        }
                    }
                }
            }

            // Raised after the lock is released, carrying the original notification rather than
            // the cached clones.
            ConsultationMemberChangedNotificationArrived?.Invoke(this, welsavoConsultationMemberNotification);
        }

        private void HandleWELSAVOConsultationEmergencyConsultationArrived(WELSAVODoctorInfo welsavoDoctorInfo)
        {
            EmergencyConsultationRequestArrived?.Invoke(this, welsavoDoctorInfo);
        }

        /// <summary>
        /// The status and the scan flag are always stored. The user id is replaced only on Logon,
        /// so a later Offline status keeps the previous id.
        /// </summary>
        private void HandleWELSAVOConsultationUserLoginStatusChanged(WELSAVOUserLoginStatusArgs welsavoUserLoginStatusArgs)
        {
            _currentLoginStatus = welsavoUserLoginStatusArgs.Status;
            _isScanLogin = welsavoUserLoginStatusArgs.IsScanLogin;
            if (welsavoUserLoginStatusArgs.Status == WELSAVOConsultationUserLoginStatus.Logon)
            {
                _userId = welsavoUserLoginStatusArgs.UserId;
            }
            // Also reached from Dispose with a synthetic Offline status, so subscribers see the
            // same event shape in both cases.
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

        private void HandleWELSAVOConsultationAddRemoteVideoPipe(WELSAVORemoteImageSize remoteImageSize)
        {
            // A pipe is created only while the user has neither a pipe nor an image entry. A size
            // notification for the user must therefore arrive after this one, or no pipe is ever
            // created for that user.
            if (!_remoteVideoPipeServerList.ContainsKey(remoteImageSize.UserId)
                && !_remoteImageList.ContainsKey(remoteImageSize.UserId))
            {
                // The existence check runs outside the lock. The TryAdd inside
                // StartNewRemoteVideoPipeServer is what actually prevents a duplicate pipe.
                lock (_lock)
                {
                    StartNewRemoteVideoPipeServer(remoteImageSize);
                }
            }
        }

        private void HandleWELSAVOConsultationUltrasoundImageSizeChanged(WELSAVOImageSize imageSize)
        {
            // Width and Height are updated together only when one of them changes. From then on,
            // pipe frames must be exactly Width×Height×4 bytes.
            if (_ultrasoundImage.Width != imageSize.Width
                || _ultrasoundImage.Height != imageSize.Height)
            {
                _ultrasoundImage.Width = imageSize.Width;
                _ultrasoundImage.Height = imageSize.Height;
            }
        }

        /// <summary>
        /// Same rule as the ultrasound image, applied to the camera holder.
        /// </summary>
        private void HandleWELSAVOConsultationUltrasoundCameraImageSizeChanged(WELSAVOImageSize ultrasoundCameraImageSize)
        {
            if (_ultrasoundCamera.Width != ultrasoundCameraImageSize.Width
                || _ultrasoundCamera.Height != ultrasoundCameraImageSize.Height)
            {
                _ultrasoundCamera.Width = ultrasoundCameraImageSize.Width;
                _ultrasoundCamera.Height = ultrasoundCameraImageSize.Height;
            }
        }

        private void HandleWELSAVOConsultationLocalImageSizeChanged(WELSAVOImageSize localImageSize)
        {
            // Updates the local frame holder in place. The local pipe handler reads these values
            // when it checks each frame's length.
            if (_localImage.VideoFrameData.Width != localImageSize.Width
                || _localImage.VideoFrameData.Height != localImageSize.Height)
            {
                _localImage.VideoFrameData.Width = localImageSize.Width;
                _localImage.VideoFrameData.Height = localImageSize.Height;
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
        /// The pipe name is the fixed prefix plus the user id, for example
        /// "PipeForConsultationRemoteVideoFrameData_" followed by the id. The remote-frame handler
        /// finds the user whose id completes this name.
        /// </summary>
        private void StartNewRemoteVideoPipeServer(WELSAVORemoteImageSize imageSize)
        {
            // The name follows the rule given in the summary, so two users with the same id would
            // collide on one pipe name.
            var remoteVideoPipeServer = new PipeServer($"PipeForConsultationRemoteVideoFrameData_{imageSize.UserId}");
            // A failed add throws before any handlers are attached. The exception travels up to
            // OnNotificationReceived's outer catch and is logged, and the new PipeServer object is
            // not started.
            if (!_remoteVideoPipeServerList.TryAdd(imageSize.UserId, remoteVideoPipeServer))
            {
                throw new Exception($"Remote Video Pipe Server List Try Add Failed,Id : {imageSize.UserId}");
            }
            // Handlers are attached after the dictionary entry exists, so teardown paths that
            // iterate the dictionary can always detach them.
            remoteVideoPipeServer.LogMsgThrow += OnLogMsgThrow;
            remoteVideoPipeServer.DataReceived += OnRemoteVideoDataReceived;
            remoteVideoPipeServer.StartAndReceive();
        }

        /// <summary>
        /// 发送白板数据
        /// </summary>
        /// <param name="jsonData"></param>
        /// <returns></returns>
        public bool SendInteractiveBoardData(string jsonData)
        {
            try
            {
                // The JSON string is passed through unchecked. The service's bool is returned, or
                // false on exception.
                return _consultationService.SendInteractiveBoardData(jsonData);
            }
            catch (Exception ex)
            {
                WELSAVO.WELSAVOLogInfoNotificated?.Invoke(null, new WELSAVOLogEventArgs(WELSAVODeviceLogCategory.Error, $"错误方法名：{MethodBase.GetCurrentMethod().DeclaringType.Name}.{MethodBase.GetCurrentMethod().Name}, 错误信息：{ex}"));
            }
            return false;
        }

        /// <summary>
        /// 清空白板数据
        /// </summary>
        /// <returns></returns>
        public bool ClearInteractiveBoardData()
        {
            try
            {
                // Same pattern as SendInteractiveBoardData: false covers both a refusal and a
                // thrown exception.
                return _consultationService.ClearInteractiveBoardData();
            }
            catch (Exception ex)
            {
                WELSAVO.WELSAVOLogInfoNotificated?.Invoke(null, new WELSAVOLogEventArgs(WELSAVODeviceLogCategory.Error, $"错误方法名：{MethodBase.GetCurrentMethod().DeclaringType.Name}.{MethodBase.GetCurrentMethod().Name}, 错误信息：{ex}"));
            }
            return false;
        }

        /// <summary>
        /// 获取当前会诊记录报告(一份或者多份，如果有10秒以上延迟等不到服务器回复则返回空)
        /// </summary>
        /// <returns></returns>
        public IEnumerable<byte[]> GetCurrentConsultationRecordReportImage()
        {
            // Polls the service until it returns a non-empty list. There are at most ten calls,
            // each empty result followed by a 2000 ms sleep, so a caller can block for about 20
            // seconds. This method should not run on a UI thread.
            try
            {
                var totalCount = 10;
                for (var i = 0; i < totalCount; i++)
                {
                    // A null result makes the Any call below throw. The catch then logs the error
                    // and returns an empty list.
                    var list = _consultationService.GetCurrentConsultationRecordReportImage();
                    if (list.Any())
                    {
                        return list;
                    }
                    // The sleep also runs after the tenth empty result, before the method gives
                    // up.
                    Thread.Sleep(2 * 1000);
                }
                // Callers always receive a non-null sequence, and it is empty when nothing
                // arrived.
                return new List<byte[]>();
            }
            catch (Exception ex)
            {
                WELSAVO.WELSAVOLogInfoNotificated?.Invoke(null, new WELSAVOLogEventArgs(WELSAVODeviceLogCategory.Error, $"错误方法名：{MethodBase.GetCurrentMethod().DeclaringType.Name}.{MethodBase.GetCurrentMethod().Name}, 错误信息：{ex}"));
            }
            return new List<byte[]>();
        }

        /// <summary>
        /// 获取用于扫描登录的二维码字符串
        /// </summary>
        /// <returns></returns>
        public string GetQRCodeInfoForScanLogin()
        {
            try
            {
                return _consultationService.GetQRCodeInfoForScanLogin();
            }
            catch (Exception ex)
            {
                WELSAVO.WELSAVOLogInfoNotificated?.Invoke(null, new WELSAVOLogEventArgs(WELSAVODeviceLogCategory.Error, $"错误方法名：{MethodBase.GetCurrentMethod().DeclaringType.Name}.{MethodBase.GetCurrentMethod().Name}, 错误信息：{ex}"));
            }
            // Failure gives an empty string rather than null, so callers should check for
            // emptiness.
            return "";
        }


        public void Dispose()
        {
            // Everything below runs once. A later call finds _disposed set and does nothing.
            if (!_disposed)
            {
                // The notification pool is detached first, so no new notification can recreate
                // pipes or caches while teardown is in progress.
                WELSAVONotificationPool.Instance.NotificationReceived -= OnNotificationReceived;

                _consultationUltrasoundImagePipeServer.DataReceived -= OnConsultationUltrasoundImagePipeServerDataReceived;
                _consultationUltrasoundImagePipeServer.Dispose();
                _consultationUltrasoundImagePipeServer.LogMsgThrow -= OnLogMsgThrow;
                // Each fixed pipe is detached from its data handler and disposed, then the field
                // is set to null, which makes the object unusable for frames afterwards.
                _consultationUltrasoundImagePipeServer = null;

                _consultationUltrasoundCameraPipeServer.DataReceived -= OnConsultationUltrasoundCameraPipeServerDataReceived;
                _consultationUltrasoundCameraPipeServer.Dispose();
                _consultationUltrasoundCameraPipeServer.LogMsgThrow -= OnLogMsgThrow;
                _consultationUltrasoundCameraPipeServer = null;

                _consultationLocalVideoPipeServer.DataReceived -= OnConsultationLocalVideoPipeServerDataReceived;
                _consultationLocalVideoPipeServer.Dispose();
                _consultationLocalVideoPipeServer.LogMsgThrow -= OnLogMsgThrow;
                _consultationLocalVideoPipeServer = null;

                // Applies the same per-user teardown as hangup and disconnect, under the same
                // lock.
                lock (_lock)
                {
                    foreach (var userId in _remoteVideoPipeServerList.Keys)
                    {
                        _remoteVideoPipeServerList[userId].DataReceived -= OnRemoteVideoDataReceived;
                        _remoteVideoPipeServerList[userId].Dispose();
                        _remoteVideoPipeServerList[userId].LogMsgThrow -= OnLogMsgThrow;
                    }
                    _remoteVideoPipeServerList.Clear();
                    _consultationMemberList.Clear();
                    _remoteImageList.Clear();
                }

                // If the user is still logged on, a synthetic Offline status is sent through the
                // normal handler, so UserStatusChanged subscribers learn that the session has
                // ended. _userId is kept, because the status is not Logon.
                if (_currentLoginStatus == WELSAVOConsultationUserLoginStatus.Logon)
                {
                    HandleWELSAVOConsultationUserLoginStatusChanged(new WELSAVOUserLoginStatusArgs(WELSAVOConsultationUserLoginStatus.Offline, null, null, _isScanLogin));
                }

                // The flag is set only after all teardown steps. An exception thrown earlier
                // leaves it false, and a later call will try again.
                _disposed = true;
            }
        }

        private void OnLogMsgThrow(object sender, WELSAVOLogEventArgs e)
        {
            // Pipe log messages are forwarded unchanged, with a null sender, to the same sink the
            // catch blocks use.
            WELSAVO.WELSAVOLogInfoNotificated?.Invoke(null, e);
        }

        /// <summary>
        /// Matches an incoming frame to its remote user through the pipe name. It attaches member
        /// info lazily, then passes the frame on only when the member is not marked Delete and the
        /// byte count fits the cached size.
        /// </summary>
        private void OnRemoteVideoDataReceived(object sender, byte[] e)
        {
            try
            {
                // A null buffer is dropped silently. Each pipe handler in this class starts with
                // the same check.
                if (e == null)
                {
                    return;
                }

                var pipeServer = sender as PipeServer;
                // The key is the user id whose pipe name this is exactly.
                var remoteImageKey = _remoteImageList.FirstOrDefault(x => pipeServer.PipeName == $"PipeForConsultationRemoteVideoFrameData_{x.Key}").Key;
                // No match means the user's size notification has not created an image entry yet,
                // or the caches were cleared, so the frame is dropped.
                if (!string.IsNullOrWhiteSpace(remoteImageKey))
                {
                    var remoteImage = _remoteImageList[remoteImageKey];
                    // The member info can be null when the size notification came before the
                    // member list had this user, or after a Delete change cleared it.
                    if (remoteImage.ConsultationMemberInfo == null)
                    {
                        WELSAVOConsultationMemberInfo consultationMemberInfo;
                        // The member list is changed under the lock by the member and join handlers.
                        lock (_lock)
                        {
                            // Unlike the member handlers, this stores the list's own instance
                            // rather than a clone. A later Update therefore swaps in a new
                            // reference instead of editing this one.
                            consultationMemberInfo = _consultationMemberList.FirstOrDefault(x => x.Id == remoteImageKey);
                        }
                        if (consultationMemberInfo != null)
                        {
                            remoteImage.ConsultationMemberInfo = consultationMemberInfo;
                        }
                        else
                        {
                            // The frame is dropped while the user is still unknown, so subscribers
                            // never receive a remote frame without member info.
                            return;
                        }
                    }

                    // Frames are also dropped when the attached member info carries the Delete
                    // operation type.
                    if (remoteImage.ConsultationMemberInfo.OperationType == WELSAVOClientMessageOperationType.Delete)
                    {
                        return;
                    }

                    // The buffer must be exactly Width×Height×4 bytes. For example, 640×480
                    // requires 1,228,800 bytes, and any other length, such as a frame sent before
                    // a resize was seen, is dropped.
                    if (remoteImage.VideoFrameData.Width * remoteImage.VideoFrameData.Height * 4 != e.Length)
                    {
                        return;
                    }

                    // Data is replaced on the shared entry, so a subscriber that keeps the
                    // argument sees the next frame's bytes overwrite it.
                    remoteImage.VideoFrameData.Data = e;
                    ConsultationRemoteVideoFrameArrived?.Invoke(this, remoteImage);
                }

            }
            catch (Exception ex)
            {
                WELSAVO.WELSAVOLogInfoNotificated?.Invoke(null, new WELSAVOLogEventArgs(WELSAVODeviceLogCategory.Error, $"错误方法名：{MethodBase.GetCurrentMethod().DeclaringType.Name}.{MethodBase.GetCurrentMethod().Name}, 错误信息：{ex}"));
            }
        }

        private void OnConsultationLocalVideoPipeServerDataReceived(object sender, byte[] e)
        {
            try
            {
                if (e == null)
                {
                    return;
                }

                // The same length rule as remote frames applies: Width×Height×4 bytes, using the
                // local holder's dimensions.
                if (_localImage.VideoFrameData.Width * _localImage.VideoFrameData.Height * 4 != e.Length)
                {
                    return;
                }

                // The local member info must belong to the logged-on user. This is true only after
                // a request or join snapshot included the local user's id.
                if (_localImage.ConsultationMemberInfo.Id != _userId)
                {
                    return;
                }

                // The shared _localImage is raised, so the member info and the frame reach
                // subscribers together in one object.
                _localImage.VideoFrameData.Data = e;
                ConsultationLocalVideoFrameArrived?.Invoke(this, _localImage);
            }
            catch (Exception ex)
            {
                WELSAVO.WELSAVOLogInfoNotificated?.Invoke(null, new WELSAVOLogEventArgs(WELSAVODeviceLogCategory.Error, $"错误方法名：{MethodBase.GetCurrentMethod().DeclaringType.Name}.{MethodBase.GetCurrentMethod().Name}, 错误信息：{ex}"));
            }
        }

        private void OnConsultationUltrasoundCameraPipeServerDataReceived(object sender, byte[] e)
        {
            try
            {
                if (e == null)
                {
                    return;
                }

                // For example, a 1024×768 camera size needs 3,145,728 bytes. Any other length is
                // ignored until the size notification catches up.
                if (e.Length != (_ultrasoundCamera.Width * _ultrasoundCamera.Height) * 4)
                {
                    return;
                }

                // Data is replaced on the one shared holder, and that same instance is raised to
                // subscribers.
                _ultrasoundCamera.Data = e;
                ConsultationUltrasoundCameraFrameArrived?.Invoke(this, _ultrasoundCamera);

            }
            catch (Exception ex)
            {
                WELSAVO.WELSAVOLogInfoNotificated?.Invoke(null, new WELSAVOLogEventArgs(WELSAVODeviceLogCategory.Error, $"错误方法名：{MethodBase.GetCurrentMethod().DeclaringType.Name}.{MethodBase.GetCurrentMethod().Name}, 错误信息：{ex}"));
            }
        }

        private void OnConsultationUltrasoundImagePipeServerDataReceived(object sender, byte[] e)
        {
            try
            {
                if (e == null)
                {
                    return;
                }

                // Uses the same length rule as the camera, with the ultrasound image's cached
                // dimensions.
                if (e.Length != (_ultrasoundImage.Width * _ultrasoundImage.Height) * 4)
                {
                    return;
                }

                _ultrasoundImage.Data = e;
                ConsultationUltrasoundImageFrameArrived?.Invoke(this, _ultrasoundImage);

            }
            catch (Exception ex)
            {
                WELSAVO.WELSAVOLogInfoNotificated?.Invoke(null, new WELSAVOLogEventArgs(WELSAVODeviceLogCategory.Error, $"错误方法名：{MethodBase.GetCurrentMethod().DeclaringType.Name}.{MethodBase.GetCurrentMethod().Name}, 错误信息：{ex}"));
            }
        }

        /// <summary>
        /// 发起急会诊请求
        /// </summary>
        /// <param name="cameraInfo"></param>
        /// <param name="micInfo"></param>
        /// <param name="speakerInfo"></param>
        /// <returns></returns>
        public WELSAVOLiveStates RequestEmergencyConsultation(WELSAVOCameraInfo cameraInfo, WELSAVOMicInfo micInfo, WELSAVOSpeakerInfo speakerInfo)
        {
            try
            {
                // Takes no recipient list, unlike RequestConsultation. The device infos map to
                // nullable ids in the same way.
                return _consultationService.RequestEmergencyConsultation(cameraInfo?.Id, micInfo?.Id, speakerInfo?.Id);
            }
            catch (Exception ex)
            {
                WELSAVO.WELSAVOLogInfoNotificated?.Invoke(null, new WELSAVOLogEventArgs(WELSAVODeviceLogCategory.Error, $"错误方法名：{MethodBase.GetCurrentMethod().DeclaringType.Name}.{MethodBase.GetCurrentMethod().Name}, 错误信息：{ex}"));
            }
            return WELSAVOLiveStates.UnknowException;
        }

        /// <summary>
        /// 取消急会诊请求
        /// </summary>
        /// <returns></returns>
        public WELSAVOLiveStates CancelEmergencyConsultation()
        {
            try
            {
                // Failure is reported as UnknowException, following the same convention as the
                // other state-returning calls.
                return _consultationService.CancelEmergencyConsultation();
            }
            catch (Exception ex)
            {
                WELSAVO.WELSAVOLogInfoNotificated?.Invoke(null, new WELSAVOLogEventArgs(WELSAVODeviceLogCategory.Error, $"错误方法名：{MethodBase.GetCurrentMethod().DeclaringType.Name}.{MethodBase.GetCurrentMethod().Name}, 错误信息：{ex}"));
            }

            return WELSAVOLiveStates.UnknowException;
        }

        /// <summary>
        /// 接受急会诊
        /// </summary>
        /// <param name="cameraInfo"></param>
        /// <param name="micInfo"></param>
        /// <param name="speakerInfo"></param>
        /// <returns></returns>
        public WELSAVOLiveStates AcceptEmergencyConsultation(WELSAVOCameraInfo cameraInfo, WELSAVOMicInfo micInfo, WELSAVOSpeakerInfo speakerInfo)
        {
            try
            {
                return _consultationService.AcceptEmergencyConsultation(cameraInfo?.Id, micInfo?.Id, speakerInfo?.Id);
            }
            catch (Exception ex)
            {
                WELSAVO.WELSAVOLogInfoNotificated?.Invoke(null, new WELSAVOLogEventArgs(WELSAVODeviceLogCategory.Error, $"错误方法名：{MethodBase.GetCurrentMethod().DeclaringType.Name}.{MethodBase.GetCurrentMethod().Name}, 错误信息：{ex}"));
            }
            return WELSAVOLiveStates.UnknowException;
        }

        /// <summary>
        /// 拒绝急会诊
        /// </summary>
        /// <returns></returns>
        public WELSAVOLiveStates RejectEmergencyConsultation()
        {
            try
            {
                return _consultationService.RejectEmergencyConsultation();
            }
            catch (Exception ex)
            {
                WELSAVO.WELSAVOLogInfoNotificated?.Invoke(null, new WELSAVOLogEventArgs(WELSAVODeviceLogCategory.Error, $"错误方法名：{MethodBase.GetCurrentMethod().DeclaringType.Name}.{MethodBase.GetCurrentMethod().Name}, 错误信息：{ex}"));
            }
            return WELSAVOLiveStates.UnknowException;
        }

        /// <summary>
        /// 更新病例信息
        /// </summary>
        /// <returns></returns>
        public bool UpdatePatientPairInfo(WELSAVOPatientPairInfo welsavoPatientPairInfo)
        {
            try
            {
                // The patient info is forwarded unchanged. False covers both a refusal and an
                // exception.
                return _consultationService.UpdatePatientPairInfo(welsavoPatientPairInfo);
            }
            catch (Exception ex)
            {
                WELSAVO.WELSAVOLogInfoNotificated?.Invoke(null, new WELSAVOLogEventArgs(WELSAVODeviceLogCategory.Error, $"错误方法名：{MethodBase.GetCurrentMethod().DeclaringType.Name}.{MethodBase.GetCurrentMethod().Name}, 错误信息：{ex}"));
            }
            return false;
        }

        /// <summary>
        /// 获取会诊地址
        /// </summary>
        /// <returns></returns>
        public string GetConsultationUrl()
        {
            try
            {
                // Returns null on failure, unlike GetQRCodeInfoForScanLogin, which returns an
                // empty string.
                return _consultationService.GetConsultationUrl();
            }
            catch (Exception ex)
            {
                WELSAVO.WELSAVOLogInfoNotificated?.Invoke(null, new WELSAVOLogEventArgs(WELSAVODeviceLogCategory.Error, $"错误方法名：{MethodBase.GetCurrentMethod().DeclaringType.Name}.{MethodBase.GetCurrentMethod().Name}, 错误信息：{ex}"));
            }

            return null;
        }
    }
}
