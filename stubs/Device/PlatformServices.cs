// Stand-in for the phone (Android device): what Xamarin.Forms asks of the platform (threads, timers,
// sizes, opening URIs, the screen's metrics and system resources).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace AndroidDevice
{
    sealed class PlatformServices : IPlatformServices
    {
        readonly UiThread ui;
        readonly List<Timer> timers = new List<Timer>();

        public PlatformServices(UiThread ui)
        {
            this.ui = ui;
        }

        public event Action<Uri> UriOpened;

        public bool IsInvokeRequired => !ui.IsCurrent;

        /// <summary>
        /// Always reports the light theme, whereas a real Android device follows the system's
        /// dark-mode setting.
        /// </summary>
        public OSAppTheme RequestedTheme => OSAppTheme.Light;

        public string RuntimePlatform => Xamarin.Forms.Device.Android;

        public void BeginInvokeOnMainThread(Action action) => ui.Post(action);

        public Ticker CreateTicker() => new TimerTicker(ui);

        public Assembly[] GetAssemblies() => AppDomain.CurrentDomain.GetAssemblies();

        public string GetHash(string input) => GetMD5Hash(input);

        public string GetMD5Hash(string input)
        {
            using (var md5 = MD5.Create())
                return string.Concat(md5.ComputeHash(Encoding.UTF8.GetBytes(input)).Select(b => b.ToString("x2")));
        }

        public double GetNamedSize(NamedSize size, Type targetElementType, bool useOldSizes)
        {
            switch (size)
            {
                case NamedSize.Micro: return 10;
                case NamedSize.Small: return 12;
                case NamedSize.Medium: return 14;
                case NamedSize.Large: return 18;
                case NamedSize.Title: return 24;
                case NamedSize.Subtitle: return 16;
                case NamedSize.Header: return 96;
                case NamedSize.Caption: return 12;
                default: return 14;
            }
        }

        public Color GetNamedColor(string name) => Color.Default;

        public async Task<Stream> GetStreamAsync(Uri uri, CancellationToken cancellationToken)
        {
            using (var client = new HttpClient())
            {
                var response = await client.GetAsync(uri, cancellationToken);
                if (!response.IsSuccessStatusCode)
                    return null;
                return new MemoryStream(await response.Content.ReadAsByteArrayAsync());
            }
        }

        /// <summary>
        /// Throws here, where the real Android platform hands back the app's isolated storage.
        /// </summary>
        public IIsolatedStorageFile GetUserStoreForApplication() => throw new NotSupportedException();

        public void OpenUriAction(Uri uri) => UriOpened?.Invoke(uri);

        public void StartTimer(TimeSpan interval, Func<bool> callback)
        {
            Timer timer = null;
            timer = new Timer(_ => ui.Post(() =>
            {
                if (callback())
                    timer.Change(interval, Timeout.InfiniteTimeSpan);
                else
                    Stop(timer);
            }));
            lock (timers)
                timers.Add(timer);
            timer.Change(interval, Timeout.InfiniteTimeSpan);
        }

        void Stop(Timer timer)
        {
            timer.Dispose();
            lock (timers)
                timers.Remove(timer);
        }

        public void StopTimers()
        {
            lock (timers)
            {
                foreach (var timer in timers)
                    timer.Dispose();
                timers.Clear();
            }
        }

        public void QuitApplication()
        {
        }

        public SizeRequest GetNativeSize(VisualElement view, double widthConstraint, double heightConstraint)
        {
            // Every view gets a fixed 100×20 size whatever the constraints, where the real
            // platform measures the native view.
            return new SizeRequest(new Size(100, 20));
        }

        sealed class TimerTicker : Ticker
        {
            readonly UiThread ui;
            Timer timer;

            public TimerTicker(UiThread ui)
            {
                this.ui = ui;
            }

            protected override void EnableTimer()
            {
                timer = new Timer(_ => ui.Post(() => SendSignals()), null, 16, 16);
            }

            protected override void DisableTimer()
            {
                timer?.Dispose();
                timer = null;
            }
        }
    }

    sealed class PhoneDeviceInfo : DeviceInfo
    {
        public override Size PixelScreenSize => new Size(1080, 1920);

        public override Size ScaledScreenSize => new Size(360, 640);

        public override double ScalingFactor => 3;
    }

    sealed class SystemResourcesProvider : ISystemResourcesProvider
    {
        public IResourceDictionary GetSystemResources() => new ResourceDictionary();
    }
}
