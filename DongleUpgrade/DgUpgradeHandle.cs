/*
 * Drives a dongle firmware upgrade for the UI. It wraps the native upgrade handle, polls the
 * device once a second, and publishes page, state and progress values through
 * INotifyPropertyChanged so bindings can follow them. InitUpgradeHandle must run first. It creates
 * the native handle, registers the two native callbacks and prepares the download data and the two
 * USB driver checkers; SearchDevice then starts the scan loop. An online upgrade is a chain of
 * BackgroundWorkers: an optional version check, the download, ResetDevice (reboot into loader mode
 * and wait for the scan loop to see it), then UpGradeDevice, which flashes the image. A local
 * upgrade skips the download and enters at ResetDevice. The object obj is locked around page
 * switches and around each whole scan pass, so worker threads and the scan loop never switch pages
 * at the same moment.
 */
using DgUtils;
using ICSharpCode.SharpZipLib.Zip;
using log4net;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Management;
using System.Net;
using System.Runtime.InteropServices;
using System.Threading;
using System.Windows.Threading;
using U8Comm;
using static DongleUpgrade.DgUpgradeApi;
using static DongleUpgrade.LogModels.DgUpgradeLogs;


namespace DongleUpgrade
{
    /// <summary>
    /// Holds the state of one upgrade session. Each bound property stores its value and then raises
    /// PropertyChanged with its own name. Worker threads and the scan thread set these properties
    /// directly.
    /// </summary>
    public class DgUpgradeHandle : INotifyPropertyChanged
    {
        private const string LogFlag = "DgUpgradeHandle.cs";
        private static readonly ILog LOG = LogManager.GetLogger(typeof(DgUpgradeHandle));
        #region private members
        /// <summary>
        /// Set only after the first MSC detection has waited and confirmed the USB device. Until
        /// then MscStateControl only probes and returns.
        /// </summary>
        private bool m_FirstLoad = false;
        /// <summary>
        /// Both this flag and m_nDeviceCount are refilled by ScanDevice through ref on every scan
        /// pass.
        /// </summary>
        private bool m_bExistMsc = false;
        private int m_nDeviceCount = 0;
        /// <summary>
        /// Denominator of the flash progress percentage. InitUpgradeHandle and LoaderStateUpgrade
        /// set it to 100000, and ProgressPrompProc replaces it with twice the native total.
        /// </summary>
        private long firmmaxnum = 100000;
        /// <summary>
        /// Lock shared by the scan loop and by the download, reset and upgrade workers. It is held
        /// around page switches and around a whole scan pass.
        /// </summary>
        private object obj = new object();
        private string upgradestatestr;
        /// <summary>
        /// Used for the MSC probe in MscStateControl. rkusbdriver is the checker that
        /// ThreadProcResetDevice watches for driver installation.
        /// </summary>
        private DgDriver adbusbdriver;
        private DgDriver rkusbdriver;
        private Dispatcher dispatcher;
        /// <summary>
        /// Native upgrade handle. InitUpgradeHandle replaces it, and LoaderStateUpgrade
        /// uninitialises and reinitialises it.
        /// </summary>
        public DgUpgradeApi rkuphandle;
        /// <summary>
        /// Filled by GetVernet together with the new version, and cleared again by
        /// InitDownloadHandle.
        /// </summary>
        public string Version_features="";
        #endregion
        #region public members
        /// <summary>
        /// Three bound pages: this one follows the online flow, LCurrentPage the local-image flow,
        /// and CurrentPage the top-level screen (poster or upgrade main).
        /// </summary>
        private DgUpgradePage m_OCurrentPage;
        private DgUpgradePage m_CurrentPage;
        private DgUpgradePage m_LCurrentPage;
        private HomePage m_homepage;
        /// <summary>
        /// Working copy of the device state that the scan handlers edit. Bindings only see it when
        /// it is assigned to DeviceState.
        /// </summary>
        public WARN_INFO m_nDeviceState;
        private long m_bDownloadState;
        /// <summary>
        /// Download session shared by every worker: URLs, file names, byte count, MAC, old and new
        /// versions, and the download worker.
        /// </summary>
        public DOWNLOAD_INFO m_ndownload;
        private long upgradestate;
        /// <summary>
        /// Native init info, callback pointers, upgrade parameters and the thread status. Page
        /// logic checks that status to tell a download or flash in progress from an idle state.
        /// </summary>
        public DGUPGRADE_INFO m_ndgupgrade;
        private string dgversion;
        private bool m_resetresult;
        /// <summary>
        /// Device system version, read in GetVersionNormal with its dots removed.
        /// ThreadProcOnlineUpGrade compares it with the server version.
        /// </summary>
        public string Info = "00000000";
        #endregion
        #region 绑定的javascrip函数
        /// <summary>
        /// The delegates are kept in fields so they stay reachable while native code holds their
        /// function pointers. A delegate that has been garbage-collected would leave those pointers
        /// dangling.
        /// </summary>
        public DgUpgradeApi._UpgradeStepPromptProc _UpgradeStepPromptProc;
        public DgUpgradeApi._ProgressPrompProc _ProgressPrompProc;
        #endregion
        private VersionControl versioncontrol;
        private BackgroundWorker resetdevice;
        #region Binding
        public DgUpgradePage OCurrentPage
        {
            get { return m_OCurrentPage; }
            set
            {
                m_OCurrentPage = value;
                if (PropertyChanged != null)
                    PropertyChanged(this, new PropertyChangedEventArgs("OCurrentPage"));
            }
        }
        public DgUpgradePage CurrentPage
        {
            get { return m_CurrentPage; }
            set
            {
                m_CurrentPage = value;
                if (PropertyChanged != null)
                    PropertyChanged(this, new PropertyChangedEventArgs("CurrentPage"));
            }
        }
        public DgUpgradePage LCurrentPage
        {
            get { return m_LCurrentPage; }
            set
            {
                m_LCurrentPage = value;
                if (PropertyChanged != null)
                    PropertyChanged(this, new PropertyChangedEventArgs("LCurrentPage"));
            }
        }
        public HomePage Home_Page
        {
            get { return m_homepage; }
            set
            {
                m_homepage = value;
                if (PropertyChanged != null)
                    PropertyChanged(this, new PropertyChangedEventArgs("Home_Page"));
            }
        }
        public WARN_INFO DeviceState
        {
            get { return m_nDeviceState; }
            set
            {
                m_nDeviceState = value;
                if (PropertyChanged != null)
                    PropertyChanged(this, new PropertyChangedEventArgs("DeviceState"));
            }
        }
        public long DownloadState
        {
            get { return m_bDownloadState; }
            set
            {
                m_bDownloadState = value;
                if (PropertyChanged != null)
                    PropertyChanged(this, new PropertyChangedEventArgs("DownloadState"));
            }
        }

        /// <summary>
        /// Has no backing field: it reads and writes m_ndownload.FileLength, so the progress-bar
        /// maximum is the download length.
        /// </summary>
        public long MaxNum
        {
            get { return m_ndownload.FileLength; }
            set
            {
                m_ndownload.FileLength = value;
                if (PropertyChanged != null)
                    PropertyChanged(this, new PropertyChangedEventArgs("MaxNum"));
            }
        }

        public string UpGradeStateStr
        {
            get { return upgradestatestr; }
            set
            {
                upgradestatestr = value;
                if (PropertyChanged != null)
                    PropertyChanged(this, new PropertyChangedEventArgs("UpGradeStateStr"));
            }
        }

        public long UpGradeState
        {
            get { return upgradestate; }
            set
            {
                upgradestate = value;
                if (PropertyChanged != null)
                    PropertyChanged(this, new PropertyChangedEventArgs("UpGradeState"));
            }
        }
        public long FirmMaxNum
        {
            get { return firmmaxnum; }
            set
            {
                firmmaxnum = value;
                if (PropertyChanged != null)
                    PropertyChanged(this, new PropertyChangedEventArgs("FirmMaxNum"));
            }
        }

        /// <summary>
        /// Writes straight into the native upgrade info and raises no PropertyChanged.
        /// </summary>
        public string LocImgePath
        {
            get { return m_ndgupgrade.localimagepath; }
            set { m_ndgupgrade.localimagepath = value; }
            
        }
        //dgversion 赋值之后触发前端事件修改最新版本显示
        public string DgVersion
        {
            get { return dgversion; }
            set 
            {
                dgversion = value;
                if (PropertyChanged != null)
                    PropertyChanged(this, new PropertyChangedEventArgs("DgVersion"));
            }
        }

        public bool ResetResult
        {
            get { return m_resetresult; }
            set { m_resetresult = value; }
        }
        #endregion
        #region public handles structmethod
        /// <summary>
        /// Only sets the start pages. InitUpgradeHandle must still run before any scan or upgrade
        /// call.
        /// </summary>
        public DgUpgradeHandle()
        {
            CurrentPage = DgUpgradePage.postermain_page;
            LCurrentPage = DgUpgradePage.upgrade_local_page;
        }

        /// <summary>
        /// Resets counters and flags, creates a new native handle and info block, and wires the
        /// callbacks. It then finishes with InitDownloadHandle, using the dispatcher that
        /// versioncontrol supplies.
        /// </summary>
        public void InitUpgradeHandle(string fileName, string img_url, VersionControl versioncontrol)
        {
            UpGradeState = 0;
            m_nDeviceCount = 0;
            FirmMaxNum = 100000;

            m_FirstLoad = false;
            m_bExistMsc = false;
            this.versioncontrol = versioncontrol;
            m_nDeviceState.isloader = false;

            rkuphandle = new DgUpgradeApi();
            m_ndgupgrade = new DGUPGRADE_INFO();
            m_ndgupgrade.searchdevice = new BackgroundWorker();
            ///  init javascrip 	
            _UpgradeStepPromptProc =
              new DgUpgradeApi._UpgradeStepPromptProc(UpgradeStepPromptProc);
            _ProgressPrompProc =
              new DgUpgradeApi._ProgressPrompProc(ProgressPrompProc);
            ///推送回调函数
            m_ndgupgrade.InitCallbackInfo.pUpgradeStepPromptProc =
                           Marshal.GetFunctionPointerForDelegate((Delegate)_UpgradeStepPromptProc);
            m_ndgupgrade.InitCallbackInfo.pProgressPromptProc =
                Marshal.GetFunctionPointerForDelegate((Delegate)_ProgressPrompProc);
            // This is plain concatenation, so fileName must begin with its own separator: for
            // example, a backslash followed by fw.img under C:\app gives C:\app\fw.img.
            m_ndgupgrade.imagepath = Environment.CurrentDirectory + fileName;
            m_ndgupgrade.status = ENUM_UPGRADE_STAUE.THREAD_NOTRUNNING;
            //after set the informationm, init the upgrade handle  初始化升级句柄
            rkuphandle.Initialize(m_ndgupgrade.InitDevInfo, m_ndgupgrade.InitLogInfo, m_ndgupgrade.InitCallbackInfo);

            //init the other resource to  check
            InitDownloadHandle(fileName, img_url,versioncontrol.mDispatcher);
        }

        /// <summary>
        /// Starts a fresh download record, because there is no earlier upgrade history to resume
        /// from. versioncontrol fills in the names and URL through ref, and then the two driver
        /// checkers are created.
        /// </summary>
        public void InitDownloadHandle(string FileName, string ImgUrl, Dispatcher dispatcher)
        {
            //因为没有历史升级记录，因此将变量和组件全部初始化
            m_ndownload = new DOWNLOAD_INFO();
            //first init the variable
            versioncontrol.InitDownloadHandle(FileName, ImgUrl, ref m_ndownload);

            // Placeholder length of 1000 until a download reads the real Content-Length.
            MaxNum = m_ndownload.FileLength = 1000;
            //ready to  runasyn 
            adbusbdriver = new DgDriver(0x2207, 16, 1 ,false, dispatcher);
            rkusbdriver = new DgDriver(0x2207, 10538 ,0 ,true, dispatcher);
            // Both checkers start their driver checks now. ThreadProcResetDevice starts
            // rkusbdriver's check again if its worker is idle at that point.
            adbusbdriver.DeviceDriverCheck();
            rkusbdriver.DeviceDriverCheck();

            Version_features = "";
        }
        private void worker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {

        }
        /// <summary>
        /// Runs ThreadProcScanDevice on the worker created in InitUpgradeHandle. It keeps running
        /// until CancelAsync is requested on that worker.
        /// </summary>
        public void SearchDevice()
        {
            m_ndgupgrade.searchdevice.WorkerReportsProgress = false;
            m_ndgupgrade.searchdevice.WorkerSupportsCancellation = true;
            m_ndgupgrade.searchdevice.DoWork += new DoWorkEventHandler(ThreadProcScanDevice);
            m_ndgupgrade.searchdevice.RunWorkerCompleted += new RunWorkerCompletedEventHandler(worker_RunWorkerCompleted);
            m_ndgupgrade.searchdevice.RunWorkerAsync();
        }

        /// <summary>
        /// Each second, under obj, this loop scans the bus, reads the status of the first device
        /// and hands control to the handler for that state. Cancelling also clears the MAC, so the
        /// next connection fetches versions again.
        /// </summary>
        public void ThreadProcScanDevice(object sender, DoWorkEventArgs e)
        {
            while (true)
            {
                if (m_ndgupgrade.searchdevice.CancellationPending) // 当点击取消发出的信号
                {
                    e.Cancel = true;
                    m_ndownload.mac = "";
                    LOG.Debug("DgUpgradeHandle.cs  line 248  取消扫描线程");
                    break;
                }

                // The lock covers the whole pass, so a pass never interleaves with a worker
                // switching pages.
                Monitor.Enter(obj);
                //扫描设备列表
                rkuphandle.ScanDevice(ref m_nDeviceCount, ref m_bExistMsc);

                int ret = GetDeviceInfo();
                // The codes come from GetDeviceInfo. An unknown status returns 5, which falls
                // through to default and does nothing on this pass.
                switch (ret)
                {
                    case 0: NoneSateControl();
                        break;
                    case 1:
                        LOG.Debug("DgUpgradeHandle.cs  line 259  发现一个maskroom 设备");
                        MaskRoomBox maskroom = new MaskRoomBox();
                        // ShowDialog blocks this loop, with obj still held, until the dialog
                        // closes.
                        maskroom.ShowDialog();
                        break;
                    case 2:
                        LOG.Debug("DgUpgradeHandle.cs  line 265  发现一个Loader 设备");
                        LoaderSateControl();
                        break;
                    case 4: MscStateControl();
                        break;
                    default:
                        break;
                }
                Monitor.Exit(obj);

                Thread.Sleep(1000);
            }
        }

        /// <summary>
        /// Handles a pass that finds no device. It shows the no-device home page and drops cached
        /// version data unless a flash is running.
        /// </summary>
        public void NoneSateControl()
        {
            DeviceState = m_nDeviceState;
            Home_Page = HomePage.NoDevicePage;
            m_nDeviceState.rkdevconnectstate = RkdevConnectState.no_device_found;
            // Returns to the poster page unless the rockusb driver is being checked while a
            // download or flash is in progress. That way a device that vanishes while rebooting
            // into loader mode keeps its progress page.
            if (!rkusbdriver.ischecking || (m_ndgupgrade.status != ENUM_UPGRADE_STAUE.THREAD_DOWLOAD
                && m_ndgupgrade.status != ENUM_UPGRADE_STAUE.THREAD_RUNNING))
            {
                CurrentPage = DgUpgradePage.postermain_page;
            }

            // Clearing the MAC makes the next MSC pass fetch versions again. While a flash runs
            // these values are left alone.
            if (m_ndgupgrade.status != ENUM_UPGRADE_STAUE.THREAD_RUNNING)
            {
                m_ndownload.mac = "";
                m_ndownload.m_newVersion.Final_Version = "";
                m_ndownload.linkadbcount = 0;
            }
        }

        /// <summary>
        /// Publishes rockusb_found, which is the condition ThreadProcResetDevice waits for.
        /// </summary>
        public void LoaderSateControl()
        {
            m_nDeviceState.rkdevconnectstate = RkdevConnectState.rockusb_found;
            DeviceState = m_nDeviceState;
            // Pages change only when no usable MAC is known, which includes a device found
            // straight in loader mode. The page is then picked from the thread status.
            if (string.IsNullOrEmpty(m_ndownload.mac) || m_ndownload.mac == "error" || m_ndownload.mac == "error: device not found")
            {
                CurrentPage = DgUpgradePage.upgrademain_page;
                switch (m_ndgupgrade.status)
                {
                    case ENUM_UPGRADE_STAUE.THREAD_RUNNING:
                        // A local flash shows its progress on LCurrentPage, so the online page is
                        // left as it is.
                        if (!m_ndownload.isLocal)
                            OCurrentPage = DgUpgradePage.upgrade_ing_page;
                        break;
                    case ENUM_UPGRADE_STAUE.THREAD_DOWLOAD:
                        OCurrentPage = DgUpgradePage.download_ing_page;
                        break;
                    default:
                        OCurrentPage = DgUpgradePage.upgrade_loader_page;
                        break;
                }
            }
        
        }

        /// <summary>
        /// Handles a device in MSC state. The first detection is confirmed over USB; on later
        /// passes the handler reads the MAC and versions, reacts to adb errors, and shows the
        /// upgrade screen once a server version is known.
        /// </summary>
        public void MscStateControl()
        {
            Home_Page = HomePage.FindDevicePage;
            if (!m_FirstLoad)
            {
                //首次连接
                Thread.Sleep(3000);
                bool result = adbusbdriver.GetUSBDevice(0x2207, 16, 1);
                if (result)
                {
                    m_nDeviceState.rkdevconnectstate = RkdevConnectState.msc_device_found;
                    m_FirstLoad = true;
                    return;
                }
                else
                {
                    m_nDeviceState.rkdevconnectstate = RkdevConnectState.no_device_found;
                    return;
                }
            }
            // During a flash the device may reboot, so MAC handling is skipped to leave the
            // running upgrade alone.
            if (m_ndgupgrade.status != ENUM_UPGRADE_STAUE.THREAD_RUNNING)
            {
                if (string.IsNullOrEmpty(m_ndownload.mac))
                {
                    // This runs on its own thread, so the MAC is filled in on a later pass, not
                    // here.
                    GetVersionNormal();
                }

                if (m_ndownload.mac == "error")
                {
                    CurrentPage = DgUpgradePage.upgrademain_page;
                    OCurrentPage = DgUpgradePage.upgrade_loader_page;
                }

                // Turns the known adb error texts into prompts and clears the MAC so that it is
                // read again.
                CheckMac(ref m_ndownload.mac);
            }

            if (!string.IsNullOrEmpty(m_ndownload.m_newVersion.Final_Version))
            {
                // downloadworker stays null until the first DownLoadFile call, so main_page is
                // shown only before any download has started.
                if (m_ndownload.downloadworker == null)
                {
                    OCurrentPage = DgUpgradePage.main_page;
                }
                CurrentPage = DgUpgradePage.upgrademain_page;
            }
            DeviceState = m_nDeviceState;
            m_nDeviceState.rkdevconnectstate = RkdevConnectState.msc_device_found;
        }

        /// <summary>
        /// Rescans the bus, then asks for the status of one device through single-element arrays.
        /// The status is mapped to a return code and to rkuphandle.donglestate: 0 none, 1 mask
        /// room, 2 loader, 4 MSC.
        /// </summary>
        public int GetDeviceInfo()
        {
            uint[] puId = new uint[1];
            uint[] puStatus = new uint[1];
            uint[] puAdbStatus = new uint[1];

            rkuphandle.ScanDevice(ref m_nDeviceCount, ref m_bExistMsc);

            rkuphandle.GetDeviceInfo(puId, puStatus, puAdbStatus, 1);
            switch (puStatus[0])
            {
                case 0:
                    rkuphandle.donglestate = DongleState.NoSate;
                    return 0;
                case 1:
                    rkuphandle.donglestate = DongleState.MaskRoomState;
                    return 1;
                case 2:
                    rkuphandle.donglestate = DongleState.LoaderSate;
                    return 2;
                case 4:
                    rkuphandle.donglestate = DongleState.MscState;
                    return 4;
                // Any other status returns 5 and leaves donglestate unchanged.
                default:
                    return 5;
            }
        }

        /// <summary>
        /// Creates a new worker on each call and stores it in m_ndownload.downloadworker. The
        /// download loop checks that worker for cancellation, and MscStateControl checks it for
        /// null.
        /// </summary>
        public void DownLoadFile(bool ret)
        {
            m_ndownload.downloadworker = new BackgroundWorker();
            m_ndownload.downloadworker.DoWork += new DoWorkEventHandler(ThreadProcDownloadFile);
            m_ndownload.downloadworker.WorkerReportsProgress = false;
            m_ndownload.downloadworker.WorkerSupportsCancellation = true;
            m_ndownload.downloadworker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(dwoload_RunWorkerCompleted);
            m_ndownload.downloadworker.RunWorkerAsync(ret);
        }

        /// <summary>
        /// Downloads the firmware to a temporary file, resuming from whatever is already on disk.
        /// When the byte count reaches the length, the file is moved to its final name and loaded
        /// with SetFirmware. Result 0 means ready to flash, 1 means failure; a cancel sets e.Cancel
        /// instead.
        /// </summary>
        public void ThreadProcDownloadFile(Object sender, DoWorkEventArgs e)
        {
            //根据上一次下载的情况，来判断是否要校验升级文件，以及是否要删除升级文件
            long lStartPos = 0;
            int ImgCheck = ImageVersionCheck();
            // 2 means this version is already fully downloaded. Result 0 sends the completion
            // handler straight on to ResetDevice.
            if (2 == ImgCheck)
            {
                e.Result = 0;
                return;
            }

            FileStream fStream;//创建文件流对象
            //文件是否存在，存在则打开，不存在则创建
            if (File.Exists(m_ndownload.strtmpFileName))
            {
                // An existing temporary file is resumed and its length becomes the start offset.
                // For example, 300000 bytes on disk makes the request ask for bytes from 300000
                // onward.
                fStream = File.OpenWrite(m_ndownload.strtmpFileName);
                m_ndownload.sPosstion = fStream.Length;

                lStartPos = fStream.Length;
                // OpenWrite starts at position 0, so seeking forward by the length from Current
                // lands at the end of the file and new bytes are appended.
                fStream.Seek(m_ndownload.sPosstion, SeekOrigin.Current);
            }
            else
            {
                fStream = new FileStream(m_ndownload.strtmpFileName, FileMode.Create);
                m_ndownload.sPosstion = 0;
                lStartPos = 0;
            }
            HttpWebRequest httpDownload = null, httpDownload2 = null;
            Stream Reader = null;
            try
            {
                // Setting this status lets NoneSateControl and LoaderSateControl keep the download
                // page showing.
                m_ndgupgrade.status = ENUM_UPGRADE_STAUE.THREAD_DOWLOAD;
                //从远程网站获得升级文件
                httpDownload = (HttpWebRequest)WebRequest.Create(m_ndownload.strimageUrl);
                // The second request is used only to read the Content-Length before the main
                // request is sent.
                httpDownload2 = (HttpWebRequest)WebRequest.Create(m_ndownload.strimageUrl);
                httpDownload2.ReadWriteTimeout = httpDownload.ReadWriteTimeout = 5000;
                m_ndownload.FileLength = httpDownload2.GetResponse().ContentLength;
                httpDownload2.GetResponse().Close();

                // The temporary file already holds the whole length, so the download is finished
                // without reading anything: for example, 5000000 bytes on disk and a
                // Content-Length of 5000000.
                if (m_ndownload.FileLength == lStartPos)
                {
                    m_ndownload.isComplete = true;
                    DownloadState = 0;
                    VersionControl.Save(m_ndownload.m_newVersion, false);
                    fStream.Close();
                    // File.Move throws if strFileName already exists, and the catch below then
                    // reports result 1.
                    File.Move(m_ndownload.strtmpFileName, m_ndownload.strFileName);
                    httpDownload2.GetResponse().Close();
                    httpDownload2.Abort();
                    httpDownload.Abort();
                    e.Result = 0;
                    rkuphandle.SetFirmware(m_ndgupgrade.imagepath);
                    return;
                }

                this.UpGradeStateStr = "正在下载安装包...";
                //通过ProgressBar显示升级文件下载进度
                Monitor.Enter(obj);
                OCurrentPage = DgUpgradePage.download_ing_page;
                Monitor.Exit(obj);
                MaxNum = m_ndownload.FileLength;
                //如果不能读到字节流则表示文件下载完毕。
                if (lStartPos > 0 && lStartPos < MaxNum)
                {
                    // Only a partial file sends a Range header. With 0 bytes on disk the whole
                    // file is requested.
                    httpDownload.AddRange((int)lStartPos); //set starpostion setvice stop
                }
                Reader = httpDownload.GetResponse().GetResponseStream();
                byte[] nbytes = new byte[1024];
                int nReadSize = 0;
                // count carries over between attempts. When it is 0, it starts at the resume
                // offset so the progress includes the bytes already on disk.
                if (m_ndownload.count <= 0)
                    m_ndownload.count += m_ndownload.sPosstion;
                while ((nReadSize = Reader.Read(nbytes, 0, 1024)) > 0)
                {
                    // With no product owner (the MSC flow) the user goes back to main_page. In the
                    // loader flow the progress is set to zero and the loader page is shown.
                    if (m_ndownload.downloadworker.CancellationPending)
                    {
                        Monitor.Enter(obj);
                        if (string.IsNullOrEmpty(m_ndownload.product_owner))
                        {
                            OCurrentPage = DgUpgradePage.main_page;
                        }
                        else
                        {
                            OCurrentPage = DgUpgradePage.upgrade_loader_page;
                            DownloadState = m_ndownload.count = 0;
                        }
                        m_nDeviceState.isloader = false;
                        m_ndgupgrade.status = ENUM_UPGRADE_STAUE.THREAD_NOTRUNNING;
                        e.Cancel = true;
                        LOG.Debug("DgUpgradeHandle.cs  line 473 暂停下载线程");
                        Monitor.Exit(obj);
                        break;
                    }
                    fStream.Write(nbytes, 0, nReadSize);
                    m_ndownload.count += nReadSize;
                    DownloadState = m_ndownload.count;
                    // Completion is detected by the byte count exactly equalling the length: for
                    // example, 300000 resumed plus 4700000 read equals 5000000.
                    if (DownloadState == MaxNum)
                    {
                        Monitor.Enter(obj);
                        m_ndownload.isComplete = true;
                        VersionControl.Save(m_ndownload.m_newVersion, false);
                        OCurrentPage = DgUpgradePage.upgrade_ing_page;
                        fStream.Close();
                        File.Move(m_ndownload.strtmpFileName, m_ndownload.strFileName);
                        e.Result = 0;
                        m_ndownload.isComplete = true;
                        DownloadState = m_ndownload.count = 0;
                        Monitor.Exit(obj);
                        LOG.Debug("DgUpgradeHandle.cs  line 492 下载完成后成功加载固件");
                        // SetFirmware is called only after the move, so it loads the file under
                        // its final name.
                        rkuphandle.SetFirmware(m_ndgupgrade.imagepath);
                        break;
                    }
                }
                // This is also reached after a cancel break. There e.Cancel is true, so nothing
                // changes.
                if (e.Result == null && !e.Cancel)
                {
                    // The stream ended without the count meeting the length: the download failed.
                    m_ndownload.count = 0;
                    e.Result = 1;
                }

                fStream.Close();
                Reader.Close();
                httpDownload2.Abort();
                httpDownload.Abort();
            }
            catch (SystemException ex)
            {
                // The handler catches SystemException, which covers the web and IO failures here.
                // It closes everything it opened and reports result 1.
                LOG.Debug("DgUpgradeHandle.cs  line 502 " + ex.Message);
                fStream.Close();
                if (Reader != null) Reader.Close();
                if (httpDownload2 != null) httpDownload2.Abort();
                if (httpDownload != null) httpDownload.Abort();
                m_ndownload.count = 0;
                e.Result = 1;
            }
        }

        /// <summary>
        /// Reading e.Result throws for a cancelled run, so cancellation is checked first. Result 0
        /// (file downloaded or already current) goes on to ResetDevice(false); result 1 restores
        /// the start pages.
        /// </summary>
        private void dwoload_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            if (e.Cancelled == true)
            {
                return;
            }

            int result = (int)e.Result;
            if (result == 0)
            {
                ResetDevice(false);
            }

            if (1 == result)
            {
                Monitor.Enter(obj);
                OCurrentPage = DgUpgradePage.main_page;
                LCurrentPage = DgUpgradePage.upgrade_local_page;
                m_nDeviceState.isloader = false;
                Monitor.Exit(obj);
                m_ndgupgrade.status = ENUM_UPGRADE_STAUE.THREAD_NOTRUNNING;
            }
        }

        /// <summary>
        /// mac is passed as ref m_ndownload.mac, so mac and m_ndownload.mac are the same variable.
        /// Each adb error text that is recognised clears it, so the next MSC pass reads it again.
        /// </summary>
        public void CheckMac(ref string mac)
        {
            //如果有多个安卓设备暂时无法使得Mac地址
            if (mac == "error: more than one device and emulator")
            {
                m_ndownload.mac = "";
                versioncontrol.PromptMessage("亲,请暂时断开其它andorid设备,\r\n确保dongle可以正常升级!", 13, 2);
            }
            if (mac == "error: device not found")
            {
                m_ndownload.mac = "";
                m_ndownload.linkadbcount += 1;
                // The warning appears from the sixth consecutive failure onward. The counter goes
                // back to 0 when a 17-character MAC is read, or when a pass finds no device while
                // no flash is running.
                if (m_ndownload.linkadbcount > 5)
                {
                    versioncontrol.PromptMessage("很遗憾，设备连接失败，请拔插设备\r\n重新连接!", 13, 2);
                }
            }
            if (m_ndownload.mac == "error: device offline")
            {
                versioncontrol.PromptMessage("您的天赐棒已离线，请尝试插拔天赐棒\r\n重新连接!", 13, 2);
                m_ndownload.mac = "";
            }
        }
      
        /// <summary>
        /// Runs on a new thread. It reads the wlan0 MAC over adb, asks the server for the newest
        /// version for that MAC, reads the device's own version, and shows whichever is known.
        /// </summary>
        public void GetVersionNormal()
        {
            /*尝试使用异步方式进行获取最新的固件版本*/
            System.Threading.ThreadStart start = new System.Threading.ThreadStart(() =>{
                    m_ndownload.mac = versioncontrol.Execute("shell cat /sys/class/net/wlan0/address");
                    // Output longer than 40 characters becomes error. Only exactly 17 characters,
                    // as in aa:bb:cc:dd:ee:ff, is treated as a MAC, which gives 12 hex digits once
                    // the colons are removed. Any other length is left as the raw text for
                    // CheckMac.
                    if (m_ndownload.mac.Length > 40)
                        m_ndownload.mac = "error";
                    if (m_ndownload.mac.Length == 17)
                    {
                        m_ndownload.linkadbcount = 0;
                        m_ndownload.mac = m_ndownload.mac.Replace(":", "");
                        //生成获取最新版本链接
                        versioncontrol.GetVernet(ViewControl.UpgradeNormal_Url + m_ndownload.mac, ref m_ndownload.m_newVersion, ref Version_features);
                        m_ndownload.strimageUrl = m_ndownload.m_newVersion.Download_Url;
                        //获取终端的版本号
                        Info = versioncontrol.Execute("shell test_client -system");
                        // Output that is empty or not 11 characters long is replaced with a string
                        // of zeros before the dots are stripped.
                        if (string.IsNullOrEmpty(Info) || Info.Length != 11)
                            Info = "000000000";
                        m_ndownload.oldversion = Info = Info.TrimStart().Replace(".", "");
                        // An empty server version means the lookup failed, so the device's current
                        // version is shown instead.
                        if (0 == m_ndownload.m_newVersion.Final_Version.CompareTo(""))
                        {
                            //无网络的情况下，显示dongle当前的版本
                            DgVersion = m_ndownload.oldversion;
                        }
                        else
                            //将新版本的号码赋值显示在主界面装饰器中
                            DgVersion = m_ndownload.m_newVersion.Final_Version;
                    }
                        
                }
             );
            new System.Threading.Thread(start).Start();
        }

        /// <summary>
        /// Used in the loader flow, where there is no MAC. It builds query parameters from the
        /// product model and owner and looks up the newest version synchronously.
        /// </summary>
        public void GetVersionLoader()
        {
            string path = VersionControl.BuildParams(m_ndownload.product_model, "20P8", m_ndownload.product_owner, "0");
            versioncontrol.GetVernet(ViewControl.UpgradeLoader_Url + path, ref m_ndownload.m_newVersion, ref Version_features);
            m_ndownload.strimageUrl = m_ndownload.m_newVersion.Download_Url;
            DgVersion = m_ndownload.m_newVersion.Final_Version;
            // DgVersion has already been set from the server text. The display therefore keeps
            // that text, while Final_Version becomes 00000000.
            if ((0 == m_ndownload.m_newVersion.Final_Version.CompareTo("未检测到升级包")))
                m_ndownload.m_newVersion.Final_Version = "00000000";
        }


        /// <summary>
        /// Records whether this is a local upgrade before the worker starts;
        /// reset_RunWorkerCompleted later reads that flag back to choose the flash mode.
        /// </summary>
        public void ResetDevice(bool is_local)
        {
            m_ndownload.isLocal = is_local;
            //切换reset device 确认设备状态
            resetdevice = new BackgroundWorker();
            resetdevice.WorkerReportsProgress = false;
            resetdevice.WorkerSupportsCancellation = true;
            resetdevice.DoWork += new DoWorkEventHandler(ThreadProcResetDevice);
            resetdevice.RunWorkerCompleted += new RunWorkerCompletedEventHandler(reset_RunWorkerCompleted);
            resetdevice.RunWorkerAsync(is_local);
        }

        /// <summary>
        /// Shows the progress page for the flow in use, marks the flash as running, then sends the
        /// reboot-to-loader command again and again. It stops when the device appears in rockusb
        /// mode (result 1) or the driver install fails (result 2).
        /// </summary>
        public void ThreadProcResetDevice(object sender, DoWorkEventArgs e)
        {
            UpGradeState = 0;
            e.Result = (bool)e.Argument;
            //设备状态控制，已经loader状态下升级
            Monitor.Enter(obj);
            this.UpGradeStateStr = "天赐棒处于运行状态，正在切换为升级模式,请稍等!";
            if ((bool)e.Result)
            {
                LCurrentPage = DgUpgradePage.upgrade_ing_page; //升级进度页面
            }
            else
                OCurrentPage = DgUpgradePage.upgrade_ing_page; //升级进度页面
       
            m_nDeviceState.isloader = true;
            DeviceState = m_nDeviceState;
            Monitor.Exit(obj);
            m_ndgupgrade.status = ENUM_UPGRADE_STAUE.THREAD_RUNNING;

            // The driver check starts again only when its worker is idle, because it may still be
            // running from an earlier start.
            if (!rkusbdriver.checkworker.IsBusy)
                rkusbdriver.DeviceDriverCheck();
            while (true)
            {
                Monitor.Enter(obj);
                // LoaderSateControl sets rockusb_found in the scan loop, so this wait depends on
                // SearchDevice running.
                if (DeviceState.rkdevconnectstate == RkdevConnectState.rockusb_found)
                {
                    e.Result = 1;
                    Monitor.Exit(obj);
                    LOG.Debug("DgUpgradeHandle.cs  line 633 loader 模式切换成功 ");
                    break;
                }
                // A driver install that has finished but failed ends the wait with 2. The flag is
                // then cleared so the next attempt does not stop at once.
                if (rkusbdriver.Install_Progress && !rkusbdriver.InstallState)
                {
                    m_nDeviceState.isloader = false;
                    rkusbdriver.Install_Progress = false;
                    e.Result = 2;
                    Monitor.Exit(obj);
                    break;
                }
                Monitor.Exit(obj);
                LOG.Debug("DgUpgradeHandle.cs  line 649 正在切换状态 ");
                // The reboot command is sent again every second until one of the exits above is
                // met. No time limit applies.
                versioncontrol.Execute("shell reboot loader");
                Thread.Sleep(1000);
            }
        }

        /// <summary>
        /// Result 1 goes on to the flash, using the local flag that ResetDevice saved. Any other
        /// result clears the running status and restores the start pages.
        /// </summary>
        private void reset_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            int result = (int)e.Result;
            bool ret = m_ndownload.isLocal;
            LOG.Debug("DgUpgradeHandle.cs  line 658 切换成功，开始升级 ");
            if (1 == result)
                UpGradeDevice(ret);
            else
            {
                versioncontrol.PromptMessage("请检测天赐棒是否连接正常!", 15, 1);
                m_ndgupgrade.status = ENUM_UPGRADE_STAUE.THREAD_NOTRUNNING;
                Monitor.Enter(obj);
                LCurrentPage = DgUpgradePage.upgrade_local_page;
                OCurrentPage = DgUpgradePage.main_page;
                Monitor.Exit(obj);
            }
        }

        /// <summary>
        /// Runs ThreadProcUpGradeDevice on a new worker, passing the local flag on so that the
        /// pages shown afterwards match the flow.
        /// </summary>
        public void UpGradeDevice(bool is_local)
        {
            //upgrade device
            BackgroundWorker upgradedevice = new BackgroundWorker();
            upgradedevice.WorkerReportsProgress = false;
            upgradedevice.WorkerSupportsCancellation = true;
            upgradedevice.DoWork += new DoWorkEventHandler(ThreadProcUpGradeDevice);
            upgradedevice.RunWorkerCompleted += new RunWorkerCompletedEventHandler(upgrade_RunWorkerCompleted);
            upgradedevice.RunWorkerAsync(is_local);
        }

        /// <summary>
        /// Flashes the loaded image through the native library. Result 1 means success; 0 means
        /// failure or an exception. In every case it returns the pages to their start and clears
        /// the session flags.
        /// </summary>
        public void ThreadProcUpGradeDevice(object sender, DoWorkEventArgs e)
        {
            try
            {
                /*
                 * 在dll中升级之前，应该进行校验硬件条件。
                 * 然后更新offsets等信息
                 *在此进行初始化升级配置信息结构体 */
                //初始化设备的坐标信息，以备升级使用
                rkuphandle.InitUpgrade(ref m_ndgupgrade.upgradeParam);
                m_ndgupgrade.issuccess = DgUpgradeWrapp.RK_Upgrade(ref m_ndgupgrade.upgradeParam, 0);

                //upgrade end ready to reset device
                if (m_ndgupgrade.issuccess)
                {
                    Monitor.Enter(obj);
                    m_ndgupgrade.status = ENUM_UPGRADE_STAUE.THREAD_NOTRUNNING;
                    e.Result = 1;
                    if ((bool)e.Argument)
                    {
                        LCurrentPage = DgUpgradePage.upgrade_local_page;
                    }
                    else
                    {
                        OCurrentPage = DgUpgradePage.main_page;
                    }
                    Monitor.Exit(obj);
                }
                else
                {
                    Monitor.Enter(obj);
                    e.Result = 0;
                    m_ndgupgrade.status = ENUM_UPGRADE_STAUE.THREAD_NOTRUNNING;
                    // On failure the device is asked to reset out of rockusb mode.
                    rkuphandle.RK_ResetRockusb(0);
                    if ((bool)e.Argument)
                        LCurrentPage = DgUpgradePage.upgrade_local_page;
                    else
                    {
                        OCurrentPage = DgUpgradePage.main_page;
                    }
                    Monitor.Exit(obj);
                }
            }
            catch (Exception ex)
            {
                LOG.Error("Fialed to upgrade the device", ex);
                e.Result = 0;
                m_ndgupgrade.status = ENUM_UPGRADE_STAUE.THREAD_NOTRUNNING;
            }
            // This runs after success, failure and exception alike, so the next MSC pass fetches
            // the MAC again.
            m_ndownload.isLocal = false;
            m_nDeviceState.isloader = false;
            m_ndownload.mac = "";
        }

        /// <summary>
        /// Shows the outcome, then clears the stored version and sets the length back to its
        /// placeholder so that the next connection starts fresh.
        /// </summary>
        private void upgrade_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            int result = (int)e.Result;
            m_nDeviceState.isloader = false;
            m_ndownload.FileLength = 1000;
            m_ndownload.m_newVersion.Final_Version = "";
            if (1 == result)
            {
                versioncontrol.PromptMessage("恭喜您，升级成功!", 25, 1);
                m_ndownload.mac = "";
            }
            if (result == 0)
            {
                versioncontrol.PromptMessage("很遗憾，升级失败，请拔插设备\r\n重新升级!", 15, 3);
            }
            FirmMaxNum = 10000;
            UpGradeState = 0;
        }

        #region overload 
        //Init the Dongle loader state upgarde
        public void LoaderStateUpgrade(bool is_local, string owner_pronduct = "Dongle", string model_product = "HDD100A")
        {
            /*
             Loader 状态下select version 进行
             * 1.先对需要的参数进行初始化  如1. 模式选择, 2.产品型号define
             *                          3. path 标志 3. 指向ini的指针
             * 2.暂停扫描U盘线程,重新初始化设备
             *  1.初始化下载所会用到的结构体
             *  2.初始化设备所需要的初始化参数 (存储到局部变量中)
             *  3. 进行烧写操作   
             *  4. 开始下载工作
             */

            rkuphandle.Uninitialize();
            //ready to upgrade
            m_nDeviceCount = 0;
            // The native handle is uninitialised above and reinitialised below once the old files
            // are deleted. GetVersionLoader runs synchronously, so the download starts with the
            // new URL already set.
            FirmMaxNum = 100000;

            //update 
            m_ndownload.product_owner = owner_pronduct;
            m_ndownload.product_model = model_product;
            m_ndownload.isLocal = is_local;
           
            //删除文件1
            versioncontrol.DeleteFile(System.Windows.Forms.Application.StartupPath + "\\Ini\\SysSet.ini", m_ndownload.strtmpFileName,
                                      m_ndownload.strFileName);
            //重新初始化句柄
            rkuphandle.Initialize(m_ndgupgrade.InitDevInfo, m_ndgupgrade.InitLogInfo, m_ndgupgrade.InitCallbackInfo);
            //获取最新版本链接
            GetVersionLoader();
            //下载更新文件
            DownLoadFile(is_local);
        }

        /// <summary>
        /// Loads the chosen image directly. If loading fails, the user is prompted and nothing else
        /// happens; if it succeeds, the local flow enters at ResetDevice(true).
        /// </summary>
        public void LocalUpgrade(string imgpath)
        {
            //此处已经使用获得时间版本，不用进行set_firmware的检测
            bool ret = rkuphandle.SetFirmware(imgpath);
            if (!ret)
            {
                versioncontrol.PromptMessage("升级包加载失败,请选择正确的升级包!", 13, 2);
                return;
            }

            ResetDevice(true);
        }
        #endregion
        #region 在线升级且没有版本文件
        /// <summary>
        /// Decides on a worker whether an online upgrade needs a download. The completion handler
        /// then either downloads or reports that the device is current.
        /// </summary>
        public void OnLineUpGrade(bool is_loader)
        {
            BackgroundWorker OL_upgrade = new BackgroundWorker();
            OL_upgrade.WorkerReportsProgress = false;
            OL_upgrade.WorkerSupportsCancellation = true;
            OL_upgrade.DoWork += new DoWorkEventHandler(ThreadProcOnlineUpGrade);
            OL_upgrade.RunWorkerCompleted += new RunWorkerCompletedEventHandler(Online_UpGrade_RunWorkerCompleted);
            OL_upgrade.RunWorkerAsync(is_loader);
        }

        public void ThreadProcOnlineUpGrade(object sender, DoWorkEventArgs e)
        {
           
            // A nonzero count means a partial download exists, so it is resumed without a version
            // check.
            if (m_ndownload.count != 0)
            {
                e.Result = 0;
                return;
            }
            
            m_ndownload.oldversion = Info;
            string finalversion = "0" + m_ndownload.m_newVersion.Final_Version;
            // This is a string comparison after a 0 is put in front of the server version, so
            // digit strings of equal length compare like numbers. ret >= 0 means the device
            // version is not older.
            int ret = m_ndownload.oldversion.CompareTo(finalversion);
            if (ret >= 0)
            {
                Monitor.Enter(obj);
                OCurrentPage = DgUpgradePage.main_page;
                Monitor.Exit(obj);
                e.Result = 1;
            }
            else 
                e.Result = 0;
        }
        /// <summary>
        /// Result 0 starts DownLoadFile with the saved local flag. Any other result clears the
        /// running state and tells the user that no upgrade is needed.
        /// </summary>
        private void Online_UpGrade_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            bool ret = m_ndownload.isLocal;
            int result = (int)e.Result;
            if (result == 0)
            {
                DownLoadFile(ret);
            }
            else
            {
                m_nDeviceState.isloader = false;
                m_ndgupgrade.status = ENUM_UPGRADE_STAUE.THREAD_NOTRUNNING;
                OCurrentPage = DgUpgradePage.main_page;
                versioncontrol.PromptMessage("天赐棒系统版本为最新版本，无\r\n需升级!", 15, 1);
            }
        }
        #endregion

        /// <summary>
        /// Compares the saved version file with the server version. It returns 1 when the server
        /// version is newer (the old image is deleted), 2 when the version matches and the download
        /// is marked complete, and 3 otherwise.
        /// </summary>
        public int ImageVersionCheck()
        {
            // verget is filled from the saved version file by ReadString.
            VersionControl verget = new VersionControl();
            //无网络的情况下显示本地版本也是最新的版本
            this.DgVersion = m_ndownload.m_newVersion.Final_Version;
            if (File.Exists(m_ndownload.strVerFileName))
            {
                VersionControl.ReadString(ref verget);
                //然后判断文件是否合法，通过文件版本号，固件md5码
                string version = verget.Final_Version;
                // This is a string comparison. A saved version that is empty never leads to a new
                // download.
                if (version != "" && version.CompareTo(m_ndownload.m_newVersion.Final_Version) < 0)
                {
                    VersionControl.Save(m_ndownload.m_newVersion, true);
                    if (File.Exists(m_ndownload.strFileName))
                    {
                        File.Delete(m_ndownload.strFileName);
                    }
                    //存在远程文件比本地文件新，则下载远程文件
                    return 1;
                }
                //版本相同断文件是否存在
                if (m_ndownload.isComplete)
                {
                    //则返回升级成功界面
                    return 2;
                }
            }
            else
            {
                // Creates an empty version file so that later checks find one.
                FileStream fstream = new FileStream(m_ndownload.strVerFileName, FileMode.Create);
                fstream.Close();
            }
            return 3;
        }

        #endregion
        #region 绑定的javascrip函数
        public event PropertyChangedEventHandler PropertyChanged;

        #region 升级控件回调函数
        /// <summary>
        /// Called by native code through the function pointer set in InitUpgradeHandle. Each
        /// failure step is shown as a status text; pass and start steps leave the text as it is.
        /// </summary>
        public void UpgradeStepPromptProc(uint deviceLayer, ENUM_UPGRADE_PROMPT promptID, uint oldDeviceLayer = 0)
        {
            switch (promptID)
            {
                case ENUM_UPGRADE_PROMPT.DOWNLOADIMAGE_FAIL:
                    this.UpGradeStateStr = "烧写Firmware失败";
                    break;
                case ENUM_UPGRADE_PROMPT.TESTDEVICE_START:
                    this.UpGradeStateStr = "开始测试 Device ";
                    break;
                case ENUM_UPGRADE_PROMPT.TESTDEVICE_FAIL:
                    this.UpGradeStateStr = "Device 测试失败";
                    break;
                case ENUM_UPGRADE_PROMPT.LOWERFORMAT_FAIL:
                    this.UpGradeStateStr = "低格 Device 失败";
                    break;
                case ENUM_UPGRADE_PROMPT.RESETDEVICE_FAIL:
                    this.UpGradeStateStr = " 重启Device失败";
                    break;
                case ENUM_UPGRADE_PROMPT.WAITLOADER_FAIL:
                    this.UpGradeStateStr = "等待 Loader失败";
                    break;
                case ENUM_UPGRADE_PROMPT.PREPAREIDB_FAIL:
                    this.UpGradeStateStr = "准备IDB失败";
                    break;
                case ENUM_UPGRADE_PROMPT.GETFLASHINFO_FAIL:
                    this.UpGradeStateStr = "获取FlashInfo失败";
                    break;
                case ENUM_UPGRADE_PROMPT.DOWNLOADIMAGE_PASS:
                case ENUM_UPGRADE_PROMPT.TESTDEVICE_PASS:
                case ENUM_UPGRADE_PROMPT.RESETDEVICE_START:
                    break;
                default:
                    break;
            }
        }
        #endregion
        #region 进度条控件回调函数
        /// <summary>
        /// The total is doubled because progress covers two phases. Download uses current and check
        /// uses total plus current, so the bar goes 0 to 50% and then 50 to 100%: for example, with
        /// a total of 1000 and a current value of 400, download shows 400/2000 = 20% and check
        /// shows 1400/2000 = 70%.
        /// </summary>
        public void ProgressPrompProc(uint deviceLayer, ENUM_PROGRESS_PROMPT promptID, ulong totalValue, ulong currentValue, ENUM_CALL_STEP emCall)
        {
            FirmMaxNum = (long)totalValue * 2;
            switch (promptID)
            {
                case ENUM_PROGRESS_PROMPT.TESTDEVICE_PROGRESS:
                    this.UpGradeStateStr = String.Format("开始测试设备");
                    break;
                case ENUM_PROGRESS_PROMPT.LOWERFORMAT_PROGRESS:
                    this.UpGradeStateStr = String.Format("开始低格设备");
                    break;
                case ENUM_PROGRESS_PROMPT.DOWNLOADIMAGE_PROGRESS:
                    this.UpGradeState = (long)currentValue;
                    this.UpGradeStateStr = String.Format(" 天赐棒升级中...  ({0}%)", 100 * UpGradeState / FirmMaxNum);
                    break;
                case ENUM_PROGRESS_PROMPT.CHECKIMAGE_PROGRESS:
                    this.UpGradeState = (long)(totalValue + currentValue);
                    this.UpGradeStateStr = String.Format("天赐棒升级中...  ({0}%)", 100 * UpGradeState / FirmMaxNum);
                    break;
                default:
                    break;
            }
        }
        #endregion
        #endregion
    }
}
