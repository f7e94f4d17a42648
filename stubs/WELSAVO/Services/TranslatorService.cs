using MelmeNix;
using MelmeNix.AfterSales;
using MelmeNix.Connect;
using MelmeNix.Consultation;
using MelmeNix.Hardware;
using MelmeNix.LiveVideo;
using MelmeNix.Log;
using MelmeNix.Lorvizo;
using MelmeNix.Teaching;
using MelmeNix.Test;
using MelmeNix.Translator;
using MelmeNix.Upgrade;
using MelmeNix.Vid;
using MelmeNix.Vid.TransVid;
using MelmeNix.vStation;

namespace WELSAVOStandIn.Services
{
    /// <summary>The helper's TranslatorService (not yet served: every call fails).</summary>
    public class TranslatorService : ITranslatorService
    {
        public void SetCurrentLanguage(string languageKey) => throw new NotSupportedException();

        public void AddTranslateResource(string languageKey, Dictionary<string, string> resource) => throw new NotSupportedException();

        public void AddTranslateResourceByFilePath(string languageKey, string filePath) => throw new NotSupportedException();

        public string Translate(string key) => throw new NotSupportedException();
    }
}
