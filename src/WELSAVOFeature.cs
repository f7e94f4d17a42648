/*
 * Feature areas, implicitly numbered from AfterSales at zero.
 */
namespace MelmeNix
{
    public enum WELSAVOFeature
    {
        AfterSales,
        Consultation,
        LiveVideo,
        Lorvizo,
        Teaching,
        Upgrade
    }
}
