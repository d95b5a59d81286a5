/*
 * Builds the booking confirmation page in code rather than XAML: a faded background, a green
 * header, a scrolling form for contact details, room option, payment method and amount summary, a
 * gradient confirm button and a loading indicator, all stacked in one grid. Almost every control
 * binds by property name to the page's binding context, so that context must expose those names.
 * Small static helpers create the repeated field rows, cards, radio buttons and summary labels.
 */
using System;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using norvatec.Mobile.Models;
using norvatec.Mobile.Renderers;
using norvatec.Mobile.Services;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using InputKit = Plugin.InputKit.Shared.Controls;

namespace norvatec.Mobile.Views
{
    public partial class ConfirmBookingPage : ContentPage
    {
        #region Fields
        /// <summary>
        /// Hold the interactive controls created in InitializeComponent; they stay null until it
        /// has run.
        /// </summary>
        StackLayout BackBtn;
        Label ChangeMobileLbl;
        InputKit.CheckBox SeparateRoomChkBtn;
        InputKit.RadioButton Payment20RdBtn;
        InputKit.RadioButton FullPaymentRdBtn;
        Entry CouponCodeTxt;
        Frame ConfirmBtn;
        #endregion

        #region Layout
        /// <summary>
        /// All children share the root grid's single cell, so later ones draw on top; the scroll
        /// view's 75-unit top and bottom margins keep the form clear of the header and the bottom
        /// confirm button. The 20% radio starts checked, and the room checkbox and payment-method
        /// radios bind two-way so user choices flow back.
        /// </summary>
        private void InitializeComponent()
        {
            var regularFont = (string)(OnPlatform<string>)Application.Current.Resources["RegularFont"];
            var primaryColor = Color.FromHex("#309F5D");
            var darkColor = Color.FromHex("#0D632B");
            var lightTextColor = Color.FromHex("#FAFAFA");

            NavigationPage.SetHasNavigationBar(this, false);

            var rootGrid = new Grid();

            rootGrid.Children.Add(new Image
            {
                Source = "background.jpg",
                Aspect = Aspect.AspectFill,
                Opacity = 0.2
            });

            // Header
            var backButton = new StackLayout { Padding = new Thickness(20, 0, 15, 0) };
            backButton.Children.Add(new Image
            {
                Source = "previousArrow.png",
                VerticalOptions = LayoutOptions.CenterAndExpand,
                WidthRequest = 18,
                Margin = new Thickness(0, 3, 0, 0)
            });
            BackBtn = backButton;

            var titleLabel = new Label
            {
                TextColor = lightTextColor,
                FontSize = 20,
                VerticalOptions = LayoutOptions.CenterAndExpand
            };
            titleLabel.SetBinding(Label.TextProperty, "Title");

            var headerStack = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                Margin = new Thickness(0, 15, 15, 15)
            };
            headerStack.Children.Add(backButton);
            headerStack.Children.Add(titleLabel);

            rootGrid.Children.Add(new Frame
            {
                CornerRadius = 0,
                BackgroundColor = primaryColor,
                Margin = new Thickness(0),
                Padding = new Thickness(0),
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.StartAndExpand,
                Content = headerStack
            });

            // Full name
            var fullNameGrid = CreateFieldGrid("fullName.png");
            var fullNameEntry = CreateFieldEntry("Full name", "FullName", regularFont);
            fullNameEntry.SetBinding(VisualElement.IsEnabledProperty, "IsFullNameEnabled");
            fullNameEntry.SetBinding(Entry.TextColorProperty, "FullNameTextColor");
            fullNameGrid.Children.Add(fullNameEntry, 1, 0);

            // Mobile
            var mobileGrid = CreateFieldGrid("mobileNumber.png");
            mobileGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
            var mobileEntry = CreateFieldEntry("Mobile number", "Mobile", regularFont);
            mobileEntry.Keyboard = Keyboard.Telephone;
            mobileEntry.SetBinding(VisualElement.IsEnabledProperty, "IsMobileEnabled");
            mobileEntry.SetBinding(Entry.TextColorProperty, "MobileTextColor");
            mobileGrid.Children.Add(mobileEntry, 1, 0);

            var changeMobileLabel = new Label
            {
                Text = "Change",
                TextColor = darkColor,
                FontSize = 11,
                VerticalOptions = LayoutOptions.CenterAndExpand
            };
            changeMobileLabel.SetBinding(VisualElement.IsVisibleProperty, "IsChangeMobileVisible");
            mobileGrid.Children.Add(changeMobileLabel, 2, 0);
            ChangeMobileLbl = changeMobileLabel;

            // Email
            var emailGrid = CreateFieldGrid("email.png");
            var emailEntry = CreateFieldEntry("Email", "Email", regularFont);
            emailEntry.Keyboard = Keyboard.Email;
            emailEntry.SetBinding(VisualElement.IsEnabledProperty, "IsEmailEnabled");
            emailEntry.SetBinding(Entry.TextColorProperty, "EmailTextColor");
            emailGrid.Children.Add(emailEntry, 1, 0);

            // Departure city
            var departureCityGrid = CreateFieldGrid("location.png");
            var departureCityEntry = CreateFieldEntry("Departure city", "DepartureCity", regularFont);
            departureCityGrid.Children.Add(departureCityEntry, 1, 0);

            // Separate room
            var separateRoomCheckBox = new InputKit.CheckBox
            {
                Text = "I want Separate Room",
                TextFontSize = 11,
                BoxSizeRequest = 20,
                Spacing = 22,
                Color = primaryColor,
                BorderColor = primaryColor,
                TextColor = Color.Gray,
                FontFamily = regularFont
            };
            separateRoomCheckBox.SetBinding(InputKit.CheckBox.IsCheckedProperty, "SeparateRoom", BindingMode.TwoWay);
            SeparateRoomChkBtn = separateRoomCheckBox;

            var separateRoomGrid = new Grid
            {
                ColumnSpacing = 15,
                Margin = new Thickness(12, 3, 12, 3)
            };
            separateRoomGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
            separateRoomGrid.Children.Add(separateRoomCheckBox, 0, 0);

            var separateRoomFrame = CreateFieldFrame(separateRoomGrid);
            separateRoomFrame.SetBinding(VisualElement.IsVisibleProperty, "IsSeparateRoomVisible");

            // Payment method
            var paymentMethodLabel = new Label
            {
                Text = "Payment Method",
                FontSize = 16,
                FontFamily = regularFont,
                TextColor = Color.Black,
                HorizontalOptions = LayoutOptions.StartAndExpand
            };

            var paymentLogosStack = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                HorizontalOptions = LayoutOptions.EndAndExpand
            };
            paymentLogosStack.Children.Add(new Image { Source = "easypaisa.png", HeightRequest = 15 });
            paymentLogosStack.Children.Add(new Image { Source = "creditCard.png", HeightRequest = 15 });

            var paymentHeaderStack = new StackLayout { Orientation = StackOrientation.Horizontal };
            paymentHeaderStack.Children.Add(paymentMethodLabel);
            paymentHeaderStack.Children.Add(paymentLogosStack);

            var paymentHeaderFrame = new Frame
            {
                CornerRadius = 0,
                Padding = new Thickness(15),
                Content = paymentHeaderStack
            };

            var paymentTypeGroup = new InputKit.RadioButtonGroupView
            {
                Spacing = 10,
                Margin = new Thickness(15)
            };

            var easypaisaShopRadio = CreateRadioButton("Easypaisa Shop", 14, regularFont, primaryColor);
            easypaisaShopRadio.SetBinding(InputKit.RadioButton.IsCheckedProperty, "EasypaisaShop", BindingMode.TwoWay);
            paymentTypeGroup.Children.Add(easypaisaShopRadio);

            var easypaisaMobileAccountRadio = CreateRadioButton("Easypaisa Mobile Account", 14, regularFont, primaryColor);
            easypaisaMobileAccountRadio.SetBinding(InputKit.RadioButton.IsCheckedProperty, "EasypaisaMobileAccount", BindingMode.TwoWay);
            paymentTypeGroup.Children.Add(easypaisaMobileAccountRadio);

            var creditCardRadio = CreateRadioButton("Credit Card", 14, regularFont, primaryColor);
            creditCardRadio.SetBinding(InputKit.RadioButton.IsCheckedProperty, "CreditCard", BindingMode.TwoWay);
            paymentTypeGroup.Children.Add(creditCardRadio);

            var separator = new BoxView
            {
                HeightRequest = 1,
                BackgroundColor = Color.LightGray
            };

            // Summary
            var summaryStack = new StackLayout { Padding = new Thickness(15) };

            var paymentAmountGroup = new InputKit.RadioButtonGroupView { Spacing = 10 };

            var payment20Radio = CreateRadioButton("Make 20% payment to confirm booking", 11, regularFont, primaryColor);
            payment20Radio.IsChecked = true;
            paymentAmountGroup.Children.Add(payment20Radio);
            Payment20RdBtn = payment20Radio;

            var fullPaymentRadio = CreateRadioButton("Make full payment", 11, regularFont, primaryColor);
            fullPaymentRadio.IsChecked = false;
            paymentAmountGroup.Children.Add(fullPaymentRadio);
            FullPaymentRdBtn = fullPaymentRadio;

            summaryStack.Children.Add(paymentAmountGroup);

            summaryStack.Children.Add(CreateSummaryLabel("NoOfSeats", "Total Seats: #{0:F0}", 11, Color.Gray));
            summaryStack.Children.Add(CreateSummaryLabel("TicketRate", "Ticket Rate: {0:F0}/-", 11, Color.Gray));

            var separateRoomChargesLabel = CreateSummaryLabel("SeparateRoomCharges", "Separate Room: {0:F0}/-", 11, Color.Gray);
            separateRoomChargesLabel.SetBinding(VisualElement.IsVisibleProperty, "SeparateRoom");
            summaryStack.Children.Add(separateRoomChargesLabel);

            var discountLabel = CreateSummaryLabel("DiscountAmount", "Discount: {0:F0}/-", 13, primaryColor);
            discountLabel.SetBinding(VisualElement.IsVisibleProperty, "IsDiscountVisible");
            summaryStack.Children.Add(discountLabel);

            summaryStack.Children.Add(CreateSummaryLabel("TotalAmount", "Total Amount: {0:F0}/-", 11, Color.Gray));
            summaryStack.Children.Add(CreateSummaryLabel("Amount20", "20% Amount: {0:F0}/-", 11, Color.Gray));

            var couponStack = new StackLayout { Orientation = StackOrientation.Horizontal };

            var couponCodeEntry = new Entry
            {
                Placeholder = "Coupon code",
                FontSize = 11,
                MaxLength = 6,
                HorizontalOptions = LayoutOptions.StartAndExpand,
                VerticalOptions = LayoutOptions.CenterAndExpand
            };
            couponCodeEntry.SetBinding(Entry.TextProperty, "CouponCode");
            couponStack.Children.Add(couponCodeEntry);
            CouponCodeTxt = couponCodeEntry;

            var payAmountLabel = new Label
            {
                TextColor = Color.Black,
                FontSize = 16,
                HorizontalOptions = LayoutOptions.EndAndExpand,
                VerticalOptions = LayoutOptions.CenterAndExpand
            };
            payAmountLabel.SetBinding(Label.TextProperty, "PayAmount", stringFormat: "Pay Amount: {0:F0}/-");
            couponStack.Children.Add(payAmountLabel);

            summaryStack.Children.Add(couponStack);

            var paymentStack = new StackLayout();
            paymentStack.Children.Add(paymentHeaderFrame);
            paymentStack.Children.Add(paymentTypeGroup);
            paymentStack.Children.Add(separator);
            paymentStack.Children.Add(summaryStack);

            // Form
            var formStack = new StackLayout
            {
                Spacing = 10,
                VerticalOptions = LayoutOptions.CenterAndExpand,
                Margin = new Thickness(15, 0, 15, 0)
            };
            formStack.Children.Add(CreateFieldFrame(fullNameGrid));
            formStack.Children.Add(CreateFieldFrame(mobileGrid));
            formStack.Children.Add(CreateFieldFrame(emailGrid));
            formStack.Children.Add(CreateFieldFrame(departureCityGrid));
            formStack.Children.Add(separateRoomFrame);
            formStack.Children.Add(CreateFieldFrame(paymentStack));

            rootGrid.Children.Add(new ScrollView
            {
                Margin = new Thickness(0, 75, 0, 75),
                Content = formStack
            });

            // Confirm button
            var confirmLabel = new Label
            {
                TextColor = lightTextColor,
                FontSize = 16,
                VerticalOptions = LayoutOptions.CenterAndExpand,
                HorizontalOptions = LayoutOptions.CenterAndExpand
            };
            confirmLabel.SetBinding(Label.TextProperty, "ConfirmBtnText");

            var confirmGradient = new GradientColorHorizontal
            {
                StartColor = darkColor,
                EndColor = primaryColor,
                Padding = new Thickness(13)
            };
            confirmGradient.Children.Add(confirmLabel);

            var confirmFrame = new Frame
            {
                Padding = new Thickness(0),
                CornerRadius = 23,
                VerticalOptions = LayoutOptions.EndAndExpand,
                Margin = new Thickness(15),
                Content = confirmGradient
            };
            rootGrid.Children.Add(confirmFrame);
            ConfirmBtn = confirmFrame;

            // Loading indicator
            var loadingIndicator = new ActivityIndicator
            {
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                VerticalOptions = LayoutOptions.CenterAndExpand
            };
            loadingIndicator.SetBinding(ActivityIndicator.IsRunningProperty, "IsLoading");
            rootGrid.Children.Add(loadingIndicator);

            Content = rootGrid;
        }

        /// <summary>
        /// The field inset is platform specific. Android gets a smaller vertical margin than iOS,
        /// and other platforms get none.
        /// </summary>
        private static Thickness GetFieldGridMargin()
        {
            switch (Device.RuntimePlatform)
            {
                case Device.Android:
                    return new Thickness(12, 3, 12, 3);
                case Device.iOS:
                    return new Thickness(12);
                default:
                    return new Thickness(0);
            }
        }

        /// <summary>
        /// Zero padding lets each inner grid's platform margin set the card's inset.
        /// </summary>
        private static Frame CreateFieldFrame(View content)
        {
            return new Frame
            {
                CornerRadius = 5,
                BackgroundColor = Color.White,
                Padding = new Thickness(0),
                Margin = new Thickness(3),
                Content = content
            };
        }

        /// <summary>
        /// Builds a two-column row: a fixed 22-unit icon column and a star column for the entry.
        /// Callers may append more columns, as the mobile row does for its Change label.
        /// </summary>
        private static Grid CreateFieldGrid(string iconSource)
        {
            var grid = new Grid
            {
                ColumnSpacing = 15,
                Margin = GetFieldGridMargin()
            };
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(22) });
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
            // Only the icon is placed in column 0; callers add the entry to column 1.
            grid.Children.Add(new Image { Source = iconSource }, 0, 0);
            return grid;
        }

        private static CustomEntry CreateFieldEntry(string placeholder, string textPath, string fontFamily)
        {
            var entry = new CustomEntry
            {
                Placeholder = placeholder,
                FontSize = 16,
                FontFamily = fontFamily
            };
            // Entry text binds two-way by default, so typed values update the bound property.
            entry.SetBinding(Entry.TextProperty, textPath);
            return entry;
        }

        private static InputKit.RadioButton CreateRadioButton(string text, double fontSize, string fontFamily, Color color)
        {
            return new InputKit.RadioButton
            {
                Text = text,
                TextFontSize = fontSize,
                Color = color,
                CircleColor = color,
                TextColor = Color.Gray,
                FontFamily = fontFamily
            };
        }

        private static Label CreateSummaryLabel(string path, string format, double fontSize, Color textColor)
        {
            var label = new Label
            {
                FontSize = fontSize,
                HorizontalOptions = LayoutOptions.EndAndExpand,
                TextColor = textColor
            };
            // For example TicketRate 5000 with "Ticket Rate: {0:F0}/-" shows "Ticket Rate:
            // 5000/-"; F0 drops decimals.
            label.SetBinding(Label.TextProperty, path, stringFormat: format);
            return label;
        }
        #endregion
    }
}
