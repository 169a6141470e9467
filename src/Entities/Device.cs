using System;

namespace client.Entities
{
    /// <summary>
    /// A device that has been synced once, kept by DeviceList.
    /// </summary>
    public class Device
    {
        public string UID { get; set; }
        public int VendorID { get; set; }
        public int ProductID { get; set; }
        public string Model { get; set; }
        public int Version { get; set; }
        public DateTime LastConnected { get; set; }
        public DateTime LastUpdated { get; set; }
        public int ConnectTimes { get; set; }
    }
}
