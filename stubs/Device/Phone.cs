// Stand-in for the phone (Android device): runs the Android head on the Android stand-in and lets a
// person (Program) or a test drive it.
//
// Library API (every operation runs on the phone's UI thread; the app's async work goes on after it
// returns, so read the result with WaitFor/WaitUntil):
//   var servers = Servers.StartAll(databaseFile, dataSql);   // SQL Server stand-in :14330, Easypaisa :14380, website :14370
//   var phone = Phone.Start(filesDir);                        // the phone, FCM endpoint :14390, launcher activity
//   phone.Screen()                      text of the top page, the top popup over it, the pending alert
//   phone.WaitFor(text, timeout) / WaitUntil(screen => ..., timeout)   poll the screen, throw with it on timeout
//   phone.Tap(nameOrText)               Button, check/radio box, the nearest tap recognizer, or the list row
//   phone.Type(nameOrPlaceholder, text) / Enter(nameOrPlaceholder)     Entry or Editor text / Completed
//   phone.Item(n, listName = null)      taps row n (1-based) of the named or first visible list
//   phone.PickDate(date, pickerName = null)   answers the open (focused) or named date picker
//   phone.Answer(buttonOrYesNo)         answers the pending alert
//   phone.Back()                        the back key
//   phone.Network(on)                   network state seen by Plugin.Connectivity
//   phone.PickFile(path)                answers the pending file pick (null cancels) or the next one
//   phone.Sms, phone.LastSmsCode()      text messages received
//   phone.Notifications, phone.OpenNotification(n)   the notification shade (1-based), tapping one
//   phone.Token                         the phone's messaging token (FCM endpoint: POST /fcm/send)
//   phone.Alerts, phone.OpenedUris, phone.GetEntryState(name)
//   phone.Invoke(() => ...)             runs code on the UI thread
//   phone.Dispose()                     stops the phone's thread, timers and endpoint
// Xamarin.Forms keeps its state in statics: one phone at a time in a process.
//
// The screen, one item a line: "network: on|off", "== page: <type>", labels as their text, entries
// "[placeholder: text]" (" (locked)" when disabled), buttons "(text)", "[x] text"/"[ ] text" check
// boxes, "(o) text"/"( ) text" radio buttons, list rows "1. text | text" (nested lists indented),
// "carousel: 2/3" then the current item, "web: <url> (loading|loaded|failed)" and the loaded page's title,
// "gradient: #RRGGBB -> #RRGGBB (horizontal|vertical)", "(loading…)", "[date: dd-MM-yyyy]"; then
// "== popup: <type>" and its items, "== date picker: dd-MM-yyyy" while one is open,
// "== file picker: waiting for a file", "== alert: <title>", its message and "(accept) (cancel)".
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Android.Content;
using Plugin.Connectivity;
using Plugin.FilePicker;
using Plugin.FirebaseAuth;
using Rg.Plugins.Popup.Events;
using Rg.Plugins.Popup.Pages;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Platform.Android;
using XDevice = Xamarin.Forms.Device;

namespace AndroidDevice
{
    public sealed partial class Phone : IDisposable
    {
        readonly UiThread ui;
        readonly PlatformServices platform;
        readonly Assembly head;
        readonly List<Alert> alerts = new List<Alert>();
        readonly List<Sms> sms = new List<Sms>();
        readonly List<string> openedUris = new List<string>();
        readonly object gate = new object();
        FcmEndpoint fcm;
        Firebase.Messaging.FirebaseMessagingService messagingService;
        Xamarin.Forms.Application app;
        NavigationPage navigation;
        Page shownPage;
        TaskCompletionSource<string> pendingPick;
        string nextPick;
        bool hasNextPick;
        Action<string> log;

        Phone(string filesDir)
        {
            FilesDir = filesDir;
            ui = new UiThread(OnError);
            platform = new PlatformServices(ui);
            platform.UriOpened += uri =>
            {
                lock (gate)
                    openedUris.Add(uri.ToString());
                log?.Invoke("opened " + uri);
            };
            head = Assembly.Load("norvatec.Mobile.Droid");
            Assembly.Load("norvatec.Mobile");
        }

        public string FilesDir { get; }

        public string Token { get; private set; }

        // Also show images with a file source on the screen, as <img file>.
        public bool ShowImages { get; set; }

        // The URIs the app opened (tel:, mailto:, ...).
        public IReadOnlyList<string> OpenedUris
        {
            get { lock (gate) return openedUris.ToList(); }
        }

        // log gets what happens as it happens (opened URIs, SMS, app errors).
        public static Phone Start(string filesDir, int fcmPort = 14390, Action<string> log = null)
        {
            System.IO.Directory.CreateDirectory(filesDir);
            var phone = new Phone(filesDir) { log = log };
            try
            {
                phone.ui.Invoke(phone.SetUpPlatform);
                phone.fcm = FcmEndpoint.Start(fcmPort, phone.Deliver);
                phone.ui.Invoke(phone.Launch);
            }
            catch
            {
                phone.Dispose();
                throw;
            }
            return phone;
        }

        void SetUpPlatform()
        {
            XDevice.PlatformServices = platform;
            XDevice.Info = new PhoneDeviceInfo();
            DependencyService.Register<ISystemResourcesProvider, SystemResourcesProvider>();

            MessagingCenter.Subscribe<Page, AlertArguments>(this, Page.AlertSignalName, (page, args) =>
            {
                lock (gate)
                    alerts.Add(new Alert(page, args));
            });
            CrossConnectivity.SetIsConnected(true);
            CrossFilePicker.ChooseFile = ChooseFile;
            CrossFirebaseAuth.SmsSent += OnSmsSent;
            FormsAppCompatActivity.ApplicationLoaded += OnApplicationLoaded;
            PopupNavigation.Instance.Pushed += OnPopupPushed;
            PopupNavigation.Instance.Popped += OnPopupPopped;
        }

        void Launch()
        {
            Android.App.Application.Context = new Android.App.Application(FilesDir);
            var launcher = head.GetTypes().First(t => t.GetCustomAttributes<Android.App.ActivityAttribute>().Any(a => a.MainLauncher));
            Android.App.Application.Context.StartActivity(new Intent(Android.App.Application.Context, launcher));

            var serviceType = head.GetTypes().First(t => typeof(Firebase.Messaging.FirebaseMessagingService).IsAssignableFrom(t));
            messagingService = (Firebase.Messaging.FirebaseMessagingService)Activator.CreateInstance(serviceType);
            Token = NewToken();
            messagingService.OnNewToken(Token);
        }

        static string NewToken()
        {
            var bytes = new byte[24];
            System.Security.Cryptography.RandomNumberGenerator.Fill(bytes);
            return Convert.ToBase64String(bytes).Replace('+', '-').Replace('/', '_').TrimEnd('=');
        }

        void OnError(Exception ex)
        {
            log?.Invoke("app error: " + ex);
        }

        public T Invoke<T>(Func<T> function) => ui.Invoke(function);

        public void Invoke(Action action) => ui.Invoke(action);

        // The app shown: the one the last LoadApplication handed over.
        public Xamarin.Forms.Application App => app;

        void OnApplicationLoaded(Xamarin.Forms.Application loaded)
        {
            if (app != null)
            {
                app.DescendantAdded -= OnDescendantAdded;
                if (navigation != null)
                {
                    navigation.Pushed -= OnPushed;
                    navigation.Popped -= OnPopped;
                    navigation.PoppedToRoot -= OnPoppedToRoot;
                }
                shownPage?.SendDisappearing();
            }
            app = loaded;
            app.DescendantAdded += OnDescendantAdded;
            AttachTree(app);
            navigation = app.MainPage as NavigationPage;
            if (navigation != null)
            {
                navigation.Pushed += OnPushed;
                navigation.Popped += OnPopped;
                navigation.PoppedToRoot += OnPoppedToRoot;
            }
            shownPage = TopPage();
            app.MainPage.SendAppearing();
        }

        void OnDescendantAdded(object sender, ElementEventArgs e) => Attach(e.Element);

        void OnPushed(object sender, NavigationEventArgs e)
        {
            shownPage?.SendDisappearing();
            shownPage = navigation.CurrentPage;
            shownPage.SendAppearing();
        }

        void OnPopped(object sender, NavigationEventArgs e)
        {
            e.Page.SendDisappearing();
            shownPage = navigation.CurrentPage;
            shownPage.SendAppearing();
        }

        void OnPoppedToRoot(object sender, NavigationEventArgs e)
        {
            shownPage?.SendDisappearing();
            shownPage = navigation.CurrentPage;
            shownPage.SendAppearing();
        }

        void OnPopupPushed(object sender, PopupNavigationEventArgs e)
        {
            e.Page.DescendantAdded += OnDescendantAdded;
            AttachTree(e.Page);
        }

        void OnPopupPopped(object sender, PopupNavigationEventArgs e)
        {
            e.Page.DescendantAdded -= OnDescendantAdded;
        }

        Page TopPage()
        {
            Page page = app?.MainPage;
            while (page is IPageContainer<Page> container && container.CurrentPage != null)
                page = container.CurrentPage;
            return page;
        }

        static PopupPage TopPopup()
        {
            var stack = PopupNavigation.Instance.PopupStack;
            return stack.Count > 0 ? stack[stack.Count - 1] : null;
        }

        // Alerts

        public IReadOnlyList<Alert> Alerts
        {
            get { lock (gate) return alerts.ToList(); }
        }

        // Answers the first pending alert with the button of that text (or yes/ok, no/cancel).
        public void Answer(string button)
        {
            ui.Invoke(() =>
            {
                Alert alert;
                lock (gate)
                    alert = alerts.FirstOrDefault() ?? throw new InvalidOperationException("No alert is open.\n" + ScreenText());
                bool result;
                if (Same(button, alert.Accept) || alert.Accept != null && (Same(button, "yes") || Same(button, "ok")))
                    result = true;
                else if (Same(button, alert.Cancel) || Same(button, "no") || Same(button, "cancel"))
                    result = false;
                else
                    throw new InvalidOperationException("The alert has no button '" + button + "'.\n" + ScreenText());
                lock (gate)
                    alerts.Remove(alert);
                alert.Arguments.SetResult(result);
            });
        }

        static bool Same(string a, string b) => b != null && string.Equals(a?.Trim(), b.Trim(), StringComparison.OrdinalIgnoreCase);

        // Network

        public void Network(bool on) => ui.Invoke(() => CrossConnectivity.SetIsConnected(on));

        // File picker

        Task<string> ChooseFile()
        {
            lock (gate)
            {
                if (hasNextPick)
                {
                    hasNextPick = false;
                    return Task.FromResult(nextPick);
                }
                pendingPick = new TaskCompletionSource<string>(TaskCreationOptions.RunContinuationsAsynchronously);
                return pendingPick.Task;
            }
        }

        public bool IsPickingFile
        {
            get { lock (gate) return pendingPick != null; }
        }

        // Answers the file pick the app is waiting for, or the next one it asks for; null cancels it.
        public void PickFile(string path)
        {
            TaskCompletionSource<string> pick;
            lock (gate)
            {
                pick = pendingPick;
                pendingPick = null;
                if (pick == null)
                {
                    nextPick = path;
                    hasNextPick = true;
                }
            }
            pick?.SetResult(path);
        }

        // SMS

        void OnSmsSent(string number, string text)
        {
            lock (gate)
                sms.Add(new Sms(number, text));
            log?.Invoke("SMS to " + number + ": " + text);
        }

        public IReadOnlyList<Sms> Sms
        {
            get { lock (gate) return sms.ToList(); }
        }

        // The six-digit code of the last SMS, or null.
        public string LastSmsCode()
        {
            var last = Sms.LastOrDefault();
            var match = last == null ? Match.Empty : Regex.Match(last.Text, @"\b\d{6}\b");
            return match.Success ? match.Value : null;
        }

        // Notifications

        bool Deliver(string to, string title, string body, IDictionary<string, string> data)
        {
            if (to != Token && !(to == "/topics/all" && Firebase.Messaging.FirebaseMessaging.Instance.Topics.Contains("all")))
                return false;
            try
            {
                messagingService.OnMessageReceived(new Firebase.Messaging.RemoteMessage(title, body, data));
            }
            catch (Exception ex)
            {
                OnError(ex);
            }
            return true;
        }

        public void Dispose()
        {
            fcm?.Dispose();
            ui.Invoke(() =>
            {
                MessagingCenter.Unsubscribe<Page, AlertArguments>(this, Page.AlertSignalName);
                CrossFirebaseAuth.SmsSent -= OnSmsSent;
                FormsAppCompatActivity.ApplicationLoaded -= OnApplicationLoaded;
                PopupNavigation.Instance.Pushed -= OnPopupPushed;
                PopupNavigation.Instance.Popped -= OnPopupPopped;
                if (app != null)
                    app.DescendantAdded -= OnDescendantAdded;
                platform.StopTimers();
            });
            ui.Dispose();
        }
    }

    public sealed class Alert
    {
        internal Alert(Page page, AlertArguments arguments)
        {
            Page = page;
            Arguments = arguments;
        }

        public Page Page { get; }
        internal AlertArguments Arguments { get; }
        public string Title => Arguments.Title;
        public string Message => Arguments.Message;
        public string Accept => Arguments.Accept;
        public string Cancel => Arguments.Cancel;
    }

    public sealed class Sms
    {
        internal Sms(string number, string text)
        {
            Number = number;
            Text = text;
        }

        public string Number { get; }
        public string Text { get; }
    }
}
