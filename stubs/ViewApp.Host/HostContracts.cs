// Stand-in for the host contracts (ElleLix.Client.HostContracts): the service contracts that
// service modules export and the runtime resolves.
using System.IO;

namespace ElleLix.Client.HostContracts
{
    /// <summary>
    /// A service module part.
    /// </summary>
    public interface IExtension
    {
        string ExtensionTypeName { get; }
    }

    public interface IConfigurationDataLoaderFactory
    {
        IConfigurationDataLoader CreateLoader();
    }

    /// <summary>
    /// Reads stored configuration content (layouts, screen profiles) by name.
    /// </summary>
    public interface IConfigurationDataLoader
    {
        Stream LoadContent(string name, ContentCategory category);
    }

    public enum ContentCategory
    {
        Layout,
        ScreenProfile
    }

    /// <summary>
    /// The startup service run before a view app loads; it may name the view app path.
    /// </summary>
    public interface IApplicationStartup
    {
        StartupStatus Startup(out string viewAppPath);
    }

    public enum StartupStatus
    {
        Continue,
        Shutdown
    }

    public interface INotificationService
    {
    }
}
