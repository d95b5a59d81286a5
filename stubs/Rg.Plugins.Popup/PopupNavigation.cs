// Stand-in for the Rg.Plugins.Popup plugin: the app-wide popup stack.
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Rg.Plugins.Popup.Contracts;
using Rg.Plugins.Popup.Events;
using Rg.Plugins.Popup.Pages;
using Xamarin.Forms;

namespace Rg.Plugins.Popup.Services
{
    public static class PopupNavigation
    {
        public static IPopupNavigation Instance { get; } = new PopupStackNavigation();

        class PopupStackNavigation : IPopupNavigation
        {
            readonly List<PopupPage> stack = new List<PopupPage>();

            public event EventHandler<PopupNavigationEventArgs> Pushed;
            public event EventHandler<PopupNavigationEventArgs> Popped;

            public IReadOnlyList<PopupPage> PopupStack => stack.AsReadOnly();

            /// <summary>
            /// animate is ignored here: the page appears at once and the task is already complete,
            /// while the plugin animates the popup when animate is true.
            /// </summary>
            public Task PushAsync(PopupPage page, bool animate = true)
            {
                if (!Popup.IsInitialized)
                    throw new InvalidOperationException("Popup.Init was not called");

                stack.Add(page);
                page.Parent = Application.Current;
                page.SendAppearing();
                Pushed?.Invoke(this, new PopupNavigationEventArgs(page));
                return Task.CompletedTask;
            }

            public Task PopAsync(bool animate = true)
            {
                if (stack.Count == 0)
                    throw new InvalidOperationException("No page in PopupStack");

                return RemovePageAsync(stack[stack.Count - 1], animate);
            }

            /// <summary>
            /// animate is ignored here too: the page goes at once, with no closing animation as in
            /// the plugin.
            /// </summary>
            public Task RemovePageAsync(PopupPage page, bool animate = true)
            {
                if (!stack.Remove(page))
                    throw new InvalidOperationException("The page is not in PopupStack");

                page.SendDisappearing();
                page.Parent = null;
                Popped?.Invoke(this, new PopupNavigationEventArgs(page));
                return Task.CompletedTask;
            }
        }
    }
}
