/*
 * Starts payments through a remote payment API in three ways. Over-the-counter and mobile-account
 * payments each POST a JSON body to an endpoint built from the configured base URL. They send
 * base64 UTF-8 "user:password" text in a Credentials header and report success only when the
 * reply's responseCode equals "0000". Card payments instead push CreditCardPaymentPage, block a
 * worker thread until that page signals it closed, then return the page's Result. No state is
 * shared between calls; each call builds its own client and request.
 */
using System;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using norvatec.Mobile.Views;
using RestSharp;
using Xamarin.Forms;
using Newtonsoft.Json.Linq;

namespace norvatec.Mobile.Services
{
    public class EasypaisaPaymentService
    {
        public async Task<bool> OTC_Payment(string orderId, double transactionAmount, string msisdn, string emailAddress, string tokenExpiry)
        {
            // over the counter

            var client = new RestClient(Properties.Resources.EasypaisaUrl + "initiate-otc-transaction");

            var request = new RestRequest();
            request.Method = Method.POST;
            request.AddHeader("Content-Type", "application/json");
            var credentialsInBytes = System.Text.Encoding.UTF8.GetBytes("YOUR_EASYPAY_USERNAME:YOUR_EASYPAY_PASSWORD");
            request.AddHeader("Credentials", Convert.ToBase64String(credentialsInBytes));
            // storeId is always sent as 0, and transactionType fixes the payment kind. The
            // anonymous object's property names become the JSON keys, so renaming a variable
            // changes the wire format.
            request.AddJsonBody(new
            {
                orderId,
                storeId = 0,
                transactionAmount,
                transactionType = "OTC",
                msisdn,
                emailAddress,
                tokenExpiry
            });

            IRestResponse response = await client.ExecuteAsync(request);

            var content = response.Content;
            // An empty or missing body counts as failure rather than an error, but a body that is
            // not JSON makes JObject.Parse throw.
            if (string.IsNullOrEmpty(content))
                return false;

            var responseCode = JObject.Parse(content).Value<string>("responseCode");

            return responseCode == "0000";
        }

        public async Task<bool> MA_Payment(string orderId, double transactionAmount, string mobileAccountNo, string emailAddress)
        {
            var client = new RestClient(Properties.Resources.EasypaisaUrl + "initiate-ma-transaction");
            var request = new RestRequest();
            request.Method = Method.POST;
            request.AddHeader("Content-Type", "application/json");
            var credentialsInBytes = System.Text.Encoding.UTF8.GetBytes("YOUR_EASYPAY_USERNAME:YOUR_EASYPAY_PASSWORD");
            request.AddHeader("Credentials", Convert.ToBase64String(credentialsInBytes));
            request.AddJsonBody(new
            {
                orderId,
                storeId = 0,
                transactionAmount,
                transactionType = "MA",
                mobileAccountNo,
                emailAddress
            });

            IRestResponse response = await client.ExecuteAsync(request);

            var content = response.Content;
            if (string.IsNullOrEmpty(content))
                return false;

            var responseCode = JObject.Parse(content).Value<string>("responseCode");
            var responseDesc = JObject.Parse(content).Value<string>("responseDesc");

            // These two descriptions reach the caller as an exception carrying the gateway's text.
            // Any other non-success code just returns false.
            if (responseDesc.Contains("LOW BALANCE") || responseDesc.Contains("ACCOUNT DOES NOT EXIST"))
                throw new Exception(responseDesc);

            return responseCode == "0000";
        }

        public async Task<bool> CreditCard_Payment(string orderId, double transactionAmount, string mobileAccountNo, string emailAddress, INavigation navigation)
        {
            EventWaitHandle waitHandle = new EventWaitHandle(false, EventResetMode.AutoReset);

            var cardPaymentPage = new CreditCardPaymentPage(orderId, transactionAmount, mobileAccountNo, emailAddress);

            // Disappearing also fires when another page is pushed over this one, so only a
            // disappearance with IsClosed set releases the wait.
            cardPaymentPage.Disappearing += (sender, e) =>
            {
                if (cardPaymentPage.IsClosed)
                    waitHandle.Set();
            };

            await navigation.PushAsync(cardPaymentPage);

            // WaitOne blocks a thread-pool thread, not the UI thread, so the pushed page stays
            // usable. The await resumes only after Set and waits indefinitely if the page never
            // disappears with IsClosed true.
            await Task.Run(() =>
            {
                return waitHandle.WaitOne();
            });

            return cardPaymentPage.Result;
        }
    }
}
