/*
 * Consultation login states, with Unknown set to zero and the rest numbered upward from one.
 */
namespace MelmeNix.Consultation
{
    public enum WELSAVOConsultationUserLoginStatus
    {
        Unknown = 0,
        Offline,
        Online,
        Logon,
        DuplicateLogin,
        ReLogin,
        Replaced,
        LoginFailed,
        WrongAccount,
        WrongPassword,
        Logoff,
        IsNotDoctor,
        HasNoPermission
    }
}
