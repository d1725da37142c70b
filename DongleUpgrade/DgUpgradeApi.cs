/*
 * Declares the vocabulary of a flash upgrade: the dongle's modes, the step and progress codes the
 * library reports, and the callback signatures that carry them. DgUpgradeApi adds no logic of its
 * own: each method returns the library's answer unchanged. Results that are not booleans come back
 * through ref parameters and caller-supplied arrays. DGUPGRADE_INFO gathers everything one upgrade
 * run needs in a single value: the three init blocks, the parameter block, the image path and the
 * worker status.
 */
using DongleUpgrade;

namespace DgUpgradeApi
{
    public enum DongleState
    {
        NoSate,
        MaskRoomState,
        LoaderSate,
        MscState
    }

    /// <summary>
    /// Apart from TESTDEVICE_START, each code names the upgrade step that failed.
    /// </summary>
    public enum ENUM_UPGRADE_PROMPT
    {
        TESTDEVICE_START,
        TESTDEVICE_FAIL,
        LOWERFORMAT_FAIL,
        DOWNLOADIMAGE_FAIL,
        RESETDEVICE_FAIL,
        WAITLOADER_FAIL,
        PREPAREIDB_FAIL,
        GETFLASHINFO_FAIL
    }

    public enum ENUM_PROGRESS_PROMPT
    {
        TESTDEVICE_PROGRESS,
        LOWERFORMAT_PROGRESS,
        DOWNLOADIMAGE_PROGRESS,
        CHECKIMAGE_PROGRESS
    }

    public enum ENUM_CALL_STEP
    {
    }

    /// <summary>
    /// Callbacks that RKUpgrade.dll calls while it flashes, handed to it through INIT_CALLBACK_INFO.
    /// </summary>
    public delegate void _UpgradeStepPromptProc(uint deviceLayer, ENUM_UPGRADE_PROMPT promptID, uint oldDeviceLayer);

    /// <summary>
    /// totalValue and currentValue let a listener compute a fraction, e.g. 512 of 2048 is 25%.
    /// </summary>
    public delegate void _ProgressPrompProc(uint deviceLayer, ENUM_PROGRESS_PROMPT promptID, ulong totalValue, ulong currentValue, ENUM_CALL_STEP emCall);

    /// <summary>
    /// The program's wrapper over RKUpgrade.dll: each method calls its RK_* function in DgUpgradeWrapp.
    /// </summary>
    public class DgUpgradeApi
    {
        /// <summary>
        /// DongleUpgradeViewMode treats THREAD_RUNNING and THREAD_SWITCHRUNNING as busy and refuses
        /// to close then; the other two values allow it.
        /// </summary>
        public enum ENUM_UPGRADE_STAUE
        {
            THREAD_NOTRUNNING,
            THREAD_RUNNING,
            THREAD_SWITCHRUNNING,
            THREAD_DOWLOAD
        }

        /// <summary>
        /// DGUPGRADE_INFO is a struct, so assigning it copies every field, including the nested
        /// blocks.
        /// </summary>
        public struct DGUPGRADE_INFO
        {
            public INIT_DEV_INFO InitDevInfo;
            public INIT_LOG_INFO_W InitLogInfo;
            public INIT_CALLBACK_INFO InitCallbackInfo;
            public STRUCT_UPGRADE_PARAM_W upgradeParam;
            public string imagepath;
            public ENUM_UPGRADE_STAUE status;
        }

        public DongleState donglestate;

        public bool Initialize(INIT_DEV_INFO devInfo, INIT_LOG_INFO_W logInfo, INIT_CALLBACK_INFO callbackInfo)
        {
            return DgUpgradeWrapp.RK_Initialize(devInfo, logInfo, callbackInfo);
        }

        /// <summary>
        /// Besides the success flag, the device count and whether a mass-storage device is present
        /// come back through the ref arguments.
        /// </summary>
        public bool ScanDevice(ref int deviceCount, ref bool existMsc)
        {
            return DgUpgradeWrapp.RK_ScanDevice(ref deviceCount, ref existMsc);
        }

        /// <summary>
        /// The three arrays are passed together with count, which goes to the library as an int.
        /// </summary>
        public int GetDeviceInfo(uint[] layers, uint[] usbTypes, uint[] deviceTypes, uint count)
        {
            return DgUpgradeWrapp.RK_GetDeviceInfo(layers, usbTypes, deviceTypes, (int)count);
        }

        public bool SetFirmware(string imagePath)
        {
            return DgUpgradeWrapp.RK_SetFirmware(imagePath);
        }

        /// <summary>
        /// The library fills sn and reports the length through the ref argument; layer picks the
        /// device.
        /// </summary>
        public bool ReadSN(byte[] sn, ref int length, uint layer)
        {
            return DgUpgradeWrapp.RK_ReadSN(sn, ref length, layer);
        }

        /// <summary>
        /// Starts each upgrade from a fresh parameter block, which RK_Upgrade then reads.
        /// </summary>
        public void InitUpgrade(ref STRUCT_UPGRADE_PARAM_W upgradeParam)
        {
            // Replacing the caller's struct through ref leaves every field at its default value.
            upgradeParam = new STRUCT_UPGRADE_PARAM_W();
        }
    }
}
