using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using System.Linq;
using System.Threading;
using Landanex;
using Landanex.Scan;
using Landanex.StandIns;
using Xunit;

namespace Client.Tests
{
    public class LandanexTests : IDisposable
    {
        private readonly DeviceStandIn tv = new DeviceStandIn(DeviceStandIn.TvPort);
        private readonly DeviceStandIn dongle = new DeviceStandIn(Ports.FreeTcp());
        private readonly string dongleIp;
        /// <summary>
        /// Servers created inside tests are added here so that Dispose closes them together with tv
        /// and dongle.
        /// </summary>
        private readonly List<IDisposable> servers = new List<IDisposable>();
        private readonly string devicesFile = Path.GetTempFileName();

        static LandanexTests()
        {
            // Each request blocks a thread on work the thread pool finishes; with a pool as small as
            // this machine's two cores, the sender's 300 ms limit could pass while the pool grows.
            ThreadPool.SetMinThreads(16, 16);
        }

        public LandanexTests()
        {
            // The dongle address carries its port, so the code under test must accept "ip:port"
            // for a dongle.
            dongleIp = "127.0.0.1:" + dongle.Port;
        }

        public void Dispose()
        {
            tv.Dispose();
            dongle.Dispose();
            servers.ForEach(s => s.Dispose());
            File.Delete(devicesFile);
        }

        [Fact]
        public void TvButtonsSendTheirKeysToTheTv()
        {
            var remote = new LandanexTv { IP = "127.0.0.1" };
            // Each button is paired with the key text the TV should log; Back sends "_return", and
            // Control passes its argument through unchanged.
            var presses = new List<(Action press, string key)>
            {
                (remote.Up, "up"), (remote.Down, "down"), (remote.Left, "left"), (remote.Right, "right"),
                (remote.Ok, "ok"), (remote.Back, "_return"), (remote.Home, "home"), (() => remote.Control("menu"), "menu")
            };
            foreach (var (press, key) in presses)
            {
                press();
                // Waiting for each key before the next press keeps the check in order and ties
                // each key to its button.
                Assert.NotNull(tv.WaitFor(line => line == "TV key " + key));
            }
        }

        [Fact]
        public void DongleKeysGoToTheDongleEndpointAndAFreshSenderFollowsDispose()
        {
            var sender = TvCommandSender.GetInstance();
            sender.IP = dongleIp;
            sender.WinXinType = "Dongle";
            sender.AddCommand("ok");
            Assert.NotNull(dongle.WaitFor(line => line == "Dongle key ok"));

            // After Dispose, GetInstance hands out a new object, and that object must work again
            // once IP and WinXinType are set.
            sender.Dispose();
            var fresh = TvCommandSender.GetInstance();
            Assert.NotSame(sender, fresh);
            fresh.IP = dongleIp;
            fresh.WinXinType = "Dongle";
            fresh.AddCommand("home");
            Assert.NotNull(dongle.WaitFor(line => line == "Dongle key home"));
        }

        /// <summary>
        /// A sender whose send of "fail" throws, as a network error would.
        /// </summary>
        private class FailingSender : AbsCommandSender
        {
            /// <summary>
            /// A BlockingCollection lets the test wait, with a timeout, for sends that happen on
            /// another thread.
            /// </summary>
            public readonly BlockingCollection<string> Sent = new BlockingCollection<string>();

            protected override void SendCommand(string ip, string WinXinType, string cmd)
            {
                if (cmd == "fail")
                    throw new System.Net.WebException("network down");
                Sent.Add(cmd);
            }
        }

        [Fact]
        public void ACommandThatFailsToSendDoesNotStopTheOnesAfterIt()
        {
            var sender = new FailingSender { IP = dongleIp, WinXinType = "Dongle" };
            sender.AddCommand("fail");
            sender.AddCommand("ok");
            string sent;
            // The first command taken must be "ok": the throw for "fail" added nothing, and
            // sending went on afterwards.
            Assert.True(sender.Sent.TryTake(out sent, 5000));
            Assert.Equal("ok", sent);
        }

        [Fact]
        public void OnlyTheExactWordTvPicksTheTvEndpoint()
        {
            var sender = TvCommandSender.GetInstance();
            sender.IP = dongleIp;
            // Lowercase "tv" must still go to the dongle endpoint, so the type match is
            // case-sensitive.
            sender.WinXinType = "tv";
            sender.AddCommand("down");
            Assert.NotNull(dongle.WaitFor(line => line == "Dongle key down"));
        }

        [Fact]
        public void ACommandTakenWhileIpIsUnsetIsDropped()
        {
            var sender = TvCommandSender.GetInstance();
            sender.WinXinType = "Dongle";
            // With IP null, the "left" command is taken and dropped; the 300 ms sleep gives it
            // time to be taken before IP is set again.
            sender.IP = null;
            sender.AddCommand("left");
            Thread.Sleep(300);
            sender.IP = dongleIp;
            sender.AddCommand("right");
            Assert.NotNull(dongle.WaitFor(line => line == "Dongle key right"));
            // Only "right" may reach the dongle; a queued "left" sent late would show up here.
            Assert.DoesNotContain("Dongle key left", dongle.Received);
        }

        [Fact]
        public void CommandPoolKeepsTheNewestMax()
        {
            // With room for 5, adding 1 to 7 drops 1 and 2, and Get returns the rest oldest first:
            // 3, 4, 5, 6, 7.
            var pool = new CommandPool<int>(5);
            for (int i = 1; i <= 7; i++)
                pool.Add(i);
            Assert.Equal(new[] { 3, 4, 5, 6, 7 }, Enumerable.Range(0, 5).Select(_ => pool.Get()));
        }

        [Fact]
        public void PushesReachTheTvWithUrlAndNameEncoded()
        {
            // The URL holds a space, a query and a fragment. The TV logs the decoded value, so it
            // must equal the original, which only holds if the push encodes it.
            const string url = "http://media.example/a b.mp4?id=1&x=y#t";
            WeiXinPush.PushVideo("127.0.0.1", "TV", url, "电影 & more", parsed: true);
            // parsed: true with isLive left at its default gives type "common"; audio pushes are
            // "music", and an image push sends an empty name.
            Assert.NotNull(tv.WaitFor(line => line == $"TV push type=common url={url} name=电影 & more"));
            WeiXinPush.PushAudio("127.0.0.1", "TV", "http://media.example/song.mp3", "歌");
            Assert.NotNull(tv.WaitFor(line => line == "TV push type=music url=http://media.example/song.mp3 name=歌"));
            WeiXinPush.PushImage("127.0.0.1", "TV", "http://media.example/photo.jpg");
            Assert.NotNull(tv.WaitFor(line => line == "TV push type=image url=http://media.example/photo.jpg name="));
        }

        [Theory]
        [InlineData(true, true, "live")]
        [InlineData(true, false, "common")]
        [InlineData(false, false, "")]
        public void PushVideoTypeIsLiveOverCommonOverEmpty(bool parsed, bool isLive, string type)
        {
            // The cases give the order: parsed and live gives "live", parsed alone gives "common",
            // and neither gives an empty type.
            WeiXinPush.PushVideo(dongleIp, "Dongle", "http://media.example/v.mp4", "v", parsed, isLive);
            Assert.NotNull(dongle.WaitFor(line => line == $"Dongle push type={type} url=http://media.example/v.mp4 name=v"));
        }

        private DeviceListService ListService(string json)
        {
            // SCAN_URL is static, so the most recent call decides which list every scan in the
            // process reads.
            File.WriteAllText(devicesFile, json);
            var service = new DeviceListService(Ports.FreeTcp(), devicesFile);
            servers.Add(service);
            TvScan.SCAN_URL = $"http://127.0.0.1:{service.Port}/Framework/tvos/index.php?callback=hello";
            return service;
        }

        private static string Device(string name, string ip)
        {
            // Builds one list entry with devid and intranetip both set to ip; a null name becomes
            // JSON null rather than a string.
            return $"{{\"devid\":\"{ip}\",\"devname\":{(name == null ? "null" : "\"" + name + "\"")},\"intranetip\":\"{ip}\",\"user_name\":\"u\"}}";
        }

        private static List<WeiXinDevice> WaitForDevices(BlockingCollection<WeiXinDevice> found, int count)
        {
            var devices = new List<WeiXinDevice>();
            WeiXinDevice device;
            // Each wait lasts up to 5000 ms. On a timeout the loop stops and returns fewer devices
            // than asked for, which the callers' asserts then catch.
            while (devices.Count < count && found.TryTake(out device, 5000))
                devices.Add(device);
            return devices;
        }

        [Fact]
        public void ScanReportsTheListedDevicesThatAreOnline()
        {
            ListService($"[{Device("TV", "127.0.0.1")},{Device("Dongle", dongleIp)}]");
            var found = new BlockingCollection<WeiXinDevice>();
            new TvScan().Scan(found.Add);
            var devices = WaitForDevices(found, 2);
            Assert.Equal(new[] { "127.0.0.1", dongleIp }, devices.Select(d => d.intranetip).OrderBy(ip => ip.Length));
            Assert.NotNull(tv.WaitFor(line => line == "TV online check ip=127.0.0.1"));
        }

        /// <summary>
        /// A device that answers 200 with an empty body.
        /// </summary>
        private class SilentDevice : StandInServer
        {
            public SilentDevice() : base(Ports.FreeTcp())
            {
            }

            protected override string Answer(string path, NameValueCollection query, out string log)
            {
                // The "probed" log line lets the test confirm the scan did ask this device.
                log = "probed";
                return "";
            }
        }

        [Fact]
        public void ScanSkipsDevicesThatDoNotAnswerWithABodyOrHaveNoName()
        {
            var silent = new SilentDevice();
            servers.Add(silent);
            // Four entries: a nameless TV, a dongle on a free port with no server, the silent
            // device, and the real dongle; only the last may be reported.
            ListService($"[{Device(null, "127.0.0.1")},{Device("Dongle", "127.0.0.1:" + Ports.FreeTcp())},"
                + $"{Device("Dongle", "127.0.0.1:" + silent.Port)},{Device("Dongle", dongleIp)}]");
            var found = new BlockingCollection<WeiXinDevice>();
            new TvScan().Scan(found.Add);
            Assert.Equal(dongleIp, WaitForDevices(found, 1).Single().intranetip);
            Assert.NotNull(silent.WaitFor(line => line == "probed"));
            // The sleep gives late callbacks time to arrive before the test checks that nothing
            // more came.
            Thread.Sleep(300);
            Assert.Empty(found);
            // The tv server saw no request, so the nameless entry is skipped without being probed.
            Assert.Empty(tv.Received);
        }

        [Fact]
        public void ScanWithoutACallbackAsksNothing()
        {
            var service = ListService($"[{Device("TV", "127.0.0.1")}]");
            new TvScan().Scan(null);
            Thread.Sleep(300);
            // The list service received nothing, so a null callback stops the scan before the list
            // is fetched.
            Assert.Empty(service.Received);
        }

        [Fact]
        public void DeviceNameAndIdentityFollowTheRules()
        {
            var dongleDevice = new WeiXinDevice { devname = "Dongle-2", intranetip = "10.0.0.2", user_name = "study" };
            var tvDevice = new WeiXinDevice { devname = "TV", intranetip = "10.0.0.2" };
            var noIp = new WeiXinDevice { devname = "TV" };
            // With user_name set, NAME is the user_name; without one, a TV's NAME is a fixed label
            // followed by its IP in parentheses.
            Assert.Equal("study", dongleDevice.NAME);
            Assert.Equal("客厅(10.0.0.2)", tvDevice.NAME);
            // Equality goes by intranetip alone, so different names at the same IP are equal.
            Assert.Equal(dongleDevice, tvDevice);
            Assert.NotEqual(tvDevice, new WeiXinDevice { intranetip = "10.0.0.3" });
            // Without an IP, a device is not even equal to itself.
            Assert.False(noIp.Equals(noIp));
        }
    }
}
