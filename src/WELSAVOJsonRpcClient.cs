/*
 * Builds one JSON-RPC client on a fixed local HTTP endpoint and creates a typed proxy for each of
 * thirteen service interfaces. The proxies are kept in a static list that GetService searches by
 * type. Start creates the client and proxies, and Stop empties the list and disposes the client.
 */
using MelmeNix.AfterSales;
using MelmeNix.Connect;
using MelmeNix.Consultation;
using MelmeNix.Hardware;
using MelmeNix.Helper;
using MelmeNix.LiveVideo;
using MelmeNix.Log;
using MelmeNix.Notification;
using MelmeNix.Lorvizo;
using MelmeNix.Teaching;
using MelmeNix.Test;
using MelmeNix.Translator;
using MelmeNix.Upgrade;
using MelmeNix.Vid;
using MelmeNix.vStation;
using JsonRpcLite.Network;
using JsonRpcLite.Rpc;
using System.Collections.Generic;
using System.Linq;

namespace MelmeNix
{
    internal class WELSAVOJsonRpcClient
    {        
        #region Member Variable

        private static JsonRpcClient _client;

        /// <summary>
        /// Filled by Start and emptied by Stop. Each Start appends a full set of proxies, so it is
        /// expected to be paired with a Stop.
        /// </summary>
        private static readonly List<IService> _services = new List<IService>();
        #endregion
        public static void Start()
        {
            CreateJsonRpcClient();
        }

        public static void Stop()
        {
            // After this, GetService returns the default of T until Start runs again. _client
            // keeps the disposed instance until it is replaced.
            _services.Clear();
            _client?.Dispose();
        }

        public static T GetService<T>() where T:IService
        {
            // Returns the first proxy assignable to T, or the default of T when none matches, for
            // example before Start.
            var service = _services.FirstOrDefault(s => s is T);
            return (T)service;
        }

        private static void CreateJsonRpcClient()
        {
            _client = new JsonRpcClient();
            var engine = new JsonRpcHttpClientEngine(@"http://127.0.0.1:8090/");
            // Every proxy below shares this one engine and endpoint.
            _client.UseEngine(engine);
            var connectService = _client.CreateProxy<IConnectionService>();
            _services.Add(connectService);

            var lorvizoService = _client.CreateProxy<ILorvizoService>();
            _services.Add(lorvizoService);

            var vStationService = _client.CreateProxy<IVStationService>();
            _services.Add(vStationService);

            var vidService = _client.CreateProxy<IVidService>();
            _services.Add(vidService);

            var translatorService = _client.CreateProxy<ITranslatorService>();
            _services.Add(translatorService);

            var upgraderService = _client.CreateProxy<IUpgraderService>();
            _services.Add(upgraderService);

            var teachingService = _client.CreateProxy<ITeachingService>();
            _services.Add(teachingService);

            var liveVideoService = _client.CreateProxy<ILiveVideoService>();
            _services.Add(liveVideoService);

            var consultationService = _client.CreateProxy<IConsultationService>();
            _services.Add(consultationService);

            var logService = _client.CreateProxy<ILogService>();
            _services.Add(logService);

            var testService = _client.CreateProxy<ITestService>();
            _services.Add(testService);

            var afterSalesService = _client.CreateProxy<IAfterSalesService>();
            _services.Add(afterSalesService);

            var hardwareService = _client.CreateProxy<IHardwareService>();
            _services.Add(hardwareService);
        }
    }
}
