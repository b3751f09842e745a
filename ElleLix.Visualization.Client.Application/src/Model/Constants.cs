namespace ElleLix.Visualization.Client.Application.Model
{
    using System.Diagnostics.CodeAnalysis;

    /// <summary>
    ///   Contains string and number constants utilized by the ElleLix ViewApp Framework.
    /// </summary>
    public sealed class Constants
    {
        /// <summary>
        /// Application initializer invoke method name.
        /// </summary>
        public const string AppInitializerMethodInvoke = "Initialize";

        /// <summary>
        /// Interface name for Application Initializer instance
        /// </summary>
        public const string IVisualizationAppInitializerName = "IVisualizationAppInitializer";

        /// <summary>
        ///   Defines the max tabs for the runtime tab strip.
        /// </summary>
        public const int MaxTabs = 99;

        /// <summary>
        ///   Name of the category associated with properties created to define appearance for
        ///   a specific object. This category is associated with the object(s) selected in all edit
        ///   mode. For example, the fill color of an object such as a rectangle or an ellipse
        ///   associated with an object is a property of category Appearance.
        /// </summary>
        public const string AppearanceCategory = "Appearance";

        /// <summary>
        ///   Name of the default category associated with the object(s) selected.
        /// </summary>
        public const string GeneralCategory = "General";

        /// <summary>
        ///   Name of the category associated with the properties associated with the size of
        ///   an object(s) selected.
        /// </summary>
        public const string SizeCategory = "Size";

        /// <summary>
        ///   Name of the category associated with the properties associated with the location of an
        ///   object(s) selected.
        /// </summary>
        public const string LocationCategory = "Location";

        /// <summary>
        ///   Name of the category associated with the margins for the object(s) selected.
        /// </summary>
        public const string MarginCategory = "Margin";

        /// <summary>
        ///   Name of the category associated with the size constraints of an object(s)
        ///   selected.
        /// </summary>
        public const string SizeConstraintsCategory = "Size Constraints";

        /// <summary>
        ///   Name of the default category in context sharing mode associated with the
        ///   object(s) selected.
        /// </summary>
        public const string ContextSharingCategory = "Context";

        /// <summary>
        ///   Name of the default category in object navigation(url) create mode associated with
        ///   the object(s) selected.
        /// </summary>
        public const string NavigationCategory = "Navigation";

        /// <summary>
        ///   The path separator.
        /// </summary>
        public const char PathSeparator = '\\';

        /// <summary>
        /// Ensures that the calculated area is at least 1 pixel.
        /// </summary>
        public const double ThresholdSplitPercentage = 0.0001;

        /// <summary>
        /// The default pane name.
        /// </summary>
        public const string DefaultPaneName = "Pane";

        /// <summary>
        /// The content folder name.
        /// </summary>
        public const string Content = "Content";

        /// <summary>
        /// The controls folder name.
        /// </summary>
        public const string Controls = "Controls";

        /// <summary>
        /// The scriptlib folder name.
        /// </summary>
        public const string ScriptLibs = "ScriptLibs";

        /// <summary>
        /// The acfsharedlibs folder name.
        /// </summary>
        public const string AcfSharedLibs = "AcfSharedLibs";

        /// <summary>
        /// The sharedlibs folder name.
        /// </summary>
        public const string SharedLibs = "SharedLibs";

        /// <summary>
        /// The dot dll.
        /// </summary>
        public const string DotDll = ".dll";

        /// <summary>
        /// The services.
        /// </summary>
        public const string Services = "Services";

        /// <summary>
        /// Preview folder
        /// </summary>
        public const string Preview = "Preview";

        /// <summary>
        /// Assemblies that are used by ViewApp fx.
        /// </summary>
        public const string ViewAppFramework = "ViewAppFramework";

        /// <summary>
        /// Application metadata
        /// </summary>
        public const string SharedLibDllAppMetadataFile = "AppAssemblyDetails.txt";

        /// <summary>
        /// Field seperator in a fully qualified name
        /// </summary>
        public const string QualifiedNameSeparator = "::";
        /// <summary>
        /// Layout folder name
        /// </summary>
        public const string Layout = "Layout";

        /// <summary>
        /// Wildcard for all dll files
        /// </summary>
        public const string StarDotDll = "*.dll";

        /// <summary>
        /// Margin Attribute name
        /// </summary>
        public const string Margin = "@Margin";

        /// <summary>
        /// Workspaces store attributes
        /// </summary>
        public const string WORKSPACESFILE = "Workspaces.xml";
        /// <summary>
        /// These are names stored in files, so after a rename they no longer match files written
        /// with the old value.
        /// </summary>
        public const string WORKSPACES = "Workspaces";
        public const string WORKSPACE = "Workspace";
        public const string NAME = "Name";
        public const string ReferenceIndex = "ReferenceIndex";
        public const string MONITOR = "Monitor";
        public const string SHOWATSTARTUP = "ShowAtStartup";
        public const string DEFAULTDISPLAY = "DefaultDisplay";
        public const string PANE = "Pane";
        public const string DISPLAY = "Display";
        public const string BACKGROUND = "Background";
        public const string REPOSITORYNAME = "RepositoryName";
        /// <summary>
        /// Kept in upper case like its neighbours; the suppression covers only the casing rule.
        /// </summary>
        [SuppressMessage("Microsoft.Naming", "CA1709:IdentifiersShouldBeCasedCorrectly", MessageId = "REPOSITORYNODENAME")]
        public const string REPOSITORYNODENAME = "RepositoryNodeName";

        /// <summary>
        /// Monitor value if no monitor is chosen
        /// </summary>
        public const int NoMonitorDefined = -1;

        /// <summary>
        /// Minimum value we expect for monitor index
        /// </summary>
        public const int MonitorMin = 1;

        /// <summary>
        /// Maximum value we expect for monitor index
        /// </summary>
        public const int MonitorMax = 100;

        /// <summary>
        /// Opacity amount that will be used when a pane is selected
        /// </summary>
        public const double SelectedPaneOpacity = 0.5;

        /// <summary>
        /// Opacity amount that will be used when a pane is unselected
        /// </summary>
        public const double FullOpacity = 1.0;

        public const string ViewAppDisplaysFile = "ViewAppDisplays.xml";
        /// <summary>
        /// "aa" is the XML prefix written literally into the "aa:Display..." names below; changing
        /// it without them breaks the match between prefix and names.
        /// </summary>
        public const string ElleLix = "aa";
        public const string DisplayName = "Display.Name";
        public const string ContentType = "Display.ContentType";
        /// <summary>
        /// The "p2" prefix is part of the value and is not built from the ElleLix prefix.
        /// </summary>
        public const string OwningObject = "p2:DisplayBinding.OwningObject";
        public const string IsRecomposeRequired = "aa:Display.IsRecomposeRequired";
        public const string ElleLixContentType = "aa:Display.ContentType";
        public const string ElleLixContextGroup = "aa:Display.ContextGroup";
        public const string ElleLixDisplayName = "aa:Display.Name";
        /// <summary>
        /// Full clr-namespace mappings; the assembly part must name the assembly that holds these
        /// types, or XAML type resolution fails.
        /// </summary>
        public const string ModelNamespace = "clr-namespace:ElleLix.Visualization.Client.Application.Model;assembly=ElleLix.Visualization.Client.Application";
        public const string ModelCollectionsNamespace = "clr-namespace:ElleLix.Visualization.Client.Application.Model.Collections;assembly=ElleLix.Visualization.Client.Application";
        public const string XamlQualifiedName = "xmlns:x";
        public const string XamlNamespace = "http://schemas.microsoft.com/winfx/2006/xaml";
        /// <summary>
        /// The reserved namespace for xmlns declarations, needed when prefix declarations are added
        /// as attributes through XML APIs.
        /// </summary>
        public const string XamlUri = "http://www.w3.org/2000/xmlns/";
        public const string XamlPresentationNamespace = "http://schemas.microsoft.com/winfx/2006/xaml/presentation";
        public const string ViewNamespace = "ElleLix.Visualization.Client.Application.View";
        public const string EllelixCollectionPrefix = "aac";
        public const string Xmlns = "xmlns";
        public const string AppDisplays = "App.Displays";
        public const string App = "App";
        public const string ContextType = "ContextType";
        public const string ContextScope = "ContextScope";
        public const string AppConfigurationXmlFile = "AppConfiguration.xml";
        public const string Application = "Application";
        public const string FrameFileExtension = ".frame";
        public const string ScreenElementName = "Screen";
        public const string StartupScreens = "StartupScreens";
        /// <summary>
        /// Relative format; for a profile named "Main" it yields "Screens\Main.xml".
        /// </summary>
        public const string SelectedScreenProfileFilePathFormat = @"Screens\{0}.xml";
        /// <summary>
        /// The trailing backslash is part of the value; combined with ViewAppConfigFile it yields
        /// "ViewApp\ViewAppSettings.Config" under the content folder.
        /// </summary>
        public const string AppXmlFilePath = @"ViewApp\";
        public const string ViewAppConfigFile = "ViewAppSettings.Config";
        /// <summary>
        /// Relative to ViewappContentsPath; LoadAppReferences reads one versioned name per line
        /// from this file.
        /// </summary>
        public const string AppReferencesFilePath = @"ViewApp\App.aaVERL";
        public const string SelectedScreenProfileNodeName = "ScreenProfile";
        public const string AppNavigationFilePath = @"ViewApp\App.aaNav";
        public const string SymbolCategory = "Symbol";
        /// <summary>
        /// "Layout" here is a category value; it equals the Layout folder constant but is a
        /// separate constant.
        /// </summary>
        public const string LayoutCategory = "Layout";
    }
}
