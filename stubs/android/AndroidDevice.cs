// Stand-in for the Android device: its folder, main thread, launcher and screen output, driven by a host.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics.Tracing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using Android.App;
using Firebase.Messaging;

namespace Android.Host
{
    public static class AndroidDevice
    {
        static string _folder = Environment.GetEnvironmentVariable("BELSARIX_DEVICE_DIR")
            ?? Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".belsarix-device");
        static Type _serviceType;
        static FirebaseMessagingService _service;

        /// <summary>Where the device keeps its files; a new folder is a new device.</summary>
        public static string Folder
        {
            get => _folder;
            set { _folder = value; NotificationManager.Device = new NotificationManager(); }
        }

        public static List<string> Printed { get; } = new List<string>();

        public static Activity Activity { get; private set; }

        internal static MainLoop MainThread { get; private set; } = new MainLoop();

        internal static FirebaseMessagingService Service => _service ??= (FirebaseMessagingService)Activator.CreateInstance(_serviceType);

        public static void Print(string line)
        {
            lock (Printed) Printed.Add(line);
            Console.WriteLine(line);
        }

        internal static string File(string name) => Path.Combine(Directory.CreateDirectory(_folder).FullName, name);

        /// <summary>Starts the app process anew: the MainLauncher activity of the assembly is created and resumed.</summary>
        public static Activity Launch(Assembly app)
        {
            var types = app.GetTypes();
            _serviceType = types.Single(t => t.GetCustomAttribute<ServiceAttribute>() != null && t.IsSubclassOf(typeof(FirebaseMessagingService)));
            _service = null;
            // A new process: work the previous one left waiting never runs.
            MainThread = new MainLoop();
            Run(() =>
            {
                Activity = (Activity)Activator.CreateInstance(types.Single(t => t.GetCustomAttribute<ActivityAttribute>()?.MainLauncher == true));
                Activity.OnCreate(null);
                Activity.OnResume();
                // Firebase makes the device's token at app start when there is none yet.
                _ = FirebaseMessaging.Token;
            });
            return Activity;
        }

        public static void Sleep() => Run(Activity.OnPause);

        public static void Resume() => Run(Activity.OnResume);

        public static void Push(string message) => Run(() => Service.OnMessageReceived(new RemoteMessage(new Dictionary<string, string> { ["message"] = message })));

        /// <summary>Runs the action on the main thread, then the main thread until idle.</summary>
        public static void Run(Action action)
        {
            MainThread.Post(_ => action(), null);
            RunUntilIdle();
        }

        public static void RunUntilIdle(TimeSpan? quiet = null) => MainThread.RunUntilIdle(quiet ?? TimeSpan.FromSeconds(2));
    }

    /// <summary>The main thread's message loop; it runs on the host's thread while the host runs it.</summary>
    class MainLoop : SynchronizationContext
    {
        readonly BlockingCollection<Action> _queue = new BlockingCollection<Action>();
        static readonly HttpRequests _http = new HttpRequests();
        int _operations;

        public bool IsCurrent => Current == this;

        public override void Post(SendOrPostCallback d, object state)
        {
            _http.Answered = false;
            _queue.Add(() => d(state));
        }

        public override void OperationStarted() => Interlocked.Increment(ref _operations);

        public override void OperationCompleted() => Interlocked.Decrement(ref _operations);

        // Busy while an async-void operation is outstanding, thread-pool work is queued, or an HTTP request is in flight or
        // its answer (read and parsed on the thread pool) has not come back to the main thread yet (for up to 1 s); idle
        // after 20 ms neither busy nor posted to, or after `quiet` (2 s by default) not posted to, so a poller awaiting a
        // Task.Delay of 30 s does not keep the device busy.
        bool Busy => _operations > 0 || ThreadPool.PendingWorkItemCount > 0 || _http.Busy;

        public void RunUntilIdle(TimeSpan quiet)
        {
            var previous = Current;
            SetSynchronizationContext(this);
            try
            {
                var last = DateTime.UtcNow;
                for (var calm = 0; calm < 2 && DateTime.UtcNow - last < quiet;)
                {
                    var busy = Busy;
                    if (_queue.TryTake(out var work, 10))
                    {
                        work();
                        last = DateTime.UtcNow;
                        calm = 0;
                    }
                    else
                        calm = busy ? 0 : calm + 1;
                }
            }
            finally
            {
                SetSynchronizationContext(previous);
            }
        }
    }

    class HttpRequests : EventListener
    {
        int _inFlight;
        DateTime _stopped;

        public bool Answered { get; set; }

        public bool Busy => _inFlight > 0 || Answered && DateTime.UtcNow - _stopped < TimeSpan.FromSeconds(1);

        protected override void OnEventSourceCreated(EventSource source)
        {
            if (source.Name == "System.Net.Http")
                EnableEvents(source, EventLevel.Informational);
        }

        protected override void OnEventWritten(EventWrittenEventArgs e)
        {
            if (e.EventName == "RequestStart")
                Interlocked.Increment(ref _inFlight);
            else if (e.EventName == "RequestStop")
            {
                _stopped = DateTime.UtcNow;
                Answered = true;
                Interlocked.Decrement(ref _inFlight);
            }
        }
    }
}
