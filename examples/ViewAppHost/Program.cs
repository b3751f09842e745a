// Does the host's part for the view-application runtime: the startup service, the splash, a WPF
// application, the services the runtime asks the dependency resolver for, the view app loaded
// from the folder named on the command line, the layout named there shown on the first screen of
// the screen profile, and the navigation item the startup context names.
// Usage: ViewAppHost <view-app folder> <layout name> [startup context]
using System;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Threading;
using ElleLix.Client.HostContracts;
using ElleLix.Client.MEFHelper;
using ElleLix.Client.Navigation;
using ElleLix.Client.ViewApp;
using ElleLix.Client.ViewApp.CommonTypes;
using ElleLix.Visualization.Client.Application;
using ElleLix.Visualization.Client.Common;
using ElleLix.Visualization.Layout.Runtime;
using ModelApp = ElleLix.Visualization.Client.Application.Model.App;
using Splash = ElleLix.Visualization.Client.Application.View.SplashScreen;
using ViewApp = ElleLix.Visualization.Client.Application.View.App;

namespace ViewAppHost
{
    internal static class Program
    {
        [STAThread]
        private static int Main(string[] args)
        {
            if (args.Length < 2)
            {
                Console.Error.WriteLine("usage: ViewAppHost <view-app folder> <layout name> [startup context]");
                return 2;
            }

            var folder = Path.GetFullPath(args[0]);
            if (!ModelApp.Startup(AppDomain.CurrentDomain.BaseDirectory, out var viewAppPath))
            {
                return 0;
            }

            var application = new Application();
            var splash = new Splash();
            splash.ShowWithTimer();
            MonitorInfo.Monitors = System.Windows.Forms.Screen.AllScreens
                .Select(s => new MonitorInfo(s.DeviceName, ToRect(s.Bounds), ToRect(s.WorkingArea), s.Primary)).ToList();

            // The host's services, found by the runtime through HostConfiguration.DependencyResolver.
            ServicesLoader.GetOrAddService<IConfigurationDataLoaderFactory>(typeof(IConfigurationDataLoaderFactory), new FolderLoader(folder));
            ServicesLoader.GetOrAddService<IContentContainerFactory>(typeof(IContentContainerFactory), new EmptyContainerFactory());

            var model = ModelApp.Load(folder, viewAppPath);
            ServicesLoader.GetOrAddService<INavigationClientExtension>(typeof(INavigationClientExtension), new NavigationClient(model.ViewappRootPath));
            model.MainDispatcher = Dispatcher.CurrentDispatcher;
            var viewApp = new ViewApp(model, StartupMode.LiveMode, show: false);
            viewApp.Show();

            // The layout is shown under its own name as its id, which navigation items name.
            var showContent = (ShowContentService)viewApp.GetService(typeof(ShowContentService));
            try
            {
                showContent.ShowOnScreen(new ShowOnScreenParameters { Content = args[1], LayoutId = args[1] });
            }
            catch (ShowContentException ex)
            {
                splash.ShowErrorMessage(ex.Message, args[1]);
                return 1;
            }

            splash.CloseByTimer();
            // The startup context selects its item once the layout shows, so its actions find the
            // layout's panes.
            viewApp.UpdateViewAppContext(args.Length > 2 ? args[2] : null, false, false);
            return application.Run();
        }

        private static Rect ToRect(System.Drawing.Rectangle r) => new Rect(r.X, r.Y, r.Width, r.Height);

        /// <summary>
        /// Reads a screen profile from "&lt;folder&gt;\&lt;name&gt;.xml". (In live mode the runtime
        /// reads layouts itself, from "&lt;folder&gt;\Layout\&lt;name&gt;.xml".)
        /// </summary>
        private sealed class FolderLoader : IConfigurationDataLoaderFactory, IConfigurationDataLoader
        {
            private readonly string folder;

            public FolderLoader(string folder) => this.folder = folder;

            public IConfigurationDataLoader CreateLoader() => this;

            public Stream LoadContent(string name, ContentCategory category)
            {
                var path = Path.Combine(this.folder, name + ".xml");
                return category == ContentCategory.ScreenProfile && File.Exists(path) ? File.OpenRead(path) : null;
            }
        }

        /// <summary>
        /// Layouts and the view app come with no bindings or scripts here.
        /// </summary>
        private sealed class EmptyContainerFactory : IContentContainerFactory, IContentContainer
        {
            public IContentContainer CreateContentContainer() => this;

            public IContentContainer CreateViewappContentContainer() => this;

            public void SetOwningObject(string owningObject) { }

            public void Load(Stream stream, bool loadMinimalVersion) { }

            public void PostLoad(string galaxyName, string contentName) { }

            public void ApplyBindingAndPropertyChanges(SynchronizationContext context) { }

            public void StartScripting(SynchronizationContext context, Action postAction, object rootView) { }

            public void AddScriptAwareContent(IScriptAware content, string paneName, int contentIndex = -1) { }

            public void Dispose() { }
        }
    }
}
