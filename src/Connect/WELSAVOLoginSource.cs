/*
 * Login source codes start at one, so zero matches no named member.
 */
namespace MelmeNix.Connect
{
    public enum WELSAVOLoginSource
    {
        PersonalComputer = 1,
        MobileDevice,
        WebBrowser,
        UltrasoundMachine,
        Agent,
        VideoManager,
        UltrasoundTeaching,
        WindowSonopost,
    }
}
