// Stand-in for the layout library's pane controllers (ElleLix.Visualization.Layout.ViewModel):
// they show, clear, sort and find the content of a pane. A multi-content pane keeps one item per
// content; content is matched by its name or display name, ignoring case and any folder path.
using System;
using System.Collections.Generic;
using System.Linq;
using ElleLix.Client.Navigation;
using ElleLix.Visualization.Layout.Model;

namespace ElleLix.Visualization.Layout.ViewModel
{
    /// <summary>
    /// Content a pane can show: a display or a layout.
    /// </summary>
    public interface IContentPaneContent
    {
        string Name { get; }

        string DisplayName { get; }

        void Focus();

        /// <summary>
        /// Called by the pane when it starts showing the content.
        /// </summary>
        void OnAddToPane(ContentPane hostPane);
    }

    public interface IContentPaneController
    {
        bool HasContent { get; }

        /// <summary>
        /// How many more contents the pane takes before it replaces one.
        /// </summary>
        int AvailableContentCount { get; }

        void ShowContent(IContentPaneContent content, string contentId, bool activate);

        /// <summary>
        /// Clears the content of that name; an empty name clears whatever the pane shows.
        /// </summary>
        void ClearContent(string contentName);

        void ClearAllContent();

        void RemoveItem(IEnumerable<string> contentNames);

        void SortContents(IEnumerable<string> contentNames);

        /// <summary>
        /// Whether the pane shows content of that name; an empty name matches when emptyMatches is
        /// set.
        /// </summary>
        bool ContainsContent(string contentName, bool emptyMatches);
    }

    public interface ISingleContentPaneController : IContentPaneController
    {
        IContentPaneContent Content { get; }
    }

    public interface IMultiContentPaneController : IContentPaneController
    {
        /// <summary>
        /// While set, changes to the items are not announced; clearing it announces them once.
        /// </summary>
        bool DisableChangeNotifications { get; set; }

        IContentPaneContent SelectedItem { get; set; }

        int FindItemIndexForContent(IContentPaneContent content);

        IContentPaneContent FindItemWithContentId(string contentId);

        IContentPaneContent GetContent(int index);
    }

    internal static class ContentNames
    {
        internal static bool Matches(IContentPaneContent content, string contentName)
        {
            if (content == null || string.IsNullOrEmpty(contentName))
            {
                return false;
            }

            var name = PathUtil.GetNameFromPath(contentName);
            return new[] { content.Name, content.DisplayName }.Any(n =>
                string.Equals(n, contentName, StringComparison.OrdinalIgnoreCase) || string.Equals(n, name, StringComparison.OrdinalIgnoreCase));
        }

        internal static void Close(IContentPaneContent content)
        {
            (content as IDisposable)?.Dispose();
        }
    }

    public sealed class SingleContentPaneController : ISingleContentPaneController
    {
        private readonly ContentPane pane;

        public SingleContentPaneController(ContentPane pane)
        {
            this.pane = pane;
        }

        /// <summary>
        /// Raised after the pane's content is cleared.
        /// </summary>
        public event EventHandler Cleared;

        /// <summary>
        /// Raised after the pane shows other content or none.
        /// </summary>
        public event EventHandler ContentChanged;

        public IContentPaneContent Content { get; private set; }

        public bool HasContent => this.Content != null;

        public int AvailableContentCount => this.HasContent ? 0 : 1;

        public void ShowContent(IContentPaneContent content, string contentId, bool activate)
        {
            if (ReferenceEquals(content, this.Content))
            {
                return;
            }

            // The content shown before is closed; a pane shows one content at a time.
            var previous = this.Content;
            this.Content = content;
            ContentNames.Close(previous);
            content?.OnAddToPane(this.pane);
            this.ContentChanged?.Invoke(this, EventArgs.Empty);
        }

        public void ClearContent(string contentName)
        {
            if (string.IsNullOrEmpty(contentName) || ContentNames.Matches(this.Content, contentName))
            {
                this.ClearAllContent();
            }
        }

        public void ClearAllContent()
        {
            var previous = this.Content;
            if (previous == null)
            {
                return;
            }

            this.Content = null;
            ContentNames.Close(previous);
            this.Cleared?.Invoke(this, EventArgs.Empty);
            this.ContentChanged?.Invoke(this, EventArgs.Empty);
        }

        public void RemoveItem(IEnumerable<string> contentNames)
        {
            if (contentNames.Any(name => ContentNames.Matches(this.Content, name)))
            {
                this.ClearAllContent();
            }
        }

        public void SortContents(IEnumerable<string> contentNames)
        {
        }

        public bool ContainsContent(string contentName, bool emptyMatches)
        {
            return string.IsNullOrEmpty(contentName) ? emptyMatches : ContentNames.Matches(this.Content, contentName);
        }
    }

    public sealed class MultiContentPaneController : IMultiContentPaneController
    {
        private readonly MultiContentPane pane;
        private readonly List<MultiContentItem> items = new List<MultiContentItem>();
        private bool disableChangeNotifications;
        private bool changed;

        public MultiContentPaneController(MultiContentPane pane)
        {
            this.pane = pane;
        }

        /// <summary>
        /// Raised when items are added, removed or reordered, unless notifications are disabled.
        /// </summary>
        public event EventHandler ItemsChanged;

        public IReadOnlyList<MultiContentItem> Items => this.items.ToList();

        public bool HasContent => this.items.Count > 0;

        public int AvailableContentCount => Math.Max(0, this.pane.MaxContentCount - this.items.Count);

        public IContentPaneContent SelectedItem { get; set; }

        public bool DisableChangeNotifications
        {
            get
            {
                return this.disableChangeNotifications;
            }

            set
            {
                this.disableChangeNotifications = value;
                if (!value && this.changed)
                {
                    this.OnItemsChanged();
                }
            }
        }

        /// <summary>
        /// Shows the content in the item of the same content id or content name, else in a new
        /// item; when the pane is full, the oldest item gives way.
        /// </summary>
        public void ShowContent(IContentPaneContent content, string contentId, bool activate)
        {
            var item = (!string.IsNullOrEmpty(contentId) ? this.items.FirstOrDefault(i => string.Equals(i.ContentId, contentId, StringComparison.OrdinalIgnoreCase)) : null)
                ?? this.items.FirstOrDefault(i => ContentNames.Matches(i.Content, content?.Name));
            if (item == null)
            {
                if (this.items.Count >= this.pane.MaxContentCount && this.items.Count > 0)
                {
                    this.items[0].Pane.Controller.ClearAllContent();
                }

                item = new MultiContentItem(this.pane, contentId);
                ((SingleContentPaneController)item.Pane.Controller).Cleared += (s, e) => this.Remove(item);
                this.items.Add(item);
            }
            else if (!string.IsNullOrEmpty(contentId))
            {
                item.ContentId = contentId;
            }

            item.Pane.Controller.ShowContent(content, contentId, activate);
            if (activate)
            {
                this.SelectedItem = content;
            }

            this.OnItemsChanged();
        }

        public void ClearContent(string contentName)
        {
            foreach (var item in this.items.Where(i => string.IsNullOrEmpty(contentName) || ContentNames.Matches(i.Content, contentName)).ToList())
            {
                item.Pane.Controller.ClearAllContent();
            }
        }

        public void ClearAllContent()
        {
            this.ClearContent(string.Empty);
        }

        public void RemoveItem(IEnumerable<string> contentNames)
        {
            foreach (var name in contentNames.ToList())
            {
                this.ClearContent(name);
            }
        }

        /// <summary>
        /// Puts the named contents first, in the given order; the others follow in their order.
        /// </summary>
        public void SortContents(IEnumerable<string> contentNames)
        {
            var order = contentNames.ToList();
            var sorted = this.items
                .Select((item, index) => new { item, index, rank = order.FindIndex(name => ContentNames.Matches(item.Content, name)) })
                .OrderBy(x => x.rank < 0 ? int.MaxValue : x.rank)
                .ThenBy(x => x.index)
                .Select(x => x.item)
                .ToList();
            this.items.Clear();
            this.items.AddRange(sorted);
            this.OnItemsChanged();
        }

        public bool ContainsContent(string contentName, bool emptyMatches)
        {
            return string.IsNullOrEmpty(contentName) ? emptyMatches : this.items.Any(i => ContentNames.Matches(i.Content, contentName));
        }

        public int FindItemIndexForContent(IContentPaneContent content)
        {
            return this.items.FindIndex(i => ReferenceEquals(i.Content, content));
        }

        public IContentPaneContent FindItemWithContentId(string contentId)
        {
            return this.items.FirstOrDefault(i => string.Equals(i.ContentId, contentId, StringComparison.OrdinalIgnoreCase))?.Content;
        }

        public IContentPaneContent GetContent(int index)
        {
            return index >= 0 && index < this.items.Count ? this.items[index].Content : null;
        }

        private void Remove(MultiContentItem item)
        {
            if (this.items.Remove(item))
            {
                if (ReferenceEquals(this.SelectedItem, null) == false && !this.items.Any(i => ReferenceEquals(i.Content, this.SelectedItem)))
                {
                    this.SelectedItem = null;
                }

                this.OnItemsChanged();
            }
        }

        private void OnItemsChanged()
        {
            if (this.disableChangeNotifications)
            {
                this.changed = true;
                return;
            }

            this.changed = false;
            this.ItemsChanged?.Invoke(this, EventArgs.Empty);
        }
    }
}

namespace ElleLix.Visualization.Layout.Runtime
{
    using ElleLix.Client.ViewApp.CommonTypes;

    /// <summary>
    /// Content whose scripts the content container runs.
    /// </summary>
    public interface IScriptAware
    {
    }

    /// <summary>
    /// Content that can be panned and zoomed.
    /// </summary>
    public interface ISupportPanZoom
    {
    }

    /// <summary>
    /// Content that is told the layout and content container it is shown with.
    /// </summary>
    public interface ILayoutContent
    {
        IContentContainer LayoutContainer { get; set; }

        Layout.Model.Layout Layout { get; set; }
    }
}

namespace ElleLix.Visualization.Layout.View
{
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Data;
    using ElleLix.Visualization.Layout.ViewModel;

    /// <summary>
    /// Shows a part of a layout (its top-level pane or a slide-in pane): a ContentPaneView for each
    /// of its panes, one below the other. Showing a layout's top-level pane makes this the layout's
    /// view.
    /// </summary>
    public class LayoutRuntimeView : ContentControl
    {
        public static readonly DependencyProperty ModelProperty = DependencyProperty.Register(
            nameof(Model), typeof(LayoutBase), typeof(LayoutRuntimeView), new PropertyMetadata(null, OnModelChanged));

        public LayoutBase Model
        {
            get { return (LayoutBase)this.GetValue(ModelProperty); }
            set { this.SetValue(ModelProperty, value); }
        }

        private static void OnModelChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var view = (LayoutRuntimeView)d;
            var model = (LayoutBase)e.NewValue;
            if (model is TopLevelPane topLevelPane)
            {
                topLevelPane.Layout.View = view;
            }

            var panes = new StackPanel();
            foreach (var pane in model?.Layout.GetPanes(p => p.Parent == model) ?? Enumerable.Empty<ContentPaneBase>())
            {
                panes.Children.Add(new ContentPaneView(pane));
            }

            view.Content = panes;
        }
    }

    /// <summary>
    /// Shows the content of a pane; its data context is the pane's controller. It presents what
    /// the controller holds now: a nested layout in a view of its own, a display through its
    /// FrameworkElement, and the items of a multi-content pane one below the other.
    /// </summary>
    public class ContentPaneView : ContentControl
    {
        public ContentPaneView(ContentPaneBase pane)
        {
            this.DataContext = pane.Controller;
            if (pane.Controller is SingleContentPaneController single)
            {
                single.ContentChanged += (s, e) => this.Present();
            }
            else
            {
                ((MultiContentPaneController)pane.Controller).ItemsChanged += (s, e) => this.Present();
            }

            this.Present();
        }

        private void Present()
        {
            var content = (this.DataContext as ISingleContentPaneController)?.Content;
            var items = this.Content as StackPanel;
            BindingOperations.ClearBinding(this, ContentProperty);
            this.Content = null;
            if (this.DataContext is MultiContentPaneController multi)
            {
                // The items' views are kept, so a display's element is never in two views.
                items = items ?? new StackPanel();
                var views = items.Children.OfType<ContentPaneView>().ToList();
                items.Children.Clear();
                foreach (var item in multi.Items)
                {
                    items.Children.Add(views.FirstOrDefault(v => v.DataContext == item.Pane.Controller) ?? new ContentPaneView(item.Pane));
                }

                this.Content = items;
            }
            else if (content is Model.Layout layout)
            {
                this.Content = new LayoutRuntimeView { Model = layout.TopLevelPane };
            }
            else if (content != null)
            {
                this.SetBinding(ContentProperty, new Binding("FrameworkElement") { Source = content });
            }
        }
    }
}
