// Stand-in for the phone (Android device): the screen as text, and finding what a tap or typing
// aims at among the visible elements.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using CarouselView.FormsPlugin.Abstractions;
using Plugin.Connectivity;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using CheckBox = Plugin.InputKit.Shared.Controls.CheckBox;
using RadioButton = Plugin.InputKit.Shared.Controls.RadioButton;

namespace AndroidDevice
{
    public sealed partial class Phone
    {
        // One visible element met on the screen, in drawing order; Row >= 0 inside a list row.
        sealed class Node
        {
            public Element Element;
            public string Text;
            public string Line;
            public ListView List;
            public int Row = -1;
            public int Depth;
        }

        public string Screen() => ui.Invoke(ScreenText);

        string ScreenText()
        {
            var text = new StringBuilder();
            text.AppendLine("network: " + (CrossConnectivity.Current.IsConnected ? "on" : "off"));
            var page = TopPage();
            if (page == null)
                return text.AppendLine("(no app)").ToString();
            text.AppendLine("== page: " + page.GetType().Name);
            AppendNodes(text, Nodes(page));
            var popup = TopPopup();
            if (popup != null)
            {
                text.AppendLine("== popup: " + popup.GetType().Name);
                AppendNodes(text, Nodes(popup));
            }
            if (focused is DatePicker picker && picker.IsFocused)
                text.AppendLine("== date picker: " + picker.Date.ToString("dd-MM-yyyy", CultureInfo.InvariantCulture));
            if (IsPickingFile)
                text.AppendLine("== file picker: waiting for a file");
            var alert = Alerts.FirstOrDefault();
            if (alert != null)
            {
                text.AppendLine("== alert: " + alert.Title);
                text.AppendLine(alert.Message);
                text.AppendLine(string.Join(" ", new[] { alert.Accept, alert.Cancel }.Where(b => b != null).Select(b => "(" + b + ")")));
            }
            return text.ToString();
        }

        static void AppendNodes(StringBuilder text, List<Node> nodes)
        {
            for (int i = 0; i < nodes.Count; i++)
            {
                var node = nodes[i];
                if (node.Row < 0)
                {
                    if (node.Line != null)
                        text.AppendLine(node.Line);
                    continue;
                }
                var row = new List<string>();
                int j = i;
                for (; j < nodes.Count && nodes[j].List == node.List && nodes[j].Row == node.Row; j++)
                {
                    if (nodes[j].Line != null)
                        row.Add(nodes[j].Line);
                }
                text.AppendLine(new string(' ', 2 * (node.Depth - 1)) + (node.Row + 1) + ". " + string.Join(" | ", row));
                i = j - 1;
            }
        }

        List<Node> Nodes(Page root)
        {
            var nodes = new List<Node>();
            Walk(root, nodes, null, -1, 0);
            return nodes;
        }

        void Walk(Element element, List<Node> nodes, ListView list, int row, int depth)
        {
            Attach(element);
            // Only IsVisible hides an element here: nothing is clipped by size or scroll position,
            // so everything on a page counts as on screen, unlike a real display.
            if (element is VisualElement visual && !visual.IsVisible)
                return;
            var node = new Node { Element = element, List = list, Row = row, Depth = depth };
            nodes.Add(node);
            switch (element)
            {
                case Label label:
                    node.Text = label.FormattedText != null ? string.Concat(label.FormattedText.Spans.Select(s => s.Text)) : label.Text;
                    node.Line = string.IsNullOrEmpty(node.Text) ? null : node.Text;
                    break;
                case Entry entry:
                    node.Text = entry.Text;
                    node.Line = "[" + entry.Placeholder + ": " + entry.Text + "]" + (entry.IsEnabled && !entry.IsReadOnly ? "" : " (locked)");
                    break;
                case Editor editor:
                    node.Text = editor.Text;
                    node.Line = "[" + editor.Placeholder + ": " + editor.Text + "]" + (editor.IsEnabled && !editor.IsReadOnly ? "" : " (locked)");
                    break;
                case Button button:
                    node.Text = button.Text;
                    node.Line = string.IsNullOrEmpty(button.Text) ? null : "(" + button.Text + ")";
                    return;
                case CheckBox box:
                    node.Text = box.Text;
                    node.Line = (box.IsChecked ? "[x] " : "[ ] ") + box.Text;
                    return;
                case RadioButton radio:
                    node.Text = radio.Text;
                    node.Line = (radio.IsChecked ? "(o) " : "( ) ") + radio.Text;
                    return;
                case ActivityIndicator indicator:
                    node.Line = indicator.IsRunning ? "(loading…)" : null;
                    return;
                case DatePicker picker:
                    node.Line = "[date: " + picker.Date.ToString("dd-MM-yyyy", CultureInfo.InvariantCulture) + "]";
                    return;
                case WebView web:
                    node.Line = WebLine(web);
                    return;
                case Image image when ShowImages && image.Source is FileImageSource file:
                    node.Line = "<img " + file.File + ">";
                    return;
                case ListView listView:
                    var cells = ((ITemplatedItemsView<Cell>)listView).TemplatedItems;
                    // Every row is walked, so every row appears at once, unlike a real list, which
                    // makes cells and reports ItemAppearing only for rows scrolled into view.
                    for (int i = 0; i < cells.Count; i++)
                        WalkCell(cells[i], nodes, listView, i, depth + 1);
                    return;
                case CarouselViewControl carousel:
                    var view = CarouselItemView(carousel);
                    if (view != null)
                    {
                        node.Line = "carousel: " + (carousel.Position + 1) + "/" + Count(carousel.ItemsSource);
                        Walk(view, nodes, list, row, depth);
                    }
                    return;
            }
            foreach (var gradient in GradientsOf(element))
                nodes.Add(new Node { Element = element, List = list, Row = row, Depth = depth, Line = gradient.ToString() });
            foreach (var child in ((IElementController)element).LogicalChildren.ToList())
                Walk(child, nodes, list, row, depth);
        }

        void WalkCell(Cell cell, List<Node> nodes, ListView list, int row, int depth)
        {
            Attach(cell);
            // A row appears once per item: recycled lists hand out new cells on every read.
            if (StateOf(list).AppearedItems.Add(cell.BindingContext ?? cell))
                ((IListViewController)list).SendCellAppearing(cell);
            switch (cell)
            {
                case ViewCell viewCell when viewCell.View != null:
                    Walk(viewCell.View, nodes, list, row, depth);
                    break;
                case TextCell textCell:
                    nodes.Add(new Node { Element = cell, List = list, Row = row, Depth = depth, Text = textCell.Text, Line = textCell.Text });
                    if (!string.IsNullOrEmpty(textCell.Detail))
                        nodes.Add(new Node { Element = cell, List = list, Row = row, Depth = depth, Text = textCell.Detail, Line = textCell.Detail });
                    break;
            }
        }

        static int Count(IEnumerable items) => items?.Cast<object>().Count() ?? 0;

        // The view of the carousel's current item, made from its template once per item.
        View CarouselItemView(CarouselViewControl carousel)
        {
            var items = carousel.ItemsSource?.Cast<object>().ToList();
            if (items == null || carousel.Position < 0 || carousel.Position >= items.Count || carousel.ItemTemplate == null)
                return null;
            var item = items[carousel.Position];
            var state = StateOf(carousel);
            if (state.CarouselItem != item || state.CarouselView == null)
            {
                var template = carousel.ItemTemplate is DataTemplateSelector selector ? selector.SelectTemplate(item, carousel) : carousel.ItemTemplate;
                var view = (View)template.CreateContent();
                view.BindingContext = item;
                view.Parent = carousel;
                state.CarouselItem = item;
                state.CarouselView = view;
            }
            return state.CarouselView;
        }

        // Every element of the page or popup by name, visible or not: the name scopes of the page,
        // of its XAML views and of the list rows.
        Element FindByName(Page root, string name)
        {
            Element found = null;
            void Search(Element element)
            {
                if (found != null)
                    return;
                if (NameScope.GetNameScope(element) is INameScope scope && scope.FindByName(name) is Element named)
                {
                    found = named;
                    return;
                }
                foreach (var child in ((IElementController)element).LogicalChildren.ToList())
                    Search(child);
                if (element is ListView list)
                {
                    var cells = ((ITemplatedItemsView<Cell>)list).TemplatedItems;
                    for (int i = 0; i < cells.Count; i++)
                    {
                        if (cells[i] is ViewCell cell && cell.View != null)
                            Search(cell.View);
                    }
                }
                if (element is CarouselViewControl carousel && CarouselItemView(carousel) is View view)
                    Search(view);
            }
            Search(root);
            return found;
        }

        Page TopLayer() => (Page)TopPopup() ?? TopPage() ?? throw new InvalidOperationException("No app is shown.");

        // The visible element named so, else the last visible element whose text is the given text
        // and which reacts to a tap (drawn last, so on top), else one whose text contains it.
        Node FindTarget(string target, Func<Node, bool> accepts)
        {
            var root = TopLayer();
            var nodes = Nodes(root);
            var named = FindByName(root, target);
            if (named != null)
                return nodes.FirstOrDefault(n => n.Element == named)
                    ?? throw new InvalidOperationException("'" + target + "' is not visible.\n" + ScreenText());
            var match = nodes.LastOrDefault(n => n.Text != null && n.Text == target && accepts(n))
                ?? nodes.LastOrDefault(n => n.Text != null && n.Text.IndexOf(target, StringComparison.OrdinalIgnoreCase) >= 0 && accepts(n));
            return match ?? throw new InvalidOperationException("Nothing named or showing '" + target + "'.\n" + ScreenText());
        }
    }
}
