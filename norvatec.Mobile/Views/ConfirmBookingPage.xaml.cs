/*
 * Builds the booking confirmation screen for a trip, seat count and seat numbers. It creates a
 * ConfirmBookingViewModel with the page's navigation and the page itself, sends taps, check
 * changes, radio clicks and coupon edits to that view model's handlers, and then sets it as the
 * binding context.
 */
using System.Collections.Generic;
using norvatec.Mobile.Models;
using norvatec.Mobile.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace norvatec.Mobile.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ConfirmBookingPage : ContentPage
    {
        public ConfirmBookingPage(Trip trip, int noOfSeats, List<int> seatNumbers)
        {
            // Must run first, because the named controls used below exist only after the XAML
            // loads.
            InitializeComponent();
            var viewModel = new ConfirmBookingViewModel(Navigation, this, trip, noOfSeats, seatNumbers);

            // Tap recognizers let these elements act like buttons by wrapping each view-model
            // method in a Command.
            BackBtn.GestureRecognizers.Add(new TapGestureRecognizer
            {
                Command = new Command(viewModel.BackBtn_Clicked)
            });
            ChangeMobileLbl.GestureRecognizers.Add(new TapGestureRecognizer
            {
                Command = new Command(viewModel.ChangeMobileLbl_Clicked)
            });
            SeparateRoomChkBtn.CheckChanged += viewModel.SeparateRoomChkBtn_CheckChanged;
            ConfirmBtn.GestureRecognizers.Add(new TapGestureRecognizer
            {
                Command = new Command(viewModel.ConfirmBtn_Clicked)
            });
            FullPaymentRdBtn.Clicked += viewModel.FullPaymentRdBtn_Clicked;
            Payment20RdBtn.Clicked += viewModel.Payment20RdBtn_Clicked;
            CouponCodeTxt.TextChanged += viewModel.CouponCodeTxt_TextChanged;


            BindingContext = viewModel;
        }

    }
}
