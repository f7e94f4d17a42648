/*
 * Runs consultation scenarios on both Windows and Android. The Consult fixture enables the library
 * and logs on with consultation switched on. It turns each consultation event into a short text
 * line and counts well-formed video frames by kind. The far side acts through S.Control and the
 * front end through a JSON-RPC IConsultationService client. Each test waits with Take for the line
 * it expects, which removes it, so a later Take needs a fresh event.
 */
using System.Collections.Concurrent;
using System.Text.Json;
using JsonRpcLite.Network;
using JsonRpcLite.Rpc;
using MelmeNix.Connect;
using MelmeNix.Consultation;
using MelmeNix.Hardware;
using MelmeNix.LiveVideo;
using MelmeNix.Lorvizo;
using static MelmeNix.Consultation.WELSAVOLiveStates;

namespace MelmeNix.Tests;

/// <summary>J25–J32: consultation on both platforms; the far side is played through the stand-in's own service, the front end through its ConsultationService.</summary>
public class ConsultationTests
{
    /// <summary>
    /// Each theory runs once per platform.
    /// </summary>
    public static TheoryData<WELSAVOPlatform> Platforms => new() { WELSAVOPlatform.Windows, WELSAVOPlatform.Android };

    [Theory, MemberData(nameof(Platforms))]
    public void LogInLogOffAndScanLogIn(WELSAVOPlatform platform)
    {
        // No account is given, so no one is logged in yet and each log-in outcome is seen through
        // a Status line.
        using var t = new Consult(platform, null);
        t.C.Login("wang", "bad");
        t.Take("Status WrongPassword");
        t.C.Login("nobody", "wang01");
        t.Take("Status WrongAccount");
        t.C.Login("wang", "wang01");
        // A good log-in reports user D01 with IsScanLogin False.
        t.Take("Status Logon D01 False");
        t.C.Logoff();
        t.Take("Status Logoff");
        var qr = t.C.GetQRCodeInfoForScanLogin();
        Assert.Contains("SN-001", qr);
        // Scan log-in must reject QR text changed even by one appended character. The exact text
        // must succeed, logging in as D02 with IsScanLogin True.
        Assert.False(t.S.Control.ConsultationScanLogin(qr + "x", "chen"));
        Assert.True(t.S.Control.ConsultationScanLogin(qr, "chen"));
        t.Take("Status Logon D02 True");
    }

    [Theory, MemberData(nameof(Platforms))]
    public void RequestAnswerHangUpAndEvents(WELSAVOPlatform platform)
    {
        using var t = new Consult(platform, "wang");
        var c = t.C;
        // An unknown recipient is refused at once with FriendsAccountIsNotExsiting.
        Assert.Equal(FriendsAccountIsNotExsiting, t.Request("D09"));
        Assert.Equal(OK, t.Request("D02"));
        Assert.Equal(InitiatorRequestingChat, c.GetCurrentConsultationLiveStates());
        Assert.Equal(OK, c.CancelConsultationRequest());
        Assert.Equal(Idle, c.GetCurrentConsultationLiveStates());
        Assert.Equal(OK, t.Request("D02"));
        // A rejection from the far side raises Reject and brings the state back to Idle.
        Assert.True(t.S.Control.ConsultationAnsweredBy("D02", false));
        t.Take("Reject D02");
        Assert.Equal(Idle, c.GetCurrentConsultationLiveStates());

        Assert.Equal(OK, t.Request("D02"));
        Assert.True(t.S.Control.ConsultationAnsweredBy("D02", true));
        // Acceptance raises Join listing the user first, then the accepting doctor.
        t.Take("Join D01,D02");
        Assert.True(c.IsConsulting());
        Assert.True(t.S.Control.ConsultationMemberChanged(new WELSAVOConsultationMemberInfo { Id = "D04", Name = "Dr. Liu" }));
        t.Take("Member Add D04");
        // The front end stops D04's video, and the library is expected to report D04 through
        // MuteVideoUserListNotifyArrived.
        Assert.True(t.Flutter.SwitchVideoPlayFromFlutter(new WELSAVOSwtichVideoPlayDTO { UserId = "D04", IsPlay = false }).IsSuccess);
        t.Take("Muted D04");
        Assert.Equal(OK, c.HangupConsultation());
        Assert.False(c.IsConsulting());

        Assert.True(t.S.Control.ConsultationRequestFrom("D02", false));
        // For an incoming request the line lists the requester first, then the user.
        t.Take("Request D02,D01");
        Assert.Equal(ChatRequestArrived, c.GetCurrentConsultationLiveStates());
        Assert.Equal(OK, c.RejectConsultation());
        Assert.True(t.S.Control.ConsultationRequestFrom("D04", false));
        t.Take("Request D04,D01");
        // Accepting passes the devices from settings. The helper records their ids, checked at the
        // end as the cam1, mic1 and spk1 set by the fixture.
        Assert.Equal(OK, t.WithDevices(c.AcceptConsultation));
        Assert.Equal(RecipientAcceptted, c.GetCurrentConsultationLiveStates());
        Assert.True(t.S.Control.ConsultationHungUpByOther());
        // A hang-up from the far side ends the consultation with HangupByOther.
        t.Take("Disconnected HangupByOther");
        Assert.False(c.IsConsulting());
        Assert.Equal("[\"cam1\",\"mic1\",\"spk1\"]", t.S.Control.Recorded("ConsultationDevices").Last());
    }

    [Theory, MemberData(nameof(Platforms))]
    public void EmergencyRequestedCancelledArrivingAcceptedRejected(WELSAVOPlatform platform)
    {
        using var t = new Consult(platform, "wang");
        var c = t.C;
        // The emergency request names no recipient, yet D02's acceptance joins it as in an
        // ordinary request.
        Assert.Equal(OK, t.WithDevices(c.RequestEmergencyConsultation));
        Assert.Equal(InitiatorRequestingChat, c.GetCurrentConsultationLiveStates());
        Assert.Equal(OK, c.CancelEmergencyConsultation());
        Assert.Equal(OK, t.WithDevices(c.RequestEmergencyConsultation));
        Assert.True(t.S.Control.ConsultationAnsweredBy("D02", true));
        t.Take("Join D01,D02");
        Assert.Equal(OK, c.HangupConsultation());

        // With isEmergency true the arrival comes as EmergencyConsultationRequestArrived, not as
        // an ordinary request.
        Assert.True(t.S.Control.ConsultationRequestFrom("D02", true));
        t.Take("Emergency D02");
        Assert.Equal(OK, c.RejectEmergencyConsultation());
        Assert.Equal(Idle, c.GetCurrentConsultationLiveStates());
        Assert.True(t.S.Control.ConsultationRequestFrom("D02", true));
        t.Take("Emergency D02");
        Assert.Equal(OK, t.WithDevices(c.AcceptEmergencyConsultation));
        Assert.True(c.IsConsulting());
    }

    [Theory, MemberData(nameof(Platforms))]
    public void RecordsAppliedChangedAndReported(WELSAVOPlatform platform)
    {
        using var t = new Consult(platform, "wang");
        var c = t.C;
        // Ids are given out in sequence: application i, counted from 0, becomes C000{i+1}, so the
        // loop yields C0001 to C0003.
        for (var i = 0; i < 3; i++)
        {
            Assert.True(c.ApplyConsultationRecord(new WELSAVOConsultationRecord { PatientName = $"P{i}", ExpertId = "D02", AppointmentTime = DateTime.Today.AddDays(i) }));
            t.Take($"Records Add C000{i + 1}");
        }
        // D09 is no expert, so the application is refused. The next record still gets C0004.
        Assert.False(c.ApplyConsultationRecord(new WELSAVOConsultationRecord { ExpertId = "D09" }));
        Assert.True(c.ArrangeConsultationRecord(new WELSAVOConsultationRecord { PatientName = "P3", ExpertId = "D04" }));
        t.Take("Records Add C0004");
        // Page 1 of size 2 among Unhandled records is expected to hold C0002 and C0003.
        Assert.True(c.GetConsultationRecordList(new WELSAVOConsultationRecordFilter { State = WELSAVOConsultationState.Unhandled }, 1, 2));
        t.Take("Records Add C0002,C0003");
        Assert.True(c.WithDrawConsultationRecord("C0001"));
        t.Take("Record C0001 Withdrawn");
        // The arranged record C0004 cannot be withdrawn, unlike the applied C0001.
        Assert.False(c.WithDrawConsultationRecord("C0004"));
        Assert.True(c.UpdateConsultationRecord(new WELSAVOConsultationRecord { Id = "C0002", PatientName = "P1b", State = WELSAVOConsultationState.Started }));
        t.Take("Record C0002 Started");
        Assert.True(c.DeleteConsultationRecord("C0003"));
        t.Take("Records Delete C0003");
        // A second delete of the same id fails.
        Assert.False(c.DeleteConsultationRecord("C0003"));
        // The far side reports C0004 with one image. Once C0004 is made current, the image must
        // come back byte for byte.
        Assert.True(t.S.Control.ConsultationRecordChanged("C0004", WELSAVOConsultationState.ReportUploaded, new List<byte[]> { new byte[] { 1, 2, 3 } }));
        t.Take("Record C0004 ReportUploaded");
        c.SetCurrentConsultationRecord("C0004");
        Assert.Equal(new byte[] { 1, 2, 3 }, Assert.Single(c.GetCurrentConsultationRecordReportImage()));
    }

    [Fact]
    public void RecordCompareGroupsByStateThenDate()
    {
        // Builds a record whose appointment is the given days and hours after today's midnight.
        WELSAVOConsultationRecord R(string id, WELSAVOConsultationState state, int days, int hours = 0) =>
            new() { Id = id, State = state, AppointmentTime = DateTime.Today.AddDays(days).AddHours(hours) };
        var records = new List<WELSAVOConsultationRecord>
        {
            R("ignored", WELSAVOConsultationState.Ignored, 0), R("withdrawn", WELSAVOConsultationState.Withdrawn, 0, 10),
            R("future", WELSAVOConsultationState.Handled, 3), R("past", WELSAVOConsultationState.Handled, -2),
            R("soon", WELSAVOConsultationState.Started, 1), R("todayEarly", WELSAVOConsultationState.Handled, 0, 8),
            R("todayLate", WELSAVOConsultationState.Handled, 0, 17),
        };
        // Expected order: records not due today by ascending date, Handled and Started mixed, then
        // today's records latest first, then Withdrawn, then Ignored.
        records.Sort(new ConsultationRecordCompare());
        Assert.Equal(new[] { "past", "soon", "future", "todayLate", "todayEarly", "withdrawn", "ignored" }, records.Select(r => r.Id));
        var unhandled = R("unhandled", WELSAVOConsultationState.Unhandled, 0);
        var withdrawn = R("withdrawn", WELSAVOConsultationState.Withdrawn, 0);
        // Both input orders are tried, so Unhandled coming before Withdrawn at the same time
        // cannot merely be the input order kept.
        foreach (var pair in new[] { new List<WELSAVOConsultationRecord> { unhandled, withdrawn }, new List<WELSAVOConsultationRecord> { withdrawn, unhandled } })
        {
            pair.Sort(new ConsultationRecordCompare());
            Assert.Equal(new[] { "unhandled", "withdrawn" }, pair.Select(r => r.Id));
        }
    }

    [Theory, MemberData(nameof(Platforms))]
    public void RecordListPagingIsCorrected(WELSAVOPlatform platform)
    {
        using var t = new Consult(platform, "wang");
        // This makes 31 records, one more than the 30 the corrected page is expected to hold.
        for (var i = 0; i < 31; i++)
        {
            Assert.True(t.C.ApplyConsultationRecord(new WELSAVOConsultationRecord { ExpertId = "D02" }));
        }
        // A null filter, page -5 and size 0 are expected to be corrected to a first page of 30.
        Assert.True(t.C.GetConsultationRecordList(null!, -5, 0));
        // The $ that ends each Records line makes this check exact. Without it, a list going on to
        // C0031 would also start with this text.
        t.Take("Records Add " + string.Join(",", Enumerable.Range(1, 30).Select(i => $"C{i:D4}")) + "$");
    }

    [Theory, MemberData(nameof(Platforms))]
    public void HospitalAndItsExperts(WELSAVOPlatform platform)
    {
        using var t = new Consult(platform, "wang");
        var hospital = t.C.GetHospitalInfo();
        Assert.Equal(("H01", "North Hospital"), (hospital.Id, hospital.Name));
        // Experts of H01 come with their online flags, D02 online and D03 not, while an unknown
        // hospital gives an empty list.
        Assert.Equal(new[] { "D02 True", "D03 False" }, t.C.GetExperts(hospital.Id).Select(d => $"{d.Id} {d.IsOnline}"));
        Assert.Empty(t.C.GetExperts("H09"));
    }

    [Theory, MemberData(nameof(Platforms))]
    public void BoardSentClearedAndArriving(WELSAVOPlatform platform)
    {
        using var t = Consult.Live(platform);
        Assert.True(t.C.SendInteractiveBoardData("{\"line\":[1,2]}"));
        // The helper records board data as a JSON array of WELSAVOInteractiveBoardInfo. The sent
        // text must come back as the JsonData of its first element.
        Assert.Equal("{\"line\":[1,2]}", JsonSerializer.Deserialize<WELSAVOInteractiveBoardInfo[]>(t.S.Control.Recorded("InteractiveBoard").Last())![0].JsonData);
        Assert.True(t.C.ClearInteractiveBoardData());
        // Clearing records an empty array.
        Assert.Equal("[]", t.S.Control.Recorded("InteractiveBoard").Last());
        Assert.True(t.S.Control.ConsultationBoardDrawnBy("D02", "{\"dot\":3}"));
        t.Take("Board D02 {\"dot\":3}");
        // Empty data from the far side must raise ClearInteractiveBoardArrived instead of
        // InteractiveBoardInfoArrived.
        Assert.True(t.S.Control.ConsultationBoardDrawnBy("D02", ""));
        t.Take("BoardCleared");
        Assert.Equal(OK, t.C.HangupConsultation());
        // Once hung up, sending board data fails.
        Assert.False(t.C.SendInteractiveBoardData("{}"));
    }

    [Theory, MemberData(nameof(Platforms))]
    public void FramesOfTheAnnouncedSizesWhileLive(WELSAVOPlatform platform)
    {
        using var t = Consult.Live(platform);
        Assert.True(t.S.Control.ConsultationMemberChanged(new WELSAVOConsultationMemberInfo { Id = "D04", Name = "Dr. Liu" }));
        // D041's frames are its own, though its id begins with D04.
        Assert.True(t.S.Control.ConsultationMemberChanged(new WELSAVOConsultationMemberInfo { Id = "D041", Name = "Dr. Sun" }));
        // Each kind is a key prefix as Frame builds it, e.g. "Remote 128x96 D04 Dr. Liu".
        // Ultrasound and camera frames have no member, so their keys end after the size.
        foreach (var kind in new[] { "Local 160x120 D01", "Remote 128x96 D02", "Remote 128x96 D04 Dr. Liu", "Remote 128x96 D041 Dr. Sun", "Ultrasound 200x150", "Camera 96x72" })
        {
            Assert.True(StandIn.WaitFor(() => t.FrameCount(kind) > 0), kind);
        }
        // After D04 announces 96x64, its frames must arrive at that size.
        Assert.True(t.S.Control.ConsultationRemoteImageSizeChanged("D04", 96, 64));
        Assert.True(StandIn.WaitFor(() => t.FrameCount("Remote 96x64 D04") > 0));
        Assert.Equal(OK, t.C.HangupConsultation());
        // The first pause lets frames already under way arrive. The total must then stay unchanged
        // for a further 600 ms, showing frames stopped after hang-up.
        Thread.Sleep(500);
        var count = t.FrameCount("");
        Thread.Sleep(600);
        Assert.Equal(count, t.FrameCount(""));
    }

    [Theory, MemberData(nameof(Platforms))]
    public void MemberUpdateAndDeleteRuleRemoteFrames(WELSAVOPlatform platform)
    {
        using var t = Consult.Live(platform);
        // Update operations on D02 carry a new display name, which must appear in the remote frame
        // keys.
        WELSAVOConsultationMemberInfo Chen(string name) => new() { Id = "D02", Name = name, OperationType = WELSAVOClientMessageOperationType.Update };
        Assert.True(t.S.Control.ConsultationMemberChanged(Chen("Dr. Chen, chief")));
        Assert.True(StandIn.WaitFor(() => t.FrameCount("Remote 128x96 D02 Dr. Chen, chief") > 0));
        // A raw notification from the far side, which the test expects to yield "Member Delete
        // D02".
        t.S.Control.Notify(804, "{\"Members\":[{\"Id\":\"D02\",\"OperationType\":2}]}");
        t.Take("Member Delete D02");
        Thread.Sleep(300);
        // After the deletion, remote frames must stop while local frames keep coming.
        var remote = t.FrameCount("Remote");
        var local = t.FrameCount("Local");
        Thread.Sleep(500);
        Assert.Equal(remote, t.FrameCount("Remote"));
        Assert.True(t.FrameCount("Local") > local);
        // An Update for the deleted member restarts its remote frames under the new name.
        Assert.True(t.S.Control.ConsultationMemberChanged(Chen("Dr. Chen, back")));
        Assert.True(StandIn.WaitFor(() => t.FrameCount("Remote 128x96 D02 Dr. Chen, back") > 0));
    }

    [Theory, MemberData(nameof(Platforms))]
    public void PatientPairUrlAndFrontEndEvents(WELSAVOPlatform platform)
    {
        using var t = Consult.Live(platform);
        var f = t.Flutter;
        // The URL uses port 9100 and ends with the live consultation's id L0001.
        Assert.Equal("http://127.0.0.1:9100/consultation/L0001", t.C.GetConsultationUrl());
        Assert.True(t.C.UpdatePatientPairInfo(new WELSAVOPatientPairInfo { ConsultationId = "L0009", PatientIdInUSMachine = "P-7", ExamIdInUSMachine = "E-7" }));
        // Changing to L0009 from the front end raises ChangeLiveConsultationEvent with patient
        // P-7, paired with L0009 just above.
        Assert.True(f.ChangeLiveConsultationFromFlutter(new WELSAVOChangeLiveConsultationDTO { ConsultationCode = "L0009" }).IsSuccess);
        t.Take("Room L0009 P-7");
        // Starting L0009 from the front end raises StartWebConsultationEvent with that
        // consultation's URL.
        f.StartLiveConsultationFromFlutter(new WELSAVOLiveConsultationRequestDTO { ConsultationCode = "L0009" });
        t.Take("Web http://127.0.0.1:9100/consultation/L0009");
        f.OperateSoftKeyBoard(new WELSAVOControlPositionInfo { IsShow = true, X = 12 });
        t.Take("Keyboard True 12");
        f.SwitchToFlyinsonoPage();
        t.Take("FlyinsonoPage");
        // The exam info wraps the patient scan info, and only its PatientId reaches the event
        // line.
        f.SwitchToLocalPatientFromFlutter(new WELSAVOSwitchToLocalPatientRequestDTO { PatientInfo = new FISvCloudExamInfo(new WELSAVOPatientScanInfo { PatientId = "P-8" }, null!, null) });
        t.Take("Patient P-8");
    }

    /// <summary>The library enabled and logged on with consultation on, its events written down as text, frames counted by kind.</summary>
    private sealed class Consult : IDisposable
    {
        /// <summary>
        /// Event lines are read and written under this list's lock, because handlers may run on
        /// other threads.
        /// </summary>
        private readonly List<string> _events = new();
        private readonly JsonRpcClient _flutterClient = new();
        /// <summary>
        /// Frame count per key, updated from frame event handlers.
        /// </summary>
        private readonly ConcurrentDictionary<string, int> _frames = new();
        public StandIn S { get; }
        public IFISConsultation C { get; }
        public IConsultationService Flutter { get; }

        public Consult(WELSAVOPlatform platform, string? account)
        {
            // From here on S must be disposed if setup fails, which the catch does before
            // rethrowing.
            S = StandIn.Enable(platform);
            try
            {
                WELSAVO.WELSAVOSettingsInfo.ConsultationEnabled = true;
                // The fixed device ids cam1, mic1 and spk1 are what WithDevices passes on and the
                // helper records.
                WELSAVO.WELSAVOSettingsInfo.ConsultationConfiguration = new ConsultationConfiguration
                {
                    ConsultationCameraInfo = new WELSAVOCameraInfo("cam1", "Camera", ["hw-cam1"], []),
                    ConsultationMicInfo = new WELSAVOMicInfo("mic1", "Mic", ["hw-mic1"], 50),
                    ConsultationSpeakerInfo = new WELSAVOSpeakerInfo("spk1", "Speaker", ["hw-spk1"], 50),
                };
                WELSAVO.SaveSettings();
                Assert.Equal(DeviceStatus.Logon, S.Logon());
                // The consultation feature may appear after logon returns, hence the wait.
                Assert.True(StandIn.WaitFor(() => S.Proxy!.GetWELSAVOConsultation() != null));
                C = S.Proxy!.GetWELSAVOConsultation();
                // The front end's JSON-RPC client is disposed with the fixture.
                _flutterClient.UseEngine(new JsonRpcHttpClientEngine("http://127.0.0.1:8090/"));
                Flutter = _flutterClient.CreateProxy<IConsultationService>();
                C.UserStatusChanged += (_, e) => Add($"Status {e.Status} {e.UserId} {e.IsScanLogin}");
                C.ConsultationRequestArrived += (_, e) => Add($"Request {Ids(e.ConsultationMemberInfos)}");
                C.JoinConsultationNotifyArrived += (_, e) => Add($"Join {Ids(e.ConsultationMemberInfos)}");
                C.RejectConsultationNotifyArrived += (_, e) => Add($"Reject {e.Id}");
                C.ConsultationMemberChangedNotificationArrived += (_, e) => Add($"Member {e.Members[0].OperationType} {e.Members[0].Id}");
                C.ConsultationDisconnected += (_, e) => Add($"Disconnected {e}");
                C.MuteVideoUserListNotifyArrived += (_, e) => Add($"Muted {string.Join(",", e)}");
                C.EmergencyConsultationRequestArrived += (_, e) => Add($"Emergency {e.Id}");
                // Records lines end with $, so Take can demand an exact id list.
                C.ConsultationRecordsChanged += (_, e) => Add($"Records {e.OperationType} {Ids(e.Records.Select(r => r.Id))}$");
                C.ConsultationRecordUpdated += (_, e) => Add($"Record {e.Id} {e.State}");
                C.InteractiveBoardInfoArrived += (_, e) => Add($"Board {e.UserId} {e.JsonData}");
                C.ClearInteractiveBoardArrived += (_, _) => Add("BoardCleared");
                C.StartWebConsultationEvent += (_, e) => Add($"Web {e}");
                C.IsShowSoftKeyBoardEvent += (_, e) => Add($"Keyboard {e.IsShow} {e.X}");
                C.SwitchToFlyinsonoPage += (_, _) => Add("FlyinsonoPage");
                C.ChangeLiveConsultationEvent += (_, e) => Add($"Room {e.ConsultationId} {e.PatientInfo?.PatientScanInfo?.PatientId}");
                C.SwitchToLocalPatientEvent += (_, e) => Add($"Patient {e.PatientScanInfo?.PatientId}");
                // Video handlers go through Frame, which counts only well-formed frames.
                C.ConsultationLocalVideoFrameArrived += (_, e) => Frame("Local", e.VideoFrameData, e.ConsultationMemberInfo);
                C.ConsultationRemoteVideoFrameArrived += (_, e) => Frame("Remote", e.VideoFrameData, e.ConsultationMemberInfo);
                C.ConsultationUltrasoundImageFrameArrived += (_, e) => Frame("Ultrasound", e, null);
                C.ConsultationUltrasoundCameraFrameArrived += (_, e) => Frame("Camera", e, null);
                if (account != null)
                {
                    // The password is the account followed by 01, e.g. wang01, as in the log-in
                    // test.
                    C.Login(account, account + "01");
                    // Waits for the Logon status so every test starts logged in, and removes its
                    // line.
                    Take("Status Logon");
                }
            }
            catch
            {
                S.Dispose();
                throw;
            }
        }

        /// <summary>Logged on as Dr. Wang (D01), live with Dr. Chen (D02) who accepted the request.</summary>
        public static Consult Live(WELSAVOPlatform platform)
        {
            // The constructor cleans up its own failures, so this catch only covers a failed
            // request or join.
            var t = new Consult(platform, "wang");
            try
            {
                Assert.Equal(OK, t.Request("D02"));
                Assert.True(t.S.Control.ConsultationAnsweredBy("D02", true));
                t.Take("Join D01,D02");
                return t;
            }
            catch
            {
                t.Dispose();
                throw;
            }
        }

        private static string Ids(IEnumerable<WELSAVOConsultationMemberInfo> members) => Ids(members.Select(m => m.Id));

        private static string Ids(IEnumerable<string> ids) => string.Join(",", ids);

        private void Add(string text)
        {
            lock (_events) _events.Add(text);
        }

        private void Frame(string kind, WELSAVOVideoFrameData frame, WELSAVOConsultationMemberInfo? member)
        {
            // A frame counts only if its data holds exactly four bytes per pixel and its fourth
            // byte is 255; e.g. 128x96 needs 128*96*4 = 49152 bytes.
            if (frame.Data.Length == frame.Width * frame.Height * 4 && frame.Data[3] == 255)
            {
                // The key is kind, size, id and name. TrimEnd drops the trailing spaces left when
                // member is null.
                _frames.AddOrUpdate($"{kind} {frame.Width}x{frame.Height} {member?.Id} {member?.Name}".TrimEnd(), 1, (_, n) => n + 1);
            }
        }

        /// <summary>
        /// Sums the counts of every key starting with the text, so an empty text counts all frames.
        /// </summary>
        public int FrameCount(string start) => _frames.Where(f => f.Key.StartsWith(start)).Sum(f => f.Value);

        /// <summary>Waits for an event that starts with the text and takes it off the list.</summary>
        public void Take(string start)
        {
            string? found = null;
            // Polls until a matching line is present. On timeout, the message lists the lines
            // still waiting.
            Assert.True(StandIn.WaitFor(() =>
            {
                lock (_events) found = _events.FirstOrDefault(e => e.StartsWith(start));
                return found != null;
            }), $"no event '{start}' in: {string.Join(" | ", _events)}");
            // Removes the found line so the same event cannot satisfy a later Take.
            lock (_events) _events.Remove(found!);
        }

        /// <summary>
        /// Turns ids into recipients and requests with the configured devices, returning the state
        /// the library gives back.
        /// </summary>
        public WELSAVOLiveStates Request(params string[] ids) =>
            WithDevices((camera, mic, speaker) => C.RequestConsultation(ids.Select(id => new WELSAVORecipientInfo { Id = id }).ToList(), camera, mic, speaker));

        /// <summary>Calls with the consultation devices of the host's settings.</summary>
        public WELSAVOLiveStates WithDevices(Func<WELSAVOCameraInfo, WELSAVOMicInfo, WELSAVOSpeakerInfo, WELSAVOLiveStates> call)
        {
            // The settings are read at call time, not copied during setup.
            var devices = WELSAVO.WELSAVOSettingsInfo.ConsultationConfiguration;
            return call(devices.ConsultationCameraInfo, devices.ConsultationMicInfo, devices.ConsultationSpeakerInfo);
        }

        public void Dispose()
        {
            _flutterClient.Dispose();
            S.Dispose();
        }
    }
}
