// Stand-in for the layout library's model (ElleLix.Visualization.Layout.Model): a layout with its
// panes (single-content, multi-content and slide-in), loaded from an XML definition or built with
// one pane, with the name maps the show-content service keeps per layout. Pane and name lookups
// ignore case.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Xml;
using System.Xml.Linq;
using ElleLix.Client.ViewApp.CommonTypes;
using ElleLix.Visualization.Client.Common;
using ElleLix.Visualization.Layout.Runtime;
using ElleLix.Visualization.Layout.ViewModel;

namespace ElleLix.Visualization.Layout.Model
{
    public enum PaneSplitDirection
    {
        None,
        Left,
        Right,
        Top,
        Bottom,
        Up = Top,
        Down = Bottom
    }

    public enum TitleMode
    {
        Normal,
        Minimal
    }

    public enum PaneDisplayMode
    {
        Stretch,
        Fit,
        Native
    }

    public enum PaneInteractionMode
    {
        Normal,
        PanZoom,
        None
    }

    public enum PaneContentAlignment
    {
        Center,
        TopLeft
    }

    /// <summary>
    /// What a layout holds about the content it was loaded for.
    /// </summary>
    public interface ILayoutContentInfo
    {
        Layout Layout { get; }

        string ContentType { get; }

        string OwningObject { get; }

        bool OverrideChildContentsOwningObject { get; }

        /// <summary>
        /// The navigation model the layout was loaded with.
        /// </summary>
        object LayoutNavigationModel { get; }
    }

    /// <summary>
    /// A part of a layout that a view shows: the layout's top-level pane or a slide-in pane.
    /// </summary>
    public abstract class LayoutBase
    {
        protected LayoutBase(Layout layout)
        {
            this.Layout = layout;
        }

        public Layout Layout { get; }
    }

    public sealed class TopLevelPane : LayoutBase
    {
        internal TopLevelPane(Layout layout)
            : base(layout)
        {
        }
    }

    /// <summary>
    /// A pane docked on an edge of the layout's window, which slides in on demand.
    /// </summary>
    public sealed class SlideInPane : LayoutBase
    {
        internal SlideInPane(Layout layout, PaneSplitDirection edge)
            : base(layout)
        {
            this.Edge = edge;
        }

        public PaneSplitDirection Edge { get; }

        public double Width { get; set; }

        public double Height { get; set; }

        public bool HasTransparentPane { get; set; }

        public ContentPane Pane { get; internal set; }
    }

    public abstract class ContentPaneBase
    {
        private string targetName;

        public string Name { get; set; }

        /// <summary>
        /// The dotted path of the pane in the layout's split tree; the name when not given.
        /// </summary>
        public string TargetName
        {
            get { return this.targetName ?? this.Name ?? string.Empty; }
            set { this.targetName = value; }
        }

        /// <summary>
        /// The content types the pane accepts, separated by commas; "*" for any.
        /// </summary>
        public string ContentTypes { get; set; } = "*";

        public bool CanAutoFill { get; set; } = true;

        public bool IsDefault { get; set; }

        public Layout Layout { get; internal set; }

        /// <summary>
        /// The top-level pane, slide-in pane or multi-content item that holds this pane.
        /// </summary>
        public object Parent { get; internal set; }

        public abstract IContentPaneController Controller { get; }

        public bool IsContentTypeAllowedInPane(string contentType)
        {
            if (this.ContentTypes == "*")
            {
                return true;
            }

            return !string.IsNullOrEmpty(contentType) && this.ContentTypes
                .Split(new[] { ',', ';' }, StringSplitOptions.RemoveEmptyEntries)
                .Any(t => string.Equals(t.Trim(), contentType, StringComparison.OrdinalIgnoreCase));
        }

        /// <summary>
        /// Whether the pane has the name; an empty name matches when emptyMatches is set.
        /// </summary>
        public bool ContainsPaneName(string paneName, bool emptyMatches)
        {
            return string.IsNullOrEmpty(paneName) ? emptyMatches : string.Equals(this.Name, paneName, StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// Whether the pane accepts the content type; an empty type matches when emptyMatches is
        /// set.
        /// </summary>
        public bool ContainsContentType(string contentType, bool emptyMatches)
        {
            return string.IsNullOrEmpty(contentType) ? emptyMatches : this.IsContentTypeAllowedInPane(contentType);
        }
    }

    /// <summary>
    /// A pane that shows one content at a time.
    /// </summary>
    public class ContentPane : ContentPaneBase
    {
        private readonly SingleContentPaneController controller;

        public ContentPane()
        {
            this.controller = new SingleContentPaneController(this);
        }

        public override IContentPaneController Controller => this.controller;

        public Color Background { get; set; } = Colors.Transparent;

        public double Opacity { get; set; } = 1;

        public Thickness Padding { get; set; }

        public PaneDisplayMode DisplayMode { get; set; }

        public PaneInteractionMode InteractionMode { get; set; }

        public ScrollBarVisibility HorizontalScrollBarVisibility { get; set; } = ScrollBarVisibility.Disabled;

        public ScrollBarVisibility VerticalScrollBarVisibility { get; set; } = ScrollBarVisibility.Disabled;

        public PaneContentAlignment ContentAlignment { get; set; }

        public bool ShowZoomControl { get; set; }
    }

    /// <summary>
    /// A pane that shows several contents, each in an item of its own.
    /// </summary>
    public class MultiContentPane : ContentPaneBase
    {
        private readonly MultiContentPaneController controller;

        public MultiContentPane()
        {
            this.controller = new MultiContentPaneController(this);
        }

        public override IContentPaneController Controller => this.controller;

        public int MaxContentCount { get; set; } = 10;
    }

    public interface IHasParent<T>
    {
        T Parent { get; }
    }

    /// <summary>
    /// An item of a multi-content pane.
    /// </summary>
    public interface IMultiContentItem
    {
    }

    /// <summary>
    /// The item of a multi-content pane: a pane of its own that hosts one content.
    /// </summary>
    public sealed class MultiContentItem : IMultiContentItem, IHasParent<MultiContentPane>
    {
        internal MultiContentItem(MultiContentPane parent, string contentId)
        {
            this.Parent = parent;
            this.ContentId = contentId;
            this.Pane = new ContentPane { Name = parent.Name, TargetName = parent.TargetName, ContentTypes = parent.ContentTypes, Layout = parent.Layout, Parent = this };
        }

        public MultiContentPane Parent { get; }

        public string ContentId { get; internal set; }

        public ContentPane Pane { get; }

        public IContentPaneContent Content => ((ISingleContentPaneController)this.Pane.Controller).Content;
    }

    [Serializable]
    public class LayoutSerializationException : Exception
    {
        public LayoutSerializationException(string message, Exception innerException)
            : base(message, innerException)
        {
        }

        protected LayoutSerializationException(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context)
            : base(info, context)
        {
        }
    }

    /// <summary>
    /// A layout: window settings and the panes that show content. Shown in a window of its own or
    /// as the content of a pane of another layout (its host pane).
    /// </summary>
    public class Layout : IContentPaneContent, IScriptAware, IDisposable
    {
        private readonly List<ContentPaneBase> panes = new List<ContentPaneBase>();

        public Layout()
            : this(800, 600)
        {
        }

        public Layout(int width, int height)
        {
            this.Width = width;
            this.Height = height;
            this.TopLevelPane = new TopLevelPane(this);
        }

        public event EventHandler ScriptReady;

        public string Name { get; set; }

        /// <summary>
        /// The id the layout is addressed by while it is shown in a window.
        /// </summary>
        public string Alias { get; set; }

        public string DefiningLayoutName { get; set; }

        public string ActualScreen { get; set; }

        public string ContentType { get; set; }

        public string Title { get; set; }

        public TitleMode TitleMode { get; set; }

        public int Width { get; set; }

        public int Height { get; set; }

        public Color Background { get; set; } = Colors.White;

        public LayoutState InitialState { get; set; }

        public bool HasTitleBar { get; set; } = true;

        public bool CanResize { get; set; } = true;

        public bool CanToggleFullScreen { get; set; } = true;

        public bool DisplayInTaskbar { get; set; } = true;

        public bool KioskMode { get; set; }

        public bool AutoHideSlideInPanes { get; set; }

        public TopLevelPane TopLevelPane { get; }

        public SlideInPane LeftSlideInPane { get; private set; }

        public SlideInPane RightSlideInPane { get; private set; }

        public SlideInPane TopSlideInPane { get; private set; }

        public SlideInPane BottomSlideInPane { get; private set; }

        public bool HasSlideInPane => this.SlideInPanes.Any();

        /// <summary>
        /// The view that shows the layout's top-level pane, once one does.
        /// </summary>
        public FrameworkElement View { get; set; }

        public IContentContainer ContentContainer { get; set; }

        public ILayoutContentInfo LayoutContentInfo { get; set; }

        public IVisualElementReferenceList References { get; private set; }

        /// <summary>
        /// The pane this layout is shown in; null for a layout shown in a window.
        /// </summary>
        public ContentPane HostPane { get; private set; }

        public Layout RootLayout => this.HostPane?.Layout?.RootLayout ?? this;

        /// <summary>
        /// The pane marked default, else the first single-content pane.
        /// </summary>
        public ContentPaneBase DefaultPane => this.panes.FirstOrDefault(p => p.IsDefault) ?? this.panes.OfType<ContentPane>().FirstOrDefault();

        /// <summary>
        /// Content name to pane name, for content shown under a name.
        /// </summary>
        public ConcurrentDictionary<string, string> NamePaneMapper { get; } = new ConcurrentDictionary<string, string>(StringComparer.OrdinalIgnoreCase);

        /// <summary>
        /// Content name to the content shown under it.
        /// </summary>
        public ConcurrentDictionary<string, string> NameContentMapper { get; } = new ConcurrentDictionary<string, string>(StringComparer.OrdinalIgnoreCase);

        string IContentPaneContent.DisplayName => this.Name;

        private IEnumerable<SlideInPane> SlideInPanes =>
            new[] { this.LeftSlideInPane, this.RightSlideInPane, this.TopSlideInPane, this.BottomSlideInPane }.Where(p => p != null);

        /// <summary>
        /// Gives the layout one default pane filling it and returns that pane.
        /// </summary>
        public ContentPane Init()
        {
            this.panes.Clear();
            var pane = new ContentPane { Name = "Pane", IsDefault = true };
            this.AddPane(pane, this.TopLevelPane);
            return pane;
        }

        /// <summary>
        /// Reads the layout definition: window settings on the root element, then its ContentPane,
        /// MultiContentPane and SlideInPane elements.
        /// </summary>
        public void Load(Stream stream, IVisualElementReferenceList references)
        {
            ThrowHelper.ThrowIfArgumentNull(stream, "stream");
            XElement root;
            try
            {
                root = XDocument.Load(stream).Root;
            }
            catch (XmlException ex)
            {
                throw new LayoutSerializationException("The layout definition is not valid.", ex);
            }

            this.References = references;
            this.panes.Clear();
            this.Width = (int?)root.Attribute("Width") ?? this.Width;
            this.Height = (int?)root.Attribute("Height") ?? this.Height;
            this.ContentType = (string)root.Attribute("ContentType") ?? this.ContentType;
            this.Title = (string)root.Attribute("Title") ?? this.Title;
            this.HasTitleBar = (bool?)root.Attribute("HasTitleBar") ?? this.HasTitleBar;
            this.CanResize = (bool?)root.Attribute("CanResize") ?? this.CanResize;
            this.CanToggleFullScreen = (bool?)root.Attribute("CanToggleFullScreen") ?? this.CanToggleFullScreen;
            this.DisplayInTaskbar = (bool?)root.Attribute("DisplayInTaskbar") ?? this.DisplayInTaskbar;
            this.KioskMode = (bool?)root.Attribute("KioskMode") ?? this.KioskMode;
            if (Enum.TryParse((string)root.Attribute("InitialState"), out LayoutState state))
            {
                this.InitialState = state;
            }

            foreach (var element in root.Elements())
            {
                if (element.Name.LocalName == "SlideInPane")
                {
                    Enum.TryParse((string)element.Attribute("Edge"), out PaneSplitDirection edge);
                    var slideIn = new SlideInPane(this, edge)
                    {
                        Width = (double?)element.Attribute("Width") ?? 0,
                        Height = (double?)element.Attribute("Height") ?? 0,
                        HasTransparentPane = (bool?)element.Attribute("HasTransparentPane") ?? false
                    };
                    slideIn.Pane = (ContentPane)this.AddPane(ReadPane(element.Elements().First()), slideIn);
                    this.SetSlideInPane(slideIn);
                }
                else
                {
                    this.AddPane(ReadPane(element), this.TopLevelPane);
                }
            }
        }

        /// <summary>
        /// The layout's panes that match, with those of layouts shown in them when includeNested
        /// is set.
        /// </summary>
        public IEnumerable<ContentPaneBase> GetPanes(Func<ContentPaneBase, bool> predicate, bool includeNested = false)
        {
            var result = new List<ContentPaneBase>();
            foreach (var pane in this.panes.ToList())
            {
                if (predicate(pane))
                {
                    result.Add(pane);
                }

                if (includeNested)
                {
                    foreach (var nested in NestedLayouts(pane))
                    {
                        result.AddRange(nested.GetPanes(predicate, true));
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// The layout's pane of that name, ignoring case; null when there is none.
        /// </summary>
        public ContentPaneBase FindPane(string paneName)
        {
            return this.panes.FirstOrDefault(p => string.Equals(p.Name, paneName, StringComparison.OrdinalIgnoreCase));
        }

        public void TriggerScriptReady()
        {
            this.ScriptReady?.Invoke(this, EventArgs.Empty);
        }

        public void Focus()
        {
            this.View?.Focus();
        }

        public void OnAddToPane(ContentPane hostPane)
        {
            this.HostPane = hostPane;
        }

        /// <summary>
        /// Clears every pane, closing the content shown in them, and leaves the host pane.
        /// </summary>
        public void Dispose()
        {
            foreach (var pane in this.panes.ToList())
            {
                pane.Controller.ClearAllContent();
            }

            this.HostPane = null;
            this.View = null;
        }

        private static IEnumerable<Layout> NestedLayouts(ContentPaneBase pane)
        {
            if (pane.Controller is ISingleContentPaneController single)
            {
                return single.Content is Layout layout ? new[] { layout } : Enumerable.Empty<Layout>();
            }

            return ((MultiContentPaneController)pane.Controller).Items.Select(i => i.Content).OfType<Layout>().ToList();
        }

        private static ContentPaneBase ReadPane(XElement element)
        {
            ContentPaneBase pane;
            if (element.Name.LocalName == "MultiContentPane")
            {
                pane = new MultiContentPane { MaxContentCount = (int?)element.Attribute("MaxContentCount") ?? 10 };
            }
            else if (element.Name.LocalName == "ContentPane")
            {
                pane = new ContentPane();
            }
            else
            {
                throw new LayoutSerializationException(string.Format(CultureInfo.InvariantCulture, "Unknown pane element '{0}'.", element.Name.LocalName), null);
            }

            pane.Name = (string)element.Attribute("Name");
            pane.TargetName = (string)element.Attribute("TargetName");
            pane.ContentTypes = (string)element.Attribute("ContentTypes") ?? "*";
            pane.IsDefault = (bool?)element.Attribute("IsDefault") ?? false;
            pane.CanAutoFill = (bool?)element.Attribute("CanAutoFill") ?? true;
            return pane;
        }

        private ContentPaneBase AddPane(ContentPaneBase pane, object parent)
        {
            pane.Layout = this;
            pane.Parent = parent;
            this.panes.Add(pane);
            return pane;
        }

        private void SetSlideInPane(SlideInPane slideIn)
        {
            switch (slideIn.Edge)
            {
                case PaneSplitDirection.Left:
                    this.LeftSlideInPane = slideIn;
                    break;
                case PaneSplitDirection.Right:
                    this.RightSlideInPane = slideIn;
                    break;
                case PaneSplitDirection.Top:
                    this.TopSlideInPane = slideIn;
                    break;
                case PaneSplitDirection.Bottom:
                    this.BottomSlideInPane = slideIn;
                    break;
                default:
                    throw new LayoutSerializationException("A slide-in pane needs an edge.", null);
            }
        }
    }
}
