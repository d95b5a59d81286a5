/*
 * Shows one conversation's messages as chat bubbles and sends new ones. When the page appears it
 * loads the messages, then starts a five-second timer that keeps reloading until the static IsOpen
 * flag is cleared on disappearing. When connected, each load fetches from the conversation
 * service. Otherwise it reads the LocalDataService cache, filtered by ConversationId. The list is
 * rebuilt only when the message count differs from what is shown. Sending posts the message and
 * then reloads, and the view scrolls to the newest message after each rebuild.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Threading.Tasks;
using Plugin.Connectivity;
using norvatec.Mobile.Models;
using norvatec.Mobile.Services;
using Xamarin.Forms;

namespace norvatec.Mobile.ViewModels
{
    /// <summary>
    /// Display-ready row for one message; all styling is fixed when the row is built, based on
    /// whether the message came from the user.
    /// </summary>
    public class ConversationItem
    {
        public string Date { get; set; }
        public bool IsDateVisible { get; set; }
        public string Message { get; set; }
        public string Time { get; set; }
        public CornerRadius CornerRadius { get; set; }
        public Thickness Margin { get; set; }
        public LayoutOptions LayoutOptions { get; set; }
        public Color StartColor { get; set; }
        public Color EndColor { get; set; }
        public Color TextColor { get; set; }
        public Color TimeTextColor { get; set; }
    }

    public class ConversationPageViewModel : INotifyPropertyChanged
    {
        /// <summary>
        /// Static, so it is shared by every instance; the timer callback reads it to decide whether
        /// to keep running.
        /// </summary>
        public static bool IsOpen { get; set; }

        INavigation Navigation { get; set; }
        /// <summary>
        /// Held so the list can scroll to the last message after each rebuild.
        /// </summary>
        ListView ConversationListView { get; set; }
        int ConversationId { get; set; }
        /// <summary>
        /// Prevents a second timer from starting when the page appears again while the first timer
        /// is still alive.
        /// </summary>
        bool IsTimerRunning { get; set; }
        /// <summary>
        /// True for the length of a load, so timer ticks, appearing and sending never run loads on
        /// top of each other; a call made during a load simply returns.
        /// </summary>
        bool IsReloading { get; set; }

        public string Title { get; set; }
        public ObservableCollection<ConversationItem> Items { get; set; }
        public string NewMessage { get; set; }
        public bool IsLoading { get; set; }

        public ConversationPageViewModel(INavigation navigation, ListView conversationListView, int conversationId, string title)
        {
            Navigation = navigation;
            ConversationListView = conversationListView;
            ConversationId = conversationId;
            Title = title;

            Items = new ObservableCollection<ConversationItem>();
        }

        public async void ConversationPage_Appearing(object sender, EventArgs e)
        {
            IsOpen = true;

            IsLoading = true;
            OnPropertyChanged("IsLoading");

            await LoadMessages();

            IsLoading = false;
            OnPropertyChanged("IsLoading");

            // If the page reappears before the next tick, IsOpen is true again and the existing
            // timer carries on, so no new timer is started.
            if (!IsTimerRunning)
            {
                IsTimerRunning = true;
                // Returning false stops the timer; this happens on the first tick after the page
                // disappears, up to five seconds later.
                Device.StartTimer(TimeSpan.FromSeconds(5), () =>
                {
                    if (!IsOpen)
                    {
                        IsTimerRunning = false;
                        return false;
                    }

                    // The tick returns true at once and the reload finishes on its own;
                    // IsReloading keeps a slow reload from overlapping the next tick.
                    LoadMessages();
                    return true;
                });
            }
        }

        public void ConversationPage_Disappearing(object sender, EventArgs e)
        {
            IsOpen = false;
        }

        async Task LoadMessages()
        {
            if (IsReloading)
                return;

            IsReloading = true;

            List<ConversationMessage> messages;

            try
            {
                if (CrossConnectivity.Current.IsConnected)
                {
                    ConversationService conversationService = new ConversationService();
                    messages = await conversationService.GetConversationMessages(ConversationId);

                    // Count comparison is the only change check. On the first load Items is empty,
                    // so any non-empty result is cached.
                    if (messages.Count != Items.Count)
                        SaveMessagesLocally(messages);
                }
                else
                {
                    messages = LoadMessagesLocally();
                }
            }
            catch (Exception ex)
            {
                // Any failure, including a thrown fetch, falls back to the cached messages so the
                // view still has something to show.
                messages = LoadMessagesLocally();
            }

            // For example, 12 rows shown and 13 fetched rebuilds all 13 rows, while 12 and 12
            // leaves the list untouched.
            if (messages.Count != Items.Count)
            {
                PopulateMessagesToView(messages);
            }

            IsReloading = false;
        }

        void PopulateMessagesToView(List<ConversationMessage> messages)
        {
            Items.Clear();

            // MinValue makes the first message always show its date; later messages show it only
            // when the calendar day differs from the previous message.
            DateTime lastDate = DateTime.MinValue;
            foreach (ConversationMessage message in messages)
            {
                // User messages are right-aligned with a wide left margin and a square lower-right
                // corner; others mirror this on the left. Time uses the invariant culture so its
                // AM/PM marker does not vary by device locale.
                Items.Add(new ConversationItem()
                {
                    Date = message.DateTime.ToString("dd-MMM-yyyy"),
                    IsDateVisible = message.DateTime.Date != lastDate,
                    Message = message.Message,
                    Time = message.DateTime.ToString("h:mm tt", System.Globalization.CultureInfo.InvariantCulture),
                    CornerRadius = message.IsFromUser ? new CornerRadius(15, 15, 15, 0) : new CornerRadius(15, 15, 0, 15),
                    Margin = message.IsFromUser ? new Thickness(60, 2, 10, 2) : new Thickness(10, 2, 60, 2),
                    LayoutOptions = message.IsFromUser ? LayoutOptions.End : LayoutOptions.Start,
                    StartColor = message.IsFromUser ? Color.FromHex("#0D632B") : Color.FromHex("#DADADA"),
                    EndColor = message.IsFromUser ? Color.FromHex("#309F5D") : Color.FromHex("#EDEDED"),
                    TextColor = message.IsFromUser ? Color.FromHex("#FAFAFA") : Color.Black,
                    TimeTextColor = message.IsFromUser ? Color.FromHex("#EBEBEB") : Color.Gray
                });

                lastDate = message.DateTime.Date;
            }

            // Scrolls to the last row without animation; skipped for an empty list, where
            // Items[Count - 1] would be out of range.
            if (Items.Count > 0)
                ConversationListView.ScrollTo(Items[Items.Count - 1], ScrollToPosition.End, false);
        }

        /// <summary>
        /// Replaces the whole cached message list with this conversation's messages.
        /// </summary>
        void SaveMessagesLocally(List<ConversationMessage> messages)
        {
            LocalDataService localDataService = new LocalDataService();
            localDataService.Initialize();
            localDataService.ConversationMessages = messages;
            localDataService.Save();
        }

        List<ConversationMessage> LoadMessagesLocally()
        {
            LocalDataService localDataService = new LocalDataService();
            localDataService.Initialize();

            if (localDataService.ConversationMessages == null)
                return new List<ConversationMessage>();

            // The cache can hold messages from any conversation, so only this conversation's
            // messages are returned.
            return localDataService.ConversationMessages.FindAll(m => m.ConversationId == ConversationId);
        }

        public async void SendBtn_Clicked()
        {
            // Ignores sends while any load is running, including the first one, and ignores blank
            // or whitespace-only text.
            if (IsLoading || string.IsNullOrWhiteSpace(NewMessage))
                return;

            if (!CrossConnectivity.Current.IsConnected)
            {
                await Application.Current.MainPage.DisplayAlert("Failed", "No Internet Connection!", "OK");
                return;
            }

            IsLoading = true;
            OnPropertyChanged("IsLoading");

            try
            {
                // The text is trimmed, stamped with the device's local time and marked as from the
                // user.
                ConversationMessage message = new ConversationMessage()
                {
                    ConversationId = ConversationId,
                    Message = NewMessage.Trim(),
                    DateTime = DateTime.Now,
                    IsFromUser = true
                };

                ConversationService conversationService = new ConversationService();
                await conversationService.SendMessage(message);

                // Cleared only after the service call succeeds, so a failed send keeps the typed
                // text for another try.
                NewMessage = "";
                OnPropertyChanged("NewMessage");

                // Reloads to show the sent message; if a timer load is already running, this call
                // returns at once and the next tick picks the message up.
                await LoadMessages();
            }
            catch (Exception ex)
            {
                await Application.Current.MainPage.DisplayAlert("Failed", ex.Message, "OK");
            }

            IsLoading = false;
            OnPropertyChanged("IsLoading");
        }

        public void ConversationListView_ItemTapped(object sender, ItemTappedEventArgs e)
        {
            if (e.Item == null)
                return;

            (sender as ListView).SelectedItem = null;
        }

        public async void BackBtn_Clicked()
        {
            await Navigation.PopAsync(true);
        }

        public event PropertyChangedEventHandler PropertyChanged;
        private void OnPropertyChanged(string PropertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(PropertyName));
        }
    }
}
