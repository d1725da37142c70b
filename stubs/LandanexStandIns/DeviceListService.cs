// Stand-in for the online device-list service that TvScan asks first: it answers every request
// with hello([...]), the devices read from the JSON file it was given.
using System.Collections.Specialized;
using System.IO;
using System.Text.Json.Nodes;

namespace Landanex.StandIns
{
    public class DeviceListService : StandInServer
    {
        private readonly string devicesFile;

        public DeviceListService(int port, string devicesFile) : base(port)
        {
            this.devicesFile = devicesFile;
        }

        protected override string Answer(string path, NameValueCollection query, out string log)
        {
            var devices = JsonNode.Parse(File.ReadAllText(devicesFile)).AsArray();
            log = $"device list asked: {devices.Count} devices";
            return $"hello({devices.ToJsonString()})";
        }
    }
}
