/*
 * Holds a carotid type, a probe and a list of visuals, and converts the whole object to and from
 * bytes by handing it to the Windows or Android VID proxy chosen by WELSAVO.Platform. Both
 * conversions catch every exception, log it through WELSAVOLogInfoNotificated and return null;
 * null is also the result on any other platform.
 */
using MelmeNix.Vid.Visuals;
using System;
using System.Collections.Generic;

namespace MelmeNix.Vid
{
    public class WELSAVOAlsarenCarotid3DPhysicalData
    {
        public WELSAVOCarotidType CarotidType { get; }
        /// <summary>
        /// The only settable property, so the list can be replaced after construction. ToBytes
        /// serializes whatever list is current at the time of the call.
        /// </summary>
        public IList<WELSAVOAlsarenVisual> AlsarenVisuals { get; set; }
        public WELSAVOAlsarenProbe AlsarenProbe { get; }

        public WELSAVOAlsarenCarotid3DPhysicalData(WELSAVOCarotidType carotidType, WELSAVOAlsarenProbe alsarenProbe,
            IList<WELSAVOAlsarenVisual> alsarenVisuals)
        {
            AlsarenProbe = alsarenProbe;
            AlsarenVisuals = alsarenVisuals;
            CarotidType = carotidType;
        }


        /// <summary>
        /// Passes this whole object to the proxy, so all three properties feed a byte layout that
        /// only the proxy defines.
        /// </summary>
        public byte[] ToBytes()
        {
            try
            {
                if (WELSAVO.GetWELSAVOProxy()?.GetWELSAVOVid() == null)
                {
                    throw new Exception("FISVID is Null");
                }

                switch (WELSAVO.Platform)
                {
                    case WELSAVOPlatform.Windows:
                        var winWELSAVOVid = WELSAVO.GetWELSAVOProxy().GetWELSAVOVid() as WELSAVOVidForWindows;
                        return winWELSAVOVid.ConvertWELSAVOAlsarenCarotid3DPhysicalDataToBytes(this);
                    case WELSAVOPlatform.Android:
                        var androidWELSAVOVid = WELSAVO.GetWELSAVOProxy().GetWELSAVOVid() as WELSAVOVidForAndroid;
                        return androidWELSAVOVid.ConvertWELSAVOAlsarenCarotid3DPhysicalDataToBytes(this);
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
        /// Static, so no instance state is involved; the proxy builds the object. If the proxy
        /// throws on null or unreadable bytes, the caller receives null after the error is logged.
        /// </summary>
        public static WELSAVOAlsarenCarotid3DPhysicalData FromBytes(byte[] bytes)
        {
            try
            {
                if (WELSAVO.GetWELSAVOProxy()?.GetWELSAVOVid() == null)
                {
                    throw new Exception("FISVID is Null");
                }

                switch (WELSAVO.Platform)
                {
                    case WELSAVOPlatform.Windows:
                        var winWELSAVOVid = WELSAVO.GetWELSAVOProxy().GetWELSAVOVid() as WELSAVOVidForWindows;
                        return winWELSAVOVid.ConvertBytesToWELSAVOAlsarenCarotid3DPhysicalData(bytes);
                    case WELSAVOPlatform.Android:
                        var androidWELSAVOVid = WELSAVO.GetWELSAVOProxy().GetWELSAVOVid() as WELSAVOVidForAndroid;
                        return androidWELSAVOVid.ConvertBytesToWELSAVOAlsarenCarotid3DPhysicalData(bytes);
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
