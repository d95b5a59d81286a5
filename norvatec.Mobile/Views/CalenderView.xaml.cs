/*
 * Creates a calendar view model from this view's navigation, routes search text changes and list
 * taps to it, then makes it the binding context.
 */
using norvatec.Mobile.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace norvatec.Mobile.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CalenderView : ContentView
    {
        public CalenderView()
        {
            // Must run before the handlers are attached, because it creates SearchTxt and
            // CalendarListView from the XAML.
            InitializeComponent();
            var vm = new CalendarPageViewModel(this.Navigation);
            SearchTxt.TextChanged += vm.SearchTxt_TextChanged;
            CalendarListView.ItemTapped += vm.CalendarListView_ItemTapped;
            this.BindingContext = vm;
        }
    }
}
