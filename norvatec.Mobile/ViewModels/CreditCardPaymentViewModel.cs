/*
 * Backs the card-payment page, which loads a hosted payment form in a web view and reports the
 * outcome to that page. The constructor builds the form URL from the order id, amount, mobile and
 * email. Once the web view lands on the confirmation page, the handler reads the status and order
 * id shown there, passes success or failure to CreditCardPaymentPage, and closes the page.
 */
using System;
using System.ComponentModel;
using norvatec.Mobile.Views;
using Xamarin.Forms;

namespace norvatec.Mobile.ViewModels
{
    public class CreditCardPaymentViewModel : INotifyPropertyChanged
    {
        INavigation Navigation { get; set; }
        CreditCardPaymentPage CreditCardPaymentPage { get; set; }
        /// <summary>
        /// The order id sent in the URL; the confirmation page must echo it back for the payment to
        /// count.
        /// </summary>
        string OrderId { get; set; }

        public bool IsWebViewVisible { get; set; }
        public string Url { get; set; }
        public bool IsLoading { get; set; }

        public CreditCardPaymentViewModel(INavigation navigation, CreditCardPaymentPage creditCardPaymentPage, string orderId, double transactionAmount, string mobileAccountNo, string emailAddress)
        {
            Navigation = navigation;
            CreditCardPaymentPage = creditCardPaymentPage;
            OrderId = orderId;

            string key = "YOUR_PAYMENT_KEY";
            // The amount is written with one decimal place, so 1200 becomes "1200.0".
            this.Url = Properties.Resources.CreditCardPaymentUrl + "?key=" + key + "&orderId=" + orderId + "&transactionAmount=" + transactionAmount.ToString("0.0") + "&mobileAccountNo=" + mobileAccountNo + "&emailAddress=" + emailAddress;
            // The web view stays hidden behind a loading indicator until its first navigation
            // completes.
            IsWebViewVisible = false;
            IsLoading = true;
        }

        /// <summary>
        /// Leaving by the back button reports the payment as failed and closed.
        /// </summary>
        public async void BackBtn_Clicked()
        {
            CreditCardPaymentPage.UpdateResult(false);
            CreditCardPaymentPage.UpdateIsClosed(true);
            await Navigation.PopAsync(true);
        }

        public async void CreditCardPaymentWebView_Navigated(object sender, WebNavigatedEventArgs e)
        {
            // Any finished navigation reveals the web view and hides the loading indicator.
            IsWebViewVisible = true;
            IsLoading = false;
            OnPropertyChanged("IsWebViewVisible");
            OnPropertyChanged("IsLoading");

            // Only the confirmation page's URL triggers reading the result; other pages of the
            // form are left alone.
            if (e.Url.Contains("confirm.php"))
            {
                WebView creditCardPaymentWebView = sender as WebView;

                string success = await creditCardPaymentWebView.EvaluateJavaScriptAsync("document.getElementById('status').innerHTML");
                string orderId = await creditCardPaymentWebView.EvaluateJavaScriptAsync("document.getElementById('orderId').innerHTML");

                if (success != null && orderId != null)
                {
                    // Success needs the status text to contain TRUE and the shown order id to
                    // contain this OrderId, both compared case-insensitively; every other outcome,
                    // including a missing element returning null, is reported as failed.
                    if (success.ToUpper().Contains("TRUE") && orderId.ToUpper().Contains(OrderId.ToUpper()))
                    {
                        CreditCardPaymentPage.UpdateResult(true);
                        CreditCardPaymentPage.UpdateIsClosed(true);
                        await Navigation.PopAsync(true);
                    }
                    else
                    {
                        CreditCardPaymentPage.UpdateResult(false);
                        CreditCardPaymentPage.UpdateIsClosed(true);
                        await Navigation.PopAsync(true);
                    }
                }
                else
                {
                    CreditCardPaymentPage.UpdateResult(false);
                    CreditCardPaymentPage.UpdateIsClosed(true);
                    await Navigation.PopAsync(true);
                }
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;
        private void OnPropertyChanged(string PropertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(PropertyName));
        }
    }
}
