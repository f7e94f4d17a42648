/*
 * Live channels with explicit values: Main is zero and the auxiliaries are one to three.
 */
namespace MelmeNix.LiveVideo
{
    public enum WELSAVOLiveChannelCategory
    {
        Main = 0, Auxiliary1 = 1, Auxiliary2 = 2, Auxiliary3 = 3
    }
}
