// Stand-in for the helper process WELSAVO.exe, written for this project: a plain program that
// serves the library's services on 8090 and pairs with it over the boot-up pipe.
using System.Text;
using JsonRpcLite.Network;
using JsonRpcLite.Rpc;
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
using MelmeNix.vStation;
using WELSAVOStandIn;
using WELSAVOStandIn.Services;

Host.LogPath = args.Length > 0 ? args[0] : null;
Host.Data = StandInData.Load(Path.Combine(Host.Folder, "WELSAVOData.json"));

var server = new JsonRpcServer();
server.RegisterService<IConnectionService>(new ConnectionService());
server.RegisterService<ITranslatorService>(new TranslatorService());
server.RegisterService<ITestService>(new TestService());
server.RegisterService<IUpgraderService>(new UpgraderService());
server.RegisterService<IVStationService>(new VStationService());
server.RegisterService<ITeachingService>(new TeachingService());
server.RegisterService<ILorvizoService>(new LorvizoService());
server.RegisterService<ILogService>(new LogService());
server.RegisterService<IVidService>(new VidService());
server.RegisterService<ILiveVideoService>(new LiveVideoService());
server.RegisterService<IHardwareService>(new HardwareService());
server.RegisterService<IAfterSalesService>(new AfterSalesService());
server.RegisterService<IConsultationService>(new ConsultationService());
server.RegisterService<IStandInService>(new StandInService());
server.UseEngine(new JsonRpcHttpServerEngine("http://127.0.0.1:8090/"));
server.Start();
Host.Log("Services up on http://127.0.0.1:8090/");

// The library sends its entry assembly's name, UTF-16, after an Int32 length.
var bootUpPipe = new PipeServer(WELSAVOConsts.PipeForWELSAVOExeBootUpCheck);
bootUpPipe.DataReceived += (_, bytes) => Host.Log($"Paired with {Encoding.Unicode.GetString(bytes)}");
bootUpPipe.StartAndReceive();

Thread.Sleep(Timeout.Infinite);
