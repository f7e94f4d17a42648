/*
 * Holds string resources for each language, added from a dictionary or a file, and translates keys
 * for the selected language.
 */
using System.Collections.Generic;

namespace MelmeNix.Translator
{
    public interface IFISTranslator
    {
        void AddTranslateResource(string languageKey, Dictionary<string, string> resource);
        void AddTranslateResource(string languageKey, string filePath);
        void SetCurrentLanguage(string languageKey);
        string Translate(string key);
    }
}
