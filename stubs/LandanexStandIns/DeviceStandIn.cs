// Stand-in for a TV and a dongle on the local network: it answers, in the JSONP form the caller
// asks for, what TvCommandSender (key), WeiXinPush (url, type, name) and TvScan (online check)
// send to a TV at / (port 9898 on a real TV) and to a dongle at /cgi-bin/weixin.cgi.
using System.Collections.Specialized;

namespace Landanex.StandIns
{
    public class DeviceStandIn : StandInServer
    {
        public const int TvPort = 9898;

        public DeviceStandIn(int port) : base(port)
        {
        }

        protected override string Answer(string path, NameValueCollection query, out string log)
        {
            var device = path == "/" ? "TV" : path == "/cgi-bin/weixin.cgi" ? "Dongle" : null;
            log = null;
            if (device == null) return null;
            if (query["key"] != null)
            {
                log = $"{device} key {query["key"]}";
            }
            else if (query["url"] != null)
            {
                log = $"{device} push type={query["type"]} url={query["url"]} name={query["name"]}";
            }
            else if (query["ip"] != null)
            {
                log = $"{device} online check ip={query["ip"]}";
            }
            return $"{query["callback"]}({{\"ret\":0}})";
        }
    }
}
