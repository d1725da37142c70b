/*
 * Holds an upgrade package's metadata (version, download address, description, owner) and four
 * feature texts that notify bound UI when set. ReadString and Save move the first four values to
 * and from the SysSet section of Ini\SysSet.ini under the startup folder, through DgUpgradeWrapp's
 * profile-string calls. GetVernet fills a VersionControl from a JSON HTTP response. IntTostr turns
 * a packed numeric device version into display text. InitDownloadHandle resets a DOWNLOAD_INFO,
 * creates the Ini and Image folders, and builds its file paths from the startup folder.
 */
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
    public partial class VersionControl : INotifyPropertyChanged
    {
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

        /// <summary>
        /// Raised only by the Features_* setters; Final_Version, Download_Url, VersionMsg and
        /// Package_Owner are plain auto-properties and never notify.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        private string features_i;
        /// <summary>
        /// Each Features_* setter stores the value first and then raises PropertyChanged, so a
        /// handler reading the property already sees the new value.
        /// </summary>
        public string Features_I
        {
            get { return features_i; }
            set
            {
                features_i = value;
                // The null check skips the raise when nothing has subscribed; the name string
                // passed must match the property name exactly, or a binding to it will not
                // refresh.
                if (null != PropertyChanged)
                    PropertyChanged(this, new PropertyChangedEventArgs("Features_I"));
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
                    PropertyChanged(this, new PropertyChangedEventArgs("Features_II"));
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
                    PropertyChanged(this, new PropertyChangedEventArgs("Features_III"));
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
                    PropertyChanged(this, new PropertyChangedEventArgs("Features_IV"));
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
            // One 1024-character buffer is reused for all four reads. Each call refills it before
            // ToString copies its text into the property.
            StringBuilder temp = new StringBuilder(1024);
            // The default argument is "", so a key missing from the file gives an empty property
            // rather than keeping an older value.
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
            // Final_Version is written here and written again below. The second write, chosen by
            // resetversion, is the one that stays in the file.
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
                DgUpgradeWrapp.WritePrivateProfileString("SysSet", "Final_Version", "", System.Windows.Forms.Application.StartupPath + @"\Ini\SysSet.ini");
            }
            // Pumps the Windows Forms message queue so the UI can process pending messages before
            // the caller continues.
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
            
            // Shift binds tighter than &, so this is (dwFwVer >> 24) & 0xff. Bits 31–24 are major,
            // bits 23–16 are minor, and the low 16 bits are build. Example: 0x0103000A gives major
            // 1, minor 3, build 10, and the text "01.003.010".
            uint major= dwFwVer >> 24 & 0xff;
            uint minor = dwFwVer >> 16 & 0xff;
            uint build = dwFwVer & 0xffff;

            // Major always gets a single leading "0". Minor is padded to three digits when it is
            // below 10 and otherwise prefixed with "0"; a build below 100 is padded to three digits.
            strVer = "0" + Convert.ToString(major, 10) + '.';
            if (minor < 10)
            {
                strVer = strVer + "00" + minor + '.';
            }
            else
            {
                // A minor of 10 or more gets one "0", so 12 becomes "012" but 200 becomes "0200".
                strVer = strVer + "0" + minor + '.';
            }

            if (build < 100)
            {
                strVer = strVer + build.ToString("000");
            }
            else
            {
                // A build of 100 or more is appended as is, so 1234 stays four digits.
                strVer = strVer + build;
            }
            return strVer;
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
                // Timeout is in milliseconds, so a server slower than one second raises an
                // exception and ends in the catch branch.
                request.Timeout = 1000;
                response = (HttpWebResponse)request.GetResponse();
                reader = new StreamReader(response.GetResponseStream());
                string html = reader.ReadToEnd();
                // A body exactly two characters long is taken to mean no package is available. Any
                // other body is parsed as JSON.
                if (2 != html.Length)
                {
                    // Wrapping the body in brackets lets a single JSON object parse as a
                    // one-element array, which is why element 0 is read.
                    JArray jsonVal = (JArray)JsonConvert.DeserializeObject('[' + html + ']');
                    version.Final_Version = jsonVal[0]["final_version"].ToString();
                    // The description goes to both the out string and VersionMsg in a single
                    // assignment.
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
                // Any failure lands here, including a network error, a timeout, bad JSON, or a
                // missing key, whose null token throws on ToString. Download_Url and VersionMsg
                // keep whatever they held before.
                version.Final_Version = "无法获取版本号";
                LOG.Error("Fialed to get the firmware version", exp);
            }
            finally
            {
                // Runs on both success and failure. It closes the reader, then the response, then
                // aborts the request, skipping any object that was never created.
                if (reader != null)
                    reader.Close();
                if (response != null)
                    response.Close();
                if (request != null)
                    request.Abort();
            }
        }

        /// <summary>
        /// 初始化指定文件
        /// </summary>
        /// <param name="m_ndownload"></param>
        public void InitDownloadHandle(string FileName, string ImgUrl, ref DOWNLOAD_INFO m_ndownload)
        {
            // The struct is passed by ref, so these resets change the caller's instance.
            // FileLength starts at 1000 before any download has set a real length.
            m_ndownload.count = 0l;
            m_ndownload.sPosstion = 0l;
            m_ndownload.FileLength = 1000l;
            m_ndownload.isLocal = false;
            m_ndownload.isComplete = false;
            m_ndownload.isdownloade = false;
            m_ndownload.strimageUrl = ImgUrl;
            m_ndownload.linkadbcount = 0;
            // Gives the handle a new, empty VersionControl for the downloaded version's details.
            m_ndownload.m_newVersion = new VersionControl();
            m_ndownload.downloadworker = null;

            if (!Directory.Exists(System.Windows.Forms.Application.StartupPath + @"\Ini"))
            {
                Directory.CreateDirectory(System.Windows.Forms.Application.StartupPath + @"\Ini");
            }
            //确认Image文件是否存在
            if (!Directory.Exists(System.Windows.Forms.Application.StartupPath + @"\Image"))
            {
                Directory.CreateDirectory(System.Windows.Forms.Application.StartupPath + @"\Image");
            }
            // FileName is joined to the startup path with no separator, so it must begin with a
            // backslash. The temp and version file paths add their own folder separators.
            m_ndownload.strFileName = System.Windows.Forms.Application.StartupPath + FileName;
            m_ndownload.strtmpFileName = System.Windows.Forms.Application.StartupPath + @"\Image\" + TempImgFileName;
            m_ndownload.strVerFileName = System.Windows.Forms.Application.StartupPath + @"\Ini\" + ConfigName;
        }

        #endregion
    }
}
