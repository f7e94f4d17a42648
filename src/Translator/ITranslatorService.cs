/*
 * Service form of IFISTranslator. The file-path overload is renamed
 * AddTranslateResourceByFilePath, so the two resource sources differ by name.
 */
using System.Collections.Generic;

namespace MelmeNix.Translator
{
    public interface ITranslatorService : IService
    {
        void SetCurrentLanguage(string languageKey);
        void AddTranslateResource(string languageKey, Dictionary<string, string> resource);
        void AddTranslateResourceByFilePath(string languageKey, string filePath);
        string Translate(string key);
    }
}
