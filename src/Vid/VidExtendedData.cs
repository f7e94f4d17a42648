/*
 * Holds a set of tagged values keyed by group and element and converts that set to and from bytes.
 * The conversion is done elsewhere. ToBytes uses an IVidService given through SetVidService, or
 * else the platform converter that the WELSAVO proxy returns, chosen by WELSAVO.Platform.
 * FromBytes always uses that platform converter. Both methods log any failure and return null.
 */
using System;
using System.Collections.Generic;

namespace MelmeNix.Vid
{
    public class WELSAVOVidExtendedData
    {
        /// <summary>
        /// Optional converter; while it is null, ToBytes falls back to the platform converter.
        /// </summary>
        private IVidService _vidService;
        public Dictionary<WELSAVOVidTag, IFISVidValue> Data { get; set; }
        public WELSAVOVidExtendedData(Dictionary<WELSAVOVidTag, IFISVidValue> data)
        {
            Data = data;
        }

        public void SetVidService(IVidService vidService)
        {
            _vidService = vidService;
        }

        /// <summary>
        /// This throws, uncaught here, when an equal tag is already present or when Data is null.
        /// Tags compare by Group and Element, so two separate instances with the same strings count
        /// as a duplicate.
        /// </summary>
        public void Add(WELSAVOVidTag key, IFISVidValue value)
        {
            Data.Add(key, value);
        }

        public byte[] ToBytes()
        {
            try
            {
                // A platform other than Windows and Android matches no case and reaches the final
                // return null. If the proxy's converter is not the class expected for the
                // platform, the as cast yields null and the call throws, which is then logged.
                if (_vidService == null)
                {
                    if (WELSAVO.GetWELSAVOProxy()?.GetWELSAVOVid() == null)
                    {
                        throw new Exception("WELSAVOVid is Null");
                    }
                    switch (WELSAVO.Platform)
                    {
                        case WELSAVOPlatform.Windows:
                            WELSAVOVidForWindows vidWindows = WELSAVO.GetWELSAVOProxy().GetWELSAVOVid() as WELSAVOVidForWindows;
                            return vidWindows.ConvertWELSAVOVidExtendedDataToBytes(this);
                        case WELSAVOPlatform.Android:
                            WELSAVOVidForAndroid vidAndroid = WELSAVO.GetWELSAVOProxy().GetWELSAVOVid() as WELSAVOVidForAndroid;
                            return vidAndroid.ConvertWELSAVOVidExtendedDataToBytes(this);
                    }
                }
                else
                {
                    return _vidService.ConvertWELSAVOVidExtendedDataToBytes(this);
                }

            }
            catch (Exception ex)
            {
                 WELSAVO.WELSAVOLogInfoNotificated?.Invoke(null, new WELSAVOLogEventArgs(WELSAVODeviceLogCategory.Error, $"错误方法名：{System.Reflection.MethodBase.GetCurrentMethod().DeclaringType.Name}.{System.Reflection.MethodBase.GetCurrentMethod().Name}, 错误信息：{ex}"));
            }
            return null;
        }

        /// <summary>
        /// Always goes through the platform converter, since a static method has no _vidService. It
        /// returns null in the same cases as ToBytes.
        /// </summary>
        public static WELSAVOVidExtendedData FromBytes(byte[] bytes)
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
                        WELSAVOVidForWindows vidWindows = WELSAVO.GetWELSAVOProxy().GetWELSAVOVid() as WELSAVOVidForWindows;
                        return vidWindows.ConvertBytesToWELSAVOVidExtendedData(bytes);
                    case WELSAVOPlatform.Android:
                        WELSAVOVidForAndroid vidAndroid = WELSAVO.GetWELSAVOProxy().GetWELSAVOVid() as WELSAVOVidForAndroid;
                        return vidAndroid.ConvertBytesToWELSAVOVidExtendedData(bytes);
                }
            }
            catch (Exception ex)
            {
                WELSAVO.WELSAVOLogInfoNotificated?.Invoke(null, new WELSAVOLogEventArgs(WELSAVODeviceLogCategory.Error, $"错误方法名：{System.Reflection.MethodBase.GetCurrentMethod().DeclaringType.Name}.{System.Reflection.MethodBase.GetCurrentMethod().Name}, 错误信息：{ex}"));
            }
            return null;
        }
    }

    public class WELSAVOVidTag
    {
        public WELSAVOVidTag(string group, string element)
        {
            Group = group;
            Element = element;
        }

        /// <summary>
        /// Settable, but a tag must not change while it is a key in Data, since its hash code would
        /// no longer match the slot where it was stored.
        /// </summary>
        public string Group { get; set; }

        public string Element { get; set; }

        /// <summary>Tags with the same group and element are the same key.</summary>
        public override bool Equals(object obj) => obj is WELSAVOVidTag tag && tag.Group == Group && tag.Element == Element;

        /// <summary>
        /// Combines the same two fields that Equals compares, so equal tags land in the same
        /// dictionary bucket.
        /// </summary>
        public override int GetHashCode() => HashCode.Combine(Group, Element);
    }
}
