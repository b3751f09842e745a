// Stand-in for a connection point of the plant data server: one per source interface, it keeps the
// advised sinks by cookie, as the server's COM connection points do.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;

namespace ElleLix.MxAccess.Server
{
    public sealed class ConnectionPoint : UCOMIConnectionPoint
    {
        private const int CONNECT_E_NOCONNECTION = unchecked((int)0x80040200);
        private const int CONNECT_E_CANNOTCONNECT = unchecked((int)0x80040202);

        private readonly UCOMIConnectionPointContainer m_Container;
        private readonly Guid m_Iid;
        private readonly Dictionary<int, object> m_Sinks = new Dictionary<int, object>();
        private int m_NextCookie = 1;

        internal ConnectionPoint(UCOMIConnectionPointContainer container, Type sourceInterface)
        {
            m_Container = container;
            m_Iid = sourceInterface.GUID;
        }

        internal Guid Iid => m_Iid;

        public void GetConnectionInterface(out Guid pIID) => pIID = m_Iid;

        public void GetConnectionPointContainer(out UCOMIConnectionPointContainer ppCPC) => ppCPC = m_Container;

        /// <summary>The sink must implement the source interface; it gets a fresh cookie.</summary>
        public void Advise(object pUnkSink, out int pdwCookie)
        {
            if (pUnkSink == null || !pUnkSink.GetType().GetInterfaces().Any(i => i.GUID == m_Iid))
                throw new COMException("The sink does not implement the source interface.", CONNECT_E_CANNOTCONNECT);
            lock (m_Sinks)
            {
                pdwCookie = m_NextCookie++;
                m_Sinks.Add(pdwCookie, pUnkSink);
            }
        }

        public void Unadvise(int dwCookie)
        {
            lock (m_Sinks)
            {
                if (!m_Sinks.Remove(dwCookie))
                    throw new COMException("No connection for cookie " + dwCookie + ".", CONNECT_E_NOCONNECTION);
            }
        }

        public void EnumConnections(out UCOMIEnumConnections ppEnum) => throw new NotImplementedException();

        /// <summary>The sinks advised now, copied so that a callback may unadvise.</summary>
        internal T[] Sinks<T>()
        {
            lock (m_Sinks)
                return m_Sinks.Values.Cast<T>().ToArray();
        }
    }
}
