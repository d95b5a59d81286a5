/*
 * Builds a trip's schedule screen. It creates a ScheduleViewModel from the page's Navigation and
 * the trip id, routes the back tap and list events to that view model's handlers, and then binds
 * the page to it.
 */
using System;
using norvatec.Mobile.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace norvatec.Mobile.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SchedulePage : ContentPage
    {
        public SchedulePage(int tripId)
        {
            // This must run first, since BackBtn and ScheduleListView are only assigned once the
            // XAML has loaded.
            InitializeComponent();
            var viewModel = new ScheduleViewModel(Navigation, tripId);
            // The back control is wired through a tap gesture whose command calls the view model's
            // handler.
            BackBtn.GestureRecognizers.Add(new TapGestureRecognizer()
            {
                Command = new Command(viewModel.BackBtn_Clicked)
            });
            ScheduleListView.ItemTapped += viewModel.ScheduleListView_ItemTapped;
            ScheduleListView.ItemAppearing += viewModel.ScheduleListView_ItemAppearing;
            this.BindingContext = viewModel;
        }

        /// <summary>
        /// The wiring matches the first constructor, but it also passes the customization flag and
        /// date, and it subscribes only ItemTapped, not ItemAppearing.
        /// </summary>
        public SchedulePage(int tripId,bool isCustomized, DateTime customizedDate)
        {
            InitializeComponent();
            var viewModel = new ScheduleViewModel(Navigation, tripId, isCustomized, customizedDate);
            BackBtn.GestureRecognizers.Add(new TapGestureRecognizer()
            {
                Command = new Command(viewModel.BackBtn_Clicked)
            });
            ScheduleListView.ItemTapped += viewModel.ScheduleListView_ItemTapped;
            this.BindingContext = viewModel;
        }
    }
}
