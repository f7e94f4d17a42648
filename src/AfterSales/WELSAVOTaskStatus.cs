/*
 * Lists after-sales task states, implicitly numbered from zero to four.
 */
namespace MelmeNix.AfterSales
{
    public enum WELSAVOTaskStatus
    {
        Progressing,
        Finished,
        Canceling,
        Canceled,
        Failed,
    }
}
