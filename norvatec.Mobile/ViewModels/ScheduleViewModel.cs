/*
 * Shows a trip's day-by-day schedule and keeps a local copy for offline use. When online, LoadPage
 * fetches the schedule, turns each day into a ScheduleItem with its activity rows, and replaces
 * the trip's cached copy. Offline or on any error, it fills the list from that cache. For
 * customized trips, the dates shown are counted from the customized start date instead of the
 * stored ones. The first time the last day scrolls into view, a services panel appears after a
 * short delay, unless the user has opted out.
 */
using System;
using Plugin.Connectivity;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using norvatec.Mobile.Models;
using norvatec.Mobile.Services;
using Xamarin.Forms;
using System.Windows.Input;

namespace norvatec.Mobile.ViewModels
{
    /// <summary>
    /// One activity row as displayed, with its time already formatted as text.
    /// </summary>
    public class ScheduleActivityItem
    {
        public int Id { get; set; }
        public string Title { get; set; }
        public string ShortDescription { get; set; }
        public string Icon { get; set; }
        public string Time { get; set; }
    }

    /// <summary>
    /// One day in the list; ActivityListViewHeight sizes the nested activity list.
    /// </summary>
    public class ScheduleItem
    {
        public int Id { get; set; }
        public string Day { get; set; }
        public string Date { get; set; }
        public int ActivityListViewHeight { get; set; }
        public ObservableCollection<ScheduleActivityItem> ActivityItems { get; set; }
    }

    public class ScheduleViewModel : INotifyPropertyChanged
    {
        INavigation Navigation { get; set; }

        int TripId { get; set; }
        bool IsCustomized { get; set; }
        /// <summary>
        /// Start date used in place of the stored day dates when IsCustomized is true.
        /// </summary>
        DateTime CustomizedDate { get; set; }

        public ObservableCollection<ScheduleItem> Items { get; set; }
        public bool IsLoading { get; set; }
        public bool IsServicesPanelVisible { get; set; }
        public bool DontShowAgain { get; set; }
        public ICommand RefreshCommand { get; set; }
        public ICommand ServicesPanelCommand { get; set; }
        public bool IsRefreshing { get; set; }
        /// <summary>
        /// Limits the services panel to one showing per page instance.
        /// </summary>
        bool IsFirstTimeAppearing { get; set; }


        public ScheduleViewModel(INavigation navigation, int tripId)
        {
            Navigation = navigation;
            this.TripId = tripId;
            IsFirstTimeAppearing = true;

            Items = new ObservableCollection<ScheduleItem>();

            // Pull-to-refresh reloads the whole schedule.
            RefreshCommand = new Command(() => LoadPage());
            ServicesPanelCommand = new Command(() => OkBtn_Clicked());

            LoadPage();
        }

        public ScheduleViewModel(INavigation navigation, int tripId, bool isCustomized, DateTime customizedDate)
        {
            Navigation = navigation;
            this.TripId = tripId;
            IsCustomized = isCustomized;
            CustomizedDate = customizedDate;

            Items = new ObservableCollection<ScheduleItem>();

            RefreshCommand = new Command(() => LoadPage());

            LoadPage();
        }

        async void LoadPage()
        {
            // The refresh spinner is cleared at once; progress is shown through IsLoading instead.
            IsRefreshing = false;
            OnPropertyChanged("IsRefreshing");

            // A call made while a load is running does nothing, so overlapping refreshes cannot
            // fill the list twice.
            if (IsLoading)
                return;

            IsLoading = true;
            OnPropertyChanged("IsLoading");

            Items.Clear();

            try
            {
                if (CrossConnectivity.Current.IsConnected)
                {
                    ScheduleService scheduleService = new ScheduleService();
                    Schedule schedule = await scheduleService.GetScheduleByTripId(TripId);

                    PopulateScheduleToView(schedule);
                    // The cache is updated only after a successful fetch and display.
                    SaveScheduleLocally(schedule);
                }
                else
                {
                    LoadScheduleLocally();
                }
            }
            catch (Exception ex)
            {
                // Clears any rows a partly failed fetch added before the cached copy is shown.
                Items.Clear();
                LoadScheduleLocally();
            }

            IsLoading = false;
            OnPropertyChanged("IsLoading");
        }

        void PopulateScheduleToView(Schedule schedule)
        {
            if (schedule.ScheduleDays != null)
            {
                foreach (ScheduleDay scheduleDay in schedule.ScheduleDays)
                {
                    ScheduleItem item = new ScheduleItem();
                    item.Id = scheduleDay.ScheduleId;

                    // For customized trips, day N is shown as CustomizedDate plus N - 1 days, so
                    // Day 1 is the customized date itself.
                    item.Date = IsCustomized ? CustomizedDate.AddDays(scheduleDay.Day - 1).ToString("dd-MMM-yyyy") : scheduleDay.Date.ToString("dd-MMM-yyyy");
                    item.Day = "Day " + scheduleDay.Day.ToString();
                    // Each activity row gets 75 units, so 4 activities make a list 300 high.
                    item.ActivityListViewHeight = scheduleDay.ScheduleActivities.Count * 75;

                    item.ActivityItems = new ObservableCollection<ScheduleActivityItem>();
                    foreach (ScheduleActivity activity in scheduleDay.ScheduleActivities)
                    {
                        // The activity time's ticks become a DateTime on the minimum date, used
                        // only to format the time of day, e.g. 14:30 as "2:30 PM".
                        DateTime dateTime = new DateTime(activity.Time.Ticks);

                        item.ActivityItems.Add(new ScheduleActivityItem()
                        {
                            Id = activity.Id,
                            Title = activity.Title,
                            ShortDescription = activity.ShortDescription,
                            Icon = activity.Icon,
                            Time = dateTime.ToString("h:mm tt", System.Globalization.CultureInfo.InvariantCulture),
                        });
                    }

                    Items.Add(item);
                }
            }
        }

        void SaveScheduleLocally(Schedule schedule)
        {
            LocalDataService localDataService = new LocalDataService();
            localDataService.Initialize();

            if (localDataService.Schedules == null)
                localDataService.Schedules = new List<Schedule>();

            // Replaces any cached schedule for this trip, so there is at most one per trip.
            localDataService.Schedules.RemoveAll(sc => sc.TripId == this.TripId);
            localDataService.Schedules.Add(schedule);
            localDataService.Save();
        }

        void LoadScheduleLocally()
        {
            LocalDataService localDataService = new LocalDataService();
            localDataService.Initialize();

            // With no cache at all, the list stays empty.
            if (localDataService.Schedules == null)
            {
                localDataService.Schedules = new List<Schedule>();
                return;
            }

            Schedule schedule = localDataService.Schedules.Find(sc => sc.TripId == this.TripId);

            if (schedule != null)
            {
                PopulateScheduleToView(schedule);
            }
        }

        public async void BackBtn_Clicked()
        {
            await Navigation.PopAsync(true);
        }

        void OkBtn_Clicked()
        {
            IsServicesPanelVisible = false;
            OnPropertyChanged("IsServicesPanelVisible");

            // The opt-out is saved only when the checkbox is ticked as the panel is dismissed.
            if(DontShowAgain)
            {
                LocalDataService localDataService = new LocalDataService();
                localDataService.Initialize();
                localDataService.DontShowServicesPromptAgain = true;
                localDataService.Save();
            }
        }

        public void ScheduleListView_ItemTapped(object sender, ItemTappedEventArgs e)
        {
            // Clearing the selection keeps tapped rows from staying highlighted.
            if (e.Item == null)
                return;

            (sender as ListView).SelectedItem = null;
        }

        public void ScheduleListView_ItemAppearing(object sender, ItemVisibilityEventArgs e)
        {
            // Rows are matched by their Day label, so the check fires when the last day's row
            // appears.
            if ((e.Item as ScheduleItem).Day == Items[Items.Count - 1].Day && IsFirstTimeAppearing)
            {
                LocalDataService localDataService = new LocalDataService();
                localDataService.Initialize();

                if (!localDataService.DontShowServicesPromptAgain)
                {
                    // The panel opens 2 seconds later; returning false stops the timer after that
                    // single run, and the first-time flag is cleared only then.
                    Device.StartTimer(TimeSpan.FromSeconds(2), () =>
                    {
                        IsFirstTimeAppearing = false;
                        IsServicesPanelVisible = true;
                        OnPropertyChanged("IsServicesPanelVisible");
                        return false;
                    });
                }
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;
        private void OnPropertyChanged(string PropertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(PropertyName));
        }
    }
}
