// Stand-in for the phone (Android device): what a person does with the phone (taps, typing, list rows,
// the date picker, the back key, the notification shade) and waiting for the screen.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Android.App;
using Android.Content.Res;
using Android.Graphics.Drawables;
using Android.Text;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

namespace AndroidDevice
{
    public sealed partial class Phone
    {
        public void Tap(string target)
        {
            ui.Invoke(() =>
            {
                var node = FindTarget(target, CanTap);
                if (!TapNode(node))
                    throw new InvalidOperationException("'" + target + "' does not react to a tap.\n" + ScreenText());
            });
        }

        bool CanTap(Node node) => node.Row >= 0 || TapTarget(node.Element) != null;

        // The element that takes a tap on the given one: itself when a button, else the nearest one up
        // the parents that has a tap recognizer or lies under a textless button drawn over it in the
        // same grid cell, stopping at a list row.
        static Element TapTarget(Element element)
        {
            if (element is Button)
                return element;
            for (var e = element; e != null && !(e is Page) && !(e is Cell); e = e.Parent)
            {
                if (e is View view && view.GestureRecognizers.OfType<TapGestureRecognizer>().Any())
                    return e;
                if (e is View child && e.Parent is Grid grid)
                {
                    var cover = grid.Children.Skip(grid.Children.IndexOf(child) + 1).OfType<Button>().FirstOrDefault(b =>
                        b.IsVisible && string.IsNullOrEmpty(b.Text) && Grid.GetRow(b) == Grid.GetRow(child) && Grid.GetColumn(b) == Grid.GetColumn(child));
                    if (cover != null)
                        return cover;
                }
            }
            return null;
        }

        bool TapNode(Node node)
        {
            var target = TapTarget(node.Element);
            if (target is Button button)
            {
                if (button.IsEnabled)
                    ((IButtonController)button).SendClicked();
                return true;
            }
            if (target is View view)
            {
                if (view.IsEnabled)
                {
                    foreach (var tap in view.GestureRecognizers.OfType<TapGestureRecognizer>().ToList())
                        tap.SendTapped(view);
                }
                return true;
            }
            if (node.Row >= 0)
            {
                ((IListViewController)node.List).NotifyRowTapped(node.Row, null);
                return true;
            }
            return false;
        }

        // Types the text into the Entry or Editor of that name or placeholder (focusing it first).
        public void Type(string target, string text)
        {
            ui.Invoke(() =>
            {
                var input = FindInput(target);
                if (!input.IsEnabled || input.IsReadOnly)
                    throw new InvalidOperationException("'" + target + "' does not take typing.\n" + ScreenText());
                input.Focus();
                if (input is Entry entry)
                    entry.Text = text;
                else
                    ((Editor)input).Text = text;
            });
        }

        // The keyboard's done key on the Entry or Editor of that name or placeholder.
        public void Enter(string target)
        {
            ui.Invoke(() =>
            {
                var input = FindInput(target);
                if (input is Entry entry)
                    entry.SendCompleted();
                else
                    ((Editor)input).SendCompleted();
            });
        }

        InputView FindInput(string target)
        {
            var root = TopLayer();
            if (FindByName(root, target) is InputView named)
                return named;
            var inputs = Nodes(root).Select(n => n.Element).OfType<InputView>().ToList();
            return inputs.FirstOrDefault(i => Placeholder(i) == target)
                ?? inputs.FirstOrDefault(i => Placeholder(i)?.IndexOf(target, StringComparison.OrdinalIgnoreCase) >= 0)
                ?? throw new InvalidOperationException("No visible entry named or showing '" + target + "'.\n" + ScreenText());
        }

        static string Placeholder(InputView input) => (input as Entry)?.Placeholder ?? (input as Editor)?.Placeholder;

        // Taps row n (from 1) of the named list, or of the first visible one.
        public void Item(int n, string listName = null)
        {
            ui.Invoke(() =>
            {
                var root = TopLayer();
                var list = listName != null
                    ? FindByName(root, listName) as ListView
                    : Nodes(root).Select(node => node.Element).OfType<ListView>().FirstOrDefault();
                if (list == null)
                    throw new InvalidOperationException("No list " + listName + " on the screen.\n" + ScreenText());
                int count = ((ITemplatedItemsView<Cell>)list).TemplatedItems.Count;
                if (n < 1 || n > count)
                    throw new InvalidOperationException("The list has " + count + " rows.\n" + ScreenText());
                ((IListViewController)list).NotifyRowTapped(n - 1, null);
            });
        }

        // Picks the date in the open date picker (or the named one) and closes it.
        public void PickDate(DateTime date, string pickerName = null)
        {
            ui.Invoke(() =>
            {
                var picker = pickerName != null ? FindByName(TopLayer(), pickerName) as DatePicker : focused as DatePicker;
                if (picker == null)
                    throw new InvalidOperationException("No date picker is open.\n" + ScreenText());
                picker.Date = date.Date;
                picker.Unfocus();
            });
        }

        // The back key: closes the top popup, else goes back a page.
        public void Back()
        {
            ui.Invoke(() =>
            {
                if (focused is DatePicker picker)
                {
                    picker.Unfocus();
                    return;
                }
                if (TopPopup() != null)
                {
                    Rg.Plugins.Popup.Services.PopupNavigation.Instance.PopAsync();
                    return;
                }
                app?.MainPage?.SendBackButtonPressed();
            });
        }

        // The notification shade, newest last.
        public IReadOnlyList<Notification> Notifications => ui.Invoke(() => Shade().Select(n => n.Notification).ToList());

        NotificationManager Manager() =>
            (NotificationManager)Android.App.Application.Context.GetSystemService(Android.Content.Context.NotificationService);

        IReadOnlyList<(int Id, Notification Notification)> Shade() => Manager().Shade;

        // Taps notification n (from 1) of the shade.
        public void OpenNotification(int n)
        {
            ui.Invoke(() =>
            {
                var shade = Shade();
                if (n < 1 || n > shade.Count)
                    throw new InvalidOperationException("The shade has " + shade.Count + " notifications.");
                var (id, notification) = shade[n - 1];
                if (notification.AutoCancel)
                    Manager().Cancel(id);
                notification.ContentIntent.Send();
            });
        }

        // What the head's entry renderer set on the native edit text of the named (or placeholder) entry.
        public EntryState GetEntryState(string entry)
        {
            return ui.Invoke(() =>
            {
                var control = (StateOf(FindInput(entry)).Renderer as EntryRenderer)?.Control;
                return new EntryState(
                    control?.Background is GradientDrawable background && background.Color.A == 0,
                    control != null && control.InputType.HasFlag(InputTypes.TextFlagNoSuggestions),
                    control?.HintTextColor is ColorStateList hint && hint.DefaultColor.Equals(Android.Graphics.Color.Gray),
                    control?.InputType ?? 0);
            });
        }

        // Polls the screen until it shows the text; throws with the last screen on timeout.
        public string WaitFor(string text, TimeSpan timeout) =>
            WaitUntil(screen => screen.Contains(text), timeout, "'" + text + "'");

        public string WaitUntil(Func<string, bool> condition, TimeSpan timeout) => WaitUntil(condition, timeout, "the condition");

        string WaitUntil(Func<string, bool> condition, TimeSpan timeout, string what)
        {
            var end = DateTime.UtcNow + timeout;
            while (true)
            {
                string screen = Screen();
                if (condition(screen))
                    return screen;
                if (DateTime.UtcNow > end)
                    throw new TimeoutException("Waited " + timeout.TotalSeconds + " s for " + what + ". The screen:\n" + screen);
                Thread.Sleep(100);
            }
        }
    }

    public sealed class EntryState
    {
        internal EntryState(bool underlineRemoved, bool noSuggestions, bool hintGray, InputTypes inputType)
        {
            UnderlineRemoved = underlineRemoved;
            NoSuggestions = noSuggestions;
            HintGray = hintGray;
            InputType = inputType;
        }

        public bool UnderlineRemoved { get; }
        public bool NoSuggestions { get; }
        public bool HintGray { get; }
        public InputTypes InputType { get; }
    }
}
