// Stand-in for the helper process WELSAVO.exe, written for this project: its TranslatorService.
using System.Collections.Concurrent;
using System.Text.Json;
using MelmeNix.Translator;

namespace WELSAVOStandIn.Services
{
    /// <summary>Keeps one dictionary per language; a resource file is a JSON object of key → text.</summary>
    public class TranslatorService : ITranslatorService
    {
        private readonly ConcurrentDictionary<string, ConcurrentDictionary<string, string>> _languages = new();
        private string _currentLanguage;

        public void SetCurrentLanguage(string languageKey)
        {
            _currentLanguage = languageKey;
        }

        public void AddTranslateResource(string languageKey, Dictionary<string, string> resource)
        {
            var language = _languages.GetOrAdd(languageKey, _ => new ConcurrentDictionary<string, string>());
            foreach (var item in resource)
            {
                language[item.Key] = item.Value;
            }
        }

        public void AddTranslateResourceByFilePath(string languageKey, string filePath)
        {
            AddTranslateResource(languageKey, JsonSerializer.Deserialize<Dictionary<string, string>>(File.ReadAllText(filePath)));
        }

        public string Translate(string key)
        {
            return _currentLanguage != null && _languages.TryGetValue(_currentLanguage, out var language) && language.TryGetValue(key, out var text) ? text : key;
        }
    }
}
