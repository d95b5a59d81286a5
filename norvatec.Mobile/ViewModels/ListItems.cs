/*
 * Plain property holders for list rows: SeatRowItem holds text, command and color for up to four
 * seats in one row, and CalendarItem holds one day entry. Neither implements change notification,
 * so values changed after binding are not pushed to bound views.
 */
using System.Windows.Input;
using FormsControls.Base;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;
using Xamarin.Essentials;
using System.Runtime.CompilerServices;
using norvatec.Mobile.Models;
using Xamarin.Forms.Xaml.Diagnostics;
using norvatec.Mobile.Views;

namespace norvatec.Mobile.ViewModels
{
    public class SeatRowItem
    {
        public string Seat1Text { get; set; }
        public ICommand Seat1Command { get; set; }
        /// <summary>
        /// Only seat 1 has a visibility flag and only seat 2 an enabled flag; seats 3 and 4 have
        /// neither.
        /// </summary>
        public bool Seat1Visible { get; set; }
        /// <summary>
        /// Colors are kept as color names, defaulting to Transparent until another is set.
        /// </summary>
        public string Seat1Color { get; set; } = "Transparent";

        public string Seat2Text { get; set; }
        public ICommand Seat2Command { get; set; }
        public bool Seat2Enabled { get; set; }
        public string Seat2Color { get; set; } = "Transparent";

        public string Seat3Text { get; set; }
        public ICommand Seat3Command { get; set; }
        public string Seat3Color { get; set; } = "Transparent";

        public string Seat4Text { get; set; }
        public ICommand Seat4Command { get; set; }
        public string Seat4Color { get; set; } = "Transparent";
    }

    public class CalendarItem
    {
        public int Id { get; set; }
        public string Title { get; set; }
        public int Days { get; set; }
        public string Month { get; set; }
        public int Day { get; set; }

        public string DayText { get; set; }
        public bool IsMonthVisible { get; set; }
    }
}
