/*
 * Builds a fixed FAQ list whose entries each expand and collapse their answer. Every FaqItem owns
 * a command that flips its own answer visibility and arrow image and raises change notifications.
 * Entries therefore toggle independently, and the view model tracks no selection. The questions
 * and answers are hard-coded in the constructor.
 */
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Windows.Input;
using Xamarin.Forms;

namespace norvatec.Mobile.ViewModels
{
    /// <summary>
    /// Implements INotifyPropertyChanged itself because toggling changes bound properties on the
    /// item, not on FaqViewModel.
    /// </summary>
    public class FaqItem : INotifyPropertyChanged
    {
        public string Question { get; set; }
        public string Answer { get; set; }
        public bool IsAnswerVisible { get; set; }
        public string QuestionArrow { get; set; }
        public ICommand QuestionCommand { get; set; }

        public FaqItem(string question, string answer)
        {
            Question = question;
            Answer = answer;
            // Every entry starts collapsed with the down arrow.
            IsAnswerVisible = false;
            QuestionArrow = "downArrow.png";
            QuestionCommand = new Command(() => ToggleAnswer());
        }

        void ToggleAnswer()
        {
            IsAnswerVisible = !IsAnswerVisible;
            // The arrow image follows visibility: a shown answer gets the up arrow, a hidden one
            // the down arrow.
            QuestionArrow = IsAnswerVisible ? "upArrow.png" : "downArrow.png";
            // Both notifications are raised so the bound answer and arrow change together.
            OnPropertyChanged("IsAnswerVisible");
            OnPropertyChanged("QuestionArrow");
        }

        public event PropertyChangedEventHandler PropertyChanged;
        private void OnPropertyChanged(string PropertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(PropertyName));
        }
    }

    public class FaqViewModel : INotifyPropertyChanged
    {
        INavigation Navigation { get; set; }

        public ObservableCollection<FaqItem> Items { get; set; }

        public FaqViewModel(INavigation navigation)
        {
            Navigation = navigation;

            // The separate-room answer gives its own formula; for example, 4 seats over 3 days
            // gives (4 / 2) x (3 - 1) x 1500 = 6000.
            Items = new ObservableCollection<FaqItem>()
            {
                new FaqItem("How do I pay at an Easypaisa shop?",
                    "Choose Easypaisa Shop as the payment method. Your booking is reserved, please pay the advance amount at easypaisa shop within 2 days."),
                new FaqItem("How much do I have to pay to confirm my booking?",
                    "Make 20% payment to confirm booking, or make full payment. The remaining amount can be paid later with Make Payment in your trip details."),
                new FaqItem("What are the separate room charges?",
                    "With \"I want Separate Room\", 1500/- is charged per night for every two seats: (seats / 2) x (days - 1) x 1500."),
                new FaqItem("What services are included in a trip?",
                    "Conveyance with pick and drop, 2 times meal with breakfast and dinner, accommodation at hotel, jeeping, hiking, camping and bonfire. Chair lift, boating, or any other sort of tickets are on self expense basis. Moreover, hotel accommodation and breakfast are not included in any 1-day trip.")
            };
        }

        public async void BackBtn_Clicked()
        {
            // Pops this page with animation.
            await Navigation.PopAsync(true);
        }

        public event PropertyChangedEventHandler PropertyChanged;
        private void OnPropertyChanged(string PropertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(PropertyName));
        }
    }
}
