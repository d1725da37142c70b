/*
 * Provides the helpers that VersionControl shares with its other partial part: it asks an upgrade
 * server for version data by MAC or by serial, keeps a VersionInfo in SysSet.ini under the Img
 * folder, runs tadb.exe commands, checks the network, deletes downloaded files and shows prompts.
 * Normal_GetVersionInfo and Loader_GetVersionInfo call WebResponse, which gives back the decoded
 * body, null or "Error", and they turn that into the value of Final_Version. The only instance
 * state these methods use is mDispatcher, which PromptMessage needs and which only the dispatcher
 * constructor sets.
 */
using System;
using System.IO;
using System.Diagnostics;
using System.Net;
using System.Web;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json;
using System.Net.Sockets;
using System.Windows.Controls;
using DongleUpgrade;
using System.Windows;
using System.Text;
using System.Windows.Threading;

namespace DongleUpgrade
{
    public partial class VersionControl
    {
        /// <summary>
        /// One static logger serves the whole class, including the Error calls in the other partial
        /// part.
        /// </summary>
        private static log4net.ILog LOG = log4net.LogManager.GetLogger(typeof(VersionControl));

        /// <summary>
        /// 返回判断内容
        /// </summary>
        public const string TadbNotRunComplete  = "* daemon not running. starting it now on port 5037 *";
        /// <summary>
        /// The Chinese strings are user-facing messages. Those that begin with "shell" or read
        /// "kill-server" have the form of tadb arguments, and those that begin with "error:" have
        /// the form of tadb replies.
        /// </summary>
        public const string DevieConnectState   = "请检测影棒是否连接正常!";
        public const string DownloadMsg         = "正在下载安装包...";
        public const string GetDeviceInfo       = "shell test_client -system";
        public const string ErrorMore           = "error: more";
        public const string NotFindDeivce       = "error: device not found";
        public const string GetMacMsg           = "shell cat /sys/class/net/wlan0/address";
        public const string GetVersionByShell   = "shell test_client -system";
        public const string MaskroomMsg         = "用尖锐物品插入影棒USB口旁边的小\r\n孔不放，同时将影棒插入PC升级!";
        public const string MoreDevicesMsg      = "亲,请暂时断开其它andorid设备,\r\n确保dongle可以正常升级!";
        public const string ConnectErrorMsg     = "很遗憾，设备连接失败，请拔插设备\r\n重新连接!";
        public  const string NotFindImg         = "未检测到升级包";
        public  const string ImgError           = "升级包加载失败,请选择正确的升级包!";
        public const string LastVersion         = "影棒系统版本为最新版本，无\r\n需升级!";
        public const string UpGradeFailed       = "很遗憾，升级失败，请拔插设备\r\n重新升级!";
        public const string UpGradeSuccess      = "恭喜您，升级成功!";
        public const string RbootLoaderMsg      = "shell reboot loader";
        public const string TadbExitMsg         = "kill-server";
        public const string SwitchStateMsg      = "影棒处于运行状态，正在切换为升级模式,请稍等!";
        public const string MoreDevicesError    = "error: more than one device and emulator";
        public const string OffLineError        = "error: device offline";
        public const string OffLineErrorMsg     = "您的影棒已离线，请尝试插拔影棒\r\n重新连接!";
        public const string deviceerror         = "/system/bin/sh: test_client: not found";
        public const string devicenofound = "- exec '/system/bin/sh' failed: No such file or directory (2) -\r\r\nusing port=5555\r\r\n";
        /// <summary>
        /// 返回状态
        /// </summary>
        public const int    MscError = 40;

        /// <summary>
        /// 17 is the length of a MAC written as six hex pairs joined by five colons, the form
        /// GetMacMsg reads from the device.
        /// </summary>
        public const int    MacLength = 17;
        /// <summary>
        /// InitDownloadHandle joins these names to the Image and Ini folders to build the temp file
        /// path and the version file path.
        /// </summary>
        public const string ImgFileName = "update.img";
        public const string TempImgFileName = "update.tmp";
        public const string ConfigName = "SysSet.ini";

        public VersionInfo  pVersionInfo;

        /// <summary>
        /// Use this constructor whenever PromptMessage will be called, because it is the only place
        /// mDispatcher is set.
        /// </summary>
        public VersionControl(System.Windows.Threading.Dispatcher dispatcher)
        {
            mDispatcher = dispatcher;
        }
        /// <summary>
        /// mDispatcher stays null here, so an instance built this way cannot show prompts.
        /// InitDownloadHandle creates its instance this way.
        /// </summary>
        public VersionControl()
        {
        }
        /// <summary>
        /// Dispatcher属性
        /// </summary>
        public Dispatcher mDispatcher { get; set; }

        /// <summary>
        /// ini文件
        /// </summary>
        /// <param name="pVersionInfo"></param>
        public static void ReadString(ref VersionInfo pVersionInfo)
        {
            // This overload fills a VersionInfo from Img\SysSet.ini, while the VersionControl
            // overload reads Ini\SysSet.ini, so the two keep separate files. The single buffer is
            // overwritten for each key, and a missing key gives "".
            StringBuilder temp = new StringBuilder(1024);
            DgUpgradeWrapp.GetPrivateProfileString("SysSet", "Final_Version", "", temp,
            1024, System.Windows.Forms.Application.StartupPath + "\\Img\\SysSet.ini");
            pVersionInfo.Final_Version = temp.ToString();

            //存储在线更新版本的URL
            DgUpgradeWrapp.GetPrivateProfileString("SysSet", "Download_Url", "", temp,
            1024, System.Windows.Forms.Application.StartupPath + "\\Img\\SysSet.ini");
            pVersionInfo.Download_Url = temp.ToString();

            DgUpgradeWrapp.GetPrivateProfileString("SysSet", "VersionMsg", "", temp,
            1024, System.Windows.Forms.Application.StartupPath + "\\Img\\SysSet.ini");
            pVersionInfo.VersionMsg = temp.ToString();

            DgUpgradeWrapp.GetPrivateProfileString("SysSet", "Package_Owner", "", temp,
            1024, System.Windows.Forms.Application.StartupPath + "\\Img\\SysSet.ini");
            pVersionInfo.Package_Owner = temp.ToString();
        }

        /// <summary>
        /// Writes the four fields to Img\SysSet.ini, the file this class's ReadString(ref
        /// VersionInfo) reads. Unlike the other Save, it has no option to clear the version.
        /// </summary>
        public static void Save(VersionInfo pVersionInfo)
        {
            DgUpgradeWrapp.WritePrivateProfileString("SysSet", "Final_Version", pVersionInfo.Final_Version,
                System.Windows.Forms.Application.StartupPath + "\\Img\\SysSet.ini");

            DgUpgradeWrapp.WritePrivateProfileString("SysSet", "Download_Url", pVersionInfo.Download_Url,
                System.Windows.Forms.Application.StartupPath + "\\Img\\SysSet.ini");

            DgUpgradeWrapp.WritePrivateProfileString("SysSet", "VersionMsg", pVersionInfo.VersionMsg,
                System.Windows.Forms.Application.StartupPath + "\\Img\\SysSet.ini");

            DgUpgradeWrapp.WritePrivateProfileString("SysSet", "Package_Owner", pVersionInfo.Package_Owner,
                System.Windows.Forms.Application.StartupPath + "\\Img\\SysSet.ini");

            DgUpgradeWrapp.WritePrivateProfileString("SysSet", "Final_Version", pVersionInfo.Final_Version,
                System.Windows.Forms.Application.StartupPath + "\\Img\\SysSet.ini");
          
             System.Windows.Forms.Application.DoEvents();
        }
        /// <summary>
        /// web response
        /// </summary>
        /// <param name="url"></param>
        /// <param name="timeout"></param>
        /// <returns></returns>
        public string WebResponse(string url, int timeout)
        {
            // Returns the body URL-decoded as UTF-8, or "Error" when the request throws a
            // SystemException. A timeout raises WebException, which counts as one. A two-character
            // body is cleared before decoding, and the callers read null as "no package".
            HttpWebRequest request = null;
            HttpWebResponse response = null;
            StreamReader sr = null;
            string returnString = null;

            try
            {
                request = (HttpWebRequest)WebRequest.Create(url);
                request.Timeout = timeout;

                response = (HttpWebResponse)request.GetResponse();
                Stream stream = response.GetResponseStream();    // receive the content
                sr = new StreamReader(stream);
                returnString = sr.ReadToEnd();
                if (returnString.Length == 2)
                    returnString = null;
                returnString = HttpUtility.UrlDecode(returnString, Encoding.UTF8);
            }
            catch (SystemException)
            {
                returnString = "Error";
            }
            finally
            {
                if (sr != null)
                    sr.Close();
                if (response != null)
                    response.Close();
                if (request != null)
                    request.Abort();
            }
            return returnString;
        }
        /// <summary>
        /// 获取所有信息
        /// </summary>
        /// <param name="pMac"></param>
        /// <param name="pVerInfo"></param>
        /// <returns></returns>
        public bool Normal_GetVersionInfo(string pMac, ref VersionInfo pVerInfo)
        {
            // Always returns true, so the outcome has to be read from pVerInfo.Final_Version: the
            // server's version, the "cannot get version" text, or NotFindImg. On failure only
            // Final_Version changes, and the other fields keep their earlier values.
            string urlRequest = null;
            string urlJson = null;

            urlRequest = "http://upgrade.example/Framework/tvos/index.php?_r=base/upgrade/upgradeAction/getUpgradeInfo&mac=" + pMac;
            // Waits at most 5000 ms for the server.
            urlJson = WebResponse(urlRequest, 5000);

            if (urlJson != null )
            {
                if (urlJson != "Error")
                {
                    // A page that is not JSON, or lacks a key, counts as no version.
                    try
                    {
                        // Filesize is kept as text, just as the server sent it. If any of the four
                        // keys is missing, the indexer gives null and the ToString call throws
                        // into the catch below.
                        JArray joSerializer = (JArray)JsonConvert.DeserializeObject('[' + urlJson + ']');
                        pVerInfo.Final_Version = joSerializer[0]["final_version"].ToString();
                        pVerInfo.Download_Url = joSerializer[0]["download_url"].ToString();
                        pVerInfo.Filesize = joSerializer[0]["filesize"].ToString();
                        pVerInfo.VersionMsg = joSerializer[0]["desc"].ToString();
                    }
                    catch (Exception)
                    {
                        pVerInfo.Final_Version = "无法获取版本号";
                    }
                }
                else
                {
                    pVerInfo.Final_Version = "无法获取版本号";
                }
            }
            else
            {
                pVerInfo.Final_Version = NotFindImg;
            }
            return true;
        }
         public static string BuildParams(string model, string chip,string dev_owner,string system_version)
         {
            string arg = 
                "{\"chip\":\"" + chip + "\"" + ","
                + "\"dev_owner\":\"" + dev_owner + "\"" + ","
                + "\"model\":\"" + model + "\"" + ","
                + "\"system_version\":\"" + system_version + "\"" + "}";
            return arg;
         }
        /// <summary>
        /// Works like Normal_GetVersionInfo but looks the device up by serial. It returns nothing
        /// and never sets VersionMsg or Filesize from "desc".
        /// </summary>
        public void Loader_GetVersionInfo(string pSn, ref VersionInfo pVerInfo)
        {
            string urlRequest = null;
            string urlJson = null;
            byte[] sn = new byte[512];
            // The serial is compared with the text decoded from a fresh 512-byte buffer. When they
            // match, a serial of fifteen zeros is sent in its place.
            if(System.Text.Encoding.Default.GetString(sn) == pSn)
            {
                pSn = "000000000000000";
            }
            urlRequest = "http://upgrade.example/Framework/tvos/index.php?_r=base/upgrade/upgradeAction/GetUpgradeInfoBySN&sn=" + pSn;
            urlJson = WebResponse(urlRequest, 5000);

            if (urlJson != null)
            {
                if (urlJson != "Error")
                {
                    // A page that is not JSON, or lacks a key, counts as no version.
                    try
                    {
                        JArray joSerializer = (JArray)JsonConvert.DeserializeObject('[' + urlJson + ']');
                        pVerInfo.Final_Version = joSerializer[0]["final_version"].ToString();
                        pVerInfo.Download_Url = joSerializer[0]["download_url"].ToString();
                        pVerInfo.Filesize = joSerializer[0]["filesize"].ToString();
                    }
                    catch (Exception)
                    {
                        pVerInfo.Final_Version = "无法获取版本号";
                    }
                }
                else
                {
                    pVerInfo.Final_Version = "无法获取版本号";
                }
            }
            else
            {
                pVerInfo.Final_Version = NotFindImg;
            }
        }

        /// <summary>
        /// 删除所有文件
        /// </summary>
        /// <param name="config_ini"></param>
        /// <param name="img_tmppath"></param>
        /// <param name="img_path"></param>
        public void DeleteFile(string config_ini,string img_tmppath,string img_path)
        {
            // Each path is checked on its own, so a file that is already gone does not stop the
            // others from being deleted.
            if (File.Exists(config_ini))
            {
                File.Delete(config_ini);
            }
            if (File.Exists(img_tmppath))
            {
                File.Delete(img_tmppath);
            }
            if (File.Exists(img_path))
            {
                File.Delete(img_path);
            }
        }
        /// <summary>
        /// 判断网络是否连接
        /// </summary>
        /// <returns></returns>
        public bool IsConnectInternet()
        {
            bool isconnected;
            try
            {
                // Any failure to open a TCP connection to port 80 on the fixed host, such as DNS,
                // refusal or timeout, is logged and reported as false.
                TcpClient tcpc = new TcpClient("baidu.com", 80);
                tcpc.Close();
                isconnected = true;
            }
            catch (Exception ex)
            {
                LOG.Error("Fialed to connect the network", ex);
                isconnected = false;
            }
            return isconnected;
        }


        /// <summary>
        /// 转换为数字
        /// </summary>
        /// <param name="message"></param>
        /// <param name="result"></param>
        /// <returns></returns>
        public bool isNumberic(string message, out int result)
        {
            // Convert.ToInt32 gives 0 for null, so a null message returns true with result 0. Text
            // that is not an integer, or lies outside the int range, returns false and leaves
            // result at -1.
            result = -1;
            try
            {
                result = Convert.ToInt32(message);
                return true;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// 运行Dos命令
        /// </summary>
        /// <param name="dosCommand">dos命令</param>
        public string Execute(string dosCommand)
        {
            string output = null; //输出字符串
            // For a null or empty command no process is started and null is returned.
            if (dosCommand != null && dosCommand != "")
            {
                // The dosCommand string is passed as tadb.exe's argument list, for example
                // "kill-server" or "shell reboot loader". It is not run through a command shell.
                string path = System.Windows.Forms.Application.StartupPath + "\\tadb\\tadb.exe";
                Process p = new Process();
                ProcessStartInfo info = new ProcessStartInfo();
                info.FileName = path;
                info.Arguments = dosCommand;
                info.UseShellExecute = false;
                info.RedirectStandardInput = false;
                info.RedirectStandardOutput = true;
                info.CreateNoWindow = true;

                p.StartInfo = info;
                try
                {
                    if (p.Start())//开始进程
                    {
                        // Only the first line of output is returned. If the process writes
                        // nothing, ReadLine gives null.
                        output = p.StandardOutput.ReadLine();
                        // The rest is read off too, so a long answer cannot fill the pipe and
                        // hold the command up.
                        p.StandardOutput.ReadToEnd();
                        p.WaitForExit();
                    }
                }
                catch (Exception ex)
                {
                    // A start failure, such as a missing tadb.exe, is logged, and the method
                    // returns whatever output it has read so far, which is null.
                    LOG.Error("Fialed to get the infomation", ex);
                }
                finally
                {
                    if (p != null)
                        p.Close();
                }
            }
            return output;
        }

        /// <summary>
        /// 提示框
        /// </summary>
        /// <param name="message"></param>
        /// <returns></returns>
        public bool PromptMessage(string message, uint fontsize,int line)
        {
            // Invoke blocks the calling thread until the dialog is closed on the dispatcher's
            // thread, so calls made from worker threads wait for the user.
            mDispatcher.Invoke(new Action(() =>
           {
               PromptBox pb = new PromptBox();
               pb.ShowDialog("提示", message, fontsize,line);            
           }));
            // After the dialog closes, the caller waits a further two seconds. The method always
            // returns true.
            System.Threading.Thread.Sleep(2000);
            return true;
        }
    }
    
}
