/*
 * Wraps a native RTP event session on one port. It either sends the single buffer Frame as one or
 * more packets or, when built with receivedata, runs a background thread that rebuilds incoming
 * payloads in Frame and raises DataArrived for each complete unit. Payloads are treated as NAL
 * units in the RTP H.264 payload format: types 28 and 29 are fragmentation units whose header is
 * rebuilt and whose pieces are joined in sequence order, and any other type is a whole unit. The
 * receive thread and Close share the disposed flag and the stoped event, so Close can stop the
 * thread before the session and Frame memory go away.
 */
using System;
using System.Threading;
using System.Diagnostics;

namespace ZaldeZa.RTP
{
    public partial class Transporter : IDisposable
    {
        /// <summary>
        /// Handlers receive a pointer into Frame's unmanaged memory, which the next received packet
        /// rewrites.
        /// </summary>
        public unsafe delegate void DataArrivedEventHander(byte *data, int length);
        private unsafe EventSession *sess;
        private int maxpayloadsize,port;
        private bool paused;
        private byte track;
        private UInt32 timestamp,timestamph;
        private UInt16 number;
        private bool disposed;
        private AutoResetEvent stoped;
        private Thread wk;
        /// <summary>
        /// Clock reading at the previous send. A value of 0 makes the next send restart the
        /// timestamp at 0.
        /// </summary>
        private int old;
        private int currentseq;
        public ZaldeZa.Media.Buffer Frame;
        public event DataArrivedEventHander DataArrived;

        protected unsafe void raise_DataArrived(byte* data, int length)
        {
            // Copied to a local so that a handler removed on another thread between the check and
            // the call cannot cause a null invocation.
            DataArrivedEventHander eh = DataArrived;
            if (eh != null)
                eh(data, length);
        }
        
        private unsafe void ReceivePackets()
	    {
            RTPPacket *pack;
            byte *ptr;
            int nb;
            // While discr is true, the unit being built is invalid and fragment bytes are dropped
            // until the next start fragment or whole unit. nysp marks a unit ready to raise, nb is
            // the write offset in Frame, and oseq is the expected sequence number.
            bool discr=true;
            bool nysp=false;
            int nseq=0;
            UInt16 oseq=0;
            UInt16 seq;
            UInt16 i=0;
            bool marker=false;
            nb=0;
            while(!disposed)
            {
                try
                {
                    // Blocks until the session reports data; the disposed check after it lets
                    // Close end the loop.
                    NativeMethods.WaitForData(sess);
                    if (disposed) break;
                    // Each native query is bracketed by Begin/EndDataAccess, and access is
                    // released before the packet is parsed or the event is raised.
                    NativeMethods.BeginDataAccess((RTPSession*)sess);
                    bool hasdata=NativeMethods.GotoFirstSourceWithData((RTPSession*)sess);
                    NativeMethods.EndDataAccess((RTPSession*)sess);
                    if(hasdata)
                    {
                        while(true)
                        {
                            NativeMethods.BeginDataAccess((RTPSession*)sess);
                            pack=NativeMethods.GetNextPacket((RTPSession*)sess);
                            bool npack=pack!=null;
                            NativeMethods.EndDataAccess((RTPSession*)sess);
                            if(npack)
                            {
                                    if(!paused)
                                    {
                                        int t=pack->payloadlength;
                                        marker=NativeMethods.HasMarker(pack);
                                        Track=NativeMethods.GetPayloadType(pack);
                                        Timestamp=NativeMethods.GetTimestamp(pack);
                                        seq=NativeMethods.GetSequenceNumber(pack);
                                        ptr = NativeMethods.GetPayloadData(pack);
                                        // An empty payload drops any unit in progress.
                                        if (t < 1)
                                        {
                                            discr = true;
                                            Frame.Length = 0;
                                            nb = 0;
                                        }
                                        else
                                        switch(*ptr&0x1f)
                                        {
                                            case 28://FU-A
                                            case 29://FU-B
                                                currentseq=seq;
                                                if (t < 2)
                                                {
                                                    discr = true;
                                                    Frame.Length = 0;
                                                    nb = 0;
                                                    break;
                                                }
                                                ptr+=2;
                                                t-=2;
                                                // An FU header with the start bit set and the end
                                                // bit clear begins a new unit. The NAL header is
                                                // rebuilt from the indicator's top three bits and
                                                // the FU header's type bits; for example, indicator
                                                // 0x7C and header 0x85 give 0x65.
                                                if((( * (ptr-1))&0xe0)==0x80)
                                                {
                                                    nseq = 0;
                                                    // Seeding oseq with seq - 1 makes the sequence check
                                                    // below pass for this first fragment. The ushort
                                                    // casts wrap 0 to 65535 and back.
                                                    oseq = (ushort)(seq - 1);
                                                    discr = false;
                                                    Frame.Length = 0;
                                                    nb = 0;

                                                    Frame.Length++;
                                                    nb=1;
                                                    *Frame.Data = (byte)( ( (*(ptr-2))^(*(ptr-1)))&0x1f^(*(ptr-2)));
                                                }
                                                // Each fragment must follow the previous one
                                                // exactly, so a lost or reordered packet invalidates
                                                // the whole unit. For example, expecting 101 but
                                                // receiving 102 drops bytes until the next start
                                                // fragment.
                                                oseq = (ushort)(oseq + 1);
                                                if (oseq != seq)
                                                {
                                                    discr = true;
                                                    Frame.Length = 0;
                                                    nb = 0;
                                                }
                                                nseq++;
                                                // With the end bit set, the unit is delivered only
                                                // if no gap was seen.
                                                if(((( * (ptr-1))&0xe0)==0x40))
                                                nysp=(!discr); 
                                                break;
                                            default:
                                                // Any other type is a complete unit, so its own
                                                // header byte stays in the payload that is copied.
                                                nseq = 1;
                                                discr = false;
                                                Frame.Length = 0;
                                                nb = 0;
                                                nysp = true;
                                            break;
                                        }
                                        if(!discr)
                                        {
                                            // Length is grown first so Frame can reallocate.
                                            // Preserve, set for receiving, keeps the bytes already
                                            // joined.
                                            Frame.Length += t;
                                            Frame.Write(nb,ptr, t);
                                            nb += t;
                                        }
                                    }//!paused End
                                    // Packets are freed even while paused. DataArrived is raised
                                    // only after the native packet is gone, with Frame holding the
                                    // whole unit.
                                    NativeMethods.DeletePacket((RTPSession*)sess, pack);
                                    if(nysp)
                                    {
                                        // number counts delivered units and wraps at 65535 through
                                        // the ushort i.
                                        number = i++;
                                        raise_DataArrived(Frame.Data, Frame.Length);
                                        nysp = false;
                                    }
                            }else
                            {
                                NativeMethods.BeginDataAccess((RTPSession*)sess);
                                bool ret=NativeMethods.GotoNextSourceWithData((RTPSession*)sess);
                                NativeMethods.EndDataAccess((RTPSession*)sess);
                                // No further source has data, so the loop returns to waiting.
                                if(!ret)
                                    break;
                            }
                        }
                   }
                }catch(Exception e)
                {
				    // Exceptions are only logged, and the loop keeps running until disposed is
				    // set.
				    Debug.WriteLine(e.Message);
		        }
            }//while
            // Lets Close, which waits on this event, go on to free the session memory and Frame.
            stoped.Set();
       }
        public unsafe Transporter(int port, double timestamp_unit, bool receivedata)
        {
            currentseq = 0;
            EventSession *s, p = (EventSession *) NativeMethods.@new(34016);
            // If CreateEventSession throws, ok stays false and the finally deletes p before the
            // exception propagates. A null p leaves the session null.
            bool ok=false;
            try{
                if(p!=null)
                {
                    this.port=port;
                    s = NativeMethods.CreateEventSession(p, port, timestamp_unit);
                    ok=true;
                }else
                {
                    s=null;
                    ok=true;
                }
            }finally{
                if(!ok)
                NativeMethods.delete(p);
            }
            sess=s;
            // Starts paused, so a receiver drops packets until Paused is cleared.
            paused=true;
            maxpayloadsize=1024;
            // This keeps the same 20-byte margin over the 1024-byte payload limit that the
            // MaxPayloadSize setter applies.
            NativeMethods.SetMaximumPacketSize((RTPSession*)s, 1044);
            
            Frame = new ZaldeZa.Media.Buffer();
            old = 0; 
            if (receivedata)
            {
                // Keeps bytes already joined when setting Length regrows the buffer.
                Frame.Preserve = true;
                wk = new Thread(new ThreadStart(this.ReceivePackets));
                // Created before Start so the event exists whenever the thread exits and signals
                // it.
                stoped = new AutoResetEvent(false);
                wk.Start();
            }
        }
       ~Transporter()
        {
            Close();
        }
        public string Name
        {
            // A sending Transporter has no receive thread, so no name.
            get { return wk == null ? null : wk.Name; }
            set { if (wk != null) wk.Name = value; }
        }
        public int Port
        {
            get { return port; }
        }
        public bool Paused
        {
            get { return paused; }
            set { paused = value; }
        }
        public unsafe int MaxPayloadSize
        {
            get { return maxpayloadsize; }
            set {
                maxpayloadsize = value;
                NativeMethods.SetMaximumPacketSize((RTPSession*)sess, (uint)(value+20)); }
        }
        public byte Track
        {
            get { return track; }
            set { track = value; }
        }
        public UInt32 Timestamp
        {
            get { return timestamp; }
            set { timestamp = value; }
        }

        public UInt16 Number
        {
            get { return number; }
            set { number = value; }
        }
        public void SetOld()
        {
            // The next SendPacket then restarts timestamps at 0.
            old = 0;
        }
        /// <summary>
        /// Sends Frame's Length bytes starting at Data, treating the first byte as a NAL header,
        /// and returns the number of packets sent.
        /// </summary>
        public unsafe int SendPacket()
        {
            byte *ptr;
            byte b1;
            int t, i, n, m, j, pl;
            UInt32 ts;
            int nb;
            byte b2;
            nb = Frame.Length;
            ptr = Frame.Data;

            // The timestamp is the clock difference since the previous send multiplied by 90. The
            // first send after construction or SetOld uses 0.
            if (old == 0)
            {
                old = NativeMethods.clock();
                timestamp = 0;
            }
            else
            {
                timestamp = (UInt32)((NativeMethods.clock() - old) * 90);
                old = NativeMethods.clock();
            }
            // A frame this large is split into type-28 fragmentation units. For example, with
            // maxpayloadsize 1024 and Length 3000, dropping the header byte leaves 2999 bytes;
            // then m = 1022, n = 2 and j = 957, so three packets of 1024, 1024 and 957 bytes carry
            // 1022 + 1022 + 955 data bytes.
            if (nb > maxpayloadsize)
            {
                Frame.Front = 2;
                ptr += 1;
                nb--;
                b1 = *(ptr - 1);
                // b2 is the FU indicator: the header's top three bits with type 28. b1 keeps the
                // original type for the FU header.
                b2 = (byte)((b1 & 0xe0) | 28);
                b1 = (byte)(b1 & 0x1f);
                m = maxpayloadsize - 2;
                n = nb / m;
                j = nb % m + 2;
                // An exact multiple would leave an empty last packet, so the last full chunk
                // becomes the final one instead. For example, 2044 data bytes give two 1024-byte
                // packets.
                if (j == 2)
                {
                    n--;
                    j = maxpayloadsize;
                }
                for (i = 0; i <= n; i++)
                {
                    // The two FU bytes are written just before each chunk, over bytes already sent
                    // in the previous packet. For the first chunk those are the dropped header
                    // byte and one byte before Data, so Frame needs a Front of at least 1.
                    ptr -= 2;
                    *ptr = b2;
                    // The start bit 0x80 goes on the first fragment and the end bit 0x40 on the
                    // last.
                    t = (i == 0 ? 128 : (i == n ? 64 : 0));
                    *(ptr + 1) = (byte)(b1 | t);
                    // Only the last fragment carries the marker and the computed timestamp;
                    // earlier fragments pass 0.
                    ts = i == n ? timestamp : 0;
                    pl = (i == n ? j : (maxpayloadsize));
                    NativeMethods.SendPacket((RTPSession*)sess, ptr, (uint)pl, track, i == n, ts);
                    // After the 2-byte step back, each fragment advances the pointer by
                    // maxpayloadsize - 2 data bytes.
                    ptr += maxpayloadsize;
                }
                return n + 1;
            }
            else
            {
                NativeMethods.SendPacket((RTPSession*)sess, ptr, (uint)nb, track, true, timestamp);
                return 1;
            }
        }
        /// <summary>
        /// Sends go to each peer added here.
        /// </summary>
        public unsafe void AddDestination(string ip, int port)
        {
            NativeMethods.AddDestination((RTPSession*)sess, ip, port);
        }
        /// <summary>
        /// Ends the receive thread, destroys the session and frees Frame; a second call does nothing.
        /// </summary>
        public unsafe void Close()
        {
            if (disposed)
                return;
            disposed = true;
            // disposed is set before the session is deleted, so the receive loop leaves once
            // WaitForData returns. Frame is freed only after the thread has signalled stoped.
            NativeMethods.delete(sess);
            if (wk != null)
                stoped.WaitOne();
            sess = null;
            Frame.Close();
        }
        protected virtual void Dispose(bool disposing)
        {
            // Both paths call Close, which the finalizer also calls; repeated calls return early.
            if (disposing)
                Close();
            else
                Close();
        }
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
    }
}
