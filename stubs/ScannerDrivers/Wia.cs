// Stand-in for the WIA COM library (WIA.Device, WIA.WiaDeviceType), not a driver: a device is
// named by its id, the path of a folder of page images (see PageFolder).
namespace WIA
{
    public enum WiaDeviceType
    {
        UnspecifiedDeviceType = 0
    }

    public class Device
    {
        public Device(string deviceId)
        {
            DeviceID = deviceId;
        }

        public string DeviceID { get; }
    }
}
