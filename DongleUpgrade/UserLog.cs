/*
 * Sends usage records to an HTTP log endpoint from background threads. Each public logging method
 * builds one row of strings, fetches a uid for the MAC through GetUid, wraps the row in a list and
 * posts it as JSON through SendData. Every network failure is swallowed, so logging never throws
 * into or blocks the caller.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace DongleUpgrade
{
    public class UserLog
    {
        /// <summary>
        /// Runs on a background thread, so it does not keep the process alive and returns before
        /// anything is sent. If the uid lookup fails, uid is null and is serialized as a JSON null
        /// in the second slot.
        /// </summary>
        public static void DongleUpgradeLog(string mac, Logtype type, string oldVer, string newVer)
        {
            Thread t = new Thread(() =>
            {
                List<string> logitem = new List<string>();
                string uid = GetUid(mac);
                logitem.Add("DongleUpgradeInfo");
                logitem.Add(uid);
                // Colons are removed only from the logged copy; GetUid was given the MAC with its
                // colons.
                logitem.Add(mac.Replace(":", ""));
                logitem.Add("PCPai");
                logitem.Add(type.ToString());
                logitem.Add(oldVer);
                logitem.Add(newVer);
                List<List<string>> sendList = new List<List<string>>();
                sendList.Add(logitem);
                SendData(sendList);
            })
            {
                IsBackground = true
            };
            t.Start();
        }

        /// <summary>
        /// Row order: tag, uid, MAC, subtype, start, now, elapsed, then a second clock reading
        /// taken separately, which can differ from now by a few milliseconds.
        /// </summary>
        public static void ScreenLog(string mac, string subtype, long starttime)
        {
            Thread t = new Thread(() =>
            {
                List<string> logitem = new List<string>();
                logitem.Add("DonglePCScreenInfo");
                string uid = GetUid(mac);
                logitem.Add(uid);
                logitem.Add(mac.Replace(":", ""));
                logitem.Add(subtype);
                logitem.Add(starttime.ToString());
                long now = GetCurrentMs();
                logitem.Add(now.ToString());
                // The elapsed time is only meaningful if starttime comes from GetCurrentMs,
                // because both must share the same base and unit.
                logitem.Add((now - starttime).ToString());
                logitem.Add((GetCurrentMs()).ToString());
                List<List<string>> sendList = new List<List<string>>();
                sendList.Add(logitem);
                SendData(sendList);
            })
            {
                IsBackground = true
            };
            t.Start();
        }



        private static void SendData(List<List<string>> sendList)
        {
            try
            {
                // A single row serializes as a nested array, for example
                // [["DongleUpgradeInfo","123","AABBCC","PCPai",...]].
                string jsondata = JsonConvert.SerializeObject(sendList);

                byte[] data = System.Text.Encoding.UTF8.GetBytes(jsondata);

                HttpWebRequest req = (HttpWebRequest)WebRequest.Create("http://log.example/logaccesshttp/rest/logpack/TV");
                req.Method = "POST";
                req.ContentType = "application/json";
                // ContentLength is set to the exact UTF-8 byte count, which must match what is
                // written to the request stream.
                req.ContentLength = data.Length;
                Stream stream = req.GetRequestStream();
                stream.Write(data, 0, data.Length);
                stream.Flush();
                stream.Close();
                HttpWebResponse response = (HttpWebResponse)req.GetResponse();
                if (response.StatusCode == HttpStatusCode.OK)
                {
                    // The body is never read; the reader only wraps the stream so that it gets
                    // closed.
                    StreamReader myreader = new StreamReader(response.GetResponseStream());
                    myreader.Close();
                }
                response.Close();
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Milliseconds since 1970-01-01, counted on the local clock because DateTime.Now is not
        /// UTC; 10,000 ticks make one millisecond.
        /// </summary>
        public static long GetCurrentMs()
        {
            long ticks = (DateTime.Now.Ticks - (new DateTime(1970, 1, 1, 0, 0, 0)).Ticks);
            return ticks / 10000;
        }
        public static string GetUid(string mac)
        {
            string uid = null;
            // The MAC is inserted into the query string without URL-encoding.
            string url = "http://dg.tvos.example/Framework/tvos/index.php?_r=base/user/userAction/getAdminUserId&mac=" + mac + "&_s=%22%22&ws=%22%22&_new=%22%22";
            try
            {
                HttpWebRequest req = (HttpWebRequest)WebRequest.Create(url);
                req.Timeout = 5000;
                HttpWebResponse response = (HttpWebResponse)req.GetResponse();
                if (response.StatusCode == HttpStatusCode.OK)
                {
                    StreamReader myreader = new StreamReader(response.GetResponseStream());
                    uid = myreader.ReadToEnd();
                    // Surrounding double quotes are stripped, so a body of "123" in quotes yields
                    // 123.
                    uid = uid.Trim(new char[] { '"' });
                    myreader.Close();
                }
                response.Close();
            }
            catch (Exception)
            {
            }
            // Returns null on any exception or non-OK status.
            return uid;
        }
    }
}
