/*
 * Tests .vid image-data files, camera extended data and extended-data conversions, most on both
 * platforms through xUnit theories. Image builds a frame of 40,000 random bytes seeded by its
 * index, with a plain, a 2D and a 3D visual whose values depend on the index. Frames therefore
 * differ but share one length. Describe serializes each visual together with its 2D physical
 * coordinates, and AssertSameImage compares index, size, bytes and that text. A round trip must
 * therefore keep runtime visual types and coordinate values.
 */
using System.Globalization;
using System.Text.Json;
using MelmeNix.Vid;
using MelmeNix.Vid.Visuals;

namespace MelmeNix.Tests;

/// <summary>J18–J20: image-data files, camera extended data and extended-data conversions, and the handles' rules.</summary>
public class VidTests
{
    /// <summary>
    /// Shared probe, compared after round trips by its JSON serialization.
    /// </summary>
    private static readonly WELSAVOAlsarenProbe Probe = new("C5-2", WELSAVOAlsarenProbeType.Convex,
        new WELSAVOAlsarenApplication("abd", "abd-0", "Abdomen", "General", false), 24.5);

    /// <summary>Frames of one length (different bytes), each with a plain, a 2D and a 3D visual.</summary>
    private static WELSAVOAlsarenImage Image(int index)
    {
        // Seeding Random with the index makes Image(i) give the same bytes every time it is
        // called, which the later compares against a fresh Image(0) rely on.
        var data = new byte[40000];
        new Random(index).NextBytes(data);
        var v2D = new WELSAVOAlsaren2DVisual { ActiveModeType = WELSAVOAlsarenModeType.Doppler, Indicator = WELSAVOAlsarenVisualIndicator.B };
        v2D.Modes.Add(new WELSAVOAlsarenMode("PW", "PW Doppler", WELSAVOAlsarenModeType.Doppler));
        v2D.LogicalCoordinates.Add(WELSAVOAlsarenVisualAreaType.Tissue, new WELSAVOAlsarenLogicalCoordinate(true, false, new WELSAVOAlsarenRect(0, 0, 640, 240), WELSAVOAlsarenUnit.cm, WELSAVOAlsarenUnit.cm));
        // The last argument here, 4 + index, and 0.1 * index for Doppler vary per frame, so an
        // image read back at the wrong index fails the visual comparison.
        v2D.PhysicalCoordinates.Add(WELSAVOAlsarenVisualAreaType.Tissue, new WELSAVOAlsarenConvexTissuePhysicalCoordinate(16, 0.5, 60, 0.25, 4 + index));
        v2D.PhysicalCoordinates.Add(WELSAVOAlsarenVisualAreaType.Flow, new WELSAVOAlsarenLinearTVTissuePhysicalCoordinate(8, 0, 38, 0, 1.5));
        v2D.PhysicalCoordinates.Add(WELSAVOAlsarenVisualAreaType.Doppler, new WELSAVOAlsarenDopplerPhysicalCoordinate(2, 80, -40, 0.1 * index));
        var v3D = new WELSAVOAlsaren3DVisual();
        v3D.Tissue3DAreas.Add(new WELSAVOAlsarenTissue3DArea(new WELSAVOAlsarenRect(10, 20, 300.5, 200), 0.05, new WELSAVOAlsarenPoint(10, 20), WELSAVOAlsarenAreaIndicator.ThreeD));
        var plain = new WELSAVOAlsarenVisual { Indicator = WELSAVOAlsarenVisualIndicator.C };
        return new WELSAVOAlsarenImage(index, 640, 480, data) { Visuals = new List<WELSAVOAlsarenVisual> { plain, v2D, v3D } };
    }

    /// <summary>Visuals as JSON of their runtime types, physical coordinates included.</summary>
    private static string Describe(IEnumerable<WELSAVOAlsarenVisual> visuals) => JsonSerializer.Serialize(visuals.Select(v =>
        new object[] { v, (v as WELSAVOAlsaren2DVisual)?.PhysicalCoordinates.ToDictionary(p => p.Key, p => (object)p.Value) ?? new() }));

    /// <summary>
    /// Fails on a null image before comparing the header fields as one tuple, the raw bytes and the
    /// Describe text.
    /// </summary>
    private static void AssertSameImage(WELSAVOAlsarenImage expected, WELSAVOAlsarenImage? actual)
    {
        Assert.NotNull(actual);
        Assert.Equal((expected.Index, expected.Width, expected.Height), (actual.Index, actual.Width, actual.Height));
        Assert.Equal(expected.ImageData, actual.ImageData);
        Assert.Equal(Describe(expected.Visuals), Describe(actual.Visuals));
    }

    [Theory]
    [InlineData(WELSAVOPlatform.Windows)]
    [InlineData(WELSAVOPlatform.Android)]
    public void ImageDataFileIsWrittenAndReadBack(WELSAVOPlatform platform)
    {
        // Each theory case enables the library on its platform, and on Android StandIn.Enable
        // starts the helper process first.
        using var s = StandIn.Enable(platform);
        var vid = s.Proxy!.GetWELSAVOVid();
        var path = Path.Combine(s.Folder, "exam.vid");
        var images = Enumerable.Range(0, 3).Select(Image).ToList();

        // The created handle accepts the probe, the extended bytes and three images and counts
        // them. The file is checked only after Close.
        var created = vid.CreateWELSAVOAlsarenImageData(path);
        Assert.True(created.SetProbe(Probe));
        Assert.True(created.SetExtendedData(new byte[] { 1, 2, 250 }));
        Assert.All(images, i => Assert.True(created.AddImage(i)));
        Assert.Equal(3, created.ImageCount);
        created.Close();
        Assert.True(File.Exists(path));

        // Reopening gives a non-empty id and the same count, probe, extended bytes and images.
        using var opened = vid.OpenWELSAVOAlsarenImageData(path);
        Assert.NotEmpty(opened.Id);
        Assert.Equal(3, opened.ImageCount);
        Assert.Equal(JsonSerializer.Serialize(Probe), JsonSerializer.Serialize(opened.Probe));
        Assert.Equal(new byte[] { 1, 2, 250 }, opened.ExtendedData);
        var back = Enumerable.Range(0, 3).Select(opened.GetImage).ToList();
        for (var i = 0; i < 3; i++) AssertSameImage(images[i], back[i]);

        // Bytes that arrive after their call gave up are not taken for the next index.
        s.Control.VidImageBytesLate(800);
        // With the larger delay GetImage(0) gives up and returns null. The one-second sleep lets
        // those late bytes arrive, and with the smaller delay the next call must still return
        // image 1, not the stale image 0.
        Assert.Null(opened.GetImage(0));
        Thread.Sleep(1000);
        s.Control.VidImageBytesLate(100);
        AssertSameImage(images[1], opened.GetImage(1));
    }

    [Theory]
    [InlineData(WELSAVOPlatform.Windows)]
    [InlineData(WELSAVOPlatform.Android)]
    public void CameraExtendedDataGoesToBytesAndBack(WELSAVOPlatform platform)
    {
        using var s = StandIn.Enable(platform);
        var path = Path.Combine(s.Folder, "camera.vce");
        var images = Enumerable.Range(0, 2).Select(Image).ToList();

        // The camera data is created with a path, but the round trip goes through ToBytes, and
        // FromBytes is given the same path.
        using var camera = s.Proxy!.GetWELSAVOVid().CreateWELSAVOAlsarenCameraExtendedData(path);
        Assert.All(images, i => Assert.True(camera.AddImage(i)));
        // The bytes come back as a handle in Open mode holding both images unchanged.
        using var back = WELSAVOAlsarenCameraExtendedData.FromBytes(camera.ToBytes(), path);
        Assert.Equal((WELSAVOOperationMode.Open, 2), (back.OperationMode, back.ImageCount));
        var got = Enumerable.Range(0, 2).Select(back.GetImage).ToList();
        for (var i = 0; i < 2; i++) AssertSameImage(images[i], got[i]);
    }

    [Theory]
    [InlineData(WELSAVOPlatform.Windows)]
    [InlineData(WELSAVOPlatform.Android)]
    public void ExtendedDataConversionsRoundTrip(WELSAVOPlatform platform)
    {
        using var s = StandIn.Enable(platform);
        // One value of each element type, including -42 and ulong.MaxValue, must come back with
        // its group, element, type and value unchanged.
        var data = new WELSAVOVidExtendedData(new Dictionary<WELSAVOVidTag, IFISVidValue>
        {
            { new("Exam", "Name"), new WELSAVOVidStringValueElement("Liver 2") },
            { new("Exam", "Frames"), new WELSAVOVidIntegerValueElement(-42) },
            { new("Exam", "Depth"), new WELSAVOVidDoubleValueElement(12.345) },
            { new("Exam", "Gain"), new WELSAVOVidFloatValueElement(0.75f) },
            { new("Exam", "Size"), new WELSAVOVidUlongValueElement(ulong.MaxValue) },
            { new("Exam", "Flag"), new WELSAVOVidByteValueElement(200) },
        });
        var bytes = data.ToBytes();
        // Read back where the decimal separator is a comma.
        var culture = CultureInfo.CurrentCulture;
        // Under this culture a value such as 12.345 would read differently if parsed by the
        // current culture. Both doubles and floats must still come back exact, and the finally
        // restores the culture for the tests that follow.
        CultureInfo.CurrentCulture = StandIn.CommaDecimalCulture();
        WELSAVOVidExtendedData back;
        try
        {
            back = WELSAVOVidExtendedData.FromBytes(bytes);
        }
        finally
        {
            CultureInfo.CurrentCulture = culture;
        }
        Assert.Equal(data.Data.Select(p => (p.Key.Group, p.Key.Element, p.Value.Type, p.Value.GetValue())),
            back.Data.Select(p => (p.Key.Group, p.Key.Element, p.Value.Type, p.Value.GetValue())));
        Assert.Equal("Liver 2", back.Data[new WELSAVOVidTag("Exam", "Name")].GetValue());

        // Carotid data holds scan distance 3.5, a type and a direction, and all three come back
        // through its own FromBytes.
        var carotid = new WELSAVOAlsarenCarotidExtendedData(3.5f, WELSAVOCarotidType.Right, WELSAVOCarotidDirection.BottomToTop).ToBytes();
        // IsCarotid tells carotid bytes apart from generic extended-data bytes.
        Assert.True(WELSAVOAlsarenCarotidExtendedData.IsCarotid(carotid));
        Assert.False(WELSAVOAlsarenCarotidExtendedData.IsCarotid(data.ToBytes()));
        var carotidBack = WELSAVOAlsarenCarotidExtendedData.FromBytes(carotid);
        Assert.Equal((3.5f, WELSAVOCarotidType.Right, WELSAVOCarotidDirection.BottomToTop), (carotidBack.ScanDistance, carotidBack.CarotidType, carotidBack.CarotidDirection));

        // Carotid 3D physical data embeds the probe and frame 1's visuals, and both must survive
        // ToBytes and FromBytes.
        var physical = new WELSAVOAlsarenCarotid3DPhysicalData(WELSAVOCarotidType.Left, Probe, Image(1).Visuals);
        var physicalBack = WELSAVOAlsarenCarotid3DPhysicalData.FromBytes(physical.ToBytes());
        Assert.Equal(WELSAVOCarotidType.Left, physicalBack.CarotidType);
        Assert.Equal(JsonSerializer.Serialize(Probe), JsonSerializer.Serialize(physicalBack.AlsarenProbe));
        Assert.Equal(Describe(physical.AlsarenVisuals), Describe(physicalBack.AlsarenVisuals));
    }

    [Fact]
    public void HandlesKeepModeIndexAndWhatTheHelperRefused()
    {
        using var s = StandIn.Enable();
        var vid = s.Proxy!.GetWELSAVOVid();
        var path = Path.Combine(s.Folder, "rules.vid");
        // Create returns null when the target folder does not exist, and Open returns null for a
        // file not yet written.
        Assert.Null(vid.CreateWELSAVOAlsarenImageData(Path.Combine(s.Folder, "missing", "x.vid")));
        Assert.Null(vid.OpenWELSAVOAlsarenImageData(path));

        var created = vid.CreateWELSAVOAlsarenImageData(path);
        Assert.True(created.SetProbe(Probe) && created.SetExtendedData(new byte[] { 7 }) && created.AddImage(Image(0)));
        // A created handle does not serve images even before Close. After Close, AddImage fails
        // and the count stays at 1.
        Assert.Null(created.GetImage(0));
        created.Close();
        Assert.False(created.AddImage(Image(1)));
        Assert.Equal(1, created.ImageCount);

        var opened = vid.OpenWELSAVOAlsarenImageData(path);
        // An opened handle refuses to add images or set the probe or extended data, and keeps the
        // stored values. Indexes 1 and -1 lie outside its one image and give null.
        Assert.False(opened.AddImage(Image(1)));
        Assert.Null(opened.GetImage(1));
        Assert.Null(opened.GetImage(-1));
        Assert.False(opened.SetProbe(new WELSAVOAlsarenProbe("L12", WELSAVOAlsarenProbeType.Linear, null, 30)));
        Assert.False(opened.SetExtendedData(new byte[] { 8, 9 }));
        Assert.Equal("C5-2", opened.Probe.Name);
        Assert.Equal(new byte[] { 7 }, opened.ExtendedData);
        Assert.Equal(Image(0).ImageData, opened.GetImage(0)!.ImageData);
        opened.Close();
        // After Close the opened handle no longer returns images.
        Assert.Null(opened.GetImage(0));
        // A .vid file's bytes are not camera extended data, so FromBytes returns null instead of a
        // handle.
        Assert.Null(WELSAVOAlsarenCameraExtendedData.FromBytes(File.ReadAllBytes(path), path));
    }
}
