/*
 * Tests translation: resources are added per language from a dictionary or a JSON file, looked up
 * by the current language, and a key with no entry is returned as it stands.
 */
using MelmeNix.Translator;

namespace MelmeNix.Tests;

/// <summary>J10: translation by the helper's dictionaries.</summary>
public class TranslatorTests
{
    [Fact]
    public void TranslatesByTheCurrentLanguageFromADictionaryOrAFile()
    {
        using var standIn = StandIn.Enable();
        IFISTranslator translator = standIn.Proxy!.GetWELSAVOTranslator();
        var file = Path.Combine(standIn.Folder, "zh.json");
        File.WriteAllText(file, "{\"Start\":\"开始\",\"Stop\":\"停止\"}");

        translator.AddTranslateResource("en", new Dictionary<string, string> { ["Start"] = "Start scan" });
        translator.AddTranslateResource("zh", file);
        translator.SetCurrentLanguage("en");
        Assert.Equal("Start scan", translator.Translate("Start"));
        Assert.Equal("Stop", translator.Translate("Stop"));
        translator.SetCurrentLanguage("zh");
        Assert.Equal("开始", translator.Translate("Start"));
        Assert.Equal("停止", translator.Translate("Stop"));
        // A key missing from the current language comes back unchanged, as Stop did under en.
        Assert.Equal("Unknown", translator.Translate("Unknown"));

        // fr.json is never written, so adding it must not throw; instead an Error log naming
        // WELSAVOTranslator.AddTranslateResource is expected.
        translator.AddTranslateResource("fr", Path.Combine(standIn.Folder, "fr.json"));
        Assert.Contains(standIn.Logs, l => l.LogType == WELSAVODeviceLogCategory.Error && l.Msg.Contains("WELSAVOTranslator.AddTranslateResource"));
    }
}
