/*
 * Immutable pair of feature lists naming which features to create and which to dispose. The
 * constructor stores the sequences it is given, so a lazy sequence is evaluated again on each
 * enumeration.
 */
using System.Collections.Generic;

namespace MelmeNix
{
    public class WELSAVOFeatureUpdatedInfo
    {
        public IEnumerable<WELSAVOFeature> CreateFeatureList { get; }
        public IEnumerable<WELSAVOFeature> DisposeFeatureList { get; }
        public WELSAVOFeatureUpdatedInfo(IEnumerable<WELSAVOFeature> createFeatureList, IEnumerable<WELSAVOFeature> disposeFeatureList)
        {
            CreateFeatureList = createFeatureList;
            DisposeFeatureList = disposeFeatureList;
        }
    }
}
