/*
 * Lists why a consultation ended, with implicit values starting from Timeout at zero.
 */
namespace MelmeNix.Consultation
{
    public enum WELSAVOConsultationDisconnectedType
    {
        Timeout, ByClient, ByServer, CancelledByInitiator, NotOnline, HangupByOther,
        AcceptedInOtherDeivce, ExceptionHappend, KickBySomeone,
        RejecteByInitiator, SelfClientOffline, HangUpBySelf
    }
}
