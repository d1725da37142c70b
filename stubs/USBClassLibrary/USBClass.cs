// Stand-in for USBClassLibrary, the USB device lookup library that DgDriver calls and that no
// package registry serves. It finds no device: every lookup answers that nothing is plugged in.
namespace USBClassLibrary
{
    public class USBClass
    {
        public class DeviceProperties
        {
            public bool GetDeviceStatus;
        }

        public static bool GetUSBDevice(uint vid, uint pid, ref DeviceProperties properties, bool getCOMPort, uint? mi)
        {
            properties.GetDeviceStatus = false;
            return false;
        }
    }
}
