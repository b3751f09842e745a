#define CODE_ANALYSIS
namespace ElleLix.Visualization.Client.Application.View
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Diagnostics.CodeAnalysis;
    using System.Globalization;
    using System.IO;
    using System.Reflection;
    using System.Runtime.CompilerServices;
    using System.Text;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Markup;
    using System.Windows.Media.Imaging;
    using System.Windows.Threading;
    using System.Xml;
    using ElleLix.Client.CommonTypes;
    using ElleLix.Client.CommonUtil;
    using ElleLix.Diagnostics;
    using ElleLix.Visualization.Client.Common;
    using ElleLix.Visualization.Layout.Model;
    using ElleLix.Visualization.Layout.Runtime;
    using ElleLix.Visualization.Layout.ViewModel;
    using DisplayModel = ElleLix.Visualization.Client.Application.Model.Display;
    using ElleLix.Client.ViewApp.CommonTypes;

    /// <summary>
    /// Display class
    /// </summary>
    public class Display : MarshalByRefObject, INotifyPropertyChanged, IContentPaneContent, IDisposable
    {
        private readonly App app;
        private BitmapSource downImage;
        private BitmapSource leftImage;
        private BitmapSource rightImage;
        private BitmapSource topImage;
        private BitmapSource selfImage;
        private INavigationActionContext navigationActionContext;

        private bool isTransitionStarted;

        /// <summary>
        /// Initializes a new instance of the <see cref="Display"/> class
        /// </summary>
        /// <param name="display">Display model</param>
        /// <param name="paneRuntime">Pane runtime</param>
        /// <param name="window">Display window</param>
        /// <param name="app">Application</param>
        /// <param name="hierarchyPath">HierarchyPath of this display in a galaxy.
        /// This should be specified if the display is created by the Host,
        /// and it is a child display of its parent display created by the Host application.
        /// It is used for verifying trust status of the display.
        /// </param>
        /// <param name="contentOverrides">Overrides.</param>
        /// <param name="displayName">Friendly Display Name.</param>
        /// <param name="owningObject">Owning object of the display.</param>
        [SuppressMessage("Microsoft.Usage", "CA1801:ReviewUnusedParameters", MessageId = "paneRuntime")]
        public Display(DisplayModel display, object paneRuntime, Window window = null, App app = null, string hierarchyPath = null,
                       IDictionary<string, IPropertyValue> contentOverrides = null, string displayName = null, string owningObject = null)
        {
            // App.OnDisplayCreated runs before Name, DisplayName, FrameworkElement, HierarchyPath
            // and EmbeddedDisplays are assigned, so a handler sees them unset.
            this.Definition = display;
            this.Window = window;

            this.app = app;
            // An empty or null override falls back to the owning object stored on the model.
            if (string.IsNullOrEmpty(owningObject))
            {
                this.OwningObject = display.OwningObject;
            }
            else
            {
                this.OwningObject = owningObject;
            }
            
            if (this.App != null)
            {
                this.App.OnDisplayCreated(this, contentOverrides);
            }
            
            this.Name = this.Definition.Name;
            // Falls back in order. For example, with no displayName and no friendly name found,
            // DisplayName equals Name.
            this.DisplayName = displayName ?? ContentActionParser.GetFriendlyNameForDisplayModule(this.Name) ?? this.Name;
            // This must follow the assignments above, because it reads OwningObject, Definition
            // and DisplayName.
            this.CreateFrameworkElement();
            if (this.app != null)
            {
                // FrameworkElement is never null here, because CreateContent always returns an
                // element, a placeholder on failure.
                Assembly hostAssembly = FrameworkElement.GetType().Assembly;
                // Logging and the assembly-loaded notification happen only when AddDisplayAssembly
                // returns true.
                if (this.app.Definition.AddDisplayAssembly(hostAssembly))
                {
                    Logger.LogTrace(() => string.Format(CultureInfo.CurrentCulture, ApplicationResources.AssemblyLoaded, hostAssembly.FullName));
                    this.app.RaiseAssemblyLoaded(this);
                }
            }
            
            this.HierarchyPath = hierarchyPath;
            // Embedded displays are attached after construction, so the list starts empty.
            this.EmbeddedDisplays = new List<Display>();
        }

        ~Display()
        {
            // Exceptions are swallowed because one escaping a finalizer would end the process.
            // With disposing false, Dispose touches no managed members.
            try
            {
                this.Dispose(disposing: false);
                Logger.LogDispose(this.GetType().FullName);
            }
            catch
            {
            }
        }

        /// <summary>
        /// Gets the display model
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public DisplayModel Definition { get; private set; }

        /// <summary>
        /// Gets the framework element that contains the display
        /// </summary>
        public FrameworkElement FrameworkElement { get; private set; }

        /// <summary>
        /// Gets the pane that contains the display
        /// </summary>
        internal ContentPane Pane { get; private set; }

        /// <summary>
        /// Gets the window of the display
        /// </summary>
        public Window Window { get; }

        /// <summary>
        /// Gets the app
        /// </summary>
        public App App
        {
            get { return this.app; }
        }

        /// <summary>
        /// Gets or sets the hierarchy path in the galaxy for this display. 
        /// Core sets this property on the root display.
        /// </summary>
        public string HierarchyPath { get; set; }

        /// <summary>
        /// Gets or sets the list of the embedded display
        /// </summary>
        internal List<Display> EmbeddedDisplays { get; set; }
        
        /// <summary>
        /// Gets or sets the value of current parent display
        /// </summary>
        internal Display ParentDisplay { get; set; }

        /// <summary>
        /// Gets the name of the display (i.e.: XYZ.gfx[390,320])
        /// Used to identify the display within host.
        /// </summary>
        public string Name { get; private set; }

        /// <summary>
        /// Gets IsSupportPanZoom
        /// </summary>
        public ISupportPanZoom PanZoom
        {
            get
            {
                return this.FrameworkElement as ISupportPanZoom;
            }
        }

        /// <summary>
        /// Gets the size of the display content
        /// </summary>
        public Size ContentSize
        {
            get { return new Size(this.Definition.Width, this.Definition.Height); }
        }

        /// <summary>
        /// Gets the display name
        /// </summary>
        public string DisplayName { get; }

        /// <summary>
        /// Gets or sets the icon for this view
        /// </summary>
        public BitmapSource LeftImage
        {
            get
            {
                return this.leftImage;
            }

            set
            {
                this.leftImage = value;
                this.NotifyPropertyChanged("LeftImage");
            }
        }

        /// <summary>
        /// Gets or sets the icon for this view
        /// </summary>
        public BitmapSource RightImage
        {
            get
            {
                return this.rightImage;
            }

            set
            {
                this.rightImage = value;
                this.NotifyPropertyChanged("RightImage");
            }
        }


        /// <summary>
        /// Gets or sets the icon for this view
        /// </summary>
        public BitmapSource UpImage
        {
            get
            {
                return this.topImage;
            }

            set
            {
                this.topImage = value;
                this.NotifyPropertyChanged("UpImage");
            }
        }

        /// <summary>
        /// Gets or sets the icon for this view
        /// </summary>
        public BitmapSource DownImage
        {
            get
            {
                return this.downImage;
            }

            set
            {
                this.downImage = value;
                this.NotifyPropertyChanged("DownImage");
            }
        }

        /// <summary>
        /// Gets or sets the icon for this view
        /// </summary>
        public BitmapSource SelfImage
        {
            get
            {
                return this.selfImage;
            }

            set
            {
                this.selfImage = value;
                this.NotifyPropertyChanged("SelfImage");
            }
        }

        /// <summary>
        /// Gets or sets the navigation action context for this view
        /// </summary>
        public INavigationActionContext NavigationActionContext
        {
            get
            {
                return this.navigationActionContext;
            }

            set
            {
                this.navigationActionContext = value;
                this.NotifyPropertyChanged("NavigationActionContext");
            }
        }

        /// <summary>
        /// Occurs when a binded property this view has changed
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Gets or sets the value of IsTransitionStarted property
        /// </summary>
        public bool IsTransitionStarted
        {
            get
            {
                return this.isTransitionStarted;
            }

            set
            {
                this.isTransitionStarted = value;
                this.NotifyPropertyChanged("IsTransitionStarted");
            }
        }

        /// <summary>
        /// Gets or sets how the content should add its size to the window (if its a window)
        /// </summary>
        public ContentFilledMode FilledMode { get; set; } = ContentFilledMode.Default;

        /// <summary>
        /// Occurs when if it is needed to update the content size of the window
        /// </summary>
        public event EventHandler ContentSizeChanged;

        /// <summary>
        /// Dispose the display
        /// </summary>
        public void Dispose()
        {
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Dispose all
        /// </summary>
        /// <param name="disposing">Dispose disposable members</param>
        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                // Detaching from the parent first keeps the parent's list from holding a closed
                // child.
                if (this.ParentDisplay != null && this.ParentDisplay.EmbeddedDisplays != null)
                {
                    this.ParentDisplay.EmbeddedDisplays.Remove(this);
                }

                if (EmbeddedDisplays != null)
                {
                    // This goes backwards because closing a child whose ParentDisplay is this
                    // display removes it from this list during the loop. Reverse order keeps the
                    // remaining indices valid.
                    for (int i = EmbeddedDisplays.Count - 1; i >= 0; i--)
                    {
                        var embeddedDisplay = EmbeddedDisplays[i];
                        if (embeddedDisplay != null)
                        {
                            embeddedDisplay.Close();
                            embeddedDisplay = null;
                        }
                    }

                    // Nulling the list makes a later Dispose skip this block.
                    this.EmbeddedDisplays.Clear();
                    this.EmbeddedDisplays = null;
                }

                if (this.App != null)
                {
                    // The App is told of the close before the element is disposed.
                    this.App.OnDisplayClosed(this);
                }

                try
                {
                    if (this.FrameworkElement is IDisposable disposableFrameworkElement)
                    {
                        // Pass the current context using ThreadSupport in case FrameworkElement is associated with a different context. 
                        ThreadSupport.Invoke(this.FrameworkElement, new Action(() => disposableFrameworkElement.Dispose()));
                    }
                }
                catch (Exception ex)
                {
                    // A failure while disposing the element is logged and does not stop the
                    // rest of the cleanup.
                    Logger.LogWarning(() => ex.ToString());
                }

                // After this, Definition and FrameworkElement are null, and the members below
                // check for that.
                this.Definition = null;
                this.Pane = null;
                this.FrameworkElement = null;
                this.Name = null;
                this.HierarchyPath = null;
            }
        }

        /// <summary>
        /// The method should only be called by the host when it adds the display to the specified pane
        /// </summary>
        /// <param name="hostPane">The pane that contains the display</param>
        public void OnAddToPane(ContentPane hostPane)
        {
            ElleLix.Visualization.Client.Common.ThrowHelper.ThrowIfArgumentNull(hostPane, "hostPane");

            this.Pane = hostPane;

            this.App?.RaiseDisplayShown(this);
        }

        /// <summary>
        /// Focus on the display
        /// </summary>
        public void Focus()
        {
            // if the framework element is there and loaded then focus on element in child
            if (this.FrameworkElement.IsLoaded)
            {
                this.SetFocus();
            }
            else
            {
                // Loaded priority defers focusing until the element tree has loaded and its
                // children exist to be found.
                this.FrameworkElement.Dispatcher.InvokeAsync(this.SetFocus, DispatcherPriority.Loaded);
            }
        }

        /// <summary>
        /// Cleans the display
        /// </summary>
        public void Close()
        {
            this.Dispose();
        }

        /// <summary>
        /// Update the content size for the display
        /// </summary>
        /// <param name="contentSize">The size of the display content</param>
        public void UpdateContentSize(Size contentSize)
        {
            // After Dispose, Definition is null and the size update is ignored without raising
            // ContentSizeChanged.
            if (this.Definition != null)
            {
                this.Definition.Height = contentSize.Height;
                this.Definition.Width = contentSize.Width;
                this.ContentSizeChanged.Raise(this);
            }
        }

        private void SetFocus()
        {
            // A deferred focus call can run after Close has cleared the element.
            if (this.FrameworkElement == null)
            {
                return;
            }

            // Only a child that is both focusable and enabled can take focus. If there is none,
            // nothing is focused.
            FrameworkElement firstChild = this.FrameworkElement.FindVisualChild<FrameworkElement>(c => c.Focusable && c.IsEnabled);

            if (firstChild != null)
            {
                firstChild.Focus();
                TextBox tb = firstChild as TextBox;
                if (tb != null)
                {
                    // Selecting the text lets typing replace the current value.
                    tb.SelectAll();
                }
            }
        }

        /// <summary>
        /// Notify property changed
        /// </summary>
        /// <param name="propertyName">Changed property</param>
        private void NotifyPropertyChanged([CallerMemberName] string propertyName = "")
        {
            this.PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        public string OwningObject { get; set; }

        private void CreateFrameworkElement()
        {
            // The owning object is injected only for Legacy content whose name has no "|". Every
            // other case loads the stored markup unchanged.
            if (!string.IsNullOrEmpty(OwningObject) && (!Definition.Name.Contains("|")))
            {
                if (Definition.DisplayContentType == ElleLix.Client.ViewApp.CommonTypes.ContentType.Legacy)
                {
                    XmlDocument elementDoc = new XmlDocument();
                    XmlReader reader = XmlReader.Create(new StringReader(Definition.XamlElement),
                        new XmlReaderSettings() { XmlResolver = null }); // Fixes Coverity issue related to U-XXE
                    elementDoc.Load(reader);
                    // Set on the root element of the markup, overwriting any OwningObject already
                    // there.
                    elementDoc.DocumentElement.SetAttribute("OwningObject", OwningObject);
                    this.FrameworkElement = CreateContent(DisplayName, elementDoc.DocumentElement.OuterXml);
                    return;
                }
            }

            this.FrameworkElement = CreateContent(this.DisplayName, this.Definition.XamlElement);
        }

        /// <summary>
        /// Create a framework element using its xaml definition
        /// </summary>
        /// <param name="displayName">Display name</param>
        /// <param name="xamlDefinition">Xaml definition</param>
        /// <returns>Framework element</returns>
        public static FrameworkElement CreateContent(string displayName, string xamlDefinition)
        {
            // A missing name or missing markup yields the placeholder control, not an exception.
            if (!string.IsNullOrEmpty(displayName) && !string.IsNullOrEmpty(xamlDefinition))
            {
                try
                {
                    ParserContext pc = new ParserContext();
                    // Registering the default and x namespaces lets stored markup omit xmlns
                    // declarations. The aa and view prefixes map to the client's own types.
                    pc.XmlnsDictionary.Add(string.Empty, "http://schemas.microsoft.com/winfx/2006/xaml/presentation");
                    pc.XmlnsDictionary.Add("x", "http://schemas.microsoft.com/winfx/2006/xaml");
                    pc.XmlnsDictionary.Add("aa", "clr-namespace:ElleLix.Visualization.Client.Application.Model;assembly=ElleLix.Visualization.Client.Application");
                    pc.XmlnsDictionary.Add("view", "clr-namespace:ElleLix.Client.CommonUtil;assembly=ElleLix.Client.CommonUtil");

                    // Encoding.Unicode produces UTF-16 bytes without a byte order mark.
                    using (MemoryStream memoryStream = new MemoryStream(Encoding.Unicode.GetBytes(xamlDefinition)))
                    {
                        // The root element must be a FrameworkElement. Any other root makes the
                        // cast throw, and that exception is not caught below.
                        return (FrameworkElement)XamlReader.Load(memoryStream, pc);
                    }
                }
                catch (XamlParseException e)
                {
                    // Only these two exception types fall back to the placeholder. Other
                    // exceptions propagate to the caller.
                    Logger.LogWarning(() => string.Format("Failed to load content '{0}'. {1}", displayName, e.InnerException));
                }
                catch (TargetInvocationException e)
                {
                    Logger.LogWarning(() => string.Format("Failed to load content '{0}'. {1}", displayName, e.InnerException));
                }

                return new ContentMessageControl
                {
                    ContentName = displayName
                };
            }

            return new ContentMessageControl
            {
                ContentName = displayName
            };
        }
    }
}
