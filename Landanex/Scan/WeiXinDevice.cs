/*
 * Device record deserialized from the scan service's JSON, with a display name and with equality
 * based on LAN IP, so the same device seen twice compares equal.
 */
namespace Landanex.Scan
{
    public class WeiXinDevice
    {
        /// <summary>
        /// Format string filled with the IP to build names for devices that are not dongles.
        /// </summary>
        public const string Display = "客厅({0})";
        public string devid { get; set; }
        public string devname { get; set; }
        public string intranetip { get; set; }
        public string user_name { get; set; }

        public string NAME
        {
            get
            {
                if (IsDongle)
                {
                    return user_name;
                }
                else
                {
                    return string.Format(Display, intranetip);
                }
            }
        }

        public bool IsDongle
        {
            get
            {
                return devname == null ? false : devname.StartsWith("Dongle");
            }
        }

        /// <summary>
        /// Equal only when this device has a non-empty IP that matches the other's; with a null or
        /// empty IP it is unequal to every object, in line with the reference hash fallback below.
        /// </summary>
        public override bool Equals(object obj)
        {
            var device = obj as WeiXinDevice;
            if (device == null) return false;
            if (string.IsNullOrEmpty(intranetip)) return false;
            return intranetip.Equals(device.intranetip);
        }

        public override int GetHashCode()
        {
            if (string.IsNullOrEmpty(intranetip)) return base.GetHashCode();
            return intranetip.GetHashCode();
        }

        public override string ToString()
        {
            return $"{devid}   {devname}   {intranetip}";
        }
    }
}
