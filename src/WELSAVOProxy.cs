/*
 * Holds every WELSAVO service that the rest of the SDK reaches through its getters, and decides
 * from the platform and the connection state which of them exist. The constructor builds the
 * connection plus the long-lived translator, test, log and vStation services, and, per platform,
 * the hardware detector and vid services. The feature services (after-sales, consultation, live
 * video, lorvizo, teaching, upgrader) are built when the connection reports Logon and torn down on
 * any other status, and UpdateFeatures re-applies the settings toggles while logged on. Each such
 * pass clears two shared lists, records what it created or disposed, and raises FeatureUpdated if
 * either list has entries.
 */
using MelmeNix.AfterSales;
using MelmeNix.Connect;
using MelmeNix.Hardware;
using MelmeNix.Log;
using MelmeNix.LiveVideo;
using MelmeNix.Lorvizo;
using MelmeNix.Teaching;
using MelmeNix.Translator;
using MelmeNix.Upgrade;
using MelmeNix.Vid;
using System;
using System.Collections.Generic;
using System.Reflection;
using MelmeNix.Consultation;
using MelmeNix.Test;
using MelmeNix.vStation;

namespace MelmeNix
{
    public class WELSAVOProxy
    {
        /// <summary>
        /// Features built during the current pass. It is cleared at the start of each pass and
        /// handed, with the dispose list, to FeatureUpdated subscribers.
        /// </summary>
        private readonly List<WELSAVOFeature> _createFeatureList;
        /// <summary>
        /// Features torn down during the current pass. AbnormalCrashed adds to it without clearing
        /// it first.
        /// </summary>
        private readonly List<WELSAVOFeature> _disposeFeatureList;

        /// <summary>
        /// Owns the login state. Its StatusChanged events drive feature creation and disposal, and
        /// its IsUseOldTerminalSdk flag gates most features. Dispose and AbnormalCrashed set it to
        /// null.
        /// </summary>
        private WELSAVOConnect _welsavoConnect;
        private FISvStation _fisvStation;
        private WELSAVOTranslator _welsavoTranslator;
        private WELSAVOUpgrader _welsavoUpgrader;
        private WELSAVOTeaching _welsavoTeaching;
        private WELSAVOLorvizo _welsavoLorvizo;
        private WELSAVOTest _welsavoTest;
        private WELSAVOLog _welsavoLog;
        private WELSAVOAfterSales _welsavoAfterSales;
        /// <summary>
        /// The live video fields are filled only by CreateLiveVideo on logon, never by the
        /// constructor.
        /// </summary>
        private WELSAVOLiveVideoForWindows _welsavoLiveVideoForWindows;
        private WELSAVOLiveVideoForAndroid _welsavoLiveVideoForAndroid;
        private WELSAVOVidForWindows _welsavoVidForWindows;
        private WELSAVOVidForAndroid _welsavoVidForAndroid;
        private WELSAVOConsultationForWindows _welsavoConsultationForWindows;
        private WELSAVOConsultationForAndroid _welsavoConsultationForAndroid;
        private WELSAVOHardwareDetectorForWindows _welsavoHardwareDetectorForWindows;
        private WELSAVOHardwareDetectorForAndroid _welsavoHardwareDetectorForAndroid;

        /// <summary>
        /// Relays the upgrader's event with this proxy as sender, after after-sales has been forced
        /// to disconnect.
        /// </summary>
        internal event EventHandler<string> ReadyToUpgrade;

        /// <summary>
        /// Raised only when a pass created or disposed at least one feature.
        /// </summary>
        public event EventHandler<WELSAVOFeatureUpdatedInfo> FeatureUpdated;

        public WELSAVOProxy()
        {
            _createFeatureList = new List<WELSAVOFeature>();
            _disposeFeatureList = new List<WELSAVOFeature>();

            _welsavoConnect = new WELSAVOConnect();
            // Every later status change runs OnStatusChanged, which builds the features on Logon
            // and disposes them on any other status.
            _welsavoConnect.StatusChanged += OnStatusChanged;

            _welsavoTranslator = new WELSAVOTranslator();
            _welsavoTest = new WELSAVOTest();
            _welsavoLog = new WELSAVOLog();
            _fisvStation = new FISvStation();

            // On a platform other than Windows or Android, neither the detector nor the vid
            // service is built, and their getters return null.
            switch (WELSAVO.Platform)
            {
                case WELSAVOPlatform.Windows:
                    _welsavoHardwareDetectorForWindows = new WELSAVOHardwareDetectorForWindows();
                    _welsavoVidForWindows = new WELSAVOVidForWindows();
                    break;
                case WELSAVOPlatform.Android:
                    _welsavoHardwareDetectorForAndroid = new WELSAVOHardwareDetectorForAndroid();
                    _welsavoVidForAndroid = new WELSAVOVidForAndroid();
                    break;
            }
        }

        public IFISConnect GetWELSAVOConnect()
        {
            return _welsavoConnect;
        }

        /// <summary>
        /// Null until a logon with after-sales enabled and the new terminal SDK, or until
        /// UpdateFeatures turns it on.
        /// </summary>
        public IFISAfterSales GetWELSAVOAfterSales()
        {
            return _welsavoAfterSales;
        }

        public IFISLorvizo GetWELSAVOLorvizo()
        {
            return _welsavoLorvizo;
        }

        public IFISTeaching GetWELSAVOTeaching()
        {
            return _welsavoTeaching;
        }

        /// <summary>
        /// Returns the platform's instance. It is null when consultation is disabled, when the
        /// device is not logged on, or when the platform is neither Windows nor Android.
        /// </summary>
        public IFISConsultation GetWELSAVOConsultation()
        {
            switch (WELSAVO.Platform)
            {
                case WELSAVOPlatform.Windows:
                    return _welsavoConsultationForWindows;
                case WELSAVOPlatform.Android:
                    return _welsavoConsultationForAndroid;
            }

            return null;
        }

        public IFISvStation GetFISvStation()
        {
            return _fisvStation;
        }

        public IFISTranslator GetWELSAVOTranslator()
        {
            return _welsavoTranslator;
        }

        public IFISTest GetWELSAVOTest()
        {
            return _welsavoTest;
        }

        public IFISLog GetWELSAVOLog()
        {
            return _welsavoLog;
        }

        /// <summary>
        /// Null before logon, after logoff, and whenever the connection uses the old terminal SDK.
        /// </summary>
        public IFISUpgrader GetWELSAVOUpgrader()
        {
            return _welsavoUpgrader;
        }

        public IFISVid GetWELSAVOVid()
        {
            switch (WELSAVO.Platform)
            {
                case WELSAVOPlatform.Windows:
                    return _welsavoVidForWindows;
                case WELSAVOPlatform.Android:
                    return _welsavoVidForAndroid;
            }

            return null;
        }

        /// <summary>
        /// Non-null only after a logon with the new terminal SDK; the LiveVideoEnabled setting does
        /// not affect it.
        /// </summary>
        public IFISLiveVideo GetWELSAVOLiveVideo()
        {
            switch (WELSAVO.Platform)
            {
                case WELSAVOPlatform.Windows:
                    return _welsavoLiveVideoForWindows;
                case WELSAVOPlatform.Android:
                    return _welsavoLiveVideoForAndroid;
            }

            return null;
        }

        public IFISHardwareDetector GetWELSAVOHardwareDetector()
        {
            switch (WELSAVO.Platform)
            {
                case WELSAVOPlatform.Windows:
                    return _welsavoHardwareDetectorForWindows;
                case WELSAVOPlatform.Android:
                    return _welsavoHardwareDetectorForAndroid;
            }

            return null;
        }

        internal void UpdateUltrasoundMachineInfo(UltrasoundMachineInfo ultrasoundMachineInfo)
        {
            _welsavoConnect.UpdateUltrasoundMachineInfo(ultrasoundMachineInfo);
        }

        internal string GetCurrentWELSAVOPackageVersion()
        {
            return _welsavoConnect.GetCurrentWELSAVOPackageVersion();
        }

        /// <summary>
        /// Re-applies the after-sales, consultation, lorvizo and teaching toggles from settings to
        /// the live services, then sends the full set of toggles to the connection. Live video and
        /// the upgrader are left as they are.
        /// </summary>
        internal void UpdateFeatures()
        {
            try
            {
                // When not logged on, nothing happens here; the toggles take effect at the next
                // Logon through CreateFeatures.
                if (_welsavoConnect.Status == DeviceStatus.Logon)
                {
                    // LiveVideoEnabled is passed on to the connection even though no local live
                    // video service is changed in this method.
                    var featureSettings = new WELSAVOFeatureSettings
                    {
                        AfterSalesEnabled = WELSAVOSettings.Instance.AfterSalesEnabled,
                        ConsultationEnabled = WELSAVOSettings.Instance.ConsultationEnabled,
                        LiveVideoEnabled = WELSAVOSettings.Instance.LiveVideoEnabled,
                        LorvizoEnabled = WELSAVOSettings.Instance.LorvizoEnabled,
                        TeachingEnabled = WELSAVOSettings.Instance.TeachingEnabled,
                    };

                    // Clearing first makes the event report only this pass. Example: teaching is
                    // on and lorvizo is off, and the user turns teaching off and lorvizo on. The
                    // dispose list becomes [Teaching], the create list becomes [Lorvizo], and the
                    // event fires once with both.
                    ClearFeatureList();

                    UpdateAfterSales();
                    UpdateConsultation();
                    UpdateLorvizo();
                    UpdateTeaching();

                    // The connection is told only after the local services have already been added
                    // or removed.
                    _welsavoConnect.UpdateFeatures(featureSettings);

                    OnFeatureUpdated();
                }
            }
            catch (Exception e)
            {
                // Any exception is logged as an error through the static notification, naming the
                // declaring class and the method, and is not rethrown. If it happens before
                // OnFeatureUpdated, no event is raised for that pass.
                WELSAVO.WELSAVOLogInfoNotificated?.Invoke(null, new WELSAVOLogEventArgs(WELSAVODeviceLogCategory.Error, $"错误方法名：{MethodBase.GetCurrentMethod().DeclaringType.Name}.{MethodBase.GetCurrentMethod().Name}, 错误信息：{e}"));
            }
        }

        /// <summary>
        /// Teardown after a crash. The connection is only unhooked and dropped, not disconnected or
        /// disposed. Every other service is disposed directly, without clearing the feature lists
        /// and without raising FeatureUpdated.
        /// </summary>
        internal void AbnormalCrashed()
        {
            if (_welsavoConnect != null)
            {
                _welsavoConnect.StatusChanged -= OnStatusChanged;
                _welsavoConnect = null;
            }

            DisposeFISvStation();
            DisposeWELSAVOVid();
            DisposeWELSAVOTest();
            DisposeWELSAVOLog();
            DisposeWELSAVOHardwareDetector();

            DisposeAfterSales();
            DisposeConsultation();
            DisposeLiveVideo();
            DisposeLorvizo();
            DisposeTeaching();

            DisposeUpgrader();
        }

        /// <summary>
        /// Orderly shutdown: a logged-on connection is disconnected first, then unhooked and
        /// disposed.
        /// </summary>
        internal void Dispose()
        {
            if (_welsavoConnect != null)
            {
                if (_welsavoConnect.Status == DeviceStatus.Logon)
                {
                    _welsavoConnect.Disconnect();
                }

                // Disconnect runs while the handler is still subscribed, so any status change it
                // raises still reaches OnStatusChanged and may already dispose the features.
                _welsavoConnect.StatusChanged -= OnStatusChanged;
                _welsavoConnect.Dispose();
                _welsavoConnect = null;
            }

            DisposeFISvStation();
            DisposeWELSAVOVid();
            DisposeWELSAVOTest();
            DisposeWELSAVOLog();
            DisposeWELSAVOHardwareDetector();

            // Removes whatever features are left. Each dispose step skips null fields, so running
            // after OnStatusChanged disposes nothing twice, and the event fires only if something
            // remained.
            DisposeFeatures();
        }

        /// <summary>
        /// There are three outcomes. An existing service that settings now disable is disposed and
        /// recorded. A missing service that settings enable is created and recorded. Otherwise
        /// nothing changes and nothing is recorded.
        /// </summary>
        private void UpdateAfterSales()
        {
            if (this._welsavoAfterSales != null && !WELSAVOSettings.Instance.AfterSalesEnabled)
            {
                this._welsavoAfterSales.Dispose();
                this._welsavoAfterSales = null;

                this._disposeFeatureList.Add(WELSAVOFeature.AfterSales);
                return;
            }

            if (this._welsavoAfterSales == null && WELSAVOSettings.Instance.AfterSalesEnabled)
            {
                this._welsavoAfterSales = new WELSAVOAfterSales();

                this._createFeatureList.Add(WELSAVOFeature.AfterSales);
            }
        }

        /// <summary>
        /// Same three outcomes as UpdateAfterSales, applied only to the current platform's field;
        /// other platforms change nothing.
        /// </summary>
        private void UpdateConsultation()
        {
            switch (WELSAVO.Platform)
            {
                case WELSAVOPlatform.Windows:
                    if (_welsavoConsultationForWindows != null && !WELSAVOSettings.Instance.ConsultationEnabled)
                    {
                        _welsavoConsultationForWindows.Dispose();
                        _welsavoConsultationForWindows = null;

                        _disposeFeatureList.Add(WELSAVOFeature.Consultation);
                    }
                    else if (_welsavoConsultationForWindows == null && WELSAVOSettings.Instance.ConsultationEnabled)
                    {
                        _welsavoConsultationForWindows = new WELSAVOConsultationForWindows();

                        _createFeatureList.Add(WELSAVOFeature.Consultation);
                    }

                    break;
                case WELSAVOPlatform.Android:
                    if (_welsavoConsultationForAndroid != null && !WELSAVOSettings.Instance.ConsultationEnabled)
                    {
                        _welsavoConsultationForAndroid.Dispose();
                        _welsavoConsultationForAndroid = null;

                        _disposeFeatureList.Add(WELSAVOFeature.Consultation);
                    }
                    else if (_welsavoConsultationForAndroid == null && WELSAVOSettings.Instance.ConsultationEnabled)
                    {
                        _welsavoConsultationForAndroid = new WELSAVOConsultationForAndroid();

                        _createFeatureList.Add(WELSAVOFeature.Consultation);
                    }

                    break;
            }
        }

        /// <summary>
        /// Same three outcomes as UpdateAfterSales, driven by LorvizoEnabled.
        /// </summary>
        private void UpdateLorvizo()
        {
            if (this._welsavoLorvizo != null && !WELSAVOSettings.Instance.LorvizoEnabled)
            {
                this._welsavoLorvizo.Dispose();
                this._welsavoLorvizo = null;

                this._disposeFeatureList.Add(WELSAVOFeature.Lorvizo);

                return;
            }

            if (this._welsavoLorvizo == null && WELSAVOSettings.Instance.LorvizoEnabled)
            {
                this._welsavoLorvizo = new WELSAVOLorvizo();

                this._createFeatureList.Add(WELSAVOFeature.Lorvizo);
            }
        }

        /// <summary>
        /// Same three outcomes as UpdateAfterSales, driven by TeachingEnabled.
        /// </summary>
        private void UpdateTeaching()
        {
            if (this._welsavoTeaching != null && !WELSAVOSettings.Instance.TeachingEnabled)
            {
                this._welsavoTeaching.Dispose();
                this._welsavoTeaching = null;

                this._disposeFeatureList.Add(WELSAVOFeature.Teaching);

                return;
            }

            if (this._welsavoTeaching == null && WELSAVOSettings.Instance.TeachingEnabled)
            {
                this._welsavoTeaching = new WELSAVOTeaching();

                this._createFeatureList.Add(WELSAVOFeature.Teaching);
            }
        }

        /// <summary>
        /// Example: a logoff while lorvizo and the upgrader are alive gives a dispose list of
        /// [Lorvizo, Upgrade] and one event. A logoff with nothing alive leaves both lists empty
        /// and raises no event.
        /// </summary>
        private void OnFeatureUpdated()
        {
            if (_createFeatureList.Count > 0 || _disposeFeatureList.Count > 0)
            {
                FeatureUpdated?.Invoke(this, new WELSAVOFeatureUpdatedInfo(_createFeatureList, _disposeFeatureList));
            }
        }

        /// <summary>
        /// The log service is told whether the device is logged on. Logon builds the features and
        /// every other status disposes them.
        /// </summary>
        private void OnStatusChanged(object sender, DeviceStatus e)
        {
            // _welsavoLog is null after Dispose or AbnormalCrashed.
            if (_welsavoLog != null)
            {
                _welsavoLog.IsConnected = e == DeviceStatus.Logon;
            }

            switch (e)
            {
                case DeviceStatus.Logon:
                    CreateFeatures();
                    break;

                default:
                    DisposeFeatures();
                    break;
            }
        }

        /// <summary>
        /// Builds the features in a fixed order into a freshly cleared create list and raises one
        /// event for the whole batch.
        /// </summary>
        private void CreateFeatures()
        {
            ClearFeatureList();

            CreateAfterSales();
            CreateConsultation();
            CreateLiveVideo();
            CreateLorvizo();
            CreateTeaching();
            CreateUpgrader();

            OnFeatureUpdated();
        }

        /// <summary>
        /// With the old terminal SDK, after-sales, live video, lorvizo, teaching and the upgrader
        /// are never created. Consultation is still created.
        /// </summary>
        private void CreateAfterSales()
        {
            if (WELSAVOSettings.Instance.AfterSalesEnabled && _welsavoConnect.IsUseOldTerminalSdk == false)
            {
                _welsavoAfterSales = new WELSAVOAfterSales();

                _createFeatureList.Add(WELSAVOFeature.AfterSales);
            }
        }

        /// <summary>
        /// Nothing is created or recorded on a platform other than Windows or Android.
        /// </summary>
        private void CreateConsultation()
        {
            if (WELSAVOSettings.Instance.ConsultationEnabled)
            {
                switch (WELSAVO.Platform)
                {
                    case WELSAVOPlatform.Windows:
                        _welsavoConsultationForWindows = new WELSAVOConsultationForWindows();

                        _createFeatureList.Add(WELSAVOFeature.Consultation);
                        break;
                    case WELSAVOPlatform.Android:
                        _welsavoConsultationForAndroid = new WELSAVOConsultationForAndroid();

                        _createFeatureList.Add(WELSAVOFeature.Consultation);
                        break;
                }
            }
        }

        /// <summary>
        /// Depends only on the SDK flag and the platform. There is no settings check, so live video
        /// is created on every logon with the new SDK.
        /// </summary>
        private void CreateLiveVideo()
        {
            if (_welsavoConnect.IsUseOldTerminalSdk == false)
            {
                switch (WELSAVO.Platform)
                {
                    case WELSAVOPlatform.Windows:
                        _welsavoLiveVideoForWindows = new WELSAVOLiveVideoForWindows();
                        _createFeatureList.Add(WELSAVOFeature.LiveVideo);
                        break;
                    case WELSAVOPlatform.Android:
                        _welsavoLiveVideoForAndroid = new WELSAVOLiveVideoForAndroid();
                        _createFeatureList.Add(WELSAVOFeature.LiveVideo);
                        break;
                }
            }
        }

        private void CreateLorvizo()
        {
            if (WELSAVOSettings.Instance.LorvizoEnabled && _welsavoConnect.IsUseOldTerminalSdk == false)
            {
                _welsavoLorvizo = new WELSAVOLorvizo();

                _createFeatureList.Add(WELSAVOFeature.Lorvizo);
            }
        }

        private void CreateTeaching()
        {
            if (WELSAVOSettings.Instance.TeachingEnabled && _welsavoConnect.IsUseOldTerminalSdk == false)
            {
                _welsavoTeaching = new WELSAVOTeaching();

                _createFeatureList.Add(WELSAVOFeature.Teaching);
            }
        }

        private void CreateUpgrader()
        {
            if (_welsavoConnect.IsUseOldTerminalSdk == false)
            {
                _welsavoUpgrader = new WELSAVOUpgrader();
                // The handler is detached again in DisposeUpgrader; events arriving in between go
                // through OnReadyToUpgrade.
                _welsavoUpgrader.ReadyToUpgrade += OnReadyToUpgrade;

                _createFeatureList.Add(WELSAVOFeature.Upgrade);
            }
        }

        /// <summary>
        /// Mirror of CreateFeatures. Because each step skips null fields, the dispose list names
        /// only features that actually existed.
        /// </summary>
        private void DisposeFeatures()
        {
            ClearFeatureList();

            DisposeAfterSales();
            DisposeConsultation();
            DisposeLiveVideo();
            DisposeLorvizo();
            DisposeTeaching();
            DisposeUpgrader();

            OnFeatureUpdated();
        }

        /// <summary>
        /// Called at the start of every create, update and dispose pass, so a pass's event carries
        /// no entries from an earlier pass.
        /// </summary>
        private void ClearFeatureList()
        {
            _createFeatureList.Clear();
            _disposeFeatureList.Clear();
        }

        /// <summary>
        /// Disposing and nulling behind a null check makes repeat calls no-ops, so a feature is
        /// recorded at most once per pass.
        /// </summary>
        private void DisposeAfterSales()
        {
            if (_welsavoAfterSales != null)
            {
                _welsavoAfterSales.Dispose();
                _welsavoAfterSales = null;

                _disposeFeatureList.Add(WELSAVOFeature.AfterSales);
            }
        }

        private void DisposeConsultation()
        {
            switch (WELSAVO.Platform)
            {
                case WELSAVOPlatform.Windows:
                    if (_welsavoConsultationForWindows != null)
                    {
                        _welsavoConsultationForWindows.Dispose();
                        _welsavoConsultationForWindows = null;

                        _disposeFeatureList.Add(WELSAVOFeature.Consultation);
                    }

                    break;
                case WELSAVOPlatform.Android:
                    if (_welsavoConsultationForAndroid != null)
                    {
                        _welsavoConsultationForAndroid.Dispose();
                        _welsavoConsultationForAndroid = null;

                        _disposeFeatureList.Add(WELSAVOFeature.Consultation);
                    }

                    break;
            }
        }

        /// <summary>
        /// Only the current platform's field is checked and disposed.
        /// </summary>
        private void DisposeLiveVideo()
        {
            switch (WELSAVO.Platform)
            {
                case WELSAVOPlatform.Windows:
                    if (_welsavoLiveVideoForWindows != null)
                    {
                        _welsavoLiveVideoForWindows.Dispose();
                        _welsavoLiveVideoForWindows = null;
                        _disposeFeatureList.Add(WELSAVOFeature.LiveVideo);
                    }
                    break;
                case WELSAVOPlatform.Android:
                    if (_welsavoLiveVideoForAndroid != null)
                    {
                        _welsavoLiveVideoForAndroid.Dispose();
                        _welsavoLiveVideoForAndroid = null;
                        _disposeFeatureList.Add(WELSAVOFeature.LiveVideo);
                    }
                    break;
            }
           
        }

        private void DisposeLorvizo()
        {
            if (_welsavoLorvizo != null)
            {
                _welsavoLorvizo.Dispose();
                _welsavoLorvizo = null;

                _disposeFeatureList.Add(WELSAVOFeature.Lorvizo);
            }
        }

        private void DisposeTeaching()
        {
            if (_welsavoTeaching != null)
            {
                _welsavoTeaching.Dispose();
                _welsavoTeaching = null;

                _disposeFeatureList.Add(WELSAVOFeature.Teaching);
            }
        }

        private void DisposeUpgrader()
        {
            if (_welsavoUpgrader != null)
            {
                _welsavoUpgrader.Dispose();
                // The ReadyToUpgrade handler is detached after Dispose and before the field is
                // cleared.
                _welsavoUpgrader.ReadyToUpgrade -= OnReadyToUpgrade;
                _welsavoUpgrader = null;

                _disposeFeatureList.Add(WELSAVOFeature.Upgrade);
            }
        }

        /// <summary>
        /// The vStation, vid, test, log and hardware detector services are never recorded in the
        /// feature lists; they are removed only by Dispose or AbnormalCrashed.
        /// </summary>
        private void DisposeFISvStation()
        {
            _fisvStation?.Dispose();
            _fisvStation = null;
        }

        private void DisposeWELSAVOVid()
        {
            switch (WELSAVO.Platform)
            {
                case WELSAVOPlatform.Windows:
                    _welsavoVidForWindows?.Dispose();
                    _welsavoVidForWindows = null;
                    break;
                case WELSAVOPlatform.Android:
                    _welsavoVidForAndroid?.Dispose();
                    _welsavoVidForAndroid = null;
                    break;
            }
        }
        
        private void DisposeWELSAVOTest()
        {
            _welsavoTest?.Dispose();
            _welsavoTest = null;
        }

        private void DisposeWELSAVOLog()
        {
            _welsavoLog?.Dispose();
            _welsavoLog = null;
        }

        private void DisposeWELSAVOHardwareDetector()
        {
            switch (WELSAVO.Platform)
            {
                case WELSAVOPlatform.Windows:
                    _welsavoHardwareDetectorForWindows?.Dispose();
                    _welsavoHardwareDetectorForWindows = null;
                    break;
                case WELSAVOPlatform.Android:
                    _welsavoHardwareDetectorForAndroid?.Dispose();
                    _welsavoHardwareDetectorForAndroid = null;
                    break;
            }
        }

        /// <summary>
        /// After-sales is forced to disconnect before the proxy's own subscribers hear of the
        /// upgrade. The string from the upgrader is passed on unchanged.
        /// </summary>
        private void OnReadyToUpgrade(object sender, string e)
        {
            _welsavoAfterSales?.ForceDisconnect();

            ReadyToUpgrade?.Invoke(this, e);
        }

        /// <summary>
        /// Pushes the consultation camera, mic and speaker chosen in settings to the current
        /// platform's detector. A null configuration passes null for all three, and a null detector
        /// skips the calls.
        /// </summary>
        internal void UpdateHardwareInfo()
        {
            switch (WELSAVO.Platform)
            {
                case WELSAVOPlatform.Windows:
                    _welsavoHardwareDetectorForWindows?.SetCurrentCameraDeviceForConsultation(WELSAVOSettings.Instance.ConsultationConfiguration?.ConsultationCameraInfo);
                    _welsavoHardwareDetectorForWindows?.SetCurrentMicDeviceForConsultation(WELSAVOSettings.Instance.ConsultationConfiguration?.ConsultationMicInfo);
                    _welsavoHardwareDetectorForWindows?.SetCurrentSpeakerDeviceForConsultation(WELSAVOSettings.Instance.ConsultationConfiguration?.ConsultationSpeakerInfo);
                    break;
                case WELSAVOPlatform.Android:
                    _welsavoHardwareDetectorForAndroid?.SetCurrentCameraDeviceForConsultation(WELSAVOSettings.Instance.ConsultationConfiguration?.ConsultationCameraInfo);
                    _welsavoHardwareDetectorForAndroid?.SetCurrentMicDeviceForConsultation(WELSAVOSettings.Instance.ConsultationConfiguration?.ConsultationMicInfo);
                    _welsavoHardwareDetectorForAndroid?.SetCurrentSpeakerDeviceForConsultation(WELSAVOSettings.Instance.ConsultationConfiguration?.ConsultationSpeakerInfo);
                    break;
            }
        }
    }
}
