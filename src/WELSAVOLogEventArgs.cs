/*
 * Immutable log entry holding a category and a message text; it does not derive from EventArgs.
 */
namespace MelmeNix
{
    public class WELSAVOLogEventArgs
    {
        public WELSAVODeviceLogCategory LogType { get; }
        public string Msg { get; }
        public WELSAVOLogEventArgs(WELSAVODeviceLogCategory logType, string msg)
        {
            LogType = logType;
            Msg = msg;
        }
    }
}
