/*
 * Value type that holds version, download URL, message, owner, file size, old version and MAC, all
 * as strings; it is copied on every assignment.
 */
namespace DongleUpgrade
{
    public struct VersionInfo
    {
        public string Final_Version { get; set; }
        public string Download_Url { get; set; }
        public string VersionMsg { get; set; }
        public string Package_Owner { get; set; }
        public string Filesize { get; set; }
        public string Old_Version { get; set; }
        public string Mac { get; set; }
    }
}
