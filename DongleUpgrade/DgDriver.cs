/*
 * Detects whether a USB device with a given vendor, product and interface number has a working
 * driver, and installs one if not. DeviceDriverCheck starts a background worker that polls until
 * the device appears. Its completion handler then either runs the installer worker directly or
 * first downloads and unzips driver.zip. The install worker runs DPInst from the driver folder,
 * picking the path from the processor address width and the Windows version. Both completion paths
 * report back through the WPF dispatcher. They share the popup window, the prompt box and the
 * InstallState, Install_Progress and ischecking flags.
 */
using System;
using System.IO;
using System.Management;
using System.Windows.Threading;
using System.Threading;
using System.Diagnostics;
using USBClassLibrary;
using System.Windows;
using System.Windows.Controls;
using System.ComponentModel;
using System.Linq;
using System.Windows.Media.Imaging;
namespace DongleUpgrade
{
    class DgDriver{
        private FileDownload fileDownload;
        private USBClass USBPort = new USBClass();
        /// <summary>
        /// Filled in by every USBClass.GetUSBDevice call; GetDeviceStatus on it is the device state
        /// that the check and install steps read.
        /// </summary>
        private USBClass.DeviceProperties USBDeviceProperties = new USBClass.DeviceProperties();
        private uint VID;
        private uint PID;
        private bool installstate = false;
        private System.Windows.Threading.Dispatcher dispatcher;
        
        /// <summary>
        /// Chooses which failure message is shown after a failed install: true for the replug hint,
        /// false for the restart hint.
        /// </summary>
        private bool notify;
        /// <summary>
        /// Set to true once an install attempt has finished, whether it succeeded or failed;
        /// nothing here resets it.
        /// </summary>
        private bool install_progress = false;
        public bool ischecking = false;
        private PopupWindow popwindow;
        /// <summary>
        /// Nullable because the check worker turns an interface number of 0 into null before
        /// polling.
        /// </summary>
        private uint? MI;

       
        /// <summary>
        /// Public, so callers can inspect it or cancel it, although the DoWork loop never checks
        /// for cancellation.
        /// </summary>
        public BackgroundWorker checkworker;

        private BackgroundWorker installworker;

        private PromptBox promptbox;

        private DownloadCompletedEventArgs args;

      
        /// <summary>
        /// The ADB interface (PID 0x10) is checked on MI 1 without the reinstall hint; the loader
        /// interface on MI 0 with it.
        /// </summary>
        public DgDriver(uint vid, uint pid, System.Windows.Threading.Dispatcher dispatcher)
            : this(vid, pid, pid == 0x10 ? 1u : 0u, pid != 0x10, dispatcher)
        {
        }

        public DgDriver(uint vid,uint pid,uint mi,bool notify,System.Windows.Threading.Dispatcher dispatcher)
        {
            
            this.notify = notify;
            this.dispatcher = dispatcher;
            this.VID = vid;
            this.PID = pid;
            this.MI = mi;
            BackgroundWorkerInit();
        }

        public void BackgroundWorkerInit()
        {

            this.checkworker = new BackgroundWorker();
            this.checkworker.DoWork += new DoWorkEventHandler(this.ThreadDeviceDriverCheck);
            this.checkworker.WorkerReportsProgress = false;
            this.checkworker.WorkerSupportsCancellation = true;
            this.checkworker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(this.DriverCheck_RunWorkerCompleted);
            this.installworker = new BackgroundWorker();
            this.installworker.DoWork += new DoWorkEventHandler(this.ThreadDeviceDriverInstall);
            this.installworker.WorkerReportsProgress = false;
            this.installworker.WorkerSupportsCancellation = true;
            this.installworker.RunWorkerCompleted +=new RunWorkerCompletedEventHandler(this.Driverinstall_RunWorkerCompleted);
        }

        public bool InstallState
        {
            get { return this.installstate; }
            set { this.installstate = value; }
        }

        public bool Install_Progress
        {
            get { return this.install_progress; }
            set { this.install_progress = value; }
        }

        /// <summary>
        /// The query uses the stored MI field rather than the mi argument. The result comes from
        /// GetDeviceStatus, not from the call's return value.
        /// </summary>
        public bool GetUSBDevice(uint vid,uint pid,uint mi)
        {
            USBClass.GetUSBDevice(vid, pid, ref USBDeviceProperties, false, this.MI);
            if (USBDeviceProperties.GetDeviceStatus)
            {
                return true;
            }
            return false;
        }

        public void DeviceDriverCheck()
        {
            this.checkworker.RunWorkerAsync();
        }

        private void ThreadDeviceDriverCheck(object sender, DoWorkEventArgs e)
        {
            bool ret;
            // Once MI is 0, every later query in this instance, including those made after
            // install, passes null instead of an interface number.
            if (this.MI == 0x00 && this.MI != null)
            {
                this.MI = null;
            }
            // Blocks the worker until the device is enumerated, retrying once a second with no
            // upper limit.
            do
            {
                this.ischecking = true;
                Thread.Sleep(1000);
                ret = USBClass.GetUSBDevice(this.VID, this.PID, ref this.USBDeviceProperties, false, this.MI);
            } while (!ret);
            // Waits five seconds so the driver has time to bind before the status is read again.
            Thread.Sleep(5000);
            ret = USBClass.GetUSBDevice(this.VID, this.PID, ref this.USBDeviceProperties, false, this.MI);
            if (USBDeviceProperties.GetDeviceStatus)
            {
                this.InstallState = true;
                // A false result means no install is needed; true tells the completion handler to
                // download or install.
                e.Result = false;
                return;
            }
            e.Result = true;
        }

        private void DriverCheck_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            
            if ((bool)e.Result){
                // The popup is created asynchronously on the UI thread. The later Close calls in
                // the install and download handlers rely on it existing by then.
                dispatcher.BeginInvoke((Action)(() => {
                    
                    popwindow = new PopupWindow();
                    
                }));
                FileInfo file = AppFile();
                // driver.zip left in the startup folder counts as already unpacked, so the install
                // runs without downloading again.
                if (!File.Exists(file.FullName))
                {
                    this.download();
                }
                else
                {
                    DeviceDriverInstall();
                }
                
            }

        }

        private void Driverinstall_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            bool ret;
            // Everything runs on the UI thread because the popup and prompt box are WPF windows.
            dispatcher.BeginInvoke((Action)(() => {
                if (promptbox == null)
                {
                    this.promptbox = new PromptBox();
                }
                popwindow.Close();
                //判断设备状态，去掉下载文件夹
                ret = USBClass.GetUSBDevice(this.VID, this.PID, ref this.USBDeviceProperties, false, this.MI);
                if (USBDeviceProperties.GetDeviceStatus)
                {
                    this.InstallState = true;
                    if (promptbox == null)
                    {
                        this.promptbox = new PromptBox();
                    }
                    promptbox.ShowDialog("提示", "驱动安装完成!", 25, 1);
                }
                else
                {
                    // Deleting driver.zip after a failure forces the next attempt to download and
                    // unzip afresh.
                    this.InstallState = false;
                    FileInfo file = AppFile();
                    if (File.Exists(file.FullName))
                    {
                        File.Delete(file.FullName);
                    }
                    if (notify)
                    {
                        promptbox.ShowDialog("提示", "驱动安装失败!拔插设备后点升级我们将尝试为\r\n您再次安装!", 25, 3);
                    }
                    else
                    {
                        promptbox.ShowDialog("提示", "驱动安装失败!请重启应用，我们将尝试为您再\r\n次安装!", 25, 3);
                    }
                }
                // Set even on failure, so this marks that the attempt has finished, not that it
                // succeeded.
                this.install_progress = true;
                this.ischecking = false;
            }),DispatcherPriority.Normal);

        }

        public void DeviceDriverInstall()
        {
            this.installworker.RunWorkerAsync();
        }

        /// <summary>
        /// Blocks until DPInst exits; the result is judged afterwards by re-querying the device,
        /// not by the process exit code.
        /// </summary>
        public void ThreadDeviceDriverInstall(object sender,DoWorkEventArgs e){
            Process process = null;
            string pathfile,argument,device_file;
            ProcessStartInfo startInfo = null;
            // For example, a 64-bit result gives StartupPath\driver\DPInst64.exe. Each call to
            // getOSArchitecture runs a fresh WMI query.
            string DPInst_path = System.Windows.Forms.Application.StartupPath + "\\driver\\DPInst" + getOSArchitecture() + ".exe";


            if (getOSArchitecture() == 32)
            {
                pathfile = "i386\\";
            }
            else
            {
                pathfile = "amd64\\";
            }

            

            // Usage: DPInst.exe
            if (PID == 0x10)
            {//ADB模式驱动路径
                device_file = @"\driver\ADBDriver";
                // The ADB driver folder is used as is; DPInst's /PATH names the folder to install
                // from and /SW runs it without its wizard.
                argument = "/PATH \"" + System.Windows.Forms.Application.StartupPath + device_file + "\" /SW";
            }
            else
            {//update模式驱动路径
                device_file = @"\driver\RockusbDriver";
                // The loader driver is split by architecture and Windows version, e.g.
                // StartupPath\driver\RockusbDriver\amd64\win7 on 64-bit Windows 7. An unlisted
                // version gives an empty last segment.
                argument = "/PATH \"" + System.Windows.Forms.Application.StartupPath + device_file + "\\" + pathfile + GetOSInfo() + "\" /SW";
            }


            startInfo = new ProcessStartInfo(DPInst_path, argument);
            process = Process.Start(startInfo);
            process.WaitForExit();
            process.Close();
            // Gives the device a moment to re-enumerate before the completion handler checks its
            // status.
            Thread.Sleep(1500);

        }

        private FileInfo AppFile()
        {
            string path = System.Windows.Forms.Application.StartupPath;
            string filepath = path + "\\driver.zip";
            // The startup folder normally exists already; the check only guarantees a parent
            // folder for the zip.
            if (!Directory.Exists(path))
                Directory.CreateDirectory(path);
            FileInfo file = new FileInfo(filepath);
            return file;
        }

        private void download()
        {
            FileInfo file = AppFile();
            ViewControl viewcontrol = new ViewControl();
            //download
            if (fileDownload == null)
            {
                // Reused across calls, so repeated downloads go through the same FileDownload
                // instance.
                fileDownload = new FileDownload();
            }
            fileDownload.DownloadAsync(viewcontrol.Driver_Url, file,
                new FileDownload.DowloadProgressReportHandler(this.DowloadProgressReportHandler),
                new FileDownload.DownloadCompletedHandler(this.DownloadCompletedHandler));
        }


        /// <summary>
        /// Progress is ignored; the popup window is the only sign of activity.
        /// </summary>
        private void DowloadProgressReportHandler(DownloadProgressEventArgs args)
        {
        }

        private void DownloadCompletedHandler(DownloadCompletedEventArgs args)
        {

            FileInfo file = AppFile();
            if (args.Result)
            {
                //下载完成后解压
                DecompressionZip.UnZip(file.FullName, file.DirectoryName + "\\");
                DeviceDriverInstall();
            }
            else
            {
                // A failed download may leave a partial file. Removing it stops the next check
                // from treating it as a complete package.
                if (File.Exists(file.FullName))
                {
                    File.Delete(file.FullName);
                }
                dispatcher.BeginInvoke((Action)(() => {
                    if (promptbox == null)
                    {
                        this.promptbox = new PromptBox();
                    }
                    popwindow.Close();
                    promptbox.ShowDialog("提示", "驱动下载失败，请检查网络是否\r\n连接正常,并重启应用!", 15, 3);
                }));
            }
        }


        /// <summary>
        /// 获取Windows操作系统为多少位的
        /// </summary>
        /// <returns>返回一个整形数，为32或者64，失败时返回32！</returns>
        public int getOSArchitecture()
        {
            try
            {
                String pa = string.Empty;
                ConnectionOptions mConnOption = new ConnectionOptions();
                ManagementScope mMs = new System.Management.ManagementScope(@"\\localhost", mConnOption);
                // AddressWidth reports the width the running OS uses, so a 64-bit CPU under 32-bit
                // Windows gives 32.
                ObjectQuery mQuery = new ObjectQuery("select AddressWidth from Win32_Processor");
                ManagementObjectSearcher mSearcher = new ManagementObjectSearcher(mMs, mQuery);
                ManagementObjectCollection mObjectCollection = mSearcher.Get();

                // With several processors, the last one's value is kept.
                foreach (ManagementObject mObject in mObjectCollection)
                {
                    pa = mObject["AddressWidth"].ToString();
                }
                mObjectCollection.Dispose();
                mSearcher.Dispose();
                // If no processor is returned, pa stays empty, int.Parse throws, and the catch
                // returns 32.
                return int.Parse(pa);
            }
            catch (Exception ignored)
            {
                Console.WriteLine(ignored.ToString());
                return 32;
            }
        }


        /// <summary>
        /// 获取操作系统的版本号：
        /// Windows NT 5.0               2000
        /// Windows NT 5.1               xp
        /// Windows NT 6.0               vista
        /// Windows 7                    win7
        /// Windows NT 6.2               win8
        /// </summary>
        /// <returns>返回win7，如果系统是Windows 7的话</returns>
        public string GetOSInfo()
        {
            string osInfo = "";
            OperatingSystem OS = Environment.OSVersion;
            PlatformID platformID = OS.Platform;
            // Only NT-family versions 5.0, 5.1, 6.0, 6.1 and 6.2 are mapped; for example 6.1 gives
            // "win7". Any other version returns the empty string.
            if (PlatformID.Win32NT == platformID)
            {
                switch (OS.Version.Major)
                {
                    case 5:
                        switch (OS.Version.Minor)
                        {
                            case 0:
                                osInfo = "2000";
                                break;
                            case 1:
                                osInfo = "xp";
                                break;
                        }
                        break;
                    case 6:
                        switch (OS.Version.Minor)
                        {
                            case 0:
                                osInfo = "vista";
                                break;
                            case 1:
                                osInfo = "win7";
                                break;

                            case 2:
                                osInfo = "win8";
                                break;
                        }
                        break;

                }
            }
            return osInfo;
        }
    }
}
