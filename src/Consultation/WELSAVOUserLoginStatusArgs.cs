namespace MelmeNix.Consultation
{
    /// <summary>
    /// Consultation login status of a user. Built by JSON through the constructor, so parameter
    /// names must keep matching the property names. User id and name may be null when no user is
    /// logged on.
    /// </summary>
    public class WELSAVOUserLoginStatusArgs
    {
        public WELSAVOUserLoginStatusArgs(WELSAVOConsultationUserLoginStatus status, string? userId, string? userName, bool isScanLogin)
        {
            Status = status;
            UserId = userId;
            UserName = userName;
            IsScanLogin = isScanLogin;
        }

        public WELSAVOConsultationUserLoginStatus Status { get; }

        /// <summary>
        /// Id of the user; taken as the local member id on Logon.
        /// </summary>
        public string? UserId { get; }

        /// <summary>
        /// Account name of the user, also known after a scan login where no name was typed.
        /// </summary>
        public string? UserName { get; }

        /// <summary>
        /// True when the user logged on by scanning the QR code.
        /// </summary>
        public bool IsScanLogin { get; }
    }
}
