using System;
using System.IO;
using System.Net.Sockets;
using System.Net;
using System.ComponentModel;
using System.Text;
using System.Diagnostics;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.Windows.Threading;
using DataGrid = System.Windows.Controls.DataGrid;
using System.Windows;
using System.Windows.Controls;
using MessageBox = System.Windows.Forms.MessageBox;
using Binding = System.Windows.Data.Binding;
using System.Windows.Media.Animation;
using System.Threading;
using System.ComponentModel.Design;
using System.Windows.Controls.Primitives;
using System.CodeDom;
using System.Drawing;
using USBClassLibrary;
using ICSharpCode.SharpZipLib.Zip.Compression.Streams;




namespace DongleUpgrade
{
    /// <summary>
    /// Holds update settings from SysSet.ini and the server reply, plus helpers for download paths,
    /// network checks, tadb commands and prompts.
    /// </summary>
    public class VersionControl : INotifyPropertyChanged
    {
        #region 日志类
        private static log4net.ILog LOG = log4net.LogManager.GetLogger(typeof(VersionControl));
        #endregion

        #region 字段
        public const string DevieConnectState   = "请检测天赐棒是否连接正常!";
        public const string DownloadMsg         = "正在下载安装包...";
        public const string GetDeviceInfo       = "shell test_client -system";
        public const string GetMacMsg           = "shell cat /sys/class/net/wlan0/address";
        public const string MaskroomMsg         = "用尖锐物品插入天赐棒USB口旁边的小\r\n孔不放，同时将天赐棒插入PC升级!";
        public const string MoreDevicesMsg      = "亲,请暂时断开其它andorid设备,\r\n确保dongle可以正常升级!";
        public const string ConnectErrorMsg     = "很遗憾，设备连接失败，请拔插设备\r\n重新连接!";
        public const string NotFindImg          = "未检测到升级包";    
        public const string ImgError            = "升级包加载失败,请选择正确的升级包!";
        public const string LastVersion         = "天赐棒系统版本为最新版本，无\r\n需升级!";
        public const string UpGradeFailed       = "很遗憾，升级失败，请拔插设备\r\n重新升级!";
        public const string UpGradeSuccess      = "恭喜您，升级成功!";
        public const string RbootLoaderMsg      = "shell reboot loader";
        public const string SwitchStateMsg      = "天赐棒处于运行状态，正在切换为升级模式,请稍等!";
        /// <summary>
        /// Compared against the first output line of tadb, which Execute returns; ErrorMore is the
        /// leading text of MoreDevicesError.
        /// </summary>
        public const string ErrorMore           = "error: more";
        public const string MoreDevicesError    = "error: more than one device and emulator";
        public const string NotFindDeivce       = "error: device not found";
        public const string OffLineError        = "error: device offline";
        public const string OffLineErrorMsg     = "您的天赐棒已离线，请尝试插拔天赐棒\r\n重新连接!";
        public const string deviceerror = "/system/bin/sh: test_client: not found";
        public const string devicenofound="- exec '/system/bin/sh' failed: No such file or directory (2) -\r\r\nusing port=5555\r\r\n";


        // 错误码
        public const int  MscError = 0x28;

        /// <summary>
        /// Length of a MAC in the form of six two-digit hex groups joined by five colons (12 + 5 =
        /// 17).
        /// </summary>
        public const int  MacLength = 17;
        #endregion

        #region 属性
        /// <summary>
        /// 显示的版本号
        /// </summary>
        public string Final_Version { get; set; }

        /// <summary>
        /// 升级包
        /// </summary>
        public string Download_Url { get; set; }

        /// <summary>
        /// 升级说明
        /// </summary>
        public string VersionMsg { get; set; }

        /// <summary>
        /// 升级包所属方
        /// </summary>
        public string Package_Owner { get; set; }

        public Dispatcher mDispatcher { get; set; }

        /// <summary>
        /// Only this constructor sets mDispatcher, and PromptMessage needs it.
        /// </summary>
        public VersionControl(Dispatcher dispatcher)
        {
            mDispatcher = dispatcher;
        }

        /// <summary>
        /// mDispatcher stays null here, so PromptMessage cannot be used on such an instance.
        /// </summary>
        public VersionControl()
        {
        }

        public event PropertyChangedEventHandler PropertyChanged;

        private string features_i;
        public string Features_I
        {
            get { return features_i; }
            set
            {
                features_i = value;
                if (null != PropertyChanged)
                    PropertyChanged(this, new PropertyChangedEventArgs("features_i"));
            }
        }

        private string features_ii;
        public string Features_II
        {
            get { return features_ii; }
            set
            {
                features_ii = value;
                if (null != PropertyChanged)
                    PropertyChanged(this, new PropertyChangedEventArgs("features_ii"));
            }
        }

        private string features_iii;
        public string Features_III
        {
            get { return features_iii; }
            set
            {
                features_iii = value;
                if (null != PropertyChanged)
                    PropertyChanged(this, new PropertyChangedEventArgs("features_iii"));
            }
        }

        private string features_iv;
        public string Features_IV
        {
            get { return features_iv; }
            set
            {
                features_iv = value;
                if (null != PropertyChanged)
                    PropertyChanged(this, new PropertyChangedEventArgs("features_iv"));
            }
        }

        #endregion

        #region 方法

        #region Ini文件操作

        /// <summary>
        /// 读取 Ini 文件信息
        /// </summary>
        public static void ReadString(ref VersionControl version)
        {
            // One buffer is reused for every key, and each call overwrites it. A missing key
            // yields the "" default, and values are limited to 1023 characters.
            StringBuilder temp = new StringBuilder(1024);
            DgUpgradeWrapp.GetPrivateProfileString("SysSet", "Final_Version", "", temp, 1024, System.Windows.Forms.Application.StartupPath + @"\Ini\SysSet.ini");
            version.Final_Version = temp.ToString();

            DgUpgradeWrapp.GetPrivateProfileString("SysSet", "Download_Url", "", temp, 1024, System.Windows.Forms.Application.StartupPath + @"\Ini\SysSet.ini");
            version.Download_Url = temp.ToString();

            DgUpgradeWrapp.GetPrivateProfileString("SysSet", "VersionMsg", "", temp, 1024, System.Windows.Forms.Application.StartupPath + @"\Ini\SysSet.ini");
            version.VersionMsg = temp.ToString();

            DgUpgradeWrapp.GetPrivateProfileString("SysSet", "Package_Owner", "", temp, 1024, System.Windows.Forms.Application.StartupPath + @"\Ini\SysSet.ini");
            version.Package_Owner = temp.ToString();
        }

        /// <summary>
        /// 更新Ini文件
        /// </summary>
        public static void Save(VersionControl version, bool resetversion)
        {
            // Final_Version is written here and again below, and the later write decides what is
            // stored.
            DgUpgradeWrapp.WritePrivateProfileString("SysSet", "Final_Version", version.Final_Version, System.Windows.Forms.Application.StartupPath + @"\Ini\SysSet.ini");
            DgUpgradeWrapp.WritePrivateProfileString("SysSet", "Download_Url", version.Download_Url, System.Windows.Forms.Application.StartupPath + @"\Ini\SysSet.ini");
            DgUpgradeWrapp.WritePrivateProfileString("SysSet", "VersionMsg", version.VersionMsg, System.Windows.Forms.Application.StartupPath + @"\Ini\SysSet.ini");
            DgUpgradeWrapp.WritePrivateProfileString("SysSet", "Package_Owner", version.Package_Owner, System.Windows.Forms.Application.StartupPath + @"\Ini\SysSet.ini");

            //resetversion为true时清空配置文件中的版本号，否则写入版本号
            if (!resetversion)
            {
                DgUpgradeWrapp.WritePrivateProfileString("SysSet", "Final_Version", version.Final_Version, System.Windows.Forms.Application.StartupPath + @"\Ini\SysSet.ini");
            }
            else
            {
                // With resetversion true the key is left empty, so the next ReadString gives an
                // empty Final_Version.
                DgUpgradeWrapp.WritePrivateProfileString("SysSet", "Final_Version", "", System.Windows.Forms.Application.StartupPath + @"\Ini\SysSet.ini");
            }
            System.Windows.Forms.Application.DoEvents(); 
        }        
        #endregion

        /// <summary>
        /// 将int型设备版本号改为string
        /// </summary>
        /// <param name="dwFwVer"></param>
        /// <returns></returns>
        public static string IntTostr(uint dwFwVer)
        {
            string strVer;
            
            // Major comes from the top byte, minor from the next byte and build from the low 16
            // bits. For example, 0x010C0150 gives major 1, minor 12 and build 336, which becomes
            // "01.012.336".
            uint major= dwFwVer >> 24 & 0xff;
            uint minor = dwFwVer >> 16 & 0xff;
            uint build = dwFwVer & 0xffff;

            // Major always gets a single leading "0". Minor is padded to three digits when it is
            // below 10 and otherwise prefixed with "0".
            strVer = "0" + Convert.ToString(major, 10) + '.';
            if (minor < 10)
            {
                strVer = strVer + "00" + minor + '.';
            }
            else
            {
                strVer = strVer + "0" + minor + '.';
            }

            if (build < 100)
            {
                strVer = strVer + "0" + build + '.';
            }
            else
            {
                strVer = strVer + build;
            }
            return strVer;
        }

        /// <summary>
        /// 拼接访问参数，这些参数为http请求附带的参数
        /// </summary>
        public static string BuildParams(string model, string chip, string dev_owner, string system_version)
        {
            // Values are inserted without escaping, so a quote or backslash in any of them would
            // break the JSON. For example, ("m1","c1","o1","v1") gives
            // {"chip":"c1","dev_owner":"o1","model":"m1","system_version":"v1"}.
            string paramet = "{\"chip\":\"" + chip + "\",\"dev_owner\":\"" + dev_owner + "\",\"model\":\"" + model + "\",\"system_version\":\"" + system_version + "\"}";
            return paramet;
        }

        /// <summary>
        /// 通过url获取升級包的固件版本号
        /// </summary>
        /// <param name="url"></param>
        /// <param name="version"></param>
        /// <param name="Version_features"></param>
        public void GetVernet(string url, ref VersionControl version, ref string Version_features)
        {
            HttpWebRequest request = null;
            HttpWebResponse response = null;
            StreamReader reader = null;
            try
            {
                request = (HttpWebRequest)WebRequest.Create(url);
                response = (HttpWebResponse)request.GetResponse();
                reader = new StreamReader(response.GetResponseStream());
                request.Timeout = 1000;
                string html = reader.ReadToEnd();
                // A body of exactly two characters counts as "no package". Any other length is
                // parsed.
                if (2 != html.Length)
                {
                    // The brackets turn a single JSON object into element 0 of an array, so
                    // jsonVal[0] is that object.
                    JArray jsonVal = (JArray)JsonConvert.DeserializeObject('[' + html + ']');
                    version.Final_Version = jsonVal[0]["final_version"].ToString();
                    Version_features = version.VersionMsg = jsonVal[0]["desc"].ToString();
                    version.Download_Url = jsonVal[0]["download_url"].ToString();
                }
                else
                {
                    version.Final_Version = NotFindImg;
                }
            }
            catch (Exception exp)
            {
                version.Final_Version = "无法获取版本号";
                LOG.Error("Fialed to get the firmware version", exp);
            }
            finally
            {
                // Closed in reverse order of creation. Each object is checked because the failure
                // may have come before it was created.
                if (reader != null)
                    reader.Close();
                if (response != null)
                    response.Close();
                if (request != null)
                    request.Abort();
            }
        }

        /// <summary>
        /// 删除文件
        /// </summary>
        public void DeleteFile(string config_ini, string img_tmppath, string img_path)
        {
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
        /// 初始化指定文件
        /// </summary>
        /// <param name="m_ndownload"></param>
        public void InitDownloadHandle(string FileName, string ImgUrl, ref DOWNLOAD_INFO m_ndownload)
        {
            // Resets every progress field so a reused DOWNLOAD_INFO starts from nothing.
            m_ndownload.count = 0l;
            m_ndownload.sPosstion = 0l;
            m_ndownload.FileLength = 1000l;
            m_ndownload.isLocal = false;
            m_ndownload.isComplete = false;
            m_ndownload.isdownloade = false;
            m_ndownload.strimageUrl = ImgUrl;
            m_ndownload.linkadbcount = 0;
            // This instance has no dispatcher.
            m_ndownload.m_newVersion = new VersionControl();
            m_ndownload.downloadworker = null;

            // The Ini and Image folders are created before the paths below point into them.
            if (!Directory.Exists(System.Windows.Forms.Application.StartupPath + @"\Ini"))
            {
                Directory.CreateDirectory(System.Windows.Forms.Application.StartupPath + @"\Ini");
            }
            //确认Image文件是否存在
            if (!Directory.Exists(System.Windows.Forms.Application.StartupPath + @"\Image"))
            {
                Directory.CreateDirectory(System.Windows.Forms.Application.StartupPath + @"\Image");
            }
            // FileName is appended directly, so it must begin with a path separator.
            m_ndownload.strFileName = Environment.CurrentDirectory + FileName;
            m_ndownload.strtmpFileName = Environment.CurrentDirectory + @"\Image\" + "update.tmp";
            m_ndownload.strVerFileName = Environment.CurrentDirectory + @"\Ini\" + "SysSet.ini";
        }

        /// <summary>
        /// 连接百度检查网络是否连通
        /// </summary>
        /// <returns></returns>
        public bool IsConnectInternet()
        {
            try
            {
                // Reaching port 80 counts as online. DNS or connect failures throw and are
                // reported as false. The call blocks until the connection succeeds or fails.
                TcpClient client = new TcpClient("baidu.com", 80);
                client.Close();
                return true;
            }
            catch (Exception ex)
            {
                LOG.Error("Fialed to connect the network", ex);
                return false;
            }
        }

        /// <summary>
        /// 执行adb命令,返回执行信息
        /// </summary>
        /// <param name="dosCommand"></param>
        /// <returns></returns>
        public string Execute(string dosCommand)
        {
            string re = null;
            // Returns null for a null or empty command, when the process does not start, or when
            // an exception is logged.
            if ((dosCommand != null) && (dosCommand != ""))
            {
                string fileName = System.Windows.Forms.Application.StartupPath + "\\tadb\\tadb.exe";
                Process process = new Process();
                ProcessStartInfo startInfo = new ProcessStartInfo();//让程序暗中(在后台)执行，用户看不到程序执行过程
                startInfo.FileName = fileName;
                startInfo.Arguments = dosCommand;
                startInfo.UseShellExecute = false;
                startInfo.RedirectStandardInput = false;
                // Only standard output is redirected, and only its first line is returned.
                // Anything on standard error is not captured.
                startInfo.RedirectStandardOutput = true;
                startInfo.CreateNoWindow = true;
                process.StartInfo = startInfo;
                try
                {
                    if (process.Start())
                    {
                        re = process.StandardOutput.ReadLine();
                        // The call does not return until tadb exits, so a command that never ends
                        // blocks the caller.
                        process.WaitForExit();  //阻塞 程序直到执行完毕
                    }
                }
                catch (Exception exp)
                {
                    LOG.Error("Fialed to get the infomation", exp);
                }
                finally
                {
                    // Close runs even after a failed start so the Process handle is released.
                    if (process != null)
                        process.Close();
                }
            }
            return re;
        }

        /// <summary>
        /// 提示框,自动消失,不需要用户点击
        /// </summary>
        public bool PromptMessage(string message, uint fontsize, int line)
        {
            // The dialog is only queued on the UI thread, so this method does not wait for it to
            // close. Call it from a worker thread. On the UI thread the sleep below runs first,
            // and the prompt only appears after it.
            mDispatcher.BeginInvoke(new Action(() =>
            {
                PromptBox promptbox = new PromptBox();
                promptbox.ShowDialog("提示", message, fontsize, line);
            }), new object[] { });
            // Holds the caller for two seconds so the message can be read before work continues.
            // The result is always true.
            System.Threading.Thread.Sleep(2000); 
            return true;
        }
        #endregion
    }
}
