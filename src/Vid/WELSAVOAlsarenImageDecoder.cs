/*
 * Decodes an image's encoded bytes into an SKBitmap with SkiaSharp; if an exception is thrown, it
 * is logged and null is returned.
 */
using System;
using System.IO;
using SkiaSharp;

namespace MelmeNix.Vid
{
    public class WELSAVOAlsarenImageDecoder
    {
        private SKBitmap AlsarenImageToImage(WELSAVOAlsarenImage image)
        {
            // The stream is disposed when the method returns. A null ImageData makes the
            // MemoryStream constructor throw, and Decode catches that.
            using var imageData =  new MemoryStream(image.ImageData);
            return SKBitmap.Decode(imageData);
        }

        public SKBitmap Decode(WELSAVOAlsarenImage image)
        {
            try
            {
                return AlsarenImageToImage(image);
            }catch (Exception e)
            {
                WELSAVO.WELSAVOLogInfoNotificated?.Invoke(null, new WELSAVOLogEventArgs(
                    WELSAVODeviceLogCategory.Error,
                    $"错误方法名：{System.Reflection.MethodBase.GetCurrentMethod().DeclaringType.Name}.{System.Reflection.MethodBase.GetCurrentMethod().Name}, 错误信息：{e}"));
            }

            return null;
        }
    }
}
