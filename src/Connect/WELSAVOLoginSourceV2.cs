namespace MelmeNix.Connect
{
    /// <summary>
    /// Newer login source codes starting at zero, separate from WELSAVOLoginSource.
    /// </summary>
    public enum WELSAVOLoginSourceV2
    {
        PC=0,
        Mobile,
        Pad,
        Web,
        US
    }
}
