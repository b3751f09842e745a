/*
 * Hosts one view application. It keeps a static registry of live instances, builds services and
 * loose XAML resources on construction, and loads the selected profile, content container and
 * navigation on Show. Show and hide requests are only queued: each one goes to
 * ShowContentSynchronizer with a callback that wraps the ContentInfo into a screen-info object.
 * Window, display and slide-in changes reach subscribers through the Raise and On methods, which
 * other classes call. The normal order is constructor, then Initialize, then Show.
 * CloseApplication tears everything down once, either on request or when the process exits.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows;
using System.Windows.Markup;
using System.Windows.Media;
using System.Windows.Threading;
using ElleLix.Client.CommonTypes;
using ElleLix.Client.HostConfig;
using ElleLix.Client.MEFHelper;
using ElleLix.Client.Navigation;
using ElleLix.Client.ViewApp;
using ElleLix.Client.ViewApp.CommonTypes;
using ElleLix.Diagnostics;
using ElleLix.Visualization.Client.Application.Model;
using ElleLix.Visualization.Client.Application.Service.Support;
using ElleLix.Visualization.Client.Common;
using ElleLix.Visualization.Layout.Model;
using ElleLix.Visualization.Layout.ViewModel;
using Prism.Events;

namespace ElleLix.Visualization.Client.Application.View
{
    /// <summary>
    /// Most members guard against a null definition, but Show, ClearModelDisplay, GetDisplayModel
    /// and ScreenProfile dereference it directly. Those members require the instance to be built
    /// with a model.
    /// </summary>
    [SuppressMessage("Microsoft.Design", "CA1001:TypesThatOwnDisposableFieldsShouldBeDisposable")]
    [SuppressMessage("Microsoft.Maintainability", "CA1506:AvoidExcessiveClassCoupling")]
    public class App : ViewApplication
    {
        private const string USCultureCode = "en-US";
        private const string ProfileExtension = ".profile";
       
        /// <summary>
        /// Model passed to the constructor. It may be null, in which case the name and path getters
        /// fall back to empty strings or to ApplicationRootFolder.
        /// </summary>
        private readonly Model.App definition;
        /// <summary>
        /// Live Display instances. OnDisplayCreated adds them and OnDisplayClosed removes them.
        /// Access is guarded by the static LockObject, which is shared by every App, and readers
        /// get a copy through Displays.
        /// </summary>
        private readonly IList<Display> displays = new List<Display>();
        /// <summary>
        /// Because of ThreadStatic, each thread sees its own value, and it starts as null on every
        /// thread. A window stored on one thread is not visible from another.
        /// </summary>
        [ThreadStatic]
        private static Window threadMainWindow;
        /// <summary>
        /// Created only when a definition exists. Reading Icon therefore requires the instance to
        /// be built with a non-null model.
        /// </summary>
        private readonly Lazy<ImageSource> icon;
        /// <summary>
        /// Restarted in the constructor. Its elapsed milliseconds are logged at the START and END
        /// markers in Initialize and Show, so the timings are measured from construction.
        /// </summary>
        private readonly Stopwatch stopwatch = new Stopwatch();
        private static readonly object LockObject = new object();
        /// <summary>
        /// Initialize appends each App and CloseApplication removes it. Apps wraps this same list,
        /// so it reflects those changes, and Application returns its first element.
        /// </summary>
        private static readonly List<App> AppsList = new List<App>();
        public static readonly ReadOnlyCollection<App> Apps = new ReadOnlyCollection<App>(AppsList);
        /// <summary>
        /// A single aggregator shared process-wide by all instances. CloseApplication publishes
        /// ViewAppExitEvent on it.
        /// </summary>
        public static readonly IEventAggregator EventAggregator = new EventAggregator();
        /// <summary>
        /// Set by the first CloseApplication call so that later calls, including the one from
        /// ProcessExit, return at once.
        /// </summary>
        private bool closing;
        /// <summary>
        /// Read by Show when loading navigation. SetAppStartupContext must be called before Show
        /// for the value to take effect.
        /// </summary>
        private string appStartupContext;
        /// <summary>
        /// File names collected by AddSharedLibAppAssembly. GetAssemblyLocations joins them to the
        /// shared library path.
        /// </summary>
        private List<string> sharedLibAppAssemblyList = new List<string>();

        /// <summary>
        /// Always ViewAppRootPath joined with DataCache. It follows the definition's root path or,
        /// without a definition, the folder of this assembly.
        /// </summary>
        public override string AppDataPath => GetAppDataPath();

        public override string ApplicationName => definition?.AppSettings.Name;

        public override string ApplicationRootFolder
        {
            get
            {
                return Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
            }
        }

        public override string GalaxyNodeName
        {
            get
            {
                if (definition == null)
                {
                    return string.Empty;
                }

                return definition.AppSettings.RepositoryNodeName;
            }
        }

        public override string GalaxyName
        {
            get
            {
                if (definition == null)
                {
                    return string.Empty;
                }

                return definition.AppSettings.RepositoryName;
            }
        }

        /// <summary>
        /// True only when StartupMode is LiveMode. If the constructor turned LiveMode into ReadOnly
        /// because ViewAppReadOnly was set, this is false.
        /// </summary>
        public override bool IsInPreviewMode => StartupMode == StartupMode.LiveMode;

        public override bool IsInDesignMode => IsDesignMode;

        public override void CloseViewApplication() 
        {
            try
            {
                // Closing all opened layout in view app
                var showContentService = GetService(typeof(IShowContent)) as IShowContent;
                if (showContentService is not null)
                {
                    foreach (ElleLix.Visualization.Layout.Model.Layout layout in showContentService.TopLayouts.ToArray())
                    {
                        if (layout is not null)
                        {
                            showContentService.CloseLayout(layout.Alias);
                        }
                    }
                }
            }
            catch (Exception exp)
            {
                // The first exception ends the loop, so layouts after the failing one stay open.
                // The error is logged and not rethrown.
                Logger.LogWarning(() => exp.ToString());
            }
        }

        /// <summary>
        /// Returns success as soon as the request is queued, not when the content appears. A null
        /// ContentInfo or a blank name yields a failure Result and queues nothing. The synchronizer
        /// receives the ContentInfo as CallbackParameter together with
        /// GetUpdateScreenInfoForShowContentCall, which turns it into a ShowContentOnScreenInfo.
        /// </summary>
        public override Result ShowContent(ElleLix.Client.ViewApp.ContentInfo contentInfo)
        {
            Logger.LogEntry(() => "Show Content API call", "ShowContent");

            if ((contentInfo == null) || string.IsNullOrWhiteSpace(contentInfo.ContentName))
            {
                Logger.LogWarning(() => $"Request to Show the Content can not be processed further as Content Name is either Null or empty");
                return new Result(false, ApplicationResources.ShowContentAPI_NoContentName_Message);
            }

            Logger.LogCustom(CustomFlags.ShowContent, () => $"Queueing the ShowContent API request to show content '{contentInfo.ContentName}' for processing.");
            ShowContentSynchronizer.Instance.AddScreenContentRequestToQueue(new ScreenContentRequestData { RequestType = ScreenContentRequestType.ShowContent, CallbackParameter = contentInfo, GetScreenInfoListToProcess = GetUpdateScreenInfoForShowContentCall });

            Logger.LogExit(() => "Show Content API call", "ShowContent");
            return new Result(true, ApplicationResources.ShowContentAPI_RequestQueuedSuccessfully_Message);
        }

        public static ShowInPaneParameters GetShowInPaneParameters(ElleLix.Client.ViewApp.ContentInfo contentInfo)
        {
            // contentInfo must be non-null. Source is cast with as, so a source that is not a
            // FrameworkElement becomes null. The OnInitializeDisplay closure captures contentInfo
            // so its overrides are applied when the display initializes.
            return new ShowInPaneParameters
            {
                Content = contentInfo.ContentName,
                Pane = contentInfo.PaneName,
                ContentType = contentInfo.ContentType,
                SearchScope = contentInfo.SearchScope,
                Source = contentInfo.Source as FrameworkElement,
                Name = contentInfo.Name,
                FillMode = ContentFilledMode.ShowContent,
                OwningObject = contentInfo.OwningObject,
                OnInitializeDisplay = display => ApplyPropertyOverrides(contentInfo, display)
            };
        }

        /// <summary>
        /// Acts only when the display's element implements IInitialRuntimeProperties. OwningObject
        /// is copied even when it is null, while PropertyOverrides is copied only when present, so
        /// existing initial values are not replaced with null.
        /// </summary>
        private static void ApplyPropertyOverrides(ElleLix.Client.ViewApp.ContentInfo contentInfo, Display display)
        {
            if (display.FrameworkElement is IInitialRuntimeProperties initialRuntimeProperties)
            {
                initialRuntimeProperties.OwningObject = contentInfo.OwningObject;
                if (contentInfo.PropertyOverrides != null)
                {
                    initialRuntimeProperties.InitialCustomPropertyValues = contentInfo.PropertyOverrides;
                }
            }
        }

        public override void CloseLayout(object control)
        {
            string layoutName = string.Empty;
            try
            {
                // A control that is not a FrameworkElement is ignored. So is one whose owning
                // window cannot be found, including when ShowContentService is not registered.
                var childControl = control as FrameworkElement;

                if (childControl != null)
                {
                    // Get the acfwindow from the child control
                    AcfWindow windowToClose = this.GetOwningWindow(childControl);

                    if (windowToClose != null)
                    {
                        // The flag is set before Close so that it is already in effect when the
                        // window handles the close.
                        windowToClose.AllowCloseInKioskMode = true;
                        layoutName = windowToClose.LayoutName;
                        windowToClose.Close();
                    }
                }
            }
            catch (Exception exp)
            {
                // layoutName is still empty here if the failure happened before the window was
                // found.
                Logger.LogWarning(() => string.Format(CultureInfo.InvariantCulture, ApplicationResources.CloseLayout_ErrorFormat, layoutName, exp.ToString()));
            }
        }

        /// <summary>
        /// This method changes the state of the Layout
        /// </summary>
        /// <param name="control">The control to find the owning window.</param>
        /// <param name="layoutState">The layout state.</param>
        public override void SetLayoutState(object control, WindowState layoutState)
        {
            string layoutName = string.Empty;
            try
            {
                var childControl = control as FrameworkElement;

                if (childControl != null)
                {
                    // Get the acfwindow from the child control
                    AcfWindow window = GetOwningWindow(childControl);
                    if (window != null)
                    {
                        layoutName = window.LayoutName;
                        // A window in kiosk mode keeps its current state, and the request is
                        // dropped without any log entry.
                        if (!window.IsLayoutInKioskMode)
                        {
                            window.WindowState = layoutState;
                        }
                    }
                }
            }
            catch (Exception exp)
            {
                Logger.LogWarning(() => string.Format(CultureInfo.InvariantCulture, ApplicationResources.SetLayoutState_ErrorFormat, layoutName, exp.ToString()));
            }
        }

        public override void ActivateSlideInPane(object control, SlideInPanePosition slideInPanePosition)
        {
            // This does nothing when the control is not a FrameworkElement, the window is not
            // found, or the window has no slide-in host. Unlike CloseLayout and SetLayoutState,
            // exceptions here are not caught.
            var childControl = control as FrameworkElement;
            if (childControl != null)
            {
                AcfWindow owningWindow = GetOwningWindow(childControl);
                if (owningWindow != null && owningWindow.SlideInHostWindow != null)
                {
                    owningWindow.SlideInHostWindow.ActivateSlideInPane(slideInPanePosition);
                }
            }
        }

        /// <inheritdoc />
        public override object GetService(string type)
        {
            // Returns null when no dependency resolver is configured. The other methods treat a
            // null service as "not available".
            return HostConfiguration.DependencyResolver?.GetService(type);
        }
        /// <inheritdoc />
        public override object GetService(Type type)
        {
            return HostConfiguration.DependencyResolver?.GetService(type);
        }

        public override Result HideContent(ElleLix.Client.ViewApp.ContentInfo contentInfo)
        {
            // Like ShowContent, this reports success once the request is queued. The hide itself
            // happens when the synchronizer calls GetUpdateScreenInfoForHideContentCall with the
            // same ContentInfo.
            Logger.LogEntry(() => "Hide Content API call", "HideContent");

            Logger.LogCustom(CustomFlags.HideContent, () => $"Queueing the HideContent API request to hide for content '{contentInfo.ContentName}', Name '{contentInfo.Name}', PaneName '{contentInfo.PaneName}', ContentType '{contentInfo.ContentType}' and SearchScope '{contentInfo.SearchScope}' for processing.");

            ShowContentSynchronizer.Instance.AddScreenContentRequestToQueue(new ScreenContentRequestData { RequestType = ScreenContentRequestType.HideContent, CallbackParameter = contentInfo, GetScreenInfoListToProcess = GetUpdateScreenInfoForHideContentCall });

            Logger.LogExit(() => "Hide Content API call", "HideContent");
            return new Result(true, ApplicationResources.HideContentAPI_RequestQueuedSuccessfully_Message);
        }

        /// <summary>
        /// Callback shape expected by the synchronizer. The cancellation token is not consulted,
        /// and the result always holds exactly one element. A parameter that is not a ContentInfo
        /// gives a null ContentInfo.
        /// </summary>
        private IEnumerable<ScreenInfo> GetUpdateScreenInfoForShowContentCall(object contentInfo, CancellationToken cancellationToken)
        {
            var screenInfo = new ShowContentOnScreenInfo { ContentInfo = contentInfo as ElleLix.Client.ViewApp.ContentInfo };
            return new List<ScreenInfo> { screenInfo };
        }

        private IEnumerable<ScreenInfo> GetUpdateScreenInfoForHideContentCall(object contentInfo, CancellationToken cancellationToken)
        {
            var screenInfo = new HideContentOnScreenInfo { ContentInfo = contentInfo as ElleLix.Client.ViewApp.ContentInfo };
            return new List<ScreenInfo> { screenInfo };
        }

        public object Tag { get; set; }

        public IContentProvider ContentProvider { get; set; }

        /// <summary>
        /// These are raised by the Raise and On methods further down. Most pass null event args,
        /// and several use the window or display as sender rather than this App.
        /// </summary>
        public event EventHandler<WindowCreatedEventArgs> WindowCreated;
        public event EventHandler WindowShown;
        public event EventHandler AssemblyLoaded;
        public event EventHandler ServiceLoaded;
        public event EventHandler WindowClosed;
        public event EventHandler OnLastWindowClosed;
        public event EventHandler<DisplayEventArgs> DisplayCreated;
        public event EventHandler DisplayShown;
        public event EventHandler DisplayClosed;
        public event EventHandler DisplayLockChanged;
        public event EventHandler AppLoaded;
        public event EventHandler AppUnloaded;
        public event EventHandler Minimized;
        public event EventHandler Maximized;
        public event EventHandler WindowNormal;

        /// <summary>
        ///     Occurs when a window is opened at a given edge.
        /// </summary>
        public event EventHandler<SlideInPaneEventArgs> SlideInWindowOpened;

        /// <summary>
        ///     Occurs when a window is closed.
        /// </summary>
        public event EventHandler<SlideInPaneEventArgs> SlideInWindowClosed;

        public App(Model.App dataContext, StartupMode startupMode, bool show = true)
            : this(true, dataContext, startupMode, show)
        {
        }

        [SuppressMessage("Microsoft.Usage", "CA2214:DoNotCallOverridableMethodsInConstructors")]
        protected App(bool isInitializeInstance, Model.App dataContext, StartupMode startupMode, bool show = true)
        {
            stopwatch.Restart();
            definition = dataContext;

            // A read-only setting overrides the requested mode. For example, passing LiveMode with
            // ViewAppReadOnly true yields ReadOnly, and then IsInPreviewMode is false.
            this.StartupMode = definition != null && definition.AppSettings != null && definition.AppSettings.ViewAppReadOnly ?
                                StartupMode.ReadOnly :
                                startupMode;

            // Logs the mode that was passed in, not the effective StartupMode computed above.
            Logger.LogTrace(() => string.Format(CultureInfo.CurrentCulture, ApplicationResources.StartUpMode, startupMode.ToString()));

            if (definition != null)
            {
                icon = new Lazy<ImageSource>(() => LoadIcon(definition.Icon));
            }

            // Passing false lets a derived class call Initialize itself later. Initialize calls
            // the virtual InitializeService, so when it runs from here, an override executes
            // before the derived constructor body.
            if (isInitializeInstance)
            {
                Initialize();
            }

            if (show)
            {
                // Show calls definition.LoadSelectedProfile. Constructing with show true therefore
                // requires a non-null model.
                Show();
            }
        }

        public bool IsDesignMode { get; set; }

        public static Window ThreadMainWindow
        {
            get
            {
                return threadMainWindow;
            }

            internal set
            {
                threadMainWindow = value;
            }
        }

        public virtual string LocalGalaxyName
        {
            get
            {
                if (definition == null)
                {
                    return string.Empty;
                }

                return definition.LocalGalaxyName;
            }
        }

        public string GalaxyNameDesignMode { get; set; }

        public string RepositoryNodeName
        {
            get
            {
                if (definition == null)
                {
                    return string.Empty;
                }

                return definition.RepositoryNodeName;
            }
        }

        public virtual string ViewAppRootPath
        {
            get
            {
                if (definition != null)
                {
                    return definition.ViewappRootPath;
                }

                return ApplicationRootFolder;
            }
        }

        public Model.App Definition => definition;

        /// <summary>
        /// Returns a copy taken under the lock. Callers can enumerate it while displays are added
        /// or removed on other threads.
        /// </summary>
        public IEnumerable<Display> Displays
        {
            get
            {
                lock (LockObject)
                {
                    return displays.ToList();
                }
            }
        }

        /// <summary>
        /// This method will add the assembly name to the sharedLibAppAssemblyList.
        /// </summary>
        public void AddSharedLibAppAssembly(string assemblyName)
        {
            // Duplicate names are skipped using string equality, which is ordinal and
            // case-sensitive. Order of first insertion is kept.
            if (!sharedLibAppAssemblyList.Contains(assemblyName))
            {
                this.sharedLibAppAssemblyList.Add(assemblyName);
            }
        }

        /// <summary>
        /// This method will get the list of assemblies from Custom applications path and Visualization V2 ViewApp location.
        /// </summary>
        /// <param name="appRootPath">ACF Module path</param>
        ///  <param name="sharedLibPath">Shared Lib path</param>
        public ReadOnlyCollection<string> GetAssemblyLocations(string appRootPath, string sharedLibPath)
        {
            var result = new List<string>();

            // Only DLLs inside subfolders of appRootPath are collected, at any depth, and files
            // directly in appRootPath are not. For example, root\A\x.dll is returned but
            // root\y.dll is not. A missing appRootPath contributes nothing.
            if (Directory.Exists(appRootPath))
            {
                result.AddRange(Directory.GetDirectories(appRootPath).SelectMany(appDir =>
                            Directory.GetFiles(appDir, "*.dll", SearchOption.AllDirectories)));
            }

            // Shared library paths are added without checking that the files exist.
            foreach (string assemblyName in this.sharedLibAppAssemblyList)
            {
                var sharedLibAssemblyPath = Path.Combine(sharedLibPath, assemblyName);
                result.Add(sharedLibAssemblyPath);
            }

            return result.AsReadOnly();
        }

        internal ImageSource Icon
        {
            get
            {
                return icon.Value;
            }
        }

        /// <summary>
        /// Returns the first registered App, or null when none is registered. The catch covers the
        /// list emptying between the Any check and the index.
        /// </summary>
        public static App Application
        {
            get
            {
                App result = null;

                try
                {
                    if (Apps.Any())
                    {
                        result = Apps[0];
                    }
                }
                catch (ArgumentOutOfRangeException exception)
                {
                    Logger.LogWarning(() => string.Format("An exception occurred while accessing the Application property::{0} {1}", Environment.NewLine, exception.ToString()));
                }

                return result;
            }
        }

        public string ActiveScreenName { get; set; }

        public static string GetDependencyFolderPath(bool createIfMissing = false)
        {
            // Uses the calling assembly, so the result depends on the caller. For example, a
            // caller in Foo.dll located in folder D gets D\Foo. The folder is created only when
            // asked for and missing.
            var assemblyPath = Assembly.GetCallingAssembly().Location;
            var assemblyDirectory = Path.GetDirectoryName(assemblyPath);
            var appFolderName = Path.GetFileNameWithoutExtension(assemblyPath);
            var path = assemblyDirectory + "\\" + appFolderName;

            if (createIfMissing && !Directory.Exists(path))
            {
                Directory.CreateDirectory(path);
            }

            return path;
        }

        /// <summary>
        /// Null when the element is not the FrameworkElement of any registered display.
        /// </summary>
        public static App GetApp(FrameworkElement frameworkElement)
        {
            var display = GetDisplay(frameworkElement);
            return display?.App;
        }
        public static Display GetDisplay(FrameworkElement frameworkElement)
        {
            // Matches by reference across all registered apps in registration order and returns
            // the first hit. Each app's Displays is a locked snapshot.
            return Apps.SelectMany(app => app.Displays.Where(display => display.FrameworkElement == frameworkElement)).FirstOrDefault();
        }

        public static Display GetDisplay(string displayName)
        {
            // The comparison is ordinal and case-sensitive. If two apps hold displays with the
            // same name, the first app in Apps wins.
            return Apps.SelectMany(app => app.Displays.Where(display => string.Equals(display.Name, displayName, StringComparison.Ordinal))).FirstOrDefault();
        }

        private static ImageSource LoadIcon(string path)
        {
            // Empty or malformed paths give no icon rather than an error.
            if (string.IsNullOrEmpty(path) || !Uri.IsWellFormedUriString(path, UriKind.RelativeOrAbsolute))
            {
                return null;
            }

            try
            {
                var bitmapImage = new System.Windows.Media.Imaging.BitmapImage(new Uri(path));
                // Freezing makes the bitmap read-only, which lets WPF use it from threads other
                // than the one that created it.
                bitmapImage.Freeze();
                return bitmapImage;
            }
            catch (IOException)
            {
            }

            return null;
        }

        protected void Initialize()
        {
            // Registration comes first, so Application and GetApp already find this instance while
            // the services below are composed.
            AppsList.Add(this);

            LoadLooseApplicationResources();

            // Hooking ProcessExit ensures CloseApplication also runs when the process ends without
            // an explicit close. CloseApplication unhooks it again.
            AppDomain.CurrentDomain.ProcessExit += CurrentDomainOnProcessExit;
            Logger.LogCustom(CustomFlags.ACFLoad, () => $"InitializeService & Service Load : START - {stopwatch.ElapsedMilliseconds} (ms)");
            ServicesLoader.Instance.ComposeService<App>("app", this);

            InitializeService();
            // ServiceLoaded fires only after InitializeService returns, and AppLoaded fires after
            // that. Even when InitializeService has logged a failure, both events still fire.
            RaiseServiceLoaded(this);
            
            this.AppLoaded?.Invoke(this, null);

            Logger.LogCustom(CustomFlags.ACFLoad, () => $"InitializeService & Service Load : END - {stopwatch.ElapsedMilliseconds} (ms)");
        }

        public void Show()
        {
            Logger.LogCustom(CustomFlags.ACFLoad, () => $"ACFViewApp - Show : START - {stopwatch.ElapsedMilliseconds} (ms)");
            // If the profile cannot be loaded, the user is warned, the app is closed, and no
            // content container or navigation is loaded.
            bool success = definition.LoadSelectedProfile();

            if (!success)
            {
                System.Windows.MessageBox.Show(ApplicationResources.FailedToLoadSelectedProfile, string.Empty, MessageBoxButton.OK, MessageBoxImage.Warning, MessageBoxResult.OK, MessageBoxOptions.DefaultDesktopOnly);
                CloseApplication();
                return;
            }
            else
            {
                LoadContentContainer();
            }

            if (GetService(typeof(INavigationClientExtension)) is INavigationClientExtension navigationExtension)
            {
                try
                {
                    // appStartupContext may still be null if SetAppStartupContext was not called
                    // before Show.
                    navigationExtension.LoadViewAppNavigationByContext(appStartupContext);
                }
                catch (NavigationException navigationExp)
                {
                    Logger.LogWarning(() => navigationExp.ToString());
                    System.Windows.MessageBox.Show(ApplicationResources.FailedToLoadAppNavigation, string.Empty, MessageBoxButton.OK, MessageBoxImage.Warning, MessageBoxResult.OK, MessageBoxOptions.DefaultDesktopOnly);
                    // A navigation failure closes the app, but control still reaches the END
                    // timing log below.
                    CloseApplication();
                }
            }
            Logger.LogCustom(CustomFlags.ACFLoad, () => $"ACFViewApp - Show : END - {stopwatch.ElapsedMilliseconds} (ms)");
        }

        public void SetAppStartupContext(string context)
        {
            appStartupContext = context;
        }

        public void UpdateViewAppContext(string navContextToSelect, bool isReloadNavigation, bool refreshDisplaysCollection)
        {
            // A blank context returns before anything else, so the refresh and reload flags have
            // no effect in that case.
            if (string.IsNullOrWhiteSpace(navContextToSelect))
            {
                Logger.LogTrace(() => "context to select on App's Navigation can not be null or empty");
                return;
            }

            // The order matters: displays are cleared, then the container is reloaded, then
            // navigation is told whether it was reloaded.
            if (refreshDisplaysCollection)
            {
                ClearModelDisplay();
            }

            if (isReloadNavigation)
            {
                LoadContentContainer();
            }

            if (this.GetService(typeof(INavigationClientExtension)) is INavigationClientExtension navigationExtension)
            {
                try
                {
                    navigationExtension.UpdateViewAppNavigationContext(navContextToSelect, isReloadNavigation);
                }
                catch (NavigationException navigationExp)
                {
                    Logger.LogWarning(() => navigationExp.ToString());
                }
            }
        }

        public void ClearModelDisplay()
        {
            definition.ClearDisplayCollection();
        }

        public virtual void InitializeService()
        {
            try
            {
                Logger.LogCustom(CustomFlags.ACFLoad, () => "Loading Services Modules : START");
                // ShowContentService is registered before any service module loads, so later
                // services can resolve it through GetService.
                ServicesLoader.GetOrAddService<ShowContentService>(typeof(ShowContentService), new ShowContentService(this));

                if (this.Definition != null)
                {
                    var servicesTarget = Path.Combine(this.Definition?.Path, "Services");
                    // Without a priority configuration, the ActivityIDEModel assembly is loaded on
                    // its own before the rest of the Services folder.
                    if (!PriorityServicesHelper.PriorityServicesConfigExists(servicesTarget))
                    {
                        ServicesLoader.Instance.InitializeService(Path.Combine(servicesTarget, "ElleLix.Visualization.Services.ActivityIDEModel.dll"), null, null);
                    }

                    ServicesLoader.Instance.InitializeServices(servicesTarget);
                }

                Logger.LogCustom(CustomFlags.ACFLoad, () => "Loading Services Modules : END");
            }
            catch (ReflectionTypeLoadException exception)
            {
                // Only the first loader exception is logged. A type-load failure closes the app,
                // while any other exception is only logged and startup continues.
                Logger.LogWarning(() => string.Format("An exception occurred while initializing the extensions::{0} {1}", Environment.NewLine, exception.LoaderExceptions[0]));
                System.Windows.MessageBox.Show(ApplicationResources.TypeLoaderException_Message, string.Empty, MessageBoxButton.OK, MessageBoxImage.Warning, MessageBoxResult.OK, MessageBoxOptions.DefaultDesktopOnly);
                CloseApplication();
            }
            catch (Exception exception)
            {
                Logger.LogWarning(() => exception.ToString());
            }
        }

        private static string ReadAppTagName(string directory)
        {
            // Returns null for a null directory and an empty string when the file is missing or
            // unreadable. Otherwise it returns the file text with surrounding whitespace trimmed.
            string instanceName = string.Empty;
            if (directory == null)
            {
                return null;
            }

            string instanceNameFile = directory + @"\ObjectName.dat";
            if (instanceNameFile != null && Directory.Exists(directory) && File.Exists(instanceNameFile))
            {
                try
                {
                    instanceName = File.ReadAllText(instanceNameFile);
                    instanceName = instanceName.Trim();
                }
                catch (Exception)
                {
                    Logger.LogTrace(() => string.Format(CultureInfo.CurrentCulture, ApplicationResources.InstanceNameFileNotAvailable, instanceNameFile));
                }

                return instanceName;
            }

            Logger.LogTrace(() => ApplicationResources.InstanceNameFileNotFound);
            return instanceName;
        }

        public ElleLix.Visualization.Client.Application.Model.Display GetDisplayModel(string displayName)
        {
            // A miss in the model's collection is resolved through ContentProvider. The value
            // returned by AddDisplayToCollection is what the caller gets. Without a provider, a
            // miss returns null.
            var display = this.definition.Displays[displayName];
            if (display == null && this.ContentProvider != null)
            {
                display = this.ContentProvider.GetDisplay(displayName);

                // Add Display to modal list
                display = this.definition.AddDisplayToCollection(display);
            }

            return display;
        }

        internal string GetMissingDisplayName(string displayID)
        {
            // Empty when no ContentProvider is set.
            string displayName = string.Empty;
            if (this.ContentProvider != null)
            {
                displayName = this.ContentProvider.GetEntityNameFromID(displayID);
            }

            return displayName;
        }

        public void CloseApplication()
        {
            // The guard makes the teardown run once. A second call, whether explicit or from
            // ProcessExit, returns at once.
            if (this.closing)
            {
                return;
            }

            this.closing = true;

            // Services and host configuration are disposed before AppUnloaded and ViewAppExitEvent
            // are raised. Handlers of those events therefore run after services are gone.
            ServicesLoader.Instance.Dispose();
            HostConfiguration.Instance.Dispose();
            AppsList.Remove(this);
            this.AppUnloaded?.Invoke(this, null);
            EventAggregator.GetEvent<ViewAppExitEvent>().Publish();
            AppDomain.CurrentDomain.ProcessExit -= CurrentDomainOnProcessExit;

            if (this.Definition != null)
            {
                this.Definition.ContentContainer?.Dispose();
                this.Definition.ContentContainer = null;

                if (this.Definition.MainDispatcher != null)
                {
                    // BeginInvokeShutdown queues the dispatcher shutdown at Normal priority and
                    // returns without waiting for it.
                    this.Definition.MainDispatcher.BeginInvokeShutdown(DispatcherPriority.Normal);
                }
            }
        }

        private void CurrentDomainOnProcessExit(object sender, EventArgs eventArgs)
        {
            CloseApplication();
        }

        internal void OnDisplayCreated(Display display, IDictionary<string, IPropertyValue> contentOverrides)
        {
            // The event is raised after the lock is released, with the display as sender and the
            // content overrides in the args.
            lock (LockObject)
            {
                this.displays.Add(display);
            }

            var handler = this.DisplayCreated;
            if (handler != null)
            {
                handler(display, new DisplayEventArgs { ContentOverrides = contentOverrides });
            }
        }

        [SuppressMessage("Microsoft.Design", "CA1030:UseEventsWhereAppropriate", Justification = "Method for raising event from other class TODO Replace all these events with de-coupled EventAggregator events")]
        public void RaiseWindowCreated(FrameworkElement window, System.Windows.Interop.HwndSource hwndSource = null)
        {
            var handler = this.WindowCreated;
            if (handler != null)
            {
                handler(window, new WindowCreatedEventArgs(hwndSource));
            }
        }

        public static Window FirstOrDefaultWindow
        {
            get
            {
                // Requires a registered App, because it goes through Application. The
                // primary-screen window is preferred, then the first available window, then null.
                ShowContentService showContentService = (ShowContentService)Application.GetService(typeof(ShowContentService));
                return showContentService?.GetPrimaryScreenWindow() ?? showContentService?.GetFirstOrDefaultWindow();
            }
        }

        public ElleLix.Visualization.Layout.Model.Layout LoadLayout(string layoutName)
        {
            // The cast requires ShowContentService to be registered. The navigation model and
            // content container are disposed, and only the Layout is returned.
            ContentInfo contentInfo = ((ShowContentService)GetService(typeof(ShowContentService))).ContentLoader.LoadLayout(layoutName);

            if (contentInfo != null)
            {
                contentInfo.DisposeNavigationModel();
                contentInfo.ContentContainer?.Dispose();
                return contentInfo.Layout;
            }

            return null;
        }

        public NavigationModel GetLayoutNavigationModel(string layoutName)
        {
            ContentInfo contentInfo = ((ShowContentService)GetService(typeof(ShowContentService))).ContentLoader.GetContent(layoutName);

            // The container is disposed even for missing content, and null is returned in that
            // case.
            contentInfo.ContentContainer?.Dispose();

            if (contentInfo.IsMissingContent)
            {
                return null;
            }

            return contentInfo.NavigationModel;
        }

        public ContentInfo GetLayoutInfo(string layoutName)
        {
            // May return null. The ContentInfo is returned with its container already disposed.
            ContentInfo contentInfo = ((ShowContentService)GetService(typeof(ShowContentService))).ContentLoader.LoadLayout(layoutName);

            contentInfo?.ContentContainer?.Dispose();

            return contentInfo;
        }

        internal void RaiseServiceLoaded(App app)
        {
            var handler = this.ServiceLoaded;
            if (handler != null)
            {
                handler(app, null);
            }
        }

        internal void RaiseWindowShown(Window window)
        {
            var handler = this.WindowShown;
            if (handler != null)
            {
                handler(window, null);
            }
        }

        internal void RaiseAssemblyLoaded(Display display)
        {
            var handler = this.AssemblyLoaded;
            if (handler != null)
            {
                handler(display, null);
            }
        }

        [SuppressMessage("Microsoft.Performance", "CA1822:MarkMembersAsStatic")]
        public Display GetDisplayByFrameworkElement(DependencyObject control)
        {
            Display result = null;
            try
            {
                // Walks up to the nearest ContentPaneView and reads its controller's Content. A
                // break at any step yields null, and exceptions are logged rather than thrown.
                var container = control.FindVisualAncestor<ElleLix.Visualization.Layout.View.ContentPaneView>();

                var vm = container?.DataContext as ISingleContentPaneController;
                result = vm?.Content as Display;
            }
            catch (Exception ex)
            {
                Logger.LogWarning(() => ex.ToString());
            }

            return result;
        }

        [SuppressMessage("Microsoft.Design", "CA1030:UseEventsWhereAppropriate", Justification = "Method for raising event from other class TODO Replace all these events with de-coupled EventAggregator events")]
        public void RaiseWindowClosed(Window window)
        {
            var handler = this.WindowClosed;
            if (handler != null)
            {
                handler(window, null);
            }
        }

        internal void RaiseLastWindowClosed()
        {
            var onLastWindowClosedHandler = this.OnLastWindowClosed;
            if (onLastWindowClosedHandler != null)
            {
                onLastWindowClosedHandler(this, null);
            }
        }

        internal void RaiseDisplayShown(Display display)
        {
            var handler = this.DisplayShown;
            if (handler != null)
            {
                handler(display, null);
            }
        }

        internal void RaiseDisplayLockChanged(Display display)
        {
            var handler = this.DisplayLockChanged;
            if (handler != null)
            {
                handler(display, null);
            }
        }

        internal void OnDisplayClosed(Display display)
        {
            var handler = this.DisplayClosed;
            // A null display raises no event. Removal happens after the event, so handlers still
            // see the closing display in Displays.
            if (handler != null && display != null)
            {
                handler(display, null);
            }

            lock (LockObject)
            {
                this.displays.Remove(display);
            }
        }

        /// <summary>
        ///     Raises the SlideInWindowClosed if it has to be raised.
        /// </summary>
        /// <param name="sender">Sender by which this event was raised.</param>
        /// <param name="slideInPaneEventArgs">The slideIn pane event args.</param>
        internal void RaiseSlideInWindowClosed(object sender, SlideInPaneEventArgs slideInPaneEventArgs)
        {
            EventHandler<SlideInPaneEventArgs> handler = SlideInWindowClosed;

            if (handler != null)
            {
                handler(sender, slideInPaneEventArgs);
            }
        }

        /// <summary>
        ///     Raises the SlideInWindowOpened if it has to be raised.
        /// </summary>
        /// <param name="sender">Sender by which this event was raised.</param>
        /// <param name="slideInPaneEventArgs">The slideIn pane event args.</param>
        internal void RaiseSlideInWindowOpened(object sender, SlideInPaneEventArgs slideInPaneEventArgs)
        {
            EventHandler<SlideInPaneEventArgs> handler = SlideInWindowOpened;

            if (handler != null)
            {
                handler(sender, slideInPaneEventArgs);
            }
        }

        internal void RaiseMinimized()
        {
            var handler = this.Minimized;
            if (handler != null)
            {
                handler(this, null);
            }
        }

        internal void RaiseMaximize()
        {
            var handler = this.Maximized;
            if (handler != null)
            {
                handler(this, null);
            }
        }

        internal void RaiseWindowNormal()
        {
            var handler = this.WindowNormal;
            if (handler != null)
            {
                handler(this, null);
            }
        }

        private void LoadLooseApplicationResources()
        {
            if (System.Windows.Application.Current == null || Definition == null)
            {
                return;
            }

            string path = Definition.Path;
            // BaseUri is the definition folder, so relative URIs inside the XAML resolve against
            // it.
            var pc = new ParserContext { BaseUri = new Uri(path, UriKind.Absolute) };
            var mergedDictionaries = System.Windows.Application.Current.Resources.MergedDictionaries;
            // Every file matching ApplicationResources*.xaml is merged into Application.Current,
            // so its resources apply to the whole process. A failing file is logged and the
            // remaining files still load.
            foreach (var file in Directory.GetFiles(path, "ApplicationResources*.xaml"))
            {
                try
                {
                    using (var fs = File.OpenRead(file))
                    {
                        try
                        {
                            mergedDictionaries.Add((ResourceDictionary)XamlReader.Load(fs, pc));
                        }
                        catch (ArgumentNullException e)
                        {
                            if (System.Windows.Application.Current != null)
                            {
                                System.Windows.MessageBox.Show("Invalid application resource file: " + file);
                            }

                            Logger.LogWarning(() => e.ToString());
                        }
                    }
                }
                catch (Exception e)
                {
                    Logger.LogWarning(() => e.ToString());
                }
            }
        }

        private void LoadContentContainer()
        {
            if (Definition != null)
            {
                // A custom path loads ViewAppSettings.Config. Otherwise the profile comes from
                // ViewApp\App.aaNav under the view-app data folder.
                string viewAppPath = CustomApplicationFiles.GetFolderPath(definition.ViewappContentsPath, CustomApplicationFilePath.ViewAppData);
                // Load profile from ViewAppPath/ViewApp folder for non-custom path
                string fileToLoad = CustomApplicationFiles.IsCustomPath() ? Path.Combine(viewAppPath, "ViewAppSettings.Config") : Path.Combine(viewAppPath, "ViewApp\\App.aaNav");
                // The previous container is disposed and cleared before loading. If loading
                // throws, no stale container remains.
                Definition.ContentContainer?.Dispose();
                Definition.ContentContainer = null;
                Definition.ContentContainer = ContentLoader.LoadContentContainer(fileToLoad, string.Empty, true, false);
                Definition.ContentContainer?.PostLoad(GalaxyName, Definition.AppSettings.ViewAppInstanceName);
            }
        }

        /// <summary>
        /// This method is used to get the owning window of the visual control.
        /// </summary>
        /// <param name="childControl">The control to find the owning window.</param>
        /// <returns>Window containing the control.</returns>
        private AcfWindow GetOwningWindow(FrameworkElement childControl)
        {
            AcfWindow window = null;
            // Returns null when ShowContentService is not registered, and callers treat that as
            // "no window".
            if (GetService(typeof(ShowContentService)) is ShowContentService showContentService)
            {
                window = showContentService.GetOwningWindow(childControl);
            }

            return window;
        }

        internal string HighlightedPaneType { get; set; }

        public StartupMode StartupMode { get; }

        /// <summary>
        /// This method is used to get the acf window by walking up the visual tree.
        /// </summary>
        /// <param name="frameworkElement">The current visual whose parent window is to be determined.</param>
        /// <returns>Window that contains this visual.</returns>
        public static Window GetWindow(DependencyObject frameworkElement)
        {
            Window window = null;

            if (frameworkElement != null)
            {
                // The first check is made on the direct parent; the element itself is never
                // returned. The result is null when no Window is found in the visual tree.
                DependencyObject element = VisualTreeHelper.GetParent(frameworkElement);
                while (window == null && element != null)
                {
                    window = element as Window;
                    element = VisualTreeHelper.GetParent(element);
                }
            }

            return window;
        }

        /// <summary>
        /// This is to get the data cache path.
        /// </summary>
        /// <returns>Data cache path</returns>
        private string GetAppDataPath()
        {
            return Path.Combine(this.ViewAppRootPath, @"DataCache");
        }

        public ScreenProfile ScreenProfile
        {
            // Requires a non-null definition.
            get { return definition.ScreenProfile; }
        }
    }
}
