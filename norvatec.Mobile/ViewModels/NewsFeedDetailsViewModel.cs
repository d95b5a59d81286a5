/*
 * Backs a page that shows one blog post in a web view. The address comes either from a news feed
 * object already at hand or, by id, from the news feed service when online or the locally saved
 * feeds when offline. The web view stays hidden and the loading indicator on until the first
 * Navigated event, and the view's Navigating and Navigated events drive IsLoading from then on.
 * When no address can be found, the indicator is turned off and an alert is shown.
 */
using System;
using System.ComponentModel;
using Plugin.Connectivity;
using norvatec.Mobile.Models;
using norvatec.Mobile.Services;
using Xamarin.Forms;

namespace norvatec.Mobile.ViewModels
{
    public class NewsFeedDetailsViewModel : INotifyPropertyChanged
    {
        INavigation Navigation { get; set; }

        public string Url { get; set; }
        public bool IsWebViewVisible { get; set; }
        public bool IsLoading { get; set; }

        public NewsFeedDetailsViewModel(INavigation navigation, NewsFeed newsFeed)
        {
            Navigation = navigation;

            Url = newsFeed.Url;
            IsWebViewVisible = false;
            IsLoading = true;
        }

        /// <summary>
        /// The lookup is started but not awaited, so the constructor returns before Url is set and
        /// the page learns the address later through OnPropertyChanged.
        /// </summary>
        public NewsFeedDetailsViewModel(INavigation navigation, int newsFeedId)
        {
            Navigation = navigation;

            IsWebViewVisible = false;
            IsLoading = true;

            LoadNewsFeed(newsFeedId);
        }

        async void LoadNewsFeed(int newsFeedId)
        {
            NewsFeed newsFeed = null;

            try
            {
                if (CrossConnectivity.Current.IsConnected)
                {
                    NewsFeedService newsFeedService = new NewsFeedService();
                    newsFeed = await newsFeedService.GetNewsFeedById(newsFeedId);
                }
                else
                {
                    LocalDataService localDataService = new LocalDataService();
                    localDataService.Initialize();

                    // The saved feeds may never have been stored, in which case the post counts as
                    // not found.
                    if (localDataService.NewsFeeds != null)
                        newsFeed = localDataService.NewsFeeds.Find(n => n.Id == newsFeedId);
                }
            }
            catch (Exception ex)
            {
                newsFeed = null;
            }

            // A missing post and a post without a Url are handled alike, and any exception above
            // has already been turned into null.
            if (newsFeed != null && newsFeed.Url != null)
            {
                Url = newsFeed.Url;
                OnPropertyChanged("Url");
            }
            else
            {
                IsLoading = false;
                OnPropertyChanged("IsLoading");
                await Application.Current.MainPage.DisplayAlert("Failed", "Couldn't load the blog.", "OK");
            }
        }

        public async void BackBtn_Clicked()
        {
            await Navigation.PopAsync(true);
        }

        /// <summary>
        /// Fires for every navigation inside the web view, including link taps, so the indicator
        /// comes back for each new page.
        /// </summary>
        public void NewsFeedDetailsWebView_Navigating(object sender, WebNavigatingEventArgs e)
        {
            IsLoading = true;
            OnPropertyChanged("IsLoading");
        }

        public void NewsFeedDetailsWebView_Navigated(object sender, WebNavigatedEventArgs e)
        {
            IsWebViewVisible = true;
            IsLoading = false;
            OnPropertyChanged("IsWebViewVisible");
            OnPropertyChanged("IsLoading");
        }

        public event PropertyChangedEventHandler PropertyChanged;
        private void OnPropertyChanged(string PropertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(PropertyName));
        }
    }
}
