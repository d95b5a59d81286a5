/*
 * Wires this page's taps and search entry to one view model, which also serves as the page's
 * binding context.
 */
using Xamarin.Forms;
using norvatec.Mobile.Renderers;
using norvatec.Mobile.ViewModels;
using Xamarin.Forms.Xaml;

namespace norvatec.Mobile.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class NewsFeedPage : ContentPage
    {
        public NewsFeedPage()
        {
            // Must run first, since it assigns the named controls used below.
            InitializeComponent();
            
            // Gives the view model this page's navigation stack.
            NewsFeedViewModel NewsFeedVM = new NewsFeedViewModel(Navigation);

            NewsFeedListView.ItemTapped += NewsFeedVM.NewsFeedListView_ItemTapped;

            BackBtn.GestureRecognizers.Add(new TapGestureRecognizer()                                 
            {                                                                                 
                Command = new Command(NewsFeedVM.BackBtn_Clicked)                
            });

            SearchBtn.GestureRecognizers.Add(new TapGestureRecognizer()
            {
                Command = new Command((Keyword) => {
                    // Reads the entry text at the moment of the tap; the command parameter goes
                    // unused.
                    NewsFeedVM.SearchBtn_Clicked(SearchTxt.Text);
                })
            });

            SearchTxt.Completed += NewsFeedVM.SearchTxt_Completed;

            // XAML bindings resolve against the same view model that handles the events.
            BindingContext = NewsFeedVM;
        }
    }
}
