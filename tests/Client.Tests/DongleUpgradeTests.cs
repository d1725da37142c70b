/*
 * Tests FileDownload against an HttpListener on a free loopback port that serves a fixed
 * 50000-byte image. Serve runs on a background thread and answers each request. It stores the
 * request's Range header in a field that a test reads once Download has returned. The ignoreRange
 * flag makes Serve answer 200 with the whole body even when a range was asked for. Dispose closes
 * the listener, which ends the Serve loop, and deletes the temp file the download wrote into.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Threading;
using DongleUpgrade;
using Xunit;

namespace Client.Tests
{
    public class DongleUpgradeTests : IDisposable
    {
        /// <summary>
        /// Each byte is (i * 7) truncated to a byte, for example index 40 gives 280 - 256 = 24, so
        /// bytes written at the wrong offset make the file comparison fail.
        /// </summary>
        private readonly byte[] image = Enumerable.Range(0, 50000).Select(i => (byte)(i * 7)).ToArray();
        private readonly HttpListener server = new HttpListener();
        /// <summary>
        /// The port is chosen free at construction, so each test instance gets its own listener.
        /// </summary>
        private readonly string url = "http://127.0.0.1:" + Ports.FreeTcp() + "/update.img";
        private readonly FileInfo file = new FileInfo(Path.GetTempFileName());
        private string range;
        private bool ignoreRange;

        public DongleUpgradeTests()
        {
            server.Prefixes.Add(url.Substring(0, url.LastIndexOf('/') + 1));
            server.Start();
            new Thread(Serve) { IsBackground = true }.Start();
        }

        /// <summary>
        /// Serves the image, from the start of a "bytes=N-" range when one is asked for, unless
        /// ignoreRange is set.
        /// </summary>
        private void Serve()
        {
            // GetContext throws once Dispose closes the listener; the empty catch turns that into
            // the end of the loop and of the thread.
            try
            {
                while (true)
                {
                    var context = server.GetContext();
                    // Written on the server thread and read by the test after Download returns; it
                    // is null when no Range header was sent.
                    range = context.Request.Headers["Range"];
                    bool whole = range == null || ignoreRange;
                    // Only the open-ended form is parsed: "bytes=20000-" loses its six-character
                    // "bytes=" prefix and the trailing '-', leaving 20000.
                    int start = whole ? 0 : int.Parse(range.Substring(6).TrimEnd('-'));
                    context.Response.StatusCode = whole ? 200 : 206;
                    // The body is the rest of the image from start, so a resume at 20000 sends
                    // 50000 - 20000 = 30000 bytes.
                    context.Response.ContentLength64 = image.Length - start;
                    context.Response.OutputStream.Write(image, start, image.Length - start);
                    context.Response.Close();
                }
            }
            catch (Exception)
            {
            }
        }

        public void Dispose()
        {
            server.Close();
            file.Delete();
        }

        [Fact]
        public void ADownloadResumesAfterTheBytesOnDisk()
        {
            // The first 20000 bytes on disk play the part of an interrupted earlier download.
            File.WriteAllBytes(file.FullName, image.Take(20000).ToArray());
            var progress = new List<(long read, long length)>();
            var download = new FileDownload();
            download.DownloadProgressEvent += args => progress.Add((args.ReadLength, args.Length));

            var result = download.Download(url, file, 20000);

            Assert.True(result.Result, result.DownloadMsg);
            Assert.Equal("bytes=20000-", range);
            Assert.Equal(image, File.ReadAllBytes(file.FullName));
            Assert.All(progress, p => Assert.Equal(image.Length, p.length));
            // Progress counts the bytes already on disk, so the first report comes after one read
            // past 20000 and must not exceed 20000 + 8192.
            Assert.True(progress.First().read > 20000 && progress.First().read <= 20000 + 8192);
            Assert.Equal(image.Length, progress.Last().read);
        }

        [Fact]
        public void AResumeFromAServerThatIgnoresTheRangeWritesTheWholeBodyFromTheStart()
        {
            // The server ignores the Range header and sends a 200 with all 50000 bytes, so the
            // file must end up equal to the image and not the 20000 old bytes followed by the full
            // body.
            ignoreRange = true;
            File.WriteAllBytes(file.FullName, image.Take(20000).ToArray());
            long length = 0;
            var download = new FileDownload();
            download.DownloadProgressEvent += args => length = args.Length;

            var result = download.Download(url, file, 20000);

            Assert.True(result.Result, result.DownloadMsg);
            Assert.Equal(image, File.ReadAllBytes(file.FullName));
            Assert.Equal(image.Length, length);
        }

        [Fact]
        public void AFailedDownloadComesBackWithItsMessage()
        {
            // A newly chosen free port with no listener on it, so the connection fails.
            var result = new FileDownload().Download("http://127.0.0.1:" + Ports.FreeTcp() + "/update.img", file);
            Assert.False(result.Result);
            Assert.Equal("下载发生异常，请确保网络正常", result.DownloadMsg);
        }
    }
}
