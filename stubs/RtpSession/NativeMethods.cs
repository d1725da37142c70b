// Stand-in for the C++ RTP session library (session, packet and event-session types) that
// ZaldeZa's native calls went to, which can't be had here: a real RTP session over UDP with only
// the calls that Transporter and Buffer make. Sessions live in a table keyed by the native block
// that @new handed out, so a pointer to a session that delete has destroyed is never read.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.Net;
using System.Net.Sockets;
using System.Runtime.InteropServices;
using System.Threading;

namespace ZaldeZa.RTP
{
    public struct EventSession
    {
    }

    public struct RTPSession
    {
    }

    public unsafe struct RTPPacket
    {
        public int payloadlength;
        public byte* payload;
        public uint timestamp;
        public ushort sequencenumber;
        public byte payloadtype;
        public bool marker;
    }

    public static unsafe class NativeMethods
    {
        private const int HeaderSize = 12;

        private class Session
        {
            public Socket Socket;
            public readonly List<EndPoint> Destinations = new List<EndPoint>();
            public readonly Queue<byte[]> Received = new Queue<byte[]>();
            public readonly byte[] Datagram = new byte[65536];
            public uint MaximumPacketSize = 1400;
            public ushort Sequence;
            public uint Timestamp;
            public uint Ssrc;
            public volatile bool Destroyed;
        }

        private static readonly ConcurrentDictionary<IntPtr, Session> Sessions = new ConcurrentDictionary<IntPtr, Session>();
        private static readonly Stopwatch Clock = Stopwatch.StartNew();

        private static Session Get(void* s)
        {
            Session session;
            if (!Sessions.TryGetValue((IntPtr)s, out session))
                throw new ObjectDisposedException("RTPSession");
            return session;
        }

        public static void* @new(uint size)
        {
            return (void*)Marshal.AllocHGlobal((int)size);
        }

        /// <summary>
        /// Frees a block from @new; a session in it is destroyed first, which ends WaitForData.
        /// </summary>
        public static void delete(void* p)
        {
            Session session;
            if (Sessions.TryRemove((IntPtr)p, out session))
            {
                session.Destroyed = true;
                session.Socket.Close();
            }
            Marshal.FreeHGlobal((IntPtr)p);
        }

        public static void* Allocate(uint size)
        {
            return (void*)Marshal.AllocHGlobal((int)size);
        }

        public static void Free(void* p)
        {
            Marshal.FreeHGlobal((IntPtr)p);
        }

        /// <summary>
        /// Milliseconds, as the C runtime's clock() counts on Windows.
        /// </summary>
        public static int clock()
        {
            return (int)Clock.ElapsedMilliseconds;
        }

        /// <summary>
        /// Builds the session in the block p and binds its UDP port; throws when the port can't be
        /// had.
        /// </summary>
        public static EventSession* CreateEventSession(EventSession* p, int port, double timestampUnit)
        {
            var session = new Session();
            session.Socket = new Socket(AddressFamily.InterNetwork, SocketType.Dgram, ProtocolType.Udp);
            session.Socket.Bind(new IPEndPoint(IPAddress.Any, port));
            session.Ssrc = (uint)new Random().Next();
            Sessions[(IntPtr)p] = session;
            return p;
        }

        public static void AddDestination(RTPSession* s, string ip, int port)
        {
            Session session = Get(s);
            lock (session)
                session.Destinations.Add(new IPEndPoint(IPAddress.Parse(ip), port));
        }

        public static void SetMaximumPacketSize(RTPSession* s, uint size)
        {
            Get(s).MaximumPacketSize = size;
        }

        /// <summary>
        /// Sends one RTP packet to each destination. The packet carries the session's timestamp,
        /// which then moves on by timestampinc; returns -1 when the packet would be larger than the
        /// maximum packet size.
        /// </summary>
        public static int SendPacket(RTPSession* s, byte* data, uint len, byte pt, bool mark, uint timestampinc)
        {
            Session session = Get(s);
            if (HeaderSize + len > session.MaximumPacketSize)
                return -1;
            var packet = new byte[HeaderSize + len];
            lock (session)
            {
                packet[0] = 0x80;
                packet[1] = (byte)((mark ? 0x80 : 0) | (pt & 0x7f));
                WriteBigEndian(packet, 2, session.Sequence++, 2);
                WriteBigEndian(packet, 4, session.Timestamp, 4);
                WriteBigEndian(packet, 8, session.Ssrc, 4);
                Marshal.Copy((IntPtr)data, packet, HeaderSize, (int)len);
                session.Timestamp += timestampinc;
                foreach (EndPoint destination in session.Destinations)
                    session.Socket.SendTo(packet, destination);
            }
            return 0;
        }

        /// <summary>
        /// Blocks until a datagram arrives, or returns once the session is being destroyed.
        /// </summary>
        public static void WaitForData(EventSession* s)
        {
            Session session;
            if (!Sessions.TryGetValue((IntPtr)s, out session))
                return;
            try
            {
                while (!session.Destroyed && session.Received.Count == 0 && !session.Socket.Poll(100000, SelectMode.SelectRead))
                {
                }
            }
            catch (ObjectDisposedException)
            {
            }
        }

        public static void BeginDataAccess(RTPSession* s)
        {
            Monitor.Enter(Get(s));
        }

        public static void EndDataAccess(RTPSession* s)
        {
            Monitor.Exit(Get(s));
        }

        /// <summary>
        /// Takes in what has arrived. All senders are kept as one source.
        /// </summary>
        public static bool GotoFirstSourceWithData(RTPSession* s)
        {
            Session session = Get(s);
            byte[] buffer = session.Datagram;
            while (session.Socket.Available > 0)
            {
                int n = session.Socket.Receive(buffer);
                if (n >= HeaderSize && (buffer[0] & 0xc0) == 0x80)
                {
                    var datagram = new byte[n];
                    Array.Copy(buffer, datagram, n);
                    session.Received.Enqueue(datagram);
                }
            }
            return session.Received.Count > 0;
        }

        public static bool GotoNextSourceWithData(RTPSession* s)
        {
            return false;
        }

        /// <summary>
        /// The next packet in arrival order, or null; DeletePacket frees it.
        /// </summary>
        public static RTPPacket* GetNextPacket(RTPSession* s)
        {
            Session session = Get(s);
            while (session.Received.Count > 0)
            {
                byte[] datagram = session.Received.Dequeue();
                int start = HeaderSize + 4 * (datagram[0] & 0x0f);
                if ((datagram[0] & 0x10) != 0 && start + 4 <= datagram.Length)
                    start += 4 + 4 * ((datagram[start + 2] << 8) | datagram[start + 3]);
                int length = datagram.Length - start - ((datagram[0] & 0x20) != 0 ? datagram[datagram.Length - 1] : 0);
                if (length < 0)
                    continue;
                var packet = (RTPPacket*)Marshal.AllocHGlobal(sizeof(RTPPacket) + length);
                packet->payload = (byte*)(packet + 1);
                packet->payloadlength = length;
                Marshal.Copy(datagram, start, (IntPtr)packet->payload, length);
                packet->marker = (datagram[1] & 0x80) != 0;
                packet->payloadtype = (byte)(datagram[1] & 0x7f);
                packet->sequencenumber = (ushort)((datagram[2] << 8) | datagram[3]);
                packet->timestamp = (uint)((datagram[4] << 24) | (datagram[5] << 16) | (datagram[6] << 8) | datagram[7]);
                return packet;
            }
            return null;
        }

        public static void DeletePacket(RTPSession* s, RTPPacket* packet)
        {
            Marshal.FreeHGlobal((IntPtr)packet);
        }

        public static bool HasMarker(RTPPacket* packet)
        {
            return packet->marker;
        }

        public static byte GetPayloadType(RTPPacket* packet)
        {
            return packet->payloadtype;
        }

        public static uint GetTimestamp(RTPPacket* packet)
        {
            return packet->timestamp;
        }

        public static ushort GetSequenceNumber(RTPPacket* packet)
        {
            return packet->sequencenumber;
        }

        public static byte* GetPayloadData(RTPPacket* packet)
        {
            return packet->payload;
        }

        private static void WriteBigEndian(byte[] buffer, int offset, uint value, int size)
        {
            for (int i = size - 1; i >= 0; i--, value >>= 8)
                buffer[offset + i] = (byte)value;
        }
    }
}
