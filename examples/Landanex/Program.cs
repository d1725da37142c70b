// Scans for devices through the device-list service named on the command line, then sends each
// device found a key and pushes a video, an audio and an image to it.
//   dotnet run --project examples/Landanex -- http://127.0.0.1:8091/
using System;
using System.Collections.Generic;
using System.Threading;
using Landanex;
using Landanex.Scan;

public static class Program
{
    public static void Main(string[] args)
    {
        TvScan.SCAN_URL = args.Length > 0 ? args[0] : TvScan.SCAN_URL;
        var found = new List<WeiXinDevice>();
        new TvScan().Scan(device =>
        {
            lock (found) found.Add(device);
            Console.WriteLine($"found {device.NAME}: {device}");
        });
        // Scan reports no end: its list request and probes time out within a few seconds.
        Thread.Sleep(3000);

        foreach (var device in found.ToArray())
        {
            var type = device.IsDongle ? "Dongle" : "TV";
            if (device.IsDongle)
            {
                var sender = TvCommandSender.GetInstance();
                sender.IP = device.intranetip;
                sender.WinXinType = type;
                sender.AddCommand(TvCmd.ok.ToString());
            }
            else
            {
                new LandanexTv { IP = device.intranetip, Name = device.NAME }.Ok();
            }
            Console.WriteLine($"sent key ok to {device.NAME}");
            WeiXinPush.PushVideo(device.intranetip, type, "http://media.example/film.mp4?id=7&part=1", "电影 one", parsed: true);
            WeiXinPush.PushAudio(device.intranetip, type, "http://media.example/song.mp3", "歌");
            WeiXinPush.PushImage(device.intranetip, type, "http://media.example/photo.jpg");
            Console.WriteLine($"pushed a video, an audio and an image to {device.NAME}");
            // One shared sender queues the keys: let it send before it is pointed at the next device.
            Thread.Sleep(1000);
        }
        if (found.Count == 0) Console.WriteLine("no device found");
    }
}
