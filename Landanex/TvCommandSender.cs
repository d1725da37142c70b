/*
 * Sends each queued key as one HTTP GET to the device, picking the TV or dongle URL template,
 * through a lazily created shared instance.
 */
using System;
using System.Net;

namespace Landanex
{
    public class TvCommandSender : AbsCommandSender
    {
        protected const string TV_CMD = "http://{0}:9898/?callback=Hello&key={1}";
        protected const string DONGLE_CMD = "http://{0}/cgi-bin/weixin.cgi?callback=Hello&key={1}";
        private static TvCommandSender Ins;
        public static TvCommandSender GetInstance()
        {
            if (Ins == null)
            {
                Ins = new TvCommandSender();
            }
            return Ins;
        }

        private TvCommandSender() : base()
        {

        }

        protected override void SendCommand(string ip, string WinXinType, string cmd)
        {
            try
            {
                // Any type other than exactly TV, null included, uses the dongle template.
                var url = "TV".Equals(WinXinType) ? TV_CMD : DONGLE_CMD;
                url = string.Format(url, ip, cmd);
                var request = (HttpWebRequest)WebRequest.Create(url);
                request.Timeout = 300;
                request.ReadWriteTimeout = 600;
                // The response is only opened and disposed; its body is not read, and any error
                // drops the command.
                using (var response = (HttpWebResponse)request.GetResponse())
                {

                }
            }
            catch (Exception) { }
        }

        public override void Dispose()
        {
            // Clearing the instance first lets the next GetInstance build a fresh sender with a
            // new worker.
            Ins = null;
            base.Dispose();
        }
    }
}
