/*
 * Lists blog posts with date, picture, age in days and view count. Posts come from the news feed
 * service when online, and from the local store when offline or after a failure; a successful
 * fetch replaces the saved copy and stamps its load time. The raw posts are kept in NewsFeeds so
 * search can filter them by title without another fetch, and display rows are rebuilt from them
 * each time. Loading starts in the constructor and again on pull-to-refresh.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.IO;
using System.Windows.Input;
using Plugin.Connectivity;
using norvatec.Mobile.Models;
using norvatec.Mobile.Services;
using norvatec.Mobile.Views;
using Xamarin.Forms;

namespace norvatec.Mobile.ViewModels
{
    /// <summary>
    /// Display row built from a NewsFeed; the original post is kept so a tap can open it without
    /// another lookup.
    /// </summary>
    public class NewsFeedItem
    {
        public string Date { get; set; }
        public ImageSource Picture { get; set; }
        public string Title { get; set; }
        public string Days { get; set; }
        public int Views { get; set; }
        public NewsFeed NewsFeed { get; set; }
    }

    public class NewsFeedViewModel : INotifyPropertyChanged
    {
        INavigation Navigation { get; set; }
        /// <summary>
        /// Source list for search: it holds the posts from the last load, or stays empty when
        /// nothing could be loaded.
        /// </summary>
        List<NewsFeed> NewsFeeds { get; set; }

        public ObservableCollection<NewsFeedItem> Items { get; set; }
        public bool IsLoading { get; set; }
        public bool IsRefreshing { get; set; }
        public ICommand RefreshCommand { get; set; }
        public bool IsVisibleError { get; set; }
        public string ErrorMessage { get; set; }

        public NewsFeedViewModel(INavigation navigation)
        {
            Navigation = navigation;

            NewsFeeds = new List<NewsFeed>();
            Items = new ObservableCollection<NewsFeedItem>();

            RefreshCommand = new Command(() => LoadPage());

            LoadPage();
        }

        async void LoadPage()
        {
            IsRefreshing = false;
            OnPropertyChanged("IsRefreshing");

            // Only one load runs at a time; a refresh during a load is dropped after its spinner
            // is cleared above.
            if (IsLoading)
                return;

            IsLoading = true;
            IsVisibleError = false;
            OnPropertyChanged("IsLoading");
            OnPropertyChanged("IsVisibleError");

            Items.Clear();
            // Reset together with the rows, so search never sees posts that this load did not
            // bring back.
            NewsFeeds = new List<NewsFeed>();

            try
            {
                if (CrossConnectivity.Current.IsConnected)
                {
                    NewsFeedService newsFeedService = new NewsFeedService();
                    NewsFeeds = await newsFeedService.GetNewsFeeds();

                    PopulateNewsFeedsToView(NewsFeeds);
                    SaveNewsFeedsLocally(NewsFeeds);

                    ErrorMessage = "No blogs yet.";
                }
                else
                {
                    LoadNewsFeedsLocally();
                    ErrorMessage = "No Internet Connection!";
                }
            }
            catch (Exception ex)
            {
                LoadNewsFeedsLocally();
                ErrorMessage = "Couldn't load blogs.";
            }

            // The error row shows only when no post was added, with the message picked by the path
            // taken above.
            IsVisibleError = Items.Count == 0;
            IsLoading = false;
            OnPropertyChanged("ErrorMessage");
            OnPropertyChanged("IsVisibleError");
            OnPropertyChanged("IsLoading");
        }

        void PopulateNewsFeedsToView(List<NewsFeed> newsFeeds)
        {
            foreach (NewsFeed newsFeed in newsFeeds)
            {
                // The bytes are captured so the stream factory can create a fresh MemoryStream
                // each time the image is read; a post without picture bytes gets the bundled
                // placeholder file.
                byte[] picture = newsFeed.Picture;
                // Whole days between today and the post's date, both taken at midnight. A post
                // from two days ago gives 2 and "2 days ago", while a future date gives a negative
                // count and shows "Today".
                int days = (DateTime.Today - newsFeed.Date.Date).Days;

                Items.Add(new NewsFeedItem()
                {
                    Date = newsFeed.Date.ToString("dd-MMM-yyyy"),
                    Picture = picture != null ? ImageSource.FromStream(() => new MemoryStream(picture)) : ImageSource.FromFile("placeholder.png"),
                    Title = newsFeed.Title,
                    Days = days <= 0 ? "Today" : days == 1 ? "1 day ago" : days.ToString() + " days ago",
                    Views = newsFeed.Views,
                    NewsFeed = newsFeed
                });
            }
        }

        void SaveNewsFeedsLocally(List<NewsFeed> newsFeeds)
        {
            LocalDataService localDataService = new LocalDataService();
            localDataService.Initialize();
            localDataService.NewsFeeds = newsFeeds;
            // Records when the feeds were last fetched alongside the data itself.
            localDataService.WhenNewsFeedsLoadedLastTime = DateTime.Now;
            localDataService.Save();
        }

        void LoadNewsFeedsLocally()
        {
            LocalDataService localDataService = new LocalDataService();
            localDataService.Initialize();

            if (localDataService.NewsFeeds != null)
            {
                // The saved posts become the search source as well, so search keeps working
                // offline.
                NewsFeeds = localDataService.NewsFeeds;
                PopulateNewsFeedsToView(NewsFeeds);
            }
        }

        /// <summary>
        /// Rebuilds the rows from NewsFeeds without refetching. A blank keyword restores all posts;
        /// otherwise titles are matched case-insensitively by upper-casing both sides after
        /// trimming the keyword, so " beach " matches "Beach Week". Posts without a title never
        /// match.
        /// </summary>
        public void SearchBtn_Clicked(string keyword)
        {
            Items.Clear();

            if (string.IsNullOrWhiteSpace(keyword))
                PopulateNewsFeedsToView(NewsFeeds);
            else
                PopulateNewsFeedsToView(NewsFeeds.FindAll(n => n.Title != null && n.Title.ToUpper().Contains(keyword.Trim().ToUpper())));
        }

        /// <summary>
        /// Pressing return in the search entry runs the same search with the entry's text.
        /// </summary>
        public void SearchTxt_Completed(object sender, EventArgs e)
        {
            SearchBtn_Clicked((sender as Entry).Text);
        }

        public async void NewsFeedListView_ItemTapped(object sender, ItemTappedEventArgs e)
        {
            if (e.Item == null)
                return;

            (sender as ListView).SelectedItem = null;

            await Navigation.PushAsync(new NewsFeedDetailsPage((e.Item as NewsFeedItem).NewsFeed));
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
