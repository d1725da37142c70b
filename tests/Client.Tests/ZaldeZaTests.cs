/*
 * Tests the ZaldeZa RTP Transporter between two instances on free UDP ports over loopback. The
 * sender is built with false and the receiver with true. The receiver is unpaused, and DataArrived
 * copies each reassembled NAL unit into a queue. Send loads a NAL unit into sender.Frame and
 * returns how many packets SendPacket used. A raw UdpClient test builds RTP packets by hand to
 * skip a sequence number. The last test checks the Buffer class directly.
 */
using System;
using System.Collections.Concurrent;
using System.Linq;
using System.Net.Sockets;
using System.Runtime.InteropServices;
using System.Threading.Tasks;
using Xunit;
using ZaldeZa.RTP;

namespace Client.Tests
{
    public unsafe class ZaldeZaTests : IDisposable
    {
        private readonly Transporter receiver;
        private readonly Transporter sender = new Transporter(Ports.FreeUdp(), 1.0 / 90000, false);
        private readonly BlockingCollection<byte[]> arrived = new BlockingCollection<byte[]>();

        public ZaldeZaTests()
        {
            receiver = new Transporter(Ports.FreeUdp(), 1.0 / 90000, true);
            receiver.Paused = false;
            receiver.DataArrived += (data, length) =>
            {
                var copy = new byte[length];
                // Copies length bytes from the unmanaged pointer into a managed array, so later
                // asserts compare plain byte arrays.
                Marshal.Copy((IntPtr)data, copy, 0, length);
                arrived.Add(copy);
            };
            sender.AddDestination("127.0.0.1", receiver.Port);
        }

        public void Dispose()
        {
            sender.Dispose();
            receiver.Dispose();
        }

        private int Send(byte[] nal)
        {
            // Length is set before Write so the frame buffer holds the whole unit.
            sender.Frame.Length = nal.Length;
            fixed (byte* p = nal)
                sender.Frame.Write(0, p, nal.Length);
            return sender.SendPacket();
        }

        private byte[] Arrived()
        {
            byte[] nal;
            Assert.True(arrived.TryTake(out nal, 5000), "no NAL unit arrived");
            return nal;
        }

        private static byte[] Nal(byte header, int length)
        {
            var nal = new byte[length];
            // Seeding with the length makes the body the same on every run for a given length; the
            // first byte is then overwritten with the chosen header.
            new Random(length).NextBytes(nal);
            nal[0] = header;
            return nal;
        }

        /// <summary>
        /// 2045 bytes leave a body of exactly two fragments of MaxPayloadSize - 2.
        /// </summary>
        [Theory]
        [InlineData(3000, 3)]
        [InlineData(2045, 2)]
        public void ALargeNalArrivesWholeThroughFuAFragments(int length, int fragments)
        {
            var nal = Nal(0x65, length);
            // 3000 bytes need three packets and 2045 need two; the whole unit must still arrive
            // byte for byte.
            Assert.Equal(fragments, Send(nal));
            Assert.Equal(nal, Arrived());
        }

        [Fact]
        public void ASmallNalArrivesAsOnePacketAndFollowsALargeOne()
        {
            var large = Nal(0x41, 5000);
            var small = Nal(0x67, 12);
            Send(large);
            Assert.Equal(1, Send(small));
            // The large unit arrives before the small one, so fragmenting does not reorder units.
            Assert.Equal(large, Arrived());
            Assert.Equal(small, Arrived());
        }

        [Fact]
        public void AFragmentThatSkipsASequenceNumberDropsItsFrame()
        {
            using (var udp = new UdpClient())
            {
                // Builds a 12-byte RTP header: version byte 0x80, payload type 96, the sequence
                // number high byte first, a zero timestamp, and SSRC bytes 1, 2, 3, 4, then
                // appends the payload.
                Func<ushort, byte[], byte[]> rtp = (seq, payload) =>
                    new byte[] { 0x80, 96, (byte)(seq >> 8), (byte)seq, 0, 0, 0, 0, 1, 2, 3, 4 }.Concat(payload).ToArray();
                // Sequence numbers 1, 3 and 4 carry one fragmented unit with number 2 missing;
                // each packet is 12 header bytes plus 4 payload bytes.
                udp.Send(rtp(1, new byte[] { 0x7c, 0x85, 1, 2 }), 16, "127.0.0.1", receiver.Port);
                udp.Send(rtp(3, new byte[] { 0x7c, 0x05, 3, 4 }), 16, "127.0.0.1", receiver.Port);
                udp.Send(rtp(4, new byte[] { 0x7c, 0x45, 5, 6 }), 16, "127.0.0.1", receiver.Port);
                // A single 3-byte unit after the gap, 15 bytes in all, which must still be
                // delivered.
                udp.Send(rtp(5, new byte[] { 0x67, 7, 8 }), 15, "127.0.0.1", receiver.Port);
            }
            Assert.Equal(new byte[] { 0x67, 7, 8 }, Arrived());
            // Nothing else may arrive, not even the fragments that came in after the gap.
            Assert.Empty(arrived);
        }

        [Fact]
        public void CloseEndsTheReceiveThreadOnce()
        {
            // Close must return within 2000 ms, and calling it a second time must not throw or
            // block.
            Assert.True(Task.Run(() => receiver.Close()).Wait(2000));
            receiver.Close();
        }

        [Fact]
        public void BufferKeepsItsBytesWhenItGrowsWithPreserveSet()
        {
            using (var buffer = new ZaldeZa.Media.Buffer())
            {
                var bytes = Nal(1, 20);
                buffer.Preserve = true;
                buffer.Length = bytes.Length;
                fixed (byte* p = bytes)
                    buffer.Write(0, p, bytes.Length);
                // Growing from 20 to 4000 bytes with Preserve set must keep the 20 bytes already
                // written at Data.
                buffer.Length = 4000;
                // The capacity must cover the new length plus Front.
                Assert.True(buffer.Capacity >= 4000 + buffer.Front);
                var kept = new byte[bytes.Length];
                Marshal.Copy((IntPtr)buffer.Data, kept, 0, kept.Length);
                Assert.Equal(bytes, kept);
            }
        }
    }
}
