/*
 * Discovers devices in two steps on background threads: Scan fetches a device list from a central
 * service and deserializes it, then CheckOnline probes each device's own HTTP endpoint at its LAN
 * address. Only devices that answer with status 200 and a non-empty body reach the callback, each
 * on its own probe thread, so calls can overlap and arrive in any order. Scan returns at once,
 * failures are dropped silently, and nothing marks the end of a scan.
 */
using System;
using System.Threading;
using System.Net;
using System.IO;
using Newtonsoft.Json;
using System.Collections.Generic;

namespace Landanex.Scan
{
    public class TvScan : IScan
    {
        public static string SCAN_URL = "http://devices.example/Framework/tvos/index.php?_r=res/deService/getDevices&callback=hello";
        public const string TV_ONLINE_URL = "http://{0}:9898/?callback=jsonpCheckCallback&ip={0}";
        public const string DONGLE_ONLINE_URL = "http://{0}/cgi-bin/weixin.cgi?callback=jsonpCheckCallback&ip={0}";

        public void Scan(Action<WeiXinDevice> callback)
        {
            if (callback == null) return;
            new Thread(() =>
            {
                try
                {
                    string json = null;

                    HttpWebRequest request = (HttpWebRequest)WebRequest.Create(SCAN_URL);
                    request.Timeout = 5000;
                    request.ReadWriteTimeout = 5000;
                    using (var response = request.GetResponse())
                    {
                        using (var sr = new StreamReader(response.GetResponseStream(), System.Text.Encoding.UTF8))
                        {
                            json = sr.ReadToEnd();
                        }
                    }
                    // Strips a JSONP wrapper: for hello([{}]) the opening bracket is at 5, so
                    // start is 6, the last closing bracket is at 10, and Substring(6, 4) leaves
                    // [{}].
                    if (json.StartsWith("hello"))
                    {
                        var start = json.IndexOf("(") + 1;
                        var end = json.LastIndexOf(")");
                        json = json.Substring(start, end - start);
                    }

                    var list = JsonConvert.DeserializeObject<List<WeiXinDevice>>(json);
                    foreach (var item in list)
                    {
                        CheckOnline(item, callback);
                    }
                }
                catch (Exception) { }
            }) { IsBackground = true }.Start();
        }

        private void CheckOnline(WeiXinDevice item, Action<WeiXinDevice> callback)
        {
            new Thread(() =>
            {
                try
                {
                    // Dongles use the CGI template and every other device the TV one; a null
                    // devname throws here and that device is skipped.
                    var url = item.devname.StartsWith("Dongle") ? DONGLE_ONLINE_URL : TV_ONLINE_URL;
                    url = string.Format(url, item.intranetip);
                    HttpWebRequest request = (HttpWebRequest)WebRequest.Create(url);
                    request.Timeout = 1000;
                    request.ReadWriteTimeout = 1000;
                    string json = null;
                    using (var response = (HttpWebResponse)request.GetResponse())
                    {
                        if (response.StatusCode == HttpStatusCode.OK)
                        {
                            using (var sr = new StreamReader(response.GetResponseStream(), System.Text.Encoding.UTF8))
                            {
                                json = sr.ReadToEnd();
                            }
                            if (!string.IsNullOrEmpty(json))
                            {
                                callback(item);
                            }
                        }
                    }
                }
                catch (Exception) { }
            }) { IsBackground = true }.Start();
        }
    }
}
