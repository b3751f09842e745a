// Stand-in for the vendor's graphic library (renderer and engine), as far as the graphic package
// calls it. Its symbol and display containers read and write a small line-based text definition:
//
//   graphic                           first line
//   size Fixed|Auto <width> <height>
//   content <content type>
//   locales <lcid> <lcid>...          locale <lcid>   (the loaded locale)
//   attr <reference>                  an attribute reference used by an animation
//   lib <file>                        a script library used by the graphic
//   embed <Symbol:Name> [#id]         an embedded symbol (its content comes from the galaxy)
//   control <reference> [#id]         an embedded client control
//   widget <reference>                an HTML widget
//   include <name> [#index]           a symbol in the manifest
//   showdisplay <name> [#id]          show-display animation;  showsymbol <name> [#id]: show-symbol
//   viewapp <name>                    a view application referenced
//   script <name> <ns>=<assembly>;... a client script and the namespaces it imports
//   rel <reference>                   relative attribute reference kept by a library symbol
//   relve <Type:name>                 relative visual-element reference kept by a library symbol
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using ElleLix.Configuration.ObjectWizard;
using ElleLix.Scripting;
using ElleLix.Visualization.GalaxyProxy;
using ElleLix.Visualization.GraphicLibrary.CommonControls;
using ElleLix.Visualization.GraphicLibraryInternal;

namespace ElleLix.Visualization.GraphicLibrary
{
    public enum aaContainerType { Symbol, Display, ViewWindowDisplayType }
    public enum aaGraphicChangeType { None = 0, Change = 1 }
    public enum aaSizeMode { Auto, Fixed }
    public enum aaDesignMode { Design, Test, Runtime }
    public enum aaInitializationMode { Normal, Minimal }
    public enum aaHostingAssembly { GraphicEditor, GraphicPackage, Runtime }
    public enum aaDisplayReferenceType { VisualElement, Expression }
    public enum aaSymbolReferenceType { VisualElement, Expression }
    public enum DefaultNamespaces { View, Runtime }

    public class aaVisualElementReference
    {
        public aaVisualElementReference(string visualElementReference, string owningObject)
        {
            VisualElementReference = visualElementReference;
            OwningObject = owningObject;
        }

        public string VisualElementReference { get; }
        public string OwningObject { get; }
    }

    public class aaSymbolInfo
    {
        public string OwningAutomationObjectName { get; set; }
        public string Tagname { get; set; }
        public string HierarchicalName { get; set; }
        public string ContainedName { get; set; }
    }

    public class aaVEReference
    {
        public string VEReferenceString { get; set; }
        public int Index { get; set; } = -1;
    }

    public abstract class aaGraphicElement
    {
    }

    public class aaEmbeddedSymbol : aaGraphicElement
    {
        public string SymbolReference { get; set; }
        public int InternalId { get; set; } = -1;

        /// <summary>The embedded symbol's own definition, when embedded content is loaded.</summary>
        public aaSymbolGraphicContainer Content { get; set; }
    }

    public class aaEmbeddedClientControl : aaGraphicElement
    {
        public string ClientControlReference { get; set; }
        public int InternalId { get; set; } = -1;
    }

    public class aaShowDisplayAnimation
    {
        public string Display { get; set; }
        public aaDisplayReferenceType DisplayReferenceType { get; set; }
        public int InternalId { get; set; } = -1;
    }

    public class aaShowSymbolAnimation
    {
        public string Symbol { get; set; }
        public aaSymbolReferenceType SymbolReferenceType { get; set; }
        public int InternalId { get; set; } = -1;
    }

    public class aaIndividualCompiledInfo
    {
        public string Name { get; set; }
        public List<string> Attributes { get; set; }
    }

    public class aaClientScript : IClientScript
    {
        public string Name { get; set; }
        public IList<KeyValuePair<string, string>> Imports { get; } = new List<KeyValuePair<string, string>>();
    }

    public class aaCompiledBinaries
    {
        public List<IClientScript> CompiledScripts { get; set; }
    }

    public class aaCompiledData
    {
        public aaCompiledData(bool runtime)
        {
            Runtime = runtime;
        }

        public bool Runtime { get; }
        public ArrayList Attributes { get; set; }
        public ArrayList Libraries { get; set; }
        public ArrayList Errors { get; set; }
        public ArrayList ShowDisplayAnimations { get; set; }
        public ArrayList ShowSymbolAnimations { get; set; }
        public List<string> ViewAppReferences { get; set; }
        public bool ShowIndividualCompiledInfo { get; set; }
        public List<aaIndividualCompiledInfo> IndividualCompiledInfos { get; set; }
        public aaCompiledBinaries CompiledBinaries { get; set; }
    }

    /// <summary>Compiles the graphic's scripts and expressions; resolves library files.</summary>
    public class aaExpressionClientScriptCompiler : IDisposable
    {
        public aaExpressionClientScriptCompiler(string quickScriptLibraryPath, string scriptsDirectory, string baseDirectory)
        {
            LibraryPath = quickScriptLibraryPath ?? string.Empty;
            ScriptsDirectory = scriptsDirectory;
            BaseDirectory = baseDirectory;
        }

        public string LibraryPath { get; }
        public string ScriptsDirectory { get; }
        public string BaseDirectory { get; }

        public string GetLibraryFile(string library)
        {
            return Path.Combine(LibraryPath, library);
        }

        public void Dispose()
        {
        }
    }

    public class aaGraphicAttributeManager
    {
        public aaExpressionClientScriptCompiler Compiler { get; set; }
    }

    public class aaSharedAmbientData : IDisposable
    {
        public int DefaultLocaleId { get; set; } = 1033;
        public int[] LocaleIds { get; private set; } = { 1033 };
        public string[] FontNames { get; private set; } = { "Arial" };

        public void SetLocaleList(int[] localeIds, string[] fontNames)
        {
            LocaleIds = localeIds;
            FontNames = fontNames;
        }

        public void Dispose()
        {
        }
    }

    public class aaServiceManager : IDisposable
    {
        private readonly Dictionary<Type, object> m_services = new Dictionary<Type, object>();

        public void RegisterService(Type serviceType, object service) { m_services[serviceType] = service; }
        public void UnregisterService(Type serviceType) { m_services.Remove(serviceType); }

        public object GetService(Type serviceType)
        {
            object service;
            return m_services.TryGetValue(serviceType, out service) ? service : null;
        }

        public void Dispose() { m_services.Clear(); }
    }

    /// <summary>The container host: gives the graphics of the galaxy through the registered services.</summary>
    public class aaGraphicContainerHost : IDisposable
    {
        private readonly aaServiceManager m_services;

        public aaGraphicContainerHost(aaServiceManager services, aaGlobalNamedStyleCollectionInfo namedStyles)
        {
            m_services = services;
            NamedStyles = namedStyles;
        }

        public string SymbolName { get; set; }
        public aaGlobalNamedStyleCollectionInfo NamedStyles { get; }
        public aaVisualElementReference[] EmbeddedVisualElementReferences { get; private set; }

        public void Initialize(aaVisualElementReference[] embeddedVisualElementReferences, bool runtime)
        {
            EmbeddedVisualElementReferences = embeddedVisualElementReferences;
        }

        public Stream GetGraphic(aaVisualElementReference reference, out aaVisualElementReference[] embeddedElements, out aaSymbolInfo symbolInfo)
        {
            IaaGalaxyGraphics graphics = m_services.GetService(typeof(IaaGalaxyGraphics)) as IaaGalaxyGraphics;
            if (graphics == null)
                throw new InvalidOperationException("No galaxy graphics service.");
            byte[] definition;
            string[] references;
            if (!graphics.GetGraphic(reference.VisualElementReference, out definition, out references))
                throw new KeyNotFoundException("The galaxy has no graphic " + reference.VisualElementReference + ".");

            embeddedElements = (references ?? new string[0]).Select(r => new aaVisualElementReference(r, reference.OwningObject)).ToArray();
            string name = reference.VisualElementReference.Substring(reference.VisualElementReference.IndexOf(':') + 1);
            symbolInfo = new aaSymbolInfo { Tagname = name, HierarchicalName = name, ContainedName = name, OwningAutomationObjectName = reference.OwningObject };
            return new MemoryStream(definition);
        }

        public void Dispose()
        {
        }
    }

    /// <summary>Statics shared by every container of the process.</summary>
    public static class aaGraphicContainer
    {
        public static DefaultNamespaces AppNamespace { get; set; } = DefaultNamespaces.View;
        public static bool IsPreviewValidation { get; set; }
        public static bool IsTagValidationRequired { get; set; } = true;

        /// <summary>Adds the relative attribute references of the loaded embedded library symbols,
        /// resolved against the container's owning object.</summary>
        public static void GetEmbeddedLibraryGraphicsRelativeReferences(aaSymbolDisplayContainerBase container, ArrayList attributes)
        {
            foreach (aaEmbeddedSymbol symbol in container.EmbeddedSymbols.Where(s => s.Content != null))
                foreach (string reference in symbol.Content.RelativeAttributeReferences)
                    AddNew(attributes, aaPackageSupport.ResolveRelativeReference(reference, container.OwningObject));
        }

        /// <summary>Same for the relative visual-element references ("Type:Me.Name").</summary>
        public static void GetEmbeddedLibraryGraphicsRelativeVisualElementReferences(aaSymbolDisplayContainerBase container, ArrayList veReferences)
        {
            foreach (aaEmbeddedSymbol symbol in container.EmbeddedSymbols.Where(s => s.Content != null))
            {
                foreach (string reference in symbol.Content.RelativeVisualElementReferences)
                {
                    int colon = reference.IndexOf(':');
                    AddNew(veReferences, reference.Substring(0, colon + 1) + aaPackageSupport.ResolveRelativeReference(reference.Substring(colon + 1), container.OwningObject));
                }
            }
        }

        private static void AddNew(ArrayList list, string item)
        {
            if (!list.Cast<object>().Any(o => string.Equals(o as string, item, StringComparison.OrdinalIgnoreCase)))
                list.Add(item);
        }
    }

    /// <summary>Base of the symbol and display containers: load, save, compile, thumbnails.</summary>
    public abstract class aaSymbolDisplayContainerBase : IDisposable
    {
        private const string Header = "graphic";
        private static readonly Regex s_reference = new Regex(@"^(\w+:)?[A-Za-z_$][\w$]*(\.[\w$#\[\]]+)*$");

        private readonly aaGraphicContainerHost m_host;
        private readonly aaSharedAmbientData m_ambientData;
        protected aaSizeMode m_sizeMode = aaSizeMode.Auto;
        protected int m_width = 100;
        protected int m_height = 100;
        protected string m_contentType = string.Empty;
        private readonly List<string> m_attributes = new List<string>();
        private readonly List<string> m_libraries = new List<string>();
        private readonly List<string> m_viewApps = new List<string>();
        private readonly List<aaGraphicElement> m_elements = new List<aaGraphicElement>();
        private readonly List<aaVEReference> m_manifest = new List<aaVEReference>();
        private readonly List<aaShowDisplayAnimation> m_showDisplays = new List<aaShowDisplayAnimation>();
        private readonly List<aaShowSymbolAnimation> m_showSymbols = new List<aaShowSymbolAnimation>();
        private readonly List<aaClientScript> m_scripts = new List<aaClientScript>();

        protected aaSymbolDisplayContainerBase(aaGraphicContainerHost host, Control parent, aaDesignMode designMode, aaInitializationMode initializationMode, aaSharedAmbientData ambientData)
        {
            m_host = host;
            m_ambientData = ambientData;
            DesignMode = designMode;
        }

        public aaDesignMode DesignMode { get; }
        public bool LoadEmbeddedContent { get; set; } = true;
        public Graphics MeasureStringGraphics { get; set; }
        public aaHostingAssembly HostingAssembly { get; set; }
        public bool LoadedFromGraphicPackage { get; set; }
        public bool SavingGraphic { get; set; }
        public bool Duplicating { get; set; }
        public string OwningObject { get; set; } = string.Empty;
        public string VisualElementReference { get; set; }
        public aaVisualElementReference[] EmbeddedVisualElementsIdMap { get; set; }
        public aaExpressionClientScriptCompiler ExpressionClientScriptCompiler { get; set; }
        public aaGraphicAttributeManager GraphicAttributeMgr { get; } = new aaGraphicAttributeManager();
        public ArrayList RelativeAttributeReferences { get; set; } = new ArrayList();
        public ArrayList RelativeVisualElementReferences { get; set; } = new ArrayList();
        public List<int> Locales { get; private set; }
        public int LocaleID { get; set; } = 1033;
        public int PrimaryLocaleID { get; set; } = 1033;

        public bool HasClientControl { get { return m_elements.OfType<aaEmbeddedClientControl>().Any(); } }
        public bool HasCommonControl { get { return m_elements.OfType<aaHtmlWidgetControl>().Any(); } }
        public List<aaVEReference> ManifestSymbol { get { return m_manifest.Count > 0 ? m_manifest : null; } }
        public IEnumerable<aaEmbeddedSymbol> EmbeddedSymbols { get { return m_elements.OfType<aaEmbeddedSymbol>(); } }

        public void Load(Stream stream)
        {
            Load(stream, null);
        }

        /// <summary>Reads a definition; the override's reference replacements apply to the
        /// attribute references. Embedded symbols get their content from the host when
        /// LoadEmbeddedContent is set.</summary>
        public void Load(Stream stream, SymbolOverride symbolOverride)
        {
            string[] lines = new StreamReader(stream, Encoding.UTF8).ReadToEnd()
                .Split(new[] { '\n' }, StringSplitOptions.RemoveEmptyEntries).Select(l => l.Trim()).ToArray();
            if (lines.Length == 0 || lines[0] != Header)
                throw new InvalidDataException("Not a graphic definition.");

            foreach (string line in lines.Skip(1))
            {
                int space = line.IndexOf(' ');
                string keyword = space < 0 ? line : line.Substring(0, space);
                string value = space < 0 ? string.Empty : line.Substring(space + 1).Trim();
                int id = -1;
                int hash = value.LastIndexOf(" #", StringComparison.Ordinal);
                if (hash > 0 && int.TryParse(value.Substring(hash + 2), out id))
                    value = value.Substring(0, hash);
                else
                    id = -1;

                switch (keyword)
                {
                    case "size":
                        string[] size = value.Split(' ');
                        m_sizeMode = (aaSizeMode)Enum.Parse(typeof(aaSizeMode), size[0], true);
                        m_width = int.Parse(size[1]);
                        m_height = int.Parse(size[2]);
                        break;
                    case "content": m_contentType = value; break;
                    case "locales": Locales = value.Split(' ').Select(int.Parse).ToList(); break;
                    case "locale": LocaleID = PrimaryLocaleID = int.Parse(value); break;
                    case "attr": m_attributes.Add(value); break;
                    case "lib": m_libraries.Add(value); break;
                    case "viewapp": m_viewApps.Add(value); break;
                    case "embed": m_elements.Add(new aaEmbeddedSymbol { SymbolReference = value, InternalId = id }); break;
                    case "control": m_elements.Add(new aaEmbeddedClientControl { ClientControlReference = value, InternalId = id }); break;
                    case "widget": m_elements.Add(new aaHtmlWidgetControl { WidgetReference = value }); break;
                    case "include": m_manifest.Add(new aaVEReference { VEReferenceString = value, Index = id }); break;
                    case "showdisplay": m_showDisplays.Add(new aaShowDisplayAnimation { Display = value, InternalId = id }); break;
                    case "showsymbol": m_showSymbols.Add(new aaShowSymbolAnimation { Symbol = value, InternalId = id }); break;
                    case "rel": RelativeAttributeReferences.Add(value); break;
                    case "relve": RelativeVisualElementReferences.Add(value); break;
                    case "script":
                        string[] parts = value.Split(new[] { ' ' }, 2);
                        aaClientScript script = new aaClientScript { Name = parts[0] };
                        foreach (string import in (parts.Length > 1 ? parts[1] : string.Empty).Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries))
                        {
                            string[] pair = import.Split(new[] { '=' }, 2);
                            script.Imports.Add(new KeyValuePair<string, string>(pair[0].Trim(), pair.Length > 1 ? pair[1].Trim() : string.Empty));
                        }
                        m_scripts.Add(script);
                        break;
                    default:
                        throw new InvalidDataException("Unknown line in graphic definition: " + line);
                }
            }

            if (symbolOverride != null)
            {
                for (int i = 0; i < m_attributes.Count; i++)
                {
                    string replacement;
                    if (symbolOverride.References.TryGetValue(m_attributes[i], out replacement))
                        m_attributes[i] = replacement;
                }
            }

            if (LoadEmbeddedContent && m_host != null)
            {
                foreach (aaEmbeddedSymbol symbol in EmbeddedSymbols)
                {
                    try
                    {
                        aaVisualElementReference[] embedded;
                        aaSymbolInfo info;
                        using (Stream content = m_host.GetGraphic(new aaVisualElementReference(symbol.SymbolReference, OwningObject), out embedded, out info))
                        {
                            aaSymbolGraphicContainer child = new aaSymbolGraphicContainer(m_host, null, DesignMode, aaInitializationMode.Normal, m_ambientData);
                            child.LoadEmbeddedContent = false;
                            child.OwningObject = OwningObject;
                            child.Load(content);
                            symbol.Content = child;
                        }
                    }
                    catch (KeyNotFoundException)
                    {
                        // A symbol missing from the galaxy stays an empty placeholder.
                    }
                }
            }
        }

        public void Save(Stream stream)
        {
            StringBuilder text = new StringBuilder(Header + "\n");
            text.AppendFormat("size {0} {1} {2}\n", m_sizeMode, m_width, m_height);
            if (m_contentType.Length > 0)
                text.Append("content " + m_contentType + "\n");
            if (Locales != null)
                text.Append("locales " + string.Join(" ", Locales) + "\nlocale " + PrimaryLocaleID + "\n");
            m_attributes.ForEach(a => text.Append("attr " + a + "\n"));
            m_libraries.ForEach(l => text.Append("lib " + l + "\n"));
            foreach (aaGraphicElement element in m_elements)
            {
                if (element is aaEmbeddedSymbol symbol)
                    text.Append("embed " + symbol.SymbolReference + Id(symbol.InternalId) + "\n");
                else if (element is aaEmbeddedClientControl control)
                    text.Append("control " + control.ClientControlReference + Id(control.InternalId) + "\n");
                else
                    text.Append("widget " + ((aaHtmlWidgetControl)element).WidgetReference + "\n");
            }
            m_manifest.ForEach(v => text.Append("include " + v.VEReferenceString + Id(v.Index) + "\n"));
            m_showDisplays.ForEach(d => text.Append("showdisplay " + d.Display + Id(d.InternalId) + "\n"));
            m_showSymbols.ForEach(s => text.Append("showsymbol " + s.Symbol + Id(s.InternalId) + "\n"));
            m_viewApps.ForEach(v => text.Append("viewapp " + v + "\n"));
            m_scripts.ForEach(s => text.Append("script " + s.Name + " " + string.Join(";", s.Imports.Select(i => i.Key + "=" + i.Value)) + "\n"));
            foreach (string reference in RelativeAttributeReferences)
                text.Append("rel " + reference + "\n");
            foreach (string reference in RelativeVisualElementReferences)
                text.Append("relve " + reference + "\n");

            byte[] bytes = Encoding.UTF8.GetBytes(text.ToString());
            stream.Write(bytes, 0, bytes.Length);
        }

        private static string Id(int id)
        {
            return id >= 0 ? " #" + id : string.Empty;
        }

        /// <summary>Checks every attribute reference and gathers references, libraries,
        /// animations, view applications and scripts into the compiled data.</summary>
        public void CompileAll(aaExpressionClientScriptCompiler compiler, string primitiveName, aaCompiledData compiledData)
        {
            string source = primitiveName.Length > 0 ? primitiveName : VisualElementReference;
            foreach (string attribute in m_attributes)
            {
                if (!s_reference.IsMatch(attribute))
                    compiledData.Errors.Add(string.Format("{0}: '{1}' is not a valid reference.", source, attribute));
                else if (!compiledData.Attributes.Contains(attribute))
                    compiledData.Attributes.Add(attribute);
            }
            foreach (string library in m_libraries)
            {
                string file = compiler.GetLibraryFile(library);
                if (!compiledData.Libraries.Contains(file))
                    compiledData.Libraries.Add(file);
            }
            compiledData.ShowDisplayAnimations.AddRange(m_showDisplays);
            compiledData.ShowSymbolAnimations.AddRange(m_showSymbols);
            compiledData.ViewAppReferences.AddRange(m_viewApps);
            compiledData.CompiledBinaries = new aaCompiledBinaries { CompiledScripts = m_scripts.Cast<IClientScript>().ToList() };
            if (compiledData.ShowIndividualCompiledInfo)
            {
                compiledData.IndividualCompiledInfos = EmbeddedSymbols.Where(s => s.Content != null)
                    .Select(s => new aaIndividualCompiledInfo { Name = s.SymbolReference, Attributes = ((aaSymbolDisplayContainerBase)s.Content).m_attributes.Where(a => s_reference.IsMatch(a) && !aaPackageSupport.IsRelativeReference(a)).ToList() })
                    .ToList();
            }
        }

        public void GetEmbeddedVisualElements(ArrayList elements)
        {
            elements.AddRange(m_elements);
        }

        /// <summary>Every reference the graphic makes, separated by ';'.</summary>
        public string GetCrossReferenceList()
        {
            IEnumerable<string> references = m_attributes
                .Concat(m_elements.OfType<aaEmbeddedSymbol>().Select(s => s.SymbolReference))
                .Concat(m_elements.OfType<aaEmbeddedClientControl>().Select(c => c.ClientControlReference))
                .Concat(m_manifest.Select(v => aaPackageSupport.SymbolTypeName + ":" + v.VEReferenceString))
                .Concat(m_showDisplays.Select(d => aaPackageSupport.DisplayTypeName + ":" + d.Display))
                .Concat(m_showSymbols.Select(s => aaPackageSupport.SymbolTypeName + ":" + s.Symbol));
            return string.Join(";", references.Distinct(StringComparer.OrdinalIgnoreCase));
        }

        public byte[] GetThumbnail()
        {
            byte[] thumbnail, preview;
            GetThumbnailandPreview(out thumbnail, out preview);
            return thumbnail;
        }

        /// <summary>PNG images: the preview at the graphic's size, the thumbnail scaled to 32 pixels
        /// on its longer side. The frame is drawn, and a box for each embedded element.</summary>
        public void GetThumbnailandPreview(out byte[] thumbnail, out byte[] preview)
        {
            preview = Render(1f);
            thumbnail = Render(32f / Math.Max(m_width, m_height));
        }

        private byte[] Render(float scale)
        {
            int width = Math.Max(1, (int)(m_width * scale));
            int height = Math.Max(1, (int)(m_height * scale));
            using (Bitmap bitmap = new Bitmap(width, height))
            using (Graphics graphics = Graphics.FromImage(bitmap))
            using (MemoryStream png = new MemoryStream())
            {
                graphics.Clear(Color.White);
                graphics.DrawRectangle(Pens.Black, 0, 0, width - 1, height - 1);
                for (int i = 0; i < m_elements.Count; i++)
                {
                    float box = Math.Max(1f, Math.Min(width, height) / 3f);
                    float x = (i + 1) * width / (float)(m_elements.Count + 1) - box / 2;
                    graphics.FillRectangle(Brushes.SteelBlue, x, (height - box) / 2, box, box);
                }
                bitmap.Save(png, ImageFormat.Png);
                return png.ToArray();
            }
        }

        public virtual void Dispose()
        {
            foreach (aaEmbeddedSymbol symbol in EmbeddedSymbols.Where(s => s.Content != null))
                symbol.Content.Dispose();
        }
    }

    public class aaSymbolGraphicContainer : aaSymbolDisplayContainerBase
    {
        public aaSymbolGraphicContainer(aaGraphicContainerHost host, Control parent, aaDesignMode designMode, aaInitializationMode initializationMode, aaSharedAmbientData ambientData)
            : base(host, parent, designMode, initializationMode, ambientData)
        {
        }

        public aaSizeMode SizeMode { get { return m_sizeMode; } set { m_sizeMode = value; } }
        public int Width { get { return m_width; } set { m_width = value; } }
        public int Height { get { return m_height; } set { m_height = value; } }
        public string ContentType { get { return m_contentType; } set { m_contentType = value ?? string.Empty; } }
    }

    public class aaDisplayGraphicContainer : aaSymbolDisplayContainerBase
    {
        public aaDisplayGraphicContainer(aaGraphicContainerHost host, Control parent, aaDesignMode designMode, aaInitializationMode initializationMode, aaSharedAmbientData ambientData)
            : base(host, parent, designMode, initializationMode, ambientData)
        {
        }
    }

    /// <summary>The galaxy's named element styles (an XML list of Style elements with a Name).</summary>
    public class aaGlobalNamedStyleCollectionInfo : IDisposable
    {
        public List<string> StyleNames { get; } = new List<string>();

        public void LoadNamedStyleInfoList(string xml)
        {
            StyleNames.Clear();
            if (!string.IsNullOrEmpty(xml))
                StyleNames.AddRange(System.Xml.Linq.XElement.Parse(xml).Descendants("Style").Select(s => (string)s.Attribute("Name")));
        }

        public void Dispose()
        {
            StyleNames.Clear();
        }
    }

    public static class aaInstalledProductInfo
    {
        /// <summary>Language of the installed product (LanguageID under the product's installation
        /// key), English when not set.</summary>
        public static int GetInTouchDefaultLanguageID()
        {
            object value = Microsoft.Win32.Registry.GetValue(@"HKEY_LOCAL_MACHINE\SOFTWARE\Galleto\InTouch\Installation", "LanguageID", null);
            return value is int id ? id : 1033;
        }
    }
}

namespace ElleLix.Visualization.GraphicLibrary.CommonControls
{
    public class aaHtmlWidgetControl : GraphicLibrary.aaGraphicElement
    {
        /// <summary>Folder of the galaxy's HTML widgets, for every widget of the process.</summary>
        public static string m_GalaxyHtmlWidgetDir;

        public string WidgetReference { get; set; }
    }
}

namespace ElleLix.Visualization.GraphicLibrary.Common
{
    public static class ContentTypeHelper
    {
        /// <summary>The content types as stored: trimmed, without empty or repeated entries.</summary>
        public static string GetContentTypeToSave(string contentType)
        {
            return string.Join(",", (contentType ?? string.Empty).Split(',').Select(c => c.Trim())
                .Where(c => c.Length > 0).Distinct(StringComparer.OrdinalIgnoreCase));
        }
    }

}

namespace ElleLix.Visualization.GraphicLibraryInternal
{
    public static class aaPackageSupport
    {
        public const string SymbolTypeName = "Symbol";
        public const string DisplayTypeName = "Display";

        /// <summary>A reference relative to where the graphic is used: "Me.x" or "MyArea.x",
        /// "MyContainer.x" and the like.</summary>
        public static bool IsRelativeReference(string reference)
        {
            int dot = reference.IndexOf('.');
            if (dot < 0)
                return false;
            string first = reference.Substring(0, dot);
            return first.Equals("Me", StringComparison.OrdinalIgnoreCase)
                || (first.Length > 2 && first.StartsWith("My", StringComparison.OrdinalIgnoreCase));
        }

        public static bool IsRelativeVisualElementReference(string reference)
        {
            return IsRelativeReference(reference);
        }

        /// <summary>"Me.x" becomes "Owner.x" when there is an owner; anything else stays.</summary>
        public static string ResolveRelativeReference(string reference, string owningObject)
        {
            if (!string.IsNullOrEmpty(owningObject) && reference.StartsWith("Me.", StringComparison.OrdinalIgnoreCase))
                return owningObject + reference.Substring(2);
            return reference;
        }
    }
}

namespace ElleLix.Visualization.GalaxyProxy
{
    public interface IaaGalaxyGraphics
    {
        bool GetGraphic(string reference, out byte[] definition, out string[] visualElementReferences);
    }

    public interface IaaGalaxyConfiguration
    {
        string GetPath(string subFolder);
    }

    public class aaElleLixGalaxyGraphicsProxy : IaaGalaxyGraphics
    {
        private readonly Configuration.GalaxyGraphics.IGalaxyGraphics m_graphics;

        public aaElleLixGalaxyGraphicsProxy(Configuration.GalaxyGraphics.IGalaxyGraphics graphics)
        {
            m_graphics = graphics;
        }

        public bool GetGraphic(string reference, out byte[] definition, out string[] visualElementReferences)
        {
            definition = null;
            visualElementReferences = null;
            return m_graphics != null && m_graphics.GetGraphic(reference, out definition, out visualElementReferences);
        }
    }

    public class aaElleLixConfigurationProxy : IaaGalaxyConfiguration
    {
        private readonly Configuration.IGalaxyInformation2 m_information;

        public aaElleLixConfigurationProxy(Configuration.IGalaxyInformation2 information)
        {
            m_information = information;
        }

        public string GetPath(string subFolder)
        {
            return m_information.GetPath(subFolder);
        }
    }
}
