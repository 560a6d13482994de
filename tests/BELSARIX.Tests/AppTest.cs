using System;
using System.IO;
using System.Net.Http;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Text.Json.Nodes;
using System.Threading;
using Android.Host;
using BELSARIX.Services;
using CommonServiceLocator;
using DeviceHost;
using Unity;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace BELSARIX.Tests
{
    /// <summary>
    /// Runs the app as the device does: the voter portal stand-in in this process on a copy of its data,
    /// a new phone for each test.
    /// </summary>
    public abstract class AppTest : IDisposable
    {
        static readonly string DataFile = Path.Combine(Path.GetTempPath(), $"belsarix-portal-{Environment.ProcessId}.json");
        static readonly StringWriter Output = new StringWriter();

        protected readonly JsonNode Data = JsonNode.Parse(File.ReadAllText(SourceData()));
        protected Phone Phone;

        static AppTest()
        {
            File.Copy(SourceData(), DataFile, true);
            Console.SetOut(TextWriter.Synchronized(Output));
            var portal = Assembly.Load("VoterPortal").EntryPoint;
            var arguments = new object[] { new[] { DataFile } };
            new Thread(() => portal.Invoke(null, arguments)) { IsBackground = true }.Start();
            using var http = new HttpClient();
            for (var i = 0; ; i++)
                try
                {
                    http.GetStringAsync(Config.VoterPortalServiceUrl + "GetSettings?appVersion=1.0").Wait();
                    break;
                }
                catch (Exception) when (i < 300)
                {
                    Thread.Sleep(100);
                }
        }

        protected AppTest()
        {
            SaveData();
            AndroidDevice.Folder = Directory.CreateTempSubdirectory("belsarix-device").FullName;
            AndroidDevice.Printed.Clear();
            lock (Output)
                Output.GetStringBuilder().Clear();
        }

        protected JsonNode Settings => Data["Settings"];

        /// <summary>The alert, browser, calendar and notification lines since the test began.</summary>
        protected static string Printed => string.Join("\n", AndroidDevice.Printed);

        /// <summary>What the portal printed (its error log) since the test began.</summary>
        protected static string PortalOutput
        {
            get { lock (Output) return Output.ToString(); }
        }

        protected static IUnityContainer Container => ServiceLocator.Current.GetInstance<IUnityContainer>();

        protected void SaveData() => File.WriteAllText(DataFile, Data.ToJsonString());

        /// <summary>Starts the app anew on this phone, as a new process: nothing of the last one is kept.</summary>
        protected string Start()
        {
            typeof(SettingsService).GetProperty(nameof(SettingsService.Instance)).SetValue(null, null);
            Phone = new Phone();
            return Phone.Screen();
        }

        /// <summary>Touches the screen one line at a time and returns the screen after the last touch.</summary>
        protected string Do(params string[] touches)
        {
            var screen = Phone.Screen();
            foreach (var touch in touches)
                screen = Phone.Do(touch);
            return screen;
        }

        /// <summary>Searches from the home page by name, zip and birth month and year (empty ones left out).</summary>
        protected string Search(string first, string last, string zip = "", string month = "", string year = "")
        {
            Do("tap Search", $"type First Name {first}", $"type Last Name {last}", $"type Zip Code {zip}");
            if (month != "")
                Do($"pick Birth Month {month}", $"pick Birth Year {year}");
            return Do("tap Continue");
        }

        /// <summary>Starts the app and signs in as Marie Thibodeaux of 70808, born November 1962 (voter 1002).</summary>
        protected string SignIn()
        {
            Start();
            return Search("Marie", "Thibodeaux", "70808", "November", "1962");
        }

        static string SourceData([CallerFilePath] string path = "") =>
            Path.Combine(Path.GetDirectoryName(path), "..", "..", "stubs", "voterportal", "portal-data.json");

        public void Dispose() => Directory.Delete(AndroidDevice.Folder, true);
    }
}
