// Stand-in for the host's service loading (ElleLix.Client.MEFHelper.ServicesLoader) and host
// configuration (ElleLix.Client.HostConfig): service modules are composed with MEF from the
// assemblies of a folder, and every service - added directly or exported by a module - goes into
// one registry, which HostConfiguration.DependencyResolver reads. A lookup by an interface answers
// with the registered service that implements it.
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.ComponentModel.Composition.Hosting;
using System.ComponentModel.Composition.Primitives;
using System.IO;
using System.Linq;
using ElleLix.Client.HostConfig;
using ElleLix.Client.HostContracts;
using ElleLix.Diagnostics;

namespace ElleLix.Client.MEFHelper
{
    public sealed class ServicesLoader : IDisposable
    {
        private static readonly object InstanceLock = new object();
        private static ServicesLoader instance;

        private readonly object registryLock = new object();
        private readonly List<KeyValuePair<Type, object>> services = new List<KeyValuePair<Type, object>>();
        private readonly Dictionary<string, object> namedServices = new Dictionary<string, object>(StringComparer.Ordinal);
        private AggregateCatalog catalog = new AggregateCatalog();
        private CompositionContainer container;

        private ServicesLoader()
        {
            this.container = new CompositionContainer(this.catalog);
        }

        public static ServicesLoader Instance
        {
            get
            {
                lock (InstanceLock)
                {
                    return instance ?? (instance = new ServicesLoader());
                }
            }
        }

        /// <summary>
        /// Registers the service under the given type unless one is there already; returns the
        /// registered one.
        /// </summary>
        public static T GetOrAddService<T>(Type serviceType, T service) where T : class
        {
            return (T)Instance.GetOrAdd(serviceType, service);
        }

        /// <summary>
        /// Loads the first service of the given contract from the assemblies of a folder, in a
        /// container of its own; null when the folder or the service is missing.
        /// </summary>
        public static T GetIsolatedService<T>(string folder) where T : class
        {
            if (!Directory.Exists(folder))
            {
                return null;
            }

            var isolatedContainer = new CompositionContainer(new DirectoryCatalog(folder));
            return isolatedContainer.GetExports<T>().FirstOrDefault()?.Value;
        }

        /// <summary>
        /// Offers a value to the service modules under a contract name (for their importing
        /// constructors) and to named lookups.
        /// </summary>
        public void ComposeService<T>(string contractName, T value)
        {
            lock (this.registryLock)
            {
                this.container.ComposeExportedValue(contractName, value);
                this.namedServices[contractName] = value;
            }
        }

        /// <summary>
        /// Loads the service modules of every assembly in the folder.
        /// </summary>
        public void InitializeServices(string folder)
        {
            if (!Directory.Exists(folder))
            {
                return;
            }

            foreach (var assemblyPath in Directory.GetFiles(folder, "*.dll"))
            {
                this.InitializeService(assemblyPath, null, null);
            }
        }

        /// <summary>
        /// Loads the service modules of one assembly: those of the contract name and type when
        /// given, else every exported extension.
        /// </summary>
        public void InitializeService(string assemblyPath, string contractName, Type contractType)
        {
            if (!File.Exists(assemblyPath))
            {
                return;
            }

            var assemblyCatalog = new AssemblyCatalog(assemblyPath);
            lock (this.registryLock)
            {
                this.catalog.Catalogs.Add(assemblyCatalog);
                var exportType = contractType ?? typeof(IExtension);
                var typeIdentity = AttributedModelServices.GetTypeIdentity(exportType);
                var exports = assemblyCatalog.Parts.AsEnumerable()
                    .SelectMany(part => part.ExportDefinitions)
                    .Where(export => (contractName == null || export.ContractName == contractName)
                        && export.Metadata.TryGetValue(CompositionConstants.ExportTypeIdentityMetadataName, out object identity)
                        && Equals(identity, typeIdentity))
                    .Select(export => export.ContractName)
                    .Distinct()
                    .ToList();
                foreach (var name in exports)
                {
                    foreach (var export in this.container.GetExports(exportType, null, name))
                    {
                        var service = export.Value;
                        this.namedServices[name] = service;
                        this.GetOrAddLocked(service.GetType(), service);
                    }
                }
            }

            Logger.LogTrace(() => "Services loaded from " + assemblyPath);
        }

        public void Dispose()
        {
            lock (this.registryLock)
            {
                foreach (var service in this.services.Select(entry => entry.Value).OfType<IDisposable>().ToList())
                {
                    service.Dispose();
                }

                this.services.Clear();
                this.namedServices.Clear();
                this.container.Dispose();
                this.catalog.Dispose();
                this.catalog = new AggregateCatalog();
                this.container = new CompositionContainer(this.catalog);
            }
        }

        internal object GetService(Type serviceType)
        {
            lock (this.registryLock)
            {
                // The exact registration first, then the first service that implements or derives
                // from the type asked for.
                var match = this.services.FirstOrDefault(entry => entry.Key == serviceType);
                if (match.Value == null)
                {
                    match = this.services.FirstOrDefault(entry => serviceType.IsInstanceOfType(entry.Value));
                }

                return match.Value ?? this.namedServices.Values.FirstOrDefault(serviceType.IsInstanceOfType);
            }
        }

        internal object GetService(string serviceName)
        {
            lock (this.registryLock)
            {
                // A contract name, else the full or short name of a registered type or of an
                // interface one implements.
                if (this.namedServices.TryGetValue(serviceName, out object named))
                {
                    return named;
                }

                return this.services
                    .Where(entry => entry.Key.FullName == serviceName || entry.Key.Name == serviceName
                        || entry.Value.GetType().GetInterfaces().Any(i => i.FullName == serviceName || i.Name == serviceName))
                    .Select(entry => entry.Value)
                    .FirstOrDefault();
            }
        }

        private object GetOrAdd(Type serviceType, object service)
        {
            lock (this.registryLock)
            {
                return this.GetOrAddLocked(serviceType, service);
            }
        }

        private object GetOrAddLocked(Type serviceType, object service)
        {
            var existing = this.services.FirstOrDefault(entry => entry.Key == serviceType);
            if (existing.Value != null)
            {
                return existing.Value;
            }

            this.services.Add(new KeyValuePair<Type, object>(serviceType, service));
            return service;
        }
    }
}

namespace ElleLix.Client.HostConfig
{
    using ElleLix.Client.MEFHelper;

    /// <summary>
    /// Resolves services from the registry that ServicesLoader fills.
    /// </summary>
    public interface IDependencyResolver
    {
        object GetService(Type serviceType);

        object GetService(string serviceName);

        T GetService<T>() where T : class;
    }

    public sealed class HostConfiguration : IDisposable
    {
        private HostConfiguration()
        {
        }

        public static HostConfiguration Instance { get; } = new HostConfiguration();

        /// <summary>
        /// The resolver over the services registry; null once the host configuration is disposed.
        /// </summary>
        public static IDependencyResolver DependencyResolver { get; private set; } = new ServicesResolver();

        public void Dispose()
        {
            DependencyResolver = null;
        }

        private sealed class ServicesResolver : IDependencyResolver
        {
            public object GetService(Type serviceType) => ServicesLoader.Instance.GetService(serviceType);

            public object GetService(string serviceName) => ServicesLoader.Instance.GetService(serviceName);

            public T GetService<T>() where T : class => (T)this.GetService(typeof(T));
        }
    }

    public static class PriorityServicesHelper
    {
        /// <summary>
        /// The name of the file, in a services folder, that lists the services to load first.
        /// </summary>
        public const string PriorityServicesConfigFileName = "PriorityServices.config";

        public static bool PriorityServicesConfigExists(string servicesFolder)
        {
            return File.Exists(Path.Combine(servicesFolder, PriorityServicesConfigFileName));
        }
    }
}

namespace ElleLix.Client.CommonTypes
{
    using System.Configuration;

    public enum CustomApplicationFilePath
    {
        ViewApp,
        ViewAppData
    }

    /// <summary>
    /// The optional custom location of the view app files, set by the "CustomApplicationFilesPath"
    /// app setting.
    /// </summary>
    public static class CustomApplicationFiles
    {
        public static bool IsCustomPath()
        {
            return !string.IsNullOrWhiteSpace(ConfigurationManager.AppSettings["CustomApplicationFilesPath"]);
        }

        /// <summary>
        /// The custom folder of that kind of files when a custom location is set, else the given
        /// view app path.
        /// </summary>
        public static string GetFolderPath(string viewAppPath, CustomApplicationFilePath kind)
        {
            return IsCustomPath()
                ? Path.Combine(ConfigurationManager.AppSettings["CustomApplicationFilesPath"], kind.ToString())
                : viewAppPath;
        }
    }
}
