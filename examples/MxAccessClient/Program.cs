// Example client of ElleLix.MxAccess: subscribes to data changes and write completions, writes the
// value given on the command line to an advised item, and prints what the server sends back.
// Usage: MxAccessClient.exe <value> [item name]
using System;
using System.Reflection;
using System.Runtime.InteropServices;
using ElleLix.MxAccess;
using ElleLix.MxAccess.Server;

namespace MxAccessClient
{
    internal static class Program
    {
        private static int Main(string[] args)
        {
            if (args.Length < 1)
            {
                Console.Error.WriteLine("Usage: MxAccessClient.exe <value> [item name]");
                return 2;
            }
            string value = args[0];
            string itemName = args.Length > 1 ? args[1] : "Tank1.Level";

            // The stand-in data server, reached through its interfaces (no COM here).
            ProxyServer serverObject = new ProxyServer();
            ILMXProxyServer5 server = serverObject;

            // Events as the runtime gives them on Windows: the provider named by the event
            // interface's ComEventInterface attribute, with the server as its container.
            Type providerType = typeof(_ILMXProxyServerEvents_Event).GetCustomAttribute<ComEventInterfaceAttribute>().EventProvider;
            _ILMXProxyServerEvents_Event events = (_ILMXProxyServerEvents_Event)Activator.CreateInstance(providerType, serverObject);

            _ILMXProxyServerEvents_OnDataChangeEventHandler onDataChange =
                (int hServer, int hItem, object itemValue, int quality, object timeStamp, ref MXSTATUS_PROXY[] status) =>
                    Console.WriteLine($"OnDataChange: server {hServer}, item {hItem}, value {itemValue}, quality {quality}, time {timeStamp:O}, success {status[0].success}");
            _ILMXProxyServerEvents_OnWriteCompleteEventHandler onWriteComplete =
                (int hServer, int hItem, ref MXSTATUS_PROXY[] status) =>
                    Console.WriteLine($"OnWriteComplete: server {hServer}, item {hItem}, success {status[0].success}, category {status[0].category}");
            events.OnDataChange += onDataChange;
            events.OnWriteComplete += onWriteComplete;

            int hLMXServer = server.Register("MxAccessClient");
            int hItem = server.AddItem(hLMXServer, itemName);
            server.Advise(hLMXServer, hItem);
            Console.WriteLine($"Writing {value} to {itemName}");
            server.Write(hLMXServer, hItem, value, 0);

            events.OnDataChange -= onDataChange;
            events.OnWriteComplete -= onWriteComplete;
            server.UnAdvise(hLMXServer, hItem);
            server.RemoveItem(hLMXServer, hItem);
            server.Unregister(hLMXServer);
            return 0;
        }
    }
}
