/*
 * Tells a TV or dongle to play a video, an audio track or an image by sending one HTTP GET whose
 * query carries the media URL, a type word and a title. Each push runs on its own background
 * thread and returns before the request is made, so callers get no result and failures are silent.
 */
using System.Threading;
using System.Web;
using System;
using System.Net;

namespace Landanex
{
    public class WeiXinPush
    {
        public const string TV_PUSH_URL = "http://{0}:9898/?callback=hello&url={1}&type={2}&name={3}";
        public const string DONGLE_PUSH_URL = "http://{0}/cgi-bin/weixin.cgi?callback=hello&url={1}&type={2}&name={3}";

        public static void PushVideo(string ip, string weixinType, string url, string name, bool parsed = false, bool isLive = false)
        {
            var type = "";
            // Live takes precedence over parsed; with both false the type is left empty.
            if (isLive)
            {
                type = "live";
            }
            else if (parsed)
            {
                type = "common";
            }
            else
            {
                type = "";
            }
            push(ip, weixinType, url, name, type);
        }

        public static void PushAudio(string ip, string weixinType, string url, string name = "")
        {
            push(ip, weixinType, url, name, "music");
        }

        public static void PushImage(string ip, string weixinType, string url)
        {
            push(ip, weixinType, url, "", "image");
        }

        private static void push(string ip, string weixinType, string url, string name, string type)
        {
            // Encoded because url and name go inside another URL's query; ip and type are inserted
            // as given.
            url = HttpUtility.UrlEncode(url);
            name = HttpUtility.UrlEncode(name);
            var pushUrl = "TV".Equals(weixinType)? TV_PUSH_URL : DONGLE_PUSH_URL;
            pushUrl = string.Format(pushUrl, ip, url, type, name);
            HttpPush(pushUrl);
        }

        private static void HttpPush(string url)
        {
            new Thread(() =>
            {
                try
                {
                    HttpWebRequest request = (HttpWebRequest)WebRequest.Create(url);
                    // These timeouts cap how long an unreachable device holds the thread.
                    request.Timeout = 1000;
                    request.ReadWriteTimeout = 2000;
                    using (HttpWebResponse response = (HttpWebResponse)request.GetResponse())
                    {
                    }
                }
                catch (Exception) { }
            })
            { IsBackground = true }.Start();
        }
    }
}
