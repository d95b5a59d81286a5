using System;
using System.IO;
using System.Linq;
using AndroidDevice;
using Android.Content;
using norvatec.Mobile.Services;
using Rg.Plugins.Popup.Services;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace norvatec.Mobile.Tests
{
    // What the start command starts, on a fresh database with the tests' own data and a fresh
    // files folder: the SQL Server and Easypaisa stand-ins, then the phone and the launcher.
    public sealed class PhoneFixture : IDisposable
    {
        readonly string folder = Path.Combine(Path.GetTempPath(), "norvatec-tests-" + Guid.NewGuid().ToString("N"));

        public PhoneFixture()
        {
            Directory.CreateDirectory(folder);
            Servers = Servers.StartAll(Path.Combine(folder, "norvatec.db"), File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "test-data.sql")));
            Phone = Phone.Start(Path.Combine(folder, "files"));
        }

        public Servers Servers { get; }
        public Phone Phone { get; }

        public void Dispose()
        {
            Phone.Dispose();
            Servers.Dispose();
            Directory.Delete(folder, true);
        }
    }

    [CollectionDefinition("phone")]
    public class PhoneCollection : ICollectionFixture<PhoneFixture>
    {
    }

    // Each test starts at the main screen as a user who is not signed in, with the network on.
    [Collection("phone")]
    public abstract class PhoneTest
    {
        protected static readonly TimeSpan Wait = TimeSpan.FromSeconds(20);

        protected PhoneTest(PhoneFixture fixture)
        {
            Fixture = fixture;
            Phone.Network(true);
            Fixture.Servers.Easypaisa.AnswerPaid = false;
            while (Phone.Alerts.Count > 0)
                Phone.Answer(Phone.Alerts[0].Cancel ?? Phone.Alerts[0].Accept);
            Phone.Invoke(() =>
            {
                while (PopupNavigation.Instance.PopupStack.Count > 0)
                    PopupNavigation.Instance.PopAsync(false);
                var localData = new LocalDataService();
                localData.Initialize();
                localData.User = null;
                localData.IsLoggedIn = false;
                localData.Save();
                var context = Android.App.Application.Context;
                context.StartActivity(new Intent(context, typeof(norvatec.Mobile.Droid.SplashScreenActivity)));
            });
            Phone.WaitFor("Hunza Valley", Wait);
        }

        protected PhoneFixture Fixture { get; }
        protected Phone Phone => Fixture.Phone;

        protected string WaitFor(string text) => Phone.WaitFor(text, Wait);

        protected string WaitUntil(Func<string, bool> condition) => Phone.WaitUntil(condition, Wait);

        protected void WaitForAlert(string title)
        {
            WaitUntil(screen => Phone.Alerts.Any(a => a.Title == title));
        }

        // Signs in as the given mobile number with the code of the SMS the phone receives.
        protected void SignIn(string mobile)
        {
            WaitFor("== popup: SigninView");
            Phone.Type("Mobile number", mobile);
            Phone.Tap("NextBtn");
            WaitFor("== popup: VerifyMobileView");
            Phone.Type("Verification code", Phone.LastSmsCode());
            Phone.Tap("VerifyBtn");
        }
    }
}
