/*
 * Represents carotid scan settings (distance, type and direction) as three tagged values in a
 * generic VID extended-data dictionary. The constructor builds that dictionary once, and ToBytes
 * hands it to the platform proxy. FromBytes and IsCarotid parse bytes back through the same proxy
 * and search for tags in the Carotid group. The group and element names are the only link between
 * writing and reading, so all three methods depend on the same constants. Errors are logged and
 * turned into null or false.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace MelmeNix.Vid
{
    public class WELSAVOAlsarenCarotidExtendedData
    {
        /// <summary>
        /// These are the tag keys written by the constructor and searched for by FromBytes and
        /// IsCarotid. Renaming any of them makes bytes written under the old names unreadable by
        /// FromBytes.
        /// </summary>
        private const string CarotidGroup = "Carotid";
        private const string ScanDistanceElement = "ScanDistance";
        private const string ScanTypeElement = "ScanType";
        private const string ScanDirectionElement = "ScanDirection";
        public WELSAVOCarotidType CarotidType { get; }
        public WELSAVOCarotidDirection CarotidDirection { get; }

        public float ScanDistance { get; }

        /// <summary>
        /// Built once from the constructor arguments and never changed, so ToBytes always
        /// serializes the values the object was created with.
        /// </summary>
        private WELSAVOVidExtendedData _extendedData;
        
        public WELSAVOAlsarenCarotidExtendedData(float scanDistance, WELSAVOCarotidType carotidType,
            WELSAVOCarotidDirection carotidDirection)
        {
            ScanDistance = scanDistance;
            CarotidType = carotidType;
            CarotidDirection = carotidDirection;
            // Enums are stored as their integer values and FromBytes casts them back, so
            // renumbering either enum changes what already stored numbers mean.
            var data = new Dictionary<WELSAVOVidTag, IFISVidValue>()
            {
                {new WELSAVOVidTag(CarotidGroup,ScanDistanceElement), new WELSAVOVidFloatValueElement(scanDistance)},
                {new WELSAVOVidTag(CarotidGroup,ScanTypeElement), new WELSAVOVidIntegerValueElement((int) carotidType)},
                {new WELSAVOVidTag(CarotidGroup,ScanDirectionElement), new WELSAVOVidIntegerValueElement((int) carotidDirection)}
            };
            _extendedData = new WELSAVOVidExtendedData(data);
        }

        /// <summary>
        /// Serializes the dictionary, not the properties, through the proxy. Returns null for an
        /// unknown platform or after a logged error.
        /// </summary>
        public byte[] ToBytes()
        {
            try
            {
                if (WELSAVO.GetWELSAVOProxy()?.GetWELSAVOVid() == null)
                {
                    throw new Exception("WELSAVOVid is Null");
                }

                switch (WELSAVO.Platform)
                {
                    case WELSAVOPlatform.Windows:
                        var winWELSAVOVid = WELSAVO.GetWELSAVOProxy().GetWELSAVOVid() as WELSAVOVidForWindows;
                        return winWELSAVOVid.ConvertWELSAVOVidExtendedDataToBytes(_extendedData);
                    case WELSAVOPlatform.Android:
                        var androidWELSAVOVid = WELSAVO.GetWELSAVOProxy().GetWELSAVOVid() as WELSAVOVidForAndroid;
                        return androidWELSAVOVid.ConvertWELSAVOVidExtendedDataToBytes(_extendedData);
                }
            }
            catch (Exception e)
            {
                WELSAVO.WELSAVOLogInfoNotificated?.Invoke(null, new WELSAVOLogEventArgs(
                    WELSAVODeviceLogCategory.Error,
                    $"错误方法名：{System.Reflection.MethodBase.GetCurrentMethod().DeclaringType.Name}.{System.Reflection.MethodBase.GetCurrentMethod().Name}, 错误信息：{e}"));
            }

            return null;
        }

        /// <summary>
        /// 快速查看是不是颈动脉
        /// </summary>
        public static bool IsCarotid(byte[] bytes)
        {
            try
            {
                // Null bytes return false immediately, with no proxy call and no log entry.
                if (bytes != null)
                {
                    if (WELSAVO.GetWELSAVOProxy()?.GetWELSAVOVid() == null)
                    {
                        throw new Exception("WELSAVOVid is Null");
                    }
                    WELSAVOVidExtendedData extendedData = null;
                    switch (WELSAVO.Platform)
                    {
                        case WELSAVOPlatform.Windows:
                            var winWELSAVOVid = WELSAVO.GetWELSAVOProxy().GetWELSAVOVid() as WELSAVOVidForWindows;
                            extendedData = winWELSAVOVid.ConvertBytesToWELSAVOVidExtendedData(bytes);
                            break;
                        case WELSAVOPlatform.Android:
                            var androidWELSAVOVid = WELSAVO.GetWELSAVOProxy().GetWELSAVOVid() as WELSAVOVidForAndroid;
                            extendedData = androidWELSAVOVid.ConvertBytesToWELSAVOVidExtendedData(bytes);
                            break;
                    }

                    if (extendedData != null)
                    {
                        // Collects keys whose Group equals the Carotid constant; keys in any other
                        // group are ignored.
                        var carotidGroup = extendedData.Data.Keys.Where(k => k.Group == CarotidGroup).ToList();
                        if (carotidGroup.Count > 2)
                        {
                            return true;
                        }
                    }
                }
            }
            catch (Exception e)
            {
                WELSAVO.WELSAVOLogInfoNotificated?.Invoke(null, new WELSAVOLogEventArgs(
                    WELSAVODeviceLogCategory.Error,
                    $"错误方法名：{System.Reflection.MethodBase.GetCurrentMethod().DeclaringType.Name}.{System.Reflection.MethodBase.GetCurrentMethod().Name}, 错误信息：{e}"));
            }

            return false;
        }
        /// <summary>
        /// Returns a populated instance only when the parsed dictionary has more than two Carotid
        /// tags, all three named elements are present, and their values are a float, an integer and
        /// an integer. Every other case yields null.
        /// </summary>
        public static WELSAVOAlsarenCarotidExtendedData FromBytes(byte[] bytes)
        {
            try
            {
                if (WELSAVO.GetWELSAVOProxy()?.GetWELSAVOVid() == null)
                {
                    throw new Exception("WELSAVOVid is Null");
                }
                WELSAVOVidExtendedData extendedData = null;
                switch (WELSAVO.Platform)
                {
                    case WELSAVOPlatform.Windows:
                        var winWELSAVOVid = WELSAVO.GetWELSAVOProxy().GetWELSAVOVid() as WELSAVOVidForWindows;
                        extendedData = winWELSAVOVid.ConvertBytesToWELSAVOVidExtendedData(bytes);
                        break;
                    case WELSAVOPlatform.Android:
                        var androidWELSAVOVid = WELSAVO.GetWELSAVOProxy().GetWELSAVOVid() as WELSAVOVidForAndroid;
                        extendedData = androidWELSAVOVid.ConvertBytesToWELSAVOVidExtendedData(bytes);
                        break;
                }

                if (extendedData != null)
                {
                    var carotidGroup = extendedData.Data.Keys.Where(k => k.Group == CarotidGroup).ToList();
                    if (carotidGroup.Count > 2)
                    {
                        // FirstOrDefault keeps the first match if the same element name appears
                        // more than once.
                        var scanDistanceElement =
                            carotidGroup.FirstOrDefault(t => t.Element.Equals(ScanDistanceElement));
                        var scanTypeElement = carotidGroup.FirstOrDefault(t => t.Element.Equals(ScanTypeElement));
                        var scanDirectionElement =
                            carotidGroup.FirstOrDefault(t => t.Element.Equals(ScanDirectionElement));
                        if (scanDistanceElement != null && scanTypeElement != null && scanDirectionElement != null)
                        {
                            // Indexes with key objects taken from Keys itself, so each lookup
                            // finds an entry that is known to exist.
                            var scanDistance = extendedData.Data[scanDistanceElement];
                            var carotidType = extendedData.Data[scanTypeElement];
                            var carotidDirection = extendedData.Data[scanDirectionElement];
                            // Example: a ScanDistance stored as an integer value fails the first
                            // pattern, so the method falls through and returns null.
                            if (scanDistance is WELSAVOVidFloatValueElement distance &&
                                carotidType is WELSAVOVidIntegerValueElement type &&
                                carotidDirection is WELSAVOVidIntegerValueElement direction)
                            {
                                // Casting an integer to an enum accepts any number, so a value
                                // outside the enum's defined members passes through unchanged.
                                return new WELSAVOAlsarenCarotidExtendedData(distance.Value, (WELSAVOCarotidType) type.Value,
                                    (WELSAVOCarotidDirection) direction.Value);
                            }
                        }
                    }
                }
            }
            catch (Exception e)
            {
                WELSAVO.WELSAVOLogInfoNotificated?.Invoke(null, new WELSAVOLogEventArgs(
                    WELSAVODeviceLogCategory.Error,
                    $"错误方法名：{System.Reflection.MethodBase.GetCurrentMethod().DeclaringType.Name}.{System.Reflection.MethodBase.GetCurrentMethod().Name}, 错误信息：{e}"));
            }

            return null;
        }
    }
}
