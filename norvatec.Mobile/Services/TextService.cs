/*
 * Validates names and emails by pattern, and mobile numbers by pattern plus a Firebase
 * verification popup.
 */
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using Plugin.FirebaseAuth;
using Rg.Plugins.Popup.Extensions;
using norvatec.Mobile.Views;
using Xamarin.Forms;

namespace norvatec.Mobile.Services
{
    public class TextService
    {
        public bool VerifyName(string name)
        {
            // The name is trimmed first, then must start with a letter followed by letters,
            // spaces, periods, apostrophes or hyphens; null fails.
            return name != null && Regex.IsMatch(name.Trim(), @"^[A-Za-z][A-Za-z .'-]*$");
        }

        public bool VerifyEmail(string email)
        {
            return email != null && Regex.IsMatch(email.Trim(), @"^[^@\s]+@[^@\s]+\.[^@\s]+$");
        }

        public async Task<bool> VerifyMobile(string mobile, INavigation navigation)
        {
            // Accepts 03 or +923 followed by nine digits, with no trimming.
            if (mobile == null || !Regex.IsMatch(mobile, @"^(03|\+923)\d{9}$"))
                return false;

            // Normalises the number to international form: 03123456789 and +923123456789 both
            // become +923123456789, by replacing +92 with 0 and then dropping the leading 0.
            var verificationResult = await CrossFirebaseAuth.Current.PhoneAuthProvider.VerifyPhoneNumberAsync("+92" + mobile.Replace("+92", "0").Substring(1));

            EventWaitHandle waitHandle = new EventWaitHandle(false, EventResetMode.AutoReset);

            var verifyMobileView = new VerifyMobileView(verificationResult, mobile);

            verifyMobileView.Disappearing += (sender, e) =>
            {
                waitHandle.Set();
            };

            await navigation.PushPopupAsync(verifyMobileView, true);

            // Blocks a pool thread, not the UI thread, until the popup disappears; its Result is
            // then read.
            await Task.Run(() =>
            {
                return waitHandle.WaitOne();
            });

            return verifyMobileView.Result;
        }
    }
}
