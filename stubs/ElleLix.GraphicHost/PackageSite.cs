// Stand-in for the configuration service that hosts a graphic package: the package site (attribute
// handles by name, values by primitive, attribute and property id, primitive shapes, warnings,
// runtime dependencies, galaxy graphics), the package host (galaxy paths, element styles, locales,
// view applications; a package-server variant) and the galaxy's stored graphics.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using ElleLix.Configuration;
using ElleLix.Configuration.GalaxyGraphics;
using ElleLix.Configuration.Internal;
using ElleLix.Core;

namespace ElleLix.GraphicHost
{
    /// <summary>
    /// Keeps a graphic package's attributes in memory: each name maps to a handle with index -1,
    /// and each value is kept as a copy under its primitive, attribute and property id. A lock
    /// level set by name is therefore stored under the lock property id, and it reads back as
    /// unlocked when none was stored. Reading an id that has no stored value throws, except for the
    /// lock property. Writing needs an attribute id above zero that was added before. The stored
    /// graphics hand out copies of their byte and name arrays. The host resolves folders under one
    /// root and takes each subfolder of ViewApps as a view application, keyed by its folder name.
    /// The server variant registers the galaxy and those view applications in its constructor.
    /// </summary>
    public class PackageSite : IPrimitivePackageSite, IPrimitivePackageSiteSupport, IPrimitivePackageSiteInternal
    {
        private class Shape : IPrimitiveShape
        {
            public string FullName { get; set; }
        }

        private readonly object m_host;
        private readonly GalaxyGraphics m_graphics;
        private readonly Dictionary<string, AttributeHandle> m_handles = new Dictionary<string, AttributeHandle>(StringComparer.OrdinalIgnoreCase);
        private readonly Dictionary<Tuple<short, short, short>, MxValueClass> m_values = new Dictionary<Tuple<short, short, short>, MxValueClass>();
        private readonly Dictionary<short, Shape> m_shapes = new Dictionary<short, Shape>();

        public PackageSite(object packageHost, GalaxyGraphics galaxyGraphics)
        {
            m_host = packageHost;
            m_graphics = galaxyGraphics;
        }

        public List<string> Warnings { get; } = new List<string>();
        public List<string> RuntimeDependencies { get; } = new List<string>();

        public void AddPrimitive(short primitiveId, string fullName)
        {
            m_shapes[primitiveId] = new Shape { FullName = fullName };
        }

        public void AddAttribute(string name, short primitiveId, short attributeId, MxValueClass value)
        {
            AttributeHandle handle = new AttributeHandle { shPrimitiveId = primitiveId, shAttributeId = attributeId, shIndex1 = -1 };
            m_handles[name] = handle;
            m_values[Key(handle)] = value.Clone();
        }

        /// <summary>
        /// The attributes of an object with a graphic primitive: the object's own (Tagname, CodeBase,
        /// _IsTemplate, HierarchicalName, ContainedName) and the primitive's, named with the
        /// primitive's full name in front when it has one. The definition attribute has id 100, the
        /// graphic editor's save 105.
        /// </summary>
        public void AddGraphicObject(string tagname, string codeBase, bool isTemplate, short primitiveId, string primitiveName)
        {
            AddPrimitive(primitiveId, primitiveName);
            AddAttribute("Tagname", 1, 1, Value(tagname));
            AddAttribute("CodeBase", 1, 2, Value(codeBase));
            MxValueClass template = new MxValueClass();
            template.PutBoolean(isTemplate);
            AddAttribute("_IsTemplate", 1, 3, template);
            AddAttribute("HierarchicalName", 1, 4, Value(tagname));
            AddAttribute("ContainedName", 1, 5, Value(string.Empty));

            string prefix = primitiveName.Length > 0 ? primitiveName + "." : string.Empty;
            string[] names =
            {
                "_VisualElementDefinition", "_GraphicAttributes", "_GraphicEditorSettings", "_ConfigWarnings", "_RuntimeDependencies",
                "_GraphicDefinitionInternal", "_VisualElementDefinitionChanged", "_VisualElementReferenceList", "_AttributeReferenceList",
                "_Thumbnail", "_Preview", "_VisualElementDefinitionGRM", "_ContentType", "_CrossReferenceList", "_GraphicChangeType", "_Duplicating",
            };
            for (int i = 0; i < names.Length; i++)
                AddAttribute(prefix + names[i], primitiveId, (short)(100 + i), new MxValueClass());
            MxValueClass duplicating = new MxValueClass();
            duplicating.PutBoolean(false);
            SetValue(prefix + "_Duplicating", duplicating);
        }

        public static MxValueClass Value(string text)
        {
            MxValueClass value = new MxValueClass();
            value.PutString(text);
            return value;
        }

        public static MxValueClass Definition(int structId, byte[] definition)
        {
            MxValueClass value = new MxValueClass();
            value.PutCustomStructVB(structId, ref definition);
            return value;
        }

        /// <summary>A copy of the value of an attribute, as the configuration service shows it.</summary>
        public MxValueClass this[string name]
        {
            get { return m_values[Key(m_handles[name])].Clone(); }
        }

        public void SetValue(string name, MxValueClass value)
        {
            m_values[Key(m_handles[name])] = value.Clone();
        }

        public aaObjectLockLevel GetLock(string name)
        {
            return (aaObjectLockLevel)GetLockValue(m_handles[name]);
        }

        public void SetLock(string name, aaObjectLockLevel level)
        {
            AttributeHandle handle = m_handles[name];
            handle.shPropertyId = (short)aaPropertyID.aaPROPLockEnum;
            MxValueClass value = new MxValueClass();
            value.PutCustomEnum(level.ToString(), (short)level, 0, 0);
            m_values[Key(handle)] = value;
        }

        private short GetLockValue(AttributeHandle handle)
        {
            handle.shPropertyId = (short)aaPropertyID.aaPROPLockEnum;
            MxValueClass value;
            if (!m_values.TryGetValue(Key(handle), out value))
                return (short)aaObjectLockLevel.aaLockUnlocked;
            string name;
            short level, type, io;
            value.GetCustomEnum(out name, out level, out type, out io);
            return level;
        }

        private static Tuple<short, short, short> Key(AttributeHandle handle)
        {
            return Tuple.Create(handle.shPrimitiveId, handle.shAttributeId, handle.shPropertyId);
        }

        #region IPrimitivePackageSite

        /// <summary>An unknown name gives a handle of zeros.</summary>
        public AttributeHandle GetAttributeHandle(string name)
        {
            AttributeHandle handle;
            return m_handles.TryGetValue(name, out handle) ? handle : new AttributeHandle();
        }

        public void GetAttribute(ref AttributeHandle handle, IMxValue value)
        {
            MxValueClass stored;
            if (handle.shPropertyId == (short)aaPropertyID.aaPROPLockEnum && !m_values.ContainsKey(Key(handle)))
                value.PutCustomEnum(null, GetLockValue(handle), 0, 0);
            else if (m_values.TryGetValue(Key(handle), out stored))
                ((MxValueClass)value).CopyFrom(stored);
            else
                throw new ArgumentException("No attribute " + handle.shPrimitiveId + "." + handle.shAttributeId + "." + handle.shPropertyId);
        }

        public void SetAttribute(ref AttributeHandle handle, IMxValue value)
        {
            if (handle.shAttributeId <= 0 || !m_handles.ContainsValue(new AttributeHandle { shPrimitiveId = handle.shPrimitiveId, shAttributeId = handle.shAttributeId, shIndex1 = -1 }))
                throw new ArgumentException("No attribute " + handle.shPrimitiveId + "." + handle.shAttributeId);
            m_values[Key(handle)] = ((MxValueClass)value).Clone();
        }

        public IPrimitiveShape GetPrimitiveShape(short primitiveId)
        {
            Shape shape;
            return m_shapes.TryGetValue(primitiveId, out shape) ? shape : null;
        }

        public void AddWarningMessage(string message)
        {
            Warnings.Add(message);
        }

        #endregion

        public object GetPackageHost()
        {
            return m_host;
        }

        public object GetGalaxyGraphics()
        {
            return m_graphics;
        }

        public void ClearRuntimeDependencies()
        {
            RuntimeDependencies.Clear();
        }

        public void AddRuntimeDependency(string fileName, string vendor)
        {
            RuntimeDependencies.Add(fileName);
        }
    }

    /// <summary>The graphics stored in the galaxy, by reference ("Symbol:Pump").</summary>
    public class GalaxyGraphics : IGalaxyGraphics
    {
        private readonly Dictionary<string, Tuple<byte[], string[]>> m_graphics = new Dictionary<string, Tuple<byte[], string[]>>(StringComparer.OrdinalIgnoreCase);

        public void Add(string reference, byte[] definition, params string[] visualElementReferences)
        {
            m_graphics[reference] = Tuple.Create(definition, visualElementReferences);
        }

        public bool GetGraphic(string reference, out byte[] definition, out string[] visualElementReferences)
        {
            Tuple<byte[], string[]> graphic;
            bool found = m_graphics.TryGetValue(reference, out graphic);
            definition = found ? (byte[])graphic.Item1.Clone() : null;
            visualElementReferences = found ? (string[])graphic.Item2.Clone() : null;
            return found;
        }
    }

    public class LocaleData : ILocaleData
    {
        public int LocaleId { get; set; }
        public string FontName { get; set; }
    }

    public class LocaleConfiguration : IGalaxyLocaleConfiguration
    {
        public int DefaultLocaleId { get; set; } = 1033;
        public List<LocaleData> Locales { get; } = new List<LocaleData>();

        public void GetGalaxyLocales(out ILocaleData[] localeData, out int defaultLocaleId)
        {
            localeData = Locales.ToArray<ILocaleData>();
            defaultLocaleId = DefaultLocaleId;
        }
    }

    /// <summary>The configuration service as a package host: galaxy folders under one root. As the
    /// run-time host it serves the package manager, which resolves the galaxy's view applications.</summary>
    public class PackageHost : IGalaxyInformation2, IGalaxyConfiguration, IPackageManagerSupport
    {
        private class PackageManager : IPackageManagerNet
        {
            private readonly IDictionary<string, string> m_viewApps;

            public PackageManager(IDictionary<string, string> viewApps)
            {
                m_viewApps = viewApps;
            }

            /// <summary>Gives the path of each view application named; unknown ones are left out.</summary>
            public void ResolveViewAppReferences(string[] references, out string[] paths, out int result)
            {
                paths = references.Where(m_viewApps.ContainsKey).Select(r => m_viewApps[r]).ToArray();
                result = 0;
            }
        }

        public PackageHost(string galaxyRoot)
        {
            GalaxyRoot = galaxyRoot;
        }

        public string GalaxyRoot { get; }
        public IGalaxyLocaleConfiguration LocaleConfiguration { get; set; }
        public Dictionary<string, string> ElementStyles { get; } = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);

        /// <summary>A folder under the galaxy root; the service's "A\B" names are folder paths.</summary>
        public string GetPath(string subFolder)
        {
            return subFolder.Length == 0 ? GalaxyRoot : Path.Combine(GalaxyRoot, subFolder.Replace('\\', Path.DirectorySeparatorChar));
        }

        public string GetElementStyleGalaxyData(string styleId)
        {
            string data;
            return ElementStyles.TryGetValue(styleId, out data) ? data : string.Empty;
        }

        public IGalaxyLocaleConfiguration GetIGalaxyLocalInformation()
        {
            return LocaleConfiguration;
        }

        /// <summary>The galaxy's view applications: each folder under "ViewApps" of the root, by name.</summary>
        public IDictionary<string, string> GetViewApps()
        {
            string folder = GetPath("ViewApps");
            return (Directory.Exists(folder) ? Directory.GetDirectories(folder) : new string[0])
                .ToDictionary(Path.GetFileName, path => path, StringComparer.OrdinalIgnoreCase);
        }

        public object GetIPackageManagerNet()
        {
            return new PackageManager(GetViewApps());
        }
    }

    /// <summary>The package server as host: the definition is edited outside the graphic editor.</summary>
    public class PackageServerHost : PackageHost, IPackageServer
    {
        public PackageServerHost(string galaxyRoot, string galaxyName, Guid userId) : base(galaxyRoot)
        {
            GalaxyName = galaxyName;
            UserId = userId;
            Configuration.PackageServerNet.PackageServerNet.RegisterGalaxy(galaxyName, GetViewApps());
        }

        public string GalaxyName { get; }
        public Guid UserId { get; }

        public void GetGalaxyName(out string galaxyName) { galaxyName = GalaxyName; }
        public void GetLoggedInUserId(out Guid userId) { userId = UserId; }
    }
}
