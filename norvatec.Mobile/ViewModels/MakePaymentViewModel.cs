/*
 * Pays a booking's remaining balance from a popup. PayBtn_Clicked calls MakePayment, which charges
 * either the mobile-account method behind a processing popup or the card method. For a card, it
 * closes this popup first so the card page can open on the app's main navigation. On success it
 * adds the amount to the booking's payment record and marks the booking confirmed. It then reports
 * true to MakePaymentView and closes the popup if it is still open. Alerts go to whichever page is
 * still showing.
 */
using System;
using Plugin.Connectivity;
using Rg.Plugins.Popup.Extensions;
using System.ComponentModel;
using System.Threading.Tasks;
using norvatec.Mobile.Models;
using norvatec.Mobile.Services;
using norvatec.Mobile.Views;
using Xamarin.Forms;

namespace norvatec.Mobile.ViewModels
{
    public class MakePaymentViewModel : INotifyPropertyChanged
    {
        INavigation Navigation { get; set; }
        MakePaymentView MakePaymentView { get; set; }
        string BookingId { get; set; }

        // Payment methods
        public bool EasypaisaMobileAccount { get; set; }
        /// <summary>
        /// Bound choice flags; the constructor selects the mobile account, and MakePayment checks
        /// that flag first, so it wins if both are set.
        /// </summary>
        public bool CreditCard { get; set; }

        public int TotalAmount { get; set; }
        /// <summary>
        /// The amount charged, which is then moved from remaining to paid in the payment record.
        /// </summary>
        public int RemainingAmount { get; set; }
        public bool IsLoading { get; set; }

        public MakePaymentViewModel(INavigation navigation, MakePaymentView makePaymentView, string bookingId, int totalAmount, int remainingAmount)
        {
            Navigation = navigation;
            MakePaymentView = makePaymentView;
            BookingId = bookingId;
            TotalAmount = totalAmount;
            RemainingAmount = remainingAmount;
            EasypaisaMobileAccount = true;
        }

        public async void PayBtn_Clicked()
        {
            if (IsLoading) return;

            // When offline, the tap does nothing and shows no alert.
            if (!CrossConnectivity.Current.IsConnected)
                return;

            IsLoading = true;
            OnPropertyChanged("IsLoading");

            try
            {
                if (await MakePayment())
                {
                    PaymentDetailService paymentDetailService = new PaymentDetailService();
                    PaymentDetail paymentDetail = await paymentDetailService.GetPaymentDetailByBookingId(BookingId);
                    // For example, paid 2000 and remaining 8000 with RemainingAmount 8000 gives
                    // paid 10000 and remaining 0.
                    paymentDetail.PaidAmount += RemainingAmount;
                    paymentDetail.RemainingAmount -= RemainingAmount;
                    await paymentDetailService.UpdatePaymentDetail(paymentDetail);

                    BookingService bookingService = new BookingService();
                    // Runs only after the payment record update succeeds; an exception in either
                    // call skips UpdateResult and shows the error.
                    await bookingService.UpdateStatusById(BookingId, "Booking Confirmed");

                    MakePaymentView.UpdateResult(true);
                    // In the card flow MakePayment has already removed the popup, so it is not
                    // removed again.
                    if (!CreditCard)
                        await Navigation.RemovePopupPageAsync(MakePaymentView, true);
                }
                else
                {
                    await AlertPage.DisplayAlert("Failed", "We couldn't make the payment, please try again later.", "OK");
                }
            }
            catch (Exception ex)
            {
                await AlertPage.DisplayAlert("Failed", ex.Message, "OK");
            }

            IsLoading = false;
            OnPropertyChanged("IsLoading");
        }

        async Task<bool> MakePayment()
        {
            LocalDataService localDataService = new LocalDataService();
            localDataService.Initialize();
            User user = localDataService.User;

            EasypaisaPaymentService easypaisaPaymentService = new EasypaisaPaymentService();

            // Easypaisa Mobile Account
            if (EasypaisaMobileAccount)
            {
                // Covers the wait for the charge; the finally block always removes it, even when
                // the payment call throws.
                EasypaisaMAProcessingView status = new EasypaisaMAProcessingView();
                await Navigation.PushPopupAsync(status, true);

                try
                {
                    // Charges RemainingAmount for BookingId using the cached user's mobile number
                    // and email.
                    return await easypaisaPaymentService.MA_Payment(BookingId, RemainingAmount, user.Mobile, user.Email);
                }
                finally
                {
                    await Navigation.RemovePopupPageAsync(status, true);
                }
            }

            // Credit Card: a popup stays above every page and has no navigation stack of its own, so it
            // closes first and the payment page goes on the app's
            else if (CreditCard)
            {
                await Navigation.RemovePopupPageAsync(MakePaymentView, true);
                return await easypaisaPaymentService.CreditCard_Payment(BookingId, RemainingAmount, user.Mobile, user.Email, Application.Current.MainPage.Navigation);
            }

            // With neither method chosen nothing is charged, and the caller shows the failure
            // alert.
            return false;
        }

        // Once the card page has opened, the popup is gone and the app's page tells the result
        Page AlertPage => CreditCard ? Application.Current.MainPage : MakePaymentView;

        public async void CancelBtn_Clicked()
        {
            // Cancel is ignored during a payment, so the popup stays until the attempt ends.
            if (IsLoading) return;

            await Navigation.RemovePopupPageAsync(MakePaymentView, true);
        }

        public event PropertyChangedEventHandler PropertyChanged;
        private void OnPropertyChanged(string PropertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(PropertyName));
        }
    }
}
