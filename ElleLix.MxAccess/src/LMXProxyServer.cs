namespace ElleLix.MxAccess
{
    /// <summary>
    /// Coclass interface: it carries the GUID of the default interface ILMXProxyServer5, and
    /// CoClass names LMXProxyServerClass, so <c>new LMXProxyServer()</c> creates the server. It
    /// adds the events of the default source interface.
    /// </summary>
    [System.Runtime.InteropServices.ComImport]
    [System.Runtime.InteropServices.GuidAttribute("ECEFF506-A752-46E3-9E31-0A8E257C9926")]
    [System.Runtime.InteropServices.CoClassAttribute(typeof(ElleLix.MxAccess.LMXProxyServerClass))]
    public interface LMXProxyServer : ElleLix.MxAccess.ILMXProxyServer5, ElleLix.MxAccess._ILMXProxyServerEvents_Event
    {
    }
}
