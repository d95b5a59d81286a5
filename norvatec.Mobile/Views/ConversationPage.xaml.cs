/*
 * Builds a chat page whose behaviour lives in a view model. The constructor creates that model,
 * routes the back and send taps, list taps and appear/disappear events to its handlers, then binds
 * the page to it. On iOS, focusing the message box slides the content up 320 units over 250 ms,
 * and losing focus slides it back.
 */
using System;
using norvatec.Mobile.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace norvatec.Mobile.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ConversationPage : ContentPage
    {
        public ConversationPage(int conversationId, string title)
        {
            InitializeComponent();
            // The model gets the page's Navigation and the list view itself, so it can act on them
            // directly rather than only through bindings.
            var vm = new ConversationPageViewModel(Navigation, ConversationListView, conversationId, title);

            BackBtn.GestureRecognizers.Add(new TapGestureRecognizer()
            {
                Command = new Command(vm.BackBtn_Clicked)
            });
            SendBtn.GestureRecognizers.Add(new TapGestureRecognizer()
            {
                Command = new Command(vm.SendBtn_Clicked)
            });
            ConversationListView.ItemTapped += vm.ConversationListView_ItemTapped;
            Appearing += vm.ConversationPage_Appearing;
            Disappearing += vm.ConversationPage_Disappearing;
            BindingContext = vm;
        }

        private void TxtNewMessage_Focused(object sender, FocusEventArgs e)
        {
            // Upper-casing makes the comparison ignore case, so "iOS" matches.
            if (Device.RuntimePlatform.ToUpper() == "IOS")
            {
                // Only the vertical offset changes. Width and height are kept from the current
                // bounds.
                Content.LayoutTo(new Rectangle(0, -320, Content.Bounds.Width, Content.Bounds.Height), 250);
            }
        }

        private void TxtNewMessage_Unfocused(object sender, EventArgs e)
        {
            if (Device.RuntimePlatform.ToUpper() == "IOS")
            {
                Content.LayoutTo(new Rectangle(0, 0, Content.Bounds.Width, Content.Bounds.Height), 250);
            }
        }
    }
}
