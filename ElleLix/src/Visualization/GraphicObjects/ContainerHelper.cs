/*
 * Wraps one display or symbol graphic container so it can be loaded, saved, sized, compiled and
 * indexed outside any UI. The constructor reads galaxy paths, locales and element-style data from
 * the package host, registers galaxy graphics and configuration proxies in a service manager, and
 * builds the container host and the container. It then gives the container an off-screen Graphics
 * for measuring text and a script compiler. Load and LoadLinkedSymbol fill the container from a
 * stream and then reapply the default locale and the compiler, and Save writes it back. The
 * GenerateIds methods give each referenced element an index in a caller-owned list, and Dispose
 * releases what the constructor created.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using ElleLix.Configuration;
using ElleLix.Configuration.GalaxyGraphics;
using ElleLix.Configuration.Internal;
using ElleLix.Configuration.ObjectWizard;
using ElleLix.Core;
using ElleLix.Diagnostics;
using ElleLix.Visualization.GalaxyProxy;
using ElleLix.Visualization.GraphicLibrary;
using ElleLix.Visualization.GraphicLibrary.CommonControls;
using ElleLix.Visualization.GraphicLibraryInternal;

namespace ElleLix.Visualization.GraphicObjects
{
    /// <summary>
    /// Callers must call Dispose; it suppresses finalization, so the finalizer runs only for an
    /// instance that was never disposed.
    /// </summary>
    public class ContainerHelper : IDisposable
    {
        /// <summary>
        /// An aaDisplayGraphicContainer or an aaSymbolGraphicContainer, chosen by the constructor's
        /// type argument. The symbol-size methods cast it to aaSymbolGraphicContainer, so they need
        /// a symbol container.
        /// </summary>
        aaSymbolDisplayContainerBase m_container;
        /// <summary>
        /// The same compiler is handed to the container in the constructor and to its
        /// GraphicAttributeMgr after each successful load.
        /// </summary>
        aaExpressionClientScriptCompiler m_compiler;
        aaGraphicContainerHost m_containerHost;
        /// <summary>
        /// Carries the locale list and the default locale id that the container reads.
        /// </summary>
        aaSharedAmbientData m_sharedAmbientData;

        /// <summary>
        /// Locale configuration of the galaxy
        /// </summary>
        protected IGalaxyLocaleConfiguration m_galaxyLocaleConfig;

        /// <summary>
        /// Exists only to back m_graphics. It is disposed after m_graphics in Dispose.
        /// </summary>
        protected Bitmap m_bitmap;
        /// <summary>
        /// Drawing surface the container uses to measure strings (see MeasureStringGraphics).
        /// </summary>
        protected Graphics m_graphics;

        //aa - default, embedded content is loaded
        public ContainerHelper(string graphicName, string owningAutomationObjectName, aaContainerType type, IPrimitivePackageSite packageSite, bool bSavingGraphic, aaVisualElementReference[] embeddedVisualElementReferences) : this(graphicName, owningAutomationObjectName, type, packageSite, bSavingGraphic, embeddedVisualElementReferences, true)
        {
        }

        /// <summary>
        /// aa: The ElleLix Framework services manager
        /// </summary>
        protected aaServiceManager m_aaServiceMgr = new aaServiceManager();

        /// <summary>
        /// -1 means the galaxy has given no default yet. The constructor replaces any value of 0 or
        /// below with 1033.
        /// </summary>
        protected int m_defaultLCID = -1;

        /// <summary>
        /// Filled from the element-style XML in sizingModel before the container host is built,
        /// because the host takes it as an argument.
        /// </summary>
        aaGlobalNamedStyleCollectionInfo m_xmlParser = new aaGlobalNamedStyleCollectionInfo();

        /// <summary>
        /// packageSite must implement both IPrimitivePackageSiteSupport and
        /// IPrimitivePackageSiteInternal, and its host must implement IGalaxyInformation2, because
        /// the results of the as casts are used directly.
        /// </summary>
        public ContainerHelper(string graphicName, string owningAutomationObjectName, aaContainerType type, IPrimitivePackageSite packageSite, bool bSavingGraphic, aaVisualElementReference[] embeddedVisualElementReferences, bool loadEmbeddedContent)
        {
            IPrimitivePackageSiteSupport packageSupport = packageSite as IPrimitivePackageSiteSupport;
            object packageHost = packageSupport.GetPackageHost();

            IGalaxyInformation2 galaxyInformation = packageHost as IGalaxyInformation2;
            String sizingModel = String.Empty;
            // If the host lacks IGalaxyInformation2, sizingModel stays empty and that empty string
            // is what the style parser receives.
            if( galaxyInformation != null )
            {
                // Get the content from Graphic Element Styles
                sizingModel = galaxyInformation.GetElementStyleGalaxyData("{FDF2F223-C75C-41D2-942C-69B2D02980B9}");
            }

            // The Vendors path serves as the HTML widget folder and as the compiler's base folder.
            // The QScript library path is passed to the compiler twice, as the library script path
            // and as the scripts folder.
            string baseDir = galaxyInformation.GetPath("Vendors");
            string scriptsDir = galaxyInformation.GetPath("AddOns\\QScript2Lib");
            string quickScriptLibraryScriptPath = scriptsDir;

            // This is a type-level field, so every helper constructed afterwards overwrites it for
            // all widget controls.
            aaHtmlWidgetControl.m_GalaxyHtmlWidgetDir = baseDir;

            // With no locale configuration, no locale list is set and m_defaultLCID stays -1 until
            // the 1033 fallback below.
            m_galaxyLocaleConfig = galaxyInformation.GetIGalaxyLocalInformation();

            m_sharedAmbientData = new aaSharedAmbientData();

            if (m_galaxyLocaleConfig != null)
            {
                m_defaultLCID = m_galaxyLocaleConfig.DefaultLocaleId;

                ILocaleData[] localeData;
                int defaultLocaleId;
                // The out defaultLocaleId is read only in the fallback branch, which overwrites it
                // first.
                m_galaxyLocaleConfig.GetGalaxyLocales(out localeData, out defaultLocaleId);

                int[] localeIds = null;
                string[] fontNames = null;
                if (localeData != null && localeData.Length != 0)
                {
                    // These are parallel arrays: entry i of localeIds goes with entry i of
                    // fontNames.
                    localeIds = new int[localeData.Length];
                    fontNames = new string[localeData.Length];
                    for (int i = 0; i < localeData.Length; i++)
                    {
                        localeIds[i] = localeData[i].LocaleId;
                        fontNames[i] = localeData[i].FontName;
                    }
                }
                else
                {
                    // When the galaxy has no locales, the list becomes the installed default
                    // language with the font Arial. m_defaultLCID is not changed here.
                    defaultLocaleId = aaInstalledProductInfo.GetInTouchDefaultLanguageID();
                    localeIds = new int[1];
                    fontNames = new string[1];
                    localeIds[0] = defaultLocaleId;
                    fontNames[0] = "Arial";
                }
                m_sharedAmbientData.SetLocaleList(localeIds, fontNames);
            }

            IPrimitivePackageSiteInternal packageSiteInternal = packageSite as IPrimitivePackageSiteInternal;
            IGalaxyGraphics galaxyGraphics = packageSiteInternal.GetGalaxyGraphics() as IGalaxyGraphics;
            IaaGalaxyGraphics galgraphics = new aaElleLixGalaxyGraphicsProxy(galaxyGraphics);
            // This service is unregistered explicitly in Dispose before the manager itself is
            // disposed.
            m_aaServiceMgr.RegisterService(typeof(IaaGalaxyGraphics), galgraphics);

            // The configuration proxy is registered only when the host also implements
            // IGalaxyConfiguration.
            if (galaxyInformation is IGalaxyConfiguration)
            {
                IaaGalaxyConfiguration galaxyConfiguration = new aaElleLixConfigurationProxy(galaxyInformation);
                m_aaServiceMgr.RegisterService(typeof(IaaGalaxyConfiguration), galaxyConfiguration);
            }

            //aa - LOAD ELEMENT STYLES XML DATA
            m_xmlParser.LoadNamedStyleInfoList(sizingModel);

            // The host is built only after the services are registered and the styles are loaded,
            // because it receives both.
            m_containerHost = new aaGraphicContainerHost(m_aaServiceMgr, m_xmlParser);
            m_containerHost.SymbolName = graphicName;

            // Example: with no locale configuration the value is still -1, and a configuration
            // returning 0 also ends here, so either case becomes 1033.
            if (m_defaultLCID <= 0)
            {
                m_defaultLCID = 1033;
            }

            m_sharedAmbientData.DefaultLocaleId = m_defaultLCID;

            string typeName;
            // Any type other than Display builds a symbol container. typeName then prefixes the
            // element reference set below.
            if (type == aaContainerType.Display)
            {
                m_container = new aaDisplayGraphicContainer(m_containerHost, null as Control, aaDesignMode.Test, aaInitializationMode.Normal, m_sharedAmbientData);
                typeName = aaPackageSupport.DisplayTypeName;
            }
            else
            {
                m_container = new aaSymbolGraphicContainer(m_containerHost, null as Control, aaDesignMode.Test, aaInitializationMode.Normal, m_sharedAmbientData);
                typeName = aaPackageSupport.SymbolTypeName;
            }

            // With false, the container is told not to load its embedded content. The shorter
            // constructor passes true.
            m_container.LoadEmbeddedContent = loadEmbeddedContent;  // aa - lets the developer decide if embedded content should be loaded

            m_bitmap = new Bitmap(10, 10);
            m_graphics = Graphics.FromImage(m_bitmap);   // aa - Creates a new Graphics from the specified image.

            m_container.MeasureStringGraphics = m_graphics; // aa - measurements needed by the container
            m_container.HostingAssembly = aaHostingAssembly.GraphicPackage;
            m_container.LoadedFromGraphicPackage = true;
            m_container.SavingGraphic = bSavingGraphic;

            m_container.OwningObject = owningAutomationObjectName;

            // The reference has the form typeName:graphicName.
            m_container.VisualElementReference = typeName + ":" + graphicName;

            // The same array goes to the container and to the host's Initialize. LoadLinkedSymbol
            // later reads its first entry.
            m_container.EmbeddedVisualElementsIdMap = embeddedVisualElementReferences;

            m_containerHost.Initialize(embeddedVisualElementReferences, false);

            m_compiler = new aaExpressionClientScriptCompiler(quickScriptLibraryScriptPath, scriptsDir, baseDir);

            m_container.ExpressionClientScriptCompiler = m_compiler;
        }

        /// <summary>
        /// sizeMode is compared to "Fixed" ignoring case under the current culture, and any other
        /// value gives Auto. For example, "fixed" gives Fixed and "Stretch" gives Auto. sizeMode
        /// must not be null.
        /// </summary>
        public void SetSymbolSize(string sizeMode, int width, int height)
        {
            if (sizeMode.Equals("Fixed",StringComparison.CurrentCultureIgnoreCase))
            {
                (m_container as aaSymbolGraphicContainer).SizeMode = aaSizeMode.Fixed;
            }
            else
            {
                (m_container as aaSymbolGraphicContainer).SizeMode = aaSizeMode.Auto;
            }

            (m_container as aaSymbolGraphicContainer).Width = width;
            (m_container as aaSymbolGraphicContainer).Height = height;
        }

        /// <summary>
        /// This is the reverse of SetSymbolSize: Fixed maps to "Fixed" and every other mode maps to
        /// "Auto". Width and height are read back as stored.
        /// </summary>
        public void GetSymbolSize(out string sizeMode, out int width, out int height)
        {
            if ((m_container as aaSymbolGraphicContainer).SizeMode == aaSizeMode.Fixed)
            {
                sizeMode = "Fixed";
            }
            else
            {
                sizeMode = "Auto";
            }

            width = (m_container as aaSymbolGraphicContainer).Width;
            height = (m_container as aaSymbolGraphicContainer).Height;
        }

        /// <summary>
        /// Each field is nulled after it is disposed, so a second Dispose skips it.
        /// </summary>
        public void Dispose()
        {
            if (m_container != null)
            {
                m_container.Dispose();
                m_container = null;
            }

            if (m_sharedAmbientData != null)
            {
                m_sharedAmbientData.Dispose();
                m_sharedAmbientData = null;
            }

            if (m_xmlParser != null)
            {
                m_xmlParser.Dispose();
                m_xmlParser = null;
            }

            if (m_containerHost != null)
            {
                m_containerHost.Dispose();
                m_containerHost = null;
            }

            if (m_compiler != null)
            {
                m_compiler.Dispose();
                m_compiler = null;
            }

            if (m_aaServiceMgr != null)
            {
                // Only the graphics service is unregistered by name. The configuration proxy goes
                // away with the manager's own Dispose.
                m_aaServiceMgr.UnregisterService(typeof(IaaGalaxyGraphics));
                m_aaServiceMgr.Dispose();
                m_aaServiceMgr = null;
            }

            // The Graphics is disposed before the bitmap it draws on.
            if (m_graphics != null)
            {
                m_graphics.Dispose();
                m_graphics = null;
            }
            if (m_bitmap != null)
            {
                m_bitmap.Dispose();
                m_bitmap = null;
            }

            // This keeps the finalizer below from running for an instance that was disposed.
            GC.SuppressFinalize(this);
        }

        ~ContainerHelper()
        {
            // Runs only when Dispose was never called, and passes the runtime type to
            // aaVisLogger.LogDisposeError.
            aaVisLogger.LogDisposeError(GetType());
        }

        /// <summary>
        /// This is write-only. After Dispose the value is dropped, because the container is null.
        /// </summary>
        internal bool Duplicating
        {
            set
            {
                if (m_container != null)
                {
                    m_container.Duplicating = value;
                }
            }
        }

        //aa - external boolean from container variable
        internal bool HasClientControl {
            // Valid only before Dispose, since m_container is nulled there.
            get { return m_container.HasClientControl; }
        }

        //aa - external boolean from container variable
        internal bool HasCommonControl {
            get { return m_container.HasCommonControl; }
        }

        // aa - External read only access to the container
        internal aaSymbolDisplayContainerBase Container {
            // Returns null after Dispose.
            get { return m_container; }
        }
        
        internal void LoadLinkedSymbol(SymbolOverride symbolOverride)
        {
            // Starting from Stream.Null, the finally block always has a stream to close, even when
            // GetGraphic throws.
            Stream graphicStream = Stream.Null;

            try
            {
                aaVisualElementReference[] embeddedElements;
                aaSymbolInfo SymbolInfo;
                // The host resolves the first id-map entry to a stream, the embedded element ids
                // and symbol info. An empty id map throws here, and the exception is logged as a
                // warning.
                graphicStream = m_containerHost.GetGraphic(m_container.EmbeddedVisualElementsIdMap[0], out embeddedElements, out SymbolInfo);

                // The id map is replaced with the returned embedded elements before the container
                // loads.
                m_container.EmbeddedVisualElementsIdMap = embeddedElements;
                m_container.Load(graphicStream, symbolOverride);
                SetLocaleAndCompiler();
            }
            catch (Exception ex)
            {
                // Failures are logged as warnings and not rethrown. SetLocaleAndCompiler is
                // skipped whenever an earlier step throws.
                Diagnostics.Logger.LogWarning(ex.Message);
            }
            finally
            {
                if (graphicStream != null)
                {
                    graphicStream.Close();
                }
            }
        }

        /// <summary>
        ///     Loads the graphic definition, applying the symbol override when one is given
        /// </summary>
        /// <param name="graphicDef"></param>
        /// <param name="symbolOverride"></param>
        public void Load(byte[] graphicDef, SymbolOverride symbolOverride)
        {
            // The stream wraps graphicDef directly and is closed in finally whether or not the
            // load succeeds.
            MemoryStream mStream = new MemoryStream(graphicDef);

            try
            {
                // A null override uses the single-argument Load, and any other value is passed to
                // the overload.
                if (symbolOverride == null)
                {
                    m_container.Load(mStream);
                }
                else
                {
                    m_container.Load(mStream, symbolOverride);
                }
                SetLocaleAndCompiler();
            }
            catch (Exception ex)
            {
                // Exceptions are logged as warnings and swallowed, and the locale and compiler
                // steps are then skipped.
                Diagnostics.Logger.LogWarning(ex.Message);
            }
            finally
            {
                mStream.Close();
            }
        }

        /// <summary>
        /// The container is switched to the default locale only if its own locale list contains it.
        /// Example: default 1033, LocaleID 1031 and Locales {1031, 1033} sets both ids to 1033, but
        /// with Locales {1031} nothing changes.
        /// </summary>
        private void SetLocaleAndCompiler()
        {
            // The default localized content is still being properly loaded; we just need
            // to ensure that the cultureInfo member is properly set to the runtime default culture.
            if (m_container.LocaleID != m_defaultLCID || m_container.PrimaryLocaleID != m_defaultLCID)
            {
                if (m_container.Locales != null)
                {
                    if (m_container.Locales.Contains(m_defaultLCID) == true)
                    {
                        m_container.PrimaryLocaleID = m_defaultLCID;
                        m_container.LocaleID = m_defaultLCID;
                    }
                }
            }

            // GraphicAttributeMgr may be null. When it is, only the locale step applies.
            if (m_container.GraphicAttributeMgr != null)
            {
                m_container.GraphicAttributeMgr.Compiler = m_compiler;
            }
        }

        public void Save(out byte[] graphicDef)
        {
            // graphicDef stays null if Save throws or the stream cannot be read.
            graphicDef = null;

            MemoryStream mStream = new MemoryStream();

            try
            {
                m_container.Save(mStream);

                if( mStream.CanRead )
                {
                    // ToArray copies the whole buffer, whatever the stream's position.
                    graphicDef = mStream.ToArray();
                }
            }
            catch (Exception ex)
            {
                Diagnostics.Logger.LogWarning(ex.Message);
            }
            finally
            {
                mStream.Close();
            }
        }

        public byte[] GetConfigOnlyData()
        {
            return null;
        }

        public byte[] GetThumbnail()
        {
            return m_container.GetThumbnail();
        }

        /// <summary>
        ///     get the content type of a symbol, empty for a display
        /// </summary>
        public string GetContentType()
        {
            // A display container fails this cast, so displays get an empty string.
            aaSymbolGraphicContainer symbolContainer = m_container as aaSymbolGraphicContainer;
            if (symbolContainer != null)
            {
                return symbolContainer.ContentType;
            }

            return string.Empty;
        }

        public void GetThumbnailandPreview(out byte[] thumbnailBytes, out byte[] previewBytes)
        {
            m_container.GetThumbnailandPreview(out thumbnailBytes, out previewBytes);
        }

        public string GetCrossReferenceList()
        {
            return m_container.GetCrossReferenceList();
        }

        /// <summary>
        /// Gives each manifest reference a position in veReferences, matched case-insensitively and
        /// added if missing.
        /// </summary>
        public void GenerateIdsForIncludedVisualElements(ArrayList veReferences)
        {
            // A null manifest leaves veReferences untouched. Otherwise the manifest is cast to
            // List<aaVEReference>.
            if (m_container.ManifestSymbol != null)
            {
                foreach (aaVEReference vref in (List<aaVEReference>)m_container.ManifestSymbol)
                {
                    string reference = vref.VEReferenceString;

                    if (!string.IsNullOrEmpty(reference))
                    {
                        int listIndex = -1;

                        for (int i = 0; i < veReferences.Count; i++)
                        {
                            // Entries are stored with a "Symbol:" prefix and compared ignoring
                            // case. Example: with list ["Symbol:Pump"], reference "pump" gets
                            // index 0, and "Valve" is added as "Symbol:Valve" with index 1.
                            if (string.Compare("Symbol:" + reference, (string)veReferences[i], true) == 0)
                            {
                                listIndex = i;
                                break;
                            }
                        }

                        if (listIndex == -1)
                        {
                            listIndex = veReferences.Add("Symbol:" + reference);
                        }

                        if (vref != null)
                        {
                            vref.Index = listIndex;
                        }
                    }
                    else if( reference != null && reference.Length < 1 )
                    { 
                        Diagnostics.Logger.LogError( "manifest element reference can not be empty" );    
                    }
                }
            }
        }

        /// <summary>
        /// Only embedded symbols, client controls and HTML widgets supply a reference, and any
        /// other element is skipped. References are matched as they stand, with no prefix, ignoring
        /// case.
        /// </summary>
        public void GenerateIdsForEmbeddedVisualElements(ArrayList veReferences)
        {
            ArrayList elements = new ArrayList();
            this.m_container.GetEmbeddedVisualElements(elements);

            if (elements.Count > 0)
            {
                foreach (aaGraphicElement vE in elements)
                {
                    string reference = null;
                    aaEmbeddedClientControl clientControl = null;
                    aaEmbeddedSymbol embeddedSymbol = null;
                    aaHtmlWidgetControl htmlWidget = null;

                    if (vE is aaEmbeddedSymbol)
                    {
                        embeddedSymbol = vE as aaEmbeddedSymbol;
                        reference = embeddedSymbol.SymbolReference;
                    }
                    else if (vE is aaEmbeddedClientControl)
                    {
                        clientControl = vE as aaEmbeddedClientControl;
                        reference = clientControl.ClientControlReference;
                    }
                    else if (vE is aaHtmlWidgetControl)
                    {
                        htmlWidget = vE as aaHtmlWidgetControl;
                        reference = htmlWidget.WidgetReference;
                    }

                    if (reference != null)
                    {
                        // An empty reference is logged and gets no index.
                        if (reference.Length < 1)
                        {
                            Diagnostics.Logger.LogError( "Embedded graphic element reference can not be empty" );
                        }
                        else
                        {
                            int listIndex = -1;

                            for (int i = 0; i < veReferences.Count; i++)
                            {
                                if (string.Compare(reference, (string)veReferences[i], true) == 0)
                                {
                                    listIndex = i;
                                    break;
                                }
                            }

                            if (listIndex == -1)
                            {
                                listIndex = veReferences.Add(reference);
                            }

                            // An HTML widget's reference is still added to veReferences, but only
                            // embedded symbols and client controls store the index.
                            if (embeddedSymbol != null )
                            {
                                embeddedSymbol.InternalId = listIndex;
                            }
                            else if (clientControl != null )
                            {
                                clientControl.InternalId = listIndex;
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Entries of both animation lists must be of the animation type, since each as cast is
        /// used directly. Only VisualElement references are indexed. In a library symbol, a
        /// relative reference is collected for the container instead of being indexed, and its
        /// InternalId is left unchanged.
        /// </summary>
        public void GenerateIdsForDisplayReferences(ArrayList veReferences, ArrayList showDisplayAnimations, ArrayList showSymbolAnimations, bool bIsLibrarySymbol)
        {
            ArrayList relativeVisualElementReferences = new ArrayList();

            //aa - generate ids for the display template references
            for (int i = 0; i < showDisplayAnimations.Count; i++)
            {
                aaShowDisplayAnimation aad = showDisplayAnimations[i] as aaShowDisplayAnimation;
                if (aad.DisplayReferenceType == aaDisplayReferenceType.VisualElement)
                {
                    string reference = aaPackageSupport.DisplayTypeName + ":" + aad.Display;
                    int listIndex = -1;

                    for (int j = 0; j < veReferences.Count; j++)
                    {
                        if (string.Compare(reference, (string)veReferences[j], true) == 0)
                        {
                            listIndex = j;
                            break;
                        }
                    }

                    // The non-short-circuit & evaluates IsRelativeVisualElementReference even when
                    // bIsLibrarySymbol is false. When false, every reference is indexed.
                    if (aaPackageSupport.IsRelativeVisualElementReference(aad.Display) & bIsLibrarySymbol)
                    {
                        relativeVisualElementReferences.Add(reference);
                    }
                    else
                    {
                        // Example: an empty list and two animations naming the same display, in
                        // any case, both get index 0, and one entry is added.
                        if (listIndex == -1)
                        {
                            listIndex = veReferences.Add(reference);
                        }

                        aad.InternalId = listIndex;
                    }
                }
            }

            //aa - generate ids for the symbol references
            for (int i = 0; i < showSymbolAnimations.Count; i++)
            {
                aaShowSymbolAnimation aas = showSymbolAnimations[i] as aaShowSymbolAnimation;
                if (aas.SymbolReferenceType == aaSymbolReferenceType.VisualElement)
                {
                    string reference = aaPackageSupport.SymbolTypeName + ":" + aas.Symbol;
                    int listIndex = -1;

                    for (int j = 0; j < veReferences.Count; j++)
                    {
                        if (string.Compare(reference, (string)veReferences[j], true) == 0)
                        {
                            listIndex = j;
                            break;
                        }
                    }

                    if (aaPackageSupport.IsRelativeVisualElementReference(aas.Symbol) & bIsLibrarySymbol)
                    {
                        relativeVisualElementReferences.Add(reference);
                    }
                    else
                    {
                        if (listIndex == -1)
                        {
                            listIndex = veReferences.Add(reference);
                        }

                        aas.InternalId = listIndex;
                    }
                }
            }

            //aa - pass the list of relative references to the container
            m_container.RelativeVisualElementReferences = relativeVisualElementReferences;
        }

        internal void CompileAll(string primitiveName, aaCompiledData compileData)
        {
            // After Dispose both fields are null, so the call does nothing.
            if (m_compiler == null || m_container == null)
            {
                return;
            }

            m_container.CompileAll(m_compiler, primitiveName, compileData);
        }

        /// <summary>
        /// Names starting with "myviewapp." in any case, or names that are not relative, count as
        /// absolute. The rest become the container's relative references. Example: "MyViewApp.Tag"
        /// stays absolute whatever IsRelativeReference says.
        /// </summary>
        public void SetLibrarySymbolRelativeReferences(ref ArrayList attributes)
        {
            ArrayList relativeAttributeRefs = new ArrayList();
            ArrayList absoluteAttributeRefs = new ArrayList();

            for (int i = 0; i < attributes.Count; i++)
            {
                string attributeName = attributes[i] as string;

                // Non-string entries are left out of both lists, so they disappear from the
                // caller's list.
                if (attributeName != null)
                {
                    if (attributeName.StartsWith("myviewapp.", StringComparison.InvariantCultureIgnoreCase) ||
                        !aaPackageSupport.IsRelativeReference(attributeName))
                    {
                        absoluteAttributeRefs.Add(attributeName);
                    }
                    else
                    {
                        relativeAttributeRefs.Add(attributeName);
                    }
                }
            }

            m_container.RelativeAttributeReferences = relativeAttributeRefs;

            // Through ref, the caller's list is replaced by a new list holding only the absolute
            // names.
            attributes = absoluteAttributeRefs;
        }

        /// <summary>
        /// The static helper on aaGraphicContainer adds this container's embedded library graphics'
        /// relative attribute references to the caller's list.
        /// </summary>
        public void GetEmbeddedLibraryGraphicsRelativeReferences(ArrayList attributes)
        {
            aaGraphicContainer.GetEmbeddedLibraryGraphicsRelativeReferences(m_container, attributes);
        }

        public void GetEmbeddedLibraryGraphicsRelativeVisualElementReferences(ArrayList veReferences)
        {
            aaGraphicContainer.GetEmbeddedLibraryGraphicsRelativeVisualElementReferences(m_container, veReferences);
        }

    }
} // namespace ElleLix.Visualization.GraphicObjects
