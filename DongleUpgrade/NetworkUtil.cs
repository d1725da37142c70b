/*
 * Downloads a file over HTTP with resume from a byte offset, and reports progress and the final
 * result through events; it also includes helpers that pick a local IPv4 address. DownloadAsync
 * stores the given handlers as the only event subscribers and runs Download on a new thread, so
 * both callbacks run on that worker thread. Download requests a byte range, writes the response
 * into the file from the offset onward, and raises the progress event after each chunk.
 * LocalNetworkUtils tests each host address by binding a UDP socket to it, and compares networks
 * by their first three dotted parts.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.Threading;

namespace DongleUpgrade
{
    //下载进度回调处理事件
    public class DownloadProgressEventArgs : EventArgs
    {
        public long Length { get; set; }
        public long ReadLength { get; set; }

        /// <summary>
        /// Despite its name, Progress returns the raw byte count ReadLength truncated to int, not a
        /// percentage; it returns 0 while Length is 0.
        /// </summary>
        public int Progress
        {
            get
            {
                if (Length == 0)
                {
                    return 0;
                }
                return (int)ReadLength;
            }
            set { ReadLength = value; }
        }

        /// <summary>
        /// Percentage is ReadLength*100/Length computed in double. For example, ReadLength 2048 and
        /// Length 8192 give 25. The setter goes the other way, so 50 with Length 8192 sets
        /// ReadLength to 4096.
        /// </summary>
        public int Percentage
        {
            get
            {
                if (Length == 0) return 0;
                return (int)((double)ReadLength * 100 / Length);
            }
            set { ReadLength = Length * value / 100; }
        }
    }

    //下载结束回调事件
    public class DownloadCompletedEventArgs : EventArgs
    {
        public bool Result { get; set; }

        public string DownloadMsg { get; set; }

        public FileInfo DownloadFile { get; set; }
    }

    //下载类
    public class FileDownload
    {
        #region get event

        public delegate void DowloadProgressReportHandler(DownloadProgressEventArgs args);
        public delegate void DownloadCompletedHandler(DownloadCompletedEventArgs args);

        public event DowloadProgressReportHandler DownloadProgressEvent;
        public event DownloadCompletedHandler DownloadResultEvent;

        #endregion

        /// <summary>
        /// Plain assignment replaces any earlier subscribers, and passing null clears them. The
        /// thread is kept in DownloadThread so that DownloadInterrupt can abort it, and the result
        /// event runs on that thread, not the caller's.
        /// </summary>
        public void DownloadAsync(string downloadUrl, FileInfo fileInfo, DowloadProgressReportHandler progressHandler = null, DownloadCompletedHandler resultHandler = null,int offset=0)
        {
            DownloadProgressEvent = progressHandler;
            DownloadResultEvent = resultHandler;

            DownloadThread = new Thread(() => 
            {
                var result = Download(downloadUrl, fileInfo,offset);
                if(DownloadResultEvent!=null)
                {
                    DownloadResultEvent(result);
                }
            });

            // The thread name includes the start time, so several download threads can be told
            // apart in a debugger.
            DownloadThread.Name = "NetworkUtil DownloadAsync " + DateTime.Now;
            DownloadThread.Start();
        }

        /// <summary>
        /// 下载文件：断点续传
        /// </summary>
        /// <param name="downloadUrl">下载路径</param>
        /// <param name="fileInfo">本地保存文件</param>
        /// <param name="offset">偏移位置</param>
        public DownloadCompletedEventArgs Download(string downloadUrl, FileInfo fileInfo, int offset = 0)
        {
            // One args object is reused for every progress event, so a handler that keeps a
            // reference sees later values.
            DownloadProgressEventArgs progressArgs = new DownloadProgressEventArgs();

            HttpWebRequest request = null;
            HttpWebResponse response = null;
            BinaryReader binaryReader = null;
            BinaryWriter binaryWriter = null;

            DownloadCompletedEventArgs resultArgs = new DownloadCompletedEventArgs
            {
                Result = true,
                DownloadFile = fileInfo,
                DownloadMsg = ""
            };

            try
            {
                request = (HttpWebRequest)WebRequest.Create(downloadUrl);

                // Timeout covers GetResponse and ReadWriteTimeout covers each stream read, both in
                // milliseconds; when either expires, a WebException is thrown and the catch below
                // turns it into a failed result.
                request.Timeout = 5000;
                request.ReadWriteTimeout = 5000;

                //断点续传
                if (offset != 0)
                {
                    // AddRange(offset) sends "Range: bytes=offset-" to ask for everything from the
                    // offset to the end.
                    request.AddRange(offset);
                }

                // GetResponse throws a WebException for error status codes, so those reach the
                // catch, and the else branch only sees other non-error codes.
                response = (HttpWebResponse)request.GetResponse();

                if (response.StatusCode == HttpStatusCode.OK || response.StatusCode == HttpStatusCode.PartialContent)
                {
                    // A server that ignores the range answers OK with the whole file, which is
                    // then written from the start.
                    if (response.StatusCode == HttpStatusCode.OK)
                    {
                        offset = 0;
                    }

                    //文件长度
                    progressArgs.Length = response.ContentLength + offset;

                    //数据流
                    Stream responseStream = response.GetResponseStream();
                    binaryReader = new BinaryReader(responseStream);
                    // OpenWrite opens the file at position 0 without truncating it. The Seek that
                    // follows, relative to the current position, therefore lands exactly at offset
                    // and keeps the bytes already on disk.
                    binaryWriter = new BinaryWriter(fileInfo.OpenWrite());

                    //断点续传
                    binaryWriter.Seek(offset, SeekOrigin.Current);

                    //8k的缓冲
                    byte[] buffer = new byte[8192];

                    //实际读取的大小
                    int bytesRead = 0;

                    // Progress starts at the offset so that already-downloaded bytes count. For
                    // example, offset 4096 with 4096 bytes remaining gives Length 8192, and the
                    // first event reports at least 50%.
                    progressArgs.ReadLength = offset;

                    // Read returns 0 only at the end of the stream; each pass copies up to 8192
                    // bytes.
                    while ((bytesRead = binaryReader.Read(buffer, 0, buffer.Length)) > 0)
                    {
                        binaryWriter.Write(buffer, 0, bytesRead);

                        // ReadLength only advances when a handler is attached; the args object is
                        // not returned, so nothing else depends on it.
                        if (DownloadProgressEvent != null)
                        {
                            progressArgs.ReadLength += bytesRead;
                            DownloadProgressEvent(progressArgs);
                        }
                    }

                    // Result stays true from the initializer, so only DownloadMsg changes on
                    // success.
                    resultArgs.DownloadMsg = "下载文件成功";
                }
                else
                {
                    resultArgs.Result = false;
                    resultArgs.DownloadMsg = "获取数据发生异常";
                }
            }
            catch (Exception)
            {
                // Any failure, whether a network, timeout or file error, becomes Result false. A
                // ThreadAbortException from DownloadInterrupt is caught here but rethrown at the
                // end of the catch, so the finally still runs but nothing is returned and no
                // result event is raised.
                resultArgs.Result = false;
                resultArgs.DownloadMsg = "下载发生异常，请确保网络正常";
            }
            finally
            {
                // The writer is closed first so its buffered bytes are flushed to the file before
                // the network side is torn down.
                if (binaryWriter != null) binaryWriter.Close();
                if (binaryReader != null) binaryReader.Close();
                if (response != null) response.Close();
                if (request != null) request.Abort();
            }

            return resultArgs;
        }   //下载文件：断点续传

        /// <summary>
        /// Does nothing unless DownloadAsync has started a thread that is still running; otherwise
        /// it calls Thread.Abort, which raises ThreadAbortException inside Download.
        /// </summary>
        public void DownloadInterrupt()
        {
            if (DownloadThread != null)
            {
                if (DownloadThread.IsAlive)
                {
                    DownloadThread.Abort();
                }
            }
        }

        /// <summary>
        /// Set only by DownloadAsync, so it stays null when Download is called directly.
        /// </summary>
        private Thread DownloadThread;

        public bool DownloadCompleted = false;
    }
    public class LocalNetworkUtils
    {
        /// <summary>
        /// 获取与设备处在同一网段的IP
        /// </summary>
        /// <param name="ipAddr"></param>
        /// <returns></returns>
        public static IPAddress SameLocalNetworkIP(string ipAddr)
        {
            IPAddress availableIp = null;
            List<IPAddress> aviableIPS = new List<IPAddress>();

            foreach (IPAddress addr in Dns.GetHostAddresses(Dns.GetHostName()).Where(x => (x.AddressFamily == AddressFamily.InterNetwork)))
            {
                try
                {
                    // Binding to port 0 lets the OS choose any free port, so a successful bind
                    // only proves the address is usable locally; the socket is disposed right
                    // away.
                    using (UdpClient udpclient = new UdpClient())
                        udpclient.Client.Bind(new IPEndPoint(addr, 0));
                    aviableIPS.Add(addr);
                }
                catch
                {

                }
            }
            // Returns null when ipAddr is null, when no address could be bound, or when no prefix
            // matches.
            if (ipAddr != null && aviableIPS.Count > 0)
            {
                var tempc = IPABC(ipAddr);
                foreach (var item in aviableIPS)
                {

                    string tempb = IPABC(item);
                    // The first match in DNS result order wins.
                    if (tempc.Equals(tempb))
                    {
                        availableIp = item;
                        break;
                    }
                }

            }
            return availableIp;
        }

        private static string IPABC(IPAddress ipAddr)
        {
            string tempStr = ipAddr.ToString();
            tempStr = tempStr.Substring(0, tempStr.LastIndexOf('.'));
            return tempStr;
        }
        /// <summary>
        /// Same cut as the IPAddress overload, but applied to the caller's string; the same '.'
        /// requirement holds.
        /// </summary>
        private static string IPABC(string ipstr)
        {
            ipstr = ipstr.Substring(0, ipstr.LastIndexOf('.'));
            return ipstr;
        }

        /// <summary>
        /// 获取一个可用的本地IP地址
        /// </summary>
        /// <returns></returns>
        public static IPAddress AvailableIP()
        {
            // One UdpClient is reused across attempts. A failed bind leaves it unbound for the
            // next address, and the first success closes it and stops the loop.
            IPAddress availableIp = null;

            UdpClient udpclient = new UdpClient();

            //打开可用的IP端口
            foreach (IPAddress addr in Dns.GetHostAddresses(Dns.GetHostName()).Where(x => (x.AddressFamily == AddressFamily.InterNetwork && !IPAddress.IsLoopback(x))))
            {
                try
                {
                    udpclient.Client.Bind(new IPEndPoint(addr, 0));
                    udpclient.Close();
                    availableIp = addr;
                    break;
                }
                catch
                { }
            }
            // This covers the case where the loop ends without a successful bind; after a success
            // the client is closed a second time.
            udpclient.Close();
            return availableIp;
        }

        /// <summary>
        /// 侦测网络地址改变
        /// </summary>
        /// <param name="netAddresChanged"></param>
        public static void ListenNetworkAddressChanged(NetworkAddressChangedEventHandler netAddresChanged)
        {
            // Each call adds one more subscription and nothing here removes it; NetworkChange
            // raises these events on a thread other than the caller's.
            NetworkChange.NetworkAddressChanged += netAddresChanged;
        }

        //侦测网络链接改变

        public static void ListenNetworkAvaliablity(NetworkAvailabilityChangedEventHandler netAvaiabilityChanged)
        {
            // Has the same add-only subscription behaviour as ListenNetworkAddressChanged.
            NetworkChange.NetworkAvailabilityChanged += netAvaiabilityChanged;
        }
    }
}
