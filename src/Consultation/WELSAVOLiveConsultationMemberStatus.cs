namespace MelmeNix.Consultation
{
    /// <summary>
    /// Membership state of one participant in a live consultation.
    /// </summary>
    public enum WELSAVOLiveConsultationMemberStatus
    {
        Default,    // 普通状态, 一般指从后台请求专家成员时
        Accepted,   // 被请求人接受
        Rejected,   // 被请求人拒绝
        Joined,     // 加入会诊
        Left        // 离开会诊
    }
}
