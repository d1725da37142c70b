/*
 * Validates preconditions before an online or local dongle upgrade and lets the user pick a
 * firmware image file. Both upgrade methods run an ordered series of checks on the device-state
 * text, the version text and the upgrade thread status. The first check that fails shows a
 * PromptBox message and returns false. True means the upgrade may proceed. The instance text
 * properties and the static URL and path fields are plain values with no side effects.
 */
using DongleUpgrade;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Forms;

namespace DongleUpgrade
{
    using DgUpgradeApi = global::DgUpgradeApi.DgUpgradeApi;

    public class ViewControl
    {
        public string Driver_Url
        {
            get { return driver_url; }
            set { driver_url = value; }
        }
        
        public string DgVersion
        {
            get { return dgversion; }
            set { dgversion = value; }
        }
        private string driver_url = "http://www.download.example/clientfile/driver.zip";
        /// <summary>
        /// This default is the same text that Dgupgrade_Online treats as "version unavailable".
        /// Passing an unset DgVersion there therefore shows the network prompt.
        /// </summary>
        private string dgversion = "无法获取版本号";
        public ViewControl()
        {
        }
        /// <summary>
        /// Both static URLs end in an empty query parameter value.
        /// </summary>
        static private string upgradenormal_url = "http://upgrade.example/Framework/tvos/index.php?_r=base/upgrade/upgradeAction/getUpgradeInfo&mac=";
        static private string upgradeloader_url = "http://upgrade.example/Framework/tvos/index.php?_r=base/upgrade/upgradeAction/GetAllUserUpgradeVesion&params=";
        public static string UpgradeNormal_Url
        {
            get { return upgradenormal_url; }
            set { upgradenormal_url = value; }
        }
        public static string UpgradeLoader_Url
        {
            get { return upgradeloader_url; }
            set { upgradeloader_url = value; }
        }
        static public string ImgUrl = "http://www.download.example/imgfile/update.img";
        /// <summary>
        /// Begins with a backslash and has no drive, so it is not a full path by itself.
        /// </summary>
        static public string ImgPath = "\\Image\\update.img";
        /// <summary>
        /// 在线更新
        /// </summary>
        /// <param name="devicestate"></param>
        /// <param name="dgversion"></param>
        /// <param name="status"></param>
        public bool Dgupgrade_Online(string devicestate, string dgversion, DgUpgradeApi.ENUM_UPGRADE_STAUE status)
        {
            // Order decides which message wins. With the device missing and the status
            // THREAD_DOWLOAD, the device prompt appears, because the download check comes last.
            // dgversion is not normalized, so it must be non-null.
            PromptBox pb = new PromptBox();
            // Turns null into an empty string so the CompareTo call below can run. An empty state
            // matches no sentinel and passes.
            if (string.IsNullOrEmpty(devicestate))
            {
                devicestate = "";
            }
            // Both running states are rejected before any device or version check.
            if(DgUpgradeApi.ENUM_UPGRADE_STAUE.THREAD_RUNNING == status)
            {
                pb.ShowDialog("提示", "正在升级,请稍等!", 25, 2);
                return false;
            }
            if (DgUpgradeApi.ENUM_UPGRADE_STAUE.THREAD_SWITCHRUNNING == status)
            {
                pb.ShowDialog("提示", "正在升级,请稍等!", 25, 2);
                return false;
            }

            if (devicestate.CompareTo("未发现影棒") == 0)
            {
                pb.ShowDialog("提示", "没有找到设备，请确保设备正常\r\n连接!", 15, 2);
                return false;
            }
            // A version text equal to this sentinel means no package was found. The method treats
            // that as already up to date and returns false.
            if ((dgversion.CompareTo("未检测到升级包") == 0))
            {
                pb.ShowDialog("提示", "影棒已是最新版本无需升级!", 15, 2);
                return false;
            }
            if ((dgversion.CompareTo("无法获取版本号") == 0))
            {
                pb.ShowDialog("提示", "请检查网络是否连接正常!", 15, 2);
                return false;
            }
            if (DgUpgradeApi.ENUM_UPGRADE_STAUE.THREAD_RUNNING == status)
            {
                pb.ShowDialog("提示", "正在升级,请稍等!", 25, 2);
                return false;
            }
            if (DgUpgradeApi.ENUM_UPGRADE_STAUE.THREAD_DOWLOAD == status)
            {
                pb.ShowDialog("提示", "正在下载,请稍等!", 25, 2);
                return false;
            }
            return true;
        }
        /// <summary>
        /// 选择升级包
        /// </summary>
        /// <param name="imgpath"></param>
        /// <param name="status"></param>
        /// <returns></returns>
        public bool SearchImage(TextBlock imgpath, DgUpgradeApi.ENUM_UPGRADE_STAUE status)
        {
            OpenFileDialog openfiledialog = new OpenFileDialog();
            openfiledialog.Filter = "Firmware(*.img)|*.img|Package Files(*.pkg)|*.pkg|All Files(*.*)|*.*||";
            // With no prior selection, the dialog opens in the Image folder under the current
            // working directory.
            if(imgpath.Text == "")
            {
                openfiledialog.InitialDirectory = System.Environment.CurrentDirectory + "\\Image";
            }
            else
            {
                // Reuses the previously chosen full file path as the start location.
                openfiledialog.InitialDirectory = imgpath.Text;
            }
            // On cancel the TextBlock text and tooltip keep their old values. The method returns
            // true either way.
            if (openfiledialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                VersionControl pciinfo = new VersionControl();
                imgpath.Text = openfiledialog.FileName;
                imgpath.ToolTip = openfiledialog.FileName;
            }
            return true;
        }
        /// <summary>
        /// Same gatekeeping as the online path, but an empty image path is checked first and no
        /// version text is checked. imgpath and devicestate are dereferenced directly, so both must
        /// be non-null.
        /// </summary>
        public bool Dgupgrade_Local(string imgpath, string devicestate, DgUpgradeApi.ENUM_UPGRADE_STAUE status)
        {
            PromptBox pb = new PromptBox();
            // An empty path, for example before SearchImage ever set one, stops here before any
            // device or status check.
            if (imgpath.Length == 0)
            {
                 pb.ShowDialog("提示", "请选择升级包!", 25, 2);
                 return false;
            }

            if (devicestate.Equals("未发现影棒"))
            {
                pb.ShowDialog("提示", "没有找到设备，请确保设备正常\r\n连接!", 15, 2);
                return false;
            }
            if (DgUpgradeApi.ENUM_UPGRADE_STAUE.THREAD_RUNNING == status)
            {
                pb.ShowDialog("提示", "正在升级,请稍等!", 25, 2);
                return false;
            }
            if (DgUpgradeApi.ENUM_UPGRADE_STAUE.THREAD_SWITCHRUNNING == status)
            {
                pb.ShowDialog("提示", "正在升级,请稍等!", 25, 2);
                return false;
            }
            if (DgUpgradeApi.ENUM_UPGRADE_STAUE.THREAD_DOWLOAD == status)
            {
                pb.ShowDialog("提示", "正在下载,请稍等!", 25, 2);
                return false;
            }
            return true;
        }
    }
}
