/*
 * Log categories run from Error at one to Verb at four, so zero is unnamed.
 */
namespace MelmeNix
{
    public enum WELSAVODeviceLogCategory
    {
        Error = 1,
        Warn = 2,
        Info = 3,
        Verb = 4
    }
}
