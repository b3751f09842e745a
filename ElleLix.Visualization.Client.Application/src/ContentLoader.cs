/*
 * Resolves layout names into ContentInfo objects that bundle a parsed layout, its navigation model
 * and its content container. Requests enter through GetContent or LoadLayout, which map a dotted
 * display name to its defining layout and owning object. In preview mode the layout is read from
 * loose files under the view app root; otherwise it comes from a single blob supplied by the
 * configuration data loader. Both paths parse the visual part into a Layout, build a container and
 * hand it to the navigation service, and LoadLayout's finally block then links these parts
 * together. Many load failures are logged and surface as a null result.
 */
using ElleLix.Client.CommonTypes;
using ElleLix.Client.Navigation;
using ElleLix.Client.MEFHelper;
using ElleLix.Client.ViewApp.CommonTypes;
using ElleLix.Diagnostics;
using ElleLix.Visualization.Client.Application.Service.Support;
using ElleLix.Visualization.Client.Application.View;
using ElleLix.Visualization.Client.Common;
using ElleLix.Visualization.Layout.Model;
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using ElleLix.Client.HostConfig;
using ElleLix.Client.HostContracts;
using ElleLix.Visualization.LayoutsMetadata;

namespace ElleLix.Visualization.Client.Application
{
    public sealed class ContentLoader : IContentLoader
    {
        /// <summary>
        /// Formats root, folder, name and extension into a backslash-separated path, e.g. root,
        /// "Layout", "Main", "xml" gives root\Layout\Main.xml.
        /// </summary>
        private const string FilePathFormat = @"{0}\{1}\{2}.{3}";
        private const string Dot = ".";
        private readonly View.App app;
        /// <summary>
        /// Passed to every container Load call and stamped onto each layout GetContent returns;
        /// false unless the two-argument constructor sets it.
        /// </summary>
        private bool loadMinimalVersion;

        public ContentLoader(View.App app)
        {
            this.app = app;
        }

        public ContentLoader(View.App app, bool loadMinimalVersion)
        {
            this.app = app;
            this.loadMinimalVersion = loadMinimalVersion;
        }

        /// <summary>
        /// Loads a given layout.
        /// </summary>
        /// <param name="name"> Name of the layout.</param>
        /// <returns>Content information including visual and navigation information.</returns>
        public ContentInfo LoadLayout(string name)
        {
            return LoadLayout(name,string.Empty);
        }

        /// <summary>
        /// When the display name has a dot, the part before the first dot becomes the owning object
        /// if none is given, and the content provider's defining layout name replaces the layout
        /// name. For example, "Pump1.Faceplate" loads the layout the provider maps it to, owned by
        /// "Pump1". IO, access and layout serialization errors are logged and give null; other
        /// exceptions propagate.
        /// </summary>
        public ContentInfo LoadLayout(string name, string owningObject)
        {
            ContentInfo contentInfo = null;
            string TopLevelLayoutName = string.Empty;

            try
            {
                var displayName = TopLevelLayoutName = CommonHelper.GetDisplayNameFromPath(name);
                var layoutName = name;
                if (displayName.Contains(Dot))
                {
                    // A null ContentProvider yields a null name, which the empty check below turns
                    // into a null result.
                    var definingLayoutName =
                        app.ContentProvider?.GetDefiningLayoutName(displayName);

                    TopLevelLayoutName = definingLayoutName;
                    layoutName = definingLayoutName;

                    // A caller-supplied owning object wins over the one taken from the name.
                    if (string.IsNullOrEmpty(owningObject))
                    {
                        var nameParts = displayName.Split('.');
                        if (nameParts != null && nameParts.Length > 1)
                        {
                            owningObject = nameParts[0];
                        }
                    }
                }

                if (string.IsNullOrEmpty(layoutName))
                {
                    // Returning here still runs the finally block, but contentInfo is null so
                    // nothing is linked.
                    return null;
                }

                if (app.IsInPreviewMode)
                {
                    //handle preview scenario
                    contentInfo = LoadLayoutFromFile(layoutName, owningObject, displayName);
                }
                else
                {
                    // A missing resolver, factory or loader leaves configDataLoader null, so the
                    // layout is not loaded and only a warning is logged.
                    var configurationLoaderFactory = HostConfiguration.DependencyResolver?.GetService<IConfigurationDataLoaderFactory>();
                    var configDataLoader = configurationLoaderFactory?.CreateLoader();
                    if (configDataLoader != null)
                    {
                        contentInfo = LoadLayoutFromBlob(layoutName, configDataLoader, owningObject, displayName);
                    }
                    else
                    {
                        Logger.LogWarning(() => string.Format(@"Cannot load {0}. IConfigurationDataLoaderFactory service is not available", layoutName));
                    }
                }
            }
            catch (IOException ex)
            {
                Logger.LogWarning(() => string.Format(CultureInfo.InvariantCulture,
                    ApplicationResources.LayoutLoadException, name, ex.ToString()));
            }
            catch (UnauthorizedAccessException uaex)
            {
                Logger.LogWarning(() => string.Format(CultureInfo.InvariantCulture,
                    ApplicationResources.LayoutLoadException, name, uaex.ToString()));
            }
            catch (LayoutSerializationException ex)
            {
                Logger.LogWarning(() => string.Format(CultureInfo.InvariantCulture,
                    ApplicationResources.LayoutLoadException, name, ex.ToString()));
            }
            finally
            {
                // Runs only when a layout was produced; links the layout back to its container and
                // ContentInfo and records the defining name, which for a name without a dot is the
                // display name itself.
                if (contentInfo != null)
                {
                    contentInfo.Layout.ContentContainer = contentInfo.ContentContainer; //set top level content container on extracted users' layout model
                    contentInfo.Layout.LayoutContentInfo = contentInfo;
                    contentInfo.Layout.DefiningLayoutName = TopLevelLayoutName;
                    contentInfo.OwningObject = owningObject;
                }
            }

            return contentInfo;

        }

        /// <summary>
        /// Gets display content (Layout/Symbol/Sprite) from view app package.
        /// </summary>
        /// <param name="contentName"></param>
        /// <returns></returns>
        public ContentInfo GetContent(string contentName)
        {
            return GetContent(contentName, string.Empty);
        }

        /// <summary>
        /// Tries three sources in order: a display model the app already holds, a layout load for
        /// names without a pipe, and finally a placeholder ContentInfo built from the name alone.
        /// Throws for null or whitespace names.
        /// </summary>
        public ContentInfo GetContent(string contentName, string owningObject)
        {
            ThrowHelper.ThrowIfArgumentNullOrWhiteSpace(contentName, nameof(contentName));
            var displayModel = app.GetDisplayModel(CommonHelper.GetDisplayNameFromPath(contentName));
            if (displayModel != null)
            {
                return new ContentInfo(displayModel);
            }

            if (!contentName.Contains("|"))
            {
                var content = LoadLayout(contentName, owningObject);
                if (content != null)
                {
                    // Only layouts loaded here get the minimal-version flag; display models and
                    // placeholders do not.
                    content.IsMinimalVersion = loadMinimalVersion;
                    return content;
                }
            }
            return new ContentInfo(contentName, false);
        }

        /// <summary>
        /// Never returns null: a failed load gives a ContentInfo built from the name with the flag
        /// set to true, unlike GetContent's false.
        /// </summary>
        public ContentInfo GetTopLevelLayoutInfo(string layoutName)
        {
            var contentInfo = LoadLayout(layoutName);
            return contentInfo != null ? contentInfo : new ContentInfo(layoutName, true);
        }

        //When running from config tools, it loads from file for preview purpose
        private ContentInfo LoadLayoutFromFile(string name, string owningObject, string displayName)
        {
            // The reference list file is optional; without it the layout loads with a null
            // reference list. Each reference line is paired with a true flag.
            VisualElementReferenceList referencesList = null;

            var verlPath = string.Format(CultureInfo.InvariantCulture, FilePathFormat, app.ViewAppRootPath,
                "Layout", name, "aaVERL");

            if (File.Exists(verlPath))
            {
                var value = FileSupport.FuncWithRetry(() => File.ReadAllLines(verlPath));

                referencesList = new VisualElementReferenceList(value, Enumerable.Repeat(true, value.Length).ToArray());
            }

            var layoutPath = string.Format(CultureInfo.InvariantCulture, FilePathFormat, app.ViewAppRootPath,
                "Layout", name, "xml");

            // Returns null when the layout xml is missing, even if the reference file exists.
            if (File.Exists(layoutPath))
            {
                Layout.Model.Layout layout;
                using (var fs = FileSupport.FuncWithRetry(() => File.OpenRead(layoutPath)))
                {
                    layout = new Layout.Model.Layout
                    {
                        Name = displayName
                    };
                    layout.Load(fs, referencesList);
                }
                // The container comes from the .aaNav file beside the layout; it is null if that
                // file cannot be read or parsed, and the navigation model is then built with a
                // null container.
                var container = LoadContentContainer(Path.Combine(app.ViewAppRootPath, "Layout", name + ".aaNav"), owningObject, false, loadMinimalVersion);

                var navModel = LoadLayoutNavigationModelFromFile(name, container);

                return new ContentInfo(layout, navModel, container);
            }
            return null;
        }


        /// <summary>
        /// Takes reference entries from LayoutMetadataCache rather than from a file, then parses
        /// one blob holding all parts of the layout.
        /// </summary>
        private ContentInfo LoadLayoutFromBlob(string name, IConfigurationDataLoader loader, string owningObject,
            string displayName)
        {
            ElleLix.Visualization.Client.Common.VisualElementReferenceList referencesList = null;
            var verl = LayoutMetadataCache.GetVerl(name);
            if (verl != null)
            {
                referencesList = new VisualElementReferenceList(verl.ToArray(), Enumerable.Repeat(true, verl.Count()).ToArray());
            }

            using (var ms = loader.LoadContent(name, ContentCategory.Layout))
            {
                if (ms == null || ms.Length < 2) // minimal version of visual layout (layout + container) cannot be less than 2 bytes
                    return null;
                byte[] visualPortionBytes;
                byte[] navPortionBytes;
                byte[] contentContainerPortionBytes;
                // Splits the blob into visual, navigation and container portions; the container
                // and navigation portions are each skipped below when null.
                LayoutSerializer.LoadBlobs(ms, out visualPortionBytes, out navPortionBytes,
                    out contentContainerPortionBytes);

                var layout = new Layout.Model.Layout
                {
                    Name = displayName
                };
                using (var layoutMemStream = new MemoryStream(visualPortionBytes))
                {
                    layout.Load(layoutMemStream, referencesList);
                }

                IContentContainer container = null;
                // A container failure is logged and the container disposed and dropped, so the
                // layout still loads without one.
                if (contentContainerPortionBytes != null)
                {
                    try
                    {
                        container = HostConfiguration.DependencyResolver.GetService<IContentContainerFactory>()
                            .CreateContentContainer();
                        
                        container.SetOwningObject(owningObject);
                        using (var containerMemStream = new MemoryStream(contentContainerPortionBytes))
                        {
                            container.Load(containerMemStream, loadMinimalVersion);
                        }

                    }
                    catch (Exception ex)
                    {
                        Logger.LogError(
                            () =>
                                string.Format(
                                    "Error occured while loading content container.{0}", ex.ToString()));
                        container?.Dispose();
                        container = null;
                    }
                }

                var navModel = navPortionBytes != null ? LoadLayoutNavigationModelFromBlob(name, navPortionBytes,referencesList, container) : null;
                return new ContentInfo(layout, navModel, container);
            }
        }

        //from blob
        private NavigationModel LoadLayoutNavigationModelFromBlob(string name, byte[] navBlob,
            IVisualElementReferenceList references, IContentContainer container)
        {
            // Without the navigation service registered on the app, no navigation model is built
            // and the layout loads with null navigation.
            var navClient = app.GetService(typeof(INavigationClientExtension)) as INavigationClientExtension;
            if (navClient == null)
            {
                return null;
            }

            try
            {
                // A NavigationException is logged and yields null; other exceptions propagate.
                return navClient.LoadNavigationModel(name, navBlob, references, container);
            }
            catch (NavigationException navEx)
            {
                Logger.LogWarning(() => string.Format("Failed to load layout '{0}'. {1}", name, navEx.ToString()));
            }
            return null;
        }

        //from file
        private NavigationModel LoadLayoutNavigationModelFromFile(string layoutName, IContentContainer container)
        {
            var navClient = app.GetService(typeof(INavigationClientExtension)) as INavigationClientExtension;
            if (navClient == null)
            {
                return null;
            }
            // This file is read by path here, while LoadLayoutFromFile reads the same file
            // separately for the container.
            var navigationFilePath = Path.Combine(app.ViewAppRootPath,
                "Layout", layoutName + ".aaNav");
            try
            {
                return navClient.LoadNavigationModel(navigationFilePath, container);
            }
            catch (NavigationException navEx)
            {
                Logger.LogWarning(() => navEx.ToString());
            }
            return null;
        }

        /// <summary>
        /// Loads a content container from a navigation file.
        /// </summary>
        /// <param name="navFilePath"></param>
        /// <returns></returns>
        internal static IContentContainer LoadContentContainer(string navFilePath, string owningObject, bool isViewappContainer = false, bool loadMinimalversion = false)
        {
            // Returns an empty, unloaded container when the nav file is missing (its owning object
            // not set), a loaded container on success, and null after any read or parse error.
            var factory = HostConfiguration.DependencyResolver.GetService<IContentContainerFactory>();
            var container = !isViewappContainer ? factory.CreateContentContainer() : factory.CreateViewappContentContainer();
            if (!File.Exists(navFilePath))
            {
                return container;
            }
            container.SetOwningObject(owningObject);

            try
            {
                byte[] buffer = null;
                try
                {
                    // If either caught exception occurs, buffer stays null. The MemoryStream
                    // constructor then throws, and the outer catch disposes the container and
                    // returns null.
                    buffer = FileSupport.FuncWithRetry(() => File.ReadAllBytes(navFilePath));
                }
                catch (PathTooLongException pathEx)
                {
                    Logger.LogWarning(() => pathEx.ToString());
                }
                catch (UnauthorizedAccessException unEx)
                {
                    Logger.LogWarning(() => unEx.ToString());
                }

                // The file holds two sections, each prefixed by an Int32 length, followed by the
                // container data. With lengths 10 and 4, the container starts at byte 4+10+4+4 =
                // 22; a 22-byte file ends there and the container is returned unloaded.
                using (BinaryReader reader = new BinaryReader(new MemoryStream(buffer)))
                {
                    int firstSectionLength = reader.ReadInt32();
                    reader.BaseStream.Seek(firstSectionLength, SeekOrigin.Current);

                    var length = reader.ReadInt32();
                    reader.BaseStream.Position = reader.BaseStream.Seek(length, SeekOrigin.Current);

                    if (reader.BaseStream.Position != reader.BaseStream.Length)
                    {
                        container.Load(reader.BaseStream, loadMinimalversion);
                    }
                    return container;
                }
            }
            catch (Exception navEx)
            {
                Logger.LogWarning(() => navEx.ToString());
                container.Dispose();
            }
            return null;
        }
    }
}
