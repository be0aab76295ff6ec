/*
 * Runs as a one-shot launcher. Constructing the window opens a log file under ProgramData, then
 * blocks while an app service connection to a fixed package is opened and sent a register_bg_task
 * command, and finally closes the window. The log must be set up first because CallService writes
 * to _Log from its first line.
 */
using LogMgr;
using System;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using Windows.ApplicationModel.AppService;
using Windows.Foundation.Collections;

namespace LaunchUWPService
{
    /// <summary>
    /// MainWindow.xaml 的互動邏輯
    /// </summary>
    public partial class MainWindow : Window
    {
        public Log _Log;
        public MainWindow()
        {
            Console.WriteLine("MainWindow() start");
            this.SetDebugLogPath();
            Console.WriteLine("CallService() start");
            // Running the call on the thread pool lets its awaits resume without this
            // constructor's thread, which Wait blocks until the whole call finishes.
            Task.Run(async () =>
            {
                await CallService();
            }).Wait();
            this.Close();
        }

        public void SetDebugLogPath()
        {
            _Log = new Log(Environment.GetEnvironmentVariable("PROGRAMDATA") + @"\OEM\Alririo Collection\log.txt", false);
            _Log.WriteLog(LogLevel.ENUM_Info, "[SetDebugLogPath] Log Start.");
        }

        private async Task CallService()
        {
            _Log.WriteLog(LogLevel.ENUM_Info, "[CallService] Start.");

            AppServiceConnection conn = new AppServiceConnection();
            conn.AppServiceName = "AlririoCollection.Service";
            conn.PackageFamilyName= "AlririoIncorporated.AlririoCollection_48frkmn4z8aw4";
            Console.WriteLine("Connect Start");
            // On any status other than Success, the method logs and returns before building the
            // message, so no command is sent.
            if (conn.OpenAsync().AsTask().Result != AppServiceConnectionStatus.Success)
            {
                _Log.WriteLog(LogLevel.ENUM_Info, "[CallService] AppServiceConnectionStatus Fail.");
                Console.WriteLine("Fail to connect");
                return;
            }
            Console.WriteLine("CallService() connectService");
            _Log.WriteLog(LogLevel.ENUM_Info, "[CallService] connectService");
            ValueSet message = new ValueSet();
            message.Add("Command", "register_bg_task");
            AppServiceResponse response = await conn.SendMessageAsync(message);
            Thread.Sleep(5000);

            // Only a successful reply is logged; any other status just reaches the closing console
            // line.
            if (response.Status == AppServiceResponseStatus.Success)
            {
                _Log.WriteLog(LogLevel.ENUM_Info, "[CallService] AppServiceResponseStatus.Success");
                Console.WriteLine(response.Status.ToString());
            }
            Console.WriteLine("CallService() end");
        }
    }
}
