// Stand-in for the plant data server behind ElleLix.MxAccess (the LMXProxyServer COM object). It
// keeps what the calls give it - registrations, items by handle, advised and suspended items, tag
// values, users - and answers the client through the sinks advised on its two connection points.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using System.Threading;

namespace ElleLix.MxAccess.Server
{
    public sealed class ProxyServer : ILMXProxyServer5, UCOMIConnectionPointContainer
    {
        /// <summary>The quality the server gives a value written by a client (OPC "good").</summary>
        public const int QualityGood = 192;

        private const int CONNECT_E_NOCONNECTION = unchecked((int)0x80040200);

        private sealed class Registration
        {
            public string ClientName;
            public int UpdateInterval;
            public Timer Timer;
        }

        private sealed class Item
        {
            public int ServerHandle;
            public string Name;
            public string Context;
            public bool Buffered;
            public bool Advised;
            public bool Suspended;
            public readonly List<Sample> Pending = new List<Sample>();
        }

        private sealed class Sample
        {
            public object Value;
            public int Quality;
            public DateTime Time;
        }

        private sealed class User
        {
            public int Id;
            public string Name;
            public string Password;
            public Guid Guid;
        }

        private readonly object m_Lock = new object();
        private readonly Dictionary<int, Registration> m_Registrations = new Dictionary<int, Registration>();
        private readonly Dictionary<int, Item> m_Items = new Dictionary<int, Item>();
        private readonly Dictionary<string, Sample> m_Tags = new Dictionary<string, Sample>(StringComparer.OrdinalIgnoreCase);
        private readonly List<User> m_Users = new List<User>();
        private readonly HashSet<int> m_SignedIn = new HashSet<int>();
        private readonly ConnectionPoint m_Events;
        private readonly ConnectionPoint m_BufferedEvents;
        private int m_NextHandle = 1;

        public ProxyServer()
        {
            m_Events = new ConnectionPoint(this, typeof(_ILMXProxyServerEvents));
            m_BufferedEvents = new ConnectionPoint(this, typeof(_ILMXProxyServerEvents2));
        }

        /// <summary>Adds a user account to the server's security; returns the user's identity GUID.</summary>
        public Guid AddUser(string name, string password)
        {
            lock (m_Lock)
            {
                var user = new User { Id = m_Users.Count + 1, Name = name, Password = password, Guid = Guid.NewGuid() };
                m_Users.Add(user);
                return user.Guid;
            }
        }

        // ---- UCOMIConnectionPointContainer ----

        public void EnumConnectionPoints(out UCOMIEnumConnectionPoints ppEnum) => throw new NotImplementedException();

        public void FindConnectionPoint(ref Guid riid, out UCOMIConnectionPoint ppCP)
        {
            if (riid == m_Events.Iid)
                ppCP = m_Events;
            else if (riid == m_BufferedEvents.Iid)
                ppCP = m_BufferedEvents;
            else
                throw new COMException("No connection point for " + riid + ".", CONNECT_E_NOCONNECTION);
        }

        // ---- Registrations and items ----

        public int Register(string pClientName)
        {
            lock (m_Lock)
            {
                int handle = m_NextHandle++;
                m_Registrations.Add(handle, new Registration { ClientName = pClientName });
                return handle;
            }
        }

        public void Unregister(int hLMXServerHandle)
        {
            lock (m_Lock)
            {
                Registration registration = RegistrationOf(hLMXServerHandle);
                registration.Timer?.Dispose();
                foreach (int hItem in m_Items.Where(p => p.Value.ServerHandle == hLMXServerHandle).Select(p => p.Key).ToList())
                    m_Items.Remove(hItem);
                m_Registrations.Remove(hLMXServerHandle);
            }
        }

        public int AddItem(int hLMXServerHandle, string strItemDef) => AddItem2(hLMXServerHandle, strItemDef, string.Empty);

        public int AddItem2(int hLMXServerHandle, string strItemDef, string strItemCtxt) => NewItem(hLMXServerHandle, strItemDef, strItemCtxt, false);

        public int AddBufferedItem(int hLMXServerHandle, string strItemDef, string strItemCtxt) => NewItem(hLMXServerHandle, strItemDef, strItemCtxt, true);

        public void RemoveItem(int hLMXServerHandle, int hItem)
        {
            lock (m_Lock)
            {
                ItemOf(hLMXServerHandle, hItem);
                m_Items.Remove(hItem);
            }
        }

        public void Advise(int hLMXServerHandle, int hItem)
        {
            lock (m_Lock)
                ItemOf(hLMXServerHandle, hItem).Advised = true;
        }

        public void AdviseSupervisory(int hLMXServerHandle, int hItem) => Advise(hLMXServerHandle, hItem);

        public void UnAdvise(int hLMXServerHandle, int hItem)
        {
            lock (m_Lock)
                ItemOf(hLMXServerHandle, hItem).Advised = false;
        }

        /// <summary>Stops updates to the item until Activate; completion also comes as OperationComplete.</summary>
        public void Suspend(int hLMXServerHandle, int hItem, out MxStatus pMxStatus)
        {
            lock (m_Lock)
                ItemOf(hLMXServerHandle, hItem).Suspended = true;
            pMxStatus = ToMxStatus(Ok());
            RaiseOperationComplete(hLMXServerHandle, hItem, Ok());
        }

        /// <summary>Resumes updates; an advised item gets the current value at once.</summary>
        public void Activate(int hLMXServerHandle, int hItem, out MxStatus pMxStatus)
        {
            List<Action> deliveries = new List<Action>();
            lock (m_Lock)
            {
                Item item = ItemOf(hLMXServerHandle, hItem);
                item.Suspended = false;
                if (item.Advised && m_Tags.TryGetValue(item.Name, out Sample current))
                    Deliver(hItem, item, current, deliveries);
            }
            deliveries.ForEach(d => d());
            pMxStatus = ToMxStatus(Ok());
            RaiseOperationComplete(hLMXServerHandle, hItem, Ok());
        }

        public void SetBufferedUpdateInterval(int hLMXServerHandle, int lUpdateInterval)
        {
            if (lUpdateInterval < 0)
                throw new ArgumentOutOfRangeException(nameof(lUpdateInterval));
            lock (m_Lock)
            {
                Registration registration = RegistrationOf(hLMXServerHandle);
                registration.Timer?.Dispose();
                registration.Timer = null;
                registration.UpdateInterval = lUpdateInterval;
                if (lUpdateInterval > 0)
                    registration.Timer = new Timer(_ => FlushBuffered(hLMXServerHandle), null, lUpdateInterval, lUpdateInterval);
            }
        }

        // ---- Writes ----

        public void Write(int hLMXServerHandle, int hItem, object pItemValue, int UserID) =>
            Write2(hLMXServerHandle, hItem, pItemValue, DateTime.Now, UserID);

        public void Write2(int hLMXServerHandle, int hItem, object pItemValue, object pItemTime, int UserID)
        {
            bool allowed;
            lock (m_Lock)
                allowed = UserID == 0 || m_SignedIn.Contains(UserID);
            Store(hLMXServerHandle, hItem, pItemValue, pItemTime, allowed);
        }

        public void WriteSecured(int hLMXServerHandle, int hItem, int CurrentUserID, int VerifierUserID, object pItemValue) =>
            WriteSecured2(hLMXServerHandle, hItem, CurrentUserID, VerifierUserID, pItemValue, DateTime.Now);

        /// <summary>Needs two different signed-in users: the one who writes and the one who verifies.</summary>
        public void WriteSecured2(int hLMXServerHandle, int hItem, int CurrentUserID, int VerifierUserID, object pItemValue, object pItemTime)
        {
            bool allowed;
            lock (m_Lock)
                allowed = CurrentUserID != VerifierUserID && m_SignedIn.Contains(CurrentUserID) && m_SignedIn.Contains(VerifierUserID);
            Store(hLMXServerHandle, hItem, pItemValue, pItemTime, allowed);
        }

        // ---- Users ----

        public int AuthenticateUser(int hLMXServerHandle, string VerifyUser, string VerifyUserPsw)
        {
            lock (m_Lock)
            {
                RegistrationOf(hLMXServerHandle);
                User user = m_Users.FirstOrDefault(u => string.Equals(u.Name, VerifyUser, StringComparison.OrdinalIgnoreCase));
                if (user == null || user.Password != VerifyUserPsw)
                    throw new UnauthorizedAccessException("Wrong user name or password.");
                m_SignedIn.Add(user.Id);
                return user.Id;
            }
        }

        public int ElleLixUserToId(int hLMXServerHandle, string UserIdGuid)
        {
            lock (m_Lock)
            {
                RegistrationOf(hLMXServerHandle);
                User user = Guid.TryParse(UserIdGuid, out Guid guid) ? m_Users.FirstOrDefault(u => u.Guid == guid) : null;
                if (user == null)
                    throw new ArgumentException("Unknown user identity " + UserIdGuid + ".", nameof(UserIdGuid));
                m_SignedIn.Add(user.Id);
                return user.Id;
            }
        }

        // ---- Helpers ----

        private int NewItem(int hLMXServerHandle, string strItemDef, string strItemCtxt, bool buffered)
        {
            if (string.IsNullOrEmpty(strItemDef))
                throw new ArgumentException("An item needs a name.", nameof(strItemDef));
            lock (m_Lock)
            {
                RegistrationOf(hLMXServerHandle);
                int hItem = m_NextHandle++;
                m_Items.Add(hItem, new Item { ServerHandle = hLMXServerHandle, Name = strItemDef, Context = strItemCtxt, Buffered = buffered });
                return hItem;
            }
        }

        private Registration RegistrationOf(int hLMXServerHandle)
        {
            if (!m_Registrations.TryGetValue(hLMXServerHandle, out Registration registration))
                throw new ArgumentException("Unknown server handle " + hLMXServerHandle + ".", nameof(hLMXServerHandle));
            return registration;
        }

        private Item ItemOf(int hLMXServerHandle, int hItem)
        {
            RegistrationOf(hLMXServerHandle);
            if (!m_Items.TryGetValue(hItem, out Item item) || item.ServerHandle != hLMXServerHandle)
                throw new ArgumentException("Unknown item handle " + hItem + ".", nameof(hItem));
            return item;
        }

        /// <summary>
        /// Stores the value of an advised item's tag and sends it to every advised, active item of
        /// that tag; then reports the write's outcome to the writer through OnWriteComplete.
        /// </summary>
        private void Store(int hLMXServerHandle, int hItem, object value, object time, bool allowed)
        {
            MXSTATUS_PROXY status;
            List<Action> deliveries = new List<Action>();
            lock (m_Lock)
            {
                Item item = ItemOf(hLMXServerHandle, hItem);
                if (!allowed)
                    status = Failed(MxStatusCategory.MxCategorySecurityError);
                else if (!item.Advised)
                    status = Failed(MxStatusCategory.MxCategoryOperationalError);
                else
                {
                    status = Ok();
                    Sample sample = new Sample { Value = value, Quality = QualityGood, Time = Convert.ToDateTime(time) };
                    m_Tags[item.Name] = sample;
                    foreach (KeyValuePair<int, Item> other in m_Items.Where(p => p.Value.Advised && !p.Value.Suspended && string.Equals(p.Value.Name, item.Name, StringComparison.OrdinalIgnoreCase)))
                        Deliver(other.Key, other.Value, sample, deliveries);
                }
            }
            deliveries.ForEach(d => d());
            MXSTATUS_PROXY[] statuses = { status };
            foreach (_ILMXProxyServerEvents sink in m_Events.Sinks<_ILMXProxyServerEvents>())
                sink.OnWriteComplete(hLMXServerHandle, hItem, ref statuses);
        }

        /// <summary>Called under m_Lock: a plain item gets OnDataChange, a buffered one queues the sample.</summary>
        private void Deliver(int hItem, Item item, Sample sample, List<Action> deliveries)
        {
            if (!item.Buffered)
            {
                deliveries.Add(() =>
                {
                    foreach (_ILMXProxyServerEvents sink in m_Events.Sinks<_ILMXProxyServerEvents>())
                    {
                        MXSTATUS_PROXY[] statuses = { Ok() };
                        sink.OnDataChange(item.ServerHandle, hItem, sample.Value, sample.Quality, sample.Time, ref statuses);
                    }
                });
                return;
            }
            item.Pending.Add(sample);
            if (m_Registrations[item.ServerHandle].UpdateInterval == 0)
                deliveries.Add(() => FlushBuffered(item.ServerHandle));
        }

        /// <summary>Sends each buffered item's queued samples as arrays through OnBufferedDataChange.</summary>
        private void FlushBuffered(int hLMXServerHandle)
        {
            List<Action> deliveries = new List<Action>();
            lock (m_Lock)
            {
                foreach (KeyValuePair<int, Item> p in m_Items.Where(p => p.Value.ServerHandle == hLMXServerHandle && p.Value.Buffered && p.Value.Pending.Count > 0))
                {
                    int hItem = p.Key;
                    Sample[] samples = p.Value.Pending.ToArray();
                    p.Value.Pending.Clear();
                    deliveries.Add(() =>
                    {
                        object[] values = samples.Select(s => s.Value).ToArray();
                        int[] qualities = samples.Select(s => s.Quality).ToArray();
                        DateTime[] times = samples.Select(s => s.Time).ToArray();
                        foreach (_ILMXProxyServerEvents2 sink in m_BufferedEvents.Sinks<_ILMXProxyServerEvents2>())
                        {
                            MXSTATUS_PROXY[] statuses = { Ok() };
                            sink.OnBufferedDataChange(hLMXServerHandle, hItem, DataTypeOf(values[values.Length - 1]), values, qualities, times, ref statuses);
                        }
                    });
                }
            }
            deliveries.ForEach(d => d());
        }

        private void RaiseOperationComplete(int hLMXServerHandle, int hItem, MXSTATUS_PROXY status)
        {
            MXSTATUS_PROXY[] statuses = { status };
            foreach (_ILMXProxyServerEvents sink in m_Events.Sinks<_ILMXProxyServerEvents>())
                sink.OperationComplete(hLMXServerHandle, hItem, ref statuses);
        }

        private static MxDataType DataTypeOf(object value)
        {
            switch (value)
            {
                case bool _: return MxDataType.MxBoolean;
                case byte _: case short _: case int _: case long _: return MxDataType.MxInteger;
                case float _: return MxDataType.MxFloat;
                case double _: return MxDataType.MxDouble;
                case string _: return MxDataType.MxString;
                case DateTime _: return MxDataType.MxTime;
                case TimeSpan _: return MxDataType.MxElapsedTime;
                case null: return MxDataType.MxNoData;
                default: return MxDataType.MxDataTypeUnknown;
            }
        }

        // success is a VARIANT_BOOL: -1 for true, 0 for false.
        private static MXSTATUS_PROXY Ok() =>
            new MXSTATUS_PROXY { success = -1, category = MxStatusCategory.MxCategoryOk, detectedBy = MxStatusSource.MxSourceRespondingLmx };

        private static MXSTATUS_PROXY Failed(MxStatusCategory category) =>
            new MXSTATUS_PROXY { success = 0, category = category, detectedBy = MxStatusSource.MxSourceRespondingLmx };

        private static MxStatus ToMxStatus(MXSTATUS_PROXY s) =>
            new MxStatus { success = s.success, category = s.category, detectedBy = s.detectedBy, detail = s.detail };
    }
}
