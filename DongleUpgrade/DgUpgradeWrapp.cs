/*
 * P/Invoke declarations for the native RKUpgrade.dll, the wininet connection check and the
 * kernel32 INI-file functions, all exposed as static methods. Most RK entry points take an
 * optional dwLayer that defaults to 0, and all but RK_GetDeviceInfo return a bool status. Some
 * exports are bound to their wide-character "W" names through EntryPoint, and CharSet.Unicode only
 * changes how string and char parameters are marshaled. Path and ID parameters typed as byte[] are
 * passed as raw bytes, so the caller supplies them already encoded.
 */
using System.Text;
using System.Runtime.InteropServices;

namespace DongleUpgrade
{
    public class DgUpgradeWrapp
    {
        /// <summary>
        /// EntryPoint binds to the wide export RK_InitializeW; the three structs are passed by
        /// value, without ref, so the native side gets copies and cannot change the caller's
        /// values.
        /// </summary>
        [DllImport("RKUpgrade.dll", EntryPoint = "RK_InitializeW", CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Unicode)]
        public static extern bool RK_Initialize(INIT_DEV_INFO InitDevInfo, INIT_LOG_INFO_W InitLogInfo, INIT_CALLBACK_INFO InitCallbackInfo);

        [DllImport("RKUpgrade.dll", CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Unicode)]
        public static extern bool RK_Uninitialize();

        /// <summary>
        /// Both values are out results written by the native side; a ref bool is marshaled by
        /// default as a 4-byte Win32 BOOL, not a single byte.
        /// </summary>
        [DllImport("RKUpgrade.dll", CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Unicode)]
        public static extern bool RK_ScanDevice(ref int m_nDeviceCount, ref bool m_bExistMsc);     //扫描DeviceCount 和 是否存在MSC

        /// <summary>
        /// SizeParamIndex = 3 is zero-based and names nArrayLen as the element count of all three
        /// arrays, so each array must hold at least nArrayLen entries. Unlike the other calls, this
        /// one returns an int.
        /// </summary>
        [DllImport("RKUpgrade.dll", CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Unicode)]
        public static extern int RK_GetDeviceInfo([MarshalAs(UnmanagedType.LPArray, SizeParamIndex = 3)] uint [] pLayerArray, [MarshalAs(UnmanagedType.LPArray, SizeParamIndex = 3)] uint [] pUsbTypeArray, [MarshalAs(UnmanagedType.LPArray, SizeParamIndex = 3)] uint [] pDeviceTypeArray, int nArrayLen);  //获取各个设备类型

        /// <summary>
        /// Optional C# defaults such as dwLayer = 0 are filled in at the call site, so callers that
        /// omit dwLayer always target layer 0.
        /// </summary>
        [DllImport("RKUpgrade.dll", CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Unicode)]
        public static extern bool RK_EraseFlash(uint dwLayer = 0);

        /// <summary>
        /// The parameter struct is passed by ref, so the native side reads from the caller's
        /// instance and can write back into it; RK_Restore uses the same pattern.
        /// </summary>
        [DllImport("RKUpgrade.dll", EntryPoint = "RK_UpgradeW", CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Unicode)]
        public static extern bool RK_Upgrade(ref STRUCT_UPGRADE_PARAM_W upgradeParam, uint dwLayer = 0);

        [DllImport("RKUpgrade.dll", EntryPoint = "RK_RestoreW", CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Unicode)]
        public static extern bool RK_Restore(ref STRUCT_UPGRADE_PARAM_W upgradeParam, uint dwLayer = 0);

        /// <summary>
        /// The caller supplies the buffer, and nCustomDataLen travels in both directions. A byte[]
        /// is blittable and is pinned during the call, so native writes land in the managed array.
        /// </summary>
        [DllImport("RKUpgrade.dll", CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Unicode)]
        public static extern bool RK_ReadCustomData(byte[] pCustomData, ref int nCustomDataLen, ref int nCustomDataOffset, uint dwLayer = 0);

        /// <summary>
        /// The argument order differs from RK_ReadCustomData: here the offset comes before the
        /// length.
        /// </summary>
        [DllImport("RKUpgrade.dll", CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Unicode)]
        public static extern bool RK_WriteCustomData(byte[] pCustomData, int nCustomDataOffset, int nCustomDataLen, uint dwLayer = 0);

        [DllImport("RKUpgrade.dll", CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Unicode)]
        public static extern bool RK_ReadSN(byte[] pSN, ref int nSNLen, uint dwLayer = 0);

        [DllImport("RKUpgrade.dll", CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Unicode)]
        public static extern bool RK_WriteSN(byte[] pSN, int nSNLen, uint dwLayer = 0);

        [DllImport("RKUpgrade.dll", CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Unicode)]
        public static extern bool RK_ReadMAC(byte[] pMac, ref int nMacLen, uint dwLayer = 0);

        /// <summary>
        /// nMacLen defaults to 6, so the buffer must hold at least six bytes when the length is
        /// omitted; RK_WriteBT uses the same default.
        /// </summary>
        [DllImport("RKUpgrade.dll", CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Unicode)]
        public static extern bool RK_WriteMAC(byte[] pMac, int nMacLen = 6, uint dwLayer = 0);

        [DllImport("RKUpgrade.dll", CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Unicode)]
        public static extern bool RK_ReadIMEI(byte[] pImei, ref int nImeiLen, uint dwLayer = 0);

        /// <summary>
        /// Unlike the other write calls, RK_WriteIMEI takes its length by ref.
        /// </summary>
        [DllImport("RKUpgrade.dll", CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Unicode)]
        public static extern bool RK_WriteIMEI(byte[] pImei, ref int nImeiLen, uint dwLayer = 0);


        [DllImport("RKUpgrade.dll", CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Unicode)]
        public static extern bool RK_ReadBT(byte[] pBT, ref int nBTLen, uint dwLayer = 0);

        [DllImport("RKUpgrade.dll", CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Unicode)]
        public static extern bool RK_WriteBT(byte[] pBT, int nBTLen = 6, uint dwLayer = 0);

        [DllImport("RKUpgrade.dll", CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Unicode)]
        public static extern bool RK_SwitchToRockusb(uint dwLayer = 0);

        [DllImport("RKUpgrade.dll", CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Unicode)]
        public static extern bool RK_RemoveRockMsc(uint dwLayer = 0);

        [DllImport("RKUpgrade.dll", CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Unicode)]
        public static extern bool RK_ResetRockusb(uint dwLayer = 0);

        /// <summary>
        /// With CharSet.Unicode, the char is marshaled as one 2-byte UTF-16 unit that the native
        /// side can write into.
        /// </summary>
        [DllImport("RKUpgrade.dll", CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Unicode)]
        public static extern bool RK_GetDeviceDrive(ref char drive, uint dwLayer = 0);


        /// <summary>
        /// CharSet does not apply to byte[], so the bytes reach the wide export exactly as the
        /// caller encoded them.
        /// </summary>
        [DllImport("RKUpgrade.dll", EntryPoint = "RK_InstallDriverW", CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Unicode)]
        public static extern bool RK_InstallDriver(byte[] lpszDriverInfPathName);

        /// <summary>
        /// A null lpszDeviceID is marshaled as a null pointer.
        /// </summary>
        [DllImport("RKUpgrade.dll", EntryPoint = "RK_IsRockUsbPluggedW", CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Unicode)]
        public static extern bool RK_IsRockUsbPlugged(byte[] lpszDeviceID = null);


        [DllImport("RKUpgrade.dll", CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Unicode)]
        public static extern bool RK_DownloadFileW(byte[] lpszFilePath, uint dwOffset, uint dwLayer = 0);


        /// <summary>
        /// Unlike the byte[] paths, this string is converted to UTF-16 by CharSet.Unicode and
        /// passed as a null-terminated wide string.
        /// </summary>
        [DllImport("RKUpgrade.dll", EntryPoint = "RK_SetFirmwareW", CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Unicode)]
        public static extern bool RK_SetFirmware(string  lpszFirmwarePathName, bool bCheckFw = false);

        /// <summary>
        /// This call takes uint by ref, while RK_GetDeviceVersion below takes int, so callers need
        /// matching variable types.
        /// </summary>
        [DllImport("RKUpgrade.dll", CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Unicode)]
        public static extern bool RK_GetFirmwareVersion(ref uint SysDiskSize, ref uint uiDataDiskSize);

        [DllImport("RKUpgrade.dll", CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Unicode)]
        public static extern bool RK_GetDeviceVersion(ref int SysDiskSize, ref int uiDataDiskSize);



        /// <summary>
        /// Description receives connection-type flags, ReservedValue must be 0, and a true return
        /// means the system reports a connection.
        /// </summary>
        [DllImport("wininet.dll")]
        public extern static bool InternetGetConnectedState(out int Description, int ReservedValue);

        /// <summary>
        /// No CharSet is given, so the C# default of Ansi applies and the A variant is used. The
        /// return is the count of characters copied, without the terminator, and the StringBuilder
        /// capacity should be at least nSize.
        /// </summary>
        [DllImport("kernel32")]
        public extern static int GetPrivateProfileString(string lpAppName, string lpKeyName, string lpDefault, StringBuilder lpReturnedString, int nSize, string lpFileName);
        /// <summary>
        /// Also uses Ansi marshaling; the Win32 return value is nonzero on success and 0 on
        /// failure.
        /// </summary>
        [DllImport("kernel32")]
        public extern static int WritePrivateProfileString(string lpApplicationName, string lpKeyName, string lpString, string lpFileName);
    }
}
