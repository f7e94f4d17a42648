/*
 * Pairs a brand name with its recommended model resolutions, both fixed at construction, though
 * the list stays mutable.
 */
using System.Collections.Generic;

namespace MelmeNix.LiveVideo
{
    public class WELSAVODeviceBrandInfo
    {
        public string Brand { get; }
        public IList<WELSAVODeviceRecommandResolution> Models { get; }

        public WELSAVODeviceBrandInfo(string brand, IList<WELSAVODeviceRecommandResolution> models)
        {
            Brand = brand;
            Models = models;
        }
    }
}
