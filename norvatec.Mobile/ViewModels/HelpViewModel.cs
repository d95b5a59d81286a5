/*
 * Handles the help page's actions. It phones or emails support through URIs built from resource
 * strings, and opens the FAQ and privacy pages. Live chat first needs a signed-in user from
 * SigninViewModel.SignIn. When connected, it fetches that user's conversation from the
 * conversation service and caches it. When offline, it reuses the cached conversation only if that
 * conversation belongs to the same user, then opens the conversation page.
 */
using System;
using System.ComponentModel;
using System.Threading.Tasks;
using Plugin.Connectivity;
using norvatec.Mobile.Models;
using norvatec.Mobile.Services;
using norvatec.Mobile.Views;
using Xamarin.Forms;

namespace norvatec.Mobile.ViewModels
{
    public class HelpViewModel : INotifyPropertyChanged
    {
        INavigation Navigation { get; set; }
        /// <summary>
        /// Kept so alerts appear on the help page itself.
        /// </summary>
        HelpPage HelpPage { get; set; }

        public bool IsLoading { get; set; }

        public HelpViewModel(INavigation navigation, HelpPage helpPage)
        {
            Navigation = navigation;
            HelpPage = helpPage;
        }

        public async void BackBtn_Clicked()
        {
            await Navigation.PopAsync(true);
        }

        public void CallBtn_Clicked()
        {
            // Device.OpenUri passes the tel: URI to the platform, which opens its dialer with the
            // resource phone number.
            Device.OpenUri(new Uri("tel:" + Properties.Resources.HelpPhone));
        }

        public void EmailBtn_Clicked()
        {
            Device.OpenUri(new Uri("mailto:" + Properties.Resources.HelpEmail));
        }

        public async void LiveChatBtn_Clicked()
        {
            // Ignores taps while a live-chat lookup is running.
            if (IsLoading)
                return;

            User user = await SigninViewModel.SignIn(Navigation);

            // A null user ends the attempt quietly, with no alert.
            if (user == null)
                return;

            IsLoading = true;
            OnPropertyChanged("IsLoading");

            try
            {
                LocalDataService localDataService = new LocalDataService();
                Conversation conversation;

                if (CrossConnectivity.Current.IsConnected)
                {
                    ConversationService conversationService = new ConversationService();
                    conversation = await conversationService.GetConversationByUser(user.Mobile);

                    // The fetched result replaces the cached conversation, including when it is
                    // null.
                    localDataService.Initialize();
                    localDataService.Conversation = conversation;
                    localDataService.Save();
                }
                else
                {
                    localDataService.Initialize();
                    // The conversation's UserId is compared with the user's mobile number, so a
                    // cached chat belonging to another account is never reused.
                    conversation = localDataService.Conversation != null && localDataService.Conversation.UserId == user.Mobile ? localDataService.Conversation : null;
                }

                // A null conversation shows the no-connection alert, both offline without a
                // matching cache and online when the lookup returns none.
                if (conversation != null)
                    await Navigation.PushAsync(new ConversationPage(conversation.Id, conversation.Title));
                else
                    await HelpPage.DisplayAlert("Failed", "No Internet Connection!", "OK");
            }
            catch (Exception ex)
            {
                await HelpPage.DisplayAlert("Failed", ex.Message, "OK");
            }

            IsLoading = false;
            OnPropertyChanged("IsLoading");
        }

        public async void FaqBtn_Clicked()
        {
            await Navigation.PushAsync(new FaqPage());
        }

        public async void PrivacyPolicyBtn_Clicked()
        {
            await Navigation.PushAsync(new PrivacyPolicyPage());
        }

        public event PropertyChangedEventHandler PropertyChanged;
        private void OnPropertyChanged(string PropertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(PropertyName));
        }
    }
}
