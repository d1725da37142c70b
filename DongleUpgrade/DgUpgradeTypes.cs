/*
 * Declares the sequential-layout blocks passed to the upgrade library, the connection and warning
 * states, the page enums the upgrade view switches between, and the per-download bookkeeping.
 */
using System;
using System.ComponentModel;
using System.Runtime.InteropServices;

namespace DongleUpgrade
{
    /// <summary>
    /// Blocks handed to RKUpgrade.dll; the program sets only the callbacks.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct INIT_DEV_INFO
    {
    }

    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
    public struct INIT_LOG_INFO_W
    {
    }

    /// <summary>
    /// Sequential layout keeps these two fields in declared order; they hold raw function pointers,
    /// not delegates.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct INIT_CALLBACK_INFO
    {
        public IntPtr pUpgradeStepPromptProc;
        public IntPtr pProgressPromptProc;
    }

    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
    public struct STRUCT_UPGRADE_PARAM_W
    {
    }

    /// <summary>
    /// The numeric order matters: DongleUpgradeViewMode indexes its state texts by this value, e.g.
    /// rockusb_found is 2 and picks the third text.
    /// </summary>
    public enum RkdevConnectState
    {
        no_device_found,
        msc_device_found,
        rockusb_found
    }

    public struct WARN_INFO
    {
        public bool isloader;
        public RkdevConnectState rkdevconnectstate;
    }

    /// <summary>
    /// main_page comes first, so the online tab starts on its home page.
    /// </summary>
    public enum DgUpgradePage
    {
        main_page,
        postermain_page,
        upgrademain_page,
        download_ing_page,
        upgrade_ing_page,
        upgrade_loader_page,
        upgrade_local_page
    }

    public enum HomePage
    {
        NoDevicePage,
        FindDevicePage
    }

    public enum Logtype
    {
        OnLineUpGrade,
        LocalUpGrade
    }

    /// <summary>
    /// Holds one download's bookkeeping: sizes and positions, file names, the worker and completion
    /// flags.
    /// </summary>
    public struct DOWNLOAD_INFO
    {
        public long count;
        public long sPosstion;
        public long FileLength;
        public bool isLocal;
        public bool isComplete;
        public bool isdownloade;
        public string strimageUrl;
        public int linkadbcount;
        public VersionControl m_newVersion;
        public BackgroundWorker downloadworker;
        public string strFileName;
        public string strtmpFileName;
        public string strVerFileName;
    }
}
