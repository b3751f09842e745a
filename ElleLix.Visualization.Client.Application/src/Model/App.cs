namespace ElleLix.Visualization.Client.Application.Model
{
    #region Namespaces

    using System;
    using System.ComponentModel;
    using System.Configuration;
    using System.Diagnostics;
    using System.Diagnostics.CodeAnalysis;
    using System.Collections.Generic;
    using System.Globalization;
    using System.IO;
    using System.Linq;
    using System.Reflection;
    using System.Windows.Threading;
    using ElleLix.Client.CommonTypes;
    using ElleLix.Client.HostConfig;
    using ElleLix.Visualization.Client.Application.Model.Collections;
    using ElleLix.Visualization.Client.Application.Model.SharedLib;
    using ElleLix.Visualization.Client.Application.View;
    using ElleLix.Diagnostics;
    using ElleLix.Client.HostContracts;
    using ElleLix.Visualization.Client.Application.Model.CustomScreenProfiles;
    using ElleLix.Visualization.Client.Application.Properties;
    using ElleLix.Visualization.Client.Common;
    using ElleLix.Client.ViewApp.CommonTypes;
    using ElleLix.Client.MEFHelper;
    using System.Collections.ObjectModel;

    #endregion

    /// <summary>
    ///   Defines an ElleLix ViewApp. An ViewApp is a container for a set of displays.
    ///   This class is used by the App Generator to generate the ViewApp content.
    /// </summary>
    [Serializable]
    [SuppressMessage ( "Microsoft.Design", "CA1001:TypesThatOwnDisposableFieldsShouldBeDisposable" )]
    [SuppressMessage("Microsoft.Maintainability", "CA1506:AvoidExcessiveClassCoupling", Justification = "Reviewed. Refactor post 1.0 on selective areas.")]
    public class App
    {
        /// <summary>
        /// Event will be raised when dynamically loaded modules loading completes. 
        /// Load raises it with the loaded app as sender, so listeners subscribe before Load.
        /// </summary>
        public static event EventHandler DynamicModuleLoadingCompleted;

        /// <summary>
        ///   Instance of the dispatcher on which UI is created.
        /// </summary>
        [DesignerSerializationVisibility ( DesignerSerializationVisibility.Hidden )]
        [Browsable ( false )]
        public Dispatcher MainDispatcher
        {
            get;
            set;
        }

        /// <summary>
        /// Instance of the ViewApp container where a ViewApp is hosted
        /// </summary>
        public IContentContainer ContentContainer
        {
            get;
            set;
        }

        #region Static Constructor

        /// <summary>
        /// Initializes the <see cref="App"/> class.
        /// </summary>
        static App()
        {
            // Registered once per AppDomain when the type is first used. The handler runs only for
            // assemblies the runtime's own probing could not find, and the sending AppDomain's
            // BaseDirectory roots every search.
            AppDomain.CurrentDomain.AssemblyResolve += new ResolveEventHandler((sender, args) =>
            {                
                return ResolveAssembly(((AppDomain)sender).BaseDirectory, args);
            });
        }

        /// <summary>
        /// Handler for when an assembly cannot be resolved.
        /// </summary>
        /// <param name="baseDirectory">The base directory.</param>
        /// <param name="args">The <see cref="System.ResolveEventArgs"/> instance containing the event data.</param>
        /// <returns>
        /// If the target assembly is resolvable, the resoved assembly instance; otherwise null.
        /// </returns>
        public static Assembly ResolveAssembly(string baseDirectory, ResolveEventArgs args)
        {
            // The requested name usually has the form "Name, Version=..., Culture=...,
            // PublicKeyToken=...", so after the split chunks[0] is the simple name and chunks[2]
            // the culture. It can also be a path, which PrepareProperFilePath first cleans of
            // doubled backslashes and surrounding quotes.
            string fileExpectedName = PrepareProperFilePath(args.Name);
            var chunks = fileExpectedName.Split(new char[] { ',' });
            var assemblyName = chunks[0];

            // Names with fewer than three comma-separated parts carry no culture and skip this
            // check; a culture value ending in "neutral" is still probed.
            if (chunks.Length >= 3)
            {
                var culture = chunks[2];
                // We ignore requests for /en,/fr, resource dlls in local languages
                if (assemblyName.EndsWith(".resources", StringComparison.OrdinalIgnoreCase) && !culture.EndsWith("neutral", StringComparison.OrdinalIgnoreCase))                
                {
                    return null;
                }
            }

            try
            {

                // Does the file exist already?
                if (File.Exists(fileExpectedName))
                {
                    // try to load manually - maybe entire was path provided
                    return LoadAssemblyFrom(fileExpectedName);
                }

                // Drops any directory part and a trailing ".dll" so the later "+ .dll" does not
                // double it; for example "C:\x\Foo.dll" becomes "Foo".
                assemblyName = System.IO.Path.GetFileName(assemblyName);
                if (assemblyName != null && assemblyName.EndsWith(".dll", StringComparison.OrdinalIgnoreCase))
                {
                    assemblyName = assemblyName.Substring(0, assemblyName.Length - 4);
                }

                // Check for the files in its current directory
                var filePath = System.IO.Path.Combine(baseDirectory, assemblyName + ".dll");
                // The order of the probes below decides which copy wins when the same file name
                // exists in several folders: base directory, Services\<requester>, Services,
                // Services subfolders, Controls, Content, shared libraries by full name, then the
                // app's Controls and ScriptLibs. The first hit is returned.
                if (File.Exists(filePath))
                {
                    LogTrace(ApplicationResources.TraceAssemblyFound, assemblyName, Directory.GetParent(filePath).FullName);
                    return LoadAssemblyFrom(filePath);
                }

                // There may be a situation where a client has component assemblies which they
                // reference too under a sub-folder with the name of that client assembly
                // We should first look into the base/client path
                if (args.RequestingAssembly != null)
                {
                    // The requesting assembly's file name without extension names its private
                    // folder: Bar requested by Foo.dll is looked for at Services\Foo\Bar.dll.
                    filePath = System.IO.Path.Combine(baseDirectory, "Services", System.IO.Path.GetFileNameWithoutExtension(args.RequestingAssembly.Location), assemblyName + ".dll");
                    if (File.Exists(filePath))
                    {
                        LogTrace(ApplicationResources.TraceAssemblyFound, assemblyName, Directory.GetParent(filePath).FullName);
                        return LoadAssemblyFrom(filePath);
                    }
                }

                // Check the Services folder
                filePath = System.IO.Path.Combine(baseDirectory, "Services", assemblyName + ".dll");
                if (File.Exists(filePath))
                {
                    LogTrace(ApplicationResources.TraceAssemblyFound, assemblyName, Directory.GetParent(filePath).FullName);
                    return LoadAssemblyFrom(filePath);
                }

                var filePathRoot = System.IO.Path.Combine(baseDirectory, "Services");
                LogTrace(ApplicationResources.TraceResolvingAssembly, assemblyName, filePathRoot);
                // Scans only the immediate subfolders of Services; the first folder holding
                // "<name>.dll" wins, in the order Directory.GetDirectories returns them.
                var assembly = LoadAssemblyFromDirectory(filePathRoot, assemblyName);
                if (assembly != null)
                {
                    LogTrace(ApplicationResources.TraceAssemblyFound, assembly.FullName, assembly.Location);
                    return assembly;
                }

                filePathRoot = System.IO.Path.Combine(baseDirectory, "Controls");
                LogTrace(ApplicationResources.TraceResolvingAssembly, assemblyName, filePathRoot);
                assembly = LoadAssemblyFromApplicationPath(filePathRoot, assemblyName, args.RequestingAssembly);
                if (assembly != null)
                {
                    LogTrace(ApplicationResources.TraceAssemblyFound, assembly.FullName, assembly.Location);                    
                    return assembly;
                }

                filePathRoot = System.IO.Path.Combine(baseDirectory, "Content");
                LogTrace(ApplicationResources.TraceResolvingAssembly, assemblyName, filePathRoot);
                assembly = LoadAssemblyFromApplicationPath(filePathRoot, assemblyName, args.RequestingAssembly);
                if (assembly != null)
                {
                    LogTrace(ApplicationResources.TraceAssemblyFound, assembly.FullName, assembly.Location);                    
                    return assembly;
                }

                // Unlike the earlier steps this passes the full display name, because shared
                // libraries are matched by exact AssemblyName.FullName; version, culture and
                // public key token must all agree with the request.
                assembly = LoadVersionedAssemblyFromDirectory(baseDirectory, fileExpectedName);
                if (assembly != null)
                {
                    LogTrace(ApplicationResources.TraceAssemblyFound, assembly.FullName, assembly.Location);                    
                    return assembly;
                }

                // Skipped while View.App.Application is null, so app-level Controls and ScriptLibs
                // are searched only once the view application exists.
                var app = View.App.Application;
                if (app != null)
                {
                    filePathRoot = System.IO.Path.Combine(app.ViewAppRootPath, "Controls");
                    LogTrace(ApplicationResources.TraceResolvingAssembly, assemblyName, filePathRoot);

                    // In design mode a hit here is recorded as a loaded app, which IsAppLoaded and
                    // IsAnyAppLoaded then report.
                    assembly = LoadAssemblyFromApplicationPath(filePathRoot, assemblyName, args.RequestingAssembly, app.IsDesignMode);
                    if (assembly != null)
                    {
                        LogTrace(ApplicationResources.TraceAssemblyFound, assembly.FullName, assembly.Location);                        
                        return assembly;
                    }

                    filePathRoot = System.IO.Path.Combine(app.ViewAppRootPath, "ScriptLibs");
                    LogTrace(ApplicationResources.TraceResolvingAssembly, assemblyName, filePathRoot);
                    filePath = System.IO.Path.Combine(filePathRoot, assemblyName + ".dll");
                    if (File.Exists(filePath))
                    {
                        LogTrace(ApplicationResources.TraceAssemblyFound, assemblyName, filePathRoot);
                        return LoadAssemblyFrom(filePath);
                    }
                }
            }
            catch (FileLoadException ex)
            {
                // Only these two exceptions are logged and turned into a null result;
                // BadImageFormatException is handled in the load helpers, and other exceptions
                // leave the handler. Returning null lets the runtime raise its usual load failure.
                LogWarning(ApplicationResources.AssemblyLoadFailure, assemblyName, ex);
            }
            catch (PathTooLongException ex)
            {
                LogWarning(ApplicationResources.AssemblyLoadFailure, assemblyName, ex);
            }
            return null;
        }

        /// <summary>
        /// Determines whether the specified application assembly is loaded.
        /// </summary>
        /// <param name="appName">The application assembly name.</param>
        /// <returns>
        ///   If a requested app is loaded, true; otherwise false.
        /// </returns>
        public static bool IsAppLoaded(string appName)
        {
            // Case-insensitive; false until the first design-time app assembly has loaded, because
            // the set is created on demand.
            return App.designTimeLoadedApps != null && App.designTimeLoadedApps.Contains(appName, StringComparer.OrdinalIgnoreCase);
        }

        /// <summary>
        /// Determines whether app is loaded on this view app or not.
        /// </summary>
        public static bool IsAnyAppLoaded
        {
            get
            {
                return App.designTimeLoadedApps != null && App.designTimeLoadedApps.Any();
            }
        }

        /// <summary>
        /// Loads the assembly from application path.
        /// </summary>
        /// <param name="baseDirectory">The base directory.</param>
        /// <param name="assemblyName">Name of the assembly.</param>
        /// <param name="requestingAssembly">The requesting assembly.</param>
        /// <param name="isApp">flag indicating whether the assembly being loaded is Display app or not</param>
        /// <returns>Instance of the assembly loaded.</returns>
        private static Assembly LoadAssemblyFromApplicationPath (
            string baseDirectory,
            string assemblyName,
            Assembly requestingAssembly,
            bool isApp = false )
        {
            // Prefers "<baseDirectory>\<requesting assembly file name>\<name>.dll" and falls back
            // to any immediate subfolder, so the requester's own copy beats one in another
            // subfolder.
            string prioritizedAssemblyPath = null;
            Assembly assembly = null;

            // try loading from the client location
            if (requestingAssembly != null)
            {
                prioritizedAssemblyPath =
                    System.IO.Path.Combine(
                        baseDirectory,
                        System.IO.Path.GetFileNameWithoutExtension(requestingAssembly.Location),
                        assemblyName + ".dll");

                if (File.Exists(prioritizedAssemblyPath))
                {
                    assembly = LoadAssemblyFrom(prioritizedAssemblyPath, isApp);
                }
            }

            // Couldn't find it in client assembly path; traverse this base 
            // directory and try to load the assembly
            if (assembly == null)
            {
                // Also runs when the preferred file exists but fails to load as a bad image, since
                // LoadAssemblyFrom then returns null.
                assembly = LoadAssemblyFromDirectory(baseDirectory, assemblyName, isApp);
            }

            return assembly;
        }

        /// <summary>
        /// Loads the versioned assembly from directory.
        /// </summary>
        /// <param name="baseDirectory">The base directory.</param>
        /// <param name="assemblyName">Name of the assembly without version.</param>
        /// <returns>Instance of the assembly loaded.</returns>
        private static Assembly LoadVersionedAssemblyFromDirectory (
            string baseDirectory, string assemblyName )
        {
            Assembly assembly = null;

            // Maintain a list of shared libs assemblies, so as not to scan for them in every call
            if (sharedLibsAssemblies == null)
            {
                var sharedLibsPath = System.IO.Path.Combine(baseDirectory, "SharedLibs");
                // Add all assemblies from SharedLibs and AcfSharedLibs directory into a list
                if (Directory.Exists(sharedLibsPath))
                {
                    sharedLibsAssemblies =
                        Directory.GetFiles(sharedLibsPath, "*.dll", SearchOption.AllDirectories)
                            .Select(file => new Tuple<string, string>(file, GetAssemblyFullName(file))).ToList();
                }

                var acfSharedLibsPath = System.IO.Path.Combine(baseDirectory, "AcfSharedLibs");
                // Add all assemblies from SharedLibs and AcfSharedLibs directory into a list
                if (Directory.Exists(acfSharedLibsPath))
                {
                    sharedLibsAssemblies = (sharedLibsAssemblies ?? new List<Tuple<string, string>>()).Concat(
                        Directory.GetFiles(acfSharedLibsPath, "*.dll", SearchOption.AllDirectories)
                            .Select(file => new Tuple<string, string>(file, GetAssemblyFullName(file)))).ToList();
                }
            }

            // Ordinal comparison of full names; File.Exists is checked again because the file may
            // have been removed since the list was built.
            var assemblyNode = sharedLibsAssemblies?.FirstOrDefault(item => item.Item2 == assemblyName);
            if (assemblyNode != null && File.Exists(assemblyNode.Item1))
            {
                assembly = LoadAssemblyFrom(assemblyNode.Item1);
            }

            return assembly;
        }

        /// <summary>
        /// Gets the full name of the assembly in a file; null for a file that is not an assembly,
        /// such as a native dll.
        /// </summary>
        /// <param name="file">The file path.</param>
        /// <returns>The assembly's full name, or null.</returns>
        private static string GetAssemblyFullName(string file)
        {
            try
            {
                return AssemblyName.GetAssemblyName(file).FullName;
            }
            catch (BadImageFormatException)
            {
                return null;
            }
        }

        /// <summary>
        /// Loads the assembly from directory.
        /// </summary>
        /// <param name="directoryPath">The directory path.</param>
        /// <param name="assemblyName">Name of the assembly.</param>
        /// <param name="isApp">flag indicating whether the assembly being loaded is Display app or not</param>
        /// <returns>Instance of assembly loaded.</returns>
        private static Assembly LoadAssemblyFromDirectory ( string directoryPath, string assemblyName, bool isApp = false)
        {
            Assembly assembly = null;
            string fileName = string.Empty;
            try
            {
                if (Directory.Exists(directoryPath))
                {
                    // Looks only one level down: files directly in directoryPath, or deeper than
                    // its subfolders, are not found.
                    foreach (var directory in Directory.GetDirectories(directoryPath))
                    {
                        fileName = System.IO.Path.Combine(directory, assemblyName + ".dll");
                        if (File.Exists(fileName))
                        {
                            assembly = LoadAssemblyFrom(fileName, isApp);
                            break;
                        }
                    }
                }
            }
            catch (BadImageFormatException)
            {
                Logger.LogTrace(() => string.Format(CultureInfo.CurrentCulture, Resources.UnableToLoadAssembly, fileName));
            }

            return assembly;
        }

        /// <summary>
        /// Loads the assembly from the file path
        /// </summary>
        /// <param name="filePath">File path fom where the assembly need to be loaded</param>
        /// <param name="isApp">flag indicating whether the assembly being loaded is Display app or not</param>
        /// <returns>Assembly instance</returns>
        private static Assembly LoadAssemblyFrom(
            string filePath, bool isApp = false)
        {
            Assembly assembly = null;
            try
            {
                // LoadFrom uses the load-from context, and loading the same path again returns the
                // already loaded assembly.
                assembly = Assembly.LoadFrom(filePath);
                if (isApp)
                {
                    // The app name is recorded only after a successful load, and GetAppName
                    // expects the path to lie under the view application root's Controls folder.
                    if (App.designTimeLoadedApps == null)
                    {
                        App.designTimeLoadedApps = new HashSet<string>();
                    }

                    string appName = GetAppName(filePath);
                    App.designTimeLoadedApps.Add(appName);
                    Logger.LogTrace(() =>
                        { return string.Format("Assembly '{0}' from app '{1}' is loaded.", filePath, appName); });
                }
            }
            catch (BadImageFormatException)
            {
                Logger.LogTrace(() =>
                    { return string.Format(CultureInfo.CurrentCulture, Resources.UnableToLoadAssembly, filePath); });
            }

            return assembly;
        }

        /// <summary>
        /// Gets the name of the app.
        /// </summary>
        /// <param name="filePath">The file path.</param>
        /// <returns>app name</returns>
        private static string GetAppName(string filePath)
        {
            var viewAppRootPath = View.App.Application.ViewAppRootPath;

            //Remove the viewapp/viewappix/galaxyname/Controls from the start of the file path.
            filePath = filePath.Substring(viewAppRootPath.Length + Constants.Controls.Length + 2);

            return filePath.Substring(0, filePath.IndexOf('\\'));
        }

        #region Logging

        /// <summary>
        /// Logs the trace.
        /// </summary>
        /// <param name="message">The message.</param>
        /// <param name="param">The parameter.</param>
        private static void LogTrace(string message, params object[] param)
        {
            if (param != null)
            {
                // Formatting is deferred into the lambda so it runs only when the logger writes
                // trace output. A call with no extra arguments passes an empty array, not null,
                // and still goes through string.Format.
                Logger.LogTrace(() =>
                {
                    return string.Format(CultureInfo.InvariantCulture, message, param);
                });
            }
            else
            {
                Logger.LogTrace(() =>
                {
                    return message;
                });
            }
        }

        /// <summary>
        /// Logs the warning.
        /// </summary>
        /// <param name="message">The message.</param>
        /// <param name="param">The parameter.</param>
        private static void LogWarning(string message, params object[] param)
        {
            if (param != null)
            {
                Logger.LogWarning(() =>
                {
                    return string.Format(CultureInfo.InvariantCulture, message, param);
                });
            }
            else
            {
                Logger.LogWarning(() =>
                {
                    return message;
                });
            }
        }
        #endregion

        #endregion

        #region Model Constructor

        /// <summary>
        ///   Initializes a new instance of the <see cref="App" /> class.
        /// </summary>
        public App()
            : this(Environment.CurrentDirectory)
        {
        }

        internal readonly List<Assembly> LoadedDisplays = new List<Assembly>();

        /// <summary>
        ///   Initializes a new instance of the <see cref="App" /> class.
        /// </summary>
        /// <param name="path"> The application path.</param>
        internal App(string path)
        {
            // A live read-only view over LoadedDisplays: assemblies added later through
            // AddDisplayAssembly appear in it, but callers cannot change the list.
            loadedDisplayAssemblies = new ReadOnlyCollection<Assembly>(LoadedDisplays);
            // Both start as the given path; Load replaces viewappRootPath afterwards through its
            // object initializer.
            viewappRootPath = this.path = path;
            this.Displays = new DisplayCollection(this);
        }

        #endregion

        #region Model

        /// <summary>
        ///   Gets or sets the Display container.
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public DisplayCollection Displays { get; set; }

        /// <summary>
        /// Gets the local repository name corresponding to the view app
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public string LocalGalaxyName
        {
            get
            {
                if (AppSettings != null)
                {
                    return AppSettings.RepositoryName;
                }
                else
                {
                    return string.Empty;
                }
            }
        }

        /// <summary>
        /// Gets the repository network node name corresponding to the view app
        /// </summary>
        public string RepositoryNodeName
        {
            get
            {
                if (AppSettings != null)
                {
                    return AppSettings.RepositoryNodeName;
                }
                else
                {
                    return string.Empty;
                }
            }
        }

        /// <summary>
        ///   Gets the ViewApp path.
        /// </summary>
        public string Path
        {
            get
            {
                return this.path;
            }
        }

        /// <summary>
        /// Gets the viewapp root path.
        /// </summary>
        /// <value>
        /// The viewappix root path.
        /// </value>
        public string ViewappRootPath
        {
            get
            {
                return this.viewappRootPath;
            }
        }

        /// <summary>
        /// Gets the path to the ViewApp contents e.g. %ProgramData%\ElleLix\Galaxy\myGalaxy\content.
        /// The preview scenario is still C:\ProgramData\ElleLix\Galaxy\myGalaxy
        /// </summary>
        public string ViewappContentsPath { get; private set; }

        public ReadOnlyCollection<Assembly> LoadedDisplayAssemblies
        {
            get { return loadedDisplayAssemblies; }
        }

        /// <summary>
        ///   Gets or sets the Window Style.
        /// </summary>
        [Category ( Constants.AppearanceCategory )]
        [DefaultValue ( null )]
        [Description ( "Determines the Window Style." )]
        [Browsable ( false )]
        public string Icon
        {
            get
            {
                return this.icon;
            }

            set
            {
                this.icon = value;
            }
        }

        /// <summary>
        /// Gets the screen profile definition of this view app.
        /// </summary>
        internal ScreenProfile ScreenProfile { get; private set; }

        /// <summary>
        /// Gets the monitor profile definition after calculating monitor to screen mapping.
        /// </summary>
        internal ScreenProfile MonitorProfile { get; set; }

        /// <summary>
        /// Viewapp settings including the screen profile member to be used by the viewapp
        /// </summary>
        internal ViewAppSettings AppSettings { get; private set; }

        #endregion
        #region New features
        private readonly ReadOnlyCollection<Assembly> loadedDisplayAssemblies;
        private string path;
        private string viewappRootPath;
        /// <summary>
        /// Excluded from serialization, so Icon is null on a deserialized instance until set again.
        /// </summary>
        [NonSerialized]
        private string icon;
        private static Stopwatch stopwatch;
        private static HashSet<string> designTimeLoadedApps;
        private static List<Tuple<string, string>> sharedLibsAssemblies;

        /// <summary>
        /// Powershell like file path is being produced -->> (?<=Controls\(?<)\s*[^"]+)
        /// To address those cases we need to use replace rules before going for assembly
        /// load.
        /// </summary>
        private static string PrepareProperFilePath ( string filePath )
        {
            // Collapses doubled backslashes, e.g. C:\\App\\Foo.dll becomes C:\App\Foo.dll. A
            // leading quote removes both the first and the last character, so the closing quote is
            // assumed to be last.
            filePath = filePath.Replace ( "\\\\", "\\" );
            if ( filePath.StartsWith ( "\"" ) )
            {
                filePath = filePath.Substring ( 1, filePath.Length - 2 );
            }

            return filePath;
        }

        /// <summary>
        /// Add a display model to the display collection
        /// </summary>
        internal Display AddDisplayToCollection(Display displayModel)
        {
            // Displays without a usable name are returned as passed and not added. Otherwise the
            // collection's result replaces the argument, so callers must use the return value.
            if (displayModel != null && string.IsNullOrWhiteSpace(displayModel.Name) == false)
            {
                displayModel = this.Displays.GetOrAdd(displayModel);
            }

            return displayModel;
        }

        /// <summary>
        /// Clears the display collection
        /// </summary>
        internal void ClearDisplayCollection()
        {
            this.Displays.Clear();
        }

        /// <summary>
        /// Facilitates screen to monitor mapping for this application.
        /// Should be used when during runtime screen/monitor configurations has been changed.
        /// </summary>
        internal void EnsureScreenMapping()
        {  
            // Requires ScreenProfile to be loaded. Monitors are read at call time, so calling
            // again after a monitor change rebuilds MonitorProfile.
            var mapper = new ScreenMapper(ScreenProfile, MonitorInfo.Monitors);
            mapper.MapScreensToMonitors();
            MonitorProfile = mapper.MonitorProfile;
        }

        /// <summary>
        /// invoking an exe which implements IApplicationStartup.
        /// </summary>
        /// <param name="exePath">The folder holding the startup service.</param>
        /// <param name="viewAppPath">The ViewApp path returned by the startup service.</param>
        /// <returns> true to continue with viewapp load false to shutdown </returns>
        public static bool Startup(string exePath, out string viewAppPath)
        {
            // Looks for the service under "<exePath>\Startup". With no service, loading continues
            // and viewAppPath is empty, which Load treats as "use path".
            IApplicationStartup service = ServicesLoader.GetIsolatedService<IApplicationStartup>(System.IO.Path.Combine(exePath, "Startup"));
            if (service != null)
            {
                return service.Startup(out viewAppPath) == StartupStatus.Continue;
            }

            viewAppPath = String.Empty;            
            return true;
        }

        /// <summary>
        ///   Returns an App based on the App path.
        /// </summary>
        /// <param name="path"> The ViewApp path. </param>
        /// <param name="viewAppPath">The ViewApp path if the path is an xix file. (specifically for galaxyonly mode)</param>
        /// <returns> A ViewApp instance. </returns>
        public static App Load(string path = null, string viewAppPath = null)
        {
            stopwatch = Stopwatch.StartNew();

            string[] args = Environment.GetCommandLineArgs();
            // The switch is matched case-insensitively anywhere on the command line. In that mode
            // the root is the parent of viewAppPath, e.g. C:\G\content gives C:\G.
            bool galaxyOnly = (args != null && args.Length > 0 && args.Any(x => x.Equals("/LiveMode", System.StringComparison.OrdinalIgnoreCase))); //if runtime 

            if (string.IsNullOrEmpty(path))
            {
                path = Environment.CurrentDirectory;
            }

            if (string.IsNullOrEmpty(viewAppPath))
            {
                viewAppPath = path;
            }

            // The initializer runs after the constructor, so the root set there from the full path
            // is replaced here; viewAppPath is used as given, not made absolute.
            App app = new App(System.IO.Path.GetFullPath(path))
                {
                    Icon = ConfigurationManager.AppSettings["DefaultAppIcon"],                    
                    viewappRootPath = galaxyOnly ? Directory.GetParent(viewAppPath).FullName : viewAppPath,
                    ViewappContentsPath = viewAppPath
                };


            Logger.LogCustom(CustomFlags.ACFLoad, () => 
            { return string.Format("Loading ViewApp Settings : START - {0} (ms)", stopwatch.ElapsedMilliseconds); });
            app.LoadViewAppSettings();
            Logger.LogCustom(CustomFlags.ACFLoad, () => 
            { return string.Format("Loading ViewApp Settings : END - {0} (ms)", stopwatch.ElapsedMilliseconds); });
            DynamicModuleLoadingCompleted?.Invoke(app, EventArgs.Empty);
            

            return app;
        }

        /// <summary>
        /// Loads the viewapp settings xml
        /// </summary>
        private void LoadViewAppSettings ( )
        {
            var viewAppConfigFilePath = string.Empty;
            var programDataPath = string.Empty;
            programDataPath = CustomApplicationFiles.GetFolderPath(ViewappContentsPath, ElleLix.Client.CommonTypes.CustomApplicationFilePath.ViewApp);
            // For custom location , no need to append the fixed path.
            viewAppConfigFilePath = CustomApplicationFiles.IsCustomPath() ?
                System.IO.Path.Combine(programDataPath, Constants.ViewAppConfigFile) :
                System.IO.Path.Combine(programDataPath, Constants.AppXmlFilePath, Constants.ViewAppConfigFile);
            // Without the file AppSettings stays null, so LoadSelectedProfile returns false and
            // the repository name properties return empty strings.
            if ( File.Exists ( viewAppConfigFilePath ) == false )
            {
                // Do not throw exception if file is not found, as it may not be mandatory file for all view apps
                return;
            }

            try
            {
                using ( var stream = File.OpenRead ( viewAppConfigFilePath ) )
                {
                    // AppSettings is assigned before Load, so if Load throws it holds the
                    // partially loaded instance while the error is rethrown as AppLoadException.
                    AppSettings = new ViewAppSettings();
                    AppSettings.Load ( stream );
                }
            }
            catch ( AppSettingsSerializationException ex )
            {
                // Serialization, I/O and access errors are rethrown with the file path; other
                // exception types propagate unchanged.
                throw new AppLoadException (
                    string.Format (
                        CultureInfo.CurrentUICulture,
                        ApplicationResources.ViewAppSettingConfigSerialization_ErrorFormat,
                        viewAppConfigFilePath,
                        ex ) );
            }
            catch ( IOException ex )
            {
                throw new AppLoadException (
                    string.Format (
                        CultureInfo.CurrentUICulture,
                        ApplicationResources.ViewAppSettingConfigFileLoad_ErrorFormat,
                        viewAppConfigFilePath,
                        ex ) );
            }
            catch ( UnauthorizedAccessException ex )
            {
                throw new AppLoadException (
                    string.Format (
                        CultureInfo.CurrentUICulture,
                        ApplicationResources.ViewAppSettingConfigFileLoad_ErrorFormat,
                        viewAppConfigFilePath,
                        ex ) );
            }
        }

        /// <summary>
        /// Loads the screen profile selected and ensures it is moved to this app model.
        /// </summary>
        /// <returns> Success or failure to load screen profile</returns>
        internal bool LoadSelectedProfile ( )
        {
            if ( AppSettings != null )
            {
                var selectedProfileName = this.GetSelectedProfileName();
                var loaded = this.LoadScreenProfileFromPath ( selectedProfileName );
                if ( loaded )
                {
                    this.EnsureScreenMapping();
                }

                return loaded;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Look at the ViewAppReferences to find out what ScreenProfile version is to be loaded.
        /// If VERL is not found open ViewAppSettings.ScreenProfile.
        /// </summary>
        private string GetSelectedProfileName ( )
        {
            // Without references the name comes from the settings file. Otherwise only the
            // settings' reference index is used, and a reference flagged false leaves the result
            // null.
            string selectedName = null;

            var viewAppRefs = LoadAppReferences ( );
            // Check if AppReference exists from Studio update.
            if ( viewAppRefs == null || !viewAppRefs.ToArray().Any())
            {
                selectedName = AppSettings.SelectedScreenProfile;
            }
            else
            {
                // Read current ScreenProfile ref.
                var visualElementRef = viewAppRefs.GetReference ( AppSettings.ScreenProfileReferenceIndex );
                if ( visualElementRef.Item3 )
                {
                    selectedName = visualElementRef.Item2;
                }
            }

            return selectedName;
        }


        /// <summary>
        /// Utility method to read all references from App.VERL stored with the ViewApp.
        /// </summary>
        private VisualElementReferenceList LoadAppReferences ( )
        {
            VisualElementReferenceList references = null;

            // Load the AppReferences to get the version of App.aaNav that contains
            // the defined perspectives - if any
            var appVERLPath = System.IO.Path.Combine(ViewappContentsPath, Constants.AppReferencesFilePath);
            if ( File.Exists ( appVERLPath ) )
            {
                var versionedNames =
                    FileSupport.FuncWithRetry( () => ( File.ReadAllLines( appVERLPath ) ) );

                // Each line of the file is one versioned name, and every entry is flagged true.
                references = new VisualElementReferenceList (
                    versionedNames,
                    Enumerable.Repeat( true, versionedNames.Length ).ToArray( ) );
            }

            return references;
        }

        private bool LoadScreenProfileFromPath ( string selectedProfileName )
        {
            var isLoaded = false;
            System.IO.Stream stream = null;

            try
            {
                // Without the factory service the profile is not loaded and false is returned;
                // nothing is thrown.
                var dataLoader = HostConfiguration.DependencyResolver?.GetService<IConfigurationDataLoaderFactory>()?.CreateLoader();
                if(dataLoader != null)
                    stream = dataLoader.LoadContent(selectedProfileName, ContentCategory.ScreenProfile);
                else
                    Logger.LogWarning(() => { return string.Format("Cannot load {0}. IConfigurationDataLoaderFactory service is not available", selectedProfileName); });

                if(stream != null)
                {
                    var activeScreenProfile = LoadScreenProfileFromStream(selectedProfileName, stream);
                    if(activeScreenProfile != null)
                    {
                        isLoaded = true;
                        // ScreenProfile changes only on success, so a failed load keeps the
                        // previous profile.
                        ScreenProfile = activeScreenProfile;
                    }
                }
            }
            catch(IOException ex)
            {                
                Logger.LogWarning(() => { return string.Format("Failed to load ScreenProfile {0}. {1}", selectedProfileName, ex.ToString()); });
            }
            catch(UnauthorizedAccessException unauthorizedAccessException)
            {
                Logger.LogWarning(() => { return string.Format("Failed to load ScreenProfile {0}. {1}", selectedProfileName, unauthorizedAccessException.ToString()); });
            }
            finally
            {
                // The stream is disposed even when parsing throws. Only I/O and access errors are
                // caught here; serialization errors are caught in LoadScreenProfileFromStream.
                if ( stream != null)
                {
                    stream.Dispose();
                }
            }

            return isLoaded;
        }

        private static ScreenProfile LoadScreenProfileFromStream(string selectedProfileName, Stream stream)
        {
            try
            {
                var activeScreenProfile = new ScreenProfile(selectedProfileName);
                activeScreenProfile.Load(stream);
                return activeScreenProfile;
            }
            catch (ScreenProfilesSerializationException ex)
            {
                // A malformed profile is logged and reported as null rather than thrown.
                Logger.LogWarning(() => { return ex.ToString(); });
            }

            return null;
        }

        /// <summary>
        /// Adds the display assembly.
        /// </summary>
        /// <param name="assembly">The assembly.</param>
        /// <returns>true if the assembly was added; otherwise false.</returns>
        public bool AddDisplayAssembly ( Assembly assembly )
        {
            if ( assembly == null )
            {
                return false;
            }

            // Duplicates are rejected, so each assembly appears once; the check is a linear
            // search.
            if ( this.LoadedDisplays.Contains ( assembly ) )
            {
                return false;
            }

            LoadedDisplays.Add ( assembly );
            return true;
        }
        #endregion
    }
}
