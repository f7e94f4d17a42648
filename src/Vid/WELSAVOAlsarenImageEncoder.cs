/*
 * Turns bitmaps or raw bytes into WELSAVOAlsarenImage objects with rising indexes, and re-encodes
 * stored images at a smaller size. Both Encode overloads share one counter, so indexes follow call
 * order across them. Compress ignores the constructor's scales. The public methods report failures
 * through WELSAVO.WELSAVOLogInfoNotificated and return null instead of throwing.
 */
using System;
using System.IO;
using System.Reflection;
using MelmeNix.Vid.Visuals;
using SkiaSharp;

namespace MelmeNix.Vid {
    public class WELSAVOAlsarenImageEncoder {
        private readonly float _xScale;
        private readonly float _yScale;

        /// <summary>
        /// Holds the last index handed out; starting at -1 makes the first Encode return index 0.
        /// </summary>
        private int _currentIndex;
        public WELSAVOAlsarenImageEncoder (float xScale = 1.0f, float yScale = 1.0f) {
            _currentIndex = -1;
            _xScale = xScale;
            _yScale = yScale;
        }

        /// <summary>
        /// The target size is (int)(Width*_xScale) by (int)(Height*_yScale), so 1024x768 at 0.5
        /// gives 512x384 with nearest-neighbour sampling, which is then encoded as JPEG at
        /// compressLevel. Any failure, including the wrapped rethrow below, lands in the outer
        /// catch and yields an empty array.
        /// </summary>
        private byte[] ImageToBytes (SKBitmap image, long compressLevel = 80) {
            try {
                var targetWidth = (int) (image.Width * _xScale);
                var targetHeight = (int) (image.Height * _yScale);

                SKBitmap resizeImage = image;
                if (image.Width != targetWidth || image.Height != targetHeight) {
                    resizeImage = image.Resize (new SKImageInfo (targetWidth, targetHeight), SKFilterQuality.None);
                }

                try {
                    // The pixmap borrows the bitmap's pixel memory, so the bitmap must outlive
                    // Encode, which is why disposal waits for finally.
                    using (var skPxmp = new SKPixmap (new SKImageInfo (resizeImage.Width, resizeImage.Height, resizeImage.ColorType), resizeImage.GetPixels ()))
                    using (var skWStream = new SKDynamicMemoryWStream ()) {
                        skPxmp.Encode (skWStream, SKEncodedImageFormat.Jpeg, (int) compressLevel);

                        using (var skData = skWStream.CopyToData ()) {
                            return skData.ToArray ();
                        }
                    }
                } catch (Exception ex) {
                    throw new Exception (string.Format ("ImageToBytes error:{0}", ex));
                } finally {
                    // Only the resized copy is disposed; the caller's own bitmap stays usable.
                    if (resizeImage != image) {
                        resizeImage.Dispose ();
                    }
                }
            } catch (Exception) {
            }

            return new byte [0];
        }

        public WELSAVOAlsarenImage Encode (int width, int height, byte[] imageData) {
            try {
                // The counter advances before construction, so a failed construction still uses up
                // an index.
                _currentIndex++;

                return new WELSAVOAlsarenImage (_currentIndex, width, height, imageData);
            } catch (Exception ex) {
                WELSAVO.WELSAVOLogInfoNotificated?.Invoke (null, new WELSAVOLogEventArgs (WELSAVODeviceLogCategory.Error, string.Format ("错误方法名：{0}.{1}, 错误信息：{2}", MethodBase.GetCurrentMethod ().DeclaringType.Name, MethodBase.GetCurrentMethod ().Name, ex)));
            }

            return null;
        }

        public WELSAVOAlsarenImage Encode (SKBitmap image) {
            try {
                _currentIndex++;

                // Width and Height are the source bitmap's size, not the scaled JPEG size. If
                // ImageToBytes fails, the image still gets an index with empty data, and a null
                // bitmap throws here, is logged, and null is returned.
                return new WELSAVOAlsarenImage (_currentIndex, image.Width, image.Height, ImageToBytes (image));
            } catch (Exception ex) {
                WELSAVO.WELSAVOLogInfoNotificated?.Invoke (null, new WELSAVOLogEventArgs (WELSAVODeviceLogCategory.Error, string.Format ("错误方法名：{0}.{1}, 错误信息：{2}", MethodBase.GetCurrentMethod ().DeclaringType.Name, MethodBase.GetCurrentMethod ().Name, ex)));
            }

            return null;
        }

        /// <summary>
        /// Returns a new image with the same index, width, height and visual objects; ImageData is
        /// re-encoded at JPEG quality 50 only when the source is taller than 480 pixels.
        /// </summary>
        public WELSAVOAlsarenImage Compress(WELSAVOAlsarenImage welsavoAlsarenImage) {
            try {
                // 图像压缩
                byte[] resultImageData = welsavoAlsarenImage.ImageData;
                using (MemoryStream ms = new MemoryStream(welsavoAlsarenImage.ImageData))
                using (SKBitmap image = SKBitmap.Decode(ms)) {
                    // Both axes use the height ratio, which keeps the aspect: 1280x960 gives 0.5
                    // and becomes 640x480, while any height of 480 or less keeps the original
                    // bytes.
                    double yScale = 480 / (double)image.Height;
                    if (yScale < 1) {
                        int w = (int)(image.Width * yScale);
                        int h = (int)(image.Height * yScale);
                        SKBitmap resizeImage = image;
                        if (image.Width != w || image.Height != h) {
                            resizeImage = image.Resize(new SKImageInfo(w, h), SKFilterQuality.High);
                        }

                        try {
                            using (var skPxmp = new SKPixmap(new SKImageInfo(resizeImage.Width, resizeImage.Height, resizeImage.ColorType), resizeImage.GetPixels()))
                            using (var skWStream = new SKDynamicMemoryWStream()) {
                                skPxmp.Encode(skWStream, SKEncodedImageFormat.Jpeg, 50);

                                using (var skData = skWStream.CopyToData()) {
                                    resultImageData = skData.ToArray();
                                }
                            }
                        } catch (Exception ex) {
                            throw new Exception(string.Format("Compress error:{0}", ex));
                        } finally {
                            resizeImage.Dispose();
                        }
                    }
                }

                // Width and Height stay those of the source even when the bytes were shrunk.
                WELSAVOAlsarenImage compressWELSAVOAlsarenImage =
                    new WELSAVOAlsarenImage(welsavoAlsarenImage.Index, welsavoAlsarenImage.Width, welsavoAlsarenImage.Height, resultImageData);
                // Only references are added, so both images share each visual instance.
                foreach (WELSAVOAlsarenVisual visual in welsavoAlsarenImage.Visuals) {
                    compressWELSAVOAlsarenImage.Visuals.Add(visual);
                }

                return compressWELSAVOAlsarenImage;
            }
            catch (Exception ex) {
                WELSAVO.WELSAVOLogInfoNotificated?.Invoke(null, new WELSAVOLogEventArgs(WELSAVODeviceLogCategory.Error, string.Format("错误方法名：{0}.{1}, 错误信息：{2}", MethodBase.GetCurrentMethod().DeclaringType.Name, MethodBase.GetCurrentMethod().Name, ex)));
            }

            return null;
        }
    }
}
