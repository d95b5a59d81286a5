// Stand-in for the phone (Android device): what the platform does for each element attached to the
// app: enables it, runs its renderer from the head (OnElementChanged, a draw on a recording canvas),
// handles focus requests, and loads web views.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Runtime.CompilerServices;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Plugin.Connectivity;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace AndroidDevice
{
    public sealed partial class Phone
    {
        sealed class ElementState
        {
            public bool Attached;
            public HashSet<object> AppearedItems = new HashSet<object>();
            public object Renderer;
            public List<DrawnGradient> Gradients = new List<DrawnGradient>();
            public WebState Web;
            public object CarouselItem;
            public View CarouselView;
        }

        sealed class WebState
        {
            public int Loads;
            public string Url;
            public string Status;
            public string Html;
            public string Title;
        }

        readonly ConditionalWeakTable<Element, ElementState> states = new ConditionalWeakTable<Element, ElementState>();
        VisualElement focused;

        ElementState StateOf(Element element) => states.GetValue(element, _ => new ElementState());

        IEnumerable<DrawnGradient> GradientsOf(Element element) => StateOf(element).Gradients;

        void AttachTree(Element element)
        {
            Attach(element);
            foreach (var child in ((IElementController)element).LogicalChildren.ToList())
                AttachTree(child);
        }

        void Attach(Element element)
        {
            var state = StateOf(element);
            if (state.Attached)
                return;
            state.Attached = true;
            if (element is VisualElement visual)
            {
                visual.IsPlatformEnabled = true;
                visual.FocusChangeRequested += OnFocusChangeRequested;
                RunRenderer(visual, state);
            }
            if (element is WebView web)
                AttachWebView(web, state);
        }

        void RunRenderer(VisualElement element, ElementState state)
        {
            var type = Registrar.Registered.GetHandlerTypeForObject(element);
            // Only renderers whose type comes from the head assembly run here, so every other
            // element gets no native renderer, unlike a real device, which runs a renderer for
            // each element.
            if (type == null || type.Assembly != head)
                return;
            try
            {
                dynamic renderer = Registrar.Registered.GetHandlerForObject<IRegisterable>(element, Android.App.Application.Context);
                renderer.SetElement(element);
                // An element that was never laid out is given the whole 360×640 screen here, where
                // a real device lays each native view out at its measured size.
                renderer.Layout(element.Width > 0 ? (int)element.Width : 360, element.Height > 0 ? (int)element.Height : 640);
                var canvas = new Android.Graphics.Canvas();
                renderer.Draw(canvas);
                state.Renderer = renderer;
                foreach (var gradient in canvas.DrawnGradients)
                    state.Gradients.Add(new DrawnGradient(Hex(gradient.StartColor), Hex(gradient.EndColor), gradient.Y0 == gradient.Y1));
            }
            catch (Exception ex)
            {
                OnError(ex);
            }
        }

        static string Hex(Android.Graphics.Color color) =>
            color.A == 255 ? $"#{color.R:X2}{color.G:X2}{color.B:X2}" : $"#{color.A:X2}{color.R:X2}{color.G:X2}{color.B:X2}";

        void OnFocusChangeRequested(object sender, VisualElement.FocusRequestArgs e)
        {
            var element = (VisualElement)sender;
            if (e.Focus && focused != null && focused != element)
                SetFocused(focused, false);
            SetFocused(element, e.Focus);
            if (e.Focus)
                focused = element;
            else if (focused == element)
                focused = null;
            e.Result = true;
        }

        static void SetFocused(VisualElement element, bool value) =>
            ((IVisualElementController)element).SetValueFromRenderer(VisualElement.IsFocusedPropertyKey, value);

        void AttachWebView(WebView web, ElementState state)
        {
            state.Web = new WebState();
            ((IWebViewController)web).EvaluateJavaScriptRequested += script => Task.FromResult(InnerHtml(state.Web.Html, script));
            web.PropertyChanged += (sender, e) =>
            {
                if (e.PropertyName == WebView.SourceProperty.PropertyName)
                    Load(web, state.Web);
            };
            Load(web, state.Web);
        }

        void Load(WebView web, WebState state)
        {
            // Only URL sources load in this stub; an HtmlWebViewSource or an empty URL leaves the
            // view blank, whereas a real WebView renders the given HTML string.
            if (!(web.Source is UrlWebViewSource source) || string.IsNullOrEmpty(source.Url))
                return;
            string url = source.Url;
            int load = ++state.Loads;
            state.Url = url;
            state.Status = "loading";
            state.Html = null;
            state.Title = null;
            var navigating = new WebNavigatingEventArgs(WebNavigationEvent.NewPage, source, url);
            ((IWebViewController)web).SendNavigating(navigating);
            if (navigating.Cancel)
            {
                state.Status = "cancelled";
                return;
            }
            bool online = CrossConnectivity.Current.IsConnected;
            Task.Run(async () =>
            {
                string finalUrl = url;
                string html = null;
                bool loaded = false;
                try
                {
                    var uri = new Uri(url);
                    // The phone's network reaches only this machine.
                    if (online && uri.IsLoopback)
                    {
                        using (var client = new HttpClient())
                        {
                            var response = await client.GetAsync(uri);
                            html = await response.Content.ReadAsStringAsync();
                            finalUrl = response.RequestMessage.RequestUri.ToString();
                            loaded = response.IsSuccessStatusCode;
                        }
                    }
                }
                catch (Exception)
                {
                }
                ui.Post(() =>
                {
                    if (load != state.Loads)
                        return;
                    state.Url = finalUrl;
                    state.Status = loaded ? "loaded" : "failed";
                    state.Html = loaded ? html : null;
                    var title = Regex.Match(state.Html ?? "", @"<title>(.*?)</title>", RegexOptions.Singleline | RegexOptions.IgnoreCase);
                    state.Title = title.Success ? WebUtility.HtmlDecode(title.Groups[1].Value.Trim()) : null;
                    ((IWebViewController)web).SendNavigated(new WebNavigatedEventArgs(WebNavigationEvent.NewPage, source, finalUrl,
                        loaded ? WebNavigationResult.Success : WebNavigationResult.Failure));
                });
            });
        }

        // Answers document.getElementById('x').innerHTML from the loaded page; anything else is null.
        static string InnerHtml(string html, string script)
        {
            var call = Regex.Match(script ?? "", @"^\s*document\.getElementById\(\s*['""]([^'""]+)['""]\s*\)\.innerHTML\s*;?\s*$");
            if (html == null || !call.Success)
                return null;
            var element = Regex.Match(html, @"<(\w+)[^>]*\bid\s*=\s*['""]" + Regex.Escape(call.Groups[1].Value) + @"['""][^>]*>(.*?)</\1\s*>",
                RegexOptions.Singleline | RegexOptions.IgnoreCase);
            return element.Success ? element.Groups[2].Value : null;
        }

        string WebLine(WebView web)
        {
            var state = StateOf(web).Web;
            return state?.Url == null ? "web: (blank)" : "web: " + state.Url + " (" + state.Status + ")" + (state.Title == null ? "" : " " + state.Title);
        }
    }

    public sealed class DrawnGradient
    {
        internal DrawnGradient(string start, string end, bool horizontal)
        {
            Start = start;
            End = end;
            Horizontal = horizontal;
        }

        public string Start { get; }
        public string End { get; }
        public bool Horizontal { get; }

        public override string ToString() => "gradient: " + Start + " -> " + End + " (" + (Horizontal ? "horizontal" : "vertical") + ")";
    }
}
