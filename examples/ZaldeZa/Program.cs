// One Transporter sends an H.264 NAL unit larger than MaxPayloadSize (as FU-A fragments) and a
// small one (as one packet) to another Transporter on 127.0.0.1, which prints what arrives.
//   dotnet run --project examples/ZaldeZa
using System;
using System.Collections.Concurrent;
using System.Linq;
using System.Runtime.InteropServices;
using ZaldeZa.RTP;

public static unsafe class Program
{
    public static void Main()
    {
        // Hands each arrival from the event thread to Main; TryTake below waits on it with a
        // timeout.
        var arrived = new BlockingCollection<byte[]>();
        // 1.0 / 90000 is one tick of the 90 kHz RTP clock that H.264 uses.
        using (var receiver = new Transporter(15006, 1.0 / 90000, true))
        using (var sender = new Transporter(15004, 1.0 / 90000, false))
        {
            receiver.Paused = false;
            receiver.DataArrived += (data, length) =>
            {
                // The bytes are copied into a managed array so Main can compare them after the
                // handler has returned.
                var copy = new byte[length];
                Marshal.Copy((IntPtr)data, copy, 0, length);
                arrived.Add(copy);
            };
            sender.AddDestination("127.0.0.1", 15006);

            var random = new Random(7);
            var idr = new byte[3000];
            random.NextBytes(idr);
            // 0x65 is an H.264 NAL header for an IDR slice; the SPS below starts with 0x67.
            idr[0] = 0x65;
            var sps = new byte[] { 0x67, 0x42, 0x00, 0x1f, 0xe9, 0x02, 0xc1, 0x2c, 0x80 };

            foreach (var nal in new[] { idr, sps })
            {
                sender.Frame.Length = nal.Length;
                // fixed pins the array, so the pointer stays valid while Write copies from it.
                fixed (byte* p = nal)
                    sender.Frame.Write(0, p, nal.Length);
                int packets = sender.SendPacket();
                Console.WriteLine($"sent a NAL unit of {nal.Length} bytes in {packets} RTP packet(s)");

                byte[] got;
                // After two seconds with nothing, the loop still goes on to send the next NAL
                // unit.
                if (!arrived.TryTake(out got, 2000))
                {
                    Console.WriteLine("nothing arrived");
                    continue;
                }
                // SequenceEqual shows whether the NAL came back byte for byte; Math.Min keeps the
                // preview within shorter arrivals.
                Console.WriteLine($"arrived: {got.Length} bytes, first bytes {BitConverter.ToString(got, 0, Math.Min(8, got.Length))}, equal to what was sent: {got.SequenceEqual(nal)}");
            }
        }
    }
}
