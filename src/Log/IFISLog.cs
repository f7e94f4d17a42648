/*
 * Log sink with a single Write call that takes event args and returns a bool.
 */
namespace MelmeNix.Log
{
    public interface IFISLog
    {
        bool Write(WELSAVOLogEventArgs logEventArgs);
    }
}
