/*
 * Exercises the COM event providers that the interop event interfaces name, against a real
 * ProxyServer in the same process. Each test creates a provider the way the runtime does and
 * attaches handlers. It then registers and advises one item, "Tank.Level", and writes or suspends
 * it, so the server calls back into whatever sinks the provider has advised. The theories run the
 * same subscribe, unsubscribe and dispose sequence over the plain and the buffered provider. They
 * check that handlers receive only the changes made while their sink is advised.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using ElleLix.MxAccess;
using ElleLix.MxAccess.Server;
using Xunit;

namespace ElleLix.MxAccess.Tests
{
    public class EventProviderTests
    {
        /// <summary>
        /// xUnit creates a new class instance for each test, so each test gets its own server and
        /// no registrations carry over.
        /// </summary>
        private readonly ProxyServer server = new ProxyServer();

        // As the runtime does on Windows: the provider that the event interface's ComEventInterface
        // attribute names, created with the server object as its connection point container.
        private T Provider<T>()
        {
            // The attribute names the provider type, whose constructor takes the connection point
            // container, here the server itself.
            Type providerType = typeof(T).GetCustomAttribute<ComEventInterfaceAttribute>().EventProvider;
            return (T)Activator.CreateInstance(providerType, server);
        }

        /// <summary>
        /// Registers a client, adds the item (buffered or plain) and advises it, so later writes on
        /// these handles raise change events. Returns the server handle and the item handle that
        /// the events report.
        /// </summary>
        private (int h, int item) AdvisedItem(bool buffered)
        {
            ILMXProxyServer5 s = server;
            int h = s.Register("tests");
            int item = buffered ? s.AddBufferedItem(h, "Tank.Level", "") : s.AddItem(h, "Tank.Level");
            s.Advise(h, item);
            return (h, item);
        }

        [Fact]
        public void OnDataChangeDeliversEachChangeOfAnAdvisedItem()
        {
            var events = Provider<_ILMXProxyServerEvents_Event>();
            var got = new List<object[]>();
            // Copies the arguments when the call arrives, including the success field of the first
            // status entry, which comes in a by-ref array.
            events.OnDataChange += (int h, int i, object value, int quality, object time, ref MXSTATUS_PROXY[] status) =>
                got.Add(new object[] { h, i, value, quality, time, status[0].success });
            var (hServer, hItem) = AdvisedItem(false);

            ((ILMXProxyServer5)server).Write(hServer, hItem, 42, 0);

            // One write must give exactly one change event; Assert.Single fails on zero events or
            // on a duplicate delivery.
            object[] change = Assert.Single(got);
            // The handle, item, written value and quality must match. The timestamp is only
            // type-checked because it is taken at write time.
            Assert.Equal(new object[] { hServer, hItem, 42, ProxyServer.QualityGood }, change.Take(4));
            Assert.IsType<DateTime>(change[4]);
            // The success field arrives as a short holding -1.
            Assert.Equal((short)-1, change[5]);
        }

        [Fact]
        public void OnWriteCompleteAndOperationCompleteReceiveTheCompletions()
        {
            var events = Provider<_ILMXProxyServerEvents_Event>();
            var got = new List<string>();
            // Removing before any sink was added changes nothing.
            events.OnWriteComplete -= (int h, int i, ref MXSTATUS_PROXY[] status) => got.Add("never");
            events.OperationComplete -= (int h, int i, ref MXSTATUS_PROXY[] status) => got.Add("never");
            events.OnWriteComplete += (int h, int i, ref MXSTATUS_PROXY[] status) => got.Add($"write {h} {i} {status[0].category}");
            events.OperationComplete += (int h, int i, ref MXSTATUS_PROXY[] status) => got.Add($"operation {h} {i} {status[0].category}");
            var (hServer, hItem) = AdvisedItem(false);

            ((ILMXProxyServer5)server).Write(hServer, hItem, 1.5, 0);
            ((ILMXProxyServer5)server).Suspend(hServer, hItem, out MxStatus _);

            // The write raises OnWriteComplete and the Suspend raises OperationComplete, once each
            // and in call order, both with MxCategoryOk. The "never" handlers were never added, so
            // they log nothing.
            Assert.Equal(new[] { $"write {hServer} {hItem} MxCategoryOk", $"operation {hServer} {hItem} MxCategoryOk" }, got);
        }

        [Fact]
        public void OnBufferedDataChangeDeliversValuesWithTheirDataType()
        {
            var events = Provider<_ILMXProxyServerEvents2_Event>();
            var got = new List<object[]>();
            // Buffered changes carry the data type and an array of values rather than a single
            // value.
            events.OnBufferedDataChange += (int h, int i, MxDataType type, object values, object qualities, object times, ref MXSTATUS_PROXY[] status) =>
                got.Add(new object[] { h, i, type, values });
            var (hServer, hItem) = AdvisedItem(true);

            ((ILMXProxyServer5)server).Write(hServer, hItem, 3.5, 0);

            // A single write of 3.5 arrives as a one-element array typed MxDouble.
            Assert.Equal(new object[] { hServer, hItem, MxDataType.MxDouble, new object[] { 3.5 } }, Assert.Single(got));
        }

        // The two providers share the subscription pattern: each case runs against both.
        private object NewProvider(bool buffered) =>
            buffered ? Provider<_ILMXProxyServerEvents2_Event>() : (object)Provider<_ILMXProxyServerEvents_Event>();

        /// <summary>
        /// Going through reflection lets one theory body add and remove handlers on either provider
        /// type.
        /// </summary>
        private static EventInfo EventOf(bool buffered) => buffered
            ? typeof(_ILMXProxyServerEvents2_Event).GetEvent("OnBufferedDataChange")
            : typeof(_ILMXProxyServerEvents_Event).GetEvent("OnDataChange");

        /// <summary>
        /// Builds a handler of the delegate type the chosen event requires; it only logs its name.
        /// </summary>
        private static Delegate Handler(bool buffered, List<string> log, string name) => buffered
            ? new _ILMXProxyServerEvents2_OnBufferedDataChangeEventHandler((int h, int i, MxDataType t, object v, object q, object ts, ref MXSTATUS_PROXY[] s) => log.Add(name))
            : (Delegate)new _ILMXProxyServerEvents_OnDataChangeEventHandler((int h, int i, object v, int q, object ts, ref MXSTATUS_PROXY[] s) => log.Add(name));

        [Theory, InlineData(false), InlineData(true)]
        public void RemovingAHandlerUnadvisesOnlyItsSinkAndTheLastReleasesTheConnection(bool buffered)
        {
            object provider = NewProvider(buffered);
            EventInfo change = EventOf(buffered);
            var log = new List<string>();
            Delegate a = Handler(buffered, log, "a"), b = Handler(buffered, log, "b");
            var (hServer, hItem) = AdvisedItem(buffered);
            // The value written is the current log count; only whether the change is delivered
            // matters.
            Action write = () => ((ILMXProxyServer5)server).Write(hServer, hItem, log.Count, 0);

            // Removing a before anything was added does nothing. After a and b are added and a is
            // removed, the first write logs only "b". Removing b twice leaves no sink (the second
            // removal is a no-op), so the second write logs nothing. Adding a again advises a new
            // sink, so the third write logs "a", giving ["b", "a"].
            change.RemoveEventHandler(provider, a);
            change.AddEventHandler(provider, a);
            change.AddEventHandler(provider, b);
            change.RemoveEventHandler(provider, a);
            write();
            change.RemoveEventHandler(provider, b);
            change.RemoveEventHandler(provider, b);
            write();
            change.AddEventHandler(provider, a);
            write();

            Assert.Equal(new[] { "b", "a" }, log);
        }

        [Theory, InlineData(false), InlineData(true)]
        public void DisposeUnadvisesEverySinkStillAdvised(bool buffered)
        {
            object provider = NewProvider(buffered);
            EventInfo change = EventOf(buffered);
            var log = new List<string>();
            change.AddEventHandler(provider, Handler(buffered, log, "a"));
            change.AddEventHandler(provider, Handler(buffered, log, "b"));
            var (hServer, hItem) = AdvisedItem(buffered);

            ((IDisposable)provider).Dispose();
            ((ILMXProxyServer5)server).Write(hServer, hItem, 7, 0);

            // Disposing the provider must unadvise both sinks, so the write after it reaches
            // neither handler.
            Assert.Empty(log);
        }
    }
}
