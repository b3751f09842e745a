/*
 * Keeps a symbol's stored visual element definition in step with the attributes derived from it on
 * an IPrimitivePackageSite. Initialize caches the site, names and the library and template flags.
 * SetHandler and HandleEvent's validate event are the working entry points: they load the
 * definition into a ContainerHelper, compile it, and write back attribute references, runtime
 * dependencies, thumbnail, preview, content type, cross references, the reference list and a
 * GRM-format copy made by a SymbolExporter loaded through reflection. Most attribute reads and
 * writes reuse one scratch MxValue, and a suspend flag makes the definition set handler store
 * values directly while the package writes the definition itself.
 */
using ElleLix.Configuration;
using ElleLix.Configuration.ObjectWizard;
using ElleLix.Core;
using ElleLix.Visualization.GraphicLibrary;
using ElleLix.Visualization.GraphicLibrary.Common;
using ElleLix.Visualization.GraphicLibraryInternal;
using Microsoft.Win32;
using Logger = ElleLix.Diagnostics.Logger;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using PackageLogger = ElleLix.Visualization.GraphicObjects.Logger;
using System.Runtime.InteropServices;
using System.Security.Cryptography;
using ElleLix.Scripting;

namespace ElleLix.Visualization.GraphicObjects
{
    /// <summary>
    /// Abstract base for symbol and display packages. m_containerType is protected and never
    /// assigned in this class. Its value goes into every ContainerHelper and, when it equals
    /// ViewWindowDisplayType, lets a save mark _GraphicChangeType. The constructor and Dispose must
    /// be paired, because the constructor adds an AppDomain-wide assembly resolve subscription.
    /// </summary>
    public abstract class CommonSymbolDisplayPackage :
        IDisposable,
        IPrimitivePackage,
        IMigratePrimitive,
        IObjectEvent
    {

        /// <summary>
        /// Set by Initialize and set to null by Dispose. Every attribute access goes through it, so
        /// any member other than the constructor and Dispose needs Initialize to have run first.
        /// </summary>
        private IPrimitivePackageSite m_packageSite;
        /// <summary>
        /// Primitive id passed to GetPrimitiveShape. GetPrimitiveFullName uses it to rebuild the
        /// attribute name prefix.
        /// </summary>
        private short m_primitiveId;

        protected aaContainerType m_containerType;

        /// <summary>
        /// One COM value reused by most attribute reads and writes. Each use overwrites what the
        /// last one left, so a value read into it must be consumed before the next call that
        /// touches it. Dispose releases it.
        /// </summary>
        private MxValue scratchMxValue = new MxValueClass();
        /// <summary>
        /// Set to true by Initialize. It is cleared after a full save that rewrites the definition,
        /// after a linked-symbol write without overrides, and by the internal-definition set.
        /// HandleEvent runs the full save only while it is true.
        /// </summary>
        private bool m_graphicDirty;
        /// <summary>
        /// Collected warning strings. CompileGraphicData hands this same list to
        /// aaCompiledData.Errors, so compiling fills it directly. It is also refilled from
        /// _ConfigWarnings, and Validate reports its contents.
        /// </summary>
        private ArrayList m_errors;
        private bool m_isTemplate;
        /// <summary>
        /// Defaults to true but is always overwritten in Initialize from the CodeBase attribute.
        /// </summary>
        private bool m_isLibrarySymbol = true;
        /// <summary>
        /// Dotted name of this primitive, used as the attribute name prefix. It is empty for the
        /// root primitive. SetHandler and HandleEvent re-read it on entry before building any
        /// attribute name.
        /// </summary>
        private string m_primitiveFullName = string.Empty;
        /// <summary>
        /// The tag name for library symbols, or tag plus primitive name for containers. It appears
        /// in log text and is passed to the exporter's ConvertGraphic.
        /// </summary>
        private string m_graphicName;
        /// <summary>
        /// Empty for library symbols and the object's tag name otherwise. It is passed into every
        /// visual element reference and ContainerHelper the package builds.
        /// </summary>
        private string m_owningAutomationObjectName;
        /// <summary>
        /// While true, a set of the definition-changed attribute only stores the value and skips
        /// the load, compile and save cycle. The package raises it around its own definition
        /// writes.
        /// </summary>
        private bool m_suspendVisualElementDefinitionSetHandler;
        /// <summary>
        /// This flag and the next one only feed the trace lines that report whether the definition
        /// and the thumbnail were written.
        /// </summary>
        private bool m_graphicDefinitionSaved;
        private bool m_thumbnailandPreviewSaved;

        /// <summary>
        /// Static caches shared by every instance. They are filled on first use by the properties
        /// below.
        /// </summary>
        private static Type typeSymbolExporter;
        private static Type globalStyleConfig;

        /// <summary>
        /// Lazily fetched host object. See PackageHost.
        /// </summary>
        private object m_PackageHost = null;

        private string m_InstallPath = string.Empty;
        private string m_GalaxyRepositoryPath = string.Empty;

        /// <summary>
        /// Assembly and type names resolved by reflection in GlobalStyleConfig and
        /// TypeSymbolExporter.
        /// </summary>
        private const string ExporterAssembly = "ElleLix.Visualization.Graphics.Exporter";
        private const string SymbolExporterClass = "ElleLix.Visualization.Graphics.Exporter.SymbolExporter";
        private const string GloblaSettingsStylesAssembly = "ElleLix.GlobalSettings.GDCTypes";
        private const string StyleConfigClass = "ElleLix.GlobalSettings.GDCTypes.GDCConfig";

        /// <summary>
        /// Values written to and read from the static OperatingMode property on the style config
        /// type.
        /// </summary>
        private const int OPERATING_MODE_CONFIGURATION = 0;
        private const int OPERATING_MODE_RUNTIME       = 1;

        //Define returns for preconfigure and SetDefinition
        private enum ID : short
        {
            id_VisualElementDefinitionChanged = 100, // Calls SetDefinition
            id_GraphicAttributes = 101,
            id_GraphicEditorSettings = 102,
            id_ConfigWarnings = 103,
            id_RuntimeDependencies = 104,
            id_GraphicDefinitionInternal = 105,
        }

        /// <summary>
        /// Returns the cached path once it is non-empty. If the host does not expose
        /// IGalaxyInformation2, the empty field is returned and the lookup is tried again on the
        /// next read.
        /// </summary>
        internal string GalaxyRepositoryPath
        {
            get
            {
                if (!string.IsNullOrEmpty(m_GalaxyRepositoryPath))
                    return m_GalaxyRepositoryPath;

                return InitializeGalaxyRepositoryPath();
            }
        }

        /// <summary>
        /// Fetched once through the site's IPrimitivePackageSiteSupport cast and then cached. It
        /// stays null while no site is set, and a null host result is asked for again on the next
        /// access.
        /// </summary>
        internal object PackageHost
        {
            get
            {
                if ((null == m_PackageHost) && (m_packageSite != null))
                {
                    m_PackageHost
                      = (m_packageSite as
                         ElleLix.Configuration.Internal.IPrimitivePackageSiteSupport).GetPackageHost();
                }
                return m_PackageHost;
            }
        }

        /// <summary>
        /// Loads the styles assembly by name on first access and caches the type. If the type is
        /// absent, the null result is not cached, so the load is repeated on the next access.
        /// </summary>
        internal static Type GlobalStyleConfig
        {
            get
            {
                if (globalStyleConfig == null)
                {
                    Assembly stylesAssembly = Assembly.Load(GloblaSettingsStylesAssembly);
                    globalStyleConfig = stylesAssembly.GetType(StyleConfigClass);
                }
                return globalStyleConfig;
            }
        }

         /// <summary>
         /// Prefers the exporter dll under the framework root path read from the registry and falls
         /// back to Assembly.Load by name. When the registry value is missing the root is empty, so
         /// File.Exists checks the bare file name relative to the current directory.
         /// </summary>
         internal static Type TypeSymbolExporter
        {
            get
            {
                if (typeSymbolExporter == null)
                {
                    string exporterPath =
                        Path.Combine(GetFilerepositoryBinPath(), ExporterAssembly + ".dll");

                    Assembly moduleAss = File.Exists(exporterPath) ? Assembly.LoadFrom(exporterPath) : Assembly.Load(ExporterAssembly);

                    typeSymbolExporter = moduleAss.GetType(SymbolExporterClass);
                }
                return typeSymbolExporter;
            }
        }

        private static MethodInfo m_isConversionRequiredMethodInfo;
        /// <summary>
        /// Caches the result of GetMethod by name through an assignment inside the conditional. A
        /// missing method yields null, and the later Invoke then throws. IsGRMConversionRequired
        /// catches that and returns true.
        /// </summary>
        public static MethodInfo IsConversionRequiredMethodInfo
        {
            get
            {
                return (m_isConversionRequiredMethodInfo != null)
                    ? m_isConversionRequiredMethodInfo : m_isConversionRequiredMethodInfo = TypeSymbolExporter.GetMethod("IsConversionRequired");
            }
        }

        private static MethodInfo m_convertGraphicMethodInfo;
        /// <summary>
        /// Same caching pattern as above. A failed lookup makes ConvertGraphics throw inside its
        /// try, so it logs the error and returns null.
        /// </summary>
        public static MethodInfo ConvertGraphicsMethodInfo
     {
         get
         {
             return (m_convertGraphicMethodInfo != null)
                 ? m_convertGraphicMethodInfo : m_convertGraphicMethodInfo = TypeSymbolExporter.GetMethod("ConvertGraphic");
         }
     }

        /// <summary>
        /// Each instance adds its own subscription to the static OnResolveAssembly handler. Only
        /// Dispose removes it, so an undisposed instance leaves the handler attached for the
        /// AppDomain's lifetime.
        /// </summary>
        public CommonSymbolDisplayPackage()
        {
            Logger.LogSetIdentityName("ElleLix.Visualization.GraphicPackage");
 
            m_errors = new ArrayList();
            m_ExternalNamespaces = new ArrayList();
            AppDomain.CurrentDomain.AssemblyResolve += new ResolveEventHandler(OnResolveAssembly);
        }

        /// <summary>
        /// A new delegate to the same static method compares equal, so the -= removes this
        /// instance's subscription. After Dispose the site is null and the scratch value is
        /// released, so every member except another Dispose would fail.
        /// </summary>
        public void Dispose()
        {
            AppDomain.CurrentDomain.AssemblyResolve -= new ResolveEventHandler(OnResolveAssembly);
            m_packageSite = null;
            m_errors.Clear();
            m_ExternalNamespaces.Clear();
            if (Marshal.IsComObject(scratchMxValue)) Marshal.ReleaseComObject(scratchMxValue);

        }

        /// <summary>
        /// Prefixes the primitive name when one is known. For example, a prefix "Sym1" and
        /// "_Thumbnail" give "Sym1._Thumbnail", while an empty prefix returns "_Thumbnail"
        /// unchanged.
        /// </summary>
        private string GetFullAttributeName(string attr)
        {
            if (m_primitiveFullName.Length > 0)
            {
                return m_primitiveFullName + "." + attr;
            }
            else
            {
                return attr;
            }
        }

        /// <summary>
        /// The same reference, including both arguments being null, counts as equal. Different
        /// lengths are unequal without hashing. Arrays of equal length are compared by the hex
        /// strings of their MD5 hashes, so two arrays count as equal exactly when their hashes
        /// match.
        /// </summary>
        private bool IsEqualValue(byte[] array1, byte[] array2)
        {
            if (array1 == array2)
            {
                return true;
            }
            if (array1.Length != array2.Length)
            {
                return false;
            }
            using (MD5CryptoServiceProvider md5 = new MD5CryptoServiceProvider())
            {
                byte[] hash1 = md5.ComputeHash(array1);
                byte[] hash2 = md5.ComputeHash(array2);

                return String.Compare(BitConverter.ToString(hash1), BitConverter.ToString(hash2)) == 0;
            }
        }

        /// <summary>
        /// Reads the whole _VisualElementReferenceList array and wraps each string with the owning
        /// object name. Returns null, not an empty array, when the array has no elements;
        /// ValidateLinkedSymbol and IsVERLMatched accept null.
        /// </summary>
        private aaVisualElementReference[] GetTopLevelVisualElementReferences()
        {
            //Get the symbol reference dimension array
            AttributeHandle veReferenceHandle = m_packageSite.GetAttributeHandle(GetFullAttributeName("_VisualElementReferenceList"));
            // An index of -1 addresses the whole array rather than one element.
            veReferenceHandle.shIndex1 = -1;
            MxValue mxValueReferenceArray = new MxValueClass();
            m_packageSite.GetAttribute(ref veReferenceHandle, mxValueReferenceArray);
            int size;
            mxValueReferenceArray.GetDimensionSize(out size);

            if (size < 1)
                return null;

            aaVisualElementReference[] visualElementReferences = new aaVisualElementReference[size];

            for (int i = 0; i < size; i++)
            {
                MxValue veRef = new MxValueClass();
                // MxValue arrays are 1-based, so element i+1 fills slot i.
                mxValueReferenceArray.GetElement(i + 1, veRef);
                visualElementReferences[i] = new aaVisualElementReference(veRef.GetString(), m_owningAutomationObjectName);
                if (Marshal.IsComObject(veRef)) Marshal.ReleaseComObject(veRef);
            }
            if (Marshal.IsComObject(mxValueReferenceArray)) Marshal.ReleaseComObject(mxValueReferenceArray);
            return visualElementReferences;
        }

        private void LogTime(string loadedBy, string loadMode, long containerLoadTime, long grmConversionAndSaveTime)
        {
            PackageLogger.LogCustom(PackageLogger.CustomFlags.Conversion, string.Format("Symbol Loaded by: {0}, Symbol: {1},  Container load mode: {2}, AASymbolContanier load time: {3}, GRM conversion and save time: {4}", loadedBy, m_graphicName, loadMode, containerLoadTime, grmConversionAndSaveTime));
        }

        /// <summary>
        /// Stops the watch and returns the elapsed time in whole milliseconds.
        /// </summary>
        private long StopTimer(Stopwatch timer)
        {
            timer.Stop();
            return timer.ElapsedMilliseconds;
        }

        /// <summary>
        /// Core load, compile and save cycle. savingGraphic is true from SetHandler, where the
        /// caller gives a new definition, and false from the validate paths, where the stored
        /// definition is re-read. Linked symbols go to ValidateLinkedSymbol. A symbolOverride on an
        /// instance only refreshes attribute references. Otherwise the container is compiled and
        /// re-saved, and the derived attributes are written. Any exception is logged and swallowed,
        /// so writes already made stay in place, and the helper is always disposed.
        /// </summary>
        private void SaveGraphicDefinition(ref AttributeHandle graphicDefHandle,
                        IMxValue mxValueCurrGraphicDef,
                        bool savingGraphic, bool duplicating, string calledBy, SymbolOverride symbolOverride = null)
        {
            byte[] graphicDefinition = null;
            int graphicDefinitionGuid;
            ContainerHelper containerHelper = null;
            try
            {
                mxValueCurrGraphicDef.GetCustomStructVB(out graphicDefinitionGuid, ref graphicDefinition);
                // A definition of zero or one byte counts as empty, and nothing is loaded or
                // written.
                if (graphicDefinition == null || graphicDefinition.Length <= 1)
                {
                    return;
                }
                // The linked-symbol id 9999 means the bytes are not a full container, so they take
                // the linked path instead.
                if (graphicDefinitionGuid == 9999)  //LINKED_SYMBOL_GUID_ID
                {
                    ValidateLinkedSymbol(ref graphicDefHandle, ref graphicDefinition, duplicating, symbolOverride);
                    return;
                }
                // Stays -1 in the log line unless a GRM conversion runs.
                long grmConversionSaveTime = -1;
                // Captured before loading so the reference list regenerated below can be compared
                // with what was stored.
                aaVisualElementReference[] originalTopLevelVERefs = GetTopLevelVisualElementReferences();

                long containerLoadTime;
                containerHelper = LoadGraphicDefinition(savingGraphic, duplicating, symbolOverride, originalTopLevelVERefs, graphicDefinition, true, out containerLoadTime);

                ArrayList attributeReferences = new ArrayList();
                ArrayList libraries = new ArrayList();
                // Must come before compiling, because compiledData.Errors is this same list and
                // the compile appends to it.
                m_errors.Clear();  // Clear old errors

                aaCompiledData compiledData = CompileGraphicData(ref attributeReferences, ref libraries, containerHelper, symbolOverride != null);

                // For an instance with wizard overrides, only the attribute references, including
                // embedded library references, are updated. The definition and the other derived
                // attributes are left unchanged.
                if (symbolOverride != null && m_isTemplate == false)
                {
                    containerHelper.GetEmbeddedLibraryGraphicsRelativeReferences(attributeReferences);
                    SetAttributeReferences(attributeReferences);
                    LogTime(calledBy, "Full load and compile all", containerLoadTime, grmConversionSaveTime);
                    return;
                }

                ArrayList containerListForSymbolInContainedSymbol = new ArrayList();

                // Ids are generated when saving and for every non-library container. The three
                // calls fill containerListForSymbolInContainedSymbol, which later becomes the new
                // reference list.
                if (savingGraphic || !m_isLibrarySymbol)
                {
                    containerHelper.GenerateIdsForEmbeddedVisualElements(containerListForSymbolInContainedSymbol);
                    containerHelper.GenerateIdsForIncludedVisualElements(containerListForSymbolInContainedSymbol);
                    containerHelper.GenerateIdsForDisplayReferences(containerListForSymbolInContainedSymbol, compiledData.ShowDisplayAnimations, compiledData.ShowSymbolAnimations, m_isLibrarySymbol);
                }

                // Applies the size from SetSymbolSize. The flag is never reset, so once set, every
                // later save applies the same size.
                if (this.m_setAdditonalProperties)
                    containerHelper.SetSymbolSize(m_sizeMode, m_fixedWidth, m_fixedHeight); 

                // Library symbols keep their own relative references. Containers instead gather
                // references from the library graphics embedded in them, together with their
                // visual element references.
                if (m_isLibrarySymbol == true)
                {
                    containerHelper.SetLibrarySymbolRelativeReferences(ref attributeReferences);
                }
                else
                {
                    containerHelper.GetEmbeddedLibraryGraphicsRelativeReferences(attributeReferences);
                    containerHelper.GetEmbeddedLibraryGraphicsRelativeVisualElementReferences(containerListForSymbolInContainedSymbol);
                }
                byte[] graphicDefinitionAfterSaving = null;
                // May yield null. Null is treated below like "unchanged" on the validate path.
                containerHelper.Save(out graphicDefinitionAfterSaving);

                // Only a display container, not a library symbol, saved through SetHandler and
                // producing bytes gets _GraphicChangeType set to Change.
                if (savingGraphic && graphicDefinitionAfterSaving != null && m_containerType == aaContainerType.ViewWindowDisplayType && !m_isLibrarySymbol)
                {
                    AttributeHandle graphicChangeTypeHandle = m_packageSite.GetAttributeHandle(GetFullAttributeName("_GraphicChangeType"));
                    scratchMxValue.PutInteger((int)aaGraphicChangeType.Change);
                    m_packageSite.SetAttribute(ref graphicChangeTypeHandle, scratchMxValue);
                }

                SetAttributeReferences(attributeReferences);

                // On the validate path, when the re-saved bytes are missing or hash-equal to the
                // stored ones, the definition is not rewritten. Only the derived attributes are
                // refreshed, and GRM conversion runs only when needed. Runtime dependencies and
                // m_graphicDirty are left unchanged.
                if (savingGraphic == false)
                {
                    if (graphicDefinitionAfterSaving == null || IsEqualValue(graphicDefinition, graphicDefinitionAfterSaving))
                    {
                        SetThumbnailandPreview(containerHelper, savingGraphic);
                        if(IsGRMConversionRequired())
                        {
                            SaveGraphicDefinitionForGRM(graphicDefinitionGuid, containerHelper.Container, out grmConversionSaveTime);
                        }
                        SetContentType(containerHelper);

                        if (m_isLibrarySymbol == false)
                        {
                            UpdateVisualElementReferenceListForSymbol(originalTopLevelVERefs, containerListForSymbolInContainedSymbol);
                        }

                        if (aaGraphicContainer.AppNamespace == DefaultNamespaces.View)
                        {
                            SetCrossReferenceList(containerHelper);
                        }
                        UpdateExternalNamespaces(compiledData, containerHelper);
                        LogTime(calledBy, "Full load and compile all", containerLoadTime, grmConversionSaveTime);
                        return;
                    }
                }

                // The definition is rewritten when saving or when validation produced different
                // bytes. The suspend flag makes any set of the definition-changed attribute that
                // this write triggers just store the value instead of running this cycle again.
                scratchMxValue.PutCustomStructVB(graphicDefinitionGuid, ref graphicDefinitionAfterSaving);
                m_suspendVisualElementDefinitionSetHandler = true;
                m_packageSite.SetAttribute(ref graphicDefHandle, scratchMxValue);
                m_suspendVisualElementDefinitionSetHandler = false;

                m_graphicDefinitionSaved = true;  // Logging or more control of what is happening...

                Configuration.Internal.IPrimitivePackageSiteInternal primitivePackageSite = (m_packageSite as Configuration.Internal.IPrimitivePackageSiteInternal);
                // Runtime dependencies are rebuilt from scratch, with one entry for each compiled
                // library.
                primitivePackageSite.ClearRuntimeDependencies();

                for (int i = 0; i < libraries.Count; i++)
                {
                    // Each library name the compile collected becomes one runtime dependency of
                    // the fixed type string.
                    primitivePackageSite.AddRuntimeDependency(libraries[i] as string, "QuickScript2 Library");
                }

                SetThumbnailandPreview(containerHelper, savingGraphic);

                // On this path the GRM copy is always regenerated, without asking
                // IsGRMConversionRequired.
                SaveGraphicDefinitionForGRM(graphicDefinitionGuid, containerHelper.Container, out grmConversionSaveTime);

                SetContentType(containerHelper);

                // The reference list is written here only when saving. A validate that changed the
                // bytes leaves it as it was.
                if (savingGraphic)
                {
                    UpdateVisualElementReferenceListForSymbol(originalTopLevelVERefs, containerListForSymbolInContainedSymbol);
                }

                if (aaGraphicContainer.AppNamespace == DefaultNamespaces.View)
                {
                    SetCrossReferenceList(containerHelper);
                }
                m_graphicDirty = false; // Clear for next time so we don't try to save twice when not needed
                UpdateExternalNamespaces(compiledData, containerHelper);
                LogTime(calledBy, "Full load and compile all", containerLoadTime, grmConversionSaveTime);
            }
            catch (Exception ex)
            {
                Logger.LogError(m_graphicName + ": Set _VisualElementDefinition: " + ex.Message);
            }
            finally
            {
                if (containerHelper != null)
                    containerHelper.Dispose();
            }
        }

        /// <summary>
        /// The list is cleared and rebuilt only when a container and compiled scripts exist;
        /// otherwise the previous entries stay. Each entry is the namespace followed by the first
        /// comma-separated part of its second item in brackets. For example, ("Ns", "Lib,
        /// Culture=neutral") becomes "Ns [Lib]".
        /// </summary>
        private void UpdateExternalNamespaces(aaCompiledData compiledData, ContainerHelper containerHelper)
        {
            aaCompiledBinaries compiledBinaries = compiledData.CompiledBinaries;
            if (containerHelper.Container != null && compiledBinaries != null && compiledBinaries.CompiledScripts != null)
            {
                m_ExternalNamespaces.Clear();
                foreach (IClientScript clientScript in compiledData.CompiledBinaries.CompiledScripts)
                {
                    (string, string)[] externalNamespaces = ScriptExtensions.GetExternalNamespacesUsed(clientScript);
                    if (externalNamespaces.Count() != 0)
                    {
                        foreach ((string, string) externalNamespace in externalNamespaces)
                        {
                            m_ExternalNamespaces.Add(externalNamespace.Item1 + " [" + externalNamespace.Item2.Split(',')[0] + "]");
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Times the construction and the Load call together. The caller owns the returned helper
        /// and must dispose it. loadedEmbeddedContent is true for the full cycle and false for the
        /// root-only loads.
        /// </summary>
        private ContainerHelper LoadGraphicDefinition(bool savingGraphic, bool duplicating, SymbolOverride symbolOverride, aaVisualElementReference[] embeddedVisualElementReferences, byte[] graphicDefinition, bool loadedEmbeddedContent,  out long containerLoadTime)
        {
            Stopwatch containerLoadWatch = Stopwatch.StartNew();
            ContainerHelper containerHelper = new ContainerHelper(m_graphicName, m_owningAutomationObjectName, m_containerType, m_packageSite, savingGraphic, embeddedVisualElementReferences, loadedEmbeddedContent);
            containerHelper.Duplicating = duplicating;
            containerHelper.Load(graphicDefinition, symbolOverride);
            containerLoadTime = StopTimer(containerLoadWatch);
            return containerHelper;
        }

        /// <summary>
        /// Writes the helper's rendered cross reference string into _CrossReferenceList. Any
        /// failure is only logged. Callers invoke it only when the app namespace is View.
        /// </summary>
        private void SetCrossReferenceList(ContainerHelper containerHelper)
        {
            try
            {
                string renderedXrefList = containerHelper.GetCrossReferenceList();

                AttributeHandle xrefHandle = m_packageSite.GetAttributeHandle(GetFullAttributeName("_CrossReferenceList"));
                m_packageSite.GetAttribute(ref xrefHandle, scratchMxValue);

                scratchMxValue.PutString(renderedXrefList);
                m_packageSite.SetAttribute(ref xrefHandle, scratchMxValue);
            }
            catch (System.Exception ex)
            {
                Logger.LogError(m_graphicName + ": Error during setting the _CrossReferenceList attribute :" + ex.Message);
            }
        }

        private void SetContentType (ContainerHelper containerHelper)
        {
            try
            {
                // Commas in the content type string are stored as '$'. For example, "a,b" is
                // written as "a$b".
                string renderedContentType = ContentTypeHelper.GetContentTypeToSave(containerHelper.GetContentType()).Replace(',', '$');
                
                AttributeHandle contentTypeHandle = m_packageSite.GetAttributeHandle(GetFullAttributeName("_ContentType"));
                m_packageSite.GetAttribute(ref contentTypeHandle, scratchMxValue);
                scratchMxValue.PutString(renderedContentType);
                m_packageSite.SetAttribute(ref contentTypeHandle, scratchMxValue);
            }
            catch (System.Exception ex)
            {
                Logger.LogError(m_graphicName + ": Error during setting the _ContentType attribute :" + ex.Message);
            }
        }

        private aaSymbolInfo GetSymbolInfo()
        {
            var symbolInfo = new aaSymbolInfo();

            symbolInfo.OwningAutomationObjectName = m_owningAutomationObjectName;
            symbolInfo.Tagname = m_graphicName;
            if (m_isLibrarySymbol)
            {
                symbolInfo.HierarchicalName = m_graphicName;
                symbolInfo.ContainedName = m_graphicName;
            }
            else
            {
                AttributeHandle veFullNameHandle = m_packageSite.GetAttributeHandle("HierarchicalName");
                m_packageSite.GetAttribute(ref veFullNameHandle, scratchMxValue);
                symbolInfo.HierarchicalName = scratchMxValue.GetString();

                veFullNameHandle = m_packageSite.GetAttributeHandle("ContainedName");
                m_packageSite.GetAttribute(ref veFullNameHandle, scratchMxValue);
                symbolInfo.ContainedName = scratchMxValue.GetString();
            }

            return symbolInfo;
        }

        /// <summary>
        /// Answers true when the stored GRM attribute is missing or shorter than two bytes, and
        /// when any exception occurs. So a failed check leads to a conversion attempt rather than a
        /// skip.
        /// </summary>
        private bool IsGRMConversionRequired()
        {
            try
            {
                AttributeHandle graphicDefHandle = m_packageSite.GetAttributeHandle(GetFullAttributeName("_VisualElementDefinitionGRM"));
                byte[] objectExistingGRMVEDef = null;
                int guid = 0;
                m_packageSite.GetAttribute(ref graphicDefHandle, scratchMxValue);
                scratchMxValue.GetCustomStructVB(out guid, ref objectExistingGRMVEDef);
                if (objectExistingGRMVEDef == null || objectExistingGRMVEDef.Length < 2)
                {
                    return true;
                }
                else
                {
                    return (bool)IsConversionRequiredMethodInfo.Invoke(null, new[] { objectExistingGRMVEDef });
                }
            }
            catch (Exception ex)
            {
                Logger.LogWarning(string.Format("Exception is raised while checking the grm converison version for the graphic '{0}'. Exception: {1}", m_graphicName, ex.ToString()));
            }
            return true;
        }

        /// <summary>
        /// Stores the converted bytes under the same struct id as the source definition. When
        /// conversion returns null or the write throws, the error is logged and the existing GRM
        /// attribute is left unchanged. The reported time covers failures too.
        /// </summary>
        private void SaveGraphicDefinitionForGRM(int graphicDefGuid, aaSymbolDisplayContainerBase rootcontainerBase, out long grmConversionAndSaveTime)
        {
            grmConversionAndSaveTime = 0L;
            Stopwatch grmConversionSaveWatch = Stopwatch.StartNew();
            try
            {
                byte[] newGraphicDefinition = ConvertGraphics(rootcontainerBase);

                if (newGraphicDefinition == null)
                {
                    grmConversionAndSaveTime = StopTimer(grmConversionSaveWatch);
                    Logger.LogError(String.Format("Failed to convert {0} to GRM format. This symbol will not work when used in next gen ViewApp. ", m_graphicName));
                    return;
                }
                scratchMxValue.PutCustomStructVB(graphicDefGuid, ref newGraphicDefinition);
                AttributeHandle graphicDefHandle = m_packageSite.GetAttributeHandle(GetFullAttributeName("_VisualElementDefinitionGRM"));
                m_packageSite.SetAttribute(ref graphicDefHandle, scratchMxValue);
            }
            catch (Exception ex)
            {
                Logger.LogError(String.Format("Failed to save {0} to GRM format. This symbol will not work when used in next gen ViewApp. {1}", m_graphicName, ex.Message));
            }
            grmConversionAndSaveTime = StopTimer(grmConversionSaveWatch);
        }
        /// <summary>
        /// Resolves assemblies the runtime cannot find. The order is: the requested name as an
        /// existing path, the framework root's MicrosoftExtensionsPCSVersion folder, the framework
        /// root, the installation path's ViewAppFramework\Content\GRM folder, and the folder of the
        /// process executable. It returns null when none of these has the file.
        /// </summary>
        private static Assembly OnResolveAssembly(Object sender, ResolveEventArgs args)
        {
            string filePath = PrepareProperFilePath(args.Name);
            string[] filePathLoationArray = filePath.Split(',');
            string assemblyFilepath = filePathLoationArray[0];
            // A display name such as "Lib.resources, Version=…, Culture=fr-FR" splits so that part
            // 2 is " Culture=fr-FR". That part does not end in "neutral", so null is returned and
            // only neutral resource assemblies are probed.
            if (filePathLoationArray.Length >= 3)
            {
                string localization = filePathLoationArray[2];
                if (assemblyFilepath.EndsWith(".resources", StringComparison.OrdinalIgnoreCase) && !localization.EndsWith("neutral", StringComparison.OrdinalIgnoreCase))
                {
                    //we do not want to load resource assemblies other than neutral locale
                    return null;
                }
            }
            try
            {
                if (File.Exists(filePath))
                {
                    Logger.LogTrace("Load Assembly from: " + filePath);
                    return Assembly.LoadFrom(filePath);
                }
                // Reduces a path or display-name head to a bare file name and strips ".dll", so
                // "Lib.dll" and "Lib" both probe for "Lib.dll" below.
                assemblyFilepath = Path.GetFileName(assemblyFilepath);

                if (null != assemblyFilepath && assemblyFilepath.EndsWith(".dll", StringComparison.OrdinalIgnoreCase))
                {
                    assemblyFilepath = assemblyFilepath.Substring(0, assemblyFilepath.Length - 4);
                }
                string filerepositorybinPath = GetFilerepositoryBinPath();
                string microsoftExtensionSubPath = Path.Combine(filerepositorybinPath, "MicrosoftExtensionsPCSVersion");
                string microsoftExtensionFilePath = Path.Combine(microsoftExtensionSubPath, assemblyFilepath + ".dll");
                if (File.Exists(microsoftExtensionFilePath))
                {
                    Logger.LogTrace("loading from MicrosoftExtensionPCSVersion folder " + microsoftExtensionFilePath);
                    return Assembly.LoadFrom(microsoftExtensionFilePath);
                }

                string frameworkfilepath = Path.Combine(filerepositorybinPath, assemblyFilepath + ".dll");
                if (File.Exists(frameworkfilepath))
                {
                    Logger.LogTrace("Assembly Found" + Directory.GetParent(frameworkfilepath).FullName);
                    return Assembly.LoadFrom(frameworkfilepath);
                }
                else
                {
                    // The registry install path is joined to "ViewAppFramework" by plain
                    // concatenation, so it only forms a valid folder when the stored value ends
                    // with a separator.
                    filerepositorybinPath = Path.Combine((GetInTouchApplicationPath() + @"ViewAppFramework"), "Content", "GRM");
                    frameworkfilepath = Path.Combine(filerepositorybinPath, assemblyFilepath + ".dll");

                    if (File.Exists(frameworkfilepath))
                    {
                        Logger.LogTrace("Assembly Found at GRM location:" + Directory.GetParent(frameworkfilepath).FullName);
                        return Assembly.LoadFrom(frameworkfilepath);
                    }

                    filerepositorybinPath = Path.GetDirectoryName(System.Diagnostics.Process.GetCurrentProcess().MainModule.FileName);
                    frameworkfilepath = Path.Combine(filerepositorybinPath, assemblyFilepath + ".dll");

                    if (File.Exists(frameworkfilepath))
                    {
                        Logger.LogTrace("Assembly Found" + Directory.GetParent(frameworkfilepath).FullName);
                        return Assembly.LoadFrom(frameworkfilepath);
                    }
                }
            }
            catch (FileLoadException ex)
            {
                Logger.LogError("Failed to Load the Assembly " + assemblyFilepath + " " + ex.Message);
            }
            catch (PathTooLongException ex)
            {
                Logger.LogError("Failed to Load the Assembly " + assemblyFilepath + " " + ex.Message);
            }
            return null;
        }

        /// <summary>
        /// Registry.GetValue returns null when the key is absent, and ToString then throws. That
        /// exception and any other are turned into an empty string. A missing value yields the ""
        /// default.
        /// </summary>
        private static string GetFilerepositoryBinPath()
        {
            try
            {
                return Registry.GetValue(@"HKEY_LOCAL_MACHINE\SOFTWARE\ElleLix\Framework", "RootPath", "").ToString();

            }
            catch (Exception)
            {
                return string.Empty;
            }
        }

        /// <summary>
        /// Returns an empty string when the installation key or its InstallPath value is absent.
        /// The key is closed after reading.
        /// </summary>
        private static string GetInTouchApplicationPath()
        {
            string applicationPath = string.Empty;

            RegistryKey registryKey = Registry.LocalMachine.OpenSubKey(@"Software\\Galleto\\InTouch\\Installation");
            if (registryKey != null)
            {
                object objPath = registryKey.GetValue("InstallPath");

                if (objPath != null)
                    applicationPath = (string)objPath;

                registryKey.Close();
            }
            return applicationPath;
        }

        private static bool IsOptimizerEnabled()
        {
            bool isOptimizerEnabled = false;

            try
            {
                int optimizerEnabled
                  = (int)Registry.GetValue(@"HKEY_LOCAL_MACHINE\SOFTWARE\ElleLix\Framework\Visualization",
                                           "OptimizerEnabled", 0);

                if (1 == optimizerEnabled)
                {
                    isOptimizerEnabled = true;
                }
            }
            catch
            {
                // Just use the deafult value
            }
            return isOptimizerEnabled;
        }

        /// <summary>
        /// Collapses doubled backslashes and strips one character from each end when the string
        /// starts with a quote. For example, "\"C:\\\\a.dll\"" becomes C:\a.dll.
        /// </summary>
        private static string PrepareProperFilePath(string filePath)
        {
            filePath = filePath.Replace(@"\\", @"\");
            if (filePath.StartsWith("\""))
            {
                filePath = filePath.Substring(1, filePath.Length - 2);
            }
            return filePath;
        }

        /// <summary>
        /// Asks the host for its root path with an empty relative path and caches the answer in the
        /// field that GalaxyRepositoryPath checks.
        /// </summary>
        private string InitializeGalaxyRepositoryPath()
        {
            IGalaxyInformation2 galaxyInfo =
              PackageHost as IGalaxyInformation2;

            if (galaxyInfo == null)
                return m_GalaxyRepositoryPath;

            m_GalaxyRepositoryPath = galaxyInfo.GetPath("");

            int lastIndex = m_GalaxyRepositoryPath.LastIndexOf(@"\",StringComparison.OrdinalIgnoreCase)+1;
            string symbolName = m_GalaxyRepositoryPath.Substring(lastIndex,m_GalaxyRepositoryPath.Length-lastIndex);

            return m_GalaxyRepositoryPath;
        }

      /// <summary>
      /// Creates a SymbolExporter through reflection and fills its path properties from the host
      /// when the host exposes IGalaxyInformation2. It then invokes ConvertGraphic(name,
      /// container). Exceptions, including reflection's wrapping of inner ones, are logged with the
      /// inner message when there is one. The exporter is disposed if it implements IDisposable,
      /// and null is returned on any failure.
      /// </summary>
      private byte[] ConvertGraphics(aaSymbolDisplayContainerBase rootcontainer)
      {
         object symbolExporter = null;
         byte[] convertedgraphic = null;

         try
         {
            symbolExporter = Activator.CreateInstance(TypeSymbolExporter);

            if (null == symbolExporter)
            {
               Logger.LogError(String.Format("Failed to save symbol {0} in GRM format. Could not create an instance of SymbolExporter.", m_graphicName));
               return null;
            }
            // Initializing the symbol exporter properties before invoking ConvertGraphic 
            IGalaxyInformation2 galaxyInfo = PackageHost as IGalaxyInformation2;
            if (galaxyInfo != null)
            {
               SetSymbolExporterProperty(symbolExporter, "LibraryPath", galaxyInfo.GetPath(@"AddOns\QScript2Lib"));
               SetSymbolExporterProperty(symbolExporter, "RepositoryPath", galaxyInfo.GetPath("Vendors"));
               SetSymbolExporterProperty(symbolExporter, "AlarmClientFilesPath", galaxyInfo.GetPath("AlarmClient"));
               SetSymbolExporterProperty(symbolExporter, "TrendClientFilePath", galaxyInfo.GetPath("TrendClient"));
               SetSymbolExporterProperty(symbolExporter, "SqlDataGridUserCtrlFilePath", galaxyInfo.GetPath("SQLDataGridUserCtrl"));
            }
            convertedgraphic = (byte[])ConvertGraphicsMethodInfo.Invoke(symbolExporter, new object[] { m_graphicName, rootcontainer });
         }
         catch (Exception ex)
         {
             string errorMessage = ex.InnerException == null? ex.Message : ex.InnerException.Message;
             Logger.LogError(string.Format("Converting {0} to GRM format failed. {1}, Exception : {2} ", m_graphicName, errorMessage, ex));
         }
         finally
         {
            IDisposable iDisposableExporter = symbolExporter as IDisposable;
            if (iDisposableExporter != null)
               iDisposableExporter.Dispose();
         }

         return convertedgraphic;
      }

        /// <summary>
        /// OperatingMode is a static property, so the mode set here applies process-wide, not just
        /// to this instance. If the property is absent, the call does nothing.
        /// </summary>
        private static void SetOperatingMode(int operatingMode)
        {
            PropertyInfo operatingModeProperty = GlobalStyleConfig.GetProperty("OperatingMode");
            if (operatingModeProperty != null)
            {
                operatingModeProperty.SetValue(null, operatingMode, null);
            }
        }

        /// <summary>
        /// Falls back to the runtime mode when the property is absent.
        /// </summary>
        private static int GetOperatingMode()
        {
            PropertyInfo operatingModeProperty = GlobalStyleConfig.GetProperty("OperatingMode");
            if (operatingModeProperty != null)
            {
                return (int)operatingModeProperty.GetValue(null);
            }
            return OPERATING_MODE_RUNTIME;
        }

        /// <summary>
        /// An exporter type without the named property is skipped without error.
        /// </summary>
        private static void SetSymbolExporterProperty(object symbolExporter, string propName, string propValue)
        {
            PropertyInfo propInfo = TypeSymbolExporter.GetProperty(propName);
            if (propInfo != null)
            {
                propInfo.SetValue(symbolExporter, propValue, null);
            }
        }

        /// <summary>
        /// Rebuilds _AttributeReferenceList as a 1-based array of MxReference values. Null entries
        /// and entries prefixed "intouch:" or "hmi:" (any case) are left out. For example,
        /// "hmi:Tag1" splits into ["hmi","Tag1"] and is skipped, while "Obj.Attr" is kept. Outside
        /// the View namespace nothing is written at all.
        /// </summary>
        private void SetAttributeReferences(ArrayList attributes)
        {
            // Emptied before the namespace check, so an empty list still overwrites the stored
            // array with an empty one.
            scratchMxValue.Empty();
            int index = 0;

            if (aaGraphicContainer.AppNamespace != DefaultNamespaces.View)
            {
                return;
            }

            foreach (string attr in attributes)
            {
                if (attr != null)
                {
                    string[] metaData = attr.Split(':');
                    bool isIntouch = false;
                    bool isHMI = false;

                    if (metaData.Length > 1)
                    {
                        if (String.Compare(metaData[0], "intouch", StringComparison.OrdinalIgnoreCase) == 0)
                        {
                            isIntouch = true;
                        }

                        if (String.Compare(metaData[0], "hmi", StringComparison.OrdinalIgnoreCase) == 0)
                        {
                            isHMI = true;
                        }
                    }
                    if ((isIntouch | isHMI) == false)
                    {
                        MxReference mxRef = new MxReferenceClass();
                        mxRef.FullReferenceString = attr;
                        PackageLogger.LogCustom(PackageLogger.CustomFlags.ObjectWizard, string.Format("- Attribute reference: {0}", attr));

                        MxValue value = new MxValueClass();
                        value.PutMxReference(mxRef);
                        scratchMxValue.PutElement(index + 1, value);  // Not zero based
                        index += 1;
                        if (Marshal.IsComObject(value)) Marshal.ReleaseComObject(value);
                        if (Marshal.IsComObject(mxRef)) Marshal.ReleaseComObject(mxRef);
                    }
                }
            }
            AttributeHandle attribRefListHandle = m_packageSite.GetAttributeHandle(GetFullAttributeName("_AttributeReferenceList"));
            // An index of -1 replaces the whole array.
            attribRefListHandle.shIndex1 = -1;
            m_packageSite.SetAttribute(ref attribRefListHandle, scratchMxValue);
        }

        /// <summary>
        /// The ref lists are never reassigned, so the caller's own ArrayLists receive the
        /// attributes and libraries the compile adds. With showIndividualCompiledInfo, each item's
        /// attributes are merged in without duplicates, and view app references are resolved last.
        /// The static IsPreviewValidation flag is raised for the compile and always cleared in
        /// finally. A compile exception is logged and the partly filled data is returned.
        /// </summary>
        private aaCompiledData CompileGraphicData(ref ArrayList attributes, ref ArrayList libraries, ContainerHelper containerHelper, bool showIndividualCompiledInfo)
        {
            PackageLogger.LogCustom(PackageLogger.CustomFlags.ObjectWizard, string.Format("Enter - Compiling the GraphicData '{0}'", m_graphicName));
            aaCompiledData compiledData = null;
            try
           {
                compiledData = new aaCompiledData(false);
                compiledData.Attributes = attributes;
                compiledData.Libraries = libraries;
                compiledData.Errors = m_errors;
                compiledData.ShowDisplayAnimations = new ArrayList();
                compiledData.ShowSymbolAnimations = new ArrayList();
                compiledData.ViewAppReferences = new List<string>();
                compiledData.ShowIndividualCompiledInfo = showIndividualCompiledInfo;
                aaGraphicContainer.IsPreviewValidation = showIndividualCompiledInfo;
                containerHelper.CompileAll(m_primitiveFullName, compiledData);
                if (showIndividualCompiledInfo && compiledData.IndividualCompiledInfos != null)
                {
                    foreach(var individualCompileInfo in compiledData.IndividualCompiledInfos)
                    {
                        if (individualCompileInfo.Attributes != null)
                        {
                            foreach (var attribute in individualCompileInfo.Attributes)
                            {
                                if (!attributes.Contains(attribute))
                                {
                                    attributes.Add(attribute);
                                }
                            }
                        }
                    }
                }
                ResolveViewAppReferences(ref attributes, compiledData);
            }
            catch (Exception ex)
            {
                Logger.LogError(m_graphicName + ": CompileGraphicData - Error when compiling graphicdata. " + ex.Message);
            }
            finally
            {
                aaGraphicContainer.IsPreviewValidation = false;
            }
            PackageLogger.LogCustom(PackageLogger.CustomFlags.ObjectWizard, string.Format("Completed - Compiling the GraphicData '{0}' with attribute count: {1}", m_graphicName, attributes.Count));
            return compiledData;
        }

        /// <summary>
        /// With a package server host, references are resolved at design time through a
        /// GalaxyConnection built from the galaxy name and the logged-in user id. With a package
        /// manager host, they are resolved through IPackageManagerNet. Resolved paths are appended
        /// to attributes without a duplicate check. Any other host adds nothing.
        /// </summary>
        private void ResolveViewAppReferences(ref ArrayList attributes, aaCompiledData compileData)
        {
            if (!compileData.ViewAppReferences.Any())
            {
                return;
            }

            PackageLogger.LogCustom(PackageLogger.CustomFlags.ViewAppReference, $"Resolving viewapp references for graphic : {m_graphicName}");

            string[] convertedViewAppPaths = null;

            //design time logic
            if (PackageHost is Configuration.Internal.IPackageServer)
            {
                var packageServer = PackageHost as Configuration.Internal.IPackageServer;

                packageServer.GetGalaxyName(out string galaxyName);
                packageServer.GetLoggedInUserId(out Guid connectionId);
                Configuration.PackageServerNet.GalaxyConnection dummyGalaxyConnection = new Configuration.PackageServerNet.GalaxyConnection(galaxyName, "", connectionId);

                using (Configuration.PackageServerNet.PackageServerNet psn = new Configuration.PackageServerNet.PackageServerNet())
                {
                    psn.ResolveViewAppReferences(dummyGalaxyConnection, compileData.ViewAppReferences.ToArray(), out convertedViewAppPaths);
                }

            }
            else //runtime logic
            {
                if (PackageHost is Configuration.Internal.IPackageManagerSupport)
                {
                    var objPackageManagerSupport = PackageHost as Configuration.Internal.IPackageManagerSupport;

                    if (objPackageManagerSupport.GetIPackageManagerNet() is Configuration.Internal.IPackageManagerNet packageManagerNet)
                    {
                        packageManagerNet.ResolveViewAppReferences(compileData.ViewAppReferences.ToArray(), out convertedViewAppPaths, out int result);
                    }
                }

            }
            if (convertedViewAppPaths !=null)
            {
                foreach (var convertedViewAppPath in convertedViewAppPaths)
                {
                    attributes.Add(convertedViewAppPath);
                }
            }
        }

        /// <summary>
        /// A single ExternalContent: or Layout: reference only migrates the header bytes; anything
        /// else loads the linked symbol, compiles it and rewrites the attribute references. Without
        /// an override, the change type and the definition (id 9999) are written and the dirty flag
        /// is cleared. A thumbnail follows only when not duplicating, the linked symbol was loaded,
        /// and the container either has no client control or also has a common control.
        /// </summary>
        private void ValidateLinkedSymbol(ref AttributeHandle graphicDefHandle, ref byte[] graphicDefinition, bool duplicating, SymbolOverride symbolOverride)
        {
            PackageLogger.LogCustom(PackageLogger.CustomFlags.ObjectWizard, string.Format("Enter - validating linked symbol '{0}'", m_graphicName));
            ContainerHelper containerHelper = null;
            try
            {
                aaVisualElementReference[] verefs = GetTopLevelVisualElementReferences();

                //ExternalContent and Layout scenario
                if (verefs !=null && verefs.Length==1 &&
                    (verefs[0].VisualElementReference.StartsWith("ExternalContent:", StringComparison.OrdinalIgnoreCase) ||
                            verefs[0].VisualElementReference.StartsWith("Layout:", StringComparison.OrdinalIgnoreCase)))
                {
                    MigrateExternalContentVeDef(ref graphicDefinition);
                } 
                else
                {
                    containerHelper = new ContainerHelper(m_graphicName, m_owningAutomationObjectName, m_containerType, m_packageSite, false, verefs);
                    containerHelper.Duplicating = duplicating;
                    containerHelper.LoadLinkedSymbol(symbolOverride);
                    ArrayList libraries = new ArrayList();
                    ArrayList attributes = new ArrayList();
                    CompileGraphicData(ref attributes, ref libraries, containerHelper, true);
                    containerHelper.GetEmbeddedLibraryGraphicsRelativeReferences(attributes);
                    SetAttributeReferences(attributes);
                }

                if (symbolOverride == null)
                {
                    AttributeHandle graphicChangeTypeHandle = m_packageSite.GetAttributeHandle(GetFullAttributeName("_GraphicChangeType"));
                    scratchMxValue.PutInteger((int)aaGraphicChangeType.Change);
                    m_packageSite.SetAttribute(ref graphicChangeTypeHandle, scratchMxValue);

                    m_suspendVisualElementDefinitionSetHandler = true;
                    scratchMxValue.PutCustomStructVB(9999, ref graphicDefinition);  //LinkedContent is 9999
                    m_packageSite.SetAttribute(ref graphicDefHandle, scratchMxValue);
                    m_suspendVisualElementDefinitionSetHandler = false;

                    m_graphicDefinitionSaved = true;  // Logging or more control of what is happening
                    m_graphicDirty = false; // Clear for next time so we don't try to save twice when not needed
                    if (!duplicating && containerHelper != null)
                    {
                        // For example, HasClientControl false gives a thumbnail; true with
                        // HasCommonControl true gives one; true with false skips it.
                        if (containerHelper.HasClientControl == false || containerHelper.HasCommonControl == true)
                        {
                            SetThumbnailandPreview(containerHelper, true);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.LogError(m_graphicName + ": Set _VisualElementDefinition: " + ex.Message);
            }
            finally
            {
                if (containerHelper != null)
                    containerHelper.Dispose();
            }
            PackageLogger.LogCustom(PackageLogger.CustomFlags.ObjectWizard, string.Format("Completed - validating linked symbol '{0}'", m_graphicName));
        }

        /// <summary>
        /// If the first four bytes, read in machine order, equal -1, the whole array is replaced by
        /// the four bytes of -2 in big-endian order. On a little-endian machine, FE FF FF FF is
        /// reversed to FF FF FF FE. Any bytes after the header are dropped. An array shorter than
        /// four bytes throws, and ValidateLinkedSymbol's catch logs it.
        /// </summary>
        private void MigrateExternalContentVeDef(ref byte[] graphicDefinition)
        {
            int version = BitConverter.ToInt32(graphicDefinition, 0);
            if (version == -1)
            {
                graphicDefinition = BitConverter.GetBytes(-2);
                if (BitConverter.IsLittleEndian)
                {
                    graphicDefinition = graphicDefinition.Reverse<byte>().ToArray();
                }
            }
        }

        /// <summary>
        /// Writes the new list as a 1-based string array only when IsVERLMatched reports a
        /// difference. A null new list writes an empty array, which clears the stored list.
        /// </summary>
        private void UpdateVisualElementReferenceListForSymbol(aaVisualElementReference[] veRefExisting, ArrayList veRefNew)
        {
            scratchMxValue.Empty();

            if (IsVERLMatched(veRefExisting, veRefNew) == false)
            {
                if (veRefNew != null)
                {
                    string veRef = string.Empty;
                    for (int i = 0, len = veRefNew.Count; i < len; i++)
                    {
                        MxValue value = new MxValueClass();
                        string reference = veRefNew[i] as string;
                        value.PutString(reference);
                        scratchMxValue.PutElement(i + 1, value);  // Not zero based
                        if (i > 0)
                        {
                            veRef += ", ";
                        }
                        veRef += reference;
                        if (Marshal.IsComObject(value)) Marshal.ReleaseComObject(value);
                    }
                }

                AttributeHandle veRefList = m_packageSite.GetAttributeHandle(GetFullAttributeName("_VisualElementReferenceList"));
                veRefList.shIndex1 = -1;
                m_packageSite.SetAttribute(ref veRefList, scratchMxValue);
            }
        }

        /// <summary>
        /// Returns false when either side is null, so an update follows. Otherwise the counts must
        /// match and each pair must be equal in order, compared case-insensitively. For example,
        /// ["a.B"] matches ["A.b"], an empty entry on either side is a mismatch, and two empty
        /// lists match.
        /// </summary>
        private bool IsVERLMatched(aaVisualElementReference[] veRefExisting, ArrayList veRefNew)
        {
            bool veRefsMatch = false;
            if (veRefExisting !=null && veRefNew != null)
            {
                int countExisting = veRefExisting.Length;
                int countNew = veRefNew.Count;
                if (countExisting == countNew)
                {
                    for (int i = 0; i < countExisting; i++)
                    {
                        string referenceExisting = veRefExisting[i].VisualElementReference;
                        string referenceNew = veRefNew[i] as string;
                        if (String.IsNullOrEmpty(referenceExisting)
                            || String.IsNullOrEmpty(referenceNew)
                            || !referenceExisting.ToUpperInvariant().Equals(referenceNew.ToUpperInvariant()))
                        {
                            return veRefsMatch;
                        }
                    }
                    veRefsMatch = true;
                }
            }
            return veRefsMatch;
        }

        /// <summary>
        /// Does nothing when the helper produces no thumbnail. Otherwise the thumbnail and the
        /// preview are each written when saving, when no value is stored yet, or when the hash
        /// comparison shows a change. Each keeps the struct id read from its own stored value,
        /// because the second read overwrites thumbnailGUID.
        /// </summary>
        private void SetThumbnailandPreview(ContainerHelper containerHelper, bool savingGraphic)
        {
            try
            {
                byte[] thumbnail;
                byte[] preview;
                containerHelper.GetThumbnailandPreview(out thumbnail, out preview);
                if (thumbnail != null)
                {
                    AttributeHandle thumbnailHandle = m_packageSite.GetAttributeHandle(GetFullAttributeName("_Thumbnail"));
                    AttributeHandle previewHandle = m_packageSite.GetAttributeHandle(GetFullAttributeName("_Preview"));

                    int thumbnailGUID = 0;
                    byte[] existingThumbnail = null;
                    m_packageSite.GetAttribute(ref thumbnailHandle, scratchMxValue);
                    scratchMxValue.GetCustomStructVB(out thumbnailGUID, ref existingThumbnail);
                    if (savingGraphic || existingThumbnail == null || IsEqualValue(thumbnail, existingThumbnail) == false)
                    {
                        scratchMxValue.PutCustomStructVB(thumbnailGUID, ref thumbnail);
                        m_packageSite.SetAttribute(ref thumbnailHandle, scratchMxValue);
                        m_thumbnailandPreviewSaved = true;
                    }

                    byte[] existingPreview = null;
                    m_packageSite.GetAttribute(ref previewHandle, scratchMxValue);
                    scratchMxValue.GetCustomStructVB(out thumbnailGUID, ref existingPreview);
                    if (savingGraphic || existingPreview == null ||IsEqualValue(preview, existingPreview) == false)
                    {
                        scratchMxValue.PutCustomStructVB(thumbnailGUID, ref preview);
                        m_packageSite.SetAttribute(ref previewHandle, scratchMxValue);
                        m_thumbnailandPreviewSaved = true;
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.LogError(m_graphicName + ": Error during thumbnail creation. " + ex.Message);
            }
        }

        /// <summary>
        /// An empty result makes GetFullAttributeName and LockAttribute use the unprefixed, root
        /// attribute names.
        /// </summary>
        private string GetPrimitiveFullName()
        {
            IPrimitiveShape shape = m_packageSite.GetPrimitiveShape(m_primitiveId);
            if (shape != null)
            {
                return shape.FullName;
            }
            else
            {
                return string.Empty;
            }
        }

        #region IPrimitivePackage Members

        /// <summary>
        /// Must run before any other member, since every path uses the site. The library-symbol
        /// flag depends on CodeBase beginning with "ellelix.symbol", compared in lower case. The
        /// instance starts dirty so that the first validate compiles.
        /// </summary>
        public void Initialize(short primId, IPrimitivePackageSite primitivePackageSite)
        {
            m_packageSite = primitivePackageSite;
            m_primitiveId = primId;
            m_primitiveFullName = GetPrimitiveFullName();

            AttributeHandle hTemplate = m_packageSite.GetAttributeHandle("_IsTemplate");
            m_packageSite.GetAttribute(ref hTemplate, scratchMxValue);
            m_isTemplate = scratchMxValue.GetBoolean();

            AttributeHandle hCodeBase = m_packageSite.GetAttributeHandle("CodeBase");
            m_packageSite.GetAttribute(ref hCodeBase, scratchMxValue);
            string codeBase = scratchMxValue.GetString();
            // Compared in lower case, so "ElleLix.Symbol.Tank" counts as a library symbol.
            codeBase = codeBase.ToLower();
            if (codeBase.StartsWith("ellelix.symbol"))
            {
                m_isLibrarySymbol = true; // Symbol is a library symbol.
            }
            else
            {
                m_isLibrarySymbol = false; // Symbol is a visualization container.
            }

            AttributeHandle hTagName = m_packageSite.GetAttributeHandle("Tagname");
            m_packageSite.GetAttribute(ref hTagName, scratchMxValue);
            string tagName = scratchMxValue.GetString();

            // For example, tag "Obj1" with primitive "P1" gives "Obj1.P1" for a container, while a
            // library symbol "Tank1" stays "Tank1".
            if (m_isLibrarySymbol)
                m_graphicName = tagName;
            else
                m_graphicName = tagName + "." + m_primitiveFullName;

            if (m_isLibrarySymbol)
            {
                m_owningAutomationObjectName = string.Empty;
            }
            else
            {
                m_owningAutomationObjectName = tagName;
            }
            m_graphicDirty = true;  // We are new and need to check to make sure we reference everything we use
        }

        /// <summary>
        /// Handles the definition-changed id (100) and the internal definition id (105). The static
        /// tag validation flag is turned off for the call and restored at the end. The caller's
        /// mxValue is released here whatever the id, so the caller must not use it afterwards. The
        /// return value is always empty.
        /// </summary>
        public string SetHandler(ref AttributeHandle attrHandle, IMxValue mxValue)
        {
            bool isTagValidationRequired = aaGraphicContainer.IsTagValidationRequired;
            aaGraphicContainer.IsTagValidationRequired = false;  // No need to revalidate because we ARE validating.

            if (attrHandle.shAttributeId == (short)ID.id_VisualElementDefinitionChanged)
            {
                m_primitiveFullName = GetPrimitiveFullName();
                AttributeHandle hGraphicDefinition = m_packageSite.GetAttributeHandle(GetFullAttributeName("_VisualElementDefinition"));
                // While the package itself is writing, the value is only stored under
                // _VisualElementDefinition.
                if (m_suspendVisualElementDefinitionSetHandler)
                {
                    m_packageSite.SetAttribute(ref hGraphicDefinition, mxValue);
                }
                else
                {
                    bool duplicating = false;
                    AttributeHandle hDuplicating = m_packageSite.GetAttributeHandle(GetFullAttributeName("_Duplicating"));
                    // A primitive id above zero shows the _Duplicating attribute exists; a failed
                    // read leaves duplicating false.
                    if (hDuplicating.shPrimitiveId > 0)
                    {
                        try
                        {
                            m_packageSite.GetAttribute(ref hDuplicating, scratchMxValue);
                            duplicating = scratchMxValue.GetBoolean();
                        }
                        catch { }
                    }
                    // Is someone trying to modify the visual element definition outside Graphic Editor?
                    if (PackageHost is Configuration.Internal.IPackageServer)
                    {
                        // With a package server host, the value is stored as given and none of the
                        // derived attributes are rebuilt.
                        m_packageSite.SetAttribute(ref hGraphicDefinition, mxValue);
                    }
                    else
                    {
                        // When calling SaveGraphicDefinition() against local changes made through the container itself,
                        // only need to load the current version to do validation and generate thumbnail and preview. There is
                        // no need to valide the versioning.

                        m_graphicDefinitionSaved = false;
                        m_thumbnailandPreviewSaved = false;
                        // Runs the full cycle with savingGraphic true, so ids are regenerated and
                        // the reference list is always written.
                        SaveGraphicDefinition(ref hGraphicDefinition, mxValue, true, duplicating, "Set Handler");
                        // Clears _Duplicating after the save, so the next definition set is not
                        // treated as a duplicate.
                        if (hDuplicating.shPrimitiveId > 0)
                        {
                            try
                            {
                                scratchMxValue.PutBoolean(false);
                                m_packageSite.SetAttribute(ref hDuplicating, scratchMxValue);
                            }
                            catch { }
                        }
                    }
                    string graphicDefinitionSaved = m_graphicDefinitionSaved ? " - GraphicDefinition [saved]" : " - GraphicDefinition [SKIPPED]";
                    string thumbnailandPreviewSaved = m_thumbnailandPreviewSaved ? " - Thumbnail [saved]" : " - Thumbnail [SKIPPED]";
                    Logger.LogTrace("SetHandler: " + m_graphicName + graphicDefinitionSaved + thumbnailandPreviewSaved);
                }
            }
            else if (attrHandle.shAttributeId == (short)ID.id_GraphicDefinitionInternal)
            {
                // Graphic editor save: the definition is stored with the suspend flag raised, the
                // GRM copy is regenerated, and the warnings and runtime dependencies are copied
                // from their attributes instead of compiling.
                m_primitiveFullName = GetPrimitiveFullName();
                try
                {
                    //Save on graphic editor save
                    AttributeHandle hGraphicDefinition = m_packageSite.GetAttributeHandle(GetFullAttributeName("_VisualElementDefinition"));
                    m_suspendVisualElementDefinitionSetHandler = true;
                    m_packageSite.SetAttribute(ref hGraphicDefinition, mxValue);
                    SaveGraphicDefinitionForGRMOnGraphicEditorSave(mxValue);

                    m_suspendVisualElementDefinitionSetHandler = false;
                    m_graphicDirty = false; // We don't want to save the definition when we are on top of the symbol when we force an update

                    // Copy the warn messages
                    AttributeHandle hWarnings = m_packageSite.GetAttributeHandle(GetFullAttributeName("_ConfigWarnings"));
                    m_packageSite.GetAttribute(ref hWarnings, scratchMxValue);
                    // Only a one-dimensional array is read. Its non-empty strings replace
                    // m_errors, and Validate later reports them.
                    m_errors.Clear();
                    short dimensionCount;
                    scratchMxValue.GetDimensionCount(out dimensionCount);
                    if (dimensionCount == 1)
                    {
                        int size;
                        scratchMxValue.GetDimensionSize(out size);
                        for (int i = 0; i < size; i++)
                        {
                            MxValue indexval = new MxValueClass();
                            scratchMxValue.GetElement(i + 1, indexval);
                            string warn = indexval.GetString();
                            if (warn != "")
                            {
                                m_errors.Add(warn);
                            }
                            if (Marshal.IsComObject(indexval)) Marshal.ReleaseComObject(indexval);
                        }
                    }
                    // Copy the list of runtime dependencies

                    var packageSite = m_packageSite as Configuration.Internal.IPrimitivePackageSiteInternal;
                    // Dependencies are rebuilt from the non-empty entries of _RuntimeDependencies.
                    // The array is then written back unchanged and the scratch value emptied.
                    packageSite.ClearRuntimeDependencies(); // Runtime dependencies we add

                    AttributeHandle hRuntimeDependencies = m_packageSite.GetAttributeHandle(GetFullAttributeName("_RuntimeDependencies"));
                    m_packageSite.GetAttribute(ref hRuntimeDependencies, scratchMxValue);
                    dimensionCount = 0;
                    scratchMxValue.GetDimensionCount(out dimensionCount);
                    if (dimensionCount == 1)
                    {
                        int size;
                        scratchMxValue.GetDimensionSize(out size);
                        for (int i = 0; i < size; i++)
                        {
                            MxValue indexval = new MxValueClass();
                            scratchMxValue.GetElement(i + 1, indexval);
                            string filenameLocation = indexval.GetString();
                            if (filenameLocation != "")
                            {
                                packageSite.AddRuntimeDependency(filenameLocation, "QuickScript2 Library");
                            }
                            if (Marshal.IsComObject(indexval)) Marshal.ReleaseComObject(indexval);
                        }
                        // Put it back
                        m_packageSite.SetAttribute(ref hRuntimeDependencies, scratchMxValue);
                        scratchMxValue.Empty();
                    }
                }
                catch (Exception ex)
                {
                    // Lowers the suspend flag, because the exception may have skipped the reset
                    // above.
                    m_suspendVisualElementDefinitionSetHandler = false;
                    Logger.LogError(m_graphicName + ": SetHandler for _VisualElementDefinitionChanged - " + ex.Message);
                }
            }
            // Cleanup
            if (Marshal.IsComObject(mxValue)) Marshal.ReleaseComObject(mxValue);
            aaGraphicContainer.IsTagValidationRequired = isTagValidationRequired;
            return string.Empty;

        }

        /// <summary>
        /// Generates the graphic definition for GRM independent of the graphic editor's loaded mode.
        /// </summary>
        /// <param name="mxValue">The graphic definition.</param>
        private void SaveGraphicDefinitionForGRMOnGraphicEditorSave(IMxValue mxValue)
        {
            int graphicDefinitionGuid;
            byte[] graphicDefinition = null;
            mxValue.GetCustomStructVB(out graphicDefinitionGuid, ref graphicDefinition);
            int operatingMode = GetOperatingMode();
            try
            {
                SetOperatingMode(OPERATING_MODE_CONFIGURATION);
                long containerLoadTime, grmConversionAndSaveTime;
                aaVisualElementReference[] embeddedVisualElementReferences = GetTopLevelVisualElementReferences();
                using (ContainerHelper containerHelper = LoadGraphicDefinition(false, false, null, embeddedVisualElementReferences, graphicDefinition, false, out containerLoadTime))
                {
                    SaveGraphicDefinitionForGRM(graphicDefinitionGuid, containerHelper.Container, out grmConversionAndSaveTime);
                }
                LogTime("Graphic Editor Save", "Root container only", containerLoadTime, grmConversionAndSaveTime);
            }
            finally
            {
                SetOperatingMode(operatingMode);
            }
        }

        /// <summary>
        /// Only records the values. The next SaveGraphicDefinition applies them, and every save
        /// after that does too.
        /// </summary>
        public void SetSymbolSize(string sizeMode, int width, int height)
        {
            this.m_setAdditonalProperties = true;
            this.m_sizeMode = sizeMode;
            this.m_fixedWidth = width;
            this.m_fixedHeight = height;
        }

        private string m_sizeMode = "Auto";
        private bool m_setAdditonalProperties = false;
        private bool m_getSymbolSize = false;
        private int m_fixedWidth;
        private int m_fixedHeight;

        /// <summary>
        /// This function enables the clients to query the width and height of any symbol with out loading into UI process.
        /// </summary>
        public void GetSymbolSize(out string sizeMode, out int width, out int height, IMxValue mxValue)
        {
            AttributeHandle hGraphicDefinition = m_packageSite.GetAttributeHandle(GetFullAttributeName("_VisualElementDefinition"));
            m_packageSite.SetAttribute(ref hGraphicDefinition, mxValue);
            int graphicDefinitionGuid; ;
            byte[] graphicDefinition = null;
            mxValue.GetCustomStructVB(out graphicDefinitionGuid, ref graphicDefinition);

            aaVisualElementReference[] originalTopLevelVERefs = GetTopLevelVisualElementReferences();
            using (ContainerHelper containerHelper = new ContainerHelper(m_graphicName, m_owningAutomationObjectName, m_containerType, m_packageSite, false, originalTopLevelVERefs, false))
            {
                containerHelper.Load(graphicDefinition, null);
                containerHelper.GetSymbolSize(out sizeMode, out width, out height);
            }
        }

        /// <summary>
        /// Pushes every collected warning to the site on each call. The status is a warning when at
        /// least one exists.
        /// </summary>
        public EPACKAGESTATUS Validate()
        {
            for (int i = 0; i < m_errors.Count; i++)
            {
                m_packageSite.AddWarningMessage((string)m_errors[i]);
            }

            return m_errors.Count > 0 ? EPACKAGESTATUS.ePackageWarning : EPACKAGESTATUS.ePackageGood;
        }

        /// <summary>
        /// Holds entries built by UpdateExternalNamespaces. GetExternalNamespaces returns the list
        /// itself, so callers see later rebuilds.
        /// </summary>
        private ArrayList m_ExternalNamespaces;
        public ArrayList GetExternalNamespaces()
        {
            return m_ExternalNamespaces;
        }

       

        /// <summary>
        /// Acts only on OnObjectValidate. For a template, it locks the definition attributes, loads
        /// the warnings when locked, then either runs the full validate save or applies wizard
        /// overrides for an instance container. The static tag validation flag is suspended for the
        /// duration.
        /// </summary>
        public void HandleEvent(int eventId, object optionalParameter)
        {
            bool isTagValidationRequired = aaGraphicContainer.IsTagValidationRequired;
            aaGraphicContainer.IsTagValidationRequired = false;  // We don't need to do reference validation.  We are about to do symbol validation.

            bool attributeLocked = false;

            if (eventId == (short)aaObjectEvent.OnObjectValidate)
            {
                Stopwatch loadWatch = Stopwatch.StartNew();
                m_primitiveFullName = GetPrimitiveFullName();
                if (m_isTemplate)
                {
                    // When this happens the primitive reflects any symbols from the referenced popup.  We want to save our symbol
                    // and not what is in the popup so we'll forcefully boost the symbol into the primitive.  Since we are locking it everything should be the correct
                    // lock level.
                    if (LockAttribute("_VisualElementDefinitionChanged"))
                    {
                        LockAttribute("_GraphicAttributes");
                        if (LockAttribute("_ConfigWarnings"))
                        {
                            attributeLocked = true;
                        }
                    }
                }
                m_graphicDefinitionSaved = false; // Logging or more control of what is happening
                m_thumbnailandPreviewSaved = false;

                // True only when the definition's lock level is derived from a parent.
                bool lockedInParent = IsLockedInParent();
                // We can't stomp on these locked attributes in the config warnings, so since
                // we have to save it to do referenced symbol validation we must lock the symbol in this case.
                if (m_isTemplate && LockAttribute("_ConfigWarnings"))
                {
                    attributeLocked = true;
                }
                // When the template lock was newly applied or the parent locks the definition, the
                // stored warnings replace m_errors.
                if (m_packageSite != null && (attributeLocked || lockedInParent))
                {
                    AttributeHandle hWarnings = m_packageSite.GetAttributeHandle(GetFullAttributeName("_ConfigWarnings"));
                    m_packageSite.GetAttribute(ref hWarnings, scratchMxValue);
                    m_errors.Clear();
                    short dimensionCount;
                    scratchMxValue.GetDimensionCount(out dimensionCount);
                    if (dimensionCount == 1)
                    {
                        int size;
                        scratchMxValue.GetDimensionSize(out size);
                        for (int i = 0; i < size; i++)
                        {
                            MxValue indexval = new MxValueClass();
                            scratchMxValue.GetElement(i + 1, indexval);
                            string warn = indexval.GetString();
                            if (warn != "")
                            {
                                m_errors.Add(warn);
                            }
                            if (Marshal.IsComObject(indexval)) Marshal.ReleaseComObject(indexval);
                        }
                    }
                }

                // A full save runs only while dirty and when either this pass newly locked the
                // attributes or the definition is not locked by a parent. A dirty, parent-locked,
                // not newly locked definition skips it. The flag is also raised inside
                // SaveGraphicDefinition, so it is false again afterwards either way.
                if (m_graphicDirty && ((attributeLocked || !lockedInParent)))
                {
                    AttributeHandle hGraphicDefinition = m_packageSite.GetAttributeHandle(GetFullAttributeName("_VisualElementDefinition"));
                    m_packageSite.GetAttribute(ref hGraphicDefinition, scratchMxValue);
                    m_suspendVisualElementDefinitionSetHandler = true;  // Need to delegate _VisualElementDefinition being sent/received from the runtime side
                    SaveGraphicDefinition(ref hGraphicDefinition, scratchMxValue, false, false, "Pre-validate");
                    m_suspendVisualElementDefinitionSetHandler = false;
                }
                else if (!m_isTemplate && !m_isLibrarySymbol)
                {
                    ValidateInstanceSymbolWithWizardOverrides(); // Override content in symbol instances.
                }

                string graphicDefinitionSaved = m_graphicDefinitionSaved ? " - GraphicDefinition [saved]" : " - GraphicDefinition [SKIPPED]";
                string thumbnailandPreviewSaved = m_thumbnailandPreviewSaved ? " - Thumbnail and Preview [saved]" : " - Thumbnail and Preview [SKIPPED]";
                loadWatch.Stop();
                Logger.LogTrace("Validate: " + m_graphicName + graphicDefinitionSaved + thumbnailandPreviewSaved);
            }
            aaGraphicContainer.IsTagValidationRequired = isTagValidationRequired;
        }

        /// <summary>
        /// Needs an existing _SymbolOverrides attribute, meaning both the primitive id and the
        /// attribute id are above zero. It parses the XML and picks the first override whose Name
        /// equals this primitive's full name, ignoring case under the current culture. If nothing
        /// is found, or the override reports no overrides, loading is skipped. Otherwise
        /// SaveGraphicDefinition runs with the override, which for an instance only refreshes
        /// attribute references.
        /// </summary>
        private void ValidateInstanceSymbolWithWizardOverrides()
        {
            AttributeHandle wizardOverridesHandle = m_packageSite.GetAttributeHandle("_SymbolOverrides");

            if (wizardOverridesHandle.shPrimitiveId <= 0 || wizardOverridesHandle.shAttributeId <= 0)
            {
                PackageLogger.LogCustom(PackageLogger.CustomFlags.ObjectWizard, string.Format("_SymbolOverrides attribute doesnt exist on the instance for the selected instance '{0}', hence skipping loading and compiling the graphic.", m_graphicName));
                return;
            }

            m_packageSite.GetAttribute(ref wizardOverridesHandle, scratchMxValue);
            string wizardOverridesXml = scratchMxValue.GetString();
            IEnumerable<SymbolOverride> overrides = WizardSettings.GetSymbolOverrides(wizardOverridesXml);
            if (overrides == null)
            {
                PackageLogger.LogCustom(PackageLogger.CustomFlags.ObjectWizard, "Failed to load 'SymbolOverrides' from the attribute, hence skipping loading and compiling the graphic.");
                return;
            }
            var overrideByName = overrides
                .FirstOrDefault(x => string.Equals(x.Name, m_primitiveFullName, StringComparison.CurrentCultureIgnoreCase));
            if (overrideByName == null || overrideByName.OverridesExist == false)
            {
                PackageLogger.LogCustom(PackageLogger.CustomFlags.ObjectWizard, string.Format("There are no symboloverrides for the selected symbol '{0}', hence skipping loading and compiling the graphic.", m_graphicName));
                return;
            }
            PackageLogger.LogCustom(PackageLogger.CustomFlags.ObjectWizard, string.Format("Started validating the symbol for the selected symbol '{0}', with available object wizard symbol overrides \n\r\t {1}", m_graphicName, overrideByName));

            AttributeHandle hGraphicDefinition = m_packageSite.GetAttributeHandle(GetFullAttributeName("_VisualElementDefinition"));
            m_packageSite.GetAttribute(ref hGraphicDefinition, scratchMxValue);
            SaveGraphicDefinition(ref hGraphicDefinition, scratchMxValue, false, false, "Pre-validate Wizard Overrides", overrideByName);
            PackageLogger.LogCustom(PackageLogger.CustomFlags.ObjectWizard, string.Format("Completed validating the symbol '{0}' with available object wizard symbol overrides.", m_graphicName));

        }

        /// <summary>
        /// Reads the attribute's lock property and sets it to locked unless it is already locked or
        /// derived. Returns true only when it changed the lock, so calling it twice on the same
        /// attribute returns false the second time.
        /// </summary>
        private bool LockAttribute(string attr)
        {
            if (m_primitiveFullName.Length > 0)
            {
                attr = m_primitiveFullName + "." + attr;
            }

            AttributeHandle handle = m_packageSite.GetAttributeHandle(attr);
            handle.shPropertyId = (short)aaPropertyID.aaPROPLockEnum;
            m_packageSite.GetAttribute(ref handle, scratchMxValue);
            string str;
            short shDataType, shLockLevel, shIOFlags;
            scratchMxValue.GetCustomEnum(out str, out shLockLevel, out shDataType, out shIOFlags);
            bool changed = false;
            if (shLockLevel != (short)aaObjectLockLevel.aaLockLocked && shLockLevel != (short)aaObjectLockLevel.aaLockDerived)
            {
                scratchMxValue.PutCustomEnum(null, (short)aaObjectLockLevel.aaLockLocked, 0, 0);
                m_packageSite.SetAttribute(ref handle, scratchMxValue);
                changed = true;
            }
            return changed;
        }

        /// <summary>
        /// Only a derived lock level counts as locked in the parent; a locally locked definition
        /// returns false.
        /// </summary>
        private bool IsLockedInParent()
        {
            string attr = "_VisualElementDefinition";

            if (m_primitiveFullName.Length > 0)
            {
                attr = m_primitiveFullName + "." + attr;
            }

            AttributeHandle handle = m_packageSite.GetAttributeHandle(attr);
            handle.shPropertyId = (short)aaPropertyID.aaPROPLockEnum;
            m_packageSite.GetAttribute(ref handle, scratchMxValue);
            string str;
            short type, lockLevel, ioFlag;
            scratchMxValue.GetCustomEnum(out str, out lockLevel, out type, out ioFlag);
            return (lockLevel == (short)aaObjectLockLevel.aaLockDerived);
        }

        #endregion

        #region IMigratePrimitive Members

        /// <summary>
        /// No migration is done, and child primitives are not migrated automatically.
        /// </summary>
        public void MigratePrimitive(IPrimitivePackageSite readOnlyObjectToMigrateFrom, short originalPrimitiveId, out bool autoMigrateChildPrimitives)
        {
            autoMigrateChildPrimitives = false;
        }

        #endregion
    }
}
