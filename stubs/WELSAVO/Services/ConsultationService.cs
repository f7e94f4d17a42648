// Stand-in for the helper process WELSAVO.exe, written for this project: its ConsultationService.
using MelmeNix.Consultation;
using MelmeNix.LiveVideo;
using MelmeNix.Lorvizo;
using MelmeNix.Notification;

namespace WELSAVOStandIn
{
    public partial class StandInData
    {
        public List<WELSAVOOrganizationInfo> Hospitals { get; set; } = new();

        public List<StandInDoctor> Doctors { get; set; } = new();

        public StandInConsultationVideo ConsultationVideo { get; set; } = new();

        public string ConsultationUrl { get; set; }
    }

    public class StandInDoctor
    {
        public string Id { get; set; }

        public string Name { get; set; }

        public string OrganizationId { get; set; }

        public string Account { get; set; }

        public string Password { get; set; }

        public bool IsOnline { get; set; }

        public WELSAVODoctorInfo ToInfo() => new WELSAVODoctorInfo { Id = Id, Name = Name, OrganizationId = OrganizationId, IsOnline = IsOnline };
    }

    /// <summary>The frame sizes the helper announces for a live consultation.</summary>
    public class StandInConsultationVideo
    {
        public WELSAVOImageSize Local { get; set; }

        public WELSAVOImageSize Remote { get; set; }

        public WELSAVOImageSize UltrasoundImage { get; set; }

        public WELSAVOImageSize UltrasoundCamera { get; set; }
    }
}

namespace WELSAVOStandIn.Services
{
    /// <summary>
    /// Logs a doctor of the data file on, keeps the live state of one consultation (requested,
    /// arrived, live, idle) and its members, sends frames while live, and keeps consultation records.
    /// What the far side does comes through StandInService (the Consultation… members).
    /// </summary>
    public class ConsultationService : IConsultationService
    {
        private const string RemotePipe = "PipeForConsultationRemoteVideoFrameData_";
        private readonly object _locker = new object();
        private readonly Dictionary<string, ConsultationFrameStream> _streams = new();
        private readonly List<WELSAVOConsultationMemberInfo> _members = new();
        private readonly List<WELSAVOConsultationRecord> _records = new();
        private readonly Dictionary<string, List<byte[]>> _reportImages = new();
        private readonly Dictionary<string, WELSAVOPatientPairInfo> _patientPairs = new();
        private readonly List<WELSAVOInteractiveBoardInfo> _board = new();
        private readonly SortedSet<string> _mutedUsers = new();
        private StandInDoctor _user;
        private WELSAVOLiveStates _state = WELSAVOLiveStates.Idle;
        private bool _isEmergency;
        private string _consultationId;
        private int _lastId;
        private string _currentRecordId;
        private string _qrText;

        public ConsultationService()
        {
            Instance = this;
        }

        internal static ConsultationService Instance { get; private set; }

        private static StandInDoctor Doctor(string id) => Host.Data.Doctors.FirstOrDefault(d => d.Id == id);

        private bool IsLive => _state == WELSAVOLiveStates.RecipientAcceptted;

        public void Login(string userName, string password)
        {
            var doctor = Host.Data.Doctors.FirstOrDefault(d => d.Account == userName);
            var status = doctor == null ? WELSAVOConsultationUserLoginStatus.WrongAccount
                : doctor.Password != password ? WELSAVOConsultationUserLoginStatus.WrongPassword
                : WELSAVOConsultationUserLoginStatus.Logon;
            LogOn(status == WELSAVOConsultationUserLoginStatus.Logon ? doctor : null, status, false);
        }

        private void LogOn(StandInDoctor doctor, WELSAVOConsultationUserLoginStatus status, bool isScanLogin)
        {
            lock (_locker)
            {
                if (doctor != null)
                {
                    EndConsultation();
                    _user = doctor;
                }
                Host.Notify(WELSAVONotificationType.WELSAVOConsultationUserLoginStatusChanged, new WELSAVOUserLoginStatusArgs(status, doctor?.Id, doctor?.Name, isScanLogin));
            }
        }

        public void Logoff()
        {
            lock (_locker)
            {
                if (_user == null)
                {
                    return;
                }
                EndConsultation();
                _user = null;
                Host.Notify(WELSAVONotificationType.WELSAVOConsultationUserLoginStatusChanged, new WELSAVOUserLoginStatusArgs(WELSAVOConsultationUserLoginStatus.Logoff, null, null, false));
            }
        }

        /// <summary>A one-time code with the machine's ids; a phone logged on as a doctor scans it (StandInService.ConsultationScanLogin).</summary>
        public string GetQRCodeInfoForScanLogin()
        {
            lock (_locker)
            {
                return _qrText = $"consultation://scan-login?sn={Uri.EscapeDataString(Host.MachineInfo?.SerialNumber ?? "")}&code={Guid.NewGuid():N}";
            }
        }

        internal bool ScanLogin(string qrText, string account)
        {
            StandInDoctor doctor;
            lock (_locker)
            {
                doctor = Host.Data.Doctors.FirstOrDefault(d => d.Account == account);
                if (doctor == null || qrText == null || qrText != _qrText)
                {
                    return false;
                }
                _qrText = null;
            }
            LogOn(doctor, WELSAVOConsultationUserLoginStatus.Logon, true);
            return true;
        }

        public WELSAVOOrganizationInfo GetHospitalInfo()
        {
            var user = _user;
            return user == null ? null : Host.Data.Hospitals.FirstOrDefault(h => h.Id == user.OrganizationId);
        }

        public IEnumerable<WELSAVODoctorInfo> GetExperts(string hospitalId)
        {
            return Host.Data.Doctors.Where(d => d.OrganizationId == hospitalId && d.Id != _user?.Id).Select(d => d.ToInfo()).ToList();
        }

        #region Live consultation

        public WELSAVOLiveStates RequestConsultation(List<WELSAVORecipientInfo> recipientIds, string cameraHardwareId, string micHardwareId, string speakerHardwareId)
        {
            lock (_locker)
            {
                var doctors = recipientIds?.Select(r => Doctor(r?.Id)).ToList();
                var refusal = _user == null ? WELSAVOLiveStates.AccountUnauthenticated
                    : _state != WELSAVOLiveStates.Idle ? WELSAVOLiveStates.TalkIsBusy
                    : doctors == null || doctors.Count == 0 ? WELSAVOLiveStates.Failed
                    : doctors.Contains(null) ? WELSAVOLiveStates.FriendsAccountIsNotExsiting
                    : !doctors.Any(d => d.IsOnline) ? WELSAVOLiveStates.FriendsAccountIsOffline
                    : WELSAVOLiveStates.OK;
                if (refusal == WELSAVOLiveStates.OK)
                {
                    Request(doctors.Where(d => d.IsOnline), false, cameraHardwareId, micHardwareId, speakerHardwareId);
                }
                return refusal;
            }
        }

        /// <summary>The helper picks the experts itself: the other doctors of the user's hospital who are online.</summary>
        public WELSAVOLiveStates RequestEmergencyConsultation(string cameraId, string micId, string speakerId)
        {
            lock (_locker)
            {
                var experts = _user == null ? null : Host.Data.Doctors.Where(d => d.OrganizationId == _user.OrganizationId && d.Id != _user.Id).ToList();
                var refusal = _user == null ? WELSAVOLiveStates.AccountUnauthenticated
                    : _state != WELSAVOLiveStates.Idle ? WELSAVOLiveStates.TalkIsBusy
                    : experts.Count == 0 ? WELSAVOLiveStates.ExpertsNotExist
                    : !experts.Any(d => d.IsOnline) ? WELSAVOLiveStates.ExpertsOfflineAll
                    : WELSAVOLiveStates.OK;
                if (refusal == WELSAVOLiveStates.OK)
                {
                    Request(experts.Where(d => d.IsOnline), true, cameraId, micId, speakerId);
                }
                return refusal;
            }
        }

        private void Request(IEnumerable<StandInDoctor> recipients, bool isEmergency, string cameraId, string micId, string speakerId)
        {
            Open(isEmergency, WELSAVOLiveStates.InitiatorRequestingChat, WELSAVOConsultationRoleType.Initiator);
            _members.AddRange(recipients.Select(d => Member(d, WELSAVOConsultationRoleType.Recipient)));
            Host.Record("ConsultationDevices", new[] { cameraId, micId, speakerId });
        }

        private void Open(bool isEmergency, WELSAVOLiveStates state, WELSAVOConsultationRoleType userRole)
        {
            _state = state;
            _isEmergency = isEmergency;
            _consultationId = $"L{++_lastId:D4}";
            _members.Clear();
            _members.Add(Member(_user, userRole));
        }

        private static WELSAVOConsultationMemberInfo Member(StandInDoctor doctor, WELSAVOConsultationRoleType role)
        {
            return new WELSAVOConsultationMemberInfo { Id = doctor.Id, Name = doctor.Name, RoleType = role };
        }

        public WELSAVOLiveStates CancelConsultationRequest(bool forceClosed) => Cancel(false);

        public WELSAVOLiveStates CancelEmergencyConsultation() => Cancel(true);

        private WELSAVOLiveStates Cancel(bool isEmergency)
        {
            lock (_locker)
            {
                if (_state != WELSAVOLiveStates.InitiatorRequestingChat || _isEmergency != isEmergency)
                {
                    return WELSAVOLiveStates.Failed;
                }
                EndConsultation();
                return WELSAVOLiveStates.OK;
            }
        }

        /// <summary>A doctor asks the user for a consultation (803), or for an emergency one (815).</summary>
        internal bool Arrive(string doctorId, bool isEmergency)
        {
            lock (_locker)
            {
                var doctor = Doctor(doctorId);
                if (_user == null || doctor == null || doctor == _user || _state != WELSAVOLiveStates.Idle)
                {
                    return false;
                }
                Open(isEmergency, WELSAVOLiveStates.ChatRequestArrived, WELSAVOConsultationRoleType.Recipient);
                _members.Insert(0, Member(doctor, WELSAVOConsultationRoleType.Initiator));
                if (isEmergency)
                {
                    Host.Notify(WELSAVONotificationType.WELSAVOConsultationEmergencyConsultationArrived, doctor.ToInfo());
                }
                else
                {
                    Host.Notify(WELSAVONotificationType.WELSAVOConsultationRequestArrived, Info(WELSAVOChatRole.Recipient));
                }
                return true;
            }
        }

        private WELSAVOConsultationInfo Info(WELSAVOChatRole role)
        {
            return new WELSAVOConsultationInfo { ConsultationId = _consultationId, ChatRole = role, ConsultationMemberInfos = _members.Select(m => (WELSAVOConsultationMemberInfo)m.Clone()).ToList() };
        }

        public WELSAVOLiveStates AcceptConsultation(string cameraHardwareId, string micHardwareId, string speakerHardwareId) => Answer(false, true, cameraHardwareId, micHardwareId, speakerHardwareId);

        public WELSAVOLiveStates RejectConsultation() => Answer(false, false);

        public WELSAVOLiveStates AcceptEmergencyConsultation(string cameraId, string micId, string speakerId) => Answer(true, true, cameraId, micId, speakerId);

        public WELSAVOLiveStates RejectEmergencyConsultation() => Answer(true, false);

        private WELSAVOLiveStates Answer(bool isEmergency, bool accept, params string[] devices)
        {
            lock (_locker)
            {
                if (_state != WELSAVOLiveStates.ChatRequestArrived || _isEmergency != isEmergency)
                {
                    return WELSAVOLiveStates.Failed;
                }
                if (!accept)
                {
                    EndConsultation();
                    return WELSAVOLiveStates.OK;
                }
                Host.Record("ConsultationDevices", devices);
                GoLive(WELSAVOChatRole.Recipient);
                return WELSAVOLiveStates.OK;
            }
        }

        /// <summary>A recipient of the user's request accepts (the session goes live) or rejects (814; idle once all rejected).</summary>
        internal bool AnsweredBy(string doctorId, bool accept)
        {
            lock (_locker)
            {
                var member = _members.FirstOrDefault(m => m.Id == doctorId && m.RoleType == WELSAVOConsultationRoleType.Recipient);
                if (_state != WELSAVOLiveStates.InitiatorRequestingChat || member == null || member.Status == WELSAVOLiveConsultationMemberStatus.Rejected)
                {
                    return false;
                }
                member.Status = accept ? WELSAVOLiveConsultationMemberStatus.Accepted : WELSAVOLiveConsultationMemberStatus.Rejected;
                if (accept)
                {
                    _members.RemoveAll(m => m.Status == WELSAVOLiveConsultationMemberStatus.Rejected);
                    GoLive(WELSAVOChatRole.Initiator);
                    return true;
                }
                Host.Notify(WELSAVONotificationType.WELSAVOConsultationRejectConsultationNotifyArrived, new WELSAVOConsultationSubscriberInfo { Id = member.Id, Name = member.Name });
                if (_members.All(m => m.RoleType != WELSAVOConsultationRoleType.Recipient || m.Status == WELSAVOLiveConsultationMemberStatus.Rejected))
                {
                    EndConsultation();
                }
                return true;
            }
        }

        /// <summary>Everyone joins (813), the sizes are announced (809, 811, 812; 806 and 810 per remote member) and frames flow.</summary>
        private void GoLive(WELSAVOChatRole role)
        {
            _state = WELSAVOLiveStates.RecipientAcceptted;
            _members.ForEach(m => m.Status = WELSAVOLiveConsultationMemberStatus.Joined);
            Host.Notify(WELSAVONotificationType.WELSAVOConsultationJoinConsultationNotifyArrived, Info(role));
            var video = Host.Data.ConsultationVideo;
            Host.Notify(WELSAVONotificationType.WELSAVOConsultationLocalImageSizeChanged, video.Local);
            Host.Notify(WELSAVONotificationType.WELSAVOConsultationUltrasoundImageSizeChanged, video.UltrasoundImage);
            Host.Notify(WELSAVONotificationType.WELSAVOConsultationUltrasoundCameraImageSizeChanged, video.UltrasoundCamera);
            Stream("PipeForConsultationLocalVideoFrameData", "LocalVideoImageTransferFolderForConsultation").Start(video.Local.Width, video.Local.Height);
            Stream("PipeForConsultationUltrasoundImageData", "UltrasoundImageImageTransferFolderForConsultation").Start(video.UltrasoundImage.Width, video.UltrasoundImage.Height);
            Stream("PipeForConsultationUltrasoundCameraData", "UltrasoundCameraImageTransferFolderForConsultation").Start(video.UltrasoundCamera.Width, video.UltrasoundCamera.Height);
            foreach (var member in _members.Where(m => m.Id != _user.Id))
            {
                StartRemote(member.Id);
            }
        }

        private ConsultationFrameStream Stream(string pipeName, string folderName)
        {
            if (!_streams.TryGetValue(pipeName, out var stream))
            {
                _streams[pipeName] = stream = new ConsultationFrameStream(pipeName, folderName);
            }
            return stream;
        }

        private void StartRemote(string userId)
        {
            var size = new WELSAVORemoteImageSize(Host.Data.ConsultationVideo.Remote.Width, Host.Data.ConsultationVideo.Remote.Height, userId);
            Host.Notify(WELSAVONotificationType.WELSAVOConsultationAddRemoteVideoPipe, size);
            Host.Notify(WELSAVONotificationType.WELSAVOConsultationRemoteImageSizeChanged, size);
            Stream(RemotePipe + userId, "RemoteVideoImageTransferFolderForConsultation_" + userId).Start(size.Width, size.Height);
        }

        /// <summary>
        /// Back to idle: frames stop. The library keeps its local and ultrasound channels open and
        /// ends the remote ones, so those are let go here too.
        /// </summary>
        private void EndConsultation()
        {
            foreach (var (name, stream) in _streams.Where(s => s.Key.StartsWith(RemotePipe)).ToList())
            {
                stream.Close();
                _streams.Remove(name);
            }
            foreach (var stream in _streams.Values)
            {
                stream.Stop();
            }
            _members.Clear();
            _board.Clear();
            _mutedUsers.Clear();
            _state = WELSAVOLiveStates.Idle;
        }

        public WELSAVOLiveStates HangupConsultation()
        {
            lock (_locker)
            {
                if (!IsLive)
                {
                    return WELSAVOLiveStates.Failed;
                }
                EndConsultation();
                return WELSAVOLiveStates.OK;
            }
        }

        internal bool HungUpByOther()
        {
            lock (_locker)
            {
                if (!IsLive)
                {
                    return false;
                }
                EndConsultation();
                Host.Notify(WELSAVONotificationType.WELSAVOConsultationDisconnected, (int)WELSAVOConsultationDisconnectedType.HangupByOther);
                return true;
            }
        }

        /// <summary>
        /// A doctor joins (Add), changes (Update) or leaves (Delete) the live session (804). Frames
        /// flow while a member is in; its channel stays until the session ends, as the library's does.
        /// </summary>
        internal bool MemberChanged(WELSAVOConsultationMemberInfo member)
        {
            lock (_locker)
            {
                var index = _members.FindIndex(m => m.Id == member?.Id);
                var isAdd = member?.OperationType == WELSAVOClientMessageOperationType.Add;
                if (!IsLive || member == null || member.Id == _user.Id || (isAdd ? index >= 0 || Doctor(member.Id) == null : index < 0))
                {
                    return false;
                }
                if (member.OperationType == WELSAVOClientMessageOperationType.Delete)
                {
                    _members.RemoveAt(index);
                    _streams[RemotePipe + member.Id].Stop();
                }
                else if (isAdd)
                {
                    _members.Add(member);
                }
                else
                {
                    _members[index] = member;
                }
                Host.Notify(WELSAVONotificationType.WELSAVOConsultationMemberChangedNotificationArrived, new WELSAVOConsultationMemberNotification { Members = new List<WELSAVOConsultationMemberInfo> { member } });
                if (isAdd)
                {
                    StartRemote(member.Id);
                }
                return true;
            }
        }

        internal bool RemoteImageSizeChanged(WELSAVORemoteImageSize size)
        {
            lock (_locker)
            {
                if (!IsLive || !_members.Any(m => m.Id == size.UserId))
                {
                    return false;
                }
                Host.Notify(WELSAVONotificationType.WELSAVOConsultationRemoteImageSizeChanged, size);
                _streams[RemotePipe + size.UserId].Start(size.Width, size.Height);
                return true;
            }
        }

        public WELSAVOLiveStates GetCurrentConsultationLiveStates() => _state;

        #endregion

        #region Interactive board

        public bool SendInteractiveBoardData(string jsonData)
        {
            lock (_locker)
            {
                if (!IsLive || string.IsNullOrEmpty(jsonData))
                {
                    return false;
                }
                _board.Add(new WELSAVOInteractiveBoardInfo { UserId = _user.Id, JsonData = jsonData });
                Host.Record("InteractiveBoard", _board);
                return true;
            }
        }

        public bool ClearInteractiveBoardData()
        {
            lock (_locker)
            {
                if (!IsLive)
                {
                    return false;
                }
                _board.Clear();
                Host.Record("InteractiveBoard", _board);
                return true;
            }
        }

        /// <summary>A member draws on the board (807), or clears it when jsonData is empty (808).</summary>
        internal bool BoardDrawnBy(string userId, string jsonData)
        {
            lock (_locker)
            {
                if (!IsLive || userId == _user.Id || _members.All(m => m.Id != userId))
                {
                    return false;
                }
                if (string.IsNullOrEmpty(jsonData))
                {
                    _board.Clear();
                    Host.Notify(WELSAVONotificationType.WELSAVOConsultationClearInteractiveBoardArrived);
                }
                else
                {
                    var info = new WELSAVOInteractiveBoardInfo { UserId = userId, JsonData = jsonData };
                    _board.Add(info);
                    Host.Notify(WELSAVONotificationType.WELSAVOConsultationInteractiveBoardInfoArrived, info);
                }
                return true;
            }
        }

        #endregion

        #region Records

        public bool ApplyConsultationRecord(WELSAVOConsultationRecord welsavoConsultationRecord) => AddRecord(welsavoConsultationRecord, WELSAVOConsultationState.Unhandled);

        public bool ArrangeConsultationRecord(WELSAVOConsultationRecord welsavoConsultationRecord) => AddRecord(welsavoConsultationRecord, WELSAVOConsultationState.Handled);

        /// <summary>Applied records wait for the expert (Unhandled); arranged ones need no approval (Handled).</summary>
        private bool AddRecord(WELSAVOConsultationRecord record, WELSAVOConsultationState state)
        {
            lock (_locker)
            {
                if (_user == null || record == null || Doctor(record.ExpertId) == null)
                {
                    return false;
                }
                record.Id = $"C{++_lastId:D4}";
                record.State = state;
                record.OrganizationId = _user.OrganizationId;
                _records.Add(record);
                NotifyRecords(WELSAVOClientMessageOperationType.Add, record);
                return true;
            }
        }

        private static void NotifyRecords(WELSAVOClientMessageOperationType operation, params WELSAVOConsultationRecord[] records)
        {
            Host.Notify(WELSAVONotificationType.WELSAVOConsultationRecordsChanged, new WELSAVOConsultationRecordCollectionChangedArgs { OperationType = operation, Records = records.ToList() });
        }

        public bool UpdateConsultationRecord(WELSAVOConsultationRecord consultationRecord)
        {
            lock (_locker)
            {
                var index = _records.FindIndex(r => r.Id == consultationRecord?.Id);
                if (index < 0)
                {
                    return false;
                }
                consultationRecord.OrganizationId = _records[index].OrganizationId;
                _records[index] = consultationRecord;
                Host.Notify(WELSAVONotificationType.WELSAVOConsultationRecordUpdated, consultationRecord);
                return true;
            }
        }

        public bool DeleteConsultationRecord(string consultationId)
        {
            lock (_locker)
            {
                var record = _records.FirstOrDefault(r => r.Id == consultationId);
                if (record == null)
                {
                    return false;
                }
                _records.Remove(record);
                _reportImages.Remove(consultationId);
                NotifyRecords(WELSAVOClientMessageOperationType.Delete, record);
                return true;
            }
        }

        /// <summary>Only a record the expert has not handled yet can be withdrawn.</summary>
        public bool WithDrawConsultationRecord(string consultationId)
        {
            lock (_locker)
            {
                var record = _records.FirstOrDefault(r => r.Id == consultationId);
                if (record?.State != WELSAVOConsultationState.Unhandled)
                {
                    return false;
                }
                record.State = WELSAVOConsultationState.Withdrawn;
                Host.Notify(WELSAVONotificationType.WELSAVOConsultationRecordUpdated, record);
                return true;
            }
        }

        /// <summary>The expert's side changes a record's state, with the report's images when it reports (801).</summary>
        internal bool RecordChanged(string consultationId, WELSAVOConsultationState state, List<byte[]> reportImages)
        {
            lock (_locker)
            {
                var record = _records.FirstOrDefault(r => r.Id == consultationId);
                if (record == null)
                {
                    return false;
                }
                record.State = state;
                if (reportImages?.Count > 0)
                {
                    _reportImages[consultationId] = reportImages;
                }
                Host.Notify(WELSAVONotificationType.WELSAVOConsultationRecordUpdated, record);
                return true;
            }
        }

        public void SetCurrentConsultationRecord(string consultationId)
        {
            lock (_locker)
            {
                _currentRecordId = consultationId;
            }
        }

        public IEnumerable<byte[]> GetCurrentConsultationRecordReportImage()
        {
            lock (_locker)
            {
                return _currentRecordId != null && _reportImages.TryGetValue(_currentRecordId, out var images) ? images : new List<byte[]>();
            }
        }

        /// <summary>The page of the records that pass the filter, in the order kept, comes back as 802 (Add).</summary>
        public bool GetConsultationRecordList(int startIndex, int pageSize, WELSAVOConsultationRecordFilter consultationRecordFilter)
        {
            lock (_locker)
            {
                if (_user == null || startIndex < 0 || pageSize <= 0)
                {
                    return false;
                }
                var filter = consultationRecordFilter ?? new WELSAVOConsultationRecordFilter();
                var page = _records.Where(r => (filter.State == null || r.State == filter.State)
                        && (filter.StartTime == null || r.AppointmentTime >= filter.StartTime)
                        && (filter.EndTime == null || r.AppointmentTime <= filter.EndTime))
                    .Skip(startIndex).Take(pageSize).ToArray();
                NotifyRecords(WELSAVOClientMessageOperationType.Add, page);
                return true;
            }
        }

        #endregion

        #region Patient, web page and the front end (Flutter)

        public bool UpdatePatientPairInfo(WELSAVOPatientPairInfo welsavoPatientPairInfo)
        {
            lock (_locker)
            {
                if (string.IsNullOrEmpty(welsavoPatientPairInfo?.ConsultationId))
                {
                    return false;
                }
                _patientPairs[welsavoPatientPairInfo.ConsultationId] = welsavoPatientPairInfo;
                return true;
            }
        }

        public string GetConsultationUrl()
        {
            var id = _state == WELSAVOLiveStates.Idle ? null : _consultationId;
            return id == null ? Host.Data.ConsultationUrl : $"{Host.Data.ConsultationUrl}/{id}";
        }

        private static WELSAVOResultInfoDTO Result(bool isSuccess, string message = null) => new WELSAVOResultInfoDTO { IsSuccess = isSuccess, Message = message };

        /// <summary>The front end starts a web consultation: the host is asked to open its page (819).</summary>
        public WELSAVOResultInfoDTO StartLiveConsultationFromFlutter(WELSAVOLiveConsultationRequestDTO welsavoLiveConsultationRequestDTO)
        {
            var code = welsavoLiveConsultationRequestDTO?.ConsultationCode;
            if (string.IsNullOrEmpty(code))
            {
                return Result(false, "no consultation code");
            }
            var url = $"{Host.Data.ConsultationUrl}/{code}";
            Host.Notify(WELSAVONotificationType.WELSAVOConsultationStartWebConsultation, url);
            return Result(true, url);
        }

        /// <summary>The user moves to another live room; its patient is the one paired with that consultation (822).</summary>
        public WELSAVOResultInfoDTO ChangeLiveConsultationFromFlutter(WELSAVOChangeLiveConsultationDTO welsavoChangeLiveConsultationDTO)
        {
            lock (_locker)
            {
                var code = welsavoChangeLiveConsultationDTO?.ConsultationCode;
                if (!IsLive || string.IsNullOrEmpty(code))
                {
                    return Result(false, "no live consultation");
                }
                _consultationId = code;
                FISvCloudExamInfo patient = null;
                if (_patientPairs.TryGetValue(code, out var pair))
                {
                    patient = new FISvCloudExamInfo(new WELSAVOPatientScanInfo { PatientId = pair.PatientIdInUSMachine }, new WELSAVOExamPairInfo(pair.ExamIdInUSMachine, pair.PatientIdInUSMachine, code, null), null);
                }
                Host.Notify(WELSAVONotificationType.WELSAVOConsultationChangeLiveConsultationEvent, new WELSAVOChangeLiveConsultationResult(code, patient));
                return Result(true);
            }
        }

        public WELSAVOResultInfoDTO SwitchToLocalPatientFromFlutter(WELSAVOSwitchToLocalPatientRequestDTO welsavoSwitchToLocalPatientRequestDTO)
        {
            if (welsavoSwitchToLocalPatientRequestDTO?.PatientInfo == null)
            {
                return Result(false, "no patient");
            }
            Host.Notify(WELSAVONotificationType.WELSAVOConsultationSwitchToLocalPatient, welsavoSwitchToLocalPatientRequestDTO.PatientInfo);
            return Result(true);
        }

        /// <summary>The front end stops or resumes a member's video; the host gets the muted list (816).</summary>
        public WELSAVOResultInfoDTO SwitchVideoPlayFromFlutter(WELSAVOSwtichVideoPlayDTO welsavoVideoPlayChangedDTO)
        {
            lock (_locker)
            {
                var userId = welsavoVideoPlayChangedDTO?.UserId;
                if (!IsLive || _members.All(m => m.Id != userId))
                {
                    return Result(false, "no such member");
                }
                if (welsavoVideoPlayChangedDTO.IsPlay)
                {
                    _mutedUsers.Remove(userId);
                }
                else
                {
                    _mutedUsers.Add(userId);
                }
                Host.Notify(WELSAVONotificationType.WELSAVOConsultationMuteVideoUserListNotifyArrived, _mutedUsers.ToList());
                return Result(true);
            }
        }

        public WELSAVOResultInfoDTO OperateSoftKeyBoard(WELSAVOControlPositionInfo welsavoPositionInfo)
        {
            if (welsavoPositionInfo == null)
            {
                return Result(false, "no position");
            }
            Host.Notify(WELSAVONotificationType.WELSAVOConsultationSoftKeyBoardEvent, welsavoPositionInfo);
            return Result(true);
        }

        public WELSAVOResultInfoDTO SwitchToFlyinsonoPage()
        {
            Host.Notify(WELSAVONotificationType.WELSAVOConsultationSwitchToFlyinsonoPageEvent);
            return Result(true);
        }

        public WELSAVOResultInfoDTO SendFlutterLiveConsultationInfo(WELSAVOFlutterLiveConsultationInfo welsavoFlutterLiveConsultationInfo) => throw new NotSupportedException();

        public WELSAVOResultInfoDTO HangupLiveConsultationFromFlutter(WELSAVOHangupLiveConsultationDTO welsavoHangupLiveConsultationDTO) => throw new NotSupportedException();

        public WELSAVOResultInfoDTO LiveConsultationMemberChangedFromFlutter(WELSAVOConsultationMemberChangeDTO welsavoConsultationMemberChangeDTO) => throw new NotSupportedException();

        public WELSAVOResultInfoDTO ReceiveWhiteBoardDataFromFlutter(WELSAVOWhiteBoardDataDTO welsavoWhiteBoardDataDTO) => throw new NotSupportedException();

        public WELSAVOResultInfoDTO StartOnlyForRtmpPushingFromFlutter(WELSAVOStartOnlyForRtmpPushingDTO welsavoStartOnlyForRtmpPushingDTO) => throw new NotSupportedException();

        public WELSAVOResultInfoDTO StopOnlyForRtmpPushingFromFlutter() => throw new NotSupportedException();

        public WELSAVOResultInfoDTO ChangeConsultationCodeOnlyForRtmpPushingFromFlutter(WELSAVOChangeLiveConsultationDTO welsavoChangeLiveConsultationDTO) => throw new NotSupportedException();

        public WELSAVOLiveConsultationState CheckLiveConsultationState() => throw new NotSupportedException();

        public WELSAVOResultInfoDTO InformUserStatusFormFlutter(WELSAVOUserLoginStatusArgs userLoginStatusArgs) => throw new NotSupportedException();

        #endregion
    }
}
