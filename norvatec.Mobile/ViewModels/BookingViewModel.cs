/*
 * Backs the seat selection page for one trip. LoadPage fetches the trip's seats through
 * SeatService, sorts them by number and lays them out as SeatRowItem rows of four, coloured as
 * booked, selected or available. Tapping a seat toggles its number in SelectedSeatNumbers,
 * rebuilds only that row, and recomputes the counters and the amount. Book Now passes the sorted
 * selection to ConfirmBookingPage.
 */
using System;
using Plugin.Connectivity;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Windows.Input;
using norvatec.Mobile.Models;
using norvatec.Mobile.Services;
using norvatec.Mobile.Views;
using Xamarin.Forms;

namespace norvatec.Mobile.ViewModels
{
    public class BookingViewModel : INotifyPropertyChanged
    {
        /// <summary>
        /// Seat colours as hex strings; GetSeatColor picks one for each seat.
        /// </summary>
        const string AvailableColor = "#309F5D";
        const string SelectedColor = "#F1B42A";
        const string BookedColor = "#B40001";

        INavigation Navigation { get; set; }
        BookingPage BookingPage { get; set; }
        Trip Trip { get; set; }
        List<Seat> Seats { get; set; }
        /// <summary>
        /// Holds seat numbers rather than Seat objects, and is cleared on every successful reload.
        /// </summary>
        List<int> SelectedSeatNumbers { get; set; }

        public string Title { get; set; }
        public string AboutTitle { get; set; }
        public string BusType { get; set; }
        public string BusIcon { get; set; }
        public ObservableCollection<SeatRowItem> Items { get; set; }
        public int AvailableSeats { get; set; }
        public int SelectedSeats { get; set; }
        public int BookedSeats { get; set; }
        public int TicketRate { get; set; }
        public int Amount { get; set; }
        public bool IsLoading { get; set; }
        public bool IsRefreshing { get; set; }
        public ICommand RefreshCommand { get; set; }

        public BookingViewModel(INavigation navigation, BookingPage bookingPage, Trip trip)
        {
            Navigation = navigation;
            BookingPage = bookingPage;
            Trip = trip;

            Title = trip.Title;
            AboutTitle = "About " + trip.Title;
            TicketRate = trip.TicketRate;
            BusIcon = "bus.png";

            Seats = new List<Seat>();
            SelectedSeatNumbers = new List<int>();
            Items = new ObservableCollection<SeatRowItem>();

            // Pull-to-refresh reruns the same load path.
            RefreshCommand = new Command(() => LoadPage());

            // LoadPage is async void, so the constructor returns before the seats arrive.
            LoadPage();
        }

        async void LoadPage()
        {
            // IsRefreshing is reset before the guards, so the refresh spinner stops even when the
            // load is skipped.
            IsRefreshing = false;
            OnPropertyChanged("IsRefreshing");

            // Skips overlapping loads, for example a refresh pulled while the first load is still
            // running.
            if (IsLoading)
                return;

            // When offline, the page silently keeps whatever it showed before.
            if (!CrossConnectivity.Current.IsConnected)
                return;

            IsLoading = true;
            OnPropertyChanged("IsLoading");

            try
            {
                SeatService seatService = new SeatService();
                List<Seat> seats = await seatService.GetSeatsByTripId(Trip.Id);
                // Sorting by Number keeps the rows in seat order, whatever order the service
                // returns.
                seats.Sort((a, b) => a.Number.CompareTo(b.Number));

                Seats = seats;
                SelectedSeatNumbers.Clear();

                // For example, 40 seats gives 40 Seater.
                BusType = Seats.Count.ToString() + " Seater";
                OnPropertyChanged("BusType");
                OnPropertyChanged("BusIcon");

                PopulateSeatsToView();
            }
            catch (Exception ex)
            {
                // Any failure, including one from the service, is shown; IsLoading is still
                // cleared below.
                await BookingPage.DisplayAlert("Failed", ex.Message, "OK");
            }

            IsLoading = false;
            OnPropertyChanged("IsLoading");
        }

        void PopulateSeatsToView()
        {
            // The rows are rebuilt from scratch, so stale rows from a previous load disappear.
            Items.Clear();

            // There is one row per four seats: 10 seats gives rows starting at 0, 4 and 8, with
            // the last row holding two seats.
            for (int i = 0; i < Seats.Count; i += 4)
            {
                Items.Add(CreateSeatRow(i));
            }

            UpdateCounts();
        }

        /// <summary>
        /// Builds the row for Seats[firstIndex] and up to three following seats, stopping at the
        /// end of the list for a short last row.
        /// </summary>
        SeatRowItem CreateSeatRow(int firstIndex)
        {
            SeatRowItem row = new SeatRowItem();

            for (int i = firstIndex; i < firstIndex + 4 && i < Seats.Count; i++)
            {
                Seat seat = Seats[i];
                string text = seat.Number.ToString();
                string color = GetSeatColor(seat);
                // seat is declared inside the loop, so each command captures its own seat.
                ICommand command = new Command(() => SeatBtn_Clicked(seat));

                // The position within the row, 0 to 3, chooses which slot's properties receive the
                // seat.
                switch (i - firstIndex)
                {
                    case 0:
                        row.Seat1Text = text;
                        row.Seat1Color = color;
                        row.Seat1Command = command;
                        row.Seat1Visible = true;
                        break;
                    case 1:
                        row.Seat2Text = text;
                        row.Seat2Color = color;
                        row.Seat2Command = command;
                        row.Seat2Enabled = true;
                        break;
                    case 2:
                        row.Seat3Text = text;
                        row.Seat3Color = color;
                        row.Seat3Command = command;
                        break;
                    case 3:
                        row.Seat4Text = text;
                        row.Seat4Color = color;
                        row.Seat4Command = command;
                        break;
                }
            }

            return row;
        }

        /// <summary>
        /// Booked takes precedence over selected, though a booked seat cannot be selected through
        /// SeatBtn_Clicked.
        /// </summary>
        string GetSeatColor(Seat seat)
        {
            if (!seat.IsAvailable)
                return BookedColor;

            return SelectedSeatNumbers.Contains(seat.Number) ? SelectedColor : AvailableColor;
        }

        /// <summary>
        /// Toggles the seat's number in the selection; booked seats ignore taps.
        /// </summary>
        void SeatBtn_Clicked(Seat seat)
        {
            if (!seat.IsAvailable)
                return;

            if (SelectedSeatNumbers.Contains(seat.Number))
                SelectedSeatNumbers.Remove(seat.Number);
            else
                SelectedSeatNumbers.Add(seat.Number);

            // Rows do not notify their changes, so the tapped seat's row is replaced
            int rowIndex = Seats.IndexOf(seat) / 4;
            // Assigning by index raises a replace on the ObservableCollection. For example, the
            // seat at position 9 falls in row 2, which is rebuilt from position 8.
            Items[rowIndex] = CreateSeatRow(rowIndex * 4);

            UpdateCounts();
        }

        /// <summary>
        /// Selected seats are always available ones, so the available count excludes both. For
        /// example, 40 seats with 12 booked and 3 selected give 25 available and an Amount of 3
        /// times TicketRate.
        /// </summary>
        void UpdateCounts()
        {
            SelectedSeats = SelectedSeatNumbers.Count;
            BookedSeats = Seats.FindAll(s => !s.IsAvailable).Count;
            AvailableSeats = Seats.Count - BookedSeats - SelectedSeats;
            Amount = TicketRate * SelectedSeats;

            OnPropertyChanged("SelectedSeats");
            OnPropertyChanged("BookedSeats");
            OnPropertyChanged("AvailableSeats");
            OnPropertyChanged("Amount");
        }

        public async void BackBtn_Clicked()
        {
            await Navigation.PopAsync(true);
        }

        public async void AboutBtn_Clicked()
        {
            await Navigation.PushAsync(new AboutPage(Trip));
        }

        public async void ScheduleBtn_Clicked()
        {
            await Navigation.PushAsync(new SchedulePage(Trip.Id));
        }

        public async void BookNowBtn_Clicked()
        {
            // Booking needs at least one selected seat.
            if (SelectedSeatNumbers.Count == 0)
            {
                await BookingPage.DisplayAlert("Select Seats", "Please select at least one seat to continue.", "OK");
                return;
            }

            // Takes a sorted copy, so the next page sees ascending numbers regardless of tap order
            // and is unaffected by later taps here.
            List<int> seatNumbers = new List<int>(SelectedSeatNumbers);
            seatNumbers.Sort();

            await Navigation.PushAsync(new ConfirmBookingPage(Trip, seatNumbers.Count, seatNumbers));
        }

        public void SeatsListView_ItemTapped(object sender, ItemTappedEventArgs e)
        {
            // Clearing SelectedItem drops the list's selection highlight after a tap; null items
            // are ignored.
            if (e.Item == null)
                return;

            (sender as ListView).SelectedItem = null;
        }

        public event PropertyChangedEventHandler PropertyChanged;
        private void OnPropertyChanged(string PropertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(PropertyName));
        }
    }
}
