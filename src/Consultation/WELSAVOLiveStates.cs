namespace MelmeNix.Consultation
{
    /// <summary>
    /// Codes zero to twenty-two are server replies; one hundred upwards are local session events;
    /// ten thousand upwards are expert availability results.
    /// </summary>
    public enum WELSAVOLiveStates
    {
        /// <summary>
        /// 连服务器都没有连上
        /// </summary>
        UnknowException = -1,

        /// <summary>
        /// The only success value; every other code is a state or a failure.
        /// </summary>
        OK = 0,

        /// <summary>
        /// 正在请求
        /// </summary>
        TerminalRequestPush = 1,

        /// <summary>
        /// 正在直播中
        /// </summary>
        TerminalIsLiving = 2,

        /// <summary>
        /// 请求直播超时
        /// </summary>
        TerminalPushTimeout = 3,

        /// <summary>
        /// 服务器忙碌
        /// </summary>
        ServiceIsBusy = 4,

        /// <summary>
        /// 账户未授权
        /// </summary>
        AccountUnauthenticated = 5,

        /// <summary>
        /// 好友账户不存在
        /// </summary>
        FriendsAccountIsNotExsiting = 6,

        /// <summary>
        /// 终端正在直播
        /// </summary>
        TerminalIsLivingInOtherRoom = 7,

        /// <summary>
        /// 终端不存在
        /// </summary>
        TerminalNotExist = 8,

        /// <summary>
        /// 本方终端不在线
        /// </summary>
        TerminalOffLine = 9,

        /// <summary>
        /// Returned when the server gives no RTC address.
        /// </summary>
        RtcUrlIsEmpty = 10,

        /// <summary>
        /// 对方不在线
        /// </summary>
        FriendsAccountIsOffline = 11,

        /// <summary>
        /// 其他人繁忙
        /// </summary>
        OtherIsBusy = 12,

        /// <summary>
        /// 忽略
        /// </summary>
        Ignore = 13,

        /// <summary>
        /// &亡A已经在会诊中
        /// </summary>
        TalkIsBusy = 14,

        /// <summary>
        /// The terminal request failed or timed out.
        /// </summary>
        TerminalRequestError = 15,

        TerminalRequestTimeout = 16,

        /// <summary>
        /// 请求直播被取消
        /// </summary>
        Cancelled = 17,

        /// <summary>
        /// Returned when the requested terminal cannot be found.
        /// </summary>
        NotFoundTerminal = 18,

        /// <summary>
        /// Returned when a shared terminal video link is no longer valid.
        /// </summary>
        ShareTerminalVideoExpired = 19,

        /// <summary>
        /// 本方终端正在推流，不能推
        /// </summary>
        TerminalIsPushing = 20,

        /// <summary>
        /// 推流失败
        /// </summary>
        TerminalPushFailed = 21,

        /// <summary>
        /// Generic not-online result.
        /// </summary>
        NotOnline = 22,

        /// <summary>
        /// U1
        /// </summary>
        RequestChat = 100,

        /// <summary>
        /// U2
        /// </summary>
        ChatRequestArrived = 101,

        /// <summary>
        /// U2/U3
        /// </summary>
        LiveRequestHandledInOldService = 102,

        /// <summary>
        /// U2/U3
        /// </summary>
        ExitTerminalLiveRequestFailed = 103,

        /// <summary>
        /// U2/U3
        /// </summary>
        TerminalStartPushing = 104,

        /// <summary>
        /// U4
        /// </summary>
        InitiatorRequestingChat = 105,

        /// <summary>
        /// U4
        /// </summary>
        RecipientAnswerred = 106,

        /// <summary>
        /// U4
        /// </summary>
        RecipientRejected = 107,

        /// <summary>
        /// U4
        /// </summary>
        RecipientAcceptted = 108,

        /// <summary>
        /// U5
        /// </summary>
        ChatHangup = 109,

        /// <summary>
        /// 未连接
        /// </summary>
        Idle = 110,

        /// <summary>
        /// U2.1
        /// </summary>
        AcceptedInOtherDevice = 111,

        /// <summary>
        /// U2.1
        /// </summary>
        Disconnected = 112,


        /// <summary>
        /// U4
        /// </summary>
        LiveTalkingInProgressInOtherDevice = 113,

        /// <summary>
        /// U4
        /// </summary>
        DeviceIsNotConnected = 114,

        /// <summary>
        /// U5
        /// </summary>
        RecipientAcceptting = 115,

        /// <summary>
        /// Reported when the terminal is already streaming for a training session.
        /// </summary>
        IsLivingOnTrainning = 116,

        /// <summary>
        /// Reported when the training room for the terminal is closed.
        /// </summary>
        TrainningTerminalRoomIsOff = 117,

        /// <summary>
        /// U4
        /// </summary>
        InitiatorChargeGroupNotAvailable = 118,

        /// <summary>
        /// U2
        /// </summary>
        HeartBeatWarning = 119,

        /// <summary>
        /// U2
        /// </summary>
        HeartBeatDown = 120,

        /// <summary>
        /// Reported while the terminal is capturing locally.
        /// </summary>
        TerminalOnLocalCapture = 121,

        /// <summary>
        /// Generic failure for cases with no more specific code.
        /// </summary>
        Failed = 122,   // 通用的失败

        /// <summary>
        /// 低版本终端无法参与会诊
        /// </summary>
        LowVersion = 123,

        /// <summary>
        /// 无图像上屏
        /// </summary>
        NoImagePushed = 124,

        /// <summary>
        /// 主动退出本场会诊
        /// </summary>
        InitiativeExit = 125,

        /// <summary>
        /// 会话被替换
        /// </summary>
        SessionReplaced = 126,

        /// <summary>
        /// 暂不支持的功能
        /// </summary>
        NoSupport = 127,

        /// <summary>
        /// 房间号不存在
        /// </summary>
        RoomNoExist = 128,
        /// <summary>
        /// 成员不存在
        /// </summary>
        MemberNotExist = 129,
        /// <summary>
        /// 已共享
        /// </summary>
        IsShared = 130,

        /// <summary>
        /// Expert availability results use a separate high number range.
        /// </summary>
        ExpertsNotExist = 10000,
        ExpertsOfflineAll = 10001,

        /// <summary>
        /// All experts lack the required time.
        /// </summary>
        ExpertsDeficiencyOfTimeAll = 10002,

        /// <summary>
        /// Experts are either offline or lack time, in any mix.
        /// </summary>
        ExpertsOfflineOrDeficiencyOfTime = 10003
    }
}

// U1 - 向服务端请求会诊/会话
// U2 - 服务端收到请求会诊（发送给会话接收方）
// U2.1 - 会话被另外设备接受了，HardcodeL || JoinLiveRoomNotifyL
// U3 - 服务端接收请求后返回
// U4 - 接收方接收请求，（接收方 || AcceptConsultationNotifyL）
// U5 - 挂起
