// Stand-in for ElleLix.Configuration*: the galaxy information and locale interfaces the
// configuration service hands to a package, its internal site interfaces, galaxy graphics, the
// object wizard's symbol overrides and the package server client.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

namespace ElleLix.Configuration
{
    public interface ILocaleData
    {
        int LocaleId { get; }
        string FontName { get; }
    }

    public interface IGalaxyLocaleConfiguration
    {
        int DefaultLocaleId { get; }
        void GetGalaxyLocales(out ILocaleData[] localeData, out int defaultLocaleId);
    }

    public interface IGalaxyInformation2
    {
        /// <summary>Folder of the galaxy repository, or of a named subfolder of it.</summary>
        string GetPath(string subFolder);
        string GetElementStyleGalaxyData(string styleId);
        IGalaxyLocaleConfiguration GetIGalaxyLocalInformation();
    }

    /// <summary>Marks a host that also gives the galaxy configuration.</summary>
    public interface IGalaxyConfiguration
    {
    }
}

namespace ElleLix.Configuration.Internal
{
    public interface IPrimitivePackageSiteSupport
    {
        object GetPackageHost();
    }

    public interface IPrimitivePackageSiteInternal
    {
        object GetGalaxyGraphics();
        void ClearRuntimeDependencies();
        void AddRuntimeDependency(string fileName, string vendor);
    }

    /// <summary>Host at design time, in the package server.</summary>
    public interface IPackageServer
    {
        void GetGalaxyName(out string galaxyName);
        void GetLoggedInUserId(out Guid userId);
    }

    public interface IPackageManagerNet
    {
        void ResolveViewAppReferences(string[] references, out string[] paths, out int result);
    }

    /// <summary>Host at run time, in the package manager.</summary>
    public interface IPackageManagerSupport
    {
        object GetIPackageManagerNet();
    }
}

namespace ElleLix.Configuration.GalaxyGraphics
{
    public interface IGalaxyGraphics
    {
        /// <summary>Gives the stored definition of a graphic (e.g. "Symbol:Pump") and its visual
        /// element reference list; false when the galaxy has no such graphic.</summary>
        bool GetGraphic(string reference, out byte[] definition, out string[] visualElementReferences);
    }
}

namespace ElleLix.Configuration.ObjectWizard
{
    /// <summary>Object wizard overrides of one symbol: reference replacements.</summary>
    public class SymbolOverride
    {
        public string Name { get; set; }

        /// <summary>Reference replacements: an attribute reference of the symbol and the reference
        /// used in its place.</summary>
        public IDictionary<string, string> References { get; } = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);

        public bool OverridesExist { get { return References.Count > 0; } }

        public override string ToString()
        {
            return Name + ": " + string.Join(", ", References.Select(r => r.Key + " -> " + r.Value));
        }
    }

    public static class WizardSettings
    {
        /// <summary>
        /// Reads &lt;SymbolOverrides&gt;&lt;Symbol Name=".."&gt;&lt;Reference From=".." To=".."/&gt;...;
        /// null when the text is not such a document.
        /// </summary>
        public static IEnumerable<SymbolOverride> GetSymbolOverrides(string xml)
        {
            XElement root;
            try
            {
                root = XElement.Parse(xml);
            }
            catch (Exception)
            {
                return null;
            }
            if (root.Name.LocalName != "SymbolOverrides")
                return null;

            List<SymbolOverride> overrides = new List<SymbolOverride>();
            foreach (XElement symbol in root.Elements("Symbol"))
            {
                SymbolOverride symbolOverride = new SymbolOverride { Name = (string)symbol.Attribute("Name") };
                foreach (XElement reference in symbol.Elements("Reference"))
                {
                    symbolOverride.References[(string)reference.Attribute("From")] = (string)reference.Attribute("To");
                }
                overrides.Add(symbolOverride);
            }
            return overrides;
        }
    }
}

namespace ElleLix.Configuration.PackageServerNet
{
    public class GalaxyConnection
    {
        public GalaxyConnection(string galaxyName, string nodeName, Guid connectionId)
        {
            GalaxyName = galaxyName;
            NodeName = nodeName;
            ConnectionId = connectionId;
        }

        public string GalaxyName { get; }
        public string NodeName { get; }
        public Guid ConnectionId { get; }
    }

    /// <summary>
    /// Client of the package server. Galaxies are those registered in this process (a package
    /// server host registers its view applications by galaxy name).
    /// </summary>
    public class PackageServerNet : IDisposable
    {
        private static readonly Dictionary<string, IDictionary<string, string>> s_viewApps =
            new Dictionary<string, IDictionary<string, string>>(StringComparer.OrdinalIgnoreCase);

        public static void RegisterGalaxy(string galaxyName, IDictionary<string, string> viewAppPaths)
        {
            lock (s_viewApps)
                s_viewApps[galaxyName] = viewAppPaths;
        }

        /// <summary>Gives the path of each view application named; unknown ones are left out.</summary>
        public void ResolveViewAppReferences(GalaxyConnection connection, string[] references, out string[] paths)
        {
            IDictionary<string, string> viewApps;
            lock (s_viewApps)
            {
                if (!s_viewApps.TryGetValue(connection.GalaxyName, out viewApps))
                    throw new InvalidOperationException("Galaxy " + connection.GalaxyName + " is not connected.");
            }
            paths = references.Where(viewApps.ContainsKey).Select(r => viewApps[r]).ToArray();
        }

        public void Dispose()
        {
        }
    }
}
