/*
 * Detects a USB stick through the DgUpgradeApi native layer, downloads firmware for it and flashes
 * it, and reflects every step in a shared DongleUpGradeData object. The constructor registers two
 * progress callbacks with the native library, checks drivers and resets the view. SearchDevice
 * then starts a background loop that scans about once a second, classifies the device state and
 * either resets the view, shows a dialog or reads version data. An upgrade runs
 * ThreadProcUpGradeDevice on a BackgroundWorker, which switches the stick to loader mode, pauses
 * the scan loop and flashes. upgrade_RunWorkerCompleted then reports a result code and restores
 * the idle state, while UpGradeStatu.status decides which steps the scan loop may take.
 */
using DgUpgradeApi;
using log4net;
using System;
using System.ComponentModel;
using System.IO;
using System.Management;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading;
using System.Windows;
using System.Windows.Threading;

namespace DongleUpgrade
{
    public class DongleUpgradeControl
    {
        private const string LogFlag = "DongleUpgradeControl";

        private static ILog LOG = LogManager.GetLogger(typeof(DongleUpgradeControl));

        /// <summary>
        /// Carries the native init info, the callback pointers, the image path and the upgradeParam
        /// block that InitUpgrade fills and RK_Upgrade consumes, both by ref.
        /// </summary>
        public DgUpgradeApi.DgUpgradeApi.DGUPGRADE_INFO mUpGradeArgument = default(DgUpgradeApi.DgUpgradeApi.DGUPGRADE_INFO);

        public DgUpgradeApi.DgUpgradeApi UpGradeHandler = new DgUpgradeApi.DgUpgradeApi();

        private object locker = new object();

        /// <summary>
        /// The delegates are kept in fields so the garbage collector cannot reclaim them while
        /// native code still holds the function pointers made from them.
        /// </summary>
        public DgUpgradeApi._UpgradeStepPromptProc pUpgradeStepPromptProc;

        public DgUpgradeApi._ProgressPrompProc pProgressPrompProc;

        private DongleUpGradeData mData;

        private Dispatcher mDispatcher;

        private VersionControl pVersionControl;

        /// <summary>
        /// Volatile because the upgrade worker and its completion handler write it while the search
        /// thread reads it; false makes the scan loop idle during flashing.
        /// </summary>
        private volatile bool SearchThread_runing = true;

        /// <summary>
        /// Cached data for the connected stick; an empty Final_Version means "not read yet", so the
        /// version readers query the device again.
        /// </summary>
        private VersionInfo pVerInfo = default(VersionInfo);

        /// <summary>
        /// Version data read back from the config file in the Img folder, describing the image
        /// already on disk.
        /// </summary>
        private VersionInfo pOldVerInfo = default(VersionInfo);

        private bool isUpGradeSucess;

        public Thread SearchThread;

        /// <summary>
        /// Set once the driver check succeeds in MSC state, after which MscStateControl reads
        /// versions instead of checking drivers.
        /// </summary>
        private bool mFirstMsc;

        /// <summary>
        /// True while Read_Sn runs, so the TESTDEVICE_START callback does not overwrite the status
        /// text.
        /// </summary>
        private bool isReadSn;

        /// <summary>
        /// Counts CheckMac calls since its last reset; an invalid MAC seen once the count exceeds
        /// five resets it and shows the dialog.
        /// </summary>
        public int GetMacNum;

        private FileDownload fileDownload;

        /// <summary>
        /// Last download progress value sent to the UI, used to skip repeated values.
        /// </summary>
        private int progress;

        /// <summary>
        /// The order matters: delegates are created before their function pointers are taken, and
        /// the pointers are stored in InitCallbackInfo before Initialize hands that structure to
        /// the native layer.
        /// </summary>
        public DongleUpgradeControl(ref DongleUpGradeData data, Dispatcher dispatcher)
        {
            mData = data;
            mDispatcher = dispatcher;
            pVersionControl = new VersionControl(mDispatcher);
            pUpgradeStepPromptProc = new DgUpgradeApi._UpgradeStepPromptProc(UpgradeStepPromptProc);
            pProgressPrompProc = new DgUpgradeApi._ProgressPrompProc(ProgressPrompProc);
            mUpGradeArgument.InitCallbackInfo.pUpgradeStepPromptProc = Marshal.GetFunctionPointerForDelegate(pUpgradeStepPromptProc);
            mUpGradeArgument.InitCallbackInfo.pProgressPromptProc = Marshal.GetFunctionPointerForDelegate(pProgressPrompProc);
            // Concatenated without adding a separator, so ViewControl.ImgPath must start with one.
            mUpGradeArgument.imagepath = Environment.CurrentDirectory + ViewControl.ImgPath;
            mUpGradeArgument.status = DgUpgradeApi.DgUpgradeApi.ENUM_UPGRADE_STAUE.THREAD_NOTRUNNING;
            UpGradeHandler.Initialize(mUpGradeArgument.InitDevInfo, mUpGradeArgument.InitLogInfo, mUpGradeArgument.InitCallbackInfo);
           // Checks drivers for one vendor id with two product ids; the second pair is the one
           // MscStateControl later verifies with interface 1.
           InstallDriver(8711u, 10538u);
           InstallDriver(8711u, 16u);
            Initializer();
        }

        /// <summary>
        /// Returns the view to the no-device state unless a switch to loader mode is running;
        /// during the switch the stick drops off and re-enumerates, and the guard keeps the scan
        /// loop from wiping the upgrade page. A running download is interrupted on every call,
        /// guard or not.
        /// </summary>
        public void Initializer()
        {
            if (mData.UpGradeStatu.status != DgUpgradeApi.DgUpgradeApi.ENUM_UPGRADE_STAUE.THREAD_SWITCHRUNNING)
            {
                mData.ControlTabPage = DgUpgradePage.postermain_page;
                mData.LocalPage = DgUpgradePage.upgrade_local_page;
                mData.m_nDeviceState.isloader = false;
                mData.DeviceState = mData.m_nDeviceState;
                mData.HomePage = HomePage.NoDevicePage;
                // Clearing the cached version forces a fresh read when a device next appears.
                pVerInfo.Final_Version = "";
                mData.m_nDeviceState.rkdevconnectstate = RkdevConnectState.no_device_found;
                mData.UpGradeStatu.status = DgUpgradeApi.DgUpgradeApi.ENUM_UPGRADE_STAUE.THREAD_NOTRUNNING;
            }
            if (fileDownload != null)
            {
                fileDownload.DownloadInterrupt();
            }
        }

        /// <summary>
        /// Toggles the scan: a call while the thread is alive aborts it instead of starting a
        /// second one, so the next call starts a new loop. While paused the loop checks every 1.5
        /// s; otherwise it scans, classifies and sleeps 1 s.
        /// </summary>
        public void SearchDevice()
        {
            if (SearchThread != null && SearchThread.IsAlive)
            {
                SearchThread.Abort();
            }
            else
            {
                SearchThread = new Thread((ThreadStart)delegate
                {
                    int nDevNum = 0;
                    bool bMaskromMode = false;
                    while (true)
                    {
                        if (!SearchThread_runing)
                        {
                            Thread.Sleep(1500);
                            continue;
                        }
                        UpGradeHandler.ScanDevice(ref nDevNum, ref bMaskromMode);
                        switch (GetDeviceInfo())
                        {
                            case DongleState.NoSate:
                                Initializer();
                                break;
                            case DongleState.MaskRoomState:
                                // Invoke is synchronous, so the scan loop stays blocked until the
                                // modal dialog is closed.
                                mDispatcher.Invoke((Action)delegate
                                {
                                    new MaskRoomBox().ShowDialog();
                                });
                                break;
                            case DongleState.LoaderSate:
                                LoaderSateControl();
                                break;
                            case DongleState.MscState:
                                MscStateControl();
                                break;
                        }
                        Thread.Sleep(1000);
                    }
                });
                SearchThread.IsBackground = true;
                SearchThread.Start();
            }
        }

        /// <summary>
        /// Maps the native check code: 0 gives NoSate, 1 MaskRoomState, 2 LoaderSate, 4 MscState,
        /// and any other value, such as 3, falls back to NoSate. The result is also stored in
        /// UpGradeHandler.donglestate, which the upgrade entry points read to decide whether to
        /// log.
        /// </summary>
        public DongleState GetDeviceInfo()
        {
            uint[] m_nDevNum = new uint[1];
            uint[] CheckRet = new uint[1];
            uint[] CheckVendorStorageCompleted = new uint[1];
            UpGradeHandler.GetDeviceInfo(m_nDevNum, CheckRet, CheckVendorStorageCompleted, 1u);
            switch (CheckRet[0])
            {
                case 0u:
                    return UpGradeHandler.donglestate = DongleState.NoSate;
                case 1u:
                    return UpGradeHandler.donglestate = DongleState.MaskRoomState;
                case 2u:
                    return UpGradeHandler.donglestate = DongleState.LoaderSate;
                case 4u:
                    return UpGradeHandler.donglestate = DongleState.MscState;
                default:
                    return UpGradeHandler.donglestate = DongleState.NoSate;
            }
        }

        /// <summary>
        /// Waits 3 s before querying, blocking the calling thread, which is the scan loop when
        /// reached from MscStateControl.
        /// </summary>
        public bool CheckDriverStatues(uint vid, uint pid, uint mi)
        {
            Thread.Sleep(3000);
            DgDriver dgDriver = new DgDriver(vid, pid, null);
            return dgDriver.GetUSBDevice(vid, pid, mi);
        }

        public void InstallDriver(uint vid, uint pid)
        {
            DgDriver dgDriver = new DgDriver(vid, pid, mDispatcher);
            dgDriver.DeviceDriverCheck();
        }

        /// <summary>
        /// The first pass only verifies the driver; the upgrade page appears on a later loop pass
        /// once mFirstMsc is set. Versions are read only while idle; if the read fails the method
        /// returns before touching the page, and during other statuses it skips the read and keeps
        /// the upgrade page shown.
        /// </summary>
        public void MscStateControl()
        {
            mData.HomePage = HomePage.FindDevicePage;
            if (!mFirstMsc)
            {
                if (CheckDriverStatues(8711u, 16u, 1u))
                {
                    mFirstMsc = true;
                    mData.m_nDeviceState.rkdevconnectstate = RkdevConnectState.msc_device_found;
                }
                else
                {
                    mData.m_nDeviceState.rkdevconnectstate = RkdevConnectState.no_device_found;
                }
            }
            else
            {
                if (mData.UpGradeStatu.status == DgUpgradeApi.DgUpgradeApi.ENUM_UPGRADE_STAUE.THREAD_NOTRUNNING)
                {
                    if (Normal_GetVersionInfo())
                    {
                        mData.OnlinePage = DgUpgradePage.main_page;
                    }
                    else
                    {
                        return;
                    }
                }
                mData.DeviceState = mData.m_nDeviceState;
                mData.ControlTabPage = DgUpgradePage.upgrademain_page;
                mData.m_nDeviceState.rkdevconnectstate = RkdevConnectState.msc_device_found;
            }
        }

        /// <summary>
        /// Same flow as MscStateControl but reads versions via the serial number, since in loader
        /// mode no shell command is used.
        /// </summary>
        public void LoaderSateControl()
        {
            if (mData.UpGradeStatu.status == DgUpgradeApi.DgUpgradeApi.ENUM_UPGRADE_STAUE.THREAD_NOTRUNNING)
            {
                if (Loader_GetVersionInfo())
                {
                    mData.OnlinePage = DgUpgradePage.main_page;
                }
                else
                {
                    return;
                }
            }
            mData.ControlTabPage = DgUpgradePage.upgrademain_page;
            mData.m_nDeviceState.rkdevconnectstate = RkdevConnectState.rockusb_found;
            mData.DeviceState = mData.m_nDeviceState;
        }

        /// <summary>
        /// Runs on the upgrade worker thread. Status becomes THREAD_SWITCHRUNNING so Initializer
        /// leaves the view alone while the stick reboots. Each pass re-sends the reboot command and
        /// succeeds only when exactly one non-maskrom device is found; with 1 s pauses the wait
        /// lasts roughly 30 s plus command time. A false return leaves the status as is, and
        /// upgrade_RunWorkerCompleted later sets it back to THREAD_NOTRUNNING.
        /// </summary>
        public bool SwitchLoaderModeThread(bool m_islocal)
        {
            int nDevNum = 0;
            bool bMaskromMode = false;
            mData.UpGradeStateText = VersionControl.SwitchStateMsg;
            Monitor.Enter(locker);
            if (m_islocal)
            {
                mData.LocalPage = DgUpgradePage.upgrade_ing_page;
            }
            else
            {
                mData.OnlinePage = DgUpgradePage.upgrade_ing_page;
            }
            Monitor.Exit(locker);
            mData.UpGradeStatu.status = DgUpgradeApi.DgUpgradeApi.ENUM_UPGRADE_STAUE.THREAD_SWITCHRUNNING;
            int tries = 0;
            while (true)
            {
                string output = pVersionControl.Execute(VersionControl.RbootLoaderMsg);
                // An offline reply ends the attempt at once and becomes result code 0 in the
                // worker.
                if (output == VersionControl.OffLineError)
                {
                    return false;
                }
                UpGradeHandler.ScanDevice(ref nDevNum, ref bMaskromMode);
                if (1 == nDevNum && !bMaskromMode)
                {
                    break;
                }
                // A stick that is not back as one loader device after 30 tries is given up on.
                if (++tries == 30)
                {
                    return false;
                }
                Thread.Sleep(1000);
            }
            mData.m_nDeviceState.isloader = true;
            mData.m_nDeviceState.rkdevconnectstate = RkdevConnectState.rockusb_found;
            // The exit command's output is not checked.
            pVersionControl.Execute(VersionControl.TadbExitMsg);
            return true;
        }

        /// <summary>
        /// Nothing starts if SetFirmware rejects the image. The log entry is written only when the
        /// stick is not already in loader state, since pVerInfo then holds its MAC and versions.
        /// The worker argument true marks a local upgrade.
        /// </summary>
        public void LoCal_DongleUpgrade(string mImgPath)
        {

            if (UpGradeHandler.SetFirmware(mImgPath))
            {
                if (UpGradeHandler.donglestate != DongleState.LoaderSate)
                {
                    UserLog.DongleUpgradeLog(pVerInfo.Mac, Logtype.LocalUpGrade, pVerInfo.Old_Version, pVerInfo.Final_Version);
                }
                BackgroundWorker pBackgroundWorker = new BackgroundWorker();
                pBackgroundWorker.WorkerReportsProgress = false;
                pBackgroundWorker.WorkerSupportsCancellation = true;
                pBackgroundWorker.DoWork += ThreadProcUpGradeDevice;
                pBackgroundWorker.RunWorkerCompleted += upgrade_RunWorkerCompleted;
                pBackgroundWorker.RunWorkerAsync(true);
            }
        }

        /// <summary>
        /// Same as the local path, with the online log type and worker argument false.
        /// </summary>
        public void OnLine_DongleUpgrade(string mImgPath)
        {
            if (UpGradeHandler.SetFirmware(mImgPath))
            {
                if (UpGradeHandler.donglestate != DongleState.LoaderSate)
                {
                    UserLog.DongleUpgradeLog(pVerInfo.Mac, Logtype.OnLineUpGrade, pVerInfo.Old_Version, pVerInfo.Final_Version);
                }
                BackgroundWorker pBackgroundWorker = new BackgroundWorker();
                pBackgroundWorker.WorkerReportsProgress = false;
                pBackgroundWorker.WorkerSupportsCancellation = true;
                pBackgroundWorker.DoWork += ThreadProcUpGradeDevice;
                pBackgroundWorker.RunWorkerCompleted += upgrade_RunWorkerCompleted;
                pBackgroundWorker.RunWorkerAsync(false);
            }
        }

        /// <summary>
        /// Tries up to five reads and keeps the last result; the whole 512-byte buffer is decoded
        /// with Encoding.Default regardless of cnt.
        /// </summary>
        public bool Read_Sn(ref string pSn)
        {
            byte[] mSn = new byte[512];
            int cnt = 512;
            bool isSuccsess = false;
            isReadSn = true;
            for (int i = 0; i < 5; i++)
            {
                isSuccsess = UpGradeHandler.ReadSN(mSn, ref cnt, 0u);
                if (isSuccsess)
                {
                    break;
                }
            }
            isReadSn = false;
            pSn = Encoding.Default.GetString(mSn);
            return isSuccsess;
        }

        /// <summary>
        /// Starts the download path, which ends in an online upgrade once the image is current.
        /// </summary>
        public void LoaderUpGrade(bool is_local, string owner_pronduct = "Dongle", string model_product = "HDD100A")
        {
            DowloadUpGradeImg();
        }

        /// <summary>
        /// e.Result codes: 0 when switching to loader mode fails (offline or timeout), 1 on a
        /// successful flash, 2 on a failed flash or any exception. The scan loop is paused before
        /// flashing and resumed by the completion handler.
        /// </summary>
        public void ThreadProcUpGradeDevice(object sender, DoWorkEventArgs e)
        {
            bool isLocal = (bool)e.Argument;
            try
            {
                if (!SwitchLoaderModeThread(isLocal))
                {
                    mData.m_nDeviceState.isloader = false;
                    mData.DeviceState = mData.m_nDeviceState;
                    e.Result = 0;
                    return;
                }
                Monitor.Enter(locker);
                mData.UpGradeStatu.status = DgUpgradeApi.DgUpgradeApi.ENUM_UPGRADE_STAUE.THREAD_RUNNING;
                if (isLocal)
                {
                    mData.LocalPage = DgUpgradePage.upgrade_ing_page;
                }
                else
                {
                    mData.OnlinePage = DgUpgradePage.upgrade_ing_page;
                }
                Monitor.Exit(locker);
                SearchThread_runing = false;
                mData.m_nDeviceState.isloader = true;
                mData.DeviceState = mData.m_nDeviceState;
                // InitUpgrade must fill upgradeParam before RK_Upgrade reads it.
                UpGradeHandler.InitUpgrade(ref mUpGradeArgument.upgradeParam);
                bool bResult = DgUpgradeWrapp.RK_Upgrade(ref mUpGradeArgument.upgradeParam, 0u);
                if (bResult)
                {
                    e.Result = 1;
                }
                else
                {
                    e.Result = 2;
                }
            }
            catch (Exception)
            {
                e.Result = 2;
            }
        }

        /// <summary>
        /// Turns the worker's code into a prompt, resumes scanning and resets pages, status and
        /// progress. Clearing Final_Version and the messages makes the next scan re-read versions
        /// from the stick.
        /// </summary>
        private void upgrade_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            int result = (int)e.Result;
            SearchThread_runing = true;
            if (result == 0)
            {
                pVersionControl.PromptMessage(VersionControl.OffLineErrorMsg, 13u, 2);
            }
            if (1 == result)
            {
                pVersionControl.PromptMessage(VersionControl.UpGradeSuccess, 25u, 1);
            }
            if (2 == result)
            {
                pVersionControl.PromptMessage(VersionControl.UpGradeFailed, 15u, 3);
            }
            mData.LocalPage = DgUpgradePage.upgrade_local_page;
            mData.OnlinePage = DgUpgradePage.main_page;
            mData.UpGradeStatu.status = DgUpgradeApi.DgUpgradeApi.ENUM_UPGRADE_STAUE.THREAD_NOTRUNNING;
            pVerInfo.Final_Version = "";
            mData.DongleMsgPage = (mData.DongleMsg = (pVerInfo.VersionMsg = ""));
            mData.m_nDeviceState.isloader = false;
            mData.DeviceState = mData.m_nDeviceState;
            mData.UpGradeState = 0L;
            mData.DataRecovery();
        }

        /// <summary>
        /// Empty before a version is read and after every upgrade.
        /// </summary>
        public string GetVersion()
        {
            return pVerInfo.Final_Version;
        }

        /// <summary>
        /// Returns true at once when a version is cached. Otherwise the MAC comes from a shell
        /// command and must pass CheckMac, which also strips its colons. The installed version has
        /// its dots and first character removed: "a1.02.3" becomes "a1023" and then "1023". An
        /// empty reply makes Remove throw, and the catch turns that into false.
        /// </summary>
        public bool Normal_GetVersionInfo()
        {

            if (string.IsNullOrEmpty(pVerInfo.Final_Version))
            {
                string mac = pVersionControl.Execute(VersionControl.GetMacMsg);
                if (CheckMac(ref mac))
                {
                    if (pVersionControl != null)
                    {
                        pVerInfo.Mac = mac;
                        pVersionControl.Normal_GetVersionInfo(mac, ref pVerInfo);
                        try
                        {
                            string oldVersion = pVersionControl.Execute(VersionControl.GetVersionByShell).Replace(".", "").Remove(0, 1);
                            // Only the stored value falls back to twelve zeros; the comparison
                            // below still uses the raw reply.
                            pVerInfo.Old_Version = (pVersionControl.isNumberic(oldVersion, out int _) ? oldVersion : "000000000000");
                            // A matching installed version means nothing newer is offered, so the
                            // NotFindImg marker is shown instead of a version.
                            if (oldVersion.CompareTo(pVerInfo.Final_Version) == 0)
                            {
                                mData.DongleVersion = VersionControl.NotFindImg;
                            }
                            else
                            {
                                mData.DongleVersion = pVerInfo.Final_Version;
                                mData.DongleMsgPage = (mData.DongleMsg = pVerInfo.VersionMsg);
                            }
                            if (!string.IsNullOrEmpty(mData.DongleMsgPage) && mData.DongleMsgPage.CompareTo(VersionControl.NotFindImg) == 0)
                            {
                                mData.DongleMsgPage = "";
                            }
                        }
                        catch (Exception)
                        {
                            return false;
                        }
                        return true;
                    }
                }
                else
                {
                    pVerInfo.Mac = "000000000000";
                    return false;
                }
                return false;
            }
            return true;
        }

        /// <summary>
        /// Returns true without reading when a version is cached or pVersionControl is null. On a
        /// failed serial read it prompts and returns false, so LoaderSateControl leaves the page
        /// unchanged.
        /// </summary>
        public bool Loader_GetVersionInfo()
        {
            if (string.IsNullOrEmpty(pVerInfo.Final_Version) && pVersionControl != null)
            {
                string pSn = null;
                if (!Read_Sn(ref pSn))
                {
                    pVersionControl.PromptMessage(VersionControl.DevieConnectState, 13u, 2);
                    return false;
                }
                pVersionControl.Loader_GetVersionInfo(pSn, ref pVerInfo);
                mData.DongleMsgPage = (mData.DongleVersion = pVerInfo.Final_Version);
                if (mData.DongleMsgPage.CompareTo(VersionControl.NotFindImg) == 0)
                {
                    mData.DongleMsgPage = "";
                }
                return true;
            }
            return true;
        }

        /// <summary>
        /// Only the last if/else decides the result; the earlier checks exist for their side
        /// effects, a prompt or a 2 s wait. A MAC such as "aa:bb:cc:dd:ee:ff" must match MacLength
        /// and leave twelve characters once colons are removed, and is returned by ref as
        /// "aabbccddeeff".
        /// </summary>
        public bool CheckMac(ref string mac)
        {
            bool result = false;
            GetMacNum++;
            if (string.IsNullOrEmpty(mac))
            {
                result = false;
            }
            if (mac == VersionControl.MoreDevicesError)
            {
                pVersionControl.PromptMessage(VersionControl.MoreDevicesMsg, 13u, 2);
                result = false;
            }
            if (mac == VersionControl.NotFindDeivce)
            {
                result = false;
            }
            if (mac == VersionControl.OffLineError)
            {
                pVersionControl.PromptMessage(VersionControl.OffLineErrorMsg, 13u, 2);
                result = false;
            }
            if (mac == VersionControl.TadbNotRunComplete)
            {
                Thread.Sleep(2000);
                result = false;
            }
            if (mac.Length == VersionControl.MacLength && mac.Replace(":", "").Length == 12)
            {
                mac = mac.Replace(":", "");
                result = true;
            }
            else
            {
                if (GetMacNum > 5)
                {
                    GetMacNum = 0;
                    mDispatcher.Invoke((Action)delegate
                    {
                        new MaskRoomBox().ShowDialog();
                    });
                }
                result = false;
            }
            return result;
        }

        /// <summary>
        /// AppFile creates both files when missing, so a first run sees an empty config and an
        /// empty image. With no recorded version the download resumes from the current file length.
        /// An older recorded version, compared as strings so "0100" sorts before "0101", clears the
        /// record, deletes the file and downloads from zero; otherwise the file counts as current
        /// and the upgrade starts without downloading.
        /// </summary>
        public void DowloadUpGradeImg()
        {
            if (fileDownload == null)
            {
                fileDownload = new FileDownload();
            }
            mData.UpGradeStatu.status = DgUpgradeApi.DgUpgradeApi.ENUM_UPGRADE_STAUE.THREAD_DOWLOAD;
            FileInfo paramFile = AppFile(VersionControl.ConfigName);
            FileInfo fileInfo = AppFile(VersionControl.ImgFileName);
            if (fileInfo.Exists && paramFile.Exists)
            {
                VersionControl.ReadString(ref pOldVerInfo);
                // Throws if Filesize is empty or not a number.
                mData.FileSize = long.Parse(pVerInfo.Filesize);
                if (string.IsNullOrEmpty(pOldVerInfo.Final_Version))
                {
                    mData.OnlinePage = DgUpgradePage.download_ing_page;
                    fileDownload.DownloadAsync(pVerInfo.Download_Url, fileInfo, DowloadProgressReportHandler, DownloadCompletedHandler, (int)fileInfo.Length);
                    return;
                }
                if (pOldVerInfo.Final_Version.CompareTo(pVerInfo.Final_Version) < 0)
                {
                    pOldVerInfo.Final_Version = "";
                    VersionControl.Save(pOldVerInfo);
                    fileInfo.Delete();
                    mData.OnlinePage = DgUpgradePage.download_ing_page;
                    fileDownload.DownloadAsync(pVerInfo.Download_Url, fileInfo, DowloadProgressReportHandler, DownloadCompletedHandler, 0);
                }
                else
                {
                    DownloadCompletedHandler();
                }
            }
        }

        /// <summary>
        /// Posts to the UI only when the value changes. The percentage uses integer division:
        /// 5,000,000 of 20,000,000 bytes shows 25%.
        /// </summary>
        private void DowloadProgressReportHandler(DownloadProgressEventArgs args)
        {
            if (args.Progress != progress)
            {
                progress = args.Progress;
                mDispatcher.BeginInvoke(DispatcherPriority.Normal, (Action)delegate
                {
                    mData.DownloadState = args.Progress;
                    mData.UpGradeStateText = $"正在下载...  ({100L * mData.DownloadState / mData.FileSize}%)";
                });
            }
        }

        /// <summary>
        /// A null args means the method was called directly because the image on disk is current.
        /// Saving pVerInfo marks the downloaded image as current for the next check. A failed
        /// download returns the view to the main page and idle status.
        /// </summary>
        private void DownloadCompletedHandler(DownloadCompletedEventArgs args = null)
        {
            if (args == null || args.Result)
            {
                VersionControl.Save(pVerInfo);
                string imgDir = System.Windows.Forms.Application.StartupPath + "\\Img\\";
                if (Directory.Exists(imgDir))
                {
                    OnLine_DongleUpgrade(imgDir + VersionControl.ImgFileName);
                }
            }
            else
            {
                mData.OnlinePage = DgUpgradePage.main_page;
                mData.UpGradeStatu.status = DgUpgradeApi.DgUpgradeApi.ENUM_UPGRADE_STAUE.THREAD_NOTRUNNING;
            }
        }

        /// <summary>
        /// Leaves the download page only if it is showing; the status resets only when a downloader
        /// exists.
        /// </summary>
        public void DownloadThreadInterrupt()
        {
            if (mData.OnlinePage == DgUpgradePage.download_ing_page)
            {
                mData.OnlinePage = DgUpgradePage.main_page;
            }
            if (fileDownload != null)
            {
                mData.UpGradeStatu.status = DgUpgradeApi.DgUpgradeApi.ENUM_UPGRADE_STAUE.THREAD_NOTRUNNING;
                fileDownload.DownloadInterrupt();
            }
        }

        /// <summary>
        /// Ensures the Img folder and an empty file exist; the stream from File.Create is closed at
        /// once so no handle stays open.
        /// </summary>
        private FileInfo AppFile(string name)
        {
            string imgDir = System.Windows.Forms.Application.StartupPath + "\\Img\\";
            string path = imgDir + name;
            if (!Directory.Exists(imgDir))
            {
                Directory.CreateDirectory(imgDir);
            }
            if (!File.Exists(path))
            {
                File.Create(path).Close();
            }
            return new FileInfo(path);
        }

        /// <summary>
        /// Called by the native library through the registered pointer; only the listed failure and
        /// start prompts change the status text, and others are ignored.
        /// </summary>
        public void UpgradeStepPromptProc(uint deviceLayer, ENUM_UPGRADE_PROMPT promptID, uint oldDeviceLayer = 0u)
        {
            switch (promptID)
            {
                case ENUM_UPGRADE_PROMPT.DOWNLOADIMAGE_FAIL:
                    mData.UpGradeStateText = "烧写Firmware失败";
                    break;
                case ENUM_UPGRADE_PROMPT.TESTDEVICE_START:
                    if (!isReadSn)
                    {
                        mData.UpGradeStateText = "开始测试 Device ";
                    }
                    break;
                case ENUM_UPGRADE_PROMPT.TESTDEVICE_FAIL:
                    mData.UpGradeStateText = "Device 测试失败";
                    break;
                case ENUM_UPGRADE_PROMPT.LOWERFORMAT_FAIL:
                    mData.UpGradeStateText = "低格 Device 失败";
                    break;
                case ENUM_UPGRADE_PROMPT.RESETDEVICE_FAIL:
                    mData.UpGradeStateText = " 重启Device失败";
                    break;
                case ENUM_UPGRADE_PROMPT.WAITLOADER_FAIL:
                    mData.UpGradeStateText = "等待 Loader失败";
                    break;
                case ENUM_UPGRADE_PROMPT.PREPAREIDB_FAIL:
                    mData.UpGradeStateText = "准备IDB失败";
                    break;
                case ENUM_UPGRADE_PROMPT.GETFLASHINFO_FAIL:
                    mData.UpGradeStateText = "获取FlashInfo失败";
                    break;
            }
        }

        /// <summary>
        /// ImgSize is twice the total because two phases report against it: writing maps current to
        /// 0–50% and checking maps total+current to 50–100%. With total 1000, writing at 500 shows
        /// 500*100/2000 = 25% and checking at 500 shows 1500*100/2000 = 75%. A zero total uses
        /// 10000 so the division never hits zero.
        /// </summary>
        public void ProgressPrompProc(uint deviceLayer, ENUM_PROGRESS_PROMPT promptID, ulong totalValue, ulong currentValue, ENUM_CALL_STEP emCall)
        {
            mData.ImgSize = (long)((totalValue == 0) ? 10000uL : (totalValue * 2));
            switch (promptID)
            {
                case ENUM_PROGRESS_PROMPT.TESTDEVICE_PROGRESS:
                    mData.UpGradeStateText = string.Format("开始测试设备");
                    break;
                case ENUM_PROGRESS_PROMPT.LOWERFORMAT_PROGRESS:
                    mData.UpGradeStateText = string.Format("开始低格设备");
                    break;
                case ENUM_PROGRESS_PROMPT.DOWNLOADIMAGE_PROGRESS:
                    mData.UpGradeState = (long)currentValue;
                    mData.UpGradeStateText = $" 影棒升级中...  ({100 * mData.UpGradeState / mData.ImgSize}%)";
                    break;

                case ENUM_PROGRESS_PROMPT.CHECKIMAGE_PROGRESS:
                    mData.UpGradeState = (long)(totalValue + currentValue);
                    mData.UpGradeStateText = $"影棒升级中...  ({100 * mData.UpGradeState / mData.ImgSize}%)";
                    break;
            }
        }
    }
}
