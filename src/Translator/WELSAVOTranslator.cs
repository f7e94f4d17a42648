/*
 * Forwards translation calls to a translator service from the JSON-RPC client, logging any
 * exception through WELSAVO.WELSAVOLogInfoNotificated instead of throwing it. Resources are added
 * per language key, either as a dictionary or by file path, and SetCurrentLanguage takes the same
 * kind of key. Translate returns the service's string, or null when the call fails.
 */
using System;
using System.Collections.Generic;
using System.Reflection;

namespace MelmeNix.Translator
{
    internal class WELSAVOTranslator : IFISTranslator
    {
        private readonly ITranslatorService _translatorService;

        public WELSAVOTranslator()
        {
            _translatorService = WELSAVOJsonRpcClient.GetService<ITranslatorService>();
        }

        /// <summary>
        /// The dictionary is sent to the service as given; any exception is logged, and the caller
        /// is not told.
        /// </summary>
        public void AddTranslateResource(string languageKey, Dictionary<string, string> resource)
        {
            try
            {
                _translatorService.AddTranslateResource(languageKey, resource);
            }
            catch (Exception ex)
            {
                WELSAVO.WELSAVOLogInfoNotificated?.Invoke(null, new WELSAVOLogEventArgs(WELSAVODeviceLogCategory.Error, $"错误方法名：{MethodBase.GetCurrentMethod().DeclaringType.Name}.{MethodBase.GetCurrentMethod().Name}, 错误信息：{ex}"));
            }
        }

        /// <summary>
        /// Same name, different service method: only the path is sent, and this method does not
        /// check that the file exists.
        /// </summary>
        public void AddTranslateResource(string languageKey, string filePath)
        {
            try
            {
                _translatorService.AddTranslateResourceByFilePath(languageKey, filePath);
            }
            catch (Exception ex)
            {
                WELSAVO.WELSAVOLogInfoNotificated?.Invoke(null, new WELSAVOLogEventArgs(WELSAVODeviceLogCategory.Error, $"错误方法名：{MethodBase.GetCurrentMethod().DeclaringType.Name}.{MethodBase.GetCurrentMethod().Name}, 错误信息：{ex}"));
            }
        }

        public void SetCurrentLanguage(string languageKey)
        {
            try
            {
                _translatorService.SetCurrentLanguage(languageKey);
            }
            catch (Exception ex)
            {
                WELSAVO.WELSAVOLogInfoNotificated?.Invoke(null, new WELSAVOLogEventArgs(WELSAVODeviceLogCategory.Error, $"错误方法名：{MethodBase.GetCurrentMethod().DeclaringType.Name}.{MethodBase.GetCurrentMethod().Name}, 错误信息：{ex}"));
            }
        }

        /// <summary>
        /// Returns null on failure, which callers cannot tell apart from a null the service itself
        /// returns.
        /// </summary>
        public string Translate(string key)
        {
            try
            {
                return _translatorService.Translate(key);
            }
            catch (Exception ex)
            {
                WELSAVO.WELSAVOLogInfoNotificated?.Invoke(null, new WELSAVOLogEventArgs(WELSAVODeviceLogCategory.Error, $"错误方法名：{MethodBase.GetCurrentMethod().DeclaringType.Name}.{MethodBase.GetCurrentMethod().Name}, 错误信息：{ex}"));
            }
            return null;
        }
    }
}
