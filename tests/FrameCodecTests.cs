/*
 * Checks the JPEG encoder and decoder on a gradient bitmap. A tall 320×960 frame is encoded,
 * compressed, decoded at half size and sampled for its colour. A small frame passes Compress with
 * its bytes unchanged, and bytes that are not an image give null from both Compress and Decode.
 */
using MelmeNix.Vid;
using SkiaSharp;

namespace MelmeNix.Tests;

/// <summary>J21: frames encoded to JPEG, tall frames compressed, and decoded back.</summary>
public class FrameCodecTests
{
    /// <summary>
    /// Red rises with x, green rises with y and blue stays at 128; for example x=300 of 320 gives
    /// red 300*255/320 = 239.
    /// </summary>
    private static SKBitmap Gradient(int width, int height)
    {
        var bitmap = new SKBitmap(width, height);
        for (var y = 0; y < height; y++)
            for (var x = 0; x < width; x++)
                bitmap.SetPixel(x, y, new SKColor((byte)(x * 255 / width), (byte)(y * 255 / height), 128));
        return bitmap;
    }

    [Fact]
    public void EncodeCompressDecode()
    {
        var encoder = new WELSAVOAlsarenImageEncoder();
        using var frame = Gradient(320, 960);
        var image = encoder.Encode(frame);
        // Encoding must leave the caller's bitmap undisposed.
        Assert.NotEqual(IntPtr.Zero, frame.Handle);
        // The first Encode gets index 0 and the later Encode(160, 480, data) gets 1, so the
        // encoder counts its calls.
        Assert.Equal(0, image.Index);
        Assert.Equal((320, 960), (image.Width, image.Height));
        // FF D8 is the JPEG start-of-image marker.
        Assert.Equal(new byte[] { 0xFF, 0xD8 }, image.ImageData.Take(2));

        var compressed = encoder.Compress(image);
        using var small = new WELSAVOAlsarenImageDecoder().Decode(compressed);
        // The decoded image is half size, 160×480, while the compressed image still reports the
        // original 320×960.
        Assert.Equal((160, 480), (small.Width, small.Height));
        Assert.Equal((320, 960), (compressed.Width, compressed.Height));

        // Pixel (150, 470) maps back to about (300, 940) in the original: red 239 and green
        // 940*255/960 = 249, which stay within 200–255 after JPEG loss.
        var pixel = small.GetPixel(150, 470);
        Assert.InRange(pixel.Red, 200, 255);
        Assert.InRange(pixel.Green, 200, 255);
        Assert.Equal(1, encoder.Encode(160, 480, compressed.ImageData).Index);
    }

    [Fact]
    public void LowFrameIsKeptAndBadBytesDecodeToNull()
    {
        var encoder = new WELSAVOAlsarenImageEncoder();
        var image = encoder.Encode(Gradient(64, 48));
        // A 64×48 frame is not compressed: Compress hands back the same byte array.
        Assert.Same(image.ImageData, encoder.Compress(image).ImageData);
        Assert.Null(encoder.Compress(new WELSAVOAlsarenImage(0, 1, 1, new byte[] { 1, 2, 3 })));
        Assert.Null(new WELSAVOAlsarenImageDecoder().Decode(new WELSAVOAlsarenImage(0, 1, 1, new byte[] { 1, 2, 3 })));
    }
}
